/*
 * Registers the Windows crypto, hardware-info, device/app-info and trade-launcher implementations
 * as singletons in Avalonia's locator. It must run before anything resolves these interfaces
 * through AvaloniaLocator.Current.
 */
using Avalonia;
using DrabeTia.B2B.Modules.DayLive;

namespace DrabeTia.B2BApp.B2BCore.Win
{
    static class WinPlatformManager
    {
        public static void Initialize()
        {
            AvaloniaLocator.CurrentMutable.Bind<IHcrypt>()
                .ToSingleton<WinHcryptApi>()
                .Bind<IHardInfo>()
                .ToSingleton<WinHardInfoApi>()
                .Bind<IHardwareAndAppInfo>()
                .ToSingleton<WinDayLiveHardwareAndAppInfo>()
                .Bind<ITradeB2BCommand>()
                .ToSingleton<WinTradeCommandB2B>();
        }
    }
}
