/*
 * A Window that maximises itself after opening on Linux and otherwise behaves like a plain Window.
 * The base OnOpened runs first, so the normal open handling completes before the state changes.
 */
using System;
using Avalonia.Controls;
using Avalonia.Platform;
using Avalonia.Threading;
using System.Runtime;
using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using Avalonia.Input;
using Avalonia.Media.Imaging;

namespace DrabeTia.UI.Avalonia.CommonControls
{
    public class IconicStateWindow : Window
    {
        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);

            //暂时没有获取插件的方式
            if (RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux))
            {
                this.WindowState = WindowState.Maximized;
            }
        }

    }
}
