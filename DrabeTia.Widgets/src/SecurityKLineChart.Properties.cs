/*
 * Exposes the chart's settings as Avalonia properties and forwards them to a
 * SecurityChartKLineDataContext held in Context (DataContext for the security name), so most
 * values live in that context rather than in fields here. Setters for Period, Indicators,
 * PointerIndex, GapCount, trading data and percent view go on to refresh styles, title values or
 * plots, while the others only store the value. Raw trading data is cached so the percent toggle
 * can redraw without fresh data. OnDrawChanged matches drawing data, indicator styles and plot
 * series by position to set visibility, colour and line thickness.
 */
using Avalonia.Controls;
using System.Linq;
using Avalonia;
using System.Collections.Generic;
using Avalonia.Data;
using Avalonia.Media;
using System.Windows.Input;
using Privotec.Core;
using DrabeTia.UI;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;
using OxyPlot.Avalonia;
using System;

namespace DrabeTia.Widgets
{
    public partial class SecurityKLineChart : PrivotecControl
    {
        /// <summary>
        /// Theme brushes are looked up once when the type initialises; the as cast leaves a field
        /// null if the theme entry is not a Brush.
        /// </summary>
        private static Avalonia.Media.Brush btnActiveBrushkey = PrivotecTheme.Brushes[BrushKeys.T2] as Avalonia.Media.Brush;
        private static Avalonia.Media.Brush btnInactiveBrushkey = PrivotecTheme.Brushes[BrushKeys.F3] as Avalonia.Media.Brush;
        private static Avalonia.Media.Brush candleRiseBrushKey = PrivotecTheme.Brushes[BrushKeys.CandleRise] as Avalonia.Media.Brush;
        private static Avalonia.Media.Brush candleFallBrushKey = PrivotecTheme.Brushes[BrushKeys.CandleFall] as Avalonia.Media.Brush;

        #region 网络地址
        public static readonly StyledProperty<ICommand> OpenInvitationProperty =
            AvaloniaProperty.Register<SecurityKLineChart, ICommand>(
                nameof(OpenInvitation));

        public static readonly StyledProperty<ICommand> OpenZhuan9UrlProperty =
            AvaloniaProperty.Register<SecurityKLineChart, ICommand>(
                nameof(OpenZhuan9Url));

        public static readonly StyledProperty<bool> Is9ZhuanUsedProperty =
            AvaloniaProperty.Register<SecurityKLineChart, bool>(
                nameof(Is9ZhuanUsed));

        /// <summary>
        /// The setter writes only to DataContext, cast with as, so a DataContext of another type
        /// makes the assignment throw a NullReferenceException.
        /// </summary>
        public static readonly DirectProperty<SecurityKLineChart, string> SecurityNameProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, string>(
                nameof(SecurityName),
                chart => chart.securityName,
                (chart, name) =>
                {
                    (chart.DataContext as SecurityChartKLineDataContext).SecurityName = name;
                });
        #endregion

        /// <summary>
        /// No backing field: both get and set go straight to the context, so the value survives
        /// only as long as that context object.
        /// </summary>
        public static readonly DirectProperty<SecurityKLineChart, double> DirectFirstCandleMarginProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, double>(
                nameof(DirectFirstCandleMargin),
                chart => (chart.Context as SecurityChartKLineDataContext).FirstCandleMargin,
                (chart, FirstCandleMargin) => { (chart.Context as SecurityChartKLineDataContext).FirstCandleMargin = FirstCandleMargin; });

        public static readonly DirectProperty<SecurityKLineChart, int> DirectZoomIndexProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, int>(
                nameof(DirectZoomIndex),
                chart => (chart.Context as SecurityChartKLineDataContext).ZoomIndex,
                (chart, ZoomIndex) => { (chart.Context as SecurityChartKLineDataContext).ZoomIndex = ZoomIndex; });

        /// <summary>
        /// The getter reads the context's Period and casts it to string, so the chart's period is
        /// kept in the context rather than in this control.
        /// </summary>
        public static readonly DirectProperty<SecurityKLineChart, string> PeriodProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, string>(
                nameof(Period),
                chart => (string)((chart.Context as SecurityChartKLineDataContext).Period),
                (chart, Period) =>
                {
                    // A null period is ignored, which keeps the current period and its indicator
                    // styles.
                    if (Period == null) return;

                    // Both lists are built before the context's period changes, so styles holds
                    // the old period's entries and newStyles the new one's. Entries are paired by
                    // position, and only positions present in both lists are compared.
                    var styles = chart.Indicators.Where(i => i.Period == (chart.Context as SecurityChartKLineDataContext).Period).ToArray();
                    var newStyles = chart.Indicators.Where(i => i.Period == Period).ToArray();
                    (chart.Context as SecurityChartKLineDataContext).Period = Period;

                    // Only indicators whose Style part differs are redrawn. If Day and Week both
                    // hold MA and MACD and only MACD's style differs, one RefreshIndicatorStyle
                    // call is made, for Week's MACD.
                    for (var index = 0; index < styles.Count() && index < newStyles.Length; index++)
                        if (!styles[index].EqualWith(newStyles[index], IndicatorPart.Style))
                            chart.RefreshIndicatorStyle(newStyles[index]);
                },
                defaultBindingMode: BindingMode.OneWay, enableDataValidation: true);

        public static readonly StyledProperty<Rect> KLineChartBoundsProperty =
            AvaloniaProperty.Register<SecurityKLineChart, Rect>(
                "KLineChartBounds");

        public static readonly StyledProperty<ICommand> KLineChartOperationProperty =
            AvaloniaProperty.Register<SecurityKLineChart, ICommand>(
                nameof(KLineChartOperation));

        /// <summary>
        /// 默认样式
        /// </summary>
        public static readonly DirectProperty<SecurityKLineChart, IndicatorConfig> IndicatorsProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, IndicatorConfig>(
                nameof(Indicators),
                chart => chart._indicators,
                (chart, indicators) =>
                {
                    // The field is stored before the null check, so binding null clears the stored
                    // config but redraws nothing.
                    chart._indicators = indicators;
                    if (chart._indicators != null)
                    {
                        // chart.Period reads the context's current period, so only that period's
                        // styles are applied now. Entries for other periods are applied by the
                        // Period setter when the period changes.
                        var styles = chart._indicators.Where(i => i.Period == chart.Period);
                        //使用k线主界面的配置更新各指标线
                        //不触发整体绘制，而是只刷新指标
                        foreach (var style in styles)
                        {
                            chart.RefreshIndicatorStyle(style);
                            // The second argument is false only for the indicator named MA and
                            // true for every other indicator.
                            chart.RefreshSwitchStyle(style, style.Name != "MA");
                        }
                    }
                },
                defaultBindingMode: BindingMode.OneWay, enableDataValidation: true);

        /// <summary>
        /// The getter reads and the setter writes the context's DecimalDigit, and no redraw is
        /// triggered here.
        /// </summary>
        public static readonly DirectProperty<SecurityKLineChart, int> DecimalDigitProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, int>(
                nameof(DecimalDigit),
                chart => (chart.Context as SecurityChartKLineDataContext).DecimalDigit,
                (chart, decimalDigit) =>
                {
                    (chart.Context as SecurityChartKLineDataContext).DecimalDigit = decimalDigit;
                },
                defaultBindingMode: BindingMode.OneWay, enableDataValidation: true);

        public static readonly DirectProperty<SecurityKLineChart, int> PointerIndexProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, int>(
                nameof(PointerIndex),
                chart => chart._pointerIndex,
                (chart, index) =>
                {
                    // The index is stored before CaculateTitleValues runs, so the title values are
                    // computed for the new pointer position.
                    chart._pointerIndex = index;
                    chart.CaculateTitleValues(index);
                },
                defaultBindingMode: BindingMode.OneWay, enableDataValidation: true);

        public static readonly StyledProperty<IBrush> SecurityForegroundProperty =
            AvaloniaProperty.Register<SecurityKLineChart, IBrush>(
                nameof(SecurityForeground));

        public static readonly StyledProperty<double> MainChartBottomMarginProperty =
            AvaloniaProperty.Register<SecurityKLineChart, double>(
                nameof(MainChartBottomMargin), 15.0);

        public static readonly StyledProperty<Period> CurrentPeriodProperty =
            AvaloniaProperty.Register<SecurityKLineChart, Period>(
                nameof(CurrentPeriod));

        public static readonly DirectProperty<SecurityKLineChart, int> GapCountProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, int>(
                nameof(GapCount),
                chart => (chart.Context as SecurityChartKLineDataContext).GapCount,
                (chart, count) =>
                {
                    (chart.Context as SecurityChartKLineDataContext).GapCount = count;
                    // GapCount is written to the context first so that the full K-line replot uses
                    // the new count. Each change causes a whole replot, not just an indicator
                    // refresh.
                    chart.PlotAllChart(MainPlotPart.KLine);
                },
                defaultBindingMode: BindingMode.OneWay, enableDataValidation: true);

        public static readonly DirectProperty<SecurityKLineChart, List<ExRightStatus>> KLineExRightProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, List<ExRightStatus>>(
                nameof(KLineExRight),
                chart => (chart.Context as SecurityChartKLineDataContext).KLineExRight,
                (chart, right) =>
                {
                    // A null list is ignored, so the context keeps its previous ex-rights setting.
                    if (right != null)
                    {
                        (chart.Context as SecurityChartKLineDataContext).KLineExRight = right;
                    }
                },
                defaultBindingMode: BindingMode.OneWay, enableDataValidation: true);

        public static readonly DirectProperty<SecurityKLineChart, String> PriceFormatProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, String>(
                nameof(PriceFormat),
                chart => (chart.Context as SecurityChartKLineDataContext).PriceFormat,
                (chart, PriceFormat) =>
                {
                    // A null format is ignored and the context's previous format stays in effect.
                    if (PriceFormat != null)
                    {
                        (chart.Context as SecurityChartKLineDataContext).PriceFormat = PriceFormat;
                    }
                },
                defaultBindingMode: BindingMode.OneWay, enableDataValidation: true);

        public static readonly DirectProperty<SecurityKLineChart, TradingKLineData> TradingKLineDatasProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, TradingKLineData>(
                nameof(TradingKLineDatas),
                chart => (chart.Context as SecurityChartKLineDataContext).TradingKLineData,
                (chart, tradingKLineDatas) =>
                {
                    // Null data is ignored, so the chart keeps its last data and the cache stays
                    // unchanged.
                    if (tradingKLineDatas != null)
                    {
                        // The raw data is cached before RefreshData so the percent toggle can
                        // rebuild the chart from it later.
                        chart.cacheTradingKLineData = tradingKLineDatas;
                        chart.RefreshData(tradingKLineDatas);
                    }
                },
                defaultBindingMode: BindingMode.OneWay, enableDataValidation: true);

        /// <summary>
        /// The positional arguments are a default of false, OneWay binding and data validation
        /// enabled.
        /// </summary>
        public static readonly DirectProperty<SecurityKLineChart, bool> KLineShowPercentProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, bool>(
                nameof(KLineShowPercent),
                chart => (chart.Context as SecurityChartKLineDataContext).IsPercent,
                (chart, kLineShowPercent) =>
                {
                    //说明进行了切换
                    if ((chart.Context as SecurityChartKLineDataContext).IsPercent != kLineShowPercent)
                    {
                        (chart.Context as SecurityChartKLineDataContext).IsPercent = kLineShowPercent;
                        // The chart redraws only when the flag actually flips, and it redraws from
                        // the cached data, because percent and price views come from the same raw
                        // candles.
                        chart.RefreshData(chart.cacheTradingKLineData);
                    }
                },
                false, BindingMode.OneWay, true);

        private static string ArrowUp = "↑";
        private static string ArrowDown = "↓";
        public static readonly DirectProperty<SecurityKLineChart, DateTime[]> PeriodsProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, DateTime[]>(
                nameof(Periods),
                plot => plot.Periods,
                (plot, periods) =>
                {
                    // A null array is ignored, so the context keeps its earlier periods.
                    if (periods != null)
                    {
                        (plot.Context as SecurityChartKLineDataContext).Periods = periods;
                    }
                },
                defaultBindingMode: BindingMode.OneWay, enableDataValidation: true);

        /// <summary>
        /// Only TrendSeries are kept, in their plot order, and that order must match the
        /// indicator's Styles because the overload below pairs them by index.
        /// </summary>
        private void OnDrawChanged(List<ChartDrawingData> datas, OxyPlot.Avalonia.Plot plot, Indicator indicator, int MADataOffset = 0)
        {
            var lstSeries = plot.Series.Where(s => s is TrendSeries).Select(s => (TrendSeries)s).ToList();
            OnDrawChanged(datas, lstSeries, indicator, MADataOffset);
        }

        private void OnDrawChanged(List<ChartDrawingData> datas, List<TrendSeries> lstSeries, Indicator indicator, int MADataOffset = 0)
        {
            // Drawing data from MADataOffset onward maps to styles and series starting at index 0.
            // With an offset of 2 and 5 data items, datas[2..4] use styles[0..2] and series[0..2],
            // and the earlier items keep their current settings.
            for (var index = MADataOffset; index < datas.Count; index++)
            {
                var drawingData = datas[index];
                var indicatorStyle = indicator.Styles[index - MADataOffset];
                // A null style ends the whole pass, so any later data items keep their previous
                // visibility, brush and thickness.
                if (indicatorStyle == null) return;
                // An item is shown only when its own style is visible and the indicator's entry in
                // KlineIndicatorStatus, looked up by name, is marked IsShow.
                drawingData.IsVisible = indicatorStyle.IsVisible && Indicators.KlineIndicatorStatus[indicator.Name].IsShow;
                // The brush is parsed from the style's colour string on every pass rather than
                // reused.
                drawingData.Brush = Avalonia.Media.Brush.Parse(indicatorStyle.StrokeColor);
                // Thickness is set on the plot series, not on the drawing data, and each
                // TrendSeries here is cast to LineSeries.
                if (lstSeries[index - MADataOffset] != null) ((LineSeries)lstSeries[index - MADataOffset]).StrokeThickness = indicatorStyle.StrokeThickness;
            }
        }
    }
}
