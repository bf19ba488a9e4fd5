/*
 * Code-behind for the sector page. It links the view to its view model through styled properties
 * bound by name to the DataContext: data properties are two-way, commands flow one-way from the
 * view model, and three delegate properties are pushed one-way-to-source so the view model can
 * call back into the view. A category click records the chosen Block, sends an action string
 * through PrivotecCbas and runs the block-changed command; StartRefreshData replays that block, and
 * StopRefreshData clears push jobs and the sub-industry strip. The view model rebuilds the strip
 * through CreateTeriaryIndustryTags and lays it out through TeriaryIndustryTagPanelBoundChanged,
 * which together with the arrow handlers keeps TeriaryIndustryTagStart as the first shown tag.
 * Clicking a sub-industry tag sets DetailedSecurity and runs the link command, while
 * double-clicking turns the whole strip into a watch list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Xml.Serialization;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.LogicalTree;
using Avalonia.Media;
using DynamicData;
using DrabeTia.Glue;
using DrabeTia.Page.Controller;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util.Inherit;
using DrabeTia.Widgets;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using ReactiveUI;

namespace DrabeTia.Page.Pages.SecondLevelPages
{
    public partial class ShszPlatePage : PrivotecControl
    {
        /// <summary>
        /// Category last chosen on the tag row. StartRefreshData replays it, so it keeps this
        /// default until a category tag is clicked.
        /// </summary>
        private Block currentBlock = Blocks.jalsavan_hszs_bk;

        /// <summary>
        /// Two-way bound to the DataContext's collection of the same name. The tag bindings index
        /// that collection by position, so entry i belongs to the i-th tag in the panel.
        /// </summary>
        public PrivotecObservableCollection<TeriaryIndustryTagData> TeriaryIndustryTagDatas
        {
            get => GetValue(TeriaryIndustryTagDatasProperty);
            set => SetValue(TeriaryIndustryTagDatasProperty, value);
        }

        /// <summary>
        /// The markup pushes the strip's Bounds into the view model, and this property is two-way
        /// bound to the same value, so the arrow handlers lay out against the current width.
        /// </summary>
        public Rect TeriaryIndustryTagPanelBounds
        {
            get => GetValue(TeriaryIndustryTagPanelBoundsProperty);
            set => SetValue(TeriaryIndustryTagPanelBoundsProperty, value);
        }

        /// <summary>
        /// Index of the first tag shown in the strip. The arrows move it by one, and the layout
        /// resets it to 0 when every tag fits.
        /// </summary>
        public int TeriaryIndustryTagStart
        {
            get => GetValue(TeriaryIndustryTagStartProperty);
            set => SetValue(TeriaryIndustryTagStartProperty, value);
        }

        public Security CurrentSecurity
        {
            get => GetValue(CurrentSecurityProperty);
            set => SetValue(CurrentSecurityProperty, value);
        }

        /// <summary>
        /// Sub-industry whose stocks fill the lower grid. A tag click sets it, and
        /// CreateTeriaryIndustryTags checks the tag that equals it.
        /// </summary>
        public Security DetailedSecurity
        {
            get => GetValue(DetailedSecurityProperty);
            set => SetValue(DetailedSecurityProperty, value);
        }

        /// <summary>
        /// These command properties are bound one-way from view-model commands and invoked with ?.,
        /// so a command that is still unbound is skipped.
        /// </summary>
        public ICommand ClearPushJobs
        {
            get => GetValue(ClearPushJobsProperty);
            set => SetValue(ClearPushJobsProperty, value);
        }

        public ICommand BlockDataGridSecurityChanged
        {
            get => GetValue(BlockDataGridSecurityChangedProperty);
            set => SetValue(BlockDataGridSecurityChangedProperty, value);
        }

        public ICommand BlockRequestBlockChanged
        {
            get => GetValue(BlockRequestBlockChangedProperty);
            set => SetValue(BlockRequestBlockChangedProperty, value);
        }

        public ICommand DetailedRequestLinkSecurityChanged
        {
            get => GetValue(DetailedRequestLinkSecurityChangedProperty);
            set => SetValue(DetailedRequestLinkSecurityChangedProperty, value);
        }

        public static readonly StyledProperty<PrivotecObservableCollection<TeriaryIndustryTagData>> TeriaryIndustryTagDatasProperty =
            AvaloniaProperty.Register<ShszPlatePage, PrivotecObservableCollection<TeriaryIndustryTagData>>(nameof(TeriaryIndustryTagDatas));

        public static readonly StyledProperty<Rect> TeriaryIndustryTagPanelBoundsProperty =
            AvaloniaProperty.Register<ShszPlatePage, Rect>(nameof(TeriaryIndustryTagPanelBounds));

        public static readonly StyledProperty<int> TeriaryIndustryTagStartProperty =
            AvaloniaProperty.Register<ShszPlatePage, int>(nameof(TeriaryIndustryTagStart));

        public static readonly StyledProperty<Security> CurrentSecurityProperty =
            AvaloniaProperty.Register<ShszPlatePage, Security>(nameof(CurrentSecurity));

        public static readonly StyledProperty<Security> DetailedSecurityProperty =
            AvaloniaProperty.Register<ShszPlatePage, Security>(nameof(DetailedSecurity));

        public static readonly StyledProperty<ICommand> ClearPushJobsProperty =
            AvaloniaProperty.Register<ShszPlatePage, ICommand>(nameof(ClearPushJobs));

        public static readonly StyledProperty<ICommand> BlockDataGridSecurityChangedProperty =
            AvaloniaProperty.Register<ShszPlatePage, ICommand>(nameof(BlockDataGridSecurityChanged));

        public static readonly StyledProperty<ICommand> BlockRequestBlockChangedProperty =
            AvaloniaProperty.Register<ShszPlatePage, ICommand>(nameof(BlockRequestBlockChanged));

        public static readonly StyledProperty<ICommand> DetailedRequestLinkSecurityChangedProperty =
            AvaloniaProperty.Register<ShszPlatePage, ICommand>(nameof(DetailedRequestLinkSecurityChanged));

        /// <summary>
        /// The constructor stores a page method in each delegate property and binds it
        /// one-way-to-source, giving the view model a handle to lay out, clear or rebuild the
        /// strip.
        /// </summary>
        public static readonly StyledProperty<Action<Rect, int>> TeriaryIndustryTagPanelBoundChangedProperty =
            AvaloniaProperty.Register<ShszPlatePage, Action<Rect, int>>(nameof(TeriaryIndustryTagPanelBoundChanged));

        public static readonly StyledProperty<Action> TeriaryIndustryTagPanelChildrenClearProperty =
            AvaloniaProperty.Register<ShszPlatePage, Action>(nameof(TeriaryIndustryTagPanelChildrenClear));

        public static readonly StyledProperty<Action<IEnumerable<Security>, IEnumerable<int>>> CreateTeriaryIndustryTagsProperty =
            AvaloniaProperty.Register<ShszPlatePage, Action<IEnumerable<Security>, IEnumerable<int>>>(nameof(CreateTeriaryIndustryTags));

        private FilterBoxContent _filterBox;

        /// <summary>
        /// Each delegate property gets its page method as a local value before its OneWayToSource
        /// binding, so that method is what the binding carries to the view model.
        /// </summary>
        public ShszPlatePage()
        {
            InitializeComponent();
            InitControlAndEvent();
            this.Bind(TeriaryIndustryTagDatasProperty, new Binding("TeriaryIndustryTagDatas", BindingMode.TwoWay));
            this.Bind(TeriaryIndustryTagPanelBoundsProperty, new Binding("TeriaryIndustryTagPanelBounds", BindingMode.TwoWay));
            this.Bind(TeriaryIndustryTagStartProperty, new Binding("TeriaryIndustryTagStart", BindingMode.TwoWay));
            this.Bind(CurrentSecurityProperty, new Binding("CurrentSecurity", BindingMode.TwoWay));
            this.Bind(DetailedSecurityProperty, new Binding("DetailedSecurity", BindingMode.TwoWay));
            SetValue(TeriaryIndustryTagPanelBoundChangedProperty, TeriaryIndustryTagPanelBoundChanged);
            this.Bind(TeriaryIndustryTagPanelBoundChangedProperty, new Binding("TeriaryIndustryTagPanelBoundChangedHandle", BindingMode.OneWayToSource));
            SetValue(TeriaryIndustryTagPanelChildrenClearProperty, TeriaryIndustryTagPanelChildrenClear);
            this.Bind(TeriaryIndustryTagPanelChildrenClearProperty, new Binding("TeriaryIndustryTagPanelChildrenClearHandle", BindingMode.OneWayToSource));
            SetValue(CreateTeriaryIndustryTagsProperty, CreateTeriaryIndustryTags);
            this.Bind(CreateTeriaryIndustryTagsProperty, new Binding("CreateTeriaryIndustryTagsHandle", BindingMode.OneWayToSource));
            this.Bind(MarketChangedCommandProperty, new Binding("MarketChangedCommand", BindingMode.OneWay));
            this.Bind(ClearPushJobsProperty, new Binding("ClearPushJobCommand", BindingMode.OneWay));
            this.Bind(BlockDataGridSecurityChangedProperty, new Binding("BlockDataGridSecurityChangedCommand", BindingMode.OneWay));
            this.Bind(BlockRequestBlockChangedProperty, new Binding("BlockRequestBlockChangedCommand", BindingMode.OneWay));
            this.Bind(DetailedRequestLinkSecurityChangedProperty, new Binding("DetailedRequestLinkSecurityChangedCommand", BindingMode.OneWay));
        }

        /// <summary>
        /// Resumes the page: sends the recorded category's action string, then runs the block grid
        /// command with Unit.Default as a parameterless signal.
        /// </summary>
        public override void StartRefreshData()
        {
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, $"沪深_沪深板块.{currentBlock.name}");
            BlockDataGridSecurityChanged?.Execute(Unit.Default);
        }

        /// <summary>
        /// Pauses the page: the view model clears its push jobs and the strip's tags are dropped.
        /// The tags come back only through CreateTeriaryIndustryTags.
        /// </summary>
        public override void StopRefreshData()
        {
            ClearPushJobs?.Execute(Unit.Default);
            TeriaryIndustryTagPanel.Children.Clear();
            BlockDataGrid.SetTableFocus();
        }

        private void InitControlAndEvent()
        {
            BlockDataGrid.SetTableFocus();
            // Handlers sit on the panels, not on each tag, so Button.ClickEvent from any child
            // reaches them, including tags added later.
            PrivotecTagPanel.AddHandler(Button.ClickEvent, BlockTagClickHandler, RoutingStrategies.Direct | RoutingStrategies.Bubble);
            TeriaryIndustryTagPanel.AddHandler(Button.ClickEvent, TeriaryIndustryTagClickHandler, RoutingStrategies.Direct | RoutingStrategies.Bubble);
            _filterBox = this.FindControl<FilterBoxContent>(nameof(FilterBox));
            _filterBox.SpecialWindowTitle = "报价表过滤（应用于\"沪深板块\"页面）";
        }

        /// <summary>
        /// Shows the run of tags that fits bounds.Width, starting at tag start, and sets the
        /// arrows. Example: width 300, three tags of 120 each, start 0: running widths 120 and 240
        /// show, and 360 hides the third, so right is enabled and left is not. With start 1, tag 0
        /// hides and tags 1 and 2 reach 240 and show, so right is disabled and left is enabled.
        /// </summary>
        private void TeriaryIndustryTagPanelBoundChanged(Rect bounds, int start = 0)
        {
            // With zero or one tag there is nothing to scroll, so the arrows are hidden and no
            // tag's visibility changes.
            if (TeriaryIndustryTagPanel.Children.Count <= 1)
            {
                TeriaryIndustryTagPanelMoveLeftIcon.IsVisible = false;
                TeriaryIndustryTagPanelMoveRightIcon.IsVisible = false;
                return;
            }

            try
            {
                var current = 0d;
                var total = 0d;
                var current_index = 0;
                foreach (var item in TeriaryIndustryTagPanel.Children)
                {
                    if (item is TertiaryIndustryTag tag)
                    {
                        // Width includes margins so the sum matches the space the horizontal
                        // StackPanel uses. The total counts every tag, hidden or not.
                        var width = tag.GetWidth() + item.Margin.Left + item.Margin.Right;
                        total += width;
                        // Tags before start are hidden and add nothing to current, so the fitting
                        // run begins at start.
                        if (current_index++ < start)
                        {
                            item.IsVisible = false;
                            continue;
                        }
                        current += width;
                        // current only grows, so once one tag overflows, every later tag is hidden
                        // too.
                        if (current > bounds.Width)
                            item.IsVisible = false;
                        else
                            item.IsVisible = true;
                    }
                }
                // If all tags would fit but the strip was scrolled, scroll back fully: show the
                // skipped tags and reset the start. The start is reset both in the property and
                // locally, so the left arrow is disabled below.
                if (total < bounds.Width && start > 0)
                {
                    TeriaryIndustryTagPanel.Children.Take(start).ToList().ForEach(it => it.IsVisible = true);
                    TeriaryIndustryTagStart = 0;
                    start = 0;
                }
                TeriaryIndustryTagPanelMoveLeftIcon.IsEnabled = start != 0;
                // current_index now equals the number of tags counted, so this reads the last tag.
                // The right arrow is enabled only while that tag is hidden.
                TeriaryIndustryTagPanelMoveRightIcon.IsEnabled = !TeriaryIndustryTagPanel.Children[current_index - 1].IsVisible;
                // Arrows show as a pair, and only when at least one direction can move.
                var visible = TeriaryIndustryTagPanelMoveLeftIcon.IsEnabled || TeriaryIndustryTagPanelMoveRightIcon.IsEnabled;
                TeriaryIndustryTagPanelMoveLeftIcon.IsVisible = visible;
                TeriaryIndustryTagPanelMoveRightIcon.IsVisible = visible;
            }
            catch (Exception ex)
            {
                // Errors are logged, and tag and arrow state stay as far as the loop got.
                Logger.Error("沪深板块BoundChanged异常：" + ex.Message);
            }
        }

        private void BlockTagClickHandler(object sender, RoutedEventArgs args)
        {
            // Each category button's Tag is bound to a ShszPlateBlocks entry. Clicks whose source
            // is not such a tag are ignored.
            if(args.Source is PrivotecTag tag && tag.Tag is Block block)
            {
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, $"沪深京_沪深板块.{block.name}");
                // Recorded so StartRefreshData can resend this category after the page is paused.
                currentBlock = block;
                BlockRequestBlockChanged?.Execute(block);
            }
        }

        private void TeriaryIndustryTagPanelChildrenClear()
        {
            // Called by the view model through its clear handle, as well as by StopRefreshData.
            TeriaryIndustryTagPanel.Children.Clear();
        }

        /// <summary>
        /// The handler is async void, so the try/catch is what keeps a failure from escaping.
        /// Errors are logged at Info level.
        /// </summary>
        private async void TeriaryIndustryTagDoubleTappedHandler(object sender, TappedEventArgs args)
        {
            try
            {
                if((sender as TertiaryIndustryTag)?.Tag is Security sec)
                {
                    // Switches first, then builds the watch list from the whole strip in panel
                    // order with the double-tapped security selected, then calls NavigateTo(1).
                    await MainController.Instance.SwitchSecurity(sec);
                    var securities = new List<Security>();
                    foreach (var item in TeriaryIndustryTagPanel.Children)
                    {
                        if(item is TertiaryIndustryTag tag && tag.Tag is Security security)
                        {
                            securities.Add(security);
                        }
                    }
                    // The list length is passed as the count, so the reply covers exactly the
                    // strip's securities.
                    var data = new SortedCollectionReplyData(securities, securities.Count);
                    MainController.Instance.MainViewModel.QuoteViewModel.SecurityListViewModel.SetWatchList(data, new Block(-13394, "细分行业"), sec);
                    MainController.Instance.NavigateTo(1);
                }
            }
            catch (Exception ex)
            {
                Logger.Info(ex.Message + ex.StackTrace);
            }
        }

        public void TeriaryIndustryTagPanelMoveLeft(object sender, RoutedEventArgs e)
        {
            // Already at the first tag, so there is nothing to reveal on the left.
            if (TeriaryIndustryTagStart <= 0)
                return;
            var item = TeriaryIndustryTagPanelBounds;
            // The pre-decrement writes the new start back through the two-way binding and passes
            // that same value to the layout.
            TeriaryIndustryTagPanelBoundChanged(item, --TeriaryIndustryTagStart);
        }

        public void TeriaryIndustryTagPanelMoveRight(object sender, RoutedEventArgs e)
        {
            // The right arrow is enabled only while the last tag is hidden, so scrolling stops
            // once the last tag shows.
            if (!TeriaryIndustryTagPanelMoveRightIcon.IsEnabled)
                return;
            var item = TeriaryIndustryTagPanelBounds;
            TeriaryIndustryTagPanelBoundChanged(item, ++TeriaryIndustryTagStart);
        }

        /// <summary>
        /// Rebuilds the strip from scratch, adding one tag and one TeriaryIndustryTagData per
        /// security in the same order. blockCounts is read by position and may be shorter than
        /// securities; missing entries read as 0.
        /// </summary>
        public void CreateTeriaryIndustryTags(IEnumerable<Security> securities, IEnumerable<int> blockCounts)
        {
            var sZSEXhangy = "stock_48_X_K";
            // Returns without change until the collection is bound and the panel exists.
            if (TeriaryIndustryTagDatas is null || TeriaryIndustryTagPanel is null)
                return;
            TeriaryIndustryTagPanel.Children.Clear();
            TeriaryIndustryTagDatas.Clear();
            int index = 0;
            foreach (var item in securities)
            {
                var blockCount = blockCounts.ElementAtOrDefault(index);

                // A zero count for any tag but the first falls back to a lookup. The security code
                // gives a block code string, which is parsed as hexadecimal ("1A" gives 26), and
                // that block supplies the count. An empty code leaves the count at 0, and a
                // non-hex code makes int.Parse throw out of this method.
                if (index != 0 && blockCount == 0)
                {
                    var blockCode = StockLinkClass.Instance.GetBlockBySecurity(sZSEXhangy, item.Code.ToString());
                    if (!string.IsNullOrEmpty(blockCode))
                    {
                        blockCount = BlockTreeClass.Instance.GetSecuritiesByBlock(new Block(int.Parse(blockCode, System.Globalization.NumberStyles.HexNumber), ""));
                    }
                }

                var ttb = new TertiaryIndustryTag
                {
                    Margin = new Thickness(2d, 0d, 2d, 0d),
                    Tag = item
                };
                // Re-checks the tag for the sub-industry already shown below, so the selection
                // survives a rebuild.
                if (item.Equals(DetailedSecurity))
                {
                    ttb.IsChecked = true;
                }
                var tag = new TeriaryIndustryTagData
                {
                    Security = item,
                    BlockCount = blockCount
                };
                TeriaryIndustryTagDatas.Add(tag);
                // Paths resolve against the tag's inherited DataContext and address the
                // TeriaryIndustryTagDatas entry just added at this index.
                ttb.Bind(TertiaryIndustryTag.NameAndCountProperty, new Binding
                {
                    Path = $"TeriaryIndustryTagDatas[{index}].SecurityNameAndCount"
                });
                ttb.Bind(TertiaryIndustryTag.RisePercentageProperty, new Binding
                {
                    Path = $"TeriaryIndustryTagDatas[{index}].RisePercentage"
                });
                // index advances only here, after all three bindings have used it. Moving the
                // increment earlier would shift the later paths onto the next entry.
                ttb.Bind(TertiaryIndustryTag.RisePercentageForegroundProperty, new Binding
                {
                    Path = $"TeriaryIndustryTagDatas[{index++}].RisePercentageForeground"
                });

                // Double-tap is attached to each tag because the handler reads the tag itself as
                // the sender.
                ttb.DoubleTapped += TeriaryIndustryTagDoubleTappedHandler;
                TeriaryIndustryTagPanel.Children.Add(ttb);
            }
        }

        private void TeriaryIndustryTagClickHandler(object sender, RoutedEventArgs args)
        {
            // Reached through the panel-level click handler. The DetailedSecurity assignment flows
            // to the view model before the link command runs with the same security.
            if (args.Source is TertiaryIndustryTag tag && tag.Tag is Security sec)
            {
                DetailedSecurity = sec;
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "沪深_沪深板块_行业指数.三级行业");
                DetailedRequestLinkSecurityChanged?.Execute(sec);
            }
        }
    }
}
