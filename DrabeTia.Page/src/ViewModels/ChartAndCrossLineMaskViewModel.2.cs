/*
 * Backs a security's intraday trend chart and its candlestick (K-line) chart with one shared
 * crosshair mask, floating data window and interval statistics. View commands and chart events
 * enter through the command handlers and the two operation switches. From there, history is
 * fetched, push subscriptions are opened, and the result is published as TradingTrendDatas or
 * TradingKLineDatas. K-line mode keeps the whole fetched history in kLineDatasCache and shows a
 * window into it, described by firstKLineInCache, candleCount, kLineStep, zoomIndex and perWidth.
 * Zoom, drag, keyboard moves and pushes all rebuild that window through SetTradingKLineDatas.
 * KLineChartBounds must be set, so that candleCount is above zero, before a K-line refresh does
 * anything. Most setters also broadcast through the messenger unless IsMiniChart is set.
 */
using Avalonia;
using Avalonia.Input;
using Avalonia.Media;
using Privotec.Api.Extension.TradingTime;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using Privotec.Glue;
using Privotec.Sdk;
using Privotec.Util;
using DrabeTia.Glue;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Helpers;
using DrabeTia.Page.Indicator;
using DrabeTia.Page.Strategy;
using DrabeTia.Page.Views;
using DrabeTia.UI.Avalonia.PrivotecConvers;
using DrabeTia.Util;
using DrabeTia.Util.Extensions;
using ReactiveUI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DrabeTia.Page.ViewModels
{
    /// <summary>
    /// ChartAndCrossLineMaskViewModel
    /// </summary>
    public class ChartAndCrossLineMaskViewModel : ViewModelBase
    {
        // ----------------------------------------------彻底解耦成独立单元	-------------------------------------------------------- 
        #region 分时
        private double _chartBoundWidth;
        /// <summary>
        /// Backing value for TrendPointerIndex. It is written only through the property, so the
        /// shared PointerIndex always follows it.
        /// </summary>
        int trendPointerIndex;
        /// <summary>
        /// Mirrors the trend cursor into PointerIndex. In trend mode KLineClearCache has set
        /// TradingKLineDatas to null, so the K-line broadcast inside the PointerIndex setter is
        /// skipped.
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
        /// <summary>
        /// 监听分时刷新
        /// </summary>
        public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> RefreshTradingTrendCommand { get; private set; }
        #endregion

        #region 分时/日K共有
        string securityName;

        public string SecurityName
        {
            get => securityName;
            set => RaiseAndSetIfChanged(ref securityName, value);
        }

        /// <summary>
        /// Flag that backs IsTrend9ZhuanUsed and is mirrored into the user config.
        /// </summary>
        private bool _isTrend9ZhuanUsed;
        /// <summary>
        /// Setting true also records the first-use flag in the user config. Setting false clears
        /// only the local value and never resets the stored flag. The constructor reads the flag
        /// back at start-up.
        /// </summary>
        public bool IsTrend9ZhuanUsed
        {
            get => _isTrend9ZhuanUsed;
            set
            {
                if (value)
                {
                    MainController.UserConfig.FirstReleaseUsed.Trend9Zhuan = true;
                }
                RaiseAndSetIfChanged(ref _isTrend9ZhuanUsed, value);
            }
        }
        private bool _isKLine9ZhuanUsed;
        /// <summary>
        /// Same pattern as IsTrend9ZhuanUsed, for the K-line first-use flag.
        /// </summary>
        public bool IsKLine9ZhuanUsed
        {
            get => _isKLine9ZhuanUsed;
            set
            {
                if (value)
                {
                    MainController.UserConfig.FirstReleaseUsed.KLine9Zhuan = true;
                }
                RaiseAndSetIfChanged(ref _isKLine9ZhuanUsed, value);
            }
        }

        /// <summary>
        /// 广播品种名称
        /// </summary>
        public ReactiveCommand<string, Unit> MarketChangedCommand { get; private set; }
        /// <summary>
        /// 停止刷新数据
        /// </summary>
        public ReactiveCommand<EventArgs, Unit> TrendStopRefreshDataCommand { get; private set; }

        public ReactiveCommand<EventArgs, Unit> TrendStartRefreshDataCommand { get; private set; }

        /// <summary>
        /// 分时图完整操作命令
        /// </summary>
        public ReactiveCommand<PersonalEventArgs, Unit> TrendChartOperationCommand { get; private set; }

        /// <summary>
        /// 分时每个点的宽度/K线每根蜡烛的宽度（含间隔）
        /// </summary>
        private Tuple<double, double> perWidth;

        private Security security;
        /// <summary>
        /// A bad security is logged and ignored, so the previous security and all derived state
        /// stay in place. The setter only updates view state and the strategy; loading data for the
        /// new security is left to the refresh commands.
        /// </summary>
        public Security Security
        {
            get => security;
            set
            {
                if (value.IsBad())
                {
                    Logger.Info(string.Format("Security is bad, last security is {0}", security?.Code), true);
                    return;
                }
                // Because && binds tighter than ||, this reads as (the market changed) or (no
                // widths yet). Zeroing Item1 makes the next mouse move recompute the trend pitch,
                // while the candle pitch in Item2 is kept.
                if (security != null && security.Market != value.Market || perWidth == null)
                {
                    perWidth = new Tuple<double, double>(0, perWidth?.Item2 ?? singleKLineWidthAndInterval);
                }
                RaiseAndSetIfChanged(ref security, value);
                RefreshSecurityName();

                // A new security invalidates the old cursor, so the crosshair is hidden and the
                // pointer reset to -1. The price precision then comes from the security profile.
                CrossLineAndFloatWindowVisible = false;
                PointerIndex = -1;
                DecimalDigit = (int)collection_profile.GetCodeDecimal(value);
                SecurityForeground = value.SecurityForeground();
                if (CrossLineMaskStrategy != null)
                {
                    CrossLineMaskStrategy.Security = value;
                }
            }
        }

        /// <summary>
        /// Colour used for the security name, recomputed here and again whenever the self-stock
        /// list changes.
        /// </summary>
        private Brush _secuirtyForeground;
        public Brush SecurityForeground
        {
            get => _secuirtyForeground;
            set => RaiseAndSetIfChanged(ref _secuirtyForeground, value);
        }
        /// <summary>
        /// 浮动窗口的字符串转换
        /// </summary>
        private FieldValueTextConver textConvert = new FieldValueTextConver();
        /// <summary>
        /// 浮动窗口的颜色
        /// </summary>
        private FieldValueColorConver colorConvert = new FieldValueColorConver();
        /// <summary>
        /// 分时/日K切换时缓存，移动时选中位置(日K最后一位索引值：KlineDatasCache.Count-FirstKlineInCache)
        /// </summary>
        int kLinePointerIndexCache;
        /// <summary>
        /// 分时/日K切换时缓存，移动时选中位置(分时最后一位索引值：TrendDatas.Count-2)
        /// </summary>
        int trendPointerIndexCache;

        /// <summary>
        /// Column index of the K-line cursor. With compressed zoom one column covers kLineStep
        /// candles.
        /// </summary>
        int dateTimePointerIndex = -1;
        /// <summary>
        /// K线的更多信息数据索引
        /// </summary>
        public int DateTimePointerIndex
        {
            get => dateTimePointerIndex;
            // Converts the column into a candle position. For example, with kLineStep 4, column 3
            // gives PointerIndex 12, the first candle of that column.
            set
            {
                dateTimePointerIndex = value;
                PointerIndex = kLineStep * value;
            }
        }
        /// <summary>
        /// -1 means no selection. The value counts visible candles, or trend points, and excludes
        /// the indicator lead-in (OffSet).
        /// </summary>
        int pointerIndex = -1;
        /// <summary>
        /// 民间分时、日线存储位置（跳5是5）
        /// </summary>
        public int PointerIndex
        {
            get => pointerIndex;
            set
            {
                // After raising, the selected candle's date is broadcast. For example, with OffSet
                // 30 and pointerIndex 5 the date comes from KLineDatas[35]. Callers must keep
                // pointerIndex + OffSet below the list count, because only the lower bound is
                // checked here.
                RaiseAndSetIfChanged(ref pointerIndex, value);
                //推送KLine选中事件给SecurityDetailUCMiniChartEvent
                if (tradingKLineDatas?.KLineDatas != null && tradingKLineDatas.KLineDatas.Count > 0 && pointerIndex >= 0)
                {
                    DateTime? dt = tradingKLineDatas.KLineDatas[pointerIndex + tradingKLineDatas.OffSet]?.TradingDateTime;
                    if (dt != null)
                    {
                        SendMessageNotMiniChart((DateTime)dt, "KLineSelectChanged");

                    }
                }

            }
        }

        /// <summary>
        /// Number of decimals for prices, taken from the security profile. It is used in the F{n}
        /// format strings of the slider texts and the float window.
        /// </summary>
        private int decimalDigit = 2;
        public int DecimalDigit
        {
            get => decimalDigit;
            set
            {
                RaiseAndSetIfChanged(ref decimalDigit, value);
            }
        }

        SecurityPageInfo pageInfo;
        /// <summary>
        /// Ignores null and equal values. Otherwise it builds a new crosshair strategy for the page
        /// and hands it the current security, because the Security setter only updates an existing
        /// strategy.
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
            get => indicators;
            set => RaiseAndSetIfChanged(ref indicators, value);
        }
        private Period period = Periods.trend;

        /// <summary>
        /// Switching period resets the cursor and clears the other mode's cache and push jobs
        /// before loading data. This keeps a stale subscription from updating the wrong chart. The
        /// draw layer then takes the new mode's bounds and its drawings are cleared.
        /// </summary>
        public Period Period
        {
            get => period;
            set
            {
                if (period != value)
                {
                    RaiseAndSetIfChanged(ref period, value);
                    // Broadcast first, so listeners see the new period before the data refresh
                    // begins.
                    SendMessageNotMiniChart(period, "PeriodChangedToken");
                    PointerIndex = -1;
                    CrossLineAndFloatWindowVisible = false;

                    if (PeriodExtension.IsTrendPeriod(period))
                    {
                        KLineClearCache();
                        // Trend pitch is zeroed so OnMouseMoveHandlerX recomputes it from the
                        // session length on the next move. The candle pitch is kept for the next
                        // return to K-line mode.
                        perWidth = new Tuple<double, double>(0, perWidth?.Item2 ?? singleKLineWidthAndInterval);
                        // The trend mask has no bottom inset, while the K-line branch below
                        // reserves 24 at the bottom.
                        CrossLineMaskMargin = new Thickness(0, 20, 0, 0);
                        CaculatePositionX(true);
                        // Not awaited; the refresh runs in the background while the property
                        // change completes.
                        RefreshTradingTrendDataHandler(security);
                    }
                    else
                    {
                        TrendClearCache();
                        CrossLineMaskMargin = new Thickness(0, 20, 0, 24);
                        CaculatePositionX(false);
                        RefreshTradingKLineDataHandler(security, period);
                    }

                    UpdateDrawLayerRect(PeriodExtension.IsKLinePeriod(period) ? KLineChartBounds : TrendChartBounds);
                    ClearDrawLayer();
                }
            }
        }

        private Rect _trendChartBounds;
        /// <summary>
        /// Stores the trend plot area and resizes the drawing layer to it. The bottom margin is
        /// taken from whichever mode is current.
        /// </summary>
        public Rect TrendChartBounds
        {
            get => _trendChartBounds;
            set
            {
                RaiseAndSetIfChanged(ref _trendChartBounds, value);
                UpdateDrawLayerRect(value);
            }
        }

        private SimpleF10Data simpleF10Data;

        public SimpleF10Data SimpleF10Data
        {
            get => simpleF10Data;
            set => RaiseAndSetIfChanged(ref simpleF10Data, value);
        }

        private MenuConfig trendMenuConfig = new MenuConfig();

        public MenuConfig TrendMenuConfig
        {
            get => trendMenuConfig;
            set => RaiseAndSetIfChanged(ref trendMenuConfig, value);
        }

        private MenuConfig kLineMenuConfig = new MenuConfig();

        public MenuConfig KLineMenuConfig
        {
            get => kLineMenuConfig;
            set => RaiseAndSetIfChanged(ref kLineMenuConfig, value);
        }

        /// <summary>
        /// Float-window values for the trend chart, refilled by the crosshair strategy on every
        /// move. TradeTrendPushed reads its date_time entry to tell whether the open window is
        /// showing the minute being pushed.
        /// </summary>
        private readonly Dictionary<QuoteField, object> trendDic = new Dictionary<QuoteField, object>();
        /// <summary>
        /// Live trend subscriptions. TrendClearCache stops and empties them before each new
        /// subscription.
        /// </summary>
        private readonly ConcurrentBag<DataPushJob> trendPushjobs = new ConcurrentBag<DataPushJob>();

        /// <summary>
        /// 0/1 guard set with Interlocked. A push that arrives while another is being applied is
        /// dropped, not queued.
        /// </summary>
        int trendUsingSource = 0;
        /// <summary>
        /// 控制数据刷新
        /// </summary>
        readonly SemaphoreSlim refreshTradingTrendDataSlim = new SemaphoreSlim(1);

        /// <summary>
        /// Set true by the start commands and false by the stop commands. The trend refresh returns
        /// early while it is false; the K-line refresh does not check it.
        /// </summary>
        bool isChartShowing;

        public TradingTrendData tradingTrendDatas;

        public TradingTrendData TradingTrendDatas
        {
            get => tradingTrendDatas;
            set
            {
                // Drawings belong to one security, so the canvas is cleared only when the security
                // differs. A refresh of the same security keeps them.
                if (value?.Security != tradingTrendDatas?.Security)
                {
                    ClearDrawLayer();
                }
                RaiseAndSetIfChanged(ref tradingTrendDatas, value);
            }
        }
        private bool isMiniChart = false;
        /// <summary>
        /// When true, SendMessageNotMiniChart sends nothing, so a mini chart does not drive the
        /// detail page.
        /// </summary>
        public bool IsMiniChart
        {
            get => isMiniChart;
            set => RaiseAndSetIfChanged(ref isMiniChart, value);
        }
        /// <summary>
        /// Session boundaries as start/end pairs in local time, for example {open1, close1, open2,
        /// close2}. IsOutTradingTime requires an even count.
        /// </summary>
        private DateTime[] tradingTrendPeriods;

        public DateTime[] TradingTrendPeriods
        {
            get => tradingTrendPeriods;
            set => RaiseAndSetIfChanged(ref tradingTrendPeriods, value);
        }
        #endregion

        #region 日k
        private ExRightConfig kLineRightConfig;
        /// <summary>
        /// K线的缩放索引 -1为缩小等级最开始的描述，大于等于0 铅笔柱体粗细下标
        /// </summary>
        int zoomIndex = ChartHelpers.DefaultZoomIndex;

        public ExRightConfig KLineRightConfig
        {
            get => kLineRightConfig;
            set
            {
                RaiseAndSetIfChanged(ref kLineRightConfig, value);
                LstRightCurrentPage = kLineRightConfig.GetrightstatusByPage(currentPage).ToList();

            }
        }

        private string currentPage = "1"; // 默认复权方式 不复权
        private List<ExRightStatus> lstRightCurrentPage = new List<ExRightStatus>();
        public List<ExRightStatus> LstRightCurrentPage
        {
            get => lstRightCurrentPage;
            set => RaiseAndSetIfChanged(ref lstRightCurrentPage, value);
        }

        /// <summary>
        /// Full fetched K-line history, oldest first. GetMoreKLineData prepends older candles,
        /// TradeKLinePushed appends new ones, and the visible window starts at firstKLineInCache.
        /// </summary>
        List<SecurityKLineData> kLineDatasCache = new List<SecurityKLineData>();
        TradingKLineData tradingKLineDatas;

        public TradingKLineData TradingKLineDatas
        {
            get => tradingKLineDatas;
            set
            {
                var oldDatas = tradingKLineDatas?.KLineDatas?.Count;
                var kdatas = value?.KLineDatas?.Count;
                if (oldDatas != kdatas)
                {
                    ClearDrawLayer();
                }
                else if (tradingKLineDatas?.KLineDatas?.Count == 0)
                {
                    ClearDrawLayer();
                }
                else
                {
                    // Reached only when both counts are equal and not zero, or both lists are
                    // null. The null-conditional chain keeps the null case from throwing.
                    var oldTradingDate = tradingKLineDatas?.KLineDatas?.Last().TradingDateTime;
                    var newtradingDate = value?.KLineDatas?.Last().TradingDateTime;
                    if (oldTradingDate != newtradingDate || tradingKLineDatas?.Security != value?.Security || tradingKLineDatas?.KLineDatas?.First() != value?.KLineDatas?.First())
                    {
                        ClearDrawLayer();
                    }
                }
                RaiseAndSetIfChanged(ref tradingKLineDatas, value);
                SendMessageNotMiniChart(tradingKLineDatas, "KLineDataChangedToken");
            }
        }
        /// <summary>
        /// Column start dates. Entry 0 is left unset and entries 1..n hold the first candle date of
        /// each column, so the length is columns + 1.
        /// </summary>
        DateTime[] tradingKLinePeriods;

        public DateTime[] TradingKLinePeriods
        {
            get => tradingKLinePeriods;
            set => RaiseAndSetIfChanged(ref tradingKLinePeriods, value);
        }

        /// <summary>
        /// Pixels reserved at the right edge when CalcCandleCount works out how many candles fit.
        /// </summary>
        const double KLINERIGHTMARGIN = 14;

        int candleCount;

        public int CandleCount
        {
            get => candleCount;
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
        /// K线指标的偏移量
        /// </summary>
        private int indicatorOffset => Indicators.GetMaxOffset(period);
        public int ZoomIndex
        {
            get => zoomIndex;
            set
            {
                // Checks the requested value, not the clamped one. For example, with 6 intervals,
                // a request of 9 stores 5.
                if (value >= ChartHelpers.StickIntervals.Length)
                {
                    zoomIndex = ChartHelpers.StickIntervals.Length - 1;
                }
                else
                {
                    zoomIndex = value;
                }

                // Keeps the trend pitch and refreshes the candle pitch for the new zoom.
                perWidth = new Tuple<double, double>(perWidth?.Item1 ?? 0, singleKLineWidthAndInterval);

                if (value >= 0)
                {
                    kLineStep = 1;
                    RaisePropertyChanged(nameof(ZoomIndex));
                }
            }
        }

        /// <summary>
        /// Candles per column. It is 1 at normal zoom and 2^-zoomIndex when compressed; for
        /// example, zoomIndex -2 gives 4.
        /// </summary>
        private int kLineStep = 1;
        /// <summary>
        /// Set when the candle count or zoom changes. It tells OnMouseMoveHandlerX to rebuild
        /// perWidth, then is cleared.
        /// </summary>
        bool isCandleCountChanged = false;
        /// <summary>
        ///  日K平移后前面缓存的条数（小于100条）
        /// </summary>
        int firstKLineInCache;

        /// <summary>
        /// (-1,-1) means no drag is pending. It is set on mouse enter with the left button down and
        /// consumed by HandleDragMove.
        /// </summary>
        public Point KLineMoveStartPoint { get; set; } = new Point(-1, -1);
        /// <summary>
        /// Replaced on every DragKLineEnd after cancelling the previous one.
        /// </summary>
        CancellationTokenSource klineDragCancellationTokenSource;

        /// <summary>
        /// 第一个蜡烛的开始位置的偏移量
        /// </summary>
        double firstCandleMargin = 0;

        public double FirstCandleMargin
        {
            get => firstCandleMargin;
            set => RaiseAndSetIfChanged(ref firstCandleMargin, value);
        }
        /// <summary>
        /// True from a left-button mouse enter until HandleDragMove runs. While it is true, mouse
        /// moves only snap the line, and zooming and push redraws are skipped.
        /// </summary>
        public bool IsDragMove { get; set; } = false;

        /// <summary>
        /// 是否日线最左侧
        /// </summary>
        bool isKLineLeftEnd = false;

        double zoomKLineWidth
        {
            get
            {
                // Compressed zoom gives a fractional width per candle. For example, zoomIndex -2
                // gives 2^-2 = 0.25 px.
                if (zoomIndex < 0)
                {
                    return Math.Pow(2, zoomIndex);
                }
                return ChartHelpers.StickWidths[ZoomIndex];
            }
        }

        double singleKLineWidth
        {
            get
            {
                // In compressed mode a drawn candle uses the narrowest table width.
                if (zoomIndex < 0)
                {
                    return ChartHelpers.StickWidths[0];
                }
                return ChartHelpers.StickWidths[ZoomIndex];
            }
        }

        /// <summary>
        /// Zero and negative zoom both use the first interval.
        /// </summary>
        double singleKLineInterval => ChartHelpers.StickIntervals[zoomIndex > 0 ? zoomIndex : 0];
        /// <summary>
        /// Pixel pitch of one candle column at normal zoom, stored in perWidth.Item2.
        /// </summary>
        double singleKLineWidthAndInterval => singleKLineWidth + singleKLineInterval;
        #endregion

        #region 分时、日k共有
        private Rect kLineChartBounds;

        public Rect KLineChartBounds
        {
            get => kLineChartBounds;
            set
            {
                // No change notification is raised. Instead the candle count is recomputed, with a
                // possible refetch that is not awaited, and the drawing layer is resized.
                kLineChartBounds = value;
                KLineChartBoundsChangedHandler(value);
                UpdateDrawLayerRect(value);
            }
        }

        /// <summary>
        /// 日K移动时刷新下面浮动框的次数，避免拖动涉及数据过长，天数较多拖动时不刷新下面两个
        /// </summary>
        public int GapCount
        {
            get => _gapCount;
            set => RaiseAndSetIfChanged(ref _gapCount, value);
        }

        private int _gapCount = 0;
        #endregion

        #region 十字星蒙版
        /// <summary>
        /// Built from PageInfo. It fills trendDic and kLineDic with the float-window fields for the
        /// selected point.
        /// </summary>
        public IPageStrategy CrossLineMaskStrategy { get; set; }
        bool crossLineAndFloatWindowVisible;
        /// <summary>
        /// 十字叉蒙版和浮动窗口是否可见
        /// </summary>
        public bool CrossLineAndFloatWindowVisible
        {
            get => crossLineAndFloatWindowVisible;
            // Only the hidden-to-visible transition restores the cached pointer for the current
            // mode and fills the float window before the change is raised. Hiding leaves
            // FloatWindowVisible untouched.
            set
            {
                if (value && crossLineAndFloatWindowVisible == false)
                {
                    FloatWindowVisible = true;
                    if (PeriodExtension.IsKLinePeriod(period))
                    {
                        DateTimePointerIndex = kLinePointerIndexCache;
                    }
                    else if (PeriodExtension.IsTrendPeriod(period))
                    {
                        PointerIndex = trendPointerIndexCache;
                    }
                    RefreshFloatWindowData(PointerIndex);
                }
                RaiseAndSetIfChanged(ref crossLineAndFloatWindowVisible, value);
            }
        }
        double horizontalLineY;
        public double HorizontalLineY
        {
            get => horizontalLineY;
            set
            {
                //用于详情页K线指标图
                RaiseAndSetIfChanged(ref horizontalLineY, Math.Round(value, 0) + ChartHelpers.OffsetY);

                //广播推送detailPageViewModel，用于CrossLine
                SendMessageNotMiniChart(horizontalLineY, "CursorYChangedToken");
            }
        }
        double verticalLineX;
        public double VerticalLineX
        {
            get => verticalLineX;
            set
            {
                // Same rounding as HorizontalLineY, without a broadcast.
                RaiseAndSetIfChanged(ref verticalLineX, Math.Round(value, 0) + ChartHelpers.OffsetX);
            }
        }
        string bottomSliderText;
        public string BottomSliderText
        {
            get => bottomSliderText;
            set => RaiseAndSetIfChanged(ref bottomSliderText, value);
        }

        string leftSliderText;

        public string LeftSliderText
        {
            get => leftSliderText;
            set => RaiseAndSetIfChanged(ref leftSliderText, value);
        }

        string rightSliderText;

        public string RightSliderText
        {
            get => rightSliderText;
            set
            {
                RaiseAndSetIfChanged(ref rightSliderText, value);
                // Only numeric text is broadcast. A percentage such as "1.23%" from the trend main
                // pane does not parse, so nothing is sent for it.
                if (double.TryParse(value, out var rightSliderNum))
                {
                    SendMessageNotMiniChart(rightSliderNum, "CrossLineRightValueChangedToken");

                }
            }
        }
        /// <summary>
        /// Last mouse point from the chart. Keyboard moves and drags rewrite its X so the next
        /// recalculation starts from where the line was moved.
        /// </summary>
        Point position;

        bool crossLineVisible;
        public bool CrossLineVisible
        {
            get => crossLineVisible;
            set
            {
                RaiseAndSetIfChanged(ref crossLineVisible, value);
                // Listeners receive true only when both this line and the whole mask are visible.
                SendMessageNotMiniChart(value && CrossLineAndFloatWindowVisible, "IsVisibleCursorChangedToken");
            }
        }

        bool floatWindowVisible;

        public bool FloatWindowVisible
        {
            get => floatWindowVisible;
            set
            {
                // Hiding the window also hides the crosshair line. Showing it does not show the
                // line.
                if (value == false)
                {
                    CrossLineVisible = false;
                }
                RaiseAndSetIfChanged(ref floatWindowVisible, value);
            }
        }

        /// <summary>
        /// Starts with the trend inset; the Period setter swaps it.
        /// </summary>
        Thickness crossLineMaskMargin = new Thickness(0, 20, 0, 0);
        public Thickness CrossLineMaskMargin
        {
            get => crossLineMaskMargin;
            set => RaiseAndSetIfChanged(ref crossLineMaskMargin, value);
        }

        private List<Tuple<uint, string, Brush>> floatWindowData;
        private ConcurrentBag<DataPushJob> kLinePushjobs = new ConcurrentBag<DataPushJob>();
        /// <summary>
        /// Float-window values for the K-line chart, refilled by the strategy on every cursor
        /// refresh.
        /// </summary>
        private readonly Dictionary<QuoteField, object> kLineDic = new Dictionary<QuoteField, object>();

        public List<Tuple<uint, string, Brush>> FloatWindowData
        {
            get => floatWindowData;
            set => RaiseAndSetIfChanged(ref floatWindowData, value);
        }
        #endregion

        #region 区间统计
        private IntervalRange _intervalRange;
        public IntervalRange IntervalRange
        {
            get => _intervalRange;
            set
            {
                RaiseAndSetIfChanged(ref _intervalRange, value);

                // Clearing first forces a change notification even when the new result equals the
                // old one, because RaiseAndSetIfChanged skips equal values.
                if (SelectedRectValid != null)
                    SelectedRectValid = null;
                SelectedRectValid = CheckInterval(value);
            }
        }

        private bool? _selectedRectValid;
        /// <summary>
        /// 选中框是否合法
        /// </summary>
        public bool? SelectedRectValid
        {
            get => _selectedRectValid;
            set => RaiseAndSetIfChanged(ref _selectedRectValid, value);
        }

        private Rect _realIntervalRect;
        public Rect RealIntervalRect
        {
            get => _realIntervalRect;
            set => RaiseAndSetIfChanged(ref _realIntervalRect, value);
        }

        private IntervalStatisticsData _intervalData;
        public IntervalStatisticsData IntervalData
        {
            get => _intervalData;
            set => RaiseAndSetIfChanged(ref _intervalData, value);
        }

        /// <summary>
        /// Area the drawing layer covers, computed by UpdateDrawLayerRect.
        /// </summary>
        private Rect _drawLayerRect;
        /// <summary>
        /// 背景画布尺寸
        /// </summary>
        public Rect DrawLayerRect
        {
            get => _drawLayerRect;
            set
            {
                RaiseAndSetIfChanged(ref _drawLayerRect, value);
                // Sends 0 when the rect is null so listeners always get a height.
                SendMessageNotMiniChart(value.IsNull() ? 0 : value.Height, "DrawAreaHeightChangedToken");


            }
        }

        private bool _isClearCanvas;
        public bool IsClearCanvas
        {
            get => _isClearCanvas;
            set => RaiseAndSetIfChanged(ref _isClearCanvas, value);
        }

        private double _maxPointX;
        public double MaxPointX
        {
            get => _maxPointX;
            // Stored rounded and shifted by OffsetX, like the crosshair lines.
            set => RaiseAndSetIfChanged(ref _maxPointX, Math.Round(value, 0) + ChartHelpers.OffsetX);
        }

        private IIntervalStatisticsStrategy intervalStatisticsStrategy;
        public IIntervalStatisticsStrategy IntervalStatisticsStrategy => intervalStatisticsStrategy;

        private double _klineMainChartBottomMargin;
        public double KlineMainChartBottomMargin
        {
            get => _klineMainChartBottomMargin;
            set
            {
                // The bottom margin is cut from the drawing layer, so each change recomputes the
                // layer from the matching bounds.
                RaiseAndSetIfChanged(ref _klineMainChartBottomMargin, value);
                UpdateDrawLayerRect(KLineChartBounds);
            }
        }

        private double _trendMainChartBottomMargin;
        public double TrendMainChartBottomMargin
        {
            get => _trendMainChartBottomMargin;
            set
            {
                RaiseAndSetIfChanged(ref _trendMainChartBottomMargin, value);
                UpdateDrawLayerRect(TrendChartBounds);
            }
        }

        private bool _kLineShowPercent = false;
        public bool KLineShowPercent
        {
            get => _kLineShowPercent;
            set => RaiseAndSetIfChanged(ref _kLineShowPercent, value);
        }
        #endregion

        #region 命令
        /// <summary>
        /// 监听日线刷新
        /// </summary>
        public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> RefreshTradingKLineCommand { get; private set; }
        /// <summary>
        /// K线图完整操作命令
        /// </summary>
        public ReactiveCommand<PersonalEventArgs, Unit> KLineChartOperationCommand { get; internal set; }

        /// <summary>
        /// 广播品种名称
        /// </summary>
        public ReactiveCommand<string, Unit> KLineMarketChangedCommand { get; private set; }
        /// <summary>
        /// 停止刷新数据
        /// </summary>
        public ReactiveCommand<EventArgs, Unit> KLineStopRefreshDataCommand { get; private set; }

        public ReactiveCommand<EventArgs, Unit> KLineStartRefreshDataCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> CalculateIntervalCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> UpdateMaxPointXCommand { get; private set; }

        public ICommand OpenGuestInvitationCommand { get; private set; }
        public ICommand OpenZhuan9UrlCommand { get; private set; }

        //点击个股F10标签跳转命令
        public ReactiveCommand<Unit, Unit> OpenSecurityTagCommand { get; private set; }

        #endregion


        #region 构造
        public IAverageStrategy AverageStrategy { get; private set; }
        /// <summary>
        /// Wires each command to its handler. The refresh commands pass NewValue as Security, which
        /// is null for other types, and the handlers then return early. The start commands mark the
        /// chart as showing before refreshing.
        /// </summary>
        public ChartAndCrossLineMaskViewModel()
        {
            MarketChangedCommand = ReactiveCommand.Create<string>(MarketChangedHandler);
            TrendStopRefreshDataCommand = ReactiveCommand.Create<EventArgs>(TrendStopRefreshDataHandler);
            RefreshTradingTrendCommand = ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>(args =>
            {
                RefreshTradingTrendDataHandler(args.NewValue as Security);
            });
            TrendStartRefreshDataCommand = ReactiveCommand.Create<EventArgs>(args =>
            {
                isChartShowing = true;
                RefreshSecurityName();
                RefreshTradingTrendDataHandler(security);
            });
            TrendChartOperationCommand = ReactiveCommand.Create<PersonalEventArgs>(HandleTrendChartOperation);
            RefreshTradingKLineCommand = ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>((args) =>
            {
                RefreshTradingKLineDataHandler(args.NewValue as Security, period);
            });
            KLineChartOperationCommand = ReactiveCommand.Create<PersonalEventArgs>((args) =>
            {
                HandleKLineOperation(args);
            });
            KLineStopRefreshDataCommand = ReactiveCommand.Create<EventArgs>(KLineStopRefreshDataHandler);
            KLineStartRefreshDataCommand = ReactiveCommand.Create<EventArgs>(args =>
            {
                isChartShowing = true;
                RefreshSecurityName();
                RefreshTradingKLineDataHandler(security, period);
            });
            CalculateIntervalCommand = ReactiveCommand.Create(CalculateInterval);
            UpdateMaxPointXCommand = ReactiveCommand.Create(UpdatePointX);

            // Sends an action event, then shows the invitation dialog modally over the desktop
            // main window, with a mask on systems other than Windows.
            OpenGuestInvitationCommand = ReactiveCommand.Create(() =>
            {
                PrivotecCbas.Current.SendShow(new string[] { "游客", "邀请函" });
                var view = new GuestInvitationView();
                view.SetMask(ApplicationHelpers.GetOSType() != OSType.Windows);
                view.ShowDialog(((Avalonia.Application.Current.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime)!).MainWindow);
            });

            // Guests trigger an extra action event, and the page is opened in the embedded browser
            // for every user.
            OpenZhuan9UrlCommand = ReactiveCommand.Create((string name) =>
            {
                if (DataCenter.Current.UserToken.IsGuest)
                {
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "游客", name, "tips", "功能介绍" });
                }

                CefNet.Avalonia.PrivotecCef.BrowserCommand.OpenUrlInCef("https://community.example/post/nine-turn.shtml", true);
            });

            OpenSecurityTagCommand = ReactiveCommand.Create(OnOpenSecurityTagHandle);

            // Recomputes the name colour when the self-stock list changes.
            MainController.Instance.SelfStock.SelfStockChanged += SelfStock_SelfStockChanged;

            // Reloads the stored first-use flags. Setting them true writes true back, which leaves
            // the config unchanged.
            IsTrend9ZhuanUsed = MainController.UserConfig.FirstReleaseUsed.Trend9Zhuan;
            IsKLine9ZhuanUsed = MainController.UserConfig.FirstReleaseUsed.KLine9Zhuan;
        }
        #endregion

        #region 工具
        /// <summary>
        /// Returns true when the time lies in no [start, end] pair, both ends inclusive. For
        /// example, with {9:30, 11:30, 13:00, 15:00} on the same day, 12:00 is outside. Full
        /// DateTime values are compared, so the date counts too. It throws on null or an odd count.
        /// </summary>
        internal bool IsOutTradingTime(DateTime time)
        {
            var periods = tradingTrendPeriods;
            if (periods == null
                || periods.Length % 2 != 0)
            {
                throw new PrivotecException("TrendtadingPeriods is bad");
            }
            bool isfind = false;
            for (int i = 0; i < periods.Length; i += 2)
            {
                if (time >= periods[i] && time <= periods[i + 1])
                {
                    isfind = true;
                    break;
                }
            }
            return !isfind;
        }


        /// <summary>
        /// For auction-capable securities with at least two sessions, a time of day before the
        /// first boundary is mapped to that boundary. For example, a 9:20 tick with a 9:30 open
        /// sets startTime to 9:30 and returns true. Every other case returns false and leaves
        /// startTime alone.
        /// </summary>
        internal bool FilterTrendData(DateTime time, Security sec, ref DateTime startTime)
        {
            var periods = tradingTrendPeriods;
            if (periods == null || !sec.IsAuctionSupported())
            {
                return false;
            }
            if (periods.Length >= 4)
            {
                try
                {
                    DateTime dt1 = periods.FirstOrDefault();
                    //detach time
                    if (time.TimeOfDay.Ticks < dt1.TimeOfDay.Ticks)
                    {
                        startTime = dt1;
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.GetMessageAndStackTrace(), true);
                }
            }
            return false;
        }

        /// <summary>
        /// Callers do not await this, so the name may arrive after the data refresh has started.
        /// </summary>
        public async Task RefreshSecurityName()
        {
            if (Security != null)
            {
                SecurityName = await FetchHelper.RefreshSecurityName(security);
            }
        }

        public void SetKLineSiteByDate(DateTime dateTime)
        {
            // Index is 1-based and counts the indicator lead-in, since SetTradingKLineDatas stores
            // i after incrementing. Subtracting OffSet and 1 gives the visible position. For
            // example, OffSet 20 and Index 26 give 5. A date not on screen gives null and nothing
            // happens.
            var index = tradingKLineDatas?.KLineDatas?.FirstOrDefault(t => t.TradingDateTime == dateTime)?.Index - tradingKLineDatas?.OffSet - 1;
            if (index != null && index >= 0)
            {
                // Visibility is set before the pointer because showing the mask overwrites
                // DateTimePointerIndex with the cached value.
                FloatWindowVisible = true;
                CrossLineVisible = true;
                CrossLineAndFloatWindowVisible = true;
                // Splits the position into a column and a remainder. For example, with kLineStep 4
                // and position 10, the column is 2 (PointerIndex 8), and 2 is then added to the
                // field directly, without the setter's broadcast.
                DateTimePointerIndex = index.Value / kLineStep;
                pointerIndex += index.Value % kLineStep;
                // Centre of the column's candle: left margins + FirstCandleMargin + (column + 1) *
                // pitch - (width - 1) / 2. For example, with zero margins, column 2, pitch 8 and
                // width 6, this is 24 - 2.5 = 21.5.
                VerticalLineX = ChartHelpers.DefaultKLineMargin + FirstCandleMargin + ChartHelpers.DefaultOxyPlotMargin + (DateTimePointerIndex + 1) * perWidth.Item2 - (singleKLineWidth - 1) / 2;
                RefreshFloatWindowData(pointerIndex);
            }
        }


        /// <summary>
        /// Moves the K-line cursor by step with the keyboard. At either edge it shifts the window
        /// by one candle instead, so the cursor stays at the edge over a new candle. It does
        /// nothing in trend mode or when the crosshair is hidden.
        /// </summary>
        public async Task CrossLineHorizontalMove(int step)
        {
            if (Period == Periods.trend || PointerIndex < 0 || !CrossLineAndFloatWindowVisible || !CrossLineVisible)
            {
                return;
            }
            if (PointerIndex == 0 && step < 0)
            {
                // Nothing older to show: the oldest candle is already first and the history is
                // complete.
                if (isKLineLeftEnd && firstKLineInCache == 0)
                {
                    return;
                }
                await GetMoreKLineData(100);
                // GetMoreKLineData has already increased firstKLineInCache by the prepended count,
                // so this shifts the window one candle earlier.
                var offset = firstKLineInCache - 1;
                SetTradingKLineDatas(offset, candleCount);
            }
            else if (PointerIndex >= tradingKLineDatas.KLineDatas.Count - tradingKLineDatas.OffSet - 1 && step > 0)
            {
                // The window already ends at the newest candle.
                if (firstKLineInCache + candleCount >= kLineDatasCache.Count)
                {
                    return;
                }
                var offset = firstKLineInCache + 1;
                SetTradingKLineDatas(offset, candleCount);
            }
            else
            {
                PointerIndex += step;
                // Advances the column when the pointer crosses a column start. For example, with
                // kLineStep 2, moving from 3 to 4 gives 4 % 2 == 0, so the column goes up by one.
                if (pointerIndex % kLineStep == 0 && step > 0)
                {
                    dateTimePointerIndex++;
                }
                else if (pointerIndex % kLineStep == kLineStep - 1 && step < 0)
                {
                    dateTimePointerIndex += -1;
                }
                var newVerticalLineX = ChartHelpers.DefaultKLineMargin + FirstCandleMargin + ChartHelpers.DefaultOxyPlotMargin + (dateTimePointerIndex + 1) * perWidth.Item2 - (singleKLineWidth - 1) / 2;
                position = new Point(newVerticalLineX, position.Y);
                VerticalLineX = newVerticalLineX;
            }
            RefreshFloatWindowData(pointerIndex);
        }

        #endregion

        #region 区间统计 外部方法

        /// <summary>
        /// Point or candle indices of the snapped selection, set by CheckInterval and used by
        /// CalculateInterval.
        /// </summary>
        private int _intervalStart;
        private int _intervalEnd;


        /// <summary>
        /// Snapped selection in pixels. It is null, or zero-width for K-lines, when the selection
        /// missed the data.
        /// </summary>
        private IntervalRange _finalRange;
        #endregion

        #region 回调

        /// <summary>
        /// Hands the vertical calculation to RefreshWithoutLagging.ExecuteLatest with 16 instead of
        /// calculating inline.
        /// </summary>
        public void OnMouseMoveHandlerY(ChartYAxisCalcInfo chartYAxisCalcInfo)
        {
            RefreshWithoutLagging.ExecuteLatest<ChartYAxisCalcInfo>(CaculatePositionY, chartYAxisCalcInfo, 16);
        }

        /// <summary>
        /// Maps the mouse y linearly onto the pane's value range and formats it per pane. For
        /// example, height 220 and margin 10 give a plot height of 200; with range 10..20 and mouse
        /// y 60, yPosition is 50 and the value is 20 - 10 * 50 / 200 = 17.5. Unknown pane names
        /// leave both texts unchanged.
        /// </summary>
        private void CaculatePositionY(ChartYAxisCalcInfo chartYAxisCalcInfo)
        {
            try
            {
                var yPosition = chartYAxisCalcInfo.MousePostionY - ChartHelpers.DefaultOxyPlotMargin;
                double chartRealHeight = chartYAxisCalcInfo.ActualHeight - ChartHelpers.DefaultOxyPlotMargin * 2;
                double min = chartYAxisCalcInfo.RangeMin;
                double max = chartYAxisCalcInfo.RangeMax;
                double offset = max - min;
                var mousePostionValue = max - offset * yPosition / chartRealHeight;

                switch (chartYAxisCalcInfo.PlotName)
                {
                    case "TrendMain":
                        {
                            if (TradingTrendDatas != null && !double.IsNaN(TradingTrendDatas.PrevClose))
                            {
                                var tradingPrevClose = TradingTrendDatas.PrevClose;
                                // For example, 17.5 against a previous close of 17 gives a right
                                // text of (0.5 / 17 * 100) = "2.94%".
                                LeftSliderText = GainValue(mousePostionValue, min, max).ToString($"F{decimalDigit}");
                                RightSliderText = ((GainValue(mousePostionValue, min, max) - tradingPrevClose) / tradingPrevClose * 100).ToString("F2") + "%";
                            }
                            else
                            {
                                LeftSliderText = string.Empty;
                                RightSliderText = string.Empty;
                            }
                        }
                        break;
                    case "TrendVolume":
                        {
                            LeftSliderText = QuoteFieldConvers.GetVolumeValueText(GainValue(mousePostionValue, min, max), 2);
                            RightSliderText = LeftSliderText;

                        }
                        break;
                    case "TrendMACD":
                        {
                            LeftSliderText = GainValue(mousePostionValue, min, max).ToString($"F3");
                            RightSliderText = LeftSliderText;
                        }
                        break;
                    case "TrendBOLL":
                        {
                            LeftSliderText = GainValue(mousePostionValue, min, max).ToString($"F3");
                            RightSliderText = LeftSliderText;
                        }
                        break;
                    case "TrendKDJ":
                        {
                            LeftSliderText = GainValue(mousePostionValue, min, max).ToString($"F3");
                            RightSliderText = LeftSliderText;
                        }
                        break;
                    case "CandleMain":
                        {
                            LeftSliderText = GainValue(mousePostionValue, min, max).ToString($"F{decimalDigit}");
                            RightSliderText = LeftSliderText;
                        }
                        break;

                    case "CandleVolume":
                        {
                            LeftSliderText = QuoteFieldConvers.GetVolumeValueText(GainValue(mousePostionValue, min, max), 2);
                            RightSliderText = LeftSliderText;
                        }
                        break;
                    case "CandleKDJ":
                        LeftSliderText = GainValue(mousePostionValue, min, max).ToString($"F3");
                        RightSliderText = LeftSliderText;
                        break;
                    case "CandleMACD":
                        LeftSliderText = GainValue(mousePostionValue, min, max).ToString($"F3");
                        RightSliderText = LeftSliderText;

                        break;
                    default: break;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.GetMessageAndStackTrace(), true);
            }
        }
        public void OnMouseMoveHandlerX(ChartXAxisCalcInfo chartXAxisCalcInfo, bool isTrend)
        {
            try
            {
                // Stores the point for CaculatePositionX and later keyboard or drag moves. (0,0)
                // is treated as no position and ignored.
                this.position = chartXAxisCalcInfo.Position;
                if (position.X == 0 && position.Y == 0)
                {
                    return;
                }
                HorizontalLineY = position.Y - CrossLineMaskMargin.Top;
                // The line is shown only inside the plot area: between the top margin and 20 above
                // the bottom inset, and inside the left and right margins.
                CrossLineVisible = (position.Y >= ChartHelpers.DefaultOxyPlotMargin + CrossLineMaskMargin.Top && position.Y <= chartXAxisCalcInfo.Height - CrossLineMaskMargin.Bottom - 20) && position.X >= ChartHelpers.DefaultKLineMargin + ChartHelpers.DefaultOxyPlotMargin && position.X <= chartXAxisCalcInfo.Width - ChartHelpers.DefaultKLineMargin - ChartHelpers.DefaultOxyPlotMargin;
                if (perWidth == null || isCandleCountChanged || _chartBoundWidth != chartXAxisCalcInfo.Width || (perWidth.Item1 == 0 && PeriodExtension.IsTrendPeriod(period)))
                {
                    // Trend pitch is the usable width divided by the session minutes. For example,
                    // width 500 with 10 px of margins per side over 240 minutes gives 480 / 240 =
                    // 2 px per point. It stays 0 while there is no trend data.
                    perWidth = new Tuple<double, double>(TradingTrendDatas == null ? 0 : (chartXAxisCalcInfo.Width - (ChartHelpers.DefaultKLineMargin + ChartHelpers.DefaultOxyPlotMargin) * 2) / TradingTrendPeriods.TotalMinutes(), singleKLineWidthAndInterval);
                    isCandleCountChanged = false;
                    _chartBoundWidth = chartXAxisCalcInfo.Width;
                }

                if (!IsDragMove)
                {
                    CaculatePositionX(isTrend);
                }
                else
                {
                    if (PeriodExtension.IsKLinePeriod(Period) && TradingKLinePeriods != null && TradingKLinePeriods.Length != 0)
                    {
                        // During a drag the line only snaps to the nearest column. The column is
                        // round((x - left - FirstCandleMargin) / pitch), clamped to 1..Length-1,
                        // minus 1. The pointer and float window are left as they are.
                        var dragPointerIndex = Math.Max(Math.Min(TradingKLinePeriods.Length - 1, (int)Math.Round((Math.Min(position.X, GetKLineMaxOffset()) - (ChartHelpers.DefaultKLineMargin + ChartHelpers.DefaultOxyPlotMargin + FirstCandleMargin)) / perWidth.Item2)), 1) - 1;
                        VerticalLineX = ChartHelpers.DefaultKLineMargin + FirstCandleMargin + ChartHelpers.DefaultOxyPlotMargin + (dragPointerIndex + 1) * perWidth.Item2 - (singleKLineWidth - 1) / 2;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.GetMessageAndStackTrace(), true);
            }
        }

        /// <summary>
        /// Clamps value into [min, max] so the slider never shows values outside the axis.
        /// </summary>
        double GainValue(double value, double min, double max)
        {
            return Math.Min(Math.Max(min, value), max);
        }

        /// <summary>
        /// 根据鼠标位置计算十字线竖线位置及选中索引
        /// </summary>
        private void CaculatePositionX(bool IsSecurityTrendChart)
        {
            // Trend index is round((x - left) / pitch), with x capped at the last point and the
            // result clamped to existing points. For example, pitch 2 and x - left = 7 gives
            // Math.Round(3.5) = 4, because midpoints round to even.
            if (IsSecurityTrendChart && TradingTrendPeriods != null && TradingTrendDatas != null && TradingTrendDatas.PointDatas.Count > 0)
            {
                var maxX = ChartHelpers.DefaultKLineMargin + ChartHelpers.DefaultOxyPlotMargin + (TradingTrendDatas.PointDatas.Count - 1) * perWidth.Item1;
                var trendIndex = Math.Max(Math.Min(TradingTrendDatas.PointDatas.Count - 1, (int)Math.Round((Math.Min(position.X, maxX) - (ChartHelpers.DefaultKLineMargin + ChartHelpers.DefaultOxyPlotMargin)) / perWidth.Item1)), 0);
                // The cache is always updated so the pointer can be restored when the mask
                // reappears.
                trendPointerIndexCache = trendIndex;
                VerticalLineX = ChartHelpers.DefaultKLineMargin + ChartHelpers.DefaultOxyPlotMargin + trendIndex * perWidth.Item1;
                if (CrossLineAndFloatWindowVisible)
                {
                    if (CrossLineVisible)
                    {
                        TrendPointerIndex = trendIndex;
                    }
                    else
                    {
                        TrendPointerIndex = -1;
                    }
                }
                // The float window follows the mouse even while the pointer itself is -1.
                RefreshWithoutLagging.ExecuteLatest<int>(RefreshFloatWindowData, trendIndex, 16);
                return;
            }
            if (!IsSecurityTrendChart && TradingKLinePeriods != null && TradingKLineDatas.KLineDatas.Count - TradingKLineDatas.OffSet > 0)
            {
                var realCount = TradingKLineDatas.KLineDatas.Count - TradingKLineDatas.OffSet;
                // The column count is ceil(realCount / kLineStep). For example, 10 candles with
                // kLineStep 4 give 3 columns, so the result is clamped to 1..3 and then reduced to
                // 0..2.
                kLinePointerIndexCache = Math.Max(Math.Min(realCount / kLineStep + (realCount % kLineStep != 0 ? 1 : 0), (int)Math.Round((Math.Min(position.X, GetKLineMaxOffset()) - (ChartHelpers.DefaultKLineMargin + ChartHelpers.DefaultOxyPlotMargin + FirstCandleMargin)) / perWidth.Item2)), 1) - 1;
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
                RefreshWithoutLagging.ExecuteLatest<int>(RefreshFloatWindowData, pointerIndex, 16);
            }
        }

        /// <summary>
        /// 刷新浮动窗口数据
        /// </summary>
        private void RefreshFloatWindowData(int localPointerIndex)
        {
            if (localPointerIndex < 0)
            {
                return;
            }
            if (PeriodExtension.IsTrendPeriod(period))
            {
                if (TradingTrendDatas == null || !TradingTrendDatas.PointDatas.Any())
                {
                    return;
                }
                DateTime lastTime = DateTime.MinValue;
                DateTime currentTime = DateTime.MinValue;
                // PointDatas is keyed by time, so both the selected point and its predecessor are
                // found by scanning for their Index values.
                foreach (var item in TradingTrendDatas.PointDatas)
                {
                    if (item.Value.Index == localPointerIndex - 1)
                    {
                        lastTime = item.Key;
                    }
                    if (item.Value.Index == localPointerIndex)
                    {
                        currentTime = item.Key;
                    }
                }
                BottomSliderText = TradingTrendDatas.PointDatas[currentTime].TradingTime.ToString("HH:mm");
                CrossLineMaskStrategy?.CalTrendFloatWindowItemsOnMove(trendDic, TradingTrendDatas, currentTime, lastTime, decimalDigit, localPointerIndex, security.Market.IsOneOfHongkong());
                FloatWindowData = ToTuples(trendDic);
                return;
            }
            if (TradingKLineDatas == null || TradingKLineDatas.KLineDatas.Count <= localPointerIndex + TradingKLineDatas.OffSet)
            {
                return;
            }
            // Indexed by the numeric DayOfWeek value.
            var weekNames = new string[] { "", EnumDayOfWeek.一.ToString(), EnumDayOfWeek.二.ToString(), EnumDayOfWeek.三.ToString(), EnumDayOfWeek.四.ToString(), EnumDayOfWeek.五.ToString(), EnumDayOfWeek.六.ToString(), EnumDayOfWeek.日.ToString() };
            var minuteFormat = "MM/dd HH:mm";
            // Intraday periods label with month, day and time; longer periods label with date and
            // weekday.
            bool isInDay = !period.IsOverDay;
            var tradingDateTime = TradingKLineDatas.KLineDatas[localPointerIndex + TradingKLineDatas.OffSet].TradingDateTime;
            BottomSliderText = isInDay ? tradingDateTime.ToString(minuteFormat) : tradingDateTime.ToString("yyyyMMdd") + " 星期" + weekNames[(int)tradingDateTime.DayOfWeek];
            var kLineData = TradingKLineDatas.KLineDatas[localPointerIndex + TradingKLineDatas.OffSet];
            var floatWindowTime = isInDay ? tradingDateTime.ToString(minuteFormat) : tradingDateTime.ToString("yyyyMMdd") + "/" + weekNames[(int)tradingDateTime.DayOfWeek];
            // The current y-value text is passed along so the strategy can show it.
            CrossLineMaskStrategy?.CalKLineFloatWindowItemsOnMove(kLineDic, kLineData, LeftSliderText, floatWindowTime, security.Market.IsOneOfHongkong());
            FloatWindowData = ToTuples(kLineDic);
        }

        /// <summary>
        /// 浮动窗口数据转换为显示项
        /// </summary>
        private List<Tuple<uint, string, Brush>> ToTuples(Dictionary<QuoteField, object> keyValuePairs)
        {
            var result = new List<Tuple<uint, string, Brush>>();
            foreach (var pair in keyValuePairs)
            {
                if (pair.Key.Equals(QuoteFields.prev_close))
                {
                    continue;
                }
                var watchData = new SecurityWatchData()
                {
                    FieldInfo = pair.Key,
                    FieldValue = pair.Value,
                    Security = security,
                    DecimalDigit = decimalDigit,
                    PrevClose = (double)keyValuePairs[QuoteFields.prev_close]
                };
                if (QuoteFields.rise_percentage.Equals(pair.Key))
                {
                    watchData.TextFormat = FieldValueFormat.Percent.ToString();
                }
                result.Add(new Tuple<uint, string, Brush>(pair.Key.FieldID, textConvert.Convert(watchData, typeof(string), null, null).ToString(), colorConvert.Convert(watchData, typeof(Brush), null, null) as Brush));
            }
            return result;
        }

        /// <summary>
        /// Routes trend chart events. Bounds resize the layer, the wheel switches securities or
        /// zooms, mouse moves update the crosshair, and mouse enter shows the mask.
        /// </summary>
        void HandleTrendChartOperation(PersonalEventArgs args)
        {
            switch (args.TypeOption)
            {
                case EventTypeOption.ChartBoundsChanged:
                    if (args.Args is Rect rtAction)
                    {
                        TrendChartBounds = rtAction;
                    }
                    break;
                case EventTypeOption.PointerWheelChanged:
                    if (args.Args is PointerWheelEventArgs pointerWheelEventArgs)
                    {
                        HandlerPointerWheel(pointerWheelEventArgs);
                    }
                    break;
                case EventTypeOption.ChartXValueChanged:
                    if (args.Args is ChartXAxisCalcInfo chartXInfo)
                    {
                        OnMouseMoveHandlerX(chartXInfo, true);
                    }
                    break;
                case EventTypeOption.ChartYValueChanged:
                    if (args.Args is ChartYAxisCalcInfo chartYInfo)
                    {
                        OnMouseMoveHandlerY(chartYInfo);
                    }
                    break;
                case EventTypeOption.ChartMouseEnter:
                    CrossLineAndFloatWindowVisible = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Stops pushes and marks the chart hidden so later refreshes return early until a start
        /// command.
        /// </summary>
        void TrendStopRefreshDataHandler(EventArgs args)
        {
            isChartShowing = false;
            TrendClearCache();
        }

        void TrendClearCache()
        {
            trendPushjobs?.Stop();
            trendPushjobs?.Clear();
        }

        /// <summary>
        /// Runs on the thread pool. Preconditions are checked before taking the semaphore, so
        /// rejected calls never wait. Stale results are discarded if the security changed during
        /// the fetch.
        /// </summary>
        public async Task RefreshTradingTrendDataHandler(Security security)
        {
            await Task.Run(async () =>
            {
                Logger.Info("Start RefreshTradingTrendDataHandler", true);
                // Ensures Release runs only when WaitAsync completed, so an early return cannot
                // over-release the semaphore.
                bool isEntered = false;
                try
                {
                    if (security == null || security.IsBadSecurity() || Period.IsKLinePeriod() || !isChartShowing)
                    {
                        return;
                    }

                    await refreshTradingTrendDataSlim.WaitAsync();
                    isEntered = true;
                    TrendClearCache();

                    // Session times are cached per security. When none exist, today's time info is
                    // requested, saved and read again.
                    var periods = TimeZoneMarketInfoService.Instance.GetSession(security);
                    if (periods.Length == 0)
                    {
                        var json = ((await DataCenter.Current.RequestTodayTimeInfoV2(security)).AsString());
                        TimeZoneMarketInfoService.Instance.SaveData(security, json);
                        periods = TimeZoneMarketInfoService.Instance.GetSession(security);
                    }
                    var convert = FetchHelper.GetTimeConvertArg(security);
                    // With no session even after the request, an empty data object is published so
                    // the chart clears.
                    if (periods.Length == 0)
                    {
                        TradingTrendDatas = new TradingTrendData();
                        Logger.Error("RefreshTradingTrendData 时间轴数据空", true);
                        return;
                    }
                    var tmp = new DateTime[periods.Length];
                    for (int i = 0; i < periods.Length; i++)
                    {
                        convert.Time = periods[i];
                        // Each session boundary is converted with the security's time-conversion
                        // settings into a DateTime.
                        tmp[i] = PrivotecHelper.TimeToOtherDateTime(convert);
                    }

                    TradingTrendPeriods = tmp;

                    AverageStrategy = StrategyFactory.CreateAverageStrategy(security);
                    var res = await FetchHelper.FetchTradingTrendData(security, AverageStrategy);
                    // Compares the security at request time with the current one. The security may
                    // have changed while awaiting, and the old data must not be shown.
                    if (!this.security.Equals(security))
                    {
                        return;
                    }

                    TradingTrendDatas = res;
                    if (!res.IsBad)
                    {
                        // Live pushes are subscribed only for valid data and feed
                        // TradeTrendPushed.
                        var job = DataCenter.Current.SubscribeTrendV2(string.Empty, security, AverageStrategy.Fields);
                        job.Pushed += TradeTrendPushed;
                        trendPushjobs.Add(job);
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e.GetMessageAndStackTrace(), true);
                }
                finally
                {
                    if (isEntered)
                    {
                        refreshTradingTrendDataSlim.Release();
                    }
                }
                Logger.Info("End RefreshTradingTrendDataHandler", true);
            });
        }


        /// <summary>
        /// Merges pushed ticks into the minute points of the trend chart. Each tick is mapped to a
        /// minute key; an existing point is updated in place, and otherwise a new point is
        /// appended. Volume and amount are pushed as running totals, so per-minute values are
        /// differences from the previous point. After the loop a property change is scheduled.
        /// </summary>
        private void TradeTrendPushed(DataPushJob pushJob, Privotec.Core.Protocols.DataResponse data_response)
        {
            // A push that arrives while the previous one is still applied is dropped.
            if (Interlocked.Exchange(ref trendUsingSource, 1) != 0)
            {
                return;
            }
            try
            {
                var trendReply = new TrendReplyData(data_response as Privotec.Core.Protocols.DataResponseV2);
                //只读取当前代码的推送
                if (trendReply.data_ex.Values.Any(it =>
                {
                    return new Security(it.value.ValueAsString()) != security;
                }))
                {
                    Logger.Error(string.Format("{0}推送错误 {1}->{2}", nameof(TradeTrendPushed), trendReply.data_ex.FirstOrDefault().Value, security), true);
                    return;
                }
                // New points continue numbering from the current count, so Index matches insertion
                // order.
                int index = TradingTrendDatas.PointDatas.Count;
                foreach (var item in trendReply.data)
                {
                    // Returns from the whole method, skipping the change notification; the finally
                    // block still clears the guard.
                    if (TradingTrendPeriods == null || TradingTrendPeriods.Count() < 4)
                    {
                        return;
                    }

                    DateTime dateTime = DataCenter.Current.ServerTimeV2;

                    if (!FilterTrendData(item.date_time, security, ref dateTime))
                    {
                        if (TimeZoneMarketInfoService.Instance.IsNewTime(security))
                        {
                            // Rounds up to the end of the minute. For example, 10:03:20 becomes
                            // 10:04:19.999 and then 10:04:00. It is capped at the time of day of
                            // the last boundary.
                            dateTime = item.date_time.AddMinutes(1).AddMilliseconds(-1);
                            dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, 0);
                            var td_last = TradingTrendPeriods.LastOrDefault();
                            if (dateTime.TimeOfDay.Ticks > td_last.TimeOfDay.Ticks)
                            {
                                dateTime = td_last;
                            }
                        }
                        else
                        {
                            // Other markets truncate to the minute. For example, 10:03:20 becomes
                            // 10:03:00.
                            dateTime = item.date_time.AddSeconds(-item.date_time.Second);
                        }
                    }
                    if (IsOutTradingTime(dateTime) && index!=0)
                    {
                        // Ticks outside all sessions are merged into the newest existing point,
                        // unless no points exist yet.
                        dateTime = TradingTrendDatas.PointDatas.LastOrDefault().Key;
                    }
                    if (item.field_values[QuoteFields.latest].ValueAsDouble().Equals(double.MinValue) == false)
                    {
                        double price_pre = 0;
                        double transaction_volume = 0;
                        double transaction_amount = 0;
                        DateTime last_key = DateTime.MinValue;

                        // last_key becomes the latest existing minute before this one, whose
                        // totals are the baseline.
                        foreach (var dt in TradingTrendDatas.PointDatas.Keys)
                        {
                            if (dt < dateTime && dt > last_key)
                            {
                                last_key = dt;
                            }
                        }
                        if (TradingTrendDatas.PointDatas.ContainsKey(dateTime))
                        {
                            // The first point has no predecessor: the baseline is 0 and its own
                            // price is used as the previous price.
                            if (TradingTrendDatas.PointDatas[dateTime].Index == 0)
                            {
                                price_pre = double.NaN;
                                transaction_volume = 0;
                                transaction_amount = 0;
                            }
                            else
                            {
                                price_pre = TradingTrendDatas.PointDatas[last_key].TradingLatest;
                                transaction_volume = TradingTrendDatas.PointDatas[last_key].TradingSumVolume;
                                transaction_amount = TradingTrendDatas.PointDatas[last_key].TradingSumAmount;
                            }
                            var thisRecord_transaction_volume = item.field_values[QuoteFields.transaction_volume].ValueAsDouble();
                            var thisRecord_transaction_amount = item.field_values[QuoteFields.transaction_amount].ValueAsDouble();

                            // Running totals never decrease. A wrong or smaller pushed total keeps
                            // the stored one.
                            thisRecord_transaction_volume = thisRecord_transaction_volume.IsWrong() || TradingTrendDatas.PointDatas[dateTime].TradingSumVolume > thisRecord_transaction_volume ? TradingTrendDatas.PointDatas[dateTime].TradingSumVolume : thisRecord_transaction_volume;
                            thisRecord_transaction_amount = thisRecord_transaction_amount.IsWrong() || TradingTrendDatas.PointDatas[dateTime].TradingSumAmount > thisRecord_transaction_amount ? TradingTrendDatas.PointDatas[dateTime].TradingSumAmount : thisRecord_transaction_amount;

                            TradingTrendDatas.PointDatas[dateTime].TradingLatest = item.field_values[QuoteFields.latest].ValueAsDouble();
                            TradingTrendDatas.PointDatas[dateTime].TradingPreLatest = double.IsNaN(price_pre) ? item.field_values[QuoteFields.latest].ValueAsDouble() : price_pre;
                            // For example, totals of 12,000 against a baseline of 10,000 with 100
                            // shares per unit give a volume of 20.
                            TradingTrendDatas.PointDatas[dateTime].TradingVolume = (thisRecord_transaction_volume - transaction_volume) / Security.Market.Info.ShareCountPerUnit;
                            TradingTrendDatas.PointDatas[dateTime].TradingSumVolume = thisRecord_transaction_volume;
                            TradingTrendDatas.PointDatas[dateTime].TradingAmount = thisRecord_transaction_amount - transaction_amount;
                            TradingTrendDatas.PointDatas[dateTime].TradingSumAmount = thisRecord_transaction_amount;
                            double avg_val = AverageStrategy?.CalculatePushAverage(item.field_values) ?? double.NaN;
                            if (AverageStrategy?.LineType == LineType.Lead)
                            {
                                TradingTrendDatas.PointDatas[dateTime].TradingHlz = item.field_values[QuoteFields.rise_trend].ValueAsDouble();
                            }
                            TradingTrendDatas.PointDatas[dateTime].TradingAverage = avg_val;

                            // Without an average line only the price sets the range; otherwise
                            // both price and average do.
                            var minPrice = AverageStrategy?.LineType == LineType.None ? TradingTrendDatas.PointDatas[dateTime].TradingLatest : Math.Min(tradingTrendDatas.PointDatas[dateTime].TradingAverage, tradingTrendDatas.PointDatas[dateTime].TradingLatest);
                            var maxPrice = AverageStrategy?.LineType == LineType.None ? TradingTrendDatas.PointDatas[dateTime].TradingLatest : Math.Max(TradingTrendDatas.PointDatas[dateTime].TradingAverage, TradingTrendDatas.PointDatas[dateTime].TradingLatest);
                            // The first minute of the session always resets the range so
                            // yesterday's extremes do not carry over. NaN values are ignored.
                            if (TradingTrendDatas.MaxPrice < maxPrice || dateTime == TradingTrendPeriods[0])
                            {
                                if (!double.IsNaN(maxPrice))
                                    TradingTrendDatas.MaxPrice = maxPrice;
                            }

                            if (TradingTrendDatas.MinPrice > minPrice || dateTime == TradingTrendPeriods[0])
                            {
                                if (!double.IsNaN(minPrice))
                                    TradingTrendDatas.MinPrice = minPrice;
                            }

                            if (TradingTrendDatas.MaxVolume < TradingTrendDatas.PointDatas[dateTime].TradingVolume)
                            {
                                TradingTrendDatas.MaxVolume = TradingTrendDatas.PointDatas[dateTime].TradingVolume;
                            }
                            // The float window is refreshed only while it shows this exact minute.
                            if (trendDic.TryGetValue(QuoteFields.date_time, out var time_value) == false || time_value.Equals(dateTime.ToString("HH:mm")) == false)
                            {
                                continue;
                            }
                            CrossLineMaskStrategy.CalTrendFloatWindowItemsOnPush(trendDic, TradingTrendDatas, dateTime, last_key, decimalDigit, Security.Market.IsOneOfHongkong());
                            FloatWindowData = ToTuples(trendDic);
                            continue;
                        }
                        else
                        {
                            if (TradingTrendDatas.PointDatas.ContainsKey(last_key))
                            {
                                transaction_volume = TradingTrendDatas.PointDatas[last_key].TradingSumVolume;
                                transaction_amount = TradingTrendDatas.PointDatas[last_key].TradingSumAmount;
                            }
                            else
                            {
                                transaction_volume = 0;
                                transaction_amount = 0;
                            }
                            var tradingVolume = item.field_values[QuoteFields.transaction_volume].ValueAsDouble();
                            var tradingAmount = item.field_values[QuoteFields.transaction_amount].ValueAsDouble();
                            // Running totals are kept monotonic here as well, by taking the
                            // previous point's totals when the pushed value is wrong or lower.
                            tradingVolume = tradingVolume.IsWrong() || transaction_volume > tradingVolume ? transaction_volume : tradingVolume;
                            tradingAmount = tradingAmount.IsWrong() || transaction_amount > tradingAmount ? transaction_amount : tradingAmount;
                            var tradingVolumeoffset = (tradingVolume - transaction_volume) / Security.Market.Info.ShareCountPerUnit;
                            var avg_val = AverageStrategy?.CalculatePushAverage(item.field_values) ?? double.NaN;
                            var tradingData = new SecurityPointData()
                            {
                                Index = index,
                                TradingTime = dateTime,
                                TradingLatest = item.field_values[QuoteFields.latest].ValueAsDouble(),
                                TradingPreLatest = TradingTrendDatas.PointDatas.ContainsKey(last_key) ? TradingTrendDatas.PointDatas[last_key].TradingLatest : item.field_values[QuoteFields.latest].ValueAsDouble(),
                                TradingVolume = tradingVolumeoffset,
                                TradingAmount = tradingAmount - transaction_amount,
                                TradingSumAmount = tradingAmount,
                                TradingSumVolume = tradingVolume,
                                TradingAverage = avg_val,
                                TradingPreClose = TradingTrendDatas.PrevClose,
                                TradingHlz = AverageStrategy?.LineType == LineType.Lead ? item.field_values[QuoteFields.rise_trend].ValueAsDouble() : double.NaN
                            };
                            index++;
                            var minPrice = AverageStrategy?.LineType == LineType.None ? tradingData.TradingLatest : Math.Min(tradingData.TradingAverage, tradingData.TradingLatest);
                            var maxPrice = AverageStrategy?.LineType == LineType.None ? tradingData.TradingLatest : Math.Max(tradingData.TradingAverage, tradingData.TradingLatest);

                            if (TradingTrendDatas.MaxPrice < maxPrice || dateTime == TradingTrendPeriods[0])
                            {
                                if (!double.IsNaN(maxPrice))
                                    TradingTrendDatas.MaxPrice = maxPrice;
                            }

                            if (TradingTrendDatas.MinPrice > minPrice || dateTime == TradingTrendPeriods[0])
                            {
                                if (!double.IsNaN(minPrice))
                                    TradingTrendDatas.MinPrice = minPrice;
                            }

                            if (TradingTrendDatas.MaxVolume < tradingData.TradingVolume)
                            {
                                TradingTrendDatas.MaxVolume = tradingData.TradingVolume;
                            }

                            // Throws if dateTime already exists, which the ContainsKey branch
                            // above rules out.
                            TradingTrendDatas.PointDatas.Add(dateTime, tradingData);
                        }
                    }
                }
                // One scheduled notification redraws the chart after all items, through
                // ExecuteCurrent with 700.
                RefreshWithoutLagging.ExecuteCurrent<string>(RaisePropertyChanged, nameof(TradingTrendDatas), 700, false);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.GetMessageAndStackTrace(), true);
            }
            finally
            {
                Interlocked.Exchange(ref trendUsingSource, 0);
            }
        }

        private void MarketChangedHandler(string market)
        {
            // Matches only when the broadcast text starts at character index 1 of the Market
            // string.
            if (Security != null && Security.Market.ToString().IndexOf(market) == 1)//广播市场是否匹配
            {
                RefreshSecurityName();
                if (PeriodExtension.IsTrendPeriod(period))
                {
                    RefreshTradingTrendDataHandler(Security);
                }
                else
                {
                    // Passes false so zoom and window position survive the refresh.
                    RefreshTradingKLineDataHandler(Security, period, false);
                }
            }
        }
        /// <summary>
        /// 判断是否为最新的一条日K
        /// </summary>
        /// <returns></returns>
        internal bool IsLatestKLine()
        {
            // For the day period, checks whether the cursor column reaches the newest cached
            // candle. For example, 900 + (24 + 1) * 4 = 1000 is at least a count of 1000, so the
            // result is true.
            if (period.Equals(Periods.day) && kLineDatasCache != null && firstKLineInCache + (dateTimePointerIndex + 1) * kLineStep >= kLineDatasCache.Count)
            {
                return true;
            }

            return false;
        }

        void HandlerPointerWheel(PointerWheelEventArgs pointerWheelEventArgs)
        {
            // Convert.ToInt32 rounds, so deltas below 0.5 in size give 0 and are ignored.
            var wheelType = Convert.ToInt32(pointerWheelEventArgs.Delta.Y);
            if (wheelType == 0)
            {
                return;
            }

            // Zooming happens only with WheelSwitchK and no modifier, or WheelSwitchPriorityZoomK
            // with Ctrl. Any other wheel use moves through the security list, down to the next and
            // up to the previous.
            if (!(SystemConfig.Instance.ZoomKline.Equals(EnumZoomKline.WheelSwitchK) && pointerWheelEventArgs.KeyModifiers.Equals(KeyModifiers.None)
                  || SystemConfig.Instance.ZoomKline.Equals(EnumZoomKline.WheelSwitchPriorityZoomK) && pointerWheelEventArgs.KeyModifiers.Equals(KeyModifiers.Control)
                  ))
            {
                if (wheelType < 0)
                {
                    MainController.Instance.MainViewModel.QuoteViewModel.SecurityListViewModel.SelectNextSecurity();
                }
                else
                {
                    MainController.Instance.MainViewModel.QuoteViewModel.SecurityListViewModel.SelectPreviousSecurity();
                }

            }
            else
            {
                if (PeriodExtension.IsKLinePeriod(period))
                {
                  
                    // Any downward roll becomes -1, which narrows candles, and any upward roll
                    // becomes +1. An action event is sent in each case.
                    if (wheelType < 0)
                    {
                        wheelType = -1;
                        PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Roll_value = CbasUserInput.OnKLineReduce }, new string[] { "鼠标滚轮", "K线缩小" });
                    }
                    else
                    {
                        wheelType = 1;
                        PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Roll_value = CbasUserInput.OnKLineEnlarge }, new string[] { "鼠标滚轮", "K线放大" });
                    }

                    ZoomChanged(wheelType);
                }
            }
        }

        /// <summary>
        /// Routes K-line chart events. A left-button mouse enter starts a drag, and the
        /// LeftButtonPressed event ends it through DragKLineEnd.
        /// </summary>
        void HandleKLineOperation(PersonalEventArgs args)
        {
            switch (args.TypeOption)
            {
                case EventTypeOption.ChartBoundsChanged:
                    if (args.Args is Rect rtAction)
                    {
                        KLineChartBounds = rtAction;
                        // New bounds reset zoom and show the newest candles.
                        ResetZoomIndex(true);
                    }
                    break;
                case EventTypeOption.LeftButtonPressed:
                    if (args.Args is KLineDragArgs dragPressedArgs)
                    {
                        // Events already handled, or without the left button, do not end a drag.
                        if (dragPressedArgs.IsHandled || !dragPressedArgs.IsLeftButtonPressed)
                        {
                            return;
                        }
                        DragKLineEnd(dragPressedArgs.Position);
                    }
                    break;
                case EventTypeOption.PointerWheelChanged:
                    if (args.Args is PointerWheelEventArgs pointerWheelEventArgs)
                    {
                        HandlerPointerWheel(pointerWheelEventArgs);
                    }
                    break;
                case EventTypeOption.ChartXValueChanged:
                    if (args.Args is ChartXAxisCalcInfo chartXInfo)
                    {
                        OnMouseMoveHandlerX(chartXInfo, false);
                    }
                    break;
                case EventTypeOption.ChartMouseEnter:
                    CrossLineAndFloatWindowVisible = true;
                    // Records the start point of a drag when the mouse enters with the left button
                    // held.
                    if (args.Args is KLineDragArgs enterPressedArgs)
                    {
                        if (enterPressedArgs.IsHandled || !enterPressedArgs.IsLeftButtonPressed)
                        {
                            return;
                        }
                        IsDragMove = enterPressedArgs.IsLeftButtonPressed;
                        KLineMoveStartPoint = enterPressedArgs.Position;
                    }
                    break;
                case EventTypeOption.ChartYValueChanged:
                    if (args.Args is ChartYAxisCalcInfo chartYInfo)
                    {
                        OnMouseMoveHandlerY(chartYInfo);
                    }
                    break;
                case EventTypeOption.ChartCustomPropEvent:
                    if (args.Args is ChartCustomEventArgs customEventArgs)
                    {
                        HandleKLineOperation(customEventArgs.Identity);
                    }
                    break;
                case EventTypeOption.ChartBottomValueChanged:
                    var tmp = firstKLineInCache;
                    var tmp2 = indicatorOffset;
                    // If new indicators need more lead-in than is cached, older data is fetched
                    // first. For example, indicatorOffset 60 with firstKLineInCache 20 fetches 40.
                    if (tmp < tmp2 && !isKLineLeftEnd)
                    {//减去指标偏移量，保证改变后第一条数据始终保持没有偏移
                        IndicatorsChangedHandler(tmp2 - tmp);
                        return;
                    }
                    SetTradingKLineDatas(firstKLineInCache, candleCount);
                    break;
                default:
                    break;
            }
        }

        public void HandleKLineOperation(string identity, bool isKeyDown = false)
        {
            // Ignored in trend mode or without visible candles.
            if (PeriodExtension.IsTrendPeriod(Period) || tradingKLineDatas == null || tradingKLineDatas.KLineDatas.Count == 0)
            {
                return;
            }
            if (identity == "EnlargeKLine")
            {
                // Keyboard calls pass isKeyDown and skip the button action event.
                if (!isKeyDown)
                {
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "放大按钮", "K线放大" });
                }
                ZoomChanged(1);
            }
            else if (identity == "ResumeKLine")
            {
                if (!isKeyDown)
                {
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "恢复按钮", "K线恢复" });
                }
                ResetZoomIndex(true);
            }
            else if (identity == "ReduceKLine")
            {
                if (!isKeyDown)
                {
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "缩小按钮", "K线缩小" });
                }
                ZoomChanged(-1);
            }
            else if (identity == "ExRight")
            {
                RefreshTradingKLineDataHandler(Security, period, false);
            }
        }

        /// <summary>
        /// 0/1 guard so a zoom that arrives while another runs is ignored.
        /// </summary>
        int zoomUsingSource = 0;

        /// <summary>
        /// Changes zoom by step while keeping the candle under the crosshair in place. The date at
        /// the pointer is saved, a new window start is computed so that candle stays under the
        /// line, and the pointer is found again by date. Calls are ignored when there is no data,
        /// at the zoom limits, in trend mode or during a drag.
        /// </summary>
        public async Task ZoomChanged(int step)
        {
            try
            {
                if (Interlocked.Exchange(ref zoomUsingSource, 1) == 0)
                {
                    bool isZoomIn = step < 0;
                    if (TradingKLineDatas == null
                        || (isZoomIn && isKLineLeftEnd && kLineDatasCache.Count < CandleCount && zoomIndex <= 0)
                        || (!isZoomIn && zoomIndex >= ChartHelpers.StickIntervals.Length - 1)
                        || PeriodExtension.IsTrendPeriod(Period)
                        || IsDragMove
                        )
                    {
                        // Early exits must clear the guard themselves, since it is only cleared
                        // further down or on an exception.
                        Interlocked.Exchange(ref zoomUsingSource, 0);
                        return;
                    }

                    // With no visible cursor, the newest column serves as the anchor.
                    if (!CrossLineVisible || PointerIndex == -1 || !CrossLineAndFloatWindowVisible)//十字线未显示，则强制最后一位位置
                    {
                        DateTimePointerIndex = (tradingKLineDatas.KLineDatas.Count - tradingKLineDatas.OffSet - 1) / kLineStep;
                        VerticalLineX = ChartHelpers.DefaultKLineMargin + FirstCandleMargin + ChartHelpers.DefaultOxyPlotMargin + (DateTimePointerIndex + 1) * perWidth.Item2 - (singleKLineWidth - 1) / 2;
                    }

                    var _dt = tradingKLineDatas.KLineDatas[PointerIndex + tradingKLineDatas.OffSet].TradingDateTime;
                    ZoomIndex += step;

                    var localSingleKLineWidth = singleKLineWidth;
                    var localSingleKLineInterval = singleKLineInterval;
                    var localSingleKLineWidthAndInterval = singleKLineWidthAndInterval;
                    var start = 0;
                    if (isZoomIn)
                    {
                        start = await ZoomIn(PointerIndex, localSingleKLineWidth, localSingleKLineInterval, localSingleKLineWidthAndInterval);
                    }
                    else
                    {
                        start = ZoomOut(pointerIndex, zoomKLineWidth, localSingleKLineInterval, localSingleKLineWidthAndInterval);
                    }
                    CalcCandleCount(KLineChartBounds);
                    // If the anchor would fall past the window end, the window is shifted right by
                    // one.
                    if (firstKLineInCache + PointerIndex >= start + candleCount)
                    {
                        start++;
                    }
                    SetTradingKLineDatas(start, candleCount);

                    var targetData = tradingKLineDatas.KLineDatas.FirstOrDefault(it => it.TradingDateTime == _dt);
                    if (targetData != null)
                    {
                        PointerIndex = tradingKLineDatas.KLineDatas.IndexOf(targetData) - tradingKLineDatas.OffSet;
                        // The field is written directly so the PointerIndex set just above is not
                        // changed again.
                        dateTimePointerIndex = pointerIndex / kLineStep;
                        if (isZoomIn || zoomIndex > 0)
                        {
                            VerticalLineX = ChartHelpers.DefaultKLineMargin + FirstCandleMargin + ChartHelpers.DefaultOxyPlotMargin + (dateTimePointerIndex + 1) * perWidth.Item2 - (singleKLineWidth - 1) / 2;
                        }
                    }
                    Interlocked.Exchange(ref zoomUsingSource, 0);
                }
            }
            catch (Exception ex)
            {
                Interlocked.Exchange(ref zoomUsingSource, 0);
                Logger.Error(ex.GetMessageAndStackTrace(), true);
            }
        }

        /// <summary>
        /// Returns the cache index of the first candle for the new window. value is how many
        /// candles lie left of the crosshair. FirstCandleMargin is set so the anchor candle keeps
        /// its pixel position. When the start would be negative and older data exists, it fetches
        /// and retries.
        /// </summary>
        private async Task<int> ZoomIn(int pointerIndex, double width, double interval, double widthAndInterval)
        {
            var _offset = VerticalLineX - ChartHelpers.DefaultKLineMargin - ChartHelpers.DefaultOxyPlotMargin;


            if (TradingKLinePeriods == null || TradingKLinePeriods.Length == 0 || kLineDatasCache.Count <= 0)
            {
                Logger.Error("K线数据为空，无法进行缩放", true);
                return 0;
            }
            int value;
            if (zoomIndex < 0)
            {
                CalcCandleCount(KLineChartBounds);
                // For example, zoomIndex -1 gives 2 candles per column and -3 gives 8.
                kLineStep = (int)Math.Pow(2, -zoomIndex);
                FirstCandleMargin = 1;
                // Compressed mode anchors on the newest candle and leaves about 6% free. For
                // example, 400 - 1 * 2 - 24 = 374 for candleCount 400 and kLineStep 2.
                value = candleCount - (int)firstCandleMargin * kLineStep - (int)(candleCount * 0.06);
                pointerIndex = tradingKLineDatas.KLineDatas.Count - tradingKLineDatas.OffSet - 1;
            }
            else
            {
                // Distance to the left edge of the anchor candle. For example, x offset 100, width
                // 6 and interval 2 give 95; with pitch 8 the value is 11 with a remainder of 7, so
                // the margin becomes 6.
                _offset = _offset - width / 2 - interval;
                //获取偏移量 
                value = (int)(_offset / widthAndInterval);
                var rest = _offset % widthAndInterval;
                // A remainder under 3 px moves one candle into the margin instead, so the first
                // candle is not clipped.
                if (rest < 3)
                {
                    value--;
                    if (value < 0)
                    {
                        value = 0;
                    }
                    rest = _offset - value * widthAndInterval;
                }
                if (rest - 1 < 0)
                {
                    rest = 1;
                }
                FirstCandleMargin = rest - 1;
            }

            var start = Convert.ToInt32(firstKLineInCache + pointerIndex - value);
            if (start < 0 && !isKLineLeftEnd)
            {
                var firstBefore = firstKLineInCache;
                // Fetches enough to cover the missing candles plus the indicator lead-in.
                await GetMoreKLineData(firstKLineInCache - start - 1 + indicatorOffset);
                // Retries only when the cache grew or the start was reached, so the recursion
                // ends.
                if (firstKLineInCache > firstBefore || isKLineLeftEnd)
                {
                    return await ZoomIn(pointerIndex, width, interval, widthAndInterval);
                }
            }

            return start;
        }

        /// <summary>
        /// Same anchoring as ZoomIn for widening zoom. In compressed mode the value is the pixel
        /// offset divided by the fractional width; for example, 100 px at 0.25 px per candle gives
        /// 400 candles left of the line.
        /// </summary>
        private int ZoomOut(int pointerIndex, double width, double interval, double widthAndInterval)
        {
            double _offset = VerticalLineX - ChartHelpers.DefaultKLineMargin - ChartHelpers.DefaultOxyPlotMargin - (width / 2) - interval;
            int value;
            double rest;
            if (zoomIndex >= 0)
            {
                value = (int)(_offset / widthAndInterval);
                rest = _offset % widthAndInterval;
                if (rest < 3)
                {
                    value--;
                    if (value < 0)
                    {
                        value = 0;
                    }
                    rest = _offset - value * widthAndInterval;
                }

                if (rest - 1 < 0)
                {
                    rest = 1;
                }
            }
            else
            {
                kLineStep = (int)Math.Pow(2, -zoomIndex);
                rest = 1;
                value = (int)(_offset / zoomKLineWidth);
            }
            FirstCandleMargin = rest - 1;
            return Convert.ToInt32(firstKLineInCache + pointerIndex - value);
        }

        async Task IndicatorsChangedHandler(int count)
        {
            await GetMoreKLineData(count);
            SetTradingKLineDatas(firstKLineInCache, candleCount);
        }

        /// <summary>
        /// 0/1 guard. An overlapping call returns at once, leaving the cache unchanged for its
        /// caller.
        /// </summary>
        int getMoreKLineUsingSource = 0;
        /// <summary>
        ///拼接更多的日K数据(提供count,相当于刷新数据)
        /// </summary>
        private async Task GetMoreKLineData(int count = 100)
        {
            try
            {
                if (Interlocked.Exchange(ref getMoreKLineUsingSource, 1) == 0)
                {
                    var offset = indicatorOffset;
                    if (count < offset)
                    {
                        count = offset;
                    }
                    if (firstKLineInCache < count && !isKLineLeftEnd && kLineDatasCache.Count > 0)
                    {
                        var endTime = GetEndTime(kLineDatasCache[0].TradingDateTime);

                        var requestCount = count > 1000 ? count : 1000;

                        var res = await FetchHelper.FetchTradingKLineData(Security, period, requestCount, endTime);
                        // The oldest cached candle is replaced by the response, so the arithmetic
                        // counts the response as including it and moves the window start by
                        // res.Count - 1.
                        firstKLineInCache += res.Count > 0 ? res.Count - 1 : 0;
                        // A short reply means the oldest data has been reached. For example,
                        // requesting 1000 and receiving 500 sets the flag.
                        isKLineLeftEnd = res.Count < requestCount + 1;
                        kLineDatasCache.RemoveAt(0);
                        kLineDatasCache.InsertRange(0, res);
                    }
                }
            }
            finally
            {
                Interlocked.Exchange(ref getMoreKLineUsingSource, 0);
            }
        }

        private string GetEndTime(DateTime time)
        {
            // Minute periods pass the time through ToGarvitiaTime; other periods pass only the
            // date as yyyyMMdd.
            if (Period.IsMinute)
            {
                return time.ToGarvitiaTime().ToString();
            }
            else
            {
                return time.ToString("yyyyMMdd");
            }
        }

        /// <summary>
        /// Refetches only in K-line mode when the number of fitting candles changed. An empty cache
        /// uses a full reset; otherwise zoom and position are kept.
        /// </summary>
        async Task KLineChartBoundsChangedHandler(Rect Bounds)
        {
            var lastCandleCount = candleCount;
            CalcCandleCount(Bounds);
            if (PeriodExtension.IsKLinePeriod(Period))
            {
                if (lastCandleCount != candleCount)
                {
                    if (kLineDatasCache.Count == 0)
                    {
                        await RefreshTradingKLineDataHandler(Security, period);
                    }
                    else
                    {
                        await RefreshTradingKLineDataHandler(Security, period, false);
                    }
                }
            }
        }

        public void KLineStopRefreshDataHandler(EventArgs args)
        {
            isChartShowing = false;
            KLineClearCache();
        }

        private void KLineClearCache()
        {
            kLinePushjobs?.Stop();
            kLinePushjobs?.Clear();
            kLineDatasCache.Clear();
            TradingKLineDatas = null;
            TradingKLinePeriods = null;
        }

        /// <summary>
        /// 计算每屏可显示的K线数量
        /// </summary>
        /// <param name="Bounds"></param>
        private void CalcCandleCount(Rect Bounds)
        {
            var width = Bounds.Width;
            var widthAndInterval = zoomIndex >= 0 ? singleKLineWidthAndInterval : zoomKLineWidth;
            var realWidth = (width - KLINERIGHTMARGIN - firstCandleMargin - (ChartHelpers.DefaultKLineMargin + ChartHelpers.DefaultOxyPlotMargin) * 2) / widthAndInterval;
            CandleCount = Convert.ToInt32(Math.Floor(realWidth));
        }

        /// <summary>
        /// Cancels the previous drag task's token and runs HandleDragMove on a new task.
        /// Cancellation is only logged, not acted on.
        /// </summary>
        public void DragKLineEnd(Point point)
        {
            klineDragCancellationTokenSource?.Cancel();
            klineDragCancellationTokenSource = new CancellationTokenSource();
            var dragTask = new Task(() =>
             {
                 HandleDragMove(point);
                 try
                 {
                     klineDragCancellationTokenSource.Token.ThrowIfCancellationRequested();
                 }
                 catch (Exception e)
                 {
                     Logger.Error(e.Message, true);
                 }
             }, klineDragCancellationTokenSource.Token);
            dragTask.Start();
        }

        /// <summary>
        /// Moves the window by the drag distance, clamped so the cursor stays on screen. Dragging
        /// right gives a negative offset and shows older candles. The flags are cleared first so a
        /// second call for the same drag returns.
        /// </summary>
        private async Task HandleDragMove(Point point)
        {
            if (!IsDragMove || (KLineMoveStartPoint.X == -1 && KLineMoveStartPoint.Y == -1))
            {
                return;
            }
            IsDragMove = false;
            var offset = KLineMoveStartPoint.X - point.X;
            KLineMoveStartPoint = new Point(-1, -1);

            // For example, pitch 8 and a 40 px drag to the right give offset -40 and step -5.
            var step = Convert.ToInt32(Math.Round(offset / singleKLineWidthAndInterval));
            if (step < 0 && !isKLineLeftEnd)
            {
                //前移
                await GetMoreKLineData(Math.Abs(step) + indicatorOffset);
            }
            //拖动距离未到达改变蜡烛所需的距离或拖动到最左侧或最右侧，则直接改变crossline的位置，不去改变蜡烛
            if (Math.Abs(offset) < singleKLineWidthAndInterval || (firstKLineInCache == 0 && offset < 0) || (kLineDatasCache.Count - firstKLineInCache <= ChartHelpers.LeastKLineCount && offset > 0))
            {
                // Too short a drag, or one pushing past either end of the data, only snaps the
                // line to its column.
                VerticalLineX = ChartHelpers.DefaultKLineMargin + FirstCandleMargin + ChartHelpers.DefaultOxyPlotMargin + (DateTimePointerIndex + 1) * perWidth.Item2 - (singleKLineWidth - 1) / 2;
                position = new Point(VerticalLineX, position.Y);
                return;
            }
            // Converts columns to candles for compressed zoom.
            step *= kLineStep;
            var index = PointerIndex;
            // Stops a backward move from pushing the cursor off the right edge or before the first
            // cached candle.
            var min = Math.Max(-candleCount + PointerIndex + 1, -firstKLineInCache);
            if (step > 0 && step > index)
            {
                step = index;
            }
            else if (step < 0 && step < min)
            {
                step = min;
            }
            var startOffset = step + firstKLineInCache;
            SetTradingKLineDatas(startOffset, candleCount);
            if (startOffset > kLineDatasCache.Count - ChartHelpers.LeastKLineCount)
            {
                // SetTradingKLineDatas may have clamped the start near the end, so step is reduced
                // by the same amount to keep the cursor aligned.
                step -= startOffset + ChartHelpers.LeastKLineCount - kLineDatasCache.Count;
            }
            var rest = pointerIndex % kLineStep;
            // The column moves opposite to the window, keeping the cursor on the same candle, and
            // the remainder within the column is added back.
            DateTimePointerIndex -= step / kLineStep;
            PointerIndex += rest;
            VerticalLineX = ChartHelpers.DefaultKLineMargin + FirstCandleMargin + ChartHelpers.DefaultOxyPlotMargin + (DateTimePointerIndex + 1) * perWidth.Item2 - (singleKLineWidth - 1) / 2;
            position = new Point(VerticalLineX, position.Y);
            RefreshFloatWindowData(pointerIndex);
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Left_value = CbasUserInput.OnKLineMove }, new string[] { "鼠标左键", "K线平移" });
        }

        /// <summary>
        /// X of the last column, since the period array has one unused slot at index 0.
        /// </summary>
        double GetKLineMaxOffset()
        {
            return ChartHelpers.DefaultKLineMargin + ChartHelpers.DefaultOxyPlotMargin + FirstCandleMargin + (tradingKLinePeriods.Length - 1) * perWidth.Item2;
        }

        /// <summary>
        /// Restores default zoom and shows the newest candles, with the cursor on the last one.
        /// Passing false only prepares the count for a fetch that follows.
        /// </summary>
        private void ResetZoomIndex(bool isSetData = true)
        {

            FirstCandleMargin = 0;
            ZoomIndex = ChartHelpers.DefaultZoomIndex;
            isCandleCountChanged = true;
            CalcCandleCount(KLineChartBounds);
            if (isSetData)
            {
                SetTradingKLineDatas(kLineDatasCache.Count - candleCount, candleCount);
            }
            if (tradingKLineDatas != null)
            {
                PointerIndex = tradingKLineDatas.KLineDatas.Count - tradingKLineDatas.OffSet - 1;
            }
        }

        /// <summary>
        /// Loads K-line history ending now and subscribes to realtime pushes. Pushes are stopped
        /// before the checks, so even a rejected call leaves no subscription. It does nothing until
        /// candleCount is positive, which requires KLineChartBounds.
        /// </summary>
        internal async Task RefreshTradingKLineDataHandler(Security security, Period period, bool resetZoomIndex = true)
        {
            Logger.Info("STARTRefreshTradingKLineDataHandler", true);
            kLinePushjobs?.Stop();
            kLinePushjobs?.Clear();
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

                // A full reset requests one screen plus the indicator lead-in; otherwise the
                // current depth is fetched again. KLineChartBoundsChangedHandler uses a reset when
                // the cache is empty.
                int requestCount = resetZoomIndex ? (candleCount + indicatorOffset) : kLineDatasCache.Count - 1;
                var kLineDatas = await FetchHelper.FetchTradingKLineData(security, period, requestCount, "0");//当前时间
                kLineDatasCache = kLineDatas;
                // A reset shows the newest candles; a refresh keeps the window start.
                var index = resetZoomIndex ? kLineDatasCache.Count - candleCount : firstKLineInCache;
                SetTradingKLineDatas(index, candleCount);
                isKLineLeftEnd = kLineDatasCache.Count < requestCount + 1;

                //开启推送服务

                var fields = new List<QuoteField>()
                {QuoteFields.date_time,QuoteFields.latest,QuoteFields.transaction_volume,QuoteFields.transaction_amount,QuoteFields.turnover_rate};
                var job = DataCenter.Current.SubscribeRealtimeV2(Security, fields);
                job.Pushed += TradeKLinePushed;
                kLinePushjobs.Add(job);

            }
            catch (Exception e)
            {
                Logger.Error("RefreshTradingKLineDataHandler;StackTrace:" + e.StackTrace, true);
            }
            Logger.Info("ENDRefreshTradingKLineDataHandler", true);

        }


        #region 推送数据

        /// <summary>
        /// The pushed payload is not read. Each push schedules a fetch of the latest candles
        /// through ExecuteCurrent with 6000.
        /// </summary>
        private void TradeKLinePushed(DataPushJob pushJob, Privotec.Core.Protocols.DataResponse data_response)
        {
            RefreshWithoutLagging.ExecuteCurrent(() =>
            {
                TradeKLinePushed();
            }, 6000, false);
        }
        /// <summary>
        /// Fetches the last two candles. Newer ones are appended with the last cached close as
        /// their previous close; existing ones are updated in place. The chart is redrawn only when
        /// the window reaches the newest candle and no drag is pending.
        /// </summary>
        private async Task TradeKLinePushed()
        {
            if (PeriodExtension.IsTrendPeriod(period))
            {
                return;
            }
            var pushDatas = await FetchHelper.FetchTradingKLineData(Security, period, 2, "0");//当前时间
            try
            {
                var first = kLineDatasCache.LastOrDefault();
                if (first == null)
                {
                    return;
                }
                var prevClose = first.TradingClose;
                var time = first.TradingDateTime;

                foreach (var pushdata in pushDatas)
                {
                    if (pushdata == null)
                    {
                        continue;
                    }
                    if (pushdata.TradingDateTime > time)
                    {
                        pushdata.TradingPrevClose = prevClose;
                        // A window that ended at the newest candle advances so the new candle
                        // scrolls in.
                        if (firstKLineInCache + candleCount == kLineDatasCache.Count)
                        {
                            firstKLineInCache++;
                        }
                        kLineDatasCache.Add(pushdata);
                    }
                    else
                    {
                        var t = kLineDatasCache.FirstOrDefault(data => data.TradingDateTime == pushdata.TradingDateTime);
                        if (t != null)
                        {
                            t.TradingClose = pushdata.TradingClose;
                            t.TradingHigh = pushdata.TradingHigh;
                            t.TradingLow = pushdata.TradingLow;
                            t.TradingOpen = pushdata.TradingOpen;
                            t.TradingVolume = pushdata.TradingVolume;
                            t.TradingVolumeAmount = pushdata.TradingVolumeAmount;
                            t.TradingTurnoverRate = pushdata.TradingTurnoverRate;

                        }
                    }
                }
                if (firstKLineInCache + candleCount >= kLineDatasCache.Count && !IsDragMove)
                {
                    SetTradingKLineDatas(firstKLineInCache, candleCount);
                    if (CrossLineVisible)
                    {
                        RefreshFloatWindowData(pointerIndex);
                        RaisePropertyChanged(nameof(VerticalLineX));
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Info("Kline Push Error:" + e.Message, true);
            }
        }
        #endregion

        /// <summary>
        /// Builds the visible window from the cache and publishes it. start and count are in
        /// candles, and start is clamped so at least LeastKLineCount candles remain. Up to
        /// indicatorOffset earlier candles are included as OffSet and kept out of the price and
        /// volume ranges.
        /// </summary>
        private void SetTradingKLineDatas(int start, int count)
        {
            var tradingKLineDatas = new TradingKLineData()
            {
                Security = Security
            };
            if (count <= 0 || kLineDatasCache == null || kLineDatasCache.Count <= 0)
            {
                TradingKLineDatas = tradingKLineDatas;
                return;
            }

            // One slot per column plus the unused slot 0.
            var tmpTime = new DateTime[count / kLineStep + (count % kLineStep != 0 ? 1 : 0) + 1];

            start = (kLineDatasCache.Count - start <= ChartHelpers.LeastKLineCount || start >= kLineDatasCache.Count) ? kLineDatasCache.Count - ChartHelpers.LeastKLineCount : start;
            start = start > 0 ? start : 0;
            firstKLineInCache = start;
            var offset = start;
            // For example, start 500 with indicatorOffset 60 skips 440 and takes count + 60; the
            // first 60 only feed indicators.
            if (start > indicatorOffset)
            {
                offset = indicatorOffset;
            }
            tradingKLineDatas.OffSet = offset;//记录真实的offset，避免指标没有拿出数据
            var selectedKLineData = kLineDatasCache.Skip(start - offset).Take(count + offset).ToList();
            int i = 0;
            foreach (var item in selectedKLineData)
            {
                var n = i++ - offset;//真实的付数据计数，小于0日K数据不足
                // Stored after the increment, so Index is 1-based across the whole list including
                // the lead-in.
                item.Index = i;

                if (n >= 0)
                {
                    if (n % kLineStep == 0)
                    {
                        tmpTime[n / kLineStep + 1] = item.TradingDateTime;
                    }
                    tradingKLineDatas.MaxPrice = item.TradingHigh > tradingKLineDatas.MaxPrice ? item.TradingHigh : tradingKLineDatas.MaxPrice;
                    tradingKLineDatas.MinPrice = item.TradingLow < tradingKLineDatas.MinPrice ? item.TradingLow : tradingKLineDatas.MinPrice;
                    tradingKLineDatas.MaxVolume = item.TradingVolume > tradingKLineDatas.MaxVolume ? item.TradingVolume : tradingKLineDatas.MaxVolume;
                }
            }
            tradingKLineDatas.KLineStep = kLineStep;
            tradingKLineDatas.KLineDatas = selectedKLineData;
            tradingKLineDatas.Periods = tmpTime;
            TradingKLineDatas = tradingKLineDatas;
            TradingKLinePeriods = tmpTime;
        }


        /// <summary>
        /// Computes statistics for the snapped selection in _finalRange and does nothing when it is
        /// null. The highlight rectangle spans the K-line chart height in both modes. Trend mode
        /// passes point indices and trend data; other periods pass candle indices and K-line data.
        /// </summary>
        private async void CalculateInterval()
        {
            try
            {
                if (_finalRange != null)
                {
                    RealIntervalRect = new Rect(new Point(_finalRange.Start, 0), new Size(_finalRange.End - _finalRange.Start, KLineChartBounds.Height));

                    PeriodType periodType;
                    // Only the period named "日线" counts as Day; any other K-line period is Others.
                    if (period.IsTrendPeriod())
                        periodType = PeriodType.Trend;
                    else if (period.name == "日线")
                        periodType = PeriodType.Day;
                    else
                        periodType = PeriodType.Others;

                    intervalStatisticsStrategy = StrategyFactory.CreateIntervalStatisticsStrategy(Security, periodType);

                    try
                    {

                        if (periodType == PeriodType.Trend)
                        {
                            var data = await IntervalStatisticsStrategy.CalculateTrendIntervalStatistics(Security, TradingTrendDatas, _intervalStart, _intervalEnd);
                            data.SecurirtyName = securityName;
                            IntervalData = data;
                            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Left_value = CbasUserInput.OnKLineIntervalChange }, new string[] { "个股", "分时", "区间统计" });
                        }
                        else
                        {
                            var data = await IntervalStatisticsStrategy.CalculateKLineIntervalStatistics(Security, period, TradingKLineDatas, _intervalStart, _intervalEnd);
                            data.SecurirtyName = securityName;
                            IntervalData = data;
                            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Left_value = CbasUserInput.OnKLineIntervalChange }, new string[] { "个股", "K线", "区间统计" });

                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex.GetMessageAndStackTrace(), true);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Warning(e.Message + e.StackTrace, true);
            }
        }

        /// <summary>
        /// Snaps a pixel selection to whole points or candles and stores the indices and pixel
        /// range. It returns false when the selection misses the data. Trend indices count points.
        /// K-line indices are positions in KLineDatas and include OffSet.
        /// </summary>
        private bool CheckInterval(IntervalRange range)
        {
            if (PeriodExtension.IsTrendPeriod(period))
            {
                var tmp = perWidth;
                var start = 0 ;
                var end = start + (TradingTrendDatas.PointDatas.Count-1) * tmp.Item1;
                if (range.Start > end || range.End < start)
                {
                    _finalRange = null;
                    _intervalStart = 0;
                    _intervalEnd = 0;
                    return false;
                }
                // For example, pitch 2 and range 7..41 give round(3.5) = 4 and round(20.5) = 20,
                // so the pixel range becomes 8..40.
                var newstart = Math.Max(Math.Min(TradingTrendDatas.PointDatas.Count - 1, (int)Math.Round((Math.Min(range.Start, end) - start) / tmp.Item1)), 0);
                var newend = Math.Min(TradingTrendDatas.PointDatas.Count - 1, Math.Max(0, (int)Math.Round((Math.Min(range.End, end) - start) / tmp.Item1)));
                _finalRange = new IntervalRange { Start = Math.Max(start, newstart * perWidth.Item1), End = Math.Min(end, newend * perWidth.Item1) };
                _intervalStart = newstart;
                _intervalEnd = newend;
                return true;
            }
            else
            {
                var tmp = perWidth;
                var start = FirstCandleMargin + (singleKLineWidth - 1) / 2;
                var end = start + (TradingKLineDatas.KLineDatas.Count - TradingKLineDatas.OffSet) * tmp.Item2 / TradingKLineDatas.KLineStep;
                if (range.Start > end || range.End < start  )
                {
                    // Unlike trend mode, a miss leaves a zero-width range instead of null.
                    _finalRange = new IntervalRange { Start = 0, End = 0 };
                    _intervalStart = 0;
                    _intervalEnd = 0;
                    return false;
                }
                // A start of 0 is read as relative to the first candle, so both ends are shifted.
                // This changes the caller's object.
                if(range.Start == 0)
                {
                    range.Start = start;
                    range.End = range.End+start;
                }

                // The rounded pixel distance is divided by the pitch as a double and truncated by
                // the cast below. For example, 40 / 8 = 5 plus OffSet 60 gives 65.
                var startOffset = Math.Max(0, (int)Math.Round(Math.Min(range.Start, end) - start) / tmp.Item2 * TradingKLineDatas.KLineStep) + TradingKLineDatas.OffSet;
                var newstart = (int)Math.Max(0, Math.Min(startOffset, tradingKLineDatas.KLineDatas.Count - 1));

                var endOffset = (int)Math.Round(Math.Min(range.End, end) - start) / tmp.Item2 * TradingKLineDatas.KLineStep + TradingKLineDatas.OffSet;
                var newend = (int)Math.Min(TradingKLineDatas.KLineDatas.Count - 1, Math.Max(0, endOffset));
                // Converts the snapped indices back to candle centres, rounded and shifted by
                // OffsetX like the crosshair.
                _finalRange = new IntervalRange { Start = Math.Round(Math.Max(start, firstCandleMargin + perWidth.Item2 * (newstart - TradingKLineDatas.OffSet + 1) / TradingKLineDatas.KLineStep - (singleKLineWidth - 1) / 2))+ChartHelpers.OffsetX, End = Math.Round(Math.Min(end, firstCandleMargin + perWidth.Item2 * (newend - TradingKLineDatas.OffSet + 1) / TradingKLineDatas.KLineStep - (singleKLineWidth - 1) / 2),0) + ChartHelpers.OffsetX };
                _intervalStart = newstart;
                _intervalEnd = newend;
                return true;
            }
        }
        #endregion

        /// <summary>
        /// Broadcasts with the token unless this is a mini chart. Send failures are logged as
        /// warnings and never thrown.
        /// </summary>
        private void SendMessageNotMiniChart<T>(T message, string token)
        {
            if (isMiniChart)
            {
                return;
            }
            try
            {
                Privotec.Sdk.Messenger.Default.Send(message, token);
            }
            catch (Exception e)
            {
                Logger.Warning("Messenger广播失败：" + token + "(Token)，" + e.Message + e.StackTrace, true);
            }
        }

        private void UpdateDrawLayerRect(Rect rect)
        {
            double bottomMargin = 0;
            if (PeriodExtension.IsTrendPeriod(period))
            {
                bottomMargin = TrendMainChartBottomMargin;
            }
            else
            {
                bottomMargin = KlineMainChartBottomMargin;
            }
            // Insets the bounds by the side and plot margins and the current mode's bottom margin.
            // For example, width 500 with 10 px per side gives 480.
            DrawLayerRect = new Rect(new Point(ChartHelpers.DefaultKLineMargin + ChartHelpers.DefaultOxyPlotMargin, ChartHelpers.DefaultOxyPlotMargin + rect.Y), new Size(rect.Width - (ChartHelpers.DefaultKLineMargin + ChartHelpers.DefaultOxyPlotMargin) * 2, rect.Height - ChartHelpers.DefaultOxyPlotMargin * 2 - bottomMargin));
        }

        private void ClearDrawLayer()
        {
            // Toggling through false guarantees a change notification even when the flag was
            // already true.
            if (IsClearCanvas == true)
            {
                IsClearCanvas = false;
            }
            IsClearCanvas = true;
        }

        /// <summary>
        /// 更新可移动范围
        /// </summary>
        private void UpdatePointX()
        {
            // Right limit for selections: the last trend point, or the centre of the last candle
            // column.
            if (PeriodExtension.IsTrendPeriod(period))
            {
                MaxPointX = perWidth.Item1 * (TradingTrendDatas.PointDatas.Count - 1);
            }
            else
            {
                MaxPointX = FirstCandleMargin + perWidth.Item2 * (TradingKLineDatas.KLineDatas.Count - TradingKLineDatas.OffSet) / TradingKLineDatas.KLineStep - (singleKLineWidth - 1) / 2;
            }
        }


        /// <summary>
        /// 打开个股标签命令
        /// </summary>
        /// <returns></returns>
        private void OnOpenSecurityTagHandle()
        {
            MainController.Instance.OpenSecurityTagWindow();
        }

        #region switch
        private void SelfStock_SelfStockChanged(object sender, Privotec.SelfStock.Common.Domain.Args.SelfStockChangedEventArgs args)
        {
            // Bad securities keep their old colour.
            if (security != null && !security.IsBadSecurity())
            {
                SecurityForeground = security.SecurityForeground();
            }
        }
        #endregion
    }
}
