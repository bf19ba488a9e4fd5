/*
 * Pairs an endpoint with its AuthCenterItem and a ping time.
 */
using System.Net;

namespace DrabeTia.B2BApp.B2BCore
{
    internal class B2BAuthIpEndWithPing
    {
        public IPEndPoint IPEndPoint { get; set; }

        public AuthCenterItem AuthCenterItem { get; set; }

        public long PingTime { get; set; }

        public B2BAuthIpEndWithPing(IPEndPoint ipEnd, AuthCenterItem authItem)
        {
            AuthCenterItem = authItem;
            IPEndPoint = ipEnd;
            // Starts at long.MaxValue, the largest possible value, so any real time compares
            // lower.
            PingTime = long.MaxValue;
        }
    }
}
