/*
 * Code-behind for the main window. It binds to the shared main view model. Pressing the feedback
 * element builds a feedback URL with the app's product version and user ID, then opens it in the
 * default browser through a platform-specific command.
 */
using System;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using DrabeTia.Mvvm.Controller;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;

namespace DrabeTia.Mvvm.Views
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            this.DataContext = MainController.Instance.MainViewModel;
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        private void FeedBackPointerPressed(object sender, PointerPressedEventArgs e)
        {
            string cmd = string.Empty;
            string arg = string.Empty;

            // The entry assembly's file supplies the ProductVersion. A null version becomes an
            // empty URL segment.
            string appFile = Assembly.GetEntryAssembly().Location;
            string appVersion = FileVersionInfo.GetVersionInfo(appFile).ProductVersion;

            // Both variable parts are escaped, so a slash or space in them cannot break the path
            // segments.
            string url = "http://feedback.example/liuyan/new/wen"
                + "/version/3"
                + "/clientver/" + Uri.EscapeDataString(appVersion ?? string.Empty)
                + "/userid/" + Uri.EscapeDataString(Convert.ToString(Privotec.Sdk.Helpers.GetUserID()) ?? string.Empty)
                + "/projectid/153";

            // On Windows, rundll32 passes the URL to the registered protocol handler. On Linux,
            // sensible-browser opens it. On other platforms cmd stays empty.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                cmd += "rundll32";
                arg = $"url.dll,FileProtocolHandler {url}";
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                cmd += "sensible-browser";
                arg = url;
            }

            var processInfo = new ProcessStartInfo(cmd, arg)
            {
                CreateNoWindow = true,
                UseShellExecute = true
            };
            var process = System.Diagnostics.Process.Start(processInfo);

        }


    }
}
