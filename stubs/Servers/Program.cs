// Stand-in for the maker's servers: hosts every stand-in server of this folder on 127.0.0.1.
// Each server is a class implementing IStandInServer; all of them are started here.
namespace StandIn.Servers
{
    public interface IStandInServer
    {
        string Name { get; }
        void Start();
    }

    public static class Program
    {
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
