using System;

namespace CSharpGMS.Business.Session.Enum
{
    /// <summary>
    /// 链接消息的状态相关
    /// </summary>
    public enum SessoionEvent
    {
        Ready,// = 0
        ConnectFailed ,//= 1
        Break ,//= 2
        KickedOut,// = 3
        Logouted// = 4
    }
}
