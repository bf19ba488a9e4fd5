/*
 * Avalonia control for a line series that wraps a PrivotecTrendSeries model. A property change
 * redraws the plot, and each time the model is built the wrapper copies its line style, colour,
 * markers, data fields and items onto the inner series. The same inner instance is kept for the
 * control's lifetime.
 */
using Avalonia;
using Avalonia.Media;
using OxyPlot;
using OxyPlot.Avalonia;

namespace DrabeTia.UI.Avalonia.Charts
{
    class TrendSeries : LineSeries
    {
        static TrendSeries()
        {
            // Registers AppearanceChanged on these Avalonia properties, so changing any of them on
            // a line series redraws the plot.
            BrokenLineColorProperty.Changed.AddClassHandler<LineSeries>(AppearanceChanged);
            BrokenLineStyleProperty.Changed.AddClassHandler<LineSeries>(AppearanceChanged);
            BrokenLineThicknessProperty.Changed.AddClassHandler<LineSeries>(AppearanceChanged);
            DashesProperty.Changed.AddClassHandler<LineSeries>(AppearanceChanged);
            DecimatorProperty.Changed.AddClassHandler<LineSeries>(AppearanceChanged);
            LineJoinProperty.Changed.AddClassHandler<LineSeries>(AppearanceChanged);
            LineStyleProperty.Changed.AddClassHandler<LineSeries>(AppearanceChanged);
            MarkerFillProperty.Changed.AddClassHandler<LineSeries>(AppearanceChanged);
            MarkerOutlineProperty.Changed.AddClassHandler<LineSeries>(AppearanceChanged);
            MarkerResolutionProperty.Changed.AddClassHandler<LineSeries>(AppearanceChanged);
            MarkerSizeProperty.Changed.AddClassHandler<LineSeries>(AppearanceChanged);
            MarkerStrokeProperty.Changed.AddClassHandler<LineSeries>(AppearanceChanged);
            MarkerStrokeThicknessProperty.Changed.AddClassHandler<LineSeries>(AppearanceChanged);
            MarkerTypeProperty.Changed.AddClassHandler<LineSeries>(AppearanceChanged);
            MinimumSegmentLengthProperty.Changed.AddClassHandler<LineSeries>(AppearanceChanged);
            StrokeThicknessProperty.Changed.AddClassHandler<LineSeries>(AppearanceChanged);
            CanTrackerInterpolatePointsProperty.Changed.AddClassHandler<LineSeries>(AppearanceChanged);
        }

        public TrendSeries()
        {
            // Creates the inner model once, in the constructor; CreateModel then returns this same
            // instance each time.
            base.InternalSeries = new PrivotecTrendSeries();
        }

        public override OxyPlot.Series.Series CreateModel()
        {
            // Copies the current property values before handing the model to the plot, so changes
            // made since the last build take effect.
            this.SynchronizeProperties(InternalSeries);

            return InternalSeries;
        }

        protected override void SynchronizeProperties(OxyPlot.Series.Series series)
        {
            base.SynchronizeProperties(series);
            // The cast throws InvalidCastException if the series passed in is not a
            // PrivotecTrendSeries.
            PrivotecTrendSeries ls = (PrivotecTrendSeries)series;
            ls.StrokeThickness = this.StrokeThickness;
            ls.LineStyle = this.LineStyle;
            ls.Color = this.Color.ToOxyColor();
            ls.LineJoin = this.LineJoin;
            ls.DataFieldX = this.DataFieldX;
            ls.DataFieldY = this.DataFieldY;

            ls.MarkerSize = this.MarkerSize;
            ls.MarkerType = this.MarkerType;
            // When Items is set, the inner list is replaced in full; each item must be a TrendItem
            // or the cast throws. When Items is null, the inner list keeps its earlier contents.
            if (Items != null)
            {
                ls.Items.Clear();
                foreach (var item in Items)
                {
                    ls.Items.Add((TrendItem)item);
                }
            }
        }
    }
}
