using System.Text.Json.Serialization;

namespace CSharpGMS.Business.Resposne
{
    /// <summary>
    /// GMS服务器返回的相关数据
    /// </summary>
    public class ResponseHeadExt
    {
        /// <summary>
        /// 缓存时间
        /// </summary>
        [JsonPropertyName("cache_time")]
        public int CacheTime { get; set; }
        /// <summary>
        /// 请求的流水ID
        /// </summary>
        [JsonPropertyName("trace_id")]
        public string? TraceId { get; set; }
        /// <summary>
        /// 处理结果
        /// </summary>
        [JsonPropertyName("status_code")]
        public int StatusCode { get; set; }
        /// <summary>
        /// 耗时
        /// </summary>
        [JsonPropertyName("server_cost")]
        public int ServerCost { get; set; }
        /// <summary>
        /// 服务类型
        /// </summary>
        [JsonPropertyName("service_type")]
        public int ServiceType { get; set; }
        /// <summary>
        /// 格式化类型
        /// </summary>

        [JsonPropertyName("format_type")]
        public string? FormatType { get; set; }

        /// <summary>
        /// 包类型
        /// </summary>
        [JsonPropertyName("pack_type")]
        public int PackType { get; set; }

        /// <summary>
        /// 标识
        /// </summary>
        [JsonPropertyName("response_flag")]
        public int ResponseFlag { get; set; }

    }
}
