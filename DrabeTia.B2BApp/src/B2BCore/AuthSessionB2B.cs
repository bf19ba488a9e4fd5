/*
 * Builds a login session from the authentication center's XML reply and keeps the raw reply so it
 * can be written back out. ImportConfig fills the inherited fields. ExportConfig wraps the kept
 * reply in an AuthSessionV1 element, the shape that AuthTokenB2B.ImportConfig reads back by
 * passing that element's first child here.
 */
using Privotec.Core.Auth.V1;
using Privotec.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DrabeTia.B2BApp.B2BCore
{
    /// <summary>
    /// B2B的认证session
    /// </summary>
    class AuthSessionB2B : AuthSessionV1
    {
        public AuthSessionB2B(string xml_string) : base()
        {
            var element = XElement.Parse(xml_string);
            // Kept unchanged so that export reproduces the reply itself, not the fields derived
            // from it.
            imported_xe = element;
            ImportConfig(element);
        }
        public XElement ExportConfig()
        {
            var ele = new XElement("AuthSessionV1");
            ele.Add(imported_xe);
            return ele;
        }

        public void ImportConfig(XElement xe)
        {
            var ret = xe.Element("ret");
            ErrorMessage = ret.Attribute("msg").Value;

            int code = 0;
            // A non-numeric code leaves ErrorCode untouched and parsing continues; a negative code
            // stops before any user or session field is set.
            if (int.TryParse(ret.Attribute("code").Value, out code))
            {
                ErrorCode = code;
                if (ErrorCode < 0) // 会返回负数 -27... -28
                {
                    Logger.Info("ImportConfig ErrorCode小于0", true);
                    return;
                }
            }

            var user_name = xe.Element("item")?.Attribute("passport")?.Value;
            var user_names = user_name?.Split('|').ToList();
            

            if (user_names == null)
            {
                user_names = new List<string>();
            }
            // The passport is a '|'-separated list of key=value pairs; for "name=x|userid=42" both
            // UserID and Account become "42". Pairs without exactly one '=' are skipped.
            foreach (var u in user_names)
            {
                var kv = u.Split('=');
                if (kv.Length == 2)
                {
                    if (kv[0] == "userid")
                    {
                        UserID = kv[1];
                        Account = kv[1];
                        break;
                    }
                }
            }
            // A new GUID is made on every import, so a session reloaded from disk gets a different
            // ID.
            SessionID = System.Guid.NewGuid().ToString(); // 认证中心没有SessionID,自己创建默认为Guid
            // No use But Need Not NULL
            RsaVersion = "";
            Expires = "";
            ThirdSign = "";
            UserAvatarUrl = "https://google.com/";
        }
    }
}
