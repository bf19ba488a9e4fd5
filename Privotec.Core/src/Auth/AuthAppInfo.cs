using Syleren.Identity.Client.Application.Contracts.Dto;

namespace Privotec.Core.Auth.V1
{
    /// <summary>
    /// 接入认证中心的应用信息
    /// </summary>
    public class AuthAppInfo : IAppInfo
    {
        public string Appid { get; set; }
        public string EncryptedKey { get; set; }
        public string InitialValue { get; set; }
        public string ProductName { get; set; }
    }
}
