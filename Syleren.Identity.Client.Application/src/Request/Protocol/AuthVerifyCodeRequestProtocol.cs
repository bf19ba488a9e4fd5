/*
 * Extensions for the captcha and SMS-code login steps, each a single HTTP call through
 * service.Process. The three image calls are GETs whose query strings come from MakeQueryString,
 * and two of them splice the caller's UrlParam in raw. SendVerifyCode sends the RSA-encrypted
 * phone with the captcha fields as a GET query. Its AuthVerifyCodeInfo result is the type
 * CheckVerifyCode reads from request.Code to post the encrypted SignCode back in a GBK form body.
 */
using Syleren.Identity.Client.Application.Auth.V1;
using Syleren.Identity.Client.Application.Contracts.Dto;
using Syleren.Identity.Client.Application.Contracts.Request.Interface;
using Syleren.Identity.Client.Application.Contracts.Response;
using Syleren.Identity.Client.Domain.Shared.Enum;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Syleren.Identity.Client.Application.Contracts.Request.Protocol
{
    static class AuthVerifyCodeRequestProtocol
    {
        public static async Task<Response<bool>> CheckVerifyCode(this AuthCenterService service, AuthVerifyCodeCheckRequest request, IAuthProtocolAbility ability)
        {
            // The null-conditional makes a null request fail the first test, and every failed
            // check throws ArgumentNullException named request. Code is not checked, so a null
            // Code throws NullReferenceException at the SignCode read.
            if (string.IsNullOrEmpty(request?.CountryCode) || string.IsNullOrEmpty(request.PhoneNumber) || request.PublicKeyInfo == null || request.PublicKeyInfo.IsBad || ability == null)
            {
                throw new System.ArgumentNullException(nameof(request));
            }
            var enPhone = ability.EncryptString(request.PhoneNumber, request.PublicKeyInfo.Parameters);
            // Phone and SignCode are encrypted with the same key; only mobile is null-coalesced,
            // so signcode and rsa_version may go in as null values.
            var enCode = ability.EncryptString(request.Code.SignCode, request.PublicKeyInfo.Parameters);
            // source sends the enum member's name, and captcha_type sends its underlying number
            // through the "D" format; both match SendVerifyCode and the prehandle call.
            var parameter = new SortedDictionary<string, string>
                {
                    { "country_code", request.CountryCode },
                    { "mobile", enPhone??"" },
                    { "rsa_version", request.PublicKeyInfo.Version },
                    { "signcode", enCode },
                    { "source", EnumCaptchaAppid.pc_yhb.ToString() },
                    { "request_type", "login" },
                    { "longLogin", "1" },
                    { "captcha_type", EnumCaptchaType.prehandle.ToString("D") },
                    { "captcha_phrase", request.Phrase },
                    { "captcha_ticket", request.Ticket },
                    { "captcha_signature", request.Signature },
                };

            var queryString = ability.MakeQueryString(parameter);
            var content_arr = ability.ToGBKBytes(queryString);
            // Unlike SendVerifyCode, the parameters go in the GBK form body of a POST rather than
            // in the URL.
            string url = request.AuthCenterHost + "/smslogin/checkSms";
            var content = new ByteArrayContent(content_arr);
            content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/x-www-form-urlencoded");
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, url) { Content = content };
            return await service.Process<bool>(requestMessage, request, nameof(CheckVerifyCode));
        }

        public static async Task<Response<AuthVerifyCodeInfo>> SendVerifyCode(this AuthCenterService service, AuthVerifyCodeRequest req, IAuthProtocolAbility ability)
        {
            // Same guard as CheckVerifyCode; the captcha fields are not checked and may be null.
            if (string.IsNullOrEmpty(req?.CountryCode) || string.IsNullOrEmpty(req.PhoneNumber) || req.PublicKeyInfo == null || req.PublicKeyInfo.IsBad || ability == null)
            {
                throw new System.ArgumentNullException(nameof(req));
            }
            var enPhone = ability.EncryptString(req.PhoneNumber, req.PublicKeyInfo.Parameters);
            var parameter = new SortedDictionary<string, string>
                {
                    { "country_code", req.CountryCode },
                    { "mobile", enPhone??""},
                    { "rsa_version", req.PublicKeyInfo.Version??"" },
                    { "source", EnumCaptchaAppid.pc_yhb.ToString() },
                    { "request_type", "login" },
                    { "captcha_type", EnumCaptchaType.prehandle.ToString("D") },
                    { "captcha_phrase", req.Phrase },
                    { "captcha_ticket", req.Ticket },
                    { "captcha_signature", req.Signature },
                };
            var queryString = ability.MakeQueryString(parameter);
            // The query string is appended to the URL directly, with no GBK conversion, unlike the
            // POST calls.
            string url = req.AuthCenterHost + "/smslogin/sendSms" + "?" + queryString;
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, url);
            return await service.Process<AuthVerifyCodeInfo>(requestMessage, req, nameof(SendVerifyCode));
        }

        public static async Task<Response<bool>> CheckVerifyCodeImg(this AuthCenterService service, AuthVerifyCodeImgCheckRequest req, IAuthProtocolAbility ability)
        {
            // Throws for a null request, an empty AuthCenterHost or a null ability.
            Helpers.Validate(req);
            Helpers.Validate(ability);
            var parameter = new SortedDictionary<string, string>
                {
                    { "phrase", req.Phrase },
                };
            var queryString = ability.MakeQueryString(parameter);
            // UrlParam goes in raw between '?' and '&': with UrlParam 'a=1' the URL is
            // host/getTicket?a=1& followed by the phrase query, and a null UrlParam leaves '?&'.
            string url = req.AuthCenterHost + "/getTicket" + "?" + req.UrlParam + "&"+ queryString;
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, url);
            return await service.Process<bool>(requestMessage, req, nameof(CheckVerifyCodeImg));
        }

        public static async Task<Response<AuthVerifyCodeImgInfo>> GetVerifyCodeImg(this AuthCenterService service, AuthVerifyCodeImgRequest req, IAuthProtocolAbility ability)
        {
            Helpers.Validate(req);
            Helpers.Validate(ability);
            var parameter = new SortedDictionary<string, string>
                {
                    { "iuk", req.ImgUID },
                };
            var queryString = ability.MakeQueryString(parameter);
            // Same shape as the ticket URL, with ImgUID sent as iuk.
            string url = req.AuthCenterHost + "/getImg" + "?" + req.UrlParam + "&" + queryString;
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, url);
            return await service.Process<AuthVerifyCodeImgInfo>(requestMessage, req, nameof(GetVerifyCodeImg));
        }

        public static async Task<Response<AuthVerifyCodeImgPreInfo>> GetVerifyCodeImgPreHandle(this AuthCenterService service, AuthVerifyCodeImgPreRequest request, IAuthProtocolAbility ability)
        {
            // Only request is validated; a null ability surfaces as NullReferenceException at
            // MakeQueryString.
            Helpers.Validate(request);
            var parameter = new SortedDictionary<string, string>
                {
                    { "captcha_type", EnumCaptchaType.prehandle.ToString("D") },
                    { "appid", EnumCaptchaAppid.pc_yhb.ToString() },
                };
            var queryString = ability.MakeQueryString(parameter);
            // The captcha_type and appid values here are the same enum values that the SMS calls
            // send as captcha_type and source.
            string url = request.AuthCenterHost + "/captcha/v2/getprehandle" + "?" + queryString;
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, url);
            return await service.Process<AuthVerifyCodeImgPreInfo>(requestMessage, request, nameof(GetVerifyCodeImgPreHandle));
        }
    }
}
