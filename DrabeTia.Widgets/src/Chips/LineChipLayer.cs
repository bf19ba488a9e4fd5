/*
 * Draws the distribution as a filled outline. Each chip becomes a point, with x set by its holding
 * relative to the largest and y by its price height. The points are joined by quadratic curves
 * that start from the left edge and close back to it. The shape is filled with Brush and stroked
 * with the theme pen, and only after IsReadyPlot passes with no Clear since the last Plot.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using DrabeTia.UI;
using DrabeTia.Util.Extensions;
using DrabeTia.Glue;
using Privotec.Core.Protocols;

namespace DrabeTia.Widgets.Chips
{
    internal class LineChipLayer : ChipLayer
    {
        private readonly Pen _pen = new Pen(Application.Current.FindResource(BrushKeys.L1) as Brush);

        private double LineInterval
        {
            get
            {
                if (IsReadyPlot())
                    return PlotAreaHeight / (MaxPrice - MinPrice);

                return 0;
            }
        }

        /// <summary>
        /// Sets the fill for the closed shape and is supplied by the host.
        /// </summary>
        public IBrush Brush { get; set; }

        public override void Render(DrawingContext context)
        {
            if (!IsReadyPlot() || NeedClear) return;

            try
            {
                var height = _rect.Height;
                var width = _rect.Width;
                List<Point> points = new List<Point>();
                
                foreach (var chip in ChipsCollection.Chips.Datas)
                {
                    if (double.IsNaN(chip.Jeton)) continue;

                    var price = chip.CostPrice;

                    double y;
                    // Uses the same price-to-y mapping as the bar layer, except that every
                    // in-range chip is kept, with no one-pixel thinning.
                    if (price < MinPrice)
                    {
                        y = PlotAreaOffsetY + LineInterval * (MaxPrice - price);

                        if (y > height) continue;
                    }
                    else if (price > MaxPrice) continue;
                    else
                    {
                        y = PlotAreaHeight * (1 - (price - MinPrice) / (MaxPrice - MinPrice)) + PlotAreaOffsetY;
                    }

                    // A chip holding half of MaxJeton on a rectangle 100 pixels wide lands at x =
                    // 50.
                    var x = chip.Jeton / ChipsCollection.MaxJeton * width;
                   
                    points.Add(new Point(x, y));
                }

                if (points.Count > 0)
                {
                    var stream = new StreamGeometry();
                    using (var geometryContext = stream.Open())
                    {
                        // Starts the figure on the left edge at the first point's height, so the
                        // outline begins flush with the axis.
                        var point1 = new Point(0, points[0].Y);
                        for (int i = 0; i < points.Count; i++)
                        {
                            var point2 = points[i];
                            if (i == 0)
                            {
                                // Passing true marks the figure as filled.
                                geometryContext.BeginFigure(point1, true);
                            }
                            // Puts the control point a third of the way across and a fifth of the
                            // way vertically toward the next point; from (0,100) to (60,50) it is
                            // (20,90).
                            var point3 = new Point(point1.X + (point2.X - point1.X) / 3, point1.Y + (point2.Y - point1.Y) / 5);//二阶贝塞尔控制点
                          
                            geometryContext.QuadraticBezierTo(point3, point2);
                            // Each segment starts where the previous one ended.
                            point1 = point2;
                            // After the last point, the path returns to the left edge at the same
                            // height, and EndFigure(true) closes it back to the start, enclosing
                            // the area between the curve and the axis.
                            if (i == points.Count - 1)
                            {
                                //闭合到左下角
                                geometryContext.LineTo(new Point(0, point2.Y));
                                geometryContext.EndFigure(true);
                            }
                        }
                    }
                    context.DrawGeometry(Brush, _pen, stream);
                }
                
            }
            catch (Exception e)
            {
                Logger.Warning("LineChipLayerRender错误：" + e.GetMessageAndStackTrace(), true);
            }
        }
    }
}
