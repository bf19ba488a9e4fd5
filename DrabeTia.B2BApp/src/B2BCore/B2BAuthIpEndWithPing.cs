/*
 * Pairs one resolved endpoint with its source configuration entry and a connect time used for
 * ranking.
 */
using System.Net;

namespace DrabeTia.B2BApp.B2BCore
{
    /// <summary>
    /// 连接认证中心的过程中会先解析出来多个服务器地址
    /// 每个服务器都会尝试连接
    /// 用连接成功后的时间来进一步给服务器排序
    /// </summary>
    class B2BAuthIpEndWithPing
    {
        public IPEndPoint IPEndPoint { get; set; }
        public AuthCenterItem AuthCenterItem { get; set; }
        public long PingTime { get; set; }
        public B2BAuthIpEndWithPing(IPEndPoint ipEnd, AuthCenterItem authItem)
        {
            AuthCenterItem = authItem;
            IPEndPoint = ipEnd;
            // Starts at the largest value, so an untimed endpoint ranks after every measured one.
            PingTime = long.MaxValue;
        }
    }
}
