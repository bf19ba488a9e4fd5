/*
 * Returned by SendVerifyCode; CheckVerifyCode encrypts its SignCode and sends it as signcode.
 */
namespace Syleren.Identity.Client.Application.Contracts.Response
{
    public class AuthVerifyCodeInfo
    {
        public string SignCode { get; set; }
    }
}
