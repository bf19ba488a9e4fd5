/*
 * Shows a live list of alert rows whose data, commands and filter all come from the DataContext
 * through bindings set up in the constructor. When a new item list is bound, the panel is rebuilt
 * with one row widget per item. Clicking a row, pressing the arrow keys or turning the wheel moves
 * a highlighted selection. Any selection change pauses the feed, and stepping past the first or
 * last row asks the view model for another page. The status icon toggles between playing and
 * paused, the menu icon opens a filter menu that writes DisplayFilter back to the view model and
 * restarts the feed, and a settings dialog triggers a config refresh when it reports changes.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using DynamicData.Binding;
using Privotec.Core.Common;
using Privotec.Sdk;
using Privotec.Util;
using DrabeTia.Glue;
using DrabeTia.UI;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.Helpers;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace DrabeTia.Widgets
{
    public class WatchAssistWidget : PrivotecControl
    {
        /// <summary>
        /// The command properties are bound in the constructor to view-model properties; the widget
        /// only executes them and never checks CanExecute.
        /// </summary>
        public static readonly StyledProperty<ICommand>? BoundsChangedCommandProperty =
            AvaloniaProperty.Register<WatchAssistWidget, ICommand>(nameof(BoundsChangedCommand));

        public static readonly StyledProperty<ICommand>? PlayedCommandProperty =
            AvaloniaProperty.Register<WatchAssistWidget, ICommand>(nameof(PlayedCommand));

        public static readonly StyledProperty<ICommand>? PausedCommandProperty =
            AvaloniaProperty.Register<WatchAssistWidget, ICommand>(nameof(PausedCommand));

        public static readonly StyledProperty<ICommand>? PageUpCommandProperty =
            AvaloniaProperty.Register<WatchAssistWidget, ICommand>(nameof(PageUpCommand));

        public static readonly StyledProperty<ICommand>? PageDownCommandProperty =
            AvaloniaProperty.Register<WatchAssistWidget, ICommand>(nameof(PageDownCommand));

        public static readonly StyledProperty<ICommand>? RefreshWatchAssistConfigProperty =
            AvaloniaProperty.Register<WatchAssistWidget, ICommand>(nameof(RefreshWatchAssistConfigCommand));

        /// <summary>
        /// Line height and width are copied into the wrap panel's ItemHeight and ItemWidth only
        /// when InitUI rebuilds the rows, so a change here alone does not resize rows already
        /// shown.
        /// </summary>
        public static readonly StyledProperty<double> LineActualHeightProperty =
            AvaloniaProperty.Register<WatchAssistWidget, double>(nameof(LineActualHeight));

        public static readonly StyledProperty<double> LineActualWidthProperty =
            AvaloniaProperty.Register<WatchAssistWidget, double>(nameof(LineActualWidth));

        /// <summary>
        /// This is bound TwoWay, so the filter menu handlers push the chosen filter back to the
        /// view model by assigning it.
        /// </summary>
        public static readonly StyledProperty<WatchAssistDisplayFilter> DisplayFilterProperty =
            AvaloniaProperty.Register<WatchAssistWidget, WatchAssistDisplayFilter>(nameof(DisplayFilter));

        /// <summary>
        /// Bound values arrive through DisplayItemsSetter, which stores the list and rebuilds the
        /// rows; the CLR setter below only stores the value and raises the change.
        /// </summary>
        public static readonly DirectProperty<WatchAssistWidget, IEnumerable<object>> DisplayItemsProperty =
            AvaloniaProperty.RegisterDirect<WatchAssistWidget, IEnumerable<object>>(nameof(DisplayItems),
                DisplayItemsGetter, DisplayItemsSetter);

        /// <summary>
        /// InitializeComponent fills these from the name scope; the rest of the class works through
        /// the underscore fields that the constructor fills with FindControl.
        /// </summary>
        internal TextBlock? watchAssistTitle;
        internal PrivotecIcon? watchAssistMenu;
        internal PrivotecIcon? watchAssistStatus;
        internal WrapPanel? watchAssistWrapPanel;
        internal TextBlock? watchAssistEmptyTextBlock;

        /// <summary>
        /// Reflects which glyph the status icon shows; only the two SetWatchAssistStatus*UI methods
        /// change it, and WatchAssistStatus_Click reads it to choose play or pause.
        /// </summary>
        private bool _isPaused = false;
        private TextBlock? _watchAssistTitle = null;
        private PrivotecIcon? _watchAssistStatus = null;
        private PrivotecIcon? _watchAssistMenu = null;
        private WrapPanel? _watchAssistWrapPanel = null;
        private TextBlock? _watchAssistEmptyTextBlock = null;
        private ContextMenu? _contextMenu = null;
        /// <summary>
        /// Holds the filter item last chosen; it starts as the first menu item and is checked again
        /// each time the menu opens.
        /// </summary>
        private MenuItem? _selectedMenuItem = null;
        private IEnumerable<object>? _displayItems = null;
        /// <summary>
        /// Holds the highlighted row; it stays null until a row is pressed, so arrow keys and the
        /// wheel do nothing before then.
        /// </summary>
        private WatchAssistItemWidget? _selectedWatchAssistItem = null;
        /// <summary>
        /// Created on first use and then reused, so the update handler is attached only once.
        /// </summary>
        private WatchAssistSettingWindow? _watchAssistSettingWindow = null;

        public ICommand? BoundsChangedCommand
        {
            get => GetValue(BoundsChangedCommandProperty);
            set => SetValue(BoundsChangedCommandProperty, value);
        }

        public ICommand? PlayedCommand
        {
            get => GetValue(PlayedCommandProperty);
            set => SetValue(PlayedCommandProperty, value);
        }

        public ICommand? PausedCommand
        {
            get => GetValue(PausedCommandProperty);
            set => SetValue(PausedCommandProperty, value);
        }

        public ICommand? PageUpCommand
        {
            get => GetValue(PageUpCommandProperty);
            set => SetValue(PageUpCommandProperty, value);
        }

        public ICommand? PageDownCommand
        {
            get => GetValue(PageDownCommandProperty);
            set => SetValue(PageDownCommandProperty, value);
        }

        public ICommand? RefreshWatchAssistConfigCommand
        {
            get => GetValue(RefreshWatchAssistConfigProperty);
            set => SetValue(RefreshWatchAssistConfigProperty, value);
        }

        public double LineActualHeight
        {
            get => GetValue(LineActualHeightProperty);
            set => SetValue(LineActualHeightProperty, value);
        }

        public double LineActualWidth
        {
            get => GetValue(LineActualWidthProperty);
            set => SetValue(LineActualWidthProperty, value);
        }

        public WatchAssistDisplayFilter DisplayFilter
        {
            get=> GetValue(DisplayFilterProperty);
            set => SetValue(DisplayFilterProperty, value);
        }

        public IEnumerable<object>? DisplayItems
        {
            get => _displayItems;
            set => SetAndRaise(DisplayItemsProperty, ref _displayItems, value);
        }

        /// <summary>
        /// Focusable lets the widget receive the KeyDown events that drive arrow-key selection.
        /// </summary>
        public WatchAssistWidget()
        {
            this.Focusable = true;
            // Loads the alert config before the XAML and the bindings are set up.
            WatchAssistsConfig.Instance.Load();
            InitializeComponent();
            _watchAssistTitle = this.FindControl<TextBlock>("watchAssistTitle");
            _watchAssistStatus = this.FindControl<PrivotecIcon>("watchAssistStatus");
            _watchAssistMenu = this.FindControl<PrivotecIcon>("watchAssistMenu");
            _watchAssistWrapPanel = this.FindControl<WrapPanel>("watchAssistWrapPanel");
            _watchAssistEmptyTextBlock = this.FindControl<TextBlock>("watchAssistEmptyTextBlock");
            _contextMenu = MakeContextMenu();

            // These bindings name no source, so they resolve against the inherited DataContext
            // once it is set.
            this.Bind(StartRefreshDataCommandProperty, new Avalonia.Data.Binding("StartRefreshDataCommand", Avalonia.Data.BindingMode.OneWay));
            this.Bind(StopRefreshDataCommandProperty, new Avalonia.Data.Binding("StopRefreshDataCommand", Avalonia.Data.BindingMode.OneWay));
            this.Bind(BoundsChangedCommandProperty, new Avalonia.Data.Binding("BoundsChangedCommand"));
            this.Bind(PlayedCommandProperty, new Avalonia.Data.Binding("PlayedCommand"));
            this.Bind(PausedCommandProperty, new Avalonia.Data.Binding("PausedCommand"));
            this.Bind(PageUpCommandProperty, new Avalonia.Data.Binding("PageUpCommand"));
            this.Bind(PageDownCommandProperty, new Avalonia.Data.Binding("PageDownCommand"));
            this.Bind(RefreshWatchAssistConfigProperty, new Avalonia.Data.Binding("RefreshWatchAssisConfigCommand"));
            this.Bind(LineActualHeightProperty, new Avalonia.Data.Binding("LineActualHeight"));
            this.Bind(LineActualWidthProperty, new Avalonia.Data.Binding("LineActualWidth"));
            this.Bind(DisplayItemsProperty, new Avalonia.Data.Binding("DisplayWatchAssistList"));
            this.Bind(DisplayFilterProperty, new Avalonia.Data.Binding("DisplayFilter") { Mode = Avalonia.Data.BindingMode.TwoWay });

            this.PointerWheelChanged += WatchAssistWidget_PointerWheelChanged;
            this.KeyDown += WatchAssistWidget_KeyDown;
            _watchAssistStatus.Click += WatchAssistStatus_Click;
            _watchAssistMenu.Click += WatchAssistMenu_Click;
        }

        /// <summary>
        /// Subscribes once for every control's Bounds change; BoundsPropertyChanged filters the
        /// events down to instances of this widget.
        /// </summary>
        static WatchAssistWidget()
        {
            BoundsProperty.Changed.Subscribe(BoundsPropertyChanged);
        }

        /// <summary>
        /// Puts the icon into the playing state before starting, so a widget stopped while paused
        /// comes back showing playing; StopRefreshData leaves the icon as it is.
        /// </summary>
        public override void StartRefreshData()
        {
            SetWatchAssistStatusPlayedUI();
            StartRefreshDataCommand?.Execute(null);
        }

        public override void StopRefreshData()
        {
            StopRefreshDataCommand?.Execute(null);
        }

        private void WatchAssistListSelectionChanged(object sender, SelectionChangedEventArgs args)
        {

        }

        private void BoundsPropertyChangedHandle(Rect bounds)
        {
            BoundsChangedCommand?.Execute(bounds);
        }

        /// <summary>
        /// On a null or empty list, the old rows stay in the hidden panel and only the placeholder
        /// text is shown. Otherwise every row is discarded and rebuilt from the current items, so
        /// the previous selected widget no longer belongs to the panel, and UpDownHandle then finds
        /// index -1 and ignores input until a row is pressed again.
        /// </summary>
        private void InitUI()
        {
            if(DisplayItems == null || !DisplayItems.Any())
            {
                _watchAssistWrapPanel!.IsVisible = false;
                _watchAssistEmptyTextBlock!.IsVisible = true;
                return;
            }
            _watchAssistWrapPanel!.IsVisible = true;
            _watchAssistEmptyTextBlock!.IsVisible = false;
            _watchAssistWrapPanel.Children.Clear();
            _watchAssistWrapPanel.ItemHeight = this.LineActualHeight;
            _watchAssistWrapPanel.ItemWidth = this.LineActualWidth;
            foreach (var data in DisplayItems)
            {
                var item = MakeWatchAssistItem(data);
                _watchAssistWrapPanel.Children.Add(item);
            }
        }

        /// <summary>
        /// The ref parameter is the selection field itself, so assigning to it updates
        /// _selectedWatchAssistItem. A null new row is ignored. The old row goes back to
        /// transparent and the new row gets the T2 brush. Any change, whether by click, key or
        /// wheel, then pauses the feed so the rows stop moving under the user.
        /// </summary>
        private void SelectedChanged(ref WatchAssistItemWidget oldSelectedItem, ref WatchAssistItemWidget newSelectedItem)
        {
            if (newSelectedItem == null) return;
            Brush hoveredBackground = (Brush)PrivotecTheme.Brushes[BrushKeys.T2];
            if (oldSelectedItem == null)
            {
                newSelectedItem.Background = hoveredBackground;
                oldSelectedItem = newSelectedItem;

            }
            else
            {
                oldSelectedItem.Background = Brushes.Transparent;
                newSelectedItem.Background = hoveredBackground;
                oldSelectedItem = newSelectedItem;
            }
            //若方向键改变选中行停止跳动
            WathcAssistStatusPaused();
        }

        /// <summary>
        /// Positive delta moves up and any other value moves down, by 1 row or
        /// ScrollHelper.NormalScrollValue rows depending on the scroll setting. For example, with a
        /// step of 3 and the selection at index 1, moving up gives -2: the feed pauses,
        /// PageUpCommand gets 3 and the selection stays clamped at 0. With 20 rows and the
        /// selection at 19, moving down gives 22: PageDownCommand gets 3 and the index is clamped
        /// to 19.
        /// </summary>
        private void UpDownHandle(double delta)
        {
            int step = SystemConfig.Instance.VerticalScroll == EnumVerticalScroll.PerLine ? 1 : ScrollHelper.NormalScrollValue;
            if (_selectedWatchAssistItem == null) return;
            int index = _watchAssistWrapPanel!.Children.IndexOf(_selectedWatchAssistItem);
            if (index < 0)
            {
                return;
            }
            if (delta > 0) // up
            {
                index -= step;
            }
            else // down
            {
                index += step;
            }
            if (index < 0)
            {
                WathcAssistStatusPaused();
                PageUpCommand?.Execute(step);
                index = 0;
            }
            if (index >= _watchAssistWrapPanel.Children.Count)
            {
                WathcAssistStatusPaused();
                PageDownCommand?.Execute(step);
                index = _watchAssistWrapPanel.Children.Count - 1;
            }
            // Ignores a slot that does not hold a row widget.
            if (_watchAssistWrapPanel.Children[index] is not WatchAssistItemWidget newSelectedItem)
            {
                return;
            }
            SelectedChanged(ref _selectedWatchAssistItem, ref newSelectedItem);
        }

        /// <summary>
        /// Each pair sets the icon state and then tells the view model, keeping _isPaused and the
        /// feed in step.
        /// </summary>
        private void WatchAssistStatusPlayed()
        {
            SetWatchAssistStatusPlayedUI();
            PlayedCommand?.Execute(null);
        }

        private void WathcAssistStatusPaused()
        {
            SetWatchAssistStatusPausedUI();
            PausedCommand?.Execute(null);
        }

        /// <summary>
        /// While playing, the icon shows the stop glyph in C2, so a click means stop; while paused,
        /// it shows the start glyph in Red6.
        /// </summary>
        private void SetWatchAssistStatusPlayedUI()
        {
            _watchAssistStatus!.SetValue(PrivotecIcon.IconGeometryKeyProperty, "DrawingGroup.DetailsStop");
            _watchAssistStatus.IconFill = PrivotecTheme.Brushes[BrushKeys.C2];
            _watchAssistStatus.IconHoverFill = PrivotecTheme.Brushes[BrushKeys.C4];
            _isPaused = false;
        }

        private void SetWatchAssistStatusPausedUI()
        {
            _watchAssistStatus!.SetValue(PrivotecIcon.IconGeometryKeyProperty, "DrawingGroup.DetailsStart");
            _watchAssistStatus.IconFill = PrivotecTheme.Brushes[BrushKeys.Red6];
            _watchAssistStatus.IconHoverFill = PrivotecTheme.Brushes[BrushKeys.Red6];
            _isPaused = true;
        }

        /// <summary>
        /// The click handlers are wired by list position, so the order of the four items must match
        /// them. The first item is the initial selection, which matches the title text the XAML
        /// starts with.
        /// </summary>
        private ContextMenu MakeContextMenu()
        {
            ContextMenu contextMenu = new ContextMenu();
            contextMenu.Classes.Add("DarkTheme");
            List<MenuItem> items = new List<MenuItem>()
            {
                new MenuItem(){Header="全市场"},
                new MenuItem(){Header="自选股"},
                new MenuItem(){Header="当前个股"},
                new MenuItem(){Header="设置"},
            };
            contextMenu.Opened += ContextMenu_MenuOpened;
            items[0].Click += AllMarketItem_Click;
            items[1].Click += FavoriteStockItem_Click;
            items[2].Click += CurrentStockItem_Click;
            items[3].Click += SettingItem_Click;
            _selectedMenuItem = items[0];
            contextMenu.ItemsSource = items;
            return contextMenu;
        }

        /// <summary>
        /// The check mark is the CheckPath shape inside each item's template. All of them are
        /// hidden first so that only the chosen one stays visible. Templates may not exist before
        /// the menu is shown, so a missing shape is skipped and ContextMenu_MenuOpened applies the
        /// mark again on every open.
        /// </summary>
        private void SelectedMenuItem(MenuItem? selectedMenuItem)
        {
            if (selectedMenuItem == null) return;
            foreach (var item in _contextMenu!.Items)
            {
                if (item is not MenuItem menuItem)
                {
                    continue;
                }
                var oldMenuIcon = menuItem.GetVisualChild<Avalonia.Controls.Shapes.Path>("CheckPath");
                if (oldMenuIcon != null)
                {
                    oldMenuIcon.IsVisible = false;
                }
            }
            //设置新的选项icon
            var newMenuIcon = selectedMenuItem.GetVisualChild<Avalonia.Controls.Shapes.Path>("CheckPath");
            if (newMenuIcon != null)
            {
                newMenuIcon.IsVisible = true;
            }
        }

        /// <summary>
        /// Up passes a positive value, the same sign the wheel gives when scrolled up, so keys and
        /// wheel share one path.
        /// </summary>
        private void WatchAssistWidget_KeyDown(object? sender, Avalonia.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Avalonia.Input.Key.Up:
                    this.UpDownHandle(1);
                    break;
                case Avalonia.Input.Key.Down:
                    this.UpDownHandle(-1);
                    break;
                case Avalonia.Input.Key.PageUp:
                    break;
                case Avalonia.Input.Key.PageDown:
                    break;
            }
        }

        /// <summary>
        /// Only the sign of the wheel delta matters; its size never changes the step.
        /// </summary>
        private void WatchAssistWidget_PointerWheelChanged(object? sender, Avalonia.Input.PointerWheelEventArgs e)
        {
            this.UpDownHandle(e.Delta.Y);
        }

        /// <summary> 选中一行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WatchAssistItem_PointerPressed(object? sender,Avalonia.Input.PointerPressedEventArgs e)
        {
            // Pressing the row that is already selected does nothing, so it neither repaints nor
            // pauses the feed again.
            if (sender is not WatchAssistItemWidget itemWidget || _selectedWatchAssistItem == itemWidget) return;
            SelectedChanged(ref _selectedWatchAssistItem, ref itemWidget);
        }

        /// <summary> 改变尺寸
        /// </summary>
        /// <param name="args"></param>
        private static void BoundsPropertyChanged(AvaloniaPropertyChangedEventArgs args)
        {
            // The 24 subtracted here matches the first row of the XAML grid. For example, bounds
            // of 300 by 400 are reported as 300 by 376, the area left for the alert rows.
            if(args.Sender is WatchAssistWidget widget && args.NewValue is Rect bounds)
            {
                var newBounds = new Rect(bounds.X, bounds.Y, bounds.Width, bounds.Height - 24); // 标题栏高度
                widget.BoundsPropertyChangedHandle(newBounds);
            }
        }

        /// <summary>
        /// Avalonia calls this for values pushed by the DisplayWatchAssistList binding, so every
        /// new list leads to a full rebuild.
        /// </summary>
        private static void DisplayItemsSetter(WatchAssistWidget widget, IEnumerable<object>? value)
        {
            widget._displayItems = value;
            widget.InitUI();
        }

        private static IEnumerable<object>? DisplayItemsGetter(WatchAssistWidget widget)
        {
            return widget._displayItems;
        }

        /// <summary>
        /// Toggles on _isPaused: from paused it resumes, otherwise it pauses, and each path updates
        /// both the icon and the view model.
        /// </summary>
        private void WatchAssistStatus_Click(object? sender, RoutedEventArgs e)
        {
            if (_isPaused)
            {
                WatchAssistStatusPlayed();
            }
            else
            {
                WathcAssistStatusPaused();
            }
        }

        /// <summary>
        /// Anchors the menu to the menu icon.
        /// </summary>
        private void WatchAssistMenu_Click(object? sender, RoutedEventArgs e)
        {
            if (_contextMenu == null) { return; }
            _contextMenu.Open(_watchAssistMenu);
        }

        /// <summary>
        /// Marks and remembers the item, retitles the panel, writes the filter back through the
        /// TwoWay binding and then puts the feed into the playing state, so _isPaused and the status
        /// icon follow.
        /// </summary>
        private void AllMarketItem_Click(object? sender, RoutedEventArgs e)
        {
            if (sender is MenuItem selectedItem)
            {
                SelectedMenuItem(selectedItem);
                _selectedMenuItem = selectedItem;
            }
            _watchAssistTitle!.Text = "短线精灵（全市场）";
            DisplayFilter = WatchAssistDisplayFilter.AllMarket;
            WatchAssistStatusPlayed();
        }

        /// <summary>
        /// Works like AllMarketItem_Click, with the favorite-stock filter and title.
        /// </summary>
        private void FavoriteStockItem_Click(object? sender, RoutedEventArgs e)
        {
            if (sender is MenuItem selectedItem)
            {
                SelectedMenuItem(selectedItem);
                _selectedMenuItem = selectedItem;
            }
            _watchAssistTitle!.Text = "短线精灵（自选股）";
            DisplayFilter = WatchAssistDisplayFilter.FavoriteStock;
            WatchAssistStatusPlayed();
        }

        /// <summary>
        /// Works like AllMarketItem_Click, with the current-stock filter and title.
        /// </summary>
        private void CurrentStockItem_Click(object? sender, RoutedEventArgs e)
        {
            if (sender is MenuItem selectedItem)
            {
                SelectedMenuItem(selectedItem);
                _selectedMenuItem = selectedItem;
            }
            _watchAssistTitle!.Text = "短线精灵（当前个股）";
            DisplayFilter = WatchAssistDisplayFilter.CurrentStock;
            WatchAssistStatusPlayed();
        }

        /// <summary>
        /// Opens the same dialog instance each time, kept topmost and modal over the window that
        /// hosts this widget.
        /// </summary>
        private void SettingItem_Click(object? sender, RoutedEventArgs e)
        {
            var parentWindow = Helper.GetParentWindow(this);
            if(_watchAssistSettingWindow == null)
            {
                _watchAssistSettingWindow = new WatchAssistSettingWindow();
                _watchAssistSettingWindow.Topmost = true;
                _watchAssistSettingWindow.UpdatedWatchAssistSetting += WatchAssistSettingWindow_UpdatedWatchAssistSetting;
            }
            _watchAssistSettingWindow.ShowDialog(parentWindow);
        }

        /// <summary>
        /// Raised by the settings dialog; asks the view model to reload the alert config.
        /// </summary>
        private void WatchAssistSettingWindow_UpdatedWatchAssistSetting()
        {
            RefreshWatchAssistConfigCommand?.Execute(null);
        }

        /// <summary>
        /// Reapplies the check mark each time the menu opens, once the item templates exist.
        /// </summary>
        private void ContextMenu_MenuOpened(object? sender, RoutedEventArgs e)
        {
            SelectedMenuItem(_selectedMenuItem);
        }

        /// <summary>
        /// Loads the XAML unless told not to, then looks up the named parts in this widget's name
        /// scope.
        /// </summary>
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
                AvaloniaXamlLoader.Load(this);
            watchAssistTitle = this.FindNameScope()?.Find<TextBlock>("watchAssistTitle");
            watchAssistMenu = this.FindNameScope()?.Find<PrivotecIcon>("watchAssistMenu");
            watchAssistStatus = this.FindNameScope()?.Find<PrivotecIcon>("watchAssistStatus");
            watchAssistWrapPanel = this.FindNameScope()?.Find<WrapPanel>("watchAssistWrapPanel");
            watchAssistEmptyTextBlock = this.FindNameScope()?.Find<TextBlock>("watchAssistEmptyTextBlock");
        }

        /// <summary>
        /// Each row gets its alert item as DataContext, one-way bindings for time, security, alert
        /// type, volume and colors, and a press handler that makes it the selected row.
        /// </summary>
        private WatchAssistItemWidget MakeWatchAssistItem(object dataContext)
        {
            WatchAssistItemWidget watchAssistItem = new WatchAssistItemWidget() { DataContext = dataContext };

            watchAssistItem.Bind(WatchAssistItemWidget.TimeStampProperty, new Avalonia.Data.Binding("TimeStamp", Avalonia.Data.BindingMode.OneWay));
            watchAssistItem.Bind(WatchAssistItemWidget.SecurityNameProperty, new Avalonia.Data.Binding("SecurityName", Avalonia.Data.BindingMode.OneWay));
            watchAssistItem.Bind(WatchAssistItemWidget.UnusualNameProperty, new Avalonia.Data.Binding("UnusualName", Avalonia.Data.BindingMode.OneWay));
            watchAssistItem.Bind(WatchAssistItemWidget.VolumeVolProperty, new Avalonia.Data.Binding("VolumeVol", Avalonia.Data.BindingMode.OneWay));
            watchAssistItem.Bind(WatchAssistItemWidget.ValueForegroundProperty, new Avalonia.Data.Binding("ValueForeground", Avalonia.Data.BindingMode.OneWay));
            watchAssistItem.Bind(WatchAssistItemWidget.SecurityNameForegroundProperty, new Avalonia.Data.Binding("SecurityNameForeground", Avalonia.Data.BindingMode.OneWay));
            watchAssistItem.PointerPressed += WatchAssistItem_PointerPressed;
            return watchAssistItem;
        }
    }
}
