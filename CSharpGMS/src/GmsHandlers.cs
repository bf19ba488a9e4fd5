using System;
using System.Runtime.InteropServices;

namespace CSharpGMS
{
    /// <summary>
    /// GMS 调用dll 的回调代理
    /// </summary>
    static class GmsHandlers
    {
        /// <summary>
        /// 自定义日志
        /// 第一种写法
        /// </summary>
        /// <param name="log"></param>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        internal delegate void LogFunctionDelegate(string log);
        /// <summary>
        /// 发送的消息得到了C++ nativate dll 的反馈
        /// </summary>
        /// <param name="pContent"></param>
        /// <param name="result"></param>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate void PushMsgDelegate(IntPtr pContent, int result);
        /// <summary>
        /// 收到服务器返回数据的代理
        /// </summary>
        /// <param name="pContent"></param>
        /// <param name="result"></param>
        /// <param name="header"></param>
        /// <param name="headLength"></param>
        /// <param name="body"></param>
        /// <param name="bodyLength"></param>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate void ResponseDelegate(IntPtr pContent, int result, IntPtr header, uint headLength, IntPtr body, uint bodyLength);
        /// <summary>
        /// 暴露给userapi的服务器收到消息推送消息
        /// </summary>
        /// <param name="hSession"></param>
        /// <param name="header"></param>
        /// <param name="headerLength"></param>
        /// <param name="body"></param>
        /// <param name="bodyLength"></param>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate void ServerPushDelegate(IntPtr hSession, IntPtr header, uint headerLength, IntPtr body, uint bodyLength);
        /// <summary>
        /// 连接监听的代理
        /// </summary>
        /// <param name="hSession"></param>
        /// <param name="sessinEvent"></param>
        /// <param name="error"></param>
        /// <param name="msg"></param>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate void SessionEventDelegate(IntPtr hSession, int sessinEvent, int error, IntPtr msg);
    }
}
