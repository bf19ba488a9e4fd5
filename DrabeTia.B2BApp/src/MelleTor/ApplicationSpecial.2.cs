/*
 * Picks the startup window for this product's desktop app once Avalonia has finished initializing.
 * If another process running from the same executable path already exists, the main window is a
 * message window reporting that launch failed; otherwise it is the login window. On a pre-release
 * build, a test-version notice is also shown over the login window. The class also gives the base
 * App a ProductSpecial instance and that type's full name.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using DrabeTia.B2BApp.B2BBase;
using DrabeTia.B2BApp.B2BCore;
using Privotec.Core.Configuration;
using System;
using System.Diagnostics;

namespace DrabeTia.B2BApp.MelleTor
{
    class ApplicationSpecial : App
    {
        public override void OnFrameworkInitializationCompleted()
        {
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime temp)
            {
                // The app exits when its last window closes, so closing the launch-failure message
                // ends the process.
                temp.ShutdownMode = Avalonia.Controls.ShutdownMode.OnLastWindowClose;
                if(CheckedIsRunning())
                {
                    LoginMessageWindow loginMessageWindow = new LoginMessageWindow(false);
                    loginMessageWindow.UpdateMessage("启动失败，已经有一个程序正在运行！");
                    temp.MainWindow = loginMessageWindow;
                }
                else
                {
                    temp.MainWindow = new LoginWindow();
                    if (IsPreRelease)
                    {
                        LoginMessageWindow loginMessageWindow = new LoginMessageWindow(false);
                        loginMessageWindow.UpdateMessage("本程序为测试版本,请不要发布使用");
                        // ShowDialog is not awaited, so startup continues while the notice stays
                        // modal over the login window.
                        loginMessageWindow.ShowDialog(temp.MainWindow);
                    }
                }
            }
            // The base call runs in every branch, after MainWindow has been chosen.
            base.OnFrameworkInitializationCompleted();
        }

        protected override B2BProduct GetSpecialProduct()
        {
            return new ProductSpecial();
        }

        /// <summary>
        /// Defaults to the full name of the same type that GetSpecialProduct creates.
        /// </summary>
        public override string ProductTypeName { get; protected set; } = typeof(ProductSpecial).FullName;

        /// <summary>
        /// 是否启动与正开启的B2B终端文件目录一致
        /// </summary>
        bool CheckedIsRunning()
        {
            using Process current = Process.GetCurrentProcess();
            //当前进程文件（exe）的绝对路径

            string currentfullname = current.MainModule.FileName;
            // Processes are found by name first and then compared by full executable path, so a
            // copy of the exe started from another directory does not count as running.
            var process_list = Process.GetProcessesByName(current.ProcessName);
            try
            {
                foreach (var selfProcess in process_list)
                {
                    string selffullname;
                    // Reading MainModule can throw for processes that cannot be inspected or that
                    // have already exited; those processes are skipped rather than ending the
                    // check.
                    try
                    {
                        selffullname = selfProcess.MainModule.FileName;
                    }
                    catch (System.ComponentModel.Win32Exception)
                    {
                        continue;
                    }
                    catch (InvalidOperationException)
                    {
                        continue;
                    }
                    // The current process is always in the list, so it must be excluded or the
                    // check would always return true.
                    if (current.Id != selfProcess.Id)
                    {
                        if (currentfullname.Equals(selffullname))
                        {
                            return true;
                        }
                    }
                }
            }
            finally
            {
                // Every Process object from the lookup is disposed, including after the early
                // return.
                foreach (var p in process_list)
                {
                    p.Dispose();
                }
            }
            return false;
        }
    }
}
