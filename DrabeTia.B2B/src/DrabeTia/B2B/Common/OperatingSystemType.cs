namespace DrabeTia.B2B.Common
{
    /// <summary>
    /// 操作系统类型
    /// <para>用于各项B2B业务协议中上送操作系统类型.</para>
    /// </summary>
    public enum OperatingSystemType
    {
        /// <summary>
        /// 未知  相当于null
        /// </summary>
        Unknown,

        /// <summary>
        /// Windows操作系统
        /// </summary>
        Windows,

        /// <summary>
        /// Linux操作系统
        /// </summary>
        Linux,

        /// <summary>
        /// 苹果公司系统 PC (MAC OS)
        /// </summary>
        OSX,
        /// <summary>
        /// 安卓系统
        /// </summary>
        Android,
        /// <summary>
        /// 手机/ipad 系统, mac, iphone手表
        /// </summary>
        iOS
    }
}
