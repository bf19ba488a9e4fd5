/*
 * Binds the intraday trend chart's settings to its trend data context and restyles the indicator
 * lines. Most property setters forward their value to a SecurityChartTrendDataContext read from
 * DataContext or Context. Mini and history modes also collapse row 7 of mainGrid. New trend data
 * is cached and redrawn through RefreshData, and the pointer index drives CalculateTitleValues.
 * Indicator configs are filtered to the intraday period, and each match is restyled; Draw maps
 * each style onto drawing data and TrendSeries by position.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using DrabeTia.Glue;
using Avalonia.Media;
using Avalonia.Threading;
using Privotec.Cbas;
using Privotec.Core;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI;
using System.Windows.Input;
using OxyPlot.Avalonia;

namespace DrabeTia.Widgets
{
    /// <summary>
    /// 证券折线图
    /// </summary>
    public partial class SecurityTrendChart : PrivotecControl
    {
        /// <summary>
        /// Static fields, so each brush is looked up in the theme dictionary once, when the type
        /// initializes; an entry that is not a Brush leaves the field null because of the as cast.
        /// </summary>
        private static Avalonia.Media.Brush btnActiveBrushkey = PrivotecTheme.Brushes[BrushKeys.T2] as Avalonia.Media.Brush;
        private static Avalonia.Media.Brush btnInactiveBrushkey = PrivotecTheme.Brushes[BrushKeys.F3] as Avalonia.Media.Brush;
        private static Avalonia.Media.Brush candleRiseBrushKey = PrivotecTheme.Brushes[BrushKeys.CandleRise] as Avalonia.Media.Brush;
        private static Avalonia.Media.Brush candleFallBrushKey = PrivotecTheme.Brushes[BrushKeys.CandleFall] as Avalonia.Media.Brush;

        public static readonly StyledProperty<System.Windows.Input.ICommand> TrendChartOperationProperty =
                    AvaloniaProperty.Register<SecurityTrendChart, ICommand>(nameof(TrendChartOperation));

        /// <summary>
        /// The setter requires DataContext to already be a SecurityChartTrendDataContext: the as
        /// cast gives null for any other type, and the property access then throws.
        /// </summary>
        public static readonly DirectProperty<SecurityTrendChart, string> SecurityNameProperty =
            AvaloniaProperty.RegisterDirect<SecurityTrendChart, string>(nameof(SecurityName),
            chart => chart.securityName,
            (chart, name) =>
            {
                (chart.DataContext as SecurityChartTrendDataContext).SecurityName = name;
            });

        /// <summary>
        /// Turning mini mode on sets row 7 to zero height; turning it off only updates the data
        /// context and does not restore the row height.
        /// </summary>
        public static readonly DirectProperty<SecurityTrendChart, bool> IsMiniChartProperty =
            AvaloniaProperty.RegisterDirect<SecurityTrendChart, bool>(nameof(IsMiniChart),
            chart => (chart.DataContext as SecurityChartTrendDataContext).IsMiniChart,
            (chart, IsMiniChart) =>
            {
                (chart.DataContext as SecurityChartTrendDataContext).IsMiniChart = IsMiniChart;
                if (IsMiniChart)
                    chart.mainGrid.RowDefinitions[7].Height = new GridLength(0);
            }, enableDataValidation: true);
        public static readonly StyledProperty<System.Windows.Input.ICommand> OpenInvitationProperty =
                    AvaloniaProperty.Register<SecurityKLineChart, System.Windows.Input.ICommand>(nameof(OpenInvitation));

        public static readonly StyledProperty<System.Windows.Input.ICommand> OpenZhuan9UrlProperty =
                    AvaloniaProperty.Register<SecurityKLineChart, System.Windows.Input.ICommand>(nameof(OpenZhuan9Url));

        public static readonly StyledProperty<bool> Is9ZhuanUsedProperty =
                   AvaloniaProperty.Register<SecurityTrendChart, bool>(nameof(Is9ZhuanUsed), false);

        /// <summary>
        /// One flag drives three context values: history mode also turns mini mode on and hides the
        /// settings, so history true gives IsMiniChart true and IsShowSetting false.
        /// </summary>
        public static readonly DirectProperty<SecurityTrendChart, bool> IsHistoryTrendProperty =
            AvaloniaProperty.RegisterDirect<SecurityTrendChart, bool>(nameof(IsHistoryTrend),
            chart => chart.IsHistoryTrend,
            (chart, isHistoryTrend) =>
            {
                (chart.DataContext as SecurityChartTrendDataContext).IsHistoryTrend = isHistoryTrend;
                (chart.DataContext as SecurityChartTrendDataContext).IsShowSetting = !isHistoryTrend;
                (chart.DataContext as SecurityChartTrendDataContext).IsMiniChart = isHistoryTrend;
                if (isHistoryTrend)
                    chart.mainGrid.RowDefinitions[7].Height = new GridLength(0);
            }, enableDataValidation: true);

        /// <summary>
        /// Null input is ignored, so the chart keeps its last data; otherwise the data is cached
        /// first and then drawn; the cached data is what the property reads.
        /// </summary>
        public static readonly DirectProperty<SecurityTrendChart, TradingTrendData> TradingTrendDatasProperty =
            AvaloniaProperty.RegisterDirect<SecurityTrendChart, TradingTrendData>(nameof(TradingTrendDatas),
            chart => chart.cacheTradingTrendData, (chart, tradingTrendDatas) =>
            {
                if (tradingTrendDatas != null)
                {
                    chart.cacheTradingTrendData = tradingTrendDatas;
                    chart.RefreshData(tradingTrendDatas);
                }
            }, enableDataValidation: true);

        private static string ArrowUp = "↑";
        private static string ArrowDown = "↓";

        /// <summary>
        /// Null periods are ignored; otherwise ZeroTimes is always recomputed from the same array,
        /// so the two stay in step.
        /// </summary>
        public static readonly DirectProperty<SecurityTrendChart, System.DateTime[]> PeriodsProperty =
           AvaloniaProperty.RegisterDirect<SecurityTrendChart, System.DateTime[]>(nameof(Periods),
           chart => (chart.Context as SecurityChartTrendDataContext).Periods, (chart, periods) =>
           {
               if (periods != null)
               {
                   (chart.Context as SecurityChartTrendDataContext).Periods = periods;
                   (chart.Context as SecurityChartTrendDataContext).ZeroTimes = chart.ParseZeroTimes(periods);
               }

           }, enableDataValidation: true);

        public static readonly DirectProperty<SecurityTrendChart, int> DecimalDigitProperty =
            AvaloniaProperty.RegisterDirect<SecurityTrendChart, int>(nameof(DecimalDigit),
            chart => (chart.Context as SecurityChartTrendDataContext).DecimalDigit,
            (chart, decimalDigit) =>
            {
                (chart.Context as SecurityChartTrendDataContext).DecimalDigit = decimalDigit;
            }, enableDataValidation: true);

        /// <summary>
        /// The index is stored first, so CalculateTitleValues sees the new value when it rebuilds
        /// the title figures for that point.
        /// </summary>
        public static readonly DirectProperty<SecurityTrendChart, int> PointerIndexProperty =
            AvaloniaProperty.RegisterDirect<SecurityTrendChart, int>(nameof(PointerIndex),
            chart => chart._pointerIndex,
            (chart, index) =>
            {
                chart._pointerIndex = index;
                chart.CalculateTitleValues(index);
            }, enableDataValidation: true);

        public static readonly StyledProperty<IBrush> SecurityForegroundProperty =
            AvaloniaProperty.Register<SecurityTrendChart, IBrush>(nameof(SecurityForeground));

        public static readonly StyledProperty<Rect> TrendChartBoundsProperty =
            AvaloniaProperty.Register<SecurityTrendChart, Rect>("TrendChartBounds");

        public static readonly StyledProperty<double> MainChartBottomMarginProperty =
            AvaloniaProperty.Register<SecurityKLineChart, double>(nameof(MainChartBottomMargin), 15);

        public static readonly StyledProperty<Period> PeriodProperty =
            AvaloniaProperty.Register<DrawLayerMask, Period>(nameof(Period));

        /// <summary>
        /// The field is assigned even when null, but restyling runs only for a non-null config.
        /// Only entries whose Period is "分时" are restyled. RefreshSwitchStyle gets false for MA and
        /// true for every other name, so a config with MA and VOL passes false and true.
        /// </summary>
        public static readonly DirectProperty<SecurityTrendChart, IndicatorConfig> IndicatorsProperty =
            AvaloniaProperty.RegisterDirect<SecurityTrendChart, IndicatorConfig>(nameof(Indicators), chart => chart._indicators, (chart, indicators) =>
            {
                chart._indicators = indicators;
                if (chart._indicators != null)
                {
                    var trends = chart._indicators.Where(i => i.Period == "分时").ToList();

                    foreach (var item in trends)
                    {
                        chart.RefreshIndicatorStyle(item);
                        chart.RefreshSwitchStyle(item.Name, item.Name != "MA");
                    }
                }
            }, enableDataValidation: true);

        /// <summary>
        /// Entries of datas from MADataOffset on pair with Styles and with the plot's TrendSeries
        /// at index i - MADataOffset. For example, offset 1 and four entries map data 1..3 to style
        /// and series 0..2.
        /// </summary>
        private void Draw(List<ChartDrawingData> datas, Plot plot, int MADataOffset, Indicator indicator)
        {
            // Series keep their plot order, because Draw matches them to styles by position, not
            // by name.
            var list = plot.Series.Where(s => s is TrendSeries).Select(s => s as TrendSeries).ToList();

            for (int i = MADataOffset; i < datas.Count; i++)
            {
                var data = datas[i];
                var sty = indicator.Styles[i - MADataOffset];

                // A null style ends the whole method, so later lines and the empty-data branch are
                // also skipped.
                if (sty == null)
                    return;
                // A line is shown only if its style is visible and the indicator's entry in
                // TrendIndicatorStatus, keyed by name, has IsShow set.
                data.IsVisible = sty.IsVisible && Indicators.TrendIndicatorStatus[indicator.Name].IsShow;
                // A colour string that fails to parse leaves the existing brush in place.
                if (Color.TryParse(sty.StrokeColor, out Color color))
                {
                    data.Brush = new SolidColorBrush(color);
                }
                var series = list[i - MADataOffset];

                if (series != null)
                    series.StrokeThickness = sty.StrokeThickness;
            }
            // With no drawing data, thickness is still applied to every series by position, which
            // needs Styles to have at least as many entries as there are series.
            if (datas.Count == 0)
            {
                var j = 0;
                foreach (var item in list)
                {
                    var sty = indicator.Styles[j];
                    if (item != null && sty != null) item.StrokeThickness = sty.StrokeThickness;
                    j++;
                }
            }
        }
    }
}
