/*
 * B2BPlatformDetect registers the B2B platform services (crypto, hardware info, day-live info,
 * trade program) of the running OS where the login and trade code reach them.
 */
using System;
using Avalonia;
using DrabeTia.B2BApp.B2BCore.Linux;
using DrabeTia.B2BApp.B2BCore.Win;

namespace DrabeTia.B2BApp.B2BCore
{
    static class B2BAppBuilderExtensions
    {
        public static AppBuilder B2BPlatformDetect(this AppBuilder builder)
        {
            if (OperatingSystem.IsWindows())
            {
                WinPlatformManager.Initialize();
            }
            else if (OperatingSystem.IsLinux())
            {
                X11PlatformManager.Initialize();
            }
            return builder;
        }
    }
}
