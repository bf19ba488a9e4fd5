/*
 * Extension that fetches the RSA public key; the login and SMS requests carry its Parameters and
 * Version as PublicKeyInfo.
 */
using Syleren.Identity.Client.Application.Auth.V1;
using Syleren.Identity.Client.Application.Contracts.Request.Interface;
using Syleren.Identity.Client.Application.Contracts.Response;
using System.Net.Http;
using System.Threading.Tasks;

namespace Syleren.Identity.Client.Application.Contracts.Request.Protocol
{
    static class AuthPublicKeyRequestProtocol
    {
        public static async Task<Response<AuthPublicKeyInfo>> GetAuthPublicKeyAsync(this AuthCenterService service, AuthPublicKeyResquest request, IAuthProtocolAbility ability)
        {
            // Throws for a null request, an empty AuthCenterHost or a null ability; the ability
            // itself is not used in the GET.
            Helpers.Validate(request);
            Helpers.Validate(ability);
            string url = request?.AuthCenterHost + "/verify2?reqtype=do_rsa&type=get_pubkey";
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, url);
            return await service.Process<AuthPublicKeyInfo>(requestMessage, request, nameof(GetAuthPublicKeyAsync));
        }
    }
}
