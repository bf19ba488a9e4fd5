namespace DrabeTia.B2BApp.B2BBase
{
    /// <summary>
    /// 登录同时进行普通交易的类型
    /// </summary>
    public enum LoginPtjy
    {
        None = ' ',   // 不进行普通交易登录
        Only = '0',  // 只进行普通交易进程
        Auto = '1',  // 如果已登录海峡系统，则只进行普通交易登录，否则进行行情和普通交易登录
    }
}
