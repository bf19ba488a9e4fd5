/*
 * Login types are stored as character codes, and the last three members alias the first three
 * values.
 */
namespace DrabeTia.B2BApp.B2BBase
{
    // 登录类型
    public enum LoginTypes
    {
        HQAndWeituo = '1', // 行情、委托
        OnlyWeituo = '2', // 只有委托
        Guest = '3', // 以客户账号模式
        UserCzd = HQAndWeituo,
        ChostCzd = OnlyWeituo,
        GuestUser = Guest,
    }
}
