namespace DrabeTia.B2B.Common
{
    /// <summary>
    /// 登录类型
    /// </summary>
    public enum LoginTypes
    {
        /// <summary>
        /// 行情和交易登录
        /// </summary>
        HQAndWeituo = 49,
        /// <summary>
        /// 只有交易
        /// </summary>
        OnlyWeituo = 50,
        /// <summary>
        /// 游客
        /// </summary>
        Guest = 51,
        /// <summary>
        /// 只有行情
        /// </summary>
        OnlyHQ = 52,
    }
}
