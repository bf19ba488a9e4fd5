/*
 * Decodes the quote-server configuration carried in the signed-in user's token, and cleans
 * passport parameter sets into a "key=value|key=value" string. PassportConfig reads the value
 * stored under Passport_Key, then URL-unescapes it, Base64-decodes it as UTF-8 and parses the
 * JSON, caching only a successful result. GetDealedPassportString works on a case-insensitive copy
 * of the input, removes trade and server entries and joins what is left. ParseRspContent and
 * GetPassportValue apply opposite substitutions from ASCIIContarstDic, so that a literal "|"
 * inside a value is not taken for the pair separator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Core.Auth.V1;
using Newtonsoft.Json;
using DrabeTia.Util;
using System.Text;

namespace DrabeTia.B2BApp.B2BCore
{
    /// <summary>
    /// Passport解析器
    /// </summary>
    static class PassportParser
    {
        /// <summary>
        /// PassportConfig does not read this property; it takes the token from DataCenter.Current.
        /// </summary>
        public static Privotec.Core.Auth.V1.AuthTokenV1 UserToken { get; set; } = null;

        static PassportConfig _passportConfig = null;

        public static PassportConfig PassportConfig
        {
            get
            {
                if (_passportConfig == null)
                {
                    try
                    {
                        // A missing key makes the indexer throw; the catch below then returns the
                        // shared fallback config.
                        var passportStr = DataCenter.Current.UserToken.AuthPassport.PassportValueDictionary[Passport_Key];
                        if (string.IsNullOrEmpty(passportStr))
                        {
                            Logger.Error($"Passport Parse Result: M_ServerInfoJson.Length = 0");
                            return BadConfig.Value;
                        }
                        var strBase64 = Convert.FromBase64String(Uri.UnescapeDataString(passportStr));
                        var strJson = Encoding.UTF8.GetString(strBase64);
                        _passportConfig = JsonConvert.DeserializeObject<PassportConfig>(strJson);
                    }
                    catch (Exception e)
                    {
                        Logger.Error($"Passport Parse Error:" + e.ToString());
                        // _passportConfig stays null on this path, so every later read tries the
                        // parse again.
                        return BadConfig.Value;
                    }
                }

                return _passportConfig;
            }
        }

        /// <summary>
        /// With no factory, the Lazy builds one PassportConfig through its parameterless
        /// constructor on first use and hands back that same instance on every failure.
        /// </summary>
        static Lazy<PassportConfig> BadConfig = new Lazy<PassportConfig>();

        /// <summary>
        /// 对passport参数进行清洗
        /// </summary>
        public static string GetDealedPassportString(Dictionary<string, string> passportDic, string defaultString = "")
        {
            if (passportDic == null)
                return defaultString;

            try
            {
                // The copy leaves the caller's dictionary unchanged and lets "M_WT" or "m_wt"
                // match. If two keys differ only in case, ToDictionary throws and the method
                // returns defaultString.
                var passportCaseInsensitiveDic = passportDic.ToDictionary(it => it.Key, it => it.Value, StringComparer.CurrentCultureIgnoreCase);

                // 移除M_wt参数，特殊情况依赖于M_wt_cfg参数，如果有M_wt_cfg参数，则还应移除M_wt_cfg指定的参数
                if (passportCaseInsensitiveDic.TryGetValue("M_wt_cfg", out string M_wt_cfg))
                {
                    RemoveDicItem(passportCaseInsensitiveDic, "M_wt_cfg");
                    // If M_wt_cfg holds null, ContainsKey throws, and the catch returns
                    // defaultString.
                    RemoveDicItem(passportCaseInsensitiveDic, M_wt_cfg);
                }
                RemoveDicItem(passportCaseInsensitiveDic, "M_wt");

                //移除deptid字段
                RemoveDicItem(passportCaseInsensitiveDic, "deptid");

                //移除quote的serverinfo字段
                RemoveDicItem(passportCaseInsensitiveDic, PassportParser.Passport_Key);

                return PassportDicToString(passportCaseInsensitiveDic);
            }
            catch (Exception e)
            {
                Logger.Error($"GetDealedPassportString Error {e.ToString()}");
            }
            return defaultString;
        }
        //Http请求返回的数据中存在ASCII码的|，替换为另外的字符
        public static string ParseRspContent(byte[] content)
        {
            if (content == null)
                return string.Empty;
            var rspStr = PrivotecHelper.GbkEncoding.GetString(content);
            // The literal "|" characters must be replaced before the CRLF-to-"|" step, or they
            // could not be told apart from separators. Example: "a=1|2\r\nb=3" becomes
            // "a=1%7C%2|b=3".
            foreach (var it in ASCIIContarstDic)
            {
                rspStr = rspStr.Replace(it.Key, it.Value);
            }
            rspStr = rspStr.Replace("\r\n", "|");
            rspStr = rspStr.Replace("\0\0", "");
            rspStr = rspStr.Replace("＝", "="); //有时候服务器返回的参数是这种
            return rspStr;
        }
        // 将返回的passport参数的ASCII替换回去
        public static string GetPassportValue(string passportValue)
        {
            if (string.IsNullOrWhiteSpace(passportValue))
                return passportValue;
            string value = passportValue.ToString();
            foreach (var it in ASCIIContarstDic)
            {
                // This is the reverse of the ParseRspContent substitution: each token goes back to
                // its original character.
                value = value.Replace(it.Value, it.Key);
            }
            return value;
        }

        #region private method
        /// <summary>
        /// A missing key is a no-op.
        /// </summary>
        static void RemoveDicItem(Dictionary<string, string> dic, string removeKey)
        {
            if (dic == null)
                return;
            if (!dic.ContainsKey(removeKey))
                return;
            dic.Remove(removeKey);
        }

        static string PassportDicToString(Dictionary<string, string> dic)
        {
            if (dic == null)
                return "";
            // A null value is written as "key=" with nothing after it.
            var lines = dic.Select(it => string.Join("=", it.Key, it.Value ?? ""));
            return string.Join("|", lines);
        }
        #endregion
        /// <summary>
        /// Each entry maps a raw character to the token that stands in for it while "|" separates
        /// pairs.
        /// </summary>
        static Dictionary<string, string> ASCIIContarstDic = new Dictionary<string, string>()
        {
            { "|" ,"%7C%"},
        };

        /// <summary>
        /// Passport的Key值
        /// </summary>
        public static readonly string Passport_Key = "M_ServerInfoJson";
        public static readonly string TradeInfo_Key = "M_TradeInfoJson";
    }
}
