/*
 * Shows a list of alert items as WatchAssistItemWidget children of a wrap panel, and turns user
 * input into commands that a bound owner carries out. Assigning DisplayItems through the property
 * system rebuilds the panel. Clicks, arrow keys and wheel steps move a highlighted selection
 * through the panel's children. Running past either end executes PageUpCommand or PageDownCommand,
 * and both moving the selection and paging pause the feed. _isPaused and the status icon always
 * change together, and the status button reads _isPaused to choose between playing and pausing.
 * The context menu sets DisplayFilter and the title, and it opens a single reused settings window.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Threading;
using OxyPlot;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Avalonia.Input;
using Privotec.Core.Common;
using Privotec.Sdk;
using Privotec.Sdk.Inf;
using Privotec.Util;
using DrabeTia.Glue;
using DrabeTia.UI;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.Helpers;
using DrabeTia.UI.Controls.Command;

namespace DrabeTia.Widgets
{
    public partial class WatchAssistWidget : PrivotecControl
    {
        #region 字段
        /// <summary>
        /// True while the status icon shows the paused look. It is set only by the two Set...UI
        /// methods, and WatchAssistStatus_Click reads it to pick the next state.
        /// </summary>
        private bool _isPaused;
        private TextBlock _watchAssistTitle;
        private PrivotecIcon _watchAssistStatus;
        private PrivotecIcon _watchAssistMenu;
        private WrapPanel _watchAssistWrapPanel;
        private TextBlock _watchAssistEmptyTextBlock;
        private ContextMenu _contextMenu;
        /// <summary>
        /// The filter item whose check mark is shown. It starts as the all-market item in
        /// MakeContextMenu and is applied again each time the menu opens.
        /// </summary>
        private MenuItem _selectedMenuItem;
        private IEnumerable<object> _displayItems;
        /// <summary>
        /// The highlighted child of the wrap panel, or null until the first click. InitUI clears
        /// the children, so this can point at a widget that is no longer in the panel, and
        /// UpDownHandle guards against that.
        /// </summary>
        private WatchAssistItemWidget _selectedWatchAssistItem;
        /// <summary>
        /// Created on first use and then kept, so its update event is subscribed only once.
        /// </summary>
        private WatchAssistSettingWindow _watchAssistSettingWindow;

        #endregion
        #region 属性
        /// <summary>
        /// Receives the widget's bounds with 24 taken off the height, as computed in
        /// BoundsPropertyChanged.
        /// </summary>
        public static readonly StyledProperty<ICommand> BoundsChangedCommandProperty =
            AvaloniaProperty.Register<WatchAssistWidget, ICommand>(nameof(BoundsChangedCommand));
        public ICommand BoundsChangedCommand
        {
            get { return GetValue(BoundsChangedCommandProperty); }
            set { SetValue(BoundsChangedCommandProperty, value); }
        }
        public static readonly StyledProperty<ICommand> PlayedCommandProperty =
            AvaloniaProperty.Register<WatchAssistWidget, ICommand>(nameof(PlayedCommand));
        public ICommand PlayedCommand
        {
            get { return GetValue(PlayedCommandProperty); }
            set { SetValue(PlayedCommandProperty, value); }
        }
        public static readonly StyledProperty<ICommand> PausedCommandProperty =
            AvaloniaProperty.Register<WatchAssistWidget, ICommand>(nameof(PausedCommand));
        public ICommand PausedCommand
        {
            get { return GetValue(PausedCommandProperty); }
            set { SetValue(PausedCommandProperty, value); }
        }
        /// <summary>
        /// Both paging commands receive the step size that UpDownHandle used, as an int.
        /// </summary>
        public static readonly StyledProperty<ICommand> PageUpCommandProperty =
            AvaloniaProperty.Register<WatchAssistWidget, ICommand>(nameof(PageUpCommand));
        public ICommand PageUpCommand
        {
            get { return GetValue(PageUpCommandProperty); }
            set { SetValue(PageUpCommandProperty, value); }
        }
        public static readonly StyledProperty<ICommand> PageDownCommandProperty =
            AvaloniaProperty.Register<WatchAssistWidget, ICommand>(nameof(PageDownCommand));
        public ICommand PageDownCommand
        {
            get { return GetValue(PageDownCommandProperty); }
            set { SetValue(PageDownCommandProperty, value); }
        }
        public static readonly StyledProperty<ICommand> RefreshWatchAssistConfigProperty =
            AvaloniaProperty.Register<WatchAssistWidget, ICommand>(nameof(RefreshWatchAssistConfigCommand));
        public ICommand RefreshWatchAssistConfigCommand
        {
            get { return GetValue(RefreshWatchAssistConfigProperty); }
            set { SetValue(RefreshWatchAssistConfigProperty, value); }
        }
        public static readonly StyledProperty<double> LineActualHeightProperty =
            AvaloniaProperty.Register<WatchAssistWidget, double>(nameof(LineActualHeight));
        public double LineActualHeight
        {
            get { return GetValue(LineActualHeightProperty); }
            set { SetValue(LineActualHeightProperty, value); }
        }
        public static readonly StyledProperty<double> LineActualWidthProperty =
            AvaloniaProperty.Register<WatchAssistWidget, double>(nameof(LineActualWidth));
        public double LineActualWidth
        {
            get { return GetValue(LineActualWidthProperty); }
            set { SetValue(LineActualWidthProperty, value); }
        }

        public static readonly StyledProperty<WatchAssistDisplayFilter> DisplayFilterProperty =
            AvaloniaProperty.Register<WatchAssistWidget, WatchAssistDisplayFilter>(nameof(DisplayFilter));

        public WatchAssistDisplayFilter DisplayFilter
        {
            get { return GetValue(DisplayFilterProperty); }
            set { SetValue(DisplayFilterProperty, value); }
        }

        /// <summary>
        /// The registered setter stores the value and then calls InitUI. A value that arrives
        /// through the property system, such as a binding, therefore redraws the panel straight
        /// away.
        /// </summary>
        public static readonly DirectProperty<WatchAssistWidget, IEnumerable<object>> DisplayItemsProperty =
            AvaloniaProperty.RegisterDirect<WatchAssistWidget, IEnumerable<object>>(nameof(DisplayItems),
                widget => widget._displayItems, (widget, value) =>
                {
                    widget._displayItems = value;
                    widget.InitUI();
                });

        public IEnumerable<object> DisplayItems
        {
            get { return _displayItems; }
            set { SetAndRaise(DisplayItemsProperty, ref _displayItems, value); }
        }
        #endregion
        #region 构造函数
        /// <summary>
        /// Subscribes once for the whole class to bounds changes of every Avalonia control.
        /// BoundsPropertyChanged then keeps only the changes whose sender is this widget type.
        /// </summary>
        static WatchAssistWidget()
        {
            BoundsProperty.Changed.Subscribe(BoundsPropertyChanged);
        }
        #endregion
        #region 呼叫方法
        /// <summary>
        /// Puts the status icon into its playing look and clears _isPaused before asking the
        /// inherited start command to run. PlayedCommand is not executed here.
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
        #endregion
        #region 私有方法
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
        private void WatchAssistListSelectionChanged(object sender, SelectionChangedEventArgs args)
        {

        }
        /// <summary>
        /// Instance side of the static bounds subscription. It passes the already-reduced rectangle
        /// on to the bound command.
        /// </summary>
        private void BoundsPropertyChangedHandle(Rect bounds)
        {
            BoundsChangedCommand?.Execute(bounds);
        }
        /// <summary>
        /// Rebuilds the panel from scratch. A null or empty list shows only the empty-text block
        /// and leaves the old children in place while they are hidden. Otherwise the children are
        /// cleared and each item is added as a WatchAssistItemWidget, in enumeration order.
        /// </summary>
        private void InitUI()
        {
            if (DisplayItems == null || !DisplayItems.Any())
            {
                _watchAssistWrapPanel.IsVisible = false;
                _watchAssistEmptyTextBlock.IsVisible = true;
                return;
            }
            _watchAssistWrapPanel.IsVisible = true;
            _watchAssistEmptyTextBlock.IsVisible = false;
            _watchAssistWrapPanel.Children.Clear();
            // Every cell gets the same size from LineActualHeight and LineActualWidth. These need
            // to be set before the items arrive, or the cells take the default of 0.
            _watchAssistWrapPanel.ItemHeight = LineActualHeight;
            _watchAssistWrapPanel.ItemWidth = LineActualWidth;
            foreach (var item in DisplayItems)
            {
                WatchAssistItemWidget watchAssistItem = ToWatchAssistItemWidget(item);
                _watchAssistWrapPanel.Children.Add(watchAssistItem);
            }
        }
        /// <summary>
        /// Takes both arguments by ref, so passing _selectedWatchAssistItem as the first one
        /// updates that field directly. A null new item changes nothing and does not pause.
        /// </summary>
        private void SelectedChanged(ref WatchAssistItemWidget oldSelectedItem, ref WatchAssistItemWidget newSelectedItem)
        {
            if (newSelectedItem == null)
            {
                return;
            }

            // The new selection is painted with the theme's T2 brush, and the previous one goes
            // back to transparent.
            var backgroundBrush = (Avalonia.Media.Brush)Theme.Brushes[BrushKeys.T2];
            if (oldSelectedItem == null)
            {
                newSelectedItem.Background = backgroundBrush;
                oldSelectedItem = newSelectedItem;
            }
            else
            {
                oldSelectedItem.Background = Avalonia.Media.Brushes.Transparent;
                newSelectedItem.Background = backgroundBrush;
                oldSelectedItem = newSelectedItem;
            }
            // Any actual selection, whether by click or by key or wheel, pauses the feed, so the
            // list stops changing under the user.
            WathcAssistStatusPaused();
        }
        /// <summary>
        /// Moves the selection by one step in Page scroll mode and by
        /// ScrollHelper.NormalScrollValue otherwise. A positive delta moves toward index 0. Nothing
        /// happens until some item has been clicked.
        /// </summary>
        private void UpDownHandle(double delta)
        {
            var pageNumer = SystemConfig.Instance.VerticalScroll == EnumVerticalScroll.Page ? 1 : ScrollHelper.NormalScrollValue;
            if (_selectedWatchAssistItem == null)
            {
                return;
            }

            var selectedIndex = _watchAssistWrapPanel.Children.IndexOf(_selectedWatchAssistItem);
            if (selectedIndex < 0)
            {
                return;
            }

            // A delta of exactly 0 falls into the else branch and counts as a downward move.
            if (delta > 0)
            {
                selectedIndex -= pageNumer;
            }
            else
            {
                selectedIndex += pageNumer;
            }

            // Example with a step of 1: the selection at index 0 plus an Up press gives -1. The
            // feed pauses, PageUpCommand receives 1, and the selection stays at 0.
            if (selectedIndex < 0)
            {
                WathcAssistStatusPaused();
                PageUpCommand?.Execute(pageNumer);
                selectedIndex = 0;
            }

            // Example with 5 children and a step of 1: index 4 plus a Down press gives 5. The feed
            // pauses, PageDownCommand receives 1, and the selection is clamped to 4. Because the
            // old index was found in the panel, Count is at least 1 here, so the clamp never goes
            // below 0.
            if (selectedIndex >= _watchAssistWrapPanel.Children.Count)
            {
                WathcAssistStatusPaused();
                PageDownCommand?.Execute(pageNumer);
                selectedIndex = _watchAssistWrapPanel.Children.Count - 1;
            }
            if (_watchAssistWrapPanel.Children[selectedIndex] is not WatchAssistItemWidget newSelectedItem)
            {
                return;
            }
            SelectedChanged(ref _selectedWatchAssistItem, ref newSelectedItem);
        }
        /// <summary>
        /// Updates the UI before executing the command, so _isPaused already reads false if the
        /// command raises events back into this widget.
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
        /// The playing state shows the DetailsStop geometry in theme colours C2 and C4. The paused
        /// state below shows DetailsStart in Red6 for both fill and hover.
        /// </summary>
        private void SetWatchAssistStatusPlayedUI()
        {
            _watchAssistStatus.SetValue(PrivotecIcon.IconGeometryKeyProperty, "DrawingGroup.DetailsStop");
            _watchAssistStatus.IconFill = Theme.Brushes[BrushKeys.C2];
            _watchAssistStatus.IconHoverFill = Theme.Brushes[BrushKeys.C4];
            _isPaused = false;
        }
        private void SetWatchAssistStatusPausedUI()
        {
            _watchAssistStatus.SetValue(PrivotecIcon.IconGeometryKeyProperty, "DrawingGroup.DetailsStart");
            _watchAssistStatus.IconFill = Theme.Brushes[BrushKeys.Red6];
            _watchAssistStatus.IconHoverFill = Theme.Brushes[BrushKeys.Red6];
            _isPaused = true;
        }
        /// <summary>
        /// Builds four items: three display filters and the settings entry, each wired to its own
        /// click handler. Check marks are not set here. ContextMenu_MenuOpened applies them from
        /// _selectedMenuItem each time the menu opens.
        /// </summary>
        private ContextMenu MakeContextMenu()
        {
            var contextMenu = new ContextMenu();
            var menuItemsList = new List<MenuItem>();
            var allMarketItem = new MenuItem { Header = "全市场" };
            var favoriteStockItem = new MenuItem { Header = "自选股" };
            var currentStockItem = new MenuItem { Header = "当前个股" };
            var settingItem = new MenuItem { Header = "设置" };

            contextMenu.MenuOpened += ContextMenu_MenuOpened;
            allMarketItem.Click += AllMarketItem_Click;
            favoriteStockItem.Click += FavoriteStockItem_Click;
            currentStockItem.Click += CurrentStockItem_Click;
            settingItem.Click += SettingItem_Click;
            menuItemsList.Add(allMarketItem);
            menuItemsList.Add(favoriteStockItem);
            menuItemsList.Add(currentStockItem);
            menuItemsList.Add(settingItem);
            _selectedMenuItem = allMarketItem;
            contextMenu.Items = menuItemsList;
            return contextMenu;
        }
        /// <summary>
        /// Hides the "CheckPath" visual of every MenuItem in the context menu, then shows the one
        /// on the given item. Items whose visual tree has no such path are skipped. A null argument
        /// leaves all marks unchanged.
        /// </summary>
        private void SelectedMenuItem(MenuItem selectedMenuItem)
        {
            if (selectedMenuItem == null)
            {
                return;
            }

            foreach (var item in _contextMenu.Items)
            {
                if (item is MenuItem menuItem)
                {
                    var checkPathChild = menuItem.GetVisualChild<Path>("CheckPath");
                    if (checkPathChild != null)
                    {
                        checkPathChild.IsVisible = false;
                    }
                }
            }

            var path = selectedMenuItem.GetVisualChild<Path>("CheckPath");
            if (path != null)
            {
                path.IsVisible = true;
            }
        }
        /// <summary>
        /// Up maps to +1 and Down to -1, matching the sign of an upward and a downward wheel step.
        /// All other keys are ignored and left unhandled.
        /// </summary>
        private void WatchAssistWidget_KeyDown(object sender, KeyEventArgs e)
        {
            var key = e.Key;
            switch (key)
            {
                case Key.Up:
                    {
                        UpDownHandle(1);
                        break;
                    }
                case Key.Down:
                    {
                        UpDownHandle(-1);
                        break;
                    }
            }
        }
        /// <summary>
        /// Passes the raw vertical delta on, but only its sign matters. A large wheel step still
        /// moves by a single step.
        /// </summary>
        private void WatchAssistWidget_PointerWheelChanged(object sender, PointerWheelEventArgs e)
        {
            UpDownHandle(e.Delta.Y);
        }
        /// <summary>
        /// Clicking the item that is already selected does nothing, so it neither repaints nor
        /// pauses again.
        /// </summary>
        private void WatchAssistItem_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            if (sender is WatchAssistItemWidget selectedItem)
            {
                if (_selectedWatchAssistItem != selectedItem)
                {
                    SelectedChanged(ref _selectedWatchAssistItem, ref selectedItem);
                }
            }
        }
        /// <summary>
        /// Example: bounds of 400 by 300 are passed on as 400 by 276, with X and Y unchanged.
        /// </summary>
        private static void BoundsPropertyChanged(AvaloniaPropertyChangedEventArgs args)
        {
            if (args.Sender is WatchAssistWidget watchAssistWidget)
            {
                if (args.NewValue is Rect bounds)
                {
                    var rect = new Rect(bounds.X, bounds.Y, bounds.Width, bounds.Height - 24);
                    watchAssistWidget.BoundsPropertyChangedHandle(rect);
                }
            }
        }
        #endregion
        #region 事件
        /// <summary>
        /// Toggles the feed based on _isPaused. Each branch updates the icon and executes the
        /// matching PlayedCommand or PausedCommand.
        /// </summary>
        private void WatchAssistStatus_Click(object sender, RoutedEventArgs e)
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
        /// Opens the menu anchored to the menu icon. If no context menu has been assigned, the
        /// click does nothing.
        /// </summary>
        private void WatchAssistMenu_Click(object sender, RoutedEventArgs e)
        {
            if (_contextMenu != null)
            {
                _contextMenu.Open(_watchAssistMenu);
            }
        }
        /// <summary>
        /// Moves the check mark, remembers the choice for the next menu opening, retitles the panel
        /// and sets DisplayFilter. It then puts the feed into the playing state. The three filter
        /// handlers follow this same order.
        /// </summary>
        private void AllMarketItem_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem selectedMenuItem)
            {
                SelectedMenuItem(selectedMenuItem);
                _selectedMenuItem = selectedMenuItem;
            }

            _watchAssistTitle.Text = "短线精灵（全市场）";
            DisplayFilter = WatchAssistDisplayFilter.AllMarket;
            WatchAssistStatusPlayed();
        }
        private void FavoriteStockItem_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem selectedMenuItem)
            {
                SelectedMenuItem(selectedMenuItem);
                _selectedMenuItem = selectedMenuItem;
            }
            _watchAssistTitle.Text = "短线精灵（自选股）";
            DisplayFilter = WatchAssistDisplayFilter.FavoriteStock;
            WatchAssistStatusPlayed();
        }
        private void CurrentStockItem_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem selectedMenuItem)
            {
                SelectedMenuItem(selectedMenuItem);
                _selectedMenuItem = selectedMenuItem;
            }
            _watchAssistTitle.Text = "短线精灵（当前个股）";
            DisplayFilter = WatchAssistDisplayFilter.CurrentStock;
            WatchAssistStatusPlayed();
        }
        /// <summary>
        /// Each click shows the same window again as a modal dialog over this widget's parent
        /// window, kept on top of other windows.
        /// </summary>
        private void SettingItem_Click(object sender, RoutedEventArgs e)
        {
            var window = this.GetParentWindow();
            if (_watchAssistSettingWindow == null)
            {
                _watchAssistSettingWindow = new WatchAssistSettingWindow();
                _watchAssistSettingWindow.Topmost = true;
                _watchAssistSettingWindow.UpdatedWatchAssistSetting += WatchAssistSettingWindow_UpdatedWatchAssistSetting;
            }
            _watchAssistSettingWindow.ShowDialog(window);
        }
        /// <summary>
        /// Raised by the settings window when the user applies a change. It asks the owner to
        /// reload the settings through RefreshWatchAssistConfigCommand.
        /// </summary>
        private void WatchAssistSettingWindow_UpdatedWatchAssistSetting()
        {
            RefreshWatchAssistConfigCommand?.Execute(null);
        }
        private void ContextMenu_MenuOpened(object sender, RoutedEventArgs e)
        {
            SelectedMenuItem(_selectedMenuItem);
        }
        #endregion
    }
}
