/*
 * Starts the NorviLix edition. It shows a refusal message when CheckedIsRunning finds another copy;
 * otherwise it shows the login window with an optional modal test-build warning. GetSpecialProduct
 * gives the App base this edition's ProductSpecial.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using DrabeTia.B2BApp.B2BBase;
using DrabeTia.B2BApp.B2BCore;


namespace DrabeTia.B2BApp.NorviLix
{
    class ApplicationSpecial: App
    {
        
        public override void OnFrameworkInitializationCompleted()
        {
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop) {
                // OnLastWindowClose ties the process lifetime to the open windows: closing the
                // last one shuts the application down.
                desktop.ShutdownMode = Avalonia.Controls.ShutdownMode.OnLastWindowClose;
                if (this.CheckedIsRunning())
                {
                    var winMessage = new LoginMessageWindow(false);
                
                    winMessage.UpdateMessage("启动失败，已经有一个程序正在运行！");
                    desktop.MainWindow = winMessage;
                }

                else
                {
                    // Set before the warning so the dialog's owner exists; reversing these steps
                    // would leave ShowDialog without a main window.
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
          
            base.OnFrameworkInitializationCompleted();
        }
        /// <summary>
        /// Full name of the ProductSpecial class defined in this edition's namespace.
        /// </summary>
        public override string ProductTypeName { get; protected set; } = "DrabeTia.B2BApp.NorviLix.ProductSpecial";

        protected override B2BProduct GetSpecialProduct()
        {
            return new ProductSpecial();
        }
    }
}
