/*
 * Keeps the state of one security chart that shows either an intraday trend line or candlestick
 * bars, chosen by Period, plus the cross line, float window and interval selection drawn over it.
 * RefreshTradingTrendDataHandler and RefreshTradingKLineDataHandler fetch data into
 * TradingTrendDatas or kLineDatasCache and subscribe push jobs; TradeTrendPushed and
 * TradeKLinePushed then merge live updates back into those same objects. Pointer, wheel, resize
 * and drag events arrive through the operation commands and become data indices by dividing pixel
 * offsets, after the chart margins, by perWidth. Every change of the candle window, whether from
 * zoom, drag, push or indicators, ends in SetTradingKLineDatas, which slices the cache from
 * firstKLineInCache and must run after candleCount and kLineStep are current. Interval selection
 * maps pixels or dates to indices in CheckInterval or SetIntervalByCacheIndices, and
 * CalculateInterval turns those indices into statistics.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Input;
using Avalonia.Media;
using CefNet.Avalonia.PrivotecCef;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using Privotec.Glue;
using Privotec.SelfStock.Common.Domain.Args;
using Privotec.SelfStock.Common.Interface;
using Privotec.Sdk;
using DrabeTia.Glue;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Helpers;
using DrabeTia.Page.Strategy;
using DrabeTia.Page.Views;
using DrabeTia.UI.Avalonia.PrivotecConvers;
using DrabeTia.Util;
using DrabeTia.Util.Extensions;
using DrabeTia.Widgets;
using ReactiveUI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DrabeTia.Page.ViewModels
{
    /// <summary>
    /// Most setters go through RaiseAndSetIfChanged, so bound views only see a change when the new
    /// value differs. Several setters also send messages through SendMessageNotMiniChart or start
    /// reloads, so assigning a property here can start network work.
    /// </summary>
    public class ChartAndCrossLineMaskViewModel : ViewModelBase
    {
        /// <summary>
        /// 历史分时点数据变更事件
        /// </summary>
        public delegate void HistoryPointChanged();

        /// <summary>
        /// Invoked on every assignment of HistoryPointDatasCache, including the null assignment
        /// that starts each history refresh, so handlers must accept a null cache.
        /// </summary>
        public HistoryPointChanged? OnHistoryPointChanged = null;

        #region Public Dependency

        /// <summary>
        /// Extra fields merged both into the realtime pre-request built by GetPreRequestField and
        /// into the per-minute field set built by GetPerDayRequestAsync.
        /// </summary>
        public List<QuoteField> AdditionFieldList { get; set; } = new List<QuoteField> { };

        public List<QuoteField> AdditionRealtimeFieldList { get; set; } = new List<QuoteField> { };

        /// <summary>
        /// Unlike the two lists above, this one is merged only into GetPreRequestField and never
        /// into the per-day trend request.
        /// </summary>
        public List<QuoteField> AdditionRealtimeFieldListNo207 { get; set; } = new List<QuoteField> { };
        #endregion

        #region A.Public

        /// <summary>
        /// Recreated for the current security on every trend refresh. TradeTrendPushed reads it
        /// through null-conditional calls, so a null strategy yields NaN averages for pushed
        /// minutes rather than an exception.
        /// </summary>
        public IAverageStrategy? AverageStrategy { get; private set; }
        public IIntervalStatisticsStrategy? IntervalStatisticsStrategy { get; private set; }
        public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> RefreshTradingTrendCommand { get; private set; }

        public ReactiveCommand<string, Unit> MarketChangedCommand { get; private set; }

        public ReactiveCommand<EventArgs, Unit> TrendStopRefreshDataCommand { get; private set; }

        public ReactiveCommand<EventArgs, Unit> TrendStartRefreshDataCommand { get; private set; }

        public ReactiveCommand<PersonalEventArgs, Unit> TrendChartOperationCommand { get; private set; }

        public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> RefreshTradingKLineCommand { get; private set; }

        public ReactiveCommand<PersonalEventArgs, Unit> KLineChartOperationCommand { get; internal set; }

        public ReactiveCommand<string, Unit> KLineMarketChangedCommand { get; private set; }

        public ReactiveCommand<EventArgs, Unit> KLineStopRefreshDataCommand { get; private set; }

        public ReactiveCommand<EventArgs, Unit> KLineStartRefreshDataCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> CalculateIntervalCommand { get; private set; }

        /// <summary> Updates long-selection from drawer drag or read-back. Makes the requested range fully visible. </summary>
        public ReactiveCommand<IntervalUpdatedArgs, Unit> UpdateIntervalCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> UpdateMaxPointXCommand { get; private set; }

        public ICommand OpenGuestInvitationCommand { get; private set; }

        public ICommand OpenZhuan9UrlCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> OpenSecurityTagCommand { get; private set; }

        private int trendPointerIndex;
        /// <summary>
        /// Writes the backing field and then forwards to PointerIndex, so trend pointer moves
        /// trigger the same notification and message logic as K-line moves.
        /// </summary>
        public int TrendPointerIndex
        {
            get => trendPointerIndex;
            set
            {
                trendPointerIndex = value;
                PointerIndex = value;
            }
        }

        private string securityName;

        public string SecurityName
        {
            get => securityName;
            set => this.RaiseAndSetIfChanged(ref securityName, value);
        }

        private bool _isTrend9ZhuanUsed;

        /// <summary>
        /// A true value also sets the Trend9Zhuan flag in MainController.UserConfig, while false
        /// leaves that stored flag unchanged. The constructor seeds this property from the same
        /// stored flag.
        /// </summary>
        public bool IsTrend9ZhuanUsed
        {
            get => _isTrend9ZhuanUsed;
            set
            {
                if (value)
                {
                    DrabeTia.Page.Controller.MainController.UserConfig.FirstReleaseUsed.Trend9Zhuan = true;
                }
                this.RaiseAndSetIfChanged(ref _isTrend9ZhuanUsed, value);
            }
        }

        private bool _isKLine9ZhuanUsed;

        public bool IsKLine9ZhuanUsed
        {
            get => _isKLine9ZhuanUsed;
            set
            {
                if (value)
                {
                    Page.Controller.MainController.UserConfig.FirstReleaseUsed.KLine9Zhuan = true;
                }
                this.RaiseAndSetIfChanged(ref _isKLine9ZhuanUsed, value);
            }
        }

        /// <summary>
        /// Item1 is pixels per trend minute and Item2 is pixels per candle slot, body width plus
        /// gap. An Item1 of 0 marks the trend spacing as unknown, and OnMouseMoveHandlerX rebuilds
        /// it on the next mouse move while a trend period is shown.
        /// </summary>
        private Tuple<double, double> perWidth;

        private Point position;

        private Security security;

        /// <summary>
        /// Rejects bad securities with a log entry and keeps the previous one. A valid assignment
        /// hides the cross line, resets the pointer, refreshes digits, foreground and name, and
        /// hides the history trend window, but it does not reload chart data itself; the refresh
        /// commands and handlers do that.
        /// </summary>
        public Security Security
        {
            get => security;
            set
            {
                if (value.IsBad())
                {
                    Privotec.Core.Protocols.Logger.Info($"Security is bad, last security is {security?.Code}");
                    return;
                }
                //perWidth解决启动时不知道时间要重新插补的问题
                if (security != null && security.Market != value.Market || perWidth == null)
                {
                    // Keeps the candle slot width and zeroes the trend spacing, e.g. (3.2, 8)
                    // becomes (0, 8) on a market switch, because minute spacing is derived from
                    // the session length in TradingTrendPeriods.
                    perWidth = new Tuple<double, double>(0, perWidth?.Item2 ?? singleKLineWidthAndInterval);
                }
                this.RaiseAndSetIfChanged(ref security, value);
                RefreshSecurityName();
                CrossLineAndFloatWindowVisible = false;
                PointerIndex = -1;
                DecimalDigit = (int)value.GetCodeDecimal();
                SecurityForeground = SecurityExtensions.SecurityForeground(value);

                if (this.CrossLineMaskStrategy != null)
                {
                    CrossLineMaskStrategy.Security = value;
                }
                NewHistoryTrendManager.DoHideHistoryTrendWindow();
            }
        }

        private IBrush _secuirtyForeground;

        public IBrush SecurityForeground
        {
            get
            {
                return _secuirtyForeground;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _secuirtyForeground, value);
            }
        }

        /// <summary>
        /// A display column index. PointerIndex becomes kLineStep times the column, so with
        /// kLineStep 4 and column 3 the pointer lands on bar 12, the first bar merged into that
        /// column. Some callers write dateTimePointerIndex directly to avoid this recomputation and
        /// its side effects.
        /// </summary>
        public int DateTimePointerIndex
        {
            get => dateTimePointerIndex;
            set
            {
                dateTimePointerIndex = value;
                PointerIndex = kLineStep * value;
            }
        }

        /// <summary>
        /// Positions computed on every mouse move even while the cross line is hidden;
        /// CrossLineAndFloatWindowVisible restores them when the cross line is turned on, so the
        /// pointer appears where the mouse already is.
        /// </summary>
        private int kLinePointerIndexCache;

        private int trendPointerIndexCache;

        private int pointerIndex = -1;

        private int dateTimePointerIndex;

        /// <summary>
        /// Index within the visible bars; the matching entry in TradingKLineDatas.KLineDatas is
        /// pointerIndex plus OffSet because each slice begins with OffSet lead-in bars kept for
        /// indicators. -1 means no selection. When bars exist and the value is not negative, the
        /// selected bar's date is broadcast, so callers keep value plus OffSet below
        /// KLineDatas.Count.
        /// </summary>
        public int PointerIndex
        {
            get => pointerIndex;
            set
            {
                this.RaiseAndSetIfChanged(ref pointerIndex, value);
                if (this.TradingKLineDatas?.KLineDatas != null && this.TradingKLineDatas.KLineDatas.Count > 0 && pointerIndex >= 0)
                {
                    DateTime? date = this.TradingKLineDatas.KLineDatas[pointerIndex + tradingKLineDatas.OffSet]?.TradingDateTime;
                    if (date != null)
                        this.SendMessageNotMiniChart(date.Value, "KLineSelectChanged");
                }
            }
        }

        private int decimalDigit = 2;

        public int DecimalDigit
        {
            get => decimalDigit;
            set => this.RaiseAndSetIfChanged(ref decimalDigit, value);
        }

        private SecurityPageInfo pageInfo;

        /// <summary>
        /// Only a non-null value that differs from the current one rebuilds CrossLineMaskStrategy,
        /// for the security shown; no change notification is raised for this property.
        /// </summary>
        public SecurityPageInfo PageInfo
        {
            get => pageInfo;
            set
            {
                if (value != null && !value.Equals(pageInfo))
                {
                    pageInfo = value;
                    CrossLineMaskStrategy = StrategyFactory.CreateCrossLineMask(value);
                    if (CrossLineMaskStrategy != null)
                    {
                        CrossLineMaskStrategy.Security = security;
                    }
                }
            }
        }

        private IndicatorConfig indicators;

        public IndicatorConfig Indicators
        {
            get
            {
                return indicators;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref indicators, value);
            }
        }

        private Period period = Periods.trend;

        /// <summary>
        /// The field is set before anything else because the refresh handlers, CaculatePositionX
        /// and UpdateDrawLayerRect all read this.period. Trend periods drop K-line caches and
        /// pushes, zero the trend spacing and use no bottom margin; K-line periods stop trend
        /// pushes and reserve 24 px at the bottom of the cross-line mask. Both then reload data for
        /// the current security without awaiting, resize the drawing layer to the matching chart
        /// bounds and clear it.
        /// </summary>
        public Period Period
        {
            get
            {
                return period;
            }
            set
            {
                if (period != value)
                {
                    this.RaiseAndSetIfChanged(ref period, value);
                    SendMessageNotMiniChart(period, $"PeriodChangedToken");
                    PointerIndex = -1;
                    CrossLineAndFloatWindowVisible = false;

                    if (PeriodExtension.IsTrendPeriod(period))
                    {
                        KLineClearCache();
                        perWidth = new Tuple<double, double>(0, perWidth?.Item2 ?? singleKLineWidthAndInterval);
                        CrossLineMaskMargin = new Thickness(0, 20, 0, 0);
                        CaculatePositionX(true);
                        RefreshTradingTrendDataHandler(security);
                    }
                    else
                    {
                        TrendClearCache();
                        CrossLineMaskMargin = new Thickness(0, 20, 0, 24);
                        CaculatePositionX(false);
                        RefreshTradingKLineDataHandler(security, period);
                    }
                    UpdateDrawLayerRect(PeriodExtension.IsKLinePeriod(this.period) ? KLineChartBounds : TrendChartBounds);
                    ClearDrawLayer();
                }
            }
        }

        private Rect _trendChartBounds;

        public Rect TrendChartBounds
        {
            get => _trendChartBounds;
            set
            {
                this.RaiseAndSetIfChanged(ref _trendChartBounds, value);
                UpdateDrawLayerRect(value);
            }
        }

        private SimpleF10Data simpleF10Data;

        public SimpleF10Data SimpleF10Data
        {
            get => simpleF10Data;
            set => this.RaiseAndSetIfChanged(ref simpleF10Data, value);
        }

        private MenuConfig trendMenuConfig;

        public MenuConfig TrendMenuConfig
        {
            get => trendMenuConfig;
            set => this.RaiseAndSetIfChanged(ref trendMenuConfig, value);
        }

        private MenuConfig kLineMenuConfig;

        public MenuConfig KLineMenuConfig
        {
            get => kLineMenuConfig;
            set => this.RaiseAndSetIfChanged(ref kLineMenuConfig, value);
        }

        private TradingTrendData tradingTrendDatas;

        /// <summary>
        /// Clears the drawing layer whenever the new data belongs to a different security,
        /// including a change to or from null. PlayBackHistoryTrend relies on this: assigning null
        /// and then the same object forces a notification that RaiseAndSetIfChanged would skip for
        /// an identical reference.
        /// </summary>
        public TradingTrendData TradingTrendDatas
        {
            get => tradingTrendDatas;
            set
            {
                if (value?.Security != tradingTrendDatas?.Security)
                {
                    ClearDrawLayer();
                }
                this.RaiseAndSetIfChanged(ref tradingTrendDatas, value);
            }
        }


        private bool isMiniChart = false;

        public bool IsMiniChart
        {
            get => isMiniChart;
            set => this.RaiseAndSetIfChanged(ref isMiniChart, value);
        }


        /// <summary>
        /// 分时点数据
        /// </summary>
        private Dictionary<DateTime, SecurityPointData>? _HistoryPointDatasCache = null;
        /// <summary>
        /// 分时点数据
        /// </summary>
        public Dictionary<DateTime, SecurityPointData>? HistoryPointDatasCache
        {
            get => _HistoryPointDatasCache;
            set
            {
                // Holds the whole history day; PlayBackHistoryTrend filters it into
                // TradingTrendDatas.PointDatas, so the displayed points can shrink while this
                // cache keeps every minute.
                _HistoryPointDatasCache = value;
                OnHistoryPointChanged?.Invoke();
            }
        }

        /// <summary>
        /// 历史分时
        /// </summary>
        private bool isHistoryTrend = false;
        /// <summary>
        /// 历史分时
        /// </summary>
        public bool IsHistoryTrend
        {
            get => isHistoryTrend;
            set => this.RaiseAndSetIfChanged(ref isHistoryTrend, value);
        }

        public DateTime? _HistoryTrendDate = null;

        public DateTime? HistoryTrendDate
        {
            get => _HistoryTrendDate;
            set
            {
                // Only a value whose minute differs from the stored one reloads. Seconds are
                // dropped, e.g. 10:31:45.200 is stored as 10:31:00.200, so any time within the
                // same minute counts as unchanged. A new minute also clears _isLatestDay before
                // the reload, which recomputes it. Null clears the date without reloading.
                DateTime? validTime = null;
                if (value.HasValue)
                {
                    validTime = value.Value.AddSeconds(-value.Value.Second);
                    if (_HistoryTrendDate == null || DateTime.Compare(validTime.Value, _HistoryTrendDate.Value) != 0)
                    {
                        _isLatestDay = false;
                        _HistoryTrendDate = validTime;
                        RefreshTradingTrendDataHandler(this.Security);
                    }
                }
                else
                {
                    _HistoryTrendDate = value;
                }
            }
        }

        public List<DateTime> AllDates { get; set; }

        private int _multipleTrendCount = 1;

        /// <summary>
        /// Backward adjustment with volume kept, passed to the daily candle request that supplies a
        /// history day's base prices in GetBatchTrendAsync.
        /// </summary>
        private readonly RightArgs RightOpt = new RightArgs { Status = RightStatus.Backward, IsVolumeExclude = false };

        private bool _isLatestDay = false;

        #endregion

        #region B.Protected

        private readonly FieldValueTextConver textConvert = new FieldValueTextConver();

        private readonly FieldValueColorConver colorConvert = new FieldValueColorConver();

        protected string _yesterdayStr;

        protected double _yesterdayPreClose;

        /// <summary>
        /// The trend extremes start at the opposite end of the double range so the first real high
        /// or low replaces them; CachePreRealtimeData only ever widens them with realtime values.
        /// </summary>
        public double _trendMaxValue { get; set; } = double.MinValue;

        public double _trendMinValue { get; set; } = double.MaxValue;

        /// <summary>
        /// The limits are overwritten on every realtime reply that carries the limit field; a
        /// non-positive limit falls back to the rounded running max or min.
        /// </summary>
        public double _trendLimitUpValue { get; set; } = double.MinValue;

        public double _trendLimitDownValue { get; set; } = double.MaxValue;

        private bool _needHlz = true;

        protected RealtimeReplyDataWithCache? preReplyData { get; set; }

        private Dictionary<Security, Dictionary<Field, FieldValue>> PreRealtimeCache = null;

        /// <summary>
        /// Starts from six base quote fields and adds more by market. The HashSet keeps prev_close
        /// once even though both branches add it, the Shanghai and Shenzhen index markets get no
        /// price limit fields, and the three addition lists are merged last.
        /// </summary>
        protected HashSet<QuoteField> GetPreRequestField(Security sec)
        {
            HashSet<QuoteField> Fields = new HashSet<QuoteField>
            {
                QuoteFields.security_name,
                QuoteFields.high,
                QuoteFields.low,
                QuoteFields.latest,
                QuoteFields.transaction_volume,
                QuoteFields.open
            };
            if (MarketTypeExtension.IsOption(sec.Market) || MarketTypeExtension.IsCalRisePercentByPreSettle(sec.Market))
            {
                Fields.Add(QuoteFields.pre_settlement);
                Fields.Add(QuoteFields.prev_close);
            }
            else
            {
                Fields.Add(QuoteFields.prev_close);
            }
            if (sec.Market.IsOneOfForeign())
            {
                Fields.Add(QuoteFields.transaction_count);
            }
            if (!sec.Market.IsOneOf(new[] { Markets.ShanghaiIndex, Markets.ShenzhenIndex }))
            {
                Fields.Add(QuoteFields.upperlim);
                Fields.Add(QuoteFields.lowerlim);
            }
            if (sec.Market.IsOneOf(new[] { Markets.GuangZhouFutures, Markets.GZOption }))
            {
                Fields.Add(QuoteFields.index_futures_average);
            }
            Fields.UnionWith(AdditionFieldList);
            Fields.UnionWith(AdditionRealtimeFieldList);
            Fields.UnionWith(AdditionRealtimeFieldListNo207);
            return Fields;
        }

        #endregion

        #region C.Trend

        /// <summary>
        /// Float window rows for the trend chart, filled in place by CrossLineMaskStrategy and
        /// converted by ToTuples. TradeTrendPushed compares its date_time entry with the pushed
        /// minute to decide whether the visible rows need recomputing.
        /// </summary>
        private readonly Dictionary<QuoteField, object> trendDic = new Dictionary<QuoteField, object>();

        /// <summary>
        /// Live trend subscriptions. TrendClearCache stops them and empties the bag, and every
        /// trend refresh path calls it before adding a new job.
        /// </summary>
        private readonly ConcurrentBag<DataPushJob> trendPushjobs = new ConcurrentBag<DataPushJob>();

        /// <summary>
        /// Lets only one live trend refresh run at a time; the history path returns before reaching
        /// it and is not serialised.
        /// </summary>
        private readonly SemaphoreSlim refreshTradingTrendDataSlim = new SemaphoreSlim(1);

        public DateTime[] TradingTrendPeriods
        {
            get => tradingTrendPeriods;
            set => this.RaiseAndSetIfChanged(ref tradingTrendPeriods, value);
        }

        /// <summary>
        /// Interlocked flag that TradeTrendPushed uses to choose which push performs the security
        /// check.
        /// </summary>
        private int trendUsingSource = 0;

        private DateTime[] tradingTrendPeriods;

        /// <summary>
        /// Set by the start commands and cleared by the stop handlers; the live trend refresh does
        /// nothing while it is false.
        /// </summary>
        private bool isChartShowing = false;

        /// <summary>
        /// Number of extra bars the configured indicators need before the first visible bar for
        /// this period. SetTradingKLineDatas keeps up to this many lead-in bars, and the loaders
        /// request at least this many extra.
        /// </summary>
        private int indicatorOffset => Indicators.GetMaxOffset(this.period);

        #endregion

        #region D.KLine

        private ExRightConfig kLineRightConfig;
        /// <summary>
        /// Besides notifying, recomputes LstRightCurrentPage for the fixed currentPage value, so
        /// the list always follows the latest config.
        /// </summary>
        public ExRightConfig KLineRightConfig
        {
            get
            {
                return kLineRightConfig;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref kLineRightConfig, value);
                LstRightCurrentPage = kLineRightConfig.GetrightstatusByPage(currentPage).ToList();
            }
        }


        private List<ExRightStatus> lstRightCurrentPage;
        /// <summary>
        /// 显示在下端的
        /// </summary>
        public List<ExRightStatus> LstRightCurrentPage
        {
            get
            {
                return lstRightCurrentPage;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref lstRightCurrentPage, value);
            }
        }


        private readonly ConcurrentBag<DataPushJob> kLinePushjobs = new ConcurrentBag<DataPushJob>();

        private readonly Dictionary<QuoteField, object> kLineDic = new Dictionary<QuoteField, object>();

        private TradingKLineData tradingKLineDatas;

        public TradingKLineData TradingKLineDatas
        {
            get => tradingKLineDatas;
            set
            {
                // The drawing layer is cleared when the window really changes: a different bar
                // count, last bar time or security, a different first bar object (compared by
                // reference), or an empty previous list. The message with the new data is sent on
                // every assignment, changed or not.
                if (tradingKLineDatas?.KLineDatas?.Count != value?.KLineDatas?.Count
                    || tradingKLineDatas?.KLineDatas?.Count == 0
                    || tradingKLineDatas?.KLineDatas?.Last().TradingDateTime != value?.KLineDatas?.Last().TradingDateTime
                    || tradingKLineDatas?.Security != value?.Security
                    || tradingKLineDatas?.KLineDatas?.First() != value?.KLineDatas?.First())
                    ClearDrawLayer();
                this.RaiseAndSetIfChanged(ref tradingKLineDatas, value);

                this.SendMessageNotMiniChart(tradingKLineDatas, $"KLineDataChangedToken");
            }
        }

        private DateTime[] tradingKLinePeriods;

        public DateTime[] TradingKLinePeriods
        {
            get => tradingKLinePeriods;
            set => this.RaiseAndSetIfChanged(ref tradingKLinePeriods, value);
        }

        private int zoomUsingSource = 0;

        /// <summary>
        /// A changed value sets isCandleCountChanged, which makes the next mouse move rebuild
        /// perWidth; assigning the same count does nothing.
        /// </summary>
        public int CandleCount
        {
            get
            {
                return candleCount;
            }
            set
            {
                if (value != candleCount)
                {
                    candleCount = value;
                    isCandleCountChanged = true;
                }
            }
        }

        /// <summary>
        /// Values above the last stick level are clamped to it; negative levels are allowed and
        /// merge several bars into one column. perWidth.Item2 is rebuilt for the new level while
        /// Item1 is kept. Only non-negative levels reset kLineStep to 1 and raise a notification;
        /// for negative levels ZoomIn and ZoomOut set kLineStep afterwards.
        /// </summary>
        public int ZoomIndex
        {
            get
            {
                return zoomIndex;
            }
            set
            {
                if (value >= ChartHelpers.StickIntervals.Length) zoomIndex = ChartHelpers.StickIntervals.Length - 1;
                else zoomIndex = value;
                perWidth = new Tuple<double, double>(perWidth?.Item1 ?? 0, singleKLineWidthAndInterval);
                if (value >= 0)
                {
                    kLineStep = 1;
                    RaisePropertyChanged("ZoomIndex");
                }
            }
        }

        /// <summary>
        /// (-1, -1) means no drag is in progress; DragUpdate ignores a release while it holds that
        /// value and resets it after each drag.
        /// </summary>
        public Point KLineMoveStartPoint { get; set; } = new Point(-1, -1);

        private int candleCount = 0;

        private bool isCandleCountChanged = false;

        /// <summary>
        /// Bars merged into one drawn column: 1 at non-negative zoom, 2 to the power of -zoomIndex
        /// below zero, e.g. zoomIndex -2 gives 4 bars per column.
        /// </summary>
        private int kLineStep = 1;

        /// <summary>
        /// Cache index of the first visible bar. SetTradingKLineDatas normalises and stores it, and
        /// loading older bars shifts it up by the number of bars inserted in front.
        /// </summary>
        private int firstKLineInCache = 0;


        /// <summary>
        /// K线合并数量
        /// </summary>
        private int zoomIndex = ChartHelpers.DefaultZoomIndex;

        /// <summary>
        /// Pixel gap before the first candle, chosen during zoom so the candle under the cross line
        /// stays near the same x; ResetZoomIndex sets it back to 0.
        /// </summary>
        private double firstCandleMargin = 0;

        public double FirstCandleMargin
        {
            get
            {
                return firstCandleMargin;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref firstCandleMargin, value);
            }
        }

        /// <summary>
        /// True once the server returned fewer bars than requested, meaning no older bars exist;
        /// loading, zoom and drag stop asking for more history.
        /// </summary>
        private bool isKLineLeftEnd = false;

        private readonly string currentPage = "1";

        /// <summary>
        /// Ordered from oldest to newest: older batches are inserted at the front and pushed new
        /// bars appended, and LowerBoundIndex and UpperBoundIndex rely on that order.
        /// </summary>
        private List<SecurityKLineData> kLineDatasCache = new List<SecurityKLineData>();
        /// <summary>Counts the reloads of RefreshTradingKLineDataHandler; only the latest one's answer is shown.</summary>
        private int kLineReloads;

        private const double KLINERIGHTMARGIN = 14;

        public bool IsDragMove { get; set; } = false;

        private int getMoreKLineUsingSource = 0;

        private CancellationTokenSource? klineDragCancellationTokenSource;

        #endregion
        #region F.CrossLine
        /// <summary>
        /// Pixels per bar at negative zoom, 2 to the power zoomIndex, e.g. -2 gives 0.25 px; at
        /// non-negative zoom it is the stick width of the level.
        /// </summary>
        private double zoomKLineWidth => zoomIndex < 0 ? Math.Pow(2, zoomIndex) : ChartHelpers.StickWidths[this.ZoomIndex];

        private double singleKLineWidth => zoomIndex < 0 ? ChartHelpers.StickWidths[0] : ChartHelpers.StickWidths[this.ZoomIndex];

        /// <summary>
        /// Gap between candles; level 0 and all negative levels use the first interval, so only
        /// positive levels change the gap.
        /// </summary>
        private double singleKLineInterval => ChartHelpers.StickIntervals[zoomIndex > 0 ? zoomIndex : 0];

        private double singleKLineWidthAndInterval => singleKLineWidth + singleKLineInterval;

        private Rect kLineChartBounds;

        /// <summary>
        /// Raises no change notification. The setter starts KLineChartBoundsChangedHandler without
        /// awaiting it, so the new candle count and any reload it causes finish after the setter
        /// returns.
        /// </summary>
        public Rect KLineChartBounds
        {
            get
            {
                return kLineChartBounds;
            }
            set
            {
                kLineChartBounds = value;
                KLineChartBoundsChangedHandler(value);
                UpdateDrawLayerRect(value);
            }
        }

        private int _gapCount;

        public int GapCount
        {
            get => _gapCount;
            set => this.RaiseAndSetIfChanged(ref _gapCount, value);
        }


        /// <summary>
        /// 当前K线
        /// </summary>
        public DateTime CurrentKLineTime
        {
            // SetTradingKLineDatas leaves slot 0 of the periods empty, so the selected bar's time
            // sits at PointerIndex + 1; an index outside the array gives default(DateTime).
            get
            {
                if (TradingKLinePeriods != null && TradingKLinePeriods.Length > this.PointerIndex + 1)
                {
                    return TradingKLinePeriods.ElementAt(this.PointerIndex + 1);
                }
                return new DateTime();
            }
        }
        /// <summary>
        /// K线时间
        /// </summary>
        public List<DateTime> AllKLineTime
        {
            // Builds a new list on every read with one time per cached bar, in cache order,
            // skipping null entries.
            get
            {
                List<DateTime> ret = new List<DateTime>();
                if (kLineDatasCache != null)
                {
                    kLineDatasCache.ForEach(item =>
                    {
                        if (item != null)
                        {
                            ret.Add(item.TradingDateTime);
                        }
                    });
                }
                return ret;
            }
        }
        public IPageStrategy CrossLineMaskStrategy { get; set; }

        private bool crossLineAndFloatWindowVisible = false;

        /// <summary>
        /// Only the false-to-true edge has side effects: it shows the float window, restores the
        /// pointer cached by the last mouse move for the current chart type and fills the float
        /// window. Turning it off changes only this flag.
        /// </summary>
        public bool CrossLineAndFloatWindowVisible
        {
            get => crossLineAndFloatWindowVisible;
            set
            {
                if (value && !crossLineAndFloatWindowVisible)
                {
                    FloatWindowVisible = true;
                    if (PeriodExtension.IsKLinePeriod(this.period))
                    {
                        DateTimePointerIndex = kLinePointerIndexCache;
                    }
                    else if (PeriodExtension.IsTrendPeriod(this.period))
                    {
                        PointerIndex = trendPointerIndexCache;
                    }
                    RefreshFloatWindowData(PointerIndex);
                }
                this.RaiseAndSetIfChanged(ref crossLineAndFloatWindowVisible, value);
            }
        }

        private double horizontalLineY;

        public double HorizontalLineY
        {
            get => horizontalLineY;
            set
            {
                // Rounds to whole pixels before adding OffsetY, e.g. 120.6 is stored as 121 plus
                // OffsetY, and the stored, shifted value is what gets broadcast.
                this.RaiseAndSetIfChanged(ref horizontalLineY, Math.Round(value, 0) + ChartHelpers.OffsetY);
                this.SendMessageNotMiniChart(horizontalLineY, $"CursorYChangedToken");
            }
        }

        private double verticalLineX;

        public double VerticalLineX
        {
            get => verticalLineX;
            set => this.RaiseAndSetIfChanged(ref verticalLineX, Math.Round(value, 0) + ChartHelpers.OffsetX);
        }

        private string bottomSliderText;

        public string BottomSliderText
        {
            get => bottomSliderText;
            set => this.RaiseAndSetIfChanged(ref bottomSliderText, value);
        }

        private string leftSliderText;

        public string LeftSliderText
        {
            get => leftSliderText;
            set => this.RaiseAndSetIfChanged(ref leftSliderText, value);
        }

        private string rightSliderText;

        public string RightSliderText
        {
            get => rightSliderText;
            set
            {
                this.RaiseAndSetIfChanged(ref rightSliderText, value);
                // Only text that parses as a number is broadcast, so the percentage text set for
                // the trend main plot never reaches listeners.
                if (double.TryParse(value, out double dValue))
                {
                    this.SendMessageNotMiniChart(dValue, $"CrossLineRightValueChangedToken");
                }
            }
        }

        private bool crossLineVisible;

        public bool CrossLineVisible
        {
            get => crossLineVisible;
            set
            {
                this.RaiseAndSetIfChanged(ref crossLineVisible, value);
                // The broadcast value is true only while the combined cross line and float window
                // flag is also on.
                this.SendMessageNotMiniChart(value && CrossLineAndFloatWindowVisible, $"IsVisibleCursorChangedToken");
            }
        }

        private bool floatWindowVisible;

        public bool FloatWindowVisible
        {
            get => floatWindowVisible;
            set
            {
                // Hiding the float window hides the cross line first, so the cross line is never
                // left visible without its float window.
                if (!value)
                {
                    CrossLineVisible = false;
                }
                this.RaiseAndSetIfChanged(ref floatWindowVisible, value);
            }
        }

        /// <summary>
        /// Top 20 px for both chart types; the Period setter adds 24 px at the bottom for K-line
        /// periods.
        /// </summary>
        private Thickness crossLineMaskMargin = new Thickness(0, 20, 0, 0);

        public Thickness CrossLineMaskMargin
        {
            get => crossLineMaskMargin;
            set => this.RaiseAndSetIfChanged(ref crossLineMaskMargin, value);
        }

        private List<Tuple<uint, string, IBrush>> floatWindowData;

        public List<Tuple<uint, string, IBrush>> FloatWindowData
        {
            get => floatWindowData;
            set => this.RaiseAndSetIfChanged(ref floatWindowData, value);
        }

        private IntervalRange _intervalRange;

        public IntervalRange IntervalRange
        {
            get => _intervalRange;
            set
            {
                this.RaiseAndSetIfChanged(ref _intervalRange, value);
                // SelectedRectValid is set to null before the new result so that repeating the
                // same true or false result still produces a change notification.
                if (SelectedRectValid != null)
                {
                    SelectedRectValid = null;
                }
                SelectedRectValid = CheckInterval(value);
            }
        }


        private bool? _selectedRectValid;

        public bool? SelectedRectValid
        {
            get => _selectedRectValid;
            set => this.RaiseAndSetIfChanged(ref _selectedRectValid, value);
        }

        private Rect _realIntervalRect;

        public Rect RealIntervalRect
        {
            get => _realIntervalRect;
            set => this.RaiseAndSetIfChanged(ref _realIntervalRect, value);
        }

        private IntervalStatisticsData _intervalData;

        public IntervalStatisticsData IntervalData
        {
            get => _intervalData;
            set => this.RaiseAndSetIfChanged(ref _intervalData, value);
        }

        private Rect _drawLayerRect;

        /// <summary>
        /// 画线矩形框
        /// </summary>
        public Rect DrawLayerRect
        {
            get => _drawLayerRect;
            set
            {
                this.RaiseAndSetIfChanged(ref _drawLayerRect, value);
                this.SendMessageNotMiniChart(value.IsNull() ? 0 : value.Height, $"DrawAreaHeightChangedToken");
            }
        }

        private bool _isClearCanvas = false;

        public bool IsClearCanvas
        {
            get => _isClearCanvas;
            set => this.RaiseAndSetIfChanged(ref _isClearCanvas, value);
        }

        private double _maxPointX;

        public double MaxPointX
        {
            get => _maxPointX;
            set => this.RaiseAndSetIfChanged(ref _maxPointX, Math.Round(value, 0) + ChartHelpers.OffsetX);
        }


        private double _klineMainChartBottomMargin;
        /// <summary>
        /// kline主图表底部保留边距
        /// </summary>
        public double KlineMainChartBottomMargin
        {
            get => _klineMainChartBottomMargin;
            set
            {
                this.RaiseAndSetIfChanged(ref _klineMainChartBottomMargin, value);
                UpdateDrawLayerRect(KLineChartBounds);
            }
        }


        private double _trendMainChartBottomMargin;
        /// <summary>
        /// 分时主图表底部保留边距
        /// </summary>
        public double TrendMainChartBottomMargin
        {
            get => _trendMainChartBottomMargin;
            set
            {
                this.RaiseAndSetIfChanged(ref _trendMainChartBottomMargin, value);
                UpdateDrawLayerRect(TrendChartBounds);
            }
        }

        /// <summary>
        /// K线图是否展示百分比
        /// </summary>
        private bool _kLineShowPercent = false;

        public bool KLineShowPercent
        {
            get => _kLineShowPercent;
            set => this.RaiseAndSetIfChanged(ref _kLineShowPercent, value);
        }

        /// <summary>
        /// Pixel span of the last valid selection, read by CalculateInterval; a trend selection
        /// outside the data sets it to null, and CalculateInterval then does nothing.
        /// </summary>
        private IntervalRange _finalRange;

        /// <summary>
        /// Indices into the trend points or into TradingKLineDatas.KLineDatas, lead-in bars
        /// included, that bound the statistics range.
        /// </summary>
        private int _intervalStart;

        private int _intervalEnd;

        /// <summary>
        /// Chart width used when perWidth was last built; a different width on the next mouse move
        /// forces a rebuild.
        /// </summary>
        private double _chartBoundWidth = 0;

        #endregion




        /// <summary>
        /// Wires every command to its handler, subscribes to watchlist changes so the name colour
        /// follows them, and copies the stored 9Zhuan flags into the two properties.
        /// </summary>
        public ChartAndCrossLineMaskViewModel()
        {
            MarketChangedCommand = ReactiveCommand.Create<string>(MarketChangedHandler);
            TrendStopRefreshDataCommand = ReactiveCommand.Create<EventArgs>(TrendStopRefreshDataHandler);
            RefreshTradingTrendCommand = ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>((args) =>
            {
                RefreshTradingTrendDataHandler(args?.NewValue as Security);
            });
            TrendStartRefreshDataCommand = ReactiveCommand.Create<EventArgs>((args) =>
            {
                isChartShowing = true;
                RefreshSecurityName();
                RefreshTradingTrendDataHandler(security);
            });
            TrendChartOperationCommand = ReactiveCommand.Create<PersonalEventArgs>(HandleTrendChartOperation);
            // Reloads with a zoom reset, so a new security always opens on its newest bars at the
            // default level.
            RefreshTradingKLineCommand = ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>(
                args => RefreshTradingKLineDataHandler(args?.NewValue as Security, period, true));
            KLineChartOperationCommand = ReactiveCommand.Create<PersonalEventArgs>(args => HandleKLineOperation(args));
            KLineStopRefreshDataCommand = ReactiveCommand.Create<EventArgs>(KLineStopRefreshDataHandler);
            KLineStartRefreshDataCommand = ReactiveCommand.Create<EventArgs>((args) =>
            {
                isChartShowing = true;
                RefreshSecurityName();
                RefreshTradingKLineDataHandler(security, period, true);
            });
            CalculateIntervalCommand = ReactiveCommand.Create(CalculateInterval);
            UpdateMaxPointXCommand = ReactiveCommand.Create(UpdatePointX);
            UpdateIntervalCommand = ReactiveCommand.Create<IntervalUpdatedArgs>((IntervalUpdatedArgs args) => SnapAndRecomputeInterval(args));
            // Opens the invitation dialog over the main window with the mask on every OS except
            // macOS; the cast assumes a classic desktop lifetime.
            OpenGuestInvitationCommand = ReactiveCommand.Create(() =>
            {
                PrivotecCbas.Current.SendShow(new[] { "游客", "邀请函" });
                GuestInvitationView invitationView = new GuestInvitationView();
                invitationView.SetMask(ApplicationHelpers.GetOSType() != OSType.MacOS);
                invitationView.ShowDialog((Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime).MainWindow);
            });

            // Guests also produce a SendAction record; every user, guest or not, gets the page
            // opened in the embedded browser.
            OpenZhuan9UrlCommand = ReactiveCommand.Create((string name) =>
            {
                if (DataCenter.Current.UserToken.IsGuest)
                {
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new[] { "游客", name, "tips", "功能介绍" });
                }
                BrowserCommand.OpenUrlInCef("https://community.example/pid_100000001.shtml", true);
            });
            OpenSecurityTagCommand = ReactiveCommand.Create(OnOpenSecurityTagHandle);

            #region 标的池

            MainController.Instance.SelfStock.SelfStockChanged += SelfStock_SelfStockChanged;
            #endregion

            IsTrend9ZhuanUsed = MainController.UserConfig.FirstReleaseUsed.Trend9Zhuan;
            IsKLine9ZhuanUsed = MainController.UserConfig.FirstReleaseUsed.KLine9Zhuan;



        }
        #region 标的池
        /// <summary>
        /// 标的池添加自选后刷新数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void SelfStock_SelfStockChanged(object? sender, SelfStockChangedEventArgs args)
        {
            if (this.security != null && this.security.IsBadSecurity() == false)
            {
                SecurityForeground = SecurityExtensions.SecurityForeground(this.security);
            }
        }

        #endregion

        /// <summary>
        /// Callers do not await this, so SecurityName changes whenever the fetch completes,
        /// possibly after the security has changed again.
        /// </summary>
        public async Task RefreshSecurityName()
        {
            if (Security != null)
            {
                SecurityName = await FetchHelper.RefreshSecurityName(security);
            }
        }

        /// <summary>
        /// Moves the cross line to the bar with exactly this time if it is in the current slice.
        /// Index was set by SetTradingKLineDatas as a 1-based slice position counting lead-in bars,
        /// so subtracting OffSet and 1 gives the visible index: with OffSet 30, Index 46 becomes
        /// visible index 15.
        /// </summary>
        public void SetKLineSiteByDate(DateTime dateTime)
        {
            SecurityKLineData? target = tradingKLineDatas?.KLineDatas?.FirstOrDefault(t => t.TradingDateTime == dateTime);
            if (target != null)
            {
                int index = target.Index - tradingKLineDatas.OffSet - 1;
                if (index >= 0)
                {
                    FloatWindowVisible = true;
                    CrossLineVisible = true;
                    CrossLineAndFloatWindowVisible = true;
                    // Splits the visible index into a column and a remainder: with kLineStep 4 and
                    // index 15, column 3 sets the pointer to 12 and the remainder 3 is added to
                    // the field directly, giving 15 without running the PointerIndex setter again.
                    DateTimePointerIndex = index / kLineStep;
                    pointerIndex += index % kLineStep;
                    // Centre of the candle column: left margins plus (column + 1) slots minus half
                    // the body width. With no first margin, an 8 px slot and a 5 px body, column 2
                    // lands 24 - 2 = 22 px past the margins.
                    VerticalLineX = ChartHelpers.DefaultKLineMargin + FirstCandleMargin + ChartHelpers.DefaultOxyPlotMargin + (DateTimePointerIndex + 1) * perWidth.Item2 - (singleKLineWidth - 1) / 2;
                    RefreshFloatWindowData(pointerIndex);
                }
            }
        }

        /// <summary>
        /// Moves the K-line cross line by step bars from the keyboard. At the left edge it loads
        /// older bars if any and slides the window one bar left; at the right edge it slides one
        /// bar right while cached bars remain; otherwise it moves the pointer and adjusts the
        /// column when a column boundary is crossed.
        /// </summary>
        public async Task CrossLineHorizontalMove(int step)
        {
            if (Period == Periods.trend || PointerIndex < 0 || !CrossLineAndFloatWindowVisible || !CrossLineVisible) return;
            if (PointerIndex == 0 && step < 0)
            {
                // Nothing further left to show: the server has no older data and the window
                // already starts at cache index 0.
                if (isKLineLeftEnd && firstKLineInCache == 0) return;
                await GetMoreKLineData(100);
                int start = firstKLineInCache - 1;
                SetTradingKLineDatas(start, candleCount);
            }
            else if (PointerIndex >= TradingKLineDatas.KLineDatas.Count - TradingKLineDatas.OffSet - 1 && step > 0)
            {
                if (firstKLineInCache + candleCount >= kLineDatasCache.Count) return;
                int start = firstKLineInCache + 1;
                SetTradingKLineDatas(start, candleCount);
            }
            else
            {
                PointerIndex += step;
                // The column changes only when the pointer crosses a kLineStep boundary: with
                // kLineStep 4, moving right from 7 to 8 advances the column and moving left from 8
                // to 7 steps it back.
                if (pointerIndex % kLineStep == 0 && step > 0)
                {
                    dateTimePointerIndex++;
                }
                else if (pointerIndex % kLineStep == kLineStep - 1 && step < 0)
                {
                    dateTimePointerIndex--;
                }
                double x = ChartHelpers.DefaultKLineMargin + FirstCandleMargin + ChartHelpers.DefaultOxyPlotMargin + (DateTimePointerIndex + 1) * perWidth.Item2 - (singleKLineWidth - 1) / 2;
                position = new Point(x, position.Y);
                VerticalLineX = x;
            }
            RefreshFloatWindowData(pointerIndex);
            // Keeps an open history trend window in step with the cross line, but only while the
            // quote page is on the daily period.
            if (TrendCallBackHelper.Instance.GetHistoryTrendWindowVisible() && MainController.Instance.MainViewModel.QuoteViewModel.Period == Periods.day)
            {
                TrendCallBackHelper.Instance.DoShowHistoryTrendWindow(Security, CurrentKLineTime, AllKLineTime);
            }
        }

        /// <summary>
        /// Hands the calculation to RefreshWithoutLagging.ExecuteLatest with an argument of 16
        /// instead of running it inline.
        /// </summary>
        public void OnMouseMoveHandlerY(ChartYAxisCalcInfo chartYAxisCalcInfo)
        {
            RefreshWithoutLagging.ExecuteLatest<ChartYAxisCalcInfo>(CaculatePositionY, chartYAxisCalcInfo, 16);
        }

        private void CaculatePositionY(ChartYAxisCalcInfo chartYAxisCalcInfo)
        {
            try
            {
                double mouseY = chartYAxisCalcInfo.MousePostionY - ChartHelpers.DefaultOxyPlotMargin;
                double plotHeight = chartYAxisCalcInfo.ActualHeight - ChartHelpers.DefaultOxyPlotMargin * 2;
                double rangeMin = chartYAxisCalcInfo.RangeMin;
                double rangeMax = chartYAxisCalcInfo.RangeMax;
                double rangeSpan = rangeMax - rangeMin;
                // Maps the mouse linearly from the plot top (rangeMax) to its bottom (rangeMin)
                // and clamps the result. With a 200 px plot, range 10 to 20 and the mouse 50 px
                // down, the value is 20 - 10 * 50 / 200 = 17.5.
                double value = GainValue(rangeMax - rangeSpan * mouseY / plotHeight, rangeMin, rangeMax);
                switch (chartYAxisCalcInfo.PlotName)
                {
                    case "TrendMain":
                        if (TradingTrendDatas != null && !double.IsNaN(TradingTrendDatas.PrevClose))
                        {
                            double prevClose = TradingTrendDatas.PrevClose;
                            LeftSliderText = value.ToString($"F{decimalDigit}");
                            // Percent against the previous close: 17.5 against a previous close of
                            // 17 gives 2.94%.
                            RightSliderText = ((value - prevClose) / prevClose * 100).ToString("F2") + "%";
                        }
                        else
                        {
                            LeftSliderText = string.Empty;
                            RightSliderText = string.Empty;
                        }
                        break;
                    case "TrendVolume":
                    case "CandleVolume":
                        string volumeText = QuoteFieldConvers.GetVolumeValueText(value, 2);
                        LeftSliderText = volumeText;
                        RightSliderText = volumeText;
                        break;
                    case "TrendMACD":
                    case "TrendKDJ":
                    case "TrendBOLL":
                    case "CandleKDJ":
                    case "CandleMACD":
                        LeftSliderText = value.ToString("F3");
                        RightSliderText = value.ToString("F3");
                        break;
                    case "CandleMain":
                        LeftSliderText = value.ToString($"F{decimalDigit}");
                        RightSliderText = value.ToString($"F{decimalDigit}");
                        break;
                }
            }
            catch (Exception ex)
            {
                Privotec.Core.Protocols.Logger.Error(ex.GetMessageAndStackTrace());
            }
        }

        /// <summary>
        /// Moves the horizontal line, shows the cross line only while the mouse is inside the plot
        /// area, rebuilds perWidth when the layout changed and then positions the vertical line.
        /// While dragging, only the K-line vertical line snaps to a candle and the pointer is left
        /// alone until the drag ends.
        /// </summary>
        public void OnMouseMoveHandlerX(ChartXAxisCalcInfo chartXAxisCalcInfo, bool isTrend)
        {
            try
            {
                bool hasKLineData = TradingKLineDatas?.KLineDatas != null && TradingKLineDatas.KLineDatas.Count > 0;
                bool hasTrendData = TradingTrendDatas?.PointDatas != null && TradingTrendDatas.PointDatas.Count > 0;
                if (!hasKLineData && !hasTrendData)
                {
                    return;
                }
                position = chartXAxisCalcInfo.Position;
                // A position of (0, 0) is treated as no position and ignored.
                if (position.X == 0 && position.Y == 0) return;
                HorizontalLineY = position.Y - CrossLineMaskMargin.Top;
                CrossLineVisible = position.Y >= ChartHelpers.DefaultOxyPlotMargin + CrossLineMaskMargin.Top
                    && position.Y <= chartXAxisCalcInfo.Height - CrossLineMaskMargin.Bottom - 20
                    && position.X >= ChartHelpers.DefaultKLineMargin + ChartHelpers.DefaultOxyPlotMargin
                    && position.X <= chartXAxisCalcInfo.Width - ChartHelpers.DefaultKLineMargin - ChartHelpers.DefaultOxyPlotMargin;
                // perWidth is rebuilt when missing, when the candle count or chart width changed,
                // or while the trend spacing is still 0 on a trend period.
                if (perWidth == null || isCandleCountChanged || _chartBoundWidth != chartXAxisCalcInfo.Width || (perWidth.Item1 == 0 && PeriodExtension.IsTrendPeriod(this.period)))
                {
                    // Trend spacing is the plot width between margins divided by the session
                    // minutes, e.g. 960 px over 240 minutes gives 4 px per minute; without trend
                    // data it is 0.
                    double trendWidth = TradingTrendDatas != null
                        ? (chartXAxisCalcInfo.Width - (ChartHelpers.DefaultKLineMargin + ChartHelpers.DefaultOxyPlotMargin) * 2) / Privotec.Util.DateTimeExtension.TotalMinutes(TradingTrendPeriods)
                        : 0;
                    perWidth = new Tuple<double, double>(trendWidth, singleKLineWidthAndInterval);
                    isCandleCountChanged = false;
                    _chartBoundWidth = chartXAxisCalcInfo.Width;
                }
                if (!IsDragMove)
                {
                    CaculatePositionX(isTrend);
                }
                else if (PeriodExtension.IsKLinePeriod(Period) && TradingKLinePeriods != null && TradingKLinePeriods.Length != 0)
                {
                    // The index is clamped to 0 .. Length - 2, an existing column, because the
                    // periods array has one more slot than there are columns.
                    int index = Math.Max(Math.Min(TradingKLinePeriods.Length - 1, (int)Math.Round((Math.Min(position.X, GetKLineMaxOffset()) - (ChartHelpers.DefaultKLineMargin + ChartHelpers.DefaultOxyPlotMargin + FirstCandleMargin)) / perWidth.Item2)), 1) - 1;
                    VerticalLineX = ChartHelpers.DefaultKLineMargin + FirstCandleMargin + ChartHelpers.DefaultOxyPlotMargin + (index + 1) * perWidth.Item2 - (singleKLineWidth - 1) / 2;
                }
            }
            catch (Exception ex)
            {
                Privotec.Core.Protocols.Logger.Error(ex.GetMessageAndStackTrace());
            }
        }

        private double GainValue(double value, double min, double max)
        {
            return Math.Min(Math.Max(min, value), max);
        }

        /// <summary>
        /// Snaps the stored mouse x to the nearest trend point or candle column and caches the
        /// result even while the cross line is hidden. The pointer itself moves only while
        /// CrossLineAndFloatWindowVisible is on, and becomes -1 when the mouse leaves the plot.
        /// </summary>
        private void CaculatePositionX(bool IsSecurityTrendChart)
        {
            if (IsSecurityTrendChart && TradingTrendPeriods != null && TradingTrendDatas != null && TradingTrendDatas.PointDatas.Count > 0)
            {
                double maxX = ChartHelpers.DefaultKLineMargin + ChartHelpers.DefaultOxyPlotMargin + (TradingTrendDatas.PointDatas.Count - 1) * perWidth.Item1;
                // Nearest minute: with 4 px per minute and the mouse 37 px past the margins,
                // round(9.25) gives point 9; x beyond the last point is capped at it.
                int index = Math.Max(Math.Min(TradingTrendDatas.PointDatas.Count - 1, (int)Math.Round((Math.Min(position.X, maxX) - (ChartHelpers.DefaultKLineMargin + ChartHelpers.DefaultOxyPlotMargin)) / perWidth.Item1)), 0);
                trendPointerIndexCache = index;
                VerticalLineX = ChartHelpers.DefaultKLineMargin + ChartHelpers.DefaultOxyPlotMargin + index * perWidth.Item1;
                if (CrossLineAndFloatWindowVisible)
                {
                    TrendPointerIndex = CrossLineVisible ? index : -1;
                }
                RefreshWithoutLagging.ExecuteLatest<int>(RefreshFloatWindowData, index, 16);
            }
            else if (!IsSecurityTrendChart && TradingKLinePeriods != null && TradingKLineDatas.KLineDatas.Count - TradingKLineDatas.OffSet > 0)
            {
                int count = TradingKLineDatas.KLineDatas.Count - TradingKLineDatas.OffSet;
                // Columns are the visible bar count divided by kLineStep, rounded up, so 10 bars
                // at kLineStep 4 make 3 columns; the rounded slot count is clamped to 1 .. columns
                // and shifted to a 0-based column.
                kLinePointerIndexCache = Math.Max(Math.Min(count / kLineStep + (count % kLineStep == 0 ? 0 : 1), (int)Math.Round((Math.Min(position.X, GetKLineMaxOffset()) - (ChartHelpers.DefaultKLineMargin + ChartHelpers.DefaultOxyPlotMargin + FirstCandleMargin)) / perWidth.Item2)), 1) - 1;
                if (CrossLineAndFloatWindowVisible)
                {
                    if (CrossLineVisible)
                    {
                        DateTimePointerIndex = kLinePointerIndexCache;
                    }
                    else
                    {
                        PointerIndex = -1;
                    }
                }
                VerticalLineX = ChartHelpers.DefaultKLineMargin + FirstCandleMargin + ChartHelpers.DefaultOxyPlotMargin + (kLinePointerIndexCache + 1) * perWidth.Item2 - (singleKLineWidth - 1) / 2;
                // Passes the field, which is -1 when the cross line is outside the plot, so
                // RefreshFloatWindowData returns at once in that case.
                RefreshWithoutLagging.ExecuteLatest<int>(RefreshFloatWindowData, pointerIndex, 16);
            }
        }

        /// <summary>
        /// Rebuilds the float window rows for the given pointer. Trend mode finds the current and
        /// previous minute by scanning PointDatas for matching Index values; K-line mode reads the
        /// bar at pointer plus OffSet and passes the current Y-axis text to the strategy.
        /// </summary>
        private void RefreshFloatWindowData(int localPointerIndex)
        {
            if (localPointerIndex < 0) return;
            if (PeriodExtension.IsTrendPeriod(this.period))
            {
                if (TradingTrendDatas == null || !TradingTrendDatas.PointDatas.Any()) return;
                DateTime preTime = DateTime.MinValue;
                DateTime currTime = DateTime.MinValue;
                foreach (KeyValuePair<DateTime, SecurityPointData> pair in TradingTrendDatas.PointDatas)
                {
                    if (pair.Value.Index == localPointerIndex - 1)
                    {
                        preTime = pair.Key;
                    }
                    if (pair.Value.Index == localPointerIndex)
                    {
                        currTime = pair.Key;
                    }
                }
                BottomSliderText = TradingTrendDatas.PointDatas[currTime].TradingTime.ToString("HH:mm");
                CrossLineMaskStrategy?.CalTrendFloatWindowItemsOnMove(trendDic, TradingTrendDatas, currTime, preTime, decimalDigit, localPointerIndex, MarketTypeExtension.IsOneOfHongkong(security.Market));
                FloatWindowData = ToTuples(trendDic);
            }
            else
            {
                // Returns when the requested bar lies past the end of the slice.
                if (TradingKLineDatas == null || TradingKLineDatas.KLineDatas.Count <= localPointerIndex + TradingKLineDatas.OffSet) return;
                string[] weekDays = new string[]
                {
                    "",
                    EnumDayOfWeek.一.ToString(),
                    EnumDayOfWeek.二.ToString(),
                    EnumDayOfWeek.三.ToString(),
                    EnumDayOfWeek.四.ToString(),
                    EnumDayOfWeek.五.ToString(),
                    EnumDayOfWeek.六.ToString(),
                    EnumDayOfWeek.日.ToString()
                };
                string minuteFormat = "MM/dd HH:mm";
                // Periods that do not span a day show month, day and minute; the others show the
                // full date with a weekday label.
                bool isIntraday = !period.IsOverDay;
                DateTime time = TradingKLineDatas.KLineDatas[localPointerIndex + TradingKLineDatas.OffSet].TradingDateTime;
                BottomSliderText = isIntraday ? time.ToString(minuteFormat) : time.ToString("yyyyMMdd") + " 星期" + weekDays[(int)time.DayOfWeek];
                SecurityKLineData kLineData = TradingKLineDatas.KLineDatas[localPointerIndex + TradingKLineDatas.OffSet];
                string dateText = isIntraday ? time.ToString(minuteFormat) : time.ToString("yyyyMMdd") + "/" + weekDays[(int)time.DayOfWeek];
                CrossLineMaskStrategy?.CalKLineFloatWindowItemsOnMove(kLineDic, kLineData, LeftSliderText, dateText, MarketTypeExtension.IsOneOfHongkong(security.Market));
                FloatWindowData = ToTuples(kLineDic);
            }
        }

        /// <summary>
        /// Dispatches trend chart events; a press turns on the cross line and float window, and the
        /// wheel goes to the shared handler, where trend periods never zoom.
        /// </summary>
        private void HandleTrendChartOperation(PersonalEventArgs args)
        {
            if (args == null) return;
            switch (args.TypeOption)
            {
                case EventTypeOption.PointerPressed: case EventTypeOption.PlotPointerPressed:
                    CrossLineAndFloatWindowVisible = true;
                    break;
                case EventTypeOption.MouseMoveY: case EventTypeOption.PlotPointerMove:
                    if (args.Args is ChartYAxisCalcInfo yAxisInfo)
                    {
                        OnMouseMoveHandlerY(yAxisInfo);
                    }
                    break;
                case EventTypeOption.MouseMoveX: case EventTypeOption.ChartMouseMove:
                    if (args.Args is ChartXAxisCalcInfo xAxisInfo)
                    {
                        OnMouseMoveHandlerX(xAxisInfo, true);
                    }
                    break;
                case EventTypeOption.SizeChanged: case EventTypeOption.PlotBoundChanged:
                    if (args.Args is Rect bounds)
                    {
                        TrendChartBounds = bounds;
                    }
                    break;
                case EventTypeOption.PointerWheelChanged: case EventTypeOption.ChartMouseWheel:
                    if (args.Args is PointerWheelEventArgs wheelArgs)
                    {
                        HandlerPointerWheel(wheelArgs);
                    }
                    break;
            }
        }

        /// <summary>
        /// Stops and drops the live pushes; the trend data already shown stays in place.
        /// </summary>
        private void TrendStopRefreshDataHandler(EventArgs args)
        {
            isChartShowing = false;
            TrendClearCache();
        }

        private void TrendClearCache()
        {
            trendPushjobs?.Stop();
            trendPushjobs?.Clear();
        }

        /// <summary>
        /// Replays a history day up to curTime by replacing PointDatas with the cached points at or
        /// before that time, while HistoryPointDatasCache keeps the full day.
        /// </summary>
        public void PlayBackHistoryTrend(DateTime curTime)
        {
            if (TradingTrendDatas != null && HistoryPointDatasCache != null)
            {
                double maxVolume = 0;
                // The Where predicate also tracks the largest volume among the kept points; the
                // Dictionary constructor enumerates it once, so each point counts once. With
                // curTime 10:00, only points up to 10:00 remain and MaxVolume is their maximum.
                TradingTrendDatas.PointDatas = new Dictionary<DateTime, SecurityPointData>(HistoryPointDatasCache.Where(point =>
                {
                    bool isPlayed = DateTime.Compare(point.Value.TradingTime, curTime) <= 0;
                    if (isPlayed && maxVolume < point.Value.TradingVolume)
                    {
                        maxVolume = point.Value.TradingVolume;
                    }
                    return isPlayed;
                }));
                TradingTrendDatas.MaxVolume = maxVolume;
                TradingTrendData playedData = TradingTrendDatas;
                // Assigning null and then the same object forces a change notification that
                // reassigning the same reference would not produce.
                TradingTrendDatas = null;
                TradingTrendDatas = playedData;
            }
        }

        /// <summary>
        /// DateTime.MinValue maps to "0", the same text the live path sends; any other date becomes
        /// yyyyMMdd.
        /// </summary>
        protected string GetFormattedDateTimeStr(DateTime date)
        {
            return date == DateTime.MinValue ? "0" : date.ToString("yyyyMMdd");
        }

        /// <summary>
        /// Fetches one day of minute data and fills data_ex with base-price fields, from a realtime
        /// request when date is empty and otherwise from the daily candle ending on that date. It
        /// returns null whenever HistoryTrendDate is null, whatever date is passed.
        /// </summary>
        protected async Task<TrendReplyData> GetBatchTrendAsync(Security security,
             string date,
             IEnumerable<QuoteField> fields,
             IEnumerable<QuoteField> dataExFields)
        {
            if (HistoryTrendDate == null)
            {
                return null;
            }
            IEnumerable<DataResponseV2> rsp_v2 = await DataCenter.Current.RequestTrendV2(security, date, fields);
            Privotec.Core.ConvertTimeArg timeConvertArgs = FetchHelper.GetTimeConvertArg(security);
            Privotec.Core.TrendReplyData reply_data = new Privotec.Core.TrendReplyData(rsp_v2, timeConvertArgs);

            if (string.IsNullOrEmpty(date))
            {
                //Get dataEx data
                IEnumerable<DataResponseV2> pc_rsp_v2 = await DataCenter.Current.RequestRealtimeV2(security, dataExFields);
                Privotec.Core.RealtimeReplyData pc_reply_data = new Privotec.Core.RealtimeReplyData(pc_rsp_v2, null);
                pc_rsp_v2.Reset();
                if (pc_reply_data.data != null && pc_reply_data.data.ContainsKey(security))
                {
                    reply_data.data_ex = pc_reply_data.data[security].ConvertToFieldValueDic();
                }
            }
            else
            {
                // Requests daily candles ending at date and keeps only the one whose date_time
                // text equals the requested day, copying its fields into data_ex when data_ex
                // exists.
                IEnumerable<DataResponseV2> rsp1_v2 = await DataCenter.Current.RequestCandleV2(
                    security: security,
                    period: Periods.day,
                    start: 1,
                    end_date: date,
                    fields: dataExFields,
                    right: RightOpt);
                CandleReplyDataV2 pre_replied = new CandleReplyDataV2(rsp1_v2, Periods.day, null);
                int start_index = 0;
                for (int i = start_index; i < pre_replied.data.Count; i++)
                {
                    Dictionary<Field, FieldValue> replied_item = pre_replied.data[i];
                    string date_time = replied_item[QuoteFields.date_time].ValueAsString();
                    string request_str = date;
                    // For "0" the day to match is the formatted HistoryTrendDate.
                    if (date == "0")
                    {
                        request_str = GetFormattedDateTimeStr(this.HistoryTrendDate.Value);
                    }
                    if (date_time == request_str)
                    {
                        foreach (var exitem in replied_item)
                        {
                            if (reply_data.data_ex == null) continue;
                            reply_data.data_ex[exitem.Key] = exitem.Value;
                        }
                        break;
                    }
                }
            }

            return reply_data;
        }

        /// <summary>
        /// Chooses the per-minute fields by market and requests one day. History mode requests
        /// HistoryTrendDate; live mode strips prev_close and pre_settlement from the minute fields
        /// because they come back through data_ex.
        /// </summary>
        private async Task<Privotec.Core.TrendReplyData> GetPerDayRequestAsync(Security requestSecurity, string trendDate)
        {
            HashSet<QuoteField> fields = new HashSet<QuoteField>
            {
                QuoteFields.transaction_volume,
                QuoteFields.transaction_amount
            };

            if (MarketTypeExtension.CanSupportLeadIndex(requestSecurity.Market))
            {
                fields.Add(QuoteFields.lead_index);
            }
            if (_needHlz && requestSecurity.Market.IsOneOf(new[] { Markets.ShanghaiIndex, Markets.ShenzhenIndex }))
            {
                fields.Add(QuoteFields.rise_trend);
            }
            if (MarketTypeExtension.IsOneofBonds(requestSecurity.Market))
            {
                fields.Add(QuoteFields.index_futures_average);
            }
            if (MarketTypeExtension.IsOption(requestSecurity.Market) || MarketTypeExtension.IsCalRisePercentByPreSettle(requestSecurity.Market))
            {
                fields.Add(QuoteFields.position);
                fields.Add(QuoteFields.position_increase);
                fields.Add(QuoteFields.index_futures_average);
                fields.Add(QuoteFields.pre_settlement);
            }
            if (MarketTypeExtension.IsSpot(requestSecurity.Market))
            {
                fields.Add(QuoteFields.bid_count);
                fields.Add(QuoteFields.ask_count);
            }
            fields.UnionWith(AdditionFieldList);
            fields.UnionWith(AdditionRealtimeFieldList);

            QuoteField[] dataExFields = new QuoteField[]
            {
                QuoteFields.prev_close,
                QuoteFields.pre_settlement,
            };

            if (IsHistoryTrend)
            {
                var trade_date = HistoryTrendDate;
                var data = await GetBatchTrendAsync(requestSecurity, GetFormattedDateTimeStr(trade_date.Value), fields, dataExFields);
                // HistoryTrendDate may change during the await; the reply is then marked
                // Donthandle so a day that is no longer selected can be ignored.
                if (trade_date != HistoryTrendDate)
                {
                    data.Donthandle = true;
                }
                return data;
            }
            else
            {
                HashSet<QuoteField> all_fields = new HashSet<QuoteField>(fields);
                all_fields.Remove(QuoteFields.prev_close);
                all_fields.Remove(QuoteFields.pre_settlement);
                if (_multipleTrendCount > 1)
                {
                    //如果一天显示多日分时,requestDate为空表示请求最新数据,此时数据为空直接返回,不请求服务器
                    if (trendDate == "")
                    {
                        return null;
                    }
                    Privotec.Core.TrendReplyData reply_data = await GetBatchTrendAsync(requestSecurity, trendDate, all_fields, dataExFields);
                    return reply_data;
                }
                else
                {
                    Privotec.Core.TrendReplyData reply_data = await GetBatchTrendAsync(requestSecurity, "0", all_fields, dataExFields);
                    return reply_data;
                }
            }
        }

        /// <summary>
        /// Stores the latest realtime fields for the security, replacing any earlier entry. In the
        /// live, non-overlap case it also widens the trend high and low with the realtime values
        /// and takes price limits from upperlim and lowerlim.
        /// </summary>
        protected void CachePreRealtimeData(RealtimeReplyData realtime_replied, Security security, bool isOverlap)
        {
            try
            {
                if (PreRealtimeCache == null)
                {
                    PreRealtimeCache = new Dictionary<Security, Dictionary<Field, FieldValue>>();
                }
                if (realtime_replied == null)
                {
                    return;
                }

                if (realtime_replied.data.ContainsKey(security))
                {
                    Dictionary<Field, object> itemData = realtime_replied.data[security];
                    if (!isOverlap && !IsHistoryTrend)
                    {
                        //来自Realtime，最高，最低，涨停，跌停配置，用以更新值
                        if (itemData.ContainsKey(QuoteFields.high))
                        {
                            double value = itemData[QuoteFields.high].ValueAsDouble();
                            if (!double.IsNaN(value))
                            {
                                if (value > _trendMaxValue)
                                {
                                    _trendMaxValue = value;
                                }
                            }
                        }
                        if (itemData.ContainsKey(QuoteFields.low))
                        {
                            double value = itemData[QuoteFields.low].ValueAsDouble();
                            if (!double.IsNaN(value))
                            {
                                if (value < _trendMinValue)
                                {
                                    _trendMinValue = value;
                                }
                            }
                        }

                        if (itemData.ContainsKey(QuoteFields.upperlim))
                        {
                            _trendLimitUpValue = itemData[QuoteFields.upperlim].ValueAsDouble();
                            // A limit of 0 or below falls back to the running max rounded to two
                            // digits, e.g. 12.347 becomes 12.35.
                            _trendLimitUpValue = _trendLimitUpValue > 0 ? _trendLimitUpValue : Math.Round(_trendMaxValue, 2);
                        }
                        if (itemData.ContainsKey(QuoteFields.lowerlim))
                        {
                            _trendLimitDownValue = itemData[QuoteFields.lowerlim].ValueAsDouble();
                            _trendLimitDownValue = _trendLimitDownValue > 0 ? _trendLimitDownValue : Math.Round(_trendMinValue, 2);
                        }
                    }

                    //此处缓存了最新的y值和stop值，后续判断如果时间为空且无开盘分时数据，就用此前缓存的值
                    //覆盖-缓存此数据
                    if (PreRealtimeCache != null)
                    {
                        PreRealtimeCache[security] = itemData.ConvertToFieldValueDic();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error($"ChartAndCrossLineMaskViewModel CachePreRealtimeData " + e.ToString());
            }
        }

        /// <summary>
        /// Builds a TradingTrendData for HistoryTrendDate: fetches the day, picks the base price,
        /// pre-requests realtime fields, sets the session periods and whether the day is the latest
        /// session, then turns cumulative minute totals into per-minute points. Invalid input or
        /// missing data gives an empty result, and a bad reply sets IsBad.
        /// </summary>
        private async Task<TradingTrendData> RequestHistoryTrendDataAsync(Security reqSecurity, IAverageStrategy averageStrategy)
        {
            TradingTrendData results = new TradingTrendData();
            if (security == null || security.IsBadSecurity() || HistoryTrendDate == null)
            {
                return results;
            }
            string historyStr = GetFormattedDateTimeStr(HistoryTrendDate.Value);
            var historyTrendReplyData = await GetPerDayRequestAsync(reqSecurity, historyStr);
            if (historyTrendReplyData.data == null || historyTrendReplyData.data_ex == null)
            {
                return results;
            }
            results.LineName = averageStrategy?.LineName;
            results.Security = security;
            string yesterdayDateStr = "";
            // A stored previous close wins when it is non-zero, not NaN and its date text is not
            // empty; otherwise data_ex supplies it, preferring pre_settlement for options and
            // markets that compute change from settlement.
            if (_yesterdayPreClose != 0 && _yesterdayStr != "" && !double.IsNaN(_yesterdayPreClose))
            {
                yesterdayDateStr = _yesterdayStr;
                averageStrategy.PreClose = _yesterdayPreClose;
            }
            else
            {
                if (historyTrendReplyData.data_ex.ContainsKey(QuoteFields.prev_close) || historyTrendReplyData.data_ex.ContainsKey(QuoteFields.pre_settlement))
                {
                    double grid_base_line = historyTrendReplyData.data_ex[QuoteFields.prev_close].ValueAsDouble();
                    //期货需要特殊处理
                    if (MarketTypeExtension.IsOption(security.Market) || MarketTypeExtension.IsCalRisePercentByPreSettle(security.Market))
                        grid_base_line = historyTrendReplyData.data_ex[historyTrendReplyData.data_ex.ContainsKey(QuoteFields.pre_settlement) ? QuoteFields.pre_settlement : QuoteFields.prev_close].ValueAsDouble();
                    results.PrevSettlement = grid_base_line;
                    yesterdayDateStr = historyStr;
                    averageStrategy.PreClose = grid_base_line;
                }
            }

            //pre-request
            var historyrealTimeResponse = await DataCenter.Current.RequestRealTimeV2WithCache(new List<Security>() { reqSecurity }, GetPreRequestField(reqSecurity));
            // The same field set is requested and then used to read the reply; the cached values
            // feed the high, low and limits used by the chart.
            preReplyData = new RealtimeReplyDataWithCache(historyrealTimeResponse, new List<Security> { reqSecurity }, GetPreRequestField(reqSecurity));
            CachePreRealtimeData(new RealtimeReplyData(preReplyData.Data), this.security, false);
            //这边可能会有bug 比如新加坡大盘 19:00-19:30开盘了 但获取到上证交易日历里面时间切换是12:30-13:30 导致今天的bug
            //将这里的Today换成Qichang 解决此事 同概念适配
            DateTime[] session = TimeZoneMarketInfoService.Instance.GetSession(security);
            List<string> sessionList = new List<string>();
            if (session != null)
            {
                // The day counts as the latest when the first session time falls on the same
                // calendar date as HistoryTrendDate; that flag later decides whether live pushes
                // are subscribed.
                this._isLatestDay = session.FirstOrDefault().Date == this.HistoryTrendDate.Value.Date;
                foreach (DateTime date in session)
                {
                    sessionList.Add(GetFormattedDateTimeStr(date));
                }
            }
            StringBuilder sb = new StringBuilder();
            string firsSessionsDateStr;
            if (sessionList.Count > 0 && sessionList[sessionList.Count - 1].Length > 3)
            {
                //除掉最后一天的日期. 比如20241223160000, 结果：20241223,
                firsSessionsDateStr = sessionList[sessionList.Count - 1].Substring(0, sessionList[sessionList.Count - 1].Length - 4);
            }
            else
            {
                firsSessionsDateStr = historyStr;
            }
            foreach (string item in sessionList)
            {
                sb.Append(item + ",");
            }
            if (_isLatestDay && historyStr == firsSessionsDateStr && !string.IsNullOrEmpty(sb.ToString()))
            {
                if (!CalTrendPeriods(security, session, "RequestHistoryTrendDataAsync"))
                {
                    results = new TradingTrendData();
                    return results;
                }
            }
            else
            {
                sb = new StringBuilder();
                foreach (string item in sessionList)
                {
                    if (item.Substring(0, 8) != firsSessionsDateStr)
                    {
                        sb.Append(yesterdayDateStr + item.Substring(yesterdayDateStr.Length, item.Length - yesterdayDateStr.Length) + ",");
                    }
                    else
                    {
                        sb.Append(historyStr + item.Substring(historyStr.Length, item.Length - yesterdayDateStr.Length) + ",");
                    }
                }
                if (!string.IsNullOrEmpty(sb.ToString()))
                {
                    if (!CalTrendPeriods(security, session, "RequestHistoryTrendDataAsync"))
                    {
                        results = new TradingTrendData();
                        return results;
                    }
                }
                //将第一天分时数据list初始化 list第一个数据赋值
                List<DateTime> date_list = new List<DateTime>();
                foreach (var data_item in historyTrendReplyData.data)
                {
                    date_list.Add(data_item.date_time);
                }
            }
            results.PointDatas = new Dictionary<DateTime, SecurityPointData>();
            int index = 0;
            double preVolume = 0;
            double preAmount = 0;
            double preLatest = double.NaN;
            results.PrevClose = averageStrategy.PreClose;
            //发起历史分时请求
            if (!historyTrendReplyData.IsBad())
            {
                foreach (var item in historyTrendReplyData.data)
                {
                    //最新价是廷小于MIN_VALUE的话，这个分钟价数据应该为null
                    if (item.field_values[QuoteFields.latest].ValueAsDouble().Equals(double.MinValue))
                    {
                        // Minutes whose latest price equals double.MinValue carry no data and are
                        // skipped without consuming an index.
                        continue;
                    }
                    else
                    {
                        double hlz = double.NaN;
                        double averagePrice = averageStrategy.CalculateRequestAverage(item.field_values);
                        // Diagnostic: capture the per-point vars used to compute averagePrice.
                        FieldValue dbgLatestFv;
                        double dbgLatest = item.field_values.TryGetValue(QuoteFields.latest, out dbgLatestFv) && !dbgLatestFv.IsNull
                            ? dbgLatestFv.ValueAsDouble() : double.NaN;
                        // Logs a warning when the average is more than twice or less than half the
                        // latest price, e.g. latest 10 with average 21, or when a finite average
                        // comes with a missing latest price. The logged values do not change the
                        // point.
                        if ((!double.IsNaN(dbgLatest) && !double.IsNaN(averagePrice) && (averagePrice > dbgLatest * 2 || averagePrice < dbgLatest * 0.5))
                            || (double.IsFinite(averagePrice) && !double.IsFinite(dbgLatest)))
                        {
                            FieldValue dbgVolFv;
                            double dbgVol = item.field_values.TryGetValue(QuoteFields.transaction_volume, out dbgVolFv) && !dbgVolFv.IsNull
                                ? dbgVolFv.ValueAsDouble() : double.NaN;
                            FieldValue dbgAmtFv;
                            double dbgAmt = item.field_values.TryGetValue(QuoteFields.transaction_amount, out dbgAmtFv) && !dbgAmtFv.IsNull
                                ? dbgAmtFv.ValueAsDouble() : double.NaN;
                            FieldValue dbgF54Fv;
                            double dbgFields54 = item.field_values.TryGetValue(QuoteFields.index_futures_average, out dbgF54Fv) && !dbgF54Fv.IsNull
                                ? dbgF54Fv.ValueAsDouble() : double.NaN;
                            double dbgShareCount = security?.Market?.Info?.ShareCountPerUnit ?? double.NaN;
                            Logger.Warning($"[AVG-ANOMALY] sec={security} market={security?.Market?.Info?.Name} latest={dbgLatest} avg={averagePrice} " +
                                $"volume={dbgVol} amount={dbgAmt} field54={dbgFields54} f54Present={item.field_values.ContainsKey(QuoteFields.index_futures_average)} " +
                                $"shareCountPerUnit={dbgShareCount} sumVolume={results?.PointDatas?.Count}");
                        }
                        if (item.field_values.TryGetValue(QuoteFields.rise_trend, out var fieldValue))
                            hlz = item.field_values[QuoteFields.rise_trend].ValueAsDouble();
                        //防止volume amount传来的double.minvalue
                        double realAmount = preAmount;
                        // Totals are cumulative; a missing or wrong value reuses the previous
                        // total, so that minute's delta is 0 instead of a jump.
                        if (item.field_values.TryGetValue(QuoteFields.transaction_amount, out var tmpAmount))
                            realAmount = tmpAmount.ValueAsDouble().IsWrong() ? preAmount : tmpAmount.ValueAsDouble();

                        double realVolume = preVolume;
                        if (item.field_values.TryGetValue(QuoteFields.transaction_volume, out var tmpVolume))
                            realVolume = tmpVolume.ValueAsDouble().IsWrong() ? preVolume : tmpVolume.ValueAsDouble();

                        // Per-minute volume is the change in the running total divided by
                        // ShareCountPerUnit: totals 1000 then 1600 with 100 per unit give 6.
                        SecurityPointData pointData = new SecurityPointData
                        {
                            Index = index,
                            TradingTime = item.date_time,
                            TradingLatest = item.field_values[QuoteFields.latest].ValueAsDouble(),
                            TradingPreLatest = double.IsNaN(preLatest) ? item.field_values[QuoteFields.latest].ValueAsDouble() : preLatest,
                            TradingAmount = (realAmount - preAmount),
                            TradingVolume = (realVolume - preVolume) / security.Market.Info.ShareCountPerUnit,
                            TradingAverage = averagePrice,
                            TradingPreClose = results.PrevClose,
                            TradingSumAmount = realAmount,
                            TradingSumVolume = realVolume,
                            TradingHlz = hlz
                        };

                        // A missing price falls back to the previous close for the first point and
                        // to the previous price afterwards, so the line does not start or break on
                        // NaN.
                        if (double.IsNaN(pointData.TradingLatest))
                        {
                            pointData.TradingLatest = index == 0 ? results.PrevClose : preLatest;
                        }

                        preAmount = realAmount;
                        preVolume = realVolume;
                        preLatest = pointData.TradingLatest;
                        index++;
                        results.PointDatas.Add(pointData.TradingTime, pointData);
                        // The average joins the price range only when an average line is drawn and
                        // its value is finite.
                        double minPrice = (averageStrategy?.LineType != LineType.None && double.IsFinite(pointData.TradingAverage)) ? Math.Min(pointData.TradingAverage, pointData.TradingLatest) : pointData.TradingLatest;
                        double maxPrice = (averageStrategy?.LineType != LineType.None && double.IsFinite(pointData.TradingAverage)) ? Math.Max(pointData.TradingAverage, pointData.TradingLatest) : pointData.TradingLatest;
                        if (results.MaxPrice < maxPrice) results.MaxPrice = maxPrice;
                        if (results.MinPrice > minPrice) results.MinPrice = minPrice;
                        if (results.MaxVolume < pointData.TradingVolume) results.MaxVolume = pointData.TradingVolume;
                    }
                }
            }
            else
            {
                results.IsBad = true;
                return results;
            }
            return results;
        }

        /// <summary>
        /// Converts each session time with the security's time-convert argument and publishes the
        /// result as TradingTrendPeriods. It returns false without touching the periods for a bad
        /// security or a null or empty session.
        /// </summary>
        private bool CalTrendPeriods(Security security, DateTime[] session, string strLog)
        {
            //判断请求数据的合法性 有效性
            if (security == null || security.IsBadSecurity())
            {
                return false;
            }
            if (session != null)
            {
                Privotec.Core.ConvertTimeArg arg = FetchHelper.GetTimeConvertArg(security);
                if (session.Length == 0)
                {
                    Privotec.Core.Protocols.Logger.Error($"{strLog} 时间轴数据空");
                    return false;
                }
                else
                {
                    // One ConvertTimeArg is reused for every bound; its Time is overwritten before
                    // each conversion.
                    DateTime[] dateTimes = new DateTime[session.Length];
                    for (int i = 0; i < session.Length; i++)
                    {
                        arg.Time = session[i];
                        dateTimes[i] = Privotec.Core.Protocols.PrivotecHelper.TimeToOtherDateTime(arg);
                    }
                    TradingTrendPeriods = dateTimes;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs on the thread pool. The history path rebuilds from the minute request and
        /// subscribes pushes only for the latest day; the live path returns on K-line periods or a
        /// hidden chart, serialises on refreshTradingTrendDataSlim, loads the session calendar if
        /// needed and subscribes pushes when the data is good.
        /// </summary>
        public async Task RefreshTradingTrendDataHandler(Security security)
        {
            await Task.Run(async () =>
                {
                    Privotec.Core.Protocols.Logger.Info("Start RefreshTradingTrendDataHandler");
                    bool isSlimEntered = false;
                    try
                    {
                        if (security == null || security.IsBadSecurity())
                        {
                            return;
                        }
                        TradingTrendData result;
                        if (IsHistoryTrend)
                        {
                            // Clearing the cache first fires OnHistoryPointChanged with null, and
                            // TrendClearCache stops old pushes before new data arrives.
                            HistoryPointDatasCache = null;
                            TrendClearCache();
                            AverageStrategy = StrategyFactory.CreateAverageStrategy(security);
                            //报价分时走 请求分钟线m1k的历史数据 requestHistoryTrendDataAsync
                            if (AverageStrategy is AverageStrategyChinaFutures cf) cf.Security = security;
                            else if (AverageStrategy is AverageStrategyRest rest) rest.Security = security;

                            result = await RequestHistoryTrendDataAsync(security, AverageStrategy);

                            // Another security may have been selected during the request; the
                            // stale result is dropped.
                            if (!this.security.Equals(security)) return;

                            TradingTrendDatas = result;
                            HistoryPointDatasCache = TradingTrendDatas?.PointDatas;
                            //判断是最新交易日 请求历史分时
                            if (_isLatestDay && !result.IsBad)
                            {
                                DataPushJob job = DataCenter.Current.SubscribeTrendV2(string.Empty, security, AverageStrategy.Fields);
                                job.Pushed += TradeTrendPushed;
                                trendPushjobs.Add(job);
                            }

                            return;
                        }

                        if (PeriodExtension.IsKLinePeriod(this.period) || !isChartShowing) return;
                        // Released in finally only when entered, so the early returns above never
                        // release a semaphore they did not take.
                        await refreshTradingTrendDataSlim.WaitAsync();
                        isSlimEntered = true;
                        TrendClearCache();
                        //这边可能会有bug 比如新加坡大盘 19:00-19:30开盘了 但获取到上证交易日历里面时间切换是12:30-13:30 导致今天的bug
                        //将这里的Today换成Qichang 解决此事 同概念适配
                        DateTime[] session = TimeZoneMarketInfoService.Instance.GetSession(security);
                        // An empty session triggers a request for today's time info, which is
                        // saved in TimeZoneMarketInfoService and read back.
                        if (session.Length == 0)
                        {
                            DataResponseV2 rsp = await DataCenter.Current.RequestTodayTimeInfoV2(security);
                            string replyString = rsp.AsString();
                            TimeZoneMarketInfoService.Instance.SaveData(security, replyString);
                            session = TimeZoneMarketInfoService.Instance.GetSession(security);
                        }
                        //这边可能会有bug 比如新加坡大盘 19:00-19:30开盘了 但获取到上证交易日历里面时间切换是12:30-13:30 导致今天的bug
                        //将这里的Today换成Qichang 解决此事 同概念适配

                        if (!CalTrendPeriods(security, session, "RefreshTradingTrendDataHandler"))
                        {
                            TradingTrendDatas = new TradingTrendData();
                            return;
                        }

                        AverageStrategy = StrategyFactory.CreateAverageStrategy(security);
                        //创建一个策略模式 上证指数AVG 分时均线策略 
                        if (AverageStrategy is AverageStrategyChinaFutures) ((AverageStrategyChinaFutures)AverageStrategy).Security = security;
                        result = await FetchHelper.FetchTradingTrendData(security, AverageStrategy);

                        if (!this.security.Equals(security)) return;

                        TradingTrendDatas = result;
                        if (!result.IsBad)
                        {
                            DataPushJob job = DataCenter.Current.SubscribeTrendV2(string.Empty, security, AverageStrategy.Fields);
                            job.Pushed += TradeTrendPushed;
                            trendPushjobs.Add(job);
                        }
                    }
                    catch (Exception exp)
                    {
                        Logger.Error(exp.GetMessageAndStackTrace());
                    }
                    finally
                    {
                        if (isSlimEntered)
                        {
                            refreshTradingTrendDataSlim.Release();
                        }
                    }
                    Privotec.Core.Protocols.Logger.Info("End RefreshTradingTrendDataHandler");
                });
        }

        /// <summary>
        /// Merges pushed minutes into TradingTrendDatas.PointDatas: each time is normalised to a
        /// point key, an existing point is updated in place and a new minute is appended with the
        /// next Index. Cumulative totals never move backwards, so a late or broken push cannot
        /// produce negative volume.
        /// </summary>
        private void TradeTrendPushed(DataPushJob pushJob, DataResponse data_response)
        {
            // A push waits until no other push holds trendUsingSource (changes it from 0 to 1),
            // so pushes run one at a time; the flag is cleared in finally.
            SpinWait.SpinUntil(() => Interlocked.Exchange(ref trendUsingSource, 1) == 0);
            try
            {
                Privotec.Core.TrendReplyData curr_replied = new Privotec.Core.TrendReplyData(data_response as DataResponseV2, null);
                // Every push checks that every data_ex value names this security.
                if (curr_replied.data_ex.Values.Any(it => new Security(it.value.ValueAsString()) != this.security))
                {
                    Privotec.Core.Protocols.Logger.Error($"{"TradeTrendPushed"}推送错误 {curr_replied.data_ex.FirstOrDefault().Value}->{this.security}");
                    return;
                }
                // j is the Index that the next appended point receives.
                int j = TradingTrendDatas.PointDatas.Count;
                foreach (var item in curr_replied.data)
                {
                    if (TradingTrendPeriods == null)
                    {
                        return;
                    }
                    DateTime currTime = DataCenter.Current.ServerTimeV2;
                    // FilterTrendData maps auction-period times to the first session start;
                    // otherwise the time is bucketed to a whole minute below.
                    if (!FilterTrendData(item.date_time, security, ref currTime))
                    {
                        //这里会把成交量拆分成历史量 和 交易中的量 合并统计平均量 会显示在分钟线终点
                        if (TimeZoneMarketInfoService.Instance.IsNewTime(security))
                        {
                            // Minute-end bucketing: 10:30:15 becomes 10:31:14.999 and then
                            // 10:31:00, capped at the time of day of the last session bound.
                            currTime = item.date_time.AddMinutes(1).AddMilliseconds(-1);
                            currTime = new DateTime(currTime.Year, currTime.Month, currTime.Day, currTime.Hour, currTime.Minute, 0);
                            DateTime startTime = TradingTrendPeriods.LastOrDefault();
                            if (currTime.TimeOfDay.Ticks > startTime.TimeOfDay.Ticks)
                            {
                                currTime = startTime;
                            }
                        }
                        else
                        {
                            // Plain truncation: 10:30:45 becomes 10:30:00.
                            currTime = item.date_time.AddSeconds(-item.date_time.Second); //应对这里出现00：00：30的问题 保证时间统一
                        }
                    }
                    // Outside the trading sessions the push updates the last existing point
                    // instead of adding one; IsOutTradingTime throws on missing or odd-length
                    // periods, which the catch below logs.
                    if (IsOutTradingTime(currTime) && j != 0)
                        currTime = this.tradingTrendDatas.PointDatas.LastOrDefault<KeyValuePair<DateTime, SecurityPointData>>().Key;
                    if (item.field_values[QuoteFields.latest].ValueAsDouble().Equals(double.MinValue))
                    {
                        continue;
                    }
                    double TradingPreLatest;
                    double sumVolume = 0;
                    double sumAmount = 0;
                    DateTime preTime = DateTime.MinValue;
                    // preTime is the latest point key earlier than currTime, or DateTime.MinValue
                    // when there is none.
                    foreach (DateTime dateTime in TradingTrendDatas.PointDatas.Keys)
                    {
                        if (dateTime < currTime && dateTime > preTime)
                        {
                            preTime = dateTime;
                        }
                    }
                    // An existing minute takes its base totals from the previous point, or zero
                    // when it is the first point of the day.
                    if (TradingTrendDatas.PointDatas.ContainsKey(currTime))
                    {
                        //修改点
                        if (TradingTrendDatas.PointDatas[currTime].Index == 0)
                        {
                            TradingPreLatest = double.NaN;
                            sumVolume = 0;
                            sumAmount = 0;
                        }
                        else
                        {
                            TradingPreLatest = TradingTrendDatas.PointDatas[preTime].TradingLatest;
                            sumVolume = TradingTrendDatas.PointDatas[preTime].TradingSumVolume;
                            sumAmount = TradingTrendDatas.PointDatas[preTime].TradingSumAmount;
                        }
                        double transVolume = item.field_values[QuoteFields.transaction_volume].ValueAsDouble();
                        double transAmount = item.field_values[QuoteFields.transaction_amount].ValueAsDouble();
                        // Running totals may only grow: a wrong value or one below the stored
                        // total keeps the stored total, e.g. stored 5000 and pushed 4900 keeps
                        // 5000.
                        transVolume = (transVolume.IsWrong() || TradingTrendDatas.PointDatas[currTime].TradingSumVolume > transVolume) ? TradingTrendDatas.PointDatas[currTime].TradingSumVolume : transVolume;
                        transAmount = (transAmount.IsWrong() || TradingTrendDatas.PointDatas[currTime].TradingSumAmount > transAmount) ? TradingTrendDatas.PointDatas[currTime].TradingSumAmount : transAmount;
                        TradingTrendDatas.PointDatas[currTime].TradingLatest = item.field_values[QuoteFields.latest].ValueAsDouble();
                        TradingTrendDatas.PointDatas[currTime].TradingPreLatest = double.IsNaN(TradingPreLatest) ? item.field_values[QuoteFields.latest].ValueAsDouble() : TradingPreLatest;
                        // Per-minute values are this point's total minus the previous point's
                        // total, e.g. 5600 after 5000 with 100 per unit gives 6.
                        TradingTrendDatas.PointDatas[currTime].TradingVolume = (transVolume - sumVolume) / Security.Market.Info.ShareCountPerUnit;
                        TradingTrendDatas.PointDatas[currTime].TradingSumVolume = transVolume;
                        TradingTrendDatas.PointDatas[currTime].TradingAmount = (transAmount - sumAmount);
                        TradingTrendDatas.PointDatas[currTime].TradingSumAmount = transAmount;
                        double temp_avg;
                        temp_avg = AverageStrategy?.CalculatePushAverage(item.field_values) ?? double.NaN;
                        if (AverageStrategy?.LineType == LineType.Lead)
                        {
                            TradingTrendDatas.PointDatas[currTime].TradingHlz = item.field_values[QuoteFields.rise_trend].ValueAsDouble();
                        }
                        TradingTrendDatas.PointDatas[currTime].TradingAverage = temp_avg;
                        double minPrice = AverageStrategy?.LineType == LineType.None ? TradingTrendDatas.PointDatas[currTime].TradingLatest : Math.Min(TradingTrendDatas.PointDatas[currTime].TradingAverage, TradingTrendDatas.PointDatas[currTime].TradingLatest);
                        double maxPrice = AverageStrategy?.LineType == LineType.None ? TradingTrendDatas.PointDatas[currTime].TradingLatest : Math.Max(TradingTrendDatas.PointDatas[currTime].TradingAverage, TradingTrendDatas.PointDatas[currTime].TradingLatest);
                        // The first session minute resets the price range instead of only widening
                        // it, so the range starts fresh with the opening minute; NaN values never
                        // enter it.
                        if ((TradingTrendDatas.MaxPrice < maxPrice || currTime == TradingTrendPeriods[0]) && !double.IsNaN(maxPrice)) TradingTrendDatas.MaxPrice = maxPrice;
                        if ((TradingTrendDatas.MinPrice > minPrice || currTime == TradingTrendPeriods[0]) && !double.IsNaN(minPrice)) TradingTrendDatas.MinPrice = minPrice;
                        if (TradingTrendDatas.MaxVolume < TradingTrendDatas.PointDatas[currTime].TradingVolume) TradingTrendDatas.MaxVolume = TradingTrendDatas.PointDatas[currTime].TradingVolume;
                        // The float window is recomputed only while it currently shows this pushed
                        // minute.
                        if (trendDic.TryGetValue(QuoteFields.date_time, out object value) && value.Equals(currTime.ToString("HH:mm")))
                        {
                            CrossLineMaskStrategy.CalTrendFloatWindowItemsOnPush(trendDic, TradingTrendDatas, currTime, preTime, decimalDigit, MarketTypeExtension.IsOneOfHongkong(Security.Market));
                            FloatWindowData = ToTuples(trendDic);
                        }
                        // The loop goes on with the later items of the same push.
                        continue;
                    }
                    else
                    {
                        if (TradingTrendDatas.PointDatas.ContainsKey(preTime))
                        {
                            sumVolume = TradingTrendDatas.PointDatas[preTime].TradingSumVolume;
                            sumAmount = TradingTrendDatas.PointDatas[preTime].TradingSumAmount;
                        }
                        else
                        {
                            sumVolume = 0;
                            sumAmount = 0;
                        }

                        double transVolume = item.field_values[QuoteFields.transaction_volume].ValueAsDouble();
                        double transAmount = item.field_values[QuoteFields.transaction_amount].ValueAsDouble();


                        // A new minute applies the same only-grow rule against the previous
                        // point's totals.
                        transVolume = (transVolume.IsWrong() || sumVolume > transVolume) ? sumVolume : transVolume;
                        transAmount = (transAmount.IsWrong() || sumAmount > transAmount) ? sumAmount : transAmount;

                        double volume = (transVolume - sumVolume) / Security.Market.Info.ShareCountPerUnit;
                        double temp_avg = AverageStrategy?.CalculatePushAverage(item.field_values) ?? double.NaN;
                        SecurityPointData pointData = new SecurityPointData
                        {
                            Index = j,
                            TradingTime = currTime,
                            TradingLatest = item.field_values[QuoteFields.latest].ValueAsDouble(),
                            TradingPreLatest = TradingTrendDatas.PointDatas.ContainsKey(preTime) ? TradingTrendDatas.PointDatas[preTime].TradingLatest : item.field_values[QuoteFields.latest].ValueAsDouble(),
                            TradingVolume = volume,
                            TradingAmount = (transAmount - sumAmount),
                            TradingSumAmount = transAmount,
                            TradingSumVolume = transVolume,
                            TradingAverage = temp_avg,
                            TradingPreClose = TradingTrendDatas.PrevClose,
                            TradingHlz = AverageStrategy?.LineType == LineType.Lead ? item.field_values[QuoteFields.rise_trend].ValueAsDouble() : double.NaN
                        };
                        j++;
                        double minPrice = AverageStrategy?.LineType == LineType.None ? pointData.TradingLatest : Math.Min(pointData.TradingAverage, pointData.TradingLatest);
                        double maxPrice = AverageStrategy?.LineType == LineType.None ? pointData.TradingLatest : Math.Max(pointData.TradingAverage, pointData.TradingLatest);
                        if ((TradingTrendDatas.MaxPrice < maxPrice || currTime == TradingTrendPeriods[0]) && !double.IsNaN(maxPrice)) TradingTrendDatas.MaxPrice = maxPrice;
                        if ((TradingTrendDatas.MinPrice > minPrice || currTime == TradingTrendPeriods[0]) && !double.IsNaN(minPrice)) TradingTrendDatas.MinPrice = minPrice;
                        if (TradingTrendDatas.MaxVolume < pointData.TradingVolume) TradingTrendDatas.MaxVolume = pointData.TradingVolume;
                        TradingTrendDatas.PointDatas.Add(currTime, pointData);
                    }
                }
                // The dictionary was changed in place and the reference is unchanged, so the
                // notification is raised by name through RefreshWithoutLagging.ExecuteCurrent with
                // 700.
                RefreshWithoutLagging.ExecuteCurrent<string>(new Action<string>(RaisePropertyChanged), "TradingTrendDatas", 700, false);
            }
            catch (Exception e)
            {
                Privotec.Core.Protocols.Logger.Error(e.GetMessageAndStackTrace());
            }
            finally
            {
                Interlocked.Exchange(ref trendUsingSource, 0);
            }
        }

        /// <summary>
        /// Periods are start/end pairs and a time inside any pair, bounds included, is trading
        /// time: with 9:30–11:30 and 13:00–15:00, 12:00 is outside. Null or odd-length periods
        /// throw. Full DateTime values are compared, so the date matters as well as the time.
        /// </summary>
        internal bool IsOutTradingTime(DateTime time)
        {
            DateTime[] periods = tradingTrendPeriods;
            if (periods == null || periods.Length % 2 != 0)
            {
                throw new PrivotecException("TrendtadingPeriods is bad");
            }
            for (int i = 0; i < periods.Length; i += 2)
            {
                if (time >= periods[i] && time <= periods[i + 1])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true and moves startTime to the first session start when the time of day is
        /// before it, e.g. 09:25 against a 09:30 start. This applies only to securities that
        /// support auctions and only with at least four bounds; every other case returns false and
        /// leaves startTime as it was.
        /// </summary>
        internal bool FilterTrendData(DateTime time, Security sec, ref DateTime startTime)
        {
            DateTime[] dateTimes = tradingTrendPeriods;
            if (dateTimes == null || !sec.IsAuctionSupported())
            {
                return false;
            }
            if (dateTimes.Length >= 4)
            {
                try
                {
                    DateTime rightStart = dateTimes.FirstOrDefault();
                    long currTicket = time.TimeOfDay.Ticks;
                    if (currTicket < rightStart.TimeOfDay.Ticks)
                    {
                        startTime = rightStart;
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.GetMessageAndStackTrace());
                }
            }
            return false;
        }

        /// <summary>
        /// Turns a float window dictionary into ID, text and brush rows. prev_close is not shown as
        /// a row but is passed to every row as the colouring base, so the dictionary must contain
        /// it as a boxed double. Entries are copied first so the loop runs over a snapshot.
        /// </summary>
        private List<Tuple<uint, string, IBrush>> ToTuples(Dictionary<QuoteField, object> keyValuePairs)
        {
            List<Tuple<uint, string, IBrush>> result = new List<Tuple<uint, string, IBrush>>();
            List<KeyValuePair<QuoteField, object>> items = keyValuePairs?.ToList();
            if (items != null)
            {
                foreach (KeyValuePair<QuoteField, object> pair in items)
                {
                    if (!pair.Key.Equals(QuoteFields.prev_close))
                    {
                        SecurityWatchData securityWatchData = new SecurityWatchData
                        {
                            FieldInfo = pair.Key,
                            FieldValue = pair.Value,
                            Security = this.security,
                            DecimalDigit = this.decimalDigit,
                            PrevClose = (double)keyValuePairs[QuoteFields.prev_close]
                        };
                        result.Add(new Tuple<uint, string, IBrush>
                        (
                            pair.Key.FieldID,
                            textConvert.Convert(securityWatchData, typeof(string), null, null).ToString(),
                            colorConvert.Convert(securityWatchData, typeof(IBrush), null, null) as IBrush
                        ));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reloads name and data only when the market text appears in the current security's
        /// market string.
        /// </summary>
        private void MarketChangedHandler(string market)
        {
            if (string.IsNullOrEmpty(market)) return;
            if (Security != null && Security.Market.ToString().IndexOf(market) >= 0)
            {
                RefreshSecurityName();
                if (PeriodExtension.IsTrendPeriod(this.period)) RefreshTradingTrendDataHandler(Security);
                else RefreshTradingKLineDataHandler(Security, period, false);
            }
        }

        /// <summary>
        /// True on the daily period when the cross line column reaches the last cached bar: first
        /// 900, column 99 and kLineStep 1 give 1000, which is not below a 1000-bar cache.
        /// </summary>
        internal bool IsLatestKLine()
        {
            if (period.Equals(Periods.day) && kLineDatasCache != null && firstKLineInCache + (dateTimePointerIndex + 1) * kLineStep >= kLineDatasCache.Count)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The wheel delta is truncated to an int, so fractional deltas below 1 are ignored. In the
        /// configured zoom mode, scroll without modifiers or click-zoom with Ctrl, it zooms K-line
        /// periods by one level; otherwise scrolling down selects the next security and up the
        /// previous one.
        /// </summary>
        private void HandlerPointerWheel(PointerWheelEventArgs pointerWheelEventArgs)
        {
            int roll_value = Convert.ToInt32(pointerWheelEventArgs.Delta.Y);

            if (roll_value == 0) return;
            if (SystemConfig.Instance.ZoomKline.Equals(EnumZoomKline.ScrollZoom) && pointerWheelEventArgs.KeyModifiers.Equals(KeyModifiers.None)
            || SystemConfig.Instance.ZoomKline.Equals(EnumZoomKline.CleckZoom) && pointerWheelEventArgs.KeyModifiers.Equals(KeyModifiers.Control))
            {
                if (PeriodExtension.IsKLinePeriod(this.period))
                {
                    if (roll_value < 0)
                    {
                        // Wheel down sends -1, which ZoomChanged handles in its isZoomIn branch by
                        // lowering zoomIndex.
                        roll_value = -1;
                        PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Roll_value = CbasUserInput.MouseScrollWheelDown }, new[] { "鼠标滚轮", "K线缩小" });
                    }
                    else
                    {
                        roll_value = 1;
                        PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Roll_value = CbasUserInput.MouseScrollWheelUp }, new[] { "鼠标滚轮", "K线放大" });
                    }
                    ZoomChanged(roll_value);
                }
            }
            else if (roll_value < 0)
            {
                MainController.Instance.MainViewModel.QuoteViewModel.SecurityListViewModel.SelectNextSecurity();
            }
            else
            {
                MainController.Instance.MainViewModel.QuoteViewModel.SecurityListViewModel.SelectPreviousSecurity();
            }
        }

        /// <summary>
        /// Dispatches K-line chart events. A press turns on the cross line and, with the left
        /// button, starts a drag at the press point that the matching release finishes; a resize
        /// stores the bounds and resets zoom.
        /// </summary>
        private void HandleKLineOperation(PersonalEventArgs args)
        {
            if (args == null) return;
            switch (args.TypeOption)
            {
                case EventTypeOption.SizeChanged:
                    if (args.Args is Rect bounds)
                    {
                        KLineChartBounds = bounds;
                        ResetZoomIndex(true);
                    }
                    break;
                case EventTypeOption.PointerReleased: case EventTypeOption.KLineDragEnd:
                    if (args.Args is KLineDragArgs releaseArgs && !releaseArgs.IsHandled && releaseArgs.IsLeftButtonPressed)
                    {
                        DragKLineEnd(releaseArgs.Position);
                    }
                    break;
                case EventTypeOption.PointerWheelChanged: case EventTypeOption.Wheel:
                    if (args.Args is PointerWheelEventArgs wheelArgs)
                    {
                        HandlerPointerWheel(wheelArgs);
                    }
                    break;
                case EventTypeOption.MouseMoveX: case EventTypeOption.CrossHairX:
                    if (args.Args is ChartXAxisCalcInfo xAxisInfo)
                    {
                        OnMouseMoveHandlerX(xAxisInfo, false);
                    }
                    break;
                case EventTypeOption.PointerPressed: case EventTypeOption.KLineDrag:
                    CrossLineAndFloatWindowVisible = true;
                    if (args.Args is KLineDragArgs pressArgs && !pressArgs.IsHandled && pressArgs.IsLeftButtonPressed)
                    {
                        IsDragMove = pressArgs.IsLeftButtonPressed;
                        KLineMoveStartPoint = pressArgs.Position;
                    }
                    break;
                case EventTypeOption.MouseMoveY: case EventTypeOption.CrossHairY:
                    if (args.Args is ChartYAxisCalcInfo yAxisInfo)
                    {
                        OnMouseMoveHandlerY(yAxisInfo);
                    }
                    break;
                case EventTypeOption.CustomEvent: case EventTypeOption.KLineButtonOption:
                    if (args.Args is ChartCustomEventArgs customArgs)
                    {
                        HandleKLineOperation(customArgs.Identity, false);
                    }
                    break;
                case EventTypeOption.IndicatorsChanged: case EventTypeOption.RefreshKLineChart:
                    {
                        // When the first visible bar has fewer predecessors than the indicators
                        // now need and older data exists, the missing count is loaded first;
                        // otherwise the window is only re-sliced with the new offset.
                        int first = firstKLineInCache;
                        int offset = indicatorOffset;
                        if (first < offset && !isKLineLeftEnd)
                        {
                            IndicatorsChangedHandler(offset - first);
                        }
                        else
                        {
                            SetTradingKLineDatas(firstKLineInCache, candleCount);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Handles toolbar and key commands on K-line periods with data; isKeyDown skips the
        /// SendAction record.
        /// </summary>
        public void HandleKLineOperation(string identity, bool isKeyDown = false)
        {
            // an ex-rights pick reloads even while a reload has emptied the candles (it was lost then)
            if (PeriodExtension.IsTrendPeriod(Period) || identity != "ExRight" && (TradingKLineDatas == null || TradingKLineDatas.KLineDatas.Count == 0)) return;
            switch (identity)
            {
                case "EnlargeKLine":
                    if (!isKeyDown)
                    {
                        PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new[] { "放大按钮", "K线放大" });
                    }
                    ZoomChanged(1);
                    break;
                case "ResumeKLine":
                    if (!isKeyDown)
                    {
                        PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new[] { "恢复按钮", "K线恢复" });
                    }
                    ResetZoomIndex(true);
                    break;
                case "ReduceKLine":
                    if (!isKeyDown)
                    {
                        PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new[] { "缩小按钮", "K线缩小" });
                    }
                    ZoomChanged(-1);
                    break;
                case "ExRight":
                    RefreshTradingKLineDataHandler(Security, period, false);
                    break;
            }
        }

        /// <summary>
        /// Changes zoomIndex by step while keeping the bar under the cross line, or the last
        /// visible bar when no cross line is shown, in view. zoomUsingSource makes overlapping
        /// calls return at once, and every exit path resets it.
        /// </summary>
        public async Task ZoomChanged(int step)
        {
            //在重复缩放的时候 getmoreKline函数也被调用 执行更改d数据 所以这时候的bounds 时509 下一次进入 512只是响应的调用了zoom 已有的缓存没有清除。isKLineLeftEnd
            try
            {
                if (Interlocked.Exchange(ref zoomUsingSource, 1) == 0)
                {
                    bool isZoomIn = step < 0;

                    // Refuses to lower the level at or below 0 once all history is loaded and the
                    // cache is smaller than the screen, to raise it past the top level, on trend
                    // periods and during a drag.
                    if (TradingKLineDatas == null ||
                        isZoomIn && isKLineLeftEnd && kLineDatasCache.Count < CandleCount && zoomIndex <= 0 || //放大时,K线到达左侧边界并且缓存数据量小于可显示数量,放大到下限,或被其他操作中断
                        !isZoomIn && zoomIndex >= ChartHelpers.StickIntervals.Length - 1 || //缩小到分时
                        PeriodExtension.IsTrendPeriod(this.Period) || //分时周期不做缩放
                        this.IsDragMove)//拖拽中,不做缩放
                    {
                        Interlocked.Exchange(ref zoomUsingSource, 0);
                        return;
                    }
                    //设置初始的selectIndex 缩放的时候刷新不 是新的ViewModel 在ZoomChanged重置selectIndex
                    if (!CrossLineVisible || PointerIndex == -1 || !CrossLineAndFloatWindowVisible)
                    {
                        DateTimePointerIndex = (TradingKLineDatas.KLineDatas.Count - TradingKLineDatas.OffSet - 1) / kLineStep;
                        VerticalLineX = ChartHelpers.DefaultKLineMargin + FirstCandleMargin + ChartHelpers.DefaultOxyPlotMargin + (DateTimePointerIndex + 1) * perWidth.Item2 - (singleKLineWidth - 1) / 2;
                    }
                    // The anchor time is read before the level changes so the same bar can be
                    // found in the new slice.
                    DateTime dt = TradingKLineDatas.KLineDatas[PointerIndex + TradingKLineDatas.OffSet].TradingDateTime;

                    //更新至新的缩放值
                    ZoomIndex += step;
                    double width = singleKLineWidth;
                    double interval = singleKLineInterval;
                    double widthAndInterval = singleKLineWidthAndInterval;

                    //计算起始位置
                    int start = 0;

                    // Both helpers compute the new first cache index from the anchor and from how
                    // many slots fit left of the cross line at the new width.
                    if (isZoomIn)
                    {
                        start = await ZoomIn(PointerIndex, width, interval, widthAndInterval);
                    }
                    else
                    {
                        start = ZoomOut(pointerIndex, zoomKLineWidth, interval, widthAndInterval);
                    }

                    // The candle count for the new width must be known before slicing.
                    CalcCandleCount(this.KLineChartBounds);

                    int oldStart = firstKLineInCache;
                    int oldIndex = oldStart + PointerIndex;
                    // If the anchor would fall past the new window's right edge, the window moves
                    // one bar right.
                    if (oldIndex >= start + candleCount) start++;
                    //设置显示数据
                    SetTradingKLineDatas(start, candleCount);

                    //找到当前选中的item，更新选中位置
                    SecurityKLineData? item = tradingKLineDatas.KLineDatas.FirstOrDefault(it => it.TradingDateTime == dt);

                    // Finds the anchor in the new slice by time and recomputes pointer and column;
                    // the line is repositioned only for the isZoomIn branch or a positive level.
                    if (item != null)
                    {
                        PointerIndex = tradingKLineDatas.KLineDatas.IndexOf(item) - tradingKLineDatas.OffSet;
                        this.dateTimePointerIndex = pointerIndex / kLineStep;
                        if (isZoomIn || zoomIndex > 0)
                            VerticalLineX = ChartHelpers.DefaultKLineMargin + FirstCandleMargin + ChartHelpers.DefaultOxyPlotMargin + (dateTimePointerIndex + 1) * perWidth.Item2 - (singleKLineWidth - 1) / 2;
                    }
                    Interlocked.Exchange(ref zoomUsingSource, 0);
                }
            }
            catch (Exception ex)
            {
                Interlocked.Exchange(ref zoomUsingSource, 0);
                Privotec.Core.Protocols.Logger.Error(ex.GetMessageAndStackTrace());
            }
        }

        /// <summary>
        /// Computes the new first cache index after a step that lowered zoomIndex. Below level 0 it
        /// sets kLineStep and anchors on the last visible bar so the window ends near the right
        /// edge; otherwise it keeps the cross-line candle at the same x. A negative start with
        /// older data available loads more and recomputes.
        /// </summary>
        private async Task<int> ZoomIn(int pointerIndex, double width, double interval, double widthAndInterval)
        {
            double mouseX = VerticalLineX - ChartHelpers.DefaultKLineMargin - ChartHelpers.DefaultOxyPlotMargin;

            if (TradingKLinePeriods == null || TradingKLinePeriods.Length == 0 || kLineDatasCache.Count <= 0)
            {
                Privotec.Core.Protocols.Logger.Error("K线数据为空，无法进行缩放");
                return 0;
            }

            int leftCount;
            if (zoomIndex < 0)
            {
                CalcCandleCount(KLineChartBounds);
                kLineStep = (int)Math.Pow(2, -zoomIndex);
                FirstCandleMargin = 1;
                // Leaves 6% of the columns free on the right: candleCount 400 with kLineStep 2
                // gives 400 - 2 - 24 = 374 bars left of the anchor.
                leftCount = candleCount - (int)firstCandleMargin * kLineStep - (int)(candleCount * 0.06);
                pointerIndex = tradingKLineDatas.KLineDatas.Count - tradingKLineDatas.OffSet - 1;
            }
            else
            {
                // Slots left of the cross line: mouse 100 px in, a 5 px body and 3 px gap give
                // leftWidth 94.5, 11 whole 8 px slots and a 6.5 px remainder, so FirstCandleMargin
                // becomes 5.5.
                double leftWidth = mouseX - width / 2 - interval;
                leftCount = (int)(leftWidth / widthAndInterval);

                double firstMargin = leftWidth % widthAndInterval;

                // A remainder under 3 px gives up one slot so the first candle keeps some margin:
                // a 2 px remainder becomes 10 px with one fewer slot.
                if (firstMargin < 3)
                {
                    leftCount--;
                    if (leftCount < 0)
                    {
                        leftCount = 0;
                    }
                    firstMargin = leftWidth - leftCount * widthAndInterval;
                }

                if (firstMargin - 1 < 0)
                    firstMargin = 1;

                FirstCandleMargin = firstMargin - 1;
            }

            // The anchor's cache index minus the slots to its left.
            int start = Convert.ToInt32(firstKLineInCache + pointerIndex - leftCount);

            if (start < 0 && !isKLineLeftEnd)
            {
                var firstBefore = firstKLineInCache;
                await GetMoreKLineData(firstKLineInCache - start - 1 + indicatorOffset);
                if (firstKLineInCache > firstBefore || isKLineLeftEnd)
                {
                    return await ZoomIn(pointerIndex, width, interval, widthAndInterval);
                }
            }
            return start;
        }

        /// <summary>
        /// Same calculation for a step that raised zoomIndex; at negative levels kLineStep comes
        /// from the level and the slot width is zoomKLineWidth. It never loads older data.
        /// </summary>
        private int ZoomOut(int pointerIndex, double width, double interval, double widthAndInterval)
        {
            double mouseX = VerticalLineX - ChartHelpers.DefaultKLineMargin - ChartHelpers.DefaultOxyPlotMargin;

            double leftWidth = mouseX - width / 2 - interval;

            int leftCount;
            double firstMargin;

            if (zoomIndex >= 0)
            {
                leftCount = (int)(leftWidth / widthAndInterval);

                firstMargin = leftWidth % widthAndInterval;

                if (firstMargin < 3)
                {
                    leftCount--;
                    if (leftCount < 0)
                    {
                        leftCount = 0;
                    }
                    firstMargin = leftWidth - leftCount * widthAndInterval;
                }

                if (firstMargin - 1 < 0)
                    firstMargin = 1;
            }
            else
            {
                kLineStep = (int)Math.Pow(2, -zoomIndex);
                firstMargin = 1;
                leftCount = (int)(leftWidth / zoomKLineWidth);
            }

            FirstCandleMargin = firstMargin - 1;

            int start = Convert.ToInt32(firstKLineInCache + pointerIndex - leftCount);

            return start;
        }

        private async Task IndicatorsChangedHandler(int count)
        {
            await GetMoreKLineData(count);
            SetTradingKLineDatas(firstKLineInCache, candleCount);
        }

        /// <summary>
        /// Loads at least 1000 older bars ending at the oldest cached bar when the window is within
        /// count bars of the cache start. A call made while another load is running returns at
        /// once, and its caller continues with the current cache.
        /// </summary>
        private async Task GetMoreKLineData(int count = 100)
        {
            try
            {
                if (Interlocked.Exchange(ref getMoreKLineUsingSource, 1) == 0)
                {
                    int offset = indicatorOffset;
                    if (count < offset) count = offset;
                    if (firstKLineInCache < count && !isKLineLeftEnd && kLineDatasCache.Count > 0)
                    {
                        string strDateTime = GetEndTime(kLineDatasCache[0].TradingDateTime);

                        int requestCount = count > 1000 ? count : 1000;
                        List<SecurityKLineData> result = await FetchHelper.FetchTradingKLineData(Security, period, requestCount, strDateTime);
                        // The last returned bar is taken to be the current oldest bar, which is
                        // removed before inserting, so the window shifts by Count - 1: first 20
                        // and 1001 returned bars give first 1020.
                        firstKLineInCache += result.Count > 0 ? result.Count - 1 : 0;
                        // Fewer than requestCount + 1 bars means the server has no more history.
                        isKLineLeftEnd = result.Count < requestCount + 1;
                        kLineDatasCache.RemoveAt(0);
                        kLineDatasCache.InsertRange(0, result);
                    }
                }
            }
            finally
            {
                Interlocked.Exchange(ref getMoreKLineUsingSource, 0);
            }
        }
        /// <summary>
        /// Minute periods use ToGarvitiaTime of the bar time; longer periods use yyyyMMdd.
        /// </summary>
        private string GetEndTime(DateTime time)
        {
            if (this.Period.IsMinute)
            {
                return TimeHelpers.ToGarvitiaTime(time).ToString();
            }
            else
            {
                return time.ToString("yyyyMMdd");
            }
        }

        /// <summary>
        /// Reloads only when the new size changes the candle count on a K-line period, resetting
        /// zoom only when nothing is cached yet.
        /// </summary>
        private async Task KLineChartBoundsChangedHandler(Rect Bounds)
        {
            int oldCandleCount = candleCount;

            CalcCandleCount(Bounds);
            if (PeriodExtension.IsKLinePeriod(this.Period) && oldCandleCount != candleCount)
            {
                if (kLineDatasCache.Count == 0)
                {
                    await RefreshTradingKLineDataHandler(Security, period, true);
                }
                else
                {
                    await RefreshTradingKLineDataHandler(Security, period, false);
                }
            }
        }

        public void KLineStopRefreshDataHandler(EventArgs args)
        {
            isChartShowing = false;
            KLineClearCache();
        }

        /// <summary>
        /// Replaces rather than clears the cache list and publishes an empty TradingKLineData so
        /// the chart blanks at once.
        /// </summary>
        private void KLineClearCache()
        {
            kLinePushjobs?.Stop();
            kLinePushjobs?.Clear();
            this.kLineDatasCache = new List<SecurityKLineData>();
            this.TradingKLineDatas = new TradingKLineData();
            this.TradingKLinePeriods = null;
        }

        /// <summary>
        /// Clears caches and pushes first, so even a rejected or failed call leaves an empty chart.
        /// With resetZoomIndex it requests a screen of bars plus the indicator lead-in and shows
        /// the newest; otherwise it starts from firstKLineInCache. A realtime subscription is added
        /// only when bars came back.
        /// </summary>
        internal async Task RefreshTradingKLineDataHandler(Security security, Period period, bool resetZoomIndex = true)
        {
            KLineClearCache();
            Privotec.Core.Protocols.Logger.Info("STARTRefreshTradingKLineDataHandler");
            try
            {
                if (security == null || security.IsBadSecurity() || candleCount <= 0 || PeriodExtension.IsTrendPeriod(period))
                {
                    return;
                }
                if (resetZoomIndex)
                {
                    kLineDatasCache.Clear();
                    ResetZoomIndex(false);
                }
                int requestCount = resetZoomIndex ? candleCount + indicatorOffset : kLineDatasCache.Count - 1;
                int reload = Interlocked.Increment(ref kLineReloads);
                var reply = await FetchHelper.FetchTradingKLineData(security, period, requestCount, "0");
                // an earlier reload (another ex-right, size or market start) that answers later is dropped
                if (reload != Volatile.Read(ref kLineReloads))
                    return;
                kLineDatasCache = reply;
                int start = resetZoomIndex ? kLineDatasCache.Count - candleCount : firstKLineInCache;
                SetTradingKLineDatas(start, candleCount);
                // A reply shorter than requestCount + 1 means no older bars remain.
                isKLineLeftEnd = kLineDatasCache.Count < requestCount + 1;
                if (kLineDatasCache.Count > 0)
                {
                    List<QuoteField> pushFields = new List<QuoteField>
                    {
                        QuoteFields.date_time,
                        QuoteFields.latest,
                        QuoteFields.transaction_volume,
                        QuoteFields.transaction_amount,
                        QuoteFields.turnover_rate
                    };
                    DataPushJob job = DataCenter.Current.SubscribeRealtimeV2(Security, pushFields);
                    job.Pushed += TradeKLinePushed;
                    kLinePushjobs.Add(job);
                }
            }
            catch (Exception ex)
            {
                Privotec.Core.Protocols.Logger.Error("RefreshTradingKLineDataHandler;StackTrace:" + ex.StackTrace);
            }
            Privotec.Core.Protocols.Logger.Info("ENDRefreshTradingKLineDataHandler");
        }

        #region Private Method

        /// <summary>
        /// Candles that fit between the margins, rounded down: 786 px usable with an 8 px slot
        /// gives 98; at level -1 each bar takes 0.5 px, giving 1572.
        /// </summary>
        private void CalcCandleCount(Rect Bounds)
        {
            double KLineWidth = zoomIndex >= 0 ? singleKLineWidthAndInterval : zoomKLineWidth;

            double candlesOnScreeni = (Bounds.Width - KLINERIGHTMARGIN - firstCandleMargin - (ChartHelpers.DefaultKLineMargin + ChartHelpers.DefaultOxyPlotMargin) * 2) / KLineWidth;

            CandleCount = Convert.ToInt32(Math.Floor(candlesOnScreeni));
        }

        /// <summary>
        /// Cancels any earlier drag task and starts a new one that applies the release position
        /// through DragUpdate.
        /// </summary>
        public void DragKLineEnd(Point point)
        {
            klineDragCancellationTokenSource?.Cancel();
            klineDragCancellationTokenSource = new CancellationTokenSource();
            Task drag = new Task(() =>
            {
                DragUpdate(point);
                try
                {
                    klineDragCancellationTokenSource.Token.ThrowIfCancellationRequested();
                }
                catch (Exception e)
                {
                    Privotec.Core.Protocols.Logger.Error(e.Message);
                }
            }, klineDragCancellationTokenSource.Token);
            drag.Start();
        }

        /// <summary>
        /// Shifts the window by the drag distance in whole slots. Dragging right, a negative
        /// offset, shows older bars and loads them first if needed; tiny drags or drags past either
        /// end only snap the cross line back. The pointer is adjusted so the cross line stays on
        /// the same bar.
        /// </summary>
        private async Task DragUpdate(Point point)
        {
            if (!IsDragMove || KLineMoveStartPoint is { X: -1, Y: -1 }) return;

            IsDragMove = false;
            // A positive offset means the mouse moved left, which shows newer bars.
            double offset = KLineMoveStartPoint.X - point.X;
            KLineMoveStartPoint = new Point(-1, -1);
            // Rounded to whole slots: 37 px with an 8 px slot is 5 slots.
            int step = Convert.ToInt32(Math.Round(offset / singleKLineWidthAndInterval));
            if (step < 0 && !isKLineLeftEnd)
                await GetMoreKLineData(Math.Abs(step) + indicatorOffset);
            // Ignored when under one slot, when dragging right at cache index 0, or when dragging
            // left with no more than LeastKLineCount bars left from the window start.
            if (Math.Abs(offset) < singleKLineWidthAndInterval || (firstKLineInCache == 0 && offset < 0) || ((kLineDatasCache.Count - firstKLineInCache) <= ChartHelpers.LeastKLineCount && offset > 0))
            {
                //拖曳幅度很小不更新,防止由于单击时的位移导致的crossline关闭
                VerticalLineX = ChartHelpers.DefaultKLineMargin + FirstCandleMargin + ChartHelpers.DefaultOxyPlotMargin + (DateTimePointerIndex + 1) * perWidth.Item2 - (singleKLineWidth - 1) / 2;
                position = new Point(VerticalLineX, position.Y);
                return;
            }
            // Converts columns to bars.
            step *= kLineStep;
            // The limits keep the selected bar inside the window: with pointer 30, 100 candles and
            // first 500, the step is clamped to -69 .. 30.
            int leftMaxStep = PointerIndex;
            int rightMaxStep = Math.Max(-candleCount + PointerIndex + 1, -firstKLineInCache);
            if (step > 0 && step > leftMaxStep)
            {
                step = leftMaxStep;
            }
            else if (step < 0 && step < rightMaxStep)
            {
                step = rightMaxStep;
            }
            int start = step + firstKLineInCache;
            SetTradingKLineDatas(start, candleCount);
            // When the slice had to be pulled back from the cache end, the step is reduced by the
            // same amount so the pointer update matches the real shift.
            if (start > kLineDatasCache.Count - ChartHelpers.LeastKLineCount)
            {
                step -= start + ChartHelpers.LeastKLineCount - kLineDatasCache.Count;
            }
            // Keeps the pointer's position inside its column while the column index moves against
            // the shift.
            int preOffset = pointerIndex % kLineStep;
            DateTimePointerIndex -= step / kLineStep;
            PointerIndex += preOffset;
            VerticalLineX = ChartHelpers.DefaultKLineMargin + FirstCandleMargin + ChartHelpers.DefaultOxyPlotMargin + (DateTimePointerIndex + 1) * perWidth.Item2 - (singleKLineWidth - 1) / 2;
            position = new Point(VerticalLineX, position.Y);
            RefreshFloatWindowData(pointerIndex);
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Left_value = CbasUserInput.MouseMove }, new[] { "鼠标左键", "K线平移" });
        }

        /// <summary>
        /// x of the last column; mouse positions are capped here.
        /// </summary>
        private double GetKLineMaxOffset()
        {
            return ChartHelpers.DefaultKLineMargin + ChartHelpers.DefaultOxyPlotMargin + FirstCandleMargin + (tradingKLinePeriods.Length - 1) * perWidth.Item2;
        }

        /// <summary>
        /// Restores the default level and a zero first margin, recomputes the candle count,
        /// optionally shows the newest bars and puts the pointer on the last visible bar.
        /// </summary>
        private void ResetZoomIndex(bool isSetData = true)
        {
            FirstCandleMargin = 0;
            ZoomIndex = ChartHelpers.DefaultZoomIndex;
            isCandleCountChanged = true;
            CalcCandleCount(KLineChartBounds);
            if (isSetData) SetTradingKLineDatas(kLineDatasCache.Count - candleCount, candleCount);
            if (tradingKLineDatas != null)
                PointerIndex = tradingKLineDatas.KLineDatas.Count - tradingKLineDatas.OffSet - 1;
        }

        /// <summary>
        /// The pushed payload is not read; the refresh runs through
        /// RefreshWithoutLagging.ExecuteCurrent with 6000.
        /// </summary>
        private void TradeKLinePushed(Privotec.Core.Protocols.DataPushJob pushJob, Privotec.Core.Protocols.DataResponse data_response)
        {
            RefreshWithoutLagging.ExecuteCurrent(() =>
            {
                TradeKLinePushed();
            }, 6000, false);
        }

        /// <summary>
        /// Fetches the two newest bars and merges them into the cache: a later time appends a bar
        /// carrying the previous close, an equal time overwrites the existing bar's values. The
        /// window is re-sliced only when it already reaches the newest bar and no drag is in
        /// progress.
        /// </summary>
        private async Task TradeKLinePushed()
        {
            if (PeriodExtension.IsTrendPeriod(this.period)) return;
            List<SecurityKLineData> result = await FetchHelper.FetchTradingKLineData(this.Security, this.period, 2, "0");
            try
            {
                SecurityKLineData? item = this.kLineDatasCache.LastOrDefault();
                if (item == null) return;
                double prevClose = item.TradingClose;
                DateTime lastestTime = item.TradingDateTime;
                foreach (SecurityKLineData pushdata in result)
                {
                    if (pushdata == null) continue;
                    //推送的时间在最大之上 则为新的bar
                    bool addNewItem = pushdata.TradingDateTime > lastestTime;
                    if (addNewItem)
                    {
                        pushdata.TradingPrevClose = prevClose;
                        // A window already at the end moves with the new bar: first 900, 100
                        // candles and 1000 cached bars give first 901 after the append.
                        if (firstKLineInCache + candleCount == kLineDatasCache.Count) firstKLineInCache++;
                        kLineDatasCache.Add(pushdata);
                    }
                    else
                    {
                        SecurityKLineData? itemReplace = this.kLineDatasCache.FirstOrDefault(data => data.TradingDateTime == pushdata.TradingDateTime);
                        if (itemReplace != null)
                        {
                            itemReplace.TradingClose = pushdata.TradingClose;
                            itemReplace.TradingHigh = pushdata.TradingHigh;
                            itemReplace.TradingLow = pushdata.TradingLow;
                            itemReplace.TradingOpen = pushdata.TradingOpen;
                            itemReplace.TradingVolume = pushdata.TradingVolume;
                            itemReplace.TradingVolumeAmount = pushdata.TradingVolumeAmount;
                            itemReplace.TradingTurnoverRate = pushdata.TradingTurnoverRate;
                        }
                    }
                }
                if (firstKLineInCache + candleCount >= kLineDatasCache.Count && !IsDragMove)
                {
                    SetTradingKLineDatas(firstKLineInCache, candleCount);
                    if (CrossLineVisible)
                    {
                        RefreshFloatWindowData(pointerIndex);
                        RaisePropertyChanged("VerticalLineX");
                    }
                }
            }
            catch (Exception ex)
            {
                Privotec.Core.Protocols.Logger.Info("Kline Push Error:" + ex.Message);
            }
        }

        /// <summary>
        /// Slices count bars from start, plus up to indicatorOffset lead-in bars before them, into
        /// a new TradingKLineData and publishes it with its column times. start is normalised and
        /// stored back into firstKLineInCache, so every window change goes through here.
        /// </summary>
        private void SetTradingKLineDatas(int start, int count)
        {
            TradingKLineData results = new TradingKLineData
            {
                Security = security
            };

            if (count <= 0 || kLineDatasCache == null || kLineDatasCache.Count <= 0)
            {
                TradingKLineDatas = results;
                return;
            }

            // One slot per column plus an unused slot 0: 100 bars at kLineStep 1 give 101 slots,
            // 10 bars at kLineStep 4 give 4.
            DateTime[] periods = new DateTime[count / kLineStep + (count % kLineStep == 0 ? 0 : 1) + 1];

            // A start past the end, or one leaving no more than LeastKLineCount bars, is pulled
            // back to Count - LeastKLineCount and then floored at 0.
            start = kLineDatasCache.Count - start > ChartHelpers.LeastKLineCount && start < kLineDatasCache.Count ? start : kLineDatasCache.Count - ChartHelpers.LeastKLineCount;
            start = start > 0 ? start : 0;
            firstKLineInCache = start;
            // Lead-in is the lesser of start and indicatorOffset: start 500 with offset 60 slices
            // from 440 and takes 160 bars for 100 visible; start 20 slices from 0 with 20 lead-in
            // bars.
            int offSet = start;
            if (start > indicatorOffset)
                offSet = indicatorOffset;
            results.OffSet = offSet;
            List<SecurityKLineData> Data = kLineDatasCache.Skip(start - offSet).Take(count + offSet).ToList();
            int index = 0;
            foreach (var item in Data)
            {
                // Index is the 1-based slice position, lead-in included, which SetKLineSiteByDate
                // reverses; lead-in bars get an Index but are left out of the periods and the
                // price and volume range.
                int i = index++ - offSet;
                item.Index = index;//针对普通K线时表T示K线实际位置
                if (i < 0) continue;
                if (i % kLineStep == 0) periods[i / kLineStep + 1] = item.TradingDateTime;

                results.MaxPrice = item.TradingHigh > results.MaxPrice ? item.TradingHigh : results.MaxPrice;
                results.MinPrice = item.TradingLow < results.MinPrice ? item.TradingLow : results.MinPrice;
                results.MaxVolume = item.TradingVolume > results.MaxVolume ? item.TradingVolume : results.MaxVolume;
            }

            results.KLineStep = kLineStep;
            results.KLineDatas = Data;
            results.Periods = periods;

            //日K => Periods[1] ..... = "2024-11-06T00:00:00"
            TradingKLineDatas = results;
            TradingKLinePeriods = periods;
        }
        /// <summary>
        /// Async void, so errors are caught and logged here where no caller could observe them. It
        /// draws the highlight from _finalRange, picks a statistics strategy by period type and
        /// publishes the result; K-line results also carry the first and last cached times as
        /// drawer bounds.
        /// </summary>
        private async void CalculateInterval()
        {
            try
            {
                if (_finalRange != null)
                {
                    //realIntervalRect for highlight selected rectangle
                    //finalRange for statistic intervals, so maybe not same as realIntervalRect
                    RealIntervalRect = new Rect(new Point(_finalRange.Start, 0), new Size(_finalRange.End - _finalRange.Start, KLineChartBounds.Height));

                    // Daily is detected by the period name, so only the period named 日线 gets
                    // PeriodType.Day.
                    PeriodType type;
                    if (PeriodExtension.IsTrendPeriod(this.period))
                    {
                        type = PeriodType.Trend;
                    }
                    else if (period.name == "日线")
                    {
                        type = PeriodType.Day;
                    }
                    else
                    {
                        type = PeriodType.Others;
                    }
                    IntervalStatisticsStrategy = StrategyFactory.CreateIntervalStatisticsStrategy(Security, type);
                    try
                    {
                        if (type == PeriodType.Trend)
                        {
                            var intervalData = await IntervalStatisticsStrategy.CalculateTrendIntervalStatistics(
                                this.Security,
                                TradingTrendDatas,
                                _intervalStart,
                                _intervalEnd
                                );
                            intervalData.SecurirtyName = securityName;
                            IntervalData = intervalData;
                            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Left_value = CbasUserInput.LeftButtonDown }, new[] { "个股", "分时", "区间统计" });
                        }
                        else
                        {
                            var intervalData = await IntervalStatisticsStrategy.CalculateKLineIntervalStatistics(Security, period, TradingKLineDatas, _intervalStart, _intervalEnd);
                            intervalData.SecurirtyName = securityName;
                            intervalData.CanUpdateInterval = true;  // enable long-selection drawer handlers
                            // Window of klines currently cached locally — drives drawer start/end defaults.
                            if (kLineDatasCache != null && kLineDatasCache.Count > 0)
                            {
                                intervalData.MinTime = kLineDatasCache[0].TradingDateTime;
                                intervalData.MaxTime = kLineDatasCache[kLineDatasCache.Count - 1].TradingDateTime;
                            }
                            IntervalData = intervalData;
                            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Left_value = CbasUserInput.LeftButtonDown }, new[] { "个股", "K线", "区间统计" });
                        }
                    }
                    catch (Exception exp)
                    {
                        Logger.Error(exp.GetMessageAndStackTrace());
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Warning(e.Message + e.StackTrace);
            }
        }

        // Pan Left/Right on the K-line auto-loads older bars via
        // GetMoreKLineData and leaves stale selection indices. Snap range + recompute.
        private async Task SnapAndRecomputeInterval(IntervalUpdatedArgs args)
        {
            try
            {
                // Converts the requested dates to cache indices, loads more history if the start
                // is older than the cache, refits the zoom when the range is not fully visible,
                // and recomputes the statistics.
                if (kLineDatasCache == null || kLineDatasCache.Count == 0 || TradingKLineDatas == null || kLineDatasCache[0] == null) return;

                DateTime pickStart = args.Start;
                DateTime pickEnd = args.End;
                if (pickStart > pickEnd) pickEnd = pickStart;

                // A start before the oldest cached bar triggers one load of up to 1000 older bars;
                // if that is not enough, the start clamps to the oldest bar.
                if (!isKLineLeftEnd && pickStart < kLineDatasCache[0].TradingDateTime)
                {
                    await GetMoreKLineData(1000);
                }
                // Inclusive range of bars inside [start, end]: with cached days D1, D2, D3 and a
                // start between D1 and D2, absStart is 1; an end equal to D2 gives UpperBound 2
                // and absEnd 1.
                int absStart = LowerBoundIndex(pickStart);
                int absEnd = UpperBoundIndex(pickEnd) - 1;
                if (absEnd < absStart) absEnd = absStart;
                absStart = Math.Max(0, Math.Min(absStart, kLineDatasCache.Count - 1));
                absEnd = Math.Max(0, Math.Min(absEnd, kLineDatasCache.Count - 1));

                // Cache range shown by the current window.
                int visStart = firstKLineInCache;
                int visEnd = Math.Min(kLineDatasCache.Count - 1, firstKLineInCache + CandleCount - 1);
                bool isIntervalVisible = CandleCount > 0 && absStart >= visStart && absEnd <= visEnd;

                if (!isIntervalVisible)
                {
                    int barsNeeded = absEnd - absStart + 1;
                    int candleCountNow = FitCandleCount(barsNeeded);  // also re-fits zoom to fit the range.
                    int maxFirst = Math.Max(0, kLineDatasCache.Count - candleCountNow);
                    // Places the range at the window's left, pulled back so it ends inside the
                    // window and capped so the window never passes the cache end.
                    int newFirst = Math.Max(0, Math.Min(absStart, absEnd - candleCountNow + 1));
                    newFirst = Math.Max(0, Math.Min(newFirst, maxFirst));
                    SetTradingKLineDatas(newFirst, candleCountNow);
                }

                // Cache indices -> TradingKLineDatas indices.
                SetIntervalByCacheIndices(absStart, absEnd);

                SelectedRectValid = true;
                CalculateInterval();
            }
            catch (Exception ex)
            {
                Logger.Warning("[SnapAndRecomputeInterval] " + ex.Message + " " + ex.StackTrace);
            }
        }

        /// <summary> First index in kLineDatasCache with TradingDateTime >= t. </summary>
        private int LowerBoundIndex(DateTime t)
        {
            // Lower-bound binary search; returns Count when every bar is earlier than t.
            int left = 0, right = kLineDatasCache.Count;
            while (left < right)
            {
                int mid = (left + right) / 2;
                if (kLineDatasCache[mid].TradingDateTime < t) left = mid + 1;
                else right = mid;
            }
            return left;
        }

        /// <summary> First index in kLineDatasCache with TradingDateTime > t. </summary>
        private int UpperBoundIndex(DateTime t)
        {
            // Like LowerBoundIndex but also skips bars equal to t; returns Count when none is
            // later.
            int left = 0, right = kLineDatasCache.Count;
            while (left < right)
            {
                int mid = (left + right) / 2;
                if (kLineDatasCache[mid].TradingDateTime <= t) left = mid + 1;
                else right = mid;
            }
            return left;
        }

        /// <summary>
        /// Narrows the zoom from the current level until barsNeeded candles fit, then returns the resulting candle count.
        /// </summary>
        private int FitCandleCount(int barsNeeded)
        {
            // Walks down from the current level and stops at the first that fits; if none fits,
            // level 0 is used. Negative levels are first reset to the default.
            if (barsNeeded <= 0) return Math.Max(1, CandleCount);
            if (zoomIndex < 0) ZoomIndex = ChartHelpers.DefaultZoomIndex;
            double chartWidth = KLineChartBounds.Width;
            double availableWidth = chartWidth - KLINERIGHTMARGIN - firstCandleMargin
                                    - (ChartHelpers.DefaultKLineMargin + ChartHelpers.DefaultOxyPlotMargin) * 2;
            if (availableWidth <= 0) return Math.Max(1, CandleCount);

            int chosen = zoomIndex;
            // With 786 px usable and slots of 12, 8 and 5 px at levels 2, 1 and 0, 120 bars need
            // level 0 where 157 fit, while 90 bars stop at level 1 where 98 fit.
            for (int z = zoomIndex; z >= 0; z--)
            {
                double cellW = ChartHelpers.StickWidths[z] + ChartHelpers.StickIntervals[z];
                int fit = cellW > 0 ? Convert.ToInt32(Math.Floor(availableWidth / cellW)) : int.MaxValue;
                chosen = z;
                if (fit >= barsNeeded) break;
            }

            if (chosen != zoomIndex) ZoomIndex = chosen;
            CalcCandleCount(KLineChartBounds);
            return Math.Max(1, CandleCount);
        }

        /// <summary> Bound drawer indices (into kLineDatasCache) to TradingKLineDatas offset space. </summary>
        private void SetIntervalByCacheIndices(int absStart, int absEnd)
        {
            // Cache indices become slice indices by subtracting firstKLineInCache and adding
            // OffSet: index 520 with first 500 and offset 60 gives 80.
            if (TradingKLineDatas == null || TradingKLineDatas.KLineDatas == null || TradingKLineDatas.KLineDatas.Count == 0) return;
            int offset = TradingKLineDatas.OffSet;
            int postStart = absStart - firstKLineInCache + offset;
            int postEnd = absEnd - firstKLineInCache + offset;
            _intervalStart = Math.Max(0, Math.Min(postStart, TradingKLineDatas.KLineDatas.Count - 1));
            _intervalEnd = Math.Max(0, Math.Min(postEnd, TradingKLineDatas.KLineDatas.Count - 1));

            // Pixel bounds use the same column-centre formula as the cross line and are clamped to
            // the first and last drawn column.
            double margin = FirstCandleMargin + (singleKLineWidth - 1) / 2;
            double maxMargin = margin + (TradingKLineDatas.KLineDatas.Count - TradingKLineDatas.OffSet) * perWidth.Item2 / TradingKLineDatas.KLineStep;
            _finalRange = new IntervalRange()
            {
                Start = Math.Round(Math.Max(margin, FirstCandleMargin + perWidth.Item2 * (_intervalStart - TradingKLineDatas.OffSet + 1) / TradingKLineDatas.KLineStep - (singleKLineWidth - 1) / 2)) + ChartHelpers.OffsetX,
                End = Math.Round(Math.Min(maxMargin, FirstCandleMargin + perWidth.Item2 * (_intervalEnd - TradingKLineDatas.OffSet + 1) / TradingKLineDatas.KLineStep - (singleKLineWidth - 1) / 2), 0) + ChartHelpers.OffsetX
            };
        }

        /// <summary>
        /// Snaps a pixel selection to data indices and stores them with the snapped pixel span;
        /// returns false and zeroes the indices when the selection lies wholly outside the drawn
        /// data.
        /// </summary>
        private bool CheckInterval(IntervalRange range)
        {
            if (PeriodExtension.IsTrendPeriod(this.period))
            {
                Tuple<double, double> perResults = perWidth;
                double origin = 0;
                double maxTime = origin + (TradingTrendDatas.PointDatas.Count - 1) * perResults.Item1;

                if (range.Start > maxTime || range.End < origin)
                {
                    //不在起始值之间
                    _finalRange = null;
                    _intervalStart = 0;
                    _intervalEnd = 0;
                    return false;
                }

                // With 4 px per minute and 240 points, a range 37..101 snaps to points 9..25 and
                // pixels 36..100.
                int start = Math.Max(Math.Min(TradingTrendDatas.PointDatas.Count - 1, (int)Math.Round((Math.Min(range.Start, maxTime) - origin) / perResults.Item1)), 0);
                int end = Math.Min(TradingTrendDatas.PointDatas.Count - 1, Math.Max(0, (int)Math.Round((Math.Min(range.End, maxTime) - origin) / perResults.Item1)));
                _finalRange = new IntervalRange()
                {
                    Start = Math.Max(origin, start * perWidth.Item1),
                    End = Math.Min(maxTime, end * perWidth.Item1)
                };
                _intervalStart = start;
                _intervalEnd = end;
                return true;
            }
            else
            {
                Tuple<double, double> intervals = perWidth;
                //最大值是初始值+分钟数*1.5
                double margin = FirstCandleMargin + (singleKLineWidth - 1) / 2;

                // Right edge of the drawn candles, derived from the visible bar count.
                double maxMargin = margin + (TradingKLineDatas.KLineDatas.Count - TradingKLineDatas.OffSet) * intervals.Item2 / TradingKLineDatas.KLineStep;

                if (range.Start > maxMargin || range.End < margin)
                {
                    //不在起始值之间
                    _finalRange = new IntervalRange()
                    {
                        Start = 0,
                        End = 0
                    };
                    _intervalStart = 0;
                    _intervalEnd = 0;
                    return false;
                }
                //如果右键向右拖曳
                if (range.Start == 0)
                {
                    // A selection starting at 0 is treated as a rightward drag and shifted by the
                    // first column's centre.
                    range.Start = margin;
                    range.End += margin;
                }

                // Pixel offset divided by the slot width, times kLineStep, plus OffSet gives the
                // slice index of the bar.
                double invervalStart = Math.Max(0, (int)Math.Round(Math.Min(range.Start, maxMargin) - margin) / intervals.Item2 * TradingKLineDatas.KLineStep) + TradingKLineDatas.OffSet;
                int start = (int)Math.Max(0, Math.Min(invervalStart, tradingKLineDatas.KLineDatas.Count - 1));
                double intervalEnd = (int)Math.Round(Math.Min(range.End, maxMargin) - margin) / intervals.Item2 * TradingKLineDatas.KLineStep + TradingKLineDatas.OffSet;
                int end = (int)Math.Min(TradingKLineDatas.KLineDatas.Count - 1, Math.Max(0, intervalEnd));
                _finalRange = new IntervalRange()
                {
                    Start = Math.Round(Math.Max(margin, firstCandleMargin + perWidth.Item2 * (start - TradingKLineDatas.OffSet + 1) / TradingKLineDatas.KLineStep - (singleKLineWidth - 1) / 2)) + ChartHelpers.OffsetX,
                    End = Math.Round(Math.Min(maxMargin, firstCandleMargin + perWidth.Item2 * (end - TradingKLineDatas.OffSet + 1) / TradingKLineDatas.KLineStep - (singleKLineWidth - 1) / 2), 0) + ChartHelpers.OffsetX
                };
                _intervalStart = start;
                _intervalEnd = end;
                return true;
            }
        }

        /// <summary>
        /// Insets the bounds by the chart margins and subtracts the bottom margin of the current
        /// period type; the DrawLayerRect setter broadcasts the resulting height.
        /// </summary>
        private void UpdateDrawLayerRect(Rect rect)
        {
            double mainChartBottomMargin = 0;
            if (PeriodExtension.IsTrendPeriod(this.period))
            {
                mainChartBottomMargin = TrendMainChartBottomMargin;
            }
            else
            {
                mainChartBottomMargin = KlineMainChartBottomMargin;
            }
            DrawLayerRect = new Rect
                (
                    new Point(ChartHelpers.DefaultKLineMargin + ChartHelpers.DefaultOxyPlotMargin, ChartHelpers.DefaultOxyPlotMargin + rect.Y),
                    new Size(rect.Width - (ChartHelpers.DefaultKLineMargin + ChartHelpers.DefaultOxyPlotMargin) * 2, rect.Height - ChartHelpers.DefaultOxyPlotMargin * 2 - mainChartBottomMargin)
                );
        }

        /// <summary>
        /// Forces a false-to-true edge even when the flag is already true, so every call notifies
        /// listeners.
        /// </summary>
        private void ClearDrawLayer()
        {
            if (IsClearCanvas)
            {
                IsClearCanvas = false;
            }
            IsClearCanvas = true;
        }

        /// <summary>
        /// Stores the x of the last drawn point: the last trend minute, or the centre of the last
        /// candle column.
        /// </summary>
        private void UpdatePointX()
        {
            if (PeriodExtension.IsTrendPeriod(this.period))
            {
                MaxPointX = perWidth.Item1 * (TradingTrendDatas.PointDatas.Count - 1);
            }
            else
            {
                MaxPointX = firstCandleMargin + perWidth.Item2 * (TradingKLineDatas.KLineDatas.Count - TradingKLineDatas.OffSet) / TradingKLineDatas.KLineStep - (singleKLineWidth - 1) / 2;
            }
        }

        private void OnOpenSecurityTagHandle()
        {
            MainController.Instance.OpenSecurityTagWindow();
        }

        /// <summary>
        /// 单独关闭窗口时不发送广播消息
        /// </summary>
        private void SendMessageNotMiniChart<T>(T message, string token)
        {
            // Mini charts never broadcast; a failing send is logged instead of thrown.
            if (isMiniChart) return;

            try
            {
                Messenger.Default.Send<T>(message, token);
            }
            catch (Exception ex)
            {
                Privotec.Core.Protocols.Logger.Warning($"Messenger广播失败：{token}(Token)，{ex.Message}{ex.StackTrace}");
            }
        }

        #endregion


    }
}
