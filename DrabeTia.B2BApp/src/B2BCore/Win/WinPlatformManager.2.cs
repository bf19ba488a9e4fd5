/*
 * Binds the Windows implementations of IHcrypt, IHardInfo and ITradeB2BCommand as singletons in
 * Avalonia's locator, so every later lookup shares one instance.
 */
using Avalonia;

namespace DrabeTia.B2BApp.B2BCore.Win
{
    static class WinPlatformManager
    {
        public static void Initialize()
        {
            AvaloniaLocator.CurrentMutable.Bind<IHcrypt>().ToSingleton<WinHcryptApi>();
            AvaloniaLocator.CurrentMutable.Bind<IHardInfo>().ToSingleton<WinHardInfoApi>();
            AvaloniaLocator.CurrentMutable.Bind<ITradeB2BCommand>().ToSingleton<WinTradeCommandB2B>();
        }
    }
}
