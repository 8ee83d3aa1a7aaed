/*
 * xUnit tests run sql_query against a database: single_query returns an affected-row count,
 * dt_query reads rows into a DataTable, a bad query raises SqlException, and send_email returns a
 * status string.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using Xunit;

namespace esales_login_services
{
    public class sql_query_tests
    {
        static sql_query_tests()
        {
            // Runs before the first instance is created, so the query field below is built only
            // after the config file path is set.
            AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", "Security.dll.config");
        }

        /// <summary>
        /// xUnit creates a new class instance for each test, so every fact gets its own sql_query.
        /// </summary>
        sql_query query = new sql_query();

        [Fact]
        public void single_query_returns_rows_affected()
        {
            // The test expects -1 for CREATE TABLE, which affects no rows, and 2 for the two-row
            // insert.
            Assert.Equal(-1, query.single_query("CREATE TABLE orders (id INTEGER)"));
            Assert.Equal(2, query.single_query("INSERT INTO orders VALUES (1), (2)"));
        }

        [Fact]
        public void dt_query_reads_rows_back()
        {
            query.single_query("CREATE TABLE users (name TEXT)");
            query.single_query("INSERT INTO users VALUES ('ann'), (NULL)");
            DataTable dt = query.dt_query("SELECT name FROM users");
            Assert.Equal("ann", dt.Rows[0]["name"]);
            // A SQL NULL reads back as DBNull.Value, not as null.
            Assert.Equal(DBNull.Value, dt.Rows[1]["name"]);
        }

        [Fact]
        public void bad_query_throws_sql_exception()
        {
            Assert.Throws<SqlException>(() => query.dt_query("SELECT missing"));
        }

        [Fact]
        public void send_email_sends_with_login()
        {
            ServicePointManager.ServerCertificateValidationCallback = delegate { return true; };
            // The second address list has an empty entry between its two addresses, and the send
            // is still expected to succeed.
            Assert.Equal("success", query.send_email("to@example.com", "b1@example.com,,b2@example.com", "Hi", "Hello", "from@example.com", "secret"));
            // With an empty password, the returned message is expected to contain "not
            // authenticated".
            Assert.Contains("not authenticated", query.send_email("to@example.com", "", "Hi", "Hello", "from@example.com", ""));
        }
    }
}
