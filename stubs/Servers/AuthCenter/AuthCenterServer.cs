// Stand-in for the maker's HTTP auth centre that Syleren.Identity.Client.Application's AuthCenterService calls (B2C and Mvvm login):
// RSA public key, password login, passport, slider captcha (prehandle, images, ticket), SMS send and
// check, guest accounts. Listens on 127.0.0.1 only; port, the passport's server lists and the users come from
// AuthCenter.json beside this file; registered guests are kept in AuthCenter.guests.jsonl beside it, the
// 30-day login tokens of SMS logins in AuthCenter.tokens.jsonl.
// Every answer is computed: a fresh RSA key pair decrypts what the client encrypts, captchas and SMS
// codes are generated and checked, passports are signed.
using System.Collections.Concurrent;
using System.Globalization;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIn.Servers.AuthCenter
{
    public class AuthCenterServer : IStandInServer
    {
        const int BackWidth = 320, BackHeight = 160, PieceSize = 50, Tolerance = 6;

        class User { public string Account, Password, Phone, UserId; public bool Level2, Guest; }
        class Captcha { public int X, Y, Seed; public string Sign; }

        readonly JObject _settings;
        readonly string _guestsFile, _tokensFile;
        readonly List<User> _users;
        readonly RSA _rsa = RSA.Create(2048);
        readonly string _rsaVersion = "1";
        readonly byte[] _secret = RandomNumberGenerator.GetBytes(32);
        readonly ConcurrentDictionary<string, User> _sessions = new();
        readonly ConcurrentDictionary<string, Captcha> _captchas = new();
        readonly ConcurrentDictionary<string, string> _tickets = new();
        readonly ConcurrentDictionary<string, (string Code, DateTime Expires)> _smsCodes = new();
        readonly ConcurrentDictionary<string, (User User, DateTime Expires)> _loginTokens = new();
        HttpListener _listener;

        public string Name => $"HTTP auth centre on 127.0.0.1:{Port}";
        public int Port { get; }

        /// <summary>SMS codes sent, by phone number (the stand-in's outbox; also printed to the console).</summary>
        public IReadOnlyDictionary<string, string> SentSms => _smsCodes.ToDictionary(kv => kv.Key, kv => kv.Value.Code);

        static AuthCenterServer()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public AuthCenterServer() : this(0) { }

        /// <param name="port">0 takes the port from AuthCenter.json</param>
        public AuthCenterServer(int port, string settingsFile = null)
        {
            settingsFile ??= FindSettingsFile();
            _settings = JObject.Parse(File.ReadAllText(settingsFile));
            _users = _settings["Users"].ToObject<List<User>>();
            // registered guests stay (the client keeps its guest account): one JSON line each beside the settings
            _guestsFile = Path.ChangeExtension(settingsFile, ".guests.jsonl");
            if (File.Exists(_guestsFile))
                _users.AddRange(File.ReadAllLines(_guestsFile).Where(l => l.Length > 0).Select(JsonConvert.DeserializeObject<User>));
            // an SMS login's token stays valid across restarts, as the client remembers it for 30 days
            _tokensFile = Path.ChangeExtension(settingsFile, ".tokens.jsonl");
            if (File.Exists(_tokensFile))
                foreach (var t in File.ReadAllLines(_tokensFile).Where(l => l.Length > 0).Select(JObject.Parse))
                    if (_users.FirstOrDefault(u => u.Account == (string)t["Account"]) is { } owner)
                        _loginTokens[(string)t["Token"]] = (owner, (DateTime)t["Expires"]);
            Port = port != 0 ? port : (int)_settings["Port"];
        }

        static string FindSettingsFile()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                foreach (var path in new[] { "AuthCenter/AuthCenter.json", "stubs/Servers/AuthCenter/AuthCenter.json" })
                {
                    if (File.Exists(Path.Combine(dir.FullName, path)))
                        return Path.Combine(dir.FullName, path);
                }
            }
            throw new FileNotFoundException("AuthCenter.json not found");
        }

        /// <summary>The auth centres started in this process, whose accounts the watch-list stand-in checks.</summary>
        public static readonly ConcurrentBag<AuthCenterServer> Started = new();

        /// <summary>Whether the password is what this centre issued for the account (its password or an unexpired SMS login's token); null for an account it doesn't know.</summary>
        public bool? Accepts(string account, string password) => Users().FirstOrDefault(u => u.Account == account) is { } user ? Issued(user, password) : null;

        /// <summary>The user's password, or an unexpired token an SMS login issued to the user.</summary>
        bool Issued(User user, string password)
            => user.Password == password || _loginTokens.TryGetValue(password, out var token) && token.User == user && token.Expires > DateTime.Now;

        public void Start()
        {
            Started.Add(this);
            _listener = new HttpListener();
            _listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    var context = await _listener.GetContextAsync();
                    _ = Task.Run(() => Handle(context));
                }
            });
        }

        void Handle(HttpListenerContext context)
        {
            try
            {
                var raw = context.Request.RawUrl ?? "/";
                int q = raw.IndexOf('?');
                var path = q < 0 ? raw : raw.Substring(0, q);
                var args = ParseForm(q < 0 ? "" : raw.Substring(q + 1));
                if (context.Request.HasEntityBody)
                {
                    using var reader = new StreamReader(context.Request.InputStream, Encoding.GetEncoding("GBK"));
                    foreach (var kv in ParseForm(reader.ReadToEnd()))
                        args[kv.Key] = kv.Value;
                }
                var (body, type) = Answer(path, args);
                context.Response.ContentType = type;
                context.Response.OutputStream.Write(body);
            }
            catch (Exception ex)
            {
                context.Response.StatusCode = 500;
                Console.WriteLine($"[auth] {context.Request.RawUrl}: {ex.Message}");
            }
            context.Response.Close();
        }

        static Dictionary<string, string> ParseForm(string text)
        {
            var form = new Dictionary<string, string>();
            foreach (var pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int i = pair.IndexOf('=');
                if (i > 0)
                    form[pair.Substring(0, i)] = Uri.UnescapeDataString(pair.Substring(i + 1));
            }
            return form;
        }

        (byte[] Body, string Type) Answer(string path, Dictionary<string, string> args)
        {
            string Arg(string key) => args.TryGetValue(key, out var v) ? v : "";
            switch (path)
            {
                case "/verify2" when Arg("reqtype") == "do_rsa":
                    var key = _rsa.ExportParameters(false);
                    return Xml("do_rsa", 0, "ok", new XElement("item", new XAttribute("pubkey", Convert.ToHexString(key.Modulus)),
                        new XAttribute("exponent", Convert.ToHexString(key.Exponent)), new XAttribute("rsa_version", _rsaVersion)));
                case "/verify2" when Arg("reqtype") == "unified_login":
                    return Login(Decrypt(Arg("account")), Decrypt(Arg("passwd")), Arg("rsa_version"));
                case "/verify2" when Arg("reqtype") == "guest_register":
                    return RegisterGuest();
                case "/verify2" when Arg("reqtype") == "verify":
                    return Passport(Arg("userid"), Arg("sessionid"));
                case "/captcha/v2/getprehandle":
                    return NewCaptcha();
                case "/getImg":
                    return _captchas.TryGetValue(Arg("cid"), out var shown) ? (CaptchaImage(shown, Arg("iuk").EndsWith('f')), "image/png") : Json(new { code = -1, msg = "验证码已失效" });
                case "/getTicket":
                    return CheckCaptcha(Arg("cid"), Arg("phrase"));
                case "/smslogin/sendSms":
                    return SendSms(Decrypt(Arg("mobile")), Arg("captcha_ticket"), Arg("captcha_signature"));
                case "/smslogin/checkSms":
                    return CheckSms(Decrypt(Arg("mobile")), Decrypt(Arg("signcode")));
            }
            return Xml("error", -404, "unknown request " + path);
        }

        string Decrypt(string value)
        {
            if (string.IsNullOrEmpty(value))
                return "";
            var plain = _rsa.Decrypt(Convert.FromBase64String(value), RSAEncryptionPadding.Pkcs1);
            return Encoding.GetEncoding("GBK").GetString(plain);
        }

        (byte[], string) Login(string account, string password, string rsaVersion)
        {
            if (rsaVersion != _rsaVersion)
                return Xml("verify", -5, "公钥版本已过期");
            var user = Users().FirstOrDefault(u => u.Account == account);
            if (user == null || !Issued(user, password))
                return Xml("verify", -2, "账号或密码错误");
            var sessionId = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
            _sessions[sessionId] = user;
            return Xml("verify", 0, "登录成功", new XElement("item", new XAttribute("userid", user.UserId), new XAttribute("account", user.Account),
                new XAttribute("sessionid", sessionId), new XAttribute("expires", DateTime.Now.AddDays(1).ToString("yyyyMMddHHmmss")), new XAttribute("rsa_version", _rsaVersion)));
        }

        (byte[], string) Passport(string userId, string sessionId)
        {
            if (!_sessions.TryGetValue(sessionId, out var user) || user.UserId != userId)
                return Xml("verify", -3, "会话无效，请重新登录");
            var serverInfo = Uri.EscapeDataString(Convert.ToBase64String(Encoding.UTF8.GetBytes(_settings["ServerInfo"].ToString(Formatting.None))));
            var passport = $"userid={user.UserId}|account={user.Account}|WT_Account={user.Account}|msgcode=0|level2={(user.Level2 ? 1 : 0)}"
                + (user.Guest ? "|usertype=guest" : "") + $"|signvalid={DateTime.Now.AddDays(1):yyyyMMddHH}|M_ServerInfoJson={serverInfo}";
            var signature = Convert.ToBase64String(_rsa.SignData(Encoding.GetEncoding("GBK").GetBytes(passport), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            return Xml("verify", 0, "ok", new XElement("item", new XAttribute("passport", passport), new XAttribute("signature", signature)));
        }

        (byte[], string) NewCaptcha()
        {
            var id = Convert.ToHexString(RandomNumberGenerator.GetBytes(8));
            var captcha = new Captcha
            {
                X = RandomNumberGenerator.GetInt32(PieceSize + 20, BackWidth - PieceSize - 10),
                Y = RandomNumberGenerator.GetInt32(10, BackHeight - PieceSize - 10),
                Seed = RandomNumberGenerator.GetInt32(int.MaxValue),
                Sign = Convert.ToHexString(HMACSHA256.HashData(_secret, Encoding.ASCII.GetBytes(id))),
            };
            _captchas[id] = captcha;
            return Json(new { status_code = 0, status_msg = "ok", data = new { urlParams = "cid=" + id, sign = captcha.Sign, imgs = new[] { id + "b", id + "f" }, initx = 0, inity = captcha.Y } });
        }

        (byte[], string) CheckCaptcha(string id, string phrase)
        {
            // One try per captcha: "left;top;width;height" of the piece as dropped on the shown background.
            if (!_captchas.TryRemove(id, out var captcha))
                return Json(new { code = -1, msg = "验证码已失效" });
            var parts = phrase.Split(';').Select(p => double.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : double.NaN).ToArray();
            if (parts.Length != 4 || parts[2] <= 0 || !(Math.Abs(parts[0] * BackWidth / parts[2] - captcha.X) <= Tolerance))
                return Json(new { code = -2, msg = "验证失败" });
            var ticket = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
            _tickets[ticket] = captcha.Sign;
            return Json(new { code = 0, msg = "ok", ticket });
        }

        (byte[], string) SendSms(string phone, string ticket, string signature)
        {
            if (!_tickets.TryRemove(ticket, out var sign) || sign != signature)
                return Json(new { errorcode = -3, errormsg = "请先完成滑动验证" });
            if (!Users().Any(u => u.Phone != "" && u.Phone == phone))
                return Json(new { errorcode = -4, errormsg = "该手机号未注册" });
            var code = RandomNumberGenerator.GetInt32(1000000).ToString("D6");
            _smsCodes[phone] = (code, DateTime.Now.AddMinutes(5));
            Console.WriteLine($"[auth] SMS to {phone}: {code}");
            return Json(new { errorcode = 0, errormsg = "发送成功" });
        }

        (byte[], string) CheckSms(string phone, string code)
        {
            if (!_smsCodes.TryGetValue(phone, out var sent) || sent.Code != code || sent.Expires < DateTime.Now)
                return Json(new { errorcode = -1, errormsg = "验证码错误或已过期" });
            _smsCodes.TryRemove(phone, out _);
            var user = Users().First(u => u.Phone == phone);
            // The token stands for the password in the following login, for 30 days.
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
            var expires = DateTime.Now.AddDays(30);
            _loginTokens[token] = (user, expires);
            lock (_users)
                File.AppendAllText(_tokensFile, JsonConvert.SerializeObject(new { Token = token, user.Account, Expires = expires }) + "\n");
            return Json(new { errorcode = 0, errormsg = "ok", account = user.Account, passwd = token, expireTime = new DateTimeOffset(expires).ToUnixTimeSeconds().ToString() });
        }

        User[] Users()
        {
            lock (_users)
                return _users.ToArray();
        }

        /// <summary>A new guest account (guest + 8 hex digits) with a random password.</summary>
        (byte[], string) RegisterGuest()
        {
            var id = Convert.ToHexString(RandomNumberGenerator.GetBytes(4)).ToLowerInvariant();
            var user = new User { Account = "guest" + id, Password = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)), Phone = "", UserId = "9" + Convert.ToUInt32(id, 16) % 100000000, Guest = true };
            lock (_users)
            {
                _users.Add(user);
                File.AppendAllText(_guestsFile, JsonConvert.SerializeObject(user) + "\n");
            }
            return Xml("guest", 0, "ok", new XElement("item", new XAttribute("account", user.Account), new XAttribute("passwd", user.Password)));
        }

        static (byte[], string) Xml(string root, int code, string msg, XElement item = null)
        {
            var xe = new XElement(root, new XElement("ret", new XAttribute("code", code), new XAttribute("msg", msg)), item);
            return (Encoding.UTF8.GetBytes(xe.ToString()), "text/xml; charset=utf-8");
        }

        static (byte[], string) Json(object value) => (Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)), "application/json; charset=utf-8");

        /// <summary>The background with the hole darkened, or the piece cut from it.</summary>
        static byte[] CaptchaImage(Captcha c, bool piece)
        {
            (byte, byte, byte) Back(int x, int y)
            {
                int v = (x * 7 + y * 13 + c.Seed) % 96;
                return ((byte)(60 + v + x / 4), (byte)(110 + (y * 3 + c.Seed / 7) % 80), (byte)(150 + v / 2));
            }
            bool Border(int x, int y) => x < 2 || y < 2 || x >= PieceSize - 2 || y >= PieceSize - 2;
            int w = piece ? PieceSize : BackWidth, h = piece ? PieceSize : BackHeight;
            var rgba = new byte[w * h * 4];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    var (r, g, b) = piece ? Back(c.X + x, c.Y + y) : Back(x, y);
                    bool inHole = !piece && x >= c.X && x < c.X + PieceSize && y >= c.Y && y < c.Y + PieceSize;
                    if ((piece && Border(x, y)) || (inHole && Border(x - c.X, y - c.Y)))
                        (r, g, b) = (255, 255, 255);
                    else if (inHole)
                        (r, g, b) = ((byte)(r / 3), (byte)(g / 3), (byte)(b / 3));
                    rgba[(y * w + x) * 4] = r; rgba[(y * w + x) * 4 + 1] = g; rgba[(y * w + x) * 4 + 2] = b; rgba[(y * w + x) * 4 + 3] = 255;
                }
            return Png(w, h, rgba);
        }

        static byte[] Png(int w, int h, byte[] rgba)
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
                for (int y = 0; y < h; y++)
                {
                    z.WriteByte(0);
                    z.Write(rgba, y * w * 4, w * 4);
                }
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var header = new byte[13];
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header, w);
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), h);
            header[8] = 8; header[9] = 6;
            foreach (var (type, data) in new[] { ("IHDR", header), ("IDAT", raw.ToArray()), ("IEND", Array.Empty<byte>()) })
            {
                var chunk = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
                var length = new byte[4];
                System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(length, data.Length);
                var crc = new byte[4];
                System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(crc, Crc32(chunk));
                png.Write(length); png.Write(chunk); png.Write(crc);
            }
            return png.ToArray();
        }

        static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }
    }
}
