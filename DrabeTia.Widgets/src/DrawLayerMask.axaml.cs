/*
 * Lets the user mark a horizontal span of a chart with a right-button drag, confirm it from a
 * small popup menu, and then move or resize the confirmed span with the left button. Pointer input
 * arrives from a shared chart event controller keyed by the parent chart's hash code. The press,
 * move and release handlers share the drawing and dragging flags, the drag snapshot and the hit
 * zone that UpdateCursorStatus computes. Results leave through IntervalRange and commands, and
 * come back through RealIntervalRect and IntervalStatisticsData, which place the span and open a
 * statistics popup beside it. A right click without a drag opens a context menu for notes and the
 * price axis scale. An F10Board is centred over trend charts while its menu entry is selected.
 */
using Avalonia;
using Avalonia.Controls;
using DrabeTia.Glue;
using System;
using System.Windows.Input;
using Avalonia.Layout;
using DrabeTia.UI.ChartEventManager;
using Avalonia.Controls.Shapes;
using Path = Avalonia.Controls.Shapes.Path;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using System.Linq;
using Privotec.Core;
using DrabeTia.Util;
using System.Collections.Generic;
using Avalonia.Interactivity;
using System.ComponentModel;
using DrabeTia.UI.Avalonia.Controls;
using System.Diagnostics;
using Privotec.Util;
using Avalonia.Media;
using Helpers = DrabeTia.UI.Avalonia.Helpers;

namespace DrabeTia.Widgets
{
    public partial class DrawLayerMask:PrivotecControl
    {
        /// <summary>
        /// Hash of the parent IChartRoot, used as the key for the four event registrations and kept
        /// so detaching can remove them under the same key; it stays 0 when no chart parent is
        /// found.
        /// </summary>
        private int chartRootHashCode;
        /// <summary>
        /// Output of a finished right-drag or left-drag: Start is the span's Canvas.Left and End is
        /// Start plus its width, both in canvas coordinates.
        /// </summary>
        public static readonly StyledProperty<IntervalRange> IntervalRangeProperty = AvaloniaProperty.Register<DrawLayerMask, IntervalRange>(
            nameof(IntervalRange));

        public IntervalRange IntervalRange
        {
            get => GetValue(IntervalRangeProperty);
            set => SetValue(IntervalRangeProperty, value);
        }

        /// <summary>
        /// Tri-state flag bound to the interval menu popup's IsOpen. True opens it only while
        /// isWaitingMenu is set, false clears the whole canvas, and null closes the menu; every
        /// press resets it to null.
        /// </summary>
        public static readonly StyledProperty<bool?> IsVisbleMenuProperty = AvaloniaProperty.Register<DrawLayerMask, bool?>(
          nameof(IsVisibleMenu));

        public bool? IsVisibleMenu
        {
            get => GetValue(IsVisbleMenuProperty);
            set => SetValue(IsVisbleMenuProperty, value);
        }

        /// <summary>
        /// Executed with a null parameter when the interval menu entry is clicked and after a
        /// left-drag moves the span, in both cases after a release has set IntervalRange.
        /// </summary>
        public static readonly StyledProperty<ICommand?> CalculateIntervalProperty =
            AvaloniaProperty.Register<DrawLayerMask, ICommand?>(nameof(CalculateInvterval));

       
        public ICommand? CalculateInvterval
        {
            get => GetValue(CalculateIntervalProperty);
            set => SetValue(CalculateIntervalProperty, value);
        }

        /// <summary>
        /// Runs with the IntervalUpdatedArgs raised by the statistics popup, passing its edits on.
        /// </summary>
        public static readonly StyledProperty<ICommand?> UpdateIntervalProperty =
          AvaloniaProperty.Register<DrawLayerMask, ICommand?>(nameof(UpdateInterval));
    
        public ICommand? UpdateInterval
        {
            get => GetValue(UpdateIntervalProperty);
            set => SetValue(UpdateIntervalProperty, value);
        }

        /// <summary>
        /// Placement of the confirmed span, supplied from outside and applied by the change handler
        /// in PropertyChangedSubscribe.
        /// </summary>
        public static readonly StyledProperty<Rect> RealIntervalRectProperty =
         AvaloniaProperty.Register<DrawLayerMask, Rect>(nameof(RealIntervalRect));

        public Rect RealIntervalRect
        {
            get => GetValue(RealIntervalRectProperty);
            set => SetValue(RealIntervalRectProperty, value);
        }

        public static readonly StyledProperty<bool> IsRealRectVisibleProperty =
         AvaloniaProperty.Register<DrawLayerMask, bool>(nameof(IsRealRectVisible));

        public bool IsRealRectVisible
        {
            get => GetValue(IsRealRectVisibleProperty);
            set => SetValue(IsRealRectVisibleProperty, value);
        }

        /// <summary>
        /// Each change of this value rebuilds and shows the statistics popup next to the confirmed
        /// span; a null value shows nothing.
        /// </summary>
        public static readonly StyledProperty<IntervalStatisticsData?> IntervalStatisticsDataProperty =
             AvaloniaProperty.Register<DrawLayerMask, IntervalStatisticsData?>(nameof(IntervalStatisticsData));

        public IntervalStatisticsData? IntervalStatisticsData
        {
            get => GetValue(IntervalStatisticsDataProperty);
            set => SetValue(IntervalStatisticsDataProperty, value);
        }

        /// <summary>
        /// Area the overlay covers: X and Y become the left and top margin and the size becomes
        /// Width and Height.
        /// </summary>
        public static readonly StyledProperty<Rect> CanvasBoundsProperty =
             AvaloniaProperty.Register<DrawLayerMask, Rect>(nameof(CanvasBounds));

        public Rect CanvasBounds
        {
            get => GetValue(CanvasBoundsProperty);
            set => SetValue(CanvasBoundsProperty, value);
        }

        /// <summary>
        /// Only a change to true acts, by clearing the canvas; false does nothing.
        /// </summary>
        public static readonly StyledProperty<bool> IsClearCanvasProperty =
            AvaloniaProperty.Register<DrawLayerMask, bool>(nameof(IsClearCanvas));

        public bool IsClearCanvas
        {
            get => GetValue(IsClearCanvasProperty);
            set => SetValue(IsClearCanvasProperty, value);
        }

        /// <summary>
        /// Rightmost X a span may reach, in canvas coordinates; the right-drag start and every move
        /// and resize path clamp to it.
        /// </summary>
        public static readonly StyledProperty<double> MaxPointXProperty =
            AvaloniaProperty.Register<DrawLayerMask, double>(nameof(MaxPointX));

        public double MaxPointX
        {
            get => GetValue(MaxPointXProperty);
            set => SetValue(MaxPointXProperty, value);
        }

        /// <summary>
        /// Executed just before MaxPointX is read on each right press and each drag-starting left
        /// press.
        /// </summary>
        public static readonly StyledProperty<ICommand?> UpdatePointValidXProperty =
          AvaloniaProperty.Register<DrawLayerMask, ICommand?>(nameof(UpdatePointValidX));

        public ICommand? UpdatePointValidX
        {
            get => GetValue(UpdatePointValidXProperty);
            set => SetValue(UpdatePointValidXProperty, value);
        }

        /// <summary>
        /// Per-market menu configuration; OnSecurityChanged looks up the SimpleF10 entry inside its
        /// Tool menu.
        /// </summary>
        public static readonly StyledProperty<MenuConfig?> MenuConfigProperty =
          AvaloniaProperty.Register<DrawLayerMask, MenuConfig?>(nameof(MenuConfig));

        public MenuConfig? MenuConfig
        {
            get => GetValue(MenuConfigProperty);
            set => SetValue(MenuConfigProperty, value);
        }

        /// <summary>
        /// Company facts for the F10Board; a non-null value is copied onto the board and a null one
        /// closes it.
        /// </summary>
        public static readonly StyledProperty<SimpleF10Data?> SimpleF10DataProperty =
          AvaloniaProperty.Register<DrawLayerMask, SimpleF10Data?>(nameof(SimpleF10Data));

        public SimpleF10Data? SimpleF10Data
        {
            get => GetValue(SimpleF10DataProperty);
            set => SetValue(SimpleF10DataProperty, value);
        }
        /// <summary>
        /// Trend chart data; its last point decides whether the F10Board sits at the top or the
        /// bottom, and its Security must equal the control's Security before the board opens.
        /// </summary>
        public static readonly StyledProperty<DrabeTia.Glue.TradingTrendData?> TradingTrendDatasProperty =
         AvaloniaProperty.Register<DrawLayerMask, DrabeTia.Glue.TradingTrendData?>(nameof(TradingTrendDatas));

        public DrabeTia.Glue.TradingTrendData? TradingTrendDatas
        {
            get => GetValue(TradingTrendDatasProperty);
            set => SetValue(TradingTrendDatasProperty, value);
        }

        /// <summary>
        /// Chart period; trend periods show the F10Board and hide the axis scale item, other
        /// periods close the board.
        /// </summary>
        public static readonly StyledProperty<Privotec.Core.Period?> PeriodProperty =
        AvaloniaProperty.Register<DrawLayerMask, Privotec.Core.Period?>(nameof(Period));

        public Privotec.Core.Period? Period
        {
            get => GetValue(PeriodProperty);
            set => SetValue(PeriodProperty, value);
        }

        /// <summary>
        /// Set by the context menu's axis items: true for the percentage item, false for the normal
        /// one.
        /// </summary>
        public static readonly StyledProperty<bool> KLineShowPercentProperty =
        AvaloniaProperty.Register<DrawLayerMask, bool>(nameof(KLineShowPercent));

        public bool KLineShowPercent
        {
            get => GetValue(KLineShowPercentProperty);
            set => SetValue(KLineShowPercentProperty, value);
        }

        /// <summary>
        /// Executed with Unit.Default when the notes item of the context menu is pressed.
        /// </summary>
        public static readonly StyledProperty<ICommand?> OnOpenSecurityTagCommandProperty =
            AvaloniaProperty.Register<DrawLayerMask, ICommand?>(nameof(OnOpenSecurityTagCommand));

        public ICommand? OnOpenSecurityTagCommand
        {
            get => GetValue(OnOpenSecurityTagCommandProperty);
            set => SetValue(OnOpenSecurityTagCommandProperty, value);
        }

        /// <summary>
        /// Hit zone of the pointer over the confirmed span, written only by UpdateCursorStatus and
        /// ClearCanvas. A left press starts a drag only when it is not None, and DrawDrag picks
        /// move or resize from it.
        /// </summary>
        private PointerPosition _pointerPosition;

        /// <summary>
        /// Pointer position at the left press; DrawDrag and the release handler measure from it
        /// rather than from the previous move.
        /// </summary>
        private Avalonia.Point _startDragPoint;

        /// <summary>
        /// Left, top and size of the confirmed span at the left press, the base for every DrawDrag
        /// result.
        /// </summary>
        private Avalonia.Rect _startDragRect;

        /// <summary>
        /// True during a right-drag; cleared on release or when a move sees the right button up.
        /// </summary>
        private bool isDrawing = false;

        private bool _isDragging = false;

        /// <summary>
        /// Current statistics popup; ShowPopWindow replaces it on each data change.
        /// </summary>
        IntervalStatisticsPopWindow _pop;

        /// <summary>
        /// Anchor of the right-drag, with X clamped to MaxPointX at the press.
        /// </summary>
        private Avalonia.Point startPoint;

        /// <summary>
        /// Set when a right-drag ends; IsVisibleMenu turning true opens the interval menu only
        /// while this is set, and CloseMenu clears it.
        /// </summary>
        bool isWaitingMenu = false; 

        /// <summary>
        /// Created on the first right click without a drag and reused afterwards.
        /// </summary>
        ContextMenu? _contextMenu = null;

        MenuItem? _coordinateSelectedItem = null;

        MenuItem? _securityTagItem = null;

        /// <summary>
        /// Found by name in the markup, so it exists only after InitializeComponent has run.
        /// </summary>
        readonly F10Board? f10Board;

        /// <summary>
        /// SimpleF10 entry of the current market's menu configuration; its IsSelected drives the
        /// F10Board.
        /// </summary>
        private MenuItemData? simpleSet = null;

        /// <summary>
        /// InitializeComponent must run first so FindControl and the named parts exist. The board
        /// is recentred whenever its size changes, using 500 as its width while it has none: a
        /// control 1200 wide gives a left of 350.
        /// </summary>
        public DrawLayerMask() : base()
        {
            InitializeComponent();

            f10Board = this.FindControl<F10Board>("f10_board");

            // Closing the board deselects the menu entry, which in turn reaches
            // SimpleSet_PropertyChanged.
            f10Board.Closing += (_) =>
            {
                if (simpleSet != null) simpleSet.IsSelected = false;
            };

            f10Board.SizeChanged += (size) =>
            {
                if (size.Width == 0)
                {
                    f10Board.SetValue(Canvas.LeftProperty, (Width - 500) / 2);
                }
                else
                {
                    f10Board.SetValue(Canvas.LeftProperty, (Width - size.Width) / 2);
                }
            };
            PropertyChangedSubscribe();
        }


        /// <summary>
        /// Registers the four pointer handlers with the shared controller under this chart's key,
        /// moves and exits at Level2 and presses and releases at Level4. Nothing is registered when
        /// no IChartRoot parent exists.
        /// </summary>
        protected override void PrivotecControlAttachedToVisualTree(object sender, VisualTreeAttachmentEventArgs e)
        {
            var chart = this.GetParent<IChartRoot>();

            if (chart != null)
            {
                chartRootHashCode = chart.GetHashCode();

                Singleton<ChartEventNotifyController>.GetInstance()?.RegisterEvnet(
                    new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerMoved),
                    new ChartEventAndPriority(EnumPriorityLevel.Level2, PointerMoved));

                Singleton<ChartEventNotifyController>.GetInstance()?.RegisterEvnet(
                    new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerPressed),
                    new ChartEventAndPriority(EnumPriorityLevel.Level4, PointerPressed));

                Singleton<ChartEventNotifyController>.GetInstance()?.RegisterEvnet(
                    new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerExited),
                    new ChartEventAndPriority(EnumPriorityLevel.Level2, PointerExited));

                Singleton<ChartEventNotifyController>.GetInstance()?.RegisterEvnet(
                   new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerReleased),
                   new ChartEventAndPriority(EnumPriorityLevel.Level4, PointerReleased));              
            }

            base.PrivotecControlAttachedToVisualTree(sender,e);

        }

        /// <summary>
        /// Removes the registrations made on attach under the stored key with the same priorities,
        /// then clears the spans, popup and menu.
        /// </summary>
        protected override void PrivotecControlDetachedFromVisualTree(object sender, VisualTreeAttachmentEventArgs e)
        {
            Singleton<ChartEventNotifyController>.GetInstance()?.RemoveEvent(
                new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerMoved),
                new ChartEventAndPriority(EnumPriorityLevel.Level2, PointerMoved));

            Singleton<ChartEventNotifyController>.GetInstance()?.RemoveEvent(
                new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerPressed),
                new ChartEventAndPriority(EnumPriorityLevel.Level4, PointerPressed));

            Singleton<ChartEventNotifyController>.GetInstance()?.RemoveEvent(
                new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerExited),
                new ChartEventAndPriority(EnumPriorityLevel.Level2, PointerExited));

            Singleton<ChartEventNotifyController>.GetInstance()?.RemoveEvent(
                new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerReleased),
                new ChartEventAndPriority(EnumPriorityLevel.Level4, PointerReleased));

            ClearCanvas();
            base.PrivotecControlDetachedFromVisualTree(sender, e);
        }

        /// <summary>
        /// Wires reactions to this control's own styled property changes, so the handlers go with
        /// the control; called once from the constructor, after the named parts exist.
        /// </summary>
        private void PropertyChangedSubscribe()
        {
            this.GetPropertyChangedObservable(IntervalStatisticsDataProperty).Subscribe((arg) =>
            {
                if (arg.Sender != this) return;
                ShowPopWindow();
            });

            this.GetPropertyChangedObservable(IsVisbleMenuProperty).Subscribe((a) =>
            {
                var arg = (AvaloniaPropertyChangedEventArgs<bool?>)a;
                if (arg.Sender != this) return;
                if (arg.NewValue.Value == true && isWaitingMenu)
                {
                    menu.IsOpen = true;
                }
                else if (arg.NewValue.Value == false)
                {
                    ClearCanvas();
                }
                else
                {
                    CloseMenu();
                }

            });

            // Only a non-empty rect moves the span, which makes the empty Rect usable as a reset.
            // The span takes rect X, Y and width, but its height is always the control's full
            // height, not rect.Height.
            this.GetPropertyChangedObservable(RealIntervalRectProperty).Subscribe((a) =>
            {
                var arg = (AvaloniaPropertyChangedEventArgs<Rect>)a;
                if (arg.Sender != this) return;
                var rect = arg.NewValue.Value;

                if (rect.Width != 0 || rect.Height != 0)
                {
                    realRectangle.IsVisible = true;
                    realRectangle.SetValue(Canvas.LeftProperty, rect.X);
                    realRectangle.SetValue(Canvas.TopProperty, rect.Y);
                    realRectangle.Width = rect.Width;
                    realRectangle.Height = Bounds.Height;
                }
            });

            // Position comes from the margin, which relies on the top-left alignment the markup
            // gives the overlay; any move or resize also clears the drawn spans, popup and menu.
            this.GetPropertyChangedObservable(CanvasBoundsProperty).Subscribe((a) =>
            {
                var arg = (AvaloniaPropertyChangedEventArgs<Rect>)a;
                if (arg.Sender != this) return;
                Margin = new Avalonia.Thickness(arg.NewValue.Value.X, arg.NewValue.Value.Y, 0, 0);
                Height = arg.NewValue.Value.Height;
                Width = arg.NewValue.Value.Width;

                if (realRectangle.IsVisible) realRectangle.Height = Height;

                SetSimpleF10Position();

                ClearCanvas();
            });

            this.GetPropertyChangedObservable(IsClearCanvasProperty).Subscribe((a) =>
            {
                var arg = (AvaloniaPropertyChangedEventArgs<bool>)a;
                if (arg.Sender != this) return;
                if (arg.NewValue.Value) ClearCanvas();
            });

            this.GetPropertyChangedObservable(SimpleF10DataProperty).Subscribe((a) =>
            {
                var arg = (AvaloniaPropertyChangedEventArgs<SimpleF10Data?>)a;
                if (arg.Sender != this) return;
                if (arg.NewValue.Value == null)
                {
                    f10Board.Close();
                }
            });

            this.GetPropertyChangedObservable(TradingTrendDatasProperty).Subscribe(a =>
            {
                var arg = (AvaloniaPropertyChangedEventArgs<DrabeTia.Glue.TradingTrendData?>)a;
                if (arg.Sender != this) return;
                if (arg.NewValue.Value != null) SetSimpleF10Position();
            });

            // A null period counts as not trend and closes the board.
            this.GetPropertyChangedObservable(PeriodProperty).Subscribe((a) =>
            {
                var arg = (AvaloniaPropertyChangedEventArgs<Privotec.Core.Period?>)a;
                if (arg.Sender != this) return;
                if (arg.NewValue.Value?.IsTrendPeriod() ?? false)
                {
                    SetSimpleF10Position();
                }
                else
                {
                    f10Board.Close();
                }
            });

            // Copies the four fields onto the board before positioning it, so the board opens with
            // current content.
            this.GetPropertyChangedObservable(SimpleF10DataProperty).Subscribe(a =>
            {
                var arg = (AvaloniaPropertyChangedEventArgs<SimpleF10Data?>)a;
                if (arg != null && arg.Sender != this) return;
                if (arg == null)
                {
                    f10Board.Close();
                }
                else
                {
                    var newValue = arg.NewValue.Value;
                    if (newValue != null)
                    {
                        f10Board.Bussiness = newValue.Bussiness;
                        f10Board.Unban = newValue.Unban;
                        f10Board.Underweight = newValue.Underweight;
                        f10Board.Dividends = newValue.Dividends;
                        SetSimpleF10Position();
                    }
                }
            });
        }

        /// <summary>
        /// Handler for the interval menu's text block, matched by its label text: it hides the
        /// preview, asks for the calculation, shows the confirmed span and closes the menu. The
        /// press is marked handled whatever was pressed.
        /// </summary>
        private void IntervalMenu_PointerPressed(object? sender, Avalonia.Input.PointerPressedEventArgs e)
        {
            if (sender is TextBlock text && text.Text.Equals("区间统计"))
            {
                rectangle.IsVisible = false;

                CalculateInvterval?.Execute(null);

                realRectangle.IsVisible = true;

                CloseMenu();
            }

            e.Handled = true;
        }

        /// <summary>
        /// Entry point from the chart event controller; only PointerPressedEventArgs are acted on.
        /// </summary>
        private void PointerPressed(EventArgs args)
        {
            if (args is Avalonia.Input.PointerPressedEventArgs e)
            {
                Canvas_PointerPressed(e);
            }
        }

        /// <summary>
        /// A right press starts a new span: the preview is reset to zero size, the confirmed span
        /// and popup are hidden, and the start X never exceeds MaxPointX, so a press at 450 with
        /// MaxPointX 400 starts at 400. Any other press hides the preview, closes the menu and, for
        /// a left press inside a hit zone, begins a drag.
        /// </summary>
        private void Canvas_PointerPressed(Avalonia.Input.PointerPressedEventArgs e)
        {
            if (e.GetCurrentPoint(this).Properties.IsRightButtonPressed)
            {
                rectangle.IsVisible = true;
                rectangle.Width = 0;
                rectangle.Height = 0;

                // Runs before MaxPointX is read, so the clamp uses whatever value the command
                // leaves.
                UpdatePointValidX?.Execute(null);

                var point = e.GetPosition(canvas);

                if (point.X <= MaxPointX)
                {
                    startPoint = point;
                }
                else
                {
                    startPoint = new Point(MaxPointX, point.Y);
                }

                isDrawing = true;

                realRectangle.IsVisible = false;

                HidePopWindow();
            }
            else
            {
                rectangle.IsVisible = false;

                CloseMenu();

                // Recomputes the hit zone at the press point, so the drag check below does not
                // depend on an earlier move.
                UpdateCursorStatus(e.GetCurrentPoint(this));

                if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed && _pointerPosition != PointerPosition.None)
                {
                    //调用接口计算坐标点对应的x值，最大值不能超过MaxX

                    UpdatePointValidX?.Execute(null);

                    _isDragging = true;

                    _startDragPoint = e.GetPosition(canvas);

                    // Snapshot of the span before the drag; DrawDrag derives every new position
                    // from it.
                    _startDragRect = new Avalonia.Rect(new Avalonia.Point(realRectangle.GetValue(Canvas.LeftProperty), realRectangle.GetValue(Canvas.TopProperty)),
                        new Avalonia.Size(realRectangle.Width, realRectangle.Height));

                    e.Handled = true;
                }
                else
                {
                    _isDragging = false;
                }
            }

            // Every press leaves the menu flag at null, which closes the interval menu through its
            // change handler.
            IsVisibleMenu = null;
        }

        /// <summary>
        /// Entry point from the chart event controller; only PointerEventArgs are acted on.
        /// </summary>
        private void PointerMoved(EventArgs args)
        {
            if (args is Avalonia.Input.PointerEventArgs e)
            {
                Canvas_PointerMoved(e);
            }
        }

        /// <summary>
        /// Button flags are cleared whenever a move sees the button up, so a release that never
        /// reached this control cannot leave a drag or draw running. A left-button move outside a
        /// drag only updates the cursor, and right-drawing is checked before dragging.
        /// </summary>
        private void Canvas_PointerMoved(Avalonia.Input.PointerEventArgs e)
        {
            var pointer = e.GetCurrentPoint(canvas);

            if (!pointer.Properties.IsLeftButtonPressed)
            {
                _isDragging = false;
            }

            if (!pointer.Properties.IsRightButtonPressed)
            {
                isDrawing = false;
            }

            if (!_isDragging)
            {
                UpdateCursorStatus(pointer);
                if (pointer.Properties.IsLeftButtonPressed) return;
            }

            if (isDrawing && pointer.Properties.IsRightButtonPressed)
            {
                HidePopWindow();
                DrawRangeRectangle(pointer);
                e.Handled = true;
            }
            else if (_isDragging && pointer.Properties.IsLeftButtonPressed)
            {
                HidePopWindow();
                DrawDrag(pointer);
                e.Handled = true;
            }
           
        }

        /// <summary>
        /// Entry point from the chart event controller; only PointerReleasedEventArgs are acted on.
        /// </summary>
        private void PointerReleased(EventArgs args)
        {
          
            if (args is Avalonia.Input.PointerReleasedEventArgs e)
            {
                Canvas_PointerReleased(e);
            }
        }

        /// <summary>
        /// Ends a right-drag or a left-drag. A right-drag whose preview has no width or a NaN left
        /// opens the context menu; otherwise its span goes out as IntervalRange and the interval
        /// menu waits for IsVisibleMenu. A left-drag that moved publishes the new span and
        /// recalculates.
        /// </summary>
        private void Canvas_PointerReleased(Avalonia.Input.PointerReleasedEventArgs  e)
        {
            if (rectangle.IsVisible && isDrawing)
            {
                isDrawing = false;

                var start = rectangle.GetValue(Canvas.LeftProperty);
                var end = start + rectangle.Width;

                // Set for both outcomes, so IsVisibleMenu turning true afterwards opens the
                // interval menu.
                isWaitingMenu = true;
                // True only for a known, non-trend period; a null Period gives false, so the axis
                // scale item is hidden then.
                var showUpdownCoordinate = !Period?.IsTrendPeriod() ?? false;
                // A right click without moving leaves width 0, so start equals end; the left stays
                // NaN when no move has ever placed the preview.
                if ((double.IsNaN(start) || double.IsNaN(end)) || start == end)
                {
                    if (_contextMenu == null)
                    {
                        CreateContextMenu();
                    }

                    if (showUpdownCoordinate)
                    {                        
                        _coordinateSelectedItem.IsVisible = true;
                    }
                    else
                    {
                        _coordinateSelectedItem.IsVisible = false;
                    }

                    _contextMenu.Open(this);
                    // Leaves no entry selected as the menu opens.
                    _contextMenu.SelectedIndex = -1;
                }
                else
                {
                    IntervalRange = new IntervalRange()
                    {
                        Start = start,
                        End = end
                    };
                }
               
                e.Handled = true;
            }
            else if (_isDragging)
            {
                _isDragging = false;
                

                // A drag that ended where it began changes nothing and triggers no calculation.
                if (_startDragPoint == e.GetPosition(canvas)) return;

                var start = realRectangle.GetValue(Canvas.LeftProperty);
                var end = start + realRectangle.Width;
               
                IntervalRange = new IntervalRange()
                {
                    Start = start,
                    End = end
                };

                // Resetting to the empty Rect, which the change handler ignores, lets the next
                // value from outside register as a change even when it equals the previous one.
                RealIntervalRect = new Avalonia.Rect();

                CalculateInvterval?.Execute(null);

                e.Handled = true;
            }
            else           
                UpdateCursorStatus(e.GetCurrentPoint(this));
            
        }

        /// <summary>
        /// Entry point from the chart event controller; only PointerEventArgs are acted on.
        /// </summary>
        private void PointerExited(EventArgs args)
        {
            if (args is Avalonia.Input.PointerEventArgs e)
            {
                Canvas_PointerLeave(e);
            }
        }

        /// <summary>
        /// Refreshes cursor and hit zone; a point outside the bounds resets them to the arrow and
        /// None.
        /// </summary>
        private void Canvas_PointerLeave(Avalonia.Input.PointerEventArgs e)
        {

            UpdateCursorStatus(e.GetCurrentPoint(this));
             
            e.Handled = true;
        }

        /// <summary>
        /// Sizes the preview between startPoint and the pointer in either direction, clamped to the
        /// canvas top and bottom and horizontally to 0 and MaxPointX. With start X 200 and
        /// MaxPointX 400, a pointer at 150 gives left 150 width 50, at -10 gives left 0 width 200,
        /// and at 450 gives left 200 width 200.
        /// </summary>
        private void DrawRangeRectangle(Avalonia.Input.PointerPoint pointer)
        {
            var point = pointer.Position;
            var diffY = point.Y - startPoint.Y;
            var diffX = point.X - startPoint.X;

            // Below the canvas the height runs from the start down to the canvas bottom.
            if (point.Y > canvas.Bounds.Height)
            {
                rectangle.SetValue(Canvas.TopProperty, startPoint.Y);
                rectangle.Height = canvas.Bounds.Height - startPoint.Y;
            }
            else if (diffY >= 0)
            {
                rectangle.SetValue(Canvas.TopProperty, startPoint.Y);
                if (point.Y <= canvas.Bounds.Height)
                {
                    rectangle.Height = diffY;
                }
            }
            else
            {
                rectangle.SetValue(Canvas.TopProperty, Math.Max(point.Y, 0));
                rectangle.Height = point.Y >= 0 ? Math.Abs(diffY) : startPoint.Y;
            }

            if (point.X > MaxPointX)
            {
                rectangle.SetValue(Canvas.LeftProperty, startPoint.X);
                rectangle.Width = MaxPointX - startPoint.X;
            }
            else if (diffX >= 0)
            {
                rectangle.SetValue(Canvas.LeftProperty, startPoint.X);
                // Past the canvas width the width keeps its last value.
                if (point.X <= canvas.Bounds.Width)
                {
                    rectangle.Width = diffX;
                }
            }
            else
            {
                rectangle.SetValue(Canvas.LeftProperty, Math.Max(0, point.X));
                rectangle.Width = point.X >= 0 ? Math.Abs(diffX) : startPoint.X;
            }
        }

        /// <summary>
        /// Classifies the pointer against the confirmed span with a 5-pixel band on each edge and
        /// sets the cursor to match. With left 100 and width 50, X from 95 to under 105 is Left,
        /// over 145 up to 155 is Right, between is Internal, and anything else, or any point
        /// outside the control, is None. Left is tested first, so on a span narrower than 10 pixels
        /// the left edge wins.
        /// </summary>
        private void UpdateCursorStatus(Avalonia.Input.PointerPoint pointer)
        {
            
            if (pointer.Position.X < 0 || pointer.Position.X > Bounds.Width || pointer.Position.Y < 0 || pointer.Position.Y > Bounds.Height)
            {
                Cursor = Helpers.Cursors.Arrow;
                _pointerPosition = PointerPosition.None;
                return;
            }

            // Without a confirmed span there is nothing to grab, so the zone is None; a held left
            // button on a K-line period shows the hand cursor.
            if(!realRectangle.IsVisible)
            {
                if (pointer.Properties.IsLeftButtonPressed && Period.IsKLinePeriod())
                {
                    Cursor = Helpers.Cursors.Hand;
                }
                else
                {
                    Cursor = Helpers.Cursors.Arrow;
                }
                _pointerPosition = PointerPosition.None;
                return;
            }

            var left = realRectangle.GetValue(Canvas.LeftProperty);
            var right = left + realRectangle.Width;

            // Y must also lie within the span's height, which the change handler keeps at the full
            // control height.
            if (pointer.Position.X < left - 5 || pointer.Position.X > right + 5 || pointer.Position.Y < 0 || pointer.Position.Y > realRectangle.Height)
            {
                if (pointer.Properties.IsLeftButtonPressed && Period.IsKLinePeriod())
                {
                    Cursor = Helpers.Cursors.Hand;
                }
                else
                {
                    Cursor = Helpers.Cursors.Arrow;
                }
                _pointerPosition = PointerPosition.None;
                return;
            }
            else if (pointer.Position.X < left + 5)
            {

                Cursor = Helpers.Cursors.SizeWestEast;
                _pointerPosition = PointerPosition.Left;
              
            }
            else if (pointer.Position.X > right - 5)
            {
                Cursor = Helpers.Cursors.SizeWestEast;
                _pointerPosition = PointerPosition.Right;
            }
            else
            {
                Cursor = Helpers.Cursors.SizeAll;
                _pointerPosition = PointerPosition.Internal;
            }

           
        }

        /// <summary>
        /// Moves or resizes the confirmed span from the press snapshot according to
        /// _pointerPosition. A move keeps the grab offset: with the span at 100, width 50, grabbed
        /// at 120 (offset 20) and MaxPointX 400, a pointer at 200 gives left 180, at 15 pins left
        /// to 0, and at 380 or beyond pins left to 350.
        /// </summary>
        private void DrawDrag(Avalonia.Input.PointerPoint pointer)
        {
            if (_pointerPosition == PointerPosition.Internal)
            {
                //向左
                if (pointer.Position.X <= _startDragPoint.X - _startDragRect.X)
                {
                    realRectangle.SetValue(Canvas.LeftProperty, 0);
                }
                //向右
                else if (pointer.Position.X >= MaxPointX - (_startDragRect.Width + _startDragRect.X - _startDragPoint.X))
                {
                    realRectangle.SetValue(Canvas.LeftProperty, MaxPointX - _startDragRect.Width);
                }
                else
                {
                    realRectangle.SetValue(Canvas.LeftProperty,
                        pointer.Position.X - (_startDragPoint.X - _startDragRect.X));
                }
            }
            else if (_pointerPosition == PointerPosition.Left)
            {
                // Dragging the left edge keeps the old right edge fixed while the pointer stays
                // left of it: right edge 150 and pointer 110 give left 110 width 40; at or below 0
                // the span starts at 0.
                if (pointer.Position.X <= 0)
                {
                    realRectangle.SetValue(Canvas.LeftProperty, 0);
                    realRectangle.Width = _startDragRect.X + _startDragRect.Width;
                }
                else if (pointer.Position.X < _startDragRect.X + _startDragRect.Width)
                {
                    realRectangle.SetValue(Canvas.LeftProperty, pointer.Position.X);
                    realRectangle.Width = _startDragRect.X + _startDragRect.Width - pointer.Position.X;
                }
                else if (pointer.Position.X < MaxPointX)
                {
                    // Pointer crossed the old right edge: the span's left moves to that edge.
                    realRectangle.SetValue(Canvas.LeftProperty, _startDragRect.X + _startDragRect.Width);
                    realRectangle.Width = pointer.Position.X - _startDragPoint.X - _startDragRect.Width;
                }
                else
                {
                    realRectangle.Width = MaxPointX - _startDragPoint.X - _startDragRect.Width;
                    realRectangle.SetValue(Canvas.LeftProperty, MaxPointX - realRectangle.Width);
                }
               
            }
            else if (_pointerPosition == PointerPosition.Right)
            {
                // Dragging the right edge keeps the left fixed and grows by the pointer's travel:
                // width 50 grabbed at 150 and moved to 170 gives 70. At MaxPointX or beyond the
                // width reaches exactly to MaxPointX.
                if (pointer.Position.X >= MaxPointX)
                {
                    realRectangle.Width = MaxPointX - _startDragRect.X;
                }

                else if (pointer.Position.X >= _startDragRect.X)
                {
                    realRectangle.SetValue(Canvas.LeftProperty, _startDragRect.X);
                    realRectangle.Width = _startDragRect.Width + (pointer.Position.X - _startDragPoint.X);
                }
                else if (pointer.Position.X >= 0)
                {
                    // Pointer left of the old left edge: the span flips to run from the pointer to
                    // that edge, or from 0 when the pointer is off the canvas.
                    realRectangle.SetValue(Canvas.LeftProperty, pointer.Position.X);
                    realRectangle.Width = Math.Abs(pointer.Position.X - _startDragRect.X);
                }
                else
                {
                    realRectangle.SetValue(Canvas.LeftProperty, 0);
                    realRectangle.Width = _startDragRect.X;
                }

            }
        }

        /// <summary>
        /// Closes the popup only when it exists and is visible.
        /// </summary>
        private void HidePopWindow()
        {
            if (_pop?.IsVisible ?? false)
            {
                _pop.Close();
            }
        }
        /// <summary>
        /// Resets the wait flag, the tri-state menu flag and the popup together, so no later
        /// IsVisibleMenu change reopens it until a right-drag ends again.
        /// </summary>
        private void CloseMenu()
        {
            isWaitingMenu = false;
            IsVisibleMenu = null;
            menu.IsOpen = false;
        }
        /// <summary>
        /// Hides and zeroes both rectangles, closes popup and menu, and resets the hit zone so a
        /// left press cannot start a drag on a hidden span.
        /// </summary>
        private void ClearCanvas()
        {
            realRectangle.IsVisible = false;
            realRectangle.Width = 0;
            realRectangle.Height = 0;         

            rectangle.IsVisible = false;
            rectangle.Width = 0;
            rectangle.Height = 0;
            
            HidePopWindow();
            CloseMenu();
            _pointerPosition=PointerPosition.None;
        }

        /// <summary>
        /// Rebuilds the statistics popup from IntervalStatisticsData and places it at canvas Y 50,
        /// 20 pixels right of the span, converted to screen. If it would pass the window's right
        /// edge it goes 20 pixels left of the span when there is room, otherwise just inside the
        /// span's right end. Errors are logged, not thrown.
        /// </summary>
        private void ShowPopWindow()
        {
            try
            {
                if (IntervalStatisticsData != null)
                {
                    if (_pop != null)
                    {
                        // The old popup's hidden handler is removed before it closes, so closing
                        // it here does not hide the span the new popup belongs to.
                        _pop.InnerHiden -= _pop_Closed;
                        if (_pop.IsVisible) _pop.Close();
                        _pop = null;
                    }

                    _pop = new IntervalStatisticsPopWindow();
                    _pop.InnerHiden += _pop_Closed;             
                    _pop.SetDisplayData(IntervalStatisticsData);
                    _pop.IntervalUpdated += _pop_IntervalUpdated;

                    var pointerLeft = realRectangle.GetValue(Canvas.LeftProperty);
                    var point = canvas.PointToScreen(new Point((realRectangle.Width + pointerLeft + 20), 50));

                    var bounds = (VisualRoot as Window).Bounds;
                    var parentWindowPoint = (VisualRoot as Window).Position;
                    var rightPadddingScreen = bounds.Width + parentWindowPoint.X;

                    // Example with the canvas at the screen origin: window X 0 and width 1000,
                    // popup width 300, and a point at X 920 give 1220, past 1000, so with the span
                    // starting at 500 the popup starts at 180.
                    if ((point.X + _pop.Width) > rightPadddingScreen)
                    {
                        if (realRectangle.Bounds.X > _pop.Width + 20)
                        {
                            point = canvas.PointToScreen(new Point((realRectangle.Bounds.X - _pop.Width - 20), 50));
                        }
                        else
                        {
                            point = canvas.PointToScreen(new Point((pointerLeft + realRectangle.Width - _pop.Width - 20), 50));                          
                        }
                    }
                    _pop.Show(VisualRoot as Window, point);
                }                
            }
            catch(Exception ex)
            {
                Privotec.Core.Protocols.Logger.Error(ex.Message + ex.StackTrace, true);
            }
        }

        /// <summary>
        /// Hiding the popup also hides the confirmed span.
        /// </summary>
        private void _pop_Closed(object? sender, EventArgs e)
        {
            realRectangle.IsVisible = false;
        }

        private void _pop_IntervalUpdated(object? sender, IntervalUpdatedArgs e)
        {
            UpdateInterval?.Execute(e);
        }

        /// <summary>
        /// Moves the PropertyChanged subscription from the old market's SimpleF10 entry to the new
        /// one, found under the Tool menu of the new market's configuration, and closes the board.
        /// </summary>
        protected override void OnSecurityChanged(Avalonia.AvaloniaPropertyChangedEventArgs args)
        {
            if (args.NewValue is null) return; // its window closed
            var market = ((Privotec.Core.Security)args.NewValue).Market.ToString();
            var marketConfig = MenuConfig?.GetMarketConfig(market);
            if (simpleSet != null)
            {
                simpleSet.PropertyChanged -= SimpleSet_PropertyChanged;
            }
            simpleSet = marketConfig?.Menus.FirstOrDefault(t => t.Identity.Equals("Tool"))?.MenuItems.FirstOrDefault(t => t.Identity.Equals("SimpleF10"));
            if (simpleSet != null)
            {
                simpleSet.PropertyChanged += SimpleSet_PropertyChanged;
            }

            f10Board.Close();
            base.OnSecurityChanged(args);
        }

        /// <summary>
        /// Reacts only to IsSelected changes. A deselection while the board is already closing
        /// stops here; otherwise the board is closed and awaited first, then reopened through
        /// SetSimpleF10Position when selected. Both outcomes report an action whose label path
        /// differs only in its last entry, and errors are logged as warnings.
        /// </summary>
        private async void SimpleSet_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName.Equals("IsSelected"))
                {
                    if (f10Board.IsClosing && !(sender as MenuItemData).IsSelected)
                    { 
                        return;
                    }

                    await f10Board.Close();

                    if ((sender as MenuItemData)!.IsSelected)
                    {                      
                        SetSimpleF10Position();
                        Privotec.Cbas.PrivotecCbas.Current.SendAction(Privotec.Cbas.CbasKeyInput.NoneKey, new Privotec.Cbas.CbasMouseInput { Left_value = Privotec.Cbas.CbasUserInput.Down },
                        "个股",
                        "分时",
                        "工具",
                        "简版F10",
                        "打开");
                    }
                    else
                    {                       
                        Privotec.Cbas.PrivotecCbas.Current.SendAction(Privotec.Cbas.CbasKeyInput.NoneKey, new Privotec.Cbas.CbasMouseInput { Left_value = Privotec.Cbas.CbasUserInput.Down },
                       "个股",
                       "分时",
                       "工具",
                       "简版F10",
                       "关闭");
                    }
                }
            }
            catch (Exception ex)
            {
                Privotec.Core.Protocols.Logger.Warning(ex.Message + ex.StackTrace, true);
            }
        }

        /// <summary>
        /// Places and, when it can, opens the F10Board. It does nothing unless the control is
        /// visible with a positive width, the SimpleF10 entry is selected, the period is trend, and
        /// the security is a Shanghai or Shenzhen A share, StockOff, or null. The board is centred
        /// as in the constructor.
        /// </summary>
        private void SetSimpleF10Position()
        {
            if (!IsVisible || simpleSet == null || simpleSet.IsSelected == false || !Period.IsTrendPeriod())
            {
                return;
            }

            if (Width <= 0 || double.IsNaN(Width))
            {
                return;
            }

            if (Security != null && !Security.Market.IsOneOfShanghaiShenzhenStockA() && Security.Market != Privotec.Core.Markets.StockOff)
            {
                return;
            }
            if (f10Board.Bounds.Width == 0)
            {
                f10Board.SetValue(Canvas.LeftProperty, (Width - 500) / 2);
            }
            else
            {
                f10Board.SetValue(Canvas.LeftProperty, (Width - f10Board.Bounds.Width) / 2);
            }

            // With no points, or a last latest price at or above the previous close, the board is
            // anchored to the bottom; below the close it goes to the top, so latest 9.8 against
            // close 10.0 gives -0.2 and Top 0.
            if (TradingTrendDatas?.PointDatas is null || TradingTrendDatas?.PointDatas.Count == 0 ||
                (TradingTrendDatas?.PointDatas.Last().Value.TradingLatest - TradingTrendDatas?.PointDatas.Last().Value.TradingPreClose) >= 0)
            {
                // The unused anchor is set to NaN so only one of Top and Bottom positions the
                // board.
                f10Board.SetValue(Canvas.TopProperty, double.NaN);
                f10Board.SetValue(Canvas.BottomProperty, 0);
            }
            else
            {
                f10Board.SetValue(Canvas.BottomProperty, double.NaN);
                f10Board.SetValue(Canvas.TopProperty, 0);
            }

            // Opens only with non-empty data for the same security as the trend data, and never
            // while the board is shown or closing.
            if ((SimpleF10Data != null && !SimpleF10Data.IsEmpty) &&
                Security == TradingTrendDatas?.Security &&
                !f10Board.IsVisible &&
                !f10Board.IsClosing)
            {
                f10Board.Open();
            }
        }

        /// <summary>
        /// Built once, on the first right click without a drag: a notes item and an axis scale item
        /// with normal and percentage children, normal checked.
        /// </summary>
        private void CreateContextMenu()
        {
            _contextMenu = new ContextMenu();
            _contextMenu.Classes.Add("DarkTheme");
            //创建坐标菜单项集合          
            _securityTagItem = new MenuItem { Header = "股市便签" };
            _securityTagItem.Classes.Add("DarkTheme");
            _coordinateSelectedItem =  new MenuItem { Header = "坐标选择", IsSelected = false };
            _coordinateSelectedItem.Classes.Add("DarkTheme");
            

            //创建子菜单
            _securityTagItem.PointerPressed += SecurityTagItem_PointerPressed;
            var normal = new MenuItem { Header = "普通坐标", IsSelected = false };
            normal.Classes.Add("DarkTheme");
            // The check mark lives in the item's template, so the initial selection is repeated
            // once the template exists; the direct call below may find no check path yet.
            normal.TemplateApplied += (sender,e) =>
            {
                if (sender is MenuItem item)
                {
                    SelectedMenuItem(item);
                }
            };
            SelectedMenuItem(normal);

            var percentage = new MenuItem { Header = "百分比坐标", IsSelected = false };
            percentage.Classes.Add("DarkTheme");
            normal.PointerPressed += NormalCoordinate_PointerPressed;
            percentage.PointerPressed += PercentageCoordinate_PointerPressed;

            List<MenuItem> coordinateMenuItems = new List<MenuItem> { normal, percentage };
            List<MenuItem> contextMenuItems = new List<MenuItem> { _securityTagItem, _coordinateSelectedItem };
            _coordinateSelectedItem.ItemsSource = coordinateMenuItems;
            _contextMenu.ItemsSource = contextMenuItems;
        }

        private void SecurityTagItem_PointerPressed(object? sender, Avalonia.Input.PointerPressedEventArgs e)
        {
            OnOpenSecurityTagCommand?.Execute(System.Reactive.Unit.Default);
        }

        /// <summary>
        /// The two axis handlers differ only in the KLineShowPercent value they set after moving
        /// the check mark.
        /// </summary>
        private void NormalCoordinate_PointerPressed(object? sender, Avalonia.Input.PointerPressedEventArgs e)
        {
            if (sender is MenuItem item)
            {
                SelectedMenuItem(item);
                KLineShowPercent = false;
            }
        }

        private void PercentageCoordinate_PointerPressed(object? sender, Avalonia.Input.PointerPressedEventArgs e)
        {
            if (sender is MenuItem item)
            {
                SelectedMenuItem(item);
                KLineShowPercent = true;
            }
        }

        /// <summary>
        /// Hides the CheckPath of every item in the axis submenu and shows the chosen item's, so at
        /// most one check is visible; a null item changes nothing.
        /// </summary>
        private void SelectedMenuItem(MenuItem menuItem)
        {
            if (menuItem == null) return;           

            foreach (var arg in _coordinateSelectedItem.Items)
            {
                if (arg is MenuItem item)
                {
                    var path = item.GetVisualChild<Path>("CheckPath");
                    if (path != null)
                    {
                        path.IsVisible = false;
                    }
                }
            }

            var selectedPath = menuItem.GetVisualChild<Path>("CheckPath");

            if (selectedPath != null)
            {
                selectedPath.IsVisible = true;
            }
        }
    }

    /// <summary>Where the pointer is over the confirmed span: outside it, on its left or right edge, or inside.</summary>
    internal enum PointerPosition
    {
        None,
        Left,
        Right,
        Internal
    }
}
