/*
 * Opens a clicked news item's link in the system browser. Pressing a DockPanel in the list reads
 * its bound NewsInfo, accepts the URL only if it is absolute http or https, and starts a platform
 * launcher: rundll32 on Windows or sensible-browser on Linux. The window field is reset when its
 * Closed handler runs.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using DrabeTia.Glue;

namespace DrabeTia.UI.Avalonia.Controls
{
    public partial class SecurityNewsListBox : PrivotecControl
    {
        Window NewsWin = null;
        public SecurityNewsListBox()
        {
            this.InitializeComponent();
        }

        private void Control_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            var p = sender as DockPanel;
            var info = p.DataContext as NewsInfo;
            if (info != null)
            {

                // A null URL becomes an empty string, which is not an absolute URI, so the click
                // is ignored; any other scheme is ignored too.
                if (!Uri.TryCreate(info.URL ?? "", UriKind.Absolute, out var uri) ||
                    (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                {
                    return;
                }

                // AbsoluteUri is the escaped, normalized form of the URL, and it is passed on
                // instead of the raw text.
                var url_string = uri.AbsoluteUri;

                string FileName = string.Empty;
                string Arguments = string.Empty;

                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    FileName += "rundll32";
                    Arguments = "url.dll,FileProtocolHandler " + url_string;
                }
                else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    FileName += "sensible-browser";
                    // The URL is passed as one quoted argument, and backslashes and quotes become
                    // %5C and %22 so they cannot end the quoting.
                    Arguments = "\"" + url_string.Replace("\\", "%5C").Replace("\"", "%22") + "\"";
                }

                var ProcessStartInfo = new ProcessStartInfo(FileName, Arguments) { CreateNoWindow = true };
                var s = Process.Start(ProcessStartInfo);
            }
        }

        private void NewsWin_Closed(object sender, EventArgs e)
        {
            NewsWin = null;
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
