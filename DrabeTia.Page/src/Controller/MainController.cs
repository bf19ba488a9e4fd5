/*
 * Process-wide controller that holds the main view model, the watchlist service and the shared
 * UserConfig. Initialize must run before AddStock, SwitchSecurity or NavigateTo, because those
 * dereference SelfStock and MainViewModel. Shutdown starts in CloseMainWindow, which hides the
 * window, sets IsClosing and later runs Closed(true) on the UI thread. Closed pushes data, saves
 * UserConfig and exits; Close separately logs off the data sessions. The status getters read
 * UserConfig or the self-block settings and return on/off text, treating missing entries as off.
 */
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Glue;
using Privotec.SelfStock.Common.Interface;

using DrabeTia.Glue;
using DrabeTia.Glue.SelfBlock;
using DrabeTia.Page.Helpers;
using DrabeTia.Page.ViewModels;
using DrabeTia.Page.Views;
using DrabeTia.Util;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using static DrabeTia.Page.Controller.MainController;

namespace DrabeTia.Page.Controller
{
    public class MainController
    {
        public bool IsFirstTimeLogin { get; private set; }
        public MainViewModel MainViewModel { get; set; }
        public ISelfStockService SelfStock { get; private set; }

        /// <summary>
        /// Static and shared. The two properties below fetch their sections from it on every
        /// access, so they follow whatever UserConfig holds at that moment.
        /// </summary>
        public static UserConfig UserConfig { get; } = UserConfig.Instance;
        public static IndicatorConfig IndicatorConfigs => UserConfig.IndicatorConfig;
        public static HandicapStatusConfig HandicapStatusConfig => UserConfig.HandicapStatusConfig;

        public IEnumerable<BlockStockItem> SelfBlocks { get; set; }
        /// <summary>
        /// Backed by SelfBlockConfig.json with a built-in default. Callers below call Load()
        /// whenever they need a flag instead of keeping a copy in this class.
        /// </summary>
        public ConfigManager<SelfBlockSetting> SelfBlockSetting = new ConfigManager<SelfBlockSetting>("SelfBlockConfig.json", Resources.DefaultConfigs.SelfBlock);
        /// <summary>
        /// Set to true by CloseMainWindow and never reset in this class.
        /// </summary>
        public bool IsClosing { get; set; } = false;
        public long SelfStockVersion { get; set; } = 0;
        /// <summary>
        /// 决定是否真正登录并手动添加自选股列表
        /// </summary>
        public bool IsOpened { get; set; } = false;
        /// <summary>
        /// The private constructor plus the static Instance make one shared controller. SelfStock
        /// and MainViewModel stay null until Initialize runs.
        /// </summary>
        private MainController()
        {
            // The history-trend window that the quote page asks for through the SDK's callback helper.
            Privotec.Sdk.TrendCallBackHelper.Instance.HistoryTrendWindow += NewHistoryTrendManager.DoShowHistoryTrendWindow;
            Privotec.Sdk.TrendCallBackHelper.Instance.HideHistoryTrendWindow += NewHistoryTrendManager.DoHideHistoryTrendWindow;
            Privotec.Sdk.TrendCallBackHelper.Instance.IsHistoryTrendWindowVisible += NewHistoryTrendManager.GetHistoryTrendWindowVisible;
        }
        public static MainController Instance { get; } = new MainController();

        public delegate void DelegateSortArgsChanged(SortArgs sortArgs);

        /// <summary>
        /// Adds to the watchlist through the service given to Initialize, passing the current
        /// AddNewItemToTop flag.
        /// </summary>
        public void AddStock(Security sec)
        {
            SelfStock.Add(sec, SelfBlockSetting.Load().AddNewItemToTop);
        }
        public void Initialize(ISelfStockService selfStockService, Func<MainViewModel> mainViewModelCreate = null)
        {
            // A login counts as the first when no user folder exists yet for the account. This
            // reads DataCenter.Current.UserToken, so a token must already be set.
            IsFirstTimeLogin = !AppPath.IsUserFolderExists(DataCenter.Current.UserToken.Info.Account);
            SelfStock = selfStockService;

            // Without a factory a default MainViewModel is built; otherwise whatever the factory
            // returns becomes MainViewModel.
            if (mainViewModelCreate == null)
            {
                MainViewModel = new MainViewModel();
            }
            else
            {
                MainViewModel = mainViewModelCreate?.Invoke();
            }

        }
        /// <summary>
        /// 关闭的时候清理一些资源
        /// </summary>
        public void Close()
        {


            // Sessions are logged off only when a user token exists. Each one is matched as V2 or
            // V3, and any other session type is left untouched.
            if (DataCenter.Current.UserToken != null)
            {
                Logger.Info("Start clear push job.");

                foreach (var item in DataCenter.Current.CurrentAllSessions)
                {
                    if (item is DataSessionV2 session)
                    {
                        session.LogOff();
                    }
                    else if (item is DataSessionV3 sessionV3)
                    {
                        sessionV3.LogOff();
                    }
                }

            }
        }

        /// <summary>
        /// With no user token it logs and returns without pushing or saving. Otherwise it pushes
        /// status data, then all data, then saves UserConfig, and only then ends the app, so
        /// settings are stored before exit.
        /// </summary>
        public void Closed(bool IsForce = false)
        {
            try
            {
                if (DataCenter.Current.UserToken == null)
                {
                    Logger.Info("DataCenter cleared before closing window.");
                    return;
                }
                Logger.Info("Start Push Cbas Status Datas.");
                try
                {
                    PrivotecCbas.Current.PushStatusData();

                    Logger.Info("Start Push Cbas All Datas.");

                    PrivotecCbas.Current.PushAll();
                }
                catch (Exception pushEx)
                {
                    Logger.Warning(pushEx.Message + pushEx.StackTrace);
                }
                Logger.Info("Start saving UserConfig.");

                UserConfig.Save();

                // A forced close ends the process at once, so the lifetime Shutdown below runs
                // only when IsForce is false.
                if (IsForce)
                {
                    Environment.Exit(0);
                }

                ((IClassicDesktopStyleApplicationLifetime)Application.Current.ApplicationLifetime).Shutdown(0);

            }
            catch (Exception ex)
            {
                // Any failure in saving or shutting down is logged; a forced close still ends the
                // process, otherwise the app can keep running when a step above throws.
                Logger.Warning(ex.Message + ex.StackTrace);
                if (IsForce)
                {
                    Environment.Exit(0);
                }
            }

        }

        /// <summary>
        /// Applies the state to the first MainWindow among the lifetime's windows; nothing happens
        /// if none is open.
        /// </summary>
        internal void ChangeMainWindowState(WindowState state)
        {
            var app = ((IClassicDesktopStyleApplicationLifetime)Application.Current.ApplicationLifetime);
            var mainWindow = app.Windows.FirstOrDefault(w => w is MainWindow);

            if (mainWindow is not null)
            {
                mainWindow.WindowState = state;
            }
        }

        internal void CloseMainWindow()
        {
            Logger.Info("Start CloseMainWindow");
            var app = ((IClassicDesktopStyleApplicationLifetime)Application.Current.ApplicationLifetime);
            var mainWindow = app.Windows.FirstOrDefault(w => w is MainWindow);

            // Set even when no main window is found, and in that case no exit is scheduled.
            IsClosing = true;

            if (mainWindow is not null)
            {
                mainWindow.Hide();
                mainWindow.ShowInTaskbar = false;

                // After a 100 ms pause on a pool thread, Closed(true) is posted back to the UI
                // thread, and it ends the process through Environment.Exit.
                Task.Run(() =>
                {
                    Thread.Sleep(100);
                    Dispatcher.UIThread.InvokeAsync(() =>
                    {
                        Closed(true);
                    });
                    // Logged once the call is queued, not after Closed has run, because
                    // InvokeAsync is not awaited.
                    Logger.Info("End CloseMainWindow");
                });
            }
        }

        /// <summary>
        /// Contains no await, so it runs synchronously and returns a completed task. A null
        /// security is logged and ignored; otherwise the quote view model is told to watch it, with
        /// sender passed through.
        /// </summary>
        public async Task SwitchSecurity(Security security, object sender = null)
        {
            if (security == null)
            {
                Logger.Info("SwitchSecurity security is NullOrEmpty");
                return;
            }

            MainViewModel.QuoteViewModel.OutSideSetWatchSecurity(sender, security);
        }

        public void NavigateTo(int v)
        {
            MainViewModel.SelectedTabIndex = v;
        }

        public string GetSimpleF10Status()
        {
            // Walks the SHSZ settings, then the Tool menu, then the SimpleF10 item. A missing
            // level at any step yields null through the ?. chain, which reads as off.
            var currentMenuStatus = UserConfig.TrendMenuConfig.MenuSettings?.FirstOrDefault(t => t.Identity.Equals("SHSZ"))?.Menus?.FirstOrDefault(t => t.Identity.Equals("Tool"))?.MenuItems?.FirstOrDefault(t => t.Identity.Equals("SimpleF10"));
            return currentMenuStatus?.IsSelected == true ? "打开" : "关闭";
        }

        public string GetHandicapAmountStatus()
        {
            // Same lookup over the HandicapStatus settings, the BidAskMenu menu and the Price
            // item.
            var currentMenuStatus = UserConfig.BidAskMenu.MenuSettings?.FirstOrDefault(t => t.Identity.Equals("HandicapStatus"))?.Menus?.FirstOrDefault(t => t.Identity.Equals("BidAskMenu"))?.MenuItems?.FirstOrDefault(t => t.Identity.Equals("Price"));
            return currentMenuStatus?.IsSelected == true ? "打开" : "关闭";
        }

        public string GetFullScreenStatus()
        {
            string status;

            // Each panel starts as Hide, so a missing config entry counts as hidden.
            EnumShowOrHide layoutWatchListBox = EnumShowOrHide.Hide;
            EnumShowOrHide layoutQuoteDetailLayout = EnumShowOrHide.Hide;
            EnumShowOrHide layoutNewsInfoListBox = EnumShowOrHide.Hide;

            var currentMenuStatus = UserConfig.HandicapStateConfig.HandicapStates;
            var layoutWatchListBoxItem = currentMenuStatus?.FirstOrDefault(item => item.Identity == "WatchListBox");

            var layoutQuoteDetailLayoutItem = currentMenuStatus?.FirstOrDefault(item => item.Identity == "QuoteDetailLayout");
            var layoutWNewsInfoListBoxItem = currentMenuStatus?.FirstOrDefault(item => item.Identity == "NewsInfoListBox");

            if (layoutWatchListBoxItem != null)
            {
                layoutWatchListBox = layoutWatchListBoxItem.State;
            }

            if (layoutQuoteDetailLayoutItem != null)
            {
                layoutQuoteDetailLayout = layoutQuoteDetailLayoutItem.State;
            }

            if (layoutWNewsInfoListBoxItem != null)
            {
                layoutNewsInfoListBox = layoutWNewsInfoListBoxItem.State;
            }
            
            // Gives on only when all three panels are Show. For example, list and detail shown but
            // news hidden or absent gives off.
            if (layoutWatchListBox == EnumShowOrHide.Show && layoutQuoteDetailLayout == EnumShowOrHide.Show && layoutNewsInfoListBox == EnumShowOrHide.Show) 
            {
                status = "打开";
            }
            else
            {
                status = "关闭";
            }
            return status;
        }

        public string GetLeftBarStatus()
        {
            EnumShowOrHide layoutWatchListBox = EnumShowOrHide.Hide;
            var leftBarStatus = UserConfig.HandicapStateConfig.HandicapStates;
            var layoutWatchListBoxItem = leftBarStatus?.FirstOrDefault(item => item.Identity == "WatchListBox");
            if (layoutWatchListBoxItem != null)
            {
                layoutWatchListBox = layoutWatchListBoxItem.State;
            }
            // Hide, including a missing WatchListBox entry, maps to the on text, and Show maps to
            // off.
            return layoutWatchListBox.Equals(EnumShowOrHide.Hide) ? "打开" : "关闭";
        }

        public string GetRightBarStatus()
        {
            EnumShowOrHide layoutQuoteDetailLayout = EnumShowOrHide.Hide;
            var rightBarStatus = UserConfig.HandicapStateConfig.HandicapStates;
            var layoutQuoteDetailLayoutItem = rightBarStatus?.FirstOrDefault(item => item.Identity == "QuoteDetailLayout");
            if (layoutQuoteDetailLayoutItem != null)
            {
                layoutQuoteDetailLayout = layoutQuoteDetailLayoutItem.State;
            }
            // Same mapping as the left bar, applied to QuoteDetailLayout.
            return layoutQuoteDetailLayout.Equals(EnumShowOrHide.Hide) ? "打开" : "关闭" ;
        }

        public string GetChineseAllStockCYBFilterStatus()
        {
            // Reads the whole-market filter flags. A missing entry, or a State that is not true,
            // gives off, and the next three methods repeat this for other identities.
            var startBlockIsFiltered = UserConfig.StockAFilterBlockConfig.FilterBlockStates?.FirstOrDefault(item => item.Identity.Equals("StartBlockIsFiltered"));
            if (startBlockIsFiltered != null)
            {
                return startBlockIsFiltered.State == true ? "打开" : "关闭";
            }
            else
            {
                return "关闭";
            }
        }

        public string GetChineseAllStockKCBFilterStatus()
        {
            var scienceAndTechnologyBlockIsFiltered = UserConfig.StockAFilterBlockConfig.FilterBlockStates?.FirstOrDefault(item => item.Identity.Equals("ScienceAndTechnologyBlockIsFiltered"));
            if (scienceAndTechnologyBlockIsFiltered != null)
            {
                return scienceAndTechnologyBlockIsFiltered.State == true ? "打开" : "关闭";
            }
            else
            {
                return "关闭";
            }
        }

        public string GetChineseAllStockSTFilterStatus()
        {
            var sTBlockIsFiltered = UserConfig.StockAFilterBlockConfig.FilterBlockStates?.FirstOrDefault(item => item.Identity.Equals("STBlockIsFiltered"));
            if (sTBlockIsFiltered != null)
            {
                return sTBlockIsFiltered.State == true ? "打开" : "关闭";
            }
            else
            {
                return "关闭";
            }
        }

        public string GetChineseAllStockNewFilterStatus()
        {
            var newBlockIsFiltered = UserConfig.StockAFilterBlockConfig.FilterBlockStates?.FirstOrDefault(item => item.Identity.Equals("NewBlockIsFiltered"));
            if (newBlockIsFiltered != null)
            {
                return newBlockIsFiltered.State == true ? "打开" : "关闭";
            }
            else
            {
                return "关闭";
            }
        }

        public string GetChineseAllStockNewDaysFilterStatus()
        {
            var newBlockIsFiltered = UserConfig.StockAFilterBlockConfig.FilterBlockStates?.FirstOrDefault(item => item.Identity.Equals("NewBlockIsFiltered"));
            int days = 1;
            if (newBlockIsFiltered != null)
            {
                // A missing entry or Days below 1 gives 1. For example, Days 0 gives "1" and Days
                // 5 gives "5".
                days = newBlockIsFiltered.Days <= 0 ? 1 : newBlockIsFiltered.Days;
            }
            return days.ToString();
        }

        public string GetChineseBlockCYBFilterStatus()
        {
            // The block-list variants read HsBlockFilterBlockConfig, using the same identities and
            // the same off default.
            var startBlockIsFiltered = UserConfig.HsBlockFilterBlockConfig.FilterBlockStates?.FirstOrDefault(item => item.Identity.Equals("StartBlockIsFiltered"));
            if (startBlockIsFiltered != null)
            {
                return startBlockIsFiltered.State == true ? "打开" : "关闭";
            }
            else
            {
                return "关闭";
            }
        }

        public string GetChineseBlockKCBFilterStatus()
        {
            var scienceAndTechnologyBlockIsFiltered = UserConfig.HsBlockFilterBlockConfig.FilterBlockStates?.FirstOrDefault(item => item.Identity.Equals("ScienceAndTechnologyBlockIsFiltered"));
            if (scienceAndTechnologyBlockIsFiltered != null)
            {
                return scienceAndTechnologyBlockIsFiltered.State == true ? "打开" : "关闭";
            }
            else
            {
                return "关闭";
            }
        }

        public string GetChineseBlockSTFilterStatus()
        {
            var sTBlockIsFiltered = UserConfig.HsBlockFilterBlockConfig.FilterBlockStates?.FirstOrDefault(item => item.Identity.Equals("STBlockIsFiltered"));
            if (sTBlockIsFiltered != null)
            {
                return sTBlockIsFiltered.State == true ? "打开" : "关闭";
            }
            else
            {
                return "关闭";
            }
        }

        public string GetChineseBlockNewFilterStatus()
        {
            var newBlockIsFiltered = UserConfig.HsBlockFilterBlockConfig.FilterBlockStates?.FirstOrDefault(item => item.Identity.Equals("NewBlockIsFiltered"));
            if (newBlockIsFiltered != null)
            {
                return newBlockIsFiltered.State == true ? "打开" : "关闭";
            }
            else
            {
                return "关闭";
            }
        }

        public string GetChineseBlockNewDaysFilterStatus()
        {
            var newBlockIsFiltered = UserConfig.HsBlockFilterBlockConfig.FilterBlockStates?.FirstOrDefault(item => item.Identity.Equals("NewBlockIsFiltered"));
            int days = 1;
            if (newBlockIsFiltered != null)
            {
                // Same clamping as the whole-market version.
                days = newBlockIsFiltered.Days <= 0 ? 1 : newBlockIsFiltered.Days;
            }
            return days.ToString();
        }

        public string GetRiseRateShowSatus()
        {
            return SelfBlockSetting.Load().DisplayRiseRate ? "打开" : "关闭";
        }

        public string GetAddSecurityToTopSatus()
        {
            return SelfBlockSetting.Load().AddNewItemToTop ? "打开" : "关闭";
        }

        public void OpenDebugWindow()
        {
            // A new window is created on every call and is set topmost after it is shown.
            var win = new DebugWindow();
            win.Show();
            win.Topmost = true;
        }
        /// <summary>
        /// Kept so that a visible tag window is not opened twice; a hidden one is replaced by a new
        /// window.
        /// </summary>
        SecurityTagWindow _securityTagWindow;
        public void OpenSecurityTagWindow()
        {
            //防止频繁打开窗口
            if (_securityTagWindow != null && _securityTagWindow.IsVisible)
            {
                return;
            }
            _securityTagWindow = new SecurityTagWindow() { Topmost = true, Focusable = true };
            _securityTagWindow.Show(((IClassicDesktopStyleApplicationLifetime)Avalonia.Application.Current.ApplicationLifetime).MainWindow);
            _securityTagWindow.Focus();
        }
    }
}
