namespace CSharpGMS.defines
{
    /// <summary>
    /// 定义GMS可以使用的代理类型
    /// </summary>
    public enum ProxyType
    {
        /// <summary>
        /// 不使用
        /// </summary>
        None,
        /// <summary>
        /// HTTP
        /// </summary>
        HTTP ,
        /// <summary>
        /// Socket4 暂时不推荐
        /// </summary>
        Socks4,
        /// <summary>
        /// Socket5 暂时不推荐
        /// </summary>
        Socks5
    }
}
