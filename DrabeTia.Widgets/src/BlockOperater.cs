/*
 * A modal dialog for editing the user's watch-list groups, which works on a copy of the groups
 * held by a BlockManager. ShowDialog stores the manager, fills BlockList from it and keeps a JSON
 * snapshot of that list. Choosing a group loads a 12-row window of its securities, with names
 * fetched through UpdateSecurityList, and the scroll bar and mouse wheel move that window. Typed
 * text runs a security search; clicking a result adds it to the selected group. OkSelected merges
 * BlockList back into the manager and broadcasts the checkbox settings. Both closing paths null
 * the manager and clear BlockList, so ShowDialog must be called again before the dialog is reused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using DrabeTia.Glue;
using DrabeTia.Glue.SelfBlock;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.Input;
using DrabeTia.UI.ViewBase;
using DrabeTia.Util.Inherit;
using Privotec.Util;
using Newtonsoft.Json;
using Application = Avalonia.Application;

namespace DrabeTia.Widgets
{
    public partial class BlockOperater : WindowImplBase, IHotKey
    {
        #region Private Fields

        /// <summary>
        /// Set by ShowDialog and nulled when the dialog closes. CreatNewBlock and OkSelected
        /// dereference it, so they work only between ShowDialog and close.
        /// </summary>
        private BlockManager _blockManager;
        /// <summary>
        /// Kept from ShowDialog and cleared together with the manager on close.
        /// </summary>
        private SelfBlockSetting _inputSetting;
        /// <summary>
        /// JSON snapshot of BlockList, serialized right after loading and before any edit.
        /// </summary>
        private string _cacheBlocks;

        /// <summary>
        /// Blocks a second CreatNewBlock while one is running. It is reset when the limit prompt
        /// closes or when the name dialog's callback runs.
        /// </summary>
        private bool _isCreating;

        private readonly Popup _popup;
        private readonly TextBox _input;
        private readonly PrivotecCheckBox _settingTop;
        private readonly PrivotecCheckBox _settingRise;
        private readonly ListBox _searchList;
        private readonly ListBox _blockList;
        private readonly NoneKeyListBox _securityListBox;

        private string _searchText;

        /// <summary>
        /// Counts UpdateSecurityList calls so only the latest reply replaces the rows.
        /// </summary>
        private int _securityListVersion;

        /// <summary>
        /// The manager's groups whose IsSelfBlock is false. This is a deferred Where over the
        /// loaded list, so it is evaluated each time it is enumerated.
        /// </summary>
        private IEnumerable<BlockStockItem> _cacheStrategy;

        /// <summary>
        /// One EditBlock instance, built on the first create or rename and reused after that.
        /// </summary>
        private readonly Lazy<EditBlock> _editBlockView = new Lazy<EditBlock>(() => new EditBlock());

        #endregion

        #region Avalonia-Props

        /// <summary>
        /// Backing field. The SelectedBlock getter reads this field, not the styled property.
        /// </summary>
        private BlockStockItem _selectedBlock;

        public PrivotecObservableCollection<BlockStockItem> BlockList
        {
            get => GetValue(BlockListProperty);
            set => SetValue(BlockListProperty, value);
        }

        public BlockStockItem SelectedBlock
        {
            get => _selectedBlock;
            // Securities are reloaded from scroll position 0 only when a different, non-null group
            // is assigned. Assigning null or the same group keeps the current rows.
            set
            {
                if (value != null && value != _selectedBlock)
                {
                    var securities = value.GetSecurityList();
                    UpdateSecurityList(securities);
                }

                SetAndRaise(SelectedBlockProperty, ref _selectedBlock, value);
            }
        }

        internal PrivotecObservableCollection<CodeListItem> SecurityList
        {
            get => GetValue(SecurityListProperty);
            set => SetValue(SecurityListProperty, value);
        }

        internal PrivotecObservableCollection<SelectorDisplaySecurity> SelectorItems
        {
            get => GetValue(SelectorItemsProperty);
            set => SetValue(SelectorItemsProperty, value);
        }

        /// <summary>
        /// Upper limit for ScrollValue. UpdateSecurityList sets it before ScrollValue so the clamp
        /// uses the current list length.
        /// </summary>
        internal double MaxScrollValue
        {
            get => GetValue(MaxScrollValueProperty);
            set
            {
                SetValue(MaxScrollValueProperty, value);
            }
        }

        public double ScrollValue
        {
            get => GetValue(ScrollValueProperty);
            set
            {
                // Clamps to 0..MaxScrollValue. For example, with a maximum of 8, setting 11 stores
                // 8 and setting -12 stores 0.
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

        public double ScrollViewportSize
        {
            get => GetValue(ScrollViewportSizeProperty);
            set => SetValue(ScrollViewportSizeProperty, value);
        }

        #endregion

        #region 重载与常用函数

        public BlockOperater()
        {
            InitializeComponent();

            DataContext = this;

            // Number of visible rows; it matches the fixed Take(12) in UpdateSecurityList.
            ScrollViewportSize = 12;

            titleImage.Source = Application.Current.GetBitmap();

            _popup = this.FindControl<Popup>(nameof(popup_selector));

            _input = this.FindControl<TextBox>(nameof(input_text));
            // Every key release starts a search. UpdateSelectorItems ignores empty text and text
            // equal to the last query, so keys that don't change the text send no request.
            _input.KeyUp += (sender, e) =>
            {
                UpdateSelectorItems(_input.Text);
            };

            _settingTop = this.FindControl<PrivotecCheckBox>(nameof(setting_top));
            _settingTop.Click += (sender, e) =>
            {
                // A usage action is recorded only when the box is switched on. The checked state
                // itself is read later by AddSecurityToList and OkSelected.
                if (_settingTop.IsChecked == true)
                {
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "自选", "自选板块", "分组股票置顶", "打开");
                }
            };

            _settingRise = this.FindControl<PrivotecCheckBox>(nameof(setting_rise));
            // The checkbox is hidden together with its caption. ShowDialog still sets its state
            // and OkSelected still saves it.
            _settingRise.IsVisible = false;

            var riseComment = this.FindControl<TextBlock>(nameof(settingRiseComment));
            riseComment.IsVisible = false;

            _searchList = this.FindControl<ListBox>(nameof(securities_list));
            _searchList.PointerReleased += SearchList_PointerReleased;

            _blockList = this.FindControl<ListBox>(nameof(block_list));
            // Reacts to list box property changes so the selected group can be scrolled into view.
            _blockList.PropertyChanged += _blockList_PropertyChanged;

            _securityListBox = this.FindControl<NoneKeyListBox>(nameof(securityListBox));
            _securityListBox.UpPageHandler += SecurityListBox_UpPageHandler;
            _securityListBox.DownPageHandler += SecurityListBox_DownPageHandler;
            _securityListBox.KeyDown += SecurityListBox_KeyDown;


            RegisterHotKey();
        }

        public void ShowDialog(BlockManager manager, SelfBlockSetting setting)
        {
            _blockManager = manager;
            _inputSetting = setting;

            // With a null setting the checkboxes keep whatever state they already had.
            if (setting != null)
            {
                _settingTop.IsChecked = setting.AddNewItemToTop;
                _settingRise.IsChecked = setting.DisplayRiseRate;
            }

            // Window.ShowDialog returns a Task that is not awaited here, so the list is filled
            // after the window is already open.
            ShowDialog((Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime).MainWindow);

            // The same list feeds BlockList and _cacheStrategy, and the snapshot below is taken
            // from BlockList before the user can change anything.
            var nameList = manager.GetDuplicateList();
            BlockList = new PrivotecObservableCollection<BlockStockItem>(nameList);
            _cacheStrategy = nameList.Where(t => !t.IsSelfBlock);
            _cacheBlocks = JsonConvert.SerializeObject(BlockList);

            PrivotecCbas.Current.SendAction(
                CbasKeyInput.NoneKey,
                CbasMouseInput.LeftButtonDown,
                "自选", "自选板块", "设置", "打开");

            // Selects the first group so a group is active when the dialog opens.
            if (BlockList.Count > 0)
            {
                _blockList.SelectedItem = BlockList.FirstOrDefault();
            }
        }
        #endregion

        #region 事件

        /// <summary>
        /// 注册该窗口的快捷键
        /// </summary>
        private void RegisterHotKey()
        {
            // 搜索弹出框回车
            this.WindowRegisterControlHotKey(_popup, PopupEnterHotKey, new HotKeyRegisterPara(Key.Enter));
            // 搜索弹出框上下箭头
            this.WindowRegisterControlHotKey(_popup, PopupArrowHotKey, new HotKeyRegisterPara(Key.Up), new HotKeyRegisterPara(Key.Down));
            // Esc
            this.RegisterWindowHotKey(Key.Escape, EscapeHotKey, KeyModifiers.None);
            // 回车
            this.RegisterWindowHotKey(Key.Enter, EnterHotKey, KeyModifiers.None);
        }


        /// <summary>
        /// 改变股票显示数据
        /// </summary>
        private async Task UpdateSecurityList(List<Security> securities, double start = 0)
        {
            // Window math: 30 securities with 12 rows give a maximum of 18, so a start of 25
            // becomes ScrollValue 18 and Skip(18).Take(12) shows items 18 to 29. With 5 securities
            // the maximum is 0 and all five are shown.
            if (securities.Count > ScrollViewportSize)
            {
                MaxScrollValue = securities.Count - ScrollViewportSize;
            }
            else
            {
                MaxScrollValue = 0.0;
            }

            ScrollValue = start > MaxScrollValue ? MaxScrollValue : start;

            IEnumerable<Security> subList;
            if (securities.Count > ScrollViewportSize)
            {
                subList = securities.Skip((int)ScrollValue).Take(12);
            }
            else
            {
                subList = securities;
            }

            // Only the visible slice is requested, and only the name field.
            var version = ++_securityListVersion;
            var rsp = await DataCenter.Current.RequestRealtimeV2(subList, new[] {QuoteFields.security_name});
            if (version != _securityListVersion)
            {
                return;
            }
            var reply = new RealtimeReplyData(rsp);

            PrivotecObservableCollection<CodeListItem> displays = new PrivotecObservableCollection<CodeListItem>();
            // Securities missing from the reply fall back to DataPool. Entries with no name, or
            // with a reply lacking the name field, are skipped, so fewer than 12 rows can appear.
            foreach (var security in subList)
            {
                if (reply.data.ContainsKey(security))
                {
                    var dic = reply.data[security];
                    if (dic.TryGetValue(QuoteFields.security_name, out var result))
                    {
                        displays.Add(new CodeListItem(security.Market.ToString(), security.Code.ToString(),
                            result.ToString(), security.Code.ToString()));
                    }
                }
                else
                {
                    object name = DataPool.GetValue(security, QuoteFields.security_name);
                    if (name == null || name.Equals(System.DBNull.Value))
                    {
                        continue;
                    }

                    displays.Add(new CodeListItem(security.Market.ToString(), security.Code.ToString(), name.ToString(),
                        security.Code.ToString()));
                }
            }

            // Replaces the whole collection instead of changing the old one in place.
            SecurityList = displays;
        }

        /// <summary>
        /// 更新候选项列表，模糊搜索使用
        /// </summary>
        private async Task UpdateSelectorItems(string keys = "")
        {
            // Empty text returns early and leaves the previous results on screen.
            if (string.IsNullOrEmpty(keys))
            {
                return;
            }

            if (!string.IsNullOrWhiteSpace(_searchText) && _searchText.Equals(keys))
            {
                return;
            }

            // The query is remembered before the request, so repeating the same text does not
            // search again.
            _searchText = keys;

            var rsp = await DataCenter.Current.RequestQuerySecuritiesV2(keys);
            if (keys != _searchText) return;
            var replyData = new CodeListReplyData(rsp);

            var securities = new PrivotecObservableCollection<SelectorDisplaySecurity>();
            foreach (var item in replyData.data)
            {
                // IsAdded marks results already in the selected group; it is false when no group
                // is selected.
                var security = new SelectorDisplaySecurity()
                {
                    Code = item.code_display,
                    Market = item.market_display,
                    MarketStr = item.market_str,
                    Name = item.name,
                    RealCode = item.code,
                    IsAdded = SelectedBlock?.IsExist(item.market_str, item.code) ?? false
                };
                securities.Add(security);
            }

            SelectorItems = securities;

            // Preselects the first result.
            _searchList.SelectedItem = SelectorItems.FirstOrDefault();
        }

        /// <summary>
        /// 取消操作股票选择
        /// </summary>
        private void CancelSelected(object sender, RoutedEventArgs e)
        {
            // The window is hidden first. A save prompt appears only if CheckChanged reports
            // changes; otherwise nothing else happens here.
            Hide();
            if (CheckChanged())
            {
                MessageBox.ShowConfirmBox("是否保存操作", result =>
                {
                    if (result == MessageResult.Ok || result == MessageResult.Yes)
                    {
                        // OkSelected performs the merge and cleanup. The clearing lines below then
                        // run again on already-cleared state.
                        OkSelected(sender, e);
                    }

                    _blockManager = null;
                    _inputSetting = null;
                    BlockList.Clear();
                    Focus();
                }, null, false, this);
            }
        }

        /// <summary>
        /// 确认操作股票选择
        /// </summary>
        private void OkSelected(object sender, RoutedEventArgs args)
        {
            Hide();

            // The settings broadcast and the merge happen only when there are changes, but the
            // cleanup below always runs.
            if (CheckChanged())
            {
                var setting = new SelfBlockSetting()
                {
                    AddNewItemToTop = _settingTop.IsChecked.GetValueOrDefault(),
                    DisplayRiseRate = _settingRise.IsChecked.GetValueOrDefault()
                };
                // Receivers must subscribe to this same token string to get the new checkbox
                // values.
                Messenger.Default.Send(setting, "SelfBlockSettingChangedToken");

                // The manager receives the edited list, including group order, renames, deletions
                // and new groups.
                _blockManager.MergeBlocks(BlockList);
            }

            _blockManager = null;
            _inputSetting = null;
            // Clearing must come after MergeBlocks, which still reads BlockList.
            BlockList.Clear();
        }

        /// <summary>
        /// 创建新板块
        /// </summary>
        private async void CreatNewBlock(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_isCreating)
                    return;

                _isCreating = true;

                // The non-self groups and the current groups are combined so GetNextBlock is given
                // every existing group. A null result means the limit is reached.
                List<BlockStockItem> tmpAllNames = new List<BlockStockItem>(_cacheStrategy);
                tmpAllNames.AddRange(BlockList);
                var tmpBlock = _blockManager.GetNextBlock(tmpAllNames);
                if (tmpBlock == null)
                {
                    await MessageBox.ShowPromptBox("创建板块数量已达上限", null, this);
                    _isCreating = false;
                    return;
                }

                PrivotecCbas.Current.SendAction(
                    CbasKeyInput.NoneKey,
                    CbasMouseInput.LeftButtonDown,
                    "自选", "自选板块", "设置", "新建", "打开");

                // The validator rejects the literal "自选股" and any name already used as a Name in
                // BlockList. The second callback runs when the name dialog closes.
                _editBlockView.Value.ShowDialog(tmpBlock.name, this, name =>
                    {
                        if (name.Equals("自选股"))
                        {
                            return false;
                        }

                        return !BlockList.Any(t => t.Name.Equals(name));
                    },
                    (isOk, name) =>
                    {
                        Focus();
                        if (isOk)
                        {
                            // The new Block keeps the id from GetNextBlock but takes the entered
                            // name. The new item is then added and selected.
                            tmpBlock = new Privotec.Core.Block(tmpBlock.id, name);
                            var stockItem = new BlockStockItem(tmpBlock, false);
                            BlockList.Add(stockItem);
                            _blockList.SelectedItem = stockItem;
                        }

                        _isCreating = false;
                    });
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message + ex.StackTrace, true);
            }
        }

        /// <summary>
        /// 删除板块
        /// </summary>
        private void DeleteBlock(object sender, RoutedEventArgs e)
        {
            // The clicked icon's Tag carries the group it belongs to.
            if (sender is PrivotecIcon btn && btn.Tag is BlockStockItem item)
            {
                MessageBox.ShowConfirmBox($"是否删除“{item.Name}”及板块中的股票？", result =>
                {
                    if (result == MessageResult.Ok || result == MessageResult.Yes)
                    {
                        BlockList.Remove(item);
                        // After removal the first remaining group is selected, or null if the list
                        // is now empty.
                        _blockList.SelectedItem = BlockList.FirstOrDefault();
                    }

                    Focus();
                }, "确认", false, this);
            }
        }

        /// <summary>
        /// 编辑板块
        /// </summary>
        private void EditBlock(object sender, RoutedEventArgs e)
        {
            if (sender is PrivotecIcon btn && btn.Tag is BlockStockItem item)
            {
                var tmpBlock = item.Block;
                // The unchanged name is always accepted. Other names are checked against each
                // item's Block.name.
                _editBlockView.Value.ShowDialog(tmpBlock.name, this, name =>
                {
                    if (name == tmpBlock.name)
                        return true;
                    return !BlockList.Any(t => t.Block.name.Equals(name));
                }, (isOk, name) =>
                {
                    if (isOk)
                    {
                        // Only the item's Name is assigned here.
                        item.Name = name;
                    }
                });
            }
        }

        /// <summary>
        /// 上移板块
        /// </summary>
        private void MoveBlockToTop(object sender, RoutedEventArgs e)
        {
            if (sender is PrivotecIcon btn && btn.Tag is BlockStockItem item)
            {
                // The current selection is remembered because Remove and Insert can move or clear
                // the list box selection.
                var select = SelectedBlock;
                BlockList.Remove(item);
                // Index 1 puts the group right after the first entry, which stays fixed at the
                // head.
                BlockList.Insert(1, item);
                _blockList.SelectedItem = select;
            }
        }

        private async void _blockList_PropertyChanged(object sender, AvaloniaPropertyChangedEventArgs e)
        {
            try
            {
                if (e.Property.Name.Equals("SelectedItem"))
                {
                    // Waits 50 ms, then scrolls on the UI thread, so the scroll runs after the
                    // selection change has been handled.
                    await Task.Delay(50);
                    await Dispatcher.UIThread.InvokeAsync(() => { _blockList.ScrollIntoView(SelectedBlock); });
                }
            }
            catch (Exception exception)
            {
                Logger.Warning(exception.Message + exception.StackTrace, true);
            }
        }

        /// <summary>
        /// 清空底部列表
        /// </summary>
        private void ClearSecurityList(object sender, RoutedEventArgs e)
        {
            MessageBox.ShowConfirmBox("确定清空该板块所有股票吗？", result =>
            {
                if (result == MessageResult.Ok || result == MessageResult.Yes)
                {
                    // Empties both the group model and the displayed rows. The scroll values are
                    // left as they were.
                    SelectedBlock.RemoveAllSecurity();
                    SecurityList.Clear();
                }

                Focus();
            }, "提示", false, this);
        }

        /// <summary>
        /// 底部列表添加股票
        /// </summary>
        private void AddSecurity(object sender, RoutedEventArgs e)
        {
            // Resets the search popup by clearing old results and text, then opens it and focuses
            // the input.
            SelectorItems?.Clear();
            _searchText = null;
            _input.Text = string.Empty;
            _popup.IsOpen = true;
            _input.Focus();
        }

        /// <summary>
        ///  底部列表删除股票
        /// </summary>
        private void DeleteSecurity(object sender, RoutedEventArgs e)
        {
            if (sender is PrivotecIcon btn && btn.Tag is CodeListItem item)
            {
                // Reloads at the current position. If the list got shorter, the start is clamped
                // to the new maximum.
                SelectedBlock.RemoveSecurity(new Security(item.market_str, item.code));
                UpdateSecurityList(SelectedBlock.GetSecurityList(), ScrollValue);
            }
        }

        private void MoveSecurityToTop(object sender, RoutedEventArgs e)
        {
            if (sender is PrivotecIcon btn && btn.Tag is CodeListItem item)
            {
                // Reloads from position 0 so the moved security is visible on the first row.
                SelectedBlock.ToTopSecurity(new Security(item.market_str, item.code));
                UpdateSecurityList(SelectedBlock.GetSecurityList());
            }
        }

        #endregion

        /**
         * 添加新增股票，搜索列表事件
         */
        #region 添加新增股票，搜索列表事件

        /// <summary>
        /// 鼠标左键松开事件
        /// </summary>
        private void SearchList_PointerReleased(object sender, PointerReleasedEventArgs e)
        {
            // Adds the result that is selected when the pointer is released over the search list.
            if (_searchList.SelectedItem is SelectorDisplaySecurity item)
            {
                AddSecurityToList(item);
            }
        }

        /// <summary>
        /// 更新列表
        /// </summary>
        private void AddSecurityToList(SelectorDisplaySecurity target)
        {
            // Null targets and results already marked IsAdded are ignored, so a second click adds
            // nothing.
            if (target != null && !target.IsAdded)
            {
                var security = new Security(target.MarketStr, target.RealCode);
                SelectedBlock.AddSecurity(security, _settingTop.IsChecked == true);

                // With add-to-top on, the list reloads at 0 to show the new first row. Otherwise
                // it asks for the end of the list, which UpdateSecurityList clamps to the new
                // maximum.
                if (_settingTop.IsChecked == true)
                {
                    UpdateSecurityList(SelectedBlock.GetSecurityList());
                }
                else
                {
                    UpdateSecurityList(SelectedBlock.GetSecurityList(), double.MaxValue);
                }

                target.IsAdded = true;

                _input.Focus();
                // Focus returns to the search box with the caret at the start, ready for the next
                // search.
                _input.SelectionStart = 0;
            }
        }
        #endregion

        #region 滚动事件

        private void ScrollBar_Scroll(object sender, ScrollEventArgs e)
        {

            // Thumb drags reload at e.NewValue. Small steps reload at the current ScrollValue, and
            // other scroll event types are ignored.
            switch (e.ScrollEventType)
            {
                case ScrollEventType.ThumbTrack:
                    {
                        UpdateSecurityList(SelectedBlock.GetSecurityList(), e.NewValue);
                    }
                    break;
                case ScrollEventType.SmallDecrement:
                    {
                        UpdateSecurityList(SelectedBlock.GetSecurityList(), ScrollValue);
                    }
                    break;

                case ScrollEventType.SmallIncrement:
                    {
                        UpdateSecurityList(SelectedBlock.GetSecurityList(), ScrollValue);
                    }
                    break;
            }
        }

        private void DockPanel_PointerWheelChanged(object sender, PointerWheelEventArgs e)
        {
            // Each wheel notch moves a whole page of 12 rows. For example, wheel-up at ScrollValue
            // 5 requests -7, which the ScrollValue setter clamps to 0.
            if (e.Delta.Y > 0)
            {
                UpdateSecurityList(SelectedBlock.GetSecurityList(), ScrollValue - ScrollViewportSize);
            }
            else if (e.Delta.Y < 0)
            {
                UpdateSecurityList(SelectedBlock.GetSecurityList(), ScrollValue + ScrollViewportSize);
            }
        }

        #endregion
    }
}
