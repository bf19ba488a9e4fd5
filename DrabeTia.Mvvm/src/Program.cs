using System;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.ReactiveUI;

namespace DrabeTia.Mvvm
{
    class Program
    {
        // Initialization code. Don't use any Avalonia, third-party APIs or any
        // SynchronizationContext-reliant code before AppMain is called: things aren't initialized
        // yet and stuff might break.
        [STAThread]
        public static void Main(string[] args)
        {
            // Hooked first so exceptions on any thread are logged, not only those escaping the
            // startup call.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            try
            {
                var builder = BuildAvaloniaApp();
                // Blocks until the last window closes; the exit code is not used.
                int result = builder.StartWithClassicDesktopLifetime(args, Avalonia.Controls.ShutdownMode.OnLastWindowClose);
            }
            catch (Exception ex)
            {
                // Exceptions from startup or the message loop are logged and Main returns
                // normally.
                Privotec.Core.Protocols.Logger.Info($"发生未知错误：{ex.Message + ex.StackTrace}");
            }
        }
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Only logs; the runtime still terminates the process after this handler runs.
            Privotec.Core.Protocols.Logger.Info($"发生未知错误：{e.ExceptionObject}");
        }

        // Avalonia configuration, don't remove; also used by visual designer.
        public static AppBuilder BuildAvaloniaApp()
           => AppBuilder.Configure<App>()
                .UsePlatformDetect().UseReactiveUI();
    }
}
