/*
 * Runs SQL text against the database named by the "connectionString" entry in the application
 * configuration, and sends HTML email over authenticated SMTP. Each query method opens its own
 * connection for each call, so no connection state is shared between calls. send_email wraps the
 * caller's body in a fixed HTML layout and reports the result as a string.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using System.Net.Mail;

namespace esales_login_services
{
    public class sql_query
    {
        /// <summary>
        /// Returns the rows-affected count from ExecuteNonQuery, which is -1 for statements that
        /// change no rows.
        /// </summary>
        public int single_query(string qry)
        {
            int result = 0;
            using (SqlConnection Conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ConnectionString))
            {
                using (SqlCommand cmd = new SqlCommand(qry, Conn))
                {
                    cmd.CommandType = CommandType.Text;
                    Conn.Open();
                    result = cmd.ExecuteNonQuery();
                    Conn.Close();
                    Conn.Dispose();
                    cmd.Dispose();
                }
            }
            return result;
        }
        public DataTable dt_query(string qry)
        {
            DataTable dt = new DataTable();
            using (SqlConnection Conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ConnectionString))
            {
                using (SqlCommand cmd = new SqlCommand(qry, Conn))
                {
                    cmd.CommandType = CommandType.Text;
                    // Fill opens the closed connection itself and closes it again afterwards, so
                    // this method never calls Open.
                    SqlDataAdapter dadpr = new SqlDataAdapter(cmd);
                    dadpr.Fill(dt);
                }
            }
            // A query that matches nothing returns a table with no rows, not null.
            return dt;
        }
        public string send_email(string to, string bcc, string subject, string body, string email_username, string email_password)
        {
            string body1 = "<table width='100%' border='0' cellspacing='0' cellpadding='0' style='font-family:Arial;font-size:12px; background-color:#f0f6f8;'><tr><td style='height:54px;display:block;'><img src='https://portal.example/admin/logo.png' width='135' height='54'></td></tr><tr><td style=' height:22px;display:block;background-color: cadetblue;'>&nbsp;</td></tr><tr><td style='padding:5px 5px 5px 5px;'>" + body + "</td></tr><tr><td  align='right' style='color:#999999; font-size:11px; padding-right:10px;'>Powered by Example Industries Limited</td></tr><tr><td height='8' > </td></tr></table>";

            using MailMessage msg = new MailMessage();
            msg.From = new MailAddress(email_username);
            msg.To.Add(to);
            String[] bcc_email = bcc.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (String bcc_email_address in bcc_email)
            {
                msg.Bcc.Add(new MailAddress(bcc_email_address));
            }
            msg.Subject = subject;
            msg.Body = body1;
            msg.IsBodyHtml = true;

            // The sender address doubles as the SMTP login user name.
            NetworkCredential NetworkCred = new NetworkCredential();
            NetworkCred.UserName = email_username;
            NetworkCred.Password = email_password;
            using SmtpClient mail = new SmtpClient();
            mail.Credentials = NetworkCred;
            mail.Host = "smtp.office365.com";
            mail.Port = 587;
            mail.EnableSsl = true;

            // Only Send is guarded, so a malformed To or Bcc address throws from the lines above
            // instead of being returned.
            try
            {
                mail.Send(msg);
                return "success";
            }
            catch (System.Exception ex)
            {
                // Callers must compare the result with "success" to detect a failure, because the
                // exception message is returned in its place.
                return ex.Message;
            }
        }

    }
}
