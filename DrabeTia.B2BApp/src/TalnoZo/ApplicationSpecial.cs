/*
 * Starts the TalnoZo edition in a desktop lifetime. If another copy is running, it shows a
 * refusal message; otherwise it shows the login window, plus a modal test-build warning on
 * pre-release builds. Product settings reach the App base through GetSpecialProduct.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using DrabeTia.B2BApp.B2BCore;
using DrabeTia.B2BApp.B2BBase;


namespace DrabeTia.B2BApp.TalnoZo
{
    class ApplicationSpecial: App
    {
        
        public override void OnFrameworkInitializationCompleted()
        {
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop) {
                // The process ends when the last open window closes, so closing the refusal
                // message quits the program.
                desktop.ShutdownMode = Avalonia.Controls.ShutdownMode.OnLastWindowClose;
                if (this.CheckedIsRunning())
                {
                    var winMessage = new LoginMessageWindow(false);
                
                    winMessage.UpdateMessage("启动失败，已经有一个程序正在运行！");
                    desktop.MainWindow = winMessage;
                }

                else
                {
                    desktop.MainWindow = new LoginWindow ();
                    // MainWindow is assigned first so the warning dialog has an owner and stays
                    // modal over the login window.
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
        public override string ProductTypeName { get; protected set; } = "DrabeTia.B2BApp.TalnoZo.ProductSpecial";

        protected override B2BProduct GetSpecialProduct()
        {
            return new ProductSpecial();
        }
    }
}
