/*
 * Starts the Jalsavan edition, which Program creates when the configured key is "Jalsavan". It
 * refuses with a message window when another copy runs; otherwise it opens the login window, with
 * a modal test-build warning on pre-release builds. GetSpecialProduct hands the App base this
 * edition's product.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using DrabeTia.B2BApp.B2BBase;
using DrabeTia.B2BApp.B2BCore;


namespace DrabeTia.B2BApp.Jalsavan
{
    class ApplicationSpecial: App
    {
        public override void OnFrameworkInitializationCompleted()
        {
         if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop) {
                
                // Under OnLastWindowClose, the application exits once its last window is closed.
                desktop.ShutdownMode = Avalonia.Controls.ShutdownMode.OnLastWindowClose;
                
                if (this.CheckedIsRunning())
                {
                    var winMessage = new LoginMessageWindow(false);
                
                    winMessage.UpdateMessage("启动失败，已经有一个程序正在运行！");
                    desktop.MainWindow = winMessage;
                }

                else
                {
                    // Set before the pre-release check so the warning dialog has MainWindow as its
                    // owner.
                    desktop.MainWindow = new LoginWindow();
                    if (IsPreRelease)
                    {
                        var winMessage = new LoginMessageWindow(false);
                
                        winMessage.UpdateMessage("本程序为测试版本,请不要发布使用");
                        desktop.MainWindow.Show(); // Avalonia 11 shows a dialog only over a visible owner
                        winMessage.ShowDialog(desktop.MainWindow);
                    }
                 
                }

            }
            // Runs only after MainWindow has been chosen in every branch.
            base.OnFrameworkInitializationCompleted();
        }
        public override string ProductTypeName { get; protected set; } = "DrabeTia.B2BApp.Jalsavan.ProductSpecial";

        /// <summary>
        /// Returns a new ProductSpecial on each call.
        /// </summary>
        protected override B2BProduct GetSpecialProduct()
        {
            return new ProductSpecial();
        }
    }
}
