using System;
using System.Runtime.InteropServices;

namespace CSharpGMS
{
    /// <summary>
    /// 公开GMS dll导出函数
    /// </summary>
    static class GmsPInvoke
    {
        private const string GMSName = @"GmsSessionSdk.dll";
        /// <summary>
        /// 初始化GMS
        /// </summary>
        /// <param name="logLevel">日志等级</param>
        /// <param name="LogFunction">传入方法指针,当SDK想输出日志时，它将调用此函数，此参数可为空</param>
        /// <param name="lTimeOutCheckInterval">超时检测间隔</param>
        /// <param name="GmsLibPath">GMS的动态链接库路径</param>
        /// <returns></returns>
        [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
        internal static extern bool InitSdk(int logLevel, IntPtr LogFunction, uint lTimeOutCheckInterval, IntPtr GmsLibPath);
        /// <summary>
        /// 设置DNS 解析函数当前作废
        /// </summary>
        /// <param name="DnsResolvedCallback"></param>
        [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
        internal static extern void SetDnsResolvedCallback(IntPtr DnsResolvedCallback);
        /// <summary>
        ///  用户代理信息传入
        /// </summary>
        /// <param name="type"></param>
        /// <param name="host"></param>
        /// <param name="port"></param>
        /// <param name="accountPtr"></param>
        /// <param name="passwordPtr"></param>
        [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
        internal static extern void SetProxy(int type, IntPtr host, ushort port, IntPtr accountPtr, IntPtr passwordPtr);
        /// <summary>
        /// 设置GMS Auth的信息
        /// </summary>
        /// <param name="authInfo"></param>
        /// <param name="len"></param>
        [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
        internal static extern void SetAuthInfo(IntPtr authInfo, uint len);
        /// <summary>
        /// 创建会话 -创建完成后 然后调用<see cref="ConnectSessionAsync(IntPtr, IntPtr, uint)"/>  进行连接相关服务器
        /// 但会Session的句柄
        /// </summary>
        /// <param name="serverInfo"></param>
        /// <param name="eventCallback"></param>
        /// <param name="serverPushCallback"></param>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
        internal static extern IntPtr CreateSession(IntPtr serverInfo, IntPtr eventCallback, IntPtr serverPushCallback, out int errorCode);
        /// <summary>
        /// 销毁session
        /// </summary>
        /// <param name="hSession"></param>
        [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
        internal static extern void DestroySession(IntPtr hSession);
        /// <summary>
        /// 异步链接 - 返回连接的过程信息通过 Session event callback传入
        /// </summary>
        /// <param name="hSession">会话句菜</param>
        /// <param name="authHead">这个一般是 head的json文本</param>
        /// <param name="len"></param>
        /// <returns></returns>
        [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
        internal static extern bool ConnectSessionAsync(IntPtr hSession, IntPtr authHead, uint len);
        /// <summary>
        /// 断开连接
        /// </summary>
        /// <param name="hSession"></param>
        [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
        internal static extern void DisConnect(IntPtr hSession);
        /// <summary>
        /// 创建Session
        /// </summary>
        /// <param name="server"></param>
        /// <returns></returns>
        [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
        internal static extern IntPtr GetSession(IntPtr server);
        /// <summary>
        /// 获取当前会话的状态
        /// </summary>
        /// <param name="hSession"></param>
        /// <returns></returns>
        [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int GetSessionState(IntPtr hSession);
        /// <summary>
        /// 获取已经连接的SITE信息
        /// </summary>
        /// <param name="hSession"></param>
        /// <param name="pBuffer"></param>
        /// <param name="pBufferLen"></param>
        /// <returns></returns>
        [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
        internal static extern bool GetConnectedSite(IntPtr hSession, IntPtr pBuffer, out uint pBufferLen);
        /// <summary>
        /// 释放缓存
        /// </summary>
        /// <param name="bufferPtr"></param>
        [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
        internal static extern void ReleaseSiteData(IntPtr bufferPtr);
        /// <summary>
        /// 推送请求
        /// </summary>
        /// <param name="hSession"></param>
        /// <param name="pContent"></param>
        /// <param name="responseCallback"></param>
        /// <param name="timeoutSecond"></param>
        /// <param name="serviceType"></param>
        /// <param name="requestHeader"></param>
        /// <param name="requestBody"></param>
        /// <param name="requestBodyLength"></param>
        /// <returns></returns>
        [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
        internal static extern bool DoRequestAsync(IntPtr hSession, IntPtr pContent, IntPtr responseCallback, uint timeoutSecond, ushort serviceType, IntPtr requestHeader, IntPtr requestBody, uint requestBodyLength);
        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="sessionHandle"></param>
        /// <param name="contentPtr"></param>
        /// <param name="pushResultCallBack"></param>
        /// <param name="timeoutSecond"></param>
        /// <param name="messageHeader"></param>
        /// <param name="messageBody"></param>
        /// <param name="messageBodyLength"></param>
        /// <returns></returns>
        [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
        internal static extern bool PushGmsMessage(IntPtr sessionHandle, IntPtr contentPtr,IntPtr pushResultCallBack, uint timeoutSecond, ushort serviceType, IntPtr messageHeader, IntPtr messageBody, uint messageBodyLength);
        /// <summary>
        /// 释放GMS SDK，请在主程序退出之前调用
        /// </summary>
        [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
        internal static extern void ReleaseGmsSessionSdk();
        /// <summary>
        /// 发送心跳
        /// </summary>
        /// <returns></returns>
        [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
        internal static extern bool SendEmptyPackage(IntPtr hSession);
    }
    /// <summary>
    /// GMS-Log等级定义
    /// </summary>
    public enum GmsLoggerLevel
    {
        Debug,
        Info,
        Warn,
        error,
        Fatal
    }
}
