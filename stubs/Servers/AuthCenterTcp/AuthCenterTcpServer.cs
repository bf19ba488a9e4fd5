// Stand-in for the maker's TCP auth centre of the B2B login (DrabeTia.B2BApp's AuthCenterTcpB2B through
// HcryptEncryptSocket). Listens on 127.0.0.1 only; port, the passport's server lists, the trade
// servers and the users come from AuthCenterTcp.json beside this file. Per connection: it sends its
// RSA public key (DER SubjectPublicKeyInfo), reads the request fields (GBK) and the RSA-encrypted
// secret part (blocks of the key size, PKCS#1 v1.5, as libhcrypt's pkcEncrypt makes them), checks
// lg_account against lg_tradepwd, and answers with AES-128-CBC under the client's session key:
// IV, then code, message length, message and the passport lines (CRLF-ended "key=value").
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIn.Servers.AuthCenterTcp
{
    public class AuthCenterTcpServer : IStandInServer
    {
        class User { public string Account, Password, UserId; public bool Level2; }

        static readonly Encoding Gbk;
        readonly JObject _settings;
        readonly List<User> _users;
        readonly RSA _rsa = RSA.Create(2048);

        public string Name => $"TCP auth centre on 127.0.0.1:{Port}";
        /// <summary>The settings of AuthCenterTcp.json (a test points the passport's server lists elsewhere).</summary>
        public JObject Settings => _settings;
        public int Port { get; private set; }

        static AuthCenterTcpServer()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Gbk = Encoding.GetEncoding("GBK");
        }

        public AuthCenterTcpServer() : this(-1) { }

        /// <param name="port">-1 takes the port from AuthCenterTcp.json, 0 a free one (read Port after Start)</param>
        public AuthCenterTcpServer(int port)
        {
            _settings = JObject.Parse(File.ReadAllText(FindSettingsFile()));
            _users = _settings["Users"].ToObject<List<User>>();
            Port = port >= 0 ? port : (int)_settings["Port"];
        }

        static string FindSettingsFile()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                foreach (var path in new[] { "AuthCenterTcp/AuthCenterTcp.json", "stubs/Servers/AuthCenterTcp/AuthCenterTcp.json" })
                    if (File.Exists(Path.Combine(dir.FullName, path)))
                        return Path.Combine(dir.FullName, path);
            throw new FileNotFoundException("AuthCenterTcp.json not found");
        }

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
                    await WriteFrame(stream, _rsa.ExportSubjectPublicKeyInfo());
                    var fields = Fields(Gbk.GetString(await ReadFrame(stream)));
                    var secret = Fields(Encoding.UTF8.GetString(Decrypt(await ReadFrame(stream))));
                    var (code, message, content) = Login(fields, secret);
                    await WriteFrame(stream, Seal(Convert.FromHexString(secret["sessionkey"]), code, message, content));
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"[auth tcp] {ex.Message}");
                }
            }
        }

        byte[] Decrypt(byte[] data)
        {
            int k = _rsa.KeySize / 8;
            return Enumerable.Range(0, data.Length / k).SelectMany(i => _rsa.Decrypt(data.AsSpan(i * k, k).ToArray(), RSAEncryptionPadding.Pkcs1)).ToArray();
        }

        static Dictionary<string, string> Fields(string text)
        {
            var fields = new Dictionary<string, string>();
            foreach (var pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int i = pair.IndexOf('=');
                if (i > 0)
                    fields[pair.Substring(0, i)] = pair.Substring(i + 1);
            }
            return fields;
        }

        (int, string, string) Login(Dictionary<string, string> fields, Dictionary<string, string> secret)
        {
            var user = _users.FirstOrDefault(u => u.Account == fields.GetValueOrDefault("lg_account"));
            if (user == null || user.Password != secret.GetValueOrDefault("lg_tradepwd"))
                return (-2, "账号或密码错误", "");
            string Pack(JToken json) => Uri.EscapeDataString(Convert.ToBase64String(Encoding.UTF8.GetBytes(json.ToString(Formatting.None))));
            var lines = new[]
            {
                "userid=" + user.UserId, "account=" + user.Account, "WT_Account=" + user.Account, "login_mode=" + fields.GetValueOrDefault("login_mode"),
                "deptid=" + fields.GetValueOrDefault("yyb_id"), "level2=" + (user.Level2 ? 1 : 0), "msgcode=" + Convert.ToHexString(RandomNumberGenerator.GetBytes(8)), $"signvalid={DateTime.Now.AddDays(1):yyyyMMddHH}",
                "M_ServerInfoJson=" + Pack(_settings["ServerInfo"]), "M_TradeInfoJson=" + Pack(_settings["TradeInfo"]),
            };
            return (0, "登录成功", string.Concat(lines.Select(l => l + "\r\n")));
        }

        static byte[] Seal(byte[] key, int code, string message, string content)
        {
            var msg = Gbk.GetBytes(message);
            var plain = BitConverter.GetBytes(code).Concat(BitConverter.GetBytes(msg.Length)).Concat(msg).Concat(Gbk.GetBytes(content)).ToArray();
            using var aes = Aes.Create();
            aes.Key = key;
            var iv = RandomNumberGenerator.GetBytes(16);
            return iv.Concat(aes.EncryptCbc(plain, iv)).ToArray();
        }

        static async Task WriteFrame(Stream stream, byte[] data)
        {
            await stream.WriteAsync(BitConverter.GetBytes(data.Length));
            await stream.WriteAsync(data);
        }

        static async Task<byte[]> ReadFrame(Stream stream)
        {
            var head = new byte[4];
            await stream.ReadExactlyAsync(head);
            int length = BitConverter.ToInt32(head);
            if (length < 0 || length > 1 << 20)
                throw new InvalidDataException("bad frame length " + length);
            var data = new byte[length];
            await stream.ReadExactlyAsync(data);
            return data;
        }
    }
}
