/*
 * Marks a window as an edition's login window, so the login view model can find it among the
 * desktop lifetime's windows and tell it from the main window.
 */
namespace DrabeTia.B2BApp
{
    public interface ILoginWindowView
    {
    }
}
