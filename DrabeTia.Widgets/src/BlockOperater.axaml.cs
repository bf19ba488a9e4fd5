/*
 * Builds the whole dialog in code: window settings, shared button styles, a borderless title bar,
 * a two-column grid with the group list and the selected group's stocks, a settings area, OK and
 * Cancel buttons, and a stock-search popup. Most data reaches the controls through bindings on the
 * window's data context: BlockList, SelectedBlock, SecurityList, the three scroll values and
 * SelectorItems. User actions are routed to the window's handlers for creating a group, clearing
 * the list, adding a stock, scrolling, OK and cancel. Every control that later code must look up
 * is registered in one NameScope, which is attached to the window and completed only after all
 * controls exist.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Controls.Templates;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using Privotec.Core;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.Input;
using DrabeTia.UI.ViewBase;

#nullable enable
namespace DrabeTia.Widgets;

public partial class BlockOperater : WindowImplBase, IHotKey
{
	/// <summary>
	/// Expects a newly created window; serviceProvider is not used.
	/// </summary>
	internal static void BuildLayout(IServiceProvider serviceProvider, BlockOperater window)
	{
		// Collects every named control; it is attached to the window only at the end, after all
		// registrations.
		var nameScope = new NameScope();

		// Width is fixed at 580 and the height follows the content, so the fixed heights of the
		// lists below decide how tall the dialog is.
		window.Width = 580.0;
		window.SizeToContent = SizeToContent.Height;
		window.ShowInTaskbar = false;
		window.Bind(TemplatedControl.FontFamilyProperty, new DynamicResourceExtension("FontFamily.Default"));
		window.Bind(TemplatedControl.BackgroundProperty, new DynamicResourceExtension("Brush.F2"));
		// With no system decorations there is no OS title bar or close box, so the custom title
		// bar below provides the caption and the only close control.
		window.SystemDecorations = SystemDecorations.None;
		window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
		window.Topmost = true;
		window.Title = "板块管理";

		var resources = (ResourceDictionary)window.Resources;
		resources.Add("reverseConverter", new ReverseBooleanConverter());
		resources.Add("notSelfConverter", new NotSelfStockConverter());

		// Applies to every Button with the "normal" class: the add, clear, new and cancel buttons,
		// but not OK.
		var normalButtonStyle = new Style(x => x.OfType<Button>().Class("normal"));
		normalButtonStyle.Setters.Add(new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center));
		normalButtonStyle.Setters.Add(new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Center));
		normalButtonStyle.Setters.Add(new Setter(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center));
		normalButtonStyle.Setters.Add(new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));
		// FindResource is resolved once here, while the background setter below uses a dynamic
		// resource that keeps tracking the resource.
		normalButtonStyle.Setters.Add(new Setter(TemplatedControl.BorderBrushProperty, window.FindResource("Brush.L2")));
		normalButtonStyle.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, window.FindResource("Brush.C2")));
		normalButtonStyle.Setters.Add(new Setter(TemplatedControl.FontSizeProperty, 14.0));
		normalButtonStyle.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, new DynamicResourceExtension("Brush.L1")));
		window.Styles.Add(normalButtonStyle);

		// Matches only when both the class and the :pointerover pseudo-class are present, so it
		// swaps the background only while the pointer is over a normal button.
		var normalButtonHoverStyle = new Style(x => x.OfType<Button>().Class("normal").Class(":pointerover"));
		normalButtonHoverStyle.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, new DynamicResourceExtension("Brush.L2")));
		window.Styles.Add(normalButtonHoverStyle);

		var textBlockStyle = new Style(x => x.OfType<TextBlock>());
		textBlockStyle.Setters.Add(new Setter(TextBlock.FontSizeProperty, 14.0));
		window.Styles.Add(textBlockStyle);

		var rootBorder = new Border
		{
			BorderThickness = new Thickness(1.0, 1.0, 1.0, 1.0)
		};
		rootBorder.Bind(Border.BorderBrushProperty, new DynamicResourceExtension("Brush.C4"));
		window.Content = rootBorder;

		var rootGrid = new Grid();
		// Row 0 is the 32 px title bar; row 1 gets the rest of the height for the body.
		rootGrid.RowDefinitions.Add(new RowDefinition(new GridLength(32.0, GridUnitType.Pixel)));
		rootGrid.RowDefinitions.Add(new RowDefinition(new GridLength(1.0, GridUnitType.Star)));
		rootBorder.Child = rootGrid;

		// Title bar
		var titleBar = new Grid();
		titleBar.Bind(Panel.BackgroundProperty, new DynamicResourceExtension("Brush.L1"));
		// Columns are 32 px for the icon, star width for the caption and 50 px for the close icon.
		titleBar.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(32.0, GridUnitType.Pixel)));
		titleBar.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(1.0, GridUnitType.Star)));
		titleBar.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(50.0, GridUnitType.Pixel)));
		rootGrid.Children.Add(titleBar);

		var titleImage = new Image
		{
			Name = "titleImage",
			Width = 24.0,
			Height = 24.0
		};
		nameScope.Register("titleImage", titleImage);
		titleBar.Children.Add(titleImage);

		var title = new TextBlock
		{
			Name = "title"
		};
		nameScope.Register("title", title);
		Grid.SetColumn(title, 1);
		// This binding resolves against the data context, not the window's own Title property set
		// above.
		title.Bind(TextBlock.TextProperty, new Binding("Title"));
		title.FontSize = 14.0;
		title.Margin = new Thickness(10.0, 0.0, 0.0, 0.0);
		title.VerticalAlignment = VerticalAlignment.Center;
		titleBar.Children.Add(title);

		var closePanel = new StackPanel
		{
			Background = new ImmutableSolidColorBrush(16777215u),
			Orientation = Orientation.Horizontal,
			HorizontalAlignment = HorizontalAlignment.Right
		};
		Grid.SetColumn(closePanel, 2);
		titleBar.Children.Add(closePanel);

		var closeIcon = new PrivotecIcon();
		closeIcon.Bind(PrivotecIcon.IconGeometryProperty, new DynamicResourceExtension("DrawingGroup.CloseBtn"));
		closeIcon.Bind(PrivotecIcon.IconHoverBackProperty, new DynamicResourceExtension("Brush.ControlRise"));
		// Shares the Cancel button's handler, so closing from the title bar acts the same as
		// pressing Cancel.
		closeIcon.Click += window.CancelSelected;
		closePanel.Children.Add(closeIcon);

		// Body
		var body = new StackPanel();
		Grid.SetRow(body, 1);
		rootGrid.Children.Add(body);

		// Width split example: 580 minus 2 for the root border and 24 for this margin leaves 554,
		// so the columns get 2/5 = 221.6 and 3/5 = 332.4.
		var blockGrid = new Grid
		{
			ColumnDefinitions = new ColumnDefinitions("2*,3*"),
			RowDefinitions = new RowDefinitions("*,*"),
			Margin = new Thickness(12.0, 12.0, 12.0, 12.0)
		};
		body.Children.Add(blockGrid);

		var blockHeader = new Grid();
		blockGrid.Children.Add(blockHeader);

		blockHeader.Children.Add(new TextBlock
		{
			Text = "已有板块",
			VerticalAlignment = VerticalAlignment.Center
		});

		var newBlockButton = new Button
		{
			Content = "新建",
			HorizontalAlignment = HorizontalAlignment.Right,
			Margin = new Thickness(0.0, 0.0, 3.0, 0.0)
		};
		newBlockButton.Classes.Add("normal");
		// The handler name is kept as the window declares it.
		newBlockButton.Click += window.CreatNewBlock;
		blockHeader.Children.Add(newBlockButton);

		var blockList = new ListBox();
		Grid.SetRow(blockList, 1);
		blockList.Classes.Add("DarkTheme");
		blockList.Name = "block_list";
		nameScope.Register("block_list", blockList);
		blockList.BorderThickness = new Thickness(1.0, 1.0, 1.0, 1.0);
		blockList.Bind(ItemsControl.ItemsSourceProperty, new Binding("BlockList"));
		// OneWayToSource only pushes the user's selection into SelectedBlock; a value set on
		// SelectedBlock never changes the list's selection.
		blockList.Bind(SelectingItemsControl.SelectedItemProperty, new Binding("SelectedBlock")
		{
			Mode = BindingMode.OneWayToSource
		});
		blockList.AutoScrollToSelectedItem = true;
		blockList.SelectionMode = SelectionMode.Single;
		// 302 matches the stock column: a 300 px dock plus a 1 px border on top and bottom gives
		// 302, so both lists end on the same line.
		blockList.Height = 302.0;
		blockList.Margin = new Thickness(0.0, 4.0, 6.0, 0.0);
		blockList.Background = new ImmutableSolidColorBrush(16777215u);
		blockList.ItemsPanel = new FuncTemplate<Panel>(() => new StackPanel());
		// Each BlockStockItem is drawn with the row BuildBlockItem makes.
		blockList.DataTemplates.Add(new FuncDataTemplate<BlockStockItem>((_, _) => window.BuildBlockItem()));
		blockGrid.Children.Add(blockList);

		var securityHeader = new Grid();
		Grid.SetColumn(securityHeader, 1);
		blockGrid.Children.Add(securityHeader);

		securityHeader.Children.Add(new TextBlock
		{
			Text = "已添加板块个股",
			Margin = new Thickness(6.0, 0.0, 0.0, 0.0)
		});

		var securityButtons = new StackPanel
		{
			Orientation = Orientation.Horizontal,
			HorizontalAlignment = HorizontalAlignment.Right
		};
		securityHeader.Children.Add(securityButtons);

		var clearButton = new Button
		{
			Content = "清空"
		};
		clearButton.Classes.Add("normal");
		clearButton.Click += window.ClearSecurityList;
		// This button and the add button are not focusable, so clicking them leaves keyboard focus
		// where it was.
		clearButton.Focusable = false;
		securityButtons.Children.Add(clearButton);

		var addButton = new Button
		{
			Content = "添加",
			Margin = new Thickness(6.0, 0.0, 0.0, 0.0)
		};
		addButton.Classes.Add("normal");
		addButton.Click += window.AddSecurity;
		addButton.Focusable = false;
		securityButtons.Children.Add(addButton);

		var securityBorder = new Border
		{
			Margin = new Thickness(6.0, 4.0, 0.0, 0.0),
			Background = new ImmutableSolidColorBrush(16777215u),
			BorderThickness = new Thickness(1.0, 1.0, 1.0, 1.0)
		};
		Grid.SetRow(securityBorder, 1);
		Grid.SetColumn(securityBorder, 1);
		securityBorder.Bind(Border.BorderBrushProperty, new DynamicResourceExtension("Brush.F4"));
		blockGrid.Children.Add(securityBorder);

		// LastChildFill makes the list box, added last, take all the width the scroll bar leaves.
		var securityDock = new DockPanel
		{
			LastChildFill = true,
			Height = 300.0
		};
		// Wheel input over the list is handled by the window's own handler, because the list's
		// built-in scroll bars are turned off below.
		securityDock.PointerWheelChanged += window.DockPanel_PointerWheelChanged;
		securityBorder.Child = securityDock;

		var scrollBar = new ScrollBar();
		DockPanel.SetDock(scrollBar, Dock.Right);
		scrollBar.Visibility = ScrollBarVisibility.Auto;
		scrollBar.AllowAutoHide = false;
		// The scroll bar is driven only by the bound ScrollValue, ScrollViewportSize and
		// MaxScrollValue, and drags reach the window through its Scroll event, so scrolling the
		// stock list is done by that code, not by a ScrollViewer.
		scrollBar.Bind(RangeBase.ValueProperty, new Binding("ScrollValue"));
		scrollBar.Bind(ScrollBar.ViewportSizeProperty, new Binding("ScrollViewportSize"));
		scrollBar.Scroll += window.ScrollBar_Scroll;
		scrollBar.Bind(RangeBase.MaximumProperty, new Binding("MaxScrollValue"));
		scrollBar.Minimum = 0.0;
		securityDock.Children.Add(scrollBar);

		var securityListBox = new NoneKeyListBox
		{
			Name = "securityListBox"
		};
		nameScope.Register("securityListBox", securityListBox);
		securityListBox.Background = new ImmutableSolidColorBrush(16777215u);
		// Both scroll bars are turned off so that the external scroll bar above is the only
		// scrolling control for this list.
		ScrollViewer.SetHorizontalScrollBarVisibility(securityListBox, ScrollBarVisibility.Disabled);
		ScrollViewer.SetVerticalScrollBarVisibility(securityListBox, ScrollBarVisibility.Disabled);
		securityListBox.Bind(ItemsControl.ItemsSourceProperty, new Binding("SecurityList"));
		securityListBox.Focusable = false;
		securityListBox.IsItemsChangedGetFocus = false;
		securityListBox.DataTemplates.Add(new FuncDataTemplate<CodeListItem>((_, _) => window.BuildSecurityItem()));
		securityDock.Children.Add(securityListBox);

		// Other settings
		body.Children.Add(new TextBlock
		{
			Text = "其他设置：",
			Margin = new Thickness(12.0, -2.0, 0.0, 0.0),
			FontSize = 12.0
		});

		var settingsBorder = new Border
		{
			Margin = new Thickness(12.0, 4.0, 12.0, 0.0),
			BorderThickness = new Thickness(1.0, 1.0, 1.0, 1.0),
			BorderBrush = window.FindResource("Brush.L2") as IBrush
		};
		body.Children.Add(settingsBorder);

		var settingsGrid = new Grid
		{
			ColumnDefinitions = new ColumnDefinitions("*,*"),
			RowDefinitions = new RowDefinitions("*,Auto")
		};
		settingsBorder.Child = settingsGrid;

		// Neither option box has a binding, so code must reach them through their registered
		// names.
		var settingTop = new PrivotecCheckBox
		{
			Name = "setting_top"
		};
		nameScope.Register("setting_top", settingTop);
		settingTop.Content = "新加入分组的股票，出现在列表的顶部";
		settingTop.Margin = new Thickness(4.0, 12.0, 0.0, 4.0);
		settingTop.FontSize = 12.0;
		settingTop.Focusable = false;
		settingsGrid.Children.Add(settingTop);

		var settingRise = new PrivotecCheckBox
		{
			Name = "setting_rise"
		};
		nameScope.Register("setting_rise", settingRise);
		settingRise.Content = "分组名称后，展示分组股票平均涨幅";
		Grid.SetColumn(settingRise, 1);
		settingRise.Margin = new Thickness(12.0, 12.0, 0.0, 4.0);
		settingRise.FontSize = 12.0;
		settingRise.Focusable = false;
		settingsGrid.Children.Add(settingRise);

		var settingTopComment = new TextBlock
		{
			Text = "注：取消勾选后出现在底部",
			Margin = new Thickness(26.0, 0.0, 0.0, 4.0),
			FontSize = 12.0
		};
		// The notes sit in the Auto row under their boxes; 26 − 4 and 34 − 12 both give 22, so
		// each note is indented 22 px more than the option box above it.
		Grid.SetRow(settingTopComment, 1);
		settingTopComment.Bind(TextBlock.ForegroundProperty, new DynamicResourceExtension("Brush.C3"));
		settingsGrid.Children.Add(settingTopComment);

		var settingRiseComment = new TextBlock
		{
			Name = "settingRiseComment"
		};
		nameScope.Register("settingRiseComment", settingRiseComment);
		settingRiseComment.Text = "注：每隔8秒计算一次平均涨幅";
		Grid.SetRow(settingRiseComment, 1);
		Grid.SetColumn(settingRiseComment, 1);
		settingRiseComment.Margin = new Thickness(34.0, 0.0, 0.0, 4.0);
		settingRiseComment.FontSize = 12.0;
		settingRiseComment.Bind(TextBlock.ForegroundProperty, new DynamicResourceExtension("Brush.C3"));
		settingsGrid.Children.Add(settingRiseComment);

		// Dialog buttons
		var dialogButtons = new StackPanel
		{
			Orientation = Orientation.Horizontal,
			HorizontalAlignment = HorizontalAlignment.Right,
			Margin = new Thickness(0.0, 12.0, 0.0, 12.0)
		};
		body.Children.Add(dialogButtons);

		var okButton = new Button
		{
			Name = "ok_button"
		};
		nameScope.Register("ok_button", okButton);
		okButton.Content = "确定";
		okButton.FontSize = 14.0;
		okButton.Width = 80.0;
		okButton.HorizontalContentAlignment = HorizontalAlignment.Center;
		okButton.Bind(TemplatedControl.BorderBrushProperty, new DynamicResourceExtension("Brush.L2"));
		// OK uses its own local styles instead of the "normal" class, so its colours come from the
		// Brush.T2 and Brush.T3 resources.
		okButton.Click += window.OkSelected;
		okButton.Margin = new Thickness(5.0, 0.0, 0.0, 0.0);

		// Local styles on the button itself: one for the hover state and one for the normal state,
		// both also setting the foreground that the button's text inherits.
		var okHoverStyle = new Style(x => x.OfType<Button>().Class(":pointerover"));
		okHoverStyle.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, new DynamicResourceExtension("Brush.T3")));
		okHoverStyle.Setters.Add(new Setter(TextBlock.ForegroundProperty, new DynamicResourceExtension("Brush.C1")));
		okButton.Styles.Add(okHoverStyle);

		var okStyle = new Style(x => x.OfType<Button>());
		okStyle.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, new DynamicResourceExtension("Brush.T2")));
		okStyle.Setters.Add(new Setter(TextBlock.ForegroundProperty, new DynamicResourceExtension("Brush.C2")));
		okButton.Styles.Add(okStyle);
		dialogButtons.Children.Add(okButton);

		var cancelButton = new Button
		{
			Content = "取消"
		};
		cancelButton.Classes.Add("normal");
		cancelButton.Width = 80.0;
		cancelButton.Click += window.CancelSelected;
		cancelButton.Margin = new Thickness(5.0, 0.0, 5.0, 0.0);
		dialogButtons.Children.Add(cancelButton);

		// Security selector popup
		var popupSelector = new Popup
		{
			Name = "popup_selector"
		};
		nameScope.Register("popup_selector", popupSelector);
		popupSelector.Placement = PlacementMode.Right;
		popupSelector.Width = 300.0;
		popupSelector.Topmost = true;
		// Light dismiss closes the popup when the user clicks outside it.
		popupSelector.IsLightDismissEnabled = true;
		body.Children.Add(popupSelector);

		var popupBorder = new Border
		{
			BorderThickness = new Thickness(1.0, 1.0, 1.0, 1.0)
		};
		popupBorder.Bind(Border.BorderBrushProperty, new DynamicResourceExtension("Brush.C4"));
		popupBorder.Bind(Border.BackgroundProperty, new DynamicResourceExtension("Brush.F2"));
		popupSelector.Child = popupBorder;

		var popupPanel = new StackPanel
		{
			Margin = new Thickness(0.0, -1.0, 0.0, 0.0)
		};
		popupBorder.Child = popupPanel;

		// Search input for the popup; it is registered as input_text so code in the window can
		// read it.
		var inputText = new TextBox();
		inputText.Classes.Add("DarkTheme");
		inputText.Name = "input_text";
		nameScope.Register("input_text", inputText);
		inputText.FontWeight = FontWeight.Bold;
		inputText.FontSize = 14.0;
		inputText.Height = 30.0;
		popupPanel.Children.Add(inputText);

		var selectorScrollViewer = new PrivotecScrollViewer
		{
			VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
			Height = 400.0,
			Focusable = false
		};
		popupPanel.Children.Add(selectorScrollViewer);

		// Not focusable, so keyboard focus stays in the search box while the results are shown.
		var securitiesList = new ListBox
		{
			Name = "securities_list"
		};
		nameScope.Register("securities_list", securitiesList);
		securitiesList.Classes.Add("DarkTheme");
		securitiesList.Bind(ItemsControl.ItemsSourceProperty, new Binding("SelectorItems"));
		securitiesList.Focusable = false;
		securitiesList.ItemsPanel = new FuncTemplate<Panel>(() => new StackPanel());
		// Each SelectorDisplaySecurity item is drawn with the row BuildBlockStockItem makes.
		securitiesList.DataTemplates.Add(new FuncDataTemplate<SelectorDisplaySecurity>((_, _) => window.BuildBlockStockItem()));
		selectorScrollViewer.Content = securitiesList;

		// The scope is attached only after every control is registered; Complete then marks it
		// finished, so lookups by these names can resolve.
		NameScope.SetNameScope(window, nameScope);
		nameScope.Complete();
	}
}
