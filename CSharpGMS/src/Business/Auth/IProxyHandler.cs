using CSharpGMS.Business.Proxy;

namespace CSharpGMS.Business.Auth
{
    /// <summary>
    /// GMS 连接大陆链路的时候需要使用代理
    /// </summary>
    public interface IProxyHandler
    {
        /// <summary>
        /// 要求传入 代理相关信息
        /// </summary>
        ProxySetting? ProxyInfo { get; set; }
    }
}
