using System.Text.Json.Serialization;

namespace CSharpGMS.Business.Auth
{
    /// <summary>
    /// 发送消息的时候的流水Id信息结构 必须
    /// </summary>
    public class AuthHead
    {
        /// <summary>
        /// 必须-流水ID ,发送消息的时候填入
        /// </summary>
        [JsonPropertyName("trace_id")]
        public string TraceID { get; set; } = null!;
    }
}
