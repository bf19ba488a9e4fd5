using System;

namespace CSharpGMS.Business.Session.Enum
{
    /// <summary>
    /// 发送命令后返回数据的处理结果
    /// </summary>
    public enum GmsPushResult
    {
        // 成功
        OK,// = 0,
        // 超时
        TimeOut,// = 1
        // 失败
        Failed// = 2
    }
}
