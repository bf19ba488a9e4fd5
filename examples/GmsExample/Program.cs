// Example of CSharpGMS: opens a session to the GMS peer of stubs/Servers (127.0.0.1, port given as the
// first argument, default 18860), sends a request and a push message, prints the reply and the push.
using System.Text;
using CSharpGMS;
using CSharpGMS.Business.Auth;
using CSharpGMS.Business.Events;
using CSharpGMS.Business.Resposne;
using CSharpGMS.Business.Session;
using CSharpGMS.Business.Session.Enum;

Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
var port = args.Length > 0 ? int.Parse(args[0]) : 18860;
var settings = new GmsSetting
{
    GmsHxSdkPath = Path.Combine(AppContext.BaseDirectory, "libGmsSessionSdk.dll.so"),
    AuthHandler = new Auth(),
    LoggerHandler = new ConsoleLogger(),
};
if (!GmsSharp.Instance.Initialize(settings))
{
    Console.WriteLine("GMS initialise failed");
    return 1;
}

using var client = new SessionClient();
var ready = new TaskCompletionSource<ConnectMessageEventArgs>();
var reply = new TaskCompletionSource<ResponsePack>();
var push = new TaskCompletionSource<ResponsePack>();
client.Conneced += e => ready.TrySetResult(e);
client.DataPackReceived += p => reply.TrySetResult(p);
client.PushHandler += p => push.TrySetResult(p);
client.Connect(new ServerInfoModel { Sites = { new Site { Host = "127.0.0.1", Port = port } } });
var connected = await ready.Task.WaitAsync(TimeSpan.FromSeconds(10));
if (connected.Code != SessoionEvent.Ready)
{
    Console.WriteLine($"not connected: {connected.Code} {connected.Message}");
    return 1;
}

client.SendRequest(1, "{\"code\":\"600000\"}", new IntPtr(1));
var r = await reply.Task.WaitAsync(TimeSpan.FromSeconds(10));
Console.WriteLine($"reply {r.Head?.TraceId} (status {r.Head?.StatusCode}): {r.Body}");
client.SendPushMessage(2, "{\"text\":\"hello\"}", new IntPtr(2));
var p = await push.Task.WaitAsync(TimeSpan.FromSeconds(10));
Console.WriteLine($"push {p.Head?.TraceId}: {p.Body}");
return 0;

class Auth : IAuthHandler
{
    public AuthInfoModel AuthInfo { get; set; } = new() { LoginInfo = { Passport = "example" } };
}

class ConsoleLogger : ILoggerHandler
{
    public GmsLoggerLevel Level { get; set; } = GmsLoggerLevel.Info;
    public void OnOutput(string logContent) => Console.WriteLine($"[gms] {logContent}");
}
