/*
 * Lays out the favourites page: a favourites grid and a grid for other blocks, a strip of block
 * tabs that must fit the page width, and an overflow combo for the tabs that don't fit. Bound
 * properties feed it the block manager, settings, block list and selected block, and each change
 * of list, selection or size re-runs the tab layout and picks which grid is visible. Button
 * handlers create, rename and delete blocks and add securities through lazily built dialogs. Guest
 * users are sent to a prompt, and a registration or login there ends in an offer to restart the
 * client, which uses static state shared by every page instance.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Interactivity;
using Avalonia.Threading;
using CefNet.Avalonia.PrivotecCef;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using DrabeTia.Glue;
using DrabeTia.Glue.SelfBlock;
using DrabeTia.Page.Controller;
using DrabeTia.Page.ViewModels;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.Helpers;
using DrabeTia.Util;
using DrabeTia.Util.Helpers;
using DrabeTia.Widgets;
using static Privotec.Sdk.UserDataService;

namespace DrabeTia.Page.Pages;

/// <summary>
/// 自选
/// </summary>
public class FavouritesPage : PrivotecControl
{
    /// <summary>
    /// Grid shown when the selected block is the favourites block; the other blocks use
    /// _blockWidget.
    /// </summary>
    public FavouriteSecurityGridWidget SecurityDataGrid { get; private set; }

    /// <summary>
    /// Handlers are removed from the old manager before the new one is hooked up, so a replaced
    /// manager stops driving the add button and handlers are never attached twice.
    /// </summary>
    public static readonly DirectProperty<FavouritesPage, BlockManager> BlockManagerProperty =
        AvaloniaProperty.RegisterDirect<FavouritesPage, BlockManager>(
            nameof(BlockManagerProperty), page => page.BlockManager, (page, manager) =>
            {
                if (page != null && page.BlockManager != null)
                {
                    page.BlockManager.FavoritesChanged -=
                        new FavoritesChangedEventHandler(page.BlockManager_FavoritesChanged);
                    page.BlockManager.BlocksChanged -= new BlocksChangedEventHandler(page.BlockManager_BlocksChanged);
                }

                page.BlockManager = manager;
                page.BlockManager.FavoritesChanged +=
                    new FavoritesChangedEventHandler(page.BlockManager_FavoritesChanged);
                page.BlockManager.BlocksChanged += new BlocksChangedEventHandler(page.BlockManager_BlocksChanged);
            }, enableDataValidation: true);

    public BlockManager BlockManager { get; set; }

    public static readonly DirectProperty<FavouritesPage, SelfBlockSetting> BlockSettingProperty =
        AvaloniaProperty.RegisterDirect<FavouritesPage, SelfBlockSetting>(nameof(BlockSettingProperty), page => page.BlockSetting,
            (page, setting) => { page.BlockSetting = setting; }, enableDataValidation: true);

    public SelfBlockSetting BlockSetting { get; set; }

    /// <summary>
    /// The display list is a new collection copied from the incoming list, so later changes to that
    /// list do not reach DisplayBlockList until the property is set again; the tab layout is then
    /// recomputed.
    /// </summary>
    public static readonly DirectProperty<FavouritesPage, ObservableCollection<BlockStockItem>> BlockListProperty =
        AvaloniaProperty.RegisterDirect<FavouritesPage, ObservableCollection<BlockStockItem>>(
            nameof(BlockListProperty), page => page.BlockList, (page, list) =>
            {
                page.BlockList = list;
                page.DisplayBlockList = new ObservableCollection<BlockStockItem>(list);
                page.RefreshUI();
            }, enableDataValidation: true);

    private ObservableCollection<BlockStockItem> BlockList { get; set; }

    public static readonly StyledProperty<ObservableCollection<BlockStockItem>> DisplayBlockListProperty =
        AvaloniaProperty.Register<FavouritesPage, ObservableCollection<BlockStockItem>>("DisplayBlockList");

    public ObservableCollection<BlockStockItem> DisplayBlockList
    {
        get => GetValue(DisplayBlockListProperty);
        set => SetValue(DisplayBlockListProperty, value);
    }

    /// <summary>
    /// Inherited, so child controls can read the overflow list; the header refresh in the CLR
    /// setter runs only when the value is set through this property, not through SetValue or a
    /// binding.
    /// </summary>
    public static readonly StyledProperty<ObservableCollection<BlockStockItem>> HidenBlockListProperty =
        AvaloniaProperty.Register<FavouritesPage, ObservableCollection<BlockStockItem>>("HidenBlockList", inherits: true);

    public ObservableCollection<BlockStockItem> HidenBlockList
    {
        get => GetValue(HidenBlockListProperty);
        set
        {
            SetValue(HidenBlockListProperty, value);
            UpdateHidenBlockListHeader();
        }
    }

    public static readonly StyledProperty<BlockStockItem> HidenHeaderBlockProperty =
        AvaloniaProperty.Register<FavouritesPage, BlockStockItem>("HidenHeaderBlock", inherits: true);

    public BlockStockItem HidenHeaderBlock
    {
        get => GetValue(HidenHeaderBlockProperty);
        set => SetValue(HidenHeaderBlockProperty, value);
    }

    public static readonly StyledProperty<bool> VisibleAddButtonProperty =
        AvaloniaProperty.Register<FavouritesPage, bool>("VisibleAddButton");

    public bool VisibleAddButton
    {
        get => GetValue(VisibleAddButtonProperty);
        set => SetValue(VisibleAddButtonProperty, value);
    }

    private const string RegisterUrl = "https://account.example/register";
    private readonly PrivotecIcon _addButton;
    private readonly PrivotecIcon _managerButton;
    private readonly PrivotecIcon _addSecurityButton;
    private readonly BlockSecurityGridWidget _blockWidget;
    private readonly PrivotecItemsControl _blocksPanel;
    private readonly Border _managerPanel;
    private readonly BlockComboRadio _comboBlocks;

    private BlockStockItem _selectedBlock;

    /// <summary>
    /// Switches the add button and the visible grid on every change, but only moves the item into
    /// the overflow header while the page is visible and the item is not in DisplayBlockList.
    /// </summary>
    public static readonly DirectProperty<FavouritesPage, BlockStockItem> SelectedBlockProperty =
        AvaloniaProperty.RegisterDirect<FavouritesPage, BlockStockItem>("SelectedBlockProperty", page => page.SelectedBlock,
            (page, item) =>
            {
                page.SelectedBlock = item;
                page.UpdateAddSecurityButton();
                page.UpdateBlockSelect(item);
                if (!page.ControlIsVisible)
                {
                    return;
                }
                
                if (!page.DisplayBlockList.Contains(item))
                {
                    // The header entry is found by block id, so an equal block held as a different
                    // object still matches.
                    page.HidenHeaderBlock = page.HidenBlockList.FirstOrDefault(t => t.Block.id == item.Block.id);
                    page._comboBlocks.IsChecked = true;
                }
                
            }, enableDataValidation: true);

    public BlockStockItem SelectedBlock
    {
        get => _selectedBlock;
        set
        {
            _selectedBlock = value;
            RaisePropertyChanged("SelectedBlock");
        }
    }

    /// <summary>
    /// Dialogs are built on first use and the same instance is reused for every later call.
    /// </summary>
    private readonly Lazy<EditBlock> _editBlockView = new(() => new EditBlock());
    /// <summary>
    /// Static so the static login and restart methods can reach the registration window; it is
    /// shared by every page instance.
    /// </summary>
    private static Window CurWindow = null;

    public ICommand DeleteBlockCommand { get; private set; }

    public ICommand EditBlockCommand { get; private set; }

    private readonly Lazy<BlockSelector> _blockSelector = new(() => new BlockSelector());
    private readonly Lazy<BlockOperater> _blockOperator = new(() => new BlockOperater());
    private readonly Lazy<GuestPrompter> _guestPrompter = new(() => new GuestPrompter());

    /// <summary>
    /// Focuses whichever grid matches the selection before starting the view model's
    /// synchronisation.
    /// </summary>
    public override void StartRefreshData()
    {
        Logger.Info("Start FavouritesPage StartRefreshData");
        //显示自选
        if (SelectedBlock.Block == Blocks.my_favourite)
        {
            SecurityDataGrid?.SetTableFocus();
        }
        else
        {
            _blockWidget?.SetTableFocus();
        }

        (DataContext as FavouritePageViewModel)?.StartSynchronize();

        Logger.Info("Stop FavouritesPage StartRefreshData");
    }

    public override void StopRefreshData()
    {
        base.StopRefreshData();
        Logger.Info("Start FavouritesPage StopRefreshData");
        (DataContext as FavouritePageViewModel)?.StopSynchronize();
        Logger.Info("Stop FavouritesPage StopRefreshData");
    }

    /// <summary>
    /// Does nothing until both grids exist, so an early selection change only updates the stored
    /// value.
    /// </summary>
    public void UpdateBlockSelect(BlockStockItem item)
    {
        if (null == SecurityDataGrid || null == _blockWidget)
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

    /// <summary>
    /// Any change in size of the tab panel, the overflow combo or the page itself re-runs the tab
    /// layout.
    /// </summary>
    private void RegistPropertySubscribe()
    {
        _blocksPanel.PropertyChanged += (sender, e) =>
        {
            if (e.Property.Name.Equals(BoundsProperty.Name))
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
            else if (e.Property.Name.Equals("TransformedBounds"))
            {
                RefreshUI();
            }
        };

        PropertyChanged += (sender, arg) =>
        {
            if (arg.Property == BoundsProperty)
            {
                RefreshUI();
            }
        };
    }

    /// <summary>
    /// Hides tabs that don't fit the width left beside the manager panel, collects them into
    /// HidenBlockList and updates the overflow header; it quits early while the width is zero or
    /// the tab containers don't yet match BlockList one for one.
    /// </summary>
    private void RefreshUI()
    {
        if (Bounds.Width <= 0 || null == BlockList || null == _blocksPanel || BlockList.Count != _blocksPanel.ItemCount)
        {
            return;
        }

        HidenBlockList.Clear();

        double freeSpace =
            Bounds.Width - (_managerPanel.Bounds.Width + _managerPanel.Margin.Left + _managerPanel.Margin.Right);

        // The selected tab's width plus a fixed 17 is counted first, so the selected tab claims
        // its room before any other tab.
        int rightSpace = 17;
        int index = BlockList.IndexOf(SelectedBlock);
        IControl container = _blocksPanel.ItemContainerGenerator.ContainerFromIndex(index);
        double tmpWidth = (container != null ? container.Bounds.Width : 0) + rightSpace;

        int lastIndex = 1;
        for (int i = 0; i < _blocksPanel.ItemCount; i++)
        {
            IControl ctrl = _blocksPanel.ItemContainerGenerator.ContainerFromIndex(i);
            if (null == ctrl)
            {
                continue;
            }

            ctrl.IsVisible = true;

            // The selected container adds 0 because its width is already in tmpWidth. Example:
            // free space 300, selected tab 60 gives 77; tabs of 80 reach 157 and 237 and stay
            // visible, the next reaches 317 and is hidden.
            double newWidth = ctrl != container ? ctrl.Bounds.Width : 0;
            if (tmpWidth + newWidth < freeSpace)
            {
                ctrl.IsVisible = true;
                lastIndex = i;
            }
            else
            {
                ctrl.IsVisible = false;
            }

            // The total grows even for hidden tabs, so once a tab fails every later tab fails too
            // and the visible tabs form an unbroken run from the start.
            tmpWidth += newWidth;
        }
        
        // When some tabs overflow and the selected tab lies inside the visible run, the last
        // fitting tab is hidden as well, moving one more tab into the overflow list.
        if (lastIndex < BlockList.Count - 1 && index <= lastIndex)
        {
            var lastCtrl = _blocksPanel.ItemContainerGenerator.ContainerFromIndex(lastIndex);
            if (null != lastCtrl)
            {
                lastCtrl.IsVisible = false;
            }
        }
        

        // Hidden tabs are collected in BlockList order, so the overflow list keeps the order of
        // the tab strip.
        for (int i = 0; i < _blocksPanel.ItemCount; i++)
        {
            IControl ctrl = _blocksPanel.ItemContainerGenerator.ContainerFromIndex(i);
            if (null != ctrl && !ctrl.IsVisible)
            {
                BlockStockItem item = BlockList[i];
                HidenBlockList.Add(item);
            }
        }

        // Re-checks the selected tab's radio button whenever that tab stayed visible.
        if (null != container && container.IsVisible)
        {
            var radioBtn = container.VisualChildren.OfType<BlockRadio>().FirstOrDefault();
            if (null != radioBtn)
            {
                radioBtn.IsChecked = true;
            }
        }

        UpdateHidenBlockListHeader();
    }

    /// <summary>
    /// With no hidden tabs the combo is hidden; otherwise it is checked and shows the selected
    /// block when that block is hidden, and unchecked showing the first hidden block when it is
    /// not.
    /// </summary>
    private void UpdateHidenBlockListHeader()
    {
        if (null == _comboBlocks)
        {
            return;
        }

        if (null == HidenBlockList || 0 == HidenBlockList.Count)
        {
            _comboBlocks.IsVisible = false;
            return;
        }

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

    private void BlockManager_BlocksChanged(object sender, BlocksChangedEventArgs args)
    {
        UpdateAddSecurityButton();
    }

    private void BlockManager_FavoritesChanged(object sender, FavoritesChangedEventArgs args)
    {
        UpdateAddSecurityButton();
    }

    /// <summary>
    /// The add-security button shows only while the selected block holds no securities; the value
    /// is set on the UI thread, posting there when called from another thread.
    /// </summary>
    private void UpdateAddSecurityButton()
    {
        if (null == SelectedBlock)
        {
            return;
        }

        if (Dispatcher.UIThread.CheckAccess())
        {
            VisibleAddButton = SelectedBlock.Count <= 0;
        }
        else
        {
            Dispatcher.UIThread.InvokeAsync(() => { return VisibleAddButton = SelectedBlock.Count <= 0; }, DispatcherPriority.Normal);
        }
    }

    /// <summary>
    /// A checked overflow combo always means a non-favourite block; a tab radio is taken as the
    /// favourites tab when its content is the text 自选股.
    /// </summary>
    private void BlockSelect(object sender, RoutedEventArgs e)
    {
        if (sender is BlockComboRadio component)
        {
            if (component.IsChecked == true)
            {
                SecurityDataGrid.IsVisible = false;
                _blockWidget.IsVisible = true;
            }

            return;
        }
        else if (sender is BlockRadio radioBtn)
        {
            if (null != radioBtn.Content && radioBtn.Content.Equals("自选股"))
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
    /// 管理自选板块
    /// </summary>
    private void _managerButton_Click(object sender, RoutedEventArgs e)
    {
        // Guests who must register are shown the prompt instead and the manager dialog does not
        // open.
        if (!LoginCheck()) 
            return;
        _blockOperator.Value.ShowDialog(BlockManager, BlockSetting);
    }

    /// <summary>
    /// 新建自选板块
    /// </summary>
    private async void _addButton_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            if (!LoginCheck())
                return;
            
            // A null result means no further block can be created, so the limit prompt is shown
            // instead.
            Block tmpBlock = BlockManager.GetNextBlock();
            if (tmpBlock == null)
            {
                await MessageBox.ShowPromptBox("创建板块数量已达上限");
                return;
            }
            // Records the user action with PrivotecCbas before the edit dialog opens.
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "自选", "自选板块", "新建", "打开");
            // The dialog starts with the name proposed by GetNextBlock and accepts only names that
            // BlockManager.IsValidName allows.
            _editBlockView.Value.ShowDialog(tmpBlock.name, (Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime).MainWindow, name =>
            {
                return BlockManager.IsValidName(name);
            }, (isOk, name) =>
            {
                if (isOk)
                {
                    // A new Block keeps the reserved id and takes the entered name; it is added,
                    // selected through the view model, and then the security selector opens.
                    tmpBlock = new Block(tmpBlock.id, name);
                    BlockManager.AddBlock(tmpBlock);

                    (DataContext as FavouritePageViewModel).SelectCommand?.Execute(BlockManager.SelectBlock(tmpBlock));
                    // The selector reads viewModel.SelectionBlock, so it is opened only after the
                    // select command has run.
                    _addSecurityButton_Click(null, null);
                }
            });
        }
        catch (System.Exception ex)
        {
            // An exception leaving an async void method cannot be caught by the caller, so it is
            // logged here instead.
            Logger.Warning(ex.Message + ex.StackTrace);
        }
    }

    /// <summary>
    /// 添加自选股
    /// </summary>
    private void _addSecurityButton_Click(object sender, RoutedEventArgs e)
    {
        // The selector gets the view model's selected block and manager, and the setting that
        // decides whether new items go to the top.
        var viewModel = DataContext as FavouritePageViewModel;
        _blockSelector.Value.ShowDialog(viewModel.SelectionBlock, viewModel.BlockManager, BlockSetting.AddNewItemToTop);
    }

    /// <summary>
    /// 游客提醒
    /// </summary>
    private bool LoginCheck()
    {
        // Registered users always pass; guests pass only while the guest invitation switch is off.
        if (!DataCenter.Current.UserToken.IsGuest)
        {
            return true;
        }

        if (!Singleton<FunctionSwitchHelper>.GetInstance().IsNeedGuestInvitation)
        {
            return true;
        }

        // The prompt's answer arrives in this callback after the method has already returned
        // false, so the blocked action is not resumed after a login.
        _guestPrompter.Value.ShowDialog(select =>
        {
            if (select == GuestPrompter.Select.Registration)
            {
                // Registration opens a browser window, listens for its login callback and keeps
                // its parent window so the restart prompt can close it.
                var jo = BrowserAPI.PageAPI.PageApiObject.GetObject();
                var win = BrowserCommand.OpenUrlInCef(RegisterUrl, jo, 640, 552, true, false, false, true);
                win.cefLoginHandler += OnCefLogin;
                CurWindow = win.GetParentWindow();
            }//游客弹窗，立即登录按钮                                          
            else if (select == GuestPrompter.Select.Login)
            {
                // Choosing login goes straight to the restart prompt.
                ShowDialog();
            }
        });
        return false;
    }

    /// <summary>
    /// Stores the login from the registration page as the active user with a saved password and the
    /// OAuth flag, writes the user history file, then offers a restart; a write failure is only
    /// logged and the prompt still appears.
    /// </summary>
    public static void OnCefLogin(string account, string passwd, string exprtime, HxCefBrowser hxBrowser)
    {
        try
        {
            UserRecord record = new UserRecord();
            record.InputedUserName = account;
            record.IsPasswordSaved = true;
            record.IsOAuthLogin = true;
            record.ExpireTimestamp = exprtime;
            record.SavedPassword = passwd;
            UserRecordHistory.SetActiveUser(record);
            UserRecordHistory.Save(UserHistoryPath);

        }
        catch
        {
            Logger.Error("用户登录配置文件写入错误");
        }
        
        ShowDialog();
    }

    /// <summary>
    /// Yes closes the registration window and starts a new process whose callback closes the main
    /// controller; any other answer only closes the window. Both outcomes are recorded with
    /// PrivotecCbas.
    /// </summary>
    private static void ShowDialog()
    {
        MessageBox.ShowConfirmBox("是否立即重启客户端？", (restart) =>
        {
            switch (restart)
            {
                case MessageResult.Yes:
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "游客", "自选板块", "立即登录", "是");
                    if (CurWindow != null)
                    {
                        CurWindow.Close();
                    }
                    ApplicationHelpers.StartNewProcess(() =>
                    {
                        MainController.Instance.Close();
                        MainController.Instance.Closed(true);
                    });
                    break;
                case MessageResult.No:
                default:
                    if (CurWindow != null)
                    {
                        CurWindow.Close();
                    }
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "游客", "自选板块", "立即登录", "否");
                    break;
            }
        });
    }

    /// <summary>
    /// The favourites block is never deleted; for any other block both Ok and Yes confirm the
    /// removal.
    /// </summary>
    private void BlockGridDeleteItem(BlockStockItem block)
    {
        if (block.Block != Blocks.my_favourite)
        {
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Right_value = CbasUserInput.KeepDown }, "自选", "板块列表", "鼠标右键", "删除板块", "打开");
            MessageBox.ShowConfirmBox("是否删除“" + block.Name + "”及板块中的股票？", result =>
            {
                if (result == MessageResult.Ok || result == MessageResult.Yes)
                {
                    BlockManager.RemoveBlock(block.Block, true, true);
                }
            }, "确认", false);
        }
    }

    /// <summary>
    /// Keeping the block's current name always passes validation, even when IsValidName would
    /// reject it.
    /// </summary>
    private void BlockGridEditItem(BlockStockItem block)
    {
        PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Right_value = CbasUserInput.KeepDown }, "自选", "板块列表", "鼠标右键", "板块重命名", "打开");
        _editBlockView.Value.ShowDialog(block.Name, (Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime).MainWindow, name =>
        {
            return name == block.Name || BlockManager.IsValidName(name);
        }, (isOk, name) =>
        {
            if (isOk)
            {
                BlockManager.RenameBlock(block.Block, name);
            }
        });
    }

    /// <summary>
    /// Ignores its parameter and opens the same security selector as the add button.
    /// </summary>
    private void AddSecurity(object parameter)
    {
        _addSecurityButton_Click(null, null);
    }
}
