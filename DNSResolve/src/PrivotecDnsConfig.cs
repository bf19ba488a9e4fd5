/*
 * Settings bag supplying a client sign, logger, cache file path and handlers for file and Elk
 * output; the boolean defaults to true, the rest start null.
 */
using DNSResolve;

namespace DNSResolve
{
    public class PrivotecDnsConfig
    {
        /// <summary>
        /// 启用ths 的dns，默认true
        /// </summary>
        public bool DnsIsEnableJalsavanDns { get; set; } = true;
        public string DnsClientSign { get; set; }
        public ILogger DNSLog { get; set; }
        public IDnsFileStreamHandler DnsFileHandler { get; set; }
        public string DnsCacheFilePath { get; set; }
        public IDnsElkHandler DnsElkHandler { get; set; }
    }
}
