/*
 * Holds one resolve outcome; only the IPCache map, keyed by cache type, goes into JSON, while
 * timing and status stay out.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace DNSResolve
{
    public class DnsResolveResult
    {
        [JsonIgnore]
        public double ResolveTime = 0;
        [JsonIgnore]
        public DateTime StartResolveTime;
        public Dictionary<IPCacheType, IPConfig> IPCache { get; set; } = new Dictionary<IPCacheType, IPConfig>();
        [JsonIgnore]
        public DnsResolveStatus StatusCode = DnsResolveStatus.DnsUnResolved;
        /// <summary>
        /// Starts at DateTime.MinValue until something assigns a resolve time.
        /// </summary>
        [JsonIgnore]
        public DateTime LastResolveTime = DateTime.MinValue;
    }
}
