// Stand-in for the maker's servers: hosts every stand-in server of this folder on 127.0.0.1.
// Each server is a class implementing IStandInServer; all of them are started here.
using System.Net;
using System.Net.Sockets;

namespace StandIn.Servers
{
    public interface IStandInServer
    {
        string Name { get; }
        void Start();
    }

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
