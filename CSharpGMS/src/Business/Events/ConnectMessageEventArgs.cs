using System;
using CSharpGMS.Business.Session.Enum;

namespace CSharpGMS.Business.Events
{
    /// <summary>
    /// 登录的相关信息通知
    /// </summary>
    public class ConnectMessageEventArgs : EventArgs
    {
        /// <summary>
        /// 错误码
        /// </summary>
        public SessoionEvent Code { get; set; }
        /// <summary>
        /// 登录成功或者失败，或者连接被断开的相关信息
        /// </summary>
        public string Message { get; set; } = null!;
    }
}
