using CSharpGMS.defines;
using System.Text.Json.Serialization;

namespace CSharpGMS.Business.Proxy
{
    /// <summary>
    /// 使用GMS代理的相关信息
    /// </summary>
    public class ProxySetting
    {
        /// <summary>
        /// 使用的代理类型
        /// </summary>
        
        public ProxyType ConnectProxyType { set; get; }
        /// <summary>
        /// 主机信息
        /// </summary>
        public string Host { get; set; } = null!;
        /// <summary>
        /// 端口
        /// </summary>
        public ushort Port { set; get; }
        /// <summary>
        /// 登录账户
        /// </summary>
        public string Account { set; get; } = null!;
        /// <summary>
        /// 登录密码
        /// </summary>
        public string Password { set; get; } = null!;
    }
}
