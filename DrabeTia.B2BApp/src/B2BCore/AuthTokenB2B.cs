/*
 * Saves and restores a login token as XML. ExportConfig writes the public key, session and
 * passport as child elements, and ImportConfig rebuilds each from the first child node of the
 * element with the matching name.
 */
using Privotec.Core.Auth.V1;
using System.Xml.Linq;

namespace DrabeTia.B2BApp.B2BCore
{
    /// <summary>
    /// B2B的认证Token
    /// </summary>
    internal class AuthTokenB2B : AuthTokenV1
    {
        /// <summary>
        /// Guest status is decided by a case-sensitive "guest" prefix on the session's account.
        /// </summary>
        public override bool IsGuest { get => Info.Account.StartsWith("guest"); }

        /// <summary>
        /// 认证Token从本地文件解析
        /// </summary>
        /// <param name="xe"></param>
        public void ImportConfig(XElement xe)
        {
            // All three child elements must be present, otherwise Element returns null and this
            // line throws.
            AuthPublicKey = AuthPublicKeyV1.LoadFromAuthCenterResponse(xe.Element("AuthPublicKeyV1").FirstNode.ToString());
            Info = new AuthSessionB2B(xe.Element("AuthSessionV1").FirstNode.ToString());
            AuthPassport = new AuthPassportB2B(xe.Element("AuthPassportV1").FirstNode.ToString());
        }

        public XElement ExportConfig()
        {
            var ele = new XElement("AuthTokenV1");
            var pubkey = AuthPublicKey;
            if (pubkey != null)
            {
                ele.Add(pubkey.ExportToXml());
            }
            ele.Add(((AuthSessionB2B)Info).ExportConfig());
            ele.Add(((AuthPassportB2B)AuthPassport).ExportConfig());
            return ele;
        }
    }

}
