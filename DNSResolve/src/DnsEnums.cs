namespace DNSResolve
{
    /// <summary>
    /// 解析状态
    /// </summary>
    public enum DnsResolveStatus
    {
        DnsUnResolved,
        DnsResolveSuccess,
        DnsResolveFailed,
        DnsResolveTimeout,
    }

    /// <summary>
    /// 缓存的地址类型（值为DNS查询类型）
    /// </summary>
    public enum IPCacheType
    {
        IPv4 = 1,
        IPv6 = 28,
    }

    /// <summary>
    /// 缓存文件的读写
    /// </summary>
    public interface IDnsFileStreamHandler
    {
        string ReadFile(string path);
        void WriteFile(string path, string content);
    }

    /// <summary>
    /// 解析异常上报
    /// </summary>
    public interface IDnsElkHandler
    {
        void SendElk(ErrorMessage message);
    }
}
