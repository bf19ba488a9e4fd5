/*
 * Builds an Avalonia candlestick chart control that turns a TradingKLineData snapshot into candle,
 * volume, MA, MACD, KDJ, BOLL and Zhuan9 series on a SecurityChartKLineDataContext, then has the
 * OxyPlot plots redraw. Data arrives through the TradingKLineDatas property, which caches the
 * snapshot and runs RefreshData. RefreshData calls the Calculate* method of each indicator the
 * context marks as shown, widens the price range, reapplies styles and invalidates the plots
 * through PlotAllChart. Indicator buttons flip the show flags in Indicators.KlineIndicatorStatus
 * through IndicatorStatusSwitch; MA, BOLL and Zhuan9 share the main plot, so turning one on turns
 * the other two off. Pointer, wheel and release events come from a notifier keyed by chart root
 * and go out as PersonalEventArgs through KLineChartOperation, while _pointerIndex picks which
 * point the titles describe, with -1 meaning the last one.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Threading;
using Privotec.Api.Quotes;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Common;
using Privotec.Core.Protocols;
using Privotec.Glue;
using Privotec.Sdk;
using Privotec.Util;
using DrabeTia.Glue;
using CefNet;
using DynamicData;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.PrivotecConvers;
using DrabeTia.UI.ChartEventManager;
using DrabeTia.Util;
using DrabeTia.Util.Extensions;
using DrabeTia.Util.Helpers;
using Newtonsoft.Json;
using OxyPlot;
using OxyPlot.Avalonia;
using OxyPlot.Series;
using ReactiveUI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;

namespace DrabeTia.Widgets
{
    public class SecurityKLineChart : PrivotecControl
    {
        #region Fields

        /// <summary>
        /// Background for indicator buttons that are switched on. It is read once from the theme
        /// when the type is first used, and RefreshSwitchStyle applies it.
        /// </summary>
        private static Brush btnActiveBrushkey = DrabeTia.UI.Theme.Brushes[UI.BrushKeys.T2] as Brush;

        /// <summary>
        /// Background for switched-off indicator buttons, paired with btnActiveBrushkey in
        /// RefreshSwitchStyle.
        /// </summary>
        private static Brush btnInactiveBrushkey = DrabeTia.UI.Theme.Brushes[UI.BrushKeys.F3] as Brush;

        /// <summary>
        /// K线图涨颜色
        /// </summary>
        private static Brush candleRiseBrushKey = DrabeTia.UI.Theme.Brushes[UI.BrushKeys.CandleRise] as Brush;

        /// <summary>
        /// K线图跌颜色
        /// </summary>
        private static Brush candleFallBrushKey = DrabeTia.UI.Theme.Brushes[UI.BrushKeys.CandleFall] as Brush;

        /// <summary>
        /// Arrow text for a title value above the previous point. Every comparison uses a strict
        /// greater-than, so a tie gets ArrowDown.
        /// </summary>
        private static string ArrowUp = "↑";
        private static string ArrowDown = "↓";

        /// <summary>
        /// Routes pointer events by chart root. Every use is null-conditional, so with no notifier
        /// nothing is registered and the control gets no forwarded pointer events.
        /// </summary>
        private readonly IChartEventNotify chartEventNotify;

        /// <summary>
        /// Plots that GetTriggeredPlot hit-tests pointer positions against. AddPlotToEventFactor
        /// adds a given plot only once.
        /// </summary>
        private readonly ConcurrentBag<OxyPlot.Avalonia.Plot> plotList;

        private readonly PrivotecIcon maIcon;

        private readonly Grid mainGrid;

        private readonly StackPanel switchPanel;

        private readonly DockPanel macdTitlePanel;

        private readonly DockPanel kdjTitlePanel;

        private readonly DockPanel bollTitlePanel;

        private readonly OxyPlot.Avalonia.Plot candleMainPlot;

        private readonly OxyPlot.Avalonia.Plot candleVolumePlot;

        private readonly OxyPlot.Avalonia.Plot candleMacdPlot;

        private readonly OxyPlot.Avalonia.Plot candleKdjPlot;

        private readonly OxyPlot.Avalonia.Plot candleBollPlot;

        private readonly DockPanel kLineTitlePanel;

        /// <summary>
        /// Crosshair position counted from the first candle after the offset. At -1 there is no
        /// crosshair, and every title calculation describes the last valid point instead.
        /// </summary>
        private int _pointerIndex;

        /// <summary>
        /// Backing store for Indicators. It holds the indicator entries of every period, plus
        /// KlineIndicatorStatus, which gives each indicator name its show flag and its 1-based
        /// button index.
        /// </summary>
        private DrabeTia.Glue.IndicatorConfig _indicators;

        private readonly PopupShieldButton _zhuan9Button;

        private readonly Avalonia.Controls.Primitives.Popup _zhuan9Popup;

        /// <summary>
        /// Hover delay for the Zhuan9 button. PointerStartTimer attaches its Elapsed handler, and
        /// the handler is detached again on elapse or on close, so it fires at most once per hover.
        /// </summary>
        private readonly System.Timers.Timer _zhuan9Timer;

        /// <summary>
        /// Overlay put over the main window's tab row while an indicator settings dialog is open.
        /// It is created on first use and reused after that.
        /// </summary>
        private Grid gridBlock;

        /// <summary>
        /// Last non-null snapshot received through TradingKLineDatas. Switch clicks and the percent
        /// toggle re-run RefreshData on this object without waiting for a new snapshot.
        /// </summary>
        private TradingKLineData cacheTradingKLineData;

        #endregion

        #region StyleProperty

        /// <summary>
        /// 授权邀请dependencyproperty
        /// </summary>
        public static readonly StyledProperty<ICommand> OpenInvitationProperty =
            AvaloniaProperty.Register<SecurityKLineChart, ICommand>(nameof(OpenInvitation));

        /// <summary>
        /// 跳转神奇九转URL地址
        /// </summary>
        public static readonly StyledProperty<ICommand> OpenZhuan9UrlProperty =
            AvaloniaProperty.Register<SecurityKLineChart, ICommand>(nameof(OpenZhuan9Url));

        /// <summary>
        /// 是否使用过神奇九转
        /// </summary>
        public static readonly StyledProperty<bool> Is9ZhuanUsedProperty =
            AvaloniaProperty.Register<SecurityKLineChart, bool>(nameof(Is9ZhuanUsed));
        /// <summary>
        /// 证券名称
        /// </summary>
        public static readonly DirectProperty<SecurityKLineChart, string> SecurityNameProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, string>(nameof(SecurityName),
                chart => chart.securityName,
                (chart, name) =>
                {
                    // Assigns through the SecurityName property, then copies the name into the
                    // data context. The context is cast with as, so it must be a
                    // SecurityChartKLineDataContext.
                    chart.SecurityName = name;
                    (chart.DataContext as SecurityChartKLineDataContext).SecurityName = name;
                });



        /// <summary>
        /// 首根K线边距
        /// </summary>
        public static readonly DirectProperty<SecurityKLineChart, double> DirectFirstCandleMarginProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, double>(nameof(DirectFirstCandleMargin),
                chart => (chart.Context as SecurityChartKLineDataContext).FirstCandleMargin,
                (chart, FirstCandleMargin) => (chart.Context as SecurityChartKLineDataContext).FirstCandleMargin = FirstCandleMargin);

        /// <summary>
        /// Reads and writes ZoomIndex on the data context directly; the control keeps no copy of
        /// its own.
        /// </summary>
        public static readonly DirectProperty<SecurityKLineChart, int> DirectZoomIndexProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, int>(nameof(DirectZoomIndex),
                chart => (chart.Context as SecurityChartKLineDataContext).ZoomIndex,
                (chart, ZoomIndex) => (chart.Context as SecurityChartKLineDataContext).ZoomIndex = ZoomIndex);

        /// <summary>
        /// 计算周期
        /// </summary>
        public static readonly DirectProperty<SecurityKLineChart, string> PeriodProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, string>(nameof(Period),
                chart => (chart.Context as SecurityChartKLineDataContext).Period,
                (chart, Period) =>
                {
                    // A null period is ignored, so the context keeps its previous period and no
                    // styles change.
                    if (Period != null)
                    {
                        // Both lists must be taken before the context period is overwritten,
                        // because this first filter compares against the old period read from the
                        // context.
                        DrabeTia.Glue.Indicator[] beforeIndicators = chart.Indicators?.Where(i => i.Period == (chart.Context as SecurityChartKLineDataContext).Period).ToArray() ?? Array.Empty<DrabeTia.Glue.Indicator>();
                        DrabeTia.Glue.Indicator[] currentIndicators = chart.Indicators?.Where(i => i.Period == Period).ToArray() ?? Array.Empty<DrabeTia.Glue.Indicator>();

                        (chart.Context as SecurityChartKLineDataContext).Period = Period;
                        // Indicators are compared by position between the two periods. For
                        // example, if both periods list MA, Volume and MACD and only the MACD
                        // entries differ by EqualWith, only MACD gets its style refreshed. Entries
                        // past the end of the shorter list are skipped.
                        for (int i = 0; i < Math.Min(beforeIndicators.Length, currentIndicators.Length); i++)
                        {
                            if (!beforeIndicators[i].EqualWith(currentIndicators[i]))
                            {
                                chart.RefreshIndicatorStyle(currentIndicators[i]);
                            }
                        }
                    }
                }, defaultBindingMode: BindingMode.OneWay, enableDataValidation: true);

        public static readonly StyledProperty<Rect> KLineChartBoundsProperty =
            AvaloniaProperty.Register<SecurityKLineChart, Rect>("KLineChartBounds");

        /// <summary>
        /// K线操作
        /// </summary>
        public static readonly StyledProperty<ICommand> KLineChartOperationProperty =
            AvaloniaProperty.Register<SecurityKLineChart, ICommand>(nameof(KLineChartOperation));

        /// <summary>
        /// 技术指标
        /// </summary>
        public static readonly DirectProperty<SecurityKLineChart, DrabeTia.Glue.IndicatorConfig> IndicatorsProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, DrabeTia.Glue.IndicatorConfig>(nameof(Indicators),
                chart => chart._indicators,
                (chart, indicators) =>
                {
                    // Stores the new configuration before refreshing, because
                    // RefreshIndicatorStyle and RefreshSwitchStyle read it back through
                    // Indicators.
                    chart._indicators = indicators;
                    // A null configuration is stored, but the chart is left as it was drawn.
                    if (chart._indicators != null)
                    {
                        //刷新视图
                        foreach (var item in chart._indicators.Where(i => i.Period == chart.Period))
                        {
                            chart.RefreshIndicatorStyle(item);
                            // MA passes false, so its button changes colour without resizing a
                            // grid row. Other indicators also show or hide their row when their
                            // button index is below 3.
                            chart.RefreshSwitchStyle(item, item.Name != "MA");
                        }
                    }
                }, defaultBindingMode: BindingMode.OneWay, enableDataValidation: true);

        /// <summary>
        /// 小数位数（Avalonia属性，为了修改保留小数时刷新kline title）
        /// </summary>
        public static readonly DirectProperty<SecurityKLineChart, int> DecimalDigitProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, int>(nameof(DecimalDigit),
                chart => (chart.Context as SecurityChartKLineDataContext).DecimalDigit,
                (chart, decimalDigit) => (chart.Context as SecurityChartKLineDataContext).DecimalDigit = decimalDigit, defaultBindingMode: BindingMode.OneWay, enableDataValidation: true);

        /// <summary>
        /// 十字线指针对应X轴点索引
        /// </summary>
        public static readonly DirectProperty<SecurityKLineChart, int> PointerIndexProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, int>(nameof(PointerIndex),
                chart => chart._pointerIndex,
                (chart, index) =>
                {
                    // The index is stored first, because both the title methods and later
                    // Calculate* runs read _pointerIndex.
                    chart._pointerIndex = index;
                    // Only the title texts and arrows are recomputed, from the cached points;
                    // series are not rebuilt or redrawn.
                    chart.CaculateTitleValues(index);
                }, defaultBindingMode: BindingMode.OneWay, enableDataValidation: true);

        /// <summary>
        /// 证券名称颜色
        /// </summary>
        public static readonly StyledProperty<IBrush> SecurityForegroundProperty =
            AvaloniaProperty.Register<SecurityKLineChart, IBrush>(nameof(SecurityForeground));

        /// <summary>
        /// K线图主区域与下方区域边距
        /// </summary>
        public static readonly StyledProperty<double> MainChartBottomMarginProperty =
            AvaloniaProperty.Register<SecurityKLineChart, double>(nameof(MainChartBottomMargin), 15);

        public static readonly StyledProperty<Period> CurrentPeriodProperty =
       AvaloniaProperty.Register<SecurityKLineChart, Period>(nameof(CurrentPeriod));

        /// <summary>
        /// 要查看几个星期的分时图
        /// </summary>
        public static readonly DirectProperty<SecurityKLineChart, int> GapCountProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, int>(nameof(GapCount),
                chart => (chart.Context as SecurityChartKLineDataContext).GapCount,
                (chart, count) =>
                {
                    (chart.Context as SecurityChartKLineDataContext).GapCount = count;
                    // After the gap count changes, only the main plot is invalidated; the other
                    // plots keep their last drawing.
                    chart.PlotAllChart(MainPlotPart.KLine);
                }, defaultBindingMode: BindingMode.OneWay, enableDataValidation: true);

        /// <summary>
        /// K线复权
        /// </summary>
        public static readonly DirectProperty<SecurityKLineChart, List<ExRightStatus>> KLineExRightProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, List<ExRightStatus>>(nameof(KLineExRight),
                chart => (chart.Context as SecurityChartKLineDataContext).KLineExRight,
                (chart, right) =>
                {
                    // A null list is ignored, so the context keeps its previous ex-right states.
                    if (right != null)
                    {
                        (chart.Context as SecurityChartKLineDataContext).KLineExRight = right;
                    }
                }, defaultBindingMode: BindingMode.OneWay, enableDataValidation: true);

        /// <summary>
        /// 小数位数
        /// </summary>
        public static readonly DirectProperty<SecurityKLineChart, string> PriceFormatProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, string>(nameof(PriceFormat),
                chart => (chart.Context as SecurityChartKLineDataContext).PriceFormat,
                (chart, PriceFormat) =>
                {
                    // A null format is ignored, so the previous format stays on the context.
                    if (PriceFormat != null)
                    {
                        (chart.Context as SecurityChartKLineDataContext).PriceFormat = PriceFormat;
                    }
                }, defaultBindingMode: BindingMode.OneWay, enableDataValidation: true);
        /// <summary>
        /// K线数据
        /// </summary>
        public static readonly DirectProperty<SecurityKLineChart, TradingKLineData> TradingKLineDatasProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, TradingKLineData>(nameof(TradingKLineDatas),
                chart => (chart.Context as SecurityChartKLineDataContext).TradingKLineData,
                (chart, tradingKLineDatas) =>
                {
                    // Null snapshots are dropped before caching, so cacheTradingKLineData holds
                    // the last non-null snapshot.
                    if (tradingKLineDatas == null)
                    {
                        return;
                    }
                    // The cache is set before RefreshData, because later switch clicks re-run
                    // RefreshData on this same object.
                    chart.cacheTradingKLineData = tradingKLineDatas;
                    // RefreshData writes the padded MinPrice and MaxPrice back into this object,
                    // so the cached snapshot carries the padded range afterwards.
                    chart.RefreshData(tradingKLineDatas);
                }, defaultBindingMode: BindingMode.OneWay, enableDataValidation: true);

        /// <summary>
        /// K线价格是否使用百分比表示
        /// </summary>
        public static readonly DirectProperty<SecurityKLineChart, bool> KLineShowPercentProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, bool>(nameof(KLineShowPercent),
                chart => (chart.Context as SecurityChartKLineDataContext).IsPercent,
                (chart, kLineShowPercent) =>
                {
                    // An unchanged value returns early, so a repeated binding update does not
                    // trigger a full recalculation.
                    if ((chart.Context as SecurityChartKLineDataContext).IsPercent == kLineShowPercent)
                    {
                        return;
                    }
                    (chart.Context as SecurityChartKLineDataContext).IsPercent = kLineShowPercent;
                    // Rebuilds everything from the cached snapshot. If no snapshot has arrived
                    // yet, the cache is null and RefreshData returns at once.
                    chart.RefreshData(chart.cacheTradingKLineData);
                }, defaultBindingMode: BindingMode.OneWay, enableDataValidation: true);

        /// <summary>
        /// 修改时段后记录开启关闭状态的时段
        /// </summary>
        public static readonly DirectProperty<SecurityKLineChart, DateTime[]> PeriodsProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, DateTime[]>(nameof(Periods),
                chart => (chart.Context as SecurityChartKLineDataContext).Periods,
                (chart, periods) =>
                {
                    // A null array is ignored, so the context keeps its previous periods.
                    if (periods != null)
                    {
                        (chart.Context as SecurityChartKLineDataContext).Periods = periods;
                    }
                }, defaultBindingMode: BindingMode.OneWay, enableDataValidation: true);

        /// <summary>
        /// 大小写DirectFirstCandleMargin防止Qt 传值引起第一个蜡烛不显示close 为null的情况
        /// </summary>
        public double DirectFirstCandleMargin
        {
            get { return GetValue(DirectFirstCandleMarginProperty); }
            set { SetValue(DirectFirstCandleMarginProperty, value); }
        }

        public double DirectZoomIndex
        {
            get { return GetValue(DirectZoomIndexProperty); }
            // The getter widens the int ZoomIndex to double. The setter truncates toward zero, so
            // 3.9 becomes 3 and -1.5 becomes -1.
            set { SetValue(DirectZoomIndexProperty, (int)value); }
        }

        public string Period
        {
            get { return GetValue(PeriodProperty); }
            set { SetValue(PeriodProperty, value); }
        }

        public ICommand KLineChartOperation
        {
            get { return GetValue(KLineChartOperationProperty); }
            set { SetValue(KLineChartOperationProperty, value); }
        }

        public int DecimalDigit
        {
            get { return GetValue(DecimalDigitProperty); }
            set { SetValue(DecimalDigitProperty, value); }
        }

        public int PointerIndex
        {
            get { return GetValue(PointerIndexProperty); }
            set { SetValue(PointerIndexProperty, value); }
        }

        public DrabeTia.Glue.IndicatorConfig Indicators
        {
            get { return GetValue(IndicatorsProperty); }
            set { SetValue(IndicatorsProperty, value); }
        }

        public IBrush SecurityForeground
        {
            get { return GetValue(SecurityForegroundProperty); }
            set { SetValue(SecurityForegroundProperty, value); }
        }

        public double MainChartBottomMargin
        {
            get { return GetValue(MainChartBottomMarginProperty); }
            set { SetValue(MainChartBottomMarginProperty, value); }
        }

        /// <summary>
        /// 当前的周期是定时还是非定时（Unknown非定时，周期0天和,10天,20天定时）
        /// </summary>
        public Period CurrentPeriod
        {
            get { return GetValue(CurrentPeriodProperty); }
            set { SetValue(CurrentPeriodProperty, value); }
        }

        public int GapCount
        {
            get { return GetValue(GapCountProperty); }
            set { SetValue(GapCountProperty, value); }
        }

        /// <summary>
        /// 授权邀请command
        /// </summary>
        public ICommand OpenInvitation
        {
            get { return GetValue(OpenInvitationProperty); }
            set { SetValue(OpenInvitationProperty, value); }
        }

        /// <summary>
        /// 跳转神奇九转URL地址
        /// </summary>
        public ICommand OpenZhuan9Url
        {
            get { return GetValue(OpenZhuan9UrlProperty); }
            set { SetValue(OpenZhuan9UrlProperty, value); }
        }

        /// <summary>
        /// 是否使用过神奇九转
        /// </summary>
        public bool Is9ZhuanUsed
        {
            get { return GetValue(Is9ZhuanUsedProperty); }
            set { SetValue(Is9ZhuanUsedProperty, value); }
        }

        /// <summary>
        /// K线复权切换命令
        /// </summary>
        public ReactiveCommand<string, Unit> KLineExRightChangedCommand { get; internal set; }



        /// <summary>
        /// 证券名称
        /// </summary>
        private string securityName;

        public string SecurityName
        {
            get
            {
                return securityName;
            }
            set
            {
                // SetAndRaise stores the value and raises a change notification only when it
                // differs from the current one.
                SetAndRaise(SecurityNameProperty, ref securityName, value);
            }
        }

        /// <summary>
        /// K线复权状态
        /// </summary>

        public List<ExRightStatus> KLineExRight { get => GetValue(KLineExRightProperty); set => SetValue(KLineExRightProperty, value); }
        #endregion

        #region DebugProperty


        /// <summary>
        /// 小数位数
        /// </summary>
        public string PriceFormat
        {
            get { return GetValue(PriceFormatProperty); }
            set { SetValue(PriceFormatProperty, value); }
        }

        /// <summary>
        /// K线数据
        /// </summary>
        public TradingKLineData TradingKLineDatas
        {
            get { return GetValue(TradingKLineDatasProperty); }
            set { SetValue(TradingKLineDatasProperty, value); }
        }

        /// <summary>
        /// K线价格是否使用百分比表示
        /// </summary>
        public bool KLineShowPercent
        {
            get { return GetValue(KLineShowPercentProperty); }
            set { SetValue(KLineShowPercentProperty, value); }
        }

        /// <summary>
        /// 开盘时段（修改时段后记录开启关闭状态的时段）
        /// </summary>
        public System.DateTime[] Periods
        {
            get { return GetValue(PeriodsProperty); }
            set { SetValue(PeriodsProperty, value); }
        }
        #endregion

        #region DebugMethod

        /// <summary>
        /// Called from the PointerIndex setter. Only indicator groups the context marks as shown
        /// get new title texts; hidden groups keep their previous texts.
        /// </summary>
        private void CaculateTitleValues(int index)
        {
            var context = Context as SecurityChartKLineDataContext;
            if (context.IsShowMA)
            {
                CaculateMATitleValues(index, context);
            }
            if (context.IsShowVolume)
            {
                CaculateVolumeTitleValues(index, context);
            }
            if (context.IsShowMACD)
            {
                CaculateMACDTitleValues(index, context);
            }
            if (context.IsShowKDJ)
            {
                CaculateKDJTitleValues(index, context);
            }
            if (context.IsShowBOLL)
            {
                CaculateBOLLTitleValues(index, context);
            }
        }

        /// <summary>
        /// Updates MACD title texts from the cached per-row points. The histogram entry holds
        /// VolumeItem points and the DIFF and DEA entries hold TrendItem points, so for each entry
        /// only one of the two casts below finds a point. Index -1 takes the last point; any other
        /// index takes the point with X equal to index + 1, because cached X values are 1-based
        /// after the offset.
        /// </summary>
        private void CaculateMACDTitleValues(int index, SecurityChartKLineDataContext context)
        {
            foreach (ChartDrawingData item in context.MACDDatas)
            {
                if (item.CachePoints != null)
                {
                    // For index 4 this finds the point with X 5, the fifth row after the offset.
                    // For the histogram entry the cast gives null, because its points are
                    // VolumeItem.
                    TrendItem point = index == -1 ? item.CachePoints.LastOrDefault() as TrendItem : item.CachePoints.FirstOrDefault(p => p.X == index + 1) as TrendItem;
                    if (point != null)
                    {
                        item.Content = point.Value.ToString("F3");
                    }
                    if (point != null)
                    {
                        // The previous point is searched by X rather than by list position,
                        // because rows whose value was NaN were never cached and leave gaps. When
                        // the previous X is missing, the arrow is cleared.
                        TrendItem prePoint = item.CachePoints.FirstOrDefault(p => p.X == point.X - 1) as TrendItem;
                        if (prePoint != null)
                        {
                            item.Arrow = point.Value > prePoint.Value ? ArrowUp : ArrowDown;
                        }
                        else
                        {
                            item.Arrow = String.Empty;
                        }
                    }

                    // Histogram entries take their text from EndValue with three decimals. They
                    // are coloured rise when positive and fall otherwise, zero included.
                    VolumeItem volumePoint = index == -1 ? item.CachePoints.LastOrDefault() as VolumeItem : item.CachePoints.FirstOrDefault(p => p.X == index + 1) as VolumeItem;
                    if (volumePoint != null)
                    {
                        item.Content = volumePoint.EndValue.ToString("F3");
                        item.Brush = volumePoint.EndValue > 0 ? candleRiseBrushKey : candleFallBrushKey;
                    }
                    if (volumePoint != null)
                    {
                        VolumeItem preVolumePoint = item.CachePoints.FirstOrDefault(p => p.X == volumePoint.X - 1) as VolumeItem;
                        if (preVolumePoint != null)
                        {
                            item.Arrow = volumePoint.EndValue > preVolumePoint.EndValue ? ArrowUp : ArrowDown;
                        }
                        else
                        {
                            item.Arrow = String.Empty;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same lookup as the MACD lines: the point with X equal to index + 1, or the last
        /// point for -1, formatted with three decimals. Entries without cached points are skipped.
        /// </summary>
        private void CaculateKDJTitleValues(int index, SecurityChartKLineDataContext context)
        {
            foreach (ChartDrawingData item in context.KDJDatas)
            {
                if (item.CachePoints != null)
                {
                    TrendItem point = index == -1 ? item.CachePoints.LastOrDefault() as TrendItem : item.CachePoints.FirstOrDefault(p => p.X == index + 1) as TrendItem;
                    if (point != null)
                    {
                        item.Content = point.Value.ToString("F3");
                    }
                    if (point != null)
                    {
                        TrendItem prePoint = item.CachePoints.FirstOrDefault(p => p.X == point.X - 1) as TrendItem;
                        if (prePoint != null)
                        {
                            item.Arrow = point.Value > prePoint.Value ? ArrowUp : ArrowDown;
                        }
                        else
                        {
                            item.Arrow = String.Empty;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates the volume moving-average titles and the volume bar title. CaculateTitleValues
        /// calls this without decimalDigit, so the value is 2 on that path.
        /// </summary>
        private void CaculateVolumeTitleValues(int index, SecurityChartKLineDataContext context, int decimalDigit = 2)
        {
            foreach (ChartDrawingData item in context.VolumeMADatas)
            {
                TrendItem point = index == -1 ? item.CachePoints.LastOrDefault() as TrendItem : item.CachePoints.FirstOrDefault(p => p.X == index + 1) as TrendItem;
                if (point != null)
                {
                    item.Content = QuoteFieldConvers.GetMaValueText(point.Value, decimalDigit);
                }
                else
                {
                    // With no point at this index, the text falls back to a fixed two-decimal
                    // zero.
                    item.Content = "0.00";
                }

                if (point != null)
                {
                    TrendItem prePoint = item.CachePoints.FirstOrDefault(p => p.X == point.X - 1) as TrendItem;
                    if (prePoint != null)
                    {
                        item.Arrow = point.Value > prePoint.Value ? ArrowUp : ArrowDown;
                    }
                    else
                    {
                        item.Arrow = String.Empty;
                    }
                }
            }

            // RefreshData sets TradingKLineVolumes only while volume is shown, so this is null
            // until the first such refresh.
            if (context.TradingKLineVolumes != null)
            {
                VolumeItem volumeItem = index == -1 ? context.TradingKLineVolumes.CachePoints.LastOrDefault() as VolumeItem : context.TradingKLineVolumes.CachePoints.FirstOrDefault(v => v.X == index + 1) as VolumeItem;
                if (volumeItem != null)
                {
                    // Rounds toward positive infinity before formatting, so 1234.561 becomes
                    // 1234.57.
                    context.TradingKLineVolumes.Content = QuoteFieldConvers.GetVolumeValueText(Math.Round(volumeItem.EndValue, decimalDigit, MidpointRounding.ToPositiveInfinity), decimalDigit);
                    // Cached volume points sit at list position X - 1, so the previous row is at
                    // position X - 2. For X 5 that is position 3, which holds X 4. The first row,
                    // X 1, gives -1 and clears the arrow.
                    int preItemIndex = (int)volumeItem.X - 1 - 1;
                    if (preItemIndex < 0 || preItemIndex >= context.TradingKLineVolumes.CachePoints.Count)
                    {
                        context.TradingKLineVolumes.Arrow = string.Empty;
                    }
                    else
                    {
                        double preValue = (context.TradingKLineVolumes.CachePoints[preItemIndex] as VolumeItem).EndValue;
                        context.TradingKLineVolumes.Arrow = volumeItem.EndValue > preValue ? ArrowUp : ArrowDown;
                    }
                    // The colour follows the candle: rise when close is above open, fall
                    // otherwise, so an equal open and close counts as fall.
                    context.TradingKLineVolumes.Brush = volumeItem.Close > volumeItem.Open ? candleRiseBrushKey : candleFallBrushKey;
                }
            }
        }

        /// <summary>
        /// Updates the MA title texts at the crosshair using the context's decimal digits.
        /// </summary>
        private void CaculateMATitleValues(int index, SecurityChartKLineDataContext context)
        {
            int decimalDigit = context.DecimalDigit;
            foreach (ChartDrawingData item in context.MADatas)
            {
                TrendItem point = index == -1 ? item.CachePoints.LastOrDefault() as TrendItem : item.CachePoints.FirstOrDefault(p => p.X == index + 1) as TrendItem;
                if (point != null)
                {
                    item.Content = QuoteFieldConvers.GetMaValueText(point.Value, decimalDigit);
                }
                else
                {
                    // A missing point shows zero at that precision, for example "0.000" with three
                    // digits.
                    item.Content = 0.ToString($"F{decimalDigit}");
                }

                if (point != null)
                {
                    TrendItem prePoint = item.CachePoints.FirstOrDefault(p => p.X == point.X - 1) as TrendItem;
                    if (prePoint != null)
                    {
                        item.Arrow = point.Value > prePoint.Value ? ArrowUp : ArrowDown;
                    }
                    else
                    {
                        item.Arrow = String.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// BOLL titles use two decimals; the lookup and arrow rules match the other title methods.
        /// </summary>
        private void CaculateBOLLTitleValues(int index, SecurityChartKLineDataContext context)
        {
            foreach (ChartDrawingData item in context.BOLLDatas)
            {
                if (item.CachePoints != null)
                {
                    TrendItem point = index == -1 ? item.CachePoints.LastOrDefault() as TrendItem : item.CachePoints.FirstOrDefault(p => p.X == index + 1) as TrendItem;
                    if (point != null)
                    {
                        item.Content = point.Value.ToString("F2");
                    }
                    if (point != null)
                    {
                        TrendItem prePoint = item.CachePoints.FirstOrDefault(p => p.X == point.X - 1) as TrendItem;
                        if (prePoint != null)
                        {
                            item.Arrow = point.Value > prePoint.Value ? ArrowUp : ArrowDown;
                        }
                        else
                        {
                            item.Arrow = String.Empty;
                        }
                    }
                }
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// trading/qt caiji熊不显示的问题解决
        /// </summary>
        private int chartRootHashCode;

        public SecurityKLineChart()
        {
            InitializeComponent();
        }

        #endregion

        #region ProtectedMethod
        /// <summary>
        /// The base handling runs first, and a null security is then ignored. Otherwise the context
        /// records whether the new security's market supports ex-right adjustment.
        /// </summary>
        protected override void OnSecurityChanged(AvaloniaPropertyChangedEventArgs args)
        {
            base.OnSecurityChanged(args);
            Security security = (Security)args.NewValue;
            if (security == null)
            {
                return;
            }
            (DataContext as SecurityChartKLineDataContext).IsExRightAvailable = security.Market.IsExRightAvailable();
        }


        #endregion

        #region PrivateMehod



        /// <summary>
        /// Adds a plot to the hit-test list once and skips null. Contains and Add are separate
        /// calls, so the duplicate check holds only while additions come from a single thread.
        /// </summary>
        private void AddPlotToEventFactor(OxyPlot.Avalonia.Plot plot)
        {
            if (!plotList.Contains(plot) && plot != null)
            {
                plotList.Add(plot);
            }
        }

        /// <summary>
        /// Forwards a change of the chart bounds as a KLineChartSizeChanged operation, but only
        /// when the sender is this chart type.
        /// </summary>
        private void KLineChartSizeChanged(AvaloniaPropertyChangedEventArgs args)
        {
            if (args.Sender is not SecurityKLineChart kLineChart)
            {
                return;
            }

            // Both old and new values must be Rects and must differ, so a repeated identical size
            // sends nothing.
            if (args.NewValue is Rect newValue
                && args.OldValue is Rect oldValue
                && !oldValue.Equals(newValue))
            {
                PersonalEventArgs personalArgs = new PersonalEventArgs
                {
                    Args = newValue,
                    TypeOption = EventTypeOption.KLineChartSizeChanged
                };
                kLineChart.KLineChartOperation?.Execute(personalArgs);
            }
        }

        /// <summary>
        /// Waits one second after the pointer enters the MA icon and reports a hover action only if
        /// the pointer is still over the icon, so brief passes send nothing. As an async void
        /// handler nothing awaits it, so it catches and logs every exception itself.
        /// </summary>
        private async void MaIcon_PointerEnter(object sender, PointerEventArgs e)
        {
            try
            {
                await Task.Delay(1000);
                if (maIcon.IsPointerOver)
                {
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Left_value = CbasUserInput.mouseHover }, new string[] { "K线指标栏", "设置" });
                }
            }
            catch (Exception ex)
            {

                Logger.Warning(ex.Message + ex.StackTrace);
            }

        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        /// <summary>
        /// Returns the first plot whose local bounds contain the pointer, or null when none does.
        /// ConcurrentBag gives no defined enumeration order, so where plots overlap, which plot
        /// wins is not fixed.
        /// </summary>
        private OxyPlot.Avalonia.Plot GetTriggeredPlot(PointerEventArgs args)
        {
            return plotList.FirstOrDefault(it =>
            {
                var pos = args.GetPosition(it);
                var bounds = it.Bounds;
                // Edges count as inside: a plot 300 wide accepts X from 0 through 300.
                if (pos.X >= 0 && pos.X <= bounds.Width && pos.Y >= 0 && pos.Y <= bounds.Height)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            });
        }

        /// <summary>
        /// Entry point from the notifier for presses anywhere under the chart root. Presses are
        /// handled only while both the parent and this control are visible.
        /// </summary>
        private void PlotPointerPressedHandler(EventArgs args)
        {
            if (args is PointerEventArgs pointerEventArgs)
            {
                if (Parent?.IsVisible == true && ControlIsVisible)
                {
                    PlotPointerPressedHandler(GetTriggeredPlot(pointerEventArgs), pointerEventArgs);
                }
            }

        }

        /// <summary>
        /// A null sender from GetTriggeredPlot means the press missed every plot, and it is
        /// ignored.
        /// </summary>
        private void PlotPointerPressedHandler(object sender, PointerEventArgs e)
        {
            if (sender is OxyPlot.Avalonia.Plot)
            {
                // The move handler runs first, so the host receives the axis positions before the
                // press event itself.
                PlotPointerMovedHandler(sender, e);
                KLineDragArgs kLineDragArgs = new KLineDragArgs
                {
                    Position = e.GetPosition(this),
                    IsLeftButtonPressed = e.GetCurrentPoint(this).Properties.IsLeftButtonPressed,
                    IsHandled = e.Handled
                };
                PersonalEventArgs personalEventArgs = new PersonalEventArgs
                {
                    Args = kLineDragArgs,
                    TypeOption = EventTypeOption.KLinePointerPressed
                };
                KLineChartOperation?.Execute(personalEventArgs);
            }
        }

        /// <summary>
        /// Sets isHandleMove on every release, visible or not, so the next move event is dropped
        /// once.
        /// </summary>
        private void PointerReleasedHanlder(EventArgs args)
        {
            isHandleMove = true;
            if (args is PointerReleasedEventArgs pointerReleased)
            {
                if (Parent?.IsVisible == true && ControlIsVisible)
                {
                    // Left-button state comes from the button that started the press, because no
                    // button is held any more at release.
                    KLineDragArgs kLineDragArgs = new KLineDragArgs
                    {
                        Position = pointerReleased.GetPosition(this),
                        IsLeftButtonPressed = pointerReleased.InitialPressMouseButton == MouseButton.Left,
                        IsHandled = pointerReleased.Handled
                    };

                    PersonalEventArgs personalEventArgs = new PersonalEventArgs
                    {
                        Args = kLineDragArgs,
                        TypeOption = EventTypeOption.KLinePointerReleased
                    };
                    KLineChartOperation?.Execute(personalEventArgs);
                }
            }
        }

        private void PointerWheelChangedHandler(EventArgs args)
        {
            if (args is PointerWheelEventArgs pointerWheelEvent)
            {
                if (Parent?.IsVisible == true && ControlIsVisible)
                {
                    // The wheel event is marked handled before forwarding, so it does not bubble
                    // further while the chart is visible. The raw event args are passed on.
                    pointerWheelEvent.Handled = true;
                    PersonalEventArgs personalEventArgs = new PersonalEventArgs
                    {
                        Args = pointerWheelEvent,
                        TypeOption = EventTypeOption.KLinePointerWheelChanged
                    };
                    KLineChartOperation?.Execute(personalEventArgs);
                }
            }
        }

        /// <summary>
        /// Set on release and cleared by the next move. While it is set, that one move is ignored.
        /// </summary>
        private bool isHandleMove = false;

        /// <summary>
        /// Entry point from the notifier for moves. A move arriving right after a release is
        /// dropped once, and the rest go to the typed overload for the plot under the pointer.
        /// </summary>
        private void PlotPointerMovedHandler(EventArgs args)
        {
            if (isHandleMove)
            {
                //PointerPressed和增加plot 时会会触发move事件，避免起拉伸收缩作用
                isHandleMove = false;
                return;
            }
            if (args is PointerEventArgs eventArgs)
            {
                if (Parent?.IsVisible == true && ControlIsVisible)
                {
                    PlotPointerMovedHandler(GetTriggeredPlot(eventArgs), eventArgs);
                }
            }
        }

        /// <summary>
        /// Each move sends two operations: vertical info for the plot under the pointer, then
        /// horizontal info for the whole control. A null sender sends neither.
        /// </summary>
        private void PlotPointerMovedHandler(object sender, PointerEventArgs e)
        {
            if (sender is OxyPlot.Avalonia.Plot plot)
            {
                ChartYAxisCalcInfo yAxisInfo = new ChartYAxisCalcInfo();
                // Usable height is the plot height minus the top and bottom plot margins. A plot
                // 200 high with margins 10 and 20 gives 170.
                yAxisInfo.ActualHeight = plot.Bounds.Height - plot.PlotMargins.Bottom - plot.PlotMargins.Top;
                yAxisInfo.MousePostionY = e.GetPosition(plot).Y;
                // Axes[0] is treated as the value axis; its Minimum and Maximum give the range
                // that the pointer Y maps into.
                yAxisInfo.RangeMin = plot.Axes[0].Minimum;
                yAxisInfo.RangeMax = plot.Axes[0].Maximum;
                yAxisInfo.PlotName = plot.Name;
                ChartYAxisCalcInfo updatedArgs = yAxisInfo;
                PersonalEventArgs eventArgsyAxis = new PersonalEventArgs
                {
                    Args = updatedArgs,
                    TypeOption = EventTypeOption.KLineChartYAxisCalcInfoChanged
                };

                KLineChartOperation?.Execute(eventArgsyAxis);

                ChartXAxisCalcInfo XAxisInfo = new ChartXAxisCalcInfo();
                // Width and height are this control's, and the position is relative to this
                // control, not to the plot.
                XAxisInfo.Height = Bounds.Height;
                XAxisInfo.Width = Bounds.Width;
                XAxisInfo.Position = e.GetPosition(this);
                ChartXAxisCalcInfo updatedxInfo = XAxisInfo;
                PersonalEventArgs eventArgsxAxis = new PersonalEventArgs
                {
                    Args = updatedxInfo,
                    TypeOption = EventTypeOption.KLineChartXAxisCalcInfoChanged
                };
                KLineChartOperation?.Execute(eventArgsxAxis);
            }
        }

        /// <summary>
        /// Registers the four pointer handlers at priority E3, keyed by the hash code of the
        /// nearest chart root. The hash is stored so that detaching can remove the handlers with
        /// the same key. Without a chart root nothing is registered, but the base call still runs.
        /// </summary>
        protected override void PrivotecControlAttachedToVisualTree(object sender, VisualTreeAttachmentEventArgs e)
        {
            //trading/qt 数据清空的时候当前详情的kline显示为注册的能的ChartRoot
            IChartRoot chartRoot = this.GetParent<IChartRoot>();
            if (chartRoot != null)
            {
                chartRootHashCode = chartRoot.GetHashCode();
                chartEventNotify?.RegisterEvnet(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerOtherMoved), new ChartEventAndPriority(EnumPriorityLevel.E3, PlotPointerMovedHandler));
                chartEventNotify?.RegisterEvnet(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerWheelChanged), new ChartEventAndPriority(EnumPriorityLevel.E3, PointerWheelChangedHandler));
                chartEventNotify?.RegisterEvnet(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerOtherPressed), new ChartEventAndPriority(EnumPriorityLevel.E3, PlotPointerPressedHandler));
                chartEventNotify?.RegisterEvnet(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerReleased), new ChartEventAndPriority(EnumPriorityLevel.E3, PointerReleasedHanlder));
            }
            base.PrivotecControlAttachedToVisualTree(sender, e);
        }

        protected override void PrivotecControlDetachedFromVisualTree(object sender, VisualTreeAttachmentEventArgs e)
        {
            // Removal uses the stored hash code. Each call builds a new ChartEventAndPriority, so
            // finding the registered entry depends on how the notifier compares these objects.
            chartEventNotify?.RemoveEvent(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerOtherMoved), new ChartEventAndPriority(EnumPriorityLevel.E3, PlotPointerMovedHandler));
            chartEventNotify?.RemoveEvent(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerWheelChanged), new ChartEventAndPriority(EnumPriorityLevel.E3, PointerWheelChangedHandler));
            chartEventNotify?.RemoveEvent(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerOtherPressed), new ChartEventAndPriority(EnumPriorityLevel.E3, PlotPointerPressedHandler));
            chartEventNotify?.RemoveEvent(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerReleased), new ChartEventAndPriority(EnumPriorityLevel.E3, PointerReleasedHanlder));
            base.PrivotecControlDetachedFromVisualTree(sender, e);
        }

        /// <summary>
        /// Market changes are forwarded only while the control and its parent are visible; hidden
        /// charts ignore them.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (Parent?.IsVisible == true && ControlIsVisible)
            {
                MarketChangedCommand?.Execute(market);
            }
        }

        /// <summary>
        /// Does nothing without an indicator configuration. Otherwise it reapplies the MA style for
        /// the current period and redraws the main plot, then starts data refresh only while
        /// visible.
        /// </summary>
        public override void StartRefreshData()
        {
            if (Indicators == null)
            {
                return;
            }
            DrabeTia.Glue.Indicator showIndicator = Indicators.ToList().FirstOrDefault((i => i.Name == "MA" && i.Period == Period));
            RefreshIndicatorStyle(showIndicator);
            // False keeps the grid rows unchanged, since MA draws on the main plot.
            RefreshSwitchStyle(showIndicator, false);
            RefreshPlotByIndicator(showIndicator);

            if (Parent?.IsVisible == true && ControlIsVisible)
            {
                StartRefreshDataCommand?.Execute(null);
            }
        }

        /// <summary>
        /// Stops data refresh whether or not the control is visible.
        /// </summary>
        public override void StopRefreshData()
        {
            StopRefreshDataCommand?.Execute(null);
        }

        /// <summary>
        /// Same one-second hover check as the MA icon handler, reporting the volume panel.
        /// </summary>
        private async void VolumePanel_Hover(object sender, Avalonia.Input.PointerEventArgs e)
        {
            try
            {
                await Task.Delay(1000);
                if ((sender as IControl).IsPointerOver)
                {
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Left_value = CbasUserInput.mouseHover }, new string[] { "K线指标栏", "成交额" });
                }
            }
            catch (Exception ex)
            {

                Logger.Warning(ex.Message + ex.StackTrace);
            }

        }

        /// <summary>
        /// Same one-second hover check, reporting the MA panel.
        /// </summary>
        private async void MAPanel_Hover(object sender, Avalonia.Input.PointerEventArgs e)
        {
            try
            {
                await Task.Delay(1000);
                if ((sender as IControl).IsPointerOver)
                {
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Left_value = CbasUserInput.mouseHover }, new string[] { "K线指标栏", "均线" });
                }
            }
            catch (Exception ex)
            {

                Logger.Warning(ex.Message + ex.StackTrace);
            }

        }

        /// <summary>
        /// Same one-second hover check, reporting the KDJ panel.
        /// </summary>
        private async void kdjPanel_Hover(object sender, Avalonia.Input.PointerEventArgs e)
        {
            try
            {
                await Task.Delay(1000);
                if ((sender as IControl).IsPointerOver)
                {
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Left_value = CbasUserInput.mouseHover }, new string[] { "K线指标栏", "KDJ" });
                }
            }
            catch (Exception ex)
            {

                Logger.Warning(ex.Message + ex.StackTrace);
            }

        }

        /// <summary>
        /// Same one-second hover check, reporting the MACD panel.
        /// </summary>
        private async void MACDPanel_Hover(object sender, Avalonia.Input.PointerEventArgs e)
        {
            try
            {
                await Task.Delay(1000);
                if ((sender as IControl).IsPointerOver)
                {
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Left_value = CbasUserInput.mouseHover }, new string[] { "K线指标栏", "MACD" });
                }
            }
            catch (Exception ex)
            {

                Logger.Warning(ex.Message + ex.StackTrace);
            }

        }

        /// <summary>
        /// Same one-second hover check, reporting the BOLL panel.
        /// </summary>
        private async void BOLLPanel_Hover(object sender, Avalonia.Input.PointerEventArgs e)
        {
            try
            {
                await Task.Delay(1000);
                if ((sender as IControl).IsPointerOver)
                {
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Left_value = CbasUserInput.mouseHover }, new string[] { "K线指标栏", "BOLL" });
                }
            }
            catch (Exception ex)
            {

                Logger.Warning(ex.Message + ex.StackTrace);
            }

        }

        /// <summary>
        /// Redraws the plots selected by the MainPlotPart flags, which combine with |. Each set
        /// flag invalidates one plot on the UI thread. KLine and Zhuan9 both target the main plot,
        /// so passing both invalidates it twice.
        /// </summary>
        private void PlotAllChart(MainPlotPart refreshPart)
        {
            if ((refreshPart & MainPlotPart.KLine) > 0)
            {
                BeginInvoke(() =>
                {
                    // InvalidatePlot(false) asks OxyPlot to redraw without re-reading the series
                    // data.
                    candleMainPlot?.ActualModel.InvalidatePlot(false);
                });
            }

            if ((refreshPart & MainPlotPart.Volume) > 0)
            {
                BeginInvoke(() =>
                {
                    candleVolumePlot?.ActualModel.InvalidatePlot(false);
                });
            }
            if ((refreshPart & MainPlotPart.MACD) > 0)
            {
                BeginInvoke(() =>
                {
                    candleMacdPlot?.ActualModel.InvalidatePlot(false);
                });
            }
            if ((refreshPart & MainPlotPart.KDJ) > 0)
            {
                BeginInvoke(() =>
                {
                    candleKdjPlot?.ActualModel.InvalidatePlot(false);
                });
            }
            if ((refreshPart & MainPlotPart.BOLL) > 0)
            {
                BeginInvoke(() =>
                {
                    candleBollPlot?.ActualModel.InvalidatePlot(false);
                });
            }

            if ((refreshPart & MainPlotPart.Zhuan9) > 0)
            {
                BeginInvoke(() =>
                {
                    candleMainPlot?.ActualModel.InvalidatePlot(false);
                });
            }
        }

        /// <summary>
        /// 根据修改的指标刷新
        /// </summary>
        /// <param name="indicator"></param>
        private void RefreshPlotByIndicator(Glue.Indicator indicator)
        {
            // Names outside these cases leave every plot as it is.
            switch (indicator.Name)
            {
                case "MA":
                    PlotAllChart(MainPlotPart.KLine);
                    break;
                case "Volume":
                    PlotAllChart(MainPlotPart.Volume);
                    break;
                case "MACD":
                    PlotAllChart(MainPlotPart.MACD);
                    break;
                case "KDJ":
                    PlotAllChart(MainPlotPart.KDJ);
                    break;
                case "BOLL":
                    PlotAllChart(MainPlotPart.BOLL);
                    break;
                case "Zhuan9":
                    PlotAllChart(MainPlotPart.Zhuan9);
                    break;
            }
        }

        /// <summary>
        /// 成交量按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VolumeSwitchClick(object sender, RoutedEventArgs e)
        {
            // Volume, MACD and KDJ have their own rows, so toggling one rebuilds all data from the
            // cache, which computes the newly shown series.
            IndicatorStatusSwitch("Volume");
            RefreshData(cacheTradingKLineData);
        }

        /// <summary>
        /// 均线按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MASwitchClick(object sender, RoutedEventArgs e)
        {
            // MA needs only a main plot redraw, because IndicatorStatusSwitch has already
            // reapplied its style.
            IndicatorStatusSwitch("MA");
            PlotAllChart(MainPlotPart.KLine);
        }

        /// <summary>
        /// 神奇九转按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Zhuan9SwitchClick(object sender, RoutedEventArgs e)
        {
            // The hint popup is closed first, whatever happens next.
            Close9ZhuanPop();
            // Guests who need an invitation get the invitation command and a reported action. The
            // indicator is not toggled for them.
            if (DataCenter.Current.UserToken.IsGuest && FunctionSwitchHelper.GetInstance().IsNeedGuestInvitation)
            {
                OpenInvitation?.Execute(null);
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "游客", "神奇九转" });
                return;
            }
            var button = this.FindControl<PopupShieldButton>("ButtonZhuan9");
            if (button != null)
            {
                button.IsMark = false;
            }
            // Marks the feature as used, which clears the button mark through
            // OnIs9ZhuanUsedChanged for non-guests.
            Is9ZhuanUsed = true;
            IndicatorStatusSwitch("Zhuan9");
            PlotAllChart(MainPlotPart.KLine);
        }

        /// <summary>
        /// 神奇九转按钮停留，显示提示时间计时器开始
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PointerStartTimer(object? sender, PointerEventArgs e)
        {
            // Stopping, detaching and reattaching restarts the delay and keeps exactly one handler
            // attached, however many times the pointer enters.
            _zhuan9Timer.Stop();
            _zhuan9Timer.Elapsed -= _zhuan9Timer_Elapsed;
            _zhuan9Timer.Elapsed += _zhuan9Timer_Elapsed;
            _zhuan9Timer.Start();
        }

        /// <summary>
        /// 神奇九转按钮停留，显示提示时间计时器计时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _zhuan9Timer_Elapsed(object? sender, ElapsedEventArgs e)
        {
            // Stops and detaches so the handler runs once per hover. System.Timers.Timer raises
            // Elapsed on a pool thread unless a synchronizing object is set, so the button text is
            // changed through the UI dispatcher.
            _zhuan9Timer.Stop();
            _zhuan9Timer.Elapsed -= _zhuan9Timer_Elapsed;
            Dispatcher.UIThread.InvokeAsync(() =>
            {
                // Open9ZhuanUrlClick later passes this text to OpenZhuan9Url.
                _zhuan9Button.Content = "神奇九转";
            }, DispatcherPriority.Normal);

        }

        /// <summary>
        /// 窗口失去焦点，隐藏提示气泡
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SecurityTrendChart_Deactivated(object? sender, EventArgs e)
        {
            Close9ZhuanPop();
        }

        /// <summary>
        /// 鼠标脱离气泡，关闭气泡提示框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _zhuan9Popup_PointerLeave(object sender, PointerEventArgs e)
        {
            Close9ZhuanPop();
        }

        /// <summary>
        /// 神奇九原url地址点击，打开浏览器跳转
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Open9ZhuanUrlClick(object? sender, RoutedEventArgs e)
        {
            Close9ZhuanPop();
            // Passes the button's current content as a string, or null when the content is not a
            // string.
            OpenZhuan9Url?.Execute((_zhuan9Button.Content as string));
        }

        /// <summary>
        /// 隐藏提示气泡
        /// </summary>
        private void Close9ZhuanPop()
        {
            // The popup is closed through the dispatcher, so this method can be called from any
            // thread. The timer and window handlers are detached directly.
            Dispatcher.UIThread.InvokeAsync(() =>
            {
                _zhuan9Popup.IsOpen = false;
            }, DispatcherPriority.Normal);
            //关闭计时器
            _zhuan9Timer.Elapsed -= _zhuan9Timer_Elapsed;
            _zhuan9Timer.Stop();
            //窗口失去焦点停止监听
            (this.VisualRoot as Window).Deactivated -= SecurityTrendChart_Deactivated;
        }

        /// <summary>
        /// MACD按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MACDSwitchClick(object sender, RoutedEventArgs e)
        {
            IndicatorStatusSwitch("MACD");
            RefreshData(cacheTradingKLineData);
        }

        /// <summary>
        /// KDJ按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void KdjSwitchClick(object sender, RoutedEventArgs e)
        {
            IndicatorStatusSwitch("KDJ");
            RefreshData(cacheTradingKLineData);
        }

        /// <summary>
        /// boll按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BOLLSwitchClick(object sender, RoutedEventArgs e)
        {
            // BOLL draws on the main plot from BOLLDatas, so it needs both a data rebuild and a
            // main plot redraw.
            IndicatorStatusSwitch("BOLL");
            RefreshData(cacheTradingKLineData);
            PlotAllChart(MainPlotPart.KLine);
        }

        /// <summary>
        /// 指标开关
        /// </summary>
        /// <param name="indicatorName"></param>
        private void IndicatorStatusSwitch(string indicatorName)
        {
            // Looks up the entry for the current period; the lookup for Zhuan9 is replaced just
            // below.
            var indicator = Indicators.FirstOrDefault(i => i.Name == indicatorName && i.Period == Period);

            if (indicatorName == "Zhuan9")//神奇九转有的时段含有除数字1之外的字母，特殊处理
            {
                // Takes the first Zhuan9 entry of any period.
                indicator = Indicators.FirstOrDefault(i => i.Name == indicatorName);
            }

            // The shared show flag is flipped first, and every case below reads this new value.
            bool isShow = !Indicators.KlineIndicatorStatus[indicatorName].IsShow;
            Indicators.KlineIndicatorStatus[indicatorName].IsShow = isShow;

            // Volume, MACD and KDJ toggle their own rows. MA, BOLL and Zhuan9 share the main plot:
            // switching one on clears the show flags of the other two and greys their buttons.
            switch (indicatorName)
            {
                case "Volume":
                    (this.Context as SecurityChartKLineDataContext).IsShowVolume = isShow;
                    // With ifMainPlot left at its default of true, the indicator's grid row is
                    // also set to 3* or 0.
                    RefreshSwitchStyle(indicator);
                    Privotec.Cbas.PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "K线指标栏", !Indicators.KlineIndicatorStatus[indicatorName].IsShow ? "成交量关闭" : "成交量打开" });
                    break;
                case "MACD":
                    (this.Context as SecurityChartKLineDataContext).IsShowMACD = isShow;
                    RefreshSwitchStyle(indicator);
                    Privotec.Cbas.PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "K线指标栏", Indicators.KlineIndicatorStatus[indicatorName].IsShow ? "MACD打开" : "MACD关闭" });
                    break;
                case "KDJ":
                    (this.Context as SecurityChartKLineDataContext).IsShowKDJ = isShow;
                    RefreshSwitchStyle(indicator);
                    Privotec.Cbas.PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "K线指标栏", Indicators.KlineIndicatorStatus[indicatorName].IsShow ? "KDJ打开" : "KDJ关闭" });
                    break;
                case "BOLL":
                    if (isShow)
                    {
                        // Others are cleared only when one of them is on. For example, with MA on,
                        // pressing BOLL turns MA and Zhuan9 off and reapplies MA's style so its
                        // lines hide.
                        if ((this.Context as SecurityChartKLineDataContext).IsShowMA || (this.Context as SecurityChartKLineDataContext).IsShowZhuan9)
                        {
                            (this.Context as SecurityChartKLineDataContext).IsShowMA = false;
                            (this.Context as SecurityChartKLineDataContext).IsShowZhuan9 = false;

                            var showMAIndicator = Indicators.ToList().FirstOrDefault((i => i.Name == "MA" && i.Period == Period));
                            Indicators.KlineIndicatorStatus[showMAIndicator.Name].IsShow = false;
                            RefreshSwitchStyle(showMAIndicator, false);

                            showMAIndicator = Indicators.ToList().FirstOrDefault((i => i.Name == "Zhuan9"));
                            Indicators.KlineIndicatorStatus[showMAIndicator.Name].IsShow = false;
                            RefreshSwitchStyle(showMAIndicator, false);

                            showMAIndicator = Indicators.ToList().FirstOrDefault((i => i.Name == "MA" && i.Period == Period));
                            // Reapplying the MA style copies the now false show flag into each MA
                            // line's IsVisible.
                            RefreshIndicatorStyle(showMAIndicator);
                        }
                    }
                    (this.Context as SecurityChartKLineDataContext).IsShowBOLL = isShow;
                    // Tells the host that custom indicator data changed, once the context flags
                    // are final.
                    KLineChartOperation?.Execute(new PersonalEventArgs() { TypeOption = EventTypeOption.KLineCustomDataChanged });
                    // False leaves the grid rows untouched, since BOLL draws on the main plot.
                    RefreshSwitchStyle(indicator, false);
                    Privotec.Cbas.PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "K线指标栏", Indicators.KlineIndicatorStatus[indicatorName].IsShow ? "BOLL打开" : "BOLL关闭" });
                    break;
                case "MA":
                    if (isShow)
                    {
                        // Mirrors the BOLL case: turning MA on clears BOLL and Zhuan9, then
                        // reapplies BOLL's style so its lines hide.
                        if ((this.Context as SecurityChartKLineDataContext).IsShowBOLL || (this.Context as SecurityChartKLineDataContext).IsShowZhuan9)
                        {
                            (this.Context as SecurityChartKLineDataContext).IsShowBOLL = false;
                            (this.Context as SecurityChartKLineDataContext).IsShowZhuan9 = false;
                            var showBOLLIndicator = Indicators.ToList().FirstOrDefault((i => i.Name == "BOLL" && i.Period == Period));
                            Indicators.KlineIndicatorStatus[showBOLLIndicator.Name].IsShow = false;
                            RefreshSwitchStyle(showBOLLIndicator, false);

                            showBOLLIndicator = Indicators.ToList().FirstOrDefault((i => i.Name == "Zhuan9"));
                            Indicators.KlineIndicatorStatus[showBOLLIndicator.Name].IsShow = false;
                            RefreshSwitchStyle(showBOLLIndicator, false);

                            showBOLLIndicator = Indicators.ToList().FirstOrDefault((i => i.Name == "BOLL" && i.Period == Period));
                            RefreshIndicatorStyle(showBOLLIndicator);
                        }
                    }
                    (this.Context as SecurityChartKLineDataContext).IsShowMA = isShow;
                    KLineChartOperation?.Execute(new PersonalEventArgs() { TypeOption = EventTypeOption.KLineCustomDataChanged });
                    RefreshSwitchStyle(indicator, false);
                    Privotec.Cbas.PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "K线指标栏", Indicators.KlineIndicatorStatus[indicatorName].IsShow ? "MA打开" : "MA关闭" });
                    break;
                case "Zhuan9":
                    if (isShow)
                    {
                        // Turning Zhuan9 on clears MA and BOLL; the BOLL style is then reapplied
                        // so its lines hide.
                        if ((this.Context as SecurityChartKLineDataContext).IsShowBOLL || (this.Context as SecurityChartKLineDataContext).IsShowMA)
                        {
                            (this.Context as SecurityChartKLineDataContext).IsShowBOLL = false;
                            (this.Context as SecurityChartKLineDataContext).IsShowMA = false;
                            var showMAIndicator = Indicators.ToList().FirstOrDefault((i => i.Name == "MA" && i.Period == Period));
                            Indicators.KlineIndicatorStatus[showMAIndicator.Name].IsShow = false;
                            RefreshSwitchStyle(showMAIndicator, false);
                            var showBOLLIndicator = Indicators.ToList().FirstOrDefault((i => i.Name == "BOLL" && i.Period == Period));
                            Indicators.KlineIndicatorStatus[showBOLLIndicator.Name].IsShow = false;
                            RefreshSwitchStyle(showBOLLIndicator, false);

                            var showMAMABOLLIndicator = Indicators.ToList().FirstOrDefault((i => i.Name == "BOLL" && i.Period == Period));
                            RefreshIndicatorStyle(showMAMABOLLIndicator);
                        }
                    }
                    (this.Context as SecurityChartKLineDataContext).IsShowZhuan9 = isShow;
                    KLineChartOperation?.Execute(new PersonalEventArgs() { TypeOption = EventTypeOption.KLineCustomDataChanged });
                    RefreshSwitchStyle(indicator, false);
                    Privotec.Cbas.PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "K线指标栏", Indicators.KlineIndicatorStatus[indicatorName].IsShow ? "神奇九转打开" : "神奇九转关闭" });
                    break;
            }

            // Reapplies the toggled indicator's own style, which copies its new show flag into its
            // series.
            RefreshIndicatorStyle(indicator);

            // Every plot is redrawn, because the toggle may have changed several of them.
            PlotAllChart(MainPlotPart.KLine | MainPlotPart.Volume | MainPlotPart.MACD | MainPlotPart.KDJ | MainPlotPart.BOLL | MainPlotPart.Zhuan9);
        }

        /// <summary>
        /// 刷新指标标题样式
        /// </summary>
        /// <param name="indicator"></param>
        private void RefreshSwitchStyle(DrabeTia.Glue.Indicator indicator, bool ifMainPlot = true)
        {
            // Names missing from KlineIndicatorStatus are ignored.
            if (!Indicators.KlineIndicatorStatus.ContainsKey(indicator.Name))
            {
                return;
            }
            // Status indexes are 1-based: Index 2 selects the second child of switchPanel.
            int index = Indicators.KlineIndicatorStatus[indicator.Name].Index - 1;
            var component = switchPanel.Children[index] as ShieldButton;
            GridLength gridLength = GridLength.Parse("0");
            if (Indicators.KlineIndicatorStatus[indicator.Name].IsShow)
            {
                component.Background = btnActiveBrushkey;
                component.IsChecked = true;
                // Buttons from the fourth on only change colour; the first three also drive grid
                // rows.
                if (index >= 3)
                {
                    return;
                }
                gridLength = GridLength.Parse("3*");
            }
            else
            {
                component.Background = btnInactiveBrushkey;
                component.IsChecked = false;
                if (index >= 3)
                {
                    return;
                }
                gridLength = GridLength.Parse("0");
            }

            if (ifMainPlot)
            {
                // Row index + 1 belongs to the button, so the first button (index 0) sizes row 1.
                // The value 3* shares space by weight with the other star rows, and 0 hides the
                // row.
                mainGrid.RowDefinitions[index + 1].Height = gridLength;
            }
        }

        /// <summary>
        /// 阻断MACD标题栏点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MacdTitlePanel_Tapped(object sender, RoutedEventArgs e)
        {
            // Marking the tap handled keeps it from reaching the chart underneath.
            e.Handled = true;
        }

        /// <summary>
        /// 阻断主图标题栏点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SwitchPanel_Tapped(object sender, RoutedEventArgs e)
        {
            // Marking the tap handled keeps it from reaching the chart underneath.
            e.Handled = true;
        }

        /// <summary>
        /// 阻断主图标题栏PointerPressed事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void KLineTitlePanelPointerPressed(object sender, RoutedEventArgs e)
        {
            // Marking the press handled keeps it from starting chart interaction.
            e.Handled = true;
        }

        private void KLineDoubleTapped(object sender, RoutedEventArgs e)
        {
            // Marking the double tap handled keeps it from reaching handlers further up.
            e.Handled = true;
        }

        /// <summary>
        /// Trading主页面K线图上设置按钮点击(设置,复权功能)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void KLineButtonClick(object sender, RoutedEventArgs e)
        {
            // The icon's Tag must be set; its string form becomes the event identity.
            string identity = ((sender as PrivotecIcon).Tag).ToString();
            PersonalEventArgs args = new PersonalEventArgs
            {
                TypeOption = EventTypeOption.KLineCustomEvent,
                Args = new ChartCustomEventArgs
                {
                    Identity = identity
                },
            };
            KLineChartOperation?.Execute(args);
            // Marked handled after forwarding, so the click stops here.
            e.Handled = true;
        }

        /// <summary>
        /// Raises the same custom event as the icon click, with the identity given as a string and
        /// without marking anything handled.
        /// </summary>
        private void KLineExRightChanged(string identity)
        {
            PersonalEventArgs args = new PersonalEventArgs
            {
                TypeOption = EventTypeOption.KLineCustomEvent,
                Args = new ChartCustomEventArgs
                {
                    Identity = identity
                },
            };
            KLineChartOperation?.Execute(args);
        }

        private void OnKLineExRightChangedCommand(string args)
        {
            KLineExRightChanged(args);
        }

        /// <summary>
        /// Reacts only to changes on this instance. Guests always see the mark; other users see it
        /// until the feature has been used.
        /// </summary>
        private void OnIs9ZhuanUsedChanged(AvaloniaPropertyChangedEventArgs<bool> arg)
        {
            if (arg.Sender == this)
            {
                if (DataCenter.Current.UserToken.IsGuest)
                {
                    _zhuan9Button.IsMark = true;
                    return;
                }
                _zhuan9Button.IsMark = !arg.NewValue.Value;
            }
        }

        /// <summary>
        /// Trading主页面K线图上设置按钮点击(设置,复权功能)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SettingClick(object sender, RoutedEventArgs e)
        {

            // The Tag becomes the identity. The action reported below uses the identity before any
            // redirect.
            string identity = ((sender as PrivotecIcon).Tag).ToString();

            Privotec.Cbas.PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "K线指标栏", "指标说明", identity });

            // The MA gear stands for whatever occupies the main plot, so it opens the BOLL or
            // Zhuan9 settings when one of those is shown.
            if (identity == "MA")
            {
                if ((this.Context as SecurityChartKLineDataContext).IsShowBOLL)
                {
                    identity = "BOLL";
                }
                else if ((this.Context as SecurityChartKLineDataContext).IsShowZhuan9)
                {
                    identity = "Zhuan9";
                }
            }
            // An identity with no entry for the current period opens nothing.
            var indicator = Indicators.FirstOrDefault(i => i.Name == identity && i.Period == Period);
            if (indicator == null)
            {
                return;
            }
            // Zhuan9 uses the simple window and adds no overlay. Closing still calls
            // RemoveBlockPanel, and removing a child that is not in the grid does nothing.
            if (identity == "Zhuan9")
            {
                IndicatorConfigSimpleWindow configWindow = new IndicatorConfigSimpleWindow()
                {
                    Indicator = indicator,
                    Period = Period,
                    IndicatorStatus = Indicators.KlineIndicatorStatus[indicator.Name]
                };

                configWindow.Closed += (p, r) =>
                {
                    RemoveBlockPanel();
                };
                // ShowDialog returns a task that is not awaited, so this method returns while the
                // dialog is still open.
                configWindow.ShowDialog((Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime).MainWindow);
            }
            else
            {
                // The commit callback copies the edited values into the matching entries: only the
                // current period, or every period of this indicator when applyToAllPeriod is true.
                // Parameters and styles are matched by position, and only values that differ are
                // assigned.
                IndicatorConfigWindow configWindow = new IndicatorConfigWindow()
                {
                    CommitIndicator = (ind, applyToAllPeriod) =>
                    {
                        //所有周期X公式应用
                        foreach (var key in Indicators.Where(i => i.Name == identity && (i.Period == Period || applyToAllPeriod)))
                        {
                            //参数
                            for (int para = 0; para < ind.Parameters.Count; para++)
                            {
                                if (key.Parameters[para].Value != ind.Parameters[para].Value)
                                {
                                    key.Parameters[para].Value = ind.Parameters[para].Value;
                                }
                            }
                            //样式
                            for (int sty = 0; sty < ind.Styles.Count; sty++)
                            {
                                if (key.Styles[sty].IsVisible != ind.Styles[sty].IsVisible)
                                {
                                    key.Styles[sty].IsVisible = ind.Styles[sty].IsVisible;
                                }
                                if (key.Styles[sty].StrokeColor != ind.Styles[sty].StrokeColor)
                                {
                                    key.Styles[sty].StrokeColor = ind.Styles[sty].StrokeColor;
                                }
                                if (key.Styles[sty].StrokeThickness != ind.Styles[sty].StrokeThickness)
                                {
                                    key.Styles[sty].StrokeThickness = ind.Styles[sty].StrokeThickness;
                                }
                            }
                        }

                        // After the copy, the host is notified, then parameters are recomputed,
                        // styles reapplied and the affected plot redrawn. This order lets the
                        // redraw see the new data.
                        KLineChartOperation?.Execute(new PersonalEventArgs() { TypeOption = EventTypeOption.KLineCustomDataChanged });

                        // Uses the indicator captured when the window opened, which is one of the
                        // current-period entries just updated.
                        RefreshIndicatorPara(indicator);
                        RefreshIndicatorStyle(indicator);
                        RefreshPlotByIndicator(indicator);
                    },

                    Indicator = indicator,
                    IndicatorStatus = Indicators.KlineIndicatorStatus[indicator.Name],
                    Period = Period
                };
                // The overlay is added before the dialog shows and removed when it closes.
                AddBlockPanel();
                configWindow.Closed += (v, y) =>
                {
                    RemoveBlockPanel();
                };

                configWindow.ShowDialog((Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime).MainWindow);
            }
        }

        /// <summary>
        /// Adds a grid over the row of the main window's tab control, with a white background at
        /// opacity 0, so it covers the tab area while a dialog is open.
        /// </summary>
        private void AddBlockPanel()
        {
            var grid = (Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime).MainWindow.FindControl<Grid>("mainWindowGrid");
            var tabControl = grid.FindControl<TabControl>("mainWindowTab");
            // One overlay instance is reused across dialogs.
            gridBlock = gridBlock ?? new Grid();
            gridBlock.Background = new SolidColorBrush(Colors.White, 1);
            gridBlock.Opacity = 0;
            gridBlock.SetValue(Grid.RowProperty, Grid.GetRow(tabControl));
            gridBlock.Name = "blockGrid";
            grid.Children.Add(gridBlock);
        }

        /// <summary>
        /// Skips when no overlay was ever created; otherwise removes it from the main grid.
        /// </summary>
        private void RemoveBlockPanel()
        {
            if (gridBlock != null)
            {
                var grid = (Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime).MainWindow.FindControl<Grid>("mainWindowGrid");
                grid.Children.Remove(gridBlock);
            }
        }

        /// <summary>
        /// Copies the indicator's show flag into the context, and its style list onto the data
        /// items and plot series. Styles map to items by position; MACD starts at 1 because item 0
        /// is the histogram, which has no style. For Zhuan9, only the flag is set.
        /// </summary>
        private void RefreshIndicatorStyle(DrabeTia.Glue.Indicator indicator)
        {
            SecurityChartKLineDataContext context = this.Context as SecurityChartKLineDataContext;
            switch (indicator.Name)
            {
                case "MA":
                    context.IsShowMA = Indicators.KlineIndicatorStatus[indicator.Name].IsShow;
                    var mainPlot = this.FindControl<OxyPlot.Avalonia.Plot>("CandleMain");
                    RefreshOxyPlotStyle(context.MADatas, mainPlot);
                    break;
                case "Volume":
                    context.IsShowVolume = Indicators.KlineIndicatorStatus[indicator.Name].IsShow;
                    var volumePlot = this.FindControl<OxyPlot.Avalonia.Plot>("CandleVolume");
                    RefreshOxyPlotStyle(context.VolumeMADatas, volumePlot);
                    break;
                case "MACD":
                    context.IsShowMACD = Indicators.KlineIndicatorStatus[indicator.Name].IsShow;
                    var MACDPlot = this.FindControl<OxyPlot.Avalonia.Plot>("CandleMACD");
                    RefreshOxyPlotStyle(context.MACDDatas, MACDPlot, 1);
                    break;
                case "KDJ":
                    context.IsShowKDJ = Indicators.KlineIndicatorStatus[indicator.Name].IsShow;
                    var KDJPlot = this.FindControl<OxyPlot.Avalonia.Plot>("CandleKDJ");
                    RefreshOxyPlotStyle(context.KDJDatas, KDJPlot);
                    break;
                case "BOLL":
                    context.IsShowBOLL = Indicators.KlineIndicatorStatus[indicator.Name].IsShow;
                    // BOLL lines share the main plot with MA lines, so only trend series tagged
                    // BOLL are styled.
                    var trendseries = this.FindControl<OxyPlot.Avalonia.Plot>("CandleMain").Series
                        .Where(item =>
                        {
                            if (item is OxyPlot.Avalonia.TrendSeries)
                            {
                                if (item.Tag?.ToString() == "BOLL")
                                {
                                    return true;
                                }
                            }
                            return false;

                        }).Select(item => item as OxyPlot.Avalonia.TrendSeries).ToList();

                    RefreshOxyPlotSeriesStyle(context.BOLLDatas, trendseries);
                    break;
                case "Zhuan9":
                    context.IsShowZhuan9 = Indicators.KlineIndicatorStatus[indicator.Name].IsShow;
                    break;
            }

            // Collects the plot's trend series in order, so series i pairs with style i.
            void RefreshOxyPlotStyle(List<ChartDrawingData> datas, OxyPlot.Avalonia.Plot plot, int MADataOffset = 0)
            {
                var lstSeries = plot.Series
                    .Where(s => s is OxyPlot.Avalonia.TrendSeries)
                    .Select(s => (OxyPlot.Avalonia.TrendSeries)s)
                    .ToList();
                RefreshOxyPlotSeriesStyle(datas, lstSeries, MADataOffset);
            }

            // Stops at the first null style. Visibility needs both the style flag and the
            // indicator's show flag. For MACD with offset 1, item 1 (DIFF) takes style 0 and
            // series 0.
            void RefreshOxyPlotSeriesStyle(List<ChartDrawingData> datas, List<OxyPlot.Avalonia.TrendSeries> lstSeries, int MADataOffset = 0)
            {
                for (int i = MADataOffset; i < datas.Count; i++)
                {
                    ChartDrawingData data = datas[i];
                    DrabeTia.Glue.IndicatorStyle style = indicator.Styles[i - MADataOffset];
                    if (style == null)
                    {
                        return;
                    }
                    data.IsVisible = style.IsVisible && Indicators.KlineIndicatorStatus[indicator.Name].IsShow;
                    data.Brush = Brush.Parse(style.StrokeColor);
                    var series = lstSeries[i - MADataOffset];
                    if (series != null)
                    {
                        series.StrokeThickness = style.StrokeThickness;
                    }
                }
            }
        }

        /// <summary>
        /// 刷新指标参数
        /// </summary>
        /// <param name="indicator"></param>
        private void RefreshIndicatorPara(DrabeTia.Glue.Indicator indicator)
        {
            // Recomputes one indicator's data from the currently bound snapshot. The caller then
            // restyles and redraws.
            SecurityChartKLineDataContext context = (SecurityChartKLineDataContext)this.DataContext;

            switch (indicator.Name)
            {
                case "MA":
                    context.MADatas = CalculateMA(TradingKLineDatas.KLineDatas.Select(d => d.TradingClose).ToList(), TradingKLineDatas.OffSet, "MA");
                    break;
                case "Volume":
                    context.VolumeMADatas = CalculateMA(TradingKLineDatas.KLineDatas.Select(d => (double)d.TradingVolume).ToList(), TradingKLineDatas.OffSet, "Volume");
                    break;
                case "MACD":
                    context.MACDDatas = CalculateMACD(TradingKLineDatas.KLineDatas.Select(d => d.TradingClose).ToArray(), TradingKLineDatas.KLineDatas.Select(d => d.TradingOpen).ToArray(), TradingKLineDatas.OffSet);
                    break;
                case "KDJ":
                    context.KDJDatas = CalculateKDJ(TradingKLineDatas.KLineDatas.Select(d => d.TradingClose).ToArray(), TradingKLineDatas.KLineDatas.Select(d => d.TradingHigh).ToArray(), TradingKLineDatas.KLineDatas.Select(d => d.TradingLow).ToArray(), TradingKLineDatas.OffSet);
                    break;
                case "BOLL":
                    context.BOLLDatas = CalculateBoll(TradingKLineDatas.KLineDatas.Select(d => d.TradingClose).ToArray(), TradingKLineDatas.OffSet);
                    break;

                case "Zhuan9":
                    // Passes the snapshot's KLineStep; Calculate9Zhuan also reads KLineStep from
                    // the context for its point list.
                    context.Zhuan9Datas = Calculate9Zhuan(TradingKLineDatas.KLineDatas.Select(d => d.TradingClose).ToArray(), TradingKLineDatas.KLineDatas.Select(d => d.TradingHigh).ToArray(), TradingKLineDatas.KLineDatas.Select(d => d.TradingLow).ToArray(), TradingKLineDatas.OffSet, TradingKLineDatas.KLineStep);
                    break;
            }
        }

        /// <summary>
        /// 根据K线数据刷新图表
        /// </summary>
        /// <param name="tradingKLineDatas"></param>
        private void RefreshData(TradingKLineData tradingKLineDatas)
        {
            // Nothing is done for a null snapshot.
            if (tradingKLineDatas == null)
            {
                return;
            }

            var context = Context as SecurityChartKLineDataContext;
            int offset = tradingKLineDatas.OffSet;
            int kLineStep = tradingKLineDatas.KLineStep;
            var kLineDatas = tradingKLineDatas.KLineDatas;

            // KLineStep goes to the context first, because every Calculate* method reads the step
            // from the context.
            context.KLineStep = kLineStep;
            context.TradingKLineData = tradingKLineDatas;
            // With a step above 1, the displayed candles are merged groups while
            // OriginalTradingKLineDatas keeps one candle per row. With step 1, both names refer to
            // the same list.
            context.TradingKLineDatas = CalculateKLineDatas(kLineDatas, offset, kLineStep);
            if (kLineStep > 1)
            {
                context.OriginalTradingKLineDatas = CalculateKLineDatas(kLineDatas, offset, 1);
            }
            else
            {
                context.OriginalTradingKLineDatas = context.TradingKLineDatas;
            }

            // Tracks which shown subplot owns the date axis. Each shown subplot keeps the larger
            // of the current value and its own enum value.
            EnumCandleDateTimeAxisSelected axisSelected = EnumCandleDateTimeAxisSelected.None;
            if (context.IsShowVolume)
            {
                context.TradingKLineVolumes = CalculateVolume(kLineDatas, offset, kLineStep);
                context.VolumeMADatas = CalculateMA(kLineDatas.Select(d => (double)d.TradingVolume).ToList(), offset, "Volume");
                axisSelected = axisSelected > EnumCandleDateTimeAxisSelected.Volume ? axisSelected : EnumCandleDateTimeAxisSelected.Volume;
            }

            // The open price comes from the first row after the offset. It falls back to the first
            // row when the list is not longer than the offset, and to 0 for an empty list or a
            // null row.
            if (kLineDatas.Count > offset)
            {
                context.OpenPrice = kLineDatas[offset]?.TradingOpen ?? 0;
            }
            else
            {
                context.OpenPrice = kLineDatas?.FirstOrDefault()?.TradingOpen ?? 0;
            }

            double minPrice = tradingKLineDatas.MinPrice;
            double maxPrice = tradingKLineDatas.MaxPrice;
            // A flat range is widened by the absolute price on each side, so a constant 10 becomes
            // 0 to 20. A price of 0 stays flat at 0 to 0.
            if (minPrice == maxPrice)
            {
                double spread = Math.Abs(maxPrice);
                minPrice -= spread;
                maxPrice += spread;
            }

            if (context.IsShowMA)
            {
                context.MADatas = CalculateMA(kLineDatas.Select(d => d.TradingClose).ToList(), offset, "MA");
                double maMin;
                double maMax;
                // Without MA data, the extremes are set so that the Min and Max below keep the
                // price range unchanged.
                if (context.MADatas != null && context.MADatas.Count > 0)
                {
                    maMin = context.MADatas.Min(t => t.MinValue);
                    maMax = context.MADatas.Max(t => t.MaxValue);
                }
                else
                {
                    maMin = double.MaxValue;
                    maMax = double.MinValue;
                }
                minPrice = Math.Min(minPrice, maMin);
                maxPrice = Math.Max(maxPrice, maMax);
            }

            if (context.IsShowMACD)
            {
                context.MACDDatas = CalculateMACD(kLineDatas.Select(d => d.TradingClose).ToArray(), kLineDatas.Select(d => d.TradingOpen).ToArray(), offset);
                axisSelected = axisSelected > EnumCandleDateTimeAxisSelected.MACD ? axisSelected : EnumCandleDateTimeAxisSelected.MACD;
            }

            if (context.IsShowKDJ)
            {
                context.KDJDatas = CalculateKDJ(kLineDatas.Select(d => d.TradingClose).ToArray(), kLineDatas.Select(d => d.TradingHigh).ToArray(), kLineDatas.Select(d => d.TradingLow).ToArray(), offset);
                axisSelected = axisSelected > EnumCandleDateTimeAxisSelected.KDJ ? axisSelected : EnumCandleDateTimeAxisSelected.KDJ;
            }

            if (context.IsShowBOLL)
            {
                context.BOLLDatas = CalculateBoll(kLineDatas.Select(d => d.TradingClose).ToArray(), offset);
                // BOLL bands may widen the range. A BOLLRangeMin of 0 means no BOLL data, so it is
                // ignored.
                if (context.BOLLRangeMax > maxPrice)
                {
                    maxPrice = context.BOLLRangeMax;
                }
                if (context.BOLLRangeMin < minPrice && context.BOLLRangeMin != 0)
                {
                    minPrice = context.BOLLRangeMin;
                }
            }

            // Zhuan9 marks do not change the price range.
            if (context.IsShowZhuan9)
            {
                context.Zhuan9Datas = Calculate9Zhuan(kLineDatas.Select(d => d.TradingClose).ToArray(), kLineDatas.Select(d => d.TradingHigh).ToArray(), kLineDatas.Select(d => d.TradingLow).ToArray(), offset, kLineStep);
            }

            // The main plot keeps a bottom margin of 15 only when no subplot shows the date axis.
            MainChartBottomMargin = axisSelected == EnumCandleDateTimeAxisSelected.None ? 15 : 0;
            context.DateTimeAxisSelected = (int)axisSelected;

            // Pads the range by 10% on each side, so 9 to 11 becomes 8.8 to 11.2. An infinite pad,
            // from an overflowing difference, returns before any range or redraw update.
            double margin = (maxPrice - minPrice) * 0.1;
            if (double.IsInfinity(margin))
            {
                return;
            }
            maxPrice += margin;
            minPrice -= margin;

            context.PriceRangeMin = minPrice;
            context.PriceRangeMax = maxPrice;
            // The padded range is written back into the snapshot itself, which is the same object
            // as the cached snapshot.
            tradingKLineDatas.MaxPrice = maxPrice;
            tradingKLineDatas.MinPrice = minPrice;
            context.VolumeRangeMax = tradingKLineDatas.MaxVolume;

            if (Indicators != null)
            {
                // Reapplies the style of every current-period indicator, so the new data items
                // pick up visibility and colours.
                foreach (var item in Indicators.Where(i => i.Period == Period))
                {
                    RefreshIndicatorStyle(item);
                }
            }

            PlotAllChart(MainPlotPart.KLine | MainPlotPart.Volume | MainPlotPart.MACD | MainPlotPart.KDJ | MainPlotPart.BOLL | MainPlotPart.Zhuan9);
        }

        /// <summary>
        /// On the UI thread the action runs at once. From any other thread it is queued at Send
        /// priority, and this method returns without waiting.
        /// </summary>
        private void BeginInvoke(Action action)
        {
            if (!Dispatcher.UIThread.CheckAccess())
            {
                Dispatcher.UIThread.InvokeAsync(action, DispatcherPriority.Send);
                return;
            }
            action?.Invoke();
        }

        /// <summary>
        /// Builds three items in order: the MACD histogram, DIFF and DEA. Each holds one cached
        /// point per row after the offset with 1-based X, merged points when the step is above 1,
        /// and a title value and arrow at the crosshair. Any exception is logged, and the items
        /// built so far are returned.
        /// </summary>
        private System.Collections.Generic.List<ChartDrawingData> CalculateMACD(double[] closeValues, double[] openValues, int offset)
        {
            var context = Context as SecurityChartKLineDataContext;
            System.Collections.Generic.List<ChartDrawingData> macdDatas = new System.Collections.Generic.List<ChartDrawingData>();
            try
            {
                var dict = new Dictionary<int, KeyValuePair<int, bool>>();
                var macdIndicator = Indicators.FirstOrDefault(i => i.Name == "MACD" && i.Period == Period);
                if (macdIndicator == null)
                {
                    return macdDatas;
                }

                // Parameters are found by name and cast to int. A missing name makes
                // FirstOrDefault return null, the access throws, and the catch returns what was
                // built so far.
                int macdShort = (int)macdIndicator.Parameters.FirstOrDefault((p => p.Name == "短周期")).Value;
                int macdLong = (int)macdIndicator.Parameters.FirstOrDefault((p => p.Name == "长周期")).Value;
                int macdMA = (int)macdIndicator.Parameters.FirstOrDefault((p => p.Name == "移动平均周期")).Value;

                int kLineStep = context.KLineStep;

                context.MACDTitle = "MACD(" + macdShort + "," + macdLong + "," + macdMA + ")";

                double[] d1 = new double[closeValues.Length];
                double[] dea = new double[closeValues.Length];
                double[] macd = new double[closeValues.Length];

                // Fills the three arrays in place from the close and open prices. NaN entries are
                // skipped below.
                ChartDataCalcuator.CaculateMACD(true, closeValues, openValues, macdShort, macdLong, macdMA, dea, d1, macd, dict, 3);

                double maxMACDRange = 0;

                ChartDrawingData macd_Histogram = new ChartDrawingData();
                macd_Histogram.Name = "MACD";
                macd_Histogram.CachePoints = new System.Collections.Generic.List<ChartDataItem>();
                macd_Histogram.CreatePoints(kLineStep);
                double macdValue = 0;
                int index = 0;
                for (var i = offset; i < macd.Length; i++)
                {
                    if (!double.IsNaN(macd[i]))
                    {
                        macd_Histogram.CachePoints.Add(new VolumeItem()
                        {
                            X = i + 1 - offset,
                            BeginValue = 0,
                            EndValue = macd[i],
                            Close = macd[i],
                            Open = 0,
                            PreClose = 0
                        });

                        // Histogram merged points take the last row of each group, so with step 5
                        // that is rows 4, 9 and 14 after the offset. A trailing group with fewer
                        // rows adds no merged point.
                        if (kLineStep > 1 && (i - offset) % kLineStep == (kLineStep - 1))
                        {
                            macd_Histogram.Points.Add(new VolumeItem()
                            {
                                X = macd_Histogram.Points.Count + 1,
                                BeginValue = 0,
                                EndValue = macd[i],
                                Close = macd[i],
                                Open = 0,
                                PreClose = 0
                            });
                        }

                        if (maxMACDRange < Math.Abs(macd[i]))
                        {
                            maxMACDRange = Math.Abs(macd[i]);
                        }
                        // Remembers the last non-NaN row as the default title row.
                        index = i;

                    }
                }
                bool isHaveIndex = true;
                // With a crosshair, the title row is offset + _pointerIndex, so offset 10 and
                // pointer 4 give row 14. At -1, the last valid row stays.
                if (macd.Length >= offset + this._pointerIndex)
                {
                    index = this._pointerIndex == -1 ? index : (offset + this._pointerIndex);
                }
                if (macd.Any() && index >= 0 && index < macd.Count())
                {
                    macdValue = macd[index];
                }
                else
                {
                    isHaveIndex = false;
                }

                double macdPreValue = 0;
                // The arrow compares against the raw previous row. Row 0 has no previous row, so
                // its arrow is left unset.
                if (index >= 1 && index < macd.Count() + 1)
                {
                    macdPreValue = macd[index - 1];
                }
                else
                {
                    macdPreValue = 0;
                    isHaveIndex = false;
                }
                // A NaN at the crosshair is shown as 0.
                macdValue = double.IsNaN(macdValue) ? 0 : macdValue;

                macd_Histogram.Content = macdValue.ToString("F3");
                if (isHaveIndex)
                    macd_Histogram.Arrow = macdValue > macdPreValue ? ArrowUp : ArrowDown;
                macd_Histogram.IsVisible = true;
                // The histogram title is coloured rise above zero, and fall at or below zero.
                macd_Histogram.Brush = macdValue > 0 ? candleRiseBrushKey : candleFallBrushKey;
                macdDatas.Add(macd_Histogram);

                ChartDrawingData diff = new ChartDrawingData();
                diff.Name = "DIFF";
                diff.CachePoints = new System.Collections.Generic.List<ChartDataItem>();
                diff.CreatePoints(kLineStep);
                macdValue = 0;
                index = 0;
                for (var i = offset; i < dea.Length; i++)
                {
                    if (!double.IsNaN(dea[i]))
                    {
                        // DIFF points come from the dea array.
                        diff.CachePoints.Add(new TrendItem()
                        {
                            X = i + 1 - offset,
                            Value = dea[i]
                        });

                        // Line merged points take the first row of each group (rows 0, 5 and 10
                        // with step 5), unlike the histogram.
                        if (kLineStep > 1 && (i - offset) % kLineStep == 0)
                        {
                            diff.Points.Add(new TrendItem()
                            {
                                X = diff.Points.Count + 1,
                                Value = dea[i]
                            });
                        }
                        if (maxMACDRange < Math.Abs(dea[i]))
                        {
                            maxMACDRange = Math.Abs(dea[i]);
                        }
                        index = i;
                    }
                }

                isHaveIndex = true;
                if (dea.Length >= offset + this._pointerIndex)
                {
                    index = this._pointerIndex == -1 ? index : (offset + this._pointerIndex);
                }
                if (dea.Any() && index >= 0 && index < dea.Count())
                {
                    macdValue = dea[index];
                }
                else
                {
                    isHaveIndex = false;
                }
                double deaPreValue = 0;
                if (index >= 1 && index < dea.Count() + 1)
                {
                    deaPreValue = dea[index - 1];
                }
                else
                {
                    deaPreValue = 0;
                    isHaveIndex = false;
                }
                macdValue = double.IsNaN(macdValue) ? 0 : macdValue;

                diff.Content = macdValue.ToString("F3");
                if (isHaveIndex)
                    diff.Arrow = macdValue > deaPreValue ? ArrowUp : ArrowDown;
                macdDatas.Add(diff);

                ChartDrawingData dea1 = new ChartDrawingData();
                dea1.Name = "DEA";
                dea1.CachePoints = new System.Collections.Generic.List<ChartDataItem>();
                dea1.CreatePoints(kLineStep);
                macdValue = 0;
                index = 0;
                for (var i = offset; i < d1.Length; i++)
                {
                    if (!double.IsNaN(d1[i]))
                    {
                        // DEA points come from the d1 array.
                        dea1.CachePoints.Add(new TrendItem()
                        {
                            X = i + 1 - offset,
                            Value = d1[i]
                        });

                        if (kLineStep > 1 && (i - offset) % kLineStep == 0)
                        {
                            dea1.Points.Add(new TrendItem()
                            {
                                X = dea1.Points.Count + 1,
                                Value = d1[i]
                            });
                        }

                        if (maxMACDRange < Math.Abs(d1[i]))
                        {
                            maxMACDRange = Math.Abs(d1[i]);
                        }
                        index = i;
                    }
                }

                isHaveIndex = true;
                if (d1.Length >= offset + this._pointerIndex)
                {
                    index = this._pointerIndex == -1 ? index : (offset + this._pointerIndex);
                }
                if (d1.Any() && index >= 0 && index < d1.Count())
                {
                    macdValue = d1[index];
                }
                else
                {
                    isHaveIndex = false;
                }
                double d1PreValue = 0;
                if (index >= 1 && index < d1.Count() + 1)
                {
                    d1PreValue = d1[index - 1];
                }
                else
                {
                    d1PreValue = 0;
                    isHaveIndex = false;
                }
                macdValue = double.IsNaN(macdValue) ? 0 : macdValue;

                dea1.Content = macdValue.ToString("F3");
                if (isHaveIndex)
                    dea1.Arrow = macdValue > d1PreValue ? ArrowUp : ArrowDown;
                macdDatas.Add(dea1);

                // The range is symmetric around zero at the largest absolute value over all three
                // series, so values 0.8 and -1.2 give a range of -1.2 to 1.2.
                context.MACDRangeMax = maxMACDRange;
                context.MACDRangeMin = -maxMACDRange;

                // Styles map to items 1 and up, so style 0 colours DIFF; the histogram keeps the
                // colour set above.
                for (var i = 0; i < macdIndicator.Styles.Count; i++)
                {
                    macdDatas[i + 1].IsVisible = macdIndicator.Styles[i].IsVisible;
                    macdDatas[i + 1].Brush = Brush.Parse(macdIndicator.Styles[i].StrokeColor);
                }

                return macdDatas;
            }
            catch (Exception ex)
            {
                Logger.Error($"CalculateMACD Error:{ex.Message}, {ex.StackTrace}");
                return macdDatas;
            }
        }

        /// <summary>
        /// Builds K, D and J in that order, following the CalculateMACD pattern, and every merged
        /// point takes the first row of its group. The range maximum is the largest absolute value,
        /// and the minimum is the smallest signed value, across all three lines.
        /// </summary>
        private System.Collections.Generic.List<ChartDrawingData> CalculateKDJ(double[] closeValues, double[] highValues, double[] lowValues, int offset)
        {
            System.Collections.Generic.List<ChartDrawingData> kdjDatas = new System.Collections.Generic.List<ChartDrawingData>();
            try
            {
                var kdjIndicator = Indicators.FirstOrDefault(i => i.Name == "KDJ" && i.Period == Period);
                if (kdjIndicator == null)
                {
                    return kdjDatas;
                }

                // The three parameters are found by name and cast to int. If a name is missing,
                // the catch returns whatever was built so far.
                int kdjPeriod = (int)kdjIndicator.Parameters.FirstOrDefault((p => p.Name == "计算周期")).Value;
                int kdjMA1 = (int)kdjIndicator.Parameters.FirstOrDefault((p => p.Name == "移动平均周期1")).Value;
                int kdjMA2 = (int)kdjIndicator.Parameters.FirstOrDefault((p => p.Name == "移动平均周期2")).Value;

                SecurityChartKLineDataContext context = this.Context as SecurityChartKLineDataContext;
                context.KDJTitle = "KDJ(" + kdjPeriod + "," + kdjMA1 + "," + kdjMA2 + ")";
                int kLineStep = context.KLineStep;

                double[] k = new double[closeValues.Length];
                double[] d = new double[closeValues.Length];
                double[] j = new double[closeValues.Length];

                ChartDataCalcuator.CalcKdj(highValues, lowValues, closeValues, kdjPeriod, kdjMA1, kdjMA2, k, d, j);

                double maxKDJRange = 0;
                double kdjMinRange = double.NaN;
                ChartDrawingData kSeries = new ChartDrawingData();
                kSeries.Name = "K";
                kSeries.CachePoints = new System.Collections.Generic.List<ChartDataItem>();
                kSeries.CreatePoints(kLineStep);
                double kdjValue = 0;
                int index = 0;
                for (var i = offset; i < k.Length; i++)
                {

                    if (!double.IsNaN(k[i]))
                    {
                        kSeries.CachePoints.Add(new TrendItem()
                        {
                            X = i + 1 - offset,
                            Value = k[i]
                        });

                        if (kLineStep > 1 && (i - offset) % kLineStep == 0)
                        {
                            kSeries.Points.Add(new TrendItem()
                            {
                                X = kSeries.Points.Count + 1,
                                Value = k[i]
                            });
                        }

                        if (maxKDJRange < Math.Abs(k[i]))
                        {
                            maxKDJRange = Math.Abs(k[i]);
                        }
                        // The first valid value seeds the minimum, and later values replace it
                        // when lower.
                        if (double.IsNaN(kdjMinRange))
                        {
                            kdjMinRange = k[i];
                        }
                        else if (kdjMinRange > k[i])
                        {
                            kdjMinRange = k[i];
                        }
                        index = i;
                    }
                }

                bool isHaveIndex = true;
                if (k.Length >= offset + this._pointerIndex)
                {
                    index = this._pointerIndex == -1 ? index : (offset + this._pointerIndex);
                }
                if (k.Any() && index >= 0 && index < k.Count())
                {
                    kdjValue = k[index];
                }
                else
                {
                    isHaveIndex = false;
                }
                double kPreValue = 0;
                if (index >= 1 && index < k.Count() + 1)
                {
                    kPreValue = k[index - 1];
                }
                else
                {
                    kPreValue = 0;
                    isHaveIndex = false;
                }
                kdjValue = double.IsNaN(kdjValue) ? 0 : kdjValue;

                kSeries.Content = kdjValue.ToString("F2");
                if (isHaveIndex)
                    kSeries.Arrow = kdjValue > kPreValue ? ArrowUp : ArrowDown;
                kdjDatas.Add(kSeries);

                ChartDrawingData dSeries = new ChartDrawingData();
                dSeries.Name = "D";
                dSeries.CachePoints = new System.Collections.Generic.List<ChartDataItem>();
                dSeries.CreatePoints(kLineStep);
                kdjValue = 0;
                index = 0;
                for (var i = offset; i < d.Length; i++)
                {
                    if (!double.IsNaN(d[i]))
                    {
                        dSeries.CachePoints.Add(new TrendItem()
                        {
                            X = i + 1 - offset,
                            Value = d[i]
                        });

                        if (kLineStep > 1 && (i - offset) % kLineStep == 0)
                        {
                            dSeries.Points.Add(new TrendItem()
                            {
                                X = dSeries.Points.Count + 1,
                                Value = d[i]
                            });
                        }
                        if (maxKDJRange < Math.Abs(d[i]))
                        {
                            maxKDJRange = Math.Abs(d[i]);
                        }
                        if (double.IsNaN(kdjMinRange))
                        {
                            kdjMinRange = d[i];
                        }
                        else if (kdjMinRange > d[i])
                        {
                            kdjMinRange = d[i];
                        }
                        index = i;
                    }
                }

                isHaveIndex = true;
                if (d.Length >= offset + this._pointerIndex)
                {
                    index = this._pointerIndex == -1 ? index : (offset + this._pointerIndex);
                }
                if (d.Any() && index >= 0 && index < d.Count())
                {
                    kdjValue = d[index];
                }
                else
                {
                    isHaveIndex = false;
                }
                double dPreValue = 0;
                if (index >= 1 && index < d.Count() + 1)
                {
                    dPreValue = d[index - 1];
                }
                else
                {
                    dPreValue = 0;
                    isHaveIndex = false;
                }
                kdjValue = double.IsNaN(kdjValue) ? 0 : kdjValue;

                dSeries.Content = kdjValue.ToString("F2");
                if (isHaveIndex)
                    dSeries.Arrow = kdjValue > dPreValue ? ArrowUp : ArrowDown;
                kdjDatas.Add(dSeries);

                ChartDrawingData j1 = new ChartDrawingData();
                j1.Name = "J";
                j1.CachePoints = new System.Collections.Generic.List<ChartDataItem>();
                j1.CreatePoints(kLineStep);
                kdjValue = 0;
                index = 0;
                for (var i = offset; i < k.Length; i++)
                {
                    if (!double.IsNaN(j[i]))
                    {
                        j1.CachePoints.Add(new TrendItem()
                        {
                            X = i + 1 - offset,
                            Value = j[i]
                        });

                        if (kLineStep > 1 && (i - offset) % kLineStep == 0)
                        {
                            j1.Points.Add(new TrendItem()
                            {
                                X = j1.Points.Count + 1,
                                Value = j[i]
                            });
                        }

                        if (maxKDJRange < Math.Abs(j[i]))
                        {
                            maxKDJRange = Math.Abs(j[i]);
                        }
                        if (double.IsNaN(kdjMinRange))
                        {
                            kdjMinRange = j[i];
                        }
                        else if (kdjMinRange > j[i])
                        {
                            kdjMinRange = j[i];
                        }
                        index = i;
                    }
                }

                isHaveIndex = true;
                if (j.Length >= offset + this._pointerIndex)
                {
                    index = this._pointerIndex == -1 ? index : (offset + this._pointerIndex);
                }
                if (j.Any() && index >= 0 && index < j.Count())
                {
                    kdjValue = j[index];
                }
                else
                {
                    isHaveIndex = false;
                }
                double jPreValue = 0;
                if (index >= 1 && index < j.Count() + 1)
                {
                    jPreValue = j[index - 1];
                }
                else
                {
                    jPreValue = 0;
                    isHaveIndex = false;
                }
                kdjValue = double.IsNaN(kdjValue) ? 0 : kdjValue;

                j1.Content = kdjValue.ToString("F2");
                if (isHaveIndex)
                    j1.Arrow = kdjValue > jPreValue ? ArrowUp : ArrowDown;
                kdjDatas.Add(j1);

                context.kdjRangeMax = maxKDJRange;
                // With no valid value, the minimum becomes 0.
                if (double.IsNaN(kdjMinRange))
                {
                    kdjMinRange = 0;
                }
                // Compares the first three decimals of the maximum and the minimum, and uses 0 as
                // the minimum when they match. Max 80.5 and min 20.5 both give 500, so the minimum
                // becomes 0; max 80.5 and min 20.25 give 500 and 250, so 20.25 is kept.
                context.KdjRangeMin = (int)(maxKDJRange * 1000 % 1000) == (int)(kdjMinRange * 1000 % 1000) ? 0 : kdjMinRange;

                // Styles map to K, D and J by position.
                for (var i = 0; i < kdjIndicator.Styles.Count; i++)
                {
                    kdjDatas[i].IsVisible = kdjIndicator.Styles[i].IsVisible;
                    kdjDatas[i].Brush = Brush.Parse(kdjIndicator.Styles[i].StrokeColor);
                }
                return kdjDatas;
            }
            catch (Exception ex)
            {
                Logger.Error($"CalculateKDJ Error:{ex.Message}, {ex.StackTrace}");
                return kdjDatas;
            }
        }

        /// <summary>
        /// Builds MID, UPPER and LOWER in that order from close prices, following the same pattern.
        /// It also stores the band extremes that RefreshData uses to widen the price range.
        /// </summary>
        private System.Collections.Generic.List<ChartDrawingData> CalculateBoll(double[] closeValues, int offset)
        {
            System.Collections.Generic.List<ChartDrawingData> bollDatas = new System.Collections.Generic.List<ChartDrawingData>();
            try
            {
                var bollValue = new Dictionary<int, KeyValuePair<int, bool>>();

                var bollIndicator = Indicators.FirstOrDefault(i => i.Name == "BOLL" && i.Period == Period);
                if (bollIndicator == null)
                {
                    return bollDatas;
                }

                // bollCycle and bollWide come from parameters found by name and cast to int, and
                // both also go into the title.
                int bollCycle = (int)bollIndicator.Parameters.FirstOrDefault((p => p.Name == "计算周期")).Value;
                int bollWide = (int)bollIndicator.Parameters.FirstOrDefault((P => P.Name == "股票参数特性")).Value;

                SecurityChartKLineDataContext context = this.Context as SecurityChartKLineDataContext;
                int kLineStep = context.KLineStep;
                context.BOLLTitle = "BOLL(" + bollCycle + "," + bollWide + ")";


                double[] mid = new double[closeValues.Length];
                double[] upper = new double[closeValues.Length];
                double[] lower = new double[closeValues.Length];

                ChartDataCalcuator.CalcKLineBoll(closeValues, mid, upper, lower, bollCycle, bollWide);

                double maxBollRange = 0;
                double bollMinRange = double.NaN;
                ChartDrawingData MID = new ChartDrawingData();
                MID.Name = "MID";
                MID.CachePoints = new System.Collections.Generic.List<ChartDataItem>();
                MID.CreatePoints(kLineStep);
                double bollValue1 = 0;
                int bollIndex = 0;
                for (var i = offset; i < mid.Length; i++)
                {
                    if (!double.IsNaN(mid[i]))
                    {
                        MID.CachePoints.Add(new TrendItem()
                        {
                            X = i + 1 - offset,
                            Value = mid[i]
                        });

                        if (kLineStep > 1 && (i - offset) % kLineStep == 0)
                        {
                            MID.Points.Add(new TrendItem()
                            {
                                X = MID.Points.Count + 1,
                                Value = mid[i]
                            });
                        }

                        if (maxBollRange < Math.Abs(mid[i]))
                        {
                            maxBollRange = Math.Abs(mid[i]);
                        }
                        // The first valid value seeds the minimum as it is; later values are
                        // compared and stored by absolute value, which makes no difference for
                        // positive prices.
                        if (double.IsNaN(bollMinRange))
                        {
                            bollMinRange = mid[i];
                        }
                        else if (bollMinRange > Math.Abs(mid[i]))
                        {
                            bollMinRange = Math.Abs(mid[i]);
                        }
                        bollIndex = i;
                    }
                }

                bool midIsHaveIndex = true;
                if (mid.Length >= offset + this._pointerIndex)
                {
                    bollIndex = this._pointerIndex == -1 ? bollIndex : (offset + this._pointerIndex);
                }
                if (mid.Any() && bollIndex >= 0 && bollIndex < mid.Count())
                {
                    bollValue1 = mid[bollIndex];
                }
                else
                {
                    midIsHaveIndex = false;
                }
                double bollPreValue = 0;
                if (bollIndex >= 1 && bollIndex < mid.Count() + 1)
                {
                    bollPreValue = mid[bollIndex - 1];
                }
                else
                {
                    bollPreValue = 0;
                    midIsHaveIndex = false;
                }
                bollValue1 = double.IsNaN(bollValue1) ? 0 : bollValue1;

                MID.Content = bollValue1.ToString("F2");
                if (midIsHaveIndex)
                    MID.Arrow = bollValue1 > bollPreValue ? ArrowUp : ArrowDown;
                bollDatas.Add(MID);

                ChartDrawingData upperData = new ChartDrawingData();
                upperData.Name = "UPPER";
                upperData.CachePoints = new System.Collections.Generic.List<ChartDataItem>();
                upperData.CreatePoints(kLineStep);
                bollValue1 = 0;
                bollIndex = 0;
                for (var i = offset; i < upper.Length; i++)
                {
                    if (!double.IsNaN(upper[i]))
                    {
                        upperData.CachePoints.Add(new TrendItem()
                        {
                            X = i + 1 - offset,
                            Value = upper[i]
                        });

                        if (kLineStep > 1 && (i - offset) % kLineStep == 0)
                        {
                            upperData.Points.Add(new TrendItem()
                            {
                                X = upperData.Points.Count + 1,
                                Value = upper[i]
                            });
                        }

                        if (maxBollRange < Math.Abs(upper[i]))
                        {
                            maxBollRange = Math.Abs(upper[i]);
                        }
                        if (double.IsNaN(bollMinRange))
                        {
                            bollMinRange = upper[i];
                        }
                        else if (bollMinRange > Math.Abs(upper[i]))
                        {
                            bollMinRange = Math.Abs(upper[i]);
                        }
                        bollIndex = i;
                    }
                }
                midIsHaveIndex = true;
                if (upper.Length >= offset + this._pointerIndex)
                {
                    bollIndex = this._pointerIndex == -1 ? bollIndex : (offset + this._pointerIndex);
                }
                if (upper.Any() && bollIndex >= 0 && bollIndex < upper.Count())
                {
                    bollValue1 = upper[bollIndex];
                }
                else
                {
                    midIsHaveIndex = false;
                }
                double upperPreValue = 0;
                if (bollIndex >= 1 && bollIndex < upper.Count() + 1)
                {
                    upperPreValue = upper[bollIndex - 1];
                }
                else
                {
                    upperPreValue = 0;
                    midIsHaveIndex = false;
                }
                bollValue1 = double.IsNaN(bollValue1) ? 0 : bollValue1;

                upperData.Content = bollValue1.ToString("F2");
                if (midIsHaveIndex)
                    upperData.Arrow = bollValue1 > upperPreValue ? ArrowUp : ArrowDown;

                bollDatas.Add(upperData);

                ChartDrawingData lowerData = new ChartDrawingData();
                lowerData.Name = "LOWER";
                lowerData.CachePoints = new System.Collections.Generic.List<ChartDataItem>();
                lowerData.CreatePoints(kLineStep);
                bollValue1 = 0;
                bollIndex = 0;
                for (var i = offset; i < mid.Length; i++)
                {
                    if (!double.IsNaN(lower[i]))
                    {
                        lowerData.CachePoints.Add(new TrendItem()
                        {
                            X = i + 1 - offset,
                            Value = lower[i]
                        });

                        if (kLineStep > 1 && (i - offset) % kLineStep == 0)
                        {
                            lowerData.Points.Add(new TrendItem()
                            {
                                X = lowerData.Points.Count + 1,
                                Value = lower[i]
                            });
                        }

                        if (maxBollRange < Math.Abs(lower[i]))
                        {
                            maxBollRange = Math.Abs(lower[i]);
                        }
                        if (double.IsNaN(bollMinRange))
                        {
                            bollMinRange = lower[i];
                        }
                        else if (bollMinRange > Math.Abs(lower[i]))
                        {
                            bollMinRange = Math.Abs(lower[i]);
                        }
                        bollIndex = i;
                    }
                }
                midIsHaveIndex = true;
                if (lower.Length >= offset + this._pointerIndex)
                {
                    bollIndex = this._pointerIndex == -1 ? bollIndex : (offset + this._pointerIndex);
                }
                if (lower.Any() && bollIndex >= 0 && bollIndex < lower.Count())
                {
                    bollValue1 = lower[bollIndex];
                }
                else
                {
                    midIsHaveIndex = false;
                }
                double lowerPreValue = 0;
                if (bollIndex >= 1 && bollIndex < lower.Count() + 1)
                {
                    lowerPreValue = lower[bollIndex - 1];
                }
                else
                {
                    lowerPreValue = 0;
                    midIsHaveIndex = false;
                }
                bollValue1 = double.IsNaN(bollValue1) ? 0 : bollValue1;

                lowerData.Content = bollValue1.ToString("F2");
                if (midIsHaveIndex)
                    lowerData.Arrow = bollValue1 > lowerPreValue ? ArrowUp : ArrowDown;

                bollDatas.Add(lowerData);

                context.BOLLRangeMax = maxBollRange;
                // With no valid value the minimum is 0, which RefreshData treats as no BOLL data.
                context.BOLLRangeMin = double.IsNaN(bollMinRange) ? 0 : bollMinRange;

                for (var i = 0; i < bollIndicator.Styles.Count; i++)
                {
                    bollDatas[i].IsVisible = bollIndicator.Styles[i].IsVisible;
                    bollDatas[i].Brush = Brush.Parse(bollIndicator.Styles[i].StrokeColor);
                }
                return bollDatas;
            }
            catch (Exception ex)
            {
                Logger.Error($"CalculateBoll Error:{ex.Message}, {ex.StackTrace}");
                return bollDatas;
            }
        }

        /// <summary>
        /// Puts Zhuan9 counts on a single item. Rise counts are placed at the bar high with a
        /// positive Average, fall counts at the bar low with a negative Average, and rows with a
        /// zero count are skipped. Only the merged Points list is filled, not CachePoints. Any
        /// exception returns the item as built so far.
        /// </summary>
        private System.Collections.Generic.List<ChartDrawingData> Calculate9Zhuan(double[] closeValues, double[] highValues, double[] lowValues, int offset, int kLineStep)
        {
            System.Collections.Generic.List<ChartDrawingData> zhuanDatas = new System.Collections.Generic.List<ChartDrawingData>();

            ChartDrawingData zhuan9 = new ChartDrawingData();
            zhuan9.Name = "Zhuan9";
            zhuan9.CachePoints = new System.Collections.Generic.List<ChartDataItem>();
            // The point list is created with the context step, while the grouping below uses the
            // kLineStep argument. RefreshData sets the context step from the same snapshot before
            // calling.
            int newKlineStep = (Context as SecurityChartKLineDataContext).KLineStep;
            zhuan9.CreatePoints(newKlineStep);
            zhuanDatas.Add(zhuan9);
            try
            {
                var zhuanValue = new Dictionary<int, KeyValuePair<int, bool>>();

                int[] DQUp = new int[closeValues.Length];
                int[] DQDown = new int[closeValues.Length];
                ChartDataCalcuator.GetNineTurnRiseData(closeValues, DQUp);
                ChartDataCalcuator.GetNineTurnFallData(closeValues, DQDown);

                var trendItem = new TrendItem();
                int newIndex = 0;
                // With a step above 1, newIndex counts groups started, and a group opens when the
                // raw row i (not i - offset) is a multiple of the step. With step 3 and offset 0:
                // row 0 gives X 1, rows 1 and 2 give X 2, row 3 gives X 2, and row 4 gives X 3.
                for (int i = 0; i < DQUp.Length; i++)
                {
                    if (kLineStep > 1)
                    {
                        if (i % kLineStep != 0)
                        {
                            if ((i - offset) >= 0 && (newIndex - offset) >= 0 && DQUp[i] != 0)
                            {
                                zhuan9.Points.Add(new TrendItem
                                {
                                    X = (newIndex - offset / kLineStep + 1),
                                    Value = highValues[i],
                                    Average = DQUp[i]
                                });
                            }
                        }
                        else
                        {
                            newIndex++;
                            if ((i - offset) >= 0 && (newIndex - offset) >= 0 && DQUp[i] != 0)
                            {
                                zhuan9.Points.Add(new TrendItem
                                {
                                    X = (newIndex - 1 - offset / kLineStep + 1),
                                    Value = highValues[i],
                                    Average = DQUp[i]
                                });
                            }
                        }
                    }
                    else
                    {
                        // With step 1, X is the row minus the offset plus 1, matching the other
                        // series.
                        if ((i - offset) >= 0 && DQUp[i] != 0)
                        {
                            zhuan9.Points.Add(new TrendItem
                            {
                                X = (i - offset + 1),
                                Value = highValues[i],
                                Average = DQUp[i]
                            });
                        }
                    }
                }

                newIndex = 0;
                // Fall counts repeat the same walk, using low prices and negated counts.
                for (int i = 0; i < DQDown.Length; i++)
                {
                    if (kLineStep > 1)
                    {
                        if (i % kLineStep != 0)
                        {
                            if ((i - offset) >= 0 && (newIndex - offset) >= 0 && DQDown[i] != 0)
                            {
                                zhuan9.Points.Add(new TrendItem
                                {
                                    X = (newIndex - offset / kLineStep + 1),
                                    Value = lowValues[i],
                                    Average = -DQDown[i]
                                });
                            }
                        }
                        else
                        {
                            newIndex++;
                            if ((i - offset) >= 0 && (newIndex - offset) >= 0 && DQDown[i] != 0)
                            {
                                zhuan9.Points.Add(new TrendItem
                                {
                                    X = (newIndex - 1 - offset / kLineStep + 1),
                                    Value = lowValues[i],
                                    Average = -DQDown[i]
                                });
                            }
                        }
                    }
                    else
                    {
                        if ((i - offset) >= 0 && DQDown[i] != 0)
                        {
                            zhuan9.Points.Add(new TrendItem
                            {
                                X = (i - offset + 1),
                                Value = lowValues[i],
                                Average = -DQDown[i]
                            });
                        }
                    }
                }
                return zhuanDatas;
            }
            catch (Exception)
            {
                return zhuanDatas;
            }
        }

        /// <summary>
        /// Builds one average line for each int parameter of the named indicator in the current
        /// period, named "MA" plus the value, such as MA5; non-int parameters are skipped. It
        /// serves price averages ("MA") and volume averages ("Volume"), and returns an empty list
        /// when no entry matches.
        /// </summary>
        private System.Collections.Generic.List<ChartDrawingData> CalculateMA(System.Collections.Generic.List<double> sourceValues, int offset, string identity)
        {
            System.Collections.Generic.List<ChartDrawingData> maDatas = new System.Collections.Generic.List<ChartDrawingData>();
            SecurityChartKLineDataContext context = this.Context as SecurityChartKLineDataContext;
            var showMAIndicator = Indicators?.FirstOrDefault(i => i.Name == identity && i.Period == Period);
            if (showMAIndicator == null)
            {
                return maDatas;
            }

            // Volume averages always use two decimals; price averages use the context's digits.
            int decimalDigit = 2;
            if (identity == "MA")
            {
                decimalDigit = context.DecimalDigit;
            }
            var kLineStep = context.KLineStep;
            foreach (var p in showMAIndicator.Parameters)
            {
                if (p.Value is int)
                {
                    double qtValue = 0;
                    ChartDrawingData maData = new ChartDrawingData()
                    {
                        Name = "MA" + p.Value.ToString()
                    };
                    maData.CachePoints = new System.Collections.Generic.List<ChartDataItem>();
                    maData.CreatePoints(kLineStep);
                    System.Collections.Generic.List<double> averageMA = Privotec.Sdk.ChartDataCalcuator.CalculateAverage(sourceValues, p.Value);
                    int pointerIndex = -1;
                    // Index of the first full average, counted from the offset. Period 10 with
                    // offset 4 gives 6, and an offset at least as large as the period gives 0.
                    // Merged points start at this index divided by the step.
                    int maStartIndex = offset < p.Value ? p.Value - offset : 0;
                    for (var i = offset; i < averageMA.Count; i++)
                    {
                        if (!double.IsNaN(averageMA[i]))
                        {
                            if (!double.IsNaN(averageMA[i]) && averageMA[i] > maData.MaxValue)
                            {
                                maData.MaxValue = averageMA[i];
                            }
                            if (!double.IsNaN(averageMA[i]) && averageMA[i] < maData.MinValue)
                            {
                                maData.MinValue = averageMA[i];
                            }
                            maData.CachePoints.Add(new TrendItem()
                            {
                                X = i + 1 - offset,
                                Value = averageMA[i]
                            });

                            // Merged points take the first row of each group. With step 5 and
                            // maStartIndex 6, the first merged point gets X = 6/5 + 0 + 1 = 2.
                            if (kLineStep > 1 && (i - offset) % kLineStep == 0)
                            {
                                maData.Points.Add(new TrendItem()
                                {
                                    X = (maStartIndex / kLineStep) + maData.Points.Count + 1,
                                    Value = averageMA[i]
                                });
                            }
                            pointerIndex = i;
                        }
                    }

                    bool isHaveIndex = true;
                    // Uses the crosshair row when averageMA is longer than offset + _pointerIndex;
                    // otherwise the last valid row stays.
                    if (averageMA.Count != 0 && averageMA.Count > offset + this._pointerIndex)
                    {
                        pointerIndex = this._pointerIndex == -1 ? pointerIndex : (offset + this._pointerIndex);
                    }
                    if (averageMA.Count != 0 && pointerIndex >= 0 && pointerIndex < averageMA.Count)
                    {
                        qtValue = averageMA[pointerIndex];
                    }
                    else
                    {
                        isHaveIndex = false;
                    }
                    qtValue = double.IsNaN(qtValue) ? 0 : qtValue;
                    // Rounds toward positive infinity, so 10.121 with two digits shows 10.13.
                    double value = Math.Round(qtValue, decimalDigit, MidpointRounding.ToPositiveInfinity);

                    maData.Content = QuoteFieldConvers.GetMaValueText(value, decimalDigit);

                    double previewValue = 0;
                    // The arrow compares against the raw previous row, which may be NaN. Any
                    // comparison with NaN is false, which gives ArrowDown.
                    if (pointerIndex >= 1 && pointerIndex < averageMA.Count + 1)
                    {
                        previewValue = averageMA[pointerIndex - 1];
                    }
                    else
                    {
                        previewValue = 0;
                        isHaveIndex = false;
                    }

                    if (isHaveIndex)
                        maData.Arrow = qtValue > previewValue ? ArrowUp : ArrowDown;

                    maDatas.Add(maData);
                }
            }

            // Styles map to lines by position, and visibility also needs the indicator's show
            // flag.
            for (var i = 0; i < showMAIndicator.Styles.Count; i++)
            {
                maDatas[i].IsVisible = showMAIndicator.Styles[i].IsVisible && Indicators.KlineIndicatorStatus[showMAIndicator.Name].IsShow;
                maDatas[i].Brush = Brush.Parse(showMAIndicator.Styles[i].StrokeColor);
            }
            return maDatas;
        }

        /// <summary>
        /// Turns the rows after the offset into candles. With a step of 1 or less, each row whose
        /// Index is above the offset maps to X = Index - offset. A larger step merges each run of
        /// step rows into one candle: the first row's time, open and previous close, the highest
        /// high, the lowest low, and the last row's close.
        /// </summary>
        private System.Collections.Generic.List<CandleItem> CalculateKLineDatas(System.Collections.Generic.List<SecurityKLineData> kLineDatas, int offset, int kLineStep)
        {
            var kLineData = new System.Collections.Generic.List<CandleItem>();
            if (kLineStep <= 1)
            {
                kLineData = new System.Collections.Generic.List<CandleItem>(kLineDatas
                    .Where(item => item.Index > offset)
                    .Select(item => new CandleItem()
                    {
                        X = item.Index - offset,
                        DateTime = item.TradingDateTime,
                        Low = item.TradingLow,
                        Close = item.TradingClose,
                        PreClose = item.TradingPrevClose,
                        Open = item.TradingOpen,
                        High = item.TradingHigh
                    })
                    .ToList());
            }
            else
            {
                CandleItem kLineItem = new CandleItem();
                for (var i = offset; i < kLineDatas.Count; i++)
                {
                    int index = i - offset;
                    var item = kLineDatas[i];
                    if (index % kLineStep == 0)
                    {
                        kLineItem = new CandleItem()
                        {
                            X = kLineData.Count + 1,
                            High = double.MinValue,
                            Low = double.MaxValue,
                            DateTime = item.TradingDateTime,
                            PreClose = item.TradingPrevClose,
                            Open = item.TradingOpen
                        };
                    }

                    kLineItem.High = kLineItem.High < item.TradingHigh ? item.TradingHigh : kLineItem.High;
                    kLineItem.Low = kLineItem.Low > item.TradingLow ? item.TradingLow : kLineItem.Low;

                    // A group closes on its last row or at the end of the data, so a partial
                    // trailing group still becomes a candle. 7 rows with step 3 give candles of 3,
                    // 3 and 1 rows.
                    if (index % kLineStep == (kLineStep - 1) || i == kLineDatas.Count - 1)
                    {
                        kLineItem.Close = item.TradingClose;
                        kLineData.Add(kLineItem);
                    }
                }
            }
            return kLineData;
        }

        /// <summary>
        /// Builds the volume item: one cached point per row after the offset with 1-based X, merged
        /// points when the step is above 1, then the title text, arrow and colour at the crosshair.
        /// </summary>
        private ChartDrawingData CalculateVolume(System.Collections.Generic.List<SecurityKLineData> kLineDatas, int offset, int kLineStep)
        {
            ChartDrawingData volume = new ChartDrawingData();
            volume.Name = "总量";
            volume.CachePoints = new System.Collections.Generic.List<ChartDataItem>();
            volume.CreatePoints(kLineStep);
            double totalVolume = 0;
            double close = 0;
            double open = 0;
            VolumeItem volumeItem = new VolumeItem();
            for (var i = offset; i < kLineDatas.Count; i++)
            {
                int index = i - offset;
                var item = kLineDatas[i];

                volume.CachePoints.Add(new VolumeItem()
                {
                    X = (index + 1),
                    DateTime = item.TradingDateTime,
                    EndValue = item.TradingVolume,
                    BeginValue = 0,
                    Open = item.TradingOpen,
                    Close = item.TradingClose,
                    PreClose = item.TradingPrevClose
                });

                if (kLineStep > 1)
                {
                    if (index % kLineStep == 0)
                    {
                        volumeItem = new VolumeItem()
                        {
                            X = volume.Points.Count + 1,
                            DateTime = item.TradingDateTime,
                            EndValue = item.TradingVolume,
                            Close = item.TradingClose,
                            BeginValue = 0,
                            Open = item.TradingOpen,
                            PreClose = item.TradingPrevClose
                        };
                    }


                    // A merged bar keeps the largest single-row volume of its group, not the sum,
                    // so rows of 100, 300 and 200 give 300.
                    volumeItem.EndValue = volumeItem.EndValue > item.TradingVolume ? volumeItem.EndValue : item.TradingVolume;

                    // A partial trailing group is still added, unlike the MACD histogram.
                    if (index % kLineStep == kLineStep - 1 || i == kLineDatas.Count - 1)
                    {
                        volumeItem.Close = item.TradingClose;
                        volume.Points.Add(volumeItem);
                    }
                }
            }

            bool haveModel = true;

            //CachePoints有值
            var currentChartDataItem = volume.CachePoints.LastOrDefault();
            // With a crosshair, the cached point with X = _pointerIndex + 1 is used, or the last
            // point when none matches.
            var tempDataItem = _pointerIndex == -1 ? currentChartDataItem : volume.CachePoints.FirstOrDefault((it) => it.X == (_pointerIndex + 1)) ?? currentChartDataItem;//获取当个volume值

            if (tempDataItem is VolumeItem item2)
            {
                totalVolume = item2.EndValue;
                close = item2.Close;
                open = item2.Open;
            }
            else
            {
                haveModel = false;
            }


            // Rounds to two digits toward positive infinity before formatting.
            volume.Content = QuoteFieldConvers.GetVolumeValueText((Math.Round(totalVolume, 2, MidpointRounding.ToPositiveInfinity)), 2);

            double preItem = 0;

            //取前一个vlume
            var preVolume = (_pointerIndex == -1 ? volume.CachePoints.FirstOrDefault((it) => it.X == volume.CachePoints.Count - 1) : volume.CachePoints.FirstOrDefault((it) => it.X == _pointerIndex)) as VolumeItem;
            // The previous point was found just above. Without a crosshair it is X = count - 1,
            // the second-to-last point; with one it is X = _pointerIndex, the row before the
            // crosshair point. When no previous point exists, the arrow stays unset.
            if (preVolume != null)
                preItem = preVolume.EndValue;
            else
            {
                preItem = 0;
                haveModel = false;
            }
            if (haveModel)
            {
                volume.Arrow = totalVolume > preItem ? ArrowUp : ArrowDown;
            }
            // Rise colour when close is above open. For a flat bar with a previous point, close is
            // compared against preItem instead.
            var brushKey = close > open ? candleRiseBrushKey : candleFallBrushKey;
            if (close == open && preVolume != null)
            {
                brushKey = close > preItem ? candleRiseBrushKey : candleFallBrushKey;
            }
            volume.Brush = brushKey;
            return volume;
        }

        #endregion
    }
}
