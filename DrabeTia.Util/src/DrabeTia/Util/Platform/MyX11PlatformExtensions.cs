/*
 * Installs X11Formulas and X11Field into the shared static fields of
 * MyAppBuilderDesktopExtensions, then returns the same builder so calls can be chained.
 */
using Avalonia;
using DrabeTia.Util.Platform;
using Avalonia.Controls;
using Avalonia.Platform;


namespace DrabeTia.Util.Platform
{
    public static class MyX11PlatformExtensions
    {
        public static AppBuilder UseX11(this AppBuilder builder)
        {
            MyAppBuilderDesktopExtensions.PlatfromFormulas = new X11Formulas();

            MyAppBuilderDesktopExtensions.PlatfromFiled = new X11Field();

            return builder;
        }
        
    }
}
