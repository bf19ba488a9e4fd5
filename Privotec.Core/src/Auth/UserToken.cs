using Privotec.Core.Auth.V1;

namespace Privotec.Core
{
    /// <summary>
    /// 登录后的用户凭证：认证中心的公钥、登录会话和通行证（DataCenter.UserToken）
    /// </summary>
    public class UserToken
    {
        public AuthPublicKeyV1 AuthPublicKey { get; set; }
        public AuthSessionV1 Info { get; set; }
        public AuthPassportV1 AuthPassport { get; set; }

        public virtual bool IsGuest => AuthPassport?.PassportValueDictionary.TryGetValue("usertype", out var type) == true && type == "guest";
    }
}

namespace Privotec.Core.Auth.V1
{
    /// <summary>
    /// V1 认证中心给出的凭证
    /// </summary>
    public class AuthTokenV1 : UserToken
    {
    }

    /// <summary>
    /// 登录所用的账户和密码（或短信登录得到的令牌）
    /// </summary>
    public class AuthLoginTokenV1
    {
        public string Account { get; set; }
        public string AccountToken { get; set; }
        public Syleren.Identity.Client.Application.Contracts.Dto.AuthRequestType LoginMode { get; set; } = Syleren.Identity.Client.Application.Contracts.Dto.AuthRequestType.Account;
    }
}
