/*
 * Answers device and app queries on Linux by delegating. The MAC address comes from the registered
 * IHardInfo, the version from ApplicationHelpers, the id from B2BProduct, and the OS name from
 * distribution detection.
 */
using DrabeTia.B2B.Modules.DayLive;
using DrabeTia.Util;
using Avalonia;

namespace DrabeTia.B2BApp.B2BCore.Linux
{
    class LinuxDayLiveHardwareAndAppInfo : IHardwareAndAppInfo
    {
        public string GetMacAddress()
        {
            // GetService returns null when IHardInfo is not bound, and this line would then throw,
            // so X11PlatformManager.Initialize must have run first.
            return AvaloniaLocator.Current.GetService<IHardInfo>().GetHardwareInfo().MACAddress;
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
