/*
 * Registers the Linux crypto, hardware-info, device/app-info and trade-launcher implementations as
 * singletons in Avalonia's locator. It must run before any of them is resolved, for example by
 * LinuxDayLiveHardwareAndAppInfo.
 */
using Avalonia;
using Privotec.Core.Protocols;
using DrabeTia.B2B.Modules.DayLive;

namespace DrabeTia.B2BApp.B2BCore.Linux
{
    static class X11PlatformManager
    {
        public static void Initialize()
        {
            AvaloniaLocator.CurrentMutable.Bind<IHcrypt>()
                .ToSingleton<X11HcryptApi>()
                .Bind<IHardInfo>()
                .ToSingleton<X11HardInfoApi>()
                .Bind<IHardwareAndAppInfo>()
                .ToSingleton<LinuxDayLiveHardwareAndAppInfo>()
                .Bind<ITradeB2BCommand>()
                .ToSingleton<X11TradeCommandB2B>();
        }
    }
}
