/*
 * Shows an intraday price trend for one security in a control built from OxyPlot plots. It has
 * optional volume, MACD, KDJ and BOLL panes, a bar series scaled from TradingHlz and a nine-turn
 * marker layer. TradingTrendData arrives through the TradingTrendDatas property and is cached.
 * RefreshData turns it into item lists, axis ranges and indicator series on the private
 * SecurityChartTrendDataContext that the XAML binds to, using Indicators entries whose Period is
 * "分时". Pointer, wheel and press events come from a chart event hub keyed by the enclosing
 * IChartRoot's hash code, registered on attach and removed on detach, and go out as
 * PersonalEventArgs through the TrendChartOperation command. Indicator buttons flip
 * TrendIndicatorStatus entries, resize grid rows, recompute from the cached data and queue plot
 * redraws.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Threading;
using DrabeTia.Glue;
using DrabeTia.UI;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.PrivotecConvers;
using DrabeTia.UI.ChartEventManager;
using DrabeTia.Util;
using Privotec.Api.Quotes;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Common;
using Privotec.Core.DataModel;
using Privotec.Glue;
using Privotec.Sdk;
using Privotec.Util;
using DrabeTia.Resources;
using DrabeTia.Util.Helpers;
using OxyPlot;
using OxyPlot.Avalonia;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;
using AvaloniaApp = Avalonia.Application;
using System.Windows.Input;
using OxyPlot.Series;

namespace DrabeTia.Widgets
{
    /// <summary>
    /// State lives in two places: the Avalonia properties declared here, and a
    /// SecurityChartTrendDataContext reached mostly through Context (once through DataContext).
    /// Nearly every setter below casts to that context with as and then uses it without a null
    /// check, so the context has to be in place before any of these properties receives a value.
    /// </summary>
    public class SecurityTrendChart : PrivotecControl
    {
        #region 属性

        /// <summary>
        /// Every outgoing notification passes through this command: wheel scrolls, mouse down, Y
        /// and X axis positions, layout changes and indicator commits, each wrapped in
        /// PersonalEventArgs with its own EventTypeOption. Because every call site uses ?.Execute,
        /// a null command makes those events vanish without error.
        /// </summary>
        public static readonly StyledProperty<ICommand> TrendChartOperationProperty = AvaloniaProperty.Register<SecurityTrendChart, ICommand>(nameof(TrendChartOperation), default(ICommand));
        public ICommand TrendChartOperation{get => GetValue(TrendChartOperationProperty);set => SetValue(TrendChartOperationProperty, value);}

        /// <summary>
        /// 证券名
        /// </summary>
        public static readonly DirectProperty<SecurityTrendChart, string> SecurityNameProperty
           = AvaloniaProperty.RegisterDirect<SecurityTrendChart, string>(nameof(SecurityName),
               (chart) => chart.securityName,
               (chart, name) =>
               {
                   ((chart.DataContext as SecurityChartTrendDataContext)).SecurityName = name;
               });
        /// <summary>
        /// Backing field read by the registered getter. The CLR setter below stores the value here
        /// through SetAndRaise. A value set through the property system (SetValue or a binding)
        /// goes through the registered setter instead, which writes the name only into the data
        /// context's SecurityName.
        /// </summary>
        private string securityName;
        public string SecurityName
        {
            get { return securityName; }
            set { SetAndRaise(SecurityNameProperty, ref securityName, value); }
        }

        /// <summary>
        /// 小图
        /// </summary>
        public static readonly DirectProperty<SecurityTrendChart, bool> IsMiniChartProperty
            = AvaloniaProperty.RegisterDirect<SecurityTrendChart, bool>(nameof(IsMiniChart),
                (chart) => chart._isMiniChart,
                (chart, IsMiniChart) =>
                {
                    // The field is set first so the getter reports the new value, and the flag is
                    // then mirrored into the data context for the bindings that hide header and
                    // title parts.
                    chart._isMiniChart = IsMiniChart;
                    ((chart.DataContext as SecurityChartTrendDataContext)).IsMiniChart = IsMiniChart;
                    // Only the true case changes the layout: row 7 of mainGrid is set to zero
                    // height so its content takes no space. This requires mainGrid to be assigned
                    // and to have at least eight row definitions.
                    if (IsMiniChart)
                    {
                        chart.mainGrid.RowDefinitions[7].Height = new GridLength(0);
                    }
                }, false, BindingMode.OneWay, true);
        /// <summary>
        /// The wrapper goes through GetValue/SetValue, so assigning it in code runs the registered
        /// setter above, including the row collapse.
        /// </summary>
        public bool IsMiniChart
        {
            get => GetValue(IsMiniChartProperty);
            set => SetValue(IsMiniChartProperty, value);
        }


        public static readonly DirectProperty<SecurityTrendChart, TradingTrendData> TradingTrendDatasProperty
           = AvaloniaProperty.RegisterDirect<SecurityTrendChart, TradingTrendData>(nameof(TradingTrendDatas),
               (chart) => chart._tradingTrendDatas,
               (chart, tradingTrendDatas) =>
               {
                   // The field always takes the new value, including null, so the getter reflects
                   // what was bound.
                   chart._tradingTrendDatas = tradingTrendDatas;
                   // Only non-null data is cached and drawn. A null value leaves
                   // cacheTradingTrendData and the chart showing the previous data, which lets the
                   // indicator toggles keep recomputing from the last real data set.
                   if (tradingTrendDatas != null)
                   {
                       chart.cacheTradingTrendData = tradingTrendDatas;
                       chart.RefreshData(tradingTrendDatas);
                   }
               },
               default, BindingMode.OneWay, true);
        public TradingTrendData TradingTrendDatas
        {
            get => GetValue(TradingTrendDatasProperty);
            set => SetValue(TradingTrendDatasProperty, value);
        }

        public static readonly DirectProperty<SecurityTrendChart, DateTime[]> PeriodsProperty
            = AvaloniaProperty.RegisterDirect<SecurityTrendChart, DateTime[]>(nameof(Periods),
                (chart) => chart._periods,
                (chart, periods) =>
                {
                    // Stored even when null. Only a non-null array is pushed to the context,
                    // together with the session break labels from ParseZeroTimes. The array is
                    // read as open/close pairs, e.g. [09:30, 11:30, 13:00, 15:00].
                    chart._periods = periods;
                    if (periods != null)
                    {
                        ((chart.Context as SecurityChartTrendDataContext)).Periods = periods;
                        (chart.Context as SecurityChartTrendDataContext).ZeroTimes = chart.ParseZeroTimes(periods);
                    }
                },
               default, BindingMode.OneWay, true);
        public DateTime[] Periods
        {
            get => GetValue(PeriodsProperty);
            set => SetValue(PeriodsProperty, value);
        }

        public static readonly DirectProperty<SecurityTrendChart, int> DecimalDigitProperty
            = AvaloniaProperty.RegisterDirect<SecurityTrendChart, int>(nameof(DecimalDigit),
                (chart) => chart._decimalDigit,
                (chart, decimalDigit) =>
                {
                    // Copied into the context, where CalculateTitleValues uses it as a fixed-point
                    // format. For example, 2 gives "F2" and a latest price of 12.3456 shows as
                    // "12.35".
                    chart._decimalDigit = decimalDigit;
                    (chart.Context as SecurityChartTrendDataContext).DecimalDigit = decimalDigit;
                },
               0, BindingMode.OneWay, true);
        public int DecimalDigit
        {
            get => GetValue(DecimalDigitProperty);
            set => SetValue(DecimalDigitProperty, value);
        }

        public static readonly DirectProperty<SecurityTrendChart, int> PointerIndexProperty
           = AvaloniaProperty.RegisterDirect<SecurityTrendChart, int>(nameof(PointerIndex),
               (chart) => chart._pointerIndex,
               (chart, index) =>
               {
                   // The index is stored before the header is recomputed, because the indicator
                   // calculations also read _pointerIndex directly. In the title helpers, -1
                   // selects the last point.
                   chart._pointerIndex = index;
                   // Moving the pointer only re-reads existing series values for the header. It
                   // does not recompute any indicator arrays.
                   chart.CalculateTitleValues(index);
               },
              0, BindingMode.OneWay, true);
        public int PointerIndex
        {
            get => GetValue(PointerIndexProperty);
            set => SetValue(PointerIndexProperty, value);
        }

        /// <summary>
        /// Executed with a null parameter by Zhuan9SwitchClick when the user is a guest and
        /// FunctionSwitchHelper reports that a guest invitation is needed. In that case the
        /// indicator is not toggled.
        /// </summary>
        public static readonly StyledProperty<ICommand> OpenInvitationProperty = AvaloniaProperty.Register<SecurityKLineChart, ICommand>(nameof(OpenInvitation), default(ICommand));
        public ICommand OpenInvitation
        {
            get => GetValue(OpenInvitationProperty);
            set => SetValue(OpenInvitationProperty, value);
        }

        /// <summary>
        /// Executed from Open9ZhuanUrlClick with the Content of _zhuan9Button cast to string, which
        /// is null if the content is not a string.
        /// </summary>
        public static readonly StyledProperty<ICommand> OpenZhuan9UrlProperty = AvaloniaProperty.Register<SecurityKLineChart, ICommand>(nameof(OpenZhuan9Url), default(ICommand));
        public ICommand OpenZhuan9Url
        {
            get => GetValue(OpenZhuan9UrlProperty);
            set => SetValue(OpenZhuan9UrlProperty, value);
        }

        /// <summary>
        /// Drives the IsMark flag of _zhuan9Button through Is9ZhuanUsedChanged. Zhuan9SwitchClick
        /// sets it to true once a non-guest user turns the indicator on.
        /// </summary>
        public static readonly StyledProperty<bool> Is9ZhuanUsedProperty = AvaloniaProperty.Register<SecurityTrendChart, bool>(nameof(Is9ZhuanUsed), false);
        public bool Is9ZhuanUsed
        {
            get => GetValue(Is9ZhuanUsedProperty);
            set => SetValue(Is9ZhuanUsedProperty, value);
        }

        public static readonly StyledProperty<IBrush> SecurityForegroundProperty = AvaloniaProperty.Register<SecurityTrendChart, IBrush>(nameof(SecurityForeground), default(IBrush));
		public IBrush SecurityForeground
		{
			get => GetValue(SecurityForegroundProperty);
			set => SetValue(SecurityForegroundProperty, value);
		}

        public static readonly StyledProperty<Rect> TrendChartBoundsProperty = AvaloniaProperty.Register<SecurityTrendChart, Rect>(nameof(TrendChartBounds), default(Rect));

        /// <summary>
        /// RefreshData sets this to 15 when no sub-chart is shown and to 0 when any of volume,
        /// MACD, KDJ or BOLL is shown. 15 is also the default before the first refresh.
        /// </summary>
        public static readonly StyledProperty<double> MainChartBottomMarginProperty = AvaloniaProperty.Register<SecurityKLineChart, double>(nameof(MainChartBottomMargin), 15d);
        public double MainChartBottomMargin
        {
            get => GetValue(MainChartBottomMarginProperty);
            set => SetValue(MainChartBottomMarginProperty, value);
        }

        public static readonly StyledProperty<Period> PeriodProperty =
          AvaloniaProperty.Register<DrawLayerMask, Period>(nameof(Period));
        public Period Period
        {
            get { return GetValue(PeriodProperty); }
            set { SetValue(PeriodProperty, value); }
        }

        /// <summary>
        /// 指标配置文件
        /// </summary>
        public static readonly DirectProperty<SecurityTrendChart, IndicatorConfig> IndicatorsProperty
            = AvaloniaProperty.RegisterDirect<SecurityTrendChart, IndicatorConfig>(nameof(Indicators),
            (chart) => chart._indicators, (chart, indicators) =>
            {
                // The field is stored before the loop because RefreshIndicatorStyle and
                // RefreshSwitchStyle read the config back through the Indicators property.
                chart._indicators = indicators;
                if (chart._indicators != null)
                {
                    // Only "分时" entries are applied. Each one copies its show flag and styles into
                    // the context and updates its switch button. An entry named "MA" passes false,
                    // so its button is restyled without any grid row height being changed.
                    foreach (var indicator in chart._indicators.Where(i => i.Period == "分时"))
                    {
                        chart.RefreshIndicatorStyle(indicator);
                        chart.RefreshSwitchStyle(indicator.Name, indicator.Name != "MA");
                    }
                }
            },
            default, BindingMode.OneWay, true);
        private IndicatorConfig _indicators;
        #endregion

        /// <summary>
        /// Key under which the three pointer handlers are registered in the event hub. Detach
        /// reuses this value to remove them, so it must still hold the attach-time hash when the
        /// control leaves the tree. It stays 0 if no IChartRoot ancestor was found.
        /// </summary>
        private int chartRootHashCode = default;
        /// <summary>
        /// Static brushes read from Theme.Brushes when the type is first used. They supply the
        /// switch button backgrounds (active and inactive) and the rise/fall colours used for MACD
        /// bars.
        /// </summary>
        private static Avalonia.Media.Brush btnActiveBrushkey = Theme.Brushes[BrushKeys.T2] as Avalonia.Media.Brush;
        private static Avalonia.Media.Brush btnInactiveBrushkey = Theme.Brushes[BrushKeys.F3] as Avalonia.Media.Brush;
        private static Avalonia.Media.Brush candleRiseBrushKey = Theme.Brushes[BrushKeys.CandleRise] as Avalonia.Media.Brush;
        private static Avalonia.Media.Brush candleFallBrushKey = Theme.Brushes[BrushKeys.CandleFall] as Avalonia.Media.Brush;
        private readonly Plot trendMainPlot;
        private int _pointerIndex;
        private bool _isMiniChart;
        private TradingTrendData _tradingTrendDatas;
        private DateTime[] _periods;
        private int _decimalDigit;
        private readonly Plot trendVolumePlot;
        private readonly StackPanel switchPanel;
        private readonly IChartEventNotify chartEventNotify;
        /// <summary>
        /// Plots eligible for pointer hit testing in GetTriggeredPlot. A ConcurrentBag has no
        /// defined enumeration order, so when plots overlap, the one returned for a point in the
        /// overlap is not fixed.
        /// </summary>
        private readonly ConcurrentBag<Plot> plotList;
        private readonly Grid mainGrid;
        /// <summary>
        /// Last non-null TradingTrendData received. Every indicator switch click feeds this to
        /// RefreshData. While it is still null, those refreshes return at once and only the button
        /// and row state change.
        /// </summary>
        private TradingTrendData cacheTradingTrendData;
        /// <summary>
        /// The button, popup and timer work together: PointerStartTimer restarts the timer, the
        /// Elapsed handler opens the popup if the button is still marked, and Close9ZhuanPop closes
        /// it and detaches the handlers again.
        /// </summary>
        private readonly PopupShieldButton _zhuan9Button;
        private readonly Popup _zhuan9Popup;
        private readonly System.Timers.Timer _zhuan9Timer;
        #region 指标切换

        private readonly Plot trendMacdPlot;
        private readonly Plot trendKdjPlot;
        private readonly Plot trendBollPlot;
        private Grid gridBlock;
        /// <summary>
        /// Direction markers shown next to header values. They compare the current point with the
        /// point one X step earlier.
        /// </summary>
        private static string ArrowUp = "↑";
        private static string ArrowDown = "↓";
        #endregion
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        #region 事件处理

        /// <summary>
        /// Registers a plot for hit testing at most once and ignores null.
        /// </summary>
        private void AddPlotToEventFactor(Plot plot)
        {
            if (!plotList.Contains(plot) && plot != null)
            {
                plotList.Add(plot);
            }
        }

        /// <summary>
        /// Hit tests the registered plots. The pointer position is taken relative to each plot, and
        /// a plot matches when that position lies inside its bounds, edges included. For example,
        /// on a 400 by 200 plot, (400, 0) counts as inside. Returns null when nothing matches, and
        /// the sender-is-Plot checks in the overloads below then turn the event into a no-op.
        /// </summary>
        private Plot GetTriggeredPlot(PointerEventArgs args)
        {
            var triggeredPlot = plotList.FirstOrDefault(it =>
            {
                var relative = args.GetPosition(it);
                var bounds = it.Bounds;
                if (relative.X >= 0 && relative.X <= bounds.Width && relative.Y >= 0 && relative.Y <= bounds.Height)
                {
                    return true;
                }
                return false;
            });
            return triggeredPlot;
        }

        /// <summary>
        /// Refreshes the header texts (latest value and the named average line), then the title
        /// rows of whichever indicators are shown. It does nothing while the control or its
        /// visibility flag is off, or while no Security is set.
        /// </summary>
        private void CalculateTitleValues(int index)
        {
            if (!ControlIsVisible || !IsVisible)
            {
                return;
            }
            SecurityChartTrendDataContext context = Context as SecurityChartTrendDataContext;
            double titleTrendValue = double.NaN;
            double titleTrendSMAValue = double.NaN;
            if (base.Security == null)
            {
                return;
            }
            if (context.TradingTrendDatas != null)
            {
                // An index inside the list reads that minute. Anything else, including -1 or an
                // index past the end, falls back to the last item. For example, with 240 items, an
                // index of 300 shows item 239. An empty list leaves both values NaN.
                if (index < context.TradingTrendDatas.Count && index >= 0)
                {
                    titleTrendValue = context.TradingTrendDatas[index].Value;
                    titleTrendSMAValue = context.TradingTrendDatas[index].Average;
                }
                else
                {
                    titleTrendValue = context.TradingTrendDatas.LastOrDefault()?.Value ?? double.NaN;
                    titleTrendSMAValue = context.TradingTrendDatas.LastOrDefault()?.Average ?? double.NaN;
                }
            }
            // NaN becomes "--" so missing data does not print as "NaN". Other values use the
            // context's DecimalDigit as the fixed-point precision.
            var strVolValue = double.IsNaN(titleTrendValue) ? "--" : titleTrendValue.ToString(string.Format("F{0}", context.DecimalDigit));
            var strSMAValue = double.IsNaN(titleTrendSMAValue) ? "--" : titleTrendSMAValue.ToString(string.Format("F{0}", context.DecimalDigit));
            // The first call builds a two-entry list. Later calls update entries 0 and 1 in place,
            // so the code relies on the list keeping exactly that layout: latest first, average
            // second.
            if (context.TrendTitleDatas == null)
            {
                List<TrendTitleData> titleDatas = new List<TrendTitleData> {
                    new TrendTitleData(){Name = "最新",Value=strVolValue,ForeColor=Theme.Brushes[BrushKeys.DataTrendLine]},
                     new TrendTitleData(){Name =context.LineName,Value=strSMAValue,ForeColor=Theme.Brushes[BrushKeys.DataAveLine],IsVisible = !string.IsNullOrEmpty(context.LineName)}
                };
                context.TrendTitleDatas = titleDatas;
            }
            else
            {
                context.TrendTitleDatas[0].Value = strVolValue;
                context.TrendTitleDatas[1].Name = context.LineName;
                context.TrendTitleDatas[1].Value = strSMAValue;
                context.TrendTitleDatas[1].IsVisible = !string.IsNullOrEmpty(context.LineName);
            }

            // Indicator titles are refreshed only for visible panes. A hidden pane keeps whatever
            // texts it had when last shown.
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
        /// Each entry of MACDDatas is matched on its point type: TrendItem for the line series and
        /// VolumeItem for the bar series. The as casts return null for the other type, so each
        /// series effectively goes through one of the two blocks. Points are found by X equal to
        /// the index, or the last point when the index is -1.
        /// </summary>
        private void CaculateMACDTitleValues(int index, SecurityChartTrendDataContext context)
        {
            foreach (var drawingData in context.MACDDatas)
            {
                if (drawingData.Points != null)
                {
                    TrendItem point;
                    if (index == -1)
                    {
                        point = drawingData.Points.LastOrDefault() as TrendItem;
                    }
                    else
                    {
                        point = drawingData.Points.FirstOrDefault(p => p.X == index) as TrendItem;
                    }
                    // When no point has that X, the previous Content and Arrow are kept rather
                    // than cleared.
                    if (point != null)
                    {
                        drawingData.Content = point.Value.ToString("F3");
                    }
                    if (point != null)
                    {
                        // The arrow compares with the point whose X is one less. For example, a
                        // value of 0.120 at X 10 against 0.080 at X 9 gives "↑". The first point,
                        // with nothing before it, gets an empty arrow.
                        if (drawingData.Points.FirstOrDefault(p => p.X == point.X - 1) is TrendItem before)
                        {
                            drawingData.Arrow = point.Value > before.Value ? ArrowUp : ArrowDown;
                        }
                        else
                        {
                            drawingData.Arrow = string.Empty;
                        }
                    }

                    VolumeItem volumePoint;
                    if (index == -1)
                    {
                        volumePoint = drawingData.Points.LastOrDefault() as VolumeItem;
                    }
                    else
                    {
                        volumePoint = drawingData.Points.FirstOrDefault(p => p.X == index) as VolumeItem;
                    }
                    // Bar values also set the colour by sign. An EndValue above 0 uses the rise
                    // brush, and 0 or below uses the fall brush.
                    if (volumePoint != null)
                    {
                        drawingData.Content = volumePoint.EndValue.ToString("F3");
                        drawingData.Brush = volumePoint.EndValue > 0 ? candleRiseBrushKey : candleFallBrushKey;
                        if (drawingData.Points.FirstOrDefault(p => p.X == volumePoint.X - 1) is VolumeItem before)
                        {
                            drawingData.Arrow = volumePoint.EndValue > before.EndValue ? ArrowUp : ArrowDown;
                        }
                        else
                        {
                            drawingData.Arrow = string.Empty;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same lookup as for MACD, limited to TrendItem points, with two decimals. A missing point
        /// leaves the old Content and Arrow in place.
        /// </summary>
        private void CaculateKDJTitleValues(int index, SecurityChartTrendDataContext context)
        {
            foreach (var drawingData in context.KDJDatas)
            {
                if (drawingData.Points != null)
                {
                    TrendItem point;
                    if (index == -1)
                    {
                        point = drawingData.Points.LastOrDefault() as TrendItem;
                    }
                    else
                    {
                        point = drawingData.Points.FirstOrDefault(p => p.X == index) as TrendItem;
                    }
                    if (point != null)
                    {
                        drawingData.Content = point.Value.ToString("F2");
                    }

                    if (point != null)
                    {
                        if (drawingData.Points.FirstOrDefault(p => p.X == point.X - 1) is TrendItem before)
                        {
                            drawingData.Arrow = point.Value > before.Value ? ArrowUp : ArrowDown;
                        }
                        else
                        {
                            drawingData.Arrow = string.Empty;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same lookup as for KDJ, except that a missing point clears Content and Arrow, so the
        /// BOLL title goes blank when the pointer moves past the computed range.
        /// </summary>
        private void CaculateBOLLTitleValues(int index, SecurityChartTrendDataContext context)
        {
            foreach (var drawingData in context.BOLLDatas)
            {
                if (drawingData.Points != null)
                {
                    TrendItem point;
                    if (index == -1)
                    {
                        point = drawingData.Points.LastOrDefault() as TrendItem;
                    }
                    else
                    {
                        point = drawingData.Points.FirstOrDefault(p => p.X == index) as TrendItem;
                    }
                    if (point != null)
                    {
                        drawingData.Content = point.Value.ToString("F2");
                    }

                    if (point != null)
                    {
                        if (drawingData.Points.FirstOrDefault(p => p.X == point.X - 1) is TrendItem before)
                        {
                            drawingData.Arrow = point.Value > before.Value ? ArrowUp : ArrowDown;
                        }
                        else
                        {
                            drawingData.Arrow = string.Empty;
                        }
                    }
                    else
                    {
                        drawingData.Content = "";
                        drawingData.Arrow = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Forwards wheel events only while the parent and this control are visible, so hidden
        /// chart instances registered under the same chart root do not react. The event is marked
        /// handled before being passed on as MouseScrollChanged.
        /// </summary>
        private void PlotPointerWheelHandler(EventArgs args)
        {
            if (args is PointerWheelEventArgs wheelArgs)
            {
                if (Parent?.IsVisible == true && ControlIsVisible)
                {
                    wheelArgs.Handled = true;
                    PersonalEventArgs trendChartParameter = new PersonalEventArgs
                    {
                        Args = wheelArgs,
                        TypeOption = EventTypeOption.MouseScrollChanged
                    };
                    TrendChartOperation?.Execute(trendChartParameter);
                }
            }

        }

        /// <summary>
        /// Entry point from the event hub for presses. It finds the plot under the pointer and
        /// hands over to the typed overload, which ignores a null plot.
        /// </summary>
        private void PlotPointerPressedHandler(EventArgs args)
        {
            if (args is PointerEventArgs pointerArgs)
            {
                if (Parent?.IsVisible == true && ControlIsVisible)
                {
					var plot = GetTriggeredPlot(pointerArgs);
					PlotPointerPressedHandler(plot, pointerArgs);
				}
            }
		}

        /// <summary>
        /// The move logic runs first so the axis positions for the press point are published before
        /// MouseDown, which carries no arguments of its own.
        /// </summary>
        private void PlotPointerPressedHandler(object sender, PointerEventArgs e)
        {
            if (sender is Plot)
            {
                PlotPointerMovedHandler(sender, e);
                PersonalEventArgs trendChartParameter = new PersonalEventArgs
                {
                    TypeOption = EventTypeOption.MouseDown
                };
                TrendChartOperation?.Execute(trendChartParameter);
            }
        }

        /// <summary>
        /// Entry point from the event hub for moves, gated on visibility like the wheel handler.
        /// </summary>
        private void PlotPointerMovedHandler(EventArgs args)
        {
            if (args is PointerEventArgs pointerArgs)
            {
                if (Parent?.IsVisible == true && ControlIsVisible)
                {
                    var plot = GetTriggeredPlot(pointerArgs);
                    PlotPointerMovedHandler(plot, pointerArgs);
                }
            }
        }

        /// <summary>
        /// Publishes two notifications, the Y details first and then the X details.
        /// </summary>
        private void PlotPointerMovedHandler(object sender, PointerEventArgs e)
        {
            if (sender is Plot plot)
            {
                // The Y info is relative to the plot under the pointer. The usable height excludes
                // the plot's top and bottom margins, and the value range comes from the plot's
                // first axis, so Axes must not be empty. For example, a 200 pixel tall plot with
                // 10 pixel margins reports ActualHeight 180.
                var axent = new ChartYAxisCalcInfo()
                {
                    ActualHeight = plot.Bounds.Height - plot.PlotMargins.Bottom - plot.PlotMargins.Top,
                    MousePostionY = e.GetPosition(plot).Y,
                    RangeMin = plot.Axes[0].Minimum,
                    RangeMax = plot.Axes[0].Maximum,
                    PlotName = plot.Name
                };
                var personalEventArgsAxent = new PersonalEventArgs
                {
                    Args = axent,
                    TypeOption = EventTypeOption.YAxis
                };
                TrendChartOperation?.Execute(personalEventArgsAxent);

                // The X info uses this whole control's size and the pointer position relative to
                // it, not to the plot, so every pane shares one horizontal reference.
                var personalEventArgsXent = new PersonalEventArgs
                {
                    Args = new ChartXAxisCalcInfo()
                    {
                        Height = Bounds.Height,
                        Width = Bounds.Width,
                        Position = e.GetPosition(this)
                    },
                    TypeOption = EventTypeOption.XAxis
                };

                TrendChartOperation?.Execute(personalEventArgsXent);
            }
        }

        #endregion 事件处理

        /// <summary>
        /// 父控件挂载上Visual Tree时
        /// </summary>
        protected override void PrivotecControlAttachedToVisualTree(object sender, VisualTreeAttachmentEventArgs e)
        {
            // The nearest IChartRoot ancestor defines the event group. All charts under the same
            // root share one hub key, which is why each handler checks visibility itself.
            IChartRoot chartRoot = this.GetParent<IChartRoot>();
            if (chartRoot != null)
            {
                chartRootHashCode = chartRoot.GetHashCode();
                //注册鼠标移动事件
                chartEventNotify?.RegisterEvnet(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.MouseMove),
                        new ChartEventAndPriority(EnumPriorityLevel.Normal,
                        new Action<EventArgs>(PlotPointerMovedHandler)));

                //注册鼠标按下事件
                chartEventNotify?.RegisterEvnet(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.MouseDown),
                        new ChartEventAndPriority(EnumPriorityLevel.Normal,
                        new Action<EventArgs>(PlotPointerPressedHandler)));

                //注册鼠标滚动事件
                chartEventNotify?.RegisterEvnet(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.MouseWheel),
                        new ChartEventAndPriority(EnumPriorityLevel.Normal,
                        new Action<EventArgs>(PlotPointerWheelHandler)));
            }
            // The base method runs after registration.
            base.PrivotecControlAttachedToVisualTree(sender, e);
        }

        /// <summary>
        /// 父控件离开Visual Tree
        /// </summary>
        protected override void PrivotecControlDetachedFromVisualTree(object sender, VisualTreeAttachmentEventArgs e)
        {
            // Removal builds new ChartEventAndPriority objects and new delegates. Delegates for
            // the same method and target compare equal in .NET, so whether removal succeeds also
            // depends on how the hub matches the wrapper objects.
            chartEventNotify?.RemoveEvent(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.MouseMove),
                    new ChartEventAndPriority(EnumPriorityLevel.Normal,
                    new Action<EventArgs>(PlotPointerMovedHandler)));

            chartEventNotify?.RemoveEvent(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.MouseDown),
                        new ChartEventAndPriority(EnumPriorityLevel.Normal,
                        new Action<EventArgs>(PlotPointerPressedHandler)));

            chartEventNotify?.RemoveEvent(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.MouseWheel),
                    new ChartEventAndPriority(EnumPriorityLevel.Normal,
                    new Action<EventArgs>(PlotPointerWheelHandler)));

            base.PrivotecControlDetachedFromVisualTree(sender, e);
        }

        /// <summary>
        /// 转到其他市场
        /// </summary>
        public override void MarketChanged(string market)
        {
            // Only a visible instance forwards the market change, so hidden charts sharing the
            // notification stay untouched.
            if (Parent?.IsVisible == true && ControlIsVisible)
            {
                MarketChangedCommand?.Execute(market);
            }
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        public override void StartRefreshData()
        {
            // Same visibility gate as MarketChanged. The command receives no parameter.
            if (Parent?.IsVisible == true && ControlIsVisible)
            {
                StartRefreshDataCommand?.Execute(null);
            }
        }

        /// <summary>
        /// Reacts to a bounds change. It forwards only when both old and new values are Rect and
        /// they differ, passing the new bounds outward as a ChartLayout event.
        /// </summary>
        private void TrendChartSizeChanged(AvaloniaPropertyChangedEventArgs args)
        {
            if (args.Sender is SecurityTrendChart trendChart)
            {
                if (args.NewValue is Rect newBounds && args.OldValue is Rect oldBounds)
                {
                    if (!oldBounds.Equals(newBounds))
                    {
                        PersonalEventArgs trendChartParameter = new PersonalEventArgs
                        {
                            Args = newBounds,
                            TypeOption = EventTypeOption.ChartLayout
                        };
                        trendChart.TrendChartOperation?.Execute(trendChartParameter);
                    }
                }
            }
        }

        protected override void OnSecurityChanged(AvaloniaPropertyChangedEventArgs args)
        {
            // The cast assumes the new value is a non-null Security. The market's ParentOldId is
            // looked up in the step table, with 30 minutes as the fallback.
            var mk = ((Security)args.NewValue).Market.ParentOldId;
            int baseStep = 30;
            // The loop does not break, so when several keys contain the id, the entry enumerated
            // last wins. Matching is by substring, so a key made of several ids can cover several
            // markets.
            foreach (var item in ChartHelpers.BaseMarketStepDic)
            {
                if (item.Key.Contains(mk)) { baseStep = item.Value; }
            }
            (Context as SecurityChartTrendDataContext).BaseStep = baseStep;
            // BaseStep is set before the base handler runs, so any refresh it triggers already
            // uses the new tick spacing.
            base.OnSecurityChanged(args);
        }

        private void BeginInvoke(Action action)
        {
            if (Dispatcher.UIThread.CheckAccess())
            {
                Dispatcher.UIThread.InvokeAsync(action, DispatcherPriority.Send);
            }
            else
            {
                action?.Invoke();
            }
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        private void RefreshData(TradingTrendData tradingTrendDatas)
        {
            // The whole refresh sits in one try block. An exception part way through is only
            // logged, and the context keeps whatever fields were assigned before it.
            try
            {
                if (tradingTrendDatas == null)
                {
                    return;
                }
                var datacontext = Context as SecurityChartTrendDataContext;
                // Header and price series are rebuilt from PointDatas values, with X taken from
                // each point's Index rather than its position in the sequence.
                datacontext.TradingTrendDatas = new List<TrendItem>(tradingTrendDatas.PointDatas.Select(t =>
                {
                    var model = new TrendItem()
                    {
                        X = t.Value.Index,
                        DateTime = t.Value.TradingTime,
                        Value = t.Value.TradingLatest,
                        Average = t.Value.TradingAverage,
                        PreClose = t.Value.TradingPreClose
                    };
                    return model;
                }));

                datacontext.LineName = tradingTrendDatas.LineName;
                // Starts at TrendChart and moves to the highest EnumTrendDateTimeAxisSelected
                // value among the panes shown. The result goes to DateTimeAxisSelected and decides
                // the bottom margin, so it depends on the enum's value order.
                EnumTrendDateTimeAxisSelected initPropertyType = EnumTrendDateTimeAxisSelected.TrendChart;
                if (datacontext.IsShowVolume)
                {
                    initPropertyType = initPropertyType > EnumTrendDateTimeAxisSelected.VolumeChart ? initPropertyType : EnumTrendDateTimeAxisSelected.VolumeChart;

                    datacontext.TradingTrendVolumes = new List<VolumeItem>(tradingTrendDatas.PointDatas.Select(v => new VolumeItem()
                    {
                        X = v.Value.Index,
                        DateTime = v.Value.TradingTime,
                        EndValue = v.Value.TradingVolume,
                        BeginValue = 0,
                        Close = v.Value.TradingLatest,
                        PreClose = v.Value.TradingPreLatest
                    }));
                }
                // One price per minute is all that is available, so the same TradingLatest array
                // is passed as close and open to MACD and as close, high and low to KDJ.
                var closeValues = tradingTrendDatas.PointDatas.Select(d => d.Value.TradingLatest).ToArray();
                // Indicator series are computed only for panes that are shown. Turning a pane on
                // therefore needs a new RefreshData call, which the switch click handlers make
                // with the cached data.
                if (datacontext.IsShowMACD)
                {
                    initPropertyType = initPropertyType > EnumTrendDateTimeAxisSelected.MACDChart ? initPropertyType : EnumTrendDateTimeAxisSelected.MACDChart;
                    datacontext.MACDDatas = CalculateMACD(closeValues, closeValues, 0);
                }
                if (datacontext.IsShowKDJ)
                {
                    initPropertyType = initPropertyType > EnumTrendDateTimeAxisSelected.KDJChart ? initPropertyType : EnumTrendDateTimeAxisSelected.KDJChart;
                    datacontext.KDJDatas = CalculateKDJ(closeValues, closeValues, closeValues, 0);
                }
                if (datacontext.IsShowBOLL)
                {
                    initPropertyType = initPropertyType > EnumTrendDateTimeAxisSelected.BOLLChart ? initPropertyType : EnumTrendDateTimeAxisSelected.BOLLChart;
                    datacontext.BOLLDatas = CalculateBoll(closeValues, 0);
                }
                if (datacontext.IsShow9Zhuan)
                {
                    datacontext.TradingTrend9Zhuan = Calculate9Zhuan(closeValues, 0);
                }
                else
                {
                    // The nine-turn list is emptied in place rather than replaced when that layer
                    // is off. The null-conditional covers the case where it was never computed.
                    datacontext.TradingTrend9Zhuan?.Clear();
                }

                MainChartBottomMargin = initPropertyType == EnumTrendDateTimeAxisSelected.TrendChart ? 15 : 0;
                // Ranges and previous close come straight from the source. VolumeRangeMax is set
                // before PrevClose, so a NaN previous close hides the volume labels even when
                // volume exists.
                datacontext.PriceRangeMin = tradingTrendDatas.MinPrice;
                datacontext.PriceRangeMax = tradingTrendDatas.MaxPrice;
                datacontext.VolumeRangeMax = tradingTrendDatas.MaxVolume;
                datacontext.PrevClose = tradingTrendDatas.PrevClose;

                List<VolumeItem> vols = new List<VolumeItem>();
                List<VolumeItem> hlz = new List<VolumeItem>();
                double hlzmaxValue = 0;
                // Rebuilds the volume bars unconditionally, so TradingTrendVolumes is filled even
                // when the volume pane is hidden. It also builds the TradingHlz bars and tracks
                // the largest absolute TradingHlz.
                foreach (var item in tradingTrendDatas.PointDatas)
                {
                    VolumeItem vol = new VolumeItem()
                    {
                        X = item.Value.Index,
                        DateTime = item.Value.TradingTime,
                        EndValue = item.Value.TradingVolume,
                        BeginValue = 0,
                        Close = item.Value.TradingLatest,
                        PreClose = item.Value.TradingPreLatest
                    };
                    vols.Add(vol);

                    VolumeItem hlzvol = new VolumeItem()
                    {
                        X = item.Value.Index,
                        DateTime = item.Value.TradingTime,
                        EndValue = item.Value.TradingHlz * 0.4,
                        BeginValue = 0,
                        Close = item.Value.TradingHlz,
                        PreClose = 0,
                    };
                    hlz.Add(hlzvol);
                    if (Math.Abs(item.Value.TradingHlz) > hlzmaxValue)
                    {
                        hlzmaxValue = Math.Abs(item.Value.TradingHlz);
                    }
                }

                // The range is symmetric around zero. With no points, or all zeros, both bounds
                // are 0.
                datacontext.HlzRangeMax = hlzmaxValue;
                datacontext.HlzRangeMin = -hlzmaxValue;
                datacontext.TradingTrendVolumes = vols;
                datacontext.TradingHlzVolumes = hlz;
                datacontext.DateTimeAxisSelected = (int)initPropertyType;
                // InvalidatePlot(false) redraws without asking OxyPlot to refresh series data. The
                // main plot is always queued, and each sub-plot only while its pane is shown.
                BeginInvoke(() =>
                {
                    trendMainPlot?.ActualModel.InvalidatePlot(false);
                });
                if (datacontext.IsShowVolume)
                {
                    BeginInvoke(() =>
                    {
                        trendVolumePlot?.ActualModel.InvalidatePlot(false);
                    });
                }
                if (datacontext.IsShowMACD)
                {
                    BeginInvoke(() =>
                    {
                        trendMacdPlot?.ActualModel.InvalidatePlot(false);
                    });
                }
                if (datacontext.IsShowKDJ)
                {
                    BeginInvoke(() =>
                    {
                        trendKdjPlot?.ActualModel.InvalidatePlot(false);
                    });
                }
                if (datacontext.IsShowBOLL)
                {
                    BeginInvoke(() =>
                    {
                        trendBollPlot?.ActualModel.InvalidatePlot(false);
                    });
                }
                // The header is recomputed at the current pointer index so it reflects the new
                // data.
                CalculateTitleValues(_pointerIndex);
            }
            catch (Exception ex)
            {
                Privotec.Core.Protocols.Logger.Error("RefreshData Error:" + ex.Message + ", " + ex.StackTrace, true);
            }
        }

        #region 交互事件处理

        /// <summary>
        /// 成交量指标设置按钮点击
        /// </summary>
        private void VolumeSwitchClick(object sender, RoutedEventArgs e)
        {
            // Flips the volume pane, then recomputes from the cached data so the new visibility
            // and margin take effect.
            IndicatorStatusSwitch("Volume");
            RefreshData(cacheTradingTrendData);
        }

        /// <summary>
        ///MACDFS指标设置按钮点击
        /// </summary>
        private void MACDSwitchClick(object sender, RoutedEventArgs e)
        {
            // Flips the MACD pane. The refresh that follows computes the MACD series, because
            // RefreshData only calculates it while the pane is shown.
            IndicatorStatusSwitch("MACDFS");
            RefreshData(cacheTradingTrendData);
        }

        /// <summary>
        /// "KDJFS"指标设置按钮点击
        /// </summary>
        private void KDJSwitchClick(object sender, RoutedEventArgs e)
        {
            // Flips the KDJ pane and recomputes, so KDJ data exists when the pane appears.
            IndicatorStatusSwitch("KDJFS");
            RefreshData(cacheTradingTrendData);
        }

        private void BOLLSwitchClick(object sender, RoutedEventArgs e)
        {
            // Flips the BOLL pane and recomputes, so BOLL data exists when the pane appears.
            IndicatorStatusSwitch("BOLLFS");
            RefreshData(cacheTradingTrendData);
        }

        private void Zhuan9SwitchClick(object sender, RoutedEventArgs e)
        {
            // Any pending or open popup is closed first, whatever the outcome of the click.
            Close9ZhuanPop();
            // A guest who must be invited gets the invitation command and a recorded action
            // instead of a toggle, and the indicator state is left unchanged.
            if (DataCenter.Current.UserToken.IsGuest && Singleton<FunctionSwitchHelper>.GetInstance().IsNeedGuestInvitation)
            {
                OpenInvitation?.Execute(null);
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "游客", "分时九转" });
            }
            else
            {
				// The button is looked up by its XAML name here, and its mark is cleared before
				// Is9ZhuanUsed is set.
				PopupShieldButton zhuan9Button = this.FindControl<PopupShieldButton>("ButtonZhuan9");

				if (zhuan9Button != null)
                {
                    zhuan9Button.IsMark = false;
                }
                // Setting this fires Is9ZhuanUsedChanged, which keeps the mark cleared for
                // non-guests.
                Is9ZhuanUsed = true;
                IndicatorStatusSwitch("Zhuan9Fs");
                RefreshData(cacheTradingTrendData);
            }
        }

        /// <summary>
        /// Guests keep the mark no matter what the value is. For other users the mark shows until
        /// the indicator has been used.
        /// </summary>
        private void Is9ZhuanUsedChanged(AvaloniaPropertyChangedEventArgs<bool> args)
        {
            if (args.Sender == this)
            {
                if (DataCenter.Current.UserToken.IsGuest)
                {
                    _zhuan9Button.IsMark = true;
                    return;
                }
                _zhuan9Button.IsMark = !args.NewValue.Value;
            }
        }

        /// <summary>
        /// Restarts the delay. The handler is removed before being added so repeated pointer
        /// entries never stack more than one subscription.
        /// </summary>
        private void PointerStartTimer(object sender, PointerEventArgs e)
        {
            _zhuan9Timer.Stop();
            _zhuan9Timer.Elapsed -= new System.Timers.ElapsedEventHandler(_zhuan9Timer_Elapsed);
            _zhuan9Timer.Elapsed += new System.Timers.ElapsedEventHandler(_zhuan9Timer_Elapsed);
            _zhuan9Timer.Start();
        }

        /// <summary>
        /// Elapsed runs off the UI thread, so the handler stops the timer and unsubscribes there,
        /// then marshals the popup work to the dispatcher.
        /// </summary>
        private void _zhuan9Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _zhuan9Timer.Stop();
            _zhuan9Timer.Elapsed -= new System.Timers.ElapsedEventHandler(_zhuan9Timer_Elapsed);
            Dispatcher.UIThread.InvokeAsync(new Action(() =>
            {
                // The popup opens only if the button is still marked at the moment the delay ends.
                if (_zhuan9Button.IsMark)
                {
                    _zhuan9Popup.IsOpen = true;
                    if (VisualRoot is Window win)
                    {
                        // Closing on window deactivation keeps the popup from staying open over
                        // another window. Close9ZhuanPop removes this subscription again.
                        win.Deactivated += new System.EventHandler(SecurityTrendChart_Deactivated);
                    }
                }
            }), DispatcherPriority.Send);
        }

        private void SecurityTrendChart_Deactivated(object sender, EventArgs e)
        {
            Close9ZhuanPop();
        }

        private void _zhuan9Popup_PointerLeave(object sender, PointerEventArgs e)
        {
            Close9ZhuanPop();
        }

        private void Open9ZhuanUrlClick(object sender, RoutedEventArgs e)
        {
            Close9ZhuanPop();
            OpenZhuan9Url?.Execute(_zhuan9Button.Content as string);
        }

        /// <summary>
        /// Can be called from any thread. The popup is closed through the dispatcher, while the
        /// timer and the event subscriptions are released directly.
        /// </summary>
        private void Close9ZhuanPop()
        {
            Dispatcher.UIThread.InvokeAsync(new Action(() =>
            {
                _zhuan9Popup.IsOpen = false;
            }), DispatcherPriority.Normal);
            _zhuan9Timer.Elapsed -= new System.Timers.ElapsedEventHandler(_zhuan9Timer_Elapsed);
            _zhuan9Timer.Stop();
            if (VisualRoot is Window win)
            {
                win.Deactivated -= new System.EventHandler(SecurityTrendChart_Deactivated);
            }
        }

        /// <summary>
        /// Applies one indicator's shown or hidden state to its switch button, and optionally to
        /// its grid row. An unknown name is ignored.
        /// </summary>
        private void RefreshSwitchStyle(string indicatorName, bool ifMainPlot = true)
        {
            if (!Indicators.TrendIndicatorStatus.ContainsKey(indicatorName))
                return;
            // Status Index values start at 1: the button is child Index-1 of switchPanel, and the
            // pane row is Index+1 of mainGrid. For example, Index 2 uses button 1 and row 3.
            int index = Indicators.TrendIndicatorStatus[indicatorName].Index - 1;
            var btn = switchPanel.Children[index] as ShieldButton;
            // The nine-turn switch has no pane, so only its button is restyled.
            if (Indicators.TrendIndicatorStatus[indicatorName].Identity == "Zhuan9Fs")
            {
                if (Indicators.TrendIndicatorStatus[indicatorName].IsShow)
                {
                    btn.Background = btnActiveBrushkey;
                    btn.IsChecked = true;
                }
                else
                {
                    btn.Background = btnInactiveBrushkey;
                    btn.IsChecked = false;
                }
                return;
            }

            // A shown pane gets a 3* star height, and a hidden one an absolute height of 0 so it
            // disappears.
            GridLength height = GridLength.Parse("0");
            if (Indicators.TrendIndicatorStatus[indicatorName].IsShow)
            {
                btn.Background = btnActiveBrushkey;
                height = GridLength.Parse("3*");
                btn.IsChecked = true;
            }
            else
            {
                btn.Background = btnInactiveBrushkey;
                height = GridLength.Parse("0");
                btn.IsChecked = false;
            }
            // Only callers that own a pane row pass true. The Indicators setter passes false for
            // "MA", and the nine-turn toggle passes false for itself.
            if (ifMainPlot)
            {
                mainGrid.RowDefinitions[index + 2].Height = height;
            }
        }

        /// <summary>
        /// Toggles one indicator end to end: the status flag, the context flag, the button and row,
        /// the recorded action, the styles, and then a redraw of every plot. Callers still call
        /// RefreshData afterwards to compute the data.
        /// </summary>
        private void IndicatorStatusSwitch(string indicatorName)
        {
            var targetIndicator = Indicators.FirstOrDefault(i => i.Name == indicatorName && i.Period == "分时");
            // The new state is the opposite of the stored status. That status is the source of
            // truth, and the context flag only mirrors it.
            var isVisible = !Indicators.TrendIndicatorStatus[indicatorName].IsShow;
            Indicators.TrendIndicatorStatus[indicatorName].IsShow = isVisible;
            switch (indicatorName)
            {
                case "Volume":
                    (Context as SecurityChartTrendDataContext).IsShowVolume = isVisible;
                    RefreshSwitchStyle(targetIndicator.Name);
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "分时指标栏", Indicators.TrendIndicatorStatus[indicatorName].IsShow ? "成交量打开" : "成交量关闭" });
                    break;
                case "MACDFS":
                    (Context as SecurityChartTrendDataContext).IsShowMACD = isVisible;
                    RefreshSwitchStyle(targetIndicator.Name);
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "分时指标栏", Indicators.TrendIndicatorStatus[indicatorName].IsShow ? "MACD打开" : "MACD关闭" });
                    break;
                case "KDJFS":
                    (Context as SecurityChartTrendDataContext).IsShowKDJ = isVisible;
                    RefreshSwitchStyle(targetIndicator.Name);
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "分时指标栏", Indicators.TrendIndicatorStatus[indicatorName].IsShow ? "KDJ打开" : "KDJ关闭" });
                    break;
                case "BOLLFS":
                    (Context as SecurityChartTrendDataContext).IsShowBOLL = isVisible;
                    RefreshSwitchStyle(targetIndicator.Name);
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "分时指标栏", Indicators.TrendIndicatorStatus[indicatorName].IsShow ? "BOLL打开" : "BOLL关闭" });
                    break;
                // The nine-turn case uses the given name and false, so no grid row changes for it.
                case "Zhuan9Fs":
                    (Context as SecurityChartTrendDataContext).IsShow9Zhuan = isVisible;
                    RefreshSwitchStyle(indicatorName, false);
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "分时指标栏", Indicators.TrendIndicatorStatus[indicatorName].IsShow ? "分时九转打开" : "分时九转关闭" });
                    break;
                default:
                    break;
            }

            // A missing "分时" entry skips the style step.
            if (targetIndicator != null)
            {
                RefreshIndicatorStyle(targetIndicator);
            }

            // Every plot is queued for redraw, including those whose visibility did not change.
            PlotAllChart(MainPlotPart.KLine | MainPlotPart.Volume | MainPlotPart.MACD | MainPlotPart.KDJ | MainPlotPart.BOLL | MainPlotPart.Zhuan9);
        }

        /// <summary>
        /// Each flag set in refreshPart queues a redraw of its own plot through BeginInvoke, in a
        /// fixed order.
        /// </summary>
        private void PlotAllChart(MainPlotPart refreshPart)
        {
            if ((refreshPart & MainPlotPart.Volume) > 0)
            {
                BeginInvoke(() =>
                {
                    trendVolumePlot?.ActualModel.InvalidatePlot(false);
                });
            }
            if ((refreshPart & MainPlotPart.MACD) > 0)
            {
                BeginInvoke(() =>
                {
                    trendMacdPlot?.ActualModel.InvalidatePlot(false);
                });
            }
            if ((refreshPart & MainPlotPart.KDJ) > 0)
            {
                BeginInvoke(() =>
                {
                    trendKdjPlot?.ActualModel.InvalidatePlot(false);
                });
            }
            if ((refreshPart & MainPlotPart.BOLL) > 0)
            {
                BeginInvoke(() =>
                {
                    trendBollPlot?.ActualModel.InvalidatePlot(false);
                });
            }
            if ((refreshPart & MainPlotPart.KLine) > 0)
            {
                BeginInvoke(() =>
                {
                    trendMainPlot?.ActualModel.InvalidatePlot(false);
                });
            }
        }

        /// <summary>
        /// The clicked icon's Tag names the indicator. Only its "分时" entry can be configured, and
        /// the method returns if there is none.
        /// </summary>
        private void SettingClick(object sender, RoutedEventArgs e)
        {
            string identity = (sender as PrivotecIcon).Tag.ToString();
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "K线指标栏", "指标说明", identity });
            Indicator indicator = Indicators.FirstOrDefault(i => i.Name == identity && i.Period == "分时");
            if (indicator == null)
            {
                return;
            }
            IndicatorConfigWindow indicatorConfigWindow = new IndicatorConfigWindow
            {
                CommitIndicator = new Action<Indicator, bool>((ind, applyToAllPeriod) =>
                {
                    // With applyToAllPeriod, every period's entry of that name is updated;
                    // otherwise only the "分时" one. The | on two bools gives the same result as ||.
                    foreach (var item in Indicators.Where(i => i.Name == identity && (i.Period == "分时" | applyToAllPeriod)))
                    {
                        for (int i = 0; i < ind.Parameters.Count; i++)
                        {
                            // Values are assigned only when they differ, so unchanged settings
                            // cause no property change.
                            if (item.Parameters[i].Value != ind.Parameters[i].Value)
                            {
                                item.Parameters[i].Value = ind.Parameters[i].Value;
                            }
                        }
                        for (int i = 0; i < ind.Styles.Count; i++)
                        {
                            if (item.Styles[i].IsVisible != ind.Styles[i].IsVisible)
                            {
                                item.Styles[i].IsVisible = ind.Styles[i].IsVisible;
                            }
                            if (item.Styles[i].StrokeColor != ind.Styles[i].StrokeColor)
                            {
                                item.Styles[i].StrokeColor = ind.Styles[i].StrokeColor;
                            }
                            if (item.Styles[i].StrokeThickness != ind.Styles[i].StrokeThickness)
                            {
                                item.Styles[i].StrokeThickness = ind.Styles[i].StrokeThickness;
                            }
                        }
                    }
                    // The commit is announced outward before the local recalculation, restyle and
                    // redraw of that indicator's pane.
                    TrendChartOperation?.Execute(new PersonalEventArgs { TypeOption = EventTypeOption.CommitIndicator });
                    RefreshIndicatorPara(indicator);
                    RefreshIndicatorStyle(indicator);
                    RefreshPlotByIndicator(indicator);
                }),
                Indicator = indicator,
                IndicatorStatus = Indicators.TrendIndicatorStatus[indicator.Name],
                Period = "分时"
            };
            indicatorConfigWindow.HideButton();
            // A blocking layer covers the main window tab while the dialog is open. The Closed
            // handler removes it again.
            AddBlockPanel();
            indicatorConfigWindow.Closed += (t, v) =>
            {
                RemoveBlockPanel();
            };
            // ShowDialog is not awaited, so this method returns while the dialog is still open.
            // Later work happens only in the CommitIndicator callback and the Closed handler.
            indicatorConfigWindow.ShowDialog((AvaloniaApp.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime).MainWindow);
        }

        /// <summary>
        /// Places a white grid with opacity 0 in the same grid row as mainWindowTab and adds it
        /// after the existing children, so it sits above the tab while staying invisible. The same
        /// instance is reused across dialogs. This needs a classic desktop lifetime and the two
        /// named controls to exist.
        /// </summary>
        private void AddBlockPanel()
        {
            var grid = (AvaloniaApp.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime).MainWindow.FindControl<Grid>("mainWindowGrid");
            var mainWindowTab = grid.FindControl<TabControl>("mainWindowTab");
            gridBlock = gridBlock ?? new Grid();
            gridBlock.Background = new SolidColorBrush(Colors.White, 1);
            gridBlock.Opacity = 0;
            gridBlock.SetValue(Grid.RowProperty, Grid.GetRow(mainWindowTab));
            gridBlock.Name = "blockGrid";
            grid.Children.Add(gridBlock);
        }

        /// <summary>
        /// Removes the reused blocking grid from the main window grid. Repeated calls do nothing
        /// once it has been removed.
        /// </summary>
        private void RemoveBlockPanel()
        {
            (AvaloniaApp.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime).MainWindow.FindControl<Grid>("mainWindowGrid").Children.Remove(gridBlock);
        }

        /// <summary>
        /// Redraws only the pane of the given indicator. Names outside the four handled cases do
        /// nothing.
        /// </summary>
        private void RefreshPlotByIndicator(Indicator indicator)
        {
            switch (indicator.Name)
            {
                case "Volume":
                    PlotAllChart(MainPlotPart.Volume);
                    break;
                case "MACDFS":
                    PlotAllChart(MainPlotPart.MACD);
                    break;
                case "KDJFS":
                    PlotAllChart(MainPlotPart.KDJ);
                    break;
                case "BOLLFS":
                    PlotAllChart(MainPlotPart.BOLL);
                    break;
            }
        }

        /// <summary>
        /// Copies the status flag into the context and restyles the series of one indicator. Volume
        /// and the nine-turn layer only get their flag.
        /// </summary>
        private void RefreshIndicatorStyle(Indicator indicator)
        {
            var context = Context as SecurityChartTrendDataContext;
            switch (indicator.Name)
            {
                case "Volume":
                    context.IsShowVolume = Indicators.TrendIndicatorStatus[indicator.Name].IsShow;
                    break;
                case "MACDFS":
                    context.IsShowMACD = Indicators.TrendIndicatorStatus[indicator.Name].IsShow;
                    // A local plot found by its XAML name is used here, not the field of the same
                    // name. The MACD style list starts at the second data entry, because entry 0
                    // (the bars) has no style.
                    Plot trendMacdPlot = this.FindControl<Plot>("TrendMACD");
                    ApplyStyle(context.MACDDatas, trendMacdPlot, indicator, MADataOffset: 1);
                    break;
                case "KDJFS":
                    context.IsShowKDJ = Indicators.TrendIndicatorStatus[indicator.Name].IsShow;
                    Plot trendKdjPlot = this.FindControl<Plot>("TrendKDJ");
                    ApplyStyle(context.KDJDatas, trendKdjPlot, indicator);
                    break;
                case "BOLLFS":
                    context.IsShowBOLL = Indicators.TrendIndicatorStatus[indicator.Name].IsShow;
                    Plot trendbollPlot = this.FindControl<Plot>("TrendBOLL");
                    ApplyStyle(context.BOLLDatas, trendbollPlot, indicator);
                    break;
                case "Zhuan9Fs":
                    context.IsShow9Zhuan = Indicators.TrendIndicatorStatus[indicator.Name].IsShow;
                    break;
            }
        }

        /// <summary>
        /// Pairs datas[i] with Styles[i-MADataOffset] and with the TrendSeries at the same offset
        /// in plot order. For MACD with offset 1, datas[1] (DIFF) takes Styles[0] and the first
        /// TrendSeries. A null style ends the whole method early.
        /// </summary>
        private void ApplyStyle(List<ChartDrawingData> datas, Plot plot, Indicator indicator, int MADataOffset = 0)
        {
            var Series = plot.Series.Where(s => s is OxyPlot.Avalonia.TrendSeries).Select(s => s as OxyPlot.Avalonia.TrendSeries).ToList();
            for (int i = MADataOffset; i < datas.Count; i++)
            {
                ChartDrawingData chartDrawingData = datas[i];
                var style = indicator.Styles[i - MADataOffset];
                if (style == null)
                {
                    return;
                }
                // A line is visible only if its own style is visible and the indicator itself is
                // shown.
                chartDrawingData.IsVisible = style.IsVisible && Indicators.TrendIndicatorStatus[indicator.Name].IsShow;
                // The brush changes only when StrokeColor parses, so an invalid colour string
                // keeps the previous brush.
                if (Color.TryParse(style.StrokeColor, out Color result))
                {
                    chartDrawingData.Brush = new SolidColorBrush(result);
                }
                var TrendSeries = Series[i - MADataOffset];
                if (TrendSeries != null)
                {
                    TrendSeries.StrokeThickness = style.StrokeThickness;
                }
            }
            // Before any data exists, stroke thickness is still pushed to the series in order, so
            // settings changed in the dialog apply as soon as data arrives.
            if (datas.Count == 0)
            {
                int index = 0;
                foreach (var series in Series)
                {
                    var style = indicator.Styles[index];
                    if (series != null)
                    {
                        series.StrokeThickness = style.StrokeThickness;
                    }
                    index++;
                }
            }
        }

        #endregion 交互事件处理

        /// <summary>
        /// Recomputes one indicator's series from the current latest-price values after its
        /// parameters change. This needs TradingTrendDatas to be filled (by RefreshData) and the
        /// DataContext to be a SecurityChartTrendDataContext, since the cast here is direct.
        /// </summary>
        private void RefreshIndicatorPara(Indicator indicator)
        {
            SecurityChartTrendDataContext datacontext = (SecurityChartTrendDataContext)base.DataContext;
            switch (indicator.Name)
            {
                case "MACDFS":
                    var closeValue = datacontext.TradingTrendDatas.Select(d => d.Value).ToArray();
                    datacontext.MACDDatas = CalculateMACD(closeValue, closeValue, 0);
                    break;
                case "KDJFS":
                    var closeValues = datacontext.TradingTrendDatas.Select(d => d.Value).ToArray();
                    datacontext.KDJDatas = CalculateKDJ(closeValues, closeValues, closeValues, 0);
                    break;
                case "BOLLFS":
                    datacontext.BOLLDatas = CalculateBoll(datacontext.TradingTrendDatas.Select(d => d.Value).ToArray(), 0);
                    break;
            }
        }

        /// <summary>
        /// Returns the close time of every session except the last, as HH:mm, for the session break
        /// labels. Periods hold open/close pairs. For example, [09:30, 11:30, 13:00, 15:00] gives
        /// ["11:30"], and a single session or null gives an empty array.
        /// </summary>
        private string[] ParseZeroTimes(DateTime[] periods)
        {
            List<string> result = new List<string>();
            if (periods != null)
            {
                for (int i = 2; i < periods.Length; i += 2)
                {
                    result.Add(periods[i - 1].ToString("HH:mm"));
                }
            }
            return result.ToArray();
        }

        public IndicatorConfig Indicators
        {
            get { return GetValue(IndicatorsProperty); }
            set { SetValue(IndicatorsProperty, value); }
        }


        #region 指标计算

        /// <summary>
        /// Builds three series from the MACD calculator: bars named MACD from DIFF_Array, a line
        /// named DIFF from EMA_ShortArray and a line named DEA from EMA_LongArray, all tied to the
        /// config parameters. On any exception the error is logged and the series built so far are
        /// returned.
        /// </summary>
        private List<ChartDrawingData> CalculateMACD(double[] closeValues, double[] openValues, int offset)
        {
            List<ChartDrawingData> datas = new List<ChartDrawingData>();
            int digit = 6;
            try
            {
                const int HASBULLDATA = 3;

                var tempHasNotPointResultDic = new Dictionary<int, KeyValuePair<int, bool>>();
                // Without a "分时" MACD entry the result is empty and no title or range is updated.
                // A parameter name missing from the entry throws inside the try and ends in the
                // catch.
                Indicator indicator = Indicators.FirstOrDefault(i => i.Name == "MACDFS" && i.Period == "分时");
                if (indicator == null)
                {
                    return datas;
                }
                int shortPara = indicator.Parameters.FirstOrDefault(p => p.Name == "短周期").Value;
                int longPara = indicator.Parameters.FirstOrDefault(p => p.Name == "长周期").Value;
                int mAPara = indicator.Parameters.FirstOrDefault(p => p.Name == "移动平均周期").Value;
                (Context as SecurityChartTrendDataContext).MACDTitle = "MACD(" + shortPara + "," + longPara + "," + mAPara + ")";
                var EMA_ShortArray = new double[closeValues.Length];
                var EMA_LongArray = new double[closeValues.Length];
                var DIFF_Array = new double[closeValues.Length];
                // The three result arrays must have the same length as the input. The calculator
                // fills them in place.
                ChartDataCalcuator.CaculateMACD(true, closeValues, openValues, shortPara, longPara, mAPara, EMA_ShortArray, EMA_LongArray, DIFF_Array, tempHasNotPointResultDic, HASBULLDATA);
                double absoluteMaxValue = 0;
                ChartDrawingData columnChartDrawingData_1 = new ChartDrawingData
                {
                    Name = "MACD",
                    Points = new List<ChartDataItem>()
                };
                double lastValue = 0;
                int resultIndex = 0;
                // Skips NaN values and indexes below offset, and shifts X by offset. resultIndex
                // ends at the last valid index, which is what a pointer index of -1 falls back to.
                for (int i1 = 0; i1 < DIFF_Array.Length; i1++)
                {
                    if (!double.IsNaN(DIFF_Array[i1]) && i1 - offset >= 0)
                    {
                        columnChartDrawingData_1.Points.Add(new VolumeItem() { X = i1 - offset, BeginValue = 0, EndValue = DIFF_Array[i1], Close = DIFF_Array[i1], Open = 0, PreClose = 0 });
                        if (absoluteMaxValue < Math.Abs(DIFF_Array[i1]))
                        {
                            absoluteMaxValue = Math.Abs(DIFF_Array[i1]);
                        }
                        resultIndex = i1;
                    }
                }
                bool isCalced = true;
                // A pointer index other than -1 maps to offset plus that index. For example, 241
                // values, offset 0 and pointer 50 read index 50 and compare with index 49.
                if (DIFF_Array.Length >= offset + _pointerIndex)
                {
                    resultIndex = _pointerIndex == -1 ? resultIndex : offset + _pointerIndex;
                }
                // An index outside the array leaves lastValue at 0 and turns off the arrow.
                if (DIFF_Array.Any() && resultIndex >= 0 && resultIndex < DIFF_Array.Count())
                {
                    lastValue = DIFF_Array[resultIndex];
                }
                else
                {
                    isCalced = false;
                }
                double before = 0;
                // Index 0 has no predecessor, so no arrow is computed. MACD then leaves Arrow at
                // its default rather than setting it empty.
                if (resultIndex >= 1 && resultIndex < DIFF_Array.Count() + 1)
                {
                    before = DIFF_Array[resultIndex - 1];
                }
                else
                {
                    before = 0;
                    isCalced = false;
                }
                // A NaN at the selected index shows as zero. With digit 6 that is "0.000000", and
                // 0.0123456789 shows as "0.012346".
                lastValue = double.IsNaN(lastValue) ? 0 : lastValue;
                // Kept separately because lastValue is reused by the next series, and the bar
                // colour below depends on this first value.
                double macdLastValue = lastValue;
                columnChartDrawingData_1.Content = lastValue.ToString($"F{digit}");
                if (isCalced)
                {
                    columnChartDrawingData_1.Arrow = lastValue > before ? ArrowUp : ArrowDown;
                }
                columnChartDrawingData_1.IsVisible = true;

                datas.Add(columnChartDrawingData_1);

                ChartDrawingData chartDrawingData_2 = new ChartDrawingData
                {
                    Name = "DIFF",
                    Points = new List<ChartDataItem>()
                };
                lastValue = 0;
                resultIndex = 0;
                for (int i1 = 0; i1 < EMA_ShortArray.Length; i1++)
                {
                    if (!double.IsNaN(EMA_ShortArray[i1]) && i1 - offset >= 0)
                    {
                        chartDrawingData_2.Points.Add(new TrendItem() { X = i1 - offset, Value = EMA_ShortArray[i1] });
                        if (absoluteMaxValue < Math.Abs(EMA_ShortArray[i1]))
                        {
                            absoluteMaxValue = Math.Abs(EMA_ShortArray[i1]);
                        }
                        resultIndex = i1;
                    }
                }
                isCalced = true;
                if (EMA_ShortArray.Length >= offset + _pointerIndex)
                {
                    resultIndex = _pointerIndex == -1 ? resultIndex : offset + _pointerIndex;
                }
                if (EMA_ShortArray.Any() && resultIndex >= 0 && resultIndex < EMA_ShortArray.Count())
                {
                    lastValue = EMA_ShortArray[resultIndex];
                }
                else
                {
                    isCalced = false;
                }
                // Same pointer resolution as for the bars, applied to the short EMA array.
                before = 0;
                if (resultIndex >= 1 && resultIndex < EMA_ShortArray.Count() + 1)
                {
                    before = EMA_ShortArray[resultIndex - 1];
                }
                else
                {
                    before = 0;
                    isCalced = false;
                }
                lastValue = double.IsNaN(lastValue) ? 0 : lastValue;
                chartDrawingData_2.Content = lastValue.ToString($"F{digit}");
                if (isCalced)
                {
                    chartDrawingData_2.Arrow = lastValue > before ? ArrowUp : ArrowDown;
                }
                datas.Add(chartDrawingData_2);


                ChartDrawingData chartDrawingData_3 = new ChartDrawingData
                {
                    Name = "DEA",
                    Points = new List<ChartDataItem>()
                };
                lastValue = 0;
                resultIndex = 0;
                for (int i1 = 0; i1 < EMA_LongArray.Length; i1++)
                {
                    if (!double.IsNaN(EMA_LongArray[i1]) && i1 - offset >= 0)
                    {
                        chartDrawingData_3.Points.Add(new TrendItem() { X = i1 - offset, Value = EMA_LongArray[i1] });
                        if (absoluteMaxValue < Math.Abs(EMA_LongArray[i1]))
                        {
                            absoluteMaxValue = Math.Abs(EMA_LongArray[i1]);
                        }
                        resultIndex = i1;
                    }
                }
                isCalced = true;
                if (EMA_LongArray.Length >= offset + _pointerIndex)
                {
                    resultIndex = _pointerIndex == -1 ? resultIndex : offset + _pointerIndex;
                }
                if (EMA_LongArray.Any() && resultIndex >= 0 && resultIndex < EMA_LongArray.Count())
                {
                    lastValue = EMA_LongArray[resultIndex];
                }
                else
                {
                    isCalced = false;
                }
                // Same pointer resolution again, for the long EMA array.
                before = 0;
                if (resultIndex >= 1 && resultIndex < EMA_LongArray.Count() + 1)
                {
                    before = EMA_LongArray[resultIndex - 1];
                }
                else
                {
                    before = 0;
                    isCalced = false;
                }
                lastValue = double.IsNaN(lastValue) ? 0 : lastValue;
                chartDrawingData_3.Content = lastValue.ToString($"F{digit}");
                if (isCalced)
                {
                    chartDrawingData_3.Arrow = lastValue > before ? ArrowUp : ArrowDown;
                }
                datas.Add(chartDrawingData_3);
                //柱上限、下限
                double sum = Math.Ceiling(absoluteMaxValue * 1000) / 1000;
                (Context as SecurityChartTrendDataContext).MACDRangeMax = sum;
                (Context as SecurityChartTrendDataContext).MACDRangeMin = -sum;
                datas[0].IsVisible = true;
                // Bar colour follows the sign of the value at the selected index: rise brush for 0
                // or above, fall brush below 0.
                datas[0].Brush = macdLastValue >= 0 ? candleRiseBrushKey : candleFallBrushKey;
                // Style i applies to datas[i+1], because the bars at index 0 have no style entry.
                for (int i = 0; i < indicator.Styles.Count; i++)
                {
                    datas[i + 1].IsVisible = indicator.Styles[i].IsVisible;
                    datas[i + 1].Brush = Avalonia.Media.Brush.Parse(indicator.Styles[i].StrokeColor);
                }
                return datas;
            }
            catch (Exception ex)
            {
                Privotec.Core.Protocols.Logger.Error("CalculateMACD Error:" + ex.Message + ", " + ex.StackTrace, true);
                return datas;
            }
        }

        /// <summary>
        /// Computes K, D and J lines from a single price array used as high, low and close. It also
        /// sets the title and a shared axis range, and logs and returns partial results on
        /// exceptions.
        /// </summary>
        private  List<ChartDrawingData> CalculateKDJ(double[] closeValues, double[] highValues, double[] lowValues, int offset)
        {
            List<ChartDrawingData> datas = new List<ChartDrawingData>();
            try
            {
                var tempHasNotPointResultDic = new Dictionary<int, KeyValuePair<int, bool>>();
                Indicator indicator = Indicators.FirstOrDefault(i => i.Name == "KDJFS" && i.Period == "分时");
                if (indicator == null)
                {
                    return datas;
                }
                int periodPara = indicator.Parameters.FirstOrDefault(p => p.Name == "计算周期").Value;
                int mAPara1 = indicator.Parameters.FirstOrDefault(p => p.Name == "移动平均周期1").Value;
                int mAPara2 = indicator.Parameters.FirstOrDefault(p => p.Name == "移动平均周期2").Value;
                (Context as SecurityChartTrendDataContext).KDJTitle = "KDJ(" + periodPara + "," + mAPara1 + "," + mAPara2 + ")";
                var kArray = new double[closeValues.Length];
                var dArray = new double[closeValues.Length];
                var jArray = new double[closeValues.Length];
                // The calculator fills kArray, dArray and jArray in place. Values that cannot be
                // computed are expected to be NaN and are skipped below.
                ChartDataCalcuator.CalcKdj(highValues, lowValues, closeValues, periodPara, mAPara1, mAPara2, kArray, dArray, jArray);
                // The range maximum is the largest absolute value across all three lines, and the
                // minimum is the smallest raw value. For example, K in 20..80, D in 30..70 and J
                // in -10..110 give a range of -10 to 110.
                double maxValue = 0;
                double minValue = double.NaN;
                ChartDrawingData ChartDrawingData_1 = new ChartDrawingData
                {
                    Name = "K",
                    Points = new List<ChartDataItem>()
                };
                double lastValue = 0;
                int pointerPositionInKD = 0;
                for (int i = 0; i < kArray.Length; i++)
                {
                    if (!double.IsNaN(kArray[i]) && i - offset >= 0)
                    {
                        ChartDrawingData_1.Points.Add(new TrendItem() { X = i - offset, Value = kArray[i] });
                        if (maxValue < Math.Abs(kArray[i]))
                        {
                            maxValue = Math.Abs(kArray[i]);
                        }
                        if (double.IsNaN(minValue))
                        {
                            minValue = kArray[i];
                        }
                        else
                            if (minValue > kArray[i])
                        {
                            minValue = kArray[i];
                        }
                        pointerPositionInKD = i;
                    }
                }
                bool isCalced = true;
                if (kArray.Length >= offset + _pointerIndex)
                {
                    pointerPositionInKD = _pointerIndex == -1 ? pointerPositionInKD : offset + _pointerIndex;
                }
                if (kArray.Any() && pointerPositionInKD >= 0 && pointerPositionInKD < kArray.Count())
                {
                    lastValue = kArray[pointerPositionInKD];
                }
                else
                {
                    isCalced = false;
                }
                double before = 0;
                if (pointerPositionInKD >= 1 && pointerPositionInKD < kArray.Count() + 1)
                {
                    before = kArray[pointerPositionInKD - 1];
                }
                else
                {
                    before = 0;
                    isCalced = false;
                }
                lastValue = double.IsNaN(lastValue) ? 0 : lastValue;
                ChartDrawingData_1.Content = lastValue.ToString("F3");
                // Unlike MACD, an unavailable comparison sets the arrow to an empty string.
                ChartDrawingData_1.Arrow = isCalced ? lastValue > before ? ArrowUp : ArrowDown : string.Empty;
                datas.Add(ChartDrawingData_1);

                ChartDrawingData chartDrawingData_2 = new ChartDrawingData
                {
                    Name = "D",
                    Points = new List<ChartDataItem>()
                };
                lastValue = 0;
                pointerPositionInKD = 0;
                for (int i = 0; i < dArray.Length; i++)
                {
                    if (!double.IsNaN(dArray[i]) && i - offset >= 0)
                    {
                        chartDrawingData_2.Points.Add(new TrendItem() { X = i - offset, Value = dArray[i] });
                        if (maxValue < Math.Abs(dArray[i]))
                        {
                            maxValue = Math.Abs(dArray[i]);
                        }
                        if (double.IsNaN(minValue))
                        {
                            minValue = dArray[i];
                        }
                        else
                            if (minValue > dArray[i])
                        {
                            minValue = dArray[i];
                        }
                        pointerPositionInKD = i;
                    }
                }
                isCalced = true;
                if (dArray.Length >= offset + _pointerIndex)
                {
                    pointerPositionInKD = _pointerIndex == -1 ? pointerPositionInKD : offset + _pointerIndex;
                }
                if (dArray.Any() && pointerPositionInKD >= 0 && pointerPositionInKD < dArray.Count())
                {
                    lastValue = dArray[pointerPositionInKD];
                }
                else
                {
                    isCalced = false;
                }
                before = 0;
                if (pointerPositionInKD >= 1 && pointerPositionInKD < dArray.Count() + 1)
                {
                    before = dArray[pointerPositionInKD - 1];
                }
                else
                {
                    before = 0;
                    isCalced = false;
                }
                lastValue = double.IsNaN(lastValue) ? 0 : lastValue;
                chartDrawingData_2.Content = lastValue.ToString("F2");
                chartDrawingData_2.Arrow = isCalced ? lastValue > before ? ArrowUp : ArrowDown : string.Empty;
                datas.Add(chartDrawingData_2);

                ChartDrawingData ChartDrawingData_3 = new ChartDrawingData
                {
                    Name = "J",
                    Points = new List<ChartDataItem>()
                };
                lastValue = 0;
                pointerPositionInKD = 0;
                for (int i = 0; i < dArray.Length; i++)
                {
                    if (!double.IsNaN(jArray[i]) && i - offset >= 0)
                    {
                        ChartDrawingData_3.Points.Add(new TrendItem() { X = i - offset, Value = jArray[i] });
                        if (maxValue < Math.Abs(jArray[i]))
                        {
                            maxValue = Math.Abs(jArray[i]);
                        }
                        if (double.IsNaN(minValue))
                        {
                            minValue = jArray[i];
                        }
                        else
                            if (minValue > jArray[i])
                        {
                            minValue = jArray[i];
                        }
                        pointerPositionInKD = i;
                    }
                }
                isCalced = true;
                if (jArray.Length >= offset + _pointerIndex)
                {
                    pointerPositionInKD = _pointerIndex == -1 ? pointerPositionInKD : offset + _pointerIndex;
                }
                if (jArray.Any() && pointerPositionInKD >= 0 && pointerPositionInKD < jArray.Count())
                {
                    lastValue = jArray[pointerPositionInKD];
                }
                else
                {
                    isCalced = false;
                }
                before = 0;
                if (pointerPositionInKD >= 1 && pointerPositionInKD < jArray.Count() + 1)
                {
                    before = jArray[pointerPositionInKD - 1];
                }
                else
                {
                    before = 0;
                    isCalced = false;
                }
                lastValue = double.IsNaN(lastValue) ? 0 : lastValue;
                ChartDrawingData_3.Content = lastValue.ToString("F2");
                ChartDrawingData_3.Arrow = isCalced ? lastValue > before ? ArrowUp : ArrowDown : string.Empty;
                datas.Add(ChartDrawingData_3);

                (Context as SecurityChartTrendDataContext).KDJRangeMax = maxValue;
                // With no valid values at all, the minimum falls back to 0 instead of staying NaN.
                minValue = double.IsNaN(minValue) ? 0 : minValue;
                (Context as SecurityChartTrendDataContext).KDJRangeMin = minValue;
                // Style i maps directly to datas[i] (K, D, J), with no offset.
                for (int i = 0; i < indicator.Styles.Count; i++)
                {
                    datas[i].IsVisible = indicator.Styles[i].IsVisible;
                    datas[i].Brush = Avalonia.Media.Brush.Parse(indicator.Styles[i].StrokeColor);
                }
                return datas;
            }
            catch (Exception ex)
            {
                Privotec.Core.Protocols.Logger.Error("CalculateKDJ Error:" + ex.Message + ", " + ex.StackTrace, true);
                return datas;
            }
        }

        /// <summary>
        /// Computes the middle, upper and lower bands from the closing prices using two config
        /// parameters. It sets the title and the axis range, and logs and returns partial results
        /// on exceptions.
        /// </summary>
        private  List<ChartDrawingData> CalculateBoll(double[] closeValues, int offset)
        {
            List<ChartDrawingData> datas = new List<ChartDrawingData>();
            try
            {
                var tempHasNotPointResultDic = new Dictionary<int, KeyValuePair<int, bool>>();
                Indicator indicator = Indicators.FirstOrDefault(i => i.Name == "BOLLFS" && i.Period == "分时");
                if (indicator == null)
                {
                    return datas;
                }
                int periodPara = indicator.Parameters.FirstOrDefault(p => p.Name == "计算周期").Value;
                int formulaParameterPara = indicator.Parameters.FirstOrDefault(p => p.Name == "股票参数特性").Value;
                (Context as SecurityChartTrendDataContext).BOLLTitle = "BOLL(" + periodPara + "," + formulaParameterPara + ")";
                var midArray = new double[closeValues.Length];
                var uprArray = new double[closeValues.Length];
                var dwnArray = new double[closeValues.Length];
                ChartDataCalcuator.CalcTrendBoll(closeValues, midArray, uprArray, dwnArray, periodPara, formulaParameterPara);
                // maxValue tracks the largest absolute value across all three bands. minValue
                // starts from the first valid value and is lowered as the loops run.
                double maxValue = 0;
                double minValue = double.NaN;
                ChartDrawingData ChartDrawingData_1 = new ChartDrawingData
                {
                    Name = "MID",
                    Points = new List<ChartDataItem>()
                };
                double lastValue = 0;
                int resultIndex = 0;
                for (int i = 0; i < midArray.Length; i++)
                {
                    if (!double.IsNaN(midArray[i]) && i - offset >= 0)
                    {
                        ChartDrawingData_1.Points.Add(new TrendItem() { X = i - offset, Value = midArray[i] });
                        if (maxValue < Math.Abs(midArray[i]))
                        {
                            maxValue = Math.Abs(midArray[i]);
                        }
                        if (double.IsNaN(minValue))
                        {
                            minValue = midArray[i];
                        }
                        else
                            if (minValue > Math.Abs(midArray[i]))
                        {
                            minValue = Math.Abs(midArray[i]);
                        }
                        resultIndex = i;
                    }
                }
                // Same pointer resolution as in MACD: last valid index for -1, otherwise offset
                // plus the pointer index, with no arrow at index 0 or outside the array.
                bool isCalced = true;
                if (midArray.Length >= offset + _pointerIndex)
                {
                    resultIndex = _pointerIndex == -1 ? resultIndex : offset + _pointerIndex;
                }
                if (midArray.Any() && resultIndex >= 0 && resultIndex < midArray.Count())
                {
                    lastValue = midArray[resultIndex];
                }
                else
                {
                    isCalced = false;
                }
                double before = 0;
                if (resultIndex >= 1 && resultIndex < midArray.Count() + 1)
                {
                    before = midArray[resultIndex - 1];
                }
                else
                {
                    before = 0;
                    isCalced = false;
                }
                lastValue = double.IsNaN(lastValue) ? 0 : lastValue;
                ChartDrawingData_1.Content = lastValue.ToString("F3");
                ChartDrawingData_1.Arrow = isCalced ? lastValue > before ? ArrowUp : ArrowDown : string.Empty;
                datas.Add(ChartDrawingData_1);

                ChartDrawingData chartDrawingData_2 = new ChartDrawingData
                {
                    Name = "UPR",
                    Points = new List<ChartDataItem>()
                };
                lastValue = 0;
                resultIndex = 0;
                for (int i = 0; i < uprArray.Length; i++)
                {
                    if (!double.IsNaN(uprArray[i]) && i - offset >= 0)
                    {
                        chartDrawingData_2.Points.Add(new TrendItem() { X = i - offset, Value = uprArray[i] });
                        if (maxValue < Math.Abs(uprArray[i]))
                        {
                            maxValue = Math.Abs(uprArray[i]);
                        }
                        if (double.IsNaN(minValue))
                        {
                            minValue = uprArray[i];
                        }
                        else
                            if (minValue > Math.Abs(uprArray[i]))
                        {
                            minValue = Math.Abs(uprArray[i]);
                        }
                        resultIndex = i;
                    }
                }
                isCalced = true;
                if (uprArray.Length >= offset + _pointerIndex)
                {
                    resultIndex = _pointerIndex == -1 ? resultIndex : offset + _pointerIndex;
                }
                if (uprArray.Any() && resultIndex >= 0 && resultIndex < uprArray.Count())
                {
                    lastValue = uprArray[resultIndex];
                }
                else
                {
                    isCalced = false;
                }
                before = 0;
                if (resultIndex >= 1 && resultIndex < uprArray.Count() + 1)
                {
                    before = uprArray[resultIndex - 1];
                }
                else
                {
                    before = 0;
                    isCalced = false;
                }
                lastValue = double.IsNaN(lastValue) ? 0 : lastValue;
                chartDrawingData_2.Content = lastValue.ToString("F2");
                chartDrawingData_2.Arrow = isCalced ? lastValue > before ? ArrowUp : ArrowDown : string.Empty;
                datas.Add(chartDrawingData_2);

                ChartDrawingData ChartDrawingData_3 = new ChartDrawingData
                {
                    Name = "DWN",
                    Points = new List<ChartDataItem>()
                };
                lastValue = 0;
                resultIndex = 0;
                for (int i = 0; i < uprArray.Length; i++)
                {
                    if (!double.IsNaN(dwnArray[i]) && i - offset >= 0)
                    {
                        ChartDrawingData_3.Points.Add(new TrendItem() { X = i - offset, Value = dwnArray[i] });
                        if (maxValue < Math.Abs(dwnArray[i]))
                        {
                            maxValue = Math.Abs(dwnArray[i]);
                        }
                        if (double.IsNaN(minValue))
                        {
                            minValue = dwnArray[i];
                        }
                        else
                            if (minValue > Math.Abs(dwnArray[i]))
                        {
                            minValue = Math.Abs(dwnArray[i]);
                        }
                        resultIndex = i;
                    }
                }
                isCalced = true;
                if (dwnArray.Length >= offset + _pointerIndex)
                {
                    resultIndex = _pointerIndex == -1 ? resultIndex : offset + _pointerIndex;
                }
                if (dwnArray.Any() && resultIndex >= 0 && resultIndex < dwnArray.Count())
                {
                    lastValue = dwnArray[resultIndex];
                }
                else
                {
                    isCalced = false;
                }
                before = 0;
                if (resultIndex >= 1 && resultIndex < dwnArray.Count() + 1)
                {
                    before = dwnArray[resultIndex - 1];
                }
                else
                {
                    before = 0;
                    isCalced = false;
                }
                lastValue = double.IsNaN(lastValue) ? 0 : lastValue;
                ChartDrawingData_3.Content = lastValue.ToString("F2");
                ChartDrawingData_3.Arrow = isCalced ? lastValue > before ? ArrowUp : ArrowDown : string.Empty;
                datas.Add(ChartDrawingData_3);

                (Context as SecurityChartTrendDataContext).BOLLRangeMax = maxValue;
                // With no valid band values, the range minimum falls back to 0.
                minValue = double.IsNaN(minValue) ? 0 : minValue;
                (Context as SecurityChartTrendDataContext).BOLLRangeMin = minValue;
                // Style i maps directly to the band at datas[i] (MID, UPR, DWN).
                for (int i = 0; i < indicator.Styles.Count; i++)
                {
                    datas[i].IsVisible = indicator.Styles[i].IsVisible;
                    datas[i].Brush = Avalonia.Media.Brush.Parse(indicator.Styles[i].StrokeColor);
                }
                return datas;
            }
            catch (Exception ex)
            {
                Privotec.Core.Protocols.Logger.Error("CalculateBoll Error:" + ex.Message + ", " + ex.StackTrace, true);
                return datas;
            }
        }

        /// <summary>
        /// Turns nine-turn counts into markers placed at that minute's closing price. Rise counts
        /// are stored as positive values in Average and fall counts as negative values, so one list
        /// carries both directions. Any exception returns the markers built so far.
        /// </summary>
        private List<TrendItem> Calculate9Zhuan(double[] closeValues, int offset)
        {
            var tradingTrend9Zhuan = new List<TrendItem>();
            try
            {
                int[] riseArray = new int[closeValues.Length];
                int[] fallArray = new int[closeValues.Length];
                ChartDataCalcuator.GetNineTurnRiseData(closeValues, riseArray, true);
                ChartDataCalcuator.GetNineTurnFallData(closeValues, fallArray, true);
                for (int i = 0; i < riseArray.Length; i++)
                {
                    // Only non-zero counts on valid prices, at or after offset, become markers.
                    // For example, riseArray[12] = 9 gives X 12 with Average 9. A minute with both
                    // counts non-zero gets two markers.
                    if (i - offset >= 0 && riseArray[i] != 0 && !double.IsNaN(closeValues[i]))
                    {
                        tradingTrend9Zhuan.Add(new TrendItem { X = i - offset, Value = closeValues[i], Average = riseArray[i] });
                    }
                }
                for (int i = 0; i < fallArray.Length; i++)
                {
                    if (i - offset >= 0 && fallArray[i] != 0 && !double.IsNaN(closeValues[i]))
                    {
                        tradingTrend9Zhuan.Add(new TrendItem { X = i - offset, Value = closeValues[i], Average = -fallArray[i] });
                    }
                }
                return tradingTrend9Zhuan;
            }
            catch (Exception)
            {
                return tradingTrend9Zhuan;
            }

        }
        #endregion

        /// <summary>
        /// Binding source for the XAML. The owning control passed in is used by actualStep to read
        /// the current width.
        /// </summary>
        private class SecurityChartTrendDataContext : DataContextBase
        {
            public SecurityChartTrendDataContext(PrivotecControl control)
            {
                Control = control;
            }

            private string securityName;
            /// <summary>
            /// 当前选股名
            /// </summary>
            public string SecurityName
            {
                get { return securityName; }
                set { RaiseAndSetIfChanged(ref securityName, value); }
            }

            private bool isMiniChart;
            /// <summary>
            /// Mini小图，不显示图标头信息，不显示指标标题，不显示右下角的位置信息
            /// </summary>
            public bool IsMiniChart
            {
                get { return isMiniChart; }
                set { RaiseAndSetIfChanged(ref isMiniChart, value); }
            }


            /// <summary>
            /// Starts at 1 so the volume axis has a non-empty range before the first data arrives.
            /// </summary>
            private double _volumeRangeMax = 1;
            /// <summary>
            /// 成交量坐标最大值
            /// </summary>
            public double VolumeRangeMax
            {
                get { return _volumeRangeMax; }
                set
                {
                    // A maximum of 0 (no volume yet) is replaced by a placeholder range of 100,
                    // and the labels are hidden. The change is raised explicitly because the field
                    // may not have changed. Any non-zero maximum makes the labels visible again.
                    if (value == 0)
                    {
                        _volumeRangeMax = 100;
                        IsVolumeYLabelVisible = false;
                        RaisePropertyChanged(nameof(VolumeRangeMax));
                    }
                    else
                    {
                        IsVolumeYLabelVisible = true;
                        RaiseAndSetIfChanged(ref _volumeRangeMax, value);
                    }
                }
            }

            /// <summary>
            /// The defaults of 1 and -1 give the price axis a non-empty range before the first data
            /// arrives.
            /// </summary>
            private double _priceRangeMax = 1;
            /// <summary>
            /// 分时坐标最大值
            /// </summary>
            public double PriceRangeMax
            {
                get { return _priceRangeMax; }
                set { RaiseAndSetIfChanged(ref _priceRangeMax, value); }
            }


            private double _priceRangeMin = -1;
            /// <summary>
            /// 分时坐标最小值
            /// </summary>
            public double PriceRangeMin
            {
                get { return _priceRangeMin; }
                set { RaiseAndSetIfChanged(ref _priceRangeMin, value); }
            }

            private bool isTrendYLabelVisible = true;
            /// <summary>
            /// 分时Y轴坐标的标签是否可见
            /// </summary>
            public bool IsTrendYLabelVisible
            {
                get { return isTrendYLabelVisible; }
                set { RaiseAndSetIfChanged(ref isTrendYLabelVisible, value); }
            }

            private bool isVolumeYLabelVisible = true;
            /// <summary>
            /// 成交量Y轴坐标的标签是否可见
            /// </summary>
            public bool IsVolumeYLabelVisible
            {
                get { return isVolumeYLabelVisible; }
                set { RaiseAndSetIfChanged(ref isVolumeYLabelVisible, value); }
            }

            private int decimalDigit = 2;
            /// <summary>
            /// 显示精度
            /// </summary>
            public int DecimalDigit
            {
                get { return decimalDigit; }
                set { RaiseAndSetIfChanged(ref decimalDigit, value); }
            }

            private List<TrendTitleData> trendTitleDatas;
            /// <summary>
            /// 标头上的信息
            /// </summary>
            public List<TrendTitleData> TrendTitleDatas
            {
                get { return trendTitleDatas; }
                set { RaiseAndSetIfChanged(ref trendTitleDatas, value); }
            }

            private MenuConfig _menuConfig;
            /// <summary>
            /// 菜单项
            /// </summary>
            public MenuConfig MenuConfig
            {
                get { return _menuConfig; }
                set { RaiseAndSetIfChanged(ref _menuConfig, value); }
            }

            private SimpleF10Data simpleF10Data;
            /// <summary>
            /// 简易F1O数据
            /// </summary>
            public SimpleF10Data SimpleF10Data
            {
                get { return simpleF10Data; }
                set { RaiseAndSetIfChanged(ref simpleF10Data, value); }
            }

            private double _prevClose;
            /// <summary>
            /// 昨收価
            /// </summary>
            public double PrevClose
            {
                get { return _prevClose; }
                set
                {
                    // A NaN previous close is replaced by 100 as a placeholder, and both the price
                    // and the volume labels are hidden. A real value shows the price labels only;
                    // volume label visibility is left to VolumeRangeMax.
                    if (double.IsNaN(value))
                    {
                        _prevClose = 100;
                        IsTrendYLabelVisible = false;
                        IsVolumeYLabelVisible = false;
                        RaisePropertyChanged(nameof(PrevClose));
                    }
                    else
                    {
                        IsTrendYLabelVisible = true;
                        RaiseAndSetIfChanged(ref _prevClose, value);
                    }
                }
            }

            /// <summary>
            /// Sample time label measured at the chart font size. Its width, doubled, is the
            /// minimum pixel distance between time ticks in actualStep.
            /// </summary>
            private readonly FormattedText formattedText = new FormattedText
            {
                Text = "09:30",
                FontSize = 12,
                Typeface = new Typeface(FontKeys.DefaultFamily),
                TextAlignment = Avalonia.Media.TextAlignment.Center,
                Constraint = new Size(double.MaxValue, double.MaxValue)
            };

            /// <summary>
            /// Minutes between time ticks before any widening. OnSecurityChanged sets it per
            /// market, with 30 as the fallback.
            /// </summary>
            public int BaseStep { get;set; } = 30;

            /// <summary>
            /// Doubles BaseStep until one step spans at least twice the label width, or until the
            /// step would exceed half the session minutes. Example: 300 pixels of plot width, 240
            /// minutes, base 30 and a 30 pixel label need 60 pixels; 30 minutes gives 37.5 pixels,
            /// so the step doubles to 60 minutes, which gives 75 pixels.
            /// </summary>
            private int actualStep
            {
                get
                {
                    // The width excludes the default K-line margin and the OxyPlot margin on both
                    // sides.
                    double width = Control.Bounds.Width - (ChartHelpers.DefaultKLineMargin + ChartHelpers.DefaultOxyPlotMargin) * 2;
                    double minuteMax = PeriodsMinuteMax;
                    int offset = BaseStep;
                    var oneLen = width / minuteMax * offset;
                    var singleLen = formattedText.Bounds.Width * 2;
                    while (oneLen < singleLen && minuteMax > offset * 2)
                    {
                        offset *= 2;
                        oneLen = width / minuteMax * offset;
                    }
                    return offset;
                }
            }

            /// <summary>
            /// Returns a function rather than a list, so every call recomputes the ticks from the
            /// current periods and width.
            /// </summary>
            public Func<IList<double>> TickValuesGetter
            {
                get
                {
                    return () =>
                    {
                        //自动计算间隔
                        List<double> result = new List<double>();
                        if (_periods != null && _periods.Length > 0)
                        {
                            int offset = actualStep;
                            double minutes = PeriodsMinuteMax;
                            int count = _periods.Length / 2;
                            // When one step covers more than half the total minutes, only the two
                            // ends are ticked.
                            if (offset > minutes / 2.0)
                            {
                                result.Add(0);
                                result.Add(minutes);
                            }
                            else
                            {
                                //第一个点
                                DateTime temp = _periods[0];
                                int j = 0;
                                // Walks the sessions in steps of offset minutes, adding each tick
                                // position while the next step still fits before the session
                                // close. When it would not fit, the close position is added and
                                // the walk jumps to the next session's open. With 09:30-11:30 and
                                // 13:00-15:00 at a 30 minute step, this gives 0, 30, 60, 90, 120,
                                // 151, 181, then the final tick.
                                for (int t = 0; t <= minutes; t += offset)
                                {
                                    //计算对齐
                                    if (temp.Minute % 5 != 0)
                                    {
                                        // The running time is aligned down to a multiple of five
                                        // minutes before each comparison. For example, 09:32
                                        // becomes 09:30.
                                        temp = temp.AddMinutes(-temp.Minute % 5);
                                    }
                                    if (temp.AddMinutes(offset) <= _periods[j * 2 + 1])
                                    {
                                        result.Add(t);
                                        temp = temp.AddMinutes(offset);
                                    }
                                    else
                                    {
                                        int val = t + Convert.ToInt32((_periods[j * 2 + 1] - temp).TotalMinutes);
                                        result.Add(val);
                                        t = val;
                                        j++;
                                        if (j >= count)
                                        {
                                            break;
                                        }
                                        var br = _periods[j * 2];
                                        // A next session opening on a full or half hour moves the
                                        // tick position on by one extra minute.
                                        int dm = br.Minute % 30 == 0 ? 1 : 0;
                                        t = t + dm;
                                        temp = _periods[j * 2].AddMinutes(offset);
                                    }
                                }
                                // The last tick is replaced by the total minute count so the axis
                                // always ends on a labelled tick.
                                if (!result.Contains(minutes) && result.Any())
                                {
                                    result[result.Count - 1] = minutes;
                                }
                            }
                        }
                        return result;
                    };
                }
            }

            private int dateTimeAxisSelected;
            public int DateTimeAxisSelected
            {
                get { return dateTimeAxisSelected; }
                set { RaiseAndSetIfChanged(ref dateTimeAxisSelected, value); }
            }

            /// <summary>
            /// 成交量转换方法
            /// </summary>
            public Func<double, string> VolumeConverter => val => QuoteFieldConvers.GetVolumeValueText(val, 2);

            /// <summary>
            /// 时期转换方法
            /// </summary>
            public Func<double, string> PeriodConverter => val =>
            {
                // Maps a minute position on the axis to a clock time through
                // GetDateTimeByMinuteIndex, and returns an empty label while no periods are set.
                if (_periods == null || _periods.Length == 0)
                {
                    return string.Empty;
                }
                DateTime date = _periods.GetDateTimeByMinuteIndex(val);
                return date.ToString("HH:mm");
            };

            #region 数据绑定相关
            /// <summary>
            /// Open/close times in pairs, one pair per trading session, in order.
            /// </summary>
            private DateTime[] _periods;
            /// <summary>
            /// 开收盘时间
            /// </summary>
            public DateTime[] Periods
            {
                get { return _periods; }
                set
                {
                    // PeriodsMinuteMax and PeriodsMinuteMin are computed properties, so their
                    // change is raised here for the axis bindings to re-read them.
                    RaiseAndSetIfChanged(ref _periods, value);
                    RaisePropertyChanged(nameof(this.PeriodsMinuteMax));
                    RaisePropertyChanged(nameof(this.PeriodsMinuteMin));
                }
            }

            /// <summary>
            /// Session break labels produced by ParseZeroTimes.
            /// </summary>
            private string[] _zeroTimes;
            /// <summary>
            /// 中间时刻
            /// </summary>
            public string[] ZeroTimes
            {
                get { return _zeroTimes; }
                set { RaiseAndSetIfChanged(ref _zeroTimes, value); }
            }

            /// <summary>
            /// 总分钟数
            /// </summary>
            public double PeriodsMinuteMax => _periods.TotalMinutes();

            /// <summary>
            /// 用于串坐标轴
            /// </summary>
            public double PeriodsMinuteMin => 0;

            private List<TrendItem> _tradingTrendDatas;
            public List<TrendItem> TradingTrendDatas
            {
                get { return _tradingTrendDatas; }
                set
                {
                    // RefreshData always assigns a new list, so the change is raised on every
                    // refresh even if the contents are equal.
                    RaiseAndSetIfChanged(ref _tradingTrendDatas, value);
                }
            }

            private string _lineName;
            /// <summary>
            /// 线的标头
            /// </summary>
            public string LineName
            {
                get { return _lineName; }
                set
                {
                    RaiseAndSetIfChanged(ref _lineName, value);
                }
            }

            private List<VolumeItem> _tradingTrendVolumes;
            public List<VolumeItem> TradingTrendVolumes
            {
                get { return _tradingTrendVolumes; }
                set
                {
                    RaiseAndSetIfChanged(ref _tradingTrendVolumes, value);
                }
            }

            private List<VolumeItem> _tradingHlzVolumes;
            public List<VolumeItem> TradingHlzVolumes
            {
                get { return _tradingHlzVolumes; }
                set
                {
                    RaiseAndSetIfChanged(ref _tradingHlzVolumes, value);
                }
            }


            /// <summary>
            /// RefreshData sets HlzRangeMax and HlzRangeMin as a symmetric pair from the largest
            /// absolute TradingHlz value.
            /// </summary>
            private double _hlzRangeMax = 1;
            /// <summary>
            /// 主力坐标最大值
            /// </summary>
            public double HlzRangeMax
            {
                get { return _hlzRangeMax; }
                set { RaiseAndSetIfChanged(ref _hlzRangeMax, value); }
            }

            private double _hlzRangeMin = -1;
            /// <summary>
            /// 主力坐标最小值
            /// </summary>
            public double HlzRangeMin
            {
                get { return _hlzRangeMin; }
                set { RaiseAndSetIfChanged(ref _hlzRangeMin, value); }
            }
            
            /// <summary>
            /// 标题
            /// </summary>
            private string _macdTitle = "MACD";
            public string MACDTitle
            {
                get { return _macdTitle; }
                set { RaiseAndSetIfChanged(ref _macdTitle, value); }
            }

            /// <summary>
            /// MACD坐标轴最大值
            /// </summary>
            private double _macdRangeMax = 1;
            public double MACDRangeMax
            {
                get { return _macdRangeMax; }
                set { RaiseAndSetIfChanged(ref _macdRangeMax, value); }
            }

            /// <summary>
            /// MACD坐标轴最小值
            /// </summary>
            private double _macdRangeMin = -1;
            public double MACDRangeMin
            {
                get { return _macdRangeMin; }
                set { RaiseAndSetIfChanged(ref _macdRangeMin, value); }
            }
            /// <summary>
            /// Starts as an empty list so the title helpers and ApplyStyle can iterate before the
            /// first MACD calculation.
            /// </summary>
            private List<ChartDrawingData> _macdDatas = new List<ChartDrawingData>();

            /// <summary>
            /// 柱线数据
            /// </summary>
            public List<ChartDrawingData> MACDDatas
            {
                get { return _macdDatas; }
                set { RaiseAndSetIfChanged(ref _macdDatas, value); }
            }


            private List<TrendItem> _tradingTrend9Zhuan;
            public List<TrendItem> TradingTrend9Zhuan
            {
                get { return _tradingTrend9Zhuan; }
                set
                {
                    RaiseAndSetIfChanged(ref _tradingTrend9Zhuan, value);
                }
            }

            /// <summary>
            /// 是否显示MACD
            /// </summary>
            private bool _isShowMACD;
            public bool IsShowMACD
            {
                get { return _isShowMACD; }
                set { RaiseAndSetIfChanged(ref _isShowMACD, value); }
            }

            private bool _isShow9Zhuan;
            public bool IsShow9Zhuan
            {
                get { return _isShow9Zhuan; }
                set { RaiseAndSetIfChanged(ref _isShow9Zhuan, value); }
            }

            /// <summary>
            /// Volume is the only pane shown by default. The other show flags start false until the
            /// config or a switch click turns them on.
            /// </summary>
            private bool _isShowVolume = true;
            /// <summary>
            /// 是否显示成交量
            /// </summary>
            public bool IsShowVolume
            {
                get { return _isShowVolume; }
                set { RaiseAndSetIfChanged(ref _isShowVolume, value); }
            }

            private string _KDJTitle = "KDJ";
            /// <summary>
            /// KDJ标题
            /// </summary>
            public string KDJTitle
            {
                get { return _KDJTitle; }
                set { RaiseAndSetIfChanged(ref _KDJTitle, value); }
            }

            /// <summary>
            ///  KDJ坐标轴最大值
            /// </summary>
            private double _KDJRangeMax = 1;
            public double KDJRangeMax
            {
                get { return _KDJRangeMax; }
                set { RaiseAndSetIfChanged(ref _KDJRangeMax, value); }
            }

            /// <summary>
            /// KDJ坐标轴最小值
            /// </summary>
            private double _KDJRangeMin = -1;
            public double KDJRangeMin
            {
                get { return _KDJRangeMin; }
                set { RaiseAndSetIfChanged(ref _KDJRangeMin, value); }
            }

            /// <summary>
            /// Starts empty, like the MACD list, so iteration is valid before the first KDJ
            /// calculation.
            /// </summary>
            private List<ChartDrawingData> _KDJDatas = new List<ChartDrawingData>();
            /// <summary>
            /// 柱线数据
            /// </summary>
            public List<ChartDrawingData> KDJDatas
            {
                get { return _KDJDatas; }
                set { RaiseAndSetIfChanged(ref _KDJDatas, value); }
            }

            private bool _isShowKDJ;
            /// <summary>
            /// 是否显示KDJ
            /// </summary>
            public bool IsShowKDJ
            {
                get { return _isShowKDJ; }
                set { RaiseAndSetIfChanged(ref _isShowKDJ, value); }
            }



            private string _BOLLTitle = "BOLL";
            /// <summary>
            /// BOLL标题
            /// </summary>
            public string BOLLTitle
            {
                get { return _BOLLTitle; }
                set { RaiseAndSetIfChanged(ref _BOLLTitle, value); }
            }

            /// <summary>
            ///  BOLL坐标轴最大值
            /// </summary>
            private double _BOLLRangeMax = 1;
            public double BOLLRangeMax
            {
                get { return _BOLLRangeMax; }
                set { RaiseAndSetIfChanged(ref _BOLLRangeMax, value); }
            }

            /// <summary>
            /// BOLL坐标轴最小值
            /// </summary>
            private double _BOLLRangeMin = -1;
            public double BOLLRangeMin
            {
                get { return _BOLLRangeMin; }
                set { RaiseAndSetIfChanged(ref _BOLLRangeMin, value); }
            }

            /// <summary>
            /// Starts empty, like the MACD list, so iteration is valid before the first BOLL
            /// calculation.
            /// </summary>
            private List<ChartDrawingData> _BOLLDatas = new List<ChartDrawingData>();
            /// <summary>
            /// 柱线数据
            /// </summary>
            public List<ChartDrawingData> BOLLDatas
            {
                get { return _BOLLDatas; }
                set { RaiseAndSetIfChanged(ref _BOLLDatas, value); }
            }

            private bool _isShowBOLL;
            /// <summary>
            /// 是否显示BOLL
            /// </summary>
            public bool IsShowBOLL
            {
                get { return _isShowBOLL; }
                set { RaiseAndSetIfChanged(ref _isShowBOLL, value); }
            }
            #endregion
        }
    }
}
