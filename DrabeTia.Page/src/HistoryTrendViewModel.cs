/*
 * Replays one security's intraday trend for a chosen past date by mapping a progress value from 0
 * to 1 onto a list of times, then pushing the chosen time to the chart and to four side panels:
 * security info, bid/ask, watch board and trade history. A change of security or date runs
 * DoDataChanged, which resets playback and clears the time lists. Opening the right grid, or
 * pressing play with no cached data, runs RequestDataAsync: it builds a per-second time grid from
 * the market's trading spans, subscribes to pushes and loads the day's trades, and a play that was
 * waiting for that data starts once it arrives. TrendDetailsState holds the view's settings and
 * reads and writes them as XML, and TrendPlaybackManager loads them once into a shared instance,
 * falling back to defaults.
 */
using Avalonia;
using Privotec.Core;
using Privotec.Sdk;
using DrabeTia.Glue;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Helpers;
using DrabeTia.Page.ViewModels;
using Newtonsoft.Json;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using ProgressConvertArgs = DrabeTia.UI.Avalonia.Controls.PlayProgressBar.ProgressConvertArgs;
using PlayStartConvertArgs = DrabeTia.UI.Avalonia.Controls.PlayProgressBar.PlayStartConvertArgs;

namespace DrabeTia.Page
{
	/// <summary>
	/// Owns the chart view model and four side-panel view models, and keeps the panels' current
	/// time in step with the progress bar and the loaded trade data.
	/// </summary>
	public class NewHistoryTrendViewModel : ViewModelBase
	{
        /// <summary>
        /// Subscription id returned by TrendDetailsDataCache.SubData; RequestDataAsync reads it to
        /// see what is already subscribed and cancels it before taking a new one.
        /// </summary>
        private Guid SubScribeId;

        #region 右侧框可控数据
        private ChartAndCrossLineMaskViewModel _historyTrendDataViewModel = null;
		public ChartAndCrossLineMaskViewModel historyTrendDataViewModel
		{
			get => _historyTrendDataViewModel;
			set => this.RaiseAndSetIfChanged(ref _historyTrendDataViewModel, value);
		}

		/// <summary>
		/// 监听到品种数据变化
		/// </summary>
		public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> SecurityChangeCommand { get; private set; }
		#endregion

		#region 快开超级交易配置数据
		private SecurityInfoViewModel SecurityInfo { get; set; } = null;
        private BidAskViewModel BidAsk { get; set; } = null;
        private WatchBoardViewModel WatchBoard { get; set; } = null;
        private TradeHistoryViewModel TradeHistory { get; set; } = null;

		public ReactiveCommand<Unit, Unit> JumpToSuperTradeCommand { get; }

		/// <summary>
		/// When true, GetReplayTime puts the auction span ahead of the trading spans, so the
		/// progress grid starts with the auction.
		/// </summary>
		private bool IsShowAution = false; // 是否需要竞价时段

		/// <summary>
		/// Trading spans shifted onto the play date and widened to five-minute edges by
		/// MakeTradeTimeSpan; cleared on every data change and rebuilt by GetReplayTime.
		/// </summary>
		private List<TradeTimeSpan> TimeSpanList = new List<TradeTimeSpan>();
        /// <summary>
        /// One entry per second across every span in TimeSpanList, ends included; GetProgressTime
        /// prefers this list over all other time sources.
        /// </summary>
        private List<DateTime> ProgressTimes = new List<DateTime>();

        /// <summary>
        /// First span start and last span stop from the latest GetReplayTime; if that call finds no
        /// spans, both keep their earlier values.
        /// </summary>
        private DateTime MinTime = DateTime.MinValue;
        private DateTime MaxTime = DateTime.MinValue;
        #endregion

        #region 详情查看框配置数据
        /// <summary>
        /// 0 shows amounts in the bid/ask and trade panels and any other value hides them; each
        /// change hands both panels a new HandiCapAmountSet.
        /// </summary>
        private int _BoardAmountSetInd = 1;
        public int BoardAmountSetInd
        {
            get => _BoardAmountSetInd;
            set
            {
                this.RaiseAndSetIfChanged(ref _BoardAmountSetInd, value);
                if (BidAsk != null)
                {
                    BidAsk.AmountSet = new HandiCapAmountSet { SupportChangeAmount = true, IsDisplayAmount = _BoardAmountSetInd == 0 };
                }
                if (TradeHistory != null)
                {
                    TradeHistory.AmountSet = new HandiCapAmountSet { SupportChangeAmount = true, IsDisplayAmount = _BoardAmountSetInd == 0 };
                }
            }
        }

        private bool _rightGridVisibility = false;
        public bool RightGridVisibility
        {
            get => _rightGridVisibility;
            set
            {
                // Requests data only when the grid goes from hidden to shown and nothing is cached
                // for the current security and date, so a grid that is already open does not
                // request again.
                if (!_rightGridVisibility && value && curHistoryData == null)
                {
                    // 回显数据
                    RequestDataAsync();
                }
                this.RaiseAndSetIfChanged(ref _rightGridVisibility, value);
            }
        }
        #endregion

        #region 进度条数据以及数据配置
        /// <summary>
        /// Set when play was pressed before data existed; HandlerRequestDetailTrade clears it and
        /// starts playback once the day's trades load.
        /// </summary>
        private bool m_bIsWaitToPlay = false;
        
        private bool _IsPlayBacking = false;
        public bool IsPlayBacking
        {
            get => _IsPlayBacking;
            set => this.RaiseAndSetIfChanged(ref _IsPlayBacking, value);
        }

        /// <summary>
        /// Fraction of the bar covered by one playback step; OnHistoryPointChanged and
        /// RefreshProgressBarData both set it as 1 divided by the number of time points.
        /// </summary>
        private double _PlayStep = 0.001;
        public double PlayStep
        {
            get => _PlayStep;
            set => this.RaiseAndSetIfChanged(ref _PlayStep, value);
        }

        /// <summary>
        /// Fraction of the bar covered by one skip; RefreshProgressBarData sizes it to about ten
        /// minutes of the per-second grid.
        /// </summary>
        private double _PlaySkipTime = 0.01;
        public double PlaySkipTime
        {
            get => _PlaySkipTime;
            set => this.RaiseAndSetIfChanged(ref _PlaySkipTime, value);
        }

        /// <summary>
        /// Starts at 1, the end of the day, which is also where DoDataChanged puts it back.
        /// </summary>
        private double _PlayProgress = 1;
        public double PlayProgress
        {
            get => _PlayProgress;
            set
            {
                this.RaiseAndSetIfChanged(ref _PlayProgress, value);
                // The chart replays only while control is enabled; DoDataChanged turns control off
                // before resetting progress to 1, so that reset does not start a replay.
                if (IsEnableCtrl)
                {
                    if (GetProgressTime(_PlayProgress, out DateTime progressTime))
                    {
                        // 走回放
                        historyTrendDataViewModel.PlayBackHistoryTrend(progressTime);
                    }
                }
            }
        }

        private bool _IsEnablePlay = true;
        public bool IsEnablePlay
        {
            get => _IsEnablePlay;
            set => this.RaiseAndSetIfChanged(ref _IsEnablePlay, value);
        }

        private bool _IsEnableCtrl = true;
        public bool IsEnableCtrl
        {
            get => _IsEnableCtrl;
            set => this.RaiseAndSetIfChanged(ref _IsEnableCtrl, value);
        }

        private bool _IsSupportPlayBack = true;
        public bool IsSupportPlayBack
        {
            get => _IsSupportPlayBack;
            set => this.RaiseAndSetIfChanged(ref _IsSupportPlayBack, value);
        }

        private int _SpeedLevel = 120;
        public int SpeedLevel
        {
            get => _SpeedLevel;
            set => this.RaiseAndSetIfChanged(ref _SpeedLevel, value);
        }

        public ReactiveCommand<ProgressConvertArgs, Unit> ProgressToTimeCommand { get; private set; }
        public ReactiveCommand<PlayStartConvertArgs, Unit> PlayStartStopCommand { get; private set; }

        private string _ProgressBarText = string.Empty;
        public string ProgressBarText
        {
            get => _ProgressBarText;
            set => this.RaiseAndSetIfChanged(ref _ProgressBarText, value);
        }
        #endregion

        #region 详情数据以及属性列表
        /// <summary>
        /// Looked up in the shared cache by security and play date on every read, with a missing
        /// date treated as DateTime.MinValue; null until the day's trades have been loaded.
        /// </summary>
        public TradeHistoryReplyData curHistoryData => TrendDetailsDataCache.instance.GetData_null(Security, PlayDate ?? DateTime.MinValue);

        /// <summary>
        /// Falls back to Security.BadSecurity when there is no chart view model, which
        /// RequestDataAsync then rejects through IsNullOrBad.
        /// </summary>
        public Security Security => historyTrendDataViewModel?.Security ?? Security.BadSecurity;

        /// <summary>
        /// Write-only fan-out that passes one time to whichever of the four panels exist.
        /// </summary>
        private DateTime CurTime { 
            set
            {
                if (SecurityInfo != null)
                {
                    SecurityInfo.CurTime = value;
                }
                if (BidAsk != null)
                {
                    BidAsk.CurTime = value;
                }
                if (WatchBoard != null)
                {
                    WatchBoard.CurTime = value;
                }
                if (TradeHistory != null)
                {
                    TradeHistory.CurTime = value;
                }
            }
        }
        private DateTime CurPlayDate => PlayDate.HasValue ? PlayDate.Value : DateTime.MinValue;

        /// <summary>
        /// 当前播放日期
        /// </summary>
        public DateTime? PlayDate
        {
            get => historyTrendDataViewModel?.HistoryTrendDate;
            set
            {
                if (historyTrendDataViewModel != null)
                {
                    // The grid is hidden before DoDataChanged runs, so the reset does not request
                    // data for the old date; the new value must be non-null, because .Value throws
                    // on null.
                    RightGridVisibility = false;
                    DoDataChanged();
                    historyTrendDataViewModel.HistoryTrendDate = value.Value.Date;
                }
            }
        }

        /// <summary>
        /// 历史日期列表
        /// </summary>
        public List<DateTime> AllDates
        { 
            get => historyTrendDataViewModel?.AllDates;
            set
            {
                if (historyTrendDataViewModel != null)
                {
                    historyTrendDataViewModel.AllDates = value;
                }
            }
        }
        #endregion

        public NewHistoryTrendViewModel()
        {
            // Each panel below is flagged to read from the super-trade cache and to show no title
            // bar. The panels are all built before InitializeProgress, because its reset writes
            // CurTime to them.
            JumpToSuperTradeCommand = ReactiveCommand.Create(() => JumpToSuperTrade());

            historyTrendDataViewModel = new ChartAndCrossLineMaskViewModel();
            historyTrendDataViewModel.IsHistoryTrend = true;
            historyTrendDataViewModel.Indicators = MainController.UserConfig.IndicatorConfig;
            historyTrendDataViewModel.OnHistoryPointChanged += OnHistoryPointChanged;

            SecurityInfo = new SecurityInfoViewModel(null);
            SecurityInfo.IsHistoryTrend = true;
            SecurityInfo.HighLight = null;
            SecurityInfo.IsDataFromSuperTradeCache = true;

            BidAsk = new BidAskViewModel();
            BidAsk.IsShowTitleBar = false;
            BidAsk.Menu = null;
            BidAsk.IsDataFromSuperTradeCache = true;

            WatchBoard = new WatchBoardViewModel();
            WatchBoard.IsShowTitleBar = false;
            WatchBoard.IsDataFromSuperTradeCache = true;
            WatchBoard.ImportantDataStrategy = new Page.Strategy.ImportantDataStrategyHS() { IsTrendPlayback = true };

            TradeHistory = new TradeHistoryViewModel();
            TradeHistory.IsShowTitleBar = false;
            TradeHistory.IsDataFromSuperTradeCache = true;
            TradeHistory.IsShowLastTrade = true;

            SecurityChangeCommand = ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>(args =>
            {
                DoDataChanged();
                // The reset runs first so that the progress state and time lists are cleared
                // before the chart reloads; NewValue becomes null if it is not a Security.
                RefreshSecurityData(args?.NewValue as Security);
            });

            InitializeProgress();
        }

        private async Task RefreshSecurityData(Security security)
		{
            if (historyTrendDataViewModel != null)
			{
                // The security is set on the chart before its trend reloads, and the four panels
                // get the same security after the reload.
                historyTrendDataViewModel.Security = security;
                await historyTrendDataViewModel?.RefreshTradingTrendDataHandler(security);
            }
            // 更新快开超级交易配置
            UpdateMenuConfig(security);
            if (RightGridVisibility && curHistoryData == null)
            {
                // 回显数据
                await RequestDataAsync();
            }
        }

        private void UpdateMenuConfig(Security security)
        {
            SecurityInfo.Security = security;
            BidAsk.Security = security;
            WatchBoard.Security = security;
            TradeHistory.Security = security;
        }

        /// <summary>
        /// 跳转到超级交易
        /// </summary>
        private void JumpToSuperTrade()
        {
        }

        /// <summary>
        /// 监听到指标数据加载完成 ==> 曲线图表加载完成，配置滚动条参数
        /// </summary>
        private void OnHistoryPointChanged()
        {
            // 监听加载完成判断
            Dictionary<DateTime, SecurityPointData> dataSource = historyTrendDataViewModel?.HistoryPointDatasCache;
            if (dataSource != null && dataSource.Count > 0)
            {
                // Rounded to six places; for example, 240 chart points give 1/240 ≈ 0.004167.
                double step = Math.Round(1.0 / dataSource.Count, 6);
                PlayStep = step;
                // 上一个时间
				DateTime pre = DateTime.MinValue;
				int n = 0;
                foreach (DateTime tick in dataSource.Keys)
                {
                    if (pre == DateTime.MinValue)
                    {
                        pre = tick;
                        continue;
                    }
                    if (DateTime.Compare(pre.AddMinutes(10), tick) >= 0)
                    {
                        n++;
                    }
                }
                // Capped at one percent of the bar.
                PlaySkipTime = Math.Min(0.01, n * step);
                IsEnableCtrl = true;

                // 进度加载完成，更新左下角当前进度时间
                if (GetProgressTime(1, out DateTime tm))
                {
                    ProgressBarText = tm.ToString("HH:mm:ss");
                }
            }
        }

		/// <summary>
		/// 左侧框区域刷新时，配置处理
		/// </summary>
		private void DoDataChanged()
		{
            IsEnablePlay = true;
            // Control is switched off before progress is reset, so the PlayProgress setter skips
            // the chart replay.
            IsEnableCtrl = false;
            PlayProgress = 1;
            IsPlayBacking = false;
            // With both lists empty, GetProgressTime falls back to cached trade times and then to
            // chart point times until GetReplayTime runs again.
            TimeSpanList.Clear();
            ProgressTimes.Clear();
            if (RightGridVisibility)
			{
                if (curHistoryData == null)
                {
                    // 回显数据
                    RequestDataAsync();
                }
                // else 显示当前数据
            }
            RefreshProgressBarData();
            // DateTime.MinValue is passed to every panel to clear its current time.
            CurTime = DateTime.MinValue;
		}

        /// <summary>
        /// 进度条初始化处理
        /// </summary>
        private void InitializeProgress()
		{
            // The state is reset before the commands exist, so the bar starts at the end with
            // control off.
            DoDataChanged();
            ProgressToTimeCommand = ReactiveCommand.Create<ProgressConvertArgs>(args =>
            {
                if (GetProgressTime(args.Progress, out DateTime tm))
                {
                    // Panels move only when the cached trades belong to the same day as the mapped
                    // time. The loop stops at the first trade later than that time, so it relies
                    // on trades being in time order and picks the last trade at or before it; if
                    // the first trade is already later, the time stays MinValue.
                    if (curHistoryData?.data?.Count > 0 && DateTime.Compare(curHistoryData.data[0].date_time.Date, tm.Date) == 0)
                    {
                        DateTime curTim = DateTime.MinValue;
                        foreach (var item in curHistoryData.data)
                        {
                            if (DateTime.Compare(item.date_time, tm) > 0)
                            {
                                break;
                            }
                            curTim = item.date_time;
                        }
                        CurTime = curTim;
                    }
                    args.DisplayText = tm.ToString("HH:mm:ss");
                }
            });

            PlayStartStopCommand = ReactiveCommand.Create<PlayStartConvertArgs>(args =>
            {
                // Only the press that would start playing is checked. With no cached data, the
                // start is cancelled, marked as waiting and data is requested, and
                // HandlerRequestDetailTrade later sets IsPlayBacking.
                if (args.NowIsPlay == false)
                {
                    if (curHistoryData == null)
                    {
                        // 取消此次播放
                        args.Cancel = true;
                        m_bIsWaitToPlay = true;
                        RequestDataAsync();
                    }
                }
            });
        }

        private void RefreshProgressBarData()
		{
            // 生成进度条数据
            if (ProgressTimes.Count > 0)
            {
                double step = 1.0 / ProgressTimes.Count;
                PlayStep = step;
                // Ten minutes of per-second entries, clamped to [0,1]; for example, 09:30–11:30
                // and 13:00–15:00 give 14402 entries, a step of about 0.0000694 and a skip of
                // about 0.0417.
                PlaySkipTime = Math.Min(1, Math.Max(0, step * 10* 60));
                if (MaxTime > DateTime.MinValue)
                {
                    ProgressBarText = MaxTime.ToString("HH:mm:ss");
                }
            }
            else
            {
                // With no grid, the label shows the last time from the fallback lists.
                if (GetProgressTime(1, out DateTime tm))
                {
                    ProgressBarText = tm.ToString("HH:mm:ss");
                }
            }
        }

        /// <summary>
        /// 获取进度条数据
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        private bool GetProgressTime(double progress, out DateTime time)
		{
            time = DateTime.MinValue;

            // The sources are tried in order: the per-second grid, then the cached trade times,
            // then the chart's point times. A progress outside [0,1] or no times at all returns
            // false with MinValue.
            var timeList = ProgressTimes;
            if (timeList == null || timeList.Count == 0)
            {
                timeList = curHistoryData?.data?.Select(item => item.date_time)?.ToList();
            }
            if (timeList == null || timeList.Count == 0)
            {
                timeList = historyTrendDataViewModel?.HistoryPointDatasCache?.Keys?.ToList();
            }
            if (progress >= 0 && progress <= 1 && timeList != null && timeList.Count > 0)
            {
                // The index is truncated; for example, 100 times at progress 0.5 give (int)(0.5 ×
                // 99) = 49, and progress 1 gives the last index, 99.
                int index = (int)(progress * (timeList.Count - 1));
                index = Math.Max(0, Math.Min(index, timeList.Count - 1));
                time = timeList[index];
                return true;
            }
            return false;
        }

    private void CancelSubScribe()
		{
			TrendDetailsDataCache.instance.CancelSubData(SubScribeId);
		}

		/// <summary>
		/// 监听超级交易推送
		/// </summary>
		/// <param name="code"></param>
		/// <param name="data"></param>
		private void SuperTradeDataPushHandler(Security code, TradeHistoryReplyData data)
		{
			if (data == null || !data.data.Any())
			{
				return;
			}
			// Pushes for other securities, or for days other than the play date, leave the label
			// alone; the last pushed trade's time becomes the label.
			if (code == Security)
			{
				// 是当前请求品种
				var last = data.data.LastOrDefault();
				if (last.date_time.Date == PlayDate)
				{
					// 最新数据
					ProgressBarText = last.date_time.ToString("HH:mm:ss");
				}
			}
		}

		private async Task RequestDataAsync()
		{
			if (Security.IsNullOrBad(Security) || !PlayDate.HasValue || PlayDate == DateTime.MinValue)
			{
				return;
			}
			TrendDetailsFindKey findKey = TrendDetailsDataCache.instance.GetSubInfo(this.SubScribeId);
            // The current subscription already matches this security and date, so nothing is
            // requested twice.
            if (findKey != null && findKey.Code == Security && findKey.Date == PlayDate.Value)
            {
				// 订阅品种+日期与当前一致，直接跳过
				return;
            }

            if (!NewHistoryTrendManager.IsSupportPlayback(Security))
            {
				// 三个交易市场支持回放
				return;
            }
			
			ProgressBarText = "回放数据加载中......";

            // The time grid is built before the trades are requested, because
            // HandlerRequestDetailTrade refreshes the bar from it.
            GetReplayTime();

			// The old subscription is cancelled before SubScribeId is overwritten; otherwise its
			// id would be lost.
			CancelSubScribe();

            SubScribeId = TrendDetailsDataCache.instance.SubData(Security, PlayDate.Value, SuperTradeDataPushHandler);

			await HandlerRequestDetailTrade(Security, PlayDate.Value);
		}

		/// <summary>
		/// 处理加载超级交易详情数据
		/// </summary>
		/// <param name="reqSecurity"></param>
		/// <param name="date"></param>
		/// <returns></returns>
		private async Task HandlerRequestDetailTrade(Security reqSecurity, DateTime date)
		{
			var data = await TrendDetailsDataCache.instance.RequestData(reqSecurity, date);
			// 判断
			if (Security != reqSecurity || !PlayDate.HasValue || PlayDate != date)
			{
				// 品种或日期已变化时返回
				return;
			}

			if (data == null || data.data.Count == 0)
			{
				// 获取数据为空
				return;
			}
			var lastTime = data.data.Last().date_time;
			// Data whose last trade falls on another day is ignored, leaving the bar and the
			// panels untouched.
			if (lastTime.Date != PlayDate)
			{
				return;
			}
			
			// Panels jump to the day's last trade, which matches the bar sitting at progress 1.
			CurTime = lastTime;
			// 真实值进度条刷新
			RefreshProgressBarData();

            if (m_bIsWaitToPlay)
            {
                // 请求播放的刚好是第一次加载的品种数据回播
                m_bIsWaitToPlay = false;
                IsPlayBacking = true;
            }
		}

		/// <summary>
		/// 获取回放数据时间
		/// </summary>
		private void GetReplayTime()
        {
            List<TradeTimeSpan> items = new List<TradeTimeSpan>();
			if (IsShowAution)
			{
                // 竞价时间段
                TradeTimeSpan timeSpan = TimeZoneMarketInfoService.Instance.GetAuctionTimeSpan(Security, false);
                if (timeSpan != null)
                {
                    items.Add(timeSpan);
                }
            }

			TradeTimeSpanCollection timespans = TimeZoneMarketInfoService.Instance.GetTradeTime(Security, FetchHelper.GetTimeConvertArg(Security));
			if (timespans != null)
			{
				foreach (var item in timespans)
				{
					items.Add(item);
				}
			}

			TimeSpanList.Clear();
			ProgressTimes.Clear();
            // Date used by MakeTradeTimeSpan as the base from which each span is shifted onto the
            // play date.
            DateTime curDate = TrendDetailsDataCache.GetDateTime(Security, string.Empty, "yyyyMMdd");
            // 返回当天的时段
            foreach (var item in items)
            {
                TimeSpanList.Add(MakeTradeTimeSpan(item, curDate));
            }
			if (TimeSpanList.Any())
			{
                MinTime = TimeSpanList.First().start;
                MaxTime = TimeSpanList.Last().stop;
            }
            foreach (var item in TimeSpanList)
            {
                // One entry per second with both ends included, so 09:30–11:30 adds 7201 times.
                for (DateTime tm = item.start; tm <= item.stop; tm = tm.AddSeconds(1))
                {
                    ProgressTimes.Add(tm);
                }
            }
        }

		// 每五分钟为一单位
		private TradeTimeSpan MakeTradeTimeSpan(TradeTimeSpan timeSpan, DateTime date)
		{
			// Only whole days count, so each span moves by the number of days between this date
			// and the play date while keeping its clock times.
			TimeSpan cur = CurPlayDate - date;
			DateTime start = timeSpan.start.AddDays(cur.Days);
			DateTime stop = timeSpan.stop.AddDays(cur.Days);
			if (start.Minute % 5 != 0)
			{
				// Start is rounded down and stop is rounded up to a five-minute mark, leaving
				// seconds as they are; for example, 09:32–11:31 becomes 09:30–11:35.
				start = start.AddMinutes(-start.Minute % 5);
			}
			if (stop.Minute % 5 != 0)
			{
				stop = stop.AddMinutes(5 - stop.Minute % 5);
			}
            return new TradeTimeSpan(start, stop);
		}
	}

    /// <summary>
    /// Window size stored as Width and Height elements inside WindowSize.
    /// </summary>
    public struct WindowSizeCfg
    {
        [System.Xml.Serialization.XmlElement("Width")]
        public double Width { get; set; }

        [System.Xml.Serialization.XmlElement("Height")]
        public double Height { get; set; }
    }
    /// <summary>
    /// Replay view settings stored as XML. The defaults apply when an element is absent, and window
    /// state and grid visibility are kept as strings.
    /// </summary>
    public class TrendDetailsState
    {
        [System.Xml.Serialization.XmlElement("WindowSize")]
        public WindowSizeCfg WindowSize
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElement("WindowState")]
        public string WindowState
        {
            get; set;
        } = "Normal";

        [System.Xml.Serialization.XmlElement("SpeedLevel")]
        public int SpeedLevel
        {
            get; set;
        } = 120;

        [System.Xml.Serialization.XmlElement("IsShowAution")]
        public bool IsShowAution
        {
            get; set;
        } = false;

        [System.Xml.Serialization.XmlArray("SelectedIndicators")]
        [System.Xml.Serialization.XmlArrayItem("string")]
        public List<string> SelectedIndicators
        {
            get; set;
        } = new List<string>();

        /// <summary>
        /// 默认隐藏
        /// </summary>
        [System.Xml.Serialization.XmlElement("RightGridVisibility")]
        public string RightGridVisibility
        {
            get; set;
        } = "Collapsed";

        /// <summary>
        /// 配置保存
        /// </summary>
        /// <param name="state"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool SerializeWithXML(TrendDetailsState state, string path)
        {
            bool res = false;
            if (state != null && !string.IsNullOrEmpty(path))
            {
                try
                {
                    // A missing folder and an empty file are created first; the writer then
                    // overwrites the file with UTF-8 text.
                    if (!System.IO.File.Exists(path))
                    {
                        var direc = System.IO.Path.GetDirectoryName(path);
                        if (!System.IO.Directory.Exists(direc))
                        {
                            System.IO.Directory.CreateDirectory(direc);
                        }
                        System.IO.File.Create(path).Dispose();
                    }

                    var seralizer = new System.Xml.Serialization.XmlSerializer(typeof(TrendDetailsState));
                    using (var stream = new System.IO.StreamWriter(path, false, System.Text.Encoding.UTF8))
                    {
                        var ns = new System.Xml.Serialization.XmlSerializerNamespaces();
                        // An empty prefix mapped to an empty namespace keeps the default xmlns
                        // attributes off the root element.
                        ns.Add("", "");
                        seralizer.Serialize(stream, state, ns);
                    }
                    res = true;
                }
                catch (Exception e)
                {

                    // Failures are logged with the path, message and stack trace and are not
                    // rethrown.
                    Privotec.Core.Protocols.Logger.Error($"历史分时配置[{path}]写入失败：[{e.Message}] [{e.StackTrace}]", true);
                }
            }

            return res;
        }

        /// <summary>
        /// 配置读取
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static TrendDetailsState DeserializeWithXML(string path)
        {
            TrendDetailsState state = null;
            try
            {
                if (System.IO.File.Exists(path))
                {
                    var seralizer = new System.Xml.Serialization.XmlSerializer(typeof(TrendDetailsState));
                    using (var stream = new System.IO.StreamReader(path, System.Text.Encoding.UTF8))
                    {
                        state = seralizer.Deserialize(stream) as TrendDetailsState;
                    }
                }
            }
            catch (System.Exception e)
            {
                Privotec.Core.Protocols.Logger.Error($"历史分时配置[{path}]读取失败：[{e.Message}] [{e.StackTrace}]", true);
            }

            return state;
        }
    }
    /// <summary>
    /// Holds the replay settings loaded from the user config folder; the first read of Instance
    /// creates it under a lock, with a null check before and inside the lock.
    /// </summary>
    public class TrendPlaybackManager
    {
        public TrendDetailsState State { get; }

        private static volatile TrendPlaybackManager _instance;

        private static object _sync { get; } = new object();

        /// <summary>
        /// 配置实体Xml存放位置
        /// </summary>
        private static string LocalFilePath => System.IO.Path.Combine(Util.AppPath.UserConfigFolder, "TrendPlayback", "HistoryTrendConfig.xml");

        public TrendPlaybackManager()
        {
            State = TrendDetailsState.DeserializeWithXML(LocalFilePath);
            // Defaults used when there is no usable file: a 1100×600 normal window, speed 120, no
            // auction, Volume and MACDFS indicators, and the right grid collapsed.
            if (State == null)
            {
                State = new TrendDetailsState();
                State.WindowSize = new WindowSizeCfg
                {
                    Width = 1100,
                    Height = 600
                };
                State.WindowState = "Normal";
                State.SpeedLevel = 120;
                State.IsShowAution = false;
                State.SelectedIndicators = new List<string>()
                {
                    "Volume",
                    "MACDFS"
                };
                State.RightGridVisibility = "Collapsed";
            }
            else
            {
                // Duplicate indicator names in the loaded file are removed, keeping first-seen
                // order.
                State.SelectedIndicators = State.SelectedIndicators.Distinct().ToList();
            }
        }
        public static TrendPlaybackManager Instance
        {
            get
            {
                if (_instance == null)
                    lock (_sync)
                    {
                        if (_instance == null) _instance = new TrendPlaybackManager();
                    }
                return _instance;
            }
        }
    }

}
