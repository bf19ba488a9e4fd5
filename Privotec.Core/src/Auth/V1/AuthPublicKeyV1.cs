using System.Security.Cryptography;
using System.Xml.Linq;
using Syleren.Identity.Client.Application.Auth.V1;
using Syleren.Identity.Client.Application.Contracts.Response;

namespace Privotec.Core.Auth.V1
{
    /// <summary>
    /// 认证中心的RSA公钥（do_rsa 的应答：十六进制的模数和指数，以及公钥版本）
    /// </summary>
    public class AuthPublicKeyV1 : AuthResult
    {
        public string Version { get; set; } = string.Empty;
        public RSAParameters Parameters { get; set; }

        public static AuthPublicKeyV1 LoadFromAuthCenterResponse(string xml)
        {
            var key = new AuthPublicKeyV1();
            var xe = XElement.Parse(xml);
            if (key.ImportResult(xe))
            {
                var item = xe.Element("item");
                string pubkey = item?.Attribute("pubkey")?.Value ?? string.Empty;
                string exponent = item?.Attribute("exponent")?.Value ?? string.Empty;
                key.Version = item?.Attribute("rsa_version")?.Value ?? string.Empty;
                key.Parameters = new RSAParameters
                {
                    Modulus = pubkey.Length == 0 ? Array.Empty<byte>() : HevoUtil.HexStringToBytes(pubkey),
                    Exponent = exponent.Length == 0 ? Array.Empty<byte>() : HevoUtil.HexStringToBytes(exponent),
                };
            }
            return key;
        }

        public XElement ExportToXml()
        {
            return new XElement("AuthPublicKeyV1", imported_xe);
        }

        /// <summary>Syleren.Identity.Client.Application 的请求所用的公钥信息</summary>
        internal AuthPublicKeyInfo ToKeyInfo()
        {
            return new AuthPublicKeyInfo { IsBad = IsBad, Version = Version, Parameters = Parameters };
        }
    }
}
