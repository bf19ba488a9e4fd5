// Stand-in for the maker's web services that the code reaches with plain HTTP through the SDK's
// Globals / NetworkManager (and HttpClients that take the system proxy): an HTTP proxy endpoint on
// 127.0.0.1, port from the setting STANDIN_WEB_PORT (default 18630); runs set
// http_proxy=http://127.0.0.1:18630. It takes proxied absolute-URL requests and plain ones, and routes
// by path whatever the host: my_stock.php is forwarded to the watch-list stand-in (port setting
// STANDIN_SELFSTOCK_PORT), the rest is answered by WebAnswers from the market data file. An https URL
// arrives as CONNECT (runs set https_proxy too): the stand-in itself is the tunnel's far end and speaks
// TLS with a certificate for the host issued by its own root, which it writes as web-root.pem beside
// itself at start; a client trusts it only where a run says so (SSL_CERT_FILE=that file).
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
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

        /// <summary>The root that issues the certificates of the https hosts, made anew at each start.</summary>
        readonly X509Certificate2 _root = new CertificateRequest("CN=stand-in web root", ECDsa.Create(ECCurve.NamedCurves.nistP256), HashAlgorithmName.SHA256)
        {
            CertificateExtensions = { new X509BasicConstraintsExtension(true, false, 0, true), new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign, true) },
        }.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));

        readonly Dictionary<string, X509Certificate2> _hostCertificates = new();

        /// <summary>The certificate of an https host, issued by the root on its first CONNECT.</summary>
        X509Certificate2 CertificateFor(string host)
        {
            lock (_hostCertificates)
            {
                if (_hostCertificates.TryGetValue(host, out var certificate))
                    return certificate;
                var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
                var request = new CertificateRequest("CN=" + host, key, HashAlgorithmName.SHA256);
                var names = new SubjectAlternativeNameBuilder();
                names.AddDnsName(host);
                request.CertificateExtensions.Add(names.Build());
                request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
                using var issued = request.Create(_root, DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(30), RandomNumberGenerator.GetBytes(8));
                // a PFX round trip, as SslStream takes a server key from a stored certificate
                return _hostCertificates[host] = X509CertificateLoader.LoadPkcs12(issued.CopyWithPrivateKey(key).Export(X509ContentType.Pfx), null);
            }
        }

        /// <summary>Port to listen on (0 picks a free one, read back after Start).</summary>
        public int Port { get; set; } = int.TryParse(Environment.GetEnvironmentVariable("STANDIN_WEB_PORT"), out var p) ? p : DefaultPort;

        /// <summary>Port of the watch-list stand-in that my_stock.php requests are forwarded to.</summary>
        public int SelfStockPort { get; set; } = int.TryParse(Environment.GetEnvironmentVariable("STANDIN_SELFSTOCK_PORT"), out var p) ? p : SelfStockServer.DefaultPort;

        public string Name => $"web services proxy on http://127.0.0.1:{Port} (http_proxy)";

        public void Start()
        {
            Port = Program.Listen(Port, Serve);
            File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "web-root.pem"), _root.ExportCertificatePem());
        }

        async Task Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    Stream stream = client.GetStream();
                    var read = await Program.ReadHttpRequest(stream);
                    if (read?.Line[0] == "CONNECT")
                    {
                        await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
                        var tls = new SslStream(stream);
                        await tls.AuthenticateAsServerAsync(CertificateFor(read.Line[1].Split(':')[0]));
                        stream = tls;
                        read = await Program.ReadHttpRequest(stream);
                    }
                    if (read == null) return;
                    var (request, headers, body) = (read.Line, read.Headers, read.Body);
                    var uri = new Uri(request[1].StartsWith('/') ? "http://" + (headers.GetValueOrDefault("Host") ?? "localhost") + request[1] : request[1]);
                    if (uri.AbsolutePath.EndsWith("/my_stock.php"))
                    {
                        await Forward(stream, read.Head.Concat(body).ToArray());
                        return;
                    }
                    var answer = Answers.Answer(request[0], uri, headers, body);
                    await Program.Reply(stream, answer == null ? 404 : 200, answer?.ContentType ?? "text/plain", answer?.Body ?? Array.Empty<byte>());
                }
                catch (Exception e) when (e is IOException or AuthenticationException or FormatException or SocketException or UriFormatException or IndexOutOfRangeException)
                {
                }
            }
        }

        /// <summary>Hands the request to the watch-list stand-in and copies its reply back.</summary>
        async Task Forward(Stream stream, byte[] request)
        {
            using var upstream = new TcpClient();
            await upstream.ConnectAsync(IPAddress.Loopback, SelfStockPort);
            var target = upstream.GetStream();
            await target.WriteAsync(request);
            await target.CopyToAsync(stream);
        }
    }
}
