namespace Privotec.Sdk
{
    /// <summary>
    /// 用户设置：全局时区（按 ConvertTimeArg 的记法，UTC 以西的秒数；行情时间目前都按 UTC+8 显示）与夏令时
    /// </summary>
    public static class UM
    {
        public static UMConfig Config { get; } = new UMConfig();
    }

    public class UMConfig
    {
        public UMAppSettings AppSettings { get; } = new UMAppSettings();
    }

    public class UMAppSettings
    {
        public UMGlobalSettings Global { get; } = new UMGlobalSettings();
    }

    public class UMGlobalSettings
    {
        public int TimeZone { get; set; } = -8 * 3600;

        public bool DayLight { get; set; }
    }
}
