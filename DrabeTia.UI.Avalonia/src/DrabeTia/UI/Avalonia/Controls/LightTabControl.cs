/*
 * A TabControl that takes the plain TabControl styling but ignores key presses.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Styling;
using DrabeTia.Util;

namespace DrabeTia.UI.Avalonia.Controls;

public class LightTabControl : TabControl, IStyleable
{
    /// <summary>
    /// Returning TabControl as the style key makes TabControl's theme and styles apply to this
    /// subclass.
    /// </summary>
    Type IStyleable.StyleKey => typeof(TabControl);

    protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
    {
        base.OnDetachedFromVisualTree(e);
        SelectionChanged -= LightTabControl_SelectionChanged;
    }

    private void LightTabControl_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        e.Handled = true;
    }

    /// <summary>
    /// Leaving out the base call drops TabControl's default keyboard handling.
    /// </summary>
    protected override void OnKeyDown(KeyEventArgs e)
    {
    }
}
