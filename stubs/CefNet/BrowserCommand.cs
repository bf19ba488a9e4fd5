// Stand-in for the browser commands of the maker's CefNet wrapper and its CefControl: an embedded
// page opens in a window holding the browser stand-in; the system browser is started through the shell.
using System.ComponentModel;
using System.Diagnostics;
using Avalonia.Controls;

namespace CefNet.Avalonia.PrivotecCef
{
    public enum WebBrowser
    {
        Default,
        CefBrowser,
        SystemBrowser,
        Chrome
    }

    public static class BrowserCommand
    {
        /// <summary>
        /// Opens <paramref name="url"/> in a new browser window, owned by <paramref name="window"/>
        /// when given. Page calls always go to <paramref name="apiObject"/>; the stand-in draws no
        /// navigation buttons.
        /// </summary>
        public static HxCefBrowser OpenUrlInCef(string url, object apiObject = null, double Width = 950, double Height = 700,
            bool isHtmlEvent = true, bool isNavigationButton = false, bool isTopMost = false, bool onCeflogin = false, Window window = null)
        {
            return Open(url, apiObject, new Window { Width = Width, Height = Height, Topmost = isTopMost }, window);
        }

        public static void OpenUrlMaxWindow(string url)
        {
            Open(url, null, new Window { WindowState = WindowState.Maximized }, null);
        }

        public static void UpdateUrlInCef(HxCefBrowser browser, string url)
        {
            browser.Url = url;
        }

        /// <summary>
        /// The default, system and Chrome choices all start the system's browser.
        /// </summary>
        public static void OpenUrl(string url, WebBrowser browser = WebBrowser.Default)
        {
            if (browser == WebBrowser.CefBrowser)
            {
                OpenUrlInCef(url);
                return;
            }
            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Win32Exception e)
            {
                Trace.TraceWarning("No system browser for " + url + ": " + e.Message);
            }
        }

        private static HxCefBrowser Open(string url, object apiObject, Window browserWindow, Window owner)
        {
            var browser = new HxCefBrowser(apiObject) { Url = url };
            browserWindow.Title = url;
            browserWindow.Content = browser;
            browserWindow.Closed += (_, _) => browser.Close();
            if (owner != null)
                browserWindow.Show(owner);
            else
                browserWindow.Show();
            return browser;
        }
    }
}

namespace Privotec.Sdk
{
    using CefNet.Avalonia.PrivotecCef;

    public static class CefControl
    {
        public static bool IsInitCefSuccess { get; set; }

        public static void OpenUrlInNative(string url)
        {
            BrowserCommand.OpenUrl(url, WebBrowser.SystemBrowser);
        }
    }
}
