/*
 * Adds nothing to the base; the key fetch needs only AuthCenterHost.
 */
namespace Syleren.Identity.Client.Application.Contracts.Request
{
    public class AuthPublicKeyResquest : AuthRequestBase
    {
    }
}
