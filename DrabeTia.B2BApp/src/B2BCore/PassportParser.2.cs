/*
 * Reads server settings carried in the user's passport and converts passport key/value data to and
 * from a pipe-delimited text form. The PassportConfig property takes the "M_ServerInfoJson" entry,
 * URL-unescapes it, Base64-decodes it, reads the bytes as UTF-8 and deserializes the JSON into the
 * settings classes below. Only a successful parse is cached. GetDealedPassportString copies a
 * passport dictionary, drops configuration and identity entries, and joins the rest as key=value
 * pairs. ParseRspContent and GetPassportValue apply the same "|" substitution in opposite
 * directions, so values that contain the separator survive that format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Text;
using Privotec.Core;
using Privotec.Core.Protocols;

namespace DrabeTia.B2BApp.B2BCore
{
    #region PassportConfig
    /// <summary>
    /// Target of the decoded server-info JSON. Json.NET fills each property from the matching JSON
    /// field, and a field missing from the JSON leaves its property null.
    /// </summary>
    public class PassportConfig
    {
        public List<Quoteserverv2> QuoteServerV2 { get; set; }
        public List<Quoteserverv3> QuoteServerV3 { get; set; }
        public Notificationserver NotificationServer { get; set; }
        public Middleserver MiddleServer { get; set; }
        public Cbasserver CbasServer { get; set; }
        public Selfstockserver SelfStockServer { get; set; }
        public Iwenguserver IWenGuServer { get; set; }
        public Tcpclientserver TcpClientServer { get; set; }
        /// <summary>
        /// Free-form name-to-value map, kept as a dictionary rather than a typed class.
        /// </summary>
        public Dictionary<string, string> HttpClientServer { get; set; }
        public Accountformatserver AccountFormatServer { get; set; }
        public Financialmarket FinancialMarket { get; set; }

        [Obsolete("备忘提示: 注释需更新")]
        public NetHall NetHall { get; set; }

        public CustomerService CustomerService { get; set; }

        public CheckVersion CheckVersion { get; set; }
    }

    public class Notificationserver
    {
        public string URL { get; set; }
        public string Address { get; set; }
        public string Port { get; set; }
    }

    public class Middleserver
    {
        public string URL { get; set; }
        public string FeedBackUrl { get; set; }//反馈中心的URL
        public string OperationPositionUrl { get; set; }
        public string Version { get; set; }
    }

    public class Cbasserver
    {
        public string URL { get; set; }
        public string AppKey { get; set; }
    }

    public class CheckVersion
    {
        public string Url { get; set; }
    }

    public class Selfstockserver
    {
        public string URL { get; set; }
        public string Version { get; set; }
    }

    public class Iwenguserver
    {
        public string URL { get; set; }
        public string Type { get; set; }
        public string Search { get; set; }
    }

    public class Tcpclientserver
    {
        public string GuestUid { get; set; }
        public string StationType { get; set; }
        public string AppCode { get; set; }
    }

    public class Accountformatserver
    {
        public string AccountFormat { get; set; }
    }

    public class Financialmarket
    {
        public string AppId { get; set; }
        public string WebURL { get; set; }
        public string LoginURL { get; set; }
    }

    [Obsolete("备忘提示: 注释需更新")]
    public class NetHall
    {
        [Obsolete("备忘提示: 注释需更新")]
        public string WebURL { get; set; }
    }

    public class CustomerService
    {
        public string WebURL { get; set; }
    }

    public class Quoteserverv2
    {
        public string Address { get; set; }
        public string Port { get; set; }
        public string ServerTag { get; set; }
    }

    public class Quoteserverv3
    {
        public string Address { get; set; }
        public string Port { get; set; }
        public string ServerTag { get; set; }
    }

    #endregion
    static class PassportParser
    {
        #region PassportConfig

        static PassportConfig _passportConfig = null;

        /// <summary>
        /// A PassportConfig built by its parameterless constructor, so all its properties are null.
        /// It is created on the first failure and the same instance is returned by every later
        /// failure.
        /// </summary>
        static Lazy<PassportConfig> BadConfig  = new Lazy<PassportConfig>();

        public static readonly string Passport_Key = "M_ServerInfoJson";

        /// <summary>
        /// Maps a literal "|" to an escaped token. ParseRspContent applies it forward and
        /// GetPassportValue applies it in reverse.
        /// </summary>
        static Dictionary<string,string> ASCIIContarstDic = new Dictionary<string, string>() {
            {"|","%7C%" }
        };

        public static UserToken UserToken { get; set; } = null;

        public static PassportConfig PassportConfig
        {
            get
            {
                // Failures return BadConfig without setting _passportConfig, so every read retries
                // the parse until one succeeds.
                if (_passportConfig == null)
                {
                    try
                    {
  
                        // Any exception from this lookup or from the decoding below is caught and
                        // logged, and the caller receives BadConfig.
                        var jsonStr = DataCenter.Current.UserToken.Passport.PassportValueDictionary[Passport_Key];
                        if(string.IsNullOrEmpty(jsonStr))
                        {
                            Logger.Error("Passport Parse Result: M_ServerInfoJson.Length = 0");
                            return BadConfig.Value;
                        }
                        // 解码
                        var unEscapeDataStr = Uri.UnescapeDataString(jsonStr);
                        // Unescaping must come first because the stored value is percent-encoded
                        // Base64. For example, "%3D" must become "=" before Convert accepts the
                        // padding.
                        var data = Convert.FromBase64String(unEscapeDataStr);
 
                        _passportConfig = JsonConvert.DeserializeObject<PassportConfig>(System.Text.Encoding.UTF8.GetString(data));

                        
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("Passport Parse Error:" + ex.ToString());
                        return BadConfig.Value;
                    }
                }
                return _passportConfig;
            }
        }

        /// <summary>
        /// GetDealedPassportString
        /// </summary>
        /// <param name="passportDic"></param>
        /// <returns>
        /// 返回处理过的passport字符串
        /// </returns>
        public static string GetDealedPassportString(Dictionary<string, string> passportDic,string defaultString = "")
        {
            if (passportDic == null)
                return defaultString;
            try
            {
                // Copies the dictionary with case-insensitive keys, so the removals below match
                // any casing. Keys differing only in case make ToDictionary throw, and the catch
                // then returns defaultString.
                var dic = passportDic.ToDictionary(it => it.Key, it => it.Value, StringComparer.CurrentCultureIgnoreCase);

                // The value of "M_wt_cfg" names another key to drop. If it is "abc", both
                // "M_wt_cfg" and "abc" are removed. A null value makes the removal throw, which
                // ends in defaultString.
                if (dic.TryGetValue("M_wt_cfg", out string wt_cfg))
                {
                    RemoveDicItem(dic, "M_wt_cfg");
                    RemoveDicItem(dic, wt_cfg);
                }
                RemoveDicItem(dic, "M_wt");
                RemoveDicItem(dic, "deptid");
                RemoveDicItem(dic, PassportParser.Passport_Key);

                return PassportDicToString(dic);
            }
            catch (Exception ex)
            {
                Logger.Error("GetDealedPassportString Error " + ex.ToString());
            }
            return defaultString;
        }

        //处理字符解码问题
        public static string ParseRspContent(byte[] content)
        {
            if (content == null) return "";
            // The bytes are read as GBK text, not UTF-8.
            var text = PrivotecHelper.GbkEncoding.GetString(content);

            // Existing pipes are escaped before line breaks become "|", so real separators stay
            // distinguishable. For example, "a=1|2\r\nb=3" becomes "a=1%7C%2|b=3". Swapping these
            // steps would also escape the new separators.
            foreach (var item in ASCIIContarstDic)
            {
                text = text.Replace(item.Key, item.Value);
            }

            text = text.Replace("\r\n", "|");
            // Only pairs of NUL characters are removed, so an odd trailing NUL stays.
            text = text.Replace("\0\0", "");
            // Turns full-width "＝" into ASCII "=", so key=value splitting finds the separator.
            text = text.Replace("＝", "=");
            return text;
        }

        public static string GetPassportValue(string passportValue)
        {
            // Null, empty or whitespace input is returned unchanged.
            if (string.IsNullOrWhiteSpace(passportValue))
            {
                return passportValue;
            }

            var result = passportValue.ToString();
            foreach (var kv in ASCIIContarstDic)
            {
                // Reverses the escaping from ParseRspContent. For example, "1%7C%2" becomes "1|2".
                result = result.Replace(kv.Value, kv.Key);
            }
            return result;
        }

        #endregion
        /// <summary>
        /// Missing keys and a null dictionary are ignored.
        /// </summary>
        static void RemoveDicItem(Dictionary<string, string> dic, string removeKey)
        {
            if (dic == null) return;
            if (dic.ContainsKey(removeKey))
            {
                dic.Remove(removeKey);
            }
        }


        // 字典转成passport string
        static string PassportDicToString(Dictionary<string, string> dic)
        {
            if (dic == null) return "";
            // A null value becomes empty text, so {a:"1", b:null} yields "a=1|b=". Keys and values
            // are not escaped here.
            var doings = dic.Select(it => String.Join("=", it.Key, (it.Value ?? "")));
            return String.Join("|", doings);
        }


    }
}
