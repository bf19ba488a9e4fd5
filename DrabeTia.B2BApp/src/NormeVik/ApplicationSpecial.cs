/*
 * Starts the NormeVik edition. In a desktop lifetime it shows a refusal window when another copy
 * is running; otherwise it shows the login window plus a modal test-build notice if IsPreRelease
 * is true. It supplies NormeVik product data through GetSpecialProduct.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using DrabeTia.B2BApp.B2BCore;
using DrabeTia.B2BApp.B2BBase;


namespace DrabeTia.B2BApp.NormeVik
{
    class ApplicationSpecial: App
    {
        public override void OnFrameworkInitializationCompleted()
        {
           if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop) {
                // Closing the last window shuts the app down, so the refusal window alone keeps
                // the process alive until dismissed.
                desktop.ShutdownMode = Avalonia.Controls.ShutdownMode.OnLastWindowClose;
                if (this.CheckedIsRunning())
                {
                    var winMessage = new LoginMessageWindow(false);
                
                    winMessage.UpdateMessage("启动失败，已经有一个程序正在运行！");
                    desktop.MainWindow = winMessage;
                }                

                else
                {
                    // Assigned before the notice, so ShowDialog has an owner window.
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
        public override string ProductTypeName { get; protected set; } = "DrabeTia.B2BApp.NormeVik.ProductSpecial";

        /// <summary>
        /// Creates a new ProductSpecial on every call.
        /// </summary>
        protected override B2BProduct GetSpecialProduct()
        {
            return new ProductSpecial();
        }
    }
}
