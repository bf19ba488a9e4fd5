/*
 * Holds a named group of server IP addresses that share one port; CurrentServerAddress does not
 * have to be one of the listed addresses.
 */
using System.Collections.Generic;
using System.Net;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 地址群组模型
    /// </summary>
    public class ServerAddressesMode
    {
        public string GroupName { get; set; } = string.Empty;

        public List<IPAddress> ServerAddresses { get; set; } = new List<IPAddress>();

        public IPAddress CurrentServerAddress { get; set; }

        public ushort ServerPort { get; set; }
    }
}
