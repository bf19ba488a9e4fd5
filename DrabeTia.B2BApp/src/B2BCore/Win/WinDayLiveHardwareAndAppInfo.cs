/*
 * Supplies the live-broadcast module with Windows details: the MAC address joined with dashes, the
 * executable version, the product's QSID, and the fixed OS name "win".
 */
using Avalonia;
using DrabeTia.B2B.Modules.DayLive;
using DrabeTia.Util;

namespace DrabeTia.B2BApp.B2BCore.Win
{
    internal class WinDayLiveHardwareAndAppInfo : IHardwareAndAppInfo
    {
        public string GetMacAddress()
        {
            return HardInfoUtility.GetMacAddress("-");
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
            return "win";
        }
    }
}
