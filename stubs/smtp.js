// Mail-server stand-in on 127.0.0.1:587: STARTTLS, a login with a password; prints each message.
const { SMTPServer } = require('smtp-server');

new SMTPServer({
    onAuth(auth, session, callback)
    {
        callback(auth.password ? null : new Error('Empty password'), { user: auth.username });
    },
    onData(stream, session, callback)
    {
        console.log('Recipients: ' + session.envelope.rcptTo.map(r => r.address).join(', '));
        stream.pipe(process.stdout);
        stream.on('end', callback);
    }
}).listen(587, '127.0.0.1');
