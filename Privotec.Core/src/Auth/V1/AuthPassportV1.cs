/*
 * The passport the auth centre signs for a session: "key=value|key=value" entries and their
 * signature. M_ServerInfoJson carries the server lists (URL-escaped Base64 of UTF-8 JSON); its
 * QuoteServerV2 and QuoteServerV3 entries become the server groups DataCenter connects to.
 * MakePassport64Value packs the passport for the quote servers' auth request.
 */
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Privotec.Core.Protocols;

namespace Privotec.Core.Auth.V1
{
    public class AuthPassportV1 : AuthResult
    {
        public const string ServerInfoKey = "M_ServerInfoJson";

        /// <summary>
        /// 为真时，发给行情服务器的通行证去掉服务器列表（M_ServerInfoJson、M_TradeInfoJson）
        /// </summary>
        public static bool NeedFixPassportValueString { get; set; } = false;

        public string PassportValueString { get; set; } = string.Empty;
        public string Signature { get; set; } = string.Empty;
        public Dictionary<string, string> PassportValueDictionary { get; } = new Dictionary<string, string>();
        public List<DataServerGroup> ServerGroupsV2 { get; set; } = new List<DataServerGroup>();
        public List<DataServerGroup> ServerGroupsV3 { get; set; } = new List<DataServerGroup>();

        public virtual bool IsLevel2 => Value("level2") == "1";
        public virtual bool IsHongkongLevel2 => Value("hklevel2") == "1";

        public string FixedPassportValueString => !NeedFixPassportValueString ? PassportValueString
            : string.Join("|", PassportValueString.Split('|').Where(it => !it.StartsWith(ServerInfoKey + "=") && !it.StartsWith("M_TradeInfoJson=")));

        public AuthPassportV1() { }

        public static AuthPassportV1 LoadFromAuthCenterResponse(string xml)
        {
            var passport = new AuthPassportV1();
            var xe = XElement.Parse(xml);
            if (passport.ImportResult(xe))
            {
                var item = xe.Element("item");
                passport.PassportValueString = item?.Attribute("passport")?.Value ?? string.Empty;
                passport.Signature = item?.Attribute("signature")?.Value ?? string.Empty;
                passport.ParsePassport();
            }
            return passport;
        }

        string Value(string key) => PassportValueDictionary.TryGetValue(key, out var v) ? v : null;

        void ParsePassport()
        {
            foreach (var entry in PassportValueString.Split('|', StringSplitOptions.RemoveEmptyEntries))
            {
                int i = entry.IndexOf('=');
                if (i > 0)
                {
                    PassportValueDictionary[entry.Substring(0, i)] = entry.Substring(i + 1);
                }
            }
            if (Value(ServerInfoKey) is not string info)
            {
                SetError(-101, "通行证异常");
                return;
            }
            try
            {
                var json = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(Uri.UnescapeDataString(info))));
                ServerGroupsV2 = ParseServerGroups(json["QuoteServerV2"]);
                ServerGroupsV3 = ParseServerGroups(json["QuoteServerV3"]);
            }
            catch (Exception ex)
            {
                Logger.Error("通行证服务器信息解析异常：" + ex.Message);
                SetError(-101, "通行证解析异常");
            }
        }

        static List<DataServerGroup> ParseServerGroups(JToken servers)
        {
            var groups = new List<DataServerGroup>();
            foreach (var info in servers?.Children() ?? Enumerable.Empty<JToken>())
            {
                if (ushort.TryParse(info["Port"]?.ToString(), out var port))
                {
                    var tag = info["ServerTag"]?.ToString();
                    groups.Add(new DataServerGroup
                    {
                        HostOrIp = info["Address"]?.ToString(),
                        Port = port,
                        TagString = tag,
                        ServiceTags = string.IsNullOrEmpty(tag) ? new[] { "" } : tag.Split(','),
                        Priority = groups.Count == 0 ? DataServerGroupPriority.Major : DataServerGroupPriority.Minor,
                    });
                }
            }
            return groups;
        }

        /// <summary>
        /// 行情服务器认证包（Base64）：包头、以0结尾的签名、每项一行(CRLF)的GBK通行证、一个0字节
        /// </summary>
        public virtual string MakePassport64Value()
        {
            var passportBytes = PrivotecHelper.GbkEncoding.GetBytes(FixedPassportValueString.Replace("|", "\r\n") + "\r\n");
            var signBytes = PrivotecHelper.EncodeSignature(PrivotecHelper.GbkEncoding.GetBytes(Signature));
            int size = Marshal.SizeOf<AuthPackHead>() + signBytes.Length + passportBytes.Length + 1;
            var head = PrivotecHelper.StructToBytes(new AuthPackHead { TotalSize = (short)size, AuthType = 0x06, SignatureLength = (short)signBytes.Length });
            return Convert.ToBase64String(PrivotecHelper.CombineBytes(head, signBytes, passportBytes, new byte[1]));
        }
    }
}
