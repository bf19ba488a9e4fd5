// Stand-in for the maker's servers: hosts every stand-in server of this folder on 127.0.0.1.
// Each server is a class implementing IStandInServer; all of them are started here.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace StandIn.Servers
{
    public interface IStandInServer
    {
        string Name { get; }
        void Start();
    }

    /// <summary>One HTTP request read off a connection: request line, headers, raw head and body.</summary>
    public record HttpRequest(string[] Line, Dictionary<string, string> Headers, byte[] Head, byte[] Body);

    public static class Program
    {
        /// <summary>Listens on 127.0.0.1:port (0 picks a free one), hands each connection to serve, returns the port bound.</summary>
        public static int Listen(int port, Func<TcpClient, Task> serve)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    var client = await listener.AcceptTcpClientAsync();
                    _ = Task.Run(() => serve(client));
                }
            });
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        /// <summary>Reads one HTTP request; null when the peer closes first.</summary>
        public static async Task<HttpRequest> ReadHttpRequest(Stream stream)
        {
            var head = new List<byte>();
            while (head.Count < 4 || Encoding.ASCII.GetString(head.GetRange(head.Count - 4, 4).ToArray()) != "\r\n\r\n")
            {
                int b = stream.ReadByte();
                if (b < 0) return null;
                head.Add((byte)b);
            }
            var lines = Encoding.ASCII.GetString(head.ToArray()).Split("\r\n");
            var headers = lines.Skip(1).Select(l => l.Split(':', 2)).Where(kv => kv.Length == 2)
                .GroupBy(kv => kv[0].Trim(), StringComparer.OrdinalIgnoreCase).ToDictionary(g => g.Key, g => g.Last()[1].Trim(), StringComparer.OrdinalIgnoreCase);
            var body = new byte[int.Parse(headers.GetValueOrDefault("Content-Length") ?? "0")];
            for (int read = 0; read < body.Length;)
            {
                int n = await stream.ReadAsync(body.AsMemory(read));
                if (n == 0) return null;
                read += n;
            }
            return new HttpRequest(lines[0].Split(' '), headers, head.ToArray(), body);
        }

        public static async Task Reply(Stream stream, int status, string contentType, byte[] body)
        {
            var reason = status switch { 200 => "OK", 404 => "Not Found", _ => "Not Implemented" };
            var header = $"HTTP/1.1 {status} {reason}\r\nContent-Type: {contentType}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n";
            await stream.WriteAsync(Encoding.ASCII.GetBytes(header).Concat(body).ToArray());
        }

        public static void StartAll()
        {
            foreach (var type in typeof(Program).Assembly.GetTypes()
                .Where(t => typeof(IStandInServer).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface))
            {
                var server = (IStandInServer)Activator.CreateInstance(type);
                server.Start();
                Console.WriteLine($"{server.Name} started");
            }
        }

        public static void Main(string[] args)
        {
            StartAll();
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
