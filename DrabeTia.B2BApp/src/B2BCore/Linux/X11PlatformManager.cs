/*
 * Sets the Linux crypto, hardware-info and trade-launcher implementations where the login and trade
 * code reach them, and creates the day-live record over the Linux device/app info. It must run
 * before any of them is used, for example by LinuxDayLiveHardwareAndAppInfo.
 */
using DrabeTia.B2B.Common;
using DrabeTia.B2B.Modules.DayLive;

namespace DrabeTia.B2BApp.B2BCore.Linux
{
    static class X11PlatformManager
    {
        public static void Initialize()
        {
            HcryptEncryptSocket.Hcrypt = new X11HcryptApi();
            HardInfoUtility.HardInfo = new X11HardInfoApi();
            DayLive.DayLiveRecord = new DayLiveRecord(new LinuxDayLiveHardwareAndAppInfo(), OperatingSystemType.Linux);
            FlutterTradeService.TradeCommand = new X11TradeCommandB2B();
        }
    }
}
