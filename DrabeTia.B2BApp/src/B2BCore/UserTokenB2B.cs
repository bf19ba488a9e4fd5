/*
 * Token that round-trips its public key, session and passport through XML, and treats accounts
 * whose name starts with "guest" as guests.
 */
using Privotec.Core;
using Privotec.Core.Auth.V1;
using Privotec.Core.Protocols;
using System.Xml.Linq;

namespace DrabeTia.B2BApp.B2BCore
{
    class UserTokenB2B:UserToken
    {
        public override bool IsGuest => this.Info.Account.StartsWith("guest");

        public void ImportConfig(XElement xe)
        {
            // Each child's first node is turned back into text for the loaders. If a child is
            // missing, Element returns null and the call throws.
            this.AuthPublicKey = AuthPublicKeyV1.LoadFromAuthCenterResponse(xe.Element("AuthPublicKeyV1").FirstNode.ToString());
            this.Info = new AuthSessionB2B(xe.Element("AuthSessionV1").FirstNode.ToString());
            this.AuthPassport = new AuthPassportB2B(xe.Element("AuthPassportV1").FirstNode.ToString());
        }

        public XElement ExportConfig()
        {
            var xe = new XElement("AuthTokenV1"); ;
            if (this.AuthPublicKey != null)
            {
                xe.Add(this.AuthPublicKey.ExportToXml());
            }
            // Export needs Info and AuthPassport to be the B2B types, or the casts throw.
            xe.Add(((AuthSessionB2B)this.Info).ExportConfig());
            xe.Add(((AuthPassportB2B)this.AuthPassport).ExportConfig());
            return xe;
        }
    }
}
