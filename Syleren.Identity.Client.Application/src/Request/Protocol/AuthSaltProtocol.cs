/*
 * Extension methods on AuthCenterService that carry out a salted password login against the auth
 * center through signed form posts. GetSaltDataAsync posts the encrypted account to the salt
 * endpoint and deserializes the reply. DoSaltAuthAsync then posts the account, salted password and
 * dsk to the login endpoint and, when the XML reply carries code -10002, passes the returned dsk
 * and dsv to SaltAuthSecondLoginAsync for a second attempt. GetSaltRequestMsg builds and signs
 * every request with a key chosen by GetKey. Protocol, LoggerHandler and Crnd are static and
 * shared by all services in the process, and Protocol must be assigned before GetSaltDataAsync
 * runs.
 */
using Microsoft.Extensions.Logging;
using Syleren.Identity.Client.Application.Auth.V1;
using Syleren.Identity.Client.Application.Contracts.Dto;
using Syleren.Identity.Client.Application.Contracts.Request.Interface;
using Syleren.Identity.Client.Application.Contracts.Request.Response;
using Syleren.Identity.Client.Application.Contracts.Response;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Syleren.Identity.Client.Application.Contracts.Request.Protocol
{
    internal static class AuthSaltProtocol
    {
        #region Properties

        /// <summary>
        /// Sent as the encoding field of every form body; GetSaltRequestMsg converts the body with
        /// ToGBKBytes, so the declared encoding matches the bytes on the wire.
        /// </summary>
        private static readonly string _encoding = "gbk";
        private static readonly string _responseType = "json";
        /// <summary>
        /// Value of the X-Auth-SignV header; the signed text in GetSaltRequestMsg spells the same
        /// version inline, so the two must change together.
        /// </summary>
        private static readonly string _signVertion = "3";
        private static readonly string _getSaltParam = "/verify3/gs";
        private static readonly string _getSaltLoginParam = "/verify3/pwd_login";
        private static readonly string _getSaltSecondLoginParam = "/verify3/pwd_login_again";
        /// <summary>
        /// Assigned by the SaltAuthRequestProtocol constructor; GetSaltDataAsync uses this rather
        /// than service.ProtocolAbility, so it stays null until such an instance has been built.
        /// </summary>
        public static IAuthProtocolAbility Protocol { get; set; }

        /// <summary>
        /// Set by the AuthCenterService constructor, so the most recently built service supplies
        /// the logger for every call here; null turns logging off.
        /// </summary>
        public static ILogger<AuthCenterService> LoggerHandler { get; set; }
        /// <summary>
        /// Generated once when the class is first used and then reused for every request: it fills
        /// the X-Auth-Crnd and X-Auth-Ext headers and is also passed to the first password
        /// encryption in SaltAuthRequestProtocol.
        /// </summary>
        internal static string Crnd { get; set; } = Helpers.GetCord();
        #endregion Properties

        /// <summary>
        /// Joins the host, an optional port and the path with no added separator: host H, port 8080
        /// and /verify3/gs give H:8080/verify3/gs, while an empty port gives H/verify3/gs.
        /// </summary>
        private static string GetSaltUrl(this AuthInfoRequest request, string param)
        {
            if (string.IsNullOrEmpty(request.AuthCenterPort))
            {
                return request.AuthCenterHost + param;
            }
            return $"{request.AuthCenterHost}:{request.AuthCenterPort}{param}";
        }

        /// <summary>
        /// get salt open sec pathword need
        /// </summary>
        internal static async Task<AuthSaltResponse> GetSaltDataAsync(this AuthCenterService service, AuthInfoRequest request, string encodingAccount)
        {
            // Sends the encrypted account with the public key version and asks for a JSON reply,
            // which Protocol deserializes. Errors are logged with their type and stack trace and
            // then rethrown unchanged.
            try
            {
                var dic = new Dictionary<string, string>
                {
                    {"account",encodingAccount },
                    {"encoding",_encoding },
                    {"rsa_version",request.PublicKeyInfo.Version},
                    {"resp",_responseType },
                };
                var bodyStr = Protocol.MakeQueryString(dic);
                var reqMsg = GetSaltRequestMsg(service, request, bodyStr, request.GetSaltUrl(_getSaltParam));
                var res = await service.Process<AuthSaltResponse>(reqMsg, request, nameof(GetSaltDataAsync));
                var content = await res.Res.Content?.ReadAsStringAsync();
                return Protocol.DeserializeObjectByString<AuthSaltResponse>(content);
            }
            catch (Exception err)
            {
                LoggerHandler?.LogError(string.Format("Type:{0}; Msg:{1}; StackTrace:{2}", err.GetType(), err.Message, err.StackTrace));
                throw;
            }
        }

        /// <summary>
        /// Chooses the HMAC key by request type. Salt AES-decrypts AppInfo.EncryptedKey with
        /// SymmetricKey and AppInfo.InitialValue, then base64-decodes the result as UTF-8. SaltTest
        /// uses AppInfo.Appid as it is, and SaltDebug uses EncryptedKey undecrypted. Any other type
        /// is only logged and yields an empty key, which is still used for signing.
        /// </summary>
        private static string GetKey(this AuthCenterService service, AuthInfoRequest request)
        {
            string key = string.Empty;
            if (request.AuthRequestType == AuthRequestType.Salt)
            {
                var temp = service.ProtocolAbility.AESDecrypt(service.SymmetricKey, service.AppInfo.EncryptedKey, service.AppInfo.InitialValue);
                key = Encoding.UTF8.GetString(Convert.FromBase64String(temp));
            }
            else if (request.AuthRequestType == AuthRequestType.SaltTest)
            {
                key = service.AppInfo.Appid;
            }
            else if (request.AuthRequestType == AuthRequestType.SaltDebug)
            {
                key = service.AppInfo.EncryptedKey;
            }
            else
            {
                LoggerHandler?.LogError($"the handle for this type:{request.AuthRequestType} is missing");
            }
            return key;
        }

        /// <summary>
        /// Get method request msg
        /// </summary>
        public static HttpRequestMessage GetSaltRequestMsg(this AuthCenterService service, AuthInfoRequest request, string bodyStr, string saltUrl)
        {
            var reqBody = new ByteArrayContent(service.ProtocolAbility.ToGBKBytes(bodyStr));
            reqBody.Headers.ContentType = MediaTypeHeaderValue.Parse("application/x-www-form-urlencoded");
            var reqMsg = new HttpRequestMessage(HttpMethod.Post, saltUrl) { Content = reqBody };
            var appId = request.AppId;
            var key = GetKey(service, request);
            // The signature is the uppercased SHA256Encrypt of the form string, prefixed with
            // X-Auth-SignV3X-Auth-Time and the Unix time, then run through HmacSHA256 with the
            // GetKey key and uppercased. With time 1000 and hash AB12 the signed text is
            // X-Auth-SignV3X-Auth-Time1000AB12. The X-Auth-Time header must carry the same value,
            // so both read one variable.
            var stringContent = $"{service.ProtocolAbility.SHA256Encrypt(bodyStr).ToUpper()}";
            var time = Helpers.DateTimeToUnixTimeStamp(DateTime.Now);
            var format = $"X-Auth-SignV3X-Auth-Time{time}{stringContent}";
            var sign = service.ProtocolAbility.HmacSHA256(format, key).ToUpper();
            reqMsg.Headers.Add("X-Auth-AppId", appId.ToString());
            reqMsg.Headers.Add("X-Auth-Sign", sign);
            reqMsg.Headers.Add("X-Auth-SignV", _signVertion);
            reqMsg.Headers.Add("X-Auth-Time", time.ToString());
            reqMsg.Headers.Add("X-Auth-Crnd", Crnd);
            reqMsg.Headers.Add("X-Auth-Ext", Crnd);
            return reqMsg;
        }

        /// <summary>
        /// Second login after the server answered -10002. The password is encrypted again with the
        /// server's dsv and sent with the new dsk to the pwd_login_again endpoint. The raw Process
        /// result is returned without its body being read, and errors are logged and rethrown.
        /// </summary>
        internal static async Task<Response<AuthSessionInfo>> SaltAuthSecondLoginAsync(this AuthCenterService service, AuthInfoRequest request, string encryptAccount, SaltData data, AuthPublicKeyInfo publicKey)
        {
            try
            {
                var dsk = data.Dsk;
                var dsv = data.Dsv;
                var encryptPassword = service.ProtocolAbility.SecondEncryptPasswordWidthSalt(request.Password, dsv, publicKey);
                var dic = new Dictionary<string, string>
                {
                    {"account",encryptAccount },
                    {"passwd",encryptPassword },
                    {"dsk",dsk},
                    {"encoding",_encoding },
                    {"rsa_version",publicKey.Version},
                };
                var bodyStr = service.ProtocolAbility.MakeQueryString(dic);
                var reqMsg = GetSaltRequestMsg(service, request, bodyStr, request.GetSaltUrl(_getSaltSecondLoginParam));
                return await service.Process<AuthSessionInfo>(reqMsg, request, nameof(SaltAuthSecondLoginAsync));
            }
            catch (Exception ex)
            {
                LoggerHandler?.LogError("the SaltAuthSecondLogin error:" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Posts the first login and inspects the XML reply. An empty body returns null and ret
        /// code 0 returns the response. Code -10002 calls SaltAuthSecondLoginAsync with the dsk and
        /// dsv from the item element and returns its result. Any other code returns the response
        /// for the caller to read.
        /// </summary>
        internal static async Task<Response<AuthSessionInfo>> DoSaltAuthAsync(this AuthCenterService service, AuthInfoRequest request, string encryptAccount, string encrptPassword, string dsk, AuthPublicKeyInfo publicKey)
        {
            try
            {
                var dic = new Dictionary<string, string>
                {
                    {"account",encryptAccount },
                    {"passwd",encrptPassword },
                    {"dsk",dsk},
                    {"encoding",_encoding },
                    {"rsa_version",publicKey.Version},
                };
                var bodyStr = service.ProtocolAbility.MakeQueryString(dic);
                var reqMsg = GetSaltRequestMsg(service, request, bodyStr, request.GetSaltUrl(_getSaltLoginParam));
                var res = await service.Process<AuthSessionInfo>(reqMsg, request, nameof(DoSaltAuthAsync));
                // When the status is successful, Track inside Process has already read this same
                // body to fill the trace.
                var content = await res.Res.Content?.ReadAsStringAsync();
                if (string.IsNullOrEmpty(content))
                    return null;
                var xml = XElement.Parse(content);
                // A missing ret element or code attribute throws here, and the catch logs the
                // exception and rethrows it.
                var codeValue = xml.Element("ret").Attribute("code").Value;
                if (codeValue == "0")
                {
                    return res;
                }
                else if (codeValue == "-10002")
                {
                    var item = xml.Element("item");
                    var dsvData = new SaltData
                    {
                        Dsk = item.Attribute("dsk").Value,
                        Dsv = item.Attribute("dsv").Value
                    };
                    return await SaltAuthSecondLoginAsync(service, request, encryptAccount, dsvData, publicKey);
                }
                return res;
            }
            catch (Exception ex)
            {
                LoggerHandler?.LogError("the SaltAuth error:" + ex.Message);
                throw;
            }
        }
    }
}
