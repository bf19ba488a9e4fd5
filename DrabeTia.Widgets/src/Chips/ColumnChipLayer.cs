/*
 * Draws the holding-cost distribution as horizontal lines, one per chip at its cost price on the
 * shared price axis, with length proportional to its amount relative to the largest chip. Chips
 * are walked in collection order while a running total gives each line's cumulative share, which
 * picks its pen: gray, or with full color on, rise or fall color against the previous close, with
 * the first line reaching half the total marked. Axis values come from the base layer and must be
 * set before Plot triggers a render.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using DrabeTia.UI;
using Privotec.Core.Protocols;
using DrabeTia.Util.Extensions;
using System;

namespace DrabeTia.Widgets.Chips
{
    class ColumnChipLayer : ChipLayer
    {
        /// <summary>
        /// Set once a line at or above half the cumulative share has been marked, and cleared
        /// whenever a share below half is seen, so each pass can mark again.
        /// </summary>
        private bool _isDrawnAverage = false;
        /// <summary>
        /// Pixels per price unit: a height of 200 over a 10 to 20 range gives 20. Zero when the
        /// layer is not ready.
        /// </summary>
        private double LineInterval
        {
            get
            {
                if (IsReadyPlot())
                {
                    return PlotAreaHeight / (MaxPrice - MinPrice);
                }
                else
                {
                    return 0;
                }
            }
            
        }
        readonly Pen _grayPen;
        readonly Pen _fallPen;
        readonly Pen _risePen;
        readonly Pen _averagePen;

        public bool IsDrawFullColor
        {
            get;set;
        }

        public ColumnChipLayer()
        {
            _grayPen = new Pen(Application.Current.FindResource(BrushKeys.Gray7) as Brush, 1);
            _fallPen = new Pen(Application.Current.FindResource(BrushKeys.CandleFall) as Brush, 1);
            _risePen = new Pen(Application.Current.FindResource(BrushKeys.CandleRise) as Brush, 1);
            _averagePen = new Pen(Application.Current.FindResource(BrushKeys.DataUnchanged) as Brush, 1);
        }

        public override void Render(DrawingContext context)
        {            
            if (!IsReadyPlot() || NeedClear)
            {
                return;
            };

            _isDrawnAverage = false;
            double ySpan = _rect.Height;
            double xSpan = _rect.Width;
            double allJeton = 0;
            // Top of the last kept in-range line, used to drop lines within a pixel of it.
            double tempTop = double.NaN;
            try
            {
                foreach (var chip in ChipsCollection.Chips.Datas)
                {
                    if (double.IsNaN(chip.Jeton))
                    {
                        continue;
                    }
                    var price = chip.CostPrice;
                    // Added before any skip, so hidden chips still count toward the cumulative
                    // share.
                    allJeton += chip.Jeton;
                    double chipTop;
                    if (price < MinPrice)
                    {
                        if(LineInterval <= 0)
                        {
                           continue;
                        }
                        // A price below the minimum is placed under the plot area on the same
                        // scale and dropped once it passes the layer height.
                        chipTop = PlotAreaOffsetY + LineInterval * (MaxPrice - price);
                        if (chipTop > ySpan)
                        {
                            continue;
                        }
                    }
                    else if (price > MaxPrice)
                    {
                        continue;
                    }
                    else
                    {
                        //两个相差小于一，忽略
                        chipTop = PlotAreaHeight * (1 - (price - MinPrice) / (MaxPrice - MinPrice)) + PlotAreaOffsetY;
                        // Only in-range lines update tempTop, so lines below the minimum never
                        // suppress one another.
                        if (!double.IsNaN(tempTop) && Math.Abs(chipTop - tempTop) <= 1)
                        {
                            continue;
                        }
                        tempTop = chipTop;
                    }

                    // Jeton 50 with MaxJeton 200 on a 160-wide layer gives 40.
                    var length = chip.Jeton / ChipsCollection.MaxJeton * xSpan;
                    var percent = allJeton / ChipsCollection.AllJeton;
                    var drawnPen = GetDrawnPen(price, percent);

                    // Truncating and adding 0.5 puts the 1-pixel line on a pixel center so it
                    // renders sharp, and the length is rounded up.
                    context.DrawLine(drawnPen, new Point(0, (int)chipTop + 0.5), new Point(Math.Ceiling(length) + 0.5, (int)chipTop + 0.5));
                }
            }
            catch (Exception ex)
            {
                // A failure stops drawing the remaining chips for this render.
                Logger.Warning("ColumnChipLayerRender错误：" + ex.GetMessageAndStackTrace());
            }
        }

        /// <summary>
        /// Returns gray unless full color is on. Then the first line reaching half the total gets
        /// the average pen, and the rest are colored by price: above the close uses the fall pen,
        /// otherwise the rise pen, which includes a NaN close.
        /// </summary>
        Pen GetDrawnPen(double price,double percent)
        {
            if(percent < 0.5 && _isDrawnAverage)
            {
                _isDrawnAverage = false;
            }
            Pen drawnPen = _grayPen;
            if (IsDrawFullColor)
            {
                if (percent >= 0.5 && !_isDrawnAverage)
                {
                    _isDrawnAverage = true;
                    drawnPen = _averagePen;
                }
                else
                {
                    if (price > ClosePrice)
                    {
                        drawnPen = _fallPen;
                    }
                    else
                    {
                        drawnPen = _risePen;
                    }
                }
            }
            return drawnPen;
        }
    }
}
