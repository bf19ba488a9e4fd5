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
                    var read = await Program.ReadHttpRequest(stream);
                    if (read == null) return;
                    var (request, headers, body) = (read.Line, read.Headers, read.Body);
                    if (request[0] == "CONNECT")
                    {
                        await Program.Reply(stream, 501, "text/plain", Encoding.ASCII.GetBytes("https is not served by this stand-in"));
                        return;
                    }
                    var uri = new Uri(request[1].StartsWith('/') ? "http://" + (headers.GetValueOrDefault("Host") ?? "localhost") + request[1] : request[1]);
                    if (uri.AbsolutePath.EndsWith("/my_stock.php"))
                    {
                        await Forward(stream, read.Head.Concat(body).ToArray());
                        return;
                    }
                    var answer = Answers.Answer(request[0], uri, headers, body);
                    await Program.Reply(stream, answer == null ? 404 : 200, answer?.ContentType ?? "text/plain", answer?.Body ?? Array.Empty<byte>());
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
    }
}
