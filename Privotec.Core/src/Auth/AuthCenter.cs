/*
 * The SDK's side of the auth centre (B2C and Mvvm login, B2B Level-2 and guest logins) over Syleren.Identity.Client.Application's
 * AuthCenterService. A login is three requests: the RSA public key, the session (account and
 * password encrypted with that key) and the passport of the session; the answers become an
 * AuthTokenV1 whose three parts carry their own error codes. AuthAsync is the login the programs
 * call; the B2B terminal points it at its TCP auth centre. The captcha and SMS calls hand the
 * centre's JSON text back to their callers; a failed request gives an empty text (an image: null).
 * The centre's address is the Hosts/Auth setting of Appsettings.xml beside the program.
 */
using System.Xml.Linq;
using Privotec.Core.Auth.V1;
using Privotec.Core.Protocols;
using Syleren.Identity.Client.Application.Auth.V1;
using Syleren.Identity.Client.Application.Contracts.Dto;
using Syleren.Identity.Client.Application.Contracts.Request;
using Syleren.Identity.Client.Application.Contracts.Request.Protocol;
using Syleren.Identity.Client.Application.Contracts.Response;

namespace Privotec.Core
{
    public static class AuthCenter
    {
        internal const int ErrorUnreadable = -1000;

        static AuthCenterService _service;
        static AuthAppInfo _appInfo;

        public static string AuthCenterHost { get; set; } = ReadHostSetting();
        public static string QsId { get; set; } = "800";

        /// <summary>程序所用的登录（默认为认证中心的B2C登录）</summary>
        public static Func<AuthLoginTokenV1, Task<AuthTokenV1>> AuthAsync { get; set; } = AuthB2CAsync;

        static string ReadHostSetting()
        {
            try
            {
                var file = Path.Combine(AppContext.BaseDirectory, "Appsettings.xml");
                var host = File.Exists(file) ? XElement.Load(file).Element("Hosts")?.Element("Auth")?.Value : null;
                return string.IsNullOrWhiteSpace(host) ? "http://auth.example" : host.Trim().TrimEnd('/');
            }
            catch (Exception ex)
            {
                Logger.Error("Appsettings.xml: " + ex.Message);
                return "http://auth.example";
            }
        }

        public static void Initial(string productName, AuthAppInfo appInfo, Func<TrackInfo, Task> traceHandler)
        {
            _appInfo = appInfo ?? new AuthAppInfo();
            _appInfo.ProductName = productName;
            _service = new AuthCenterService(NetworkManager.Current.HttpClient, new CommonOptions { ClientId = _appInfo.Appid, Imei = Environment.MachineName }, traceHandler);
            _service.Initial(_appInfo, new AuthProtocolAbility());
        }

        static AuthCenterService Service
        {
            get
            {
                if (_service == null)
                {
                    Initial(string.Empty, null, null);
                }
                return _service;
            }
        }

        public static Task<AuthTokenV1> AuthB2CAsync(string account, string password)
        {
            return AuthB2CAsync(new AuthLoginTokenV1 { Account = account, AccountToken = password });
        }

        /// <summary>
        /// 认证中心登录；网络失败时为 null，否则三部分都有值，失败的部分 IsBad
        /// </summary>
        public static async Task<AuthTokenV1> AuthB2CAsync(AuthLoginTokenV1 login)
        {
            try
            {
                var key = await GetAuthPublicKeyAsync();
                if (key == null)
                {
                    return null;
                }
                var token = new AuthTokenV1 { AuthPublicKey = key, Info = new AuthSessionV1(), AuthPassport = new AuthPassportV1() };
                if (key.IsBad)
                {
                    return Refused(token, key);
                }
                var session = await Service.GetAuthInfoAsync(new AuthInfoRequest
                {
                    AuthCenterHost = AuthCenterHost, AppId = _appInfo.Appid, Account = login.Account, Password = login.AccountToken,
                    AuthRequestType = login.LoginMode, PublicKeyInfo = key.ToKeyInfo(),
                });
                if (session?.Res == null)
                {
                    token.Info.SetError(ErrorUnreadable, "登录失败");
                    return Refused(token, token.Info);
                }
                token.Info = AuthSessionV1.LoadFromAuthCenterResponse(await session.Res.Content.ReadAsStringAsync(), login.AccountToken);
                if (token.Info.IsBad)
                {
                    return Refused(token, token.Info);
                }
                var passport = await Service.GetAuthPassportAsync(new AuthPassportRequest
                {
                    AuthCenterHost = AuthCenterHost, QsId = QsId, Imei = Environment.MachineName,
                    Version = System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "1.0.0.0",
                    SessionInfo = new AuthSessionInfo { UserID = token.Info.UserID, SessionID = token.Info.SessionID },
                });
                token.AuthPassport = AuthPassportV1.LoadFromAuthCenterResponse(await passport.Res.Content.ReadAsStringAsync());
                return token;
            }
            catch (Exception ex)
            {
                Logger.Error("AuthB2CAsync: " + ex.Message);
                return null;
            }
        }

        /// <summary>The parts after a refused one carry its error.</summary>
        static AuthTokenV1 Refused(AuthTokenV1 token, AuthResult refused)
        {
            foreach (var part in new AuthResult[] { token.Info, token.AuthPassport })
            {
                if (!part.IsBad)
                {
                    part.SetError(refused.ErrorCode, refused.ErrorMessage);
                }
            }
            return token;
        }

        /// <summary>公钥；网络失败时为 null</summary>
        public static async Task<AuthPublicKeyV1> GetAuthPublicKeyAsync()
        {
            try
            {
                var res = await Service.GetAuthPublicKeyAsync(new AuthPublicKeyResquest { AuthCenterHost = AuthCenterHost });
                return AuthPublicKeyV1.LoadFromAuthCenterResponse(await res.Res.Content.ReadAsStringAsync());
            }
            catch (Exception ex)
            {
                Logger.Error("GetAuthPublicKeyAsync: " + ex.Message);
                return null;
            }
        }

        static async Task<string> Text<T>(Func<Task<Response<T>>> request, string name)
        {
            try
            {
                return await (await request()).Res.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                Logger.Error(name + ": " + ex.Message);
                return string.Empty;
            }
        }

        public static Task<string> GetVerifyCodeImgPreHandle()
        {
            return Text(() => Service.GetVerifyCodeImgPreHandle(new AuthVerifyCodeImgPreRequest { AuthCenterHost = AuthCenterHost }), nameof(GetVerifyCodeImgPreHandle));
        }

        public static async Task<Stream> GetVerifyCodeImg(string imgUid, string urlParams)
        {
            try
            {
                var res = await Service.GetVerifyCodeImg(new AuthVerifyCodeImgRequest { AuthCenterHost = AuthCenterHost, ImgUID = imgUid, UrlParam = urlParams });
                if (!res.Res.IsSuccessStatusCode || res.Res.Content.Headers.ContentType?.MediaType?.StartsWith("image/") != true)
                {
                    return null;
                }
                return new MemoryStream(await res.Res.Content.ReadAsByteArrayAsync());
            }
            catch (Exception ex)
            {
                Logger.Error("GetVerifyCodeImg: " + ex.Message);
                return null;
            }
        }

        /// <summary>phrase: 拼图落下的 left;top;width;height</summary>
        public static Task<string> CheckVerifyCodeImg(string urlParams, string phrase)
        {
            return Text(() => Service.CheckVerifyCodeImg(new AuthVerifyCodeImgCheckRequest { AuthCenterHost = AuthCenterHost, UrlParam = urlParams, Phrase = phrase }), nameof(CheckVerifyCodeImg));
        }

        public static Task<string> SendVerifyCode(string countryCode, string phoneNumber, AuthPublicKeyV1 publicKey, string phrase, string ticket, string signature)
        {
            return Text(() => Service.SendVerifyCode(new AuthVerifyCodeRequest
            {
                AuthCenterHost = AuthCenterHost, CountryCode = countryCode, PhoneNumber = phoneNumber, PublicKeyInfo = publicKey?.ToKeyInfo(),
                Phrase = phrase, Ticket = ticket, Signature = signature,
            }), nameof(SendVerifyCode));
        }

        /// <summary>短信验证码登录：应答中有账户、代替密码的令牌(passwd)和令牌的到期时间</summary>
        public static Task<string> CheckVerifyCode(string countryCode, string verifyCode, string phoneNumber, AuthPublicKeyV1 publicKey, string phrase, string ticket, string signature)
        {
            return Text(() => Service.CheckVerifyCode(new AuthVerifyCodeCheckRequest
            {
                AuthCenterHost = AuthCenterHost, CountryCode = countryCode, PhoneNumber = phoneNumber, PublicKeyInfo = publicKey?.ToKeyInfo(),
                Code = new AuthVerifyCodeInfo { SignCode = verifyCode }, Phrase = phrase, Ticket = ticket, Signature = signature,
            }), nameof(CheckVerifyCode));
        }

        public static Task<string> CheckVerifyCode(string verifyCode, string phoneNumber, AuthPublicKeyV1 publicKey, string phrase, string ticket, string signature, string countryCode)
        {
            return CheckVerifyCode(countryCode, verifyCode, phoneNumber, publicKey, phrase, ticket, signature);
        }

        /// <summary>向认证中心注册一个游客账户；失败时为 null</summary>
        internal static async Task<(string Account, string Password)?> RegisterGuestAsync()
        {
            try
            {
                var body = PrivotecHelper.GbkEncoding.GetBytes("reqtype=guest_register&product=S01");
                var res = await NetworkManager.Current.PostAsync(AuthCenterHost + "/verify2", body, null,
                    new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }, 1024);
                var xe = XElement.Parse(PrivotecHelper.GbkEncoding.GetString(res.Body));
                var item = xe.Element("item");
                if (xe.Element("ret")?.Attribute("code")?.Value != "0" || item == null)
                {
                    return null;
                }
                return (item.Attribute("account").Value, item.Attribute("passwd").Value);
            }
            catch (Exception ex)
            {
                Logger.Error("RegisterGuestAsync: " + ex.Message);
                return null;
            }
        }
    }
}
