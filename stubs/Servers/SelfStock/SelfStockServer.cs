// Stand-in for the maker's watch-list server (my_stock.php) that Privotec.SelfStock's SelfStockProtocol posts to, on
// 127.0.0.1; port from the setting STANDIN_SELFSTOCK_PORT (default 18620, the SelfStockServer URL of
// the stand-in passport). It answers plain requests and, as a proxy target, absolute ones.
// A request is a form post "param=" + Base64 ('-', '_' alphabet) of GBK "do=get|put&account=..&passwd=..
// [&selfstock=code|code,market|market]". Each account keeps what it last uploaded; an account of an auth
// centre stand-in takes what that centre issued for it (its password or an SMS login's token), for any
// other the first request sets its password; another password is refused. "put" stores the
// list and raises the account's version; "get" answers "errorcode=0&errormsg=&version=N&updatetime=
// yyyyMMddHHmmss&count=N&selfstock=..." (version 0 and no list before the first upload).
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using StandIn.Servers.AuthCenter;

namespace StandIn.Servers.SelfStock
{
    public class SelfStockServer : IStandInServer
    {
        public const int DefaultPort = 18620;

        class Account { public string Password, List = string.Empty; public long Version; public DateTime UpdateTime; }

        readonly ConcurrentDictionary<string, Account> _accounts = new();
        static readonly Encoding Gbk;

        static SelfStockServer()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Gbk = Encoding.GetEncoding(936);
        }

        /// <summary>Port to listen on (0 picks a free one, read back after Start).</summary>
        public int Port { get; set; } = int.TryParse(Environment.GetEnvironmentVariable("STANDIN_SELFSTOCK_PORT"), out var p) ? p : DefaultPort;

        public string Name => $"watch-list server on http://127.0.0.1:{Port}/my_stock.php";

        public void Start()
        {
            Port = Program.Listen(Port, Serve);
        }

        async Task Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var request = await Program.ReadHttpRequest(stream);
                    if (request == null) return;
                    var found = request.Line[1].Split('?')[0].EndsWith("/my_stock.php");
                    var reply = found ? Encoding.ASCII.GetBytes(Encode(Answer(Decode(Gbk.GetString(request.Body))))) : Array.Empty<byte>();
                    await Program.Reply(stream, found ? 200 : 404, "text/plain", reply);
                }
                catch (Exception e) when (e is IOException or FormatException or IndexOutOfRangeException)
                {
                }
            }
        }

        static Dictionary<string, string> Decode(string form)
        {
            var param = form.Split('&').Select(kv => kv.Split('=', 2)).FirstOrDefault(kv => kv[0] == "param")?.ElementAtOrDefault(1) ?? string.Empty;
            var b64 = WebUtility.UrlDecode(param).Trim().Replace('-', '+').Replace('_', '/');
            var text = Gbk.GetString(Convert.FromBase64String(b64.PadRight(b64.Length + (4 - b64.Length % 4) % 4, '=')));
            return text.Split('&').Select(kv => kv.Split('=', 2)).Where(kv => kv.Length == 2).GroupBy(kv => kv[0]).ToDictionary(g => g.Key, g => g.Last()[1]);
        }

        static string Encode(string text) => Convert.ToBase64String(Gbk.GetBytes(text)).Replace('+', '-').Replace('/', '_');

        string Answer(Dictionary<string, string> request)
        {
            if (string.IsNullOrWhiteSpace(request.GetValueOrDefault("account")))
                return "errorcode=-1&errormsg=缺少账号";
            var account = _accounts.GetOrAdd(request["account"], _ => new Account { Password = request.GetValueOrDefault("passwd") ?? string.Empty });
            var issued = AuthCenterServer.Started.Select(c => c.Accepts(request["account"], request.GetValueOrDefault("passwd") ?? string.Empty)).Where(v => v != null).ToList();
            lock (account)
            {
                if (issued.Count > 0 ? !issued.Contains(true) : account.Password != (request.GetValueOrDefault("passwd") ?? string.Empty))
                    return "errorcode=-2&errormsg=密码错误";
                switch (request.GetValueOrDefault("do"))
                {
                    case "put":
                        account.List = request.GetValueOrDefault("selfstock") ?? string.Empty;
                        account.Version++;
                        account.UpdateTime = DateTime.Now;
                        return $"errorcode=0&errormsg=&version={account.Version}";
                    case "get":
                        var count = account.List.Split(',')[0].Split('|', StringSplitOptions.RemoveEmptyEntries).Length;
                        var time = account.Version > 0 ? account.UpdateTime.ToString("yyyyMMddHHmmss") : string.Empty;
                        return $"errorcode=0&errormsg=&version={account.Version}&updatetime={time}&count={count}&selfstock={account.List}";
                    default:
                        return "errorcode=-3&errormsg=未知操作";
                }
            }
        }
    }
}
