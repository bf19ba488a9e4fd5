/*
 * Builds the main window's whole visual tree in code: a bordered three-row grid holding a drawn
 * title bar, a header-less tab control of market pages, a status bar and a keyboard-wizard
 * overlay. InitializeLayout creates one NameScope, and each Create* helper registers its named
 * elements in it. The scope is attached to the window and completed only after every child exists,
 * so ElementName bindings made before their target is registered can still find it. Nearly every
 * property binds either to a path on the window's DataContext or to a theme resource key. The
 * small helpers at the end wrap ancestor bindings, event-to-command triggers, resource lookups and
 * name registration.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Notifications;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using Avalonia.Xaml.Interactions.Core;
using Avalonia.Xaml.Interactivity;
using Privotec.Sdk;
using DrabeTia.Common;
using DrabeTia.Common.ViewModels;
using DrabeTia.Page.Pages;
using DrabeTia.Page.ViewModels;
using DrabeTia.UI.Avalonia.CommonControls;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.Input;
using DrabeTia.UI.Avalonia.Models.InstanceManager;
using DrabeTia.Util.DbLine;
using DrabeTia.Util.Socket;
using DrabeTia.Widgets;
using System;
using System.Linq;

namespace DrabeTia.Page.Views
{
    public partial class MainWindow : IconicStateWindow, IHotKey
    {
        /// <summary>
        /// Runs once to build the layout; the order of the four Create* calls sets both the grid's
        /// child order and the order in which names enter the shared scope.
        /// </summary>
        private void InitializeLayout()
        {
            // A single scope for the whole window, so names registered by different helpers can
            // see each other through ElementName bindings.
            var nameScope = new NameScope();

            this.Bind(TitleProperty, new Binding("MainWindowTitle"));
            this.Bind(WindowStateProperty, new Binding("WindowState") { Mode = BindingMode.TwoWay });
            BindResource(this, FontFamilyProperty, "FontFamily.Default");
            // With system decorations off and the client area extended, the 31-pixel first row
            // acts as the title bar, and its minimize, maximize and close icons take over the
            // window buttons.
            SystemDecorations = SystemDecorations.None;
            ExtendClientAreaToDecorationsHint = true;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            MinWidth = 550;
            MinHeight = 400;
            // TextInput and KeyUp anywhere in the window go to the keyboard-wizard commands, and
            // Closing goes to the logout command; AddCommandTrigger passes each event's args to
            // its command.
            AddCommandTrigger(this, "TextInput", new Binding("ElfKeyBoardViewModel.TextInputCommand"));
            AddCommandTrigger(this, "KeyUp", new Binding("ElfKeyBoardViewModel.KeyUpCommand"));
            AddCommandTrigger(this, "Closing", new Binding("LoginViewModel.LogoutCommand"));

            var border = new Border { BorderThickness = new Thickness(1) };
            Content = border;
            BindResource(border, Border.BorderBrushProperty, "Brush.T2");

            // Rows are title bar (31 px), pages (all remaining height) and status bar (25 px);
            // MinHeight 400 leaves the page row at least 344 px before the 1-pixel border.
            var mainWindowGrid = new Grid { RowDefinitions = new RowDefinitions("31,*,25") };
            border.Child = mainWindowGrid;
            Register(nameScope, mainWindowGrid, "mainWindowGrid");
            BindResource(mainWindowGrid, Panel.BackgroundProperty, "Brush.F3");

            mainWindowGrid.Children.Add(CreateTitleBar(nameScope));
            mainWindowGrid.Children.Add(CreateTabControl(nameScope));
            mainWindowGrid.Children.Add(CreateStatusBar(nameScope));
            // Added last and placed in row 1, so it shares the tab control's cell; its ZIndex
            // keeps it above the pages.
            mainWindowGrid.Children.Add(CreateElfKeyBoard(nameScope));

            // The scope is attached and completed only after all registrations. The page tags bind
            // to "mainWindowTab" before CreateTabControl registers it, so completing earlier could
            // leave those bindings unresolved.
            NameScope.SetNameScope(this, nameScope);
            nameScope.Complete();
        }

        /// <summary>
        /// Columns are app icon (28 px), page tags (remaining width) and window buttons (250 px).
        /// The transparent background makes the whole grid hit-testable, including the empty gaps
        /// between controls.
        /// </summary>
        private Grid CreateTitleBar(INameScope nameScope)
        {
            var dragTitleGrid = new Grid
            {
                Background = Brushes.Transparent,
                ColumnDefinitions = new ColumnDefinitions("28,*,250")
            };
            Grid.SetRow(dragTitleGrid, 0);
            Register(nameScope, dragTitleGrid, "DragTitleGrid");

            var appImage = new Image { Width = 24, Height = 24 };
            appImage.Bind(Image.SourceProperty, new Binding("ImageSource"));
            dragTitleGrid.Children.Add(appImage);

            var titlePageTagPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(10, 0, 0, 0)
            };
            Register(nameScope, titlePageTagPanel, "TitlePageTagPanel");
            Grid.SetColumn(titlePageTagPanel, 1);
            dragTitleGrid.Children.Add(titlePageTagPanel);

            var titleTextBlock = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 10, 0)
            };
            Register(nameScope, titleTextBlock, "TitleTextBlock");
            // Shows the same MainWindowTitle as the window's Title, because the system title bar
            // that would display it is hidden.
            titleTextBlock.Bind(TextBlock.TextProperty, new Binding("MainWindowTitle"));
            titlePageTagPanel.Children.Add(titleTextBlock);

            // The Tag strings "0" to "6" must match the item order that CreateTabControl adds to
            // the tab control. For example, HkPageTag with "3" pairs with the fourth item, the
            // HkPage tab.
            titlePageTagPanel.Children.Add(CreatePageTag(nameScope, "FavouritesPageTag", "自选", "0"));
            titlePageTagPanel.Children.Add(CreatePageTag(nameScope, "QuotationPageTag", "个股", "1"));
            titlePageTagPanel.Children.Add(CreatePageTag(nameScope, "ChineseMarketPageTag", "沪深京", "2"));
            titlePageTagPanel.Children.Add(CreatePageTag(nameScope, "HkPageTag", "港股", "3"));

            // The USA tag and the USA tab both bind UsaPageIsVisible, so they hide together. The
            // hidden tab keeps its place in the item list, so the higher tags' indices stay valid.
            var usaPageTag = CreatePageTag(nameScope, "UsaPageTag", "美股", "4");
            usaPageTag.Bind(Visual.IsVisibleProperty, new Binding("UsaPageIsVisible"));
            titlePageTagPanel.Children.Add(usaPageTag);

            var stockPickingPageTag = CreatePageTag(nameScope, "StockPickingPageTag", "选股", "5");
            stockPickingPageTag.Bind(Visual.IsVisibleProperty, new Binding("StockPickingPageIsVisible"));
            titlePageTagPanel.Children.Add(stockPickingPageTag);

            titlePageTagPanel.Children.Add(CreatePageTag(nameScope, "FuturesPageTag", "期货", "6"));
            // The trading button sits in the tag panel after the last page tag, but it is a plain
            // command button with no Tag and no link to the tab selection.
            titlePageTagPanel.Children.Add(CreateTradingButton());

            var windowButtonPanel = new StackPanel
            {
                Background = Brushes.Transparent,
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right
            };
            Grid.SetColumn(windowButtonPanel, 2);
            dragTitleGrid.Children.Add(windowButtonPanel);

            var versionTextBlock = new TextBlock
            {
                Margin = new Thickness(0, 0, 20, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            BindResource(versionTextBlock, TextBlock.ForegroundProperty, "Brush.Cyan7");
            versionTextBlock.Bind(TextBlock.TextProperty, new Binding("AppVersion"));
            windowButtonPanel.Children.Add(versionTextBlock);

            // Unlike the maximize and close icons, the settings and minimize icons are set
            // non-focusable.
            var settingIcon = new PrivotecIcon { Focusable = false };
            BindResource(settingIcon, PrivotecIcon.IconHoverBackProperty, "Brush.F4");
            BindResource(settingIcon, PrivotecIcon.IconHoverFillProperty, "Brush.C4");
            BindResource(settingIcon, PrivotecIcon.IconGeometryProperty, "DrawingGroup.System.Setting");
            settingIcon.Bind(Button.CommandProperty, new Binding("OpenSystemSettingCommand"));
            windowButtonPanel.Children.Add(settingIcon);

            var minimizeIcon = new PrivotecIcon { Focusable = false };
            BindResource(minimizeIcon, PrivotecIcon.IconGeometryProperty, "DrawingGroup.MinBtn");
            minimizeIcon.Bind(Button.CommandProperty, new Binding("MinimizeCommand"));
            windowButtonPanel.Children.Add(minimizeIcon);

            // The icon geometry key follows the owning Window's WindowState through the converter
            // resource, so the button's glyph changes as the window state changes. The converter
            // is looked up once here; if the lookup finds nothing, the cast yields null and the
            // state is bound without conversion.
            var maximizeIcon = new PrivotecIcon();
            maximizeIcon.Bind(PrivotecIcon.IconGeometryKeyProperty, new Binding("WindowState")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(Window) },
                Converter = this.FindResource("WindowStateIconGeometryKey_C") as IValueConverter
            });
            maximizeIcon.Bind(Button.CommandProperty, new Binding("MaxmizeOrNormalCommand"));
            windowButtonPanel.Children.Add(maximizeIcon);

            var closeIcon = new PrivotecIcon();
            BindResource(closeIcon, PrivotecIcon.IconGeometryProperty, "DrawingGroup.CloseBtn");
            BindResource(closeIcon, PrivotecIcon.IconHoverBackProperty, "Brush.ControlRise");
            closeIcon.Bind(Button.CommandProperty, new Binding("CloseCommand"));
            windowButtonPanel.Children.Add(closeIcon);

            return dragTitleGrid;
        }

        /// <summary>
        /// Each tag's checked state comes from two values: the tab control's SelectedIndex and the
        /// tag's own Tag string. The PageTagVisible_C resource converter combines the pair, so the
        /// highlighted tag follows whichever page is selected. No handler here changes the tab
        /// selection when a tag is clicked.
        /// </summary>
        private PageTag CreatePageTag(INameScope nameScope, string name, string content, string tag)
        {
            var pageTag = new PageTag { Content = content, Tag = tag };
            Register(nameScope, pageTag, name);

            var isChecked = new MultiBinding
            {
                Converter = this.FindResource("PageTagVisible_C") as IMultiValueConverter
            };
            isChecked.Bindings.Add(new Binding
            {
                ElementName = "mainWindowTab",
                Path = "SelectedIndex",
                NameScope = new WeakReference<INameScope?>(nameScope)
            });
            isChecked.Bindings.Add(new Binding
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.Self),
                Path = "Tag"
            });
            pageTag.Bind(ToggleButton.IsCheckedProperty, isChecked);
            return pageTag;
        }

        /// <summary>
        /// Static button whose look is set by two local styles instead of a theme resource. The
        /// base style flattens it to a transparent, borderless 14-point button. The second style
        /// reaches into the template's ContentPresenter on pointerover, keeping the hover
        /// background transparent and turning the text white.
        /// </summary>
        private static Button CreateTradingButton()
        {
            var tradingButton = new Button { Content = "交易" };
            tradingButton.Bind(Button.CommandProperty, new Binding("TradingCommand"));
            tradingButton.Bind(Visual.IsVisibleProperty, new Binding("TradingButtonIsVisible"));
            tradingButton.Classes.Add("DarkTheme");
            tradingButton.Styles.Add(new Style(x => x.OfType<Button>())
            {
                Setters =
                {
                    new Setter(TemplatedControl.BackgroundProperty, Brushes.Transparent),
                    new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0)),
                    new Setter(TemplatedControl.FontSizeProperty, 14d),
                    new Setter(Layoutable.MarginProperty, new Thickness(3, 0, 0, 0)),
                    new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center),
                    new Setter(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center)
                }
            });
            tradingButton.Styles.Add(new Style(x => x.OfType<Button>().Class(":pointerover").Template().OfType<ContentPresenter>())
            {
                Setters =
                {
                    new Setter(ContentPresenter.BackgroundProperty, Brushes.Transparent),
                    new Setter(TextBlock.ForegroundProperty, Brushes.White)
                }
            });
            return tradingButton;
        }

        /// <summary>
        /// SelectedIndex is bound to SelectedTabIndex, and the page tags read this control's
        /// SelectedIndex by the name registered here. The items are added in the 0 to 6 order that
        /// the tag Tags assume.
        /// </summary>
        private static NoHeaderTabControl CreateTabControl(INameScope nameScope)
        {
            var mainWindowTab = new NoHeaderTabControl { BorderThickness = new Thickness(0, 0, 0, 1) };
            Register(nameScope, mainWindowTab, "mainWindowTab");
            Grid.SetRow(mainWindowTab, 1);
            mainWindowTab.Bind(SelectingItemsControl.SelectedIndexProperty, new Binding("SelectedTabIndex"));

            // The favourites page and the stock-picking page get no explicit view model. They
            // inherit the window's DataContext, while the other pages receive a child view model
            // through WithParentViewModel.
            var favouritesPage = new FavouritesPage();
            Register(nameScope, favouritesPage, "FavouritesPage");
            mainWindowTab.Items.Add(new TabItem { Header = "自选", Content = favouritesPage });

            var securityTab = new TabItem { Header = "个股" };
            Register(nameScope, securityTab, "securityTab");
            securityTab.Content = WithParentViewModel(new QuotePanel(), "QuoteViewModel");
            mainWindowTab.Items.Add(securityTab);

            mainWindowTab.Items.Add(new TabItem
            {
                Header = "沪深",
                Content = WithParentViewModel(new ChineseMarketPage(), "ChinesePageViewModel")
            });

            mainWindowTab.Items.Add(new TabItem
            {
                Header = "港股",
                Content = WithParentViewModel(new HkPage(), "HKPageViewModel")
            });

            var usaTab = new TabItem { Header = "美股" };
            usaTab.Bind(Visual.IsVisibleProperty, new Binding("UsaPageIsVisible"));
            usaTab.Content = WithParentViewModel(new UsaPage(), "UsaPageViewModel");
            mainWindowTab.Items.Add(usaTab);

            var stockPickingTab = new TabItem { Header = "选股" };
            stockPickingTab.Bind(Visual.IsVisibleProperty, new Binding("StockPickingPageIsVisible"));
            stockPickingTab.Content = new StockPickingPage();
            mainWindowTab.Items.Add(stockPickingTab);

            mainWindowTab.Items.Add(new TabItem
            {
                Header = "期货",
                Content = WithParentViewModel(new FuturesPage(), "FuturesPageViewModel")
            });

            return mainWindowTab;
        }

        /// <summary>
        /// The page's own DataContext cannot bind to a path on itself, since that would read the
        /// value it is setting. The path is therefore resolved against the nearest Control
        /// ancestor's inherited DataContext. For example, "DataContext.HKPageViewModel" selects the
        /// HKPageViewModel property of the view model that ancestor inherits.
        /// </summary>
        private static T WithParentViewModel<T>(T page, string viewModelName) where T : Control
        {
            page.Bind(StyledElement.DataContextProperty, AncestorBinding(typeof(Control), "DataContext." + viewModelName));
            return page;
        }

        /// <summary>
        /// Right-docked children stack inward from the right edge in the order they are added:
        /// time, connection, search, separator, help, separator, feedback. The index column is
        /// added last, so LastChildFill gives it all remaining width whatever its Dock value.
        /// </summary>
        private DockPanel CreateStatusBar(INameScope nameScope)
        {
            var statusBar = new DockPanel { LastChildFill = true };
            Grid.SetRow(statusBar, 2);
            BindResource(statusBar, Panel.BackgroundProperty, "Brush.F2");

            var timeTextBlock = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                Padding = new Thickness(8, 0, 4, 0)
            };
            // CurTime is shown as 24-hour time with seconds, for example 09:30:05.
            timeTextBlock.Bind(TextBlock.TextProperty, new Binding("CurTime") { StringFormat = "{0:HH:mm:ss}" });
            DockPanel.SetDock(timeTextBlock, Dock.Right);
            statusBar.Children.Add(timeTextBlock);

            var connectedIcon = CreateStatusIcon();
            connectedIcon.Margin = new Thickness(8, 0, 0, 0);
            // The connection and search icons use code-behind Click handlers rather than command
            // bindings. The connection icon is also forced visible.
            connectedIcon.Click += ConnectedClick;
            connectedIcon.IsVisible = true;
            BindResource(connectedIcon, PrivotecIcon.IconGeometryProperty, "DrawingGroup.Connected");
            statusBar.Children.Add(connectedIcon);

            var searchIcon = CreateStatusIcon();
            searchIcon.Click += SearchClick;
            BindResource(searchIcon, PrivotecIcon.IconGeometryProperty, "DrawingGroup.StockWarn.Search");
            statusBar.Children.Add(searchIcon);

            // Each separator binds the same visibility path as the item to its left, so it
            // disappears along with that item.
            statusBar.Children.Add(CreateSeparator("HelpCenterVisible"));

            var helpCenterGrid = new Grid
            {
                VerticalAlignment = VerticalAlignment.Center,
                Cursor = new Cursor(StandardCursorType.Hand)
            };
            DockPanel.SetDock(helpCenterGrid, Dock.Right);
            statusBar.Children.Add(helpCenterGrid);

            var helpCenterTextBlock = new TextBlock { Text = "帮助中心" };
            helpCenterTextBlock.PointerPressed += OpenHelpCenter;
            helpCenterTextBlock.Bind(Visual.IsVisibleProperty, new Binding("HelpCenterVisible"));
            helpCenterGrid.Children.Add(helpCenterTextBlock);

            // A 6-by-6 dot pinned to the top-right of the help text. Its -5 right margin lets it
            // extend 5 px past the grid's right edge.
            var newVersionPoint = new Path
            {
                Stretch = Stretch.UniformToFill,
                Margin = new Thickness(0, 2, -5, 0),
                Width = 6,
                Height = 6,
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Top
            };
            newVersionPoint.Bind(Visual.IsVisibleProperty, new Binding("IsShowNewVersionPoint"));
            BindResource(newVersionPoint, Shape.FillProperty, "Brush.Red6");
            BindResource(newVersionPoint, Path.DataProperty, "DrawingGroup.Wundow.UnSave");
            helpCenterGrid.Children.Add(newVersionPoint);

            statusBar.Children.Add(CreateSeparator("FeedBackIsVisible"));

            // The feedback text uses a fixed brush instead of a theme resource, so it keeps its
            // colour across themes.
            var feedBackTextBlock = new TextBlock
            {
                Text = "反馈",
                Cursor = new Cursor(StandardCursorType.Hand),
                Foreground = new ImmutableSolidColorBrush(0xFFE1783F),
                VerticalAlignment = VerticalAlignment.Center
            };
            DockPanel.SetDock(feedBackTextBlock, Dock.Right);
            feedBackTextBlock.PointerPressed += FeedBackPointerPressed;
            feedBackTextBlock.Bind(Visual.IsVisibleProperty, new Binding("FeedBackIsVisible"));
            statusBar.Children.Add(feedBackTextBlock);

            // The column's DataContext is BottomIndexColumnViewModel; the items read it through
            // WrapPanelBinding, not through their own DataContext.
            var bottomIndexColumn = new DataWrapPanel { Margin = new Thickness(40, 3, 40, 3) };
            Register(nameScope, bottomIndexColumn, "BottomIndexColumn");
            bottomIndexColumn.Bind(StyledElement.DataContextProperty, new Binding("BottomIndexColumnViewModel"));
            DockPanel.SetDock(bottomIndexColumn, Dock.Left);
            // Builds exactly four items, and item i binds element i of BottomIndexColumnWatchDatas
            // and Securities. The view model is expected to supply at least four entries in each.
            for (var index = 0; index < 4; index++)
            {
                bottomIndexColumn.Children.Add(CreateBottomIndexItem(index));
            }
            statusBar.Children.Add(bottomIndexColumn);

            return statusBar;
        }

        private static PrivotecIcon CreateStatusIcon()
        {
            var icon = new PrivotecIcon
            {
                IconHoverBack = Brushes.Transparent,
                VerticalContentAlignment = VerticalAlignment.Center,
                Cursor = new Cursor(StandardCursorType.Hand),
                Height = 16,
                Width = 16
            };
            BindResource(icon, PrivotecIcon.IconFillProperty, "Brush.C2");
            BindResource(icon, PrivotecIcon.IconHoverFillProperty, "Brush.T3");
            DockPanel.SetDock(icon, Dock.Right);
            return icon;
        }

        private static Rectangle CreateSeparator(string visibilityPath)
        {
            var separator = new Rectangle
            {
                Width = 1,
                Height = 13,
                Margin = new Thickness(8, 0, 8, 0),
                Opacity = 0.3,
                VerticalAlignment = VerticalAlignment.Center
            };
            BindResource(separator, Shape.FillProperty, "Brush.C2");
            DockPanel.SetDock(separator, Dock.Right);
            separator.Bind(Visual.IsVisibleProperty, new Binding(visibilityPath));
            return separator;
        }

        /// <summary>
        /// Every path here resolves against the enclosing DataWrapPanel's DataContext. EnableList
        /// is read once (OneTime), so later changes to it are ignored, and the watch data follows
        /// its source one way.
        /// </summary>
        private static DataWrapPanelItem CreateBottomIndexItem(int index)
        {
            var item = new DataWrapPanelItem
            {
                ItemMargin = new Thickness(0, 0, 8, 0),
                ItemControlPadding = new Thickness(0, 0, 22, 0),
                Background = Brushes.Transparent
            };
            item.Bind(DataWrapPanelItem.EnabledListProperty, WrapPanelBinding("EnableList", BindingMode.OneTime));
            item.Bind(DataWrapPanelItem.ItemsProperty, WrapPanelBinding($"BottomIndexColumnWatchDatas[{index}]", BindingMode.OneWay));
            item.Bind(PrivotecControl.SecurityProperty, WrapPanelBinding($"Securities[{index}]"));
            item.Bind(PrivotecControl.SecurityChangeProperty, WrapPanelBinding("RefreshBottomIndexColumnCommand"));
            // Only the first item carries the stop-refresh and market-changed commands, so they
            // are bound once for the whole row. Start-refresh, security and the pointer commands
            // are bound on all four items.
            if (index == 0)
            {
                item.Bind(PrivotecControl.StopRefreshDataCommandProperty, WrapPanelBinding("StopRefreshDataHandleCommand"));
                item.Bind(PrivotecControl.MarketChangedCommandProperty, WrapPanelBinding("MarketChangedHandleCommand"));
            }
            item.Bind(PrivotecControl.StartRefreshDataCommandProperty, WrapPanelBinding("StartRefreshDataHandleCommand"));
            AddCommandTrigger(item, "PointerPressed", WrapPanelBinding("BottomIndexColumnPointerPressedCommand"));
            AddCommandTrigger(item, "PointerEntered", WrapPanelBinding("BottomIndexColumnPointerEnterCommand"));
            return item;
        }

        /// <summary>
        /// Overlays the pages' row at its bottom-right corner. IsOpen resolves against the
        /// element's own DataContext, which is set to ElfKeyBoardViewModel, so it is that view
        /// model's flag.
        /// </summary>
        private static ElfKeyBoard CreateElfKeyBoard(INameScope nameScope)
        {
            var elfKeyBoard = new ElfKeyBoard
            {
                VerticalAlignment = VerticalAlignment.Bottom,
                HorizontalAlignment = HorizontalAlignment.Right,
                ZIndex = 999
            };
            Register(nameScope, elfKeyBoard, "elfKeyBoard");
            Grid.SetRow(elfKeyBoard, 1);
            elfKeyBoard.Bind(StyledElement.DataContextProperty, new Binding("ElfKeyBoardViewModel"));
            elfKeyBoard.Bind(Visual.IsVisibleProperty, new Binding("IsOpen"));
            return elfKeyBoard;
        }

        /// <summary>
        /// The default mode defers to each target property's default binding mode; the callers pass
        /// OneTime or OneWay where they need a fixed mode.
        /// </summary>
        private static Binding WrapPanelBinding(string path, BindingMode mode = BindingMode.Default)
        {
            var binding = AncestorBinding(typeof(DataWrapPanel), "DataContext." + path);
            binding.Mode = mode;
            return binding;
        }

        /// <summary>
        /// The binding walks up from its target to the first ancestor of the given type and reads
        /// the path from there; it stays unresolved until such an ancestor exists in the tree.
        /// </summary>
        private static Binding AncestorBinding(Type ancestorType, string path)
        {
            return new Binding(path)
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = ancestorType }
            };
        }

        /// <summary>
        /// Maps an event, named by string, to a command through an interaction behavior. The
        /// command binding is anchored to the target because the action itself is not in the visual
        /// tree, so relative and DataContext paths resolve from the target. With
        /// PassEventArgsToCommand set, the command receives the event args, for example the
        /// KeyEventArgs of KeyUp.
        /// </summary>
        private static void AddCommandTrigger(Control target, string eventName, IBinding command)
        {
            var trigger = new EventTriggerBehavior { EventName = eventName };
            var action = new InvokeCommandAction { PassEventArgsToCommand = true };
            action.Bind(InvokeCommandAction.CommandProperty, command, target);
            trigger.Actions.Add(action);
            Interaction.GetBehaviors(target).Add(trigger);
        }

        /// <summary>
        /// Binds through a resource observable rather than a one-time lookup, so the property
        /// follows later changes to the resource, such as a theme switch replacing a brush.
        /// </summary>
        private static void BindResource(StyledElement element, AvaloniaProperty property, string key)
        {
            element.Bind(property, element.GetResourceObservable(key));
        }

        /// <summary>
        /// Sets Name and registers the element in the given scope under that same name, so one
        /// string serves both for control lookup and for ElementName bindings. Names must be unique
        /// within the scope.
        /// </summary>
        private static void Register(INameScope nameScope, StyledElement element, string name)
        {
            element.Name = name;
            nameScope.Register(name, element);
        }
    }

}
