/*
 * A single process-wide controller that ties the Avalonia main window's lifetime to the data
 * sessions and the shared user configuration. Initialize must run before the other members are
 * used: it records whether the account's user folder already exists, stores the watchlist service
 * and builds the main view model, which AddStock, SwitchSecurity and NavigateTo later dereference
 * without checks. Shutdown runs from CloseMainWindow, which hides the window and after a short
 * delay queues a forced Closed on the UI thread; Close separately logs off the open data sessions.
 * Most remaining methods read one flag from UserConfig or the self-block settings and return "打开"
 * (on) or "关闭" (off), falling back to a default when the entry is missing.
 */
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using DrabeTia.Glue;
using DrabeTia.Page.ViewModels;
using DrabeTia.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Application = Avalonia.Application;
using Privotec.Core.DataModel;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Core.Protocols.V3;
using Privotec.Cbas;
using Privotec.Base;
using Privotec.SelfStock.Common.Interface;
using DrabeTia.Resources;
using DrabeTia.Page.Helpers;
using DrabeTia.Page.Views;
using Avalonia.Input;
using ReactiveUI;
using Privotec.Core.Common;
using DrabeTia.Page.Constant;
using Privotec.Glue;
using Privotec.Glue.Indicator;

namespace DrabeTia.Page.Controller {
    public class MainController {
        /// <summary>
        /// Bound once to UserConfig.Instance; IndicatorConfigs and HandicapStatusConfig below read
        /// through it on every access, so they follow whatever that object currently holds.
        /// </summary>
        public static UserConfig UserConfig { get; } = UserConfig.Instance;
        public bool IsClosing { get; set; }
        public bool IsFirstTimeLogin { get; private set; }
        public long SelfStockVersion { get; set; }
        public MainViewModel? MainViewModel { get; set; }
        public ISelfStockService? SelfStock { get; private set; }
        public delegate void DelegateSortArgsChanged(Privotec.Core.SortArgs sortArgs);
        public bool IsOpened { get; set; }
        /// <summary>
        /// Holds the last opened tag window so OpenSecurityTagWindow can keep at most one visible
        /// at a time.
        /// </summary>
        private SecurityTagWindow? _securityTagWindow;
        public static DrabeTia.Glue.IndicatorConfig IndicatorConfigs { get { return UserConfig.IndicatorConfig; } }
        public static DrabeTia.Glue.HandicapStatusConfig HandicapStatusConfig { get { return UserConfig.HandicapStatusConfig; } }
        /// <summary>
        /// The private constructor makes this the only instance; state such as SelfStock and
        /// MainViewModel stays empty until Initialize runs.
        /// </summary>
        public static MainController Instance { get; } = new MainController();
        public IEnumerable<BlockStockItem>? SelfBlocks { get; internal set; }
        /// <summary>
        /// Backed by "SelfBlockConfig.json" with built-in defaults; callers here call Load() at
        /// each use instead of keeping the result.
        /// </summary>
        public Helpers.ConfigManager<DrabeTia.Glue.SelfBlock.SelfBlockSetting> SelfBlockSetting = new("SelfBlockConfig.json", Resources.DefaultConfigs.SelfBlock);

        private MainController() {
        }

        // 添加自选股
        public void AddStock(Security sec) {
            // Throws if Initialize has not set SelfStock; the current AddNewItemToTop setting is
            // passed along with the security.
            SelfStock!.Add(sec, SelfBlockSetting.Load().AddNewItemToTop);
        }

        public void Initialize(ISelfStockService selfStockService, Func<MainViewModel>? mainViewModelCreate = null) {
            // Needs DataCenter.Current.UserToken to be set, since Info.Account is dereferenced
            // without a null check; evaluated once per Initialize call.
            IsFirstTimeLogin = !AppPath.IsUserFolderExists(DataCenter.Current.UserToken.Info.Account);
            SelfStock = selfStockService;
            // A supplied factory lets callers provide their own view model; otherwise the default
            // constructor is used.
            MainViewModel = mainViewModelCreate != null ? mainViewModelCreate() : new MainViewModel();
        }

        internal void Close() {
            // Sessions are logged off only while a user token exists; sessions of any type other
            // than the two checked are left alone.
            if (DataCenter.Current.UserToken != null) {
                Logger.Info("Start clear push job.", true);
                foreach (var session in DataCenter.Current.CurrentAllSessions) {
                    if (session is DataSessionV2 sessionv1)
                        sessionv1.LogOff();
                    else if (session is DataSessionV3 sessionv2)
                        sessionv2.LogOff();
                }
            }
        }

        internal void Closed(bool IsForce) {
            try {
                // If the token was already cleared, nothing is pushed or saved and the application
                // is not shut down here.
                if (DataCenter.Current.UserToken == null) {
                    Logger.Info("DataCenter cleared before closing window.", true);
                    return;
                }
                // Order is status data push, full push, then config save, so a push that throws
                // skips the save and falls to the catch.
                Logger.Info("Start Push Cbas Status Datas.", true);
                PrivotecCbas.Current.PushStatusData();
                Logger.Info("Start Push Cbas All Datas.", true);
                PrivotecCbas.Current.PushAll();

                // 保存用户配置信息
                Logger.Info("Start saving UserConfig.", true);
                UserConfig.Save();

                // When forced, the process ends right after saving, so the Shutdown call below is
                // reached only for a non-forced close.
                if (IsForce) {
                    //在用户退出时直接结束进程
                    System.Environment.Exit(0);
                }
                (Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)!.Shutdown(0);
            } catch (Exception ex) {
                // A non-forced close that fails only logs and leaves the application running; a
                // forced one still exits.
                Logger.Warning(ex.Message + ex.StackTrace, true);
                if (IsForce) {
                    //在用户退出时直接结束进程
                    System.Environment.Exit(0);
                }
            }
        }

        internal void ChangeMainWindowState(WindowState state) {
            // Picks the first MainWindow among the desktop lifetime's windows; First throws if no
            // such window is open.
            var window = (Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)!.Windows.First((w) => w is MainWindow);
            if (window is not null)
                window.WindowState = state;
        }

        internal void CloseMainWindow() {
            Logger.Info("Start CloseMainWindow", true);
            var app = (Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)!;
            var window = app.Windows.First((w) => w is MainWindow);
            // Set before the window hides and never reset in this class.
            IsClosing = true;

            if (window is not null) {
                window.Hide();
                window.ShowInTaskbar = false;
                // The background task waits 100 ms, then posts Closed(IsForce: true) to the UI
                // thread; InvokeAsync is not awaited, so "End CloseMainWindow" can be logged
                // before Closed runs.
                Task.Run(() => {
                    Thread.Sleep(100);
                    Dispatcher.UIThread.InvokeAsync(() => {
                        Closed(IsForce: true);
                    });
                    Logger.Info("End CloseMainWindow", true);
                });
            }
        }

        /// <summary>
        /// 选择股票
        /// </summary>
        /// <param name="security"></param>
        /// <param name="sender"></param>
        /// <returns></returns>
        public async Task SwitchSecurity(Security security, object sender = null!) {
            // A null security is logged and ignored, so no watch change reaches the quote view.
            if (security == null) {
                Logger.Info("SwitchSecurity security is NullOrEmpty", true);
                return;
            }
            // Relies on MainViewModel being set by Initialize; the sender is forwarded so the
            // quote view model receives the caller along with the security.
            MainViewModel.QuoteViewModel.OutSideSetWatchSecurity(sender, security);
        }
        public void NavigateTo(int v) {
            // The index is assigned as given, with no range check here.
            MainViewModel.SelectedTabIndex = v;
        }
        public string GetSimpleF10Status() {
            // Walks the SHSZ setting, then its Tool menu, then the SimpleF10 item; a missing level
            // at any step yields null, which reads as off.
            var simpleF10 = UserConfig.TrendMenuConfig.MenuSettings?.FirstOrDefault(t => t.Identity.Equals("SHSZ"))?.Menus?.FirstOrDefault(t => t.Identity.Equals("Tool"))?.MenuItems?.FirstOrDefault(t => t.Identity.Equals("SimpleF10"));
            if (!(simpleF10?.IsSelected ?? false)) {
                return "关闭";
            } else {
                return "打开";
            }
        }

        public string GetHandicapAmountStatus() {
            // Same walk through HandicapStatus, BidAskMenu and Price; a missing level or
            // unselected item gives off.
            var handicapAmount = UserConfig.BidAskMenu.MenuSettings?.FirstOrDefault((t) => t.Identity.Equals("HandicapStatus"))?.Menus?.FirstOrDefault((t) => t.Identity.Equals("BidAskMenu"))?.MenuItems?.FirstOrDefault((t) => t.Identity.Equals("Price"));
            if (!(handicapAmount?.IsSelected ?? false)) {
                return "关闭";
            } else {
                return "打开";
            }
        }

        /// <summary>
        /// Reports on only when the watchlist, quote detail and news panels are all hidden; a panel
        /// with no saved entry counts as shown.
        /// </summary>
        public string GetFullScreenStatus() {
            string status = "";
            EnumShowOrHide leftBarState = EnumShowOrHide.Show;
            EnumShowOrHide rightBarState = EnumShowOrHide.Show;
            EnumShowOrHide bottomBarState = EnumShowOrHide.Show;
            var hidenStates = UserConfig.HandicapStateConfig.HandicapStates;
            var item = hidenStates.FirstOrDefault(item => item.Identity == "WatchListBox");
            var item2 = hidenStates.FirstOrDefault(item => item.Identity == "QuoteDetailLayout");
            var item3 = UserConfig.HandicapStateConfig.HandicapStates.FirstOrDefault(item => item.Identity == "NewsInfoListBox");
            if (item != null)
                leftBarState = item.State;
            if (item2 != null)
                rightBarState = item2.State;
            if (item3 != null)
                bottomBarState = item3.State;

            // Example: left and right entries are Hide but there is no NewsInfoListBox entry, so
            // bottom stays Show and the result is "关闭".
            if (leftBarState.Equals(EnumShowOrHide.Hide) && rightBarState.Equals(EnumShowOrHide.Hide) && bottomBarState.Equals(EnumShowOrHide.Hide))
                status = "打开";
            else
                status = "关闭";

            return status;
        }
        /// <summary>
        /// Missing entry means shown, so the label is on; any saved state other than Show gives
        /// off.
        /// </summary>
        public string GetLeftBarStatus() {
            EnumShowOrHide leftBarState = EnumShowOrHide.Show;
            var item = UserConfig.HandicapStateConfig.HandicapStates.FirstOrDefault(item => item.Identity == "WatchListBox");
            if (item != null)
                leftBarState = item.State;
            if (!leftBarState.Equals(EnumShowOrHide.Show))
                return "关闭";
            else
                return "打开";
        }
        public string GetRightBarStatus() {
            EnumShowOrHide rightBarState = EnumShowOrHide.Show;
            var item = UserConfig.HandicapStateConfig.HandicapStates.FirstOrDefault(item => item.Identity == "QuoteDetailLayout");
            if (item != null)
                rightBarState = item.State;
            if (!rightBarState.Equals(EnumShowOrHide.Show))
                return "关闭";
            else
                return "打开";
        }
        /// <summary>
        /// The four StockAFilterBlockConfig getters share this shape: no entry for the identity
        /// gives off, otherwise State decides.
        /// </summary>
        public string GetChineseAllStockCYBFilterStatus() {
            var data = UserConfig.StockAFilterBlockConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals("StartBlockIsFiltered"));
            if (data != null) {
                if (!data.State) {
                    return "关闭";
                } else {
                    return "打开";
                }
            } else {
                return "关闭";
            }
        }
        public string GetChineseAllStockKCBFilterStatus() {
            var data = UserConfig.StockAFilterBlockConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals("ScienceAndTechnologyBlockIsFiltered"));
            if (data != null) {
                if (!data.State) {
                    return "关闭";
                } else {
                    return "打开";
                }
            } else {
                return "关闭";
            }
        }
        public string GetChineseAllStockSTFilterStatus() {
            var data = UserConfig.StockAFilterBlockConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals("STBlockIsFiltered"));
            if (data != null) {
                if (!data.State) {
                    return "关闭";
                } else {
                    return "打开";
                }
            } else {
                return "关闭";
            }
        }
        public string GetChineseAllStockNewFilterStatus() {
            var data = UserConfig.StockAFilterBlockConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals("NewBlockIsFiltered"));
            if (data != null) {
                if (!data.State) {
                    return "关闭";
                } else {
                    return "打开";
                }
            } else {
                return "关闭";
            }
        }
        /// <summary>
        /// Reads Days from the same NewBlockIsFiltered entry as the flag; a missing entry or Days
        /// of zero or less gives "1", while Days 5 gives "5".
        /// </summary>
        public string GetChineseAllStockNewDaysFilterStatus() {
            var data = UserConfig.StockAFilterBlockConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals("NewBlockIsFiltered"));
            int days = 1;
            if (data != null) {
                days = data.Days > 0 ? data.Days : 1;
            }
            return days.ToString();
        }
        /// <summary>
        /// Same four lookups as above but against HsBlockFilterBlockConfig, so the two filter sets
        /// are stored independently.
        /// </summary>
        public string GetChineseBlockCYBFilterStatus() {
            var data = UserConfig.HsBlockFilterBlockConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals("StartBlockIsFiltered"));
            if (data != null) {
                if (!data.State) {
                    return "关闭";
                } else {
                    return "打开";
                }
            } else {
                return "关闭";
            }
        }
        public string GetChineseBlockKCBFilterStatus() {
            var data = UserConfig.HsBlockFilterBlockConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals("ScienceAndTechnologyBlockIsFiltered"));
            if (data != null) {
                if (!data.State) {
                    return "关闭";
                } else {
                    return "打开";
                }
            } else {
                return "关闭";
            }
        }
        public string GetChineseBlockSTFilterStatus() {
            var data = UserConfig.HsBlockFilterBlockConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals("STBlockIsFiltered"));
            if (data != null) {
                if (!data.State) {
                    return "关闭";
                } else {
                    return "打开";
                }
            } else {
                return "关闭";
            }
        }
        public string GetChineseBlockNewFilterStatus() {
            var data = UserConfig.HsBlockFilterBlockConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals("NewBlockIsFiltered"));
            if (data != null) {
                if (!data.State) {
                    return "关闭";
                } else {
                    return "打开";
                }
            } else {
                return "关闭";
            }
        }
        /// <summary>
        /// Same day rule as the StockAFilterBlockConfig version: values below 1 fall back to "1".
        /// </summary>
        public string GetChineseBlockNewDaysFilterStatus() {
            var data = UserConfig.HsBlockFilterBlockConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals("NewBlockIsFiltered"));
            int days = 1;
            if (data != null) {
                days = data.Days > 0 ? data.Days : 1;
            }
            return days.ToString();
        }
        public string GetRiseRateShowSatus() {
            // Loads the setting on each call so the label tracks the latest DisplayRiseRate value.
            if (!SelfBlockSetting.Load().DisplayRiseRate) {
                return "关闭";
            } else {
                return "打开";
            }
        }
        public string GetAddSecurityToTopSatus() {
            // Same flag that AddStock passes to the watchlist service.
            if (!SelfBlockSetting.Load().AddNewItemToTop) {
                return "关闭";
            } else {
                return "打开";
            }
        }
        public void OpenDebugWindow() {
            // A new debug window is created on each call; earlier ones are not tracked or reused.
            var debugWindow = new DebugWindow();
            debugWindow.Show();
            debugWindow.Topmost = true;
        }
        public void OpenSecurityTagWindow() {
            // While a tag window is still visible, a second call returns without creating, showing
            // or focusing anything.
            if (_securityTagWindow != null && _securityTagWindow.IsVisible) return;
            _securityTagWindow = new SecurityTagWindow() { Topmost = true, Focusable = true };
            // Shown with the main window as owner, then focused so it takes keyboard input
            // straight away.
            _securityTagWindow.Show((Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)!.MainWindow);
            _securityTagWindow.Focus();
        }
    }
}
