/*
 * Lays out its children by index against a list of flags: in max mode every listed child is
 * measured and arranged, in min mode only children whose flag is true. Setting IsMax to false
 * hides visible children whose flag is false, and setting it to true shows every child.
 * GetMaxWidth and GetMinWidth give the widths for the two modes. Layout only visits the first
 * EnabledList.Count children, and with no list the panel measures to zero and arranges nothing.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using System;
using System.Collections.Generic;

namespace DrabeTia.Widgets
{
    /// <summary>
    /// 带数据List DataTemplate绑定 数据源绑定并优化排版Panel
    /// </summary>
    public class DataStackPanel : StackPanel
    {
        /// <summary>
        /// Plain field rather than a styled property, starting true so every child counts until the
        /// mode is switched.
        /// </summary>
        private bool isMax = true;

        /// <summary>
        /// 根据EnabledList控制Children是否可见
        /// </summary>
        public List<bool> EnabledList
        {
            get => GetValue(EnabledListProperty);
            set => SetValue(EnabledListProperty, value);
        }

        /// <summary>
        /// 是否最大控件列表
        /// </summary>
        public bool IsMax
        {
            get => isMax;
            // Acts only on a real change, so setting the same value again does not reapply
            // visibility.
            set
            {
                if (!IsMax.Equals(value))
                {
                    isMax = value;
                    if (value)//最大控件列表
                    {
                        // Showing everything also reveals children hidden for any other reason,
                        // not just those hidden by min mode.
                        foreach (var child in Children)
                        {
                            child.IsVisible = true;
                        }
                    }
                    else//最小控件列表
                    {
                        // The null check sits in the loop condition, so a null list hides nothing.
                        for (int i = 0; EnabledList != null && i < EnabledList.Count; i++)
                        {
                            if (Children == null || Children.Count <= i) continue;
                            var child = Children[i];
                            // Min mode only ever hides; a child already invisible is left as it
                            // is.
                            if (child != null && child.IsVisible && !EnabledList[i])
                            {
                                child.IsVisible = false;
                            }
                        }
                    }
                }
            }
        }

        public static readonly StyledProperty<List<bool>> EnabledListProperty = AvaloniaProperty.Register<DataStackPanel, List<bool>>(nameof(EnabledList));

        /// <summary>
        /// 获取当前横向控件列表最大宽度
        /// </summary>
        /// <returns></returns>
        public double GetMaxWidth()
        {
            // Visible children add their DesiredSize from the last measure and hidden ones their
            // last Bounds width, so the sum approximates the row with all children shown. Example:
            // visible desired 40 plus hidden bounds 30 gives 70. Spacing is not included.
            double width = 0;
            if (EnabledList != null)
            {
                for (int i = 0; i < EnabledList.Count; i++)
                {
                    if (Children == null || Children.Count <= i) continue;
                    var child = Children[i];
                    if (child != null)
                    {
                        if (child.IsVisible)
                        {
                            width += child.DesiredSize.Width;
                        }
                        else if (!double.IsNaN(child.Bounds.Width))
                        {
                            width += child.Bounds.Width;
                        }
                    }
                }
            }
            return width;
        }

        /// <summary>
        /// 获取当前横向控件列表最小宽度
        /// </summary>
        /// <returns></returns>
        public double GetMinWidth()
        {
            // Measures each visible, flagged child with unbounded space and sums the desired
            // widths; unflagged or invisible children add nothing. Example: flags [true, false,
            // true], widths 40, 30, 20 gives 60, without spacing. The Measure call replaces the
            // child's DesiredSize as a side effect.
            double width = 0;
            if (EnabledList != null)
            {
                for (int i = 0; i < EnabledList.Count; i++)
                {
                    if (Children == null || Children.Count <= i) continue;
                    var child = Children[i];
                    if (child != null && child.IsVisible && EnabledList[i])
                    {
                        child.Measure(new Size(double.MaxValue, double.MaxValue));
                        width += child.DesiredSize.Width;
                    }
                }
            }
            return width;
        }

        /// <summary>
        /// 重写新控件计算模式
        /// </summary>
        /// <param name="availableSize"></param>
        /// <returns></returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Stays zero when EnabledList is null, so the panel then takes no space.
            Size result = new Size();
            if (EnabledList != null)
            {
                //availableSize无限,若模式为垂直摆放,则高度无限,宽度为整个控件的宽度

                var children = Children;
                Size childConstraint = availableSize;//控件大小,非控件内容大小
                //定义一个变量,来记录摆放方式,true代表横向摆放,false代表竖向摆放
                bool isHorizontal = (Orientation == Orientation.Horizontal);
                double spacing = Spacing;//空间,从XAML中获得
                bool hasVisibleItemBeenMeasured = false;//记录是否摆放到第一个子控件
                if (isHorizontal)
                {
                    // Unbounded along the stacking axis so each child reports its natural length
                    // there.
                    childConstraint = childConstraint.WithWidth(double.PositiveInfinity);//模式为Auto的时候,以Infinity,参数最大值,意味着此处为Auto模式

                }
                else
                {
                    childConstraint = childConstraint.WithHeight(double.PositiveInfinity);//模式为Auto的时候,以Infinity,参数最大值,意味着此处为Auto模式
                }

                for (int i = 0; i < EnabledList.Count; i++)
                {
                    // In min mode an unflagged child is skipped entirely, adding neither size nor
                    // spacing.
                    if (!(IsMax || EnabledList[i]) || Children == null || Children.Count <= i) continue;
                    var child = Children[i];
                    if (child == null) continue;
                    var childIsVisible = child.IsVisible;
                    if (childIsVisible && !hasVisibleItemBeenMeasured)
                    {
                        hasVisibleItemBeenMeasured = true;
                    }
                    child.Measure(childConstraint);
                    var childDesiredSize = child.DesiredSize;
                    if (isHorizontal)
                    {
                        //计算ActualWidth的宽度 = 子控件相加的宽度(h1+s+h2+s+h3)
                        result = result.WithWidth(result.Width + (childIsVisible ? spacing : 0) + childDesiredSize.Width);
                        // Each visible child adds one spacing before its size, and one is taken
                        // back after the loop. Example: widths 40, 30, 20 with spacing 5 gives
                        // 45+35+25 = 105, minus 5 = 100.
                        result = result.WithHeight(Math.Max(result.Height, childDesiredSize.Height));
                    }
                    else
                    {
                        //计算ActualHeight的高度 = 子控件相加的高度(v1+s+v2+s+v3)
                        result = result.WithWidth(Math.Max(result.Width, childDesiredSize.Width));
                        result = result.WithHeight(result.Height + (childIsVisible ? spacing : 0) + childDesiredSize.Height);
                    }
                }

                if (isHorizontal)
                {
                    // The trailing spacing is only removed when a visible child was counted, so an
                    // all-hidden panel does not go negative.
                    result = result.WithWidth(result.Width - (hasVisibleItemBeenMeasured ? spacing : 0));
                }
                else
                {
                    result = result.WithHeight(result.Height - (hasVisibleItemBeenMeasured ? spacing : 0));
                }
            }
            return result;
        }

        /// <summary>
        /// 重写新控件挪位过程
        /// </summary>
        /// <param name="finalSize"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (EnabledList != null)
            {
                var children = this.Children;
                bool isHorizontal = (this.Orientation == Orientation.Horizontal);
                // Starts at the origin; each step shifts the rect by the previous child's length
                // plus spacing held in offset.
                Rect arrangeRect = new Rect(finalSize);
                double offset = 0d;
                double spacing = Spacing;
                double totalArrangedSize = 0d;
                for (int i = 0; i < EnabledList.Count; i++)
                {
                    if (!(IsMax || EnabledList[i]) || Children == null || Children.Count <= i) continue;
                    var child = Children[i];
                    // Hidden children get no slot and no spacing, matching the measure pass.
                    if (child == null || !child.IsVisible) continue;
                    //测试排列方式
                    if (isHorizontal)
                    {
                        // Example with widths 40 and 30, spacing 5: first child at x=0 width 40,
                        // offset becomes 45, second at x=45 width 30.
                        arrangeRect = arrangeRect.WithX(arrangeRect.X + offset);
                        offset = child.DesiredSize.Width;
                        arrangeRect = arrangeRect.WithWidth(offset);
                        // The cross-axis size is at least the panel's own, so short children
                        // stretch to its full height.
                        arrangeRect = arrangeRect.WithHeight(Math.Max(finalSize.Height, child.DesiredSize.Height));
                        offset += spacing;
                    }
                    else
                    {
                        arrangeRect = arrangeRect.WithY(arrangeRect.Y + offset);
                        offset = child.DesiredSize.Height;
                        arrangeRect = arrangeRect.WithHeight(offset);
                        arrangeRect = arrangeRect.WithWidth(Math.Max(finalSize.Width, child.DesiredSize.Width));
                        offset += spacing;
                    }

                    ArrangeChild(child, arrangeRect);
                    totalArrangedSize += offset;
                }
            }
            // Returns the size given, whatever the children used.
            return finalSize;
        }

        /// <summary>
        /// 排列子控件
        /// </summary>
        /// <param name="child"></param>
        /// <param name="rect"></param>
        private void ArrangeChild(Control child, Rect rect)
        {
            child.Arrange(rect);
        }
    }
}
