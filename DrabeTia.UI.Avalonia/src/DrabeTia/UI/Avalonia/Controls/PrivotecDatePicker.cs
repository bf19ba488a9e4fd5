/*
 * Implements a drop-down date picker: a button shows the formatted selected date (or today when
 * none is set), and clicking it toggles a popup. Template parts are looked up by name in
 * OnApplyTemplate, and every use of them is null-checked. The popup has day, month and year views.
 * ShowMode switches between them by toggling part visibility, rebuilding that view's grid and
 * refreshing the titles. All views share _showingMonth, and the year view also uses
 * _yearPageStart. Clicking an enabled day cell sets SelectedDate, raises SelectedDateChanged and
 * closes the popup.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;

namespace DrabeTia.UI.Avalonia.Controls
{
    /// <summary>
    /// A template that lacks a named part just loses that feature, because every part reference is
    /// checked for null before use.
    /// </summary>
    public class PrivotecDatePicker : TemplatedControl
    {
        /// <summary>
        /// Null means no selection; the button and the opening month then fall back to today
        /// through EffectiveDate, but SelectedDate itself stays null.
        /// </summary>
        public static readonly StyledProperty<DateTime?> SelectedDateProperty =
            AvaloniaProperty.Register<PrivotecDatePicker, DateTime?>(nameof(SelectedDate), defaultValue: null);

        /// <summary>
        /// Compared as a full DateTime including time, and cells are at midnight, so a start of
        /// 2024-03-05 09:00 disables March 5 itself (00:00 &lt; 09:00).
        /// </summary>
        public static readonly StyledProperty<DateTime?> DisplayDateStartProperty =
            AvaloniaProperty.Register<PrivotecDatePicker, DateTime?>(nameof(DisplayDateStart), defaultValue: null);

        /// <summary>
        /// Inclusive upper bound, compared the same way as DisplayDateStart, so an end at midnight
        /// still allows that day.
        /// </summary>
        public static readonly StyledProperty<DateTime?> DisplayDateEndProperty =
            AvaloniaProperty.Register<PrivotecDatePicker, DateTime?>(nameof(DisplayDateEnd), defaultValue: null);

        /// <summary>
        /// Applied with the invariant culture; the default renders 5 March 2024 as 2024-03-05.
        /// </summary>
        public static readonly StyledProperty<string> DateTimeFormatProperty =
            AvaloniaProperty.Register<PrivotecDatePicker, string>(nameof(DateTimeFormat), defaultValue: "yyyy-MM-dd");

        /// <summary>
        /// Makes style selectors keyed on this exact type match, so the control's theme applies to
        /// it.
        /// </summary>
        protected override Type StyleKeyOverride => typeof(PrivotecDatePicker);

        private Button? _button;
        private Popup? _popup;
        private Button? _prevYearBtn;
        private Button? _prevBtn;
        private Button? _nextBtn;
        private Button? _nextYearBtn;
        private TextBlock? _yearTitle;
        private TextBlock? _monthTitle;
        private TextBlock? _titleInfo;
        private StackPanel? _titleDay;
        private StackPanel? _dayBody;
        private UniformGrid? _daysHost;
        private UniformGrid? _monthHost;
        private UniformGrid? _yearHost;
        /// <summary>
        /// Always set to the first day of a month. Because the day is 1, AddMonths and AddYears
        /// never clamp the day, for example when moving from 31 January.
        /// </summary>
        private DateTime _showingMonth;
        /// <summary>
        /// First year of the 12-year page in year view: a multiple of 12 when set by ShowMode, then
        /// shifted by ±12 by the year arrows.
        /// </summary>
        private int _yearPageStart;

        private enum PickerMode { Day, Month, Year }
        /// <summary>
        /// Decides how the arrow handlers and titles behave; changed only through ShowMode.
        /// </summary>
        private PickerMode _mode = PickerMode.Day;

        public PrivotecDatePicker()
        {
        }

        public DateTime? SelectedDate
        {
            get => GetValue(SelectedDateProperty);
            set => SetValue(SelectedDateProperty, value);
        }

        public DateTime? DisplayDateStart
        {
            get => GetValue(DisplayDateStartProperty);
            set => SetValue(DisplayDateStartProperty, value);
        }

        public DateTime? DisplayDateEnd
        {
            get => GetValue(DisplayDateEndProperty);
            set => SetValue(DisplayDateEndProperty, value);
        }

        public string DateTimeFormat
        {
            get => GetValue(DateTimeFormatProperty);
            set => SetValue(DateTimeFormatProperty, value);
        }

        public event EventHandler<DateTime?>? SelectedDateChanged;

        /// <summary>
        /// Today is read on each access, so a picker left open past midnight moves its fallback to
        /// the new day.
        /// </summary>
        private DateTime EffectiveDate => SelectedDate ?? DateTime.Today;

        protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
        {
            base.OnApplyTemplate(e);

            _button = e.NameScope.Find<Button>("PART_Button");
            _popup = e.NameScope.Find<Popup>("PART_Popup");
            _prevYearBtn = e.NameScope.Find<Button>("PART_PrevYearBtn");
            _prevBtn = e.NameScope.Find<Button>("PART_PrevBtn");
            _nextBtn = e.NameScope.Find<Button>("PART_NextBtn");
            _nextYearBtn = e.NameScope.Find<Button>("PART_NextYearBtn");
            _yearTitle = e.NameScope.Find<TextBlock>("PART_YearTitle");
            _monthTitle = e.NameScope.Find<TextBlock>("PART_MonthTitle");
            _titleInfo = e.NameScope.Find<TextBlock>("PART_TitleInfo");
            _titleDay = e.NameScope.Find<StackPanel>("PART_TitleDay");
            _dayBody = e.NameScope.Find<StackPanel>("PART_DayBody");
            _daysHost = e.NameScope.Find<UniformGrid>("PART_DaysHost");
            _monthHost = e.NameScope.Find<UniformGrid>("PART_MonthHost");
            _yearHost = e.NameScope.Find<UniformGrid>("PART_YearHost");

            if (_button != null)
            {
                _button.Click += Button_Click;
                // Uses EffectiveDate, so with no selection the button shows today's date rather
                // than an empty string.
                _button.Content = FormatDate(EffectiveDate);
            }
            if (_prevYearBtn != null) _prevYearBtn.Click += PrevYear_Click;
            if (_prevBtn != null) _prevBtn.Click += PrevBtn_Click;
            if (_nextBtn != null) _nextBtn.Click += NextBtn_Click;
            if (_nextYearBtn != null) _nextYearBtn.Click += NextYear_Click;
            if (_yearTitle != null) _yearTitle.PointerPressed += YearTitle_PointerPressed;
            if (_monthTitle != null) _monthTitle.PointerPressed += MonthTitle_PointerPressed;

            // Must be set before ShowMode, which builds the day grid from it.
            _showingMonth = new DateTime(EffectiveDate.Year, EffectiveDate.Month, 1);
            ShowMode(PickerMode.Day);
        }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);
            if (change.Property == SelectedDateProperty)
            {
                if (_button != null) _button.Content = FormatDate(EffectiveDate);
                // The Selected highlight is baked in when cells are built, so an open day grid is
                // rebuilt. A closed popup is refreshed instead when Button_Click reopens it.
                if (_daysHost != null && _popup != null && _popup.IsOpen) RefreshCalendar();
            }
            else if (change.Property == DisplayDateStartProperty || change.Property == DisplayDateEndProperty)
            {
                // IsEnabled is fixed at cell creation, so range changes rebuild the day grid even
                // when the popup is closed or another view is showing.
                if (_daysHost != null) RefreshCalendar();
            }
        }

        private void Button_Click(object? sender, RoutedEventArgs e)
        {
            // Runs on every click, including the one that closes the popup, so reopening always
            // starts at the selected (or today's) month in day view.
            _showingMonth = new DateTime(EffectiveDate.Year, EffectiveDate.Month, 1);
            ShowMode(PickerMode.Day);
            if (_popup != null) _popup.IsOpen = !_popup.IsOpen;
        }

        private void YearTitle_PointerPressed(object? sender, global::Avalonia.Input.PointerPressedEventArgs e)
        {
            // Title clicks only switch views from day view; in month and year views they do
            // nothing.
            if (_mode == PickerMode.Day) ShowMode(PickerMode.Year);
        }

        private void MonthTitle_PointerPressed(object? sender, global::Avalonia.Input.PointerPressedEventArgs e)
        {
            if (_mode == PickerMode.Day) ShowMode(PickerMode.Month);
        }

        private void PrevYear_Click(object? sender, RoutedEventArgs e)
        {
            // In year view the arrows page by 12 years. In month view they change the year and
            // rebuild the month grid. In day view they rebuild the day grid.
            if (_mode == PickerMode.Year) { _yearPageStart -= 12; RefreshYearGrid(); UpdateTitle(); return; }
            _showingMonth = _showingMonth.AddYears(-1);
            if (_mode == PickerMode.Month) RefreshMonthGrid(); else RefreshCalendar();
            UpdateTitle();
        }

        private void NextYear_Click(object? sender, RoutedEventArgs e)
        {
            if (_mode == PickerMode.Year) { _yearPageStart += 12; RefreshYearGrid(); UpdateTitle(); return; }
            _showingMonth = _showingMonth.AddYears(1);
            if (_mode == PickerMode.Month) RefreshMonthGrid(); else RefreshCalendar();
            UpdateTitle();
        }

        private void PrevBtn_Click(object? sender, RoutedEventArgs e)
        {
            // The month arrows are hidden outside day view by ShowMode; this guard also ignores
            // any click that still reaches them.
            if (_mode != PickerMode.Day) return;
            _showingMonth = _showingMonth.AddMonths(-1);
            RefreshCalendar();
            UpdateTitle();
        }

        private void NextBtn_Click(object? sender, RoutedEventArgs e)
        {
            if (_mode != PickerMode.Day) return;
            _showingMonth = _showingMonth.AddMonths(1);
            RefreshCalendar();
            UpdateTitle();
        }

        private void ShowMode(PickerMode mode)
        {
            _mode = mode;
            var isDay = mode == PickerMode.Day;

            if (_titleDay != null) _titleDay.IsVisible = isDay;
            if (_titleInfo != null) _titleInfo.IsVisible = !isDay;

            if (_dayBody != null) _dayBody.IsVisible = isDay;
            if (_monthHost != null) _monthHost.IsVisible = mode == PickerMode.Month;
            if (_yearHost != null) _yearHost.IsVisible = mode == PickerMode.Year;

            if (_prevBtn != null) _prevBtn.IsVisible = isDay;
            if (_nextBtn != null) _nextBtn.IsVisible = isDay;

            if (mode == PickerMode.Day)
            {
                RefreshCalendar();
            }
            else if (mode == PickerMode.Month)
            {
                RefreshMonthGrid();
            }
            else if (mode == PickerMode.Year)
            {
                // Integer division floors to a multiple of 12: 2024 / 12 = 168, and 168 * 12 =
                // 2016, so the page shows 2016 to 2027.
                _yearPageStart = (_showingMonth.Year / 12) * 12;
                RefreshYearGrid();
            }

            UpdateTitle();
        }

        private void UpdateTitle()
        {
            // The year and month titles always follow _showingMonth. _titleInfo shows the year in
            // month view, the page range in year view, and is cleared in day view.
            if (_yearTitle != null) _yearTitle.Text = _showingMonth.ToString("yyyy年", CultureInfo.InvariantCulture);
            if (_monthTitle != null) _monthTitle.Text = _showingMonth.ToString("M月", CultureInfo.InvariantCulture);

            if (_titleInfo != null)
            {
                if (_mode == PickerMode.Month)
                    _titleInfo.Text = _showingMonth.ToString("yyyy年", CultureInfo.InvariantCulture);
                else if (_mode == PickerMode.Year)
                    _titleInfo.Text = string.Format(CultureInfo.InvariantCulture, "{0}-{1}", _yearPageStart, _yearPageStart + 11);
                else
                    _titleInfo.Text = string.Empty;
            }
        }

        private void RefreshCalendar()
        {
            if (_daysHost == null) return;
            _daysHost.Children.Clear();

            var year = _showingMonth.Year;
            var month = _showingMonth.Month;
            var firstDay = new DateTime(year, month, 1);
            var daysInMonth = DateTime.DaysInMonth(year, month);
            // Example: 1 March 2024 is a Friday (5), which maps to offset 4 below, so Monday to
            // Thursday are padded with 26 to 29 February.
            var weekOffset = (int)firstDay.DayOfWeek; // 0=Sun..6=Sat
            weekOffset = weekOffset == 0 ? 6 : weekOffset - 1; // Mon=0..Sun=6

            // 上月补白
            for (int i = weekOffset; i > 0; i--)
            {
                // Counting i down makes the earliest padding day come first, for example i=4 gives
                // 26 February.
                _daysHost.Children.Add(CreateAdjacentDayCell(firstDay.AddDays(-i)));
            }

            // 本月日期
            for (int d = 1; d <= daysInMonth; d++)
            {
                _daysHost.Children.Add(CreateDayCell(new DateTime(year, month, d)));
            }

            // 下月补白
            var remaining = 42 - weekOffset - daysInMonth;
            for (int d = 1; d <= remaining; d++)
            {
                // With d=1 this is the day after the month's last day, for example firstDay + 31
                // gives 1 April.
                _daysHost.Children.Add(CreateAdjacentDayCell(firstDay.AddDays(daysInMonth + d - 1)));
            }

            // 固定周数高度
            _daysHost.Height = 132;
        }

        private void RefreshMonthGrid()
        {
            if (_monthHost == null) return;
            _monthHost.Children.Clear();

            // Indexed by m − 1, so the first label is month 1.
            string[] monthNames = { "一月", "二月", "三月", "四月", "五月", "六月", "七月", "八月", "九月", "十月", "十一月", "十二月" };

            for (int m = 1; m <= 12; m++)
            {
                var btn = new Button
                {
                    Content = monthNames[m - 1],
                    Margin = new Thickness(1),
                    HorizontalAlignment = global::Avalonia.Layout.HorizontalAlignment.Stretch,
                    VerticalAlignment = global::Avalonia.Layout.VerticalAlignment.Stretch,
                    HorizontalContentAlignment = global::Avalonia.Layout.HorizontalAlignment.Center,
                    VerticalContentAlignment = global::Avalonia.Layout.VerticalAlignment.Center,
                };
                btn.Classes.Add("PrivotecDatePickerBtn");
                btn.Classes.Add("PrivotecDatePickerDay");
                btn.Classes.Add("PrivotecDatePickerMonth");

                // Highlights the displayed month, not the selected date's month; they differ after
                // navigation.
                if (m == _showingMonth.Month)
                    btn.Classes.Add("Selected");

                // Tag carries the month number that MonthBtn_Click reads back. Old buttons are
                // dropped by Clear on every rebuild.
                btn.Tag = m;
                btn.Click += MonthBtn_Click;
                _monthHost.Children.Add(btn);
            }
        }

        private void RefreshYearGrid()
        {
            if (_yearHost == null) return;
            _yearHost.Children.Clear();

            // Twelve consecutive years from the page start, matching the range shown by
            // UpdateTitle.
            for (int y = _yearPageStart; y < _yearPageStart + 12; y++)
            {
                var btn = new Button
                {
                    Content = y.ToString(CultureInfo.InvariantCulture),
                    Margin = new Thickness(1),
                    HorizontalAlignment = global::Avalonia.Layout.HorizontalAlignment.Stretch,
                    VerticalAlignment = global::Avalonia.Layout.VerticalAlignment.Stretch,
                    HorizontalContentAlignment = global::Avalonia.Layout.HorizontalAlignment.Center,
                    VerticalContentAlignment = global::Avalonia.Layout.VerticalAlignment.Center,
                };
                btn.Classes.Add("PrivotecDatePickerBtn");
                btn.Classes.Add("PrivotecDatePickerDay");
                btn.Classes.Add("PrivotecDatePickerYear");

                if (y == _showingMonth.Year)
                    btn.Classes.Add("Selected");

                btn.Tag = y;
                btn.Click += YearBtn_Click;
                _yearHost.Children.Add(btn);
            }
        }

        private void MonthBtn_Click(object? sender, RoutedEventArgs e)
        {
            if (sender is Button btn && btn.Tag is int m)
            {
                // Keeps the displayed year and returns to day view for the chosen month.
                _showingMonth = new DateTime(_showingMonth.Year, m, 1);
                ShowMode(PickerMode.Day);
            }
        }

        private void YearBtn_Click(object? sender, RoutedEventArgs e)
        {
            if (sender is Button btn && btn.Tag is int y)
            {
                // Keeps the displayed month, so picking 2016 while on March 2024 shows March 2016.
                _showingMonth = new DateTime(y, _showingMonth.Month, 1);
                ShowMode(PickerMode.Day);
            }
        }

        /// <summary>
        /// Adjacent-month cells are clickable like normal cells, subject to the same range check.
        /// Picking one selects that date and moves the view to its month.
        /// </summary>
        private Button CreateAdjacentDayCell(DateTime date)
        {
            var btn = new Button
            {
                Content = date.Day.ToString(CultureInfo.InvariantCulture),
                Width = 24,
                Height = 22,
                Padding = new Thickness(0),
                HorizontalContentAlignment = global::Avalonia.Layout.HorizontalAlignment.Center,
                VerticalContentAlignment = global::Avalonia.Layout.VerticalAlignment.Center,
                IsEnabled = IsDateSelectable(date),
            };
            btn.Classes.Add("PrivotecDatePickerBtn");
            btn.Classes.Add("PrivotecDatePickerDay");
            btn.Classes.Add("Adjacent");

            MarkCurrent(btn, date);
            btn.Tag = date;
            btn.Click += DayBtn_Click;
            return btn;
        }

        private Button CreateDayCell(DateTime date)
        {
            var isSelectable = IsDateSelectable(date);

            var btn = new Button
            {
                Content = date.Day.ToString(CultureInfo.InvariantCulture),
                Width = 24,
                Height = 22,
                Padding = new Thickness(0),
                HorizontalContentAlignment = global::Avalonia.Layout.HorizontalAlignment.Center,
                VerticalContentAlignment = global::Avalonia.Layout.VerticalAlignment.Center,
                IsEnabled = isSelectable,
            };
            btn.Classes.Add("PrivotecDatePickerBtn");
            btn.Classes.Add("PrivotecDatePickerDay");

            MarkCurrent(btn, date);
            btn.Tag = date;
            btn.Click += DayBtn_Click;
            return btn;
        }

        /// <summary>
        /// Both bounds are inclusive and optional, and a null bound leaves that side open.
        /// </summary>
        private bool IsDateSelectable(DateTime date)
        {
            if (DisplayDateStart.HasValue && date < DisplayDateStart.Value) return false;
            if (DisplayDateEnd.HasValue && date > DisplayDateEnd.Value) return false;
            return true;
        }

        /// <summary>
        /// Selected takes precedence over Today, so a day that is both gets only Selected.
        /// </summary>
        private void MarkCurrent(Button btn, DateTime date)
        {
            if (SelectedDate.HasValue && date.Date == SelectedDate.Value.Date)
                btn.Classes.Add("Selected");
            else if (date.Date == DateTime.Today)
                btn.Classes.Add("Today");
        }

        private void DayBtn_Click(object? sender, RoutedEventArgs e)
        {
            if (sender is Button btn && btn.Tag is DateTime dt)
            {
                // Setting the property makes OnPropertyChanged update the button text and rebuild
                // the still-open grid. That rebuild runs before _showingMonth moves, so it uses
                // the currently displayed month.
                SelectedDate = dt;
                ShowCurrentDateOrToday();
                // Raised after SelectedDate is set, so handlers see the new value. It fires on
                // every click, even when the same date is picked again.
                SelectedDateChanged?.Invoke(this, dt);
                // Closing here means the next open goes through Button_Click, which rebuilds the
                // view from the new selection.
                if (_popup != null) _popup.IsOpen = false;
            }
        }

        private void ShowCurrentDateOrToday()
        {
            // Prepares the month that the next ShowMode or RefreshCalendar will build.
            _showingMonth = new DateTime(EffectiveDate.Year, EffectiveDate.Month, 1);
        }

        private string FormatDate(DateTime? date)
        {
            if (!date.HasValue) return string.Empty;
            // DateTimeFormat must be a valid pattern; DateTime.ToString throws FormatException
            // otherwise.
            return date.Value.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
        }
    }
}
