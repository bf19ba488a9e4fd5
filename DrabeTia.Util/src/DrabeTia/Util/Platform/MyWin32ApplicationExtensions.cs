/*
 * Installs Win32Formulas and WinField into the shared static fields of
 * MyAppBuilderDesktopExtensions, then returns the same builder so calls can be chained.
 */
using Avalonia;
using DrabeTia.Util.Platform;
using Avalonia.Controls;
using Avalonia.Platform;

namespace DrabeTia.Util.Platform
{
    public static class MyWin32ApplicationExtensions
    {
        public static AppBuilder UseWin32(this AppBuilder builder)
        {

            MyAppBuilderDesktopExtensions.PlatfromFormulas = new Win32Formulas();

            MyAppBuilderDesktopExtensions.PlatfromFiled = new WinField();

            return builder;
        }
    }
}
