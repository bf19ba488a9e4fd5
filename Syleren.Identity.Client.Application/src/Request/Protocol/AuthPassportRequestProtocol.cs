/*
 * Extension that posts passport verification for a logged-in session. It checks the session,
 * builds a sorted parameter set that mixes request, session and app info with fixed values,
 * encodes it as a GBK form body, and sends it through the service's Process.
 */
using Syleren.Identity.Client.Application.Auth.V1;
using Syleren.Identity.Client.Application.Contracts.Dto;
using Syleren.Identity.Client.Application.Contracts.Request.Interface;
using Syleren.Identity.Client.Application.Contracts.Response;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Syleren.Identity.Client.Application.Contracts.Request.Protocol
{
    static class AuthPassportRequestProtocol
    {
        public static async Task<Response<AuthPassportInfo>> GetAuthPassportAsync(this AuthCenterService service, AuthPassportRequest request, IAppInfo info, IAuthProtocolAbility ability)
        {
            // Any failed check, including a null info or ability, throws ArgumentNullException
            // named request. AuthCenterHost is not checked, so an empty host leaves the URL as
            // /verify2.
            if (request?.SessionInfo == null || request.SessionInfo.IsBad || info == null || ability == null)
            {
                throw new System.ArgumentNullException(nameof(request));
            }
            // SortedDictionary enumerates by key order, not insertion order; null values such as a
            // missing Imei are allowed.
            var parameter = new SortedDictionary<string, string>
                {
                    { "reqtype", "verify" },
                    { "product", "S01" },
                    { "imei", request.Imei },
                    { "userid", request.SessionInfo.UserID },
                    { "sessionid", request.SessionInfo.SessionID },
                    { "qsid", request.QsId },
                    { "version", request.Version },
                    { "sdsn", "" },
                    { "securities", info.ProductName },
                    { "nohqlist", "0" },
                    { "newwgflag", "3" },
                };
            var queryString = ability.MakeQueryString(parameter);
            // The query string is converted to GBK bytes, so the body carries GBK, not UTF-8, form
            // data.
            var content_arr = ability.ToGBKBytes(queryString);
            string url = request.AuthCenterHost + "/verify2";
            var content = new ByteArrayContent(content_arr);
            content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/x-www-form-urlencoded");
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, url) { Content = content };
            return await service.Process<AuthPassportInfo>(requestMessage, request, nameof(GetAuthPassportAsync));
        }
    }
}
