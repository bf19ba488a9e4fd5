using System;

namespace CSharpGMS.Business.Resposne
{
    /// <summary>
    /// 发送消息后-服务器返回数据的信息抽象-必须匹配
    /// </summary>
    public class ResponsePack
    {
        /// <summary>
        /// 标记是否出错
        /// </summary>
        public bool IsBad { get; set; } = false;
        /// <summary>
        /// 请求头的相关信息
        /// </summary>
        public ResponseHeadExt? Head { get; set; }
        /// <summary>
        /// 返回数据内容
        /// </summary>
        public String? Body { get; set; }
        /// <summary>
        /// 服务器主动推送
        /// </summary>
        public bool IsPushPack { get; set; }
        /// <summary>
        /// 请求ID
        /// </summary>
        public IntPtr ContextId { get; set; }
    }
}
