/*
 * The parts of an auth-centre answer. Each part reads one XML answer of the auth centre
 * (<root><ret code=".." msg=".."/><item .../></root>) and keeps it in imported_xe so a token can be
 * saved and loaded again. A negative code marks the part bad and leaves its values unset.
 */
using System.Xml.Linq;
using Privotec.Core.Auth.V1;

namespace Privotec.Core
{
    /// <summary>
    /// 认证结果的公共部分：错误码和错误信息
    /// </summary>
    public abstract class AuthResult
    {
        protected XElement imported_xe;

        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; } = string.Empty;
        public virtual bool IsBad => ErrorCode < 0;

        /// <summary>Reads ret's code and msg; false when the answer is refused (negative code).</summary>
        protected bool ImportResult(XElement xe)
        {
            imported_xe = xe;
            var ret = xe.Element("ret");
            ErrorMessage = ret?.Attribute("msg")?.Value ?? string.Empty;
            if (ret == null || !int.TryParse(ret.Attribute("code")?.Value, out var code))
            {
                ErrorCode = AuthCenter.ErrorUnreadable;
                ErrorMessage = "认证中心应答无法解析";
                return false;
            }
            ErrorCode = code;
            return code >= 0;
        }

        internal void SetError(int code, string message)
        {
            ErrorCode = code;
            ErrorMessage = message;
        }
    }

    /// <summary>
    /// 登录会话的账户信息
    /// </summary>
    public abstract class BaseAuth : AuthResult
    {
        public string Account { get; set; } = string.Empty;
        public string UserID { get; set; } = string.Empty;
    }
}

namespace Privotec.Core.Auth.V1
{
    /// <summary>
    /// 认证中心的登录会话（unified_login 的应答）
    /// </summary>
    public class AuthSessionV1 : BaseAuth
    {
        public string SessionID { get; set; } = string.Empty;
        public string Expires { get; set; } = string.Empty;
        public string RsaVersion { get; set; } = string.Empty;
        public string ThirdSign { get; set; } = string.Empty;
        public string UserAvatarUrl { get; set; } = string.Empty;

        /// <summary>登录时输入的密码（自选股等服务以账户和密码认证）</summary>
        public string InputPassword { get; set; } = string.Empty;

        public AuthSessionV1() { }

        public static AuthSessionV1 LoadFromAuthCenterResponse(string xml, string inputPassword)
        {
            var session = new AuthSessionV1 { InputPassword = inputPassword };
            var xe = XElement.Parse(xml);
            if (session.ImportResult(xe))
            {
                var item = xe.Element("item");
                session.UserID = item?.Attribute("userid")?.Value ?? string.Empty;
                session.Account = item?.Attribute("account")?.Value ?? session.UserID;
                session.SessionID = item?.Attribute("sessionid")?.Value ?? string.Empty;
                session.Expires = item?.Attribute("expires")?.Value ?? string.Empty;
                session.RsaVersion = item?.Attribute("rsa_version")?.Value ?? string.Empty;
            }
            return session;
        }
    }
}
