/*
 * Base window of the terminal's dialogs and tool windows; drawn with the Window theme. Unless a
 * subclass turns InitScaling off in its constructor, the window's render scaling is set from the
 * platform's computed DPI scale when it opens (PlatformExtensions.InitScaling).
 */
using System;
using Avalonia.Controls;
using DrabeTia.Util;

namespace DrabeTia.UI.ViewBase
{
    public class WindowImplBase : Window
    {
        protected override Type StyleKeyOverride => typeof(Window);

        public bool InitScaling { get; set; } = true;

        protected override void OnOpened(EventArgs e)
        {
            if (InitScaling)
                PlatformExtensions.InitScaling(this);
            base.OnOpened(e);
        }
    }
}
