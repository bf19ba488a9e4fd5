/*
 * Builds an authentication session from an XML string: the constructor parses it, keeps the
 * element on the base class and fills the base fields through ImportConfig, and ExportConfig later
 * wraps that kept element in an AuthSessionV1 root. ImportConfig reads the status from ret, stops
 * on a negative code, then takes the user id from the passport attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Privotec.Core;
using Privotec.Core.Protocols;

namespace DrabeTia.B2BApp.B2BCore
{
    internal class AuthSessionB2B : AuthInfo
    {
        public AuthSessionB2B(string xml_string)
        {
            System.Xml.Linq.XElement parse = XElement.Parse(xml_string);
            base.imported_xe = parse;
            this.ImportConfig(parse);
        }

        public XElement ExportConfig()
        {
            XElement element = new XElement("AuthSessionV1");
            element.Add(base.imported_xe);
            return element;
        }

        public void ImportConfig(XElement xe)
        {
            XElement ele_ret = xe.Element("ret");
            // Throws if ret or its msg or code attribute is absent.
            base.ErrorMessage = ele_ret.Attribute("msg").Value;
            int i = 0;
            // A non-numeric code leaves ErrorCode as it was, and the import goes on.
            if (int.TryParse(ele_ret.Attribute("code").Value, out i))
            {
                base.ErrorCode = i;
                if (base.ErrorCode < 0)
                {
                    Logger.Info("ImportConfig ErrorCode小于0", true);
                    return;
                }
            }
            List<string> passport_str = xe.Element("item")?.Attribute("passport")?.Value?.Split('|')?.ToList() ?? new List<string>();

            foreach (string passport_entry in passport_str)
            {
                // For example "userid=42" sets UserID and Account to 42; only the first such entry
                // is used.
                string[] key_value_pair = passport_entry.Split('=');
                if (key_value_pair.Length == 2 && key_value_pair[0] == "userid")
                {
                    base.UserID = key_value_pair[1];
                    base.Account = key_value_pair[1];
                    break;
                }
            }
            base.SessionID = Guid.NewGuid().ToString();
            base.RsaVersion = "";
            base.Expires = "";
            base.ThirdSign = "";
            base.UserAvatarUrl = "https://google.com/";
        }

    }
}
