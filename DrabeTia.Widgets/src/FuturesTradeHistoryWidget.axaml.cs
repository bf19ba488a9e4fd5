/*
 * Shows trades in a grid where the selection moves only inside the visible rows, and asks the
 * bound view model to shift its data when a move would pass the top or bottom row. The constructor
 * takes its DataContext from the parent's view model, registers the arrow and page hotkeys, finds
 * the named controls, then binds the styled properties and commands to that view model. Mouse
 * wheel and hotkeys all go through DoNext and DoPrevious. Grid resizes update ViewStepLength, and
 * IsShowTip changes slide the latest-data button in or hide it.
 */
using Avalonia;
using Avalonia.Animation;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Styling;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.Input;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Input;

namespace DrabeTia.Widgets;

///  <summary>
/// 成交明细
/// </summary>
public partial class FuturesTradeHistoryWidget : PrivotecControl, IHotKey
{
    #region Properties

    /// <summary>
    /// Null until InitUI finds the grid, which is why the property-changed handlers check it before
    /// use.
    /// </summary>
    protected SecurityDataGridSeries tradeHistoryDataGrid;
    protected ScrollBar verticalScrollBar;
    protected Button _latestButton;

    #endregion

    #region DependencyProperties

    /// <summary>
    /// Forwarded to the grid by FrozenColumnCountChanged whenever it changes.
    /// </summary>
    public readonly StyledProperty<int> FrozenColumnCountProperty =
    AvaloniaProperty.Register<FuturesTradeHistoryWidget, int>(
        "FrozenColumnCount", defaultValue: default);

    public int FrozenColumnCount
    {
        get => GetValue(FrozenColumnCountProperty);
        set => SetValue(FrozenColumnCountProperty, value);
    }

    /// <summary>
    /// Defaults to true, but InitUI turns the grid's horizontal scroll bar off, so the grid has
    /// none until this property changes.
    /// </summary>
    public readonly StyledProperty<bool> IsNeedHorizontalScrollBarProperty =
    AvaloniaProperty.Register<FuturesTradeHistoryWidget, bool>(
        "IsNeedHorizontalScrollBar", true);

    public bool IsNeedHorizontalScrollBar
    {
        get => GetValue(IsNeedHorizontalScrollBarProperty);
        set => SetValue(IsNeedHorizontalScrollBarProperty, value);
    }

    /// <summary>
    /// Number of rows the grid can show, taken from grid resizes and pushed to the view model; it
    /// is both the upper clamp for the selection and the page step.
    /// </summary>
    public readonly StyledProperty<int> ViewStepLengthProperty =
    AvaloniaProperty.Register<FuturesTradeHistoryWidget, int>(
        "ViewStepLength", defaultValue: default);

    public int ViewStepLength
    {
        get => GetValue(ViewStepLengthProperty);
        set => SetValue(ViewStepLengthProperty, value);
    }

    public readonly StyledProperty<double> MaximumProperty =
    AvaloniaProperty.Register<FuturesTradeHistoryWidget, double>(
        "Maximum", defaultValue: default);

    public double Maximum
    {
        get => GetValue(MaximumProperty);
        set => SetValue(MaximumProperty, value);
    }

    public readonly StyledProperty<bool> IsShowTipProperty =
    AvaloniaProperty.Register<FuturesTradeHistoryWidget, bool>(
        "IsShowTip", defaultValue: false);

    public bool IsShowTip
    {
        get => GetValue(IsShowTipProperty);
        set => SetValue(IsShowTipProperty, value);
    }

    public readonly StyledProperty<ICommand> SizeChangedProperty =
        AvaloniaProperty.Register<FuturesTradeHistoryWidget, ICommand>(
            "SizeChanged", defaultValue: null);

    public ICommand SizeChanged
    {
        get { return GetValue(SizeChangedProperty); }
        set { SetValue(SizeChangedProperty, value); }
    }

    /// <summary>
    /// Registered under the name "KeyDownHandle"; executed with the step count when the selection
    /// would pass the last visible row.
    /// </summary>
    public readonly StyledProperty<ICommand> KeyDownProperty =
       AvaloniaProperty.Register<FuturesTradeHistoryWidget, ICommand>(
           "KeyDownHandle", defaultValue: null);

    public ICommand KeyDownHandle
    {
        get { return GetValue(KeyDownProperty); }
        set { SetValue(KeyDownProperty, value); }
    }

    /// <summary>
    /// Executed with the step count when the selection would pass above the first row.
    /// </summary>
    public readonly StyledProperty<ICommand> KeyUpProperty =
        AvaloniaProperty.Register<FuturesTradeHistoryWidget, ICommand>(
            "KeyUpHandle", defaultValue: null);

    public ICommand KeyUpHandle
    {
        get { return GetValue(KeyUpProperty); }
        set { SetValue(KeyUpProperty, value); }
    }

    /// <summary>
    /// Executed with Unit.Default when the latest-data button is clicked.
    /// </summary>
    public readonly StyledProperty<ICommand> UpdateLatestDataProperty =
        AvaloniaProperty.Register<FuturesTradeHistoryWidget, ICommand>(
            "UpdateLatestDataHandle", defaultValue: null);

    public ICommand UpdateLatestDataHandle
    {
        get { return GetValue(UpdateLatestDataProperty); }
        set { SetValue(UpdateLatestDataProperty, value); }
    }

    /// <summary>
    /// Reads 0 before the grid exists; otherwise it is the grid's SelectedIndex, which is -1 with
    /// no selection, so DoNext(1) then selects row 0.
    /// </summary>
    public int SelectionIndex
    {
        get
        {
            return this.tradeHistoryDataGrid is null ? 0 : this.tradeHistoryDataGrid.SelectedIndex;
        }
    }

    #endregion

    #region Constructors

    public FuturesTradeHistoryWidget()
    {
        InitializeComponent();

        Name = nameof(FuturesTradeHistoryWidget);

        // All later bindings without a $parent path resolve against this view model object.
        this.Bind(DataContextProperty, new Binding($"$parent.DataContext.FuturesTradeHistoryWidgetViewModule"));

        // HotKey
        RegisterHotKey();

        // Initialize UI
        InitUI();

        // These observables belong to this instance, so they fire only for its own changes.
        this.GetPropertyChangedObservable(FrozenColumnCountProperty).Subscribe(FrozenColumnCountChanged);
        this.GetPropertyChangedObservable(IsNeedHorizontalScrollBarProperty).Subscribe(IsNeedHorizontalScrollBarChanged);

        // Prop Bind
        this.Bind(ViewStepLengthProperty, new Binding(nameof(this.ViewStepLength), BindingMode.OneWayToSource));
        // Maximum and IsShowTip flow in from the view model, while ViewStepLength above flows only
        // out to it.
        this.Bind(MaximumProperty, new Binding(nameof(this.Maximum), BindingMode.OneWay));
        this.Bind(IsShowTipProperty, new Binding(nameof(this.IsShowTip), BindingMode.OneWay));

        this.Bind(PrivotecControl.MarketChangedCommandProperty, new Binding(nameof(PrivotecControl.MarketChangedCommand), BindingMode.OneWay));

        this.Bind(SizeChangedProperty, new Binding(nameof(PrivotecControl.SizeChangedCommand), BindingMode.OneWay));

        this.Bind(KeyDownProperty, new Binding(nameof(PrivotecControl.KeyDownCommand), BindingMode.OneWay));

        this.Bind(KeyUpProperty, new Binding(nameof(PrivotecControl.KeyUpCommand), BindingMode.OneWay));

        this.Bind(UpdateLatestDataProperty,
                new Binding("UpdateLatestDataCommand"), BindingMode.OneWay);


        // The start and stop commands come from the view model and are run by StartRefreshData and
        // StopRefreshData.
        this.Bind(StartRefreshDataCommandProperty, new Binding(nameof(StartRefreshDataCommand)), BindingMode.OneWay);
        this.Bind(StopRefreshDataCommandProperty, new Binding(nameof(StopRefreshDataCommand)), BindingMode.OneWay);

        this.GetPropertyChangedObservable(IsShowTipProperty).Subscribe(IsShowTipChanged);
    }

    #endregion

    #region Public Methods

    public override void MarketChanged(string market)
    {
        // Runs the command only while both this control and its parent are visible, so hidden
        // panels do not react to market switches.
        if (Parent is Control { IsVisible: true } && ControlIsVisible && this.MarketChangedCommand is not null)
        {
            this.MarketChangedCommand.Execute(market);
        }
    }

    public override void StartRefreshData()
    {
        if (ControlIsVisible && this.StartRefreshDataCommand is not null)
        {
            this.StartRefreshDataCommand.Execute(null);
        }
    }

    /// <summary>
    /// Unlike starting, stopping does not depend on visibility, so a hidden panel can still be
    /// stopped.
    /// </summary>
    public override void StopRefreshData()
    {
        if (this.StopRefreshDataCommand is not null)
        {
            this.StopRefreshDataCommand.Execute(null);
        }
    }

    public void InitHotKey()
    {
        // Removing first keeps repeated calls from attaching the handler twice.
        this.RemoveHandler<KeyEventArgs>(KeyDownEvent, IHotKey_KeyDown);
        // Tunnel routing with handled events included sees every key press before child controls
        // do.
        this.AddHandler<KeyEventArgs>(KeyDownEvent, this.IHotKey_KeyDown, RoutingStrategies.Tunnel, true);
    }

    public void IHotKey_KeyDown(object? sender, KeyEventArgs e)
    {
        var key = e.Key;
        var control = sender as Control;
        PrivotecHotKeyManager.Instance.Execute(control, key, e.KeyModifiers);
        // Marking the key handled keeps the grid's own key navigation from also moving the
        // selection.
        e.Handled = true;
    }

    #endregion

    #region Private Methods

    private void RegisterHotKey()
    {
        this.RegisterControlHotKey(Key.Down, KeyDownHotKeyHandle);
        this.RegisterControlHotKey(Key.Up, KeyUpHotKeyHandle);
        this.RegisterControlHotKey(Key.PageDown, KeyPageDownHotKeyHandle);
        this.RegisterControlHotKey(Key.PageUp, KeyPageUpHotKeyHandle);
    }

    private void InitUI()
    {
        _latestButton = this.FindControl<Button>(nameof(LatestButton));
        _latestButton.Click += LatestButton_Click; ;

        this.tradeHistoryDataGrid = this.FindControl<SecurityDataGridSeries>(nameof(TradeHistoryDataGrid));
        // Tunnel routing delivers wheel events here before the grid receives them.
        this.AddHandler<PointerWheelEventArgs>(InputElement.PointerWheelChangedEvent, DoSecurityDataGridPointerWheelChanged, RoutingStrategies.Tunnel);
        this.tradeHistoryDataGrid.SizeChangedHandle += DataGrid_SizeChangedHandle;

        // Keeps the grid selection and the view model's SelectionIndex in step both ways.
        this.tradeHistoryDataGrid.Bind(DataGrid.SelectedIndexProperty, new Binding($"$parent.DataContext.SelectionIndex", BindingMode.TwoWay));
        this.tradeHistoryDataGrid.Bind(SecurityDataGridSeries.DisplayQuoteFieldsProperty,
            new Binding($"$parent.DataContext.PrivotecDataGridHeaders", BindingMode.TwoWay));

        // Starts without a horizontal scroll bar whatever IsNeedHorizontalScrollBar holds.
        this.tradeHistoryDataGrid.IsNeedHorizontalScrollBar = false;
    }

    private void InitVerticalScrollBar()
    {
        verticalScrollBar = this.FindControl<ScrollBar>(nameof(verticalScrollBar));
        verticalScrollBar.Bind(RangeBase.ValueProperty, new Binding("BeginIndex", BindingMode.TwoWay));
        verticalScrollBar.Bind(RangeBase.MaximumProperty, new Binding(nameof(this.Maximum), BindingMode.OneWay));
        verticalScrollBar.Bind(ScrollBar.ViewportSizeProperty, new Binding(nameof(this.ViewStepLength), BindingMode.OneWay));
    }

    private void FrozenColumnCountChanged(AvaloniaPropertyChangedEventArgs args)
    {
        if (this.tradeHistoryDataGrid is null)
        {
            return;
        }

        this.tradeHistoryDataGrid.FrozenColumnCount = this.FrozenColumnCount;
    }

    private void IsNeedHorizontalScrollBarChanged(AvaloniaPropertyChangedEventArgs args)
    {
        if (this.tradeHistoryDataGrid is null)
        {
            return;
        }

        this.tradeHistoryDataGrid.IsNeedHorizontalScrollBar = this.IsNeedHorizontalScrollBar;
    }

    private void DataGrid_SizeChangedHandle(object sender, SecurityDataGridSizeChangedArg sizeChangedArg)
    {
        // Resizes while hidden are ignored, so the view model is not told about layouts nobody
        // sees.
        if (!ControlIsVisible || sizeChangedArg is null)
        {
            return;
        }

        // Returns when the visible row count is unchanged, so SizeChanged runs only when it
        // changes, for example from 20 to 22 rows.
        if (ViewStepLength == sizeChangedArg.LinesCount)
        {
            return;
        }
        ViewStepLength = sizeChangedArg.LinesCount;

        if (SizeChanged is not null)
        {
            SizeChanged.Execute(Unit.Default);
        }
    }

    private void DoSecurityDataGridPointerWheelChanged(object? sender, PointerWheelEventArgs e)
    {
        // Positive Y is an upward wheel turn, negative is downward, and zero moves nothing.
        if (e.Delta.Y > 0)
        {
            DoPrevious(1);
        }
        else if (e.Delta.Y < 0)
        {
            DoNext(1);
        }
    }

    private void IsShowTipChanged(AvaloniaPropertyChangedEventArgs args)
    {
        // Skips notifications whose sender is not a widget of this type.
        if (args.Sender is not FuturesTradeHistoryWidget)
        {
            return;
        }
        if (!this.IsVisible)
        {
            return;
        }

        // Acts only on a real change of visibility, so a repeated true does not restart the
        // slide-in.
        if ((bool)args.NewValue! && !this._latestButton.IsVisible)
        {
            // A negative bottom margin starts the button lower than its resting place, and the
            // animation moves it back to zero margin.
            this._latestButton.Margin = new Thickness(0, 0, 0, -20);
            this._latestButton.IsVisible = true;

            var animation = new Animation
            {
                Duration = TimeSpan.FromSeconds(1),
                FillMode = FillMode.Both,
                Children =
                {
                    new KeyFrame
                    {
                        // FillMode.Both keeps the zero margin once the one-second animation ends.
                        Setters =
                        {
                            new Setter(MarginProperty, new Thickness(0)),
                        },
                        Cue = new Cue(1),
                    }
                }
            };

            // The animation is not awaited; the button is already visible while it slides.
            animation.RunAsync(this._latestButton);
        }
        else if (!(bool)args.NewValue! && this._latestButton.IsVisible)
        {
            this._latestButton.IsVisible = false;
        }
    }

    private void LatestButton_Click(object? sender, RoutedEventArgs e)
    {
        if (UpdateLatestDataHandle is not null)
        {
            UpdateLatestDataHandle.Execute(Unit.Default);
        }
    }

    private void KeyDownHotKeyHandle(object sender, HotKeyEventArgs e)
    {
        DoNext(1);
    }

    private void KeyUpHotKeyHandle(object sender, HotKeyEventArgs e)
    {
        DoPrevious(1);
    }

    private void KeyPageDownHotKeyHandle(object sender, HotKeyEventArgs e)
    {
        // Paging moves by a full screen of rows, so from row 0 with 20 rows the target is 20, past
        // the last row, and more data is requested.
        DoNext(ViewStepLength);
    }

    private void KeyPageUpHotKeyHandle(object sender, HotKeyEventArgs e)
    {
        DoPrevious(ViewStepLength);
    }

    private void DoNext(int stepLength)
    {
        // Example: with 20 visible rows, SelectionIndex 18 and step 5, temp is 23, row 19 is
        // selected, and KeyDownHandle runs with 5.
        int temp = SelectionIndex + stepLength;

        int selectedIndex = Math.Min(temp, ViewStepLength - 1);
        this.tradeHistoryDataGrid.SetSelectedItem(selectedIndex);

        // The full step is passed on, not only the part that overflowed.
        if (temp > ViewStepLength - 1)
        {
            this.KeyDownHandle?.Execute(stepLength);
        }
    }

    private void DoPrevious(int stepLength)
    {
        // Example: SelectionIndex 2 and step 5 give temp -3, row 0 is selected, and KeyUpHandle
        // runs with 5.
        int temp = SelectionIndex - stepLength;

        int selectedIndex = Math.Max(0, temp);
        this.tradeHistoryDataGrid.SetSelectedItem(selectedIndex);

        if (temp < 0)
        {
            this.KeyUpHandle?.Execute(stepLength);
        }
    }

    #endregion
}
