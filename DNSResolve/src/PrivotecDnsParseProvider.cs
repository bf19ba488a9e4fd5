using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace DNSResolve
{
    /// <summary>
    /// 域名解析：先查缓存（DnsCacheFilePath），过期后通过UDP向DNS服务器查询（DnsIsEnableJalsavanDns），
    /// 失败时用系统解析；都失败时继续使用过期的缓存地址。
    /// </summary>
    public class PrivotecDnsParseProvider
    {
        public static PrivotecDnsParseProvider Instance { get; } = new PrivotecDnsParseProvider();

        const int DefaultTtlSeconds = 600;
        const int UdpTimeoutMilliseconds = 2000;

        PrivotecDnsConfig _config = new PrivotecDnsConfig();
        Dictionary<string, DnsResolveResult> _cache = new Dictionary<string, DnsResolveResult>(StringComparer.OrdinalIgnoreCase);
        readonly object _lock = new object();

        public void DnsInit(PrivotecDnsConfig config)
        {
            _config = config ?? new PrivotecDnsConfig();
            lock (_lock)
            {
                _cache = new Dictionary<string, DnsResolveResult>(StringComparer.OrdinalIgnoreCase);
                try
                {
                    string path = _config.DnsCacheFilePath;
                    string json = string.IsNullOrEmpty(path) ? null
                        : _config.DnsFileHandler != null ? _config.DnsFileHandler.ReadFile(path)
                        : File.Exists(path) ? File.ReadAllText(path) : null;
                    if (!string.IsNullOrEmpty(json))
                    {
                        foreach (var item in JsonSerializer.Deserialize<Dictionary<string, DnsResolveResult>>(json))
                            _cache[item.Key] = item.Value;
                    }
                    _config.DNSLog?.Info($"DnsInit {_config.DnsClientSign}: {_cache.Count} cached domains");
                }
                catch (Exception ex)
                {
                    _config.DNSLog?.Error("DnsInit read cache failed: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// 解析域名，返回IPv4在前的地址列表；IP字符串原样返回
        /// </summary>
        public async Task<List<IPAddress>> GetIPAddressesAsync(string domain)
        {
            if (IPAddress.TryParse(domain, out var ip))
                return new List<IPAddress> { ip };
            DnsResolveResult result;
            lock (_lock)
            {
                if (!_cache.TryGetValue(domain, out result))
                    _cache[domain] = result = new DnsResolveResult();
            }
            if (result.IPCache.Count == 0 || result.IPCache.Values.Any(c => c.ExpirationDate <= DateTime.Now))
                await ResolveAsync(domain, result);
            return result.IPCache.OrderBy(c => c.Key).SelectMany(c => c.Value.IPAddresses).Select(IPAddress.Parse).ToList();
        }

        async Task ResolveAsync(string domain, DnsResolveResult result)
        {
            var watch = Stopwatch.StartNew();
            result.StartResolveTime = DateTime.Now;
            var fresh = new Dictionary<IPCacheType, IPConfig>();
            string funcName = nameof(QueryUdpAsync);
            try
            {
                if (_config.DnsIsEnableJalsavanDns)
                {
                    foreach (IPCacheType type in Enum.GetValues(typeof(IPCacheType)))
                    {
                        var packet = await QueryUdpAsync(domain, type);
                        result.StatusCode = packet.UDPStatus;
                        var config = packet.UDPStatus == DnsResolveStatus.DnsResolveSuccess ? ParseAnswer(packet.UDPData.Buffer, type) : null;
                        if (config != null)
                            fresh[type] = config;
                    }
                }
                if (fresh.Count == 0)
                {
                    funcName = nameof(Dns.GetHostAddressesAsync);
                    foreach (var group in (await Dns.GetHostAddressesAsync(domain)).GroupBy(a => a.AddressFamily))
                    {
                        fresh[group.Key == AddressFamily.InterNetworkV6 ? IPCacheType.IPv6 : IPCacheType.IPv4] = new IPConfig
                        {
                            ExpirationDate = DateTime.Now.AddSeconds(DefaultTtlSeconds),
                            IPAddresses = group.Select(a => a.ToString()).ToList(),
                        };
                    }
                }
                result.StatusCode = fresh.Count > 0 ? DnsResolveStatus.DnsResolveSuccess : DnsResolveStatus.DnsResolveFailed;
            }
            catch (Exception ex)
            {
                result.StatusCode = DnsResolveStatus.DnsResolveFailed;
                Report(domain, result, funcName, ex.Message, watch.Elapsed.TotalMilliseconds);
            }
            result.ResolveTime = watch.Elapsed.TotalMilliseconds;
            result.LastResolveTime = DateTime.Now;
            if (result.StatusCode == DnsResolveStatus.DnsResolveSuccess)
            {
                result.IPCache = fresh;
                SaveCache();
            }
        }

        void Report(string domain, DnsResolveResult result, string funcName, string message, double elapsed)
        {
            _config.DNSLog?.Error($"resolve {domain} failed in {funcName}: {message}");
            _config.DnsElkHandler?.SendElk(new ErrorMessage
            {
                DnsResolveStatus = result.StatusCode,
                Domain = domain,
                FuncName = funcName,
                Message = message,
                ResolveDomainTime = elapsed,
            });
        }

        void SaveCache()
        {
            string path = _config.DnsCacheFilePath;
            if (string.IsNullOrEmpty(path))
                return;
            try
            {
                string json;
                lock (_lock)
                {
                    json = JsonSerializer.Serialize(_cache.Where(c => c.Value.IPCache.Count > 0).ToDictionary(c => c.Key, c => c.Value));
                }
                if (_config.DnsFileHandler != null)
                {
                    _config.DnsFileHandler.WriteFile(path, json);
                }
                else
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                    File.WriteAllText(path, json);
                }
            }
            catch (Exception ex)
            {
                _config.DNSLog?.Error("save dns cache failed: " + ex.Message);
            }
        }

        /// <summary>
        /// 向本机配置的DNS服务器发送一次查询
        /// </summary>
        async Task<UDPPakcet> QueryUdpAsync(string domain, IPCacheType type)
        {
            var server = NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(n => n.GetIPProperties().DnsAddresses)
                .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
            if (server == null)
                return new UDPPakcet { UDPStatus = DnsResolveStatus.DnsResolveFailed };
            // 头部：随机ID、递归查询、一个问题
            var query = new List<byte> { (byte)Random.Shared.Next(256), (byte)Random.Shared.Next(256), 1, 0, 0, 1, 0, 0, 0, 0, 0, 0 };
            foreach (var label in domain.TrimEnd('.').Split('.'))
            {
                query.Add((byte)label.Length);
                query.AddRange(Encoding.ASCII.GetBytes(label));
            }
            query.AddRange(new byte[] { 0, 0, (byte)type, 0, 1 });
            using var udp = new UdpClient(AddressFamily.InterNetwork);
            await udp.SendAsync(query.ToArray(), query.Count, new IPEndPoint(server, 53));
            var receive = udp.ReceiveAsync();
            if (await Task.WhenAny(receive, Task.Delay(UdpTimeoutMilliseconds)) != receive)
                return new UDPPakcet { UDPStatus = DnsResolveStatus.DnsResolveTimeout };
            var data = receive.Result;
            bool ok = data.Buffer.Length > 12 && data.Buffer[0] == query[0] && data.Buffer[1] == query[1] && (data.Buffer[3] & 0x0F) == 0;
            return new UDPPakcet { UDPStatus = ok ? DnsResolveStatus.DnsResolveSuccess : DnsResolveStatus.DnsResolveFailed, UDPData = data };
        }

        /// <summary>
        /// 取应答中该类型的地址，过期时间取最小TTL；没有地址时返回null
        /// </summary>
        static IPConfig ParseAnswer(byte[] buffer, IPCacheType type)
        {
            int answers = BinaryPrimitives.ReadUInt16BigEndian(buffer.AsSpan(6));
            int pos = SkipName(buffer, 12) + 4;
            var config = new IPConfig();
            uint ttl = uint.MaxValue;
            for (int i = 0; i < answers; i++)
            {
                pos = SkipName(buffer, pos);
                int rrType = BinaryPrimitives.ReadUInt16BigEndian(buffer.AsSpan(pos));
                uint rrTtl = BinaryPrimitives.ReadUInt32BigEndian(buffer.AsSpan(pos + 4));
                int length = BinaryPrimitives.ReadUInt16BigEndian(buffer.AsSpan(pos + 8));
                pos += 10;
                if (rrType == (int)type)
                {
                    config.IPAddresses.Add(new IPAddress(buffer.AsSpan(pos, length)).ToString());
                    ttl = Math.Min(ttl, rrTtl);
                }
                pos += length;
            }
            if (config.IPAddresses.Count == 0)
                return null;
            config.ExpirationDate = DateTime.Now.AddSeconds(ttl);
            return config;
        }

        static int SkipName(byte[] buffer, int pos)
        {
            while (buffer[pos] != 0)
            {
                if ((buffer[pos] & 0xC0) == 0xC0)
                    return pos + 2;
                pos += buffer[pos] + 1;
            }
            return pos + 1;
        }
    }
}
