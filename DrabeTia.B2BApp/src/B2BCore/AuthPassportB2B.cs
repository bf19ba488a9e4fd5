/*
 * Parses the authentication center's verify reply into passport key-value entries and quote server
 * groups. The constructor keeps the parsed element so ExportConfig can write it back under an
 * AuthPassportV1 root. ImportConfig then splits the pipe-separated passport, decodes the Base64
 * JSON server info, shuffles, merges and tags the V2 and V3 quote servers. A B2C passport attached
 * later supplies the Level-2 flags, the server groups, and the data used by MakePassport64Value.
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
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;
using static Privotec.Core.Globals;
using static Privotec.Core.Protocols.PrivotecHelper;

namespace DrabeTia.B2BApp.B2BCore
{
    class AuthPassportB2B : AuthPassportV1
    {
        AuthPassportV1 _B2CPassport;
        /// <summary>
        /// <para>B2CPassport仅用作存储B2C通行证</para>
        /// <para>为了方便获取使用B2C通行证中的一些信息.. (免得创建临时AuthPassportV1对象出来进行信息获取.. PassportValueDictionary一并换掉B2C的了)</para>
        /// </summary>
        public AuthPassportV1 B2CPassport
        {
            get => _B2CPassport;
            set
            {
                if (value is AuthPassportB2B)
                {
                    throw new Exception("B2CPassport仅用作存储B2C通行证，否则AuthPassportB2B成员重写时有循环调用问题");
                }

                _B2CPassport = value;
                // Attaching a B2C passport replaces this passport's own server groups: V2 is taken
                // as it is, and V3 is reordered so the select server comes first.
                ServerGroupsV2 = value.ServerGroupsV2;
                ServerGroupsV3 = SortGroupV3(value.ServerGroupsV3);
            }
        }

        /// <summary>
        /// Both Level-2 flags stay false until a B2C passport is attached, because this passport's
        /// own entries never set them.
        /// </summary>
        public override bool IsHongkongLevel2 => B2CPassport != null && B2CPassport.IsHongkongLevel2;
        public override bool IsLevel2 => B2CPassport != null && B2CPassport.IsLevel2;
        public string BlazerTradeInfoStr { get; set; }

        public AuthPassportB2B(string xmlString)
        {
            XElement xElement = XElement.Parse(xmlString);
            // The element is stored before import, so ExportConfig still returns it when import
            // stops early on a negative code.
            imported_xe = xElement;
            ImportConfig(xElement);
        }

        public XElement ExportConfig()
        {
            var auth_xe = new XElement("AuthPassportV1");
            // Wrapping the element in AuthPassportV1 gives a saved file the same section layout
            // that GetAuthPassportAsync builds.
            auth_xe.Add(imported_xe);

            return auth_xe;
        }

        public void ImportConfig(XElement xe)
        {
            var ret_xe = xe.Element("ret");
            // The msg and code attributes must be present. A code that is not an integer leaves
            // ErrorCode unchanged and parsing continues. A negative code stops before the passport
            // is read, so the dictionary and server groups stay unset.
            ErrorMessage = ret_xe.Attribute("msg").Value;
            int code = 0;
            if (int.TryParse(ret_xe.Attribute("code").Value, out code))
            {
                ErrorCode = code;
                if (ErrorCode < 0)
                {
                    Logger.Info("ImportConfig ErrorCode小于0");
                    return;
                }
            }

            var item_xe = xe.Element("item");
            PassportValueString = item_xe.Attribute("passport").Value;
            Signature = item_xe.Attribute("signature").Value;

            // The string is split at '|' and each entry at its first '=', so "a=b=c" gives key "a"
            // and value "b=c". Entries without '=' are skipped, and a repeated key keeps its last
            // value.
            foreach (var item in PassportValueString.Split('|'))
            {
                if (string.IsNullOrEmpty(item))
                {
                    continue;
                }
                int i = item.IndexOf('=');
                if (i >= 0)
                {
                    string key = item.Substring(0, i);
                    string value = item.Substring(i + 1);

                    PassportValueDictionary[key] = PassportParser.GetPassportValue(value);
                }
            }

            List<DataServerGroup> groups_v2 = new List<DataServerGroup>();
            List<DataServerGroup> groups_v3 = new List<DataServerGroup>();

            // ParseServerInfo throws when the server info is missing or cannot be decoded. A
            // missing or empty QuoteServerV2 instead marks the passport -101 and stops, leaving
            // the server groups unset.
            var quoteServerV2 = ParseServerInfo(this, "QuoteServerV2");

            if (quoteServerV2 == null || !quoteServerV2.Any())
            {
                ErrorCode = -101;
                ErrorMessage = "通行证异常";
                return;
            }

            foreach (var info in quoteServerV2.Children())
            {
                // Entries whose Port is not an integer from 0 to 65535 are skipped, and the first
                // accepted entry becomes Major. For example, ports "8000", "x", "8001" give two
                // groups, with 8000 as Major.
                string address = info["Address"].ToString();
                if (ushort.TryParse(info["Port"].ToString(), out var port))
                {
                    DataServerGroup group = new DataServerGroup()
                    {
                        HostOrIp = address,
                        Port = port,
                        TagString = info["ServerTag"]?.ToString(),
                        Priority = groups_v2.Count == 0 ? DataServerGroupPriority.Major : DataServerGroupPriority.Minor,
                    };
                    groups_v2.Add(group);
                }
            }

            // QuoteServerV3 is optional, and when it is absent the V3 list stays empty.
            var quoteServerV3 = ParseServerInfo(this, "QuoteServerV3");
            if (quoteServerV3 != null)
            {
                foreach (var info in quoteServerV3.Children())
                {
                    string address = info["Address"].ToString();
                    if (ushort.TryParse(info["Port"].ToString(), out var port))
                    {
                        DataServerGroup group = new DataServerGroup()
                        {
                            HostOrIp = address,
                            Port = port,
                            TagString = info["ServerTag"]?.ToString(),
                            Priority = groups_v3.Count == 0 ? DataServerGroupPriority.Major : DataServerGroupPriority.Minor,
                        };
                        groups_v3.Add(group);
                    }
                }
            }
            //随机排列
            groups_v2 = groups_v2.OrderBy(_ => Guid.NewGuid()).ToList();
            groups_v3 = groups_v3.OrderBy(_ => Guid.NewGuid()).ToList();

            // Both lists are in random order by this point, so the Major group is not necessarily
            // first. Merging keeps the first group seen for each tag and port.
            ServerGroupsV2 = ParseServerGroups(groups_v2);
            ServerGroupsV3 = ParseServerGroups(groups_v3);

            // Trade info is decoded only when Enable_BlazerTrade is on, and otherwise
            // BlazerTradeInfoStr stays null.
            if (B2BProduct.Current.SwitchConfigMap[Functions.Enable_BlazerTrade])
            {
                BlazerTradeInfoStr = GetTradeInfo();
            }
        }

        public override string MakePassport64Value()
        {
            // This passport's own processed string is used only when no B2C passport is attached.
            // With one attached, its FixedPassportValueString and Signature are used instead.
            string dealedPassport = PassportParser.GetDealedPassportString(PassportValueDictionary, PassportValueString);
            string passport_str = B2CPassport == null ? dealedPassport : B2CPassport.PassportValueString;//如果B2C通行证有效，则使用B2C通行证的。否则使用自己的。
            if (B2CPassport != null)
            {
                passport_str = B2CPassport.FixedPassportValueString;
            }

            // Entries become CRLF-terminated lines in GBK. For example, "a=1|b=2" becomes
            // "a=1\r\nb=2\r\n".
            passport_str = passport_str.Replace("|", "\r\n") + "\r\n";
            byte[] passportBytes = GbkEncoding.GetBytes(passport_str);
            byte[] signBytes = EncodeSignature(GbkEncoding.GetBytes(B2CPassport == null ? Signature : B2CPassport.Signature));
            // The packet is a header, the encoded signature, the passport bytes and one zero byte.
            // TotalSize counts all four, and SignatureLength counts the encoded signature, before
            // the whole packet is Base64-encoded.
            int size = Marshal.SizeOf<AuthPackHead>() + passportBytes.Length + signBytes.Length + 1;
            byte[] head1Bytes = StructToBytes(new AuthPackHead() { TotalSize = (short)size, AuthType = 0x06, SignatureLength = (short)(signBytes.Length) });
            return Convert.ToBase64String(CombineBytes(head1Bytes, signBytes, passportBytes, new byte[1]));
        }

        List<DataServerGroup> SortGroupV3(List<DataServerGroup> groupsV3)
        {
            // If no "select" request type is configured, the order is unchanged. Otherwise the
            // first group tagged with its ServerTag moves to the front, in place, so the B2C
            // passport's own list is reordered too.
            if (Constants.RequestTypeV3Dictionary.TryGetValue(new RequestTypeV3("select"), out var selectRequest))
            {
                var selectServer = groupsV3.FirstOrDefault(it => it.ServiceTags.Contains(selectRequest.ServerTag));

                if (selectServer is not null)
                {
                    groupsV3.Remove(selectServer);
                    groupsV3.Insert(0, selectServer);
                }
            }

            return groupsV3;
        }

        List<DataServerGroup> ParseServerGroups(List<DataServerGroup> all_groups)
        {
            // Groups are merged before tagging. A comma-separated TagString becomes ServiceTags,
            // and a null or empty tag becomes a single empty tag, so every group has an array.
            List<DataServerGroup> groups = MergeSameTagWithPortServerGroups(all_groups);
            foreach (DataServerGroup queryGroup in groups)
            {
                if (string.IsNullOrEmpty(queryGroup.TagString))
                {
                    queryGroup.ServiceTags = new string[] { "" };
                }
                else
                {
                    queryGroup.ServiceTags = queryGroup.TagString.Split(',');
                }
            }
            return groups;
        }

        /// <summary>
        /// 解析服务器信息
        /// </summary>
        /// <returns></returns>
        JToken ParseServerInfo(AuthPassportV1 passport, string key)
        {
            try
            {
                // The entry is URL-unescaped, Base64-decoded and read as UTF-8 JSON. A missing
                // entry, bad Base64, empty text or invalid JSON is logged and rethrown as one
                // generic exception, while a missing property returns null.
                var infoStr = passport.PassportValueDictionary[PassportParser.Passport_Key];
                var infoStrBuffer = Convert.FromBase64String(Uri.UnescapeDataString(infoStr));
                var jsonStr = Encoding.UTF8.GetString(infoStrBuffer);
                if (jsonStr.Length == 0)
                {
                    Logger.Error("ParseServerInfo String: M_ServerInfoJson.Length == 0");
                    throw new Exception("未配置通行证");
                }
                return JObject.Parse(jsonStr)[key];
            }
            catch (Exception ex)
            {
                Logger.Error($"ParseServerInfo 解析出现异常，{ex}");
                throw new Exception("通行证解析异常");
            }
        }

        List<DataServerGroup> MergeSameTagWithPortServerGroups(List<DataServerGroup> all_groups)
        {
            List<DataServerGroup> groups = new List<DataServerGroup>();
            foreach (DataServerGroup primary_group in all_groups)
            {
                // Each group resolves its host through synchronous DNS; a lookup error is logged
                // and leaves the list empty, so the host is resolved again when the group is used.
                // Groups with the same TagString and Port merge into the first one: for example,
                // h1:9000 and h2:9000, both tagged "q", become one group with HostOrIp h1 and
                // both hosts' addresses.
                try
                {
                    primary_group.FixAddressList = Dns.GetHostAddresses(primary_group.HostOrIp).ToList();
                }
                catch (System.Net.Sockets.SocketException ex)
                {
                    Logger.Error($"MergeSameTagWithPortServerGroups 解析地址失败，{ex}");
                }
                DataServerGroup group = groups.FirstOrDefault(a => a.TagString == primary_group.TagString && a.Port == primary_group.Port);
                if (group == null)
                {
                    groups.Add(primary_group);
                }
                else
                {
                    group.FixAddressList.AddRange(primary_group.FixAddressList);
                }
            }
            return groups;
        }

        string GetTradeInfo()
        {
            try
            {
                // A missing entry or a decode failure is logged and returns null.
                var infoStr = PassportValueDictionary[PassportParser.TradeInfo_Key];
                var infoStrBuffer = Convert.FromBase64String(Utility.DecodeUrl(infoStr));
                return Encoding.UTF8.GetString(infoStrBuffer);
            }
            catch (Exception ex)
            {
                Logger.Error("解析通行证中交易解析异常：" + ex);
                return null;
            }
        }
    }
}
