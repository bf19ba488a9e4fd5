/*
 * Draws a crosshair overlay for a chart: a horizontal and a vertical line through the pointer
 * position, a time label on the bottom slider, left and right value texts, and a floating window
 * listing values by field. Public direct properties receive values, and their setter delegates
 * copy derived geometry and text into a private data context that the XAML binds to. Chart resizes
 * arrive through an IChartEventNotify service, registered under the parent chart root's hash on
 * attach and removed on detach. A resize updates the line end points and the floating window's
 * limit, hides the control, and flags the next vertical-line update to show the lines again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.VisualTree;
using Privotec.Core;
using Privotec.Util;
using DrabeTia.UI.ChartEventManager;
using DrabeTia.UI.Avalonia.Controls;

namespace DrabeTia.Widgets
{
    public class CrossLineMask : PrivotecControl
    {
        /// <summary>
        /// Bound view state for the XAML: line end points, label texts, slider offsets, visibility
        /// flags and the floating window's left offset. The outer control writes it from its
        /// property delegates, its size handler and RefreshFloatWindow.
        /// </summary>
        class CrossLineMaskDataContext : DataContextBase
        {
            public CrossLineMaskDataContext(PrivotecControl control)
            {
                Control = control;
            }
            Point _HorizontalLineStartPoint;
            public Point HorizontalLineStartPoint
            {
                get => _HorizontalLineStartPoint;
                set => RaiseAndSetIfChanged(ref _HorizontalLineStartPoint, value);
            }


            Point _HorizontalLineEndPoint;
            public Point HorizontalLineEndPoint
            {
                get => _HorizontalLineEndPoint;
                set => RaiseAndSetIfChanged(ref _HorizontalLineEndPoint, value);
            }

            Point _VerticalLineStartPoint;
            public Point VerticalLineStartPoint
            {
                get => _VerticalLineStartPoint;
                set => RaiseAndSetIfChanged(ref _VerticalLineStartPoint, value);
            }


            Point _VerticalLineEndPoint;
            public Point VerticalLineEndPoint
            {
                get => _VerticalLineEndPoint;
                set => RaiseAndSetIfChanged(ref _VerticalLineEndPoint, value);
            }



            string _PointerTime;
            public string PointerTime
            {
                get => _PointerTime;
                set => RaiseAndSetIfChanged(ref _PointerTime, value);
            }

            string _LeftText;
            public string LeftText
            {
                get => _LeftText;
                set => RaiseAndSetIfChanged(ref _LeftText, value);
            }
            string _RightText;
            public string RightText
            {
                get => _RightText;
                set => RaiseAndSetIfChanged(ref _RightText, value);
            }

            double _BottomSliderLeft;
            public double BottomSliderLeft
            {
                get => _BottomSliderLeft;
                set => RaiseAndSetIfChanged(ref _BottomSliderLeft, value);
            }

            double _BottomSliderTop;
            public double BottomSliderTop
            {
                get => _BottomSliderTop;
                set => RaiseAndSetIfChanged(ref _BottomSliderTop, value);
            }

            bool _CrossLineVisible;
            public bool CrossLineVisible
            {
                get => _CrossLineVisible;
                set => RaiseAndSetIfChanged(ref _CrossLineVisible, value);
            }

            bool _FloatWindowVisible;
            public bool FloatWindowVisible
            {
                get => _FloatWindowVisible;
                set => RaiseAndSetIfChanged(ref _FloatWindowVisible, value);
            }

            /// <summary>
            /// The starting offset of 58 is neither of the two positions RefreshFloatWindow allows,
            /// so the first pass with a positive limit moves the window to 66 or to the right
            /// limit.
            /// </summary>
            double _FloatWindowLeft = 58;
            public double FloatWindowLeft
            {
                get => _FloatWindowLeft;
                set => RaiseAndSetIfChanged(ref _FloatWindowLeft, value);
            }
        }


        //横轴线位置
        public static readonly DirectProperty<CrossLineMask, double> HorizontalLineYProperty =
            AvaloniaProperty.RegisterDirect<CrossLineMask, double>(nameof(HorizontalLineY),
                chart => chart.HorizontalLineY,
                (chart, HorizontalLineY) =>
                {
                    (chart.Context as CrossLineMaskDataContext).HorizontalLineStartPoint = new Point(58, HorizontalLineY);

                    // The line runs from x 58 to 58 short of the parent's width; with a parent 800
                    // wide and Y 120 it goes from (58,120) to (742,120), and BottomSliderTop
                    // becomes 110. Without a parent the width is taken as 0.
                    var width = chart.Parent != null ? chart.Parent.Bounds.Width : 0;
                    (chart.Context as CrossLineMaskDataContext).HorizontalLineEndPoint = new Point(width - 58, HorizontalLineY);

                    (chart.Context as CrossLineMaskDataContext).BottomSliderTop = HorizontalLineY - 10;
                }, 0d, BindingMode.OneWay, true);

        double horizontalLineY = 0;
        public double HorizontalLineY
        {
            get => horizontalLineY;
            // The CLR setter only stores the field and raises the change; the geometry is updated
            // by the registered setter delegate, which Avalonia calls when the value comes through
            // SetValue or a binding.
            set => SetAndRaise(HorizontalLineYProperty, ref horizontalLineY, value);//图表的鼠标的Y方向值
        }

        //纵轴位置
        public static readonly DirectProperty<CrossLineMask, double> VerticalLineXProperty =
            AvaloniaProperty.RegisterDirect<CrossLineMask, double>(nameof(VerticalLineX),
                chart => chart.VerticalLineX,
                (chart, VerticalLineX) =>
                {
                    // A pending resize flag from CrossLineMaskSizeChanged is consumed by the next
                    // X update, which turns the data context's cross line and float window flags
                    // back on.
                    if(chart._isBoundsChanged)
                    {
                        chart._isBoundsChanged = false;//检测窗口大小的标志

                        (chart.Context as CrossLineMaskDataContext).CrossLineVisible = true;
                        (chart.Context as CrossLineMaskDataContext).FloatWindowVisible = true;
                    }

                    // The field is stored before RefreshFloatWindow is called, because that method
                    // reads VerticalLineX, which returns this field.
                    chart.verticalLineX = VerticalLineX;
                    chart.RefreshFloatWindow();

                    (chart.Context as CrossLineMaskDataContext).VerticalLineStartPoint = new Point(VerticalLineX, 0);
                    // The vertical line spans the parent's full height, or 0 without a parent;
                    // with X 300 it runs down from (300,0), and BottomSliderLeft becomes 240.
                    var height = chart.Parent != null ? chart.Parent.Bounds.Height : 0;
                    (chart.Context as CrossLineMaskDataContext).VerticalLineEndPoint = new Point(VerticalLineX, height);

                    (chart.Context as CrossLineMaskDataContext).BottomSliderLeft = VerticalLineX - 60;
                }, 0d, BindingMode.OneWay, true);

        double verticalLineX = 0;
        public double VerticalLineX
        {
            get => verticalLineX;
            set => SetAndRaise(VerticalLineXProperty, ref verticalLineX, value);//图表的鼠标的X方向值
        }



        //底部文本
        public static readonly DirectProperty<CrossLineMask, string> BottomSliderTextProperty =
            AvaloniaProperty.RegisterDirect<CrossLineMask, string>(nameof(BottomSliderText),
                chart => chart.BottomSliderText,
                (chart, BottomSliderText) =>
                {
                    // A null text is ignored and the previous label stays; otherwise two spaces
                    // are added on each side, so 10:30 is shown padded as "  10:30  ".
                    if (BottomSliderText != null)
                    {
                        (chart.Context as CrossLineMaskDataContext).PointerTime = "  " + BottomSliderText + "  ";
                    }
                }, null, BindingMode.OneWay, true);

        string bottomSliderText = null;
        public string BottomSliderText
        {
            get => bottomSliderText;
            set => SetAndRaise(BottomSliderTextProperty, ref bottomSliderText, value);
        }

        //左侧文本
        public static readonly DirectProperty<CrossLineMask, string> LeftSliderTextProperty =
            AvaloniaProperty.RegisterDirect<CrossLineMask, string>(nameof(LeftSliderText),
                chart => chart.LeftSliderText,
                (chart, LeftSliderText) =>
                {
                    // Null is ignored here as well, so the left label keeps its last text.
                    if (LeftSliderText != null)
                    {
                        (chart.Context as CrossLineMaskDataContext).LeftText = LeftSliderText;
                    }
                }, null, BindingMode.OneWay, true);

        string leftSliderText = null;
        public string LeftSliderText
        {
            get => leftSliderText;
            set => SetAndRaise(LeftSliderTextProperty, ref leftSliderText, value);
        }

        //右侧文本
        public static readonly DirectProperty<CrossLineMask, string> RightSliderTextProperty =
            AvaloniaProperty.RegisterDirect<CrossLineMask, string>(nameof(RightSliderText),
                chart => chart.RightSliderText,
                (chart, RightSliderText) =>
                {
                    // As with the left text, null keeps the previous right label.
                    if (RightSliderText != null)
                    {
                        (chart.Context as CrossLineMaskDataContext).RightText = RightSliderText;
                    }
                }, null, BindingMode.OneWay, true);

        string rightSliderText = null;
        public string RightSliderText
        {
            get => rightSliderText;
            set => SetAndRaise(RightSliderTextProperty, ref rightSliderText, value);
        }

        //显示浮动窗口
        public static readonly DirectProperty<CrossLineMask, bool> FloatWindowVisibleProperty =
            AvaloniaProperty.RegisterDirect<CrossLineMask, bool>(nameof(FloatWindowVisible),
                chart => chart.FloatWindowVisible,
                (chart, FloatWindowVisible) =>
                {
                    (chart.Context as CrossLineMaskDataContext).FloatWindowVisible = FloatWindowVisible;
                },
                false, BindingMode.OneWay, true);

        bool floatWindowVisible = false;
        public bool FloatWindowVisible
        {
            get => floatWindowVisible;
            set => SetAndRaise(FloatWindowVisibleProperty, ref floatWindowVisible, value);
        }

        //显示十字线
        public static readonly DirectProperty<CrossLineMask, bool> CrossLineVisibleProperty =
            AvaloniaProperty.RegisterDirect<CrossLineMask, bool>(nameof(CrossLineVisible),
                chart => chart.CrossLineVisible,
                (chart, CrossLineVisible) =>
                {
                    (chart.Context as CrossLineMaskDataContext).CrossLineVisible = CrossLineVisible;
                },
                false, BindingMode.OneWay, true);

        bool crossLineVisible = false;
        public bool CrossLineVisible
        {
            get => crossLineVisible;
            set => SetAndRaise(CrossLineVisibleProperty, ref crossLineVisible, value);
        }

        //浮动窗口
        public static readonly DirectProperty<CrossLineMask, List<Tuple<uint, string, Brush>>> FloatWindowProperty =
            AvaloniaProperty.RegisterDirect<CrossLineMask, List<Tuple<uint, string, Brush>>>(
                nameof(FloatWindow),
                chart => chart.FloatWindow,
                (chart, FloatWindow) =>
                {
                    // Null leaves the existing rows as they are. Otherwise the new list is keyed
                    // by its concatenated Item1 ids and compared with the concatenated Tag of each
                    // existing row.
                    if (FloatWindow != null)
                    {
                        var stackPanel = chart.FindControl<StackPanel>("FloatWindow");
                        // For ids 3 and 7 the key is "37"; rows built earlier from the same ids
                        // carry Tags 3 and 7 and give the same string.
                        string tags = string.Join("", FloatWindow.Select(it => it.Item1).ToArray());
                        StringBuilder chartTags = new StringBuilder();
                        for (int i = 0; i < stackPanel.Children.Count; i++)
                        {
                            chartTags.Append((stackPanel.Children[i] as DockPanel).Tag);
                        }
                        //如果是一样的，就赋新值并返回
                        if (tags == chartTags.ToString())
                        {
                            // When the ids are the same, only the value text and brush of each row
                            // are refreshed in place, index by index. This relies on child 1 of
                            // each DockPanel being the value TextBlock, as the rebuild below
                            // creates it.
                            for (int i = 0; i < stackPanel.Children.Count; i++)
                            {
                                var docPanel = stackPanel.Children[i] as DockPanel;
                                (docPanel.Children[1] as TextBlock).Text = FloatWindow[i].Item2;
                                (docPanel.Children[1] as TextBlock).Foreground = FloatWindow[i].Item3;

                            }
                            return;
                        }


                        // When the ids differ, all rows are dropped and rebuilt, one DockPanel per
                        // tuple, each tagged with its id so the next call can compare against it.
                        stackPanel.Children.Clear();
                        foreach (var item in FloatWindow)
                        {
                            //DockPanel
                            var docPanel = new DockPanel
                            {
                                Tag = item.Item1
                            };

                            // The label is the DisplayName of a QuoteField built from the id; the
                            // value cell holds Item2, drawn in the Item3 brush.
                            var nameTextBlock = new TextBlock()
                            {
                                Text = new QuoteField(item.Item1, "", FieldDataType.Int32).DisplayName,
                                TextAlignment = TextAlignment.Left
                            };
                            DockPanel.SetDock(nameTextBlock, Dock.Left);
                            docPanel.Children.Add(nameTextBlock);

                            // Added last, the value TextBlock fills the rest of the DockPanel,
                            // since LastChildFill is on by default, and its text is right-aligned.
                            var valueTextBlock = new TextBlock()
                            {
                                Text = item.Item2,
                                Foreground = item.Item3,
                                TextAlignment = TextAlignment.Right
                            };
                            DockPanel.SetDock(nameTextBlock, Dock.Left);
                            docPanel.Children.Add(valueTextBlock);

                            //StackPanel
                            stackPanel.Children.Add(docPanel);
                        }

                    }
                },
                null, BindingMode.OneWay, true);

        List<Tuple<uint, string, Brush>> floatWindow = null;
        public List<Tuple<uint, string, Brush>> FloatWindow
        {
            get => floatWindow;
            set => SetAndRaise(FloatWindowProperty, ref floatWindow, value);
        }


        /// <summary>
        /// Resolved from the service locator and may be null, so every use goes through the
        /// null-conditional operator.
        /// </summary>
        readonly IChartEventNotify chartEventNotify;

        /// <summary>
        /// Hash of the IChartRoot ancestor found on attach. It keys both registration and removal
        /// of the size handler and keeps its last value, 0 at first, when no chart root is found.
        /// </summary>
        private int chartRootHashCode;//控件的hash值，父容器的hash值
        public CrossLineMask()
        {
            InitializeComponent();

            chartEventNotify = AvaloniaLocator.Current.GetService<IChartEventNotify>();
            // Context must be set before any property delegate runs, because each delegate casts
            // Context to CrossLineMaskDataContext; it then becomes the DataContext for the XAML
            // bindings.
            Context = new CrossLineMaskDataContext(this);
            DataContext = Context;
        }

        /// <summary>
        /// Set by a real size change and cleared by the next VerticalLineX update.
        /// </summary>
        bool _isBoundsChanged;
        /// <summary>
        /// Right-hand limit for the floating window's left offset. It stays 0 until the first size
        /// change, which keeps RefreshFloatWindow from moving the window.
        /// </summary>
        double _floatWindowRightMax;

        void CrossLineMaskSizeChanged(EventArgs e)
        {
            // Reacts only to a property-change event carrying two different Rect values; any other
            // argument, or an unchanged rectangle, is ignored.
            if (e is AvaloniaPropertyChangedEventArgs eventArgs
                && eventArgs.NewValue is Rect newRect
                && eventArgs.OldValue is Rect oldRect
                && !oldRect.Equals(newRect))
            {
                (Context as CrossLineMaskDataContext).HorizontalLineEndPoint = new Point(newRect.Width - 58, (Context as CrossLineMaskDataContext).HorizontalLineEndPoint.Y);
                (Context as CrossLineMaskDataContext).VerticalLineEndPoint = new Point((Context as CrossLineMaskDataContext).VerticalLineEndPoint.X, newRect.Height);
                // The width minus 216; for example, 800 wide gives 584. A width of 216 or less
                // gives a limit of 0 or below, which turns off repositioning.
                _floatWindowRightMax = newRect.Width - 50 - 16 - 150;
                // Marks the resize for the VerticalLineX delegate and then hides the whole
                // control.
                _isBoundsChanged = true;
                this.IsVisible = false;
            }
        }
        protected override void PrivotecControlAttachedToVisualTree(object sender, VisualTreeAttachmentEventArgs e)
        {
            // Size events are registered per chart root by its hash, so when no IChartRoot
            // ancestor is found, this control gets no size updates.
            var chartRoot = this.GetParent<IChartRoot>() as IChartRoot;
            if (chartRoot != null)
            {
                chartRootHashCode = chartRoot.GetHashCode();
                chartEventNotify?.RegisterEvnet(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.SizeChanged), new ChartEventAndPriority(EnumPriorityLevel.Normal, CrossLineMaskSizeChanged));
            }
            base.PrivotecControlAttachedToVisualTree(sender, e);
        }
        protected override void PrivotecControlDetachedFromVisualTree(object sender, VisualTreeAttachmentEventArgs e)
        {
            // Removes the handler using the same hash and handler that were used on attach.
            chartEventNotify?.RemoveEvent(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.SizeChanged), new ChartEventAndPriority(EnumPriorityLevel.Normal, CrossLineMaskSizeChanged));
            base.PrivotecControlDetachedFromVisualTree(sender, e);
        }

        /// <summary>
        /// Places the floating window on one side of the cross line. With a limit of 584 (800
        /// wide), X 100 is under 216 (66 + 150), so the window goes to 584; X 600 is beyond 584, so
        /// it goes to 66; X 400 keeps its current side.
        /// </summary>
        void RefreshFloatWindow()
        {
            if (_floatWindowRightMax <= 0)
                return;
            var right = _floatWindowRightMax;
            var left = 66D;
            if (VerticalLineX < left + 150)
            {
                (Context as CrossLineMaskDataContext).FloatWindowLeft = right;
            }
            else if ((VerticalLineX > right) || ((Context as CrossLineMaskDataContext).FloatWindowLeft <= 0))
            {
                (Context as CrossLineMaskDataContext).FloatWindowLeft = left;
            }

            // Any offset that is neither limit, such as the default of 58, is snapped to the left
            // position.
            if ((Context as CrossLineMaskDataContext).FloatWindowLeft != right && (Context as CrossLineMaskDataContext).FloatWindowLeft != left)
                (Context as CrossLineMaskDataContext).FloatWindowLeft = left;
        }

        /// <summary>
        /// Loads the paired XAML, which must contain the StackPanel named FloatWindow that the
        /// FloatWindow delegate looks up.
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
