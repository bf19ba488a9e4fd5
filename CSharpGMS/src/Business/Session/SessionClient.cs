using CSharpGMS.Business.Auth;
using CSharpGMS.Business.Events;
using CSharpGMS.Business.Resposne;
using CSharpGMS.Business.Session.Enum;
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Timers;

namespace CSharpGMS.Business.Session
{
    /// <summary>
    /// GMS session SDK
    /// 一个客户端对象对应一个SessionClient对象 暂时不考虑连接池 -可以用 线程池代替
    ///  参考了GMS官方示例
    /// </summary>
    public partial class SessionClient : IDisposable
    {
        #region 自定义事件处理
        /// <summary>
        /// 收到Server端返回处理数据响应
        /// </summary>
        public event NotifyDataPush PushHandler = null!;
        /// <summary>
        /// 链接状态
        /// </summary>
        public event ConnectEventNofity Conneced = null!;
        /// <summary>
        /// 收到返回数据
        /// </summary>
        public event PackReceivedEventHandler DataPackReceived = null!;
        #endregion
        #region 消息处理代理
        private readonly GmsHandlers.SessionEventDelegate _sessionDelegate;
        private readonly IntPtr _sessionDelegatePtr;
        private readonly GmsHandlers.ServerPushDelegate _sesstionPushDelegate;
        private readonly IntPtr _sesstionPushDelegatePtr;
        /// <summary>
        /// 收到服务器返回数据的代理
        /// </summary>
        private GmsHandlers.ResponseDelegate ResponseDelegate { get; set; }
        /// <summary>
        /// 收到服务器返回数据的代理指针
        /// </summary>
        private readonly IntPtr _responseDelegatePtr;
        /// <summary>
        /// 发送消息后-推送反馈的代理
        /// </summary>
        private GmsHandlers.PushMsgDelegate PushMsgDelagate { get; set; }
        /// <summary>
        /// 发送消息后-推送反馈的代理指针
        /// </summary>
        private readonly IntPtr _pushMsgDelagatePtr;
        #endregion
        /// <summary>
        /// 服务器会话
        /// </summary>
        private IntPtr _sessionhandler = IntPtr.Zero;
        /// <summary>
        /// 标记是否已经释放
        /// </summary>
        private bool disposed = false;
        /// <summary>
        /// 请求参数
        /// </summary>
        private ServerInfoModel ServerInfo { get; set; } = new ServerInfoModel();
        /// <summary>
        /// 定时器 暂时使用 定时器 作为心跳包
        /// </summary>
        private readonly System.Timers.Timer _timerHeatBeat = new System.Timers.Timer(10000);
        /// <summary>
        /// 发包接受包超时时间 
        /// </summary>
        public uint RequestTimeout { get; set; } = 3;
        /// <summary>
        /// 标记连接成功后 默认使用登录的证书的方式链接服务器
        /// </summary>
        public string TagFlag { get; set; } = "V4";

        public SessionClient()
        {
            _sessionDelegate = new (OnSessionEventHandle);
            _sesstionPushDelegate = new (OnServerPushHandle);
            ResponseDelegate = new (OnResponseDelegate);
            PushMsgDelagate = new (OnPushMsgDelegate);
            #region 将代理 转换为 方法指针
            _sesstionPushDelegatePtr = Marshal.GetFunctionPointerForDelegate(_sesstionPushDelegate);
            _sessionDelegatePtr = Marshal.GetFunctionPointerForDelegate(_sessionDelegate);
            _responseDelegatePtr = Marshal.GetFunctionPointerForDelegate(ResponseDelegate);
            _pushMsgDelagatePtr = Marshal.GetFunctionPointerForDelegate(PushMsgDelagate);
            #endregion
        }
        public void Dispose()
        {
            // Dispose of unmanaged resources.
            Dispose(true);
            // Suppress finalization.
            GC.SuppressFinalize(this);
        }

        protected virtual bool Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                }
                //内部自己释放事件
                ReleaseSession();
                _timerHeatBeat.Dispose();
                disposed = true;
            }
            return true;
        }

        ~SessionClient()
        {
            Dispose(false);
        }


        #region Procedure/Functions
        /// <summary>
        /// 出入流水号
        /// </summary>
        /// <param name="value"></param>
        /// <param name="traceId"></param>
        /// <returns></returns>
        private string GetTraceId(string value, int traceId)
        {
            return string.Format("{0}_{1}", value, traceId);
        }
        /// <summary>
        /// 获取流水号信息
        /// </summary>
        /// <param name="business"></param>
        /// <param name="traceId"></param>
        /// <returns></returns>
        private AuthHead GetHead(string business, int traceId)
        {
            var head = new AuthHead();
            head.TraceID = GetTraceId(business, traceId);
            return head;
        }
        /// <summary>
        /// 处理服务器推送信息
        /// </summary>
        /// <param name="hSession"></param>
        /// <param name="header"></param>
        /// <param name="headerLength"></param>
        /// <param name="body"></param>
        /// <param name="bodyLength"></param>
        private void OnServerPushHandle(IntPtr hSession, IntPtr header, uint headerLength, IntPtr body, uint bodyLength)
        {
            var bodyString = Marshal.PtrToStringUTF8(body, (int)bodyLength);
            var headerString = Marshal.PtrToStringUTF8(header, (int)headerLength);
            var headerPack = JsonSerializer.Deserialize<ResponseHeadExt>(headerString);
            PushHandler?.Invoke(new ResponsePack { Head = headerPack, Body = bodyString, IsPushPack = true });
        }

        /// <summary>
        /// 返回数据逻辑处理和转换
        /// </summary>
        /// <param name="pContent">context ptr</param>
        /// <param name="result">请求处理结果【超时，失败，成功】</param>
        /// <param name="header">自定交换数据</param>
        /// <param name="headLength">自定交换数据长度</param>
        /// <param name="body">GPB/数据</param>
        /// <param name="bodyLength">GPB/数据长度</param>
        private void OnResponseDelegate(IntPtr pContent, int result, IntPtr header, uint headLength, IntPtr body, uint bodyLength)
        {
            var checkEvnet = (GmsRequestResult)result;
            if (checkEvnet == GmsRequestResult.OK)
            {
                var bodyString = Marshal.PtrToStringUTF8(body, (int)bodyLength);
                var headerString = Marshal.PtrToStringUTF8(header, (int)headLength);
                var headerPack = JsonSerializer.Deserialize<ResponseHeadExt>(headerString);
                DataPackReceived?.Invoke(new ResponsePack { Head = headerPack, Body = bodyString, ContextId = pContent });
            }
            else
            {
                DataPackReceived?.Invoke(new ResponsePack { IsBad = true });
            }
        }
        /// <summary>
        /// 服务器推送--消息
        /// </summary>
        /// <param name="pContent"></param>
        /// <param name="result"></param>
        private void OnPushMsgDelegate(IntPtr pContent, int result)
        {

        }
        /// <summary>
        /// 定时器回调代理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnHeatBeatTimer(object? sender, ElapsedEventArgs e)
        {
            var state = GmsPInvoke.GetSessionState(_sessionhandler);
            if (state == (int)GMSSessionState.Ready)
            {
                GmsPInvoke.SendEmptyPackage(_sessionhandler);
            }
        }
        #endregion
        /// <summary>
        /// 注意每次得到不重复
        /// </summary>
        /// <returns></returns>
        private static int _instanceId;
        public static int CreateInstanceID()
        {
            Interlocked.Increment(ref _instanceId);
            return _instanceId;
        }

        #region Public 操作接口
        /// <summary>
        /// 1-连接服务器
        /// </summary>
        /// <param name="serverInfo"></param>
        public void Connect(ServerInfoModel serverInfo)
        {
            if (!GmsSharp.Instance.IsInitialized())
            {
                GmsSharp.Instance.LoggerInfo("GMS should been initialized!");
                return;
            }
            ServerInfo = serverInfo;
            ReleaseSession();
            var serverString = JsonSerializer.Serialize(serverInfo);
            var headString = JsonSerializer.Serialize(GetHead(TagFlag, CreateInstanceID()));
            try
            {
                using NativeUtf8String ptrBytes = new(serverString);
                using PinnedBytes headPinnedString = new(headString, Encoding.UTF8);
                {
                    _sessionhandler = GmsPInvoke.CreateSession(ptrBytes.Handle, _sessionDelegatePtr, _sesstionPushDelegatePtr, out var errorCode);
                    if (errorCode != 0)
                    {
                        GmsSharp.Instance.LoggerInfo($"GMS Create Session Failed, pError = {errorCode}");
                        return;
                    }
                    if (GmsPInvoke.ConnectSessionAsync(_sessionhandler, headPinnedString.GetSourcePtr(0), (uint)headPinnedString.GetBytesCount()))
                    {
                        _timerHeatBeat.Elapsed += OnHeatBeatTimer;
                        _timerHeatBeat.Start();
                    }
                }
            }
            catch (System.Exception ex)
            {
                GmsSharp.Instance.LoggerInfo("InitSDK:" + ex.Message);
            }
        }

        /// <summary>
        /// 2-发送数据-req
        /// param 序列化的json数据
        /// </summary>
        /// <param name="body"></param>
        /// <returns></returns>
        public bool SendRequest(ushort requestId, string body, IntPtr contextPtr)
        {
            if (!GmsSharp.Instance.IsInitialized())
            {
                GmsSharp.Instance.LoggerInfo("GMS should been itialized!");
                return false;
            }
            bool sendResut = false;
            var state = GmsPInvoke.GetSessionState(_sessionhandler);
            if (state == (int)GMSSessionState.Ready)
            {
                var headString = JsonSerializer.Serialize(GetHead(TagFlag, contextPtr.ToInt32()));
                using NativeUtf8String headString_UTF8 = new(headString);
                {
                    using PinnedBytes bodyUTF8 = new(body, Encoding.UTF8);
                    {
                        try
                        {
                            sendResut = GmsPInvoke.DoRequestAsync(_sessionhandler, contextPtr, _responseDelegatePtr, RequestTimeout, requestId, headString_UTF8.Handle, bodyUTF8.GetSourcePtr(0), (uint)bodyUTF8.GetBytesCount());
                        }
                        catch (System.Exception ex)
                        {
                            GmsSharp.Instance.LoggerInfo("【Error】:SendRequest:" + ex.Message);
                        }
                    }
                }
            }
            return sendResut;
        }
        /// <summary>
        /// /文本消息 -- 服务收到后的提醒 可以传
        /// </summary>
        /// <param name="requestId"></param>
        /// <param name="body"></param>
        /// <param name="contextPtr"></param>
        /// <returns></returns>
        public bool SendPushMessage(ushort requestId, string body, IntPtr contextPtr)
        {
            if (!GmsSharp.Instance.IsInitialized())
            {
                GmsSharp.Instance.LoggerInfo("GMS should been itialized!");
                return false;
            }
            bool sendResut = false;
            var state = GmsPInvoke.GetSessionState(_sessionhandler);
            if (state == (int)GMSSessionState.Ready)
            {
                var headString = JsonSerializer.Serialize(GetHead(TagFlag, contextPtr.ToInt32()));
                try
                {
                    using NativeUtf8String headString_UTF8 = new(headString);
                    using PinnedBytes msgString_UTF8 = new(body, Encoding.UTF8);
                    {
                        sendResut = GmsPInvoke.PushGmsMessage(_sessionhandler, contextPtr, _pushMsgDelagatePtr, RequestTimeout, requestId, headString_UTF8.Handle, msgString_UTF8.GetSourcePtr(0), (uint)msgString_UTF8.GetBytesCount());
                    }
                }
                catch (System.Exception ex)
                {
                    GmsSharp.Instance.LoggerInfo("【Error】:SendRequest:" + ex.Message);
                }
            }
            return sendResut;
        }
        #endregion

    }
}
