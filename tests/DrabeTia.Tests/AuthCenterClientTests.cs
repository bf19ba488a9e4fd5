using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using StandIn.Servers.AuthCenter;
using Syleren.Identity.Client.Application.Auth.V1;
using Syleren.Identity.Client.Application.Contracts.Dto;
using Syleren.Identity.Client.Application.Contracts.Request;
using Syleren.Identity.Client.Application.Contracts.Request.Protocol;
using Syleren.Identity.Client.Application.Contracts.Response;
using Xunit;

namespace DrabeTia.Tests
{
    // Syleren.Identity.Client.Application's auth-centre client against the HTTP auth centre stand-in.
    public class AuthCenterClientTests
    {
        class AppInfo : IAppInfo
        {
            public string Appid { get; set; } = "test";
            public string EncryptedKey { get; set; }
            public string InitialValue { get; set; }
            public string ProductName { get; set; } = "示例行情终端";
        }

        readonly AuthCenterServer _server;
        readonly AuthCenterService _service;
        readonly string _host;

        public AuthCenterClientTests()
        {
            int port = TestSupport.FreePort();
            _server = new AuthCenterServer(port);
            _server.Start();
            _host = $"http://127.0.0.1:{port}";
            _service = new AuthCenterService(new HttpClient(), new CommonOptions(), null);
            _service.Initial(new AppInfo(), new AuthProtocolAbility());
        }

        async Task<AuthPublicKeyInfo> PublicKey()
        {
            var res = await _service.GetAuthPublicKeyAsync(new AuthPublicKeyResquest { AuthCenterHost = _host });
            var item = XElement.Parse(await res.Res.Content.ReadAsStringAsync()).Element("item");
            return new AuthPublicKeyInfo
            {
                Version = item.Attribute("rsa_version").Value,
                Parameters = new RSAParameters { Modulus = HevoUtil.HexStringToBytes(item.Attribute("pubkey").Value), Exponent = HevoUtil.HexStringToBytes(item.Attribute("exponent").Value) },
            };
        }

        async Task<XElement> Login(AuthPublicKeyInfo key, string account, string password)
        {
            var res = await _service.GetAuthInfoAsync(new AuthInfoRequest { AuthCenterHost = _host, Account = account, Password = password, AuthRequestType = AuthRequestType.Account, PublicKeyInfo = key });
            return XElement.Parse(await res.Res.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task PasswordLogin_GivesSignedPassport_AndWrongPasswordIsRefused()
        {
            var key = await PublicKey();

            var refused = await Login(key, "demo", "wrong");
            Assert.Equal("-2", refused.Element("ret").Attribute("code").Value);

            var session = (await Login(key, "demo", "demo1234")).Element("item");
            Assert.Equal("880001", session.Attribute("userid").Value);

            var res = await _service.GetAuthPassportAsync(new AuthPassportRequest
            {
                AuthCenterHost = _host, QsId = "800", Version = "1.0", Imei = "x",
                SessionInfo = new AuthSessionInfo { UserID = session.Attribute("userid").Value, SessionID = session.Attribute("sessionid").Value },
            });
            var item = XElement.Parse(await res.Res.Content.ReadAsStringAsync()).Element("item");
            var passport = item.Attribute("passport").Value;
            using var rsa = RSA.Create(key.Parameters);
            Assert.True(rsa.VerifyData(Encoding.GetEncoding("GBK").GetBytes(passport), Convert.FromBase64String(item.Attribute("signature").Value), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            var serverInfo = passport.Split('|').First(p => p.StartsWith("M_ServerInfoJson=")).Substring("M_ServerInfoJson=".Length);
            var json = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(Uri.UnescapeDataString(serverInfo))));
            Assert.Equal("127.0.0.1", json["QuoteServerV2"][0]["Address"].ToString());
        }

        [Fact]
        public async Task SliderCaptcha_ThenSms_LogsIn_AndRefusesWrongDropAndCode()
        {
            var key = await PublicKey();
            var (urlParams, sign, inity) = await PreHandle();
            var refused = JObject.Parse((await (await _service.CheckVerifyCodeImg(new AuthVerifyCodeImgCheckRequest { AuthCenterHost = _host, UrlParam = urlParams, Phrase = "-100;0;320;160" })).Res.Content.ReadAsStringAsync()));
            Assert.NotEqual("0", refused["code"].ToString());

            (urlParams, sign, inity) = await PreHandle();
            var back = await (await _service.GetVerifyCodeImg(new AuthVerifyCodeImgRequest { AuthCenterHost = _host, UrlParam = urlParams, ImgUID = urlParams.Substring(4) + "b" })).Res.Content.ReadAsByteArrayAsync();
            int holeX = TestSupport.FindHole(back, inity + 25);
            var checkRes = await _service.CheckVerifyCodeImg(new AuthVerifyCodeImgCheckRequest { AuthCenterHost = _host, UrlParam = urlParams, Phrase = $"{holeX};{inity};320;160" });
            var ticket = JObject.Parse(await checkRes.Res.Content.ReadAsStringAsync())["ticket"].ToString();

            var sms = new AuthVerifyCodeRequest { AuthCenterHost = _host, CountryCode = "86", PhoneNumber = "13800000001", PublicKeyInfo = key, Ticket = ticket, Signature = sign };
            var sent = JObject.Parse(await (await _service.SendVerifyCode(sms)).Res.Content.ReadAsStringAsync());
            Assert.Equal("0", sent["errorcode"].ToString());

            async Task<JObject> Check(string code) => JObject.Parse(await (await _service.CheckVerifyCode(new AuthVerifyCodeCheckRequest
            {
                AuthCenterHost = _host, CountryCode = "86", PhoneNumber = "13800000001", PublicKeyInfo = key, Code = new AuthVerifyCodeInfo { SignCode = code },
            })).Res.Content.ReadAsStringAsync());
            var code = _server.SentSms["13800000001"];
            Assert.NotEqual("0", (await Check(code == "000000" ? "000001" : "000000"))["errorcode"].ToString());
            var ok = await Check(code);
            Assert.Equal("0", ok["errorcode"].ToString());

            var session = await Login(key, ok["account"].ToString(), ok["passwd"].ToString());
            Assert.Equal("0", session.Element("ret").Attribute("code").Value);
        }

        async Task<(string urlParams, string sign, int inity)> PreHandle()
        {
            var pre = JObject.Parse(await (await _service.GetVerifyCodeImgPreHandle(new AuthVerifyCodeImgPreRequest { AuthCenterHost = _host })).Res.Content.ReadAsStringAsync());
            Assert.Equal("0", pre["status_code"].ToString());
            return (pre["data"]["urlParams"].ToString(), pre["data"]["sign"].ToString(), (int)pre["data"]["inity"]);
        }
    }
}
