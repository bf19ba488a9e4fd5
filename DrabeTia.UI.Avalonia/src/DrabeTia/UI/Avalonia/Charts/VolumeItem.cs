/*
 * Holds one volume bar: its position, time, previous close, open and close prices, and the bottom
 * and top of its volume bar. FindIndex runs an interpolation search over items sorted by X, which
 * the volume series uses to find the first visible bar and the bar nearest the pointer. IsValid
 * decides whether a bar can be drawn.
 */
using OxyPlot;
using System;
using System.Collections.Generic;

namespace DrabeTia.UI.Avalonia.Charts
{
    class VolumeItem : ICodeGenerating
    {
        /// <summary>
        /// Gets or sets PreClose.
        /// </summary>
        public double PreClose { get; set; } = double.NaN;

        /// <summary>
        /// Gets or sets Open.
        /// </summary>
        public double Open { get; set; } = double.NaN;

        /// <summary>
        /// Gets or sets Close.
        /// </summary>
        public double Close { get; set; } = double.NaN;

        /// <summary>
        /// Gets or sets 成交量开始值.
        /// </summary>
        /// <value>The begin value.</value>
        public double BeginValue { get; set; } = double.NaN;
        /// <summary>
        /// Gets or sets 成交量结束值.
        /// </summary>
        /// <value>The end value.</value>
        public double EndValue { get; set; } = double.NaN;
        /// <summary>
        /// 成交金额
        /// </summary>
        public double Amount { get; set; } = double.NaN;

        /// <summary>
        /// Initializes a new instance of the <see cref="VolumeItem" /> class.
        /// </summary>
        public VolumeItem()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VolumeItem" /> class.
        /// </summary>
        /// <param name="x">The X value.</param>
        /// <param name="dt">The DateTime value.</param>
        /// <param name="preClose">The PreClose value.</param>
        /// <param name="close">The Close value.</param>
        /// <param name="open">The Open value.</param>
        /// <param name="beginValue">The BeginValue value.</param>
        /// <param name="endValue">The EndValue value.</param>
        public VolumeItem(double x, DateTime dt, double preClose, double close,
            double open, double beginValue = 0, double endValue = 0)
        {
            // Unlike the NaN property defaults, BeginValue and EndValue default to 0 here, so an
            // item built this way passes the volume checks in IsValid.
            this.X = x;
            this.DateTime = dt;
            this.PreClose = preClose;
            this.Close = close;
            this.Open = open;
            this.BeginValue = beginValue;
            this.EndValue = endValue;
        }

        /// <summary>
        /// Gets or sets the X value.
        /// </summary>
        /// <value>
        /// The X value.
        /// </value>
        public double X { get; set; }

        /// <summary>
        /// Gets or sets the DateTime value.
        /// </summary>
        /// <value>
        /// The DateTime value.
        /// </value>
        public DateTime DateTime { get; set; }

        /// <summary>
        /// Finds the nearest index in the specified items to the target x value.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <param name="targetX">The window start value.</param>
        /// <param name="guessIdx">The initial index.</param>
        /// <returns>
        /// The index.
        /// </returns>
        public static int FindIndex(List<VolumeItem> items, double targetX, int guessIdx)
        {
            // Binary serch. Assumes that the elements are in increasing order.
            int i = 0, j = 0, k = items.Count - 1;

            // Interpolation search over [j, k]; i holds the last index found with X below the
            // target and is returned when the range closes. Example with X 0 to 9, target 3.5,
            // guess 0: X 0 is below, so j becomes 1, and the next guess is 1 + (int)(2.5 × 9/8) =
            // 3; X 3 is below, so i becomes 3, and the next guess is 4 + (int)(-0.5 × 1.2) = 4; X
            // 4 is above, so k becomes 3, which is below j, and 3 is returned.
            while (j <= k)
            {
                // A guess left of the range returns the best lower index found so far.
                if (guessIdx < j)
                {
                    return i;
                }

                // A guess right of the range returns its upper end, which also clamps targets
                // beyond the last item.
                if (guessIdx > k)
                {
                    return k;
                }

                double xc = items[guessIdx].X;
                if (xc.Equals(targetX))
                {
                    return guessIdx;
                }

                if (xc > targetX)
                {
                    // The guess is above the target, so the range shrinks from the right; a guess
                    // at 0 above the target returns 0.
                    k = guessIdx - 1;
                    if (k < j)
                    {
                        return i;
                    }

                    if (k == j)
                    {
                        return k;
                    }
                }
                else
                {
                    // The guess is below the target, so it becomes the best lower index and the
                    // range moves right of it.
                    j = guessIdx + 1;
                    i = guessIdx;
                }

                if (j >= k)
                {
                    return i;
                }

                double ak = items[k].X;
                double aj = items[j].X;
                // f is the number of items per unit of X across the remaining range, used to place
                // the next guess in proportion to where targetX falls between X[j] and X[k].
                double f = (k - j + 1) / (ak - aj);

                guessIdx = j + (int)((targetX - aj) * f);
            }

            return i;
        }


        /// <summary>
        /// Open is not checked, because Render falls back to PreClose colouring when Open is NaN.
        /// </summary>
        public bool IsValid()
        {
            return !double.IsNaN(this.X) && !double.IsNaN(this.Close) && !double.IsNaN(this.PreClose)
                && !double.IsNaN(this.BeginValue) && !double.IsNaN(this.EndValue);
        }

        /// <summary>
        /// Gets the code to generate this point.
        /// </summary>
        /// <returns>A string which generates this point.</returns>
        public string ToCode()
        {
            // Builds the code string from the constructor arguments; Amount is not part of it.
            return CodeGenerator.FormatConstructor(
                this.GetType(), "{0},new DateTime(" + this.DateTime.Ticks + "),{1},{2},{3},{4},{5}",
                this.X, this.PreClose, this.Close, this.Open, this.BeginValue, this.EndValue);
        }
    }
}
