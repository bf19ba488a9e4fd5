/*
 * Exposes a candlestick series as an Avalonia control for OxyPlot.Avalonia, so that colours,
 * hollow bodies, stroke thickness and candle width can be set through styled properties. The
 * static constructor hooks every property change to the series appearance handler, which tells the
 * plot to refresh. When the plot builds its model, it calls CreateModel. That method copies all
 * settings and the bound items into the one PrivotecCandleSeries created in the constructor and
 * returns it. That model then does all the drawing and hover lookups.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Media;
using OxyPlot;
using OxyPlot.Avalonia;
using OxyPlot.Axes;

namespace DrabeTia.UI.Avalonia.Charts
{
    /// <summary>
    /// Avalonia-side wrapper whose only job is to feed a PrivotecCandleSeries; it draws nothing
    /// itself.
    /// </summary>
    class CandleSeries : XYAxisSeries
    {
        
        /// <summary>
        /// The candle stick chart color property
        /// </summary>
        public static readonly StyledProperty<Color> PositiveColorProperty =
            AvaloniaProperty.Register<CandleSeries, Color>(
                nameof(PositiveColor),
                Colors.Red);

        /// <summary>
        /// The equal bar color property
        /// </summary>
        public static readonly StyledProperty<Color> EqualColorProperty =
            AvaloniaProperty.Register<CandleSeries, Color>(nameof(EqualColor), Colors.White);

        /// <summary>
        /// The descending candle stick chart color property
        /// </summary>
        public static readonly StyledProperty<Color> NegativeColorProperty =
            AvaloniaProperty.Register<CandleSeries, Color>(
                nameof(NegativeColor),
                Colors.Green);

        /// <summary>
        /// The stroke thickness property
        /// </summary>
        public static readonly StyledProperty<double> StrokeThicknessProperty =
            AvaloniaProperty.Register<CandleSeries, double>(nameof(StrokeThickness), 1);

        /// <summary>
        /// The descending candle stick chart hollow property
        /// </summary>
        public static readonly StyledProperty<bool> NegativeHollowProperty =
            AvaloniaProperty.Register<CandleSeries, bool>(nameof(NegativeHollow), false);

        /// <summary>
        /// The ascending candle stick chart hollow property
        /// </summary>
        public static readonly StyledProperty<bool> PositiveHollowProperty =
            AvaloniaProperty.Register<CandleSeries, bool>(nameof(PositiveHollow), true);
        
        /// <summary>
        /// The width of the candles property.
        /// </summary>
        public static readonly StyledProperty<double> CandleWidthProperty =
            AvaloniaProperty.Register<CandleSeries, double>(nameof(CandleWidth), 0.5);

        public static readonly StyledProperty<string> DefaultTrackerFormatStringProperty =
            AvaloniaProperty.Register<CandleSeries, string>(nameof(DefaultTrackerFormatString), "");
        
        

        /// <summary>
        /// Registers the appearance handler for each styled property declared here, plus the
        /// inherited tracker format string, so that setting any of them makes the plot refresh.
        /// </summary>
        static CandleSeries()
        {
            PositiveColorProperty.Changed.AddClassHandler<CandleSeries>( global::OxyPlot.Avalonia.Series.AppearanceChanged);
            EqualColorProperty.Changed.AddClassHandler<CandleSeries>( global::OxyPlot.Avalonia.Series.AppearanceChanged);
            NegativeColorProperty.Changed.AddClassHandler<CandleSeries>( global::OxyPlot.Avalonia.Series.AppearanceChanged);
            StrokeThicknessProperty.Changed.AddClassHandler<CandleSeries>( global::OxyPlot.Avalonia.Series.AppearanceChanged);
            NegativeHollowProperty.Changed.AddClassHandler<CandleSeries>( global::OxyPlot.Avalonia.Series.AppearanceChanged);
            PositiveHollowProperty.Changed.AddClassHandler<CandleSeries>( global::OxyPlot.Avalonia.Series.AppearanceChanged);
            CandleWidthProperty.Changed.AddClassHandler<CandleSeries>( global::OxyPlot.Avalonia.Series.AppearanceChanged);
            global::OxyPlot.Avalonia.Series.TrackerFormatStringProperty.Changed.AddClassHandler<CandleSeries>(global::OxyPlot.Avalonia.Series.AppearanceChanged);
        }
        /// <summary>
        /// The model series is created once here and reused by every CreateModel call, so the plot
        /// always holds this same instance.
        /// </summary>
        public CandleSeries()
        {
            InternalSeries = new PrivotecCandleSeries();
        }

        /// <summary>
        /// Gets or sets the candle stick chart color.
        /// </summary>
        /// <value>The candle stick chart color.</value>
        public Color PositiveColor
        {
            // Defaults to red and is copied to the model's IncreasingColor, which is used for
            // every candle classed as rising.
            get { return GetValue(PositiveColorProperty); }
            set { SetValue(PositiveColorProperty, value); }
        }


        /// <summary>
        /// Gets or sets the equal bar color.
        /// </summary>
        /// <value>The equal bar color.</value>
        public Color EqualColor {
            // Copied into the model's base Color; rising and falling candles are still coloured by
            // PositiveColor and NegativeColor, even when open equals close.
            get { return GetValue(EqualColorProperty); }
            set { SetValue(EqualColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the descending candle stick chart color.
        /// </summary>
        /// <value>The descending candle stick chart color.</value>
        public Color NegativeColor
        {
            // Defaults to green and is copied to DecreasingColor, which is used for every candle
            // not classed as rising.
            get { return GetValue(NegativeColorProperty); }
            set { SetValue(NegativeColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the stroke thickness.
        /// </summary>
        /// <value>The stroke thickness.</value>
        public double StrokeThickness
        {
            // Copied to the model, which draws nothing at all when this is zero or below.
            get { return GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the bar should be hollow.
        /// </summary>
        /// <value><c>true</c> if the bar should be hollow; otherwise, <c>false</c>.</value>
        public bool NegativeHollow
        {
            // When true, falling candles get a transparent body and show only their outline in
            // NegativeColor; the default is false.
            get { return GetValue(NegativeHollowProperty); }
            set { SetValue(NegativeHollowProperty, value); }
        }

        public bool PositiveHollow
        {
            // Same as NegativeHollow but for rising candles, and it defaults to true, so rising
            // bodies are outlined only unless this is turned off.
            get { return GetValue(PositiveHollowProperty); }
            set { SetValue(PositiveHollowProperty, value); }
        }

        /// <summary>
        /// Gets or sets the width of the candle (in units of the X-axis).
        /// If this value is not specified, 80 percent of the minimum space between the items will be used.
        /// </summary>
        /// <value>The width of the candles.</value>
        /// <remarks>See http://en.wikipedia.org/wiki/Candlestick_chart</remarks>
        public double CandleWidth
        {
            // The default 0.5 is in X-axis units, so with items one unit apart each body covers
            // half the gap; the model uses its spacing-based fallback only when this is zero or
            // below.
            get { return GetValue(CandleWidthProperty); }
            set { SetValue(CandleWidthProperty, value); }
        }

        public string DefaultTrackerFormatString
        {
            get => GetValue(DefaultTrackerFormatStringProperty);
            set => SetValue(DefaultTrackerFormatStringProperty, value);
        }

        public override OxyPlot.Series.Series CreateModel()
        {
            // Must run before returning; otherwise the model would keep the values and items from
            // the previous build.
            SynchronizeProperties(InternalSeries);
            return InternalSeries;
        }
        protected override void SynchronizeProperties(OxyPlot.Series.Series series)
        {
            // The base copy runs first so that the assignments below override anything it sets on
            // the same members.
            base.SynchronizeProperties(series);
            var model = (PrivotecCandleSeries)series;
            model.StrokeThickness = StrokeThickness;
            // Line style and join are fixed here rather than exposed; Solid matters because the
            // model renders nothing when LineStyle is None.
            model.LineStyle =LineStyle.Solid;
            model.CandleWidth = CandleWidth;
            model.IncreasingColor = OxyPlot.Avalonia.ConverterExtensions.ToOxyColor(PositiveColor);
            model.DecreasingColor = OxyPlot.Avalonia.ConverterExtensions.ToOxyColor(NegativeColor);
            model.Color = OxyPlot.Avalonia.ConverterExtensions.ToOxyColor(EqualColor);
            model.PositiveHollow = PositiveHollow ;
            model.NegativeHollow = NegativeHollow ;
            model.LineJoin = LineJoin.Round;
            // When Items is null, the model keeps whatever items it already had; otherwise the
            // list is rebuilt from scratch on every sync, so removals from the bound collection
            // show up too.
            if (Items != null){
                model.Items.Clear();
                foreach (var item in Items) {
                    // Each bound item must already be a CandleItem, or this cast throws
                    // InvalidCastException; order is kept, and the model's drawing and lookup rely
                    // on ascending X.
                    model.Items.Add((CandleItem)item);
                }
            }
        }
    }
}
