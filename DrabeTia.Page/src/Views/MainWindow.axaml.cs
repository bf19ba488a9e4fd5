/*
 * Hosts the quote client's main window: it takes the shared MainViewModel from MainController as
 * its data context, wires title-bar tab clicks, window dragging, keyboard shortcuts and lifecycle
 * events in the constructor, and forwards market and window-state changes to child controls.
 * Market changes collect IActivatable descendants and notify them on the UI thread. Window-state
 * changes reach IWindowStateChanged descendants only when the state really differs. On open it may
 * show a guest or new-user dialog. The bottom bar offers feedback, a help centre, quick search and
 * a server-address popup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using CefNet.Avalonia.PrivotecCef;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Helpers;
using DrabeTia.Page.ViewModels;
using DrabeTia.UI.Avalonia.CommonControls;
using DrabeTia.Util;
using DrabeTia.Widgets;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DrabeTia.UI.Avalonia.Input;
using Privotec.Core.Common;
using Privotec.Util;
using DrabeTia.Page.Pages;
using DrabeTia.UI.Avalonia.Controls;
using BrowserCommand = CefNet.Avalonia.PrivotecCef.BrowserCommand;
using ElfKeyBoard = DrabeTia.Widgets.ElfKeyBoard;

namespace DrabeTia.Page.Views
{
    public partial class MainWindow : IconicStateWindow, IHotKey
    {
        /// <summary>
        /// One popup instance is reused for every click on the connection icon; its DataContext is
        /// bound in the constructor.
        /// </summary>
        readonly PrivotecServerAddresses _privotecServerAddresses = new()
        {
            Placement = PlacementMode.Top
        };

        public MainWindow()
        {
            InitializeComponent();
            // DataContext must be set here because later handlers cast DataContext to
            // MainViewModel.
            DataContext = MainController.Instance.MainViewModel;
            RegisterHotKey();
            var mainWindowTab = this.FindControl<TabControl>("mainWindowTab");
            mainWindowTab.SelectionChanged += TabControl_SelectionChanged;
            var titlePageTagPanel = this.FindControl<StackPanel>("TitlePageTagPanel");
            titlePageTagPanel.AddHandler(Button.ClickEvent, TitlePageTagPanelClickHandler, RoutingStrategies.Bubble | RoutingStrategies.Direct);
            var dragTitleGrid = this.FindControl<Grid>("DragTitleGrid");
            dragTitleGrid.PointerPressed += TitleGird_PointerPressed;
            // Closing and Closed are both forwarded, so MainController sees the close request and
            // the completed close separately.
            Closing += (obj, arg) => MainController.Instance.Close();
            Closed += (obj, arg) => MainController.Instance.Closed();
            Opened += MainWindowOpened;
            MarketInitialService.Instance.MarketChanged += MarketChanged;
            // WindowStateProperty.Changed reports changes on every object that has this property,
            // so WindowStateChanged filters by sender.
            WindowStateProperty.Changed.Subscribe(WindowStateChanged);
            // One-way binding of the popup's DataContext to the ServerAddressesViewModel path, so
            // the popup follows the view model without writing back.
            _privotecServerAddresses.Bind(DataContextProperty, new Avalonia.Data.Binding("ServerAddressesViewModel", Avalonia.Data.BindingMode.OneWay));

        }

        private void TitleGird_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            BeginMoveDrag(e);
        }

        /// <summary>
        /// Fetch helpers are told first, and synchronously. The descendants collected at this
        /// moment are notified later, in a queued UI-thread call.
        /// </summary>
        private void MarketChanged(string market)
        {
            List<IActivatable> activatables = new List<IActivatable>();
            this.GetVisualChildren(ref activatables);
            FetchHelper.MarketChanged(market);
            // InvokeAsync lets this handler be raised from a non-UI thread. It also does not wait
            // for the children to finish.
            Dispatcher.UIThread.InvokeAsync(() =>
            {
                foreach (var item in activatables)
                {
                    // Null entries in the collected list are skipped.
                    item?.MarketChanged(market);
                }
            });
        }

        private void WindowStateChanged(AvaloniaPropertyChangedEventArgs args)
        {
            // Reacts only to a MainWindow whose old and new states are both WindowState values and
            // differ. For example, Normal to Maximized notifies the children, while Normal to
            // Normal does nothing.
            if (args.Sender is MainWindow sender && args.NewValue is WindowState newState && args.OldValue is WindowState oldState && !oldState.Equals(newState))
            {
                List<IWindowStateChanged> children = [];
                sender.GetVisualChildren(ref children);
                foreach (var child in children)
                {
                    child?.HandleWindowStateChanged(newState);
                }
            }
        }

        private void MainWindowOpened(object sender, EventArgs e)
        {
            Logger.Info("MainWindow Opend", true);
            MainController.Instance.IsOpened = true;
            var mainViewModel = (DataContext as MainViewModel)!;
            // Windows only: if the favourites grid still has a zero viewport size when the window
            // opens, it is recalculated once.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                var fav = this.FindControl<FavouritesPage>("FavouritesPage");
                if (fav.SecurityDataGrid.ScrollViewportSize == 0)
                {
                    fav.SecurityDataGrid.CalcViewPortSize();
                }
            }

            // The guest and new-user branches exclude each other through IsGuest, yet both depend
            // on IsNeedGuestInvitation. ShowDialog is not awaited, so this method returns while
            // the dialog is open.
            if (DataCenter.Current.UserToken.IsGuest && mainViewModel.IsNeedGuestInvitation)
            {
                PrivotecCbas.Current.SendShow("游客", "邀请函");
                GuestInvitationView guestInvitationView = new();
                // The mask is enabled on every OS except Mac.
                guestInvitationView.SetMask(ApplicationHelpers.GetOSType() != Util.OSType.Mac);
                guestInvitationView.ShowDialog(this);
            }

            if (!DataCenter.Current.UserToken.IsGuest && MainController.Instance.IsFirstTimeLogin && mainViewModel.IsNeedGuestInvitation)
            {
                PrivotecCbas.Current.SendShow("新用户福利");
                NewUserRecommendView newUserRecommendView = new();
                newUserRecommendView.ShowDialog(this);
            }
        }

        private void TitlePageTagPanelClickHandler(object sender, RoutedEventArgs args)
        {
            if (args.Source is PageTag { } sendTag)
            {
                var oldSelectedTab = MainController.Instance.MainViewModel.SelectedTabIndex;
                // The tag's Tag value becomes the tab index. Convert.ToInt32 turns a null Tag into
                // 0 and throws if the value is not numeric.
                MainController.Instance.MainViewModel.SelectedTabIndex = Convert.ToInt32(sendTag.Tag);
                // When CEF failed to initialise, the stock-picking tab is undone. For example,
                // going from index 0 to the tag's index and back to 0 means bindings see two
                // changes.
                if (sendTag.Name.ToString() == "StockPickingPageTag" && !CefControl.IsInitCefSuccess)
                {
                    MainController.Instance.MainViewModel.SelectedTabIndex = oldSelectedTab;
                }
            }
        }

        void RegisterHotKey()
        {
            // These keys are handled by the view model's MainWindowHotKey handler at window level.
            this.RegisterWindowHotKey(MainController.Instance.MainViewModel.MainWindowHotKey, [
                new(Key.F3),
                new(Key.F4),
                new(Key.F6),
                new(Key.F12),
                new(Key.Escape),
            ]);

            ElfKeyBoard elfKeyBoard = this.Find<ElfKeyBoard>("elfKeyBoard");
            // These keys are tied to the keyboard-elf control and go to its view model's handler.
            this.WindowRegisterControlHotKey(elfKeyBoard, MainController.Instance.MainViewModel.ElfKeyBoardViewModel.ElfKeyBoardHotKey, [
                new(Key.Escape),
                new(Key.Up),
                new(Key.Down),
                new(Key.Enter),
                new(Key.Back),
            ]);
            var securityTab = this.FindControl<TabItem>("securityTab");
            // Page Down and Page Up on the security tab move the security list forward and back.
            this.WindowRegisterControlHotKey(securityTab, (_, _) =>
            {
                MainController.Instance.MainViewModel.QuoteViewModel.SecurityListViewModel.SelectNextSecurity();
            }, [
                    new(Key.PageDown)
                ]);
            this.WindowRegisterControlHotKey(securityTab, (_, _) =>
            {
                MainController.Instance.MainViewModel.QuoteViewModel.SecurityListViewModel.SelectPreviousSecurity();
            }, [
                    new(Key.PageUp)
                ]);
            this.WindowRegisterControlHotKey(securityTab, MainController.Instance.MainViewModel.QuoteViewModel.TabItemHotKey, [
                new(Key.F5),
                new(Key.Enter),
                new(Key.F10),
                new(Key.Insert),
                new(Key.Delete),
                new(Key.W, KeyModifiers.Control),

            ]);

            // Alt+Q opens the security tag window from anywhere in the window.
            this.RegisterWindowHotKey(Key.Q, KeyLeftAltAndQHandle, KeyModifiers.Alt);
        }
        private void FeedBackPointerPressed(object sender, PointerPressedEventArgs e)
        {
            // The usage event is sent before the browser opens.
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "底部栏", "反馈");
            var version = ApplicationHelpers.GetExeVersion();
            // The feedback address carries the executable version and the current user ID, and the
            // page is opened in Chrome.
            var url = $"http://feedback.example/liuyan/new/wen/version/3/clientver/{version}/userid/{ApplicationHelpers.GetUserID()}/projectid/153";
            BrowserCommand.OpenUrl(url, WebBrowser.Chrome);
        }

        private void OpenHelpCenter(object sender, PointerPressedEventArgs e)
        {
            var position = e.GetCurrentPoint(this);
            // Only a left-button press opens help; IsOpenedNewUrl is set after the browser call.
            if (position.Properties.IsLeftButtonPressed)
            {
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "底部栏", "帮助中心");
                var url = (DataContext as MainViewModel).HelpUrl;
                BrowserCommand.OpenUrlMaxWindow(url);
                (DataContext as MainViewModel).IsOpenedNewUrl = true;
            }
        }

        private void SearchClick(object sender, RoutedEventArgs e)
        {
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "底部栏", "键盘精灵");
            // Search text and old results are cleared before the popup opens, so each search
            // starts empty; Result may be null.
            MainController.Instance.MainViewModel.ElfKeyBoardViewModel.SearchText = string.Empty;
            MainController.Instance.MainViewModel.ElfKeyBoardViewModel.Result?.Clear();
            MainController.Instance.MainViewModel.ElfKeyBoardViewModel.IsOpen = true;
        }

        private void ConnectedClick(object sender, RoutedEventArgs e)
        {
            if (sender is PrivotecIcon icon)
            {
                // The popup is anchored to the clicked icon, then the server list is refreshed.
                _privotecServerAddresses.Open(icon);
                (DataContext as MainViewModel).ServerAddressesViewModel.UpdateServers();
            }
        }

        private void TabControl_SelectionChanged(object? sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from nested selectors, so only the main tab control
            // counts, and only when a TabItem was added.
            if (e.Source is TabControl { Name: "mainWindowTab" } && e.AddedItems is { Count: > 0 } && e.AddedItems[0] is TabItem)
            {
                (e.AddedItems[0] as TabItem).Focusable = true;
                (e.AddedItems[0] as TabItem).Focus();
            }
        }

        /// <summary>
        /// Ignores the sender and the event arguments.
        /// </summary>
        private void KeyLeftAltAndQHandle(object sender, HotKeyEventArgs e)
        {
            MainController.Instance.OpenSecurityTagWindow();
        }
    }
}
