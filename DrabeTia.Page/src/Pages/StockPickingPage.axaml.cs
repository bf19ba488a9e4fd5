/*
 * Builds one tab per configured web page, each holding an embedded browser, and logs which tab is
 * opened. The constructor loads the user configuration and turns its page list into tab items. It
 * then sends a browser show event once. Each later selection reloads the chosen browser, refits
 * its bounds and focuses it before logging. Keyboard input from every browser is forwarded to the
 * main keyboard view model.
 */
using Avalonia.Controls;
using CefNet.Avalonia.PrivotecCef;
using Privotec.Cbas;
using DrabeTia.Glue;
using DrabeTia.Page.Controller;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Widgets;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace DrabeTia.Page.Pages;

public partial class StockPickingPage : PrivotecControl
{
    private readonly TabControl _webPageTabControl;

    private List<WebPage> _webPages;

    public StockPickingPage()
    {
        this.InitializeComponent();

        this._webPageTabControl = this.FindControl<TabControl>("WebPageTabControl");
        this._webPageTabControl.SelectionChanged += this.WebPageTabControl_SelectionChanged;

        var userConfig = new UserConfig();
        userConfig.Load(Assembly.GetEntryAssembly(), true);

        _webPages = userConfig.WebPageConfig.LstWebPage;

        this.SetWebPages(_webPages);
        SendCefCbas();
    }

    /// <summary>
    /// All tabs are built at once and replace ItemsSource in one assignment; an empty list leaves
    /// the control with no tabs.
    /// </summary>
    private void SetWebPages(List<WebPage> pages)
    {
        var tabItems = new List<TabItem>();
        foreach (var page in pages)
        {
            object apiObj = null;
            HxCefBrowser cefBrowser = null;
            if (!string.IsNullOrEmpty(page.ApiObject))
            {
                // ApiObject names a type in the executing assembly. It is created with its
                // parameterless constructor, unwrapped from the returned handle and passed to the
                // browser. If the type cannot be found, the exception escapes the page
                // constructor.
                apiObj = Activator.CreateInstance(Assembly.GetExecutingAssembly().FullName, page.ApiObject).Unwrap();
                cefBrowser = new HxCefBrowser(apiObj);
            }
            else
            {
                cefBrowser = new HxCefBrowser();
            }
            cefBrowser.Url = page.Url;

            cefBrowser.cefInputMainWndHandler += MainController.Instance.MainViewModel.ElfKeyBoardViewModel.OnCefInput;

            TabItem tabItem = new TabItem();
            tabItem.Header = page.Title;
            tabItem.Content = cefBrowser;
            tabItems.Add(tabItem);
        }
        _webPageTabControl.ItemsSource = tabItems;
    }

    /// <summary>
    /// Reacts only when the new selection is a tab that holds a browser; the tab's header text is
    /// the name that gets logged.
    /// </summary>
    private void WebPageTabControl_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (sender is TabControl tabControl && tabControl.SelectedItem is TabItem tabItem)
        {
            if (tabItem.Content is HxCefBrowser cefBrowser)
            {
                cefBrowser.Reload();
                cefBrowser.ResetBounds();
                cefBrowser.Child.Focus();

                PrivotecCbas.Current.SendShow("选股", tabItem.Header.ToString(), "打开");
            }
        }
    }

    /// <summary>
    /// 是否发送过CefCbas
    /// </summary>
    private bool HasSentCbas = false;

    /// <summary>
    /// HasSentCbas makes repeat calls return early, so this event goes out at most once per page
    /// instance.
    /// </summary>
    private void SendCefCbas()
    {
        if (this.HasSentCbas)
        {
            return;
        }
        PrivotecCbas.Current.SendShow("Cef", "Native");
        this.HasSentCbas = true;
    }
}
