/*
 * A WrapPanel that shows a single line of children. It first decides, from the available width,
 * which DataWrapPanelItem children appear and in which form. Measuring calls UpdateSize, which
 * sets IsVisible and IsMax on those items from their GetMinWidth and GetMaxWidth, then measures
 * children in order until one no longer fits. Arranging repeats that fit test on desired sizes,
 * places the children before the first overflowing one in a single row or column, and gives every
 * later child an empty rectangle. UVSize maps width and height onto the stacking axis (U) and the
 * cross axis (V) for either orientation.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class DataWrapPanel : WrapPanel
    {
        struct UVSize
        {
            private readonly Orientation _orientation;

            internal double U;

            internal double V;

            internal double Width
            {
                get
                {
                    if (_orientation == Orientation.Horizontal)
                    {
                        return U;
                    }

                    return V;
                }

                set
                {
                    if (_orientation == Orientation.Horizontal)
                    {
                        U = value;
                    }
                    else
                    {
                        V = value;
                    }
                }
            }

            internal double Height
            {
                get
                {
                    if (_orientation != 0)
                    {
                        return U;
                    }

                    return V;
                }

                set
                {
                    if (_orientation == Orientation.Horizontal)
                    {
                        V = value;
                    }
                    else
                    {
                        U = value;
                    }
                }
            }

            internal UVSize(Orientation orientation, double width, double height)
            {
                U = (V = 0.0);
                _orientation = orientation;
                Width = width;
                Height = height;
            }

            internal UVSize(Orientation orientation)
            {
                U = (V = 0.0);
                _orientation = orientation;
            }
        }

        internal class ItemInfo
        {
            public int ItemCount { get; set; }

            public double Width { get; set; }
        }

        /// <summary>
        /// Only one line is measured: the loop stops at the first child whose length would push the
        /// line past the constraint. The result is that line's length and its tallest cross size.
        /// An unbounded constraint lets every child count. ItemWidth and ItemHeight, when not NaN,
        /// replace the desired sizes.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            // UpdateSize runs before any child is measured, so the visibility and IsMax it sets on
            // items already apply to this pass.
            UpdateSize(constraint.Width);
            double itemWidth = ItemWidth;
            double itemHeight = ItemHeight;
            Orientation orientation = base.Orientation;
            Controls children = base.Children;
            UVSize uVSize = new UVSize(orientation);
            UVSize uVSize2 = new UVSize(orientation);
            UVSize uVSize3 = new UVSize(orientation, constraint.Width, constraint.Height);
            bool flag = !double.IsNaN(itemWidth);
            bool flag2 = !double.IsNaN(itemHeight);
            Size availableSize = new Size(flag ? itemWidth : constraint.Width, flag2 ? itemHeight : constraint.Height);
            double width = 0;
            for (int i = 0; i < children.Count; i++)
            {
                IControl control = children[i];
                if (control != null)
                {
                    control.Measure(availableSize);
                    UVSize uVSize4 = new UVSize(orientation, flag ? itemWidth : control.DesiredSize.Width, flag2 ? itemHeight : control.DesiredSize.Height);

                    // width holds the current child's length. MathUtilities.GreaterThan ignores
                    // tiny floating-point differences, so a child that exactly fills the rest of
                    // the line still fits.
                    if (MathUtilities.GreaterThan(uVSize.U + (width = uVSize4.U), uVSize3.U))
                    { break; }

                    uVSize.U += width;
                    uVSize.V = Math.Max(uVSize4.V, uVSize.V);
                }
            }
            uVSize2.U = Math.Max(uVSize.U, uVSize2.U);
            uVSize2.V += uVSize.V;
            return new Size(uVSize2.Width, uVSize2.Height);
        }

        /// <summary>
        /// Runs the fit test from measuring again, this time against the final size. start and v
        /// stay 0, so everything is placed on one line at the origin.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            double itemWidth = base.ItemWidth;
            double itemHeight = base.ItemHeight;
            Orientation orientation = base.Orientation;
            Controls children = base.Children;
            int start = 0;
            double v = 0.0;
            double itemU = (orientation != 0) ? itemHeight : itemWidth;
            UVSize uVSize = new UVSize(orientation);
            UVSize uVSize2 = new UVSize(orientation, finalSize.Width, finalSize.Height);
            bool flag = !double.IsNaN(itemWidth);
            bool flag2 = !double.IsNaN(itemHeight);
            bool useItemU = (orientation == Orientation.Horizontal) ? flag : flag2;
            for (int i = 0; i < children.Count; i++)
            {
                IControl control = children[i];
                if (control != null)
                {
                    UVSize uVSize3 = new UVSize(orientation, flag ? itemWidth : control.DesiredSize.Width, flag2 ? itemHeight : control.DesiredSize.Height);
                    if (MathUtilities.GreaterThan(uVSize.U + uVSize3.U, uVSize2.U))
                    {
                        // The first overflowing child ends layout: the children before it are
                        // placed, and ArrangeLine collapses it and every later child.
                        ArrangeLine(v, uVSize.V, start, i, useItemU, itemU);
                        return finalSize;
                    }

                    uVSize.U += uVSize3.U;
                    uVSize.V = Math.Max(uVSize3.V, uVSize.V);
                }
            }
            if (start < children.Count)
            {
                ArrangeLine(v, uVSize.V, start, children.Count, useItemU, itemU);
            }
            return finalSize;
        }

        /// <summary>
        /// Lays out children from start to end−1 side by side from offset 0 along the axis. Each
        /// takes itemU when a fixed item size is set for that axis and its desired length
        /// otherwise, and all share the line's cross size lineV.
        /// </summary>
        private void ArrangeLine(double v, double lineV, int start, int end, bool useItemU, double itemU)
        {
            Orientation orientation = base.Orientation;
            Controls children = base.Children;
            double num = 0.0;
            bool flag = orientation == Orientation.Horizontal;
            for (int i = start; i < end; i++)
            {
                IControl control = children[i];
                if (control != null)
                {
                    UVSize uVSize = new UVSize(orientation, control.DesiredSize.Width, control.DesiredSize.Height);
                    double num2 = useItemU ? itemU : uVSize.U;
                    control.Arrange(new Rect(flag ? num : v, flag ? v : num, flag ? num2 : lineV, flag ? lineV : num2));
                    num += num2;
                }
            }
            // Children after the line get a zero-size rectangle at the origin, so they take no
            // space while keeping their own IsVisible value.
            for (int j = end; j < base.Children.Count; j++)
            {
                base.Children[j].Arrange(new Rect(0.0, 0.0, 0.0, 0.0));
            }
        }

        /// <summary>
        /// Chooses which DataWrapPanelItem children to show and which of them get the full form
        /// within width. The first pass shows a leading run of items whose minimum widths fit. The
        /// second pass spends what is left, in order, on widening each shown item to its maximum.
        /// IsMax is true only while the running remainder stays non-negative.
        /// </summary>
        private void UpdateSize(double width)
        {
            double minWidth = 0;
            double maxWidth = 0;

            var items = Children.OfType<DataWrapPanelItem>().ToList();

            List<double> surems = new List<double>();
            List<double> commonMins = new List<double>();

            double remaining = width;
            int enabledCount = 0;
            foreach (var item in items)
            {
                var gmax = item.GetMaxWidth();
                surems.Add(gmax);
                minWidth += gmax;

                var gmin = item.GetMinWidth();
                commonMins.Add(gmin);
                maxWidth += gmin;

                // enabledCount equals this item's index only while no earlier item has been
                // skipped. So the first item that doesn't fit ends the run, even when later items
                // would fit.
                if (enabledCount == commonMins.Count - 1 && remaining - gmin >= 0)
                {
                    remaining -= gmin;
                    enabledCount++;
                }
            }

            for (int i = 0; i < items.Count; i++)
            {
                if (i < enabledCount)
                {
                    items[i].IsVisible = true;

                    // Example with width 100, minimums 30, 40 and 50, and maximums 45, 60 and 70:
                    // the first pass shows two items and leaves 30. Item 0 then leaves 15 and gets
                    // IsMax true, item 1 leaves −5 and gets false, and item 2 is hidden.
                    remaining -= surems[i] - commonMins[i];

                    if (remaining >= 0)
                    {
                        items[i].IsMax = true;
                    }
                    else
                    {
                        items[i].IsMax = false;
                    }
                }
                else
                {
                    items[i].IsVisible = false;
                }
            }
        }
    }
}
