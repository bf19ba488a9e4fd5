/*
 * Shows chart periods as a row of buttons plus a drop-down list, and switches between a full and a
 * compact layout based on the measured width. Setting PeriodList or Mode calls RefreshPeriodsList,
 * which uses FilterPeriods to build fresh IndicatorPeriod copies for the button row (PeriodsShow)
 * and for the list (PeriodsAll). Edits made in the list stay on those copies until ApplyPeriods
 * writes Show or IsSelected back onto the matching PeriodList entries. Chosen periods leave
 * through the OnSelectionsChanged command, and custom periods edited in a dialog are merged into
 * PeriodsAll and then added to or removed from user configuration. Popup open and close events
 * pair up the handlers that close the list on outside clicks or window deactivation.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.VisualTree;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls.ApplicationLifetimes;
using System.Reactive.Linq;
using System.Windows.Input;
using DrabeTia.Resources;
using System.Reactive;

namespace DrabeTia.Widgets
{
    public class PrivotecPeriodsPanel : PrivotecControl
    {
        /// <summary>
        /// The rebuild happens only in this registered setter, which ignores null and so keeps the
        /// previous list. The CLR PeriodList setter uses SetAndRaise, which stores and notifies but
        /// does not call RefreshPeriodsList.
        /// </summary>
        public static readonly DirectProperty<PrivotecPeriodsPanel, List<IndicatorPeriod>> PeriodListProperty
            = AvaloniaProperty.RegisterDirect<PrivotecPeriodsPanel, List<IndicatorPeriod>>(
                nameof(PeriodList),
                control => control.periodList,
            (control, value) =>
            {
                if (value != null)
                {
                    control.periodList = value;
                    control.RefreshPeriodsList(value, DisplayPosition.All);
                }
            });

        /// <summary>
        /// Receives a Period from button clicks, from compact-mode list picks and, when the current
        /// custom period is deleted, from the day-period fallback. It is executed without a null
        /// check, so it must be bound before the user can click.
        /// </summary>
        public static readonly DirectProperty<PrivotecPeriodsPanel, ICommand> OnSelectionsChangedProperty =
            AvaloniaProperty.RegisterDirect<PrivotecPeriodsPanel, ICommand>(
                nameof(OnSelectionsChanged),
                control => control.onSelectionsChanged,
            (control, command) => control.onSelectionsChanged = command,
            unsetValue: default,
            defaultBindingMode: Avalonia.Data.BindingMode.OneWay,
            enableDataValidation: true);

        /// <summary>
        /// Routes through the CLR Period setter, so a bound value also updates the visibility of
        /// the trend and K-line menus.
        /// </summary>
        public static readonly DirectProperty<PrivotecPeriodsPanel, Period> PeriodProperty
            = AvaloniaProperty.RegisterDirect<PrivotecPeriodsPanel, Period>(
                nameof(Period),
                control => control.Period,
            (control, p) =>
            {
                control.Period = p;
            },
            unsetValue: default,
            defaultBindingMode: Avalonia.Data.BindingMode.OneWay,
            enableDataValidation: true);

        /// <summary>
        /// This command and the two below are invoked with ?., so leaving them unbound is allowed:
        /// they receive true/false or Unit.Default.
        /// </summary>
        public static readonly StyledProperty<ICommand> OnCheckedIntelligentDiagnosisProperty =
            AvaloniaProperty.Register<PrivotecPeriodsPanel, ICommand>(nameof(OnCheckedIntelligentDiagnosisChanged));

        public static readonly StyledProperty<ICommand> OnCheckedF10BoardWidgetProperty =
            AvaloniaProperty.Register<PrivotecPeriodsPanel, ICommand>(nameof(OnCheckedF10BoardWidgetChanged));

        public static readonly StyledProperty<ICommand> OnCheckedPeriodsProperty =
            AvaloniaProperty.Register<PrivotecPeriodsPanel, ICommand>(nameof(OnCheckedPeriodsChanged));

        /// <summary>
        /// Within this class the value is only stored and read back through the wrapper below.
        /// </summary>
        public static readonly StyledProperty<bool> IsDropDownOpenProperty =
            AvaloniaProperty.Register<PrivotecPeriodsPanel, bool>(nameof(IsDropDownOpen));

        /// <summary>
        /// Registered by a string name, not nameof. The check and uncheck handlers write it, and
        /// F10WidgetIsCheckedPropertyChanged expects its change arguments to carry a bool.
        /// </summary>
        public static readonly StyledProperty<bool> F10WidgetIsCheckedProperty =
            AvaloniaProperty.Register<PrivotecPeriodsPanel, bool>("F10WidgetIsChecked");

        /// <summary>
        /// Each use of a FuncTemplate creates a new StackPanel, so panels are never shared between
        /// items controls.
        /// </summary>
        private static readonly ITemplate<IPanel> PeriodButtonsPanelTemplate =
            new FuncTemplate<IPanel>(() => new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(2, 0, 0, 0)
            });

        private static readonly ITemplate<IPanel> MenuPanelTemplate =
            new FuncTemplate<IPanel>(() => new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(5, 0, 0, 0)
            });

        /// <summary>
        /// Builds the same panel as MenuPanelTemplate.
        /// </summary>
        private static readonly ITemplate<IPanel> SecondMenuPanelTemplate =
            new FuncTemplate<IPanel>(() => new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(5, 0, 0, 0)
            });

        public bool IsDropDownOpen
        {
            get => GetValue(IsDropDownOpenProperty);
            set => SetValue(IsDropDownOpenProperty, value);
        }

        public ICommand OnSelectionsChanged
        {
            get => onSelectionsChanged;
            set => SetAndRaise(OnSelectionsChangedProperty, ref onSelectionsChanged, value);
        }

        public ICommand OnCheckedIntelligentDiagnosisChanged
        {
            get => GetValue(OnCheckedIntelligentDiagnosisProperty);
            set => SetValue(OnCheckedIntelligentDiagnosisProperty, value);
        }

        public ICommand OnCheckedF10BoardWidgetChanged
        {
            get => GetValue(OnCheckedF10BoardWidgetProperty);
            set => SetValue(OnCheckedF10BoardWidgetProperty, value);
        }

        public ICommand OnCheckedPeriodsChanged
        {
            get => GetValue(OnCheckedPeriodsProperty);
            set => SetValue(OnCheckedPeriodsProperty, value);
        }


        public List<IndicatorPeriod> PeriodList
        {
            get => periodList;
            set => SetAndRaise(PeriodListProperty, ref periodList, value);
        }

        private ICommand onSelectionsChanged;

        private List<IndicatorPeriod> periodList;
        private Period period;
        /// <summary>
        /// Item templates for the list, picked by mode in RefreshPeriodsList.
        /// </summary>
        private IDataTemplate fullTempalate;
        private IDataTemplate smallTempalate;
        /// <summary>
        /// Server time taken on pointer enter, used to measure hover duration on leave.
        /// </summary>
        private DateTime timeEnter;
        private ItemsControl periodsButtonPanel;
        private ListBox lstItems;
        private Button btnSelect;
        private Popup popup;

        #region 业务数据
        /// <summary>
        /// Starts in the full layout, and MeasureOverride corrects it on the first layout pass.
        /// </summary>
        SizeMode mode = SizeMode.FullSize;     //当前方式。

        private PrivotecItemsControl _menuTrend;
        private StackPanel _menuKLine;
        /// <summary>
        /// Last requested F10 check state, kept so it can be applied during measure when the toggle
        /// could not be updated earlier.
        /// </summary>
        private bool _f10WidgetIsChecked;

        // 业务代码
        public Period Period
        {
            get => period;
            set
            {
                SetAndRaise(PeriodProperty, ref period, value);
                // A null period hides both the trend menu and the K-line menu. Both fields must be
                // assigned before Period is first set.
                _menuTrend.IsVisible = value != null ? value.IsTrendPeriod() : false;
                _menuKLine.IsVisible = value != null ? value.IsKLinePeriod() : false;
            }
        }
        /// <summary>
        /// Copies of PeriodList entries shown in the list. Selection and Show edits land here
        /// first.
        /// </summary>
        public List<IndicatorPeriod> PeriodsAll { get; set; }
        /// <summary>
        /// Copies shown as the button row. They are replaced on every refresh.
        /// </summary>
        public List<IndicatorPeriod> PeriodsShow { get; set; }

        public SizeMode Mode
        {
            get
            {
                return mode;
            }
            set
            {
                // MeasureOverride sets Mode on every layout pass, so this early return keeps an
                // unchanged mode from rebuilding both lists each time.
                if (mode == value) return;
                mode = value;
                RefreshPeriodsList(periodList, DisplayPosition.All);
            }
        }

        #endregion
        PrivotecTag _f10BoardWidget;
        private PrivotecTag _intelligentDiagnosis;
        /// <summary>
        /// Width from the latest measure, reused by ApplyCustomPeriods to re-evaluate the mode
        /// outside layout.
        /// </summary>
        double availableWidth = 0;
        IDisposable _subscritpionOnOpen;

        /// <summary>
        /// Marks every PeriodsAll copy whose Period equals the chosen one and clears the rest. In
        /// full mode that only changes the copies. In compact mode the selection is written back at
        /// once, the popup closes and the command fires. periodSelected must not be null.
        /// </summary>
        public void SetLstItemsSelectedItem(IndicatorPeriod periodSelected)
        {
            PeriodsAll.ForEach(p => p.IsSelected = p.Period == periodSelected.Period);
            if (Mode == SizeMode.SmallSize)
            {
                ApplyPeriods(null, null);             //应用
                popup.IsOpen = false;
                OnSelectionsChanged.Execute(periodSelected.Period);
            }
        }

        private void LstItems_SelectionChanged(object sender, PointerPressedEventArgs e)
        {
            // The pressed item is expected to be a Grid whose Tag holds its IndicatorPeriod.
            var grid = (Grid)sender;
            var period = (IndicatorPeriod)grid?.Tag;
        
            SetLstItemsSelectedItem(period);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            availableWidth = availableSize.Width;
            // The mode is chosen only after the base measure has run. With 6 shown periods the
            // threshold is 52 × 7 = 364, so a width of 400 gives full mode and 300 gives compact
            // mode.
            var size = base.MeasureOverride(availableSize);
            Mode = GetFitableMode(availableWidth);
            // Re-applies the stored F10 state on every measure, covering changes made while the
            // control was not visible.
            _f10BoardWidget.IsChecked = _f10WidgetIsChecked;
            return size;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Any key press closes the list popup.
            popup.IsOpen = false;
        }
        //刷新面板显示（包括两个地方）
        private void RefreshPeriodsList(List<IndicatorPeriod> lst, DisplayPosition pos)
        {
            // Flag test, so a position carrying both bits rebuilds the button row and the list in
            // one call.
            if ((pos & DisplayPosition.MainCharBar) > 0)
            {
                PeriodsShow = FilterPeriods(lst, DisplayPosition.MainCharBar, mode);
                periodsButtonPanel.Items = PeriodsShow;
            }
            if ((pos & DisplayPosition.Dropdown) > 0)
            {
                // The list is always built from PeriodList, not from the lst argument.
                PeriodsAll = FilterPeriods(PeriodList, DisplayPosition.Dropdown, mode);
                lstItems.ItemTemplate = mode == SizeMode.FullSize ? fullTempalate : smallTempalate;
                lstItems.Items = new List<IndicatorPeriod>();
                lstItems.Items = PeriodsAll.ToList();
                var periodSelected = PeriodsAll.FirstOrDefault(p => p.IsSelected);
                // If no copy is selected, IndexOf(null) returns -1, which clears the list
                // selection.
                lstItems.SelectedIndex = PeriodsAll.IndexOf(periodSelected);             //重新计算一下
            }
        }

        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            // Each button's Tag holds its Period. Periods flagged IsBad are only logged and never
            // emitted.
            var period = (Period)(e.Source as Button).Tag;

            if (!period.IsBad)
            {
                OnSelectionsChanged.Execute(period);
            }
            else
            {
                Logger.Info($"Bad Period!");
            }
        }

        /// <summary>
        /// Opens a modal editor owned by the main window. The cast assumes a classic desktop
        /// lifetime. The dialog receives a new list holding the same entries as PeriodList.
        /// </summary>
        private void ManagePeriods(object sender, RoutedEventArgs e)
        {
            IndicatorPeriodsConfig indicatorCofigView = new IndicatorPeriodsConfig();
            indicatorCofigView.Periods = this.PeriodList.ToList();
            var privotecWindow = new PrivotecWindow("自定义周期", indicatorCofigView, true) { CanMin = false, CanResize = false, Width = 500, Height = 400 };
            // Runs however the dialog is closed, and reads whatever CustomPeriods holds at that
            // moment.
            void OnCloseConfigwindow(object obj, EventArgs arg)
            {
                //确保配置修改生效
                UpdateCustomPeriods(indicatorCofigView.CustomPeriods);
            }
            privotecWindow.Closed += OnCloseConfigwindow;
            var owner = (Avalonia.Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime).MainWindow;
            privotecWindow.ShowDialog(owner);
        }

        private void UpdateCustomPeriods(List<IndicatorPeriod> lstCustom)
        {
            // Replaces only the custom entries in PeriodsAll. Non-custom entries returned by the
            // dialog are ignored.
            PeriodsAll.RemoveAll(p => p.Period.IsCustom);
            PeriodsAll.AddRange(lstCustom.Where(p => p.Period.IsCustom));
            ApplyCustomPeriods();
        }

        /// <summary>
        /// Reconciles PeriodsAll with PeriodList in user configuration through two left joins on
        /// Period: entries present only in PeriodsAll are added, and custom entries present only in
        /// PeriodList are removed. It then refreshes the layout.
        /// </summary>
        private void ApplyCustomPeriods()
        {
            //1 增加新的自定义周期
            foreach (var item in from p in PeriodsAll
                                 join s in PeriodList on p.Period equals s.Period into sourceTemp
                                 from s in sourceTemp.DefaultIfEmpty()
                                 select new { p, s } into item
                                 where item.s == null
                                 select item)
            {
                // Each PeriodsAll entry with no matching Period in PeriodList is added to
                // configuration.
                UserConfig.Instance.IndicatorConfig.AddPeriod(item.p);
            }
            //2 删除无效的周期
            foreach (var item in (from source in PeriodList
                                  join p in PeriodsAll on source.Period equals p.Period into periodsTemp
                                  from pTmp in periodsTemp.DefaultIfEmpty()
                                  select new { source, pTmp } into obj
                                  where obj.pTmp == null && obj.source.Period.IsCustom
                                  select obj).ToList())
            {
                // If the period being removed is the one on display, the chart is switched to the
                // day period first, so it is never left on a deleted period.
                if (item.source.Period == Period)
                {
                    var tempPeriod = Privotec.Core.Periods.day;
                    OnSelectionsChanged.Execute(tempPeriod);
                }
                UserConfig.Instance.IndicatorConfig.RemovePeriod(item.source);
            }

            //3 自定义周期改变，菜单栏要响应
            this.Mode = GetFitableMode(availableWidth);
            popup.IsOpen = false;
            ApplyPeriods(this, null);              //应用
        }

        private SizeMode GetFitableMode(double availableWidth)
        {
            var mode = SizeMode.FullSize;
            try
            {
                // Each shown period is given 52 units of width, plus one extra slot. If PeriodList
                // is null, Count throws, the error is logged and full mode is returned.
                mode = availableWidth >= 52 * (PeriodList.Count(p => p.Show) + 1) ?
                    SizeMode.FullSize : SizeMode.SmallSize;
            }
            catch (Exception ex)
            {
                Logger.Info($"GetFitableMode Appear Error:{ex.Message}; CallStack: {ex.StackTrace}");
            }

            return mode;
        }
        /// <summary>
        /// 把自定义中的showFlag 应用到菜单栏上
        /// </summary>
        private void ApplyPeriods(object sender, RoutedEventArgs e)
        {
            // Full mode copies Show flags from the list back to PeriodList, and compact mode
            // copies IsSelected flags, matching what each list template lets the user change.
            Action<IndicatorPeriod, IndicatorPeriod> apply = mode == SizeMode.FullSize ?
                (p, s) => s.Show = p.Show :
                (p, s) => s.IsSelected = p.IsSelected;

            // An inner join, so PeriodsAll copies with no matching PeriodList entry are skipped.
            foreach (var item in from p in PeriodsAll
                                 join s in PeriodList on p.Period equals s.Period
                                 select new { p, s } into item
                                 where item.s != null
                                 select item)
            {
                apply(item.p, item.s);
            }
            // Rebuilds from the updated PeriodList, which replaces PeriodsAll with fresh copies.
            RefreshPeriodsList(periodList, DisplayPosition.All);

            popup.IsOpen = false;
        }


        /// <summary>
        /// Returns new IndicatorPeriod copies, carrying Show and IsSelected, ordered by
        /// GetOrderIdInMainChart. A position other than the two handled returns the input list
        /// itself.
        /// </summary>
        private List<IndicatorPeriod> FilterPeriods(List<IndicatorPeriod> lst, DisplayPosition pos, SizeMode mode)
        {
            var result = lst;
            switch (pos)
            {
                case DisplayPosition.MainCharBar:
                    if (mode == SizeMode.FullSize)
                    {
                        // The full row keeps every period, including ones with Show false. Show
                        // travels on the copy for the item template.
                        result = (from p in lst
                                  select new IndicatorPeriod(p.Period, p.Show)
                                  {
                                      IsSelected = p.IsSelected
                                  } into p
                                  orderby p.Period.GetOrderIdInMainChart() ascending
                                  select p).ToList();
                    }
                    else
                    {
                        // The compact row keeps trend, day and one dynamic period: the selected
                        // one, or else the first that is neither day nor trend. If the selected
                        // period is 60-minute, the row shows trend, day and 60-minute. lst needs a
                        // selected entry or a non-day, non-trend entry, or periodDynamic stays
                        // null.
                        var periodDynamic = lst.FirstOrDefault(p => p.IsSelected);
                        if (periodDynamic == null)
                        {
                            periodDynamic = lst.FirstOrDefault(p => p.Period != Privotec.Core.Periods.day && p.Period != Privotec.Core.Periods.trend);
                        }
                        //只保留分时、天周期和当前动态周期
                        result = (from p in lst
                                  select new IndicatorPeriod(p.Period, p.Show)
                                  {
                                      IsSelected = p.IsSelected
                                  } into p
                                  where p.Period == periodDynamic.Period || p.Period == Privotec.Core.Periods.day || p.Period == Privotec.Core.Periods.trend
                                  orderby p.Period.GetOrderIdInMainChart() ascending
                                  select p).ToList();
                    }
                    break;
                // Both layouts give the list only periods whose Id is above the day period's Id,
                // in chart order.
                case DisplayPosition.Dropdown:
                    if (mode == SizeMode.FullSize)
                    {
                        result = (from p in lst
                                  select new IndicatorPeriod(p.Period, p.Show)
                                  {
                                      IsSelected = p.IsSelected
                                  } into p
                                  where p.Period.Id() > Privotec.Core.Periods.day.Id()
                                  orderby p.Period.GetOrderIdInMainChart() ascending
                                  select p).ToList();
                    }
                    else
                    {
                        result = (from p in lst
                                  select new IndicatorPeriod(p.Period, p.Show)
                                  {
                                      IsSelected = p.IsSelected
                                  } into p
                                  where p.Period.Id() > Privotec.Core.Periods.day.Id()
                                  orderby p.Period.GetOrderIdInMainChart() ascending
                                  select p).ToList();
                    }
                    break;
            }
            return result;
        }

        /// <summary>
        /// The state is always remembered, but it is pushed to the toggle only while the control is
        /// visible. MeasureOverride applies it later otherwise.
        /// </summary>
        private void F10WidgetIsCheckedPropertyChanged(AvaloniaPropertyChangedEventArgs args)
        {
            if (args.NewValue is bool isChecked)
            {
                if (ControlIsVisible)
                    _f10BoardWidget.IsChecked = isChecked;
                _f10WidgetIsChecked = isChecked;
            }
        }

        private void Popup_Opened(object sender, EventArgs e)
        {
            if (this.GetVisualRoot() is TopLevel root)
            {
                // A tunnelling handler on the top level sees presses before children do. It closes
                // the list only when the press comes from this window's own visual root, so clicks
                // inside the popup, which has its own root, keep it open.
                _subscritpionOnOpen = root.AddDisposableHandler(PointerPressedEvent, (s, c) =>
                {
                    //点击弹出面板，因为已经缩小化，并且和下拉菜单发生交互，所以会导致关闭菜单
                    //为了避免这个情况，添加判断如果话，就不修改菜单IsOpen参数
                    if (popup.IsOpen && (c.Source as IVisual).GetVisualRoot() == root)
                    {
                        popup.IsOpen = false;
                    }
                }, RoutingStrategies.Tunnel, false);
            }

            if (this.GetVisualRoot() is Window window)
            {
                // Switching to another window also closes the list.
                window.Deactivated += Root_Deactivated;
            }
        }

        /// <summary>
        /// Undoes both subscriptions made in Popup_Opened, and nulls the handle so a second close
        /// does not dispose it twice.
        /// </summary>
        private void Popup_Closed(object sender, EventArgs e)
        {
            if (this.GetVisualRoot() is Window window)
            {
                window.Deactivated -= Root_Deactivated;
            }

            _subscritpionOnOpen?.Dispose();
            _subscritpionOnOpen = null;
        }

        private void Root_Deactivated(object sender, EventArgs e)
        {
            popup.IsOpen = false;
        }

        private void PointerEnter(object sender, PointerEventArgs e)
        {
            timeEnter = DataCenter.Current.ServerTimeV2;
        }

        /// <summary>
        /// A hover lasting at least one second of server time is logged as a click-detail action
        /// carrying the button's content. The event source is expected to be a Button.
        /// </summary>
        private void PointerLeave(object sender, PointerEventArgs e)
        {
            var button = e.Source as Button;
            if ((DataCenter.Current.ServerTimeV2 - timeEnter).TotalSeconds >= 1)
            {
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey,
                    new CbasMouseInput { Left_value = CbasUserInput.ClickDetail },
                        new string[] { "周期", button.Content.ToString() ?? "" });
            }
        }

        private void IntelligentDiagnosis_Unchecked(object sender, RoutedEventArgs e)
        {
            // The Tag mirrors the toggle state, and the bound command receives the same value.
            _intelligentDiagnosis.Tag = false;
            OnCheckedIntelligentDiagnosisChanged?.Execute(false);
        }

        private void IntelligentDiagnosis_Checked(object sender, RoutedEventArgs e)
        {
            _intelligentDiagnosis.Tag = true;
            OnCheckedIntelligentDiagnosisChanged?.Execute(true);
        }

        private void F10BoardWidget_Unchecked(object sender, RoutedEventArgs e)
        {
            // Besides invoking the command, this writes F10WidgetIsChecked so the bound value
            // follows the toggle. The checked handler below does the same with true.
            _f10BoardWidget.Tag = false;
            OnCheckedF10BoardWidgetChanged?.Execute(false);
            SetValue(F10WidgetIsCheckedProperty, false);
        }

        private void F10BoardWidget_Checked(object sender, RoutedEventArgs e)
        {
            _f10BoardWidget.Tag = true;
            OnCheckedF10BoardWidgetChanged?.Execute(true);
            SetValue(F10WidgetIsCheckedProperty, true);
        }

        private void PeriodsChecked(object sender, RoutedEventArgs e)
        {
            // Carries no value: the receiver gets only Unit.Default.
            OnCheckedPeriodsChanged?.Execute(Unit.Default);
        }

        private void MenuTapped(object sender, RoutedEventArgs e)
        {
            var menu = (PrivotecMenu)sender;
            // Only the menu whose title equals "工具" sends a usage action, and other menus are
            // ignored.
            if (menu.Title.Equals("工具"))
            {
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey,
                        new CbasMouseInput { Left_value = CbasUserInput.Click },
                        new string[] { "个股", "分时", "工具", "打开" });
            }
        }

        private void MenuIndicatorTapped(object sender, RoutedEventArgs e)
        {
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey,
                        new CbasMouseInput { Left_value = CbasUserInput.Click },
                        new string[] { "K线自定义周期", "打开" });
            // Rebuilds only the list from PeriodList, dropping any unapplied edits on the old
            // PeriodsAll copies.
            RefreshPeriodsList(PeriodList, DisplayPosition.Dropdown);
        }
    }

}
