/*
 * Code-behind for a borderless pop-up that shows interval statistics and lets the user move the
 * interval's start and end dates. The constructor finds the named controls and subscribes to both
 * date pickers. The host must call SetDisplayData to fill the labels, the list, the picker bounds
 * and the stored outer limits. After that, each date pick tightens both pickers' ranges from the
 * stored limits and raises IntervalUpdated. The close button raises InnerHiden before closing, and
 * pressing anywhere else on the window drags it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Rendering;
using Avalonia.Threading;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.ViewBase;

namespace DrabeTia.Widgets
{
    public partial class IntervalStatisticsPopWindow : WindowImplBase
    {
        public event EventHandler InnerHiden;
        /// <summary>
        /// Raised after every start or end date pick, carrying the current pair of dates, with the
        /// end never earlier than the start.
        /// </summary>
        public event EventHandler<IntervalUpdatedArgs> IntervalUpdated;

        public IEnumerable Items
        {
            get => GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }
        
        /// <summary>
        /// A styled property, so the main_list in the XAML can bind its ItemsSource to Items
        /// through $parent and refresh whenever SetDisplayData replaces it.
        /// </summary>
        public static readonly StyledProperty<IEnumerable> ItemsProperty = AvaloniaProperty.Register<IntervalStatisticsPopWindow, IEnumerable>(
            nameof(Items));

        private Label _title;
        private Label _intervalCount;
        private PrivotecDatePicker _startTimePicker;
        private PrivotecDatePicker _endTimePicker;
        private PrivotecItemsControl _mainList;
        /// <summary>
        /// Outer limits from the last SetDisplayData call, kept here because SynchronizeRange
        /// overwrites the pickers' own display bounds.
        /// </summary>
        private DateTime _minTime;
        private DateTime _maxTime;
        
        public IntervalStatisticsPopWindow()
        {
            InitializeComponent();
            _title = this.FindControl<Label>(nameof(title));
            _intervalCount = this.FindControl<Label>(nameof(intervalCount));
            _startTimePicker = this.FindControl<PrivotecDatePicker>(nameof(startTimePicker));
            _endTimePicker = this.FindControl<PrivotecDatePicker>(nameof(endTimePicker));
            _mainList = this.FindControl<PrivotecItemsControl>(nameof(main_list));


            // FindControl returns null when no control has that name, so handlers are only
            // attached to pickers that exist.
            if (_startTimePicker != null)
                _startTimePicker.SelectedDateChanged += OnStartDatePicked;
            if (_endTimePicker != null)
                _endTimePicker.SelectedDateChanged += OnEndDatePicked;
        }
        
        /// <summary>
        /// A null argument leaves the window unchanged. The start picker is bounded to MinTime
        /// through EndTime, and the end picker to StartTime through MaxTime, so the two selections
        /// cannot cross.
        /// </summary>
        public void SetDisplayData(IntervalStatisticsData data)
        {
            if (data != null)
            {
                _title.Content = data.Title;
                _intervalCount.Content = data.IntervalCount.ToString();
                Items = data.IntervalData;
                _minTime = data.MinTime;
                _maxTime = data.MaxTime;
                
                if (_startTimePicker != null)
                {
                    _startTimePicker.DateTimeFormat = data.DateTimeFormat;
                    _startTimePicker.SelectedDate = data.StartTime;
                    _startTimePicker.DisplayDateStart = data.MinTime;
                    _startTimePicker.DisplayDateEnd = data.EndTime;
                    _startTimePicker.IsEnabled = data.CanUpdateInterval;
                }

                if (_endTimePicker != null)
                {
                    _endTimePicker.DateTimeFormat = data.DateTimeFormat;
                    _endTimePicker.SelectedDate = data.EndTime;
                    _endTimePicker.DisplayDateStart = data.StartTime;
                    _endTimePicker.DisplayDateEnd = data.MaxTime;
                    _endTimePicker.IsEnabled = data.CanUpdateInterval;
                }
                
                // 118 is reserved for the header and date area, and each row of the two-column
                // list is 20 high, matching the item template's height. For example, 5 items give
                // 3 rows, so the MaxHeight is 118 + 60 = 178.
                int head = 118;
                int line = data.IntervalData.Count % 2 == 0 ? data.IntervalData.Count / 2 * 20 : (data.IntervalData.Count / 2 + 1) * 20;

                MaxHeight = head + line;
            }
        }

        /// <summary>
        /// The window is shown first and then positioned, using a pixel point.
        /// </summary>
        public void Show(Window parent, PixelPoint position)
        {
            Show(parent);
            Position = position;
        }

        private void OnStartDatePicked(object sender, DateTime? d)
        {
            SynchronizeRange();
            RaiseIntervalUpdated();
        }

        private void OnEndDatePicked(object sender, DateTime? d)
        {
            SynchronizeRange();
            RaiseIntervalUpdated();
        }

        /// <summary>
        /// Each picker's selection becomes the other picker's inner bound, while the outer bounds
        /// come from the stored limits.
        /// </summary>
        private void SynchronizeRange()
        {
            if (_startTimePicker == null || _endTimePicker == null)
                return;
            
            _startTimePicker.DisplayDateStart = _minTime;
            _startTimePicker.DisplayDateEnd = _endTimePicker.SelectedDate;

            _endTimePicker.DisplayDateStart = _startTimePicker.SelectedDate;
            _endTimePicker.DisplayDateEnd = _maxTime;
        }

        private void RaiseIntervalUpdated()
        {
            if (_startTimePicker == null || _endTimePicker == null)
                return;
            
            // A missing selection becomes DateTime.MinValue.
            DateTime st = _startTimePicker.SelectedDate.GetValueOrDefault();
            DateTime en = _endTimePicker.SelectedDate.GetValueOrDefault();
            
            // An end earlier than the start is raised to the start. For example, a start on the
            // 10th and an end on the 5th both report the 10th.
            if (st > en)
            {
                en = st;
            }
            
            IntervalUpdated?.Invoke(this, new IntervalUpdatedArgs
            {
                Start = st,
                End = en
            });
        }
        
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // The host is notified with null event args before the window closes.
            InnerHiden?.Invoke(this, null);
            Close();
        }
        
        /// <summary>
        /// The window has no system decorations, so a pointer press on it is what starts a move
        /// drag.
        /// </summary>
        protected override void OnPointerPressed(PointerPressedEventArgs e)
        {
            base.OnPointerPressed(e);
            BeginMoveDrag(e);
        }
    }
}
