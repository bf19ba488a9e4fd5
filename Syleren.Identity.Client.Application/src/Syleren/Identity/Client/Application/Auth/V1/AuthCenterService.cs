/*
 * Client for the unified auth center. Each public call is handed to a protocol helper that builds
 * an HttpRequestMessage, and Process times each send and reports a TrackInfo to the trace handler.
 * Initial must run before any request, since it supplies ProtocolAbility and AppInfo and registers
 * this service with AuthProtoColManager, which GetAuthInfoAsync asks for the handler of a request
 * type. The constructor also sets the static logger of AuthSaltProtocol, which is then shared
 * across service instances.
 */
using Microsoft.Extensions.Logging;
using Syleren.Identity.Client.Application.Contracts;
using Syleren.Identity.Client.Application.Contracts.Dto;
using Syleren.Identity.Client.Application.Contracts.Request;
using Syleren.Identity.Client.Application.Contracts.Request.Interface;
using Syleren.Identity.Client.Application.Contracts.Request.Protocol;
using Syleren.Identity.Client.Application.Contracts.Response;
using Syleren.Identity.Client.Domain.Shared.Enum;
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Syleren.Identity.Client.Application.Auth.V1
{
    /// <summary>
    /// 与统一认证中心交互服务
    /// </summary>
    public  class AuthCenterService
    {
        private readonly HttpClient httpClient;
        /// <summary>
        /// Supplies the client id, version, IMEI and SDK version copied into every TrackInfo.
        /// </summary>
        private readonly CommonOptions options;

        /// <summary>
        /// 日志输出，非线程安全
        /// </summary>
        public Action<string> ErrorLog { get; set; }

        /// <summary>
        /// 日志输出，非线程安全
        /// </summary>
        private readonly ILogger<AuthCenterService> Logger;

        /// <summary>
        /// Awaited from Track after every send, whether it succeeded or threw; null skips tracing.
        /// </summary>
        private Func<TrackInfo, Task> TraceHandler { get; set; }

        internal IAuthProtocolAbility ProtocolAbility { get; set; }

        /// <summary>
        /// Used only by AuthSaltProtocol.GetKey, as the AES key that decrypts AppInfo.EncryptedKey
        /// for the Salt request type.
        /// </summary>
        internal readonly string SymmetricKey = "SYMMETRIC_KEY_PLACEHOLDER";

        internal IAppInfo AppInfo { get; set; }

        /// <summary>
        /// Must be called before any request; until then ProtocolAbility and AppInfo are null and
        /// this service is not registered with AuthProtoColManager.
        /// </summary>
        public void Initial(IAppInfo info, IAuthProtocolAbility ability)
        {
            ProtocolAbility = ability;
            AppInfo = info;
            AuthProtoColManager.Current.Initial(this, ability);
        }

        static AuthCenterService()
        {
            // Registers the code-page encodings that .NET Core lacks by default, so GBK, which the
            // salt requests declare, can be resolved; it runs once, before the first instance is
            // used.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        #region Public

        public AuthCenterService(HttpClient httpClient, CommonOptions options, Func<TrackInfo, Task> traceHandler, ILogger<AuthCenterService> logger = null)
        {
            this.httpClient = httpClient;
            this.options = options;
            this.Logger = logger;
            AuthSaltProtocol.LoggerHandler = logger;
            this.TraceHandler = traceHandler;
        }

        #endregion Initial

        #region Private Methods

        /// <summary>
        /// Sends the message without checking its status and wraps the raw response. The finally
        /// block awaits Track on both success and exception, so the elapsed time and any error are
        /// traced before the result returns or the exception propagates. Track swallows its own
        /// failures, so tracing never replaces either outcome.
        /// </summary>
        internal async Task<Response<TRes>> Process<TRes>(HttpRequestMessage reqMsg, AuthRequestBase reqBase
            , string methodName)
        {
            var watch = new Stopwatch();
            HttpResponseMessage resMsg = null;
            Exception err = null;
            try
            {
                watch.Start();
                resMsg = await httpClient.SendAsync(reqMsg).ConfigureAwait(false);
                return new Response<TRes>() { Res = resMsg };
            }
            catch (Exception ex)
            {
                err = ex;
                throw;
            }
            finally
            {
                watch.Stop();
                await Track(err, reqMsg, resMsg, reqBase, watch.ElapsedMilliseconds, methodName).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Numeric form of the status, so NotFound gives 404; empty when there is no response.
        /// </summary>
        private string GetStatusCode(HttpResponseMessage resMsg)
        {
            if (resMsg != null)
            {
                return ((int)(resMsg.StatusCode)).ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds the trace from the options, the parsed result and the request and response;
        /// concatenating with string.Empty turns a missing request or response into empty text
        /// instead of null.
        /// </summary>
        private async Task Track(Exception err, HttpRequestMessage reqMsg, HttpResponseMessage resMsg, AuthRequestBase reqBase
           , long ElapsedMilliseconds,
            string methodName)
        {
            try
            {
                var parseRes = await Parse(resMsg, methodName).ConfigureAwait(false);
                var trace = new TrackInfo
                {
                    ElapsedMilliseconds = ElapsedMilliseconds,
                    Code = parseRes.returnCode,
                    Message = parseRes.message,
                    Auth = AuthType.AuthCenter,
                    Name = methodName,
                    ClientId = this.options.ClientId,
                    Version = this.options.Version,
                    Imei = this.options.Imei,
                    SdkVersion = this.options.SdkVersion
                };
                trace.Url = reqMsg?.RequestUri + string.Empty;
                trace.Path = reqMsg?.RequestUri.AbsolutePath;
                trace.Method = reqMsg?.Method + string.Empty;
                trace.StatusCode = resMsg?.StatusCode + string.Empty;
                trace.ErrorMessage = err == null ? string.Empty : string.Format("Type:{0}; Msg:{1}; StackTrace:{2}", err.GetType(), err.Message, err.StackTrace);
                var args = trace;
                // After an exception with no parsed code, Code becomes -1 and Message takes the
                // exception message.
                if (!string.IsNullOrEmpty(args.ErrorMessage) && string.IsNullOrEmpty(args.Code))
                {
                    args.Code = "-1"; args.Message = err?.Message;
                }

                // Otherwise a response with no parsed code takes its numeric status; a successful
                // GetSaltDataAsync reply, a name Parse ignores, is traced with Code 200.
                if (string.IsNullOrEmpty(args.Code) && !string.IsNullOrEmpty(args.StatusCode))
                    args.Code = GetStatusCode(resMsg);

                if (TraceHandler != null)
                    await TraceHandler(args);
            }
            catch (Exception ex)
            {
                if (Logger != null)
                {
                    Logger.LogError(string.Format("{0} Type:{1}; Msg:{2}; StackTrace:{3}", reqBase.SecurityHost, ex.GetType(), ex.Message, ex.StackTrace));
                }
            }
        }

        /// <summary>
        /// Reads the code and msg attributes of the ret element under the XML root, but only for
        /// the five listed method names and only for a successful response with content. A ret with
        /// code 0 and msg ok gives (0, ok), and every other case gives two empty strings.
        /// </summary>
        private async Task<(string returnCode, string message)> Parse(HttpResponseMessage res, string methodName)
        {
            if (methodName == nameof(GetAuthPublicKeyAsync) || methodName == nameof(GetAuthInfoAsync) || methodName == nameof(GetAuthPassportAsync)
                 || methodName == nameof(AuthSaltProtocol.SaltAuthSecondLoginAsync) || methodName == nameof(AuthSaltProtocol.DoSaltAuthAsync))
            {
                if (res?.Content != null && res.IsSuccessStatusCode)
                {
                    var xmlStr = await res?.Content?.ReadAsStringAsync();
                    var root = XElement.Parse(xmlStr).Element("ret");
                    var message = root.Attribute("msg").Value;
                    var code = root.Attribute("code").Value;
                    return (code, message);
                }
            }
            return (string.Empty, string.Empty);
        }

        #region Get Access Token
        /// <summary>
        /// 获取公共秘钥
        /// </summary>
        public async Task<Response<AuthPublicKeyInfo>> GetAuthPublicKeyAsync(AuthPublicKeyResquest request)
        {
            // This method and the request methods below each pass this service and the
            // ProtocolAbility set by Initial to a protocol helper and return its result unchanged.
            return await AuthPublicKeyRequestProtocol.GetAuthPublicKeyAsync(this, request, ProtocolAbility).ConfigureAwait(false);
        }

        /// <summary>
        /// 获取预加载图片验证码
        /// </summary>
        public async Task<Response<AuthVerifyCodeImgPreInfo>> GetVerifyCodeImgPreHandle(AuthVerifyCodeImgPreRequest request)
        {
            return await AuthVerifyCodeRequestProtocol.GetVerifyCodeImgPreHandle(this, request, ProtocolAbility).ConfigureAwait(false);
        }


        /// <summary>
        /// 获取统一认证Token
        /// </summary>
        /// <param name="request">鉴权相关信息</param>
        /// <returns></returns>
        public async Task<Response<AuthSessionInfo>> GetAuthInfoAsync(AuthInfoRequest request)
        {
            // The handler is chosen by AuthRequestType from the protocols registered through
            // Initial, and SaltAuthRequestProtocol matches all three Salt types; when nothing
            // matches, NotImplementedException is thrown.
            Helpers.Validate(request);
            var protocol = AuthProtoColManager.Current.GetProtocolRequest(request.AuthRequestType);
            if (protocol != null)
            {
                return await protocol.HandleRequest(request).ConfigureAwait(false);
            }
            else
                throw new NotImplementedException("GetAuthInfoAsync missing new type process");
        }

        /// <summary>
        /// 获取图片验证码(分两步(1.预处理 得到imgkey 2.获取真实图),main版本现需两次调用获取)
        /// </summary>
        public async Task<Response<AuthVerifyCodeImgInfo>> GetVerifyCodeImg(AuthVerifyCodeImgRequest req)
        {
            return await AuthVerifyCodeRequestProtocol.GetVerifyCodeImg(this, req, ProtocolAbility).ConfigureAwait(false);
        }

        /// <summary>
        /// 验证图片验证码是否正确
        /// </summary>
        public async Task<Response<bool>> CheckVerifyCodeImg(AuthVerifyCodeImgCheckRequest req)
        {
            return await AuthVerifyCodeRequestProtocol.CheckVerifyCodeImg(this, req, ProtocolAbility).ConfigureAwait(false);
        }

        /// <summary>
        /// 发送手机短信验证码
        /// </summary>
        public async Task<Response<AuthVerifyCodeInfo>> SendVerifyCode(AuthVerifyCodeRequest req)
        {
            return await AuthVerifyCodeRequestProtocol.SendVerifyCode(this, req, ProtocolAbility).ConfigureAwait(false);
        }

        /// <summary>
        /// 验证短信验证码是否正确
        /// </summary>
        public async Task<Response<bool>> CheckVerifyCode(AuthVerifyCodeCheckRequest request)
        {
            return await AuthVerifyCodeRequestProtocol.CheckVerifyCode(this, request, ProtocolAbility).ConfigureAwait(false);
        }

        /// <summary>
        /// 根据Token获取验证会话ID
        /// </summary>
        /// <param name="request">验证会话请求所需参数</param>
        /// <returns></returns>
        public async Task<Response<AuthPassportInfo>> GetAuthPassportAsync(AuthPassportRequest request)
        {
            // Unlike the other helpers, this one also receives the AppInfo set by Initial.
            return await AuthPassportRequestProtocol.GetAuthPassportAsync(this, request, AppInfo, ProtocolAbility).ConfigureAwait(false);
        }

        #endregion Access Token
        #endregion Private	
    }
}
