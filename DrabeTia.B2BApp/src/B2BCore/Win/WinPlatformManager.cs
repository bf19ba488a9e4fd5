/*
 * Sets the Windows crypto, hardware-info and trade-launcher implementations where the login and
 * trade code reach them, and creates the day-live record over the Windows device/app info. It must
 * run before anything uses them.
 */
using DrabeTia.B2B.Common;
using DrabeTia.B2B.Modules.DayLive;

namespace DrabeTia.B2BApp.B2BCore.Win
{
    static class WinPlatformManager
    {
        public static void Initialize()
        {
            HcryptEncryptSocket.Hcrypt = new WinHcryptApi();
            HardInfoUtility.HardInfo = new WinHardInfoApi();
            DayLive.DayLiveRecord = new DayLiveRecord(new WinDayLiveHardwareAndAppInfo(), OperatingSystemType.Windows);
            FlutterTradeService.TradeCommand = new WinTradeCommandB2B();
        }
    }
}
