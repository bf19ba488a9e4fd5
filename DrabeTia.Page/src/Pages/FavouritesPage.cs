/*
 * Shows the user's watchlist blocks as tabs: the favourites list plus their own groups. As many
 * tabs as fit beside the manager panel are shown, and the rest go into a drop-down combo. Setting
 * BlockList builds DisplayBlockList and calls RefreshUI. RefreshUI also reruns whenever the tab
 * panel, the combo or the page changes size; it rebuilds HidenBlockList and then lets
 * UpdateHidenBlockListHeader choose what the combo shows. Setting SelectedBlock switches between
 * the favourites grid and the block grid and updates the add-security button, which BlockManager
 * change events also refresh. Group management first passes LoginCheck, which offers guests a
 * registration browser whose login callback saves the account and offers a restart.
 */
using System;
using System.Linq;
using System.Timers;
using System.Windows.Input;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Threading;
using Avalonia.VisualTree;
using CefNet.Avalonia.PrivotecCef;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using DrabeTia.Glue;
using DrabeTia.Glue.SelfBlock;
using DrabeTia.Page.BrowserAPI;
using DrabeTia.Page.ViewModels;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.Helpers;
using DrabeTia.Util;
using DrabeTia.Util.Helpers;
using DrabeTia.Util.Inherit;
using DrabeTia.Widgets;
using System.Windows;
using Avalonia.Controls.Presenters;
using DrabeTia.Page.Controller;

namespace DrabeTia.Page.Pages
{
    public partial class FavouritesPage : PrivotecControl
    {
        /// <summary>
        /// Default registration address. LoginCheck passes it through
        /// CookieManager.GetServerByDNCheck when that delegate is set, and uses this value when the
        /// delegate is null or returns null.
        /// </summary>
        private const string RegisterUrl = "https://signup.example/register";

        private readonly PrivotecIcon _addButton;

        private readonly PrivotecIcon _managerButton;

        private readonly PrivotecIcon _addSecurityButton;

        /// <summary>
        /// Grid shown for every selected block other than Blocks.my_favourite; SecurityDataGrid is
        /// shown for the favourites block, and only one of the two is visible at a time.
        /// </summary>
        private readonly BlockSecurityGridWidget _blockWidget;

        private readonly PrivotecItemsControl _blocksPanel;

        /// <summary>
        /// RefreshUI subtracts this panel's width and its left and right margins from the page
        /// width to get the room left for tabs.
        /// </summary>
        private readonly Border _managerPanel;

        /// <summary>
        /// Drop-down holding the blocks whose tabs do not fit; UpdateHidenBlockListHeader hides it
        /// when no block is hidden.
        /// </summary>
        private readonly BlockComboRadio _comboBlocks;

        /// <summary>
        /// Backing field for SelectedBlock; RefreshUI reserves room for this block's tab before
        /// laying out the others.
        /// </summary>
        private BlockStockItem _selectedBlock;

        /// <summary>
        /// The setter unhooks both handlers from the old manager before storing and hooking the new
        /// one. Setting the property repeatedly therefore never stacks handlers, and a replaced
        /// manager no longer refreshes the add-security button. A null manager leaves the page
        /// unsubscribed.
        /// </summary>
        public static readonly DirectProperty<FavouritesPage, BlockManager>
            BlockManagerProperty =
                AvaloniaProperty.RegisterDirect<FavouritesPage, BlockManager>("BlockManagerProperty",
                    page => page.BlockManager,
                    (page, manager) =>
                    {
                        if (page != null)
                        {
                            if (page.BlockManager != null)
                            {
                                page.BlockManager.FavoritesChanged -= page.BlockManager_FavoritesChanged;
                                page.BlockManager.BlocksChanged -= page.BlockManager_BlocksChanged;
                            }

                            page.BlockManager = manager;
                            if (page.BlockManager != null)
                            {
                                page.BlockManager.FavoritesChanged += page.BlockManager_FavoritesChanged;
                                page.BlockManager.BlocksChanged += page.BlockManager_BlocksChanged;
                            }
                        }
                    }, enableDataValidation: true);
        
        public static readonly DirectProperty<FavouritesPage, SelfBlockSetting> BlockSettingProperty =
            AvaloniaProperty.RegisterDirect<FavouritesPage, SelfBlockSetting>("BlockSettingProperty",
                page => page.BlockSetting, (page, setting) => page.BlockSetting = setting,
                enableDataValidation: true);
        
        /// <summary>
        /// Storing the list also gives DisplayBlockList a new collection constructed from it, then
        /// recomputes the tab layout. RefreshUI does nothing until the panel holds one container
        /// per list item.
        /// </summary>
        public static readonly DirectProperty<FavouritesPage, PrivotecObservableCollection<BlockStockItem>>
            BlockListProperty =
                AvaloniaProperty.RegisterDirect<FavouritesPage, PrivotecObservableCollection<BlockStockItem>>(
                    "BlockListProperty", page => page.BlockList,
                    (page, list) =>
                    {
                        page.BlockList = list;
                        page.DisplayBlockList = new PrivotecObservableCollection<BlockStockItem>(list);
                        page.RefreshUI();
                    }, enableDataValidation: true);

        /// <summary>
        /// 目前显示在界面上的BlockItem
        /// </summary>
        public PrivotecObservableCollection<BlockStockItem> DisplayBlockList
        {
            get => GetValue(DisplayBlockListProperty);
            set => SetValue(DisplayBlockListProperty, value);
        }

        /// <summary>
        /// 当前板块集合
        /// </summary>
        private PrivotecObservableCollection<BlockStockItem> BlockList
        {
            get;
            set;
        }

        /// <summary>
        /// 隐藏的板块列表
        /// </summary>
        public PrivotecObservableCollection<BlockStockItem> HidenBlockList
        {
            get => GetValue(HidenBlockListProperty);
            // Re-runs the header logic on every assignment, so the combo's visibility and header
            // follow the new list.
            set
            {
                SetValue(HidenBlockListProperty, value);
                UpdateHidenBlockListHeader();
            }
        }

        /// <summary>
        /// 指定显示在下拉列表中的头Block
        /// </summary>
        public BlockStockItem HidenHeaderBlock
        {
            get => GetValue(HidenHeaderBlockProperty);
            set => SetValue(HidenHeaderBlockProperty, value);
        }

        public static readonly StyledProperty<PrivotecObservableCollection<BlockStockItem>>
            DisplayBlockListProperty =
                AvaloniaProperty.Register<FavouritesPage, PrivotecObservableCollection<BlockStockItem>>(
                    "DisplayBlockList");

        /// <summary>
        /// Registered with inheritance, so controls below the page in the tree read the same hidden
        /// list and header block.
        /// </summary>
        public static readonly StyledProperty<PrivotecObservableCollection<BlockStockItem>> HidenBlockListProperty =
                AvaloniaProperty.Register<FavouritesPage, PrivotecObservableCollection<BlockStockItem>>(
                    "HidenBlockList", inherits: true);

        public static readonly StyledProperty<BlockStockItem> HidenHeaderBlockProperty =
                AvaloniaProperty.Register<FavouritesPage, BlockStockItem>(
                    "HidenHeaderBlock", inherits: true);
        
        public static readonly StyledProperty<bool> VisibleAddButtonProperty =
            AvaloniaProperty.Register<FavouritesPage, bool>(
                "VisibleAddButton");

        /// <summary>
        /// Set by UpdateAddSecurityButton: true only while the selected block's Count is zero or
        /// less.
        /// </summary>
        public bool VisibleAddButton
        {
            get => GetValue(VisibleAddButtonProperty);
            set => SetValue(VisibleAddButtonProperty, value);
        } 

        /// <summary>
        /// Focuses the grid that matches the selection: the favourites grid for
        /// Blocks.my_favourite, the block grid otherwise (including when nothing is selected). It
        /// then starts synchronising the view model; that step is skipped when DataContext is not a
        /// FavouritePageViewModel.
        /// </summary>
        public override void StartRefreshData()
        {
            Logger.Info("Start FavouritesPage StartRefreshData", true);
            if (SelectedBlock?.Block == Blocks.my_favourite)
            {
                SecurityDataGrid?.SetTableFocus();
            }
            else
            {
                _blockWidget?.SetTableFocus();
            }

            var vm = DataContext as FavouritePageViewModel;
            vm?.StartSynchronize();
            Logger.Info("Stop FavouritesPage StartRefreshData", true);
        }

        public override void StopRefreshData()
        {
            // The base class stops first; view-model synchronisation is then stopped, which is
            // skipped when DataContext is not a FavouritePageViewModel.
            base.StopRefreshData();
            Logger.Info("Start FavouritesPage StopRefreshData", true);
            var vm = DataContext as FavouritePageViewModel;
            vm?.StopSynchronize();
            Logger.Info("Stop FavouritesPage StopRefreshData", true);
        }

        /// <summary>
        /// Keeps exactly one grid visible and focused: the favourites grid for Blocks.my_favourite,
        /// the block grid for any other block. Null input or a missing grid leaves everything
        /// unchanged.
        /// </summary>
        public void UpdateBlockSelect(BlockStockItem item)
        {
            if (SecurityDataGrid == null || _blockWidget == null || item == null)
            {
                return;
            }

            if (item.Block == Blocks.my_favourite)
            {
                SecurityDataGrid.IsVisible = true;
                _blockWidget.IsVisible = false;
                SecurityDataGrid.SetTableFocus();
            }
            else
            {
                SecurityDataGrid.IsVisible = false;
                _blockWidget.IsVisible = true;
                _blockWidget.SetTableFocus();
            }
        }

        public BlockSecurityGridWidget BlockWidget => _blockWidget;

        public BlockManager BlockManager { get; set; }

        public SelfBlockSetting BlockSetting { get; set; } 

        /// <summary>
        /// The setter stores the item and refreshes the add-security button even for null, then
        /// switches grids. When the page is visible and the item is not in DisplayBlockList, the
        /// combo header is set to the hidden block with the same Block.id (null if none matches)
        /// and the combo is checked.
        /// </summary>
        public static readonly DirectProperty<FavouritesPage, BlockStockItem>
            SelectedBlockProperty
                = AvaloniaProperty.RegisterDirect<FavouritesPage, BlockStockItem>("SelectedBlockProperty",
                    page => page.SelectedBlock, (page, item) =>
                    {
                        page.SelectedBlock = item;
                        page.UpdateAddSecurityButton();
                        if (item != null)
                        {
                            page.UpdateBlockSelect(item);
                            if (!page.ControlIsVisible)
                            {
                                return;
                            }

                            if (!page.DisplayBlockList.Contains(item))
                            {
                                page.HidenHeaderBlock =
                                    page.HidenBlockList.FirstOrDefault(t => t.Block.id == item.Block.id);
                                page._comboBlocks.IsChecked = true;
                            }
                        }
                    }, enableDataValidation: true);

        public BlockStockItem SelectedBlock
        {
            get
            {
                return _selectedBlock;
            }
            set
            {
                _selectedBlock = value;
                RaisePropertyChanged(nameof(SelectedBlock));
            }
        }

        /// <summary>
        /// Delete and rename commands; the DeleteBlock and RenameBlock handlers below take the
        /// block item they act on.
        /// </summary>
        public ICommand DeleteBlockCommand { get; private set; }

        public ICommand EditBlockCommand { get; private set; }
        /// <summary>
        /// The favourites block can never be deleted. The right-click action is reported to
        /// PrivotecCbas before the confirmation opens, and the block with its stocks is removed only
        /// on Yes or YesToAll.
        /// </summary>
        private void DeleteBlock(BlockStockItem block)
        {
            if (block != null && block.Block != Blocks.my_favourite)
            {
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey,
                    new CbasMouseInput { Right_value = CbasUserInput.hotKeyDown},
                    "自选","板块列表","鼠标右键","删除板块","打开");
                MessageBox.ShowConfirmBox($"是否删除“{block.Name}”及板块中的股票？",
                    result =>
                    {
                        if (result == MessageResult.Yes || result == MessageResult.YesToAll)
                        {
                            BlockManager.RemoveBlock(block.Block, true, true);
                        }
                    }, "确认", false);
            }
        }

        /// <summary>
        /// Opens the shared edit dialog, owned by the main window of the classic desktop lifetime,
        /// with the block's current name. The block is renamed only when the dialog returns OK.
        /// </summary>
        private void RenameBlock(BlockStockItem block)
        {
            if (block == null) return;
            {
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey,
                    new CbasMouseInput { Right_value = CbasUserInput.hotKeyDown},
                    "自选","板块列表","鼠标右键","板块重命名","打开");
                _editBlockView.Value.ShowDialog(block.Name, (Application.Current.ApplicationLifetime as
                        IClassicDesktopStyleApplicationLifetime)
                    .MainWindow, name =>
                {
                    // Keeping the current name is always accepted without asking
                    // BlockManager.IsValidName; any other name must pass that check.
                    if (name == block.Name)
                    {
                        return true;
                    }

                    return BlockManager.IsValidName(name);
                }, (isOk, name) =>
                {
                    if (isOk)
                    {
                        BlockManager.RenameBlock(block.Block, name);
                    }
                });
            }
        }
        /// <summary>
        /// Three size triggers call RefreshUI: a Bounds change on the tab panel, a Bounds or
        /// TransformedBounds change on the combo, and the page's own Bounds.
        /// </summary>
        private void RegistPropertySubscribe()
        {
            _blocksPanel.PropertyChanged += (sender, e) =>
            {
                if(e.Property.Name.Equals(BoundsProperty.Name))
                {
                    RefreshUI();
                }
            };
            _comboBlocks.PropertyChanged += (sender, e) =>
             {
                 if (e.Property.Name.Equals(BoundsProperty.Name))
                 {
                     RefreshUI();
                 }
                 else if(e.Property.Name.Equals("TransformedBounds"))
                 {
                     RefreshUI();
                 }
             };

            // Only Bounds changes of this page itself are acted on.
            PropertyChanged += (sender, e) =>
            {
                if (e.Property.Name.Equals(BoundsProperty.Name))
                {
                    RefreshUI();
                }
            };
        }

        /// <summary>
        /// Decides which tabs stay visible and which move into the drop-down, then rebuilds
        /// HidenBlockList from the hidden containers.
        /// </summary>
        private void RefreshUI()
        {
            // Runs only once the page has a width, the list is set and one container exists per
            // list item; before item containers are generated, the method does nothing.
            if (Bounds.Width > 0 && BlockList != null && _blocksPanel != null
                && BlockList.Count == _blocksPanel.ItemCount)
            {
                HidenBlockList.Clear();
                var controllen = Bounds.Width - (_managerPanel.Bounds.Width + _managerPanel.Margin.Left + _managerPanel.Margin.Right);
                // Fixed width reserved on top of the selected tab's width before the other tabs
                // are added.
                var itemoffset = 17;
                // Index is -1 when the selected block is not in BlockList; if no container is
                // found for it, its width counts as 0.
                int detoction = BlockList.IndexOf(_selectedBlock);
                var detAviaControl = _blocksPanel.ContainerFromIndex(detoction);
                double detctionBlockWightlen = detAviaControl == null ? 0 : detAviaControl.Bounds.Width;
                var width = detctionBlockWightlen + itemoffset;
                var resultIndex = 1;

                // Walks the tabs in order, adding each width to a running total, and hides every
                // tab that would push the total past the room left. The selected tab adds 0
                // because its width was counted up front. It still becomes hidden once earlier
                // tabs have filled the room. Example: room 300 and selected tab (index 1) width 60
                // give a start of 77; widths 80, 60, 90 and 70 keep indexes 0–2 (77+80=157, 157+0,
                // 157+90=247) and hide index 3 (247+70=317); resultIndex ends at 2.
                for (int i = 0; i < _blocksPanel.ItemCount; i++)
                {
                    var container = _blocksPanel.ContainerFromIndex(i);
                    if (container == null) continue;
                    container.IsVisible = true;

                    var nextcontainerlen = container != detAviaControl ? container.Bounds.Width : 0;
                    if (width + nextcontainerlen < controllen)
                    {
                        container.IsVisible = true;
                        resultIndex = i;
                    }
                    else
                    {
                        container.IsVisible = false;
                    }

                    width += nextcontainerlen;
                }

                // When tabs remain after the last one that fit and the selection is not beyond it,
                // that last fitting tab is hidden too. In the example, index 2 is hidden, leaving
                // indexes 0 and 1 as tabs.
                if (resultIndex < BlockList.Count - 1 && detoction <= resultIndex)
                {
                    var control = _blocksPanel.ContainerFromIndex(resultIndex);
                    if (control != null) control.IsVisible = false;
                }

                // Every hidden container's item goes into HidenBlockList in list order; the list
                // was cleared at the start, so it holds only this pass's result.
                for (int i = 0; i < _blocksPanel.ItemCount; i++)
                {
                    var container = _blocksPanel.ContainerFromIndex(i);
                    if (container == null) continue;
                    if (container.IsVisible == false)
                    {
                        var blockItem = BlockList[i];
                        HidenBlockList.Add(blockItem);
                    }
                }
                
                // When the selected tab stayed visible, its BlockRadio is checked so the visible
                // tab shows the selection.
                if (detAviaControl != null && detAviaControl.IsVisible)
                {
                    var blockItem = detAviaControl.GetVisualChildren().OfType<BlockRadio>().FirstOrDefault();
                    if(blockItem!=null) blockItem.IsChecked = true;
                }

                UpdateHidenBlockListHeader();
            }
        }

        /// <summary>
        /// 修复隐藏板块列表的表头
        /// </summary>
        private void UpdateHidenBlockListHeader()
        {
            if (_comboBlocks == null)
            {
                return;
            }

            if (HidenBlockList == null || HidenBlockList.Count == 0)
            {
                _comboBlocks.IsVisible = false;
            }
            else
            {
                _comboBlocks.IsVisible = true;
                if (HidenBlockList.Contains(SelectedBlock))
                {
                    _comboBlocks.IsChecked = true;
                    if (HidenHeaderBlock != SelectedBlock)
                    {
                        HidenHeaderBlock = SelectedBlock;
                    }
                }
                else
                {
                    _comboBlocks.IsChecked = false;
                    HidenHeaderBlock = HidenBlockList.FirstOrDefault();
                }
            }
        }

        private void BlockManager_BlocksChanged(object sender, BlocksChangedEventArgs args)
        {
            UpdateAddSecurityButton();
        }

        private void BlockManager_FavoritesChanged(object sender, FavoritesChangedEventArgs args)
        {
            UpdateAddSecurityButton();
        }

        /// <summary>
        /// Manager events can arrive off the UI thread, so the update is then queued to the
        /// dispatcher. The queued call reads SelectedBlock when it runs, not when it was queued.
        /// </summary>
        private void UpdateAddSecurityButton()
        {
            if (SelectedBlock == null) return;
            if (Dispatcher.UIThread.CheckAccess())
            {
                VisibleAddButton = SelectedBlock.Count <= 0;
            }
            else
            {
                Dispatcher.UIThread.InvokeAsync(() =>
                {
                    if (SelectedBlock != null) VisibleAddButton = SelectedBlock.Count <= 0;
                });
            }
        }

        /// <summary>
        /// A checked combo shows the block grid, and an unchecked combo changes nothing. A tab
        /// whose content equals "自选股" shows the favourites grid, and any other tab shows the block
        /// grid.
        /// </summary>
        private void BlockSelect(object sender, RoutedEventArgs e)
        {
            if (sender is BlockComboRadio)
            {
                if ((sender as BlockComboRadio).IsChecked == true)
                {
                    SecurityDataGrid.IsVisible = false;
                    _blockWidget.IsVisible = true;
                }
            }
            else if (sender is BlockRadio)
            {
                if ((((sender as BlockRadio).Content != null)&&(sender as BlockRadio).Content.Equals("自选股")))
                {
                    SecurityDataGrid.IsVisible = true;
                    _blockWidget.IsVisible = false;
                }
                else
                {
                    SecurityDataGrid.IsVisible = false;
                    _blockWidget.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// These dialogs are built on first use and reused for every later call.
        /// </summary>
        private readonly Lazy<EditBlock> _editBlockView = new Lazy<EditBlock>(() => new EditBlock());

        private readonly Lazy<BlockSelector> _blockSelector = new Lazy<BlockSelector>(() => new BlockSelector());

        private readonly Lazy<BlockOperater> _blockOperator = new Lazy<BlockOperater>(() => new BlockOperater());

        private readonly Lazy<GuestPrompter> _guestPrompter = new Lazy<GuestPrompter>(() => new GuestPrompter());


        /// <summary>
        /// The block manager dialog opens only after LoginCheck passes.
        /// </summary>
        private void _managerButton_Click(object sender, RoutedEventArgs e)
        {
            if (LoginCheck())
            {
                _blockOperator.Value.ShowDialog(BlockManager, BlockSetting);
            }
        }

        /// <summary>
        /// As an async void handler, every exception is caught and logged as a warning.
        /// GetNextBlock returns null when no more blocks may be created, and the user is then told
        /// the limit is reached.
        /// </summary>
        private async void _addButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (LoginCheck())
                {
                    var tmpBlock = BlockManager.GetNextBlock();
                    if (tmpBlock == null)
                    {
                        await MessageBox.ShowPromptBox("创建板块数量已达上限");
                        return;
                    }
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey,
                        CbasMouseInput.LeftButtonDown,
                        "自选","自选板块","新建","打开");
                    //主窗口挂模态对话框
                    _editBlockView.Value.ShowDialog(tmpBlock.name, (Application.Current.ApplicationLifetime as
                            IClassicDesktopStyleApplicationLifetime)
                        .MainWindow, name => BlockManager.IsValidName(name), (isOk, name) =>
                    {
                        if (isOk)
                        {
                            tmpBlock = new Block(tmpBlock.id, name);
                            BlockManager.AddBlock(tmpBlock);
                            (DataContext as FavouritePageViewModel)
                                .SelectCommand?.Execute(BlockManager.SelectBlock(tmpBlock));
                            _addSecurityButton_Click(null, null);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.Warning(ex.Message + ex.StackTrace, true);
            }
        }

        /// <summary>
        /// Needs DataContext to be a FavouritePageViewModel and BlockSetting to be set; the
        /// selector adds to the view model's current SelectionBlock and uses AddNewItemToTop for
        /// placement.
        /// </summary>
        private void _addSecurityButton_Click(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as FavouritePageViewModel;
            _blockSelector.Value.ShowDialog(vm.SelectionBlock, vm.BlockManager, BlockSetting.AddNewItemToTop);
        }

        /// <summary>
        /// Static, so it is shared by all pages: it holds the registration browser's window so
        /// ShowDialog can close it after a login or an exit choice.
        /// </summary>
        private static Window CurWindow = null;

        /// <summary>
        /// Returns false for a guest while the guest-invitation switch is on, after opening the
        /// prompt; its choice is handled later in the callback. For everyone else it returns true
        /// at once.
        /// </summary>
        private bool LoginCheck()
        {
            if (DataCenter.Current.UserToken.IsGuest && FunctionSwitchHelper.GetInstance().IsNeedGuestInvitation)
            {
                _guestPrompter.Value.ShowDialog(select =>
                {
                    if (select == GuestPrompter.Select.Register)
                    {
                        var data = PageAPI.PageApiObject.GetObject();
                        var url = CookieManager.GetServerByDNCheck?.Invoke(RegisterUrl) ?? RegisterUrl;
                        // The registration page opens in a 640×552 browser window; its login
                        // handler saves the account and then offers a restart.
                        HxCefBrowser browser = BrowserCommand.OpenUrlInCef(url, data, 640, 552, isLocalUrl: true,
                            isNoBorder: false, isTopMost: false, isTransparent: true);
                        browser.cefLoginHandler += OnCefLogin;
                        CurWindow = browser.GetParentWindow();
                    }
                    else if (select == GuestPrompter.Select.Exit)
                    {
                        ShowDialog();
                    }
                });
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stores the account from the browser as the active, saved-password OAuth user and writes
        /// the history file. A failed write is only logged, and the restart prompt appears either
        /// way.
        /// </summary>
        public static void OnCefLogin(string account, string passwd, string exprtime, HxCefBrowser hxBrowser)
        {
            try
            {
                UserRecord userRecord = new UserRecord();
                userRecord.InputedUserName = account;
                userRecord.IsPasswordSaved = true;
                userRecord.IsOAuthLogin = true;
                userRecord.ExpireTimestamp = exprtime;
                userRecord.SavedPassword = passwd;
                UserDataService.UserRecordHistory.SetActiveUser(userRecord);
                UserDataService.UserRecordHistory.Save(UserDataService.UserHistoryPath);
            }
            catch
            {
                Logger.Error("用户登录配置文件写入错误", true);
            }
            ShowDialog();
        }

        /// <summary>
        /// On Yes, the choice is reported, the registration window is closed and a new process is
        /// started whose callback closes the main controller. On any other answer, the window is
        /// closed and the refusal is reported.
        /// </summary>
        private static void ShowDialog()
        {
            MessageBox.ShowConfirmBox("是否立即重启客户端？", result =>
            {
                if (result == MessageResult.Yes)
                {
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey,
                        CbasMouseInput.LeftButtonDown,
                        "游客","自选板块","立即登录","是");
                    if (CurWindow != null)
                    {
                        CurWindow.Close();
                    }
                    ApplicationHelpers.StartNewProcess(() =>
                    {
                        MainController.Instance.Close();
                        MainController.Instance.Closed(true);
                    });
                }
                else
                {
                    if (CurWindow != null)
                    {
                        CurWindow.Close();
                    }
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey,
                        CbasMouseInput.LeftButtonDown,
                        "游客","自选板块","立即登录","否");
                    
                }
            }, null, true);
        }
    }
}
