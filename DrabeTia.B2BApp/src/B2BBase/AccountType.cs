namespace DrabeTia.B2BApp.B2BBase
{
    public enum AccountType
    {
        None = 0,
        Unknow = None,

        /// <summary>
        /// 客户号
        /// </summary>
        ClientID = 107,

        /// <summary>
        /// 资金账户
        /// </summary>
        FundAccount = 48,

        /// <summary>
        /// 上海A股
        /// </summary>
        SH_A = 50,

        /// <summary>
        /// 深圳A股
        /// </summary>
        SZ_A = 49,

        /// <summary>
        /// 上海B股
        /// </summary>
        SH_B = 53,

        /// <summary>
        /// 深圳B股
        /// </summary>
        SZ_B = 52,

        FUND = 51,
    }
}
