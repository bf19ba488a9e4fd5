/*
 * Replaces a window's platform scaling with Formulas.GetDpiScale by writing, through reflection,
 * each private field named by the registered ICurrentOSFiled on the window's PlatformImpl. Nothing
 * is done on macOS, when no field model is registered, or when the window is null.
 */
using System.Reflection;
using System.Runtime.InteropServices;
using Avalonia.Controls;
using Avalonia.Platform;
using DrabeTia.Util.Platform;
using Privotec.Core.Protocols;

namespace DrabeTia.Util;

public static class PlatformExtensions
{
    /// <summary>
    /// 初始话window缩放比例
    /// </summary>
    public static void InitScaling(this Window window)
    {
        //暂时给MAC放行
        if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return;

        var filedModal = MyAppBuilderDesktopExtensions.PlatfromFiled;
        if (filedModal == null || window == null)
            return;
        
        Logger.Info($"{window.GetType().Name} OldRenderScaling: {window.RenderScaling}");
        foreach (var fieldName in filedModal.CurrentOSScalingFields)
        {
            //用计算出的缩放比例覆盖原来的缩放比例
            var oldScalingField = filedModal.CurrntOSType?
                .GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic);
            // A null type or a missing field simply skips the write. RenderScaling is logged
            // before and after the loop to show the effect.
            oldScalingField?.SetValue(window.PlatformImpl, Formulas.GetDpiScale());
        }
        Logger.Info($"{window.GetType().Name} NewRenderScaling: {window.RenderScaling}");
    }
}
