/*
 * Shows a page of sector boards: a grid of board members, a grid of detail rows, and a row of
 * sub-industry tags that scrolls one tag at a time. The page's properties are bound two-way to the
 * data context by name, and its commands come from the data context. Its tag-building,
 * tag-clearing and layout methods are handed to the data context as delegates, so the view model
 * decides when tags are rebuilt or laid out again. Clicks on a board tag or a sub-industry tag are
 * reported for statistics and then passed on as commands. The page then waits for the view model
 * to refresh the data.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.VisualTree;
using DrabeTia.Widgets;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Windows.Input;
using Privotec.Core;
using Privotec.Cbas;
using DrabeTia.UI.Avalonia.Controls;
using Privotec.Core.Protocols;
using DrabeTia.Page.Controller;
using Privotec.Sdk;
using DrabeTia.Glue;
namespace DrabeTia.Page.Pages.SecondLevelPages
{
    public class ShszPlatePage : PrivotecControl
    {
		#region Defines & Variables
		/// <summary>
		/// The board in use, named in the statistics label when refreshing starts; a click on a
		/// board tag replaces it.
		/// </summary>
		private Block currentBlock = Blocks.jalsavan_hszs_bk;

		private SecurityGridWidget BlockDataGrid;
		private SecurityGridWidget DetailedSecurityDataGrid;
		private StackPanel TeriaryIndustryTagPanel;
		private PrivotecIcon TeriaryIndustryTagPanelMoveLeftIcon;
		private PrivotecIcon TeriaryIndustryTagPanelMoveRightIcon;

		/// <summary>
		/// Holds one data item per tag in the panel, in the same order, because each tag binds to
		/// its item by index path.
		/// </summary>
		public readonly StyledProperty<ObservableCollection<TeriaryIndustryTagData>> TeriaryIndustryTagDatasProperty =
		AvaloniaProperty.Register<ShszPlatePage, ObservableCollection<TeriaryIndustryTagData>>(nameof(TeriaryIndustryTagDatas));
		public ObservableCollection<TeriaryIndustryTagData> TeriaryIndustryTagDatas
		{
			get => GetValue(TeriaryIndustryTagDatasProperty);
			set => SetValue(TeriaryIndustryTagDatasProperty, value);
		}
		public readonly StyledProperty<Rect> TeriaryIndustryTagPanelBoundsProperty =
			AvaloniaProperty.Register<ShszPlatePage, Rect>(nameof(TeriaryIndustryTagPanelBounds));
		public Rect TeriaryIndustryTagPanelBounds
		{
			get => GetValue(TeriaryIndustryTagPanelBoundsProperty);
			set => SetValue(TeriaryIndustryTagPanelBoundsProperty, value);
		}
		/// <summary>
		/// Index of the first tag shown in the scrolling tag row; tags before it are hidden.
		/// </summary>
		public readonly StyledProperty<int> TeriaryIndustryTagStartProperty =
			AvaloniaProperty.Register<ShszPlatePage, int>(nameof(TeriaryIndustryTagStart));
		public int TeriaryIndustryTagStart
		{
			get => GetValue(TeriaryIndustryTagStartProperty);
			set => SetValue(TeriaryIndustryTagStartProperty, value);
		}
		public readonly StyledProperty<Security> CurrentSecurityProperty =
			AvaloniaProperty.Register<ShszPlatePage, Security>(nameof(CurrentSecurity));
		public Security CurrentSecurity
		{
			get => GetValue(CurrentSecurityProperty);
			set => SetValue(CurrentSecurityProperty, value);
		}
		public readonly StyledProperty<Security> DetailedSecurityProperty =
			AvaloniaProperty.Register<ShszPlatePage, Security>(nameof(DetailedSecurity));

		public Security DetailedSecurity
		{
			get => GetValue(DetailedSecurityProperty);
			set => SetValue(DetailedSecurityProperty, value);
		}

		/// <summary>
		/// Holds a delegate to one of this page's methods so a OneWayToSource binding can pass it
		/// to the view model.
		/// </summary>
		public readonly StyledProperty<Action<Rect, int>> TeriaryIndustryTagPanelBoundChangedProperty =
			AvaloniaProperty.Register<ShszPlatePage, Action<Rect, int>>(nameof(TeriaryIndustryTagPanelBoundChanged));
		public readonly StyledProperty<Action> TeriaryIndustryTagPanelChildrenClearProperty =
			AvaloniaProperty.Register<ShszPlatePage, Action>(nameof(TeriaryIndustryTagPanelChildrenClear));
		public readonly StyledProperty<Action<IEnumerable<Security>, IEnumerable<int>>> CreateTeriaryIndustryTagsProperty =
			AvaloniaProperty.Register<ShszPlatePage, Action<IEnumerable<Security>, IEnumerable<int>>>(nameof(CreateTeriaryIndustryTags));

		public readonly StyledProperty<ICommand> ClearPushJobsProperty =
			AvaloniaProperty.Register<ShszPlatePage, ICommand>(nameof(ClearPushJobs));
		public ICommand ClearPushJobs
		{
			get => GetValue(ClearPushJobsProperty);
			set => SetValue(ClearPushJobsProperty, value);
		}
		public readonly StyledProperty<ICommand> BlockDataGridSecurityChangedProperty =
			AvaloniaProperty.Register<ShszPlatePage, ICommand>(nameof(BlockDataGridSecurityChanged));
		public ICommand BlockDataGridSecurityChanged
		{
			get => GetValue(BlockDataGridSecurityChangedProperty);
			set => SetValue(BlockDataGridSecurityChangedProperty, value);
		}
		public readonly StyledProperty<ICommand> BlockRequestBlockChangedProperty =
			AvaloniaProperty.Register<ShszPlatePage, ICommand>(nameof(BlockRequestBlockChanged));
		public ICommand BlockRequestBlockChanged
		{
			get => GetValue(BlockRequestBlockChangedProperty);
			set => SetValue(BlockRequestBlockChangedProperty, value);
		}
		public readonly StyledProperty<ICommand> DetailedRequestLinkSecurityChangedProperty =
			AvaloniaProperty.Register<ShszPlatePage, ICommand>(nameof(DetailedRequestLinkSecurityChanged));
		public ICommand DetailedRequestLinkSecurityChanged
		{
			get => GetValue(DetailedRequestLinkSecurityChangedProperty);
			set => SetValue(DetailedRequestLinkSecurityChangedProperty, value);
		}
		private FilterBoxContent _filterBox;
		#endregion
		#region Public
		#region Construct
		public ShszPlatePage()
		{
			InitializeComponent();
			InitControlAndEvent();
			// Each two-way binding joins a page property to the data-context property with the
			// same name, so changes flow both ways.
			this.Bind(TeriaryIndustryTagDatasProperty, new Binding(nameof(TeriaryIndustryTagDatas)) { Mode = BindingMode.TwoWay });
			this.Bind(TeriaryIndustryTagPanelBoundsProperty, new Binding(nameof(TeriaryIndustryTagPanelBounds)) { Mode = BindingMode.TwoWay });
			this.Bind(TeriaryIndustryTagStartProperty, new Binding(nameof(TeriaryIndustryTagStart)) { Mode = BindingMode.TwoWay });
			this.Bind(CurrentSecurityProperty, new Binding(nameof(CurrentSecurity)) { Mode = BindingMode.TwoWay });
			this.Bind(DetailedSecurityProperty, new Binding(nameof(DetailedSecurity)) { Mode = BindingMode.TwoWay });
			// The delegate is set before the OneWayToSource binding so the binding has a value to
			// copy into the data context's handle property; the view model can then call this
			// method.
			SetValue(TeriaryIndustryTagPanelBoundChangedProperty, new Action<Rect, int>(TeriaryIndustryTagPanelBoundChanged));
			this.Bind(TeriaryIndustryTagPanelBoundChangedProperty, new Binding("TeriaryIndustryTagPanelBoundChangedHandle") { Mode = BindingMode.OneWayToSource });
			SetValue(TeriaryIndustryTagPanelChildrenClearProperty, new Action(TeriaryIndustryTagPanelChildrenClear));
			this.Bind(TeriaryIndustryTagPanelChildrenClearProperty, new Binding("TeriaryIndustryTagPanelChildrenClearHandle") { Mode = BindingMode.OneWayToSource });
			SetValue(CreateTeriaryIndustryTagsProperty, new Action<IEnumerable<Security>, IEnumerable<int>>(CreateTeriaryIndustryTags));
			this.Bind(CreateTeriaryIndustryTagsProperty, new Binding("CreateTeriaryIndustryTagsHandle") { Mode = BindingMode.OneWayToSource });
			this.Bind(MarketChangedCommandProperty, new Binding("MarketChangedCommand"));
			this.Bind(ClearPushJobsProperty, new Binding("ClearPushJobCommand"));
			this.Bind(BlockDataGridSecurityChangedProperty, new Binding("BlockDataGridSecurityChangedCommand"));
			this.Bind(BlockRequestBlockChangedProperty, new Binding("BlockRequestBlockChangedCommand"));
			this.Bind(DetailedRequestLinkSecurityChangedProperty, new Binding("DetailedRequestLinkSecurityChangedCommand"));
		}
		/// <summary>
		/// Reports the start with the current board's name, then runs the security-changed command
		/// with Unit.Default as its parameter.
		/// </summary>
		public override void StartRefreshData()
		{
			PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { $"沪深_沪深板块.{currentBlock.name}" });
			BlockDataGridSecurityChanged?.Execute(Unit.Default);
		}
		/// <summary>
		/// Stops push updates, drops the tags so a later start rebuilds them, and gives keyboard
		/// focus back to the board grid.
		/// </summary>
		public override void StopRefreshData()
		{
			ClearPushJobs?.Execute(Unit.Default);
			TeriaryIndustryTagPanel.Children.Clear();
			BlockDataGrid.SetTableFocus();
		}
		/// <summary>
		/// Moves the visible window one tag to the left; nothing happens at index 0. The decrement
		/// goes through the property setter, so the stored start changes too.
		/// </summary>
		public void TeriaryIndustryTagPanelMoveLeft(object sender, RoutedEventArgs e)
		{
			if (TeriaryIndustryTagStart <= 0)
			{
				return;
			}
			var bounds = TeriaryIndustryTagPanelBounds;
			var start = --TeriaryIndustryTagStart;
			TeriaryIndustryTagPanelBoundChanged(bounds, start);
		}
		/// <summary>
		/// Guarded by the right arrow's IsEnabled, which the last layout pass set only when the
		/// last tag was hidden.
		/// </summary>
		public void TeriaryIndustryTagPanelMoveRight(object sender, RoutedEventArgs e)
		{
			if (!TeriaryIndustryTagPanelMoveRightIcon.IsEnabled)
			{
				return;
			}
			var bounds = TeriaryIndustryTagPanelBounds;
			var start = ++TeriaryIndustryTagStart;
			TeriaryIndustryTagPanelBoundChanged(bounds, start);
		}
		/// <summary>
		/// Rebuilds every tag and its data item together, so tag i always binds to
		/// TeriaryIndustryTagDatas[i]. If either the collection or the panel is missing, nothing
		/// happens.
		/// </summary>
		public void CreateTeriaryIndustryTags(IEnumerable<Security> securities, IEnumerable<int> blockCounts)
		{
			var bil_stk_blk = "stock_48_X_K";
			if (TeriaryIndustryTagDatas is null || TeriaryIndustryTagPanel is null)
			{
				return;
			}
			TeriaryIndustryTagPanel.Children.Clear();
			TeriaryIndustryTagDatas.Clear();
			var index = 0;
			foreach (var sec in securities)
			{
				// Returns 0 when blockCounts has fewer entries than securities.
				var blockCount = blockCounts.ElementAtOrDefault(index);
				var tertiaryIndustryTag = new TertiaryIndustryTag() { Margin = new Thickness(2, 0, 2, 0), Tag = sec };
				// The first tag keeps whatever count it was given. Any later tag with a count of 0
				// gets its count from a block lookup instead.
				if (index != 0 && blockCount == 0)
                {          
					var blockId= StockLinkClass.Instance.GetBlockBySecurity(bil_stk_blk, sec.Code.ToString());
					if (!string.IsNullOrEmpty(blockId))
					{
						// The block id is parsed as hexadecimal, so "1A" gives block 26. A string
						// that is not hex throws out of this method.
						blockCount = BlockTreeClass.Instance.GetSecuritiesByBlock(new Block(int.Parse(blockId, NumberStyles.HexNumber), "")); 	
					}                
				}
                // Checks the tag whose security is the current detailed security, so the selection
                // survives a rebuild.
                if (sec.Equals(DetailedSecurity))
                {
                    tertiaryIndustryTag.IsChecked = true;
                }
                TeriaryIndustryTagDatas.Add(new TeriaryIndustryTagData() { Security = sec, BlockCount = blockCount });
				var nameAndCountBinding = new Binding { Path = $"TeriaryIndustryTagDatas[{index}].SecurityNameAndCount" };
				var risePercentageBinding = new Binding { Path = $"TeriaryIndustryTagDatas[{index}].RisePercentage" };
				// The index is incremented only after the third path is built, so all three
				// bindings share the same item index.
				var risePercentageForegroundBinding = new Binding { Path = $"TeriaryIndustryTagDatas[{index++}].RisePercentageForeground" };
				tertiaryIndustryTag.Bind(TertiaryIndustryTag.NameAndCountProperty, nameAndCountBinding);
				tertiaryIndustryTag.Bind(TertiaryIndustryTag.RisePercentageProperty, risePercentageBinding);
				tertiaryIndustryTag.Bind(TertiaryIndustryTag.RisePercentageForegroundProperty, risePercentageForegroundBinding);
				// Double taps are wired on each tag itself; single clicks are caught by a handler
				// on the whole panel.
				tertiaryIndustryTag.DoubleTapped += TeriaryIndustryTagDoubleTappedHandler;
				TeriaryIndustryTagPanel.Children.Add(tertiaryIndustryTag);
			}
		}
		#endregion
		#endregion
		#region Private
		#region Init control and event
		private void InitializeComponent()
		{
			AvaloniaXamlLoader.Load(this);
		}
		private void InitControlAndEvent()
		{			
			// The grid takes focus at load, so keyboard input goes to the board list first.
			BlockDataGrid = this.Find<SecurityGridWidget>("BlockDataGrid");
			BlockDataGrid.SetTableFocus();
			DetailedSecurityDataGrid = this.Find<SecurityGridWidget>("DetailedSecurityDataGrid");
			// Board tag clicks are handled on the containing panel; Direct and Bubble routing
			// catch clicks raised by the tags inside it.
			this.Find<StackPanel>("PrivotecTagPanel").AddHandler(Button.ClickEvent, BlockTagClickHandler, RoutingStrategies.Direct | RoutingStrategies.Bubble);
			TeriaryIndustryTagPanel = this.Find<StackPanel>("TeriaryIndustryTagPanel");
			TeriaryIndustryTagPanel.AddHandler(Button.ClickEvent, TeriaryIndustryTagClickHandler, RoutingStrategies.Direct | RoutingStrategies.Bubble);
			TeriaryIndustryTagPanelMoveLeftIcon = this.Find<PrivotecIcon>("TeriaryIndustryTagPanelMoveLeftIcon");
			TeriaryIndustryTagPanelMoveRightIcon = this.Find<PrivotecIcon>("TeriaryIndustryTagPanelMoveRightIcon");
			_filterBox = this.FindControl<FilterBoxContent>("FilterBox");
			_filterBox.SpecialWindowTitle = @"报价表过滤（应用于""沪深板块""页面）";
        }
		/// <summary>
		/// Shows the tags from start onward that fit inside bounds.Width and hides the rest, then
		/// sets up the arrows. Example: bounds width 300, five tags each 100 wide with margins 2+2
		/// (104 each), start 1. Tag 0 is hidden. Tags 1 and 2 use 104 and 208 and are shown. Tag 3
		/// reaches 312 and is hidden, and so is tag 4. Both arrows are enabled.
		/// </summary>
		private void TeriaryIndustryTagPanelBoundChanged(Rect bounds, int start = 0)
		{
			// With one tag or none there is nothing to scroll, so both arrows are hidden.
			if (TeriaryIndustryTagPanel.Children.Count <= 1)
			{
				TeriaryIndustryTagPanelMoveLeftIcon.IsVisible = false;
				TeriaryIndustryTagPanelMoveRightIcon.IsVisible = false;
				return;
			}
            try
            {
                double width = 0, widthTotal = 0;
                int index = 0;
                foreach (var child in TeriaryIndustryTagPanel.Children)
                {
                    if (child is TertiaryIndustryTag tertiaryIndustryTag)
                    {
                        var w = tertiaryIndustryTag.GetWidth() + child.Margin.Left + child.Margin.Right;
                        widthTotal += w;
                        if (index++ < start)
                        {
                            child.IsVisible = false;
                        }
                        else
                        {
                            // The running width keeps growing after the first overflow, so once a
                            // tag is hidden every later tag is hidden too.
                            width += w;
                            if (width > bounds.Width)
                            {
                                child.IsVisible = false;
                            }
                            else
                            {
                                child.IsVisible = true;
                            }
                        }
                    }
                }
                // When all tags fit, the offset is reset: the leading tags that were skipped are
                // shown again and start goes back to 0.
                if (widthTotal < bounds.Width && start > 0)
                {
                    TeriaryIndustryTagPanel.Children.Take(start).ToList().ForEach(it => it.IsVisible = true);
                    TeriaryIndustryTagStart = 0;
                    start = 0;
                }
                TeriaryIndustryTagPanelMoveLeftIcon.IsEnabled = start != 0;
                // Index counts only tag children, so Children[index - 1] is the last one; the
                // right arrow is enabled when that tag is hidden.
                TeriaryIndustryTagPanelMoveRightIcon.IsEnabled = !TeriaryIndustryTagPanel.Children[index - 1].IsVisible;
                // The arrows are shown or hidden together, and only when one of them can move.
                var isVisible = TeriaryIndustryTagPanelMoveLeftIcon.IsEnabled || TeriaryIndustryTagPanelMoveRightIcon.IsEnabled;
                TeriaryIndustryTagPanelMoveLeftIcon.IsVisible = isVisible;
                TeriaryIndustryTagPanelMoveRightIcon.IsVisible = isVisible;
            }
            catch (Exception e)
            {
                // Layout exceptions are logged, not thrown, so a failed pass leaves tags and
                // arrows as they were.
                Logger.Error($"沪深板块BoundChanged异常：{e.Message}", true);
            }
        }
		private void BlockTagClickHandler(object sender, RoutedEventArgs args)
		{
			if (args.Source is PrivotecTag privotecTag)
			{
				if (privotecTag.Tag is Block block)
				{
					// Passes the clicked board to the board-changed command after recording it, so
					// the next refresh reports this board.
					PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { $"沪深京_沪深板块.{block.name}" });
					currentBlock = block;
					BlockRequestBlockChanged?.Execute(block);
				}
			}
		}
		private void TeriaryIndustryTagPanelChildrenClear()
		{
			TeriaryIndustryTagPanel.Children.Clear();
		}
		/// <summary>
		/// Runs as async void, so exceptions are logged here rather than passed to the caller.
		/// </summary>
		private async void TeriaryIndustryTagDoubleTappedHandler(object sender, RoutedEventArgs args)
		{
            try
            {
                if (sender is TertiaryIndustryTag tertiaryIndustryTag)
                {
                    if (tertiaryIndustryTag.Tag is Security sec)
                    {
                        // The switch must finish before the watch list is built and the view
                        // navigates.
                        await MainController.Instance.SwitchSecurity(sec, null);

                        // Collects the securities of every tag in panel order, hidden ones
                        // included, so the watch list holds the whole sub-industry row.
                        List<Security> lst = new List<Security>();
                        foreach (var child in TeriaryIndustryTagPanel.Children)
                        {
                            if (child is TertiaryIndustryTag tag)
                            {
                                if (tag.Tag is Security s)
                                {
                                    lst.Add(s);
                                }
                            }
                        }
                        SortedCollectionReplyData data = new SortedCollectionReplyData(lst, lst.Count);
                        // Loads the list under a fixed block and selects the tapped security, then
                        // navigates to view 1.
                        MainController.Instance.MainViewModel.QuoteViewModel.SecurityListViewModel.SetWatchList(data, new Block(-13394, @"细分行业"), sec); 
                        MainController.Instance.NavigateTo(1);
                    }
                }
            }
            catch (Exception ex)
            {
            	string tem_err=ex.Message+ex.StackTrace;
            	Logger.Info(tem_err, true);
            }
		}
		private void TeriaryIndustryTagClickHandler(object sender, RoutedEventArgs args)
		{
			// Only clicks whose source is the tag itself are handled; other controls in the panel
			// are ignored.
			if (args.Source is TertiaryIndustryTag tertiaryIndustryTag)
			{
				if (tertiaryIndustryTag.Tag is Security sec)
				{
					// Setting DetailedSecurity goes back to the data context through the two-way
					// binding; the link command then gets the same security.
					DetailedSecurity = sec;
					PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "沪深_沪深板块_行业指数.三级行业" });
					DetailedRequestLinkSecurityChanged?.Execute(sec);
				}
			}
		}
		#endregion
		#endregion
	}
}
