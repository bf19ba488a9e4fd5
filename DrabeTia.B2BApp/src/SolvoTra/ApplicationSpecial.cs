/*
 * Starts the desktop app for this broker build. Once the framework is ready, it either shows a
 * refusal message because another instance is running, or opens the login window, with a warning
 * dialog on top of it in pre-release builds. It also tells the shared base app which product class
 * to use, both by full type name and through a factory method.
 */
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using DrabeTia.B2BApp.B2BBase;
using DrabeTia.B2BApp.B2BCore;

namespace DrabeTia.B2BApp.SolvoTra
{
    internal class ApplicationSpecial : App
    {
        public override string ProductTypeName { get; protected set; } = typeof(ProductSpecial).FullName;

        public override void OnFrameworkInitializationCompleted()
        {
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            {
                // With OnLastWindowClose, closing the only open window ends the process, so
                // dismissing the message window in the already-running branch exits the app.
                desktop.ShutdownMode = ShutdownMode.OnLastWindowClose;
                if (CheckedIsRunning())
                {
                    LoginMessageWindow win = new LoginMessageWindow(false);
                    win.UpdateMessage("启动失败，已经有一个程序正在运行！");
                    desktop.MainWindow = win;
                }
                else
                {
                    // The login window is set as the main window first so that the pre-release
                    // dialog below has an owner to be modal to.
                    desktop.MainWindow = new LoginWindow();

                    if (IsPreRelease)
                    {
                        var win = new LoginMessageWindow(false);
                        win.UpdateMessage("本程序为测试版本,请不要发布使用");
                        desktop.MainWindow.Show(); // Avalonia 11 shows a dialog only over a visible owner
                        win.ShowDialog(desktop.MainWindow);
                    }
                }
            }

            // The base implementation runs after the main window has been chosen, in both
            // branches.
            base.OnFrameworkInitializationCompleted();
        }

        protected override B2BProduct GetSpecialProduct()
        {
            return new ProductSpecial();
        }
    }
}
