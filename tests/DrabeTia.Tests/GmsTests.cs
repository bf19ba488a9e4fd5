using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using CSharpGMS;
using CSharpGMS.Business.Auth;
using CSharpGMS.Business.Resposne;
using CSharpGMS.Business.Session;
using CSharpGMS.Business.Session.Enum;
using StandIn.Servers.Gms;
using Xunit;

namespace DrabeTia.Tests
{
    // CSharpGMS initialises, opens a session to the GMS peer, sends a request and a push message,
    // and hands on the response and the server push.
    public class GmsTests
    {
        private class Auth : IAuthHandler
        {
            public AuthInfoModel AuthInfo { get; set; } = new() { LoginInfo = { Passport = "passport-1" } };
        }

        [Fact]
        public void Initialize_RefusesMissingSdkPath()
        {
            Assert.False(GmsSharp.Instance.Initialize(new GmsSetting { GmsHxSdkPath = "/nonexistent/hxsdk.so", AuthHandler = new Auth() }));
        }

        [Fact]
        public async Task SessionClient_ConnectsRequestsAndReceivesPush()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            var peer = new GmsPeer { Port = 0 };
            peer.Start();
            var sdk = Path.Combine(AppContext.BaseDirectory, "libGmsSessionSdk.dll.so");
            Assert.True(GmsSharp.Instance.Initialize(new GmsSetting { GmsHxSdkPath = sdk, AuthHandler = new Auth() }));

            using var client = new SessionClient();
            Assert.False(client.SendRequest(1, "{}", new IntPtr(1)));
            var ready = new TaskCompletionSource<SessoionEvent>();
            var reply = new TaskCompletionSource<ResponsePack>();
            var push = new TaskCompletionSource<ResponsePack>();
            client.Conneced += e => ready.TrySetResult(e.Code);
            client.DataPackReceived += p => reply.TrySetResult(p);
            client.PushHandler += p => push.TrySetResult(p);
            client.Connect(new ServerInfoModel { Sites = { new Site { Host = "127.0.0.1", Port = peer.Port } } });
            Assert.Equal(SessoionEvent.Ready, await ready.Task.WaitAsync(TimeSpan.FromSeconds(10)));

            const string body = "{\"code\":\"600000\"}";
            Assert.True(client.SendRequest(5, body, new IntPtr(7)));
            var response = await reply.Task.WaitAsync(TimeSpan.FromSeconds(10));
            Assert.False(response.IsBad);
            Assert.Equal(new IntPtr(7), response.ContextId);
            Assert.Equal("V4_7", response.Head.TraceId);
            Assert.Equal(5, response.Head.ServiceType);
            var digest = JsonDocument.Parse(response.Body).RootElement.GetProperty("sha256").GetString();
            Assert.Equal(Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(body))), digest);

            Assert.True(client.SendPushMessage(9, "{\"text\":\"你好\"}", new IntPtr(8)));
            var pushed = await push.Task.WaitAsync(TimeSpan.FromSeconds(10));
            Assert.True(pushed.IsPushPack);
            Assert.Equal("{\"text\":\"你好\"}", pushed.Body);
            Assert.Equal("V4_8", pushed.Head.TraceId);
            Assert.Equal(9, pushed.Head.ServiceType);
        }
    }
}
