/*
 * Draws the distribution as horizontal bars, one per cost-price level, placed at the price's
 * height and as long as the chip's share of the largest holding. Render walks the chips in
 * collection order and keeps a running total, so GetDrawnPen can mark the bar where the cumulative
 * share first reaches half. The _isDrawnAverage flag carries that state from bar to bar and from
 * one render to the next.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using DrabeTia.UI;
using DrabeTia.Util.Extensions;
using DrabeTia.Glue;
using Privotec.Core.Protocols;
using Avalonia.Styling;

namespace DrabeTia.Widgets.Chips
{
    internal class ColumnChipLayer : ChipLayer
    {
        /// <summary>
        /// Becomes true once the half-volume bar has been coloured in the current pass, and is
        /// cleared when the running share falls back below half, as it does at the start of the
        /// next pass.
        /// </summary>
        private bool _isDrawnAverage;
        private readonly Pen _grayPen = new Pen(Application.Current.FindResource(BrushKeys.Gray7) as Brush, 1);
        private readonly Pen _fallPen = new Pen(Application.Current.FindResource(BrushKeys.CandleFall) as Brush, 1);
        private readonly Pen _risePen = new Pen(Application.Current.FindResource(BrushKeys.CandleRise) as Brush, 1);
        private readonly Pen _averagePen = new Pen(Application.Current.FindResource(BrushKeys.DataUnchanged) as Brush, 1);

        /// <summary>
        /// Gives pixels per unit of price; it is 0 when the layer can't plot, and the below-range
        /// branch then skips the chip.
        /// </summary>
        private double LineInterval
        {
            get
            {
                if (IsReadyPlot())
                    return PlotAreaHeight / (MaxPrice - MinPrice);

                return 0;
            }
        }

        public bool IsDrawFullColor { get; set; }

        public override void Render(DrawingContext context)
        {
            if (!IsReadyPlot() || NeedClear) return;

            var height = _rect.Height;
            var width = _rect.Width;

            // allJeton adds up every non-NaN chip, drawn or skipped, so the cumulative share stays
            // correct; plotY is the y of the last in-range bar drawn.
            double allJeton = 0, plotY = double.NaN;

            try
            {
                foreach (var chip in ChipsCollection.Chips.Datas)
                {
                    if (double.IsNaN(chip.Jeton)) continue;

                    var price = chip.CostPrice;
                    allJeton += chip.Jeton;

                    double y;
                    // Prices below the range still get a bar under the plot area, as long as it
                    // stays inside the rectangle's height.
                    if (price < MinPrice)
                    {
                        if (LineInterval <= 0) continue;

                        y = PlotAreaOffsetY + LineInterval * (MaxPrice - price);

                        if (y > height) continue;
                    }
                    else if (price > MaxPrice) continue;
                    else
                    {
                        // Maps price linearly with MaxPrice at the top; for height 200, offset 10
                        // and a 10 to 20 range, a price of 15 gives 200 * 0.5 + 10 = 110.
                        y = PlotAreaHeight * (1 - (price - MinPrice) / (MaxPrice - MinPrice)) + PlotAreaOffsetY;

                        // Skips any in-range bar within 1 pixel of the previous one, so dense
                        // price levels don't overdraw the same row.
                        if (!double.IsNaN(plotY) && Math.Abs(y - plotY) <= 1) continue;

                        plotY = y;
                    }
                    
                    // Scales the bar against the largest single holding, so the biggest chip spans
                    // the full width.
                    var x = chip.Jeton / ChipsCollection.MaxJeton * width;
                    var percent = allJeton / ChipsCollection.AllJeton;

                    var pen = GetDrawnPen(price, percent);

                    // Truncating y and adding 0.5 centres the 1-pixel stroke on a pixel row.
                    context.DrawLine(
                        pen,
                        new Point(0, (int) y + 0.5),
                        new Point(Math.Ceiling(x) + 0.5, (int) y + 0.5));
                }
            }
            catch (Exception e)
            {
                Logger.Warning("ColumnChipLayerRender错误：" + e.GetMessageAndStackTrace(), true);
            }
        }

        private Pen GetDrawnPen(double price, double percent)
        {
            // Rearms the half-volume marker once the running share is back below half.
            if (percent < 0.5 && _isDrawnAverage)
            {
                _isDrawnAverage = false;
            }

            var finalPen = _grayPen;

            if (IsDrawFullColor)
            {
                // Only the first bar at or past 50% gets the average pen; later bars fall through
                // to the price comparison.
                if (percent >= 0.5 && !_isDrawnAverage)
                {
                    _isDrawnAverage = true;
                    finalPen = _averagePen;
                }
                else
                {
                    // Chips costing more than the close get the fall pen, and those at or below it
                    // get the rise pen.
                    finalPen = price > ClosePrice ? _fallPen : _risePen;
                }
            }

            return finalPen;
        }
    }
}
