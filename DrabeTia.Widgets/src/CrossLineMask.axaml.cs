/*
 * Draws a mouse-following crosshair over a chart. Avalonia direct properties receive the pointer
 * coordinates, label texts, visibility flags and quote-field rows from bindings, and each setter
 * callback pushes derived points, offsets and strings into a private ReactiveUI data context that
 * the XAML binds to. When the control is attached to the visual tree, it registers with a shared
 * chart event controller for BoundsChanged of its enclosing IChartRoot, and it removes that
 * registration on detach using the same key. A bounds change recomputes the line ends and the
 * right-hand float window slot. The next VerticalLineX after that turns the lines and float window
 * back on and repositions the window.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using DrabeTia.Util;
using DrabeTia.Resources;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.ChartEventManager;
using Privotec.Core;
using Privotec.Util;
using System.Linq;
using System.Text;
using Avalonia.Input;

namespace DrabeTia.Widgets
{
    /// <summary>
    /// 交叉显示线和浮动气泡，叠加在K线或分时图上，显示十字星PointerFovered时的鼠标位置
    /// Bounds大小由K线的 RenderTransform 赋值 2023-7-10 控制的主框架 BPrivotecControl大小改变时，Chart会通知所有的副框架HevoControl，Chart将Bounds改变广播给它的所有副框架HevoControl使用
    /// 副框架 PrivotecControl统一由Chart的PositionChanged 广播改变自己的 Bounds，例如 Chart 的右边会预留出子框架YScaleMask和优势价的宽度
    /// </summary>
    public class CrossLineMask : PrivotecControl
    {
        /// <summary>
        /// The x the float window takes in its right slot, set only on a bounds change as width
        /// minus 216; it stays 0 until the first resize, so RefreshFloatWindow does nothing until
        /// then. Example: a width of 800 gives 584.
        /// </summary>
        private double _floatWindowRightMax;

        /// <summary>
        /// Hash code of the enclosing IChartRoot, captured on attach; it keys both the registration
        /// and the removal of the BoundsChanged handler, so detach must see the same value.
        /// </summary>
        private int chartRootHashCode;

        public CrossLineMask()
        {
            InitializeComponent();

            // The context is created before DataContext is set so that XAML bindings resolve
            // against it; every callback below casts Context back to CrossLineMaskDataContext.
            Context = new CrossLineMaskDataContext(this);

            DataContext = this.Context;
        }

        /// <summary>
        /// Holds what is drawn: line endpoints, label texts, label offsets, visibility flags and
        /// float window x. Each setter raises a change only when the value differs, so repeated
        /// equal values from pointer moves cause no binding updates.
        /// </summary>
        private class CrossLineMaskDataContext : DataContextBase
        {
            #region 字段
            Point _HorizontalLineStartPoint;
            Point _HorizontalLineEndPoint;
            Point _VerticalLineStartPoint;
            Point _VerticalLineEndPoint;
            string _PointerTime;
            string _LeftText;
            string _RightText;

            /// <summary>
            /// Starts at 58, the right edge of the 58-wide left value label in the XAML, and is
            /// later snapped to a slot by RefreshFloatWindow.
            /// </summary>
            double _FloatWindowLeft = 58;
            double _BottomSliderLeft;
            double _BottomSliderTop;
            bool _CrossLineVisible;
            bool _FloatWindowVisible;
            #endregion

            #region 构造函数
            public CrossLineMaskDataContext(PrivotecControl control)
            {
                this.Control = control;
            }
            #endregion

            #region 属性
            public Point HorizontalLineStartPoint
            {
                get { return _HorizontalLineStartPoint; }
                set { this.RaiseAndSetIfChanged(ref _HorizontalLineStartPoint, value); }
            }

            public Point HorizontalLineEndPoint
            {
                get { return _HorizontalLineEndPoint; }
                set { this.RaiseAndSetIfChanged(ref _HorizontalLineEndPoint, value); }
            }

            public Point VerticalLineStartPoint
            {
                get { return _VerticalLineStartPoint; }
                set { this.RaiseAndSetIfChanged(ref _VerticalLineStartPoint, value); }
            }

            public Point VerticalLineEndPoint
            {
                get { return _VerticalLineEndPoint; }
                set { this.RaiseAndSetIfChanged(ref _VerticalLineEndPoint, value); }
            }

            public string PointerTime
            {
                get { return _PointerTime; }
                set { this.RaiseAndSetIfChanged(ref _PointerTime, value); }
            }

            public string LeftText
            {
                get { return _LeftText; }
                set { this.RaiseAndSetIfChanged(ref _LeftText, value); }
            }

            public string RightText
            {
                get { return _RightText; }
                set { this.RaiseAndSetIfChanged(ref _RightText, value); }
            }

            public double BottomSliderLeft
            {
                get { return _BottomSliderLeft; }
                set { this.RaiseAndSetIfChanged(ref _BottomSliderLeft, value); }
            }

            public double BottomSliderTop
            {
                get { return _BottomSliderTop; }
                set { this.RaiseAndSetIfChanged(ref _BottomSliderTop, value); }
            }

            public bool CrossLineVisible
            {
                get { return _CrossLineVisible; }
                set { this.RaiseAndSetIfChanged(ref _CrossLineVisible, value); }
            }

            public bool FloatWindowVisible
            {
                get { return _FloatWindowVisible; }
                set { this.RaiseAndSetIfChanged(ref _FloatWindowVisible, value); }
            }

            public double FloatWindowLeft
            {
                get { return _FloatWindowLeft; }
                set { this.RaiseAndSetIfChanged(ref _FloatWindowLeft, value); }
            }

            #endregion
        }


        /// <summary>
        /// For a new pointer y, the horizontal line spans from x 58 to the parent width minus 58,
        /// between the two 58-wide value labels, and both labels get top y minus 10 so their
        /// 20-high boxes are centered on the line. Example: y 200 in a 900-wide parent draws from
        /// (58,200) to (842,200) with labels at top 190. With no Control parent, the end x is -58.
        /// </summary>
        public static readonly DirectProperty<CrossLineMask, double> HorizontalLineYProperty = AvaloniaProperty.RegisterDirect<CrossLineMask, double>(nameof(HorizontalLineY), chart => chart.HorizontalLineY, (chart, HorizontalLineY) =>
        {
            (chart.Context as CrossLineMaskDataContext).HorizontalLineStartPoint = new Point(58, HorizontalLineY);
            double parentWidth = chart.Parent != null && chart.Parent is Control c ? c.Bounds.Width : 0;
            (chart.Context as CrossLineMaskDataContext).HorizontalLineEndPoint = new Point(parentWidth - 58, HorizontalLineY);
            (chart.Context as CrossLineMaskDataContext).BottomSliderTop = HorizontalLineY - 10;
        }, defaultBindingMode: BindingMode.OneWay, enableDataValidation: true);


        /// <summary>
        /// For a new pointer x, the resize flag is checked first, so the first move after a resize
        /// re-enables the lines and float window. The vertical line then runs the full parent
        /// height, and the 120-wide time label is centered by subtracting 60. Example: x 300 puts
        /// the label at left 240.
        /// </summary>
        public static readonly DirectProperty<CrossLineMask, double> VerticalLineXProperty = AvaloniaProperty.RegisterDirect<CrossLineMask, double>(nameof(VerticalLineX), chart => chart.VerticalLineX, (chart, VerticalLineX) =>
        {
            if (chart._isBoundsChanged)
            {
                chart._isBoundsChanged = false;

                (chart.Context as CrossLineMaskDataContext).CrossLineVisible = true;
                (chart.Context as CrossLineMaskDataContext).FloatWindowVisible = true;
            }

            // The registered setter is what Avalonia calls instead of the CLR setter, so the
            // backing field is written by hand here; RefreshFloatWindow reads VerticalLineX and
            // must see the new value.
            chart.verticalLineX = VerticalLineX;

            chart.RefreshFloatWindow();

            (chart.Context as CrossLineMaskDataContext).VerticalLineStartPoint = new Point(VerticalLineX, 0);
            double parentHeight = chart.Parent != null && chart.Parent is Control c ? c.Bounds.Height : 0;
            (chart.Context as CrossLineMaskDataContext).VerticalLineEndPoint = new Point(VerticalLineX, parentHeight);

            (chart.Context as CrossLineMaskDataContext).BottomSliderLeft = VerticalLineX - 60;
        }, defaultBindingMode: BindingMode.OneWay, enableDataValidation: true);

        /// <summary>
        /// Pads the time text with two spaces on each side inside the label background; null keeps
        /// the previous text.
        /// </summary>
        public static readonly DirectProperty<CrossLineMask, string> BottomSliderTextProperty = AvaloniaProperty.RegisterDirect<CrossLineMask, string>(nameof(BottomSliderText), chart => chart.BottomSliderText, (chart, BottomSliderText) =>
        {
            if (BottomSliderText != null)
            {
                (chart.Context as CrossLineMaskDataContext).PointerTime = $"  {BottomSliderText}  ";
            }
        }, defaultBindingMode: BindingMode.OneWay, enableDataValidation: true);

        /// <summary>
        /// A null value keeps the last left label text.
        /// </summary>
        public static readonly DirectProperty<CrossLineMask, string> LeftSliderTextProperty = AvaloniaProperty.RegisterDirect<CrossLineMask, string>(nameof(LeftSliderText), chart => chart.LeftSliderText, (chart, LeftSliderText) =>
        {
            if (LeftSliderText != null)
            {
                (chart.Context as CrossLineMaskDataContext).LeftText = LeftSliderText;
            }
        }, defaultBindingMode: BindingMode.OneWay, enableDataValidation: true);

        /// <summary>
        /// A null value keeps the last right label text.
        /// </summary>
        public static readonly DirectProperty<CrossLineMask, string> RightSliderTextProperty = AvaloniaProperty.RegisterDirect<CrossLineMask, string>(nameof(RightSliderText), chart => chart.RightSliderText, (chart, RightSliderText) =>
        {
            if (RightSliderText != null)
            {
                (chart.Context as CrossLineMaskDataContext).RightText = RightSliderText;
            }
        }, defaultBindingMode: BindingMode.OneWay, enableDataValidation: true);

        /// <summary>
        /// The unsetValue of false means that clearing the property hides the float window.
        /// </summary>
        public static readonly DirectProperty<CrossLineMask, bool> FloatWindowVisibleProperty = AvaloniaProperty.RegisterDirect<CrossLineMask, bool>(nameof(FloatWindowVisible), chart => chart.FloatWindowVisible, (chart, FloatWindowVisible) =>
        {
            (chart.Context as CrossLineMaskDataContext).FloatWindowVisible = FloatWindowVisible;
        }, unsetValue: false, defaultBindingMode: BindingMode.OneWay, enableDataValidation: true);

        /// <summary>
        /// The unsetValue of false means that clearing the property hides the lines and all three
        /// labels.
        /// </summary>
        public static readonly DirectProperty<CrossLineMask, bool> CrossLineVisibleProperty = AvaloniaProperty.RegisterDirect<CrossLineMask, bool>(nameof(CrossLineVisible), chart => chart.CrossLineVisible, (chart, CrossLineVisible) =>
        {
            (chart.Context as CrossLineMaskDataContext).CrossLineVisible = CrossLineVisible;
        }, unsetValue: false, defaultBindingMode: BindingMode.OneWay, enableDataValidation: true);

        /// <summary>
        /// 浮动气泡数据
        /// </summary>
        public static readonly DirectProperty<CrossLineMask, List<Tuple<uint, string, IBrush /*Background颜色*/>>> FloatWindowProperty = AvaloniaProperty.RegisterDirect<CrossLineMask, List<Tuple<uint, string, IBrush /*Background颜色*/>>>(nameof(FloatWindow), chart => chart.FloatWindow, (chart, FloatWindow) =>
        {
            // Each tuple holds a quote field id, its formatted value and the brush used as the
            // value text's Foreground. A null list leaves the panel as it is.
            if (FloatWindow != null)
            {
                // 更新FloatWindow， 如果FloatWindow的长度和之前相等，且FloatWindow中item.Item1的值依次对应StackPanel 的Children集合中 Tag 的值， 则只更新值，否则清空之前的Children集合中内容，重新创建DockPanel对象添加到Children集合中

                var stackPanel = chart.FindControl<StackPanel>("UI_FloatWindow");

                // Concatenating the ids, each followed by a comma, gives an order signature; for
                // example, ids 3 and 12 give "3,12,", which is compared with the row tags below.
                var compareStr = string.Join("", FloatWindow.Select(it => it.Item1 + ",").ToArray()); // 最新的 Float Window 的排列顺序

                var sb = new StringBuilder();
                // Each row's Tag holds its field id, so this rebuilds the current order in the
                // same form; the cast relies on every child being a DockPanel, which holds because
                // only this callback adds children.
                for (int i = 0; i < stackPanel.Children.Count; i++)
                {
                    sb.Append((stackPanel.Children[i] as DockPanel).Tag).Append(',');
                }

                var tagStr = sb.ToString(); // 现在的 Float Window 的排列顺序

                // With the same count and order, only the value text and brush change, which
                // avoids rebuilding the rows on every pointer move.
                if (FloatWindow.Count == stackPanel.Children.Count && compareStr == tagStr)
                {
                    // 更新值
                    for (int i = 0; i < stackPanel.Children.Count; i++)
                    {
                        var child = stackPanel.Children[i] as DockPanel;
                        // Index 1 is the value TextBlock, because the title is always added first
                        // when a row is built.
                        var childTb = child.Children[1] as TextBlock;
                        childTb.Text = FloatWindow[i].Item2;
                        childTb.Foreground = FloatWindow[i].Item3;
                    }
                }
                else
                {
                    // 清空，重置
                    stackPanel.Children.Clear();

                    // Otherwise every row is rebuilt as a DockPanel tagged with the field id,
                    // holding a left-aligned title from QuoteField's DisplayName and then the
                    // right-aligned value; a DockPanel's last child fills the remaining space, so
                    // the value reaches the right edge.
                    foreach (var item in FloatWindow)
                    {
                        var stackDp = new DockPanel() { Tag = item.Item1 };

                        var title = new TextBlock() { Text = new QuoteField(item.Item1).DisplayName, TextAlignment = TextAlignment.Left };
                        DockPanel.SetDock(title, Dock.Left);
                        stackDp.Children.Add(title);

                        var content = new TextBlock() { Text = item.Item2, Foreground = item.Item3, TextAlignment = TextAlignment.Right };
                        DockPanel.SetDock(title, Dock.Left);
                        stackDp.Children.Add(content);

                        stackPanel.Children.Add(stackDp);
                    }
                }


            }
        }, defaultBindingMode: BindingMode.OneWay, enableDataValidation: true);

        /// <summary>
        /// CLR wrappers; SetAndRaise stores the field and raises the change only when the value
        /// differs.
        /// </summary>
        public double HorizontalLineY
        {
            get
            {
                return horizontalLineY;
            }
            set
            {
                SetAndRaise(HorizontalLineYProperty, ref horizontalLineY, value);
            }
        }

        public double VerticalLineX
        {
            get
            {
                return verticalLineX;
            }
            set
            {
                SetAndRaise(VerticalLineXProperty, ref verticalLineX, value);
            }
        }

        public string BottomSliderText
        {
            get
            {
                return bottomSliderText;
            }
            set
            {
                SetAndRaise(BottomSliderTextProperty, ref bottomSliderText, value);
            }
        }

        public string LeftSliderText
        {
            get
            {
                return leftSliderText;
            }
            set
            {
                SetAndRaise(LeftSliderTextProperty, ref leftSliderText, value);
            }
        }

        public string RightSliderText
        {
            get
            {
                return rightSliderText;
            }
            set
            {
                SetAndRaise(RightSliderTextProperty, ref rightSliderText, value);
            }
        }

        public bool FloatWindowVisible
        {
            get
            {
                return floatWindowVisible;
            }
            set
            {
                SetAndRaise(FloatWindowVisibleProperty, ref floatWindowVisible, value);
            }
        }

        public bool CrossLineVisible
        {
            get
            {
                return crossLineVisible;
            }
            set
            {
                SetAndRaise(CrossLineVisibleProperty, ref crossLineVisible, value);
            }
        }
        public List<Tuple<uint, string, IBrush /*Background颜色*/>> FloatWindow
        {
            get
            {
                return floatWindow;
            }
            set
            {
                SetAndRaise(FloatWindowProperty, ref floatWindow, value);
            }
        }

        /// <summary>
        /// Backing fields read by the getters; among the registered setter callbacks, only the one
        /// for VerticalLineX writes its field.
        /// </summary>
        double horizontalLineY;
        double verticalLineX;
        string bottomSliderText;
        string leftSliderText;
        string rightSliderText;
        bool floatWindowVisible;
        bool crossLineVisible;
        List<Tuple<uint, string, IBrush>> floatWindow;

        /// <summary>
        /// Set on a real resize and consumed by the next VerticalLineX callback, which then makes
        /// the lines and float window visible again.
        /// </summary>
        bool _isBoundsChanged = false;

        /// <summary>
        /// Handler for the chart's BoundsChanged event. It expects AvaloniaPropertyChangedEventArgs
        /// with an old and a new Rect, and it ignores any other argument or an unchanged rect. It
        /// keeps the current y of the horizontal end and the x of the vertical end, moving them
        /// only to the new width minus 58 and the new height.
        /// </summary>
        void CrossLineMaskSizeChanged(EventArgs e)
        {
            var args = e as AvaloniaPropertyChangedEventArgs;

            if (args != null && args.NewValue is Rect newvalue && args.OldValue is Rect oldvalue && !oldvalue.Equals(newvalue))
            {
                (Context as CrossLineMaskDataContext).HorizontalLineEndPoint = new Point(newvalue.Width - 58, (Context as CrossLineMaskDataContext).HorizontalLineEndPoint.Y);
                (Context as CrossLineMaskDataContext).VerticalLineEndPoint = new Point((Context as CrossLineMaskDataContext).VerticalLineEndPoint.X, newvalue.Height);

                _floatWindowRightMax = newvalue.Width - 50 - 16 - 150; // 按钮的宽度50， 按钮到边界的距离16， 浮动窗位置

                // 后续会发送 Position 更新事件， 先让Chart先布局，而不是通知，会导致布局完成之前，向上进行强制测量，导大左右线没有及时更新
                _isBoundsChanged = true;
                IsVisible = false;
            }
        }

        /// <summary>
        /// Registers only when an IChartRoot ancestor exists and the controller instance is not
        /// null; otherwise no resize updates arrive and chartRootHashCode stays 0.
        /// </summary>
        protected override void PrivotecControlAttachedToVisualTree(object sender, VisualTreeAttachmentEventArgs e)
        {
            if (this.GetParent<IChartRoot>() is IChartRoot chartRoot)
            {
                chartRootHashCode = chartRoot.GetHashCode();
                Singleton<ChartEventNotifyController>.GetInstance()?.RegisterEvnet(
                    new ChartEventIdentity(chartRootHashCode, EnumChartEventType.BoundsChanged),
                    new ChartEventAndPriority(EnumPriorityLevel.Level2, CrossLineMaskSizeChanged)
                );
            }

            base.PrivotecControlAttachedToVisualTree(sender, e);
        }

        /// <summary>
        /// Removal builds a new identity and handler object from the same hash code, event type,
        /// priority and method, so it relies on the controller matching them by value rather than
        /// by reference.
        /// </summary>
        protected override void PrivotecControlDetachedFromVisualTree(object sender, VisualTreeAttachmentEventArgs e)
        {
            Singleton<ChartEventNotifyController>.GetInstance()?.RemoveEvent(
                new ChartEventIdentity(chartRootHashCode, EnumChartEventType.BoundsChanged),
                new ChartEventAndPriority(EnumPriorityLevel.Level2, CrossLineMaskSizeChanged)
            );

            base.PrivotecControlDetachedFromVisualTree(sender, e);
        }

        // 更新浮动窗的X坐标
        private void RefreshFloatWindow()
        {
            // 浮动副图的定位
            if (_floatWindowRightMax <= 0)
            {
                // Before the first resize, the right slot is unknown, so the window stays where it
                // is.
                return;
            }

            var rightMax = _floatWindowRightMax;
            var leftMax = 66; // 浮动窗初始位置

            // There are only two slots. A pointer left of 216 (66 plus the 150-wide window) moves
            // the window to the right slot, and a pointer beyond rightMax, or a non-positive
            // current left, moves it to the left slot at 66. Between these, the window keeps its
            // slot, so it does not flip on every move. Example: a width of 800 gives rightMax 584;
            // x 150 puts the window at 584, x 600 at 66, and x 400 leaves it where it is.
            if (VerticalLineX < leftMax + 150)
            {
                (Context as CrossLineMaskDataContext).FloatWindowLeft = rightMax;
            }
            else if (VerticalLineX > rightMax || ((Context as CrossLineMaskDataContext).FloatWindowLeft <= 0))
            {
                (Context as CrossLineMaskDataContext).FloatWindowLeft = leftMax;
            }

            // Any other value, such as the initial 58, is snapped to the left slot, so after this
            // method FloatWindowLeft is always 66 or rightMax.
            if ((Context as CrossLineMaskDataContext).FloatWindowLeft != rightMax && (Context as CrossLineMaskDataContext).FloatWindowLeft != leftMax)
            {
                // 异常值矫正
                (Context as CrossLineMaskDataContext).FloatWindowLeft = leftMax;
            }
        }

        /// <summary>
        /// Loads the XAML and caches the named grid and stack panel; the FloatWindow callback looks
        /// up the stack panel by name again rather than using this field.
        /// </summary>
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml) AvaloniaXamlLoader.Load(this);
            root_grid = this.FindControl<Grid>("root_grid");
            UI_FloatWindow = this.FindControl<StackPanel>("UI_FloatWindow");
        }

        internal Grid root_grid;
        internal StackPanel UI_FloatWindow;
    }
}
