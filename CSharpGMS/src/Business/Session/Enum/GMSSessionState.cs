using System;

namespace CSharpGMS.Business.Session.Enum
{
    /// <summary>
    /// GMS 描述GMS 状态信息
    /// </summary>
    public enum GMSSessionState
    {
        /// <summary>
        /// 创建
        /// </summary>
        Created ,//= 0
        /// <summary>
        /// 链接
        /// </summary>
        Connecting ,//= 1
        /// <summary>
        /// 授权认证信息
        /// </summary>
        Authing ,//= 2
        /// <summary>
        /// 准备
        /// </summary>
        Ready ,//= 3
        /// <summary>
        /// 不存在
        /// </summary>
        NotExist//= 4
    }
}
