/*
 * Window-level event handling for the main window: dragging by the title area, sending market and
 * window-state changes to child controls, showing first-run dialogs when the window opens,
 * switching tabs, registering hotkeys, and handling bottom-bar actions. Most handlers read and
 * write state through the MainController.Instance singleton and its MainViewModel instead of
 * DataContext. User actions send a PrivotecCbas event before they do their own work. The hotkey
 * and named-control lookups need the XAML to be loaded first by InitializeComponent.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using CefNet;
using CefNet.Avalonia;
using CefNet.Avalonia.PrivotecCef;
using Privotec.Api.Quotes.Client.Services;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Maths.Decimals;
using Privotec.Core.Protocols;
using Privotec.Core.Sockets;
using Privotec.Core.Utils.PrivotecConfig;
using Privotec.Sdk;
using Privotec.Util;
using DrabeTia.Glue;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Helpers;
using DrabeTia.Page.Models;
using DrabeTia.Page.Pages;
using DrabeTia.Page.ViewModels;
using DrabeTia.UI.Avalonia.Behaviors;
using DrabeTia.UI.Avalonia.Behaviors.Events;
using DrabeTia.UI.Avalonia.Commands.Adapter.Event;
using DrabeTia.UI.Avalonia.CommonControls;
using DrabeTia.UI.Avalonia.CommonStyleSwitch;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.Converters;
using DrabeTia.UI.Avalonia.Input;
using DrabeTia.UI.Avalonia.Interaction;
using DrabeTia.UI.Avalonia.Style;
using DrabeTia.Util;
using DrabeTia.Widgets;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Windows.Input;
using Control = Avalonia.Controls.Control;

namespace DrabeTia.Page.Views
{
    public partial class MainWindow : IconicStateWindow, IHotKey
    {
        /// <summary>
        /// Readonly, so it can only be set in a constructor or initializer; ConnectedClick opens it
        /// against the clicked connection icon.
        /// </summary>
        private readonly PrivotecServerAddresses _privotecServerAddresses;

        /// <summary>
        /// BeginMoveDrag gives the move to the platform while the button stays pressed, so a custom
        /// title grid can drag the window as a native title bar would.
        /// </summary>
        private void TitleGird_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            this.BeginMoveDrag(e);
        }

        /// <summary>
        /// The IActivatable children are collected now, on the calling thread, while the help URL
        /// and fetch helper are updated right away. The children are told of the change later at
        /// ApplicationIdle priority, so queued UI work runs first. Children added after the
        /// snapshot are not told.
        /// </summary>
        private void MarketChanged(string market)
        {
            List<IActivatable> activatables = new List<IActivatable>();
            this.GetVisualChildren(ref activatables);
            HelpCenterUrl.Instance.SetMarket(market);
            FetchHelper.MarketChanged(market);
            Dispatcher.UIThread.InvokeAsync(
                () =>
                {
                    foreach (var item in activatables)
                    {
                        item?.MarketChanged(market);
                    }
                }, DispatcherPriority.ApplicationIdle );
        }

        /// <summary>
        /// Runs when the WindowState property changes. It returns without doing anything unless the
        /// sender is a MainWindow and both old and new values are WindowState. It also stops when
        /// the two states are equal. For example, a change from Normal to Maximized sends Maximized
        /// to each IWindowStateChanged child.
        /// </summary>
        private void WindowStateChanged(AvaloniaPropertyChangedEventArgs args)
        {
            MainWindow win = args.Sender as MainWindow;
            if (win == null)
                return;

            WindowState newState;
            if (args.NewValue is WindowState)
                newState = (WindowState)args.NewValue;
            else
                return;

            WindowState oldState;
            if (args.OldValue is WindowState)
                oldState = (WindowState)args.OldValue;
            else
                return;

            if (oldState.Equals(newState)) return;

            List<IWindowStateChanged> childCtrls = new List<IWindowStateChanged>();
            win.GetVisualChildren(ref childCtrls);
            foreach (var item in childCtrls)
            {
                item?.HandleWindowStateChanged(newState);
            }
        }

        /// <summary>
        /// The controller is marked open first. On Windows only, the favourites grid has its
        /// viewport measured when it is still 0, so the scroll bar is right on first display. The
        /// guest check and the non-guest check exclude each other, so at most one of the two
        /// dialogs is shown. ShowDialog is not awaited, so the handler returns while the dialog is
        /// still open.
        /// </summary>
        private void MainWindowOpened(object sender, EventArgs e)
        {
            Logger.Info("MainWindow Opend", true);
            MainController.Instance.IsOpened = true;
            MainViewModel model = DataContext as MainViewModel;

            //行情期权行情页面打开就需要第一次计算滚动条计算
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                FavouritesPage fp = this.FindControl<FavouritesPage>("FavouritesPage");
                if (fp.SecurityDataGrid.ScrollViewportSize == 0)
                {
                    fp.SecurityDataGrid.CalcViewPortSize();
                }
            }

            if (Privotec.Core.DataCenter.Current.UserToken.IsGuest && model.IsNeedGuestInvitation)
            {
                PrivotecCbas.Current.SendShow(new[] { "游客", "邀请函" });
                var guestInvitationView = new GuestInvitationView();
                // The dialog's mask is turned on for every OS except Linux.
                guestInvitationView.SetMask(ApplicationHelpers.GetOSType() != OSType.Linux);
                guestInvitationView.ShowDialog(this);
            }

            // This uses the same IsNeedGuestInvitation flag as the guest branch, but only for
            // first-time logins that are not guests.
            if (!Privotec.Core.DataCenter.Current.UserToken.IsGuest && MainController.Instance.IsFirstTimeLogin && model.IsNeedGuestInvitation)
            {
                PrivotecCbas.Current.SendShow(new[] { "新用户福利" });
                var newUserRecommendView = new NewUserRecommendView();
                newUserRecommendView.ShowDialog(this);
            }
        }


        private void TitlePageTagPanelClickHandler(object sender, RoutedEventArgs args)
        {
            // The PageTag's Tag holds the tab index, which Convert.ToInt32 turns into a number.
            // The new index is set before the CEF check. If the stock-picking tab is chosen while
            // CEF failed to start, the selection briefly changes and is then set back to the
            // earlier index.
            if (args.Source is PageTag tmp)
            {
                //记住去标签页之前的标签页，用于其他地方点击选股时cef没有初始化时不能切换标签的情况
                int oldTabIndex = MainController.Instance.MainViewModel.SelectedTabIndex;
                MainController.Instance.MainViewModel.SelectedTabIndex = Convert.ToInt32(tmp.Tag);
                if (tmp.Name.ToString() == "StockPickingPageTag" && !CefControl.IsInitCefSuccess)
                {
                    MainController.Instance.MainViewModel.SelectedTabIndex = oldTabIndex;
                }
            }
        }

        /// <summary>
        /// This loads the markup paired with this class. The FindControl and Find calls elsewhere
        /// in this window give their named controls only after it has run.
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        /// <summary>
        /// Keys are grouped by scope. Window-wide keys go to MainWindowHotKey. The keyboard-elf
        /// control's keys go to its own handler. Keys on securityTab call SelectNextSecurity or
        /// SelectPreviousSecurity for PageDown and PageUp, and every other key, Ctrl+W included,
        /// goes to TabItemHotKey. Escape is registered both for the window and for the elf control.
        /// </summary>
        private void RegisterHotKey()
        {
            //注册主窗口热键
            this.RegisterWindowHotKey(MainController.Instance.MainViewModel.MainWindowHotKey,
                new HotKeyRegisterPara(Key.F3), new HotKeyRegisterPara(Key.F4), new HotKeyRegisterPara(Key.F6),
                new HotKeyRegisterPara(Key.F12), new HotKeyRegisterPara(Key.Escape));
            //注册指标精灵热键
            var elfKeyBoard = this.Find<ElfKeyBoard>("elfKeyBoard");
            this.WindowRegisterControlHotKey(elfKeyBoard, MainController.Instance.MainViewModel.ElfKeyBoardViewModel.ElfKeyBoardHotKey,
                new HotKeyRegisterPara(Key.Escape), new HotKeyRegisterPara(Key.Up), new HotKeyRegisterPara(Key.Down),
                new HotKeyRegisterPara(Key.Enter), new HotKeyRegisterPara(Key.Back));

            var tabItem = this.FindControl<TabItem>("securityTab");
            //注册PageDown键按下时选中下一条证券数据
            this.WindowRegisterControlHotKey(tabItem, (s, args) => MainController.Instance.MainViewModel.QuoteViewModel.SecurityListViewModel.SelectNextSecurity(), new HotKeyRegisterPara(Key.PageDown));
            //注册PageUp键按下时选中上一条证券数据
            this.WindowRegisterControlHotKey(tabItem, (s, args) => MainController.Instance.MainViewModel.QuoteViewModel.SecurityListViewModel.SelectPreviousSecurity(), new HotKeyRegisterPara(Key.PageUp));
            //注册证券Tab页热键
            this.WindowRegisterControlHotKey(tabItem, MainController.Instance.MainViewModel.QuoteViewModel.TabItemHotKey,
                new HotKeyRegisterPara(Key.F5), new HotKeyRegisterPara(Key.Enter), new HotKeyRegisterPara(Key.F10), new HotKeyRegisterPara(Key.Insert), new HotKeyRegisterPara(Key.Delete),
                new HotKeyRegisterPara(Key.W, KeyModifiers.Control));
            //注册Alt+Q打开浮窗
            this.RegisterWindowHotKey(Key.Q, KeyLeftAltAndQHandle, KeyModifiers.Alt);
        }

        /// <summary>
        /// The file version of the product executable is read on each click and added to the
        /// feedback address together with the user id. That address then opens in the default
        /// browser.
        /// </summary>
        private void FeedBackPointerPressed(object sender, PointerPressedEventArgs e)
        {
            var path = AppPath.ProductFilePath;
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown,"底部栏", "反馈");
            var version = FileVersionInfo.GetVersionInfo(path).FileVersion;
            BrowserCommand.OpenUrl("http://feedback.example/liuyan/new/wen/version/3/clientver/" + version + "/userid/" + ApplicationHelpers.GetUserID() + "/projectid/153", WebBrowser.Default);
        }

        private void OpenHelpCenter(object sender, PointerPressedEventArgs e)
        {
            // Only the left button opens the help URL in a maximized browser window and sets
            // IsOpenedNewUrl.
            if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
            {
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown,"底部栏", "帮助中心");
                BrowserCommand.OpenUrlMaxWindow((this.DataContext as MainViewModel).HelpUrl);
                (this.DataContext as MainViewModel).IsOpenedNewUrl = true;
            }
        }

        private void SearchClick(object sender, RoutedEventArgs e)
        {
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown,"底部栏", "键盘精灵");
            // The search text and any old results are cleared before IsOpen is set, so the
            // keyboard elf always opens empty.
            MainController.Instance.MainViewModel.ElfKeyBoardViewModel.SearchText = string.Empty;
            MainController.Instance.MainViewModel.ElfKeyBoardViewModel.Result?.Clear();
            MainController.Instance.MainViewModel.ElfKeyBoardViewModel.IsOpen = true;
        }

        private void ConnectedClick(object sender, RoutedEventArgs e)
        {
            // This only reacts when the sender is a PrivotecIcon. The server-address popup opens
            // against that icon, and the view model's server list is refreshed afterwards.
            if (sender is PrivotecIcon connectIcon)
            {
                this._privotecServerAddresses.Open(connectIcon);
                (DataContext as MainViewModel).ServerAddressesViewModel.UpdateServers();
            }
        }

        /// <summary>
        /// SelectionChanged bubbles up from nested tab controls, so the check on the Name
        /// mainWindowTab limits this to the outer tabs. The newly selected TabItem is made
        /// focusable before Focus is called so that it can take the focus.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //处理从通达信移到cbas，切换精灵窗口失焦不自动关闭问题，让最前面的TabItem获取焦点
            if ((e.Source as TabControl) != null
                && (e.Source as TabControl).Name == "mainWindowTab"
                && e.AddedItems != null && e.AddedItems.Count > 0
                && e.AddedItems[0] is TabItem)
            {
                (e.AddedItems[0] as TabItem).Focusable = true;
                (e.AddedItems[0] as TabItem).Focus();
            }
        }

        /// <summary>
        /// This is the Alt+Q window hotkey registered in RegisterHotKey, which opens the security
        /// tag window.
        /// </summary>
        private void KeyLeftAltAndQHandle(object sender, HotKeyEventArgs e)
        {
           MainController.Instance.OpenSecurityTagWindow(); 
        }
    }
}
