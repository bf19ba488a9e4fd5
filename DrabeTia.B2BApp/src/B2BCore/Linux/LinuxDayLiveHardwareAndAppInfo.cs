/*
 * Answers device and app queries on Linux by delegating. The MAC address comes from the IHardInfo
 * the platform manager sets, the version from ApplicationHelpers, the id from B2BProduct, and the OS name from
 * distribution detection.
 */
using DrabeTia.B2B.Modules.DayLive;
using DrabeTia.Util;

namespace DrabeTia.B2BApp.B2BCore.Linux
{
    class LinuxDayLiveHardwareAndAppInfo : IHardwareAndAppInfo
    {
        public string GetMacAddress()
        {
            // HardInfo is null until X11PlatformManager.Initialize has run, and this line would then
            // throw.
            return HardInfoUtility.HardInfo.GetHardwareInfo().MACAddress;
        }
        public string GetExeVersion()
        {
            return ApplicationHelpers.GetExeVersion();
        }
        public string GetOsid()
        {
            return B2BProduct.Current.QSID;
        }
        public string GetOSName()
        {
            // Returns the enum name, for example Uos, Kylin or LinuxOthers, and each call runs a
            // shell command.
            return LinuxOperatingSystemUtility.GetCurrentPlatform().ToString();
        }
    }
}
