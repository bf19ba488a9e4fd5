using System.Collections.Generic;

namespace CSharpGMS.Business.Session
{
    /// <summary>
    /// 链接服务器的相关信息
    /// </summary>
    public class ServerInfoModel
    {
        /// <summary>
        /// 服务器
        /// </summary>
        public List<Server> ServerList { get; set; } = new List<Server>();
        /// <summary>
        /// 可用链接站点
        /// </summary>
        public List<Site> Sites { get; set; } = new List<Site>();
    }
    /// <summary>
    /// 服务器
    /// </summary>
    public class Server
    {
        /// <summary>
        /// 服务器名称
        /// </summary>
        public string Name { get; set; } = null!;
    }

    /// <summary>
    /// 链接站点
    /// Host 与Port容许 携带 http:// https://
    /// </summary>
    public class Site
    {
        /// <summary>
        /// 主机地址
        /// </summary>
        public string Host { get; set; } = null!;
        /// <summary>
        /// 端口
        /// </summary>
        public int Port { get; set; }
    }
}
