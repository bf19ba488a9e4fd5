/*
 * Decides what the desktop app opens at startup. If another process is running from the same
 * executable path, a message window becomes the main window. Otherwise the login window opens,
 * with a modal notice over it when IsPreRelease is true. GetSpecialProduct gives the base App a
 * ProductSpecial, the type that ProductTypeName also names.
 */
using DrabeTia.B2BApp.B2BCore;
using System;
using System.Diagnostics;
using Avalonia;

namespace DrabeTia.B2BApp.NormeVik
{
    class ApplicationSpecial:App
    {
        public override string ProductTypeName { get; protected set; } = "DrabeTia.B2BApp.NormeVik.ProductSpecial";

        public override void OnFrameworkInitializationCompleted()
        {
            if (ApplicationLifetime is Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime desktop)
            {
                // Closing the last window ends the app, so a duplicate instance exits once its
                // message window is closed.
                desktop.ShutdownMode = Avalonia.Controls.ShutdownMode.OnLastWindowClose;
                if (CheckedIsRunning() == true)
                {
                    B2BBase.LoginMessageWindow runningMessageWindow = new B2BBase.LoginMessageWindow(false);
                    runningMessageWindow.UpdateMessage("启动失败，已经有一个程序正在运行！");
                    desktop.MainWindow = runningMessageWindow;
                }
                else
                {
                    desktop.MainWindow = new LoginWindow();
                    if (IsPreRelease == true)
                    {
                        B2BBase.LoginMessageWindow preReleaseMessageWindow = new B2BBase.LoginMessageWindow(false);
                        preReleaseMessageWindow.UpdateMessage("本程序为测试版本,请不要发布使用");
                        // Owned by the login window and not awaited, so initialization continues
                        // to the base call.
                        preReleaseMessageWindow.ShowDialog(desktop.MainWindow);
                    }
                    
                }
            }

            base.OnFrameworkInitializationCompleted();
        }

        protected override B2BProduct GetSpecialProduct()
        {
            return new ProductSpecial();
        }
        private bool CheckedIsRunning()
        {
            Process me = Process.GetCurrentProcess();
            string atPath = me.MainModule.FileName;

            // The name lookup includes this process; the Id check and the full-path comparison
            // narrow it to another copy of the same executable.
            foreach (Process process in Process.GetProcessesByName(me.ProcessName))
            {
                string processpath;
                try
                {
                    processpath = process.MainModule.FileName;
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    // Processes whose module path can't be read are ignored rather than treated as
                    // duplicates.
                    continue;
                }
                if (me.Id != process.Id && atPath.Equals(processpath))
                {
                    return true;
                }
            }

            return false;

        }
    }
}
