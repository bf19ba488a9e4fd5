/*
 * Starts the MelleTor edition, which Program also uses when the config names no product type. It
 * shows a refusal message when another copy runs; otherwise it shows the login window and, on
 * pre-release builds, a modal test-build warning.
 */
using Avalonia;

using Avalonia.Controls.ApplicationLifetimes;

using DrabeTia.B2BApp.B2BBase;
using DrabeTia.B2BApp.B2BCore;

namespace DrabeTia.B2BApp.MelleTor
{
    class ApplicationSpecial: App
    {

        public override void OnFrameworkInitializationCompleted()
        {
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop) {
                // Under OnLastWindowClose, closing the last remaining window ends the process.
                desktop.ShutdownMode = Avalonia.Controls.ShutdownMode.OnLastWindowClose;
                if (this.CheckedIsRunning())
                {
                    var winMessage = new LoginMessageWindow(false);
                
                    winMessage.UpdateMessage("启动失败，已经有一个程序正在运行！");
                    desktop.MainWindow = winMessage;
                }

                else
                {
                    // MainWindow must be set before the warning below, because ShowDialog uses it
                    // as the dialog owner.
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
            
            // Runs after MainWindow has been chosen in every branch.
            base.OnFrameworkInitializationCompleted();
        }
        public override string ProductTypeName { get; protected set; } = "DrabeTia.B2BApp.MelleTor.ProductSpecial";

        protected override B2BProduct GetSpecialProduct()
        {
            return new ProductSpecial();
        }
    }
}
