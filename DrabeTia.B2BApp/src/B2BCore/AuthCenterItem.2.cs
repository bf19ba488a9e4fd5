using Privotec.Core;
using Privotec.Core.Protocols;
using DrabeTia.B2BApp.B2BBase;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.XPath;

namespace DrabeTia.B2BApp.B2BCore
{
    class AuthCenterItem
    {
        public Host Host { get; private set; }
        public AuthConnectType ConnectType { get; private set; } = AuthConnectType.Http;

        /// <summary>
        /// Null means no type attribute was given, and IsSupportYwlb then accepts every value.
        /// </summary>
        List<YWLBTypes> AuthYwlbs;

        public AuthCenterItem()
        {

        }

        public bool IsSupportYwlb(YWLBTypes ywlb)
        {
            if (AuthYwlbs == null) return true;
            return AuthYwlbs.Contains(ywlb);
        }

        public List<B2BAuthIpEndWithPing> GetHostIPEndPoints()
        {
            List<B2BAuthIpEndWithPing> result = new List<B2BAuthIpEndWithPing>();
            try
            {
                // A null Host, as for non-tcp entries, and a DNS failure both yield null rather
                // than an empty list.
                if (this.Host == null) return null;
                var address = Dns.GetHostAddresses(this.Host.HostName);
                int port = this.Host.Port;

                foreach (var ip in address)
                {
                    var point = new IPEndPoint(ip, port);
                    result.Add(new B2BAuthIpEndWithPing(point, this));
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.Warning("GetHostIPEndPoints 域名解析失败 " + ex.ToString());
            }
            return null;
        }

        public static List<AuthCenterItem> Parse(IEnumerable<XElement> elements)
        {
            if (elements == null)
            {
                return new List<AuthCenterItem>();
            }
            List<AuthCenterItem> result = new List<AuthCenterItem>();

            foreach (var element in elements)
            {
                var url = element.Value;
                var type = element.Attribute("type")?.Value;
                // Entries whose text does not split into exactly two parts are dropped. A
                // malformed tcp address throws out of Parse instead.
                var item = ParseToInstance(url, type);
                if(item != null)
                    result.Add(item);
            }
            return result;
        }

        private static AuthCenterItem ParseToInstance(string url, string type)
        {
            AuthCenterItem result = new AuthCenterItem();
            var arr = Regex.Split(url, "://");
            if (arr.Length != 2) return null;
            var head = arr[0];
            var content = arr[1];

            if (head.Equals("tcp", StringComparison.CurrentCultureIgnoreCase))
            {
                result.ConnectType = AuthConnectType.Tcp;
                ParseTcpHost(content, result);
            }
            if (!string.IsNullOrWhiteSpace(type))
            {
                var values = new List<YWLBTypes>();
                // Each character of the attribute is cast to a YWLBTypes value and repeats are
                // removed, so "AAB" gives two values.
                foreach (char c in type.ToCharArray())
                {
                    YWLBTypes ywlb = (YWLBTypes)c;
                    values.Add(ywlb);
                }
                result.AuthYwlbs = values.Distinct<YWLBTypes>().ToList();
            }
            return result;
        }

        private static void ParseTcpHost(string IpAndPort, AuthCenterItem connectItem)
        {
            if (connectItem.ConnectType != AuthConnectType.Tcp)
                return;

            try
            {
                var ipStr = "";
                var portStr = "";
                //解析ipv6
                int beginIndex = IpAndPort.IndexOf("[");
                int endIndex = IpAndPort.IndexOf("]");
                if (beginIndex == -1 && endIndex == -1)
                {
                    // The plain form needs exactly one colon; otherwise the port stays empty.
                    var arr = IpAndPort.Split(':');
                    if (arr.Length == 2)
                    {
                        ipStr = arr[0];
                        portStr = arr[1];
                    }
                }
                else
                {
                    // Bracketed IPv6 form: "[::1]:8080" gives ip "::1" and port "8080".
                    ipStr = IpAndPort.Substring(beginIndex + 1, endIndex - (beginIndex + 1));
                    string tmpStr = IpAndPort.Substring(endIndex + 1);
                    portStr = tmpStr.Substring(tmpStr.IndexOf(":") + 1);
                }

                // An empty or non-numeric port makes Convert.ToInt32 throw, and the catch below
                // rewraps that exception.
                connectItem.Host = new Host(ipStr, Convert.ToInt32(portStr));//默认主源地址
            }
            catch (Exception ex)
            {
                 throw new Exception("ParseTcpHost 认证中心地址配置异常 " + ex.ToString()); 
            }
        }

    }
}
