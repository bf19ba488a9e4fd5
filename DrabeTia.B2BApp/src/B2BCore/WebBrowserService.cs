/*
 * Hosts the web trading page in a CEF browser inside a topmost window and keeps it in step with
 * the quote screen. WebTradePath points at index.html in the module folder, or, in pre-release
 * builds, at the text of transaction.txt. OpenTrade creates the window and browser once, shows the
 * window, and attaches handlers for stock selection and watchlist changes. Each handler serializes
 * a HostNotificationData and pushes it into the page by calling OnHostNotification through
 * JavaScript. Closing the trade window drops its reference and raises BrowserClosed.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Input;
using Avalonia.Threading;
using CefNet.Avalonia.PrivotecCef;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.SelfStock.Common.Domain.Args;
using Privotec.SelfStock.Common.Interface;
using DrabeTia.Page.Controller;
using DrabeTia.UI.Avalonia;
using ZenveFen.NET.SDK;

namespace DrabeTia.B2BApp.B2BCore
{
    public partial class WebBrowserService : IBrowserService
    {
        public string WebTradePath { get; set; }

        public Action BrowserClosed { get; set; }

        /// <summary>
        /// Sequence number stamped on each host notification. It goes up by one after every
        /// selection or watchlist message.
        /// </summary>
        private ulong _hostNotifyInstanceId = 0;

        /// <summary>
        /// The last security pushed to the page, kept so the same one is not sent twice in a row.
        /// </summary>
        private Security _oldNotifySecurity = null;

        /// <summary>
        /// The trade window's browser. NotifyCEF and HostNotifyCEF both target it and do nothing
        /// while it is null.
        /// </summary>
        private HxCefBrowser _hxCefBrowser = null;

        private PrivotecWindow _tradeHevoWindow = null;

        private PrivotecWindow _sllManagerWindow = null;

        public WebBrowserService()
        {
            WebTradePath = Path.Combine(B2BProduct.Current.DefaultXiaDanModulePath, "index.html");
            WebTradePath = "file://" + WebTradePath;

            if (Application.Current.IsPreRelease())
            {
                var isFilePath = Path.Combine(B2BProduct.Current.DefaultXiaDanModulePath , "transaction.txt");
                if (File.Exists(isFilePath))
                {
                    // The file's entire text replaces the URL and is used as it is.
                    WebTradePath = File.ReadAllText(isFilePath);
                }
            }
        }

        public void OpenTrade()
        {
            // The window and browser are built only on the first call. Later calls just show the
            // existing window.
            if (_tradeHevoWindow == null)
            {
                _tradeHevoWindow = CreateTradeHevoWindow();
                // Clearing the reference makes the next OpenTrade build a fresh window and
                // browser.
                _tradeHevoWindow.Closed += (sender, e) =>
                {
                    _tradeHevoWindow = null;
                    _hxCefBrowser = null;
                    BrowserClosed?.Invoke();
                };

                _hxCefBrowser = CreateHxCefBrowser(WebTradePath, _tradeHevoWindow);
            }

            ShowTradeWindow(_tradeHevoWindow);

            //清除自选股变动
            MainController.Instance.MainViewModel.QuoteViewModel.SecurityListViewModel.OtherWatchListBoxViewModel.SecurityChangedNotifyEvent -= SecurityListViewModel_SecurityChangedNotifyEvent;
            // Each handler is removed before it is added, so repeated OpenTrade calls leave
            // exactly one subscription per event. Without this, the page would receive duplicate
            // notifications.
            MainController.Instance.MainViewModel.QuoteViewModel.SecurityListViewModel.SelfWatchListBoxViewModel.SecurityChangedNotifyEvent -= SecurityListViewModel_SecurityChangedNotifyEvent;
            MainController.Instance.MainViewModel.QuoteViewModel.SecurityListViewModel.OtherWatchListBoxViewModel.SecurityChangedNotifyEvent += SecurityListViewModel_SecurityChangedNotifyEvent;
            MainController.Instance.MainViewModel.QuoteViewModel.SecurityListViewModel.SelfWatchListBoxViewModel.SecurityChangedNotifyEvent += SecurityListViewModel_SecurityChangedNotifyEvent;
            //清除自选股增删
            MainController.Instance.SelfStock.SelfStockChanged -= SelfStock_SelfStockChanged;
            MainController.Instance.SelfStock.SelfStockChanged += SelfStock_SelfStockChanged;
        }

        public void OpenSSLManager()
        {
            if (_sllManagerWindow == null)
            {
                // Built with the same setup as the trade window but tracked under its own
                // reference.
                _sllManagerWindow = CreateTradeHevoWindow();
                _sllManagerWindow.Closed += (sender, e) =>
                {
                    _sllManagerWindow = null;
                };
            }

            // 使用CEFNE加载本地地址
            CreateHxCefBrowser(WebTradePath + "#/SSLManager", _sllManagerWindow);

            // The browser created for the #/SSLManager route is not stored in _hxCefBrowser, so
            // notifications never reach this window.
            ShowTradeWindow(_sllManagerWindow);
        }

        public void NotifyCEF(string buffer)
        {
            if (_hxCefBrowser == null)
            {
                return;
            }
            // Calls the page's global OnNotification function with the buffer as a double-quoted
            // string literal.
            _hxCefBrowser.ExecuteJavaScript($"OnNotification(\"{buffer}\")");
        }

        public void OpenVerifyWindow(string message, Func<string, Task> beginVerify, Func<Task> sendVerifyCode)
        {
        }

        private void ShowTradeWindow(PrivotecWindow tradeWindow)
        {
            // Shown as owned by the main window. A maximized window is only brought forward, while
            // a minimized one is first restored to Normal.
            tradeWindow.Show((Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime).MainWindow);

            if (tradeWindow.WindowState == Avalonia.Controls.WindowState.Maximized)
            {
                tradeWindow.Activate();
            }

            if (tradeWindow.WindowState == Avalonia.Controls.WindowState.Minimized)
            {
                tradeWindow.WindowState = Avalonia.Controls.WindowState.Normal;
                tradeWindow.Activate();
            }
        }

        /// <summary>
        /// 创建ts浏览器窗口
        /// </summary>
        private PrivotecWindow CreateTradeHevoWindow()
        {
            // A resizable, topmost 800×600 window with an empty title that appears in the taskbar.
            var tradeHevoWindow = new PrivotecWindow
            {
                Title = string.Empty,
                Topmost = true,
                ShowInTaskbar = true,
                CanResize = true,
                Width = 800,
                Height = 600
            };

            // Expects the window content to be an HxCefBrowser and closes it together with the
            // window.
            tradeHevoWindow.Closed += (sender, e) =>
            {
                var browser = tradeHevoWindow.GetContent() as HxCefBrowser;
                browser.Close();
            };

            return tradeHevoWindow;
        }

        #region HostNotify 相关通知处理

        /// <summary>
        /// Creates a browser on the address, answering the page's script calls through WebTradeApi,
        /// as the window's content.
        /// </summary>
        private HxCefBrowser CreateHxCefBrowser(string url, PrivotecWindow window)
        {
            var browser = new HxCefBrowser(new WebTradeApi()) { Url = url };
            browser.GotFocus += HxCefBrowser_GotFocus;
            window.SetContent(browser);
            return browser;
        }

        /// <summary>
        /// 通知H5交易做个关闭
        /// </summary>
        private void OnClosingHostNotify()
        {
            // Sends OnClosing with no data and does not take a sequence number.
            var hostData = new HostNotificationData()
            {
                Type = HostNoticationType.OnClosing,
                Data = null
            };

            var buffer = hostData.SerializerToJson();
            HostNotifyCEF(buffer);
        }

        void SelfStock_SelfStockChanged(object sender, SelfStockChangedEventArgs args)
        {
            // Returns early while the trade window is closed, because the subscriptions stay
            // attached after it closes.
            if (_tradeHevoWindow == null)
            {
                return;
            }
            var hostData = new HostNotificationData()
            {
                InstanceId = _hostNotifyInstanceId,
                Type = HostNoticationType.SelfStockChanged,
                Data = null
            };
            // The id is read into hostData before the increment, so the first message carries 0
            // and the next carries 1.
            Interlocked.Add(ref _hostNotifyInstanceId, 1ul);

            string session = hostData.SerializerToJson();
            Logger.Info($"通知H5交易自选股变更事件: {session}", true);

            HostNotifyCEF(session);
        }

        void SecurityListViewModel_SecurityChangedNotifyEvent(object sender, Security security)
        {
            // Changes raised with a WebTradeApi sender are not echoed back to the page.
            if (sender is WebTradeApi)
                return;
            if (_tradeHevoWindow == null)
                return;

            // Skips null or bad securities and the one last sent.
            if (security != null && !Security.IsNullOrBad(security) && security != _oldNotifySecurity)
            {
                var data = new NotificationData()
                {
                    Code = security.Code.ToString(),
                    Market = security.Market.ToString()
                };
                var hostData = new HostNotificationData()
                {
                    InstanceId = _hostNotifyInstanceId,
                    Type = HostNoticationType.NotificationChanged,
                    Data = data
                };

                string session = hostData.SerializerToJson();
                Interlocked.Add(ref _hostNotifyInstanceId, 1ul);

                HostNotifyCEF(session);
                Logger.Info($"通知H5交易切换股票事件: {session}", true);

                // Recorded only after a send, so selecting the same security twice in a row yields
                // one message.
                _oldNotifySecurity = security;
            }
        }

        void HxCefBrowser_GotFocus(object sender, GotFocusEventArgs e)
        {
            var hxCefBrowser = sender as HxCefBrowser;
            if (hxCefBrowser != null && hxCefBrowser.ParentWindow != null)
            {
                // Makes the browser's parent window the active one when the browser gains focus.
                hxCefBrowser.ParentWindow.Activate();
            }
        }

        /// <summary>
        /// 通知消息给H5交易
        /// </summary>
        /// <param name="buffer"></param>
        private void HostNotifyCEF(string buffer)
        {
            if (_hxCefBrowser == null)
                return;
            // Embeds the JSON in single quotes, so the page's OnHostNotification receives it as a
            // string.
            _hxCefBrowser.ExecuteJavaScript($"OnHostNotification('{buffer}')");
        }
        #endregion
    }
}
