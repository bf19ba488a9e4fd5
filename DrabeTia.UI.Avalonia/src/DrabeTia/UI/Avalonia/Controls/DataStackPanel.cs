/*
 * A StackPanel that lays out only the children chosen by a per-index flag list and can switch
 * between a full form and a reduced form. EnabledList[i] marks child i as kept in the reduced
 * form. Setting IsMax to true shows every child, while setting it to false hides the children
 * whose flag is false. Measure and arrange walk the flags by index, so children past the list's
 * end are never measured or placed. GetMaxWidth and GetMinWidth report the total width of each
 * form without spacing.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using System;
using System.Collections.Generic;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class DataStackPanel : StackPanel
    {
        /// <summary>
        /// Index i of this list pairs with Children[i]. It must be set before IsMax is switched off
        /// or either width getter is called, because those loops read its Count without a null
        /// check.
        /// </summary>
        public static readonly StyledProperty<List<bool>> EnabledListProperty = AvaloniaProperty.Register<DataWrapPanelItem, List<bool>>(nameof(EnabledList));
        public List<bool> EnabledList
        { get => GetValue(EnabledListProperty); set => SetValue(EnabledListProperty, value); }

        bool isMax = true;
        public bool IsMax
        {
            get => isMax; set
            {
                // Comparing first makes a repeated assignment of the same value a no-op, so
                // visibility is left untouched.
                if (!IsMax.Equals(value))
                {
                    isMax = value;

                    var childrens = Children;

                    if (value)
                    {

                        foreach (var item in childrens)
                        {
                            item.IsVisible = true;
                        }
                    }
                    else
                    {
                        // Switching off only hides children inside the list's range whose flag is
                        // false. It never shows a child again, and children beyond
                        // EnabledList.Count keep their visibility.
                        for (int i = 0; i < EnabledList.Count; i++)
                        {

                            if (childrens != null && childrens.Count > i)
                            {
                                var item = childrens[i];

                                if (item != null && item.IsVisible && !EnabledList[i])
                                {
                                    item.IsVisible = false;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Total width of the full form: every child within the list's range counts, whether or not
        /// its flag is set, and Spacing is not added. Visible children are measured with unbounded
        /// space, so each adds its natural width.
        /// </summary>
        public double GetMaxWidth()
        {
            double maxWidth = 0;

            var childrens = Children;
            for (int i = 0; i < EnabledList.Count; i++)
            {

                if (childrens != null && childrens.Count > i)
                {
                    var item = childrens[i];

                    if (item != null)
                    {
                        if (item.IsVisible)
                        {
                            item.Measure(new Size(double.MaxValue, double.MaxValue));
                            maxWidth += item.DesiredSize.Width;
                        }
                        else
                        {
                            if(!double.IsNaN(item.Bounds.Width))
                            {
                                maxWidth += item.Bounds.Width;//子项隐藏时，仍计入它隐藏前占用的宽度
                            }
                        }
                    }
                }
            }

            return maxWidth;
        }

        /// <summary>
        /// Total width of the reduced form: only children that are both visible and flagged count,
        /// each measured with unbounded space, again without Spacing. For flags [true,false,true]
        /// and visible widths 30, 50 and 20 this returns 50, while GetMaxWidth returns 100.
        /// </summary>
        public double GetMinWidth()
        {
            double minWidth = 0;

            var childrens = Children;
            for (int i = 0; i < EnabledList.Count; i++)
            {

                if (childrens != null && childrens.Count > i)
                {
                    var item = childrens[i];

                    if (item != null && item.IsVisible)
                    {
                        if (EnabledList[i])
                        {
                            item.Measure(new Size(double.MaxValue, double.MaxValue));
                            minWidth += item.DesiredSize.Width;
                        }
                    }
                }
            }

            return minWidth;
        }


        /// <summary>
        /// Sums the kept children along the orientation and takes the largest size across it. A
        /// child is kept when IsMax is true or its flag is set. A null EnabledList gives a (0,0)
        /// size.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            Size result = default;
            var childrens = Children;
            Size targetSize = availableSize;
            bool flag = base.Orientation == Orientation.Horizontal;
            double spacing = Spacing;
            bool flag2 = false;
            if (flag)
            {
                targetSize = targetSize.WithWidth(double.PositiveInfinity);
            }
            else
            {
                targetSize = targetSize.WithHeight(double.PositiveInfinity);
            }
            for (int i = 0; EnabledList != null && i < EnabledList.Count; i++)
            {
                if (IsMax || EnabledList[i])
                {
                    if (childrens != null && childrens.Count > i)
                    {
                        var item = childrens[i];

                        if (item != null)
                        {
                            bool isVisible = item.IsVisible;
                            if (isVisible && !flag2)
                            {
                                flag2 = true;
                            }
                            item.Measure(targetSize);
                            Size desiredSize = item.DesiredSize;
                            if (flag)
                            {
                                // Spacing is added before each visible child and one Spacing is
                                // removed at the end, which leaves gaps only between items.
                                // Horizontal spacing 4 with visible widths 10, 20 and 30 gives
                                // 4+10+4+20+4+30−4 = 68. Hidden children add their desired size
                                // but no spacing.
                                result = result.WithWidth(result.Width + (isVisible ? spacing : 0.0) + desiredSize.Width);
                                result = result.WithHeight(Math.Max(result.Height, desiredSize.Height));
                            }
                            else
                            {
                                result = result.WithWidth(Math.Max(result.Width, desiredSize.Width));
                                result = result.WithHeight(result.Height + (isVisible ? spacing : 0.0) + desiredSize.Height);
                            }
                        }
                    }
                }
            }
            // The single Spacing is removed only when flag2 recorded a visible child, so an
            // all-hidden panel never gets a negative size.
            if (flag)
            {
                result = result.WithWidth(result.Width - (flag2 ? spacing : 0.0));
            }
            else
            {
                result = result.WithHeight(result.Height - (flag2 ? spacing : 0.0));
            }

            return result;
        }

        /// <summary>
        /// Places the kept, visible children one after another, each at its desired length along
        /// the axis and at least the final size across it. The full finalSize is returned
        /// regardless of what was placed.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            var childrens = Children;
            bool flag = base.Orientation == Orientation.Horizontal;
            Rect rect = new Rect(finalSize);
            double num = 0.0;
            double spacing = Spacing;
            double num2 = 0.0;
            for (int i = 0; EnabledList != null && i < EnabledList.Count; i++)
            {
                if (IsMax || EnabledList[i])
                {
                    if (childrens != null && childrens.Count > i)
                    {
                        var item = childrens[i];
                        if (item != null && item.IsVisible)
                        {
                            if (flag)
                            {
                                // num holds the previous child's length plus spacing, so each
                                // child starts where the last one ended plus the gap. With spacing
                                // 4 and widths 10 and 20, the first child sits at X 0 and the
                                // second at X 14.
                                rect = rect.WithX(rect.X + num);
                                num = item.DesiredSize.Width;
                                rect = rect.WithWidth(num);
                                rect = rect.WithHeight(Math.Max(finalSize.Height, item.DesiredSize.Height));
                                num += spacing;
                            }
                            else
                            {
                                rect = rect.WithY(rect.Y + num);
                                num = item.DesiredSize.Height;
                                rect = rect.WithHeight(num);
                                rect = rect.WithWidth(Math.Max(finalSize.Width, item.DesiredSize.Width));
                                num += spacing;
                            }
                            ArrangeChild(item, rect);
                            num2 += num;
                        }
                    }
                }
            }
            return finalSize;
        }

        private void ArrangeChild(Control child, Rect rect)
        {
            child.Arrange(rect);
        }
    }
}
