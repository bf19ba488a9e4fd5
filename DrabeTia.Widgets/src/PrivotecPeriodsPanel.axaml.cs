/*
 * Shows the chart periods in two places, a row of period buttons and a popup list box, and keeps
 * them in step with the bound PeriodList. Both are rebuilt by RefreshPeriodsList from
 * FilterPeriods, which hands out fresh IndicatorPeriod copies, so edits made in the popup stay
 * local until ApplyPeriods copies them back onto the bound items. Each measure pass picks the full
 * or compact layout from the available width, and a layout change rebuilds both places. Custom
 * periods edited in a dialog are merged into PeriodsAll, then diffed against PeriodList and
 * written to UserConfig. The F10, F9 and diagnosis tags forward their state to bound commands, and
 * the popup closes on an outside press, a key press or window deactivation.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.VisualTree;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;

namespace DrabeTia.Widgets;
public partial class PrivotecPeriodsPanel : PrivotecControl
{
    /// <summary>
    /// A null from the property system is ignored, so the last list stays on screen; a non-null
    /// list is stored and both the button row and the popup list are rebuilt from it.
    /// </summary>
    public static readonly DirectProperty<PrivotecPeriodsPanel, List<IndicatorPeriod>> PeriodListProperty =
        AvaloniaProperty.RegisterDirect<PrivotecPeriodsPanel, List<IndicatorPeriod>>(
            nameof(PeriodList),
            control => control.periodList,
            (control, value) =>
            {
                if (value != null)
                {
                    control.periodList = value;
                    control.RefreshPeriodsList(value, DisplayPosition.MainCharBar | DisplayPosition.Dropdown);
                }
            },
            defaultBindingMode: Avalonia.Data.BindingMode.OneWay);

    /// <summary>
    /// Holds the bound items themselves; PeriodsShow and PeriodsAll hold copies of them made by
    /// FilterPeriods.
    /// </summary>
    global::System.Collections.Generic.List<IndicatorPeriod> periodList;
    public List<IndicatorPeriod> PeriodList
    {
        get => periodList;
        set => SetAndRaise(PeriodListProperty, ref periodList, value);
    }

    #region Property OnSelectionsChanged
    /// <summary>
    /// Receives a Period from button clicks, from picks in the compact popup and from the fallback
    /// to day in ApplyCustomPeriods; it is executed without a null check, so it must be bound
    /// before any of these fire.
    /// </summary>
    public static readonly DirectProperty<PrivotecPeriodsPanel, ICommand> OnSelectionsChangedProperty =
        AvaloniaProperty.RegisterDirect<PrivotecPeriodsPanel, ICommand>(
            nameof(OnSelectionsChanged),
            control => control.onSelectionsChanged,
            (control, command) => control.onSelectionsChanged = command,
            enableDataValidation: true);

    ICommand onSelectionsChanged;
    public ICommand OnSelectionsChanged
    {
        get => onSelectionsChanged;
        set => SetAndRaise(OnSelectionsChangedProperty, ref onSelectionsChanged, value);
    }
    #endregion

    #region Property Period
    public static readonly DirectProperty<PrivotecPeriodsPanel, Period> PeriodProperty =
        AvaloniaProperty.RegisterDirect<PrivotecPeriodsPanel, Period>(
            nameof(Period),
            control => control.Period,
            (control, p) => control.Period = p,
            enableDataValidation: true);

    Period period;
    public Period Period
    {
        get => period;
        set
        {
            // A trend period shows the trend menus and a K-line period shows the K-line bar; a
            // null period hides both. This needs the two menu fields that Initialize finds in the
            // constructor.
            SetAndRaise(PeriodProperty, ref period, value);
            _menuTrend.IsVisible = (value is not null) && value.IsTrendPeriod();
            _menuKLine.IsVisible = (value is not null) && value.IsKLinePeriod();
        }
    }
    #endregion

    /// <summary>
    /// Popup copies, limited to periods whose Id is above day's; these are what the popup
    /// checkboxes and selection marks edit.
    /// </summary>
    public List<IndicatorPeriod> PeriodsAll { set; get; }
    /// <summary>
    /// Copies shown as buttons in the main chart bar.
    /// </summary>
    public List<IndicatorPeriod> PeriodsShow { set; get; }

    IDataTemplate fullTempalate;
    IDataTemplate smallTempalate;
    Popup popup;
    PrivotecItemsControl _menuTrend;
    StackPanel _menuKLine;

    /// <summary>
    /// These command properties are bound in the constructor to same-named commands on the data
    /// context and are invoked with null checks.
    /// </summary>
    public static readonly StyledProperty<ICommand> OnCheckedIntelligentDiagnosisProperty =
        AvaloniaProperty.Register<PrivotecPeriodsPanel, ICommand>(nameof(OnCheckedIntelligentDiagnosisChanged));
    public ICommand OnCheckedIntelligentDiagnosisChanged
    {
        get => GetValue<ICommand>(OnCheckedIntelligentDiagnosisProperty);
        set => SetValue<ICommand>(OnCheckedIntelligentDiagnosisProperty, value);
    }

    public static readonly StyledProperty<ICommand> OnCheckedF10BoardWidgetProperty =
        AvaloniaProperty.Register<PrivotecPeriodsPanel, ICommand>(nameof(OnCheckedF10BoardWidgetChanged));
    public ICommand OnCheckedF10BoardWidgetChanged
    {
        get => GetValue<ICommand>(OnCheckedF10BoardWidgetProperty);
        set => SetValue<ICommand>(OnCheckedF10BoardWidgetProperty, value);
    }

    public static readonly StyledProperty<ICommand> OnCheckedPeriodsProperty =
        AvaloniaProperty.Register<PrivotecPeriodsPanel, ICommand>(nameof(OnCheckedPeriodsChanged));
    public ICommand OnCheckedPeriodsChanged
    {
        get => GetValue<ICommand>(OnCheckedPeriodsProperty);
        set => SetValue<ICommand>(OnCheckedPeriodsProperty, value);
    }

    /// <summary>
    /// The popup's IsVisible is bound to this value in XAML.
    /// </summary>
    public static readonly StyledProperty<bool> IsDropDownOpenProperty =
        AvaloniaProperty.Register<PrivotecPeriodsPanel, bool>(nameof(IsDropDownOpen), defaultValue: false);
    public bool IsDropDownOpen
    {
        get => GetValue<bool>(IsDropDownOpenProperty);
        set => SetValue<bool>(IsDropDownOpenProperty, value);
    }

    SizeMode mode = SizeMode.FullSize;
    public SizeMode Mode
    {
        get => mode;
        set
        {
            // MeasureOverride assigns Mode on every layout pass, so only a real change may rebuild
            // the lists.
            if (mode == value) return;    // 然后再次结束，免得死循环
            mode = value;
            RefreshPeriodsList(periodList, DisplayPosition.Dropdown | DisplayPosition.MainCharBar);
        }
    }

    /// <summary>
    /// Found by name in Initialize; the F9 and diagnosis tags are null-checked there, while the F10
    /// tag is used directly in MeasureOverride.
    /// </summary>
    PrivotecTag _f10BoardWidget = null;
    PrivotecTag _f9BoardWidget = null;
    PrivotecTag _intelligentDiagnosis = null;

    /// <summary>
    /// Bound two-way to IsF10TagChecked, so the F10 tag state and the data context follow each
    /// other.
    /// </summary>
    public static readonly StyledProperty<bool> F10WidgetIsCheckedProperty =
            AvaloniaProperty.Register<PrivotecPeriodsPanel, bool>("F10WidgetIsChecked", defaultValue: false);

    public PrivotecPeriodsPanel()
    {
        // Must run first: it loads the XAML and sets popup, the templates and the menu fields that
        // the lines below and the Period setter use.
        Initialize();

        this.Bind(OnCheckedIntelligentDiagnosisProperty, new global::Avalonia.Data.Binding("CheckedIntelligentDiagnosisCommand", global::Avalonia.Data.BindingMode.OneWay));
        this.Bind(OnCheckedF10BoardWidgetProperty, new global::Avalonia.Data.Binding("CheckedF10BoardWidgetCommand", global::Avalonia.Data.BindingMode.OneWay));
        this.Bind(OnCheckedPeriodsProperty, new global::Avalonia.Data.Binding("CheckedPeriodsCommand", global::Avalonia.Data.BindingMode.OneWay));

        // One handler on the items control catches Click events bubbled up from every period
        // button in the row.
        periodsButtonPanel.AddHandler(Button.ClickEvent, Btn_Click);
        btnSelect.Click += (obj, arg) =>
        {
            var cbas = new CbasMouseInput()
            {
                Left_value = CbasUserInput.Up,
            };
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, cbas, new string[] { "K线自定义周期", "打开" });
            // Only the popup list is rebuilt, so it reflects the current PeriodList when it opens;
            // the button row is left as it is.
            RefreshPeriodsList(PeriodList, DisplayPosition.Dropdown);
        };

        popup.Opened += Popup_Opened;
        popup.Closed += Popup_Closed;
    }

    public void SetSecurity(Security security)
    {
        Security = security;
        // Security is set first because SetF10Tag reads it.
        SetF10Tag();
    }

    private void SetF10Tag()
    {
        // The tag is hidden for a missing or bad security, or when the market has no F10 data;
        // otherwise it is shown with a label.
        if (Security.IsNullOrBad(Security) || _f10BoardWidget == null)
        {
            if(_f10BoardWidget != null)
                _f10BoardWidget.IsVisible = false;
            return;
        }

        if (Security.Market.IsUnSupportF10())
        {
            _f10BoardWidget.IsVisible = false;
            return;
        }

        // The first matching category wins, so a REIT is labelled as REITs even when it would also
        // match a fund market.
        if (SecurityToBlock.Instance.IsREITs(Security))
            _f10BoardWidget.Content = "REITs资料";
        else if (Security.Market.IsOneOf(Markets.ShenzhenFund, Markets.ShanghaiFund)
            || Security.IsOtcFund())
            _f10BoardWidget.Content = "基金资料";
        else if (Security.Market.IsOneOf(Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, Markets.IndexFuture))
            _f10BoardWidget.Content = "合约资料";
        else if (Security.Market.IsOneOf(Markets.JalsavanIndex))
            _f10BoardWidget.Content = "板块资料";
        else
            _f10BoardWidget.Content = "个股资料";

        _f10BoardWidget.IsVisible = true;
    }

    public void SetLstItemsSelectedItem(IndicatorPeriod periodSelected)
    {
        // Exactly the entries whose Period equals the picked one become selected; periodSelected
        // must not be null.
        PeriodsAll.ForEach(p => p.IsSelected = p.Period == periodSelected.Period);
        // In the compact layout a pick applies at once: ApplyPeriods copies IsSelected back, the
        // popup closes and the command fires. In the full layout only the flags change, and the
        // Apply button commits them.
        if (Mode == SizeMode.SmallSize)
        {
            ApplyPeriods(null, null);
            popup.IsOpen = false;
            OnSelectionsChanged.Execute(periodSelected.Period);
        }
    }

    private void LstItems_SelectionChanged(object sender, PointerPressedEventArgs e)
    {
        // The sender is the Grid from smallTempalate, whose Tag is bound to its IndicatorPeriod.
        var grid = (Grid)sender;
        var selectedPeriod = (IndicatorPeriod)grid?.Tag;
        SetLstItemsSelectedItem(selectedPeriod);
    }

    double availableWidth = 0;
    protected override Size MeasureOverride(Size availableSize)
    {
        // The width is kept so ApplyCustomPeriods can recheck the layout outside a measure pass.
        availableWidth = availableSize.Width;
        Size result = base.MeasureOverride(availableSize);

        Mode = GetFitableMode(availableWidth);
        // The stored F10 state is written back on every pass, because the property change handler
        // skips the tag while the control is hidden.
        _f10BoardWidget.IsChecked = _f10WidgetIsChecked;
        return result;
    }

    /// <summary>
    /// Holds the pointer handler registered while the popup is open; it is disposed when the popup
    /// closes.
    /// </summary>
    IDisposable _subscritpionOnOpen;

    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);
        // Any key that reaches the panel closes the popup after base handling.
        popup.IsOpen = false;
    }

    private void Initialize()
    {
        InitializeComponent();
        popup = this.FindControl<Popup>("PART_Popup");
        fullTempalate = (IDataTemplate)this.FindResource("fullTempalate");
        smallTempalate = (IDataTemplate)this.FindResource("smallTempalate");


        _menuTrend = this.FindControl<PrivotecItemsControl>("menu_trend");
        _menuKLine = this.FindControl<StackPanel>("menu_kLine");

        _f10BoardWidget = this.FindControl<PrivotecTag>("F10BoardWidget");
        _f10BoardWidget.IsCheckedChanged += _f10BoardWidget_IsCheckedChanged;
        this.Bind(F10WidgetIsCheckedProperty, new global::Avalonia.Data.Binding("IsF10TagChecked", global::Avalonia.Data.BindingMode.TwoWay));
        // The handler stores every new value of this panel and pushes it to the tag only while the
        // control is visible (Changed reports every panel, so the others' are left out).
        F10WidgetIsCheckedProperty.Changed.Where(args => args.Sender == this).Subscribe(F10WidgetIsCheckedPropertyChanged);

        _f9BoardWidget = this.FindControl<PrivotecTag>("F9BoardWidget");
        if (_f9BoardWidget != null)
        {
            _f9BoardWidget.IsCheckedChanged += _f9BoardWidget_IsCheckedChanged;
        }

        _intelligentDiagnosis = this.FindControl<PrivotecTag>("IntelligentDiagnosis");
        if (_intelligentDiagnosis != null)
        {
            _intelligentDiagnosis.IsCheckedChanged += _intelligentDiagnosis_IsCheckedChanged;
        }
    }

    private void _f10BoardWidget_IsCheckedChanged(object? sender, RoutedEventArgs e)
    {
        if (sender is PrivotecTag tag)
        {
            if (tag.IsChecked == true)
            {
                F10BoardWidget_Checked();
            }
            else
            {
                F10BoardWidget_Unchecked();
            }
        }
    }

    private void _f9BoardWidget_IsCheckedChanged(object? sender, RoutedEventArgs e)
    {
        if (sender is PrivotecTag tag)
        {
            if (tag.IsChecked == true)
            {
                // The tag is unchecked at once, so it acts as a push button and not as a toggle;
                // then the F9 accelerator is triggered.
                tag.IsChecked = false;
            }

            EventHelper.Instance?.DoAcceleratorF9();
        }
    }

    private void _intelligentDiagnosis_IsCheckedChanged(object? sender, RoutedEventArgs e)
    {
        if (sender is PrivotecTag tag)
        {
            if (tag.IsChecked == true)
            {
                IntelligentDiagnosis_Checked();
            }
            else
            {
                IntelligentDiagnosis_Unchecked();
            }
        }
    }

    /// <summary>
    /// 刷新两处周期列表
    /// </summary>
    /// <param name="lst"></param>
    /// <param name="pos"></param>
    private void RefreshPeriodsList(List<IndicatorPeriod> lst, DisplayPosition pos)
    {
        // The values are bit flags, so one call can rebuild either place or both. The button row
        // is filtered from lst, while the dropdown is always filtered from PeriodList.
        if ((pos & DisplayPosition.MainCharBar) > 0)
        {
            //  主图中的显示
            PeriodsShow = FilterPeriods(lst, DisplayPosition.MainCharBar, mode);
            periodsButtonPanel.ItemsSource = PeriodsShow;
        }
        if ((pos & DisplayPosition.Dropdown) > 0)
        {
            // 扩展列表框中的显示。
            PeriodsAll = FilterPeriods(PeriodList, DisplayPosition.Dropdown, mode);
            // The full layout lists checkboxes bound to Show; the compact layout lists rows that
            // select one period.
            lstItems.ItemTemplate = (mode == SizeMode.FullSize) ? fullTempalate : smallTempalate;
            lstItems.ItemsSource = new List<IndicatorPeriod>();  // 强烈分联以下，不然两边的列表联动会死循环的。
            lstItems.ItemsSource = PeriodsAll.ToList();
            var selected = PeriodsAll.FirstOrDefault(p => p.IsSelected);
            // If nothing is selected, selected is null and IndexOf returns -1, which clears the
            // list selection.
            lstItems.SelectedIndex = PeriodsAll.IndexOf(selected);
        }
    }

    private void Btn_Click(object sender, RoutedEventArgs e)
    {
        var btn = e.Source as Button;
        // The button's Tag is bound to its Period in the item template; a bad period is only
        // logged and never sent.
        var selectd = (Period)btn.Tag;
        if (!selectd.IsBad)
            OnSelectionsChanged.Execute(selectd);
        else
            Logger.Info($"Bad Period!");
    }
    private void ManagePeriods(object sender, RoutedEventArgs e)
    {
        // The dialog gets a new list over the same items and reports its result through
        // CustomPeriods when it closes.
        var periodConfig = new IndicatorPeriodsConfig() { Periods = PeriodList.ToList() };
        var win = new PrivotecWindow("自定义周期", periodConfig) { CanMin = false, CanResize = false, Width = 500, Height = 400 };
        win.Closed += (obj, arg) =>
        {
            UpdateCustomPeriods(periodConfig.CustomPeriods);
        };
        // The dialog is modal over the main window, which assumes a classic desktop lifetime.
        win.ShowDialog((Avalonia.Application.Current.ApplicationLifetime as global::Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime).MainWindow);
    }

    private void UpdateCustomPeriods(List<IndicatorPeriod> lstCustom)
    {
        // Every custom entry is replaced by the dialog's custom ones; non-custom entries from the
        // dialog are ignored.
        PeriodsAll.RemoveAll(p => p.Period.IsCustom);
        PeriodsAll.AddRange(lstCustom.Where(p => p.Period.IsCustom));

        ApplyCustomPeriods();
    }

    private void ApplyCustomPeriods()
    {
        // Left join with no match: periods in PeriodsAll without an entry of the same Period in
        // PeriodList are new and are added to the config. For example, if PeriodList has a custom
        // 3-minute period and PeriodsAll now has only a custom 7-minute one, 7 minutes is added
        // here and 3 minutes is removed below.
        var lstAdd = from item in PeriodsAll
                     join pTemp in PeriodList on item.Period equals pTemp.Period into sourceTemp
                     from temp in sourceTemp.DefaultIfEmpty()
                     where temp == null
                     select item;
        foreach (var item in lstAdd)
        {
            UserConfig.Instance.IndicatorConfig.AddPeriod(item);
        }

        // The reverse join finds custom periods that are in PeriodList but gone from PeriodsAll;
        // ToList fixes the set before any removal.
        var lstRemove = (from p in PeriodList
                         join pTemp in PeriodsAll on p.Period equals pTemp.Period into periodsTemp
                         from pTmp in periodsTemp.DefaultIfEmpty()
                         where pTmp == null && p.Period.IsCustom
                         select p).ToList();

        foreach (var removed in lstRemove)
        {
            // If the current chart period is being removed, the chart is switched to day first.
            if (removed.Period == Period)
            {
                var day = Privotec.Core.Periods.day;
                OnSelectionsChanged.Execute(day);
            }
            UserConfig.Instance.IndicatorConfig.RemovePeriod(removed);
        }

        Mode = GetFitableMode(availableWidth);   // 全屏时增补和删除了自定义类型后，要测试当前模式是否增大，甚至或需要切换至缩小模式。
        popup.IsOpen = false;
        // this and null are passed only to satisfy the event handler signature.
        ApplyPeriods(this, null);
    }

    private SizeMode GetFitableMode(double availableWidth)
    {
        var mode = SizeMode.FullSize;
        try
        {
            // Each shown period needs 52 units, plus one slot for the dropdown button. With 10
            // shown periods the threshold is 52 × 11 = 572: a width of 500 gives 1 (compact) and
            // 600 gives 0 (full). The cast relies on FullSize being 0 and SmallSize being 1.
            mode = (SizeMode)(availableWidth < (52 * (PeriodList.Count(p => p.Show) + 1)) ? 1 : 0);
        }
        catch (Exception e)
        {
            // If PeriodList is still null, Count throws; the error is logged and the full layout
            // is kept.
            Logger.Info($"{nameof(GetFitableMode)} Appear Error:{e.Message}; CallStack: {e.StackTrace}");
        }
        return mode;
    }

    private void ApplyPeriods(object sender, RoutedEventArgs e)
    {
        // The layout decides what the popup edited: checkboxes set Show in the full layout, and
        // row picks set IsSelected in the compact one.
        var mapper = mode switch
        {
            SizeMode.FullSize => new Action<IndicatorPeriod, IndicatorPeriod>((p, s) => s.Show = p.Show),
            SizeMode.SmallSize => new Action<IndicatorPeriod, IndicatorPeriod>((p, s) => s.IsSelected = p.IsSelected),
            _ => new Action<IndicatorPeriod, IndicatorPeriod>((p, s) => s.IsSelected = p.IsSelected)
        };
        // The join on Period reaches only periods present in PeriodsAll, so trend and day are
        // never touched here.
        var lst = from p in PeriodsAll
                  join s in PeriodList on p.Period equals s.Period
                  where s is not null
                  select new { p, s };

        foreach (var p in lst)
            mapper(p.p, p.s);
        // Rebuilding from the updated bound items also gives fresh copies to PeriodsShow and
        // PeriodsAll.
        RefreshPeriodsList(periodList, DisplayPosition.MainCharBar | DisplayPosition.Dropdown);  // 这里特性会触发UI上多个地方的事件，导致界面上其它部件进行刷新。
        popup.IsOpen = false;
    }

    /// <summary>
    /// 按条件进行筛选、排序，用于显示。
    /// </summary>
    /// <param name="lst">配置对象</param>
    /// <param name="pos">显示的位置</param>
    /// <param name="mode">模式</param>
    /// <returns></returns>
    private List<IndicatorPeriod> FilterPeriods(List<IndicatorPeriod> lst, DisplayPosition pos, SizeMode mode)
    {
        // Each case returns new copies sorted by main-chart order; a combined flag matches no case
        // and returns lst itself, so callers pass one flag at a time.
        var p = lst;
        switch (pos)
        {
            case DisplayPosition.MainCharBar:  //主图中的显示
                if (mode == SizeMode.FullSize)
                {
                    p = (from t in lst
                         select new IndicatorPeriod(t.Period, t.Show) { IsSelected = t.IsSelected })
                         .OrderBy(p => p.Period.GetOrderIdInMainChart())
                         .ToList();
                }
                else
                {
                    // The compact bar keeps trend, day and one more period: the selected one, or
                    // else the first that is neither day nor trend. For example, with trend, day,
                    // 1 min, 5 min and week, and week selected, the bar shows trend, day and week.
                    // If day is selected, only trend and day remain.
                    var periodDynamic = lst.FirstOrDefault(p => p.IsSelected) ??
                                        lst.FirstOrDefault(p => p.Period != Periods.day && p.Period != Periods.trend);
                    p = (from t in lst
                         select new IndicatorPeriod(t.Period, t.Show) { IsSelected = t.IsSelected })
                         .Where(p => (p.Period == periodDynamic.Period) || (p.Period == Periods.day) || p.Period == Periods.trend)
                         .OrderBy(p => p.Period.GetOrderIdInMainChart())
                         .ToList();
                }
                break;
            case DisplayPosition.Dropdown:  // 周期栏中
                // Both layouts list the same periods, those with an Id above day's; only the
                // template set in RefreshPeriodsList differs.
                if (mode == SizeMode.FullSize)
                    p = (from t in lst
                         select new IndicatorPeriod(t.Period, t.Show) { IsSelected = t.IsSelected })
                         .Where(p => p.Period.Id() > Periods.day.Id())
                         .OrderBy(p => p.Period.GetOrderIdInMainChart())
                         .ToList();
                else
                    p = (from t in lst
                         select new IndicatorPeriod(t.Period, t.Show) { IsSelected = t.IsSelected })
                         .Where(p => p.Period.Id() > Periods.day.Id())
                         .OrderBy(p => p.Period.GetOrderIdInMainChart())
                         .ToList();
                break;
        }
        return p;
    }

    private void F10WidgetIsCheckedPropertyChanged(AvaloniaPropertyChangedEventArgs args)
    {
        if (args.NewValue is bool isChecked)
        {
            if (ControlIsVisible)
            {
                _f10BoardWidget.IsChecked = isChecked;
            }

            // The value is stored even while the control is hidden, so MeasureOverride can apply
            // it later.
            _f10WidgetIsChecked = isChecked;
        }
    }
    private bool _f10WidgetIsChecked = false;

    #region Popup
    private void Popup_Opened(object sender, EventArgs e)
    {
        if (this.GetVisualRoot() is TopLevel toplevel)
        {
            // The handler uses the tunnel phase, so it sees a press before the pressed control
            // handles it. A press whose source lies under this window's root closes the popup, and
            // a press under a separate root is left alone.
            _subscritpionOnOpen = toplevel.AddDisposableHandler(InputElement.PointerPressedEvent, (s, c) =>
            {
                if (popup.IsOpen && (c.Source as Visual).GetVisualRoot() == toplevel)
                {
                    popup.IsOpen = false;
                }
            }, RoutingStrategies.Tunnel);
        }

        // Switching to another window also closes the popup; Popup_Closed undoes both
        // subscriptions.
        if (this.GetVisualRoot() is Window window)
            window.Deactivated += Root_Deactivated;
    }
    private void Popup_Closed(object sender, EventArgs e)
    {
        if (this.GetVisualRoot() is Window window)
            window.Deactivated -= Root_Deactivated;
        _subscritpionOnOpen?.Dispose();
        _subscritpionOnOpen = null;
    }
    private void Root_Deactivated(object sender, EventArgs e)
    {
        popup.IsOpen = false;
    }
    #endregion

    DateTime timeEnter;
    private void PointerEntered(object sender, PointerEventArgs e)
    {
        // Server time is preferred and local time is the fallback; PointerExited must use the same
        // source for the difference to make sense.
        timeEnter = DataCenter.Current?.ServerTimeV2 ?? DateTime.Now;
    }
    private void PointerExited(object sender, PointerEventArgs e)
    {
        try
        {
            var btn = e.Source as Button;
            var timeExit = DataCenter.Current?.ServerTimeV2 ?? DateTime.Now;
            // Only a hover of at least one second over a button is reported. For example, entering
            // at 10:00:00.2 and leaving at 10:00:01.5 gives 1.3 s, so it is sent with the button's
            // label.
            if ((timeExit - timeEnter).TotalSeconds >= 1 && btn != null)
            {
                if (PrivotecCbas.Current == null) return;
                var cbas = new CbasMouseInput()
                {
                    Left_value = CbasUserInput.Timeout1s,
                };
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, cbas, new string[] { "周期", $"{btn?.Content}" });
            }
        }
        catch (Exception ex)
        {
            Logger.Error($"{nameof(PrivotecPeriodsPanel)}.{nameof(PointerExited)} {ex.Message} {ex.StackTrace}");
        }
    }

    private void IntelligentDiagnosis_Unchecked()
    {
        OnCheckedIntelligentDiagnosisChanged?.Execute(false);
    }

    private void IntelligentDiagnosis_Checked()
    {
        OnCheckedIntelligentDiagnosisChanged?.Execute(true);
    }

    private void F10BoardWidget_Unchecked()
    {
        OnCheckedF10BoardWidgetChanged?.Execute(false);
        // Mirroring the state into the two-way property carries it to IsF10TagChecked on the data
        // context.
        SetValue(F10WidgetIsCheckedProperty, false);
    }

    private void F10BoardWidget_Checked()
    {
        OnCheckedF10BoardWidgetChanged?.Execute(true);
        SetValue(F10WidgetIsCheckedProperty, true);
    }

    private void PeriodsChecked(object? sender, RoutedEventArgs e)
    {
        // Unit.Default carries no period; the chosen period is sent separately by Btn_Click.
        OnCheckedPeriodsChanged?.Execute(Unit.Default);
    }

    private void MenuTapped(object sender, Avalonia.Input.TappedEventArgs e)
    {
        var title = ((PrivotecMenu)sender).Title;
        // Only the menu titled "工具" sends an action; taps on other menus do nothing here.
        if (title.Equals("工具"))
        {
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Left_value = CbasUserInput.Up }, new string[] { "个股", "分时", "工具", "打开" });
        }
    }
}

/// <summary>How the period bar lays its buttons out: FullSize shows each period, SmallSize a compact bar (cast from 0 and 1).</summary>
public enum SizeMode
{
    FullSize = 0,
    SmallSize = 1,
    Full = FullSize,
}

/// <summary>Where a refreshed period list is shown: the chart's period bar, the drop-down list, or both.</summary>
[Flags]
public enum DisplayPosition
{
    MainCharBar = 1,
    Dropdown = 2,
}
