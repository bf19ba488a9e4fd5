using Avalonia.Controls;
using Avalonia.Media.Imaging;
using Avalonia.Reactive;
using Avalonia.Threading;
using DrabeTia.Glue;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Helpers;
using DrabeTia.Page.ViewModels.PageViewModels;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.Input;
using DrabeTia.UI.ViewBase;
using DrabeTia.Util;
using DrabeTia.Util.Extensions;
using DrabeTia.Util.Helpers;
using DrabeTia.Widgets;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using ReactiveUI;
using System;
using System.IO;
using Avalonia.Input;
using System.Reactive;
using System.Threading.Tasks;
using DrabeTia.Page.Views;

namespace DrabeTia.Page.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        Security _currentSecurity;
        public Security CurrentSecrity
        {
            get { return _currentSecurity; }
            set
            {
                if (_currentSecurity != value && Security.IsNullOrBad(value) == false)
                {
                    _currentSecurity = value;
                    if (null != CurrentSecurityChangedEvent)
                    {
                        CurrentSecurityChangedEvent(_currentSecurity);
                    }
                }
            }
        }

        Security ShangHaiIndex { get; } = new Security("USHI", "1A0001");

        WatchAssistViewModel _watchAssistViewModel = null;
        MiniBoardWindow _miniBoardWindow = null;

        #region Constants
        private const int TWO_MINUTES = 2 * 60 * 1000;
        #endregion
        private void InitTime()
        {
            DispatcherTimer timer = new DispatcherTimer();
            timer.Tick += ShowCurTimer;
            timer.Interval = new TimeSpan(TimeSpan.TicksPerSecond);
            timer.Start();

            realtimeMarketAnalysisTimer.Interval = TWO_MINUTES;
            realtimeMarketAnalysisTimer.Stop();
            realtimeMarketAnalysisTimer.Start();
            realtimeMarketAnalysisTimer.Elapsed += RealtimeMarketAnalysisTimerElapsed;
        }

        private System.Timers.Timer realtimeMarketAnalysisTimer { get; } = new System.Timers.Timer { AutoReset = false };
        System.DateTime realtimeMarketLatestRequestTime = new DateTime(1, 1, 1);
        private async void RealtimeMarketAnalysisTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                var reply_data = await RequestJalsavanTapeReadingNews(ShangHaiIndex, realtimeMarketLatestRequestTime);
                AnalysisRealtimeNews(reply_data);
            }
            catch (Exception exp)
            {
                Logger.Error($"{nameof(RealtimeMarketAnalysisTimerElapsed)} Erroe, exception info: {exp}", true);
            }
            finally
            {
                realtimeMarketAnalysisTimer.Stop();
                realtimeMarketAnalysisTimer.Start();
            }
        }
        private void InitSecurityTag()
        {
            var stockTagFile = Path.Combine(AppPath.UserFolder, DataCenter.Current.UserToken.Info.Account);
            var tagService = SecurityTagService.Instance;
            tagService.LoadData(stockTagFile);
        }

        private void AnalysisRealtimeNews(InfoReplyData reply)
        {
            if (reply.data.Count == 0)
                return;

            int latestIndex = 0;
            for (int i = 1; i < reply.data.Count; i++)
            {
                var replyItem = reply.data[i];

                if (replyItem.time.CompareTo(reply.data[latestIndex].time) > 0)
                    latestIndex = i;
            }

            var latestNews = reply.data[latestIndex];
            var curTime = latestNews.time;
#if DEBUG
            const int deltaMin = 48 * 60;
#else
            const int deltaMin = 10;
#endif
            if (curTime.CompareTo(realtimeMarketLatestRequestTime) > 0
                && DateTime.Now.Subtract(curTime).TotalMinutes <= deltaMin)
            {
                realtimeMarketLatestRequestTime = curTime;
                Dispatcher.UIThread.InvokeAsync(() =>
                {
                    var realtimeAnalysisBox = new RealtimeAnalysisBox();
                    realtimeAnalysisBox.Message = latestNews.summary;
                    realtimeAnalysisBox.MessageTitle = latestNews.title;
                    realtimeAnalysisBox.Url = latestNews.url;

                    var messageWindow = new PrivotecWindow("实时解盘",realtimeAnalysisBox,true);
                    messageWindow.CanMin = false;
                    messageWindow.Height = 180;
                    messageWindow.Width = 350;
                    messageWindow.WindowStartupLocation = Avalonia.Controls.WindowStartupLocation.Manual;
                    var windowservice = Avalonia.Application.Current.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime;
                    var messageWindowPositionX = windowservice.MainWindow.Position.X + ((windowservice.MainWindow.Width - messageWindow.Width - 2) * Formulas.GetDpiScale());
                    var messageWindowPositionY = windowservice.MainWindow.Position.Y + ((windowservice.MainWindow.Height - messageWindow.Height - 25 - 1) * Formulas.GetDpiScale());
                    var hideTimer = new DispatcherTimer();
                    hideTimer.Interval = TimeSpan.FromSeconds(5);
                    hideTimer.Tick += (sender, e) =>
                    {
                        hideTimer.Stop();
                        messageWindow.Close();
                    };
                    messageWindow.Show(windowservice.MainWindow);
                    messageWindow.PointerEntered += (s, e) => {
                        hideTimer.Stop();
                    };
                    messageWindow.PointerExited += (s, e) => { hideTimer.Start(); };
                    messageWindow.Position = new Avalonia.PixelPoint((int)messageWindowPositionX, (int)messageWindowPositionY);

                    hideTimer.Start();
                });
            }
        }

        public async Task<InfoReplyData> RequestJalsavanTapeReadingNews(Security security, DateTime afterTime)
        {
            if (afterTime.Year > 1000)
            {
                DataResponseV2 rsp = await DataCenter.Current.RequestSecurityInfoListV2(security, Privotec.Core.InfoType.JalsavanTapeReadingNews, afterTime);
                InfoReplyData reply_data = new InfoReplyData(rsp);
                return reply_data;
            }
            else
            {
                DataResponseV2 rsp = await DataCenter.Current.RequestSecurityInfoListV2(security, Privotec.Core.InfoType.JalsavanTapeReadingNews);
                InfoReplyData reply_data = new InfoReplyData(rsp);
                return reply_data;
            }
        }

        private void ShowCurTimer(object sender, EventArgs e)
        {
            CurTime = DataCenter.Current.ServerTimeV2;
        }

        public event Action<Security> CurrentSecurityChangedEvent;

        WindowState windowState = WindowState.Maximized;

        public WindowState WindowState
        {
            get => windowState;
            set => RaiseAndSetIfChanged(ref windowState, value);
        }

        public BottomIndexColumnViewModel _bottomIndexColumnViewModel = null;
        public BottomIndexColumnViewModel BottomIndexColumnViewModel
        {
            get
            {
                if (_bottomIndexColumnViewModel == null) { _bottomIndexColumnViewModel = new BottomIndexColumnViewModel(); }
                return _bottomIndexColumnViewModel;
            }
        }

        public QuoteViewModel _quoteViewModel = null;
        public QuoteViewModel QuoteViewModel
        {
            get
            {
                if (_quoteViewModel == null) { _quoteViewModel = new QuoteViewModel(); }
                return _quoteViewModel;
            }
        }

        public ElfKeyBoardViewModel _elfKeyBoardViewModel = null;
        public ElfKeyBoardViewModel ElfKeyBoardViewModel
        {
            get
            {
                if (_elfKeyBoardViewModel == null) { _elfKeyBoardViewModel = new ElfKeyBoardViewModel(); }
                return _elfKeyBoardViewModel;
            }
        }

        public HKPageViewModel _hKPageViewModel = null;
        public HKPageViewModel HKPageViewModel
        {
            get
            {
                if (_hKPageViewModel == null) { _hKPageViewModel = new HKPageViewModel(); }
                return _hKPageViewModel;
            }
        }
        public ChinesePageViewModel _chinesePageViewModel = null;
        public ChinesePageViewModel ChinesePageViewModel
        {
            get
            {
                if (_chinesePageViewModel == null) { _chinesePageViewModel = new ChinesePageViewModel(); }
                return _chinesePageViewModel;
            }
        }
        public UsaPageViewModel _usaPageViewModel = null;

        public UsaPageViewModel UsaPageViewModel
        {
            get
            {
                if (_usaPageViewModel == null) { _usaPageViewModel = new UsaPageViewModel(); }
                return _usaPageViewModel;
            }
        }
        public JalsavanFundPageViewModel _etfFundPageViewModel = null;

        public JalsavanFundPageViewModel ETFFundPageViewModel
        {
            get
            {
                if (_etfFundPageViewModel == null) { _etfFundPageViewModel = new JalsavanFundPageViewModel(); }
                return _etfFundPageViewModel;
            }
        }

        public BondsPageViewModel _bondsPageViewModel = null;

        public BondsPageViewModel BondsPageViewModel
        {
            get
            {
                if (_bondsPageViewModel == null) { _bondsPageViewModel = new BondsPageViewModel(); }
                return _bondsPageViewModel;
            }
        }

        public ReitsPageViewModel _reitsPageViewModel = null;

        public ReitsPageViewModel ReitsPageViewModel
        {
            get
            {
                if (_reitsPageViewModel == null) { _reitsPageViewModel = new ReitsPageViewModel(); }
                return _reitsPageViewModel;
            }
        }
        public FuturesPageViewModel _futuresPageViewModel = null;

        public FuturesPageViewModel FuturesPageViewModel
        {
            get
            {
                if (_futuresPageViewModel == null) { _futuresPageViewModel = new FuturesPageViewModel(); }
                return _futuresPageViewModel;
            }
        }

        public ForeignExchangePageViewModel _foreignExchangePageViewModel = null;
        public ForeignExchangePageViewModel ForeignExchangePageViewModel
        {
            get
            {
                if (_foreignExchangePageViewModel == null) { _foreignExchangePageViewModel = new ForeignExchangePageViewModel(); }
                return _foreignExchangePageViewModel;
            }
        }

        public ServerAddressesViewModel _serverAddressesViewModel = null;
        public ServerAddressesViewModel ServerAddressesViewModel
        {
            get
            {
                if (_serverAddressesViewModel == null) { _serverAddressesViewModel = new ServerAddressesViewModel(); }
                return _serverAddressesViewModel;
            }
        }
        public OptionPageViewModel _optionPageViewModel = null;

        public OptionPageViewModel OptionPageViewModel
        {
            get
            {
                if (_optionPageViewModel==null)
                {
                    _optionPageViewModel=new OptionPageViewModel();
                }
                return _optionPageViewModel;
            }
        }

        public ReactiveCommand<Unit, Unit> MiniBoardOpenCommand { get; }
        public ReactiveCommand<Unit, Unit> OpenSystemSettingCommand { get; }
        public ReactiveCommand<Unit, Unit> CloseCommand { get; }
        public ReactiveCommand<Unit, Unit> MinimizeCommand { get; }
        public ReactiveCommand<Unit, Unit> MaxmizeOrNormalCommand { get; }
        public ReactiveCommand<Unit, Unit> TradingCommand { get; }

        public static ChangeNavigateIndex m_funChangeNavigateIndex { get; set; }

        private DateTime curTime;
        public DateTime CurTime
        {
            get { return curTime; }
            set { RaiseAndSetIfChanged(ref curTime, value); ; }
        }

        private void Onlined()
        {//上线后，清除数据
            FetchHelper.ClearCache();
            TimeZoneMarketInfoService.Instance.Clear();
        }
        private void Offlined()
        {//离线后，清除数据
            FetchHelper.ClearCache();
        }

        Avalonia.Media.Imaging.Bitmap _imageSource = null;
        public Bitmap ImageSource
        {
            get { return _imageSource; }
            set { RaiseAndSetIfChanged(ref _imageSource, value); ; }
        }

        string _mainWindowTitle = "Privotec Linux";
        public string MainWindowTitle
        {
            get { return _mainWindowTitle; }
            set
            {
				RaiseAndSetIfChanged(ref _mainWindowTitle, value); ; 
            }
        }

        public virtual string AppVersion
        {
            get
            {
                return "V" + ApplicationHelpers.GetExeVersion();
            }
        }
        public bool FeedBackIsVisible
        {
            get
            {
                return Singleton<FunctionSwitchHelper>.GetInstance().FeedBackIsVisible;
            }
        }
        public bool HelpCenterVisible
        {
            get
            {
                return Singleton<FunctionSwitchHelper>.GetInstance().HelpCenterVisible;
            }
        }
        public bool UsaPageIsVisible
        {
            get
            {
                return Singleton<FunctionSwitchHelper>.GetInstance().UsaPageIsVisible;
            }
        }

        public bool StockPickingPageIsVisible
        {
            get
            {
                return Singleton<FunctionSwitchHelper>.GetInstance().StockPickingPageIsVisible;
            }
        }
        public bool TradingButtonIsVisible
        {
            get
            {
                return Singleton<FunctionSwitchHelper>.GetInstance().TradingButtonIsVisible;
            }
        }

        public bool IsNeedGuestInvitation
        {
            get => Singleton<FunctionSwitchHelper>.GetInstance().IsNeedGuestInvitation;
        }
        public bool IsNeedNewUserRecommend
        {
            get => Singleton<FunctionSwitchHelper>.GetInstance().IsNeedNewUserRecommend;
        }

        private int _selectedTabIndex = (int)PageConstant.NavigateInX.Optional;
        private bool _isShowNewVersionTip;
        private bool _isShowNewVersionPoint = false;
        private string _helpUrl;
        private bool _isOpenedNewUrl = false;

        public int LastTabIndex
        {
            get; set;
        } = -1;

        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            set
            {
                if (_selectedTabIndex != value)
                    LastTabIndex = _selectedTabIndex;
                RaiseAndSetIfChanged(ref _selectedTabIndex, value); 
                if (null != m_funChangeNavigateIndex)
                {
                    m_funChangeNavigateIndex(_selectedTabIndex);
                }
                _ = SwitchIndex(_selectedTabIndex);
                TrendCallBackHelper.Instance.DoHideHistoryTrendWindow();
            }
        }

        public bool IsShowNewVersionTip
        {
            get => _isShowNewVersionTip;
            set
            {
                if (value == _isShowNewVersionTip)
                    return;
                RaiseAndSetIfChanged(ref _isShowNewVersionTip, value);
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
                    return;
                RaiseAndSetIfChanged(ref _isShowNewVersionPoint, value);
                if (!value)
                {
                    RecoverHelpCenterUrl();
                }
            }
        }

        public string HelpUrl
        {
            get=> _helpUrl;
            set=> RaiseAndSetIfChanged(ref _helpUrl, value);
        }
        public bool IsOpenedNewUrl
        {
            get=> _isOpenedNewUrl;
            set {
                if (value == _isOpenedNewUrl)
                    return;
                RaiseAndSetIfChanged(ref _isOpenedNewUrl, value);
                if (value)
                {
                    IsShowNewVersionTip = false;
                    IsShowNewVersionPoint = false;
                }
            }
        }

        private async Task SwitchIndex(int value)
        {
            try
            {
                var cbsStr = "自选";
                switch (value)
                {
                    case (int)PageConstant.NavigateInX.Quote:
                        if (null == Controller.MainController.Instance.MainViewModel.QuoteViewModel.Security)
                        {
                            await Controller.MainController.Instance.SwitchSecurity(new Security("USHI1A0001"));
                        }
                        cbsStr = "个股";
                        break;

                    case (int)PageConstant.NavigateInX.AShares:
                        cbsStr = "沪深";
                        break;

                    case (int)PageConstant.NavigateInX.HK:
                        cbsStr = "港股";
                        break;

                    case (int)PageConstant.NavigateInX.USA:
                        cbsStr = "美股";
                        break;

                    case (int)PageConstant.NavigateInX.OnsiteCondition:
                        cbsStr = "选股";
                        break;
                }
                PrivotecCbas.Current.SendShow(cbsStr);
            }
            catch (Exception exp)
            {
                Logger.Error(exp.GetMessageAndStackTrace(), true);
            }
        }

        public MainViewModel()
        {
            _imageSource = PushJobExtension.GetBitmap(Avalonia.Application.Current);
            InitSecurityTag();
            CloseCommand = ReactiveCommand.Create(() => Close());
            MinimizeCommand = ReactiveCommand.Create(() => Minimize());
            MaxmizeOrNormalCommand = ReactiveCommand.Create(() => MaxmizeOrNormalHandler());
            TradingCommand = ReactiveCommand.Create(() => OpenTrading());
            OpenSystemSettingCommand = ReactiveCommand.Create(OpenSystemSettingHandler);
            MiniBoardOpenCommand = ReactiveCommand.Create(MiniBoardOpenHandler);

            DataCenter.Current.Onlined += Onlined;
            DataCenter.Current.Offlined += Offlined;
            InitTime();
            SelectedTabIndex = (DataCenter.Current.UserToken.IsGuest == false || ApplicationHelpers.GetOSType() == OSType.Thstrader) ? (int)PageConstant.NavigateInX.Optional : (int)PageConstant.NavigateInX.AShares;
        }

        #region //快捷键
        public async void MainWindowHotKey(object sender, HotKeyEventArgs keyEventArgs)
        {
            try
            {
                var security = Security.BadSecurity;

                switch (keyEventArgs.Key)
                {
                    case Key.F3:
                        security = new Security("USHI", "1A0001"); break;
                    case Key.F4:
                        security = new Security("USZI", "399001"); break;
                    case Key.F6:
                        {
                            SelectedTabIndex = (int)PageConstant.NavigateInX.Optional;
                            break;
                        }
                    case Key.F12:
                        {
                            OpenTrading();
                            break;
                        }
                    case Key.Escape:
                        {
                            if (Controller.MainController.Instance.MainViewModel.LastTabIndex != -1)
                            {
                                Controller.MainController.Instance.MainViewModel.SelectedTabIndex = Controller.MainController.Instance.MainViewModel.LastTabIndex;
                                Controller.MainController.Instance.MainViewModel.LastTabIndex = -1;
                            }
                            break;
                        }
                    case Key.F5:
                        break;
                }


                if (security.IsBadSecurity() == false)
                {
                    await Controller.MainController.Instance.SwitchSecurity(security);
                    Controller.MainController.Instance.NavigateTo((int)PageConstant.NavigateInX.Quote);
                }
            }
            catch (Exception ex)
            {
                Logger.Warning(ex.Message + ex.StackTrace);
            }
        }

        private void MiniBoardOpenHandler()
        {
            _watchAssistViewModel = new WatchAssistViewModel();
            if(_miniBoardWindow == null)
             {
              _miniBoardWindow = new MiniBoardWindow(_watchAssistViewModel);
            }
            var owner = (Avalonia.Application.Current.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime).MainWindow;
           _miniBoardWindow.Show(owner);
        }

        private void OpenSystemSettingHandler()
        {
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "全局设置", "打开");
            if (SystemConfig.Instance.isSourceCanUse())
            {
                PrivotecCbas.Current.SendShow("全局设置");

                SystemSettingWindow systemSettingWindow = new SystemSettingWindow();
                systemSettingWindow.ShowDialog((Avalonia.Application.Current.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime).MainWindow);
            }
        }
        protected virtual void OpenTrading()
        {

        }
        private void MaxmizeOrNormalHandler()
        {
            if (WindowState >= WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "客户端", "缩小");
            }
            else
            {
                WindowState = WindowState.Maximized;
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "客户端", "放大");
            }
        }

        void Minimize()
        {
            WindowState = WindowState.Minimized;
        }

        protected virtual void Close()
        {
            MainController.Instance.CloseMainWindow();
        }

        public async Task SetHelpCenter() {
            string version = ApplicationHelpers.GetExeVersion();
            bool isGuest = DataCenter.Current.UserToken.IsGuest;
            HelpUrl = MainController.UserConfig.HelperCenter.NormalUrl;
            if (isGuest)
            {
                string pointVersion = MainController.UserConfig.HelperCenter.PointLastVersion;
                if (!version.Equals(pointVersion))
                {
                    IsShowNewVersionPoint = true;
                    HelpUrl = MainController.UserConfig.HelperCenter.PointUrl;
                    MainController.UserConfig.HelperCenter.PointLastVersion = version;
                    MainController.UserConfig.Save();
                }
            }
        }

        /**
         * <summary>恢复帮助中心URL</summary>
         */
        void RecoverHelpCenterUrl()
        {
            if (_isOpenedNewUrl)
            {
                HelpUrl = MainController.UserConfig.HelperCenter.NormalUrl;
            }
        }
    }


    #endregion
}
