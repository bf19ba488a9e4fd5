namespace DNSResolve
{
    /// <summary>
    /// DNS解析的日志输出（PrivotecDnsConfig.DNSLog）
    /// </summary>
    public interface ILogger
    {
        void Info(string message);
        void Error(string message);
    }
}
