using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;
using Privotec.Core;
using Privotec.Core.Auth.V1;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using StandIn.Servers.AuthCenter;
using Xunit;

namespace DrabeTia.Tests
{
    // The SDK's AuthCenter (B2C and Mvvm login) against the HTTP auth centre stand-in.
    [Collection("DataCenter")]
    public class AuthSdkTests
    {
        readonly AuthCenterServer _server;

        public AuthSdkTests()
        {
            int port = TestSupport.FreePort();
            _server = new AuthCenterServer(port);
            _server.Start();
            AuthCenter.AuthCenterHost = $"http://127.0.0.1:{port}";
            AuthCenter.Initial("示例行情终端", new AuthAppInfo { Appid = "test" }, null);
        }

        [Fact]
        public async Task PasswordLogin_ParsesPassportIntoServerGroups_AndWrongPasswordIsRefused()
        {
            var token = await AuthCenter.AuthAsync(new AuthLoginTokenV1 { Account = "level2", AccountToken = "level2pwd" });
            Assert.False(token.AuthPublicKey.IsBad || token.Info.IsBad || token.AuthPassport.IsBad);
            Assert.Equal("880002", token.Info.UserID);
            Assert.Equal("level2pwd", token.Info.InputPassword);
            Assert.True(token.AuthPassport.IsLevel2);
            Assert.False(token.IsGuest);
            var v2 = Assert.Single(token.AuthPassport.ServerGroupsV2);
            Assert.Equal(("127.0.0.1", (ushort)18610, DataServerGroupPriority.Major), (v2.HostOrIp, v2.Port, v2.Priority));
            Assert.Equal(18611, Assert.Single(token.AuthPassport.ServerGroupsV3).Port);

            // The quote servers' auth packet: head, signature, passport lines without the server lists.
            AuthPassportV1.NeedFixPassportValueString = true;
            var packet = Convert.FromBase64String(token.AuthPassport.MakePassport64Value());
            AuthPassportV1.NeedFixPassportValueString = false;
            Assert.Equal(packet.Length, BitConverter.ToInt16(packet, 0));
            Assert.Equal(6, packet[2]);
            var text = Encoding.ASCII.GetString(packet, 5, packet.Length - 5);
            Assert.StartsWith(token.AuthPassport.Signature + "\0userid=880002\r\n", text);
            Assert.DoesNotContain("M_ServerInfoJson", text);

            var refused = await AuthCenter.AuthB2CAsync("demo", "wrong");
            Assert.False(refused.AuthPublicKey.IsBad);
            Assert.True(refused.Info.IsBad && refused.AuthPassport.IsBad);
            Assert.Equal("账号或密码错误", refused.AuthPassport.ErrorMessage);

            AuthCenter.AuthCenterHost = "http://127.0.0.1:1";
            Assert.Null(await AuthCenter.AuthB2CAsync("demo", "demo1234"));
        }

        [Fact]
        public async Task SliderThenSms_GivesTokenThatLogsIn()
        {
            var pre = JObject.Parse(await AuthCenter.GetVerifyCodeImgPreHandle());
            string urlParams = pre["data"]["urlParams"].ToString(), sign = pre["data"]["sign"].ToString();
            int inity = (int)pre["data"]["inity"];
            var back = new MemoryStream();
            (await AuthCenter.GetVerifyCodeImg(pre["data"]["imgs"][0].ToString(), urlParams)).CopyTo(back);
            var ticket = JObject.Parse(await AuthCenter.CheckVerifyCodeImg(urlParams, $"{TestSupport.FindHole(back.ToArray(), inity + 25)};{inity};320;160"))["ticket"].ToString();

            var key = await AuthCenter.GetAuthPublicKeyAsync();
            Assert.Equal("0", JObject.Parse(await AuthCenter.SendVerifyCode("86", "13800000001", key, "", ticket, sign))["errorcode"].ToString());
            var code = _server.SentSms["13800000001"];
            Assert.NotEqual("0", JObject.Parse(await AuthCenter.CheckVerifyCode("86", code == "000000" ? "000001" : "000000", "13800000001", key, "", ticket, sign))["errorcode"].ToString());
            var ok = JObject.Parse(await AuthCenter.CheckVerifyCode(code, "13800000001", key, "", ticket, sign, "86"));

            var token = await AuthCenter.AuthB2CAsync(ok["account"].ToString(), ok["passwd"].ToString());
            Assert.False(token.Info.IsBad || token.AuthPassport.IsBad);
            Assert.Equal("demo", token.Info.Account);

            // The watch list takes what the auth centre issued for the account: a list put with its
            // password is read with the token the SMS login holds as its password.
            var selfStock = new StandIn.Servers.SelfStock.SelfStockServer { Port = 0 };
            selfStock.Start();
            var protocol = new Privotec.SelfStock.Protocol.SelfStockProtocol($"http://127.0.0.1:{selfStock.Port}/my_stock.php?");
            await protocol.UploadSelfStocksAsync("demo", "demo1234", new[] { new Security("USHA600519") });
            Assert.Equal("USHA600519", (await protocol.QuerySelfStockStampAsync("demo", token.Info.InputPassword)).ToString());
        }

        [Fact]
        public async Task GuestUser_IsRegisteredOnce_LogsInAsGuest_AndHistoryIsSavedAndRestored()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "UserHistory.dat");
            var history = new UserRecordHistory();
            history.SetActiveUser(new UserRecord("demo", "demo1234", true, false, false, "1700000000"));
            var guest = await history.GetGuestUser();
            Assert.False(guest.IsBad());
            Assert.Same(guest, await history.GetGuestUser());
            var token = await AuthCenter.AuthB2CAsync(guest.InputedUserName, guest.SavedPassword);
            Assert.True(token.IsGuest);

            history.SetActiveUser(history.FindUserhistoryRecord("demo"));
            Assert.True(history.Save(path));
            var loaded = new UserRecordHistory();
            loaded.Load(path);
            Assert.Equal(new[] { guest.InputedUserName, "demo" }, loaded.Select(it => it.InputedUserName));
            var active = loaded.GetActiveUser();
            Assert.Equal(("demo1234", true, "1700000000"), (active.SavedPassword, active.IsPasswordSaved, active.ExpireTimestamp));
            Assert.True(loaded[0].IsGuest());
            Assert.Same(loaded[0], await loaded.GetGuestUser());
            Directory.Delete(Path.GetDirectoryName(path), true);
        }
    }
}
