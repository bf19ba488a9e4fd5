/*
 * Host name (or IP address) and port of one auth centre server, parsed from res/Product.xml.
 */
namespace DrabeTia.B2BApp.B2BCore
{
    class Host
    {
        public string HostName { get; }

        public int Port { get; }

        public Host(string hostName, int port)
        {
            HostName = hostName;
            Port = port;
        }
    }
}
