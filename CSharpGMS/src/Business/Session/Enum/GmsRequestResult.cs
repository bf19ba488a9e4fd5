using System;

namespace CSharpGMS.Business.Session.Enum
{
    /// <summary>
    /// 发送消息后处理结果
    /// </summary>
    public enum GmsRequestResult
    {
        // 成功
        OK,// = 0,
        // 超时
        TimeOut,// = 1
        // 失败
        SessionError// = 2
    }
}
