/*
 * Installs OsxFormulas and OsxField into the shared static fields of
 * MyAppBuilderDesktopExtensions, then returns the same builder so calls can be chained.
 */
using Avalonia;
using DrabeTia.Util.Platform;
using Avalonia.Controls;
using Avalonia.Platform;

namespace DrabeTia.Util.Platform
{
    public static class MyOsxPlatformExtensions
    {
        public static AppBuilder UseOSX(this AppBuilder builder)
        {
            MyAppBuilderDesktopExtensions.PlatfromFormulas = new OsxFormulas();

            MyAppBuilderDesktopExtensions.PlatfromFiled = new OsxField();

            return builder;
        }
    }
}
