// Stand-in for the mail server that SMTP_CONFIG names: an SMTP receiver on 127.0.0.1 with STARTTLS (the server's certificate),
// AUTH LOGIN / PLAIN against the SMTP_CONFIG user and password, MAIL FROM, RCPT TO, DATA, RSET, NOOP and QUIT; each mail is handed on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace TorridorServer
{
    static class SmtpReceiver
    {
        public static void Start(int port, X509Certificate2 cert, string user, string pass, Action<JsonObject> received)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    var client = await listener.AcceptTcpClientAsync();
                    _ = Task.Run(async () => { try { await Serve(client, cert, user, pass, received); } catch (Exception ex) { Console.Error.WriteLine("smtp: " + ex.Message); } });
                }
            });
        }

        static async Task Serve(TcpClient client, X509Certificate2 cert, string user, string pass, Action<JsonObject> received)
        {
            using var _ = client;
            Stream stream = client.GetStream();
            var reader = new StreamReader(stream);
            var writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\r\n" };
            bool tls = false, authed = false;
            string from = null;
            var to = new List<string>();
            string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
            string UnB64(string s) => Encoding.UTF8.GetString(Convert.FromBase64String(s.Trim()));
            async Task<string> Ask(string prompt) { await writer.WriteLineAsync("334 " + prompt); return await reader.ReadLineAsync(); }
            await writer.WriteLineAsync("220 localhost ESMTP stand-in");
            for (string line; (line = await reader.ReadLineAsync()) != null;)
            {
                var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var verb = parts.Length > 0 ? parts[0].ToUpperInvariant() : "";
                var arg = line.Length > verb.Length ? line.Substring(verb.Length).Trim() : "";
                switch (verb)
                {
                    case "EHLO":
                    case "HELO":
                        await writer.WriteLineAsync("250-localhost");
                        await writer.WriteLineAsync(tls ? "250-AUTH LOGIN PLAIN" : "250-STARTTLS");
                        await writer.WriteLineAsync("250 OK");
                        break;
                    case "STARTTLS":
                        await writer.WriteLineAsync("220 Ready to start TLS");
                        var ssl = new SslStream(stream);
#pragma warning disable SYSLIB0039 // Mono's SmtpClient speaks TLS 1.0 only (see AllowTls10)
                        await ssl.AuthenticateAsServerAsync(new SslServerAuthenticationOptions { ServerCertificate = cert, EnabledSslProtocols = SslProtocols.Tls | SslProtocols.Tls12 | SslProtocols.Tls13 });
#pragma warning restore SYSLIB0039
                        stream = ssl;
                        reader = new StreamReader(ssl);
                        writer = new StreamWriter(ssl) { AutoFlush = true, NewLine = "\r\n" };
                        tls = true;
                        break;
                    case "AUTH":
                        if (!tls) { await writer.WriteLineAsync("530 Must issue a STARTTLS command first"); break; }
                        string u, p;
                        if (parts.Length > 1 && parts[1].ToUpperInvariant() == "PLAIN")
                        {
                            var plain = UnB64(parts.Length > 2 ? parts[2] : await Ask("")).Split('\0');
                            u = plain.Length == 3 ? plain[1] : null;
                            p = plain.Length == 3 ? plain[2] : null;
                        }
                        else if (parts.Length > 1 && parts[1].ToUpperInvariant() == "LOGIN")
                        {
                            u = UnB64(parts.Length > 2 ? parts[2] : await Ask(B64("Username:")));
                            p = UnB64(await Ask(B64("Password:")));
                        }
                        else { await writer.WriteLineAsync("504 Unrecognized authentication type"); break; }
                        authed = u == user && p == pass;
                        await writer.WriteLineAsync(authed ? "235 2.7.0 Authentication successful" : "535 5.7.8 Authentication credentials invalid");
                        break;
                    case "MAIL":
                        if (!authed) { await writer.WriteLineAsync("530 5.7.0 Authentication required"); break; }
                        from = Address(arg);
                        to.Clear();
                        await writer.WriteLineAsync("250 OK");
                        break;
                    case "RCPT":
                        if (from == null) { await writer.WriteLineAsync("503 Need MAIL command"); break; }
                        to.Add(Address(arg));
                        await writer.WriteLineAsync("250 OK");
                        break;
                    case "DATA":
                        if (to.Count == 0) { await writer.WriteLineAsync("503 Need RCPT command"); break; }
                        await writer.WriteLineAsync("354 End data with <CR><LF>.<CR><LF>");
                        var data = new StringBuilder();
                        for (string l; (l = await reader.ReadLineAsync()) != null && l != ".";)
                            data.Append(l.StartsWith(".") ? l.Substring(1) : l).Append("\r\n");
                        received(new JsonObject { ["from"] = from, ["to"] = new JsonArray(to.ConvertAll(t => (JsonNode)t).ToArray()), ["data"] = data.ToString() });
                        from = null;
                        to.Clear();
                        await writer.WriteLineAsync("250 OK queued");
                        break;
                    case "RSET":
                        from = null;
                        to.Clear();
                        await writer.WriteLineAsync("250 OK");
                        break;
                    case "NOOP":
                        await writer.WriteLineAsync("250 OK");
                        break;
                    case "QUIT":
                        await writer.WriteLineAsync("221 Bye");
                        return;
                    default:
                        await writer.WriteLineAsync("502 Command not implemented");
                        break;
                }
            }
        }

        // OpenSSL 3 refuses TLS 1.0 above security level 0, and .NET offers no switch for it: a configuration file lowers it
        // for this process (OPENSSL_CONF set in the native environment before OpenSSL is first loaded).
        [DllImport("libc")] static extern int setenv(string name, string value, int overwrite);
        public static void AllowTls10(string dir)
        {
            var conf = Path.Combine(dir, "openssl-tls10.cnf");
            File.WriteAllText(conf, "openssl_conf = init\n[init]\nssl_conf = ssl\n[ssl]\nsystem_default = tls\n[tls]\nMinProtocol = TLSv1\nCipherString = DEFAULT:@SECLEVEL=0\n");
            setenv("OPENSSL_CONF", conf, 1);
        }

        // "FROM:<a@b>" or "TO:<a@b> ..." -> a@b
        static string Address(string arg)
        {
            var s = arg.Substring(arg.IndexOf(':') + 1).Trim();
            var end = s.IndexOf('>');
            return (end > 0 ? s.Substring(0, end) : s.Split(' ')[0]).TrimStart('<');
        }
    }
}
