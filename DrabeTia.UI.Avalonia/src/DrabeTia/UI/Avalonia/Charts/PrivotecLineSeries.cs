/*
 * Draws an intraday price line and its hover readout on OxyPlot's LineSeries. Render draws the
 * base series' ActualPoints clipped to the plot area. GetNearestPoint instead searches the
 * separate TrendItem list held in the data field, so those items must sit at the same X positions
 * as the drawn points for the tracker to line up. The lookup uses TrendItem.FindIndex and then
 * compares the found item with its successor, the same way the candle series does.
 */
using System;
using System.Collections.Generic;
using OxyPlot;
using OxyPlot.Series;

namespace DrabeTia.UI.Avalonia.Charts
{
    class PrivotecTrendSeries : LineSeries
    {
        public List<TrendItem> Items {
            // Created on first read, so reading Items never returns null; assigning it replaces
            // the list the tracker searches.
            get => data ?? (data = new List<TrendItem>());
            set => data = value;
        }
        /// <summary>
        /// GetNearestPoint fills {0} with the short time, {1} the latest price, {2} the average
        /// price and {3} the percent change against the previous close.
        /// </summary>
        public string TrackerFormatString = "时间: {0}\n价格: {1:0.##}\n均价: {2:0.##}\n涨跌幅: {3:0.##}%";
        List<TrendItem> data;
        double minDx;
        int winIndex;

        public override void Render(IRenderContext rc)
        {
            var points = ActualPoints;

            if (points == null || points.Count == 0)
                return;

            this.VerifyAxes();

            var clippingRect = this.GetClippingRect();
            // The clip is set around RenderPoints and reset right after, so later drawing on the
            // same context is not limited to this series' area.
            rc.SetClip(clippingRect);
            this.RenderPoints(rc, clippingRect, points);
            rc.ResetClip();
        }

        /// <summary>
        /// Returns null when the line is invisible, has zero thickness, has tracker interpolation
        /// off, or lacks axes or points, and also when the pointer lies more than minDx outside the
        /// item range.
        /// </summary>
        public override TrackerHitResult GetNearestPoint(ScreenPoint point, bool interpolate)
        {
            if (ActualColor.IsInvisible() || StrokeThickness.Equals(0))
                return null;

            if (!this.CanTrackerInterpolatePoints)
                return null;

            if (!(XAxis != null && YAxis != null) || Points == null || data == null)
                return null;

            var n = data.Count;
            if (n == 0)
                return null;

            var xy = this.InverseTransform(point);
            var current = xy.X;

            if (current > data[n - 1].X + minDx)
                return null;

            if (current < data[0].X - minDx)
                return null;


            int idx1 = TrendItem.FindIndex(data, current, winIndex);

            int idx2 = idx1 + 1 < data.Count ? idx1 + 1 : idx1;
            Func<TrendItem, double> distfunc = (bar) =>
            {
                var dis = Math.Abs(bar.X - xy.X);
                return dis;
            };
            // The closer of the found item and its successor wins, with ties going to the earlier;
            // for example, items at 10 and 11 with a pointer at 10.7 give distances of 0.7 and 0.3
            // and pick 11.
            int idx = distfunc(data[idx1]) <= distfunc(data[idx2]) ? idx1 : idx2;

            var nearestPoint = data[idx];
            // The tracker marker sits on the latest price at that X.
            var p = new DataPoint(nearestPoint.X, nearestPoint.Latest);
            var pp = Transform(p);

            // Example: PrevClose 20 and Latest 19 give (19 - 20) * 100 / 20 = -5.
            var res = new TrackerHitResult
            {
                Series = this,
                DataPoint = p,
                Position = pp,
                Item = nearestPoint,
                Index = idx,
                Text = StringHelper.Format(ActualCulture, TrackerFormatString, nearestPoint,
                    nearestPoint.DateTime.ToString("t"),
                    nearestPoint.Latest, nearestPoint.Average,
                    (nearestPoint.Latest-nearestPoint.PrevClose)*100/ nearestPoint.PrevClose)
            };

            return res;
        }
    }

    class TrendItem : ICodeGenerating
    {
        public double X { get; set; }
        public DateTime DateTime { get; set; }
        public double Latest { get; set; }= double.NaN;
        public double Average { get; set; } = double.NaN;
        /// <summary>
        /// Unlike the price fields, this defaults to 0 rather than NaN, so IsValid accepts an item
        /// whose previous close was never set, and the percent change then divides by zero.
        /// </summary>
        public double PrevClose { get;  set; }

        public TrendItem()
        {
        }

        public TrendItem(double x, DateTime dt, double latest, double average, double prevClose)
        {
            X = x;
            DateTime = dt;
            Latest = latest;
            Average = average;
            PrevClose = prevClose;
        }

        /// <summary>
        /// Same interpolation search as CandleItem.FindIndex, over TrendItem X values that must be
        /// ascending; it returns 0 for an empty list.
        /// </summary>
        public static int FindIndex(List<TrendItem> items, double targetX, int guessIdx)
        {
            int idx = 0;

            var barFirstIdx = 0;

            var barLastIdx = items.Count - 1;
            while (barFirstIdx <= barLastIdx)
            {
                if (guessIdx < barFirstIdx)
                    return idx;
                if (guessIdx > barLastIdx)
                    return barLastIdx;


                var guessBar = items[guessIdx];

                if (guessBar.X.Equals(targetX))
                    return guessIdx;

                if (guessBar.X > targetX)
                {
                    barLastIdx = guessIdx - 1;
                    if (barLastIdx < barFirstIdx)
                        return idx;
                    if(barLastIdx == barFirstIdx)
                        return barLastIdx;
                }
                else
                {
                    barFirstIdx = guessIdx + 1;
                    idx = guessIdx;
                }

                // Once the range has shrunk to one item or fewer, the last item known to be below
                // the target is returned.
                if (barFirstIdx >= barLastIdx)
                    return idx;

                var barLast = items[barLastIdx].X;
                var barFirst = items[barFirstIdx].X;
                var dx = (barLastIdx - barFirstIdx+1) / (barLast - barFirst);
                guessIdx = barFirstIdx + (int)((targetX - barFirst) * dx);
            }
            return idx;
        }


        public bool IsValid()
        {
            return !double.IsNaN(X) && !double.IsNaN(Average)&& !double.IsNaN(Latest) && !double.IsNaN(PrevClose) ;
        }

        public string ToCode()
        {
            return CodeGenerator.FormatConstructor(this.GetType(), "{0},new DateTime(" + this.DateTime.Ticks + "),{1},{2},{3}",
                this.X, this.Latest,  this.Average,this.PrevClose);
        }
    }
}
