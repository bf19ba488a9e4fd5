namespace DrabeTia.B2B.Modules.DayLive
{
    public enum PlatformType
    {
        Windows,
        Linux
    }

    public interface IHardwareAndAppInfo
    {
        /// <summary>
        /// 获取 mac地址
        /// </summary>
        /// <returns></returns>
        string GetMacAddress();

        string GetExeVersion();

        string GetOSName();

        /// <summary>
        /// 公司私有标识
        /// </summary>
        /// <returns></returns>
        string GetOsid();
    }
}
