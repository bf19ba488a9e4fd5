/*
 * Handles Salt, SaltDebug and SaltTest requests with the salted login flow in AuthSaltProtocol: it
 * encrypts the account with the request's public key, fetches salt data, encrypts the password
 * with that salt and the shared Crnd, then logs in with the salt's dsk. Building an instance also
 * sets the static AuthSaltProtocol.Protocol that the salt fetch depends on.
 */
using Syleren.Identity.Client.Application.Auth.V1;
using Syleren.Identity.Client.Application.Contracts.Dto;
using Syleren.Identity.Client.Application.Contracts.Request.Interface;
using Syleren.Identity.Client.Application.Contracts.Response;
using System;
using System.Threading.Tasks;

namespace Syleren.Identity.Client.Application.Contracts.Request.Protocol
{
    internal class SaltAuthRequestProtocol : IAuthProtocolRequest
    {
        private readonly AuthCenterService _service;

        private readonly IAuthProtocolAbility _ability;

        public SaltAuthRequestProtocol(AuthCenterService service, IAuthProtocolAbility ability)
        {
            _service = service;
            _ability = ability;
            AuthSaltProtocol.Protocol = ability;
        }

        public bool IsMatch(AuthRequestType type)
        {
            return type == AuthRequestType.Salt
                || type == AuthRequestType.SaltDebug
                || type == AuthRequestType.SaltTest;
        }

        public async Task<Response<AuthSessionInfo>> HandleRequest(AuthRequestBase request)
        {
            Helpers.Validate(_ability);
            Helpers.Validate(_service);
            // Only AuthInfoRequest carries the account, password and public key, so any other
            // request, null included, ends in ArgumentNullException.
            if (request is AuthInfoRequest authRequest)
            {
                var encryptAcount = _ability.EncryptString(authRequest.Account, authRequest.PublicKeyInfo.Parameters);
                var saltData = await _service.GetSaltDataAsync(authRequest, encryptAcount);
                var encrptPassword = _ability.EncryptPasswordWidthSalt(authRequest.Password, AuthSaltProtocol.Crnd, saltData, authRequest.PublicKeyInfo);
                return await _service.DoSaltAuthAsync(authRequest, encryptAcount, encrptPassword, saltData.Result.Dsk, authRequest.PublicKeyInfo);
            }
            else
                throw new ArgumentNullException(nameof(request));
        }

    }
}
