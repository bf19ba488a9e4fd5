/*
 * Draws volume bars for the visible x-range and finds the bar nearest the pointer for the tracker
 * tooltip. Render and GetNearestPoint both read the Items list and share winIndex: Render stores
 * the index of the first visible bar, and GetNearestPoint reuses it as the starting guess for
 * VolumeItem.FindIndex. Each bar is coloured positive, negative or equal from its close compared
 * with the previous close, or from its open when one is set.
 */
using Avalonia;
using Avalonia.Media;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using System.Collections.Generic;

namespace DrabeTia.UI.Avalonia.Charts
{
    /// <summary>
    /// 指定大小的成交量图
    /// </summary>
    class PrivotecVolumeSeries : global::OxyPlot.Series.VolumeSeries
    {
        /// <summary>
        /// Gets or sets the format string for the tracker.
        /// </summary>
        /// <value>The tracker format string.</value>
        public new const string TrackerFormatString = "时间: {0}\n成交量: {1:0}";

        /// <summary>
        /// Fill and stroke colour for bars whose Close equals PreClose, used only when the bar has
        /// no Open value.
        /// </summary>
        public OxyColor EqualColor { get; set; }

        List<VolumeItem> data;

        /// <summary>
        /// Spacing unit that sets the default bar width (0.8 of it) and the margin GetNearestPoint
        /// allows beyond the first and last bar.
        /// </summary>
        private double minDx;

        /// <summary>
        /// Index of the first bar inside the visible window from the last search; it only seeds the
        /// next search, so a stale value costs extra steps but gives the same result.
        /// </summary>
        private int winIndex;

        /// <summary>
        /// Gets or sets the items source.
        /// </summary>
        /// <value>The items source.</value>
        public List<VolumeItem> Items
        {
            get
            {
                // Creates and keeps an empty list on first read, so callers can add items without
                // assigning a list first.
                return this.data ?? (this.data = new ());
            }

            set
            {
                this.data = value;
            }
        }

        protected override void UpdateData()
        {
            this.minDx = 0;
            if (this.data != null)
            {
                for (int i = 1; i < this.data.Count; i++)
                {
                    var dx = this.data[i].X - this.data[i - 1].X;
                    if (dx > 0 && (this.minDx == 0 || dx < this.minDx))
                    {
                        this.minDx = dx;
                    }
                }
            }

            // Any exception from the base update ends this method silently instead of reaching the
            // plot.
            try
            {
                base.UpdateData();
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Renders the series on the specified render context.
        /// </summary>
        /// <param name="rc">The render context.</param>
        public override void Render(IRenderContext rc)
        {
            // Nothing is drawn for a null or empty list, and the axes are not checked.
            if (this.data == null || this.data.Count == 0)
            {
                return;
            }

            var dpoints = this.data;
            var count = this.data.Count;
            if (count == 0)
            {
                return;
            }

            this.VerifyAxes();

            var clippingRect = GetClippingRect();

            // A positive BarWidth wins; otherwise bars take 0.8 of minDx, so with minDx 1 a bar is
            // 0.8 wide and spans X ± 0.4.
            double barw = this.BarWidth > 0 ? this.BarWidth : this.minDx * 0.8;
            double w2 = barw * 0.5;

            var pos = GetSelectableFillColor(this.PositiveColor);
            var neg = GetSelectableFillColor(this.NegativeColor);
            var eqf = GetSelectableFillColor(EqualColor);


            // 空心
            var positiveHoll = this.PositiveHollow ? OxyColors.Transparent : pos;
            var negativeHoll = this.NegativeHollow ? OxyColors.Transparent : neg;
            var eqfh = eqf;

            var positiveStroke = GetSelectableColor(this.PositiveColor.ChangeIntensity(this.StrokeIntensity));
            var negativeStroke = GetSelectableColor(this.NegativeColor.ChangeIntensity(this.StrokeIntensity));
            var eqStroke = GetSelectableColor(EqualColor.ChangeIntensity(this.StrokeIntensity));
            var minX = this.XAxis.ActualMinimum;
            var maxX = this.XAxis.ActualMaximum;

            // Starts drawing at the last bar whose X is at or below the axis minimum, so a bar
            // partly inside the left edge is still drawn.
            winIndex = VolumeItem.FindIndex(dpoints, minX, winIndex);

            for (int i = winIndex; i < count; i++)
            {
                var bar = dpoints[i];
                // Items are taken as sorted by X, so the first bar past the axis maximum ends the
                // loop.
                if (bar.X > maxX)
                {
                    return;
                }

                if (!bar.IsValid())
                {
                    continue;
                }

                // The bar spans BeginValue to EndValue vertically and X ± w2 horizontally; OxyRect
                // orders the two corners.
                var p1 = this.Transform(bar.X - w2, bar.BeginValue);
                var p2 = this.Transform(bar.X + w2, bar.EndValue);

                // Example: Close 10.5 with PreClose 10 picks the positive colours, 10 with 10 the
                // equal colours, 9.8 with 10 the negative ones.
                var fillColor = bar.Close > bar.PreClose ? positiveHoll : (bar.Close == bar.PreClose) ? eqfh : negativeHoll;
                var fillStroke = bar.Close > bar.PreClose ? positiveStroke : (bar.Close == bar.PreClose) ? eqStroke : negativeStroke;
                // When Open is set it overrides the colour above, and the result is only ever
                // positive or negative, never the equal colour.
                if (!double.IsNaN(bar.Open))
                {
                    //根据开盘价设置颜色
                    var ct = bar.Close > bar.Open;

                    // For a flat bar (Close == Open) past X 1, an open above the previous bar's
                    // close counts as a rise: previous close 9.8 and open 10 give the positive
                    // colours.
                    if (bar.Close == bar.Open && bar.X > 1)
                    {
                        //如果是一字板
                        ct = dpoints[i - 1].Close < bar.Open;
                    }
                    else if (bar.Close == bar.Open && bar.X == 1)
                    {
                        //如果是一字板 且为第一天
                        if (bar.Close != bar.PreClose)
                        {
                            // On the first bar a flat open and close compares with PreClose
                            // instead; if they are also equal, ct keeps its false value and the
                            // bar is drawn negative.
                            ct = bar.Close > bar.PreClose;
                        }
                    }

                    fillColor = ct ? positiveHoll : negativeHoll;
                    fillStroke = ct ? positiveStroke : negativeStroke;
                }

                var rect = new OxyRect(p1, p2);
                rc.DrawClippedRectangleAsPolygon(clippingRect, rect, fillColor, fillStroke, this.StrokeThickness);
            }
        }

        public override TrackerHitResult GetNearestPoint(ScreenPoint point, bool interpolate)
        {
            // Returns no hit without axes or bars.
            if (this.XAxis == null || this.YAxis == null || this.data == null || this.data.Count == 0)
            {
                return null;
            }

            var n = this.data.Count;

            DataPoint actualPoint;

            actualPoint = this.InverseTransform(point);

            double targetX = actualPoint.X;
            // A pointer more than minDx beyond the last bar, or before the first, gets no tooltip.
            if (targetX > this.data[n - 1].X + this.minDx)
            {
                return null;
            }
            if (targetX < this.data[0].X - this.minDx)
            {
                return null;
            }

            // FindIndex gives the last bar at or left of the pointer's X, so only it and the next
            // bar can be nearest.
            int index = VolumeItem.FindIndex(this.data, targetX, this.winIndex);

            // Check left and right data point.
            int index2 = index + 1 < this.data.Count ? index + 1 : index;

            // Picks the closer of the two, with ties going to the left bar; at the last bar both
            // indexes are the same.
            int index3 = Math.Abs(this.data[index + 0].X - actualPoint.X) <= Math.Abs(this.data[index2].X - actualPoint.X)
                             ? index + 0 : index2;

            var bar = this.data[index3];

            var dp = new DataPoint(bar.X, bar.Close);
            // The tooltip point sits at the bar's Close; the text shows the date when BarWidth is
            // set, otherwise the time, then the EndValue volume rounded to a whole number.
            return new TrackerHitResult
            {
                Series = this,
                DataPoint = dp,
                Position = this.Transform(dp),
                Item = bar,
                Index = index3,
                Text = StringHelper.Format(
                    this.ActualCulture,
                    TrackerFormatString,
                    bar,
                    this.BarWidth > 0 ? bar.DateTime.ToString("d") : bar.DateTime.ToString("t"),
                    this.YAxis.GetValue(bar.EndValue))
            };
        }
    }
}
