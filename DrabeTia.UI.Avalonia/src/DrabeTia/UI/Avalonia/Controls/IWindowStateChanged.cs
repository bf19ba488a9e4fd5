/*
 * A default interface method hides the view and stops its data refresh on minimize, and reverses
 * both for every other window state.
 */
using Avalonia.Controls;

namespace DrabeTia.UI.Avalonia.Controls;

public interface IWindowStateChanged:IActivatable, IControlIsVisilbe
{
    public void HandleWindowStateChanged(WindowState mainWindowState)
    {
        if (mainWindowState == WindowState.Minimized)
        {
            ControlIsVisible = false;
            StopRefreshData();
        }
        else
        {
            ControlIsVisible = true;
            StartRefreshData();
        }
    }
}
