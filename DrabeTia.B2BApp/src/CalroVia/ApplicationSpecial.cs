/*
 * Starts this brand's desktop app. It refuses a second running copy by making a failure message
 * the only window. Otherwise it opens this namespace's LoginWindow, whose view model adds the
 * announcement page, and on pre-release builds it also shows a warning dialog over that window.
 */
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;

using DrabeTia.B2BApp.B2BBase;

namespace DrabeTia.B2BApp.CalroVia
{
    internal class ApplicationSpecial : App
    {
        /// <summary>
        /// Built with nameof, so renaming ProductSpecial keeps this full type name in step.
        /// </summary>
        public override string ProductTypeName { get; protected set; } = $"DrabeTia.B2BApp.CalroVia.{nameof(ProductSpecial)}";

        public ApplicationSpecial() : base() { }

        public override void OnFrameworkInitializationCompleted()
        {
            if (base.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            {
                // With this mode, closing the last open window ends the app, so dismissing the
                // failure message exits.
                desktop.ShutdownMode = ShutdownMode.OnLastWindowClose;
                if (CheckedIsRunning())
                {
                    LoginMessageWindow startFailedWindow = new LoginMessageWindow(false);
                    startFailedWindow.UpdateMessage("启动失败，已经有一个程序正在运行！");
                    desktop.MainWindow = startFailedWindow;
                }
                else
                {
                    desktop.MainWindow = new LoginWindow();
                    if (IsPreRelease)
                    {
                        LoginMessageWindow logincheckwindow = new LoginMessageWindow(false);
                        logincheckwindow.UpdateMessage("本程序为测试版本,请不要发布使用");
                        // ShowDialog's task is not awaited, so startup goes on to the base call
                        // without waiting for the warning to close.
                        desktop.MainWindow.Show(); // Avalonia 11 shows a dialog only over a visible owner
                        logincheckwindow.ShowDialog(desktop.MainWindow);
                    }
                }
            }
            base.OnFrameworkInitializationCompleted();
        }

        protected override B2BProduct GetSpecialProduct()
        {
            return new ProductSpecial();
        }
    }
}
