/*
 * Exposes the volume bars of the trend and K-line charts (PrivotecVolumeSeries) as an Avalonia
 * series for OxyPlot.Avalonia, as CandleSeries does for the candles: the colours, stroke thickness
 * and bar width are styled properties whose changes repaint the plot, and CreateModel copies them
 * and the bound VolumeItems into the one model series, which does the drawing and hover lookups.
 */
using Avalonia;
using Avalonia.Media;
using OxyPlot.Avalonia;

namespace DrabeTia.UI.Avalonia.Charts
{
    class VolumeSeries : XYAxisSeries
    {
        public static readonly StyledProperty<Color> PositiveColorProperty =
            AvaloniaProperty.Register<VolumeSeries, Color>(nameof(PositiveColor), Colors.Red);

        public static readonly StyledProperty<Color> EqualColorProperty =
            AvaloniaProperty.Register<VolumeSeries, Color>(nameof(EqualColor), Colors.White);

        public static readonly StyledProperty<Color> NegativeColorProperty =
            AvaloniaProperty.Register<VolumeSeries, Color>(nameof(NegativeColor), Colors.Green);

        public static readonly StyledProperty<double> StrokeThicknessProperty =
            AvaloniaProperty.Register<VolumeSeries, double>(nameof(StrokeThickness), 1);

        /// <summary>Zero or less lets the model take 0.8 of the spacing between bars.</summary>
        public static readonly StyledProperty<double> BarWidthProperty =
            AvaloniaProperty.Register<VolumeSeries, double>(nameof(BarWidth), 0);

        static VolumeSeries()
        {
            PositiveColorProperty.Changed.AddClassHandler<VolumeSeries>(global::OxyPlot.Avalonia.Series.AppearanceChanged);
            EqualColorProperty.Changed.AddClassHandler<VolumeSeries>(global::OxyPlot.Avalonia.Series.AppearanceChanged);
            NegativeColorProperty.Changed.AddClassHandler<VolumeSeries>(global::OxyPlot.Avalonia.Series.AppearanceChanged);
            StrokeThicknessProperty.Changed.AddClassHandler<VolumeSeries>(global::OxyPlot.Avalonia.Series.AppearanceChanged);
            BarWidthProperty.Changed.AddClassHandler<VolumeSeries>(global::OxyPlot.Avalonia.Series.AppearanceChanged);
        }

        public VolumeSeries()
        {
            InternalSeries = new PrivotecVolumeSeries();
        }

        public Color PositiveColor { get => GetValue(PositiveColorProperty); set => SetValue(PositiveColorProperty, value); }
        public Color EqualColor { get => GetValue(EqualColorProperty); set => SetValue(EqualColorProperty, value); }
        public Color NegativeColor { get => GetValue(NegativeColorProperty); set => SetValue(NegativeColorProperty, value); }
        public double StrokeThickness { get => GetValue(StrokeThicknessProperty); set => SetValue(StrokeThicknessProperty, value); }
        public double BarWidth { get => GetValue(BarWidthProperty); set => SetValue(BarWidthProperty, value); }

        protected override void SynchronizeProperties(global::OxyPlot.Series.Series series)
        {
            base.SynchronizeProperties(series);
            var model = (PrivotecVolumeSeries)series;
            model.PositiveColor = PositiveColor.ToOxyColor();
            model.NegativeColor = NegativeColor.ToOxyColor();
            model.EqualColor = EqualColor.ToOxyColor();
            model.StrokeThickness = StrokeThickness;
            model.BarWidth = BarWidth;
            if (Items != null)
            {
                model.Items.Clear();
                foreach (var item in Items)
                    model.Items.Add((VolumeItem)item);
            }
        }
    }
}
