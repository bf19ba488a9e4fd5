/*
 * Displays a security watch list that is fetched one window at a time. The control keeps a scroll
 * position, a viewport size and a scroll maximum, all counted in rows. Every wheel step, scrollbar
 * step, header sort click, resume click and height change executes RequestSecurityList with a
 * RequestListEventArgs built from the current first row, row count, sort order and sort field. The
 * host answers by setting DataList, whose rows are then numbered from the current scroll position.
 * Public properties route through Bind* properties that notify the control's own XAML, since the
 * control is its own DataContext; selection changes and double-clicks go to host-supplied
 * commands.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Input;
using System.Windows.Input;
using DrabeTia.Glue;
using System.Collections.ObjectModel;
using Avalonia.Controls.Presenters;
using ReactiveUI;
using Privotec.Core;
using Privotec.Core.Extension;

namespace DrabeTia.UI.Avalonia.Controls
{
    public partial class SecurityDataGrid : PrivotecControl
    {
        /// <summary>
        /// Registered under the name "ListBoxBounds" and exposed through ListBoxBounds; the static
        /// constructor sends each change to ListBoxSizeChanged, which turns the height into a row
        /// count.
        /// </summary>
        public static readonly StyledProperty<Rect> ListBoxSizeChangedProperty = AvaloniaProperty.Register<SecurityDataGrid, Rect>("ListBoxBounds");
        /// <summary>
        /// The selected row; each change is forwarded to the SelectedItemChanged command by
        /// SelectedItemChange.
        /// </summary>
        public static readonly StyledProperty<WatchListData> SelectedItemProperty =
            AvaloniaProperty.Register<SecurityDataGrid, WatchListData>("SelectedItem");

        /// <summary>
        /// Host command that receives every RequestListEventArgs; each caller uses ?. or a null
        /// check, so with no command set nothing is requested.
        /// </summary>
        private ICommand _requestSecurityList;

        /// <summary>
        /// Scroll state in rows: the first visible row, the largest allowed first row (total rows
        /// minus viewport, never below zero) and the number of visible rows. Maximum and viewport
        /// are rounded to whole numbers by their setters; the first row is not.
        /// </summary>
        private double _bindScrollValue;
        private double _bindScrollMaximum;
        private double _bindScrollViewportSize;

        /// <summary>
        /// The current sort starts as rise_percentage descending; SortOrder.None means unsorted
        /// after a resume.
        /// </summary>
        private QuoteField sortQuoteField = QuoteFields.rise_percentage;
        private SortOrder sortOrder = SortOrder.Descending;
        /// <summary>
        /// Enables the resume label and the clearing of header arrows; _resumeText holds that
        /// label.
        /// </summary>
        private bool _isCanResume = false;
        private string _resumeText = "";
        private ObservableCollection<WatchListData> _bindDataList;
        private ObservableCollection<DataField> _bindDisplayQuoteFields;
        private ICommand _selectedItemChanged;
        private ICommand _itemDoubleClick;

        static SecurityDataGrid()
        {
            // Class handlers are shared by all instances, so the grid arrives as the lambda's
            // first argument and the instance method is called on it.
            SelectedItemProperty.Changed.AddClassHandler<SecurityDataGrid>((grid, args) => grid.SelectedItemChange(args));
            ListBoxSizeChangedProperty.Changed.AddClassHandler<SecurityDataGrid>((grid, args) => grid.ListBoxSizeChanged(args));
        }

        public SecurityDataGrid()
        {
            InitializeComponent();
            // The private event handlers are wrapped as ReactiveCommands so they can be bound as
            // commands.
            ScrollReactiveCommand = ReactiveCommand.Create<ScrollEventArgs>(
                    args => ScrollEvent(args)
                );
            ListBoxItemDoubleClickCommand = ReactiveCommand.Create<RoutedEventArgs>(
                    args => ListBoxItemDoubleClickEvent(args)
                );
            ListBoxHeaderPointerPressedCommand = ReactiveCommand.Create<PointerPressedEventArgs>(
                    args => ListBoxHeaderPointerPressedEvent(args)
                );
            ResumeSecurityListCommand = ReactiveCommand.Create<PointerPressedEventArgs>(
                    args => ResumeSecurityListEvent(args)
                );
            // handledEventsToo is true so wheel events still arrive after an inner element has
            // marked them handled; the control then does its own paging.
            this.AddHandler(InputElement.PointerWheelChangedEvent, PointerWheelChangedEvent, RoutingStrategies.Bubble, true);
            // The XAML binds to this control's own Bind* properties, which is why they raise
            // change notifications by name.
            DataContext = this;
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        public ReactiveCommand<PointerPressedEventArgs, System.Reactive.Unit> ResumeSecurityListCommand { get; private set; }

        /// <summary>
        /// Returns to the unsorted list and acts only while a sort is active. The header arrows and
        /// the resume label are cleared only when resume is enabled. The sort field is kept and
        /// sent with SortOrder.None. The scroll is reset through ScrollValue, which reaches
        /// BindScrollValue, before the request, so the first page is fetched.
        /// </summary>
        private void ResumeSecurityListEvent(PointerPressedEventArgs args)
        {
            if (sortOrder != SortOrder.None)
            {
                if (_isCanResume)
                {
                    ResumeText = "";
                    foreach (DataField quoteField in _bindDisplayQuoteFields)
                    {
                        quoteField.SortOrderStr = "";
                    }
                }
                sortOrder = SortOrder.None;
                ScrollValue = 0;

                RequestSecurityList?.Execute(new RequestListEventArgs(_bindScrollValue, _bindScrollViewportSize) { SortOrder = sortOrder, SortQuoteField = sortQuoteField });
            }
        }

        /// <summary>
        /// Reads the field; writes go through SetValue so the direct property's setter lambda below
        /// runs.
        /// </summary>
        public bool IsCanResume
        {
            get => _isCanResume;
            set => SetValue(IsCanResumeProperty, value);
        }

        /// <summary>
        /// Setting true drops any active sort to None and clears the header arrows without sending
        /// a request; setting false only stores the flag.
        /// </summary>
        public static readonly DirectProperty<SecurityDataGrid, bool> IsCanResumeProperty =
                AvaloniaProperty.RegisterDirect<SecurityDataGrid, bool>("IsCanResume"
                , grid => grid.IsCanResume
                , (grid, value) =>
                {
                    grid._isCanResume = value;
                    if (value)
                    {
                        grid.sortOrder = SortOrder.None;
                        if (grid._bindDisplayQuoteFields != null)
                        {
                            foreach (DataField quoteField in grid._bindDisplayQuoteFields)
                            {
                                quoteField.SortOrderStr = "";
                            }
                        }
                    }
                });

        /// <summary>
        /// A label bound in XAML. It gets a non-empty text when a sort is chosen with resume
        /// enabled, and a resume empties it.
        /// </summary>
        public string ResumeText
        {
            get => _resumeText;
            set
            {
                _resumeText = value;
                RaisePropertyChanged("ResumeText");
            }
        }

        public ReactiveCommand<PointerPressedEventArgs, System.Reactive.Unit> ListBoxHeaderPointerPressedCommand { get; private set; }

        /// <summary>
        /// Sorts on a header click: the clicked TextBlock's DataContext must be a DataField with a
        /// usable Field. Clicking the current sort field flips the order (Descending to Ascending;
        /// Ascending or None to Descending), while another field becomes the sort field,
        /// descending. The scroll is reset to row 0 and the first page is requested. Then each
        /// header's arrow is set: ↓ or ↑ on the sort field, empty on all others.
        /// </summary>
        private void ListBoxHeaderPointerPressedEvent(PointerPressedEventArgs args)
        {
            if (args.Source is TextBlock textBlock)
            {
                // Get DataContext (DataField)
                if (textBlock.DataContext is DataField dataField)
                {
                    if (!dataField.Field.IsNull() && !dataField.Field.IsBad())
                    {
                        if (dataField.Field.Equals(sortQuoteField))
                        {
                            // reversed
                            if (sortOrder == SortOrder.Descending) sortOrder = SortOrder.Ascending;
                            else sortOrder = SortOrder.Descending;
                        }
                        else
                        {
                            // The Field is cast to QuoteField here; Equals above compares it with
                            // the stored sort field.
                            sortQuoteField = (QuoteField)dataField.Field;
                            sortOrder = SortOrder.Descending;
                        }

                        if (_isCanResume) ResumeText = "恢复";

                        BindScrollValue = 0;
                        RequestSecurityList?.Execute(new RequestListEventArgs(_bindScrollValue, _bindScrollViewportSize) { SortOrder = sortOrder, SortQuoteField = sortQuoteField });

                        // Iterates _bindDisplayQuoteFields, so DisplayQuoteFields must have been
                        // set before a header can be clicked.
                        foreach (DataField quoteField in _bindDisplayQuoteFields)
                        {
                            if (quoteField.Field.Equals(sortQuoteField))
                            {
                                quoteField.SortOrderStr = sortOrder == SortOrder.Descending ? "↓" : "↑";
                            }
                            else
                            {
                                quoteField.SortOrderStr = "";
                            }
                        }
                    }
                }
            }
        }

        private void PointerWheelChangedEvent(object sender, PointerWheelEventArgs args)
        {
            // No scrolling when the list fits (maximum 0), when already at the last start row and
            // the wheel goes down (Delta.Y <= 0), or when at row 0 and the wheel goes up (Delta.Y
            // >= 0).
            if (_bindScrollMaximum == 0d || (_bindScrollValue >= _bindScrollMaximum && args.Delta.Y <= 0d) || (_bindScrollValue <= 0d && args.Delta.Y >= 0d)) return;
            // One wheel notch moves a full viewport, clamped to [0, maximum]. Example with
            // viewport 10, value 5 and maximum 100: Delta.Y -1 gives 10, min(10,95)=10, so the
            // value becomes 15. Delta.Y +1 gives -10, max(-10,-5)=-5, so the value becomes 0.
            // Convert.ToInt32 rounds to nearest even, so a delta of magnitude 0.5 or less moves
            // nothing but still requests.
            double d = System.Math.Max(System.Math.Min(System.Convert.ToInt32(-args.Delta.Y) * _bindScrollViewportSize, _bindScrollMaximum - _bindScrollValue), -_bindScrollValue);
            BindScrollValue += d;
            RequestSecurityList?.Execute(new RequestListEventArgs(_bindScrollValue, _bindScrollViewportSize) { SortOrder = sortOrder, SortQuoteField = sortQuoteField });
        }

        public ReactiveCommand<ScrollEventArgs, System.Reactive.Unit> ScrollReactiveCommand { get; private set; }

        /// <summary>
        ///  请求证券列表命令
        /// </summary>
        public ICommand RequestSecurityList
        {
            get => _requestSecurityList;
            set => SetAndRaise(RequestSecurityListProperty, ref _requestSecurityList, value);
        }

        /// <summary>
        /// A direct property so a host can bind its command; the setter raises the change.
        /// </summary>
        public static readonly DirectProperty<SecurityDataGrid, ICommand> RequestSecurityListProperty =
            AvaloniaProperty.RegisterDirect<SecurityDataGrid, ICommand>("RequestSecurityList",
                control => control.RequestSecurityList,
                (control, command) => control.RequestSecurityList = command);

        /// <summary>
        /// Scrollbar events are ignored while the control is hidden. Line and page steps request
        /// the page at the current position at once. Dragging the thumb requests nothing, and the
        /// page is fetched once at EndScroll.
        /// </summary>
        private void ScrollEvent(ScrollEventArgs args)
        {
            if (!IsVisible) return;
            switch (args.ScrollEventType)
            {
                case ScrollEventType.SmallIncrement:
                case ScrollEventType.SmallDecrement:
                case ScrollEventType.LargeIncrement:
                case ScrollEventType.LargeDecrement:
                    {
                        RequestSecurityList?.Execute(new RequestListEventArgs(_bindScrollValue, _bindScrollViewportSize) { SortOrder = sortOrder, SortQuoteField = sortQuoteField });
                    }
                    break;

                case ScrollEventType.ThumbTrack:
                    {
                    }
                    break;

                case ScrollEventType.EndScroll:
                    {
                        RequestSecurityList?.Execute(new RequestListEventArgs(_bindScrollValue, _bindScrollViewportSize) { SortOrder = sortOrder, SortQuoteField = sortQuoteField });
                    }
                    break;
            }
        }

        // Bound value
        // Avalonia 绑定Mode为TwoWay或OneWayToSource的动态属性，须使用SetValue修改动态属性的值
        public double ScrollValue
        {
            get => _bindScrollValue;
            set => SetValue(ScrollValueProperty, value);
        }

        public static readonly DirectProperty<SecurityDataGrid, double> ScrollValueProperty =
            AvaloniaProperty.RegisterDirect<SecurityDataGrid, double>("ScrollValue",
                grid => grid.ScrollValue,
                (grid, value) =>
                {
                    // NaN from a binding is ignored; other values go to BindScrollValue as they
                    // are, so the first row is not clamped or rounded here.
                    if (!double.IsNaN(value))
                    {
                        grid.BindScrollValue = value;
                    }
                });

        public double BindScrollValue
        {
            get => _bindScrollValue;
            set
            {
                _bindScrollValue = value;
                RaisePropertyChanged("BindScrollValue");
            }
        }

        /// <summary>
        /// The public maximum is the total row count, while the stored maximum is total minus
        /// viewport and the getter adds the viewport back. Example: total 200 with viewport 20 is
        /// stored as 180 and read back as 200.
        /// </summary>
        public double ScrollMaximum
        {
            get => _bindScrollMaximum + _bindScrollViewportSize;
            set => SetValue(ScrollMaximumProperty, value);
        }

        public static readonly DirectProperty<SecurityDataGrid, double> ScrollMaximumProperty =
            AvaloniaProperty.RegisterDirect<SecurityDataGrid, double>("ScrollMaximum",
                grid => grid.ScrollMaximum,
                (grid, value) =>
                {
                    if (!double.IsNaN(value))
                    {
                        // Uses the current viewport; a later viewport change keeps the total by
                        // adjusting the stored maximum in BindScrollViewportSize.
                        grid.BindScrollMaximum = value - grid.BindScrollViewportSize;
                    }
                });

        public double BindScrollMaximum
        {
            get => _bindScrollMaximum;
            set
            {
                // Negative results clamp to 0 and the value is rounded to whole rows; e.g. total
                // 15 with viewport 20 gives -5, which is stored as 0.
                _bindScrollMaximum = System.Convert.ToInt32(System.Math.Max(value, 0));
                RaisePropertyChanged("BindScrollMaximum");
            }
        }

        public double ScrollViewportSize
        {
            get => _bindScrollViewportSize;
            set => SetValue(ScrollViewportSizeProperty, value);
        }

        public static readonly DirectProperty<SecurityDataGrid, double> ScrollViewportSizeProperty =
            AvaloniaProperty.RegisterDirect<SecurityDataGrid, double>("ScrollViewportSize",
                grid => grid.ScrollViewportSize,
                (grid, value) =>
                {
                    if (!double.IsNaN(value))
                    {
                        grid.BindScrollViewportSize = value;
                    }
                });

        public double BindScrollViewportSize
        {
            get => _bindScrollViewportSize;
            set
            {
                // Negative sizes are ignored. The maximum is recalculated from the old viewport
                // before it is replaced, so the total row count stays the same: maximum 180 and
                // viewport 20 with a new size of 25 give maximum 175 and viewport 25.
                if (value >= 0)
                {
                    BindScrollMaximum = System.Math.Max(_bindScrollMaximum + System.Convert.ToInt32(_bindScrollViewportSize) - System.Convert.ToInt32(value), 0);
                    _bindScrollViewportSize = System.Convert.ToInt32(value);
                    RaisePropertyChanged("BindScrollViewportSize");
                }
            }
        }

        public ObservableCollection<WatchListData> DataList
        {
            get => _bindDataList;
            set => SetValue(DataListProperty, value);
        }

        public static readonly DirectProperty<SecurityDataGrid, ObservableCollection<WatchListData>> DataListProperty =
            AvaloniaProperty.RegisterDirect<SecurityDataGrid, ObservableCollection<WatchListData>>("DataList",
                grid => grid.DataList,
                (grid, datas) =>
                {
                    // A null list from a binding is ignored, which leaves the previous page in
                    // place.
                    if (datas != null)
                    {
                        grid.BindDataList = datas;
                    }
                });

        public ObservableCollection<WatchListData> BindDataList
        {
            get => _bindDataList;
            set
            {
                // Rows are numbered from 1 upward starting at the current first row: scroll value
                // 40 with three rows gives Index 41, 42 and 43. The numbering uses the scroll
                // position at the moment the page arrives. Indexes are rewritten even when the
                // same collection is set again, though then no change is raised.
                int index = System.Convert.ToInt32(_bindScrollValue);
                for (int i = 0; i < value.Count; i++)
                {
                    value[i].Index = index + i + 1;
                }
                this.RaiseAndSetIfChanged(ref _bindDataList, value);
            }
        }

        public ObservableCollection<DataField> DisplayQuoteFields
        {
            get => _bindDisplayQuoteFields;
            set => SetValue(DisplayQuoteFieldsProperty, value);
        }

        public static readonly DirectProperty<SecurityDataGrid, ObservableCollection<DataField>> DisplayQuoteFieldsProperty =
            AvaloniaProperty.RegisterDirect<SecurityDataGrid, ObservableCollection<DataField>>("DisplayQuoteFields",
                grid => grid.DisplayQuoteFields,
                (grid, fields) =>
                {
                    if (fields != null)
                    {
                        // When resume is disabled, the first header matching the current sort
                        // field gets its arrow; any order other than Ascending, including None,
                        // shows ↓. Other headers keep their existing SortOrderStr.
                        if (!grid._isCanResume)
                        {
                            foreach (DataField quoteField in fields)
                            {
                                if (quoteField.Field.Equals(grid.sortQuoteField))
                                {
                                    quoteField.SortOrderStr = grid.sortOrder == SortOrder.Ascending ? "↑" : "↓";
                                    break;
                                }
                            }
                        }
                        grid.BindDisplayQuoteFields = fields;
                    }
                });

        public ObservableCollection<DataField> BindDisplayQuoteFields
        {
            get => _bindDisplayQuoteFields;
            set => this.RaiseAndSetIfChanged(ref _bindDisplayQuoteFields, value);
        }

        public Rect ListBoxBounds
        {
            get => GetValue(ListBoxSizeChangedProperty); set => SetValue(ListBoxSizeChangedProperty, value);
        }

        /// <summary>
        /// Recomputes the visible row count whenever the height changes: (height - 56) / 28, so 616
        /// gives 20 rows. A height under 56 gives a negative size, which BindScrollViewportSize
        /// ignores. The page for the new size is then requested with the unchanged first row. The
        /// grid is read from args.Sender.
        /// </summary>
        private void ListBoxSizeChanged(AvaloniaPropertyChangedEventArgs args)
        {
            if (args.NewValue is Rect newValue && args.OldValue is Rect oldValue)
            {
                if (oldValue.Height != newValue.Height)
                {
                    (args.Sender as SecurityDataGrid).BindScrollViewportSize = (newValue.Height - 56) / 28;
                    ICommand command = (args.Sender as SecurityDataGrid).RequestSecurityList;
                    if (command == null) return;
                    command.Execute(new RequestListEventArgs((args.Sender as SecurityDataGrid).BindScrollValue, (args.Sender as SecurityDataGrid).BindScrollViewportSize) { SortOrder = (args.Sender as SecurityDataGrid).sortOrder, SortQuoteField = (args.Sender as SecurityDataGrid).sortQuoteField });
                }
            }
        }

        public WatchListData SelectedItem
        {
            get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value);
        }

        private void SelectedItemChange(AvaloniaPropertyChangedEventArgs args)
        {
            // Skips the notification when the old and new items are the same reference.
            if (args.OldValue == args.NewValue) return;
            if (args.Sender is SecurityDataGrid element)
            {
                // The command receives the whole AvaloniaPropertyChangedEventArgs, not the item.
                SelectedItemChanged?.Execute(args);
            }
        }

        public ICommand SelectedItemChanged
        {
            get => _selectedItemChanged;
            set => SetAndRaise(SelectedItemChangedProperty, ref _selectedItemChanged, value);
        }

        public static readonly DirectProperty<SecurityDataGrid, ICommand> SelectedItemChangedProperty =
            AvaloniaProperty.RegisterDirect<SecurityDataGrid, ICommand>("SelectedItemChanged",
                control => control.SelectedItemChanged,
                (control, command) => control.SelectedItemChanged = command);

        /// <summary>
        /// 双击事件
        /// </summary>
        public ICommand ItemDoubleClick
        {
            get => _itemDoubleClick;
            set => SetAndRaise(ItemDoubleClickProperty, ref _itemDoubleClick, value);
        }

        public static readonly DirectProperty<SecurityDataGrid, ICommand> ItemDoubleClickProperty =
            AvaloniaProperty.RegisterDirect<SecurityDataGrid, ICommand>("ItemDoubleClick",
                control => control.ItemDoubleClick,
                (control, command) => control.ItemDoubleClick = command);

        public ReactiveCommand<RoutedEventArgs, System.Reactive.Unit> ListBoxItemDoubleClickCommand { get; private set; }

        /// <summary>
        /// Finds the row behind a double-click. A StackPanel source must sit directly in a
        /// ListBoxItem, while a TextBlock source walks up its parents to the nearest ListBoxItem
        /// and stops silently if there is none. Only items whose Content is a WatchListData reach
        /// ItemDoubleClick, which receives that item.
        /// </summary>
        private void ListBoxItemDoubleClickEvent(RoutedEventArgs args)
        {
            if (args.Source is StackPanel grid)
            {
                if (grid.Parent is ListBoxItem listBoxItem)
                {
                    if (listBoxItem.Content is WatchListData watchListData) ItemDoubleClick?.Execute(watchListData);
                }
            }
            else if (args.Source is TextBlock text)
            {
                var parent = text.Parent;
                while (parent != null)
                {
                    if (parent is ListBoxItem) { break; }
                    parent = parent.Parent;
                }
                if (parent == null) return;
                if ((parent as ListBoxItem).Content is WatchListData watchListData) ItemDoubleClick?.Execute(watchListData);
            }
        }
    }
}
