/*
 * Application class that loads its XAML, sets up ReactiveUI suspend/resume with
 * DummySuspensionDriver and registers code-page encodings. On the desktop it then shows a topmost
 * login window as the main window.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using Privotec.Core.Protocols;
using DrabeTia.Mvvm.ViewModels;
using DrabeTia.Mvvm.Views;
using ReactiveUI;
using System.Text;

namespace DrabeTia.Mvvm
{
    public class App : Application
    {
        AutoSuspendHelper? suspendHelper;

        public override void Initialize()
        {
            Logger.Info("Initialize");
            AvaloniaXamlLoader.Load(this);

            // AutoSuspendHelper needs ApplicationLifetime, so it is created after the XAML load,
            // and its completion hook runs only after the suspension host is configured.
            suspendHelper = new AutoSuspendHelper(ApplicationLifetime);
            RxApp.SuspensionHost.SetupDefaultSuspendResume(new DummySuspensionDriver());
            suspendHelper.OnFrameworkInitializationCompleted();
            // Lets Encoding.GetEncoding return legacy code-page encodings that .NET Core does not
            // include by default.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public LoginWindow? LoginWindow { get; private set; }

        public override void OnFrameworkInitializationCompleted()
        {

            Logger.Info("OnFrameworkInitializationCompleted");

            // Only the classic desktop lifetime gets a window here.
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime lifetime)
            {
                lifetime.ShutdownMode = Avalonia.Controls.ShutdownMode.OnLastWindowClose;
                LoginWindow = new LoginWindow();
                LoginWindow.Topmost = true;
                lifetime.MainWindow = LoginWindow;

            }

            base.OnFrameworkInitializationCompleted();
        }
    }
}
