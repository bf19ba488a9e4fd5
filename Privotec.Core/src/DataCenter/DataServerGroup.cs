using System.Net;
using DNSResolve;

namespace Privotec.Core.Protocols
{
    public enum DataServerGroupPriority { Major, Minor, Fixed, Normal }

    /// <summary>A group of quote servers from the passport: one port, the hosts that serve it, and the
    /// service tags a request names to reach it.</summary>
    public class DataServerGroup
    {
        public string HostOrIp { get; set; }
        public ushort Port { get; set; }
        public string TagString { get; set; }
        public string[] ServiceTags { get; set; } = { "" };
        public DataServerGroupPriority Priority { get; set; }
        public List<IPAddress> FixAddressList { get; set; } = new();

        /// <summary>The fixed addresses, else those the host name resolves to.</summary>
        public async Task<IEnumerable<IPAddress>> GetAddressList()
        {
            if (FixAddressList is { Count: > 0 })
                return FixAddressList;
            return string.IsNullOrEmpty(HostOrIp) ? Array.Empty<IPAddress>() : await PrivotecDnsParseProvider.Instance.GetIPAddressesAsync(HostOrIp);
        }

        public override string ToString() => $"{HostOrIp}:{Port} [{string.Join(',', ServiceTags ?? Array.Empty<string>())}]";
    }
}
