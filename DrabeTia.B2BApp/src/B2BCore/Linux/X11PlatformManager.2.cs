/*
 * Binds the X11 implementations of IHcrypt, IHardInfo and ITradeB2BCommand in Avalonia's locator
 * as singletons, so each later lookup returns one shared instance.
 */
using Avalonia;

namespace DrabeTia.B2BApp.B2BCore.Linux
{
    static class X11PlatformManager
    {
        public static void Initialize()
        {
            AvaloniaLocator.CurrentMutable.Bind<IHcrypt>().ToSingleton<X11HcryptApi>();
            AvaloniaLocator.CurrentMutable.Bind<IHardInfo>().ToSingleton<X11HardInfoApi>();
            AvaloniaLocator.CurrentMutable.Bind<ITradeB2BCommand>().ToSingleton<X11TradeCommandB2B>();
        }
    }
}
