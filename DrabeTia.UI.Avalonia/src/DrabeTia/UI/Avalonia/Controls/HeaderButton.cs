/*
 * Title-bar button whose style key is fixed to HeaderButton, so it and any subclass match
 * HeaderButton selectors and not plain Button ones.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Styling;
using Avalonia;
using System;

namespace DrabeTia.UI.Avalonia.Controls
{
    /// <summary>
    /// 标题栏使用的button
    /// </summary>
    public class HeaderButton : Button, IStyleable
    {
        Type IStyleable.StyleKey => typeof(HeaderButton);
    }
}
