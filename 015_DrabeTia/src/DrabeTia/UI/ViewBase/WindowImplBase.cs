/*
 * Base window of the terminal's dialogs and tool windows; drawn with the Window theme.
 */
using System;
using Avalonia.Controls;

namespace DrabeTia.UI.ViewBase
{
    public class WindowImplBase : Window
    {
        protected override Type StyleKeyOverride => typeof(Window);
    }
}
