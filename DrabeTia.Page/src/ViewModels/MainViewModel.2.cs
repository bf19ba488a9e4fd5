/*
 * Main window view model: it owns the child page view models, the window commands, the clock and
 * tab selection, and shows a popup for the latest market commentary. The constructor needs a user
 * token, because it loads that account's security tags, builds the child view models and commands,
 * hooks the online and offline events, and starts the timers. A one-second UI timer copies server
 * time into CurTime. A two-minute timer that does not repeat on its own polls for index commentary
 * and restarts itself after each run. Changing the tab remembers the previous index for Escape and
 * reports the tab label through the CBAS channel.
 */
using System;
using ReactiveUI;
using Avalonia.Controls.Presenters;
using Avalonia.Media;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Helpers;
using System.Threading.Tasks;
using Privotec.Core;
using Privotec.Core.Protocols;
using System.Net.NetworkInformation;
using System.Reactive.Linq;
using Privotec.Sdk;
using System.Linq;
using Privotec.Core.DataModel;
using Privotec.Cbas;
using System.IO;
using DrabeTia.Util.Helpers;
using DrabeTia.Util.Extensions;
using DrabeTia.Util;
using DrabeTia.Widgets;
using Avalonia.Controls;
using System.Timers;
using Avalonia.Controls.Generators;
using DrabeTia.Glue;
using Avalonia.Media.Imaging;
using DrabeTia.Util.Encoding;
using DrabeTia.Resources.Language.Current;
using System.Collections.Concurrent;
using Avalonia.Threading;
using Avalonia.Input;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.Input;

namespace DrabeTia.Page.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first open of the mini board and reused for every later open.
        /// </summary>
        private MiniBoardWindow _miniBoardWindow;
        /// <summary>
        /// Backing field for CurrentSecrity; it never holds a bad security, because the setter
        /// rejects them.
        /// </summary>
        private Security _currentSecurity;
        /// <summary>
        /// 上证指数
        /// </summary>
        private Security ShangHaiIndex { get; } = new Security("USHI", "1A0001");
        /// <summary>
        /// 两分钟执行定时器，请求实时解盘告警
        /// </summary>
        private Timer realtimeMarketAnalysisTimer { get; } = new Timer() { AutoReset = false };
        /// <summary>
        /// Replaced with a new instance on every mini board open.
        /// </summary>
        private WatchAssistViewModel _watchAssistViewModel;
        /// <summary>
        /// Interval in milliseconds for the commentary poll: 120000 ms is 2 minutes.
        /// </summary>
        private const int TWO_MINUTES = 120000;

        /// <summary>
        /// 此变量用于恢复为上次活动的TabIndex
        /// </summary>
        public int LastTabIndex { get; set; } = -1;

        /// <summary>
        /// Raised only when CurrentSecrity actually changes to a valid security, with the new
        /// value.
        /// </summary>
        public event Action<Security> CurrentSecurityChangedEvent;

        private int _selectedTabIndex;

        private string _mainWindowTitle = "同花顺Linux";

        private DateTime curTime;

        private Avalonia.Controls.WindowState windowState = WindowState.Maximized;
        /// <summary>
        /// 最新的时间
        /// 在第一次启动的时候让时间请求尽量早一点
        /// </summary>
        private DateTime realtimeMarketLatestRequestTime = new DateTime(1, 1, 1);

        private Avalonia.Media.Imaging.Bitmap _imageSource;

        private bool _isShowNewVersionTip;

        private bool _isShowNewVersionPoint;

        private string _helpUrl;

        private bool _isOpenedNewUrl;

        /// <summary>
        /// InitSecurityTag runs first because it reads the current user's account to build its
        /// folder. The locator comes from application resources and stays null if no resource is
        /// found.
        /// </summary>
        public MainViewModel()
        {
            _imageSource = PushJobExtension.GetBitmap(Avalonia.Application.Current);
            InitSecurityTag();
            QuoteViewModel = new QuoteViewModel();
            ElfKeyBoardViewModel = new ElfKeyBoardViewModel();
            BottomIndexColumnViewModel = new BottomIndexColumnViewModel();
            HKPageViewModel = new HKPageViewModel();
            ChinesePageViewModel = new ChinesePageViewModel();
            UsaPageViewModel = new UsaPageViewModel();
            ServerAddressesViewModel = new ServerAddressesViewModel();
            if (Avalonia.Application.Current.Resources.TryGetResource("Locator", out object resource))
            {
                if (resource is ViewModelLocator locator)
                {
                    ViewModelLocator = locator;
                }
            }
            CloseCommand = ReactiveCommand.Create(() => Close());
            MinimizeCommand = ReactiveCommand.Create(() => Minimize());
            MaxmizeOrNormalCommand = ReactiveCommand.Create(() => MaxmizeOrNormalHandler());
            TradingCommand = ReactiveCommand.Create(() => OpenTrading());
            OpenSystemSettingCommand = ReactiveCommand.Create(OpenSystemSettingHandler);
            MiniBoardOpenCommand = ReactiveCommand.Create(MiniBoardOpenHandler);
            DataCenter.Current.Onlined += Onlined;
            DataCenter.Current.Offlined += Offlined;
            InitTime();
            // Guests on any OS other than Linux start on tab 2; everyone else starts on tab 0.
            // Assigning through the property also reports the tab label.
            SelectedTabIndex = DataCenter.Current.UserToken.IsGuest && ApplicationHelpers.GetOSType() != OSType.Linux ? 2 : 0;
        }

        public Avalonia.Controls.WindowState WindowState
        {
            get
            {
                return windowState;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref windowState, value);
            }
        }

        public virtual string AppVersion
        {
            get
            {
                return "V" + ApplicationHelpers.GetExeVersion();
            }
        }

        /// <summary>
        /// Setting the same instance, or a null or bad security, is ignored and raises no event.
        /// </summary>
        public Security CurrentSecrity
        {
            get => _currentSecurity;
            set
            {
                if (_currentSecurity == value || Security.IsNullOrBad(value))
                {
                    return;
                }
                _currentSecurity = value;
                CurrentSecurityChangedEvent?.Invoke(_currentSecurity);
            }
        }

        /// <summary>
        /// The DispatcherTimer ticks on the UI thread, so CurTime can be set directly. Stop
        /// followed by Start restarts the two-minute wait from now.
        /// </summary>
        private void InitTime()
        {
            var dt = new Avalonia.Threading.DispatcherTimer();
            dt.Tick += ShowCurTimer;
            dt.Interval = new TimeSpan(0, 0, 0, 1);
            dt.Start();

            realtimeMarketAnalysisTimer.Interval = TWO_MINUTES;
            realtimeMarketAnalysisTimer.Stop();
            realtimeMarketAnalysisTimer.Start();
            realtimeMarketAnalysisTimer.Elapsed += RealtimeMarketAnalysisTimerElapsed;
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed off the UI thread. Because AutoReset is false, the
        /// finally block restarts the timer, so the next poll comes two minutes after this one ends
        /// and polls never overlap. A failed request is logged and polling goes on.
        /// </summary>
        private async void RealtimeMarketAnalysisTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // 请求上证指数的TAPE_READING
                var tapeReadingData = await RequestJalsavanTapeReadingNews(ShangHaiIndex, realtimeMarketLatestRequestTime);
                // The returned data is compared with realtimeMarketLatestRequestTime, which this
                // call may move forward.
                AnalysisRealtimeNews(tapeReadingData);
            }
            catch (Exception ex)
            {
                Logger.Error($"{nameof(RealtimeMarketAnalysisTimerElapsed)} Erroe, exception info: {ex}");
            }
            finally
            {
                realtimeMarketAnalysisTimer.Stop();
                realtimeMarketAnalysisTimer.Start();
            }
        }


        /// <summary>
        /// Security tags are loaded from a per-account folder under the user folder, so each
        /// account keeps its own tags.
        /// </summary>
        private void InitSecurityTag()
        {
            var userFolder = Path.Combine(AppPath.UserFolder, DataCenter.Current.UserToken.Info.Account);
            SecurityTagService.Instance.LoadData(userFolder);
        }

        /// <summary>
        /// Finds the newest item by time, then shows it only if it is later than the last shown
        /// item and no more than 10 minutes old. For example, an item stamped 10:05 seen at 10:12
        /// is 7 minutes old and is shown. The same item seen at 10:16 is 11 minutes old and is
        /// dropped, and the stored time does not move.
        /// </summary>
        private void AnalysisRealtimeNews(Privotec.Core.InfoReplyData reply)
        {

            if (reply.data.Count == 0)
            {
                return;
            }

            int maxIndex = 0;
            // A linear scan keeps the index of the greatest time. On equal times the earlier item
            // is kept, because only a strictly later time replaces it.
            if (reply.data.Count > 1)
            {
                // 保证找到最新的一条新闻
                for (int i = 1; i < reply.data.Count; i++)
                {
                    InfoReplyDataItem infoReplyDataItem = reply.data[i];
                    InfoReplyDataItem pre = reply.data[maxIndex];
                    if (infoReplyDataItem.time.CompareTo(pre.time) > 0)
                    {
                        maxIndex = i;
                    }
                }
            }
            InfoReplyDataItem latestNews = reply.data[maxIndex];
            var replyNewsTime = latestNews.time;
            if (replyNewsTime.CompareTo(realtimeMarketLatestRequestTime) > 0)
            {
                var now = DateTime.Now;
                // 当天10分钟推送
                if (now.Subtract(replyNewsTime).TotalMinutes <= 10)
                {
                    // Moving the stored time forward means the next poll asks only for items after
                    // this one, and stops this item from being shown twice.
                    realtimeMarketLatestRequestTime = replyNewsTime;
                    // Window creation has to happen on the UI thread, because this method is
                    // reached from the timer thread.
                    Dispatcher.UIThread.InvokeAsync(() =>
                    {
                        RealtimeAnalysisBox RealtimeAnalysisControl = new RealtimeAnalysisBox();
                        RealtimeAnalysisControl.Message = latestNews.summary;
                        RealtimeAnalysisControl.MessageTitle = latestNews.title;
                        RealtimeAnalysisControl.Url = latestNews.url;
                        var messageWindow = new PrivotecWindow("实时解盘", RealtimeAnalysisControl, true);
                        messageWindow.CanMin = false;
                        messageWindow.Height = 180;
                        messageWindow.Width = 350;
                        messageWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                        var runningWindow = Avalonia.Application.Current.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime;
                        // Places the popup at the bottom-right of the main window, converting the
                        // layout size to pixels with the DPI scale. For a main window at X 0,
                        // width 1920 and scale 1, X is 0 + (1920 - 350 - 2) * 1 = 1568. Y also
                        // leaves 26 extra units at the bottom.
                        var messageLayX = runningWindow.MainWindow.Position.X + (runningWindow.MainWindow.Width - messageWindow.Width - 2) * Formulas.GetDpiScale();
                        var messageLayY = runningWindow.MainWindow.Position.Y + (runningWindow.MainWindow.Height - messageWindow.Height - 25 - 1) * Formulas.GetDpiScale();
                        // The popup closes itself after 5 seconds. Hovering stops the countdown,
                        // and leaving the popup starts it again from a full 5 seconds.
                        var hideTimer = new DispatcherTimer();
                        hideTimer.Interval = new TimeSpan(0, 0, 5);
                        hideTimer.Tick += (object sender, EventArgs e) =>
                        {
                            hideTimer.Stop();
                            messageWindow.Close();
                        };
                        messageWindow.Show(runningWindow.MainWindow);
                        messageWindow.PointerEnter += (object s, PointerEventArgs e) =>
                        {
                            hideTimer.Stop();
                        };
                        messageWindow.PointerLeave += (object s, PointerEventArgs e) =>
                        {
                            hideTimer.Start();
                        };
                        // The position is set after Show, with Manual startup location, so the
                        // computed point is used instead of a default placement.
                        messageWindow.Position = new Avalonia.PixelPoint((int) messageLayX, (int) messageLayY);
                        hideTimer.Start();
                    }, DispatcherPriority.Normal);
                }
                
            }
        }

        /// <summary>
        /// A year above 1000 is treated as a real time, so the request is limited to items after
        /// it. The year-1 start value instead requests the unfiltered list.
        /// </summary>
        public async Task<InfoReplyData> RequestJalsavanTapeReadingNews(Security security, DateTime afterTime)
        {
            if (afterTime.Year > 1000)
            {
                return new InfoReplyData(await DataCenter.Current.RequestSecurityInfoListV2(security, InfoType.InfoType_TAPE_READING, afterTime));
            }
            else
            {
                return new InfoReplyData(await DataCenter.Current.RequestSecurityInfoListV2(security, InfoType.InfoType_TAPE_READING));
            }
            
        }

        private void ShowCurTimer(object sender, EventArgs e)
        {
            CurTime = DataCenter.Current.ServerTimeV2;
        }

        private void Minimize()
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// In Avalonia's WindowState, Maximized and FullScreen both compare at or above Maximized,
        /// so either one restores to Normal. Each toggle also reports the matching action through
        /// CBAS.
        /// </summary>
        private void MaxmizeOrNormalHandler()
        {
            if (WindowState >= Avalonia.Controls.WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new [] { "客户端", "缩小" });
            }
            else
            {
                WindowState = WindowState.Maximized;
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new [] { "客户端", "放大" });
            }
        }
        /// <summary>
        /// The main controller does the closing, and derived classes may override this.
        /// </summary>
        protected virtual void Close()
        {
            MainController.Instance.CloseMainWindow();
        }

        public ViewModelLocator ViewModelLocator { get; private set; }
        public BottomIndexColumnViewModel BottomIndexColumnViewModel { get; private set; }
        public QuoteViewModel QuoteViewModel { get; protected set; }
        public ElfKeyBoardViewModel ElfKeyBoardViewModel { get; private set; }
        public HKPageViewModel HKPageViewModel { get; private set; }
        public ChinesePageViewModel ChinesePageViewModel { get; private set; }
        public UsaPageViewModel UsaPageViewModel { get; private set; }
        public ServerAddressesViewModel ServerAddressesViewModel { get; private set; }

        /// <summary>
        /// The commands are created in the constructor and bound from the view.
        /// </summary>
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> MiniBoardOpenCommand { get; }
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> OpenSystemSettingCommand { get; }

        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> CloseCommand { get; }
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> MinimizeCommand { get; }
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> MaxmizeOrNormalCommand { get; }
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> TradingCommand { get; }

        public DateTime CurTime
        {
            get
            {
                return curTime;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref curTime, value);
            }
        }

        /// <summary>
        /// Runs after login. It clears the fetch cache and also resets the time-zone market info
        /// service.
        /// </summary>
        private void Onlined()
        {
            // 登录后清除股天时间交易API缓存
            FetchHelper.ClearCache();
            TimeZoneMarketInfoService.Instance.Clear();
        }

        /// <summary>
        /// Runs on logout. Only the fetch cache is cleared here; the time-zone data stays.
        /// </summary>
        private void Offlined()
        {
            // 登出后清除股天时间交易API缓存
            FetchHelper.ClearCache();
        }

        public Avalonia.Media.Imaging.Bitmap ImageSource
        {
            get => _imageSource;
            set
            {
                this.RaiseAndSetIfChanged(ref _imageSource, value);
            }
        }

        public string MainWindowTitle
        {
            get => _mainWindowTitle;
            set
            {
                this.RaiseAndSetIfChanged(ref _mainWindowTitle, value);
            }
        }

        /// <summary>
        /// These flags read FunctionSwitchHelper each time they are called, so the values are not
        /// stored here.
        /// </summary>
        public bool FeedBackIsVisible => Singleton<FunctionSwitchHelper>.GetInstance().FeedBackIsVisible;
        public bool HelpCenterVisible => Singleton<FunctionSwitchHelper>.GetInstance().HelpCenterVisible;
        public bool UsaPageIsVisible => Singleton<FunctionSwitchHelper>.GetInstance().UsaPageIsVisible;
        public bool StockPickingPageIsVisible => Singleton<FunctionSwitchHelper>.GetInstance().StockPickingPageIsVisible;
        public bool TradingButtonIsVisible => Singleton<FunctionSwitchHelper>.GetInstance().TradingButtonIsVisible;
        public bool IsNeedGuestInvitation => Singleton<FunctionSwitchHelper>.GetInstance().IsNeedGuestInvitation;
        public bool IsNeedNewUserRecommend => Singleton<FunctionSwitchHelper>.GetInstance().IsNeedNewUserRecommend;

        /// <summary>
        /// LastTabIndex records the old index only when the value really changes. SwitchIndex runs
        /// on every assignment, so setting the same tab reports its label again. The returned task
        /// is not awaited here.
        /// </summary>
        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set
            {
                if (_selectedTabIndex != value)
                {
                    LastTabIndex = _selectedTabIndex;
                }
                this.RaiseAndSetIfChanged(ref _selectedTabIndex, value);
                SwitchIndex(_selectedTabIndex);
            }
        }

        /// <summary>
        /// Turning the tip off may restore the normal help URL, but only when the new URL has
        /// already been opened.
        /// </summary>
        public bool IsShowNewVersionTip
        {
            get => _isShowNewVersionTip;
            set
            {
                if (value == _isShowNewVersionTip)
                {
                    return;
                }
                this.RaiseAndSetIfChanged(ref _isShowNewVersionTip, value);
                if (!value)
                {
                    RecoverHelpCenterUrl();
                }
            }
        }

        public bool IsShowNewVersionPoint
        {
            get => _isShowNewVersionPoint;
            set
            {
                if (value == _isShowNewVersionPoint)
                {
                    return;
                }                
                this.RaiseAndSetIfChanged(ref _isShowNewVersionPoint, value);
                if (!value)
                {
                    RecoverHelpCenterUrl();
                }
            }
        }

        public string HelpUrl
        {
            get => _helpUrl;
            set
            {
                this.RaiseAndSetIfChanged(ref _helpUrl, value);
            }
        }

        /// <summary>
        /// The field is set before both flags are cleared. That lets their setters see it as true,
        /// so RecoverHelpCenterUrl resets HelpUrl to the normal URL.
        /// </summary>
        public bool IsOpenedNewUrl
        {
            get => _isOpenedNewUrl;
            set
            {
                if (value == _isOpenedNewUrl)
                {
                    return;
                }
                this.RaiseAndSetIfChanged(ref _isOpenedNewUrl, value);
                if (value)
                {
                    IsShowNewVersionTip = false;
                    IsShowNewVersionPoint = false;
                }
            }
        }

        /// <summary>
        /// Maps the tab index to the label sent by SendShow, with 0 and any unknown index using the
        /// default label. Errors, including a failed security switch, are logged and not rethrown.
        /// </summary>
        private async Task SwitchIndex(int value)
        {
            try
            {
                string name = "自选";
                switch (value)
                {
                    case 1:
                        // The stock tab needs a security to show. When the quote view has none,
                        // the Shanghai index is loaded first.
                        if (MainController.Instance.MainViewModel.QuoteViewModel.Security == null)
                        {
                            await MainController.Instance.SwitchSecurity(new Security("USHI1A0001"));
                        }
                        name = "个股";
                        break;
                    case 2:
                        name = "沪深";
                        break;
                    case 3:
                        name = "港股";
                        break;
                    case 4:
                        name = "美股";
                        break;
                    case 5:
                        name = "选股";
                        break;
                    default:
                        name = "自选";
                        break;
                }
                PrivotecCbas.Current.SendShow(new[] { name });

            }
            catch (Exception ex)
            {
                Logger.Error(ex.GetMessageAndStackTrace());
            }
        }

        /// <summary>
        /// Hot keys: F3 and F4 pick an index and then open tab 1. F6 goes to tab 0 and selects the
        /// favourites block. F12 opens trading. Escape goes back to the remembered tab. F5 and any
        /// other key do nothing.
        /// </summary>
        public async void MainWindowHotKey(Object sender, HotKeyEventArgs keyEventArgs)
        {
            try
            {
                // Stays BadSecurity unless F3 or F4 set it, so only those keys reach the
                // switch-and-navigate step below.
                Security security = Security.BadSecurity;
                switch (keyEventArgs.Key)
                {
                    case Avalonia.Input.Key.F3:
                        security = new Security("USHI", "1A0001");
                        break;
                    case Avalonia.Input.Key.F4:
                        security = new Security("USZI", "399001");
                        break;
                    case Avalonia.Input.Key.F6:
                        SelectedTabIndex = 0;
                        // Gives null if no block is the favourites block, and that null is then
                        // set as the selection.
                        BlockStockItem block = ViewModelLocator.FavouritePage.BlockList.FirstOrDefault(item => item.Block == Blocks.my_favourite);
                        ViewModelLocator.FavouritePage.SelectionBlock = block;
                        break;
                    case Avalonia.Input.Key.F12:
                        OpenTrading();
                        break;
                    case Avalonia.Input.Key.Escape:
                        // Setting SelectedTabIndex stores the current tab in LastTabIndex, which
                        // is then overwritten with -1. So Escape works once per tab change and
                        // cannot swap back and forth between two tabs.
                        if (MainController.Instance.MainViewModel.LastTabIndex != -1)
                        {
                            MainController.Instance.MainViewModel.SelectedTabIndex = MainController.Instance.MainViewModel.LastTabIndex;
                            MainController.Instance.MainViewModel.LastTabIndex = -1;
                        }
                        break;
                    case Avalonia.Input.Key.F5:
                        break;
                    default:
                        break;
                }
                if (!security.IsBadSecurity())
                {
                    // The security switch is awaited before navigating, so tab 1 opens with the
                    // new security already set.
                    await MainController.Instance.SwitchSecurity(security);
                    MainController.Instance.NavigateTo(1);
                }
            }
            catch (Exception ex)
            {
                Logger.Warning(ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// 设置全局设置
        /// </summary>
        private void OpenSystemSettingHandler()
        {
            // The open action is reported even when the dialog is not shown.
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new[] { "全局设置", "打开" });
            //当源不可用的时候点击不打开弹窗
            if (SystemConfig.Instance.isSourceCanUse())
            {

                PrivotecCbas.Current.SendShow(new[] { "全局设置" });
                //设置全局设置弹窗
                SystemSettingWindow systemSetting = new SystemSettingWindow();
                // Shown as a modal dialog owned by the main window. The returned task is not
                // awaited, so this handler returns at once.
                systemSetting.ShowDialog((Avalonia.Application.Current.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime).MainWindow);
            }

        }

        /// <summary>
        /// Does nothing here; a derived class provides the behaviour by overriding it.
        /// </summary>
        protected virtual void OpenTrading()
        {
        }

        /// <summary>
        /// The mini board is shown as a child of the main window.
        /// </summary>
        private void MiniBoardOpenHandler()
        {
            _watchAssistViewModel = new WatchAssistViewModel();
            if (_miniBoardWindow == null)
            {
                _miniBoardWindow = new MiniBoardWindow(_watchAssistViewModel);
            }
            Avalonia.Controls.Window mainWindow = (Avalonia.Application.Current.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime).MainWindow;
            _miniBoardWindow.Show(mainWindow);           
        }
        /// <summary>
        /// Sets HelpUrl to the normal URL. For guests, the first call under a new executable
        /// version shows the new-version point instead, switches to the point URL and saves that
        /// version in user config. That way the point appears once per version.
        /// </summary>
        public async Task SetHelpCenter()
        {
            //app 版本号
            var version = ApplicationHelpers.GetExeVersion();
            //是否为试用号
            var isVisitor = DataCenter.Current.UserToken.IsGuest;
            HelpUrl = MainController.UserConfig.HelperCenter.NormalUrl;
            if (isVisitor)
            {
                var lastVersion = MainController.UserConfig.HelperCenter.PointLastVersion;
                if (!version.Equals(lastVersion))
                {
                    IsShowNewVersionPoint = true;
                    HelpUrl = MainController.UserConfig.HelperCenter.PointUrl;
                    MainController.UserConfig.HelperCenter.PointLastVersion = version;
                    MainController.UserConfig.Save();
                }
            }
        }

        /// <summary>
        /// Called when a new-version flag is turned off. HelpUrl changes back only after the new
        /// URL has been opened; otherwise the point URL stays in place.
        /// </summary>
        private void RecoverHelpCenterUrl()
        {
            if (_isOpenedNewUrl)
            {
                HelpUrl = MainController.UserConfig.HelperCenter.NormalUrl;
            }
        }

    }
}
