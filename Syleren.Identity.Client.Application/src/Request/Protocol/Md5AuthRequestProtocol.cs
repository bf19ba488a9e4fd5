/*
 * Login handler for the Unknown, Pwd and Account request types. It RSA-encrypts the account and
 * password directly with the request's public key, with no salt or HMAC step, and posts them as a
 * GBK form body to /verify2. HandleRequest is the entry point the protocol manager hands out: it
 * checks its dependencies, accepts only AuthInfoRequest, and returns the session that the
 * service's Process produces.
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
    class Md5AuthRequestProtocol : IAuthProtocolRequest
    {
        readonly AuthCenterService _service;
        readonly IAuthProtocolAbility _ability;

        public Md5AuthRequestProtocol(AuthCenterService service, IAuthProtocolAbility ability)
        {
            _service = service;
            _ability = ability;
        }

        async Task<Response<AuthSessionInfo>> GetAuthInfoAsync(AuthInfoRequest request)
        {
            // PublicKeyInfo is checked here neither for null nor for IsBad; a null one throws
            // NullReferenceException.
            var enAccount = _ability.EncryptString(request.Account, request.PublicKeyInfo.Parameters);
            var enPasswd = _ability.EncryptString(request.Password, request.PublicKeyInfo.Parameters);
            var parameter = new SortedDictionary<string, string>
            {
                { "reqtype", "unified_login" },
                { "account",    enAccount??"" },
                { "passwd",     enPasswd??"" },
                { "rsa_version", request.PublicKeyInfo.Version??"" },
            };
            // ta_appid is sent only when AppId has a non-whitespace value.
            if (!string.IsNullOrWhiteSpace(request.AppId))
            {
                parameter.Add("ta_appid", request.AppId);
            }
            var queryString = _ability.MakeQueryString(parameter);
            var content_arr = _ability.ToGBKBytes(queryString);
            string url = request.AuthCenterHost + "/verify2";
            var content = new ByteArrayContent(content_arr);
            content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/x-www-form-urlencoded");
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, url) { Content = content };
            return await _service.Process<AuthSessionInfo>(requestMessage, request, nameof(GetAuthInfoAsync));
        }

        public bool IsMatch(AuthRequestType type)
        {
            return type == AuthRequestType.Unknown || type == AuthRequestType.Pwd || type == AuthRequestType.Account;
        }

        public async Task<Response<AuthSessionInfo>> HandleRequest(AuthRequestBase request)
        {
            // The request itself is not passed to Helpers.Validate, so AuthCenterHost is not
            // checked on this path.
            Helpers.Validate(_ability);
            Helpers.Validate(_service);
            if (request is AuthInfoRequest authInfo)
            {
                return await GetAuthInfoAsync(authInfo);
            }

            // Any other request type, and a null request, falls through to ArgumentNullException.
            throw new System.ArgumentNullException(nameof(request));
        }
    }
}
