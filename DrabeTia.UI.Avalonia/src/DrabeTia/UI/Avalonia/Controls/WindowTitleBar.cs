/*
 * Code-behind for a custom title bar that drives its host window. The three button handlers cast
 * the visual root to a Window and then minimize it, toggle it between maximized and normal, or
 * close it. A background task waits until the control sits in a window, then keeps the maximize
 * icon and the window margin in step with the window state. SetContent and SetButtonIconVisable
 * let the owner fill the title area and hide buttons.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Styling;
using Privotec.Util;
using System.Threading.Tasks;

namespace DrabeTia.UI.Avalonia.Controls;
public partial class WindowTitleBar : UserControl
{
    public WindowTitleBar()
    {
        InitializeComponent();
        windowIcon.Source = global::Avalonia.Application.Current.GetBitmap();

        // Not awaited, so the constructor returns at once while the task keeps polling until the
        // bar is attached to a window.
        SubscribeToWindowState();
    }


    private void MinimizeWindow(object sender, global::Avalonia.Interactivity.RoutedEventArgs e)
    {
        var window = (Window)VisualRoot;
        window.WindowState = WindowState.Minimized;
    }

    private void MaximizeWindow(object sender, global::Avalonia.Interactivity.RoutedEventArgs e)
    {
        var window = (Window)VisualRoot;
        // Any state other than Normal, including Minimized, goes back to Normal.
        if (window.WindowState == WindowState.Normal)
        {
            window.WindowState = WindowState.Maximized;
        }
        else
        {
            window.WindowState = WindowState.Normal;
        }
    }

    private void CloseWindow(object sender, global::Avalonia.Interactivity.RoutedEventArgs e)
    {
        var window = (Window)VisualRoot;
        window.Close();
    }

    private async Task SubscribeToWindowState()
    {
        var hostWindow = (Window)VisualRoot;

        // VisualRoot stays null until the control is attached to a visual tree, so it is checked
        // again every 50 ms.
        while (hostWindow == null)
        {
            hostWindow = (Window)VisualRoot;
            await Task.Delay(50);
        }

        hostWindow.GetObservable(Window.WindowStateProperty).Subscribe(s =>
        {
            if (s != WindowState.Maximized)
            {
                maximizeIcon[!PrivotecIcon.IconGeometryProperty] = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("DrawingGroup.MaxBtn");
                hostWindow.Margin = new Thickness(0, 0, 0, 0);
            }

            if (s == WindowState.Maximized)
            {
                maximizeIcon[!PrivotecIcon.IconGeometryProperty] = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("DrawingGroup.RestoreBtn");
                hostWindow.Margin = new Thickness(7);
            }
        });


    }

    public void SetContent(object obj)
    {
        titleLab.Content = obj;
    }

    public void SetButtonIconVisable(bool minimizeIconVisable, bool maximizeIconVisable)
    {
        minimizeIcon.IsVisible = minimizeIconVisable;
        maximizeIcon.IsVisible = maximizeIconVisable;
    }
}
