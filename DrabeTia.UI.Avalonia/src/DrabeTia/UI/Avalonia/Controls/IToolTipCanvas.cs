/*
 * Contract for a container that shows and hides hover tips, with a lookup for the nearest such
 * container.
 */
using Avalonia.Controls;
using DrabeTia.UI.Avalonia.Controls;
using Splat;

namespace DrabeTia.UI.Avalonia.Controls;

/// <summary>
/// 显示tip的画布应该支持此接口
/// </summary>
public interface IToolTipCanvas
{
    void ShowTip(string text);
    void HideTip();

    /// <summary>
    /// 递归向上寻找滑动到的控件，以寻找目标画布
    /// </summary>
    public static IToolTipCanvas GetCanvas(Control control)
    {
        // Checks the control itself first; a null parent ends the walk and returns null.
        if (control is IToolTipCanvas || control == null)
            return control as IToolTipCanvas;
        else
            return GetCanvas(control.Parent as Control);

    }
}
