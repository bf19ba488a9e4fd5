/*
 * A chart overlay that turns a right-button drag into a selection rectangle and a left-button drag
 * on the committed interval into a move or an edge resize. It publishes the horizontal span
 * through IntervalRange and the CalculateInvterval command. Pointer input comes from handlers
 * registered with a chart event notifier, keyed by the hash code of the enclosing IChartRoot on
 * attach and removed on detach. Reactive subscriptions on the styled properties open or close the
 * menu, clear the canvas, place the committed rectangle and show the statistics popup. Further
 * subscriptions, with the selection state of a market-specific menu item, decide where the F10
 * board sits and whether SetSimpleF10Position opens it.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using DrabeTia.UI.Avalonia.Controls;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using Avalonia.Controls.Primitives;
using Avalonia.Markup.Xaml;
using DrabeTia.Glue;
using DrabeTia.UI.ChartEventManager;
using Privotec.Util;
using DrabeTia.Util;
using Privotec.Core;
using Avalonia.Media;
using Avalonia.Threading;
using Privotec.Cbas;
using Privotec.Core.Common;
using Privotec.Core.Protocols;
using DrabeTia.Resources;
using Avalonia.Controls.Shapes;
using DrabeTia.UI.Avalonia.Helpers;

namespace DrabeTia.Widgets
{
    public partial class DrawLayerMask : PrivotecControl
    {
        /// <summary>
        /// Horizontal span in canvas coordinates, with Start as the left edge and End as the right
        /// edge. It is written when a right-drag is released with a non-zero width, and when a
        /// left-drag edit of the committed rectangle ends.
        /// </summary>
        public static readonly StyledProperty<IntervalRange> IntervalRangeProperty =
            AvaloniaProperty.Register<DrawLayerMask, IntervalRange>(
               "IntervalRange");
        /// <summary>
        /// Tri-state menu switch. True opens the popup menu only while a release is waiting for it,
        /// false clears the whole canvas, and null closes the menu. Every pointer press resets it
        /// to null.
        /// </summary>
        public static readonly StyledProperty<bool?> IsVisbleMenuProperty =
           AvaloniaProperty.Register<DrawLayerMask, bool?>(
              "IsVisibleMenu");

        /// <summary>
        /// Executed with a default argument after the menu entry is chosen and after a drag edit
        /// ends. By then IntervalRange already holds the span to compute.
        /// </summary>
        public static readonly StyledProperty<ICommand> CalculateIntervalProperty =
          AvaloniaProperty.Register<DrawLayerMask, ICommand>(
             "CalculateInvterval");
        /// <summary>
        /// A non-empty value positions realRectangle. Its height comes from Bounds, not from the
        /// rect, so the interval always spans the control's full height. Rect.Empty means no
        /// placement.
        /// </summary>
        public static readonly StyledProperty<Rect> RealIntervalRectProperty =
        AvaloniaProperty.Register<DrawLayerMask, Rect>(
           "RealIntervalRect");
        public static readonly StyledProperty<bool> IsRealRectVisibleProperty =
        AvaloniaProperty.Register<DrawLayerMask, bool>(
           "IsRealRectVisible");

        /// <summary>
        /// Each change for this instance rebuilds the statistics popup through ShowPopWindow. A
        /// null value shows nothing.
        /// </summary>
        public static readonly StyledProperty<IntervalStatisticsData> IntervalStatisticsDataProperty =
            AvaloniaProperty.Register<DrawLayerMask, IntervalStatisticsData>(
               "IntervalStatisticsData");
        /// <summary>
        /// X and Y become the left and top margin, and Width and Height become the control size.
        /// Every change also clears any selection.
        /// </summary>
        public static readonly StyledProperty<Rect> CanvasBoundsProperty =
            AvaloniaProperty.Register<DrawLayerMask, Rect>(
               "CanvasBounds");
        /// <summary>
        /// Only a change to true clears the canvas. Avalonia raises Changed only on a real change,
        /// so the value must drop back to false before another true takes effect.
        /// </summary>
        public static readonly StyledProperty<bool> IsClearCanvasProperty =
            AvaloniaProperty.Register<DrawLayerMask, bool>(
               "IsClearCanvas");
        /// <summary>
        /// Rightmost x that the selection anchor, the rubber-band width and every drag case are
        /// clamped to.
        /// </summary>
        public static readonly StyledProperty<double> MaxPointXProperty =
           AvaloniaProperty.Register<DrawLayerMask, double>(
              "MaxPointX");
        /// <summary>
        /// Executed before a right-press reads MaxPointX and before a left drag starts using it in
        /// DrawDrag.
        /// </summary>
        public static readonly StyledProperty<ICommand> UpdatePointValidXProperty =
         AvaloniaProperty.Register<DrawLayerMask, ICommand>(
            "UpdatePointValidX");
        /// <summary>
        /// Looked up by market name in OnSecurityChanged to find the menu item that controls the
        /// F10 board.
        /// </summary>
        public static readonly StyledProperty<MenuConfig> MenuConfigProperty =
           AvaloniaProperty.Register<DrawLayerMask, MenuConfig>(
              "MenuConfig");
        /// <summary>
        /// A null value closes the F10 board. A non-null value has its four fields copied into the
        /// board by the second subscription below.
        /// </summary>
        public static readonly StyledProperty<SimpleF10Data> SimpleF10DataProperty =
          AvaloniaProperty.Register<DrawLayerMask, SimpleF10Data>(
             "SimpleF10Data");
        /// <summary>
        /// The last point's latest value compared with its previous close decides whether the F10
        /// board is anchored to the bottom or the top.
        /// </summary>
        public static readonly StyledProperty<TradingTrendData> TradingTrendDatasProperty =
           AvaloniaProperty.Register<DrawLayerMask, TradingTrendData>(
              "TradingTrendDatas");
        /// <summary>
        /// A trend period repositions the F10 board, and any other period, including null, closes
        /// it. When Period is not a trend period, a right-click also shows the coordinate submenu.
        /// </summary>
        public static readonly StyledProperty<Period> PeriodProperty =
          AvaloniaProperty.Register<DrawLayerMask, Period>(
             "Period");
        /// <summary>
        /// Seeded from the user configuration in the constructor. The two coordinate handlers then
        /// write it together with that configuration so both stay equal.
        /// </summary>
        public static readonly StyledProperty<bool> KLineShowPercentProperty =
        AvaloniaProperty.Register<DrawLayerMask, bool>(
           "KLineShowPercent");
        /// <summary>
        /// Executed with Unit.Default when the security tag menu item is pressed.
        /// </summary>
        public static readonly StyledProperty<ICommand> OnOpenSecurityTagCommandProperty =
       AvaloniaProperty.Register<DrawLayerMask, ICommand>(
          "OnOpenSecurityTagCommand");
        public IntervalRange IntervalRange
        {
            get => GetValue(IntervalRangeProperty);
            set => SetValue(IntervalRangeProperty, value);
        }
        public bool? IsVisibleMenu
        {
            get => GetValue(IsVisbleMenuProperty);
            set => SetValue(IsVisbleMenuProperty, value);
        }
        public ICommand CalculateInvterval
        {
            get => GetValue(CalculateIntervalProperty);
            set => SetValue(CalculateIntervalProperty, value);
        }
        public Rect RealIntervalRect
        {
            get => GetValue(RealIntervalRectProperty);
            set => SetValue(RealIntervalRectProperty, value);
        }
        public bool IsRealRectVisible
        {
            get => GetValue(IsRealRectVisibleProperty);
            set => SetValue(IsRealRectVisibleProperty, value);
        }
        public IntervalStatisticsData IntervalStatisticsData
        {
            get => GetValue(IntervalStatisticsDataProperty);
            set => SetValue(IntervalStatisticsDataProperty, value);
        }
        public Rect CanvasBounds
        {
            get => GetValue(CanvasBoundsProperty);
            set => SetValue(CanvasBoundsProperty, value);
        }
        public bool IsClearCanvas
        {
            get => GetValue(IsClearCanvasProperty);
            set => SetValue(IsClearCanvasProperty, value);
        }
        public double MaxPointX
        {
            get => GetValue(MaxPointXProperty);
            set => SetValue(MaxPointXProperty, value);
        }
        public ICommand UpdatePointValidX
        {
            get => GetValue(UpdatePointValidXProperty);
            set => SetValue(UpdatePointValidXProperty, value);
        }
        public MenuConfig MenuConfig
        {
            get => GetValue(MenuConfigProperty);
            set => SetValue(MenuConfigProperty, value);
        }
        public SimpleF10Data SimpleF10Data
        {
            get => GetValue(SimpleF10DataProperty);
            set => SetValue(SimpleF10DataProperty, value);
        }
        public TradingTrendData TradingTrendDatas
        {
            get => GetValue(TradingTrendDatasProperty);
            set => SetValue(TradingTrendDatasProperty, value);
        }
        public Period Period
        {
            get => GetValue(PeriodProperty);
            set => SetValue(PeriodProperty, value);
        }
        public bool KLineShowPercent
        {
            get => GetValue(KLineShowPercentProperty);
            set => SetValue(KLineShowPercentProperty, value);
        }
        public ICommand OnOpenSecurityTagCommand
        {
            get => GetValue(OnOpenSecurityTagCommandProperty);
            set => SetValue(OnOpenSecurityTagCommandProperty, value);
        }
        /// <summary>
        /// Key under which the four pointer handlers were registered. Detach builds its removal
        /// keys from this stored value, so it stays zero when no chart root was found.
        /// </summary>
        private int chartRootHashCode;
        private readonly IChartEventNotify chartEventNotify;

        /// <summary>
        /// Rubber-band rectangle, visible while a right-button drag is in progress and until the
        /// menu or interval replaces it.
        /// </summary>
        private readonly Rectangle rectangle;
        /// <summary>
        /// Committed interval that left-button drags move or resize. It is hidden again when the
        /// statistics popup raises InnerHiden.
        /// </summary>
        private readonly Rectangle realRectangle;
        private readonly Canvas canvas;
        private readonly Popup menu;
        /// <summary>
        /// True from a right-button press until release, or until a move arrives without the right
        /// button held.
        /// </summary>
        private bool isDrawing;
        /// <summary>
        /// Anchor of the right-drag. Its x is clamped to MaxPointX at press time.
        /// </summary>
        private Point startPoint;
        /// <summary>
        /// Which part of realRectangle the pointer is over, set by UpdateCursorStatus. DrawDrag
        /// uses it to choose between moving and resizing one edge.
        /// </summary>
        private PointerPosition _pointerPosition;
        private bool _isDragging;
        /// <summary>
        /// Press point and rectangle captured when a left drag starts. DrawDrag always computes
        /// from this snapshot, not from the previous move.
        /// </summary>
        private Point _startDragPoint;
        private Rect _startDragRect;
        /// <summary>
        /// Current statistics popup, replaced by a new instance each time ShowPopWindow finds data.
        /// </summary>
        private IntervalStatisticsPopWindow _pop;
        private bool isWaitingMenu; //等待菜单显示
        //简版F10
        private readonly F10Board f10Board;
        /// <summary>
        /// Menu item whose IsSelected opens or closes the F10 board. Its handler is moved to the
        /// new market's item on every security change.
        /// </summary>
        private MenuItemData simpleSet;
        /// <summary>
        /// Built on first need by the right-click release path and reused afterwards.
        /// </summary>
        private ContextMenu _contextMenu;
        private MenuItem _coordinateSelectedItem;
        private MenuItem _securityTagItem;
        /// <summary>
        /// Created by the constructor, disposed and nulled on detach, and recreated on the next
        /// attach.
        /// </summary>
        private CompositeDisposable _subscriptions;
        public DrawLayerMask()
        {
            // The XAML must be loaded first so the FindControl lookups below can find the named
            // parts.
            AvaloniaXamlLoader.Load(this);

            chartEventNotify = AvaloniaLocator.Current.GetService<IChartEventNotify>();
            rectangle = this.FindControl<Rectangle>("rectangle");
            canvas = this.FindControl<Canvas>("canvas");
            menu = this.FindControl<Popup>("menu");
            realRectangle = this.FindControl<Rectangle>("realRectangle");
            f10Board = this.FindControl<F10Board>("f10_board");
            // When the board closes itself, the menu item is unchecked so the menu shows the same
            // state.
            f10Board.Closing += (_) =>
            {
                if (simpleSet != null)
                {
                    simpleSet.IsSelected = false;
                }
            };
            // A zero width means the board has not been measured yet, so an assumed width of 500
            // is centred. For example, a Width of 800 gives a left of 150.
            f10Board.SizeChanged += (size) =>
            {
                if (size.Width == 0)//初始化需要获取空间初始化大小
                {
                    f10Board.SetValue(Canvas.LeftProperty, (Width - 500) / 2);
                }
                else
                {
                    f10Board.SetValue(Canvas.LeftProperty, (Width - size.Width) / 2);
                }

            };
            KLineShowPercent = UserConfig.Instance.KLineSettings.CoordinateConfig.State == CoordinateStatus.PercentageCoordinate;
            // Subscribing here lets property values set before the first attach reach their
            // handlers.
            PropertyChangedSubscribe();
        }
        protected override void PrivotecControlAttachedToVisualTree(object? sender, VisualTreeAttachmentEventArgs e)
        {
            // Detach nulls the subscriptions, so a control that is attached again resubscribes
            // here.
            if (_subscriptions == null)
            {
                PropertyChangedSubscribe();
            }
            // Without an IChartRoot ancestor no handlers are registered, and the control then
            // receives no pointer input from the notifier.
            var chartRoot = this.GetParent<IChartRoot>();
            if (chartRoot != null)
            {
                chartRootHashCode = chartRoot.GetHashCode();
                // Press and release are registered at Level4, and move and leave at Level2. Each
                // handler is wrapped in an EventArgs adapter below.
                chartEventNotify?.RegisterEvnet(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerMove), new ChartEventAndPriority(EnumPriorityLevel.Level2, PointerMoved));
                chartEventNotify?.RegisterEvnet(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerPressed), new ChartEventAndPriority(EnumPriorityLevel.Level4, PointerPressed));
                chartEventNotify?.RegisterEvnet(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerLeave), new ChartEventAndPriority(EnumPriorityLevel.Level2, PointerLeave));
                chartEventNotify?.RegisterEvnet(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerRelease), new ChartEventAndPriority(EnumPriorityLevel.Level4, PointerReleased));
            }
            base.PrivotecControlAttachedToVisualTree(sender, e);
        }
        protected override void PrivotecControlDetachedFromVisualTree(object? sender, VisualTreeAttachmentEventArgs e)
        {
            // Removal rebuilds the same identities and priority levels used at attach time from
            // the stored hash code.
            chartEventNotify?.RemoveEvent(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerMove), new ChartEventAndPriority(EnumPriorityLevel.Level2, PointerMoved));
            chartEventNotify?.RemoveEvent(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerPressed), new ChartEventAndPriority(EnumPriorityLevel.Level4, PointerPressed));
            chartEventNotify?.RemoveEvent(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerLeave), new ChartEventAndPriority(EnumPriorityLevel.Level2, PointerLeave));
            chartEventNotify?.RemoveEvent(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerRelease), new ChartEventAndPriority(EnumPriorityLevel.Level4, PointerReleased));
            // Clearing first closes the popup and menu before the subscriptions that drive them
            // are disposed.
            ClearCanvas();
            _subscriptions?.Dispose();
            _subscriptions = null;
            base.PrivotecControlDetachedFromVisualTree(sender, e);
        }

        void PropertyChangedSubscribe()
        {
            _subscriptions = new CompositeDisposable();
            // StyledProperty.Changed is a class-wide observable, so every subscription filters on
            // Sender to react only to this instance.
            _subscriptions.Add(IntervalStatisticsDataProperty.Changed.Where(a => a.Sender == this).Subscribe((arg) =>
            {
                ShowPopWindow();
            }));
            _subscriptions.Add(IsVisbleMenuProperty.Changed.Where(a => a.Sender == this).Subscribe((arg) =>
            {
                // True without a waiting release falls to the last branch, and so does null.
                // CloseMenu then sets IsVisibleMenu to null, which re-enters here and closes once
                // more. Setting null again is no change, so nothing further fires.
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
            }));
            _subscriptions.Add(RealIntervalRectProperty.Changed.Where(a => a.Sender == this).Subscribe((arg) =>
            {
                var value = arg.NewValue.Value;
                if (value != Rect.Empty)
                {
                    realRectangle.SetValue(Canvas.LeftProperty, value.X);
                    realRectangle.SetValue(Canvas.TopProperty, value.Y);
                    realRectangle.Width = value.Width;
                    realRectangle.Height = Bounds.Height;
                }

            }));
            _subscriptions.Add(CanvasBoundsProperty.Changed.Where(a => a.Sender == this).Subscribe((arg) =>
            {
                // For example, bounds of (40, 10, 600, 300) give a margin of 40,10 and a size of
                // 600 by 300.
                Margin = new Thickness(arg.NewValue.Value.X, arg.NewValue.Value.Y, 0, 0);
                Height = arg.NewValue.Value.Height;
                Width = arg.NewValue.Value.Width;
                if (realRectangle.IsVisible)
                {
                    realRectangle.Height = Height;
                }
                SetSimpleF10Position();
                // After a size change no rubber band, committed interval, popup or menu remains.
                ClearCanvas();
            }));
            _subscriptions.Add(IsClearCanvasProperty.Changed.Where(a => a.Sender == this).Subscribe((arg) =>
            {
                if (arg.NewValue.Value) ClearCanvas();
            }));
            _subscriptions.Add(SimpleF10DataProperty.Changed.Where(a => a.Sender == this).Subscribe((arg) =>
            {
                // For null this handler closes the board. The later handler on the same property
                // does nothing for null, because its value check fails.
                if (arg.NewValue.Value == null)
                {
                    f10Board.Close();
                }
            }));
            _subscriptions.Add(TradingTrendDatasProperty.Changed.Where(a => a.Sender == this).Subscribe((arg) =>
            {
                if (arg.NewValue.Value != null)
                {
                    SetSimpleF10Position();
                }
            }));
            _subscriptions.Add(PeriodProperty.Changed.Where(a => a.Sender == this).Subscribe((arg) =>
            {
                // A null Period makes the comparison false, so the board closes.
                if (arg.NewValue.Value?.IsTrendPeriod() == true)
                {
                    SetSimpleF10Position();
                }
                else
                {
                    f10Board.Close();
                }
            }));
            // Second handler on SimpleF10DataProperty. It copies the business, unban, underweight
            // and dividend data into the board and then re-runs the placement logic.
            _subscriptions.Add(SimpleF10DataProperty.Changed.Where(a => a.Sender == this).Subscribe((arg) =>
            {
                if (arg == null)
                {
                    f10Board.Close();
                }
                else
                {
                    SimpleF10Data value = arg.NewValue.Value;
                    if (value != null)
                    {
                        f10Board.Bussiness = value.Bussiness;
                        f10Board.Unban = value.Unban;
                        f10Board.Underweight = value.Underweight;
                        f10Board.Dividends = value.Dividends;
                        SetSimpleF10Position();
                    }
                }
            }));
        }
        /// <summary>
        /// Matches the pressed TextBlock by its exact text. It hides the rubber band, runs the
        /// calculation, then shows the committed rectangle and closes the menu. The press is marked
        /// handled even when no text matches.
        /// </summary>
        private void IntervalMenu_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            TextBlock text = sender as TextBlock;
            if (text != null)
            {
                if (text.Text.Equals("区间统计"))
                {
                    rectangle.IsVisible = false;
                    CalculateInvterval?.Execute(default);
                    realRectangle.IsVisible = true;
                    CloseMenu();
                }
            }
            e.Handled = true;
        }
        /// <summary>
        /// Adapts the notifier's EventArgs. Any other argument type is ignored, as in the other
        /// three adapters.
        /// </summary>
        private void PointerPressed(EventArgs args)
        {
            if (args is PointerPressedEventArgs e)
            {
                Canvas_PointerPressed(e);
            }
        }
        /// <summary>
        /// A right press starts a new selection and hides the committed interval and its popup. A
        /// left press on a part of the committed interval starts a drag. Any other press just hides
        /// the rubber band and closes the menu.
        /// </summary>
        private void Canvas_PointerPressed(PointerPressedEventArgs e)
        {
            if (e.GetCurrentPoint(this).Properties.IsRightButtonPressed)
            {
                rectangle.IsVisible = true;
                //重置宽高为0
                rectangle.Width = 0;
                rectangle.Height = 0;
                // Runs before MaxPointX is read below. For example, with MaxPointX at 500, a press
                // at x 620 anchors at (500, y).
                UpdatePointValidX?.Execute(default);
                Point point = e.GetPosition(canvas);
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
                // The drag mode is recomputed from the press location, so a hover state from
                // earlier moves is not reused.
                UpdateCursorStatus(e.GetCurrentPoint(this));
                if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed && _pointerPosition != PointerPosition.None)
                {
                    UpdatePointValidX?.Execute(default);
                    _isDragging = true;
                    _startDragPoint = e.GetPosition(canvas);
                    // Canvas.Left and Width are read back from realRectangle, because DrawDrag
                    // changes them directly.
                    _startDragRect = new Rect(new Point(realRectangle.GetValue(Canvas.LeftProperty), realRectangle.GetValue(Canvas.TopProperty)),
                        new Size(realRectangle.Width, realRectangle.Height));
                    e.Handled = true;
                }
                else
                {
                    _isDragging = false;
                }
            }
            // Every press resets the menu switch. A later true then comes from a fresh change.
            IsVisibleMenu = null;
        }
        private void PointerMoved(EventArgs args)
        {
            if (args is PointerEventArgs e)
            {
                Canvas_PointerMoved(e);
            }
        }

        /// <summary>
        /// A button that is no longer held ends its gesture, so a stale drawing or dragging flag
        /// clears on the next move.
        /// </summary>
        private void Canvas_PointerMoved(PointerEventArgs e)
        {
            PointerPoint pointer = e.GetCurrentPoint(canvas);
            if (!pointer.Properties.IsLeftButtonPressed)
            {
                _isDragging = false;
            }
            if (!pointer.Properties.IsRightButtonPressed)
            {
                isDrawing = false;
            }
            // While not dragging, the cursor follows hover. A left-button move that is not a drag
            // returns without marking the event handled.
            if (!_isDragging)
            {
                UpdateCursorStatus(pointer);
                if (pointer.Properties.IsLeftButtonPressed)
                {
                    return;
                }
            }
            // Drawing is checked before dragging and returns, so a right-drag suppresses drag
            // handling for that move.
            if (isDrawing && pointer.Properties.IsRightButtonPressed)
            {
                HidePopWindow();
                DrawRangeRectangle(pointer);
                e.Handled = true;
                return;
            }
            if (_isDragging && pointer.Properties.IsLeftButtonPressed)
            {
                HidePopWindow();
                DrawDrag(pointer);
                e.Handled = true;
            }
        }
        private void PointerReleased(EventArgs args)
        {
            if (args is PointerReleasedEventArgs e)
            {
                Canvas_PointerReleased(e);
            }
        }
        /// <summary>
        /// A right-drag ends either in the context menu or in a new IntervalRange. A left drag ends
        /// in a recalculation for the moved or resized interval.
        /// </summary>
        private void Canvas_PointerReleased(PointerReleasedEventArgs e)
        {
            if (rectangle.IsVisible && isDrawing)
            {
                isDrawing = false;

                var left = rectangle.GetValue(Canvas.LeftProperty);
                var right = left + rectangle.Width;
                // This is set in both branches. In the interval branch, a later IsVisibleMenu of
                // true opens the popup menu for this selection.
                isWaitingMenu = true;
                // A null Period makes isKLine false, which hides the coordinate submenu.
                bool isKLine = Period?.IsTrendPeriod() == false;
                // A right click without movement leaves Width at 0, so left equals right.
                // Canvas.Left stays NaN when no move ever set it, which is Avalonia's default for
                // an unset position. Both cases open the context menu instead of a selection.
                if (double.IsNaN(left) || double.IsNaN(right) || left == right)
                {
                    if (_contextMenu == null)
                    {
                        CreateContextMenu();
                    }
                    if (isKLine)
                    {
                        _coordinateSelectedItem.IsVisible = true;
                    }
                    else
                    {
                        _coordinateSelectedItem.IsVisible = false;
                    }
                    _contextMenu.Open(this);
                    // Clears any leftover highlight from the previous opening.
                    _contextMenu.SelectedIndex = -1;
                }
                else
                {
                    IntervalRange = new IntervalRange() { Start = left, End = right };
                }
                e.Handled = true;
                return;
            }
            if (_isDragging)
            {
                _isDragging = false;
                // A release at the exact press point changes nothing, so no range is published and
                // no recalculation runs.
                if (_startDragPoint == e.GetPosition(canvas))
                {
                    return;
                }
                var left = realRectangle.GetValue(Canvas.LeftProperty);
                var right = left + realRectangle.Width;
                IntervalRange = new IntervalRange() { Start = left, End = right };
                // Resetting to Empty means a later identical rect still counts as a change and
                // repositions realRectangle.
                RealIntervalRect = Rect.Empty;
                CalculateInvterval?.Execute(default);

                e.Handled = true;
            }
            else
            {
                // Outside a drag, the cursor is refreshed for the release position.
                UpdateCursorStatus(e.GetCurrentPoint(this));
            }
        }
        private void PointerLeave(EventArgs args)
        {
            if (args is PointerEventArgs e)
            {
                Canvas_PointerLeave(e);
            }
        }
        private void Canvas_PointerLeave(PointerEventArgs e)
        {
            UpdateCursorStatus(e.GetCurrentPoint(this));
            e.Handled = true;
        }
        /// <summary>
        /// Normalises anchor and pointer into a non-negative top, height, left and width, clamped
        /// vertically to the canvas and horizontally to MaxPointX. For example, with start (100,
        /// 50) and pointer (60, 80), deltaX is -40, so left is 60 and width 40, while top is 50 and
        /// height 30.
        /// </summary>
        private void DrawRangeRectangle(PointerPoint pointer)
        {
            Point mousePoint = pointer.Position;
            double deltaY = mousePoint.Y - startPoint.Y;
            double deltaX = mousePoint.X - startPoint.X;
            // Below the canvas, the height stops at the bottom edge. Above it, the top clamps to 0
            // and the height becomes startPoint.Y.
            if (mousePoint.Y > canvas.Bounds.Height)
            {
                rectangle.SetValue(Canvas.TopProperty, startPoint.Y);
                rectangle.Height = canvas.Bounds.Height - startPoint.Y;
            }
            else if (deltaY >= 0)
            {
                rectangle.SetValue(Canvas.TopProperty, startPoint.Y);
                if (mousePoint.Y <= canvas.Bounds.Height)
                {
                    rectangle.Height = deltaY;
                }
            }
            else
            {
                rectangle.SetValue(Canvas.TopProperty, Math.Max(mousePoint.Y, 0));
                rectangle.Height = mousePoint.Y >= 0 ? Math.Abs(deltaY) : startPoint.Y;
            }
            //宽
            if (mousePoint.X > MaxPointX)
            {
                rectangle.SetValue(Canvas.LeftProperty, startPoint.X);
                rectangle.Width = MaxPointX - startPoint.X;
            }
            else if (deltaX >= 0)
            {
                rectangle.SetValue(Canvas.LeftProperty, startPoint.X);
                // A pointer beyond the canvas width but not beyond MaxPointX keeps the previous
                // width.
                if (mousePoint.X <= canvas.Bounds.Width)
                {
                    rectangle.Width = deltaX;
                }
            }
            else
            {
                rectangle.SetValue(Canvas.LeftProperty, Math.Max(0, mousePoint.X));
                // For example, with a start at 100 and the pointer at -20, left becomes 0 and
                // width 100.
                rectangle.Width = mousePoint.X >= 0 ? Math.Abs(deltaX) : startPoint.X;
            }
        }
        /// <summary>
        /// Sets the cursor and _pointerPosition from the pointer location. A 5-pixel band on either
        /// side of each edge of the committed interval selects a resize.
        /// </summary>
        private void UpdateCursorStatus(PointerPoint pointer)
        {
            //超出DrawLayerMask
            if (pointer.Position.X < 0 || pointer.Position.X > Bounds.Width || pointer.Position.Y < 0 || pointer.Position.Y > Bounds.Height)
            {
                Cursor = Cursors.Arrow;
                _pointerPosition = PointerPosition.None;
            }
            else if (realRectangle.IsVisible == false)
            {
                // With no committed interval, hovering never starts a drag. Only the cursor shape
                // depends on the left button and a K-line period.
                if (pointer.Properties.IsLeftButtonPressed && Period.IsKLinePeriod())
                {
                    Cursor = Cursors.Hand;
                }
                else
                {
                    Cursor = Cursors.Arrow;
                }
                _pointerPosition = PointerPosition.None;
            }
            else
            {
                double left = realRectangle.GetValue(Canvas.LeftProperty);
                double right = left + realRectangle.Width;
                // For example, with left 100 and width 200, x below 95 or above 305 gives None.
                // Then 95 to under 105 gives Left, above 295 gives Right, and anything between
                // gives Internal. In a rectangle narrower than 10, the left test wins because it
                // comes first.
                if (pointer.Position.X < left - 5 || pointer.Position.X > right + 5 ||
                    pointer.Position.Y < 0 || pointer.Position.Y > realRectangle.Height)
                {
                    if (pointer.Properties.IsLeftButtonPressed && Period.IsKLinePeriod())
                    {
                        Cursor = Cursors.Hand;
                    }
                    else
                    {
                        Cursor = Cursors.Arrow;
                    }
                    _pointerPosition = PointerPosition.None;
                }
                else if (pointer.Position.X < left + 5)
                {
                    Cursor = Cursors.SizeWestEast;
                    _pointerPosition = PointerPosition.Left;
                }
                else if (pointer.Position.X > right - 5)
                {
                    Cursor = Cursors.SizeWestEast;
                    _pointerPosition = PointerPosition.Right;
                }
                else
                {
                    Cursor = Cursors.SizeAll;
                    _pointerPosition = PointerPosition.Internal;
                }
            }
        }
        /// <summary>
        /// Applies the current pointer to the drag snapshot according to _pointerPosition. With
        /// None, nothing changes.
        /// </summary>
        private void DrawDrag(PointerPoint pointer)
        {
            // A move keeps the grab offset constant and clamps left to 0 and the right edge to
            // MaxPointX. For example, with X 100, width 200, a grab at 150 and MaxPointX 500, a
            // pointer at 400 passes the 350 limit and gives a left of 300.
            if (_pointerPosition == PointerPosition.Internal)
            {
                if (pointer.Position.X <= _startDragPoint.X - _startDragRect.X)
                {
                    realRectangle.SetValue(Canvas.LeftProperty, 0d);
                }
                else if (pointer.Position.X >= MaxPointX - (_startDragRect.Width + _startDragRect.X - _startDragPoint.X))
                {
                    realRectangle.SetValue(Canvas.LeftProperty, MaxPointX - _startDragRect.Width);
                }
                else
                {
                    realRectangle.SetValue(Canvas.LeftProperty, pointer.Position.X - (_startDragPoint.X - _startDragRect.X));
                }
            }
            else if (_pointerPosition == PointerPosition.Left)
            {
                // At or left of 0, the rectangle runs from 0 to the original right edge.
                if (pointer.Position.X <= 0)
                {
                    realRectangle.SetValue(Canvas.LeftProperty, 0d);
                    realRectangle.Width = _startDragRect.X + _startDragRect.Width;
                }
                else if (pointer.Position.X < _startDragRect.X + _startDragRect.Width)
                {
                    realRectangle.SetValue(Canvas.LeftProperty, pointer.Position.X);
                    realRectangle.Width = _startDragRect.X + _startDragRect.Width - pointer.Position.X;
                }
                else if (pointer.Position.X < MaxPointX)
                {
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
                // At or past MaxPointX, the width reaches MaxPointX and the left edge stays where
                // it was.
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
                    realRectangle.SetValue(Canvas.LeftProperty, pointer.Position.X);
                    realRectangle.Width = Math.Abs(pointer.Position.X - _startDragRect.X);
                }
                else
                {
                    realRectangle.SetValue(Canvas.LeftProperty, 0d);
                    realRectangle.Width = _startDragRect.X;
                }
            }
        }
        private void HidePopWindow()
        {
            if (_pop?.IsVisible ?? false)
            {
                _pop.Close();
            }
        }
        /// <summary>
        /// Clearing isWaitingMenu means a later IsVisibleMenu of true cannot open the menu for a
        /// selection that is already gone.
        /// </summary>
        private void CloseMenu()
        {
            isWaitingMenu = false;
            IsVisibleMenu = null;
            menu.IsOpen = false;
        }

        /// <summary>
        /// Returns both rectangles to hidden and zero size, closes the popup and menu, and resets
        /// the hover state.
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
            _pointerPosition = PointerPosition.None;
        }
        private void ShowPopWindow()
        {
            try
            {
                if (IntervalStatisticsData != null)
                {
                    // The handler is detached before closing, so the old popup's hide does not
                    // reach _pop_Closed and hide the committed interval.
                    if (_pop != null)
                    {
                        _pop.InnerHiden -= _pop_Closed;
                        if (_pop.IsVisible)
                            _pop.Close();

                        _pop = null;
                    }
                    _pop = new IntervalStatisticsPopWindow();
                    _pop.InnerHiden += _pop_Closed;
                    _pop.SetDisplayData(IntervalStatisticsData);
                    double x = realRectangle.GetValue(Canvas.LeftProperty);
                    // The target is 20 px right of the interval at a canvas y of 50, converted to
                    // screen pixels.
                    PixelPoint point = canvas.PointToScreen(new Point(realRectangle.Width + x + 20, 50));
                    var parentRect = ((Window)VisualRoot).Bounds;
                    var parentPoint = ((Window)VisualRoot).Position;
                    var parentMaxX = parentRect.Width + parentPoint.X;
                    // If the popup would pass the window's right edge, it goes left of the
                    // interval when there is room. Otherwise it goes inside the interval's right
                    // edge. For example, with left 100, width 200 and a popup 250 wide, it lands
                    // at 30.
                    if (point.X + _pop.Width > parentMaxX)
                    {
                        if (realRectangle.Bounds.X > _pop.Width + 20)
                        {
                            point = canvas.PointToScreen(new Avalonia.Point(realRectangle.Bounds.X - _pop.Width - 20, 50));
                        }
                        else
                        {
                            point = canvas.PointToScreen(new Avalonia.Point(x + realRectangle.Width - (_pop.Width) - 20, 50));
                        }
                    }
                    _pop.Show((Window)VisualRoot, point);
                }
            }
            catch (Exception e)
            {
                // Failures while building or placing the popup are logged instead of thrown.
                Logger.Error(e.Message + e.StackTrace, true);
            }
        }
        /// <summary>
        /// Hiding the statistics popup also hides the interval it describes.
        /// </summary>
        private void _pop_Closed(object sender, EventArgs e)
        {
            realRectangle.IsVisible = false;
        }
        /// <summary>
        /// Moves the PropertyChanged handler from the previous menu item to the new market's item,
        /// so only the current item's selection reaches SimpleSet_PropertyChanged. The board is
        /// closed on every security change.
        /// </summary>
        protected override void OnSecurityChanged(AvaloniaPropertyChangedEventArgs args)
        {
            var market = ((Security)args.NewValue).Market.ToString();
            var configMarket = MenuConfig?.GetMarketConfig(market);
            if (simpleSet != null)
            {
                simpleSet.PropertyChanged -= SimpleSet_PropertyChanged;
            }
            //获取菜单中的简版F10
            simpleSet = configMarket?.Menus.FirstOrDefault(t => t.Identity.Equals("Tool"))
                ?.MenuItems.FirstOrDefault(t => t.Identity.Equals("SimpleF10"));
            if (simpleSet != null)
            {
                simpleSet.PropertyChanged += SimpleSet_PropertyChanged;
            }
            f10Board.Close();
            base.OnSecurityChanged(args);
        }

        /// <summary>
        /// Reacts only to IsSelected changes. The board's close is awaited before a reopen, and
        /// each transition sends the matching open or close action path.
        /// </summary>
        private async void SimpleSet_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName.Equals("IsSelected"))
                {
                    if (f10Board.IsClosing && !((MenuItemData)sender).IsSelected)//如果f10正在关闭并且菜单没有选中状态中
                    {
                        return;
                    }
                    await f10Board.Close();
                    if (((MenuItemData)sender).IsSelected)
                    {
                        SetSimpleF10Position();
                        PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Left_value = CbasUserInput.Released_value }, new[] { "个股", "分时", "工具", "简版F10", "打开" });
                    }
                    else
                    {
                        PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Left_value = CbasUserInput.Released_value }, new[] { "个股", "分时", "工具", "简版F10", "关闭" });
                    }
                }
            }
            catch (Exception ex)
            {
                // Being async void, this method would otherwise let exceptions escape. They are
                // logged as warnings instead.
                Logger.Warning(ex.Message + ex.StackTrace, true);
            }
        }
        /// <summary>
        /// Centres the board, anchors it by price direction and opens it. This happens only when
        /// all guards pass: the control is visible, the item is selected, the period is a trend
        /// period, the width is valid and the market is supported. A null Security passes the
        /// market guard.
        /// </summary>
        private void SetSimpleF10Position()
        {
            if (!IsVisible || simpleSet == null || simpleSet.IsSelected == false || !Period.IsTrendPeriod())//周期是否是分时
            {
                return;
            }
            if (Width <= 0 || double.IsNaN(Width))//大小是否正确
            {
                return;
            }
            if (Security != null && !Security.Market.IsOneOfShanghaiShenzhenStockA() && Security.Market != Markets.StockOff)//品种是否支持
            {
                return;
            }
            // The same 500 fallback as the constructor covers a board that is not yet measured.
            if (f10Board.Bounds.Width == 0)
            {
                f10Board.SetValue(Canvas.LeftProperty, (Width - 500) / 2);
            }
            else
            {
                f10Board.SetValue(Canvas.LeftProperty, (Width - f10Board.Bounds.Width) / 2);
            }

            // Missing or empty trend data leaves isRising true, which anchors the board to the
            // bottom.
            bool isRising = true;
            if (TradingTrendDatas?.PointDatas != null)
            {
                if (TradingTrendDatas?.PointDatas.Count != 0)
                {
                    // For example, a latest value of 10.5 against a previous close of 10.2 gives a
                    // rising chart.
                    isRising = (TradingTrendDatas?.PointDatas.Last().Value.TradingLatest - TradingTrendDatas?.PointDatas.Last().Value.TradingPreClose) >= 0;
                }
            }
            if (isRising)
            {
                //红涨根据图表，设置位置
                f10Board.SetValue(Canvas.TopProperty, double.NaN);
                // Setting the opposite edge to NaN unsets it, so Canvas positions the board by one
                // edge only.
                f10Board.SetValue(Canvas.BottomProperty, 0d);
            }
            else
            {
                f10Board.SetValue(Canvas.BottomProperty, double.NaN);
                f10Board.SetValue(Canvas.TopProperty, 0d);
            }
            if (SimpleF10Data != null && SimpleF10Data.IsEmpty == false)
            {
                if (Security == TradingTrendDatas?.Security)
                {
                    //SimpleF10Data中的Code表示的是box中存储的品种
                    //这个判断目的：图表品种切换立刻又切换为分时周期，调用了打开简版F10但是F10数据对应的不是图表中的品种数据
                    if (f10Board.IsVisible == false && f10Board.IsClosing == false)
                    {
                        // The IsClosing check keeps a close that is still running from being
                        // followed by a second open.
                        f10Board.Open();
                    }
                }
            }
        }

        private void SecurityTagItem_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            // Passes Unit.Default, so the command receives no data from the menu.
            OnOpenSecurityTagCommand?.Execute(Unit.Default);
        }
        //普通坐标轴
        private void NormalCoordinate_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            // Checks the pressed item, then sets the flag and the persisted user configuration to
            // normal coordinates together.
            MenuItem pressedMenuItem = sender as MenuItem;
            if (pressedMenuItem != null)
            {
                SelectedMenuItem(pressedMenuItem);
                KLineShowPercent = false;
                UserConfig.Instance.KLineSettings.CoordinateConfig.State = CoordinateStatus.NormalCoordinate;
            }
        }

        private void PercentageCoordinate_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            // This mirrors the normal-coordinate handler, but for percentage coordinates.
            MenuItem pressedMenuItem = sender as MenuItem;
            if (pressedMenuItem != null)
            {
                SelectedMenuItem(pressedMenuItem);
                KLineShowPercent = true;
                UserConfig.Instance.KLineSettings.CoordinateConfig.State = CoordinateStatus.PercentageCoordinate;
            }
        }

        /// <summary>
        /// Hides the CheckPath of every child of the coordinate submenu and then shows the pressed
        /// item's, so exactly one entry appears checked when each child has one.
        /// </summary>
        private void SelectedMenuItem(MenuItem menuItem)
        {
            if (menuItem == null)
            {
                return;
            }
            foreach (var item in _coordinateSelectedItem.Items)
            {
                MenuItem menu = item as MenuItem;
                if (menu != null)
                {
                    var checkPath = menu.GetVisualChild<Path>("CheckPath");
                    if (checkPath != null)
                    {
                        checkPath.IsVisible = false;
                    }
                }
            }

            var currentCheckPath = menuItem.GetVisualChild<Path>("CheckPath");
            if (currentCheckPath != null)
            {
                currentCheckPath.IsVisible = true;
            }
        }
    }
}
