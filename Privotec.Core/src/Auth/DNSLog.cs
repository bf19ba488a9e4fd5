using System.Diagnostics;
using DNSResolve;

namespace Privotec.Core
{
    /// <summary>
    /// SDK给DNS解析提供的日志
    /// </summary>
    public class DNSLog : ILogger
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
