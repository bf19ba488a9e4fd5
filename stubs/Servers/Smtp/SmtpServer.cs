// Stand-in for the mail server that DrabeTia.Page's BugReport sends crash reports to, on 127.0.0.1; port from
// the setting STANDIN_SMTP_PORT (default 18625, the Smtp setting of DrabeTia.Util's Appsettings.xml). It speaks
// plain SMTP (HELO/EHLO, MAIL, RCPT, DATA, RSET, NOOP, QUIT; no TLS, no AUTH offered) and keeps each
// mail it accepts: in Mails, and as a numbered .eml file in the folder mails/ beside the program.
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Text;

namespace StandIn.Servers.Smtp
{
    public record Mail(string From, List<string> To, string Data);

    public class SmtpServer : IStandInServer
    {
        public const int DefaultPort = 18625;
        int _count;

        /// <summary>Port to listen on (0 picks a free one, read back after Start).</summary>
        public int Port { get; set; } = int.TryParse(Environment.GetEnvironmentVariable("STANDIN_SMTP_PORT"), out var p) ? p : DefaultPort;

        /// <summary>Where each accepted mail is written; null keeps them in Mails only.</summary>
        public string Folder { get; set; } = Path.Combine(AppContext.BaseDirectory, "mails");

        public ConcurrentQueue<Mail> Mails { get; } = new();

        public string Name => $"mail server on smtp://127.0.0.1:{Port} (mails kept in {Folder})";

        public void Start() => Port = Program.Listen(Port, Serve);

        async Task Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var reader = new StreamReader(stream, Encoding.UTF8);
                    var writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
                    await writer.WriteLineAsync("220 127.0.0.1 stand-in SMTP ready");
                    string from = null;
                    var to = new List<string>();
                    for (string line; (line = await reader.ReadLineAsync()) != null;)
                    {
                        var verb = line.Split(' ', 2)[0].ToUpperInvariant();
                        var arg = line.Length > verb.Length ? line[(verb.Length + 1)..] : string.Empty;
                        switch (verb)
                        {
                            case "HELO":
                            case "EHLO":
                                await writer.WriteLineAsync("250 127.0.0.1");
                                break;
                            case "MAIL":
                                (from, to) = (Address(arg), new List<string>());
                                await writer.WriteLineAsync("250 OK");
                                break;
                            case "RCPT":
                                to.Add(Address(arg));
                                await writer.WriteLineAsync(from == null ? "503 MAIL first" : "250 OK");
                                break;
                            case "DATA":
                                if (from == null || to.Count == 0)
                                {
                                    await writer.WriteLineAsync("503 MAIL and RCPT first");
                                    break;
                                }
                                await writer.WriteLineAsync("354 End data with <CR><LF>.<CR><LF>");
                                var data = new StringBuilder();
                                for (string l; (l = await reader.ReadLineAsync()) != null && l != ".";)
                                    data.Append(l.StartsWith("..") ? l[1..] : l).Append("\r\n");
                                Keep(new Mail(from, to, data.ToString()));
                                (from, to) = (null, new List<string>());
                                await writer.WriteLineAsync("250 OK: kept");
                                break;
                            case "RSET":
                                (from, to) = (null, new List<string>());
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
                catch (IOException)
                {
                }
            }
        }

        /// <summary>"FROM:&lt;a@b&gt; SIZE=1" → "a@b".</summary>
        static string Address(string arg)
        {
            var value = arg[(arg.IndexOf(':') + 1)..].Trim();
            return value.Split(' ')[0].Trim('<', '>');
        }

        void Keep(Mail mail)
        {
            Mails.Enqueue(mail);
            var n = Interlocked.Increment(ref _count);
            if (Folder == null) return;
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Path.Combine(Folder, $"{DateTime.Now:yyyyMMddHHmmss}-{n}.eml"), mail.Data);
            Console.WriteLine($"mail from {mail.From} to {string.Join(",", mail.To)} kept");
        }
    }
}
