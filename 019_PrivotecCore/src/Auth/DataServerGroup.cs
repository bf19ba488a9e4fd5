using System.Net;
using System.Runtime.InteropServices;

namespace Privotec.Core
{
    public enum DataServerGroupPriority
    {
        Major,
        Minor,
    }

    /// <summary>
    /// 通行证中的一组行情服务器：地址、端口和它提供的服务标签
    /// </summary>
    public class DataServerGroup
    {
        public string HostOrIp { get; set; }
        public ushort Port { get; set; }
        public string TagString { get; set; }
        public string[] ServiceTags { get; set; } = { "" };
        public DataServerGroupPriority Priority { get; set; }

        /// <summary>已解析好的地址；为空时按 HostOrIp 解析</summary>
        public List<IPAddress> FixAddressList { get; set; } = new List<IPAddress>();

        public async Task<List<IPAddress>> GetAddressList()
        {
            if (FixAddressList.Count > 0)
            {
                return FixAddressList;
            }
            return IPAddress.TryParse(HostOrIp, out var ip) ? new List<IPAddress> { ip } : (await Dns.GetHostAddressesAsync(HostOrIp)).ToList();
        }
    }
}

namespace Privotec.Core.Protocols
{
    /// <summary>
    /// 行情服务器认证包的包头：总长度、认证类型（6 = 通行证）和签名长度，其后是签名和通行证
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AuthPackHead
    {
        public short TotalSize;
        public byte AuthType;
        public short SignatureLength;
    }
}
