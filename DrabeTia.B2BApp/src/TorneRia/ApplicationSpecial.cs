/*
 * Starts the TorneRia edition. It shows a refusal message if another copy is running; otherwise it
 * opens the login window and, for pre-release builds, a modal test-build warning over it. Product
 * data for the App base comes from GetSpecialProduct.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using DrabeTia.B2BApp.B2BCore;
using DrabeTia.B2BApp.B2BBase;


namespace DrabeTia.B2BApp.TorneRia
{
    class ApplicationSpecial: App
    {
        public override void OnFrameworkInitializationCompleted()
        {
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop) {
                // With OnLastWindowClose, closing the last window, including the refusal window,
                // ends the process.
                desktop.ShutdownMode = ShutdownMode.OnLastWindowClose;
                if (this.CheckedIsRunning())
                {
                    var winMessage = new LoginMessageWindow(false);
                
                    winMessage.UpdateMessage("启动失败，已经有一个程序正在运行！");
                    desktop.MainWindow = winMessage;
                }

                else
                {
                    // The login window becomes MainWindow before the warning, so the warning has
                    // an owner to be modal over.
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
            // Called after MainWindow has been decided on every path.
            base.OnFrameworkInitializationCompleted();
       }
        public override string ProductTypeName { get; protected set; } = "DrabeTia.B2BApp.TorneRia.ProductSpecial";

        protected override B2BProduct GetSpecialProduct()
        {
            return new ProductSpecial();
        }
    }
}
