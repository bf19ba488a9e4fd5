/*
 * Draws daily candlesticks and answers hover lookups on top of OxyPlot's CandleStickSeries, using
 * its own CandleItem list. Render walks the items in X order, starting from a window index near
 * the axis minimum. For each candle it picks a rising or falling style, then draws two wick
 * segments and a body rectangle. GetNearestPoint maps the pointer back to data coordinates and
 * finds neighbouring items with CandleItem.FindIndex. It then builds the tracker text from
 * whichever neighbour is closer. Both paths require Items sorted by ascending X.
 */
using OxyPlot;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using OxyPlot.Axes;

namespace  DrabeTia.UI.Avalonia.Charts
{
    /// <summary>
    /// Provides a candlestick series.
    /// </summary>
    /// <remarks>See http://en.wikipedia.org/wiki/Candlestick_chart</remarks>
    class PrivotecCandleSeries : CandleStickSeries
    {
        /// <summary>
        /// Margin in X units, used both for the fallback candle width (80% of it) and to widen the
        /// hover range past the first and last items.
        /// </summary>
        double minDx;
        public List<CandleItem> Items { get; set; } = new List<CandleItem>();
        public Func<object, CandleItem> Mapping { get; set; }
        public bool PositiveHollow { get; set; }
        public bool NegativeHollow { get; set; }
        /// <summary>
        /// GetNearestPoint fills these placeholders: {0} short date, {1} high, {2} low, {3} open,
        /// {4} close and {5} percent change against the previous close.
        /// </summary>
        public const string TrackerFormatString = "时间: {0}\n最高: {1:0.##}\n最低: {2:0.##}\n开盘: {3:0.##}\n收盘: {4:0.##}\n涨跌幅: {5:0.##}%";

        public override void Render(IRenderContext rc)
        {
            int n = Items.Count;
            var itemsSource = Items;
            this.UpdateMinDx();
            // Nothing is drawn for an empty list, a stroke of zero or below, or LineStyle None.
            if (n == 0 || this.StrokeThickness <= 0 || this.LineStyle == LineStyle.None)
            {
                return;
            }

            this.VerifyAxes();

            var clippingRect = this.GetClippingRect();

            var dashArray = this.LineStyle.GetDashArray();
            // A positive CandleWidth always wins; only zero or below falls back to 80% of minDx.
            double barWidth = this.CandleWidth > 0 ? this.CandleWidth : this.minDx * 0.8;

            // Half-width on each side of X; for example, CandleWidth 0.5 gives w = 0.25, so a
            // candle at X = 3 spans 2.75 to 3.25 on the axis.
            var w = 0.5 * barWidth;

            // The selectable variants swap in the selection colour when the series is selected.
            var increasingFillColor = this.GetSelectableFillColor(this.IncreasingColor);
            var color = this.GetSelectableFillColor(Color);
            var decreasingFillColor = this.GetSelectableFillColor(this.DecreasingColor);

            var increasingStrokeColor = this.GetSelectableColor(this.IncreasingColor.ChangeIntensity(1));
            var strokeColor = this.GetSelectableColor(Color.ChangeIntensity(1));
            var decreasingStrokeColor = this.GetSelectableColor(this.DecreasingColor.ChangeIntensity(1));
            // Hollow candles get a transparent fill, so only the outline in the stroke colour
            // shows.
            var increasingPlatform = PositiveHollow ? OxyColors.Transparent : increasingFillColor;
            var platform = color;
            var decreasingPlatform = NegativeHollow ? OxyColors.Transparent : decreasingFillColor;


            var minx = this.XAxis.ActualMinimum;
            var maxx = this.XAxis.ActualMaximum;

            // Resumes from the previous window start to find the first item near the visible
            // minimum, so items off-screen to the left are skipped.
            this.WindowStartIndex = this.UpdateWindowStartIndex(itemsSource, item => item.X, minx, this.WindowStartIndex);

            for (int i = this.WindowStartIndex; i < n; i++)
            {
                var ci = itemsSource[i];

                // Because X is ascending, the first item past the visible maximum ends the pass.
                if (ci.X > maxx)
                {
                    break;
                }

                // Items missing X, Close, PreClose, High or Low are skipped without drawing.
                if (!ci.IsValid())
                {
                    continue;
                }
               if (double.IsNaN(ci.Open)) continue;
                // Open equal to close is resolved rather than drawn neutral. With X above 1, the
                // candle counts as rising when the previous item's close is below this open; for
                // example, a previous close of 9.5 with open = close = 10 is rising. With X equal
                // to 1 it is compared with PreClose instead, and if that is equal too, the candle
                // stays falling.
                bool increasing = ci.Close > ci.Open;
                if((ci.Close == ci.Open) && (ci.X > 1 ))
                    increasing =itemsSource[i - 1].Close < ci.Open;
                else if ((ci.Close == ci.Open) && (ci.X == 1))
                    if(ci.Close != ci.PreClose)
                        increasing = ci.Close > ci.PreClose;
                var fillColor = increasing ? increasingPlatform : decreasingPlatform;
                var strokeColor2 = increasing ? increasingStrokeColor : decreasingStrokeColor;

                // p1 and p2 are the high and low, and p3 and p4 are the top and bottom of the
                // body; the wicks run p1 to p3 and p4 to p2, so they never cross the body.
                var p1 = this.Transform(ci.X, ci.High);
                var p2 = this.Transform(ci.X, ci.Low);

                var p3 = this.Transform(ci.X, Math.Max(ci.Open, ci.Close));
                var p4 = this.Transform(ci.X, Math.Min(ci.Open, ci.Close));
                
                if (this.StrokeThickness > 0 && this.LineStyle != LineStyle.None)
                {
                    rc.DrawClippedLine(
                        clippingRect,
                        new[] { p1, p3 },
                        0,
                        strokeColor2,
                        this.StrokeThickness,
                        dashArray,
                        this.LineJoin, false);
                    rc.DrawClippedLine(
                        clippingRect,
                        new[] { p4, p2 },
                        0,
                        strokeColor2,
                        this.StrokeThickness,
                        dashArray,
                        this.LineJoin, false);
                }


                // An OxyRect built from two opposite corners covers the body whichever of open and
                // close is higher; its outline uses the same colour as the wicks.
                var p1screen = this.Transform(ci.X - w, ci.Open);
                var p2screen = this.Transform(ci.X + w, ci.Close);
                var rect = new OxyRect(p1screen, p2screen);
                rc.DrawClippedRectangleAsPolygon(clippingRect, rect, fillColor, strokeColor2, this.StrokeThickness);
            }


        }

       
       
        /// <summary>
        /// Returns null when axes are missing, the list is empty, or the pointer is more than minDx
        /// beyond the first or last item; otherwise it returns the item closest in X.
        /// </summary>
        public override TrackerHitResult GetNearestPoint(ScreenPoint point, bool interpolate)
        {
            if (!(XAxis != null && YAxis != null) || Items.Count == 0)
            {
                return null;
            }

            var n = this.Items.Count;
            if (n == 0)
                return null;
            this.UpdateMinDx();
            
            var p = this.InverseTransform(point);

            if (p.X > Items[n - 1].X + minDx || p.X < Items[0].X - minDx)
                return null;

            // FindIndex starts from the render window start and returns the item at or just before
            // the pointer. Its successor is then compared so that the closer one wins, with ties
            // going to the earlier item. Example: items at X 1, 2, 3 and pointer X 2.6 give idx1 =
            // 1 and idx2 = 2; distances of 0.6 and 0.4 pick index 2.
            int idx1 = CandleItem.FindIndex(this.Items, p.X, WindowStartIndex);

            // At the last item there is no successor, so both candidates are the same index.
            int idx2 = idx1 + 1 < Items.Count  ?  idx1+1 : idx1;
            Func<CandleItem, double> distfunc = (bar) => {
                var dis = Math.Abs(bar.X- p.X);
                return dis;
            };
            int idx = distfunc(Items[idx1]) <= distfunc(Items[idx2]) ? idx1 : idx2;

            var nearestBar = Items[idx];
            // The tracker marker sits on the close price.
            var nearestBarPoint = new DataPoint(nearestBar.X, nearestBar.Close);

            // The percent change is (Close - PreClose) * 100 / PreClose; for example, PreClose 10
            // and Close 10.5 give 5, and a PreClose of 0 yields an infinite or NaN value in double
            // arithmetic.
            var res = new TrackerHitResult
            {
                Series = this,
                DataPoint = nearestBarPoint,
                Position = Transform(nearestBarPoint),
                Item = nearestBar,
                Index = idx,
                Text = StringHelper.Format(ActualCulture, TrackerFormatString, nearestBar,
                                        nearestBar.DateTime.ToString("d"),
                                        this.YAxis.GetValue(nearestBar.High),
                                        this.YAxis.GetValue(nearestBar.Low),
                                        this.YAxis.GetValue(nearestBar.Open),
                                        this.YAxis.GetValue(nearestBar.Close),
                                        (nearestBar.Close- nearestBar.PreClose)*100 / nearestBar.PreClose)
            };

            return res;

        }

        private void UpdateMinDx()
        {
            double m = double.MaxValue;
            for (int i = 1; i < Items.Count; i++)
            {
                var d = Items[i].X - Items[i - 1].X;
                if (d > 0 && d < m)
                    m = d;
            }
            this.minDx = m == double.MaxValue ? 0 : m;
        }
    }
    /// <summary>
    /// Item class for <see cref="CandleStickSeries" />.
    /// </summary>
    class CandleItem : ICodeGenerating
    {
        public double X { get; set; }
        public DateTime DateTime { get; set; }
        /// <summary>
        /// Price fields default to NaN, so an item built with the parameterless constructor fails
        /// IsValid until X, PreClose, Close, High and Low are set.
        /// </summary>
        public double PreClose { get; set; } = double.NaN;
        public double Open { get; set; } = double.NaN;
        public double Close { get; set; } = double.NaN;

        public double High { get; set; } = double.NaN;
        public double Low { get; set; } = double.NaN;
        
        public double TurnOverRate { get; set; } = double.NaN;

        public CandleItem()
        {
        }

        /// <summary>
        /// The argument order is previous close, then close, then open; high and low default to 0,
        /// not NaN, so leaving them out still passes IsValid.
        /// </summary>
        public CandleItem(double x, DateTime dt, double preClose, double close, double open, double high = 0, double low = 0)
        {
            X = x;
            DateTime = dt;
            PreClose = preClose;
            Close = close;
            Open = open;
            High = high;
            Low = low;
        }

        /// <summary>
        /// Interpolation search over items sorted by ascending X, starting from guessIdx and
        /// narrowing the range between barFirstIdx and barLastIdx. It returns an exact match when
        /// found, otherwise normally the last item below targetX. It returns 0 when the guess falls
        /// before the range and the last index when the guess overshoots. An empty list returns 0,
        /// so callers check Count first. Example: X 0 to 9, target 4.5 and guess 0 lead to guesses
        /// 4 then 5, returning 4.
        /// </summary>
        public static int FindIndex(List<CandleItem> items, double targetX, int guessIdx)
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

                else if (guessBar.X > targetX)
                {
                    barLastIdx = guessIdx - 1;
                    if (barLastIdx < barFirstIdx)
                        return idx;
                    if (barLastIdx == barFirstIdx)
                        return barLastIdx;
                }
                else
                {
                    barFirstIdx = guessIdx + 1;
                    // idx remembers the latest item known to lie below the target, which becomes
                    // the answer when the range collapses.
                    idx = guessIdx;
                }

                if (barFirstIdx >= barLastIdx)
                    return idx;

                var barLast = items[barLastIdx].X;
                var barFirst = items[barFirstIdx].X;
                // This is the number of items per X unit across the remaining range; multiplying
                // it by the offset from barFirst gives the next guess, truncated toward zero.
                var dx = (barLastIdx - barFirstIdx + 1) / (barLast - barFirst);
                guessIdx = barFirstIdx + (int)((targetX - barFirst) * dx);
            }
            return idx;
        }

       
        public bool IsValid()
        {
            return !double.IsNaN(X) && !double.IsNaN(Close) && !double.IsNaN(PreClose) && !double.IsNaN(High) && !double.IsNaN(Low);
        }

        /// <summary>
        /// Emits the constructor arguments in the same order as the seven-argument constructor,
        /// date included.
        /// </summary>
        public string ToCode()
        {
            return CodeGenerator.FormatConstructor(this.GetType(), "{0},new DateTime(" + this.DateTime.Ticks + "),{1},{2},{3},{4},{5}",
                                                    this.X, this.PreClose, this.Close, this.Open, this.High, this.Low);
        }
    }
    
    
}
