/*
 * Pairs a received UDP datagram with a resolve status recorded for it.
 */
using System.Net.Sockets;

namespace DNSResolve
{

    class UDPPakcet
    {
        internal DnsResolveStatus UDPStatus;
        internal UdpReceiveResult UDPData;
    }
}
