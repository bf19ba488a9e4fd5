/*
 * SMS check input: the send fields plus Code, whose SignCode CheckVerifyCode encrypts and sends.
 */
using Syleren.Identity.Client.Application.Contracts.Response;

namespace Syleren.Identity.Client.Application.Contracts.Request
{
    public class AuthVerifyCodeCheckRequest : AuthVerifyCodeRequest
    {
        public AuthVerifyCodeInfo Code { get; set; }
    }
}
