using CSharpGMS.Business.Events;
using CSharpGMS.Business.Session.Enum;
using System;
using System.Runtime.InteropServices;

namespace CSharpGMS.Business.Session
{
    public partial class SessionClient
    {
        /// <summary>
        /// 连接状态通知（连接成功、失败、断开）
        /// </summary>
        private void OnSessionEventHandle(IntPtr hSession, int sessinEvent, int error, IntPtr msg)
        {
            var message = Marshal.PtrToStringUTF8(msg);
            GmsSharp.Instance.LoggerInfo($"GMS session event {(SessoionEvent)sessinEvent}, error = {error}: {message}");
            Conneced?.Invoke(new ConnectMessageEventArgs { Code = (SessoionEvent)sessinEvent, Message = message });
        }

        /// <summary>
        /// 停止心跳，断开并销毁当前会话
        /// </summary>
        private void ReleaseSession()
        {
            _timerHeatBeat.Stop();
            _timerHeatBeat.Elapsed -= OnHeatBeatTimer;
            if (_sessionhandler != IntPtr.Zero)
            {
                GmsPInvoke.DisConnect(_sessionhandler);
                GmsPInvoke.DestroySession(_sessionhandler);
                _sessionhandler = IntPtr.Zero;
            }
        }
    }
}
