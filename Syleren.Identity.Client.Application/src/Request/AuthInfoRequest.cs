/*
 * Login input: Md5AuthRequestProtocol RSA-encrypts Account and Password with PublicKeyInfo, and
 * AuthRequestType values are what protocol handlers match on.
 */
using Syleren.Identity.Client.Application.Contracts.Dto;
using Syleren.Identity.Client.Application.Contracts.Response;

namespace Syleren.Identity.Client.Application.Contracts.Request
{
    public class AuthInfoRequest : AuthRequestBase
    {
        public string Account { get; set; }
        public string Password { get; set; }
        public AuthRequestType AuthRequestType { get; set; }

        public AuthPublicKeyInfo PublicKeyInfo { get; set; }
    }
}
