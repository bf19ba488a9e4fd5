// Stand-in for the maker's web services that the code reaches with plain HTTP through the SDK's
// Globals / NetworkManager (and HttpClients that take the system proxy): an HTTP proxy endpoint on
// 127.0.0.1, port from the setting STANDIN_WEB_PORT (default 18630); runs set
// http_proxy=http://127.0.0.1:18630. It takes proxied absolute-URL requests and plain ones, and routes
// by path whatever the host: my_stock.php is forwarded to the watch-list stand-in (port setting
// STANDIN_SELFSTOCK_PORT), the rest is answered by WebAnswers from the market data file. An https URL
// arrives as CONNECT: it is refused (no TLS interception), so https callers are not served.
using System.Net;
using System.Net.Sockets;
using System.Text;
using StandIn.Servers.Quote;
using StandIn.Servers.SelfStock;

namespace StandIn.Servers.Web
{
    public class WebServer : IStandInServer
    {
        public const int DefaultPort = 18630;


        public WebServer()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null && Answers == null; dir = dir.Parent)
                foreach (var path in new[] { "Quote/data/market.json", "stubs/Servers/Quote/data/market.json" })
                    if (Answers == null && File.Exists(Path.Combine(dir.FullName, path)))
                        Answers = new WebAnswers(new MarketData(Path.Combine(dir.FullName, path)));
            if (Answers == null)
                throw new FileNotFoundException("Quote/data/market.json not found");
        }

        public WebAnswers Answers { get; }

        /// <summary>Port to listen on (0 picks a free one, read back after Start).</summary>
        public int Port { get; set; } = int.TryParse(Environment.GetEnvironmentVariable("STANDIN_WEB_PORT"), out var p) ? p : DefaultPort;

        /// <summary>Port of the watch-list stand-in that my_stock.php requests are forwarded to.</summary>
        public int SelfStockPort { get; set; } = int.TryParse(Environment.GetEnvironmentVariable("STANDIN_SELFSTOCK_PORT"), out var p) ? p : SelfStockServer.DefaultPort;

        public string Name => $"web services proxy on http://127.0.0.1:{Port} (http_proxy)";

        public void Start()
        {
            Port = Program.Listen(Port, Serve);
        }

        async Task Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var head = new List<byte>();
                    while (head.Count < 4 || Encoding.ASCII.GetString(head.GetRange(head.Count - 4, 4).ToArray()) != "\r\n\r\n")
                    {
                        int b = stream.ReadByte();
                        if (b < 0) return;
                        head.Add((byte)b);
                    }
                    var lines = Encoding.ASCII.GetString(head.ToArray()).Split("\r\n");
                    var request = lines[0].Split(' ');
                    var headers = lines.Skip(1).Select(l => l.Split(':', 2)).Where(kv => kv.Length == 2)
                        .GroupBy(kv => kv[0].Trim(), StringComparer.OrdinalIgnoreCase).ToDictionary(g => g.Key, g => g.Last()[1].Trim(), StringComparer.OrdinalIgnoreCase);
                    var body = new byte[int.Parse(headers.GetValueOrDefault("Content-Length") ?? "0")];
                    for (int read = 0; read < body.Length;)
                    {
                        int n = await stream.ReadAsync(body.AsMemory(read));
                        if (n == 0) return;
                        read += n;
                    }
                    if (request[0] == "CONNECT")
                    {
                        await Reply(stream, 501, "text/plain", Encoding.ASCII.GetBytes("https is not served by this stand-in"));
                        return;
                    }
                    var uri = new Uri(request[1].StartsWith('/') ? "http://" + (headers.GetValueOrDefault("Host") ?? "localhost") + request[1] : request[1]);
                    if (uri.AbsolutePath.EndsWith("/my_stock.php"))
                    {
                        await Forward(stream, head.Concat(body).ToArray());
                        return;
                    }
                    var answer = Answers.Answer(request[0], uri, headers, body);
                    await Reply(stream, answer == null ? 404 : 200, answer?.ContentType ?? "text/plain", answer?.Body ?? Array.Empty<byte>());
                }
                catch (Exception e) when (e is IOException or FormatException or SocketException or UriFormatException or IndexOutOfRangeException)
                {
                }
            }
        }

        /// <summary>Hands the request to the watch-list stand-in and copies its reply back.</summary>
        async Task Forward(NetworkStream stream, byte[] request)
        {
            using var upstream = new TcpClient();
            await upstream.ConnectAsync(IPAddress.Loopback, SelfStockPort);
            var target = upstream.GetStream();
            await target.WriteAsync(request);
            await target.CopyToAsync(stream);
        }

        static async Task Reply(NetworkStream stream, int status, string contentType, byte[] body)
        {
            var reason = status switch { 200 => "OK", 404 => "Not Found", _ => "Not Implemented" };
            var header = $"HTTP/1.1 {status} {reason}\r\nContent-Type: {contentType}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n";
            await stream.WriteAsync(Encoding.ASCII.GetBytes(header).Concat(body).ToArray());
        }
    }
}
