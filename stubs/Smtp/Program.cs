// Stand-in for the SMTP relay (smtp.sendgrid.net:587, no TLS) that SendEmail sends through.
// Listens on 127.0.0.1, takes AUTH LOGIN, and writes each mail it receives to
// <mailFolder>/<time>-<n>.eml. Usage: SmtpStub [port (587)] [mailFolder (./mail)]
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace SmtpStub
{
    public static class Program
    {
        static string folder;
        static int count;

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 587;
            folder = Path.GetFullPath(args.Length > 1 ? args[1] : "mail");
            Directory.CreateDirectory(folder);
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SmtpStub listening on 127.0.0.1:" + port + ", mail to " + folder);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Task.Run(() => Session(client));
            }
        }

        static void Session(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
                StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
                bool authenticated = false;
                StringBuilder to = new StringBuilder();
                writer.WriteLine("220 127.0.0.1 ESMTP stand-in ready");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string verb = line.Split(' ')[0].ToUpperInvariant();
                    string arg = line.Length > verb.Length ? line.Substring(verb.Length + 1).Trim() : "";
                    switch (verb)
                    {
                        case "EHLO":
                            writer.WriteLine("250-127.0.0.1");
                            writer.WriteLine("250-AUTH LOGIN");
                            writer.WriteLine("250 8BITMIME");
                            break;
                        case "AUTH":
                            authenticated = Auth(arg, reader, writer);
                            writer.WriteLine(authenticated ? "235 Authentication successful" : "535 Authentication failed");
                            break;
                        case "MAIL":
                            if (!authenticated)
                            {
                                writer.WriteLine("530 Authentication required");
                                break;
                            }
                            to.Clear();
                            writer.WriteLine("250 OK");
                            break;
                        case "RCPT":
                            // RCPT is accepted without a prior MAIL or login and always gets 250,
                            // whereas an SMTP server under RFC 5321 replies 503 to a recipient
                            // sent out of sequence.
                            to.Append(to.Length > 0 ? ", " : "").Append(arg.Substring(arg.IndexOf(':') + 1).Trim());
                            writer.WriteLine("250 OK");
                            break;
                        case "DATA":
                            // DATA gets 354 even when no recipient was given, whereas an SMTP
                            // server under RFC 5321 answers 503 in that case.
                            writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                            string file = Save(reader, to.ToString());
                            writer.WriteLine("250 OK queued as " + Path.GetFileName(file));
                            break;
                        case "QUIT":
                            writer.WriteLine("221 Bye");
                            return;
                        default:
                            // HELO, RSET, NOOP and VRFY land here and get 502 in this stub,
                            // although RFC 5321 lists them in the minimum a server implements.
                            writer.WriteLine("502 Command not implemented");
                            break;
                    }
                }
            }
        }

        /// <summary>AUTH LOGIN, the user name sent with the command or asked for: any user with a password is taken.</summary>
        static bool Auth(string arg, StreamReader reader, StreamWriter writer)
        {
            if (!arg.Contains(' '))
            {
                writer.WriteLine("334 VXNlcm5hbWU6");
                reader.ReadLine();
            }
            writer.WriteLine("334 UGFzc3dvcmQ6");
            return !string.IsNullOrEmpty(reader.ReadLine());
        }

        static string Save(StreamReader reader, string recipients)
        {
            StringBuilder mail = new StringBuilder();
            mail.Append("X-Envelope-To: ").Append(recipients).Append("\r\n");
            string line;
            while ((line = reader.ReadLine()) != null && line != ".")
                mail.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
            string file = Path.Combine(folder, DateTime.UtcNow.ToString("yyyyMMddHHmmssfff") + "-" + Interlocked.Increment(ref count) + ".eml");
            File.WriteAllText(file, mail.ToString());
            Console.WriteLine("mail to " + recipients + " -> " + file);
            return file;
        }
    }
}
