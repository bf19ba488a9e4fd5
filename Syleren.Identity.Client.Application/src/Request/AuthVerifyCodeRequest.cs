/*
 * SMS send input: PhoneNumber is RSA-encrypted with PublicKeyInfo, which must be non-null and not
 * IsBad, and Phrase, Ticket and Signature go out as captcha fields.
 */
using Syleren.Identity.Client.Application.Contracts.Response;

namespace Syleren.Identity.Client.Application.Contracts.Request
{
    public class AuthVerifyCodeRequest : AuthRequestBase
    {
        public string CountryCode { get; set; }
        public string PhoneNumber { get; set; }
        public AuthPublicKeyInfo PublicKeyInfo { get; set; }
        public string Phrase { get; set; }
        public string Ticket { get; set; }
        public string Signature { get; set; }
    }
}
