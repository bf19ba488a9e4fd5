/*
 * Starts the Avalonia desktop app after pointing this process's GIO_LAUNCHED_DESKTOP_FILE variable
 * at a fixed .desktop path, logging the value before and after the write. Exceptions that reach
 * the AppDomain handler are logged and sent as a bug report. Exceptions escaping the UI lifetime
 * are caught in Main, reported and logged, and the user config is then saved if it has pending
 * changes. BuildAvaloniaApp chains platform detection, font options, ReactiveUI, the project's own
 * platform detection and UI interface registration.
 */
using Avalonia;
using Avalonia.ReactiveUI;
using System;
using CefNet.Avalonia;
using DrabeTia.Util.Platform;
using Avalonia.Controls;
using DrabeTia.UI.Platform;
using Privotec.Core.Protocols;
using DrabeTia.Page;
using DrabeTia.Page.Controller;

namespace DrabeTia.B2CApp
{
    class Program
    {
        private const string GIO_LAUNCHED_DESKTOP_FILE = "GIO_LAUNCHED_DESKTOP_FILE";

        [STAThread]
        public static void Main(string[] args)
        {            
            
            //Note: hope no other lib use GIO_LAUNCHED_DESKTOP_FILE
            var oldValue = Environment.GetEnvironmentVariable(GIO_LAUNCHED_DESKTOP_FILE, EnvironmentVariableTarget.Process);
            Logger.Info("Read DESKTOP_FILE before:" + oldValue);
            Logger.Info("Write DESKTOP_FILE");
            // The Process target changes only this process's environment block; processes it
            // starts afterwards inherit the new value, and the re-read below confirms the write
            // took effect.
            Environment.SetEnvironmentVariable(GIO_LAUNCHED_DESKTOP_FILE, "/usr/share/applications/example.trader.desktop", EnvironmentVariableTarget.Process);
            oldValue = Environment.GetEnvironmentVariable(GIO_LAUNCHED_DESKTOP_FILE, EnvironmentVariableTarget.Process);
            Logger.Info("Read DESKTOP_FILE later:" + oldValue);

            // Registered before startup so exceptions thrown on other threads during the app's
            // whole life are also logged and reported.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            try
            {
                // Blocks until the desktop lifetime ends, so the next log line runs only on a
                // normal exit.
                BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
                Logger.Info("App is exited");
            }
            catch (Exception ex)
            {
                SendBugReport(ex);
                Logger.Error("发生未知错误：" + ex.Message + ex.StackTrace);
                // Saving only when IsUpdated is set keeps a crash from rewriting an unchanged
                // config.
                if (MainController.UserConfig.IsUpdated)
                {
                    MainController.UserConfig.Save();
                }
            }
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Logger.Error("发生未知错误：" + e.ExceptionObject.ToString());
            SendBugReport("发生未知错误：" + e.ExceptionObject.ToString());
        }

        private static void SendBugReport(Exception exp)
        {
            BugReport.TrySend(exp, "");
        }
        /// <summary>
        /// ExceptionObject is typed as object, so its text is sent next to a new, never-thrown
        /// Exception that has no stack trace.
        /// </summary>
        private static void SendBugReport(string OutputString)
        {
            BugReport.TrySend(new Exception(), OutputString);
        }
        public static AppBuilder BuildAvaloniaApp()
        {
            return AppBuilder.Configure<App>()
                .UsePlatformDetect()
                .With(new FontManagerImpl().Options)
                .UseReactiveUI()
                .UseMyPlatformDetect()
                .UIInteraceRegister();
        }
    }
}
