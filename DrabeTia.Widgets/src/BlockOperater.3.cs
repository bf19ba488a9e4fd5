/*
 * Lets the user edit a copy of the custom stock blocks held by a BlockManager, and shows the
 * selected block's securities one page at a time. ShowDialog stores the manager and settings,
 * opens the window, clones the blocks into BlockList and saves a JSON snapshot of them. The block
 * handlers then create, rename, delete and reorder blocks, and the security handlers add, remove
 * and move securities in SelectedBlock. Every scroll or edit calls UpdateSecurityList, which
 * fetches security names for one page; a version counter throws away replies that have been
 * overtaken by a newer request. OkSelected or CancelSelected use CheckChanged against the snapshot
 * to decide whether to merge the edits back and broadcast the new settings, so ShowDialog must run
 * before any handler that reads _blockManager or BlockList.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Threading;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Common;
using Privotec.Core.Config;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using Privotec.Sdk.Helper;
using Privotec.Sdk.Misc;
using DrabeTia.Glue;
using DrabeTia.Glue.SelfBlock;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.Input;
using DrabeTia.Util.Bridge;
using Newtonsoft.Json;

namespace DrabeTia.Widgets
{
    public partial class BlockOperater : Window, IHotKey
    {
        /// <summary>
        /// Set by ShowDialog and cleared to null by OkSelected and by the confirm callback in
        /// CancelSelected; CreatNewBlock and OkSelected dereference it.
        /// </summary>
        private BlockManager _blockManager;
        /// <summary>
        /// Settings passed to ShowDialog; CheckChanged compares the two checkboxes against it, so
        /// when it is null any non-null checkbox state counts as a change.
        /// </summary>
        private SelfBlockSetting _inputSetting;
        /// <summary>
        /// JSON of BlockList taken right after the clones are loaded; CheckChanged detects edits by
        /// exact string equality with a fresh serialization.
        /// </summary>
        private string _cacheBlocks;
        /// <summary>
        /// Blocks re-entry into CreatNewBlock while the name dialog is open; it is reset on the
        /// limit path or in the dialog callback.
        /// </summary>
        private bool _isCreating;

        // 位于 AXAML 里的控件
        private readonly Popup _popup;
        private readonly TextBox _input;
        private readonly PrivotecCheckBox _settingTop;
        private readonly PrivotecCheckBox _settingRise;
        private readonly ListBox _searchList;
        private readonly ListBox _blockList;
        private readonly NoneKeyListBox _securityListBox;

        /// <summary>
        /// Last keyword sent to the search query; an identical key-up is skipped, and it is reset
        /// to null on a failed query or when the popup reopens so the same text can be searched
        /// again.
        /// </summary>
        private string _searchText;
        /// <summary>
        /// Incremented by each UpdateSecurityList call; a reply is applied only if no later call
        /// has started, so the most recent page request wins.
        /// </summary>
        private int _securityListVersion;
        /// <summary>
        /// Blocks from the manager clone list whose IsSelfBlock is false; CreatNewBlock adds
        /// BlockList to them when asking the manager for the next free block.
        /// </summary>
        private IEnumerable<BlockStockItem> _cacheStrategy;
        /// <summary>
        /// One name dialog, built on first use and reused for both creating and renaming blocks.
        /// </summary>
        private readonly Lazy<EditBlock> _editBlockView;

        public static readonly StyledProperty<ObservableCollection<BlockStockItem>> BlockListProperty =
            AvaloniaProperty.Register<BlockOperater, ObservableCollection<BlockStockItem>>("BlockList");

        /// <summary>
        /// Holds the editable clones; OkSelected merges this collection back into the manager.
        /// </summary>
        public ObservableCollection<BlockStockItem> BlockList
        {
            get => GetValue(BlockListProperty);
            set => SetValue(BlockListProperty, value);
        }

        /// <summary>
        /// The registered accessors read and write _selectedBlock directly, so a value set through
        /// the property system does not go through the refresh in the SelectedBlock setter.
        /// </summary>
        public static readonly DirectProperty<BlockOperater, BlockStockItem> SelectedBlockProperty =
            AvaloniaProperty.RegisterDirect<BlockOperater, BlockStockItem>(
                "SelectedBlockProperty",
                window => window._selectedBlock,
                (window, data) => { window._selectedBlock = data; });

        private BlockStockItem _selectedBlock;

        public BlockStockItem SelectedBlock
        {
            get => _selectedBlock;
            set
            {
                // Refreshes only when a different non-null block is chosen, starting at scroll 0;
                // the call is not awaited, and setting null leaves the previous security list on
                // screen.
                if (value != null && value != _selectedBlock)
                {
                    var codeItems = value.GetSecurityList();
                    // 当板块中证券太多时显示方式会修改，所以需要更新
                    UpdateSecurityList(codeItems);
                }

                _selectedBlock = value;
                SetValue(SelectedBlockProperty, value);
            }
        }

        internal static readonly StyledProperty<ObservableCollection<CodeListItem>> SecurityListProperty =
            AvaloniaProperty.Register<BlockOperater, ObservableCollection<CodeListItem>>("SecurityList");

        internal ObservableCollection<CodeListItem> SecurityList
        {
            get => GetValue(SecurityListProperty);
            set => SetValue(SecurityListProperty, value);
        }

        internal static readonly StyledProperty<ObservableCollection<SelectorDisplaySecurity>> SelectorItemsProperty =
            AvaloniaProperty.Register<BlockSelector, ObservableCollection<SelectorDisplaySecurity>>("SelectorItems");

        internal ObservableCollection<SelectorDisplaySecurity> SelectorItems
        {
            get => GetValue(SelectorItemsProperty);
            set => SetValue(SelectorItemsProperty, value);
        }

        /// <summary>
        /// How many rows the page start can move: the security count minus ScrollViewportSize, or 0
        /// when everything fits.
        /// </summary>
        internal static readonly StyledProperty<double> MaxScrollValueProperty =
            AvaloniaProperty.Register<BlockOperater, double>("MaxScrollValue", 0);

        internal double MaxScrollValue
        {
            get => GetValue(MaxScrollValueProperty);
            set => SetValue(MaxScrollValueProperty, value);
        }

        public static readonly StyledProperty<double> ScrollValueProperty =
            AvaloniaProperty.Register<BlockOperater, double>("ScrollValue", 0);

        public double ScrollValue
        {
            get => GetValue(ScrollValueProperty);
            set
            {
                // Clamps to the range 0 to MaxScrollValue, so MaxScrollValue must be updated
                // first; with a maximum of 8, setting 10 stores 8 and setting -1 stores 0.
                if (value < 0)
                {
                    value = 0;
                }
                else if (value > MaxScrollValue)
                {
                    value = MaxScrollValue;
                }

                SetValue(ScrollValueProperty, value);
            }
        }

        public static readonly StyledProperty<double> ScrollViewportSizeProperty =
            AvaloniaProperty.Register<BlockOperater, double>("ScrollViewportSize", 0);

        /// <summary>
        /// Visible row count used for paging; at its default of 0, any non-empty list takes the
        /// paged path in UpdateSecurityList.
        /// </summary>
        public double ScrollViewportSize
        {
            get => GetValue(ScrollViewportSizeProperty);
            set => SetValue(ScrollViewportSizeProperty, value);
        }

        public BlockOperater()
        {
            InitializeComponent();

            // The named controls exist only after InitializeComponent has loaded the AXAML, so
            // these lookups must follow it.
            _popup = this.FindControl<Popup>("Popup");
            _input = this.FindControl<TextBox>("Input");
            _settingTop = this.FindControl<PrivotecCheckBox>("SettingTop");
            _settingRise = this.FindControl<PrivotecCheckBox>("SettingRise");
            _searchList = this.FindControl<ListBox>("SearchList");
            _blockList = this.FindControl<ListBox>("BlockList");
            _securityListBox = this.FindControl<NoneKeyListBox>("SecurityListBox");

            // Every key-up starts a search without awaiting it; UpdateSelectorItems filters out
            // empty or unchanged text.
            _input.KeyUp += (_, _) => { UpdateSelectorItems(_input.Text); };
            // Checked fires only when the box becomes checked, so the Cbas action is sent on
            // checking and never on unchecking.
            _settingTop.Checked += (_, _) =>
            {
                if (_settingTop.IsChecked ?? false)
                {
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown,
                        new[] { "自选", "自选板块", "分组股票置顶", "打开" });
                }
            };
            RegisterHotKey();

            _editBlockView = new Lazy<EditBlock>(() => new EditBlock());
        }

        /// <summary>
        /// Window.ShowDialog returns a Task that is not awaited here, so the lines after it fill
        /// the already open window. The cast assumes a classic desktop lifetime and throws under
        /// any other.
        /// </summary>
        public void ShowDialog(BlockManager manager, SelfBlockSetting setting)
        {
            _blockManager = manager;
            _inputSetting = setting;

            // With a null setting the checkboxes keep their AXAML state.
            if (setting != null)
            {
                _settingTop.IsChecked = setting.AddNewItemToTop;
                _settingRise.IsChecked = setting.DisplayRiseRate;
            }

            ShowDialog(((IClassicDesktopStyleApplicationLifetime)Application.Current.ApplicationLifetime).MainWindow);

            // Editing works on clones, so a cancel without saving leaves the manager's blocks
            // untouched; the snapshot is taken before any edit.
            var blockClones = manager.GetDuplicateList();
            BlockList = new ObservableCollection<BlockStockItem>(blockClones);
            _cacheStrategy = blockClones.Where(t => !t.IsSelfBlock);
            _cacheBlocks = JsonConvert.SerializeObject(BlockList);

            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown,
                new[] { "自选", "自选板块", "设置", "打开" });

            if (BlockList.Count > 0)
            {
                _blockList.SelectedItem = BlockList.FirstOrDefault();
            }
        }

        /// <summary>
        /// Inside the popup, Return adds the highlighted search result and Up/Down move the
        /// highlight through SelectorItems; at window level, Escape cancels and Return confirms.
        /// </summary>
        private void RegisterHotKey()
        {
            this.WindowRegisterControlHotKey(_popup, (_, _) => { AddSecurityToList(_searchList?.SelectedItem as SelectorDisplaySecurity); },
                new HotKeyRegisterPara(Key.Return));
            this.WindowRegisterControlHotKey(_popup, (_, e) =>
            {
                if (e.Key == Key.Down && SelectorItems != null)
                {
                    // IndexOf gives -1 when nothing is selected, so Down selects index 0 and Up
                    // computes -2, which is ignored; focus goes back to the input so typing can
                    // continue.
                    var index = SelectorItems.IndexOf(_searchList.SelectedItem as SelectorDisplaySecurity) + 1;
                    if (index <= SelectorItems.Count - 1)
                    {
                        _searchList.SelectedItem = SelectorItems[index];
                        _input.Focus();
                    }
                }
                else if (e.Key == Key.Up && SelectorItems != null)
                {
                    var index = SelectorItems.IndexOf(_searchList.SelectedItem as SelectorDisplaySecurity) - 1;
                    if (index >= 0)
                    {
                        _searchList.SelectedItem = SelectorItems[index];
                        _input.Focus();
                    }
                }


            }, new HotKeyRegisterPara(Key.Up), new HotKeyRegisterPara(Key.Down));

            this.RegisterWindowHotKey(Key.Escape, (_, _) => { CancelSelected(null, null); });
            this.RegisterWindowHotKey(Key.Return, (_, _) => { OkSelected(null, null); });
        }

        /// <summary>
        /// Loads one page of names starting at the given row. With 30 securities and a viewport of
        /// 12, MaxScrollValue becomes 18; a start of 25 is clamped to 18, so Skip(18).Take(12)
        /// shows rows 18 to 29.
        /// </summary>
        private async Task UpdateSecurityList(List<Security> securities, double start = 0)
        {
            // The version is captured before the await so the check after the request can tell
            // whether a newer call has started in the meantime.
            var version = ++_securityListVersion;
            if (securities.Count > ScrollViewportSize)
            {
                MaxScrollValue = securities.Count - ScrollViewportSize;
            }
            else
            {
                MaxScrollValue = 0;
            }

            // Starts above the maximum are clamped here, and negative starts are clamped to 0 by
            // the ScrollValue setter.
            ScrollValue = start > MaxScrollValue ? MaxScrollValue : start;

            IEnumerable<Security> subList;
            if (securities.Count > ScrollViewportSize)
            {
                // The cast truncates a fractional scroll position, for example 4.7 from a
                // scrollbar drag becomes row 4.
                subList = securities.Skip((int)ScrollValue).Take(12);
            }
            else
            {
                subList = securities;
            }

            RealtimeReplyData response;
            try
            {
                // If the request throws, the error is logged and the method returns, leaving the
                // previous SecurityList in place.
                response =
                    new RealtimeReplyData(
                        await DataCenter.Current.RequestRealtimeV2(subList, new[] { QuoteFields.security_name }), null);
            }
            catch (Exception ex)
            {
                Logger.Warning(ex.Message + ex.StackTrace);
                return;
            }

            // A newer call has already been issued, so this reply is dropped rather than
            // overwriting its page.
            if (version != _securityListVersion)
            {
                return;
            }

            var codes = new ObservableCollection<CodeListItem>();
            foreach (var item in subList)
            {
                // 对于有指数的情况，说明已经有请求过
                if (response.data.ContainsKey(item))
                {
                    if (response.data[item].TryGetValue(QuoteFields.security_name, out var value))
                    {
                        codes.Add(new CodeListItem(item.Market.ToString(), item.Code.ToString(),
                            value.ToString(), item.Code.ToString()));
                    }
                }
                else
                {
                    var value = DataPool.GetValue(item, QuoteFields.security_name);
                    if (value != null && !value.Equals(DBNull.Value))
                    {
                        codes.Add(new CodeListItem(item.Market.ToString(), item.Code.ToString(),
                            value.ToString(), item.Code.ToString()));
                    }
                }
            }

            // The whole collection is replaced rather than edited in place, so the view rebinds to
            // the new page.
            SecurityList = codes;
        }

        /// <summary>
        /// Runs a keyword search through KeywordWindowLimiter. A null result clears _searchText so
        /// the same text can be retried; IsAdded marks matches already in the selected block, and
        /// the first match is preselected so Return can add it.
        /// </summary>
        private async Task UpdateSelectorItems(string keys = "")
        {
            if (string.IsNullOrEmpty(keys))
            {
                return;
            }

            if (!string.IsNullOrWhiteSpace(_searchText) && _searchText.Equals(keys))
            {
                return;
            }

            _searchText = keys;
            Func<Task<DataResponseV2>> query = () => DataCenter.Current.RequestQuerySecuritiesV2(keys);
            var result = await SlidingController.KeywordWindowLimiter.CallAsync(query);
            if (result == null)
            {
                _searchText = null;
                return;
            }

            var response = new CodeListReplyData(result);
            var codes = new ObservableCollection<SelectorDisplaySecurity>();
            foreach (var item in response.data)
            {
                var description = new SelectorDisplaySecurity
                {
                    Code = item.code_display,
                    Market = item.market_display,
                    MarketStr = item.market_str,
                    Name = item.name,
                    RealCode = item.code,
                    IsAdded = SelectedBlock?.IsExist(item.market_str, item.code) ?? false,
                };
                codes.Add(description);
            }

            SelectorItems = codes;
            _searchList.SelectedItem = SelectorItems.FirstOrDefault();
        }

        /// <summary>
        /// Hides the window first. If nothing changed, it returns without clearing _blockManager or
        /// BlockList, and the next ShowDialog replaces them. Otherwise a confirm box either saves
        /// through OkSelected or discards the edits, then clears the references in both cases.
        /// </summary>
        private void CancelSelected(object sender, RoutedEventArgs e)
        {
            Hide();
            if (!CheckChanged())
            {
                return;
            }

            MessageBox.ShowConfirmBox("是否保存操作", result =>
            {
                if (result.Equals(MessageResult.Ok) || result.Equals(MessageResult.Yes))
                {
                    OkSelected(sender, e);
                }

                _blockManager = null;
                _inputSetting = null;
                BlockList.Clear();

                Focus();
            }, null, false, this);
        }

        /// <summary>
        /// Hides the window. When CheckChanged reports edits, it broadcasts a new SelfBlockSetting
        /// under the token and merges BlockList into the manager, then drops the manager, the
        /// settings and the clone list.
        /// </summary>
        private void OkSelected(object sender, RoutedEventArgs args)
        {
            Hide();
            if (CheckChanged())
            {
                // 自选股板块设置信息修改
                var settingModel = new SelfBlockSetting
                {
                    AddNewItemToTop = _settingTop.IsChecked ?? false,
                    DisplayRiseRate = _settingRise.IsChecked ?? false,
                };

                Messenger.Default.Send(settingModel, "SelfBlockSettingChangedToken");

                _blockManager.MergeBlocks(BlockList);
            }

            _blockManager = null;
            _inputSetting = null;

            BlockList.Clear();
        }

        /// <summary>
        /// Asks the manager for the next free block, using the strategy blocks plus the edited
        /// list; null means the limit has been reached. The name validator rejects "自选股" and any
        /// name already shown in BlockList. On OK, a new Block keeps the reserved id, takes the
        /// typed name, and the new item is appended and selected.
        /// </summary>
        private async void CreatNewBlock(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_isCreating)
                {
                    return;
                }

                _isCreating = true;

                var blocks = new List<BlockStockItem>(_cacheStrategy);
                blocks.AddRange(BlockList);
                var tmpBlock = _blockManager.GetNextBlock(blocks);
                if (tmpBlock == null)
                {
                    // The flag is reset here because the dialog callback, which normally resets
                    // it, never runs on this path.
                    await MessageBox.ShowPromptBox("创建板块数量已达上限", owner: this);
                    _isCreating = false;
                    return;
                }

                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown,
                    new[] { "自选", "自选板块", "设置", "新建", "打开" });
                _editBlockView.Value.ShowDialog(tmpBlock.name, this,
                    name =>
                    {
                        if (name.Equals("自选股"))
                        {
                            return false;
                        }

                        return !BlockList.Any(t => t.Name.Equals(name));
                    }, (isOk, name) =>
                    {
                        Focus();
                        if (isOk)
                        {
                            tmpBlock = new Block(tmpBlock.id, name);
                            var item = new BlockStockItem(tmpBlock, false);
                            BlockList.Add(item);
                            _blockList.SelectedItem = item;
                        }

                        _isCreating = false;
                    });
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// The clicked icon's Tag carries the block; after confirmation it is removed from the
        /// edited list and the first remaining block is selected, or null if none remain.
        /// </summary>
        private void DeleteBlock(object sender, RoutedEventArgs e)
        {
            if (sender is PrivotecIcon btn && btn?.Tag is BlockStockItem item && item != null)
            {
                MessageBox.ShowConfirmBox($@"是否删除“{item.Name}”及板块中的股票？", result =>
                {
                    if (result.Equals(MessageResult.Ok) || result.Equals(MessageResult.Yes))
                    {
                        BlockList.Remove(item);
                        this._blockList.SelectedItem = BlockList.FirstOrDefault();
                    }

                    Focus();
                }, "确认", false, this);
            }
        }

        /// <summary>
        /// Renames through the shared dialog; keeping the current name is allowed, and any other
        /// name must not match an existing Block.name. Only item.Name changes, and only on OK.
        /// </summary>
        private void EditBlock(object sender, RoutedEventArgs e)
        {
            if (sender is PrivotecIcon btn && btn?.Tag is BlockStockItem item && item != null)
            {
                var tmpBlock = item.Block;
                _editBlockView.Value.ShowDialog(tmpBlock.name, this,
                    name =>
                    {
                        if (name == tmpBlock.name)
                        {
                            return true;
                        }

                        return !BlockList.Any(t => t.Block.name.Equals(name));
                    }, (isOk, name) =>
                    {
                        if (isOk)
                        {
                            item.Name = name;
                        }
                    });
            }
        }

        /// <summary>
        /// Removing and reinserting the item can move the list box selection, so the block selected
        /// beforehand is restored afterwards. For example, moving D in [A, B, C, D] gives [A, D, B,
        /// C].
        /// </summary>
        private void MoveBlockToTop(object sender, RoutedEventArgs e)
        {
            if (sender is PrivotecIcon btn && btn?.Tag is BlockStockItem item && item != null)
            {
                var block = SelectedBlock;
                BlockList.Remove(item);
                // 指定默认板块前，需要预留出位置来
                BlockList.Insert(1, item);
                _blockList.SelectedItem = block;
            }
        }

        /// <summary>
        /// After a 50 ms delay it scrolls the current SelectedBlock into view on the UI thread;
        /// exceptions are logged because an async void handler has no caller to catch them.
        /// </summary>
        private async void _blockList_PropertyChanged(object sender, AvaloniaPropertyChangedEventArgs e)
        {
            try
            {
                if (e.Property.Name.Equals("SelectedItem"))
                {
                    await Task.Delay(50);
                    await Dispatcher.UIThread.InvokeAsync(() =>
                    {
                        _blockList.ScrollIntoView(SelectedBlock);
                    }, DispatcherPriority.Normal);
                }
            }
            catch (Exception exception)
            {
                Logger.Warning(exception.Message + exception.StackTrace);
            }
        }

        /// <summary>
        /// After confirmation, it empties the selected block and the visible page; the scroll
        /// values are not reset here.
        /// </summary>
        private void ClearSecurityList(object sender, RoutedEventArgs e)
        {
            MessageBox.ShowConfirmBox("确定清空该板块所有股票吗？", result =>
            {
                if (result.Equals(MessageResult.Ok) || result.Equals(MessageResult.Yes))
                {
                    SelectedBlock.RemoveAllSecurity();
                    SecurityList.Clear();
                }

                Focus();
            }, "提示", false, this);
        }

        /// <summary>
        /// Clears the previous results and _searchText so that typing the same keyword again runs a
        /// fresh search, then opens the popup with focus in the input.
        /// </summary>
        private void AddSecurity(object sender, RoutedEventArgs e)
        {
            SelectorItems?.Clear();
            _searchText = null;
            _input.Text = string.Empty;
            _popup.IsOpen = true;
            _input.Focus();
        }

        private void DeleteSecurity(object sender, RoutedEventArgs e)
        {
            // 当删除数据时，由于绑定数据集，删除后位置上的数据会被扣除（除非改用scroller实现）
            // 解决方案，当删除后，需要进行动态修改
            if (sender is PrivotecIcon icon && icon?.Tag is CodeListItem target && target != null)
            {

                // The page is reloaded at the current ScrollValue so later rows move up. With 13
                // items, a viewport of 12 and a scroll of 1, deleting one leaves 12 items and a
                // maximum of 0, so the start is pulled back to 0.
                SelectedBlock.RemoveSecurity(new Security(target.market_str, target.code));
                UpdateSecurityList(SelectedBlock.GetSecurityList(), ScrollValue);
            }
        }

        private void MoveSecurityToTop(object sender, RoutedEventArgs e)
        {
            if (sender is PrivotecIcon icon && icon?.Tag is CodeListItem target && target != null)
            {

                // Reloads from row 0 after the move.
                SelectedBlock.ToTopSecurity(new Security(target.market_str, target.code));
                UpdateSecurityList(SelectedBlock.GetSecurityList());
            }
        }

        private void SearchList_PointerReleased(object sender, PointerReleasedEventArgs e)
        {
            var item = _searchList.SelectedItem as SelectorDisplaySecurity;
            if (item != null)
            {
                AddSecurityToList(item);
            }
        }

        /// <summary>
        /// Ignores null targets and matches already marked IsAdded. With the "top" setting the
        /// security is added first and the page starts at row 0; otherwise the current
        /// MaxScrollValue is passed and then clamped against the maximum recalculated for the
        /// longer list. The refresh is not awaited.
        /// </summary>
        private void AddSecurityToList(SelectorDisplaySecurity target)
        {
            if (target != null && !target.IsAdded)
            {
                var security = new Security(target.MarketStr, target.RealCode);
                SelectedBlock.AddSecurity(security, _settingTop.IsChecked ?? false);
                // 不用等待，时间不是很长
                if (_settingTop.IsChecked ?? false)
                {
                    UpdateSecurityList(SelectedBlock.GetSecurityList());
                }
                else
                {
                    UpdateSecurityList(SelectedBlock.GetSecurityList(), MaxScrollValue);
                }
                // Marking the match stops a second Return or click from adding it again.
                target.IsAdded = true;

                _input.Focus();
                _input.SelectionStart = 0;
            }
        }

        private void ScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            // Step events reload at the current ScrollValue, and EndScroll reloads at the
            // scrollbar's new value; thumb tracking and other events load nothing, so dragging
            // loads a page only when the thumb is released.
            switch (e.ScrollEventType)
            {
                case ScrollEventType.SmallDecrement:
                case ScrollEventType.LargeDecrement:
                    UpdateSecurityList(SelectedBlock.GetSecurityList(), ScrollValue);
                    break;
                case ScrollEventType.SmallIncrement:
                case ScrollEventType.LargeIncrement:
                    UpdateSecurityList(SelectedBlock.GetSecurityList(), ScrollValue);
                    break;
                case ScrollEventType.EndScroll:
                    UpdateSecurityList(SelectedBlock.GetSecurityList(), e.NewValue);
                    break;
                default:
                    break;
            }
        }

        private void DockPanel_PointerWheelChanged(object sender, PointerWheelEventArgs e)
        {
            // Each wheel notch moves a full viewport back or forward, and UpdateSecurityList
            // clamps the result to the valid range.
            if (e.Delta.Y > 0)
            {
                UpdateSecurityList(SelectedBlock.GetSecurityList(), ScrollValue - ScrollViewportSize);
            }
            else if (e.Delta.Y < 0)
            {
                UpdateSecurityList(SelectedBlock.GetSecurityList(), ScrollValue + ScrollViewportSize);
            }
        }

        /// <summary>
        /// At the first row, Up scrolls the page back one row and keeps row 0 selected; at the last
        /// row, Down scrolls forward one row and keeps the last row selected. The update is awaited
        /// so the selection is set on the new page, and it is set even if that reply was dropped or
        /// failed.
        /// </summary>
        private async void SecurityListBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (sender is NoneKeyListBox listBox)
            {
                switch (e.Key)
                {
                    case Key.Up:
                        if (listBox.SelectedIndex == 0)
                        {
                            await UpdateSecurityList(SelectedBlock.GetSecurityList(), ScrollValue - 1);
                            listBox.SelectedIndex = 0;
                            listBox.Focus();
                        }
                        else
                        {
                            listBox.SelectedIndex = listBox.SelectedIndex - 1;
                        }
                        break;
                    case Key.Down:
                        if (listBox.ItemCount - 1 <= listBox.SelectedIndex)
                        {
                            await UpdateSecurityList(SelectedBlock.GetSecurityList(), ScrollValue + 1);
                            listBox.SelectedIndex = listBox.ItemCount - 1;
                            listBox.Focus();
                        }
                        else
                        {
                            listBox.SelectedIndex = listBox.SelectedIndex + 1;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Both page handlers move the view by only one row, with clamping done by
        /// UpdateSecurityList.
        /// </summary>
        private void SecurityListBox_UpPageHandler()
        {
            UpdateSecurityList(SelectedBlock.GetSecurityList(), ScrollValue - 1);
        }

        private void SecurityListBox_DownPageHandler()
        {
            UpdateSecurityList(SelectedBlock.GetSecurityList(), ScrollValue + 1);
        }

        /// <summary>
        /// Reports no change only when both checkboxes equal the stored settings and the serialized
        /// list equals the snapshot; the comparison uses lifted bool? equality, so a null setting
        /// compared with a checked or unchecked box counts as a change.
        /// </summary>
        private bool CheckChanged()
        {
            if ((_settingTop.IsChecked == _inputSetting?.AddNewItemToTop) &&
                _settingRise.IsChecked == _inputSetting?.DisplayRiseRate &&
                JsonConvert.SerializeObject(BlockList).Equals(_cacheBlocks))
            {
                return false;
            }

            return true;
        }
    }
}
