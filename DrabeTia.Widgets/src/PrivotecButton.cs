/*
 * The terminal's plain text button (the history-trend window's 指标 and jump buttons): a Button
 * drawn with the Button theme.
 */
using System;
using Avalonia.Controls;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class PrivotecButton : Button
    {
        protected override Type StyleKeyOverride => typeof(Button);
    }
}
