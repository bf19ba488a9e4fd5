/*
 * Chooses the platform routines at startup. UseMyPlatformDetect checks the running OS and calls
 * the matching loader, and that loader's extension fills the two static fields below. On any other
 * OS the fields stay null.
 */
using Avalonia;
using System;
using DrabeTia.Util.Platform;
using Avalonia.Controls;

namespace DrabeTia.Util.Platform;

/// <summary>
/// Desktop specific extensions for AppBuilder.
/// </summary>
public static class MyAppBuilderDesktopExtensions
{
    /// <summary>
    /// These fields are shared by the whole process and stay null until UseMyPlatformDetect has run
    /// on a supported OS.
    /// </summary>
    public static IFormulas PlatfromFormulas;
    public static ICurrentOSFiled PlatfromFiled;

    public static AppBuilder UseMyPlatformDetect(this AppBuilder builder)
    {
        if (OperatingSystem.IsWindows())
        {
            LoadWin32(builder);
        }
        else if (OperatingSystem.IsMacOS())
        {
            LoadOSX(builder);
        }
        else if (OperatingSystem.IsLinux())
            LoadX11(builder);


        return builder;
    }

    private static void LoadOSX(AppBuilder builder)
    {
        builder.UseOSX();
    }

    private static void LoadWin32(AppBuilder builder) => builder.UseWin32();

    private static void LoadX11(AppBuilder builder)
    {
        builder.UseX11();
    }
}
