using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Privotec.Core
{
    /// <summary>
    /// 测速结果：连上站点所用的毫秒数
    /// </summary>
    public class SpeedResult
    {
        public bool IsSuccess { get; init; }

        public ulong TotalMilliseconds { get; init; }
    }

    /// <summary>
    /// 站点测速：与站点建立一次 TCP 连接并计时，3 秒内连不上即为失败
    /// </summary>
    public static class SpeedSession
    {
        private const int TimeoutMilliseconds = 3000;

        public static async Task<SpeedResult> SpeedAsync(IPEndPoint endPoint)
        {
            using var client = new TcpClient(endPoint.AddressFamily);
            using var cancel = new CancellationTokenSource(TimeoutMilliseconds);
            var watch = Stopwatch.StartNew();
            try
            {
                await client.ConnectAsync(endPoint, cancel.Token);
            }
            catch (Exception e) when (e is SocketException or OperationCanceledException)
            {
                return new SpeedResult();
            }
            return new SpeedResult { IsSuccess = true, TotalMilliseconds = (ulong)watch.ElapsedMilliseconds };
        }
    }
}
