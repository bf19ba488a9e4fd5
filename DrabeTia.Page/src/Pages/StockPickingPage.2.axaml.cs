/*
 * Shows web pages as tabs, each in its own HxCefBrowser. SetWebPages builds one tab per WebPage
 * and replaces the tab control's items. Selecting a tab reloads and focuses its browser and logs a
 * show event named by the header. SendCefCbas reports at most once per instance.
 */
using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Privotec.Cbas;
using DrabeTia.Glue;
using DrabeTia.Page.Controller;
using DrabeTia.UI.Avalonia.Controls;
using System;
using System.Collections.Generic;
using CefNet.Avalonia.PrivotecCef;

namespace DrabeTia.Page.Pages
{
    public class StockPickingPage : PrivotecControl
    {
        private bool HasSentCbas = false;
        private readonly TabControl _webPageTabControl;
        private List<WebPage> _webPages;

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        private void SetWebPages(List<WebPage> pages)
        {
            var tabItems = new List<TabItem>();
            foreach (var webPage in pages)
            {
                HxCefBrowser browser = null;
                if (!string.IsNullOrEmpty(webPage.ApiObject))
                {
                    // ApiObject names a type in the executing assembly; the created instance is
                    // unwrapped and handed to the browser.
                    var api = Activator.CreateInstance(Assembly.GetExecutingAssembly().FullName, webPage.ApiObject).Unwrap();
                    browser = new HxCefBrowser(api);
                }
                else
                {
                    browser = new HxCefBrowser();
                }
                browser.Url = webPage.Url;
                // Keyboard input inside the page is forwarded to ElfKeyBoardViewModel.
                browser.cefInputMainWndHandler += MainController.Instance.MainViewModel.ElfKeyBoardViewModel.OnCefInput;
                TabItem item = new TabItem()
                {
                    Header = webPage.Title,
                    Content = browser
                };
                tabItems.Add(item);
            }

            // Assigning ItemsSource replaces any earlier tabs in one step.
            _webPageTabControl.ItemsSource = tabItems;
        }

        private void WebPageTabControl_SelectionChanged(object? sender, SelectionChangedEventArgs e)
        {
            var tabControl = sender as TabControl;
            if (tabControl != null)
            {
                var selectedPage = tabControl.SelectedItem as TabItem;
                if (selectedPage is not null)
                {
                    var browser = selectedPage.Content as HxCefBrowser;
                    if (browser is not null)
                    {
                        // Every selection reloads the page, so returning to a tab loads it again.
                        browser.Reload();
                        browser.ResetBounds();
                        browser.Child.Focus();
                        PrivotecCbas.Current.SendShow("选股", selectedPage.Header.ToString(), "打开");
                    }

                }
            }
        }

        private void SendCefCbas()
        {
            // HasSentCbas makes later calls return early.
            if (HasSentCbas)
                return;
            PrivotecCbas.Current.SendShow("Cef", "Native");
            HasSentCbas = true;
        }
    }
}
