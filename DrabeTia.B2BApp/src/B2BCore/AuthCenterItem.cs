using DrabeTia.B2BApp.B2BBase;
using Privotec.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Privotec.Core;

namespace DrabeTia.B2BApp.B2BCore
{
    /// <summary>
    /// 认证中心配置
    /// </summary>
    class AuthCenterItem
    {
        /// <summary>
        /// 域名和端口
        /// </summary>
        public Host Host { get; private set; }

        /// <summary>
        /// 支持的业务类型 认证中心配置
        /// </summary>
        List<YWLBTypes> AuthYwlbs;

        /// <summary>
        /// 连接认证中心的方式
        /// </summary>
        public AuthConnectType ConnectType { get; private set; } = AuthConnectType.Http;              // 连接认证中心的方式

        /// <summary>
        /// 判断是否支持业务
        /// </summary>
        /// <param name="ywlb"></param>
        /// <returns></returns>
        public bool IsSupportYwlb(YWLBTypes ywlb)
        {
            // Null means no type attribute was given, so the entry accepts every business type; a
            // non-empty type attribute limits it to the listed ones.
            if (AuthYwlbs == null)
                return true;
            return AuthYwlbs.Contains(ywlb);
        }
        /// <summary>
        /// 解析出认证中心的服务器地址
        /// </summary>
        /// <returns></returns>
        public List<B2BAuthIpEndWithPing> GetHostIPEndPoints()
        {
            List<B2BAuthIpEndWithPing> B2BAuthIpEndPointWithPing = new List<B2BAuthIpEndWithPing>();
            try
            {
                // Host is only set for tcp addresses, so any other protocol leaves it null and the
                // caller gets null rather than an empty list.
                if (Host == null)
                {
                    return null;
                }
                // DNS can return several addresses; each becomes its own endpoint with the same
                // port. A lookup failure is logged below and also yields null.
                var hostAddress = System.Net.Dns.GetHostAddresses(Host.HostName);
                int port = Host.Port;
                foreach (var ipadresss in hostAddress)
                {

                    var endPonit = new IPEndPoint(ipadresss, port);
                    B2BAuthIpEndPointWithPing.Add(new B2BAuthIpEndWithPing(endPonit, this));

                }

                return B2BAuthIpEndPointWithPing;
            }
            catch (Exception ex)
            {
                Logger.Warning("GetHostIPEndPoints 域名解析失败 " + ex.ToString(), true);
            }
            return null;
        }

        /// <summary>
        /// 解析成认证中心Item列表
        /// </summary>
        /// <param name="elements"></param>
        /// <returns></returns>
        public static List<AuthCenterItem> Parse(IEnumerable<XElement> elements)
        {
            if (elements == null) return new List<AuthCenterItem>();
            var authCenters = new List<AuthCenterItem>();

            foreach (var element in elements)
            {
                // The element text is the address and the optional type attribute lists business
                // types. Entries that do not split are dropped, while a malformed tcp host throws
                // out of ParseTcpHost and aborts the whole parse.
                var url = element.Value;
                var type = element.Attribute("type")?.Value;
                var item = ParseToInstance(url, type);
                if (item != null)
                    authCenters.Add(item);
            }
            return authCenters;
        }

        private static AuthCenterItem ParseToInstance(string url, string type)
        {
            var item = new AuthCenterItem();

            var urlSplitArray = Regex.Split(url, "://");

            if (urlSplitArray.Length != 2)
            {
                return null;
            }
            var protocol = urlSplitArray[0];
            var remote = urlSplitArray[1];

            // The protocol is matched case-insensitively; anything other than tcp keeps the
            // default Http connect type and leaves Host unset.
            if (protocol.Equals("tcp", StringComparison.CurrentCultureIgnoreCase))
            {
                item.ConnectType = AuthConnectType.Tcp;
                ParseTcpHost(remote, item);
            }

            if (!string.IsNullOrWhiteSpace(type))
            {
                var ywlbs = new List<YWLBTypes>();
                foreach (var type_char in type.ToCharArray())
                {
                    // Each character is cast to the enum by its code value, so the attribute must
                    // use the enum's character codes; Distinct drops repeats such as the same
                    // letter given twice.
                    var ywlb = (YWLBTypes)type_char;
                    ywlbs.Add(ywlb);
                }
                item.AuthYwlbs = ywlbs.Distinct().ToList();

            }
            return item;
        }

        private static void ParseTcpHost(string IpAndPort, AuthCenterItem connectItem)
        {
            // Only tcp entries get past this check, since ParseToInstance sets ConnectType before
            // the call.
            if (connectItem.ConnectType != AuthConnectType.Tcp)
            {
                return;
            }

            try
            {
                string ip = "";
                string port = "";
                int ipBeginIndex = IpAndPort.IndexOf("[");
                // Square brackets mark an IPv6 literal, which itself contains colons and so cannot
                // be split on ':'.
                int ipEndIndex = IpAndPort.IndexOf("]");
                //ipv4
                if (ipBeginIndex == -1 && ipEndIndex == -1)
                {
                    string[] IPv4Port = IpAndPort.Split(':');

                    // Text such as "host:80:90" does not split into exactly two parts, so ip and
                    // port stay empty and Convert.ToInt32 fails, which the catch turns into a
                    // configuration error.
                    if (IPv4Port.Length == 2)
                    {
                        ip = IPv4Port[0];
                        port = IPv4Port[1];
                    }
                }
                else
                {//ipv6
                    // For "[fe80::1]:9000" the text between the brackets gives "fe80::1", and the
                    // port is what follows the first colon after ']', here "9000".
                    ip = IpAndPort.Substring(ipBeginIndex + 1, ipEndIndex - (ipBeginIndex + 1));

                    string str = IpAndPort.Substring(ipEndIndex + 1);
                    port = str.Substring(str.IndexOf(":") + 1);
                }
                connectItem.Host = new Host(ip, Convert.ToInt32(port));
            }
            catch (Exception ex)
            {
                // Every parsing failure surfaces as one Exception carrying the original error
                // text, so it reaches the caller of Parse.
                throw new Exception("ParseTcpHost 认证中心地址配置异常 " + ex.ToString());
            }
        }
    }
}
