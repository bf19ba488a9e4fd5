/*
 * Obtains a user token from an authentication center over TCP. AuthAsync first tries a passport
 * cached on disk for the account and business type, and reuses it only while its signvalid hour is
 * still ahead and its server-info hash passes CheckPassportSHA256. Otherwise it builds URL-style
 * login and password strings and sends them to each candidate endpoint in ping order until one
 * answers. The reply is then wrapped into an XML token. Setting AuthCenterItemList rebuilds the
 * endpoint list and starts pinging each endpoint. The ping times written back into each entry
 * decide the order in which endpoints are tried.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Linq;
using Avalonia.Controls.ApplicationLifetimes;
using Privotec.Core;
using DrabeTia.B2BApp.B2BBase;
using DrabeTia.B2BApp.UI;
using Privotec.Core.Auth.V1;
using Newtonsoft.Json.Linq;
using DrabeTia.B2BApp.B2BModule.StockTrade;
using DrabeTia.Page.Windows;
using DrabeTia.Page.Pages;
using Privotec.Core.Protocols;
using Newtonsoft.Json;
using Privotec.Sdk;
using Privotec.Cbas;
using Avalonia.Threading;
using System.Diagnostics;

namespace DrabeTia.B2BApp.B2BCore
{
    internal class AuthCenterTcpB2B : IAuthCenterB2B
    {
        private List<AuthCenterItem> _authCenterItemList;

        /// <summary>
        /// Endpoints gathered from the items that return any, each carrying the ping time that
        /// OrderIPEndPointGetIPEndPoints sorts by. The whole list is replaced each time
        /// AuthCenterItemList is set.
        /// </summary>
        private List<B2BAuthIpEndWithPing> _ipEndPointWithPingTimeList;

        /// <summary>
        /// Ping timeout in milliseconds. It is also recorded as the ping time of an endpoint that
        /// fails or times out, so unreachable endpoints sort after any endpoint that replied
        /// faster.
        /// </summary>
        private readonly int PingTimeOut = 1000;

        public WeiTuo WeiTuo { get; set; }

        public string AuthCenterUrl { get; set; }

        public List<AuthCenterItem> AuthCenterItemList
        {
            get
            {
                return _authCenterItemList;
            }
            set
            {
                _authCenterItemList = value;
                // The list is rebuilt on every assignment. If the value is null, the loop in the
                // helper throws and the error is logged, leaving the endpoint list empty.
                SetSocketIPEndPointsAsync();
            }
        }

        /// <summary>
        /// Returns null for a blank account or on any exception. Otherwise it returns a cached or
        /// freshly fetched token. A fetched token is returned even when its parts carry an error
        /// code, so callers must check them.
        /// </summary>
        public async Task<UserToken> AuthAsync(string account, string password)
        {
            if (string.IsNullOrWhiteSpace(account))
            {
                return null;
            }

            try
            {
                var passportFolder = GetPassportFolder(account);
                // The cache file sits in the account's folder and is named per business type, so
                // one account can hold a separate passport for each type.
                var passportPath = Path.Combine(passportFolder, "tcppassport." + this.WeiTuo.ywlb + ".bin");
                if (File.Exists(passportPath))
                {
                    Logger.Info("本地通行证存在，将尝试本地通行证", true);
                    try
                    {
                        var userToken = new UserTokenB2B();
                        var passportXElement = XElement.Load(passportPath);
                        userToken.ImportConfig(passportXElement);
                        // signvalid is in yyyyMMddHH form, so expiry is checked to the hour. The
                        // cache is used only before that hour.
                        var validTime = DateTime.ParseExact(userToken.Passport.PassportValueDictionary["signvalid"].ToString(), "yyyyMMddHH", CultureInfo.InvariantCulture);
                        if (validTime > DateTime.Now)
                        {
                            // An expired or hash-mismatched cache falls through to a fresh request
                            // without being deleted. It is overwritten if the new token gets
                            // saved.
                            if (await CheckPassportSHA256(userToken))
                            {
                                return userToken;
                            }
                        }
                    }
                    catch (Exception ee)
                    {
                        Logger.Info("Import passport error." + ee.ToString(), true);
                        // A cache file that fails to load or parse is deleted, so later calls go
                        // straight to the network.
                        File.Delete(passportPath);
                    }
                }
                var userTokenB2B = await GetAuthPassportAsync(account, password);
                if (userTokenB2B == null)
                {
                    return null;
                }
                // Only a token whose public key, session and passport are all not bad is written
                // to the cache. A partial token is still returned to the caller.
                if (!userTokenB2B.Info.IsBad)
                {
                    if (!userTokenB2B.Passport.IsBad)
                    {
                        if (!userTokenB2B.PublicKey.IsBad)
                        {
                            try
                            {
                                var userTokenElement = userTokenB2B.ExportConfig();
                                userTokenElement.Save(passportPath);
                            }
                            catch (Exception ee)
                            {
                                Logger.Info("Save passport error." + ee.ToString(), true);
                            }
                        }
                    }
                }
                // The B2C passport of the current global token is copied onto the new B2B
                // passport, and its setter then replaces the server groups with the B2C ones. A
                // cached token returns before this step and does not get this copy.
                var B2CPassport = ((DataCenter.Current.UserToken?.Passport as AuthPassportB2B)?.B2CPassport);
                if (B2CPassport != null)
                {
                    if (userTokenB2B.Passport is AuthPassportB2B b2bPassport)
                    {
                        b2bPassport.B2CPassport = B2CPassport;
                    }
                }
                return userTokenB2B;
            }
            catch (Exception e)
            {
                Logger.Error("AuthAsync异常： " + e.ToString(), true);
                return null;
            }
        }

        /// <summary>
        /// Keeps the endpoints of items that support the business type and orders them by ascending
        /// ping time. Distinct drops an endpoint listed by several items and keeps its first,
        /// fastest position. OrderBy is stable, so ties keep the order of the source list.
        /// </summary>
        public List<IPEndPoint> OrderIPEndPointGetIPEndPoints(YWLBTypes ywlb)
        {
            return _ipEndPointWithPingTimeList.Where(it => it.AuthCenterItem.IsSupportYwlb(ywlb))
                .OrderBy((B2BAuthIpEndWithPing ipWithTime) =>
                {
                    return ipWithTime.PingTime;
                }).Select((B2BAuthIpEndWithPing ipEnd) =>
                {
                    return ipEnd.IPEndPoint;
                }).Distinct().ToList();
        }

        private async Task<UserTokenB2B> GetAuthPassportAsync(string account, string password)
        {
            var hwDeviceInfo = HardInfoUtility.GetHardwareInfoStr();
            var version = ApplicationHelpers.GetExeVersion();
            var cpuid = HardInfoUtility.CpuProcessorID;
            var macinfo = HardInfoUtility.MacAddress;
            var hddinfo = HardInfoUtility.HddSerialNumber;
            var computername = HardInfoUtility.GetHostName();
            var publicip = string.Empty;
            var localip = HardInfoUtility.GetIpAddress("_");
            var volume_lable = HardInfoUtility.VolSerialNumber;
            var volume_name = HardInfoUtility.VolName;
            var hardwarecode = HttpUtility.UrlEncode(hwDeviceInfo);
            var dynpwdtype = string.Empty;
            // The enum value of the verify type doubles as a one-character code. The local
            // auth-code type also appends extra parameters to the same field.
            if (this.WeiTuo.comm_type == VerifyType.LocalAuthCode)
            {
                dynpwdtype = ((char)(uint)this.WeiTuo.comm_type).ToString() + "&crypt_name=AC&authcode=1";
            }
            else
            {
                dynpwdtype = ((char)(uint)this.WeiTuo.comm_type).ToString() ?? "";
            }
            // Fields are joined as key=value pairs with '&'. Here only hardwarecode and the
            // securities name are URL-encoded.
            string szBuffer3 = "sup=2&lg_account=" + account + "&lg_account_type=" + ((char)(uint)this.WeiTuo.account_type).ToString() + "&" + $"login_mode={(char)(uint)this.WeiTuo.ywlb}&" + "yyb_id=" + this.WeiTuo.deptid + "&dynpwdtype=" + dynpwdtype;
            string buffer = "client=exe&securities=" + HttpUtility.UrlEncode(Encoding.GetEncoding("GB2312").GetBytes("示例终端")) + "&qsid=800&pro=E02";
            string buffer2 = "version=" + version + "&cpuid=" + cpuid + "&macinfo=" + macinfo + "&hddinfo=" + hddinfo + "&computername=" + computername + "&publicip=" + publicip + "&localip=" + localip + "&volume_lable=" + volume_lable + "&volume_name=" + volume_name + "&hardwarecode=" + hardwarecode;
            string szOtherData = szBuffer3 + "&" + buffer + "&" + buffer2;
            Logger.Info("Login Request:" + szOtherData, true);
            // A communication password is sent only for the Communication verify type. For any
            // other type both communication password fields are empty.
            string commPwd = (this.WeiTuo.comm_type == VerifyType.Communication) ? (this.WeiTuo.comm_pwd) : "";
            string szPwd = "wt_jymm=" + password + "&lg_tradepwd=" + password + "&lg_commpwd=" + commPwd + "&wt_txmm=" + commPwd + "&dynpwd=&dynpwd2=";
            byte[] response = null;
            var ipEndPointList = OrderIPEndPointGetIPEndPoints(this.WeiTuo.ywlb);
            // Endpoints are tried in ping order and the first non-null reply wins. If none answer,
            // the method returns null.
            foreach (var ipEnd in ipEndPointList)
            {
                response = await HcryptEncryptSocket.StartSendDataTask(ipEnd, szOtherData, szPwd);
                if (response != null)
                {
                    break;
                }
                Logger.Warning($"{ipEnd} 通行证回包为null", true);
            }
            if (response == null)
            {
                Logger.Error("通行证回包为null", true);
                return null;
            }
            int errorCode = 0;
            string errorMessage = "请求成功";
            // The session decoder fills errorCode and errorMessage through ref. Its decoded
            // content is then parsed into the passport string.
            string authPassport = PassportParser.ParseRspContent(HcryptBentchSession.OnSessionNotify(response, ref errorCode, ref errorMessage));
            Logger.Debug("通行证内容 AuthPassport Msg : " + authPassport, true);
            string xmlMsg = System.Security.SecurityElement.Escape(errorMessage);
            string xmlPassport = System.Security.SecurityElement.Escape(authPassport);
            // The same ret code and message go into all three sections, so one failure marks the
            // public key, session and passport alike. pubkey and signature stay empty. Escaping
            // keeps quotes and angle brackets in the message or passport from breaking the XML.
            string xmlString = "<?xml version=\"1.0\" encoding=\"utf-8\"?><UserToken>  <AuthPublicKeyV1>    <do_rsa>" + $"      <ret code=\"{errorCode}\" msg=\"{xmlMsg}\" />" + "      <item pubkey=\"\" />    </do_rsa> </AuthPublicKeyV1> <AuthSessionV1>    <verify>" + $"      <ret code=\"{errorCode}\" msg=\"{xmlMsg}\" />" + "      <item passport=\"" + xmlPassport + "\" signature=\"\" />    </verify>  </AuthSessionV1>  <AuthPassportV1>    <verify>" + $"      <ret code=\"{errorCode}\" msg=\"{xmlMsg}\" />" + "      <item passport=\"" + xmlPassport + "\" signature=\"\" />    </verify>  </AuthPassportV1></UserToken>";
            // FirstNode of each section is its do_rsa or verify element, which is what each loader
            // parses.
            Privotec.Core.Auth.V1.AuthPublicKeyV1 authPublicKey = Privotec.Core.Auth.V1.AuthPublicKeyV1.LoadFromAuthCenterResponse(XElement.Parse(xmlString).Element("AuthPublicKeyV1").FirstNode.ToString());
            AuthSessionB2B authSession = new AuthSessionB2B(XElement.Parse(xmlString).Element("AuthSessionV1").FirstNode.ToString());
            AuthPassportB2B authPassportB2B = new AuthPassportB2B(XElement.Parse(xmlString).Element("AuthPassportV1").FirstNode.ToString());
            UserTokenB2B userTokenB2B = new UserTokenB2B
            {
                PublicKey = authPublicKey,
                Info = authSession,
                Passport = authPassportB2B
            };
            if (errorCode == 0)
            {
                try
                {
                    // On success the server info is URL-decoded, base64-decoded and only logged. A
                    // missing key or bad base64 is logged, not thrown.
                    var rawData = Convert.FromBase64String(Utility.DecodeUrl(authPassportB2B.PassportValueDictionary["M_ServerInfoJson"]));
                    string passportJsonConfigStr = "";
                    if (rawData.Length != 0)
                    {
                        passportJsonConfigStr = Encoding.UTF8.GetString(rawData);
                    }
                    Logger.Info(passportJsonConfigStr, true);
                }
                catch (Exception ex)
                {
                    Logger.Error("解析通行证服务信息异常。" + ex.ToString(), true);
                }
            }
            else
            {
                Logger.Error($"通行证获取失败，{nameof(errorCode)}={errorCode}, {nameof(errorMessage)}={errorMessage}", true);
            }
            return userTokenB2B;
        }

        private string GetPassportFolder(string username)
        {
            // The per-account cache folder is created on first use.
            var folder = Path.Combine(B2BProduct.Current.PassportCachePath, username);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            return folder;
        }

        private void SetSocketIPEndPointsAsync()
        {
            try
            {
                // The list is rebuilt from scratch before ordering. On an exception, whatever was
                // collected so far is kept and the error is logged.
                _ipEndPointWithPingTimeList = new List<B2BAuthIpEndWithPing>();
                foreach (var item in _authCenterItemList)
                {
                    List<B2BAuthIpEndWithPing> ipWithTimeList = item.GetHostIPEndPoints();
                    if (ipWithTimeList != null)
                    {
                        _ipEndPointWithPingTimeList.AddRange(ipWithTimeList);
                    }
                }
                OrderIPEndPointListByPing();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString(), true);
            }
        }

        private void OrderIPEndPointListByPing()
        {
            if (_ipEndPointWithPingTimeList == null)
            {
                return;
            }
            // With zero or one endpoint there is nothing to order, so no ping is sent and the ping
            // time keeps its initial value.
            if (_ipEndPointWithPingTimeList.Count <= 1)
            {
                return;
            }
            PingIPEndPointList(_ipEndPointWithPingTimeList);
        }

        /// <summary>
        /// Starts one ping per endpoint at once. WhenAll completes when the slowest reply or
        /// timeout arrives.
        /// </summary>
        private async Task PingIPEndPointList(List<B2BAuthIpEndWithPing> iPEndWidthPings)
        {
            List<Task> tasks = new List<Task>();
            foreach (B2BAuthIpEndWithPing ipEnd in iPEndWidthPings)
            {
                tasks.Add(PingSingleIPEndPoint(ipEnd));
            }
            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Stores the round-trip time in milliseconds, or PingTimeOut on a non-success status or an
        /// exception. For example, a 35 ms reply sorts ahead of an unreachable host recorded as
        /// 1000.
        /// </summary>
        private async Task PingSingleIPEndPoint(B2BAuthIpEndWithPing ipEnd)
        {
            using Ping p = new Ping();
            long time;
            try
            {
                PingReply reply = await p.SendPingAsync(ipEnd.IPEndPoint.Address, PingTimeOut);
                if (reply.Status == IPStatus.Success)
                {
                    time = reply.RoundtripTime;
                }
                else
                {
                    time = PingTimeOut;
                }
            }
            catch
            {
                time = PingTimeOut;
            }
            ipEnd.PingTime = time;
        }

        /// <summary>
        /// 检测通行证签名值 SHA256
        /// </summary>
        /// <param name="userTokenB2B"></param>
        /// <returns>true : 验证成功或未配置校验地址。false:验证失败，不能登录</returns>
        private async Task<bool> CheckPassportSHA256(UserTokenB2B userTokenB2B)
        {
            if (userTokenB2B == null)
            {
                return false;
            }

            // The hash is taken over the stored M_ServerInfoJson value. A passport without that
            // value is never reused from the cache.
            userTokenB2B.Passport.PassportValueDictionary.TryGetValue("M_ServerInfoJson", out string serverInfoJson);
            if (string.IsNullOrWhiteSpace(serverInfoJson))
            {
                return false;
            }
            var sha256Value = Utility.GetSHA256Value(serverInfoJson);
            if (string.IsNullOrEmpty(sha256Value))
            {
                return false;
            }

            Logger.Info("CheckPassportSHA256 Local Passport SHA256 : " + sha256Value, true);
            var checkPassportUrl = ProductConfigB2B.Current.GetProductXmlValue("CheckPassportUrl");
            // With no check URL configured, the local hash is accepted without any remote
            // comparison.
            if (string.IsNullOrWhiteSpace(checkPassportUrl))
            {
                return true;
            }

            var requestUrl = checkPassportUrl + "/" + B2BProduct.Current.ProductId;
            Logger.Info("CheckPassportSHA256 RequestUrl : " + requestUrl, true);
            // The server returns the expected hash for this product ID. The comparison ignores
            // case, so a difference only in hex letter case still matches.
            var sha256Result = await Globals.HttpGetStringAsync(requestUrl);
            Logger.Info("CheckPassportSHA256 Response SHA256 : " + sha256Result, true);
            if (string.IsNullOrEmpty(sha256Result))
            {
                return false;
            }
            if (sha256Value.Equals(sha256Result, StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }

            return false;
        }
    }
}
