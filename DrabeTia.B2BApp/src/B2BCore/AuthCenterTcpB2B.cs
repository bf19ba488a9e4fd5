/*
 * Signs an account in against TCP authentication servers and returns its passport token. AuthAsync
 * first tries a passport cached per account and business type, and reuses it only when its
 * signvalid hour is later than server time and CheckPassportSHA256 accepts it. Otherwise
 * GetAuthPassportAsync sends the login request to the servers in ping order and wraps the
 * decrypted reply as a token, which is cached when all its parts are valid. The endpoint list is
 * built when AuthCenterItemList is assigned, and WeiTuo must be set before AuthAsync runs.
 */
using Avalonia.Controls.Platform;
using Privotec.Core;
using Privotec.Core.Auth.V1;
using Privotec.Core.Protocols;
using DrabeTia.B2BApp.B2BBase;
using DrabeTia.B2BApp.B2BCore.Config;
using DrabeTia.Util;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Linq;
using static Privotec.Core.Globals;

namespace DrabeTia.B2BApp.B2BCore
{
    class AuthCenterTcpB2B : IAuthCenterB2B
    {
        public WeiTuo WeiTuo { get; set; }
        public string AuthCenterUrl { get; set; }

        List<AuthCenterItem> _authCenterItemList;
        /// <summary>
        /// Each assignment rebuilds the endpoint list and starts pinging it, but the setter returns
        /// before the pings finish.
        /// </summary>
        public List<AuthCenterItem> AuthCenterItemList
        {
            get => _authCenterItemList;
            set
            {
                _authCenterItemList = value;
                SetSocketIPEndPointsAsync();
            }
        }

        /// <summary>
        /// Ping timeout in milliseconds. It is also the time recorded for a failed or timed-out
        /// ping, so unreachable endpoints rank with the slowest ones.
        /// </summary>
        private readonly int PingTimeOut = 1000;

        /// <summary>
        /// 解析通信证
        /// </summary>
        public async Task<AuthTokenV1> AuthAsync(AuthLoginTokenV1 authLoginTokenV1)
        {
            // AccountToken is sent as the trading password in the login request.
            string account = authLoginTokenV1.Account;
            string password = authLoginTokenV1.AccountToken;

            // A blank account returns null before any file or network work, and null is also the
            // result for every failure below.
            if (string.IsNullOrWhiteSpace(account))
            {
                return null;
            }

            try
            {
                //账户的通行证文件地址
                string passportPath = Path.Combine(GetPassportFolder(account), $"tcppassport.{WeiTuo.ywlb}.bin");

                if (File.Exists(passportPath))//配置文件存在
                {
                    Logger.Info("本地通行证存在，将尝试本地通行证");

                    try
                    {
                        var userTokenB2B = new AuthTokenB2B();
                        userTokenB2B.ImportConfig(XElement.Load(passportPath));
                        // The cached passport is reused only while its signvalid hour (yyyyMMddHH)
                        // is later than server time. When it has expired or the hash check fails,
                        // control falls through to a fresh request, whose successful save
                        // overwrites the same file.
                        if (DateTime.ParseExact(userTokenB2B.AuthPassport.PassportValueDictionary["signvalid"], "yyyyMMddHH", CultureInfo.InvariantCulture) > DataCenter.Current.ServerTimeV2)
                        {
                            //token 有效性检测
                            if (await CheckPassportSHA256(userTokenB2B))
                            {
                                return userTokenB2B;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Info("Import passport error." + ex.Message);
                        // A read or parse failure deletes the cached file so the next login does
                        // not hit the same broken file, then execution continues with a fresh
                        // request.
                        File.Delete(passportPath);//清除旧passport, 为无人值守做清除操作
                    }
                }

                // This is reached when there is no cache file, when it has expired, when it failed
                // the hash check, or when it failed to load.
                var authTokenB2B = await GetAuthPassportAsync(account, password);

                if (authTokenB2B == null)
                {
                    return null;
                }

                // A token with any bad part is still returned to the caller but is never written
                // to the cache.
                if (!authTokenB2B.Info.IsBad && !authTokenB2B.AuthPassport.IsBad && !authTokenB2B.AuthPublicKey.IsBad)
                {
                    try
                    {
                        // Saving overwrites any older file at the same path. A failed save is only
                        // logged, and the login still succeeds.
                        authTokenB2B.ExportConfig().Save(passportPath);
                    }
                    catch (Exception ex)
                    {
                        Logger.Info("Save passport error." + ex.Message);
                    }
                }

                // If the current user token already carries a B2C passport, it is moved onto the
                // new passport. Its setter also replaces the new passport's quote server groups
                // with the B2C ones.
                var b2cPassport = (DataCenter.Current.UserToken?.AuthPassport as AuthPassportB2B)?.B2CPassport;
                if (b2cPassport != null)
                {
                    if (authTokenB2B.AuthPassport is AuthPassportB2B passportB2B)
                    {
                        passportB2B.B2CPassport = b2cPassport;
                    }
                }
                return authTokenB2B;
            }
            catch (Exception ex)
            {
                Logger.Error("AuthAsync异常:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns the endpoints of items that support the given business type, lowest PingTime
        /// first, with duplicates removed. The order reflects whatever PingTime values have been
        /// written by the time of the call, since pinging runs in the background.
        /// </summary>
        public List<IPEndPoint> OrderIPEndPointGetIPEndPoints(YWLBTypes ywlb)
        {
            return _ipEndPointWithPingTimeList
                .Where(it => it.AuthCenterItem.IsSupportYwlb(ywlb))
                .OrderBy(ipWithTime => ipWithTime.PingTime)
                .Select(ipEnd => ipEnd.IPEndPoint)
                .Distinct()
                .ToList();
        }

        async Task<AuthTokenB2B> GetAuthPassportAsync(string account, string password)
        {

            string hardwareInfo = HardInfoUtility.GetHardwareInfoStr();
            string version = ResourcesConfig.Current.Version;


            string cpuid = HardInfoUtility.CpuProcessorID;
            string allmacadd = HardInfoUtility.AllMacAddress;
            string hddserial = HardInfoUtility.HddSerialNumber;
            string PCName = HardInfoUtility.GetHostName();
            // ExternalIP is always empty, so the publicip field is sent empty.
            string ExternalIP = string.Empty;
            string InternalIP = HardInfoUtility.GetIpAddress("_");
            string volSerialNumber = HardInfoUtility.VolSerialNumber;
            string volName = HardInfoUtility.VolName;
            string hardwareCode = HttpUtility.UrlEncode(hardwareInfo);

            string comm = string.Empty;
            // The verification enum value is sent as a single character. LocalAuthCode mode
            // appends the crypt_name and authcode fields inside the dynpwdtype value.
            if (WeiTuo.comm_type == VerifyType.LocalAuthCode)
            {
                comm = ((char)WeiTuo.comm_type) + "&crypt_name=AC&authcode=1";
            }
            else
            {
                comm = ((char)WeiTuo.comm_type) + "";
            }

            // The request is three fragments ending or joined with '&': account fields, client
            // identity (the securities name is GB2312 bytes, URL-encoded), and version plus
            // machine details. The passwords stay in pwdInfo, so the logged line below does not
            // contain them.
            string s1 = $"sup=2&lg_account={account}&lg_account_type={(char)WeiTuo.account_type}&" + $"login_mode={(char)WeiTuo.ywlb}&" + $"yyb_id={WeiTuo.deptid}&dynpwdtype={comm}&";
            string s2 = $"client=exe&securities={HttpUtility.UrlEncode(Encoding.GetEncoding("GB2312").GetBytes("同花顺远航版"))}&qsid=800&pro=E02&";
            string s3 = $"version={version}&cpuid={cpuid}&macinfo={allmacadd}&hddinfo={hddserial}&computername={PCName}&publicip={ExternalIP}&localip={InternalIP}&volume_lable={volSerialNumber}&volume_name={volName}&hardwarecode={hardwareCode}";
            string otherInfo = s1 + s2 + s3;

            Logger.Info("Login Request:" + otherInfo);

            // The communication password is sent only in Communication mode and is empty
            // otherwise. The trading password fills both wt_jymm and lg_tradepwd.
            string weituoPwd = WeiTuo.comm_type == VerifyType.Communication ? WeiTuo.comm_pwd : "";
            string pwdInfo = $"wt_jymm={password}&lg_tradepwd={password}&lg_commpwd={weituoPwd}&wt_txmm={weituoPwd}&dynpwd=&dynpwd2=";

            byte[] bBuffer = null;

            // Endpoints are tried fastest first. The first non-null reply wins, a null reply moves
            // on to the next endpoint, and if every reply is null the method returns null.
            List<IPEndPoint> iPEndPoints = OrderIPEndPointGetIPEndPoints(WeiTuo.ywlb);
            foreach (var ipEnd in iPEndPoints)
            {
                bBuffer = await HcryptEncryptSocket.StartSendDataTask(ipEnd, otherInfo, pwdInfo);
                if (bBuffer != null)
                {
                    break;
                }
                Logger.Error($"{ipEnd} 通行证回包为null");
            }

            if (bBuffer == null)
            {
                Logger.Error("通行证回包为null");
                return null;
            }

            //加密传输，需解包
            int iv = 0; string md = "请求成功";
            // OnSessionNotify decrypts the reply and writes the result code and message into iv
            // and md, which start at 0 and a success text. ParseRspContent then yields the raw
            // passport string.
            string passportValue = PassportParser.ParseRspContent(HcryptBentchSession.OnSessionNotify(bBuffer, ref iv, ref md));

            Logger.Debug("通行证内容 AuthPassport Msg : " + passportValue);
            string xmlMsg = System.Security.SecurityElement.Escape(md);
            string xmlPassport = System.Security.SecurityElement.Escape(passportValue);

            // The reply is wrapped in a UserToken XML layout that repeats the code and message in
            // three sections, with an empty public key and empty signatures, so the existing
            // loaders below can read it.
            string xmlValue = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                "<UserToken>" +
                "  <AuthPublicKeyV1>" +
                "    <do_rsa>" +
                $"      <ret code=\"{iv}\" msg=\"{xmlMsg}\" />" +
                "      <item pubkey=\"\" />" +
                "    </do_rsa> " +
                "</AuthPublicKeyV1> " +
                "<AuthSessionV1>" +
                "    <verify>" +
                $"      <ret code=\"{iv}\" msg=\"{xmlMsg}\" />" +
                "      <item passport=\"" + xmlPassport + "\" signature=\"\" />" +
                "    </verify>" +
                "  </AuthSessionV1>" +
                "  <AuthPassportV1>" +
                "    <verify>" +
                $"      <ret code=\"{iv}\" msg=\"{xmlMsg}\" />" +
                "      <item passport=\"" + xmlPassport + "\" signature=\"\" />" +
                "    </verify>" +
                "  </AuthPassportV1>" +
                "</UserToken>";

            // Each section's first child (do_rsa or verify) goes to its loader. AuthPassportB2B's
            // constructor parses servers and can throw, in which case AuthAsync's catch returns
            // null.
            var authPublicKey = AuthPublicKeyV1.LoadFromAuthCenterResponse(XElement.Parse(xmlValue).Element("AuthPublicKeyV1").FirstNode.ToString());
            var authSession = new AuthSessionB2B(XElement.Parse(xmlValue).Element("AuthSessionV1").FirstNode.ToString());
            var authPassport = new AuthPassportB2B(XElement.Parse(xmlValue).Element("AuthPassportV1").FirstNode.ToString());
            var authTokenB2B = new AuthTokenB2B()
            {
                AuthPublicKey = authPublicKey,
                Info = authSession,
                AuthPassport = authPassport
            };

            // A nonzero code still returns the token and only logs the error, leaving the caller's
            // IsBad checks to decide about caching. A zero code decodes and logs the server info,
            // and any decode error there is only logged.
            if (iv == 0)
            {
                try
                {
                    // The M_ServerInfoJson entry is URL-decoded, then Base64-decoded into UTF-8
                    // text. An empty buffer leaves an empty string.
                    byte[] infoBuffer = Convert.FromBase64String(Utility.DecodeUrl(authPassport.PassportValueDictionary["M_ServerInfoJson"]));
                    string serverInfo = "";
                    if (infoBuffer.Length != 0)
                    {
                        serverInfo = Encoding.UTF8.GetString(infoBuffer);
                    }
                    Logger.Info(serverInfo);
                }
                catch (Exception ex)
                {
                    Logger.Error("解析通行证服务信息异常。" + ex);
                }
            }
            else
            {
                Logger.Error($"通行证获取失败，errorCode={iv}, errorMessage={md}");
            }
            return authTokenB2B;
        }

        private string GetPassportFolder(string username)
        {
            var cachePath = B2BProduct.Current.PassportCachePath;
            var folder = Path.Combine(cachePath, username);
            // Both paths are resolved to absolute form, and an empty PassportCachePath means the
            // current directory. The trailing separator stops a base such as "C:\cache" from
            // accepting "C:\cache2\x". An account name such as "..\other" resolves outside the
            // base and is rejected with an ArgumentException, and the comparison ignores case.
            var baseFullPath = Path.GetFullPath(string.IsNullOrEmpty(cachePath) ? "." : cachePath);
            var folderFullPath = Path.GetFullPath(Path.Combine(baseFullPath, username));
            var basePrefix = baseFullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!folderFullPath.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("账户名无效", nameof(username));
            }
            // The folder is created from the combined, unresolved path once the resolved check has
            // passed.
            AppPath.GetAndMakeSureFolderCreated(folder);
            return folder;
        }

        /// <summary>
        /// 添加中心缓存
        /// </summary>
        void SetSocketIPEndPointsAsync()
        {
            try
            {
                // The list is rebuilt from scratch, and items returning null contribute nothing.
                // An exception is logged and leaves whatever entries were added before it.
                _ipEndPointWithPingTimeList = new List<B2BAuthIpEndWithPing>();
                foreach (var item in _authCenterItemList)
                {
                    var list = item.GetHostIPEndPoints();
                    if (list != null)
                    {
                        _ipEndPointWithPingTimeList.AddRange(list);
                    }
                }
                OrderIPEndPointListByPing();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
        }

        /// <summary>
        /// 排序后的ip 附带ping时间的ip 列表
        /// </summary>
        List<B2BAuthIpEndWithPing> _ipEndPointWithPingTimeList;

        /// <summary>
        /// 根据ping时间排序
        /// </summary>
        void OrderIPEndPointListByPing()
        {
            // Null or single-entry lists are not pinged because their order cannot change, so
            // their PingTime keeps its initial value.
            if (_ipEndPointWithPingTimeList == null)
            {
                return;
            }

            if (_ipEndPointWithPingTimeList.Count <= 1)
            {
                return;
            }
            // This call is not awaited: the pings run in the background and write each PingTime as
            // they complete.
            PingIPEndPointList(_ipEndPointWithPingTimeList);
        }

        async Task PingIPEndPointList(List<B2BAuthIpEndWithPing> iPEndWidthPings)
        {
            // All pings start at once, so the whole batch takes about as long as the slowest one,
            // which is bounded by PingTimeOut.
            List<Task> list = new List<Task>();
            foreach (var item in iPEndWidthPings)
            {
                list.Add(PingSingleIPEndPoint(item));
            }
            await Task.WhenAll(list);
        }

        async Task PingSingleIPEndPoint(B2BAuthIpEndWithPing ipEnd)
        {
            using var pingSender = new Ping();

            long nTime;
            try
            {
                // This is an ICMP ping to the address only, so the port is never checked. On
                // success, RoundtripTime is in milliseconds.
                PingReply reply = await pingSender.SendPingAsync(ipEnd.IPEndPoint.Address, PingTimeOut);
                if (reply.Status == IPStatus.Success)
                {
                    nTime = reply.RoundtripTime;
                }
                else
                {
                    nTime = PingTimeOut;
                }
            }
            catch
            {
                nTime = PingTimeOut;
            }
            // The result is stored on the shared list entry, where OrderIPEndPointGetIPEndPoints
            // reads it on its next call.
            ipEnd.PingTime = nTime;
        }

        /// <summary>
        /// 通行证 sha256  服务器校验 防止被修改
        /// </summary>
        /// <returns></returns>
        async Task<bool> CheckPassportSHA256(AuthTokenB2B userTokenB2B)
        {
            // Every false result makes AuthAsync skip the cached passport and request a new one.
            if (userTokenB2B == null)
            {
                return false;
            }

            userTokenB2B.AuthPassport.PassportValueDictionary.TryGetValue("M_ServerInfoJson", out var jsonStr);

            if (string.IsNullOrWhiteSpace(jsonStr))
            {
                return false;
            }

            // The hash is taken over the raw M_ServerInfoJson value exactly as it is stored in the
            // dictionary.
            var localSHA256 = Utility.GetSHA256Value(jsonStr);

            if (string.IsNullOrEmpty(localSHA256))
            {
                return false;
            }

            Logger.Info("CheckPassportSHA256 Local Passport SHA256 : " + localSHA256);

            string url = ProductConfigB2B.Current.GetProductXmlValue("CheckPassportUrl");

            // When no CheckPassportUrl is configured, a non-empty local hash is enough and no
            // remote check is made.
            if (string.IsNullOrWhiteSpace(url))
            {
                return true;
            }

            // The request goes to the configured base URL plus "/" plus ProductId, and the
            // response body is treated as the expected hash. An empty response rejects the
            // passport.
            var requestUrl = url + "/" + B2BProduct.Current.ProductId;

            Logger.Info("CheckPassportSHA256 RequestUrl : " + requestUrl);

            var checkSum = await HttpGetStringAsync(requestUrl);

            Logger.Info("CheckPassportSHA256 Response SHA256 : " + checkSum);

            if (string.IsNullOrEmpty(checkSum))
            {
                return false;
            }

            // The comparison ignores case, so hashes that differ only in hex letter case still
            // match.
            if (localSHA256.Equals(checkSum, StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }

            return false;
        }
    }
}
