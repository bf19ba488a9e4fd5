namespace DrabeTia.B2BApp.B2BBase
{
    /// <summary>
    /// 对应version中的verify_type
    /// </summary>
    public enum VerifyType
    {
        None = 0,
        Unknow = None,

        /// <summary>
        /// 硬件串口
        /// </summary>
        UKey = '5',

        /// <summary>
        /// 本地认证
        /// </summary>
        LocalAuthCode = '6',

        /// <summary>
        /// 惠易投动态密码
        /// </summary>
        DynamicToken = '1',

        /// <summary>
        /// 普通密码
        /// </summary>
        Communication = '0',

        /// <summary>
        /// 数字证书(备用密钥文件)
        /// </summary>
        SSLEncryption = 'F',
    }
}
