/*
 * Hosts a virtualized quote grid beside a vertical scroll bar and turns user input into view-model
 * commands. The bar's value, maximum and viewport are two-way bound to RequestBeginValue,
 * RequestMaximum and RequestStepLength, so scroll position is counted in rows and held by the data
 * context. Scroll, wheel, paging, sort, resize and key handlers change those values or
 * ActiveSecurityFields, then run RequestData, DrawEmpty or DrawIndex. The view model answers
 * through ReplySecurityList and calls the AfterDataReplyNotify callback, which reselects
 * SelectionIndex on the UI thread; equality checks on SelectionIndex stop selection from bouncing
 * between grid and view model.
 */
using Avalonia.Controls;
using Avalonia;
using Avalonia.Input;
using Avalonia.Interactivity;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.Input;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls.Primitives;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using DrabeTia.Util.Extensions;
using DrabeTia.Util;
using Avalonia.Data;
using Privotec.Sdk;
using Privotec.Cbas;
using Avalonia.Threading;
using System.Reactive.Linq;
using Avalonia.Markup.Xaml.MarkupExtensions;
using PlatformInfo = CefNet.PlatformInfo;

namespace DrabeTia.Widgets
{
    public partial class SecurityGridWidget : PrivotecControl, IHotKey
    {
        #region Private Member
        /// <summary>
        /// Current top row of the visible page. It reads 0 when the bar is absent, and writes are
        /// clamped to the range 0 to Maximum.
        /// </summary>
        public double ScrollValue
        {
            get
            {
                return verticalScrollBar != null ? verticalScrollBar.Value : 0;
            }
            // Writes are dropped while VerticalScrollBar_ValueChanged is raising
            // VScrollValueChanged (_ScrollValueChanged is true), so a listener that sets the value
            // back cannot feed the bar again. Example: with Maximum 80, setting -5 stores 0 and
            // setting 95 stores 80.
            protected set
            {
                bool isChanged = true;
                lock (lock_ScrollValue)
                {
                    isChanged = !_ScrollValueChanged;
                }
                if (isChanged)
                {
                    // Nothing is written when the IsBad extension flags the bar.
                    if (verticalScrollBar.IsBad())
                    {
                        return;
                    }
                    if (value < 0)
                    {
                        verticalScrollBar.Value = 0;
                    }
                    else if (value > verticalScrollBar.Maximum)
                    {
                        verticalScrollBar.Value = verticalScrollBar.Maximum;
                    }
                    else
                        verticalScrollBar.Value = value;
                }
            }
        }

        /// <summary>
        /// Upper bound of ScrollValue in rows. Reads 0 without a bar, and negative writes are
        /// stored as 0, so a Maximum of 0 means there is nothing to scroll.
        /// </summary>
        public double ScrollMaximum
        {
            get
            {
                return verticalScrollBar != null ? verticalScrollBar.Maximum : 0;
            }
            protected set
            {
                if (!verticalScrollBar.IsNull())
                {
                    verticalScrollBar.Maximum = Math.Max(value, 0);
                }
            }
        }

        /// <summary>
        /// Number of rows that fit on one page. Reads 0 when there is no bar or when IsBad flags
        /// the stored viewport.
        /// </summary>
        public double ScrollViewportSize
        {
            get
            {
                if (verticalScrollBar != null && !verticalScrollBar.ViewportSize.IsBad())
                {
                    return verticalScrollBar.ViewportSize;
                }
                return 0;
            }
            protected set
            {
                // Negative sizes are ignored. When the viewport changes, Maximum shifts by the
                // difference so the bottom of the list stays reachable. Example: Maximum 80 and
                // viewport 20, with a new size of 25, gives 80 + 20 - 25 = 75. A Maximum of 0
                // stays 0.
                if (verticalScrollBar != null && value >= 0)
                {
                    // Must run before the viewport is assigned on the next line, because the old
                    // viewport is read here.
                    ScrollMaximum = ScrollMaximum != 0 ? ScrollMaximum + ScrollViewportSize - value : 0;
                    verticalScrollBar.ViewportSize = value;
                }
            }
        }

        /// <summary>
        /// Header that currently shows the sort arrow, so that RefreshHeaerUI can restore its plain
        /// name when another column is sorted.
        /// </summary>
        protected HeaderButton _sortedColumn;
        /// <summary>
        /// Menu built once in InitUI and reused. OpeningContextMenu only toggles the visibility of
        /// its items.
        /// </summary>
        protected ContextMenu _contextMenu = null;
        /// <summary>
        /// Set by SetTableFocus and cleared by AfterRefershVirutalTable once the grid has received
        /// focus after a data reply.
        /// </summary>
        protected bool _isDataGridFocusDefault = false;
        /// <summary>
        /// Note preview popup. At most one is open at a time; the enter handler returns while it is
        /// visible.
        /// </summary>
        private PopupWindow _tagPopupWindow;

        #endregion

        /// <summary>
        /// 列表滚动数据刷新订阅事件
        /// </summary>
        public event Action<double> VScrollValueChanged = null;
        /// <summary>
        /// Not raised anywhere in the code shown here.
        /// </summary>
        public event Action<double> HScrollValueChanged = null;
        /// <summary>
        /// Raised with the grid's horizontal scroll value after arrow keys or a horizontal scroll
        /// in the grid, so other widgets can follow the same column offset.
        /// </summary>
        public event Action<double> OptionHScrollMoved = null;

        #region Private Filed
        /// <summary>
        /// Holds the AfterRefershVirutalTable delegate. The constructor pushes it one way to the
        /// view model's AfterDataReplyNotify, giving the view model a callback to run after each
        /// reply.
        /// </summary>
        private readonly StyledProperty<Action> AfterRefershVirutalTableProperty =
            AvaloniaProperty.Register<SecurityGridWidget, Action>(nameof(AfterRefershVirutalTable));
        public readonly StyledProperty<List<DataField>> ActiveSecurityFieldsProperty =
            AvaloniaProperty.Register<SecurityGridWidget, List<DataField>>(nameof(ActiveSecurityFields));
        /// <summary>
        /// Row index within the visible page. It is bound one way from the view model and applied
        /// to the grid in SelectionIndexChanged.
        /// </summary>
        public readonly StyledProperty<int> SelectionIndexProperty =
            AvaloniaProperty.Register<SecurityGridWidget, int>(nameof(SelectionIndexProperty));
        public readonly StyledProperty<int> FrozenColumnCountProperty =
            AvaloniaProperty.Register<SecurityGridWidget, int>(nameof(FrozenColumnCount));
        public readonly StyledProperty<bool> IsNeedHorizontalScrollBarProperty =
            AvaloniaProperty.Register<SecurityGridWidget, bool>(nameof(IsNeedHorizontalScrollBar), true);
        public readonly StyledProperty<List<Security>> ReplySecurityListProperty =
            AvaloniaProperty.Register<SecurityGridWidget, List<Security>>(nameof(ReplySecurityList));
        /// <summary>
        /// SortOrder and SortQuoteField are bound two way, so clicking a header writes the new sort
        /// straight to RequestSortOrder and RequestSortField.
        /// </summary>
        public readonly StyledProperty<SortOrder> SortOrderProperty =
            AvaloniaProperty.Register<SecurityGridWidget, SortOrder>(nameof(SortOrder));
        public readonly StyledProperty<Field> SortQuoteFieldProperty =
            AvaloniaProperty.Register<SecurityGridWidget, Field>(nameof(SortQuoteField));
        public readonly StyledProperty<ScrollBarVisibility> VerticalScrollVisibilityProperty =
            AvaloniaProperty.Register<SecurityGridWidget, ScrollBarVisibility>(nameof(VerticalScrollVisibility));
        public readonly StyledProperty<ScrollBarVisibility> HorizontalScrollVisibilityProperty =
            AvaloniaProperty.Register<SecurityGridWidget, ScrollBarVisibility>(nameof(HorizontalScrollVisibility));
        public readonly StyledProperty<System.Windows.Input.ICommand> RequestSecurityDataProperty =
            AvaloniaProperty.Register<SecurityGridWidget, System.Windows.Input.ICommand>(nameof(RequestData));
        public readonly StyledProperty<System.Windows.Input.ICommand> SelectionSecurityProperty =
            AvaloniaProperty.Register<SecurityGridWidget, System.Windows.Input.ICommand>(nameof(SelectionSecurity));
        public readonly StyledProperty<System.Windows.Input.ICommand> JumpToSelectionSecurityProperty =
            AvaloniaProperty.Register<SecurityGridWidget, System.Windows.Input.ICommand>(nameof(JumpToSelectionSecurity));
        public readonly StyledProperty<System.Windows.Input.ICommand> GetWatchListPanelDataProperty =
            AvaloniaProperty.Register<SecurityGridWidget, System.Windows.Input.ICommand>(nameof(GetWatchListPanelData));
        public readonly StyledProperty<System.Windows.Input.ICommand> StopRequestAgainTimerProperty =
            AvaloniaProperty.Register<SecurityGridWidget, System.Windows.Input.ICommand>(nameof(StopRequestAgainTimer));
        public readonly StyledProperty<System.Windows.Input.ICommand> ClearPushJobsProperty =
            AvaloniaProperty.Register<SecurityGridWidget, System.Windows.Input.ICommand>(nameof(ClearPushJobs));
        public readonly StyledProperty<System.Windows.Input.ICommand> DrawIndexProperty =
            AvaloniaProperty.Register<SecurityGridWidget, System.Windows.Input.ICommand>(nameof(DrawIndex));
        public readonly StyledProperty<System.Windows.Input.ICommand> DrawEmptyProperty =
            AvaloniaProperty.Register<SecurityGridWidget, System.Windows.Input.ICommand>(nameof(DrawEmpty));
        public readonly StyledProperty<System.Windows.Input.ICommand> InsertSecurityProperty =
            AvaloniaProperty.Register<SecurityGridWidget, System.Windows.Input.ICommand>(nameof(InsertSecurity));
        public readonly StyledProperty<System.Windows.Input.ICommand> DeleteSecurityProperty =
            AvaloniaProperty.Register<SecurityGridWidget, System.Windows.Input.ICommand>(nameof(DeleteSecurity));
        public readonly StyledProperty<System.Windows.Input.ICommand> FTenProperty =
            AvaloniaProperty.Register<SecurityGridWidget, System.Windows.Input.ICommand>(nameof(FTen));
        public readonly StyledProperty<System.Windows.Input.ICommand> KeyDownProperty =
            AvaloniaProperty.Register<SecurityGridWidget, System.Windows.Input.ICommand>(nameof(KeyDownHandle));
        public readonly StyledProperty<System.Windows.Input.ICommand> KeyUpProperty =
            AvaloniaProperty.Register<SecurityGridWidget, System.Windows.Input.ICommand>(nameof(KeyUpHandle));
        public readonly StyledProperty<System.Windows.Input.ICommand> SecurityGridColumnWidthChangedProperty =
            AvaloniaProperty.Register<SecurityGridWidget, System.Windows.Input.ICommand>(nameof(SecurityGridColumnWidthChangedHandle));
        public readonly StyledProperty<System.Windows.Input.ICommand> OpenSecurityTagCommandProperty =
            AvaloniaProperty.Register<SecurityGridWidget, System.Windows.Input.ICommand>(nameof(OpenSecurityTagHandle));
        /// <summary>
        /// Command that reports through an observable whether a security is already on the watch
        /// list. OpeningContextMenu uses it to choose between the add and delete items.
        /// </summary>
        public readonly StyledProperty<ReactiveUI.ReactiveCommandBase<Security,bool>> IsSelfSecurityProperty =
            AvaloniaProperty.Register<SecurityGridWidget, ReactiveUI.ReactiveCommandBase<Security,bool>>(nameof(SecurityGridColumnWidthChangedHandle));

        /// <summary>
        /// Guards _ScrollValueChanged, the re-entrancy flag shared by the ScrollValue setter and
        /// VerticalScrollBar_ValueChanged.
        /// </summary>
        private object lock_ScrollValue = new object();
        private bool _ScrollValueChanged = false;
        #endregion
        #region Public Properties
        /// <summary>
        /// Fields of the columns currently in view. The view model uses them as the request field
        /// list (RequestSecurityField), and the size, column-width, Home, End and column-scroll
        /// handlers refresh them from the grid.
        /// </summary>
        public List<DataField> ActiveSecurityFields
        {
            get => GetValue(ActiveSecurityFieldsProperty);
            set => SetValue(ActiveSecurityFieldsProperty, value);
        }
        public int SelectionIndex
        {
            get => GetValue(SelectionIndexProperty);
            set => SetValue(SelectionIndexProperty, value);
        }
        public int FrozenColumnCount
        {
            get => GetValue(FrozenColumnCountProperty);
            set => SetValue(FrozenColumnCountProperty, value);
        }
        public bool IsNeedHorizontalScrollBar
        {
            get => GetValue(IsNeedHorizontalScrollBarProperty);
            set => SetValue(IsNeedHorizontalScrollBarProperty, value);
        }
        /// <summary>
        /// Rows from the last reply. KeyDownHotKeyHandle uses its Count to keep the selection
        /// inside the loaded rows.
        /// </summary>
        public List<Security> ReplySecurityList
        {
            get => GetValue(ReplySecurityListProperty);
            set => SetValue(ReplySecurityListProperty, value);
        }
        public SortOrder SortOrder
        {
            get => GetValue(SortOrderProperty);
            set => SetValue(SortOrderProperty, value);
        }
        public Field SortQuoteField
        {
            get => GetValue(SortQuoteFieldProperty);
            set => SetValue(SortQuoteFieldProperty, value);
        }
        public ScrollBarVisibility VerticalScrollVisibility
        {
            get => GetValue(VerticalScrollVisibilityProperty);
            set => SetValue(VerticalScrollVisibilityProperty, value);
        }
        public ScrollBarVisibility HorizontalScrollVisibility
        {
            get => GetValue(HorizontalScrollVisibilityProperty);
            set => SetValue(HorizontalScrollVisibilityProperty, value);
        }
        public System.Windows.Input.ICommand RequestData
        {
            get => GetValue(RequestSecurityDataProperty);
            set => SetValue(RequestSecurityDataProperty, value);
        }
        public System.Windows.Input.ICommand SelectionSecurity
        {
            get => GetValue(SelectionSecurityProperty);
            set => SetValue(SelectionSecurityProperty, value);
        }
        public System.Windows.Input.ICommand JumpToSelectionSecurity
        {
            get => GetValue(JumpToSelectionSecurityProperty);
            set => SetValue(JumpToSelectionSecurityProperty, value);
        }
        public System.Windows.Input.ICommand GetWatchListPanelData
        {
            get => GetValue(GetWatchListPanelDataProperty);
            set => SetValue(GetWatchListPanelDataProperty, value);
        }
        public System.Windows.Input.ICommand StopRequestAgainTimer
        {
            get => GetValue(StopRequestAgainTimerProperty);
            set => SetValue(StopRequestAgainTimerProperty, value);
        }
        public System.Windows.Input.ICommand ClearPushJobs
        {
            get => GetValue(ClearPushJobsProperty);
            set => SetValue(ClearPushJobsProperty, value);
        }
        public System.Windows.Input.ICommand DrawIndex
        {
            get => GetValue(DrawIndexProperty);
            set => SetValue(DrawIndexProperty, value);
        }
        public System.Windows.Input.ICommand DrawEmpty
        {
            get => GetValue(DrawEmptyProperty);
            set => SetValue(DrawEmptyProperty, value);
        }
        public System.Windows.Input.ICommand InsertSecurity
        {
            get => GetValue(InsertSecurityProperty);
            set => SetValue(InsertSecurityProperty, value);
        }
        public System.Windows.Input.ICommand DeleteSecurity
        {
            get => GetValue(DeleteSecurityProperty);
            set => SetValue(DeleteSecurityProperty, value);
        }
        public System.Windows.Input.ICommand FTen
        {
            get => GetValue(FTenProperty);
            set => SetValue(FTenProperty, value);
        }
        public System.Windows.Input.ICommand KeyDownHandle
        {
            get => GetValue(KeyDownProperty);
            set => SetValue(KeyDownProperty, value);
        }
        public System.Windows.Input.ICommand KeyUpHandle
        {
            get => GetValue(KeyUpProperty);
            set => SetValue(KeyUpProperty, value);
        }
        public System.Windows.Input.ICommand SecurityGridColumnWidthChangedHandle
        {
            get => GetValue(SecurityGridColumnWidthChangedProperty);
            set => SetValue(SecurityGridColumnWidthChangedProperty, value);
        }
        public  ReactiveCommandBase<Security,bool> IsSelfSecurityHandle
        {
            get => GetValue(IsSelfSecurityProperty);
            set => SetValue(IsSelfSecurityProperty, value);
        }
        public  System.Windows.Input.ICommand OpenSecurityTagHandle
        {
            get => GetValue(OpenSecurityTagCommandProperty);
            set => SetValue(OpenSecurityTagCommandProperty, value);
        }
        #endregion

        /// <summary>
        /// The order here matters: the XAML parts must exist before InitUI wires the scroll bar and
        /// grid, and the callback must be stored before the one-way-to-source binding publishes it.
        /// </summary>
        public SecurityGridWidget()
        {
            InitializeComponent();

            RegisterHotKey();

            InitUI();

            // Stores the delegate first, so the OneWayToSource binding on the next line has a
            // value to push into AfterDataReplyNotify.
            SetValue(AfterRefershVirutalTableProperty, new Action(AfterRefershVirutalTable));
            this.Bind(AfterRefershVirutalTableProperty, new Binding() { Path = "AfterDataReplyNotify", Mode = BindingMode.OneWayToSource });
            this.Bind(ActiveSecurityFieldsProperty, new Binding() { Path = "RequestSecurityField", Mode = BindingMode.TwoWay });
            this.Bind(SelectionIndexProperty, new Binding() { Path = "SelectionIndex", Mode = BindingMode.OneWay });
            this.Bind(ReplySecurityListProperty, new Binding() { Path = "ReplySecurityList", Mode = BindingMode.OneWay });
            this.Bind(SortOrderProperty, new Binding() { Path = "RequestSortOrder", Mode = BindingMode.TwoWay });
            this.Bind(SortQuoteFieldProperty, new Binding() { Path = "RequestSortField", Mode = BindingMode.TwoWay });

            // These subscriptions forward later changes of the widget-level properties into the
            // grid or scroll bar. Each handler checks that its target control exists.
            this.GetPropertyChangedObservable(SelectionIndexProperty).Subscribe(SelectionIndexChanged);
            this.GetPropertyChangedObservable(FrozenColumnCountProperty).Subscribe(FrozenColumnCountChanged);
            this.GetPropertyChangedObservable(IsNeedHorizontalScrollBarProperty).Subscribe(IsNeedHorizontalScrollBarChanged);
            this.GetPropertyChangedObservable(VerticalScrollVisibilityProperty).Subscribe(VerticalScrollVisibilityChanged);
            this.GetPropertyChangedObservable(HorizontalScrollVisibilityProperty).Subscribe(HorizontalScrollVisibilityChanged);

            // Command bindings are one way from the data context. Every call site invokes them
            // with ?. so a missing command is a silent no-op.
            this.Bind(RequestSecurityDataProperty, new Binding("RequestSecurityDataCommand") { Mode = BindingMode.OneWay });
            this.Bind(MarketChangedCommandProperty, new Binding("MarketChangedCommand") { Mode = BindingMode.OneWay });
            this.Bind(SelectionSecurityProperty, new Binding("SelectionSecurityCommand") { Mode = BindingMode.OneWay });
            this.Bind(JumpToSelectionSecurityProperty, new Binding("JumpToSelectionSecurityCommand") { Mode = BindingMode.OneWay });
            this.Bind(GetWatchListPanelDataProperty, new Binding("GetWatchListPanelDataCommand") { Mode = BindingMode.OneWay });
            this.Bind(StopRequestAgainTimerProperty, new Binding("StopRequestAgainTimerCommand") { Mode = BindingMode.OneWay });
            this.Bind(ClearPushJobsProperty, new Binding("ClearPushJobsCommand") { Mode = BindingMode.OneWay });
            this.Bind(DrawIndexProperty, new Binding("DrawIndexCommand") { Mode = BindingMode.OneWay });
            this.Bind(DrawEmptyProperty, new Binding("DrawEmptyCommand") { Mode = BindingMode.OneWay });
            this.Bind(InsertSecurityProperty, new Binding("InsertSecurityCommand") { Mode = BindingMode.OneWay });
            this.Bind(DeleteSecurityProperty, new Binding("DeleteSecurityCommand") { Mode = BindingMode.OneWay });
            this.Bind(KeyDownProperty, new Binding("KeyDownCommand") { Mode = BindingMode.OneWay });
            this.Bind(FTenProperty, new Binding("FTenCommand") { Mode = BindingMode.OneWay });
            this.Bind(KeyUpProperty, new Binding("KeyUpCommand") { Mode = BindingMode.OneWay });
            this.Bind(SecurityGridColumnWidthChangedProperty, new Binding("SecurityGridColumnWidthChangedCommand") { Mode = BindingMode.OneWay });
            this.Bind(StartRefreshDataCommandProperty, new Binding("StartRefreshDataCommand") { Mode = BindingMode.Default }, BindingMode.OneWay);
            this.Bind(StopRefreshDataCommandProperty, new Binding("StopRefreshDataCommand") { Mode = BindingMode.Default }, BindingMode.OneWay);
            this.Bind(OpenSecurityTagCommandProperty, new Binding("OpenSecuirtyTagCommand") { Mode = BindingMode.OneWay });
            this.Bind(IsSelfSecurityProperty, new Binding("IsSelfSecuirtyCommand") { Mode = BindingMode.Default }, BindingMode.OneWay);
        }

        #region KeyMap
        /// <summary>
        /// Removing the handler before adding it keeps repeated calls from stacking duplicate
        /// handlers. The Tunnel strategy with handledEventsToo true lets the hot-key manager see
        /// keys before child controls, even keys they have already handled.
        /// </summary>
        public void InitHotKey()
        {
            // 移除快捷键关联
            this.RemoveHandler<KeyEventArgs>(InputElement.KeyDownEvent, IHotKey_KeyDown);
            this.AddHandler<KeyEventArgs>(InputElement.KeyDownEvent, IHotKey_KeyDown, RoutingStrategies.Tunnel, true);
        }

        /// <summary>
        /// 执行所有注册的快捷键的命令
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void IHotKey_KeyDown(object sender, KeyEventArgs e)
        {
            // 这里执行Hevo实现的快捷键绑定的方法
            e.Handled = PrivotecHotKeyManager.Instance.Execute(sender as Control, e.Key, e.KeyModifiers);
        }

        /// <summary>
        /// Market switches are forwarded only when both the parent and this control are visible. A
        /// missing parent counts as hidden.
        /// </summary>
        public override void MarketChanged(string market)
        {
            bool isVisible = (Parent as Control)?.IsVisible ?? false;
            bool isCurrentVisible = this.ControlIsVisible;
            if (isVisible && isCurrentVisible)
            {
                MarketChangedCommand?.Execute(market);
            }
        }

        /// <summary>
        /// The refresh-start command runs only while the control is visible, but one data request
        /// always goes out.
        /// </summary>
        public override void StartRefreshData()
        {
            if (this.ControlIsVisible)
            {
                this.StartRefreshDataCommand?.Execute(null);
            }
            RequestData?.Execute(null);
        }

        /// <summary>
        /// The stop command runs only once the control is hidden, while pending push jobs are
        /// cleared and the re-request timer is stopped on every call.
        /// </summary>
        public override void StopRefreshData()
        {
            bool isCurrentVisible = this.ControlIsVisible;
            if (!isCurrentVisible)
            {
                this.StopRefreshDataCommand?.Execute(null);
            }

            ClearPushJobs?.Execute(System.Reactive.Unit.Default);
            StopRequestAgainTimer?.Execute(System.Reactive.Unit.Default);
        }

        /// <summary>
        /// Focuses the grid now and sets a flag so that focus is applied again after the next data
        /// reply redraws the rows.
        /// </summary>
        public void SetTableFocus()
        {
            _isDataGridFocusDefault = true;
            securityDataGrid.SetFocus();
        }

        /// <summary>
        /// The viewport is measured in rows, so it is set to the grid's LineCount. The
        /// ScrollViewportSize setter also adjusts Maximum.
        /// </summary>
        public void CalcViewPortSize()
        {
            ScrollViewportSize = securityDataGrid.LineCount;
        }

        /// <summary>
        /// Insert and Delete are registered only outside macOS. On macOS the context menu keeps
        /// those gestures in Tag instead (see MakeContextMenu).
        /// </summary>
        private void RegisterHotKey()
        {
            this.RegisterControlHotKey(Key.F5, this.KeyF5AndKeyEnterHotKeyHandle, KeyModifiers.None);
            this.RegisterControlHotKey(Key.Enter, this.KeyF5AndKeyEnterHotKeyHandle, KeyModifiers.None);
            this.RegisterControlHotKey(Key.Down, this.KeyDownHotKeyHandle, KeyModifiers.None);
            this.RegisterControlHotKey(Key.Up, this.KeyUpHotKeyHandle, KeyModifiers.None);
            this.RegisterControlHotKey(Key.Right, this.KeyRightHotKeyHandle, KeyModifiers.None);
            this.RegisterControlHotKey(Key.Left, this.KeyLeftHotKeyHandle, KeyModifiers.None);
            this.RegisterControlHotKey(Key.Home, this.KeyHomeHotKeyHandle, KeyModifiers.None);
            this.RegisterControlHotKey(Key.End, this.KeyEndHotKeyHandle, KeyModifiers.None);
            this.RegisterControlHotKey(Key.PageDown, this.KeyPageDownHotKeyHandle, KeyModifiers.None);
            this.RegisterControlHotKey(Key.PageUp, this.KeyPageUpHotKeyHandle, KeyModifiers.None);
            if (!PlatformInfo.IsMacOS)
            {
                this.RegisterControlHotKey(Key.Insert, this.KeyInsertHotKeyHandle, KeyModifiers.None);
                this.RegisterControlHotKey(Key.Delete, this.KeyDeleteHotKeyHandle, KeyModifiers.None);
            }
            this.RegisterControlHotKey(Key.F10, this.KeyF10HotKeyHandle, KeyModifiers.None);
        }
        #endregion

        private void InitUI()
        {
            #region 列表ScrollView逻辑
            // Scroll tells how the bar moved and decides what to request, while ValueChanged
            // notifies external listeners of every value change.
            verticalScrollBar.Scroll += VerticalScrollBar_Scroll;
            verticalScrollBar.ValueChanged += VerticalScrollBar_ValueChanged;
            verticalScrollBar.Bind(ScrollBar.ValueProperty, new Binding("RequestBeginValue") { Mode = BindingMode.TwoWay });
            verticalScrollBar.Bind(ScrollBar.MaximumProperty, new Binding("RequestMaximum") { Mode = BindingMode.TwoWay });
            verticalScrollBar.Bind(ScrollBar.ViewportSizeProperty, new Binding("RequestStepLength") { Mode = BindingMode.TwoWay });

            // Tunnel routing lets the widget see wheel events before the grid does, so the grid
            // scrolls by row index through the view model and not by pixels.
            this.AddHandler<PointerWheelEventArgs>(InputElement.PointerWheelChangedEvent, SecurityDataGrid_PointerWheelChanged, RoutingStrategies.Tunnel);
            #endregion

            #region SecurityDataGrid
            securityDataGrid.SizeChangedHandle += SecurityDataGrid_SizeChangedHandle;
            securityDataGrid.ActiveFieldsChangedHandle += SecurityDataGrid_ActiveFieldsChangedHandle;
            securityDataGrid.HeaderClickHandle += SecurityDataGrid_HeaderClickHandle;
            securityDataGrid.DoubleClickRowHandle += SecurityDataGrid_DoubleClickRowHandle;
            securityDataGrid.SelectionChangedHandle += SecurityDataGrid_SelectionChangedHandle;
            securityDataGrid.SecurityGridColumnWidthChangedHandle += SecurityDataGrid_SecurityGridColumnWidthChangedHandle;
            securityDataGrid.InitedUI += SecurityDataGrid_InitedUI;
            securityDataGrid.MarkTagPointerEnterHandler += SecurityDataGrid_MarkTagPointerEnterHandler;
            securityDataGrid.MarkTagPointerLeaveHandler += SecurityDataGrid_MarkTagPointerLeaveHandler;
            // The $parent path takes DisplayQuoteFields from the parent's DataContext, two way, so
            // column choices made in the grid are written back.
            securityDataGrid.Bind(SecurityDataGridSeries.DisplayQuoteFieldsProperty, new Binding("$parent.DataContext.DisplayQuoteFields") { Mode = BindingMode.TwoWay });
            securityDataGrid.SecurityGridHScrollValueChanged += HorizontalScrollBar_ValueChanged;

            _contextMenu = MakeContextMenu();

            #endregion
        }

        /// <summary>
        /// Runs once the grid has built its columns, and marks the header that matches the current
        /// SortQuoteField. RefreshHeaerUI also resets the scroll to 0 and requests data.
        /// </summary>
        private void SecurityDataGrid_InitedUI()
        {
            var headerList = securityDataGrid.Columns.Select(item => item.Header)
                                                     .OfType<HeaderButton>();
            foreach (var item in headerList)
            {
                if ((item.Tag is DataField df) && df.Field.Equals(SortQuoteField))
                {
                    RefreshHeaerUI(item);
                }
            }
        }

        #region 事件处理

        /// <summary>
        /// Applies a view-model selection to the grid. It skips when there is no DataContext, or
        /// when the grid already has that index, which stops the echo from
        /// SecurityDataGrid_SelectionChangedHandle.
        /// </summary>
        private void SelectionIndexChanged(AvaloniaPropertyChangedEventArgs args)
        {
            if (DataContext is null)
            {
                return;
            }
            if (securityDataGrid.SelectedIndex == SelectionIndex)
            {
                return;
            }

            securityDataGrid.SetSelectedItem(SelectionIndex);
        }

        private void FrozenColumnCountChanged(AvaloniaPropertyChangedEventArgs args)
        {
            if (securityDataGrid != null)
            {
                securityDataGrid.FrozenColumnCount = FrozenColumnCount;
            }
        }

        private void IsNeedHorizontalScrollBarChanged(AvaloniaPropertyChangedEventArgs args)
        {
            if (securityDataGrid != null)
            {
                securityDataGrid.IsNeedHorizontalScrollBar = IsNeedHorizontalScrollBar;
            }
        }

        private void VerticalScrollVisibilityChanged(AvaloniaPropertyChangedEventArgs args)
        {
            if (verticalScrollBar != null)
            {
                verticalScrollBar.Visibility = VerticalScrollVisibility;
            }
        }

        private void HorizontalScrollVisibilityChanged(AvaloniaPropertyChangedEventArgs args)
        {
            if (securityDataGrid != null)
            {
                securityDataGrid.HorScrollBarVisibility = HorizontalScrollVisibility;
            }
        }

        /// <summary>
        /// Discrete steps and the end of a thumb drag request new rows. While the thumb is dragged
        /// only DrawIndex runs, and data is requested at EndScroll. Hidden widgets ignore
        /// scrolling.
        /// </summary>
        private void VerticalScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            if (IsVisible)
            {
                switch (e.ScrollEventType)
                {
                    case ScrollEventType.EndScroll:
                    case ScrollEventType.SmallIncrement:
                    case ScrollEventType.SmallDecrement:
                    case ScrollEventType.LargeIncrement:
                    case ScrollEventType.LargeDecrement:
                        RequestData?.Execute(null);
                        break;
                    case ScrollEventType.ThumbTrack:
                        DrawIndex?.Execute(System.Reactive.Unit.Default);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// The flag is raised around the event so that the ScrollValue setter ignores writes made
        /// by listeners during the callback. It is cleared afterwards.
        /// </summary>
        private void VerticalScrollBar_ValueChanged(object sender, RangeBaseValueChangedEventArgs e)
        {
            lock (lock_ScrollValue)
            {
                _ScrollValueChanged = true;
            }
            VScrollValueChanged?.Invoke(verticalScrollBar.Value);
            lock (lock_ScrollValue)
            {
                _ScrollValueChanged = false;
            }
        }

        private void HorizontalScrollBar_ValueChanged(double dbValue)
        {
            OptionHScrollMoved?.Invoke(dbValue);
        }

        /// <summary>
        /// Rebuilds the page when the grid is resized. It returns early when hidden or when neither
        /// the row count nor the active fields changed, so a resize that keeps both sends no
        /// request.
        /// </summary>
        private void SecurityDataGrid_SizeChangedHandle(object sender, SecurityDataGridSizeChangedArg sizeChangedArg)
        {
            if (!this.ControlIsVisible || sizeChangedArg is null)
            {
                return;
            }

            if (ScrollViewportSize == sizeChangedArg.LinesCount
                && ActiveSecurityFields.SequenceEqual(sizeChangedArg.ActiveFields))
            {
                return;
            }

            // The viewport is set before the fields and the draw, so the request below asks for
            // the new row count.
            ScrollViewportSize = sizeChangedArg.LinesCount;
            ActiveSecurityFields = sizeChangedArg.ActiveFields.OfType<DataField>().ToList();
            DrawEmpty?.Execute(System.Reactive.Unit.Default);
            RequestData?.Execute(null);
        }

        /// <summary>
        /// Converts a wheel notch into a row offset. Paging keys reuse this handler with a
        /// synthetic event.
        /// </summary>
        private void SecurityDataGrid_PointerWheelChanged(object sender, PointerWheelEventArgs e)
        {
            // 如果不存在滚动条，则不处理。
            if (ScrollMaximum == 0)
            {
                return;
            }

            // 滚动值，累加数
            double dbScrollValue = SystemConfig.Instance.VerticalScroll == EnumVerticalScroll.SingleXTable
                ? ScrollViewportSize
                : ScrollHelper.NormalScrollValue;

            double dbDeltaY = ScrollHelper.CorrectDeltaY(e.Delta.Y);

            // 滚动值，负数
            dbScrollValue *= -dbDeltaY;

            var tempScrollValue = ScrollValue;
            // The value is applied and data requested only when AddScrollValue returns true.
            if (ScrollHelper.AddScrollValue(ref tempScrollValue, ScrollMaximum, dbScrollValue))
            {
                ScrollValue = tempScrollValue;
                RequestData?.Execute(null);
            }
        }

        /// <summary>
        /// Keeps the request field list in step with the grid's visible columns, then refreshes
        /// watch-list panel data for them.
        /// </summary>
        private void SecurityDataGrid_ActiveFieldsChangedHandle(object sender, List<IPrivotecDataGridHeader> activeFields)
        {
            ActiveSecurityFields = activeFields.OfType<DataField>().ToList();
            GetWatchListPanelData?.Execute(System.Reactive.Unit.Default);
        }

        /// <summary>
        /// Toggles the sort when a header is clicked. Nothing happens when sorting is disabled,
        /// when the header has no DataField, or when the field is zero, RiseLimitState or
        /// RiseLimitType.
        /// </summary>
        protected virtual void SecurityDataGrid_HeaderClickHandle(HeaderButton sender)
        {
            if ((securityDataGrid?.CanUserSortColumns == false))
            {
                return;
            }

            DataField df = sender.Tag as DataField;

            if (df.IsBad())
            {
                return;
            }

            if(df.Field.Equals(QuoteFields.zero) || df.Field.Equals(QuoteFields.RiseLimitState) || df.Field.Equals(QuoteFields.RiseLimitType))
            {
                return;
            }

            // Clicking the current sort column flips it, so Desc becomes Asc and any other order
            // becomes Desc. A different column always starts at Asc. Example: sorted by field A
            // Desc, clicking A gives A Asc; clicking B gives B Asc.
            if (df.Field.Equals(this.SortQuoteField))
            {
                SortOrder = SortOrder.Equals(SortOrder.Desc) ? SortOrder.Asc : SortOrder.Desc;
                SortQuoteField = df.Field;
            }
            else
            {
                SortOrder = SortOrder.Asc;
                SortQuoteField = df.Field;
            }
            RefreshHeaerUI(sender);
        }

        /// <summary>
        /// Moves the arrow to the clicked header, shown as ↑ when Desc and ↓ otherwise. It then
        /// restarts the list at the top and asks for data with Security.BadSecurity as the
        /// selection argument.
        /// </summary>
        protected virtual void RefreshHeaerUI(HeaderButton sender)
        {
            DataField df = sender.Tag as DataField;

            if (df.IsBad())
            {
                return;
            }

            string sortChar = SortOrder.Equals(SortOrder.Desc) ? "↑" : "↓";

            // Restores the previous header's plain name before decorating the new one, so only one
            // header shows an arrow.
            if (_sortedColumn is not null)
            {
                _sortedColumn.Content = ((_sortedColumn.Tag as DataField)?.Name);
            }
            // 重绘表头
            sender.Content = df.Name + sortChar;
            // 记录当前排序的列
            _sortedColumn = sender;

            // 清空滚动条数据
            ScrollValue = 0;

            var arg = new SetSelectionSecurityEventArgs();
            arg.Security = Security.BadSecurity;
            RequestData?.Execute(arg);
        }

        private void SecurityDataGrid_DoubleClickRowHandle(object sender, object data)
        {
            JumpToSelectionSecurity?.Execute(System.Reactive.Unit.Default);
        }

        /// <summary>
        /// Forwards a selection made in the grid to the view model as the row's Identity. When the
        /// grid index already equals SelectionIndex the change came from the view model, so nothing
        /// is sent back.
        /// </summary>
        private void SecurityDataGrid_SelectionChangedHandle(object sender, object data)
        {
            if (securityDataGrid.SelectedIndex == SelectionIndex)
            {
                return;
            }

            if (data is SecurityGridRow<Security> item)
            {
                var arg = new SetSelectionSecurityEventArgs();
                arg.Security = item.Identity;
                SelectionSecurity?.Execute(arg);
            }
        }

        /// <summary>
        /// After a column resize the visible columns can change. The view model is told first, then
        /// the field list and the watch-list data are refreshed.
        /// </summary>
        private void SecurityDataGrid_SecurityGridColumnWidthChangedHandle(HeaderButton sender, AvaloniaPropertyChangedEventArgs e)
        {
            SecurityGridColumnWidthChangedHandle?.Execute(System.Reactive.Unit.Default);
            ActiveSecurityFields = securityDataGrid.ActiveField.OfType<DataField>().ToList();
            GetWatchListPanelData?.Execute(System.Reactive.Unit.Default);
        }
        #endregion

        #region KeyMap

        private void KeyF5AndKeyEnterHotKeyHandle(object sender, HotKeyEventArgs e)
        {
            JumpToSelectionSecurity?.Execute(System.Reactive.Unit.Default); // 跳转详情
        }

        /// <summary>
        /// Moves the selection one row down. When the selection is on or past the last visible row
        /// (viewport - 1), the view model's KeyDownHandle scrolls instead.
        /// </summary>
        private void KeyDownHotKeyHandle(object sender, HotKeyEventArgs e)
        {
            // 如果选中的索引大于可视行数，在调用向下方法，旨在强制触发向下滚动事件
            if (SelectionIndex >= ScrollViewportSize - 1)
            {
                KeyDownHandle?.Execute(System.Reactive.Unit.Default);
            }
            else if (ReplySecurityList == null)
            {
                return;
            }
            // 避免选中行越界
            else
            {
                // Example with viewport 20: index 19 runs the command; index 5 with 10 rows
                // selects 6; index 9 with 10 rows gives idx 10, which is not below the count, so
                // the selection wraps to 0 only when IsCyclePageTurning is on and otherwise stays.
                int idx = 0;
                // 若见有下一行则选中下一行
                if (SelectionIndex < ScrollViewportSize - 1)
                {
                    idx = SelectionIndex + 1;
                }
                else
                {
                    idx = SelectionIndex;
                }
                int count = ReplySecurityList.Count;
                if (idx < count)
                {
                    securityDataGrid.SetSelectedItem(idx);
                }
                //如果可以翻到下一页
                if (idx >= count && SystemConfig.Instance.IsCyclePageTurning)
                {
                    securityDataGrid.SetSelectedItem(0);
                }
            }
        }

        /// <summary>
        /// Moves the selection one row up. At index 0 or below the view model's KeyUpHandle is run
        /// to scroll up instead.
        /// </summary>
        private void KeyUpHotKeyHandle(object sender, HotKeyEventArgs e)
        {
            // 滚动条还在顶部
            if (!(SelectionIndex > 0))
            {
                KeyUpHandle?.Execute(System.Reactive.Unit.Default);
                return;
            }
            var idx = SelectionIndex == 0
                ? 0
                : SelectionIndex - 1;
            securityDataGrid.SetSelectedItem(idx);
        }

        /// <summary>
        /// Scrolls the grid's columns one step and reports the new horizontal value to
        /// OptionHScrollMoved so other widgets can follow.
        /// </summary>
        private void KeyRightHotKeyHandle(object sender, HotKeyEventArgs e)
        {
            securityDataGrid.RaiseHorizontalScrollDown();
            OptionHScrollMoved?.Invoke(securityDataGrid.HorScrollBarValue);
        }

        private void KeyLeftHotKeyHandle(object sender, HotKeyEventArgs e)
        {
            securityDataGrid.RaiseHorizontalScrollUp();
            OptionHScrollMoved?.Invoke(securityDataGrid.HorScrollBarValue);
        }

        /// <summary>
        /// async void, so exceptions are caught and logged here. Awaiting the UI-thread update
        /// makes ActiveSecurityFields reflect the scrolled columns before the watch-list data is
        /// requested.
        /// </summary>
        private async void KeyHomeHotKeyHandle(object sender, HotKeyEventArgs e)
        {
            try
            {
                securityDataGrid.RaiseHorizontalScrollHome();
                await Dispatcher.UIThread.InvokeAsync(() =>
                {
                    ActiveSecurityFields = securityDataGrid.ActiveField.OfType<DataField>().ToList();
                });
                GetWatchListPanelData?.Execute(System.Reactive.Unit.Default);
            }
            catch (Exception ex)
            {
                Logger.Warning($"{ex.Message}{ex.StackTrace}", true);
            }
        }

        /// <summary>
        /// Same sequence as Home, but scrolls to the last columns.
        /// </summary>
        private async void KeyEndHotKeyHandle(object sender, HotKeyEventArgs e)
        {
            try
            {
                securityDataGrid.RaiseHorizontalScrollEnd();
                await Dispatcher.UIThread.InvokeAsync(() =>
                {
                    ActiveSecurityFields = securityDataGrid.ActiveField.OfType<DataField>().ToList();
                });
                GetWatchListPanelData?.Execute(System.Reactive.Unit.Default);
            }
            catch (Exception ex)
            {
                Logger.Warning($"{ex.Message}{ex.StackTrace}", true);
            }
        }

        /// <summary>
        /// Sends a synthetic wheel event with delta -1 (down) and null sources into the wheel
        /// handler, so the step follows the same setting: a full page under SingleXTable, otherwise
        /// NormalScrollValue rows.
        /// </summary>
        private void KeyPageDownHotKeyHandle(object sender, HotKeyEventArgs e)
        {
            // 按PageDown时要向下翻动一页，现以向下滚动一行模拟
            var deltaArg = new Avalonia.Vector(0, -1);
            PointerWheelEventArgs pwe = new(null, null, null, default, 0, default, 0, deltaArg);
            SecurityDataGrid_PointerWheelChanged(null, pwe);
        }

        /// <summary>
        /// Same as PageDown, with delta +1, which the wheel handler turns into a step toward the
        /// top.
        /// </summary>
        private void KeyPageUpHotKeyHandle(object sender, HotKeyEventArgs e)
        {
            // 按PageUp时要向上翻动一页，现以向上滚动一行模拟
            var deltaArg = new Avalonia.Vector(0, 1);
            PointerWheelEventArgs pwe = new(null, null, null, default, 0, default, 0, deltaArg);
            SecurityDataGrid_PointerWheelChanged(null, pwe);
        }

        private void KeyInsertHotKeyHandle(object sender, HotKeyEventArgs e)
        {
            InsertSecurity?.Execute(System.Reactive.Unit.Default);
        }

        private void KeyDeleteHotKeyHandle(object sender, HotKeyEventArgs e)
        {
            DeleteSecurity?.Execute(System.Reactive.Unit.Default);
        }

        private void KeyF10HotKeyHandle(object sender, HotKeyEventArgs e)
        {
            FTen?.Execute(System.Reactive.Unit.Default);
        }
        #endregion

        #region 右键菜单
        /// <summary>
        /// Adds the selected security to the watch list, then records the action through
        /// PrivotecCbas.
        /// </summary>
        private void InsertSelfItem_PointerReleased(object sender, PointerReleasedEventArgs e)
        {
            InsertSecurity?.Execute(System.Reactive.Unit.Default);
            //CBAS埋点
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Right_value = CbasUserInput.none }, "列表", "鼠标右键", "加自选");
        }

        /// <summary>
        /// Removes the selected security from the watch list, then records the action through
        /// PrivotecCbas.
        /// </summary>
        private void DeleteSelfItem_PointerReleased(object sender, PointerReleasedEventArgs e)
        {
            DeleteSecurity?.Execute(System.Reactive.Unit.Default);
            //CBAS埋点
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Right_value = CbasUserInput.none }, "列表", "鼠标右键", "删自选");
        }

        /// <summary>
        /// Wired to PointerPressed, unlike the insert and delete items, which react to
        /// PointerReleased.
        /// </summary>
        private void SecurityTagItem_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            OpenSecurityTagHandle?.Execute(System.Reactive.Unit.Default);
        }
        #endregion

        #region PointerCaptured
        /// <summary>
        /// 鼠标右键菜单显示处理
        /// 1、在单元格上是否是自选股命令正常，不是则不显示右键
        /// 2、是否是自选股模块
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SecurityDataGrid_PointerReleased(object sender, PointerReleasedEventArgs e)
        {
            //右键时，获取单元格数据
            if (e.GetCurrentPoint(this.securityDataGrid).Properties.PointerUpdateKind.Equals(PointerUpdateKind.RightButtonReleased))
            {
                // Hit-tests the release point in grid coordinates and reads the row behind the
                // element under the pointer. Blank areas, or rows whose security IsBad or
                // IsBadSecurity flags, get no menu.
                var point = e.GetCurrentPoint(this.securityDataGrid).Position;
                //获取当前鼠标下的元素
                var currentInput = this.securityDataGrid.InputHitTest(point);
                if (currentInput is not StyledElement currentHitElement)
                {
                    return;
                }
                var dataContext = currentHitElement.DataContext as SecurityGridRow<Security>;
                var security = dataContext?.Identity;
                if (security.IsBad() || security.IsBadSecurity())
                {
                    return;
                }

                // Updates item visibility before opening, because opening from code like this may
                // not go through the menu's Opening event.
                OpeningContextMenu();
                _contextMenu.Open(securityDataGrid);
            }
            // This runs for any button: when the sender is the grid with a row selected, that
            // row's security is sent to the view model as the selection.
            if (sender is SecurityDataGridSeries series
                && series.SelectedItem is SecurityGridRow<Security> item)
            {
                var arg = new SetSelectionSecurityEventArgs();
                arg.Security = item.Identity;
                SelectionSecurity?.Execute(arg);
            }
        }

        /// <summary>
        /// Shows the latest note for a security while the pointer rests on its marker. Nothing
        /// opens for a default security, while a popup is already visible, or when no note exists.
        /// </summary>
        private void SecurityDataGrid_MarkTagPointerEnterHandler(object sender, Security security)
        {
            if (sender is Control control)
            {
                if (security == default || (_tagPopupWindow != null && _tagPopupWindow.IsVisible))
                {
                    return;
                }
                ISecurityTagService securityTagService = SecurityTagService.Instance;
                var securityTagInfo = securityTagService.GetLastestTag(security);
                if (securityTagInfo is null)
                {
                    return;
                }

                // Date and time are formatted for display in the popup, and a null note body
                // becomes an empty string.
                string date = securityTagInfo.Date.ToString("yyyy年MM月dd日 tt hh:mm:ss");
                string content = securityTagInfo.Content is null
                    ? string.Empty
                    : securityTagInfo.Content;

                // A new popup is built on each hover, placed below the marker control.
                _tagPopupWindow = CreateContextMenu(date, content);
                _tagPopupWindow.Open(control, PlacementMode.Bottom);
            }
        }

        private void SecurityDataGrid_MarkTagPointerLeaveHandler()
        {
            if (_tagPopupWindow != null && _tagPopupWindow.IsVisible)
            {
                _tagPopupWindow.Close();
            }
        }

        /// <summary>
        /// Builds the note popup and returns it unopened. The width is fixed at 300 and the height
        /// capped at 300, and long text wraps with a character ellipsis.
        /// </summary>
        private PopupWindow CreateContextMenu(string date, string content)
        {
            PopupWindow popupWindow = new PopupWindow();

            //主容器
            Grid mainGrid = new Grid()
            {
                Margin = new Thickness(1, 0, 1, 0),
                Width = 300,
                MaxHeight = 300,
            };
            // Uses a dynamic resource so the background follows theme changes.
            mainGrid[!Panel.BackgroundProperty] = new DynamicResourceExtension("Brush.F2");

            //其他
            StackPanel gsPanel = new StackPanel();
            TextBlock dateTB = new TextBlock() { Text = date };
            TextBlock contentTB = new TextBlock()
            {
                TextWrapping = Avalonia.Media.TextWrapping.Wrap,
                TextTrimming = Avalonia.Media.TextTrimming.CharacterEllipsis,
                Text = content,
            };

            gsPanel.Children.Add(dateTB);
            gsPanel.Children.Add(contentTB);

            mainGrid.Children.Add(gsPanel);

            popupWindow.Child = mainGrid;
            return popupWindow;
        }

        #endregion

        /// <summary>
        /// 收到数据后，刷新操作
        /// </summary>
        private void AfterRefershVirutalTable()
        {
            // The view model may call this callback off the UI thread, so the work is marshalled
            // there when needed.
            if (Dispatcher.UIThread.CheckAccess())
            {
                fun();
            }
            else
            {
                Dispatcher.UIThread.InvokeAsync(fun);
            }

            // Replies redraw the rows, so the view model's SelectionIndex is reapplied to the
            // grid. A pending focus request from SetTableFocus is used once and then cleared.
            void fun()
            {
                securityDataGrid.SetSelectedItem(SelectionIndex);
                if (_isDataGridFocusDefault)
                {
                    securityDataGrid.SetFocus();
                    _isDataGridFocusDefault = false;
                }
            }
        }

        #region MakeContextMenu
        /// <summary>
        /// 创建一个右键菜单
        /// </summary>
        /// <returns></returns>
        protected virtual ContextMenu MakeContextMenu()
        {
            // Virtual, so subclasses can build a different menu. This one has note, add and delete
            // items, is attached to the grid, and hooks Opening to refresh item visibility.
            ContextMenu contextMenu = new ContextMenu();
            contextMenu.Classes.Add("DarkTheme");
            var addTagItem = new MenuItem() { Header = "股市便签" };
            var insertItem = new MenuItem() { Header = "添加自选股" };
            var deleteItem = new MenuItem() { Header = "删除自选股" };
            //MacOS菜单构造
            if (PlatformInfo.IsMacOS)
            {
                insertItem.Tag = new KeyGesture(Key.Insert, KeyModifiers.None);
                deleteItem.Tag = new KeyGesture(Key.Delete, KeyModifiers.None);
            }
            else
            {
                insertItem.InputGesture = new KeyGesture(Key.Insert, KeyModifiers.None);
                deleteItem.InputGesture = new KeyGesture(Key.Delete, KeyModifiers.None);
            }
            var menuItemList = new List<MenuItem>();
            menuItemList.Add(addTagItem);
            menuItemList.Add(insertItem);
            menuItemList.Add(deleteItem);

            addTagItem.PointerPressed += SecurityTagItem_PointerPressed;
            insertItem.PointerReleased += InsertSelfItem_PointerReleased;
            deleteItem.PointerReleased += DeleteSelfItem_PointerReleased;

            contextMenu.ItemsSource = menuItemList;
            contextMenu.Opening += ContextMenu_ContextMenuOpening;
            securityDataGrid.ContextMenu = contextMenu;

            return contextMenu;
        }

        protected void ContextMenu_ContextMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            OpeningContextMenu();
        }

        /// <summary>
        /// Shows either "add" or "delete" for the selected row. Nothing changes without a selected
        /// row or when the row has no columns.
        /// </summary>
        protected virtual void OpeningContextMenu()
        {
            if (_contextMenu == null)
                return;

            var dataContext = securityDataGrid.SelectedItem as SecurityGridRow<Security>;
            if (dataContext is null)
            {
                return;
            }

            var cell = dataContext.SecurityDataGridColumns.FirstOrDefault();
            if (cell is null)
            {
                return;
            }

            // Starts as false, so the add item shows and the delete item hides when no
            // IsSelfSecurity command is bound.
            bool isSelfSecurity = false;
            //是否自选股
            IsSelfSecurityHandle?.Execute(dataContext.Identity)?
                .Subscribe( res => {
                    isSelfSecurity = res;
                } );

            // Items without a gesture, such as the note item, are skipped and always stay visible.
            foreach (var item in _contextMenu.ItemsSource)
            {
                MenuItem menuitem = item as MenuItem;

                KeyGesture gesture = menuitem.InputGesture;
                if (PlatformInfo.IsMacOS)
                {
                    gesture = menuitem.Tag as KeyGesture;
                }

                if (null == gesture) continue;

                if (gesture.Key == Key.Insert)
                {
                    if (isSelfSecurity)
                    {
                        menuitem.IsVisible = false;
                    }
                    else
                    {
                        menuitem.IsVisible = true;
                    }
                }
                if (gesture.Key == Key.Delete)
                {
                    if (isSelfSecurity)
                    {//存在
                        menuitem.IsVisible = true;
                    }
                    else
                    {
                        menuitem.IsVisible = false;
                    }
                }
            }
        }
        #endregion

        #region 提供VirtualizingListWidget管理器对外开放的接口
        /// <summary>
        /// Entry point for an outside manager to set the vertical position, followed by a request
        /// for the rows at that position.
        /// </summary>
        public void SetVScrollValue(double dbValue)
        {
            ScrollValue = dbValue;
            RequestData?.Execute(null);
        }

        /// <summary>
        /// The incoming value is mirrored against the grid's maximum, and values above the maximum
        /// are capped first. Example: with a maximum of 300, a value of 100 sets 200 and a value of
        /// 500 sets 0.
        /// </summary>
        public void OptionMoveHScroll(double dbValue)
        {
            if (securityDataGrid is not null)
            {
                if (dbValue > securityDataGrid.HorScrollBarMaximum)
                {
                    dbValue = securityDataGrid.HorScrollBarMaximum;
                }
                securityDataGrid.HorScrollBarValue = securityDataGrid.HorScrollBarMaximum - dbValue;
            }
        }

        /// <summary>
        /// Scrolls the first column (moveToLeft) or the last column into view on the selected row.
        /// When the grid reports active fields, the page is redrawn empty and data is requested for
        /// those fields.
        /// </summary>
        public void MoveHScrollToEnd(bool moveToLeft)
        {
            if (securityDataGrid?.Columns?.Count > 0)
            {
                DataGridColumn column = null;
                if(moveToLeft)
                {
                    column = securityDataGrid.Columns.ElementAt(0);
                }
                else
                {
                    column = securityDataGrid.Columns.ElementAt(securityDataGrid.Columns.Count - 1);
                }
                
                if (column != null)
                {
                    securityDataGrid.ScrollIntoView(securityDataGrid.SelectedItem, column);
                    var activeField = securityDataGrid.ActiveField;
                    if (activeField is not null)
                    {
                        ActiveSecurityFields = activeField.OfType<DataField>().ToList();
                        DrawEmpty?.Execute(System.Reactive.Unit.Default);
                        RequestData?.Execute(null);
                    }
                }
            }
        }

        /// <summary>
        /// Switches user sorting, resizing and reordering on the grid. With sorting off,
        /// SecurityDataGrid_HeaderClickHandle ignores header clicks.
        /// </summary>
        public void SetDataGridColumnOper(bool bSortColumns = true, bool bResizeColumns = true, bool bReorderColumns = true)
        {
            if (securityDataGrid != null)
            {
                securityDataGrid.CanUserSortColumns = bSortColumns;
                securityDataGrid.CanUserResizeColumns = bResizeColumns;
                securityDataGrid.CanUserReorderColumns = bReorderColumns;
            }
        }
        #endregion
    }
}
