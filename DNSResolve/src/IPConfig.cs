/*
 * A list of IP address strings with the date the entry expires.
 */
using System;
using System.Collections.Generic;

namespace DNSResolve
{
    public class IPConfig
    {
        public DateTime ExpirationDate { get; set; }
        public List<string> IPAddresses { get; set; } = new List<string>();
    }
}
