/*
 * Builds a B2B passport from authentication reply XML. ImportConfig reads the ret code and
 * message, splits the '|'-separated key=value passport into the dictionary, then reads V2 and V3
 * quote server lists from the server-info JSON. It shuffles those lists, resolves their hosts by
 * DNS and merges groups that share a tag and port. When a B2C passport is attached, the level-2
 * flags, server groups and packed passport value come from it instead. MakePassport64Value packs a
 * header, the encoded signature and the GBK passport text into base64.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Privotec.Core;
using Privotec.Core.Auth.V1;
using Privotec.Core.Data;
using DrabeTia.B2BApp.B2BModule.StockTrade;
using Privotec.Core.Protocols;

namespace DrabeTia.B2BApp.B2BCore
{
    internal class AuthPassportB2B : AuthPassport
    {
        private AuthPassport _B2CPassport;

        /// <summary>
        /// B2C主程序的通行证，PrivotecB2B通行证会依赖Hevo主程序的通行证（v3服务器组连接方式）。
        /// </summary>
        public AuthPassport B2CPassport
        {
            get => _B2CPassport;
            set
            {
                if (value is AuthPassportB2B)
                {
                    throw new Exception($"{nameof(B2CPassport)}仅用作存储B2C通行证，否则{nameof(AuthPassportB2B)}成员重写时有循环调用问题");
                }
                _B2CPassport = value;
                // Assigning replaces this passport's own server groups. The V3 list is reordered
                // in place with the select group first. A null value throws here on member access.
                this.ServerGroupsV2 = value.ServerGroupsV2;
                this.ServerGroupsV3 = SortGroupV3(value.ServerGroupsV3);
            }
        }

        /// <summary>
        /// The level-2 flags come only from the B2C passport, so without one both report false.
        /// </summary>
        public override bool IsHongkongLevel2
        {
            get
            {
                return B2CPassport != null && B2CPassport.IsHongkongLevel2;
            }
        }

        public override bool IsLevel2
        {
            get
            {
                return B2CPassport != null && B2CPassport.IsLevel2;
            }
        }

        public AuthPassportB2B(string xmlString)
        {
            XElement xe = XElement.Parse(xmlString);
            // The parsed element is kept so ExportConfig can write it back unchanged.
            base.imported_xe = xe;
            this.ImportConfig(xe);
        }

        public XElement ExportConfig()
        {
            XElement xe = new XElement("AuthPassportV1");
            // Wraps the imported element in AuthPassportV1, the same section name the token XML
            // uses.
            xe.Add(base.imported_xe);
            return xe;
        }

        public void ImportConfig(XElement xe)
        {
            XElement xe_ret = xe.Element("ret");
            this.ErrorMessage = xe_ret.Attribute("msg").Value;
            int errorCode = 0;
            // A negative code stops the import before the passport is read. A non-numeric code
            // leaves ErrorCode unchanged and parsing goes on.
            if (int.TryParse(xe_ret.Attribute("code").Value, out errorCode))
            {
                this.ErrorCode = errorCode;
                if (this.ErrorCode < 0)
                {
                    Logger.Info("ImportConfig ErrorCode小于0", true);
                    return;
                }
            }
            XElement xe_item = xe.Element("item");
            this.PassportValueString = xe_item.Attribute("passport").Value;
            this.Signature = xe_item.Attribute("signature").Value;
            // For example, "a=1|b=x=y|" yields keys a and b with raw values "1" and "x=y", because
            // each piece is split at its first '=' and the result is then passed through
            // GetPassportValue. Empty pieces and pieces without '=' are skipped. A repeated key
            // keeps its last value.
            string[] passport_key_value_pairs = this.PassportValueString.Split('|');
            foreach (string passport_key_value_pair in passport_key_value_pairs)
            {
                if (!string.IsNullOrEmpty(passport_key_value_pair))
                {
                    int index = passport_key_value_pair.IndexOf('=');
                    if (index >= 0)
                    {
                        string key = passport_key_value_pair.Substring(0, index);
                        string value = passport_key_value_pair.Substring(index + 1);
                        this.PassportValueDictionary[key] = PassportParser.GetPassportValue(value);
                    }
                }
            }
            List<DataServerGroup> all_groups = new List<DataServerGroup>();
            List<DataServerGroup> all_groups_V3 = new List<DataServerGroup>();
            // A missing or empty V2 list marks the passport as broken with code -101 and leaves
            // the server groups unset. ParseServerInfo itself throws if the info is absent or
            // cannot be parsed.
            JToken tokenV2 = this.ParseServerInfo(this, "QuoteServerV2");
            if (tokenV2 == null || !tokenV2.Any<JToken>())
            {
                this.ErrorCode = -101;
                this.ErrorMessage = "通行证异常";
                return;
            }
            foreach (JToken token in tokenV2.Children())
            {
                string host = token["Address"].ToString();
                ushort port;
                // An entry whose port is non-numeric or above 65535 is skipped. The first kept
                // entry gets Fixed priority and every later one gets Normal.
                if (ushort.TryParse(token["Port"].ToString(), out port))
                {
                    DataServerGroup group = new DataServerGroup
                    {
                        HostOrIp = host,
                        Port = port,
                        TagString = token["ServerTag"]?.ToString(),
                        Priority = ((all_groups.Count == 0) ? DataServerGroupPriority.Fixed : DataServerGroupPriority.Normal)
                    };
                    all_groups.Add(group);
                }
            }
            // The V3 list is optional, and when it is absent the V3 groups end up empty.
            JToken tokenV3 = this.ParseServerInfo(this, "QuoteServerV3");
            if (tokenV3 != null)
            {
                foreach (JToken token_V3 in tokenV3.Children())
                {
                    string host_V3 = token_V3["Address"].ToString();
                    ushort port_V3;
                    if (ushort.TryParse(token_V3["Port"].ToString(), out port_V3))
                    {
                        DataServerGroup group_V3 = new DataServerGroup
                        {
                            HostOrIp = host_V3,
                            Port = port_V3,
                            TagString = token_V3["ServerTag"]?.ToString(),
                            Priority = ((all_groups_V3.Count == 0) ? DataServerGroupPriority.Fixed : DataServerGroupPriority.Normal)
                        };
                        all_groups_V3.Add(group_V3);
                    }
                }
            }
            // Each element is ordered by a fresh Guid, which shuffles the list. The Fixed group
            // can therefore land at any position.
            all_groups = (from _ in all_groups
                          orderby Guid.NewGuid()
                          select _).ToList<DataServerGroup>();
            all_groups_V3 = (from _ in all_groups_V3
                             orderby Guid.NewGuid()
                             select _).ToList<DataServerGroup>();
            this.ServerGroupsV2 = this.ParseServerGroups(all_groups);
            this.ServerGroupsV3 = this.ParseServerGroups(all_groups_V3);
        }

        /// <summary>
        /// With a B2C passport, its fixed value string and signature are packed instead of this
        /// passport's own. processed_passport_string is used only when no B2C passport is set.
        /// </summary>
        public override string MakePassport64Value()
        {
            string processed_passport_string = PassportParser.GetDealedPassportString(base.PassportValueDictionary, base.PassportValueString);
            string passport_string = (B2CPassport == null) ? processed_passport_string : B2CPassport.PassportValueString;
            if (B2CPassport != null)
            {
                passport_string = B2CPassport.FixedPassportValueString;
            }

            // '|' separators become CRLF and a trailing CRLF is added, so "a=1|b=2" becomes
            // "a=1\r\nb=2\r\n".
            passport_string = passport_string.Replace("|", "\r\n") + "\r\n";
            byte[] raw_passport_data = PrivotecHelper.GbkEncoding.GetBytes(passport_string);
            byte[] sign_data = PrivotecHelper.EncodeSignature(PrivotecHelper.GbkEncoding.GetBytes((B2CPassport == null) ? Signature : B2CPassport.Signature));
            // The size counts the header, signature, passport text and one trailing zero byte. It
            // is cast to Int16, so it has to stay below 32768.
            int pack_len = Marshal.SizeOf(typeof(AuthPackHead)) + raw_passport_data.Length + sign_data.Length + 1;

            byte[] head_data = PrivotecHelper.StructToBytes(new AuthPackHead
            {
                TotalSize = (Int16)pack_len,
                AuthType = 6,
                SignatureLength = (Int16)sign_data.Length,
            });
            // The bytes are laid out as header, signature, passport text, then the zero
            // terminator.
            return Convert.ToBase64String(PrivotecHelper.CombineBytes(head_data, sign_data, raw_passport_data, new byte[1]));
        }

        /// <summary>
        /// Moves the first group that serves the select request's tag to the front. The list passed
        /// in is changed in place and then returned.
        /// </summary>
        private List<DataServerGroup> SortGroupV3(List<DataServerGroup> groupsV3)
        {
            if (Constants.RequestTypeV3Dictionary.TryGetValue(new RequestTypeV3("select"), out var select_function))
            {
                var select_group = groupsV3.FirstOrDefault(it => it.ServiceTags.Contains(select_function.ServerTag));
                if (select_group != null)
                {
                    groupsV3.Remove(select_group);
                    groupsV3.Insert(0, select_group);
                }
            }
            return groupsV3;
        }

        private List<DataServerGroup> ParseServerGroups(List<DataServerGroup> all_groups)
        {
            List<DataServerGroup> mergeGroups = MergeSameTagWithPortServerGroups(all_groups);
            foreach (DataServerGroup group in mergeGroups)
            {
                if (string.IsNullOrEmpty(group.TagString))
                {
                    // An empty tag string becomes a single empty tag, so tag lookups still have
                    // one entry to test.
                    group.ServiceTags = new string[] { "" };
                }
                else
                {
                    group.ServiceTags = group.TagString.Split(',');
                }
            }
            return mergeGroups;
        }

        private JToken ParseServerInfo(AuthPassport passport, string key)
        {
            try
            {
                // The Passport_Key entry is unescaped, base64-decoded and read as UTF-8 JSON. Any
                // failure, including a missing key, is logged and rethrown as one generic
                // exception.
                var rawData = Convert.FromBase64String(Uri.UnescapeDataString(passport.PassportValueDictionary[PassportParser.Passport_Key]));
                string passportConfigData = System.Text.Encoding.UTF8.GetString(rawData);
                if (passportConfigData.Length == 0)
                {
                    Logger.Error("ParseServerInfo String: M_ServerInfoJson.Length == 0", true);
                    throw new Exception("未配置通行证");
                }
                
                // Returns null when the JSON lacks the requested key.
                return JObject.Parse(passportConfigData)[key];
            }
            catch (Exception e)
            {
                Logger.Error("ParseServerInfo 解析出现异常，" + e.ToString(), true);
                throw new Exception("通行证解析异常");
            }
        }

        /// <summary>
        /// Groups whose host fails to resolve are dropped. Groups with equal tag and port collapse
        /// into the first one seen, whose address list gains the later groups' addresses. For
        /// example, two hosts tagged "x" on port 7709 become one group holding both address sets.
        /// Because this runs after the shuffle, which host is kept is random.
        /// </summary>
        private List<DataServerGroup> MergeSameTagWithPortServerGroups(List<DataServerGroup> all_groups)
        {
            List<DataServerGroup> group_list = new List<DataServerGroup>();
            foreach (var primary_group in all_groups)
            {
                try
                {
                    primary_group.FixAddressList = Dns.GetHostAddresses(primary_group.HostOrIp).ToList<IPAddress>();
                }
                catch (System.Net.Sockets.SocketException e)
                {
                    Logger.Error("MergeSameTagWithPortServerGroups 解析地址失败，" + e.ToString(), true);
                    continue;
                }
                var same_group = group_list.FirstOrDefault(a => { return a.TagString == primary_group.TagString && a.Port == primary_group.Port; });
                if (same_group == null)
                {
                    group_list.Add(primary_group);
                }
                else
                {
                    same_group.FixAddressList.AddRange(primary_group.FixAddressList);
                }
            }

            return group_list;
        }
    }
}
