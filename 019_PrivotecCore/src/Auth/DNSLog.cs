using System.Diagnostics;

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

namespace Privotec.Core
{
    /// <summary>
    /// SDK给DNS解析提供的日志
    /// </summary>
    public class DNSLog : DNSResolve.ILogger
    {
        public void Info(string message)
        {
            Trace.WriteLine("[DNS] " + message);
        }

        public void Error(string message)
        {
            Trace.TraceError("[DNS] " + message);
        }
    }
}
