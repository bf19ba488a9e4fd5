/*
 * Lays out children in one line along the orientation and drops every child from the first one
 * that would overflow. Before each measure pass, UpdateSize decides which DataWrapPanelItem
 * children are visible and which of them use their full width rather than their compact width.
 * MeasureOverride and ArrangeOverride repeat the same fit test against the available size.
 * ArrangeLine then places the children that fit and collapses the rest to an empty rectangle.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrabeTia.Widgets
{
    public class DataWrapPanel : WrapPanel
    {
        protected override Size MeasureOverride(Size constraint)
        {
            // Runs before any child is measured because it sets IsVisible and IsMax on the items,
            // and the desired sizes read below depend on those values.
            this.UpdateSize(constraint.Width);
            double itemWidth = ItemWidth;
            double itemHeight = ItemHeight;

            var orientation = Orientation;
            var children = Children;
            var curLineSize = new UVSize(orientation);
            var panelSize = new UVSize(orientation);
            var uvConstraint = new UVSize(orientation, constraint.Width, constraint.Height);
            // A NaN ItemWidth or ItemHeight means no fixed slot size, so each child is measured
            // against the panel's own constraint instead.
            var widthMeasureConstraint = double.IsNaN(itemWidth) ? constraint.Width : itemWidth;
            var heightMeasureConstraint = double.IsNaN(itemHeight) ? constraint.Height : itemHeight;
            var itemMeasureSize = new Size(widthMeasureConstraint, heightMeasureConstraint);

            for (int i = 0, count = children.Count; i < count; i++)
            {
                var child = children[i];

                if (child != null)
                {
                    child.Measure(itemMeasureSize);

                    var sz = new UVSize(orientation,
                        double.IsNaN(itemWidth) ? child.DesiredSize.Width : itemWidth,
                        double.IsNaN(itemHeight) ? child.DesiredSize.Height : itemHeight);

                    // The row stops at the first child that overflows. For example, with a width
                    // of 300 and children of 120, 100 and 90, the sums are 120, then 220, then 310
                    // > 300, so the loop breaks and the row is 220 wide. MathUtilities.GreaterThan
                    // allows for tiny floating-point differences.
                    if (!MathUtilities.GreaterThan(curLineSize.U + sz.U, uvConstraint.U)) //same row
                    {
                        curLineSize.U += sz.U;
                        curLineSize.V = Math.Max(sz.V, curLineSize.V);
                    }
                    else
                    {
                        // Children after the overflowing one are never measured in this pass, and
                        // only a single line is ever sized.
                        break;
                    }
                }
            }
            // panelSize starts at zero, so the size returned is just that one line: its length
            // along U and its thickest child along V.
            panelSize.U = Math.Max(curLineSize.U, panelSize.U);
            panelSize.V += curLineSize.V;

            return new Size(panelSize.Width, panelSize.Height);
        }

        /// <summary>
        /// Uses the final size rather than the measure constraint, so a child that fitted during
        /// measuring may still be cut off here if the final size is smaller.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            double itemWidth = ItemWidth;
            double itemHeight = ItemHeight;

            var orientation = Orientation;
            var children = Children;
            int firstInLine = 0;
            double accumulatedV = 0;
            double itemU = orientation == Orientation.Horizontal ? itemWidth : itemHeight;
            var curLineSize = new UVSize(orientation);
            var uvFinalSize = new UVSize(orientation, finalSize.Width, finalSize.Height);
            bool itemWidthSet = !double.IsNaN(itemWidth);
            bool itemHeightSet = !double.IsNaN(itemHeight);

            // A fixed slot length applies only along the orientation. Across it, each child is
            // stretched to the line's thickness.
            bool useItemU = orientation == Orientation.Horizontal ? itemWidthSet : itemHeightSet;

            for (int i = 0; i < children.Count; i++)
            {
                var child = children[i];

                if (child != null)
                {
                    var childSize = new UVSize(orientation, itemWidthSet ? itemWidth : child.DesiredSize.Width,
                            itemHeightSet ? itemHeight : child.DesiredSize.Height);

                    if (!MathUtilities.GreaterThan(curLineSize.U + childSize.U, uvFinalSize.U)) //fits, just keep adding
                    {
                        curLineSize.U += childSize.U;
                        curLineSize.V = Math.Max(childSize.V, curLineSize.V);
                    }
                    else //item doesn't fit, arrange the line
                    {
                        // Arranges children 0 to i-1 at offset zero across the line, collapses
                        // everything from i onward, and returns at once. firstInLine stays 0, so
                        // only the first line is ever placed.
                        ArrangeLine(accumulatedV, curLineSize.V, firstInLine, i, useItemU, itemU);
                        return finalSize;
                    }
                }
            }

            // Reached only when every child fits, in which case the whole set is arranged as one
            // line.
            if (firstInLine < children.Count)
                ArrangeLine(accumulatedV, curLineSize.V, firstInLine, children.Count, useItemU, itemU);

            return finalSize;
        }

        /// <summary>
        /// Maps a width and height onto orientation-relative axes. U runs along the layout
        /// direction and V across it, so for Horizontal U is the width, and for Vertical U is the
        /// height.
        /// </summary>
        private struct UVSize
        {
            internal UVSize(Orientation orientation, double width, double height)
            {
                U = V = 0d;
                _orientation = orientation;
                Width = width;
                Height = height;
            }

            internal UVSize(Orientation orientation)
            {
                U = V = 0d;
                _orientation = orientation;
            }

            internal Double U;
            internal Double V;
            private Orientation _orientation;

            internal Double Width
            {
                get { return (_orientation == Orientation.Horizontal ? U : V); }
                set { if (_orientation == Orientation.Horizontal) U = value; else V = value; }
            }
            internal Double Height
            {
                get { return (_orientation == Orientation.Horizontal ? V : U); }
                set { if (_orientation == Orientation.Horizontal) V = value; else U = value; }
            }
        }


        /// <summary>
        /// Places children start to end-1 one after another. Each sits at the running offset u, is
        /// lineV thick, and advances u by the fixed slot length or by its own desired length.
        /// </summary>
        private void ArrangeLine(double v, double lineV, int start, int end, bool useItemU, double itemU)
        {
            Orientation orientation = Orientation;
            var children = Children;
            double u = 0;
            bool isHorizontal = (orientation == Orientation.Horizontal);

            for (int i = start; i < end; i++)
            {
                var child = children[i];

                if (child != null)
                {
                    var childSize = new UVSize(orientation, child.DesiredSize.Width, child.DesiredSize.Height);
                    double layoutItemU = useItemU ? itemU : childSize.U;
                    child.Arrange(new Rect(isHorizontal ? u : v, isHorizontal ? v : u,
                        isHorizontal ? layoutItemU : lineV, isHorizontal ? lineV : layoutItemU));
                    u += layoutItemU;
                }
            }

            // Children past the line get an empty rectangle at the origin, so they take up no
            // area.
            for (int i = end; i < Children.Count; i++)
            {
                Children[i].Arrange(new Rect(0, 0, 0, 0));
            }
        }

        /// <summary>
        /// Two passes over the DataWrapPanelItem children only; any other children keep their
        /// visibility. The first pass subtracts each minimum width that still fits and counts how
        /// many fit. The second pass shows the first visibleItemCount items and grants each one its
        /// full width while enough space remains for its extra.
        /// </summary>
        private void UpdateSize(double width)
        {
            double minWidth = 0;
            double maxWidth = 0;

            var itemList = this.Children.OfType<DataWrapPanelItem>().ToList();
            var maxWidthList = new List<double>();
            var minWidthList = new List<double>();

            var remainWidth = width;
            int visibleItemCount = 0;

            foreach (var v in itemList)
            {
                var itemMax = v.GetMaxWidth();
                maxWidthList.Add(itemMax);
                maxWidth += itemMax;
                var itemMin = v.GetMinWidth();
                minWidthList.Add(itemMin);
                minWidth += itemMin;

                // Counting stops at the first item that does not fit, so no later item is
                // counted.
                if (remainWidth - itemMin >= 0)
                {
                    remainWidth -= itemMin;
                    visibleItemCount++;
                }
                else
                {
                    break;
                }
            }


            for (int i = 0; i < itemList.Count; i++)
            {
                if (i < visibleItemCount)
                {
                    itemList[i].IsVisible = true;
                    // Example: with a width of 250 and minimums of 100, 100 and 80, two items fit
                    // and 50 is left. If the extras are 30 and then 40, the remainder becomes 20
                    // (IsMax true) and then -20 (IsMax false).
                    remainWidth -= maxWidthList[i] - minWidthList[i];
                    if (remainWidth >= 0)
                    {
                        itemList[i].IsMax = true;
                    }
                    else
                    {
                        // Once the remainder goes negative it stays negative unless an item's
                        // maximum is below its minimum, so every later visible item stays compact.
                        itemList[i].IsMax = false;
                    }
                }
                else
                {
                    itemList[i].IsVisible = false;
                }
            }

        }

        internal class ItemInfo
        {
            public int ItemCount { get; set; }
            public double Width { get; set; }
        }
    }
}
