/*
 * Starts the JalviRen edition. It refuses with a message window when CheckedIsRunning reports
 * another copy; otherwise it opens the login window, then adds a modal test-build warning when
 * IsPreRelease is set. GetSpecialProduct supplies this edition's product settings to the App base.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using DrabeTia.B2BApp.B2BCore;
using DrabeTia.B2BApp.B2BBase;



namespace DrabeTia.B2BApp.JalviRen
{
    class ApplicationSpecial: App
    {
        
        public override void OnFrameworkInitializationCompleted()
        {
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop) {
                // With OnLastWindowClose, closing the only window, whether the refusal or the
                // login window, ends the application.
                desktop.ShutdownMode = Avalonia.Controls.ShutdownMode.OnLastWindowClose;
                if (this.CheckedIsRunning())
                {
                    var winMessage = new LoginMessageWindow(false);
                
                    winMessage.UpdateMessage("启动失败，已经有一个程序正在运行！");
                    desktop.MainWindow = winMessage;
                }

                else
                {
                    desktop.MainWindow = new LoginWindow();
               
                    // The login window is already MainWindow here, so ShowDialog has an owner and
                    // blocks input to it until dismissed.
                    if (IsPreRelease)
                    {
                        var winMessage = new LoginMessageWindow(false);
                
                        winMessage.UpdateMessage("本程序为测试版本,请不要发布使用");
                        desktop.MainWindow.Show(); // Avalonia 11 shows a dialog only over a visible owner
                        winMessage.ShowDialog(desktop.MainWindow);
                    }
               
                }
            }
          
            // Runs after MainWindow is chosen in every branch.
            base.OnFrameworkInitializationCompleted();
        }
        public override string ProductTypeName { get; protected set; } = "DrabeTia.B2BApp.JalviRen.ProductSpecial";

        protected override B2BProduct GetSpecialProduct()
        {
            return new ProductSpecial();
        }
    }
}
