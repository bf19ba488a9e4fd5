/*
 * Carries the details of one resolve report: status, cache type, timing, domain, calling method
 * and text.
 */
using System;

namespace DNSResolve
{
    public class ErrorMessage
    {
        public DnsResolveStatus DnsResolveStatus;
        public IPCacheType Type;
        public double ResolveDomainTime;
        public string Domain;
        public string FuncName;

        public string Message;
    }
}
