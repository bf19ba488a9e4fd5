using System;
using System.Text.Json.Serialization;

namespace CSharpGMS.Business.Auth
{
    /// <summary>
    /// GMS登录系统的约定信息
    /// </summary>
    public class AuthInfoModel
    {
        /// <summary>
        /// 登录的账户
        /// </summary>
        [JsonPropertyName("login_info")]
        public LoginInfo LoginInfo { get; set; } = new LoginInfo();
        /// <summary>
        /// 设备信息
        /// </summary>
        [JsonPropertyName("device_info")]
        public DeviceInfo DeviceInfo { get; set; } = new DeviceInfo();
        /// <summary>
        /// 客户端信息
        /// </summary>
        [JsonPropertyName("client_info")]
        public ClienInfo ClienInfo { get; set; } = new ClienInfo();
        /// <summary>
        /// 拓展信息
        /// </summary>
        [JsonPropertyName("extended_info")]
        public string ExtendedInfo { get; set; } = string.Empty;
    }
    /// <summary>
    /// 继而认证的账务信息
    /// </summary>
    public class LoginInfo
    {
        /// <summary>
        /// 通行证 可以是LCH 也可以是
        /// </summary>
        [JsonPropertyName("passport")]
        public string Passport { get; set; } = null!;
        /// <summary>
        /// 签名验证
        /// </summary>
        [JsonPropertyName("signature")]
        public string Signature { get; set; } = null!;
        /// <summary>
        /// 签名验证
        /// </summary>
        [JsonPropertyName("charset")]
        public string CharSet { get; set; } = "GB2312";
    }
    /// <summary>
    /// App 运行设备信息
    /// </summary>
    public class DeviceInfo
    {
        /// <summary>
        /// windows xx
        /// </summary>
        [JsonPropertyName("sys_name")]
        public string SystemName { get; set; } = null!;
        /// <summary>
        /// 操作系统版本
        /// </summary>
        [JsonPropertyName("sys_verison")]
        public string SystemVerison { get; set; } = null!;
        /// <summary>
        /// 设备型号
        /// </summary>
        [JsonPropertyName("imei")]
        public string Imei { get; set; } = null!;
        /// <summary>
        /// mac 地址
        /// </summary>
        [JsonPropertyName("mac_address")]
        public string MacAddress { get; set; } = null!;
        /// <summary>
        /// 手机卡IMSI：默认为留空字符串（状态要求不高可留空）
        /// </summary>
        [JsonPropertyName("imsi")]
        public string Imsi { get; set; } = string.Empty;
        /// <summary>
        /// 手机型号 默认留空
        /// </summary>
        [JsonPropertyName("phone_model")]
        public string PhoneModel { get; set; } = string.Empty;
    }
    /// <summary>
    /// 客户端信息
    /// </summary>
    public class ClienInfo
    {
        /// <summary>
        /// 客户端的版本编号
        /// </summary>
        [JsonPropertyName("client_version")]
        public string ClientVersion { get; set; } = "8.8.1.0";
        /// <summary>
        /// 程序ID，向LCH申请
        /// </summary>
        [JsonPropertyName("program_id")]
        public string ProgramId { get; set; } = "7016";
        /// <summary>
        /// 来源ID，向LCH申请
        /// </summary>
        [JsonPropertyName("source_id")]
        public string SourceID { get; set; } = "800";
        /// <summary>
        /// 设备UDID 随机生成 建议传入移动设备UDID：默认可生成uuid填入(32位16进制字符串)
        /// </summary>
        [JsonPropertyName("udid")]
        public string UdID { get; set; } = Guid.NewGuid().ToString();
        /// <summary>
        /// 功能位 为空
        /// </summary>
        [JsonPropertyName("function_bit")]
        public string FunctionBit { get; set; } = string.Empty;
    }
}
