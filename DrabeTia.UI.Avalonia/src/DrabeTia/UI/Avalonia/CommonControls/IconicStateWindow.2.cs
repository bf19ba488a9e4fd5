/*
 * Once the window has opened, it maximizes itself when running on Linux; on other platforms it
 * keeps whatever state it opened with.
 */
using System;
using System.Runtime.InteropServices;
using Avalonia.Controls;

namespace DrabeTia.UI.Avalonia.CommonControls
{
    public class IconicStateWindow : Window
    {
        protected override void OnOpened(EventArgs e)
        {
            // The base handler runs first, so the Opened event is raised before the state changes.
            base.OnOpened(e);
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                WindowState = WindowState.Maximized;
            }
        }
    }
}
