/*
 * Shows the favourites list and the user's stock groups as a row of radio tabs above two grids,
 * where only one grid is visible at a time: the favourites grid for my_favourite and the group
 * grid for every other group. Bindings push BlockManager, BlockSetting, BlockList and
 * SelectedBlock in from the view model. Their setters keep manager event handlers attached,
 * rebuild DisplayBlockList and re-run RefreshUI. RefreshUI measures the tab containers, hides tabs
 * that do not fit and mirrors them into HidenBlockList, which feeds the combo radio. Group create,
 * rename, delete and manage actions pass through LoginCheck or confirm boxes first. Guests go
 * through a browser registration and a restart prompt.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.VisualTree;
using Avalonia.Utilities;
using Avalonia.Layout;
using ReactiveUI;


using CefNet.Avalonia;
using Privotec.Cbas;
using Privotec.Core;
using static Privotec.Core.Blocks;
using Privotec.Core.Common;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using Privotec.Util;
using DrabeTia.Glue;
using DrabeTia.Glue.SelfBlock;
using DrabeTia.Page.Controller;
using PageAPI = DrabeTia.Page.BrowserAPI.PageAPI;
using DrabeTia.Page.ViewModels;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.Helpers;
using DrabeTia.Util;
using DrabeTia.Util.Helpers;
using DrabeTia.Util.Inherit;
using DrabeTia.Widgets;
using CefNet.Avalonia.PrivotecCef;

namespace DrabeTia.Page.Pages
{
    /// <summary>
    /// 自选页面
    /// </summary>
    public partial class FavouritesPage : PrivotecControl
    {
        

        /// <summary>
        /// Registered under the string "BlockManagerProperty" rather than nameof, and read back
        /// through the plain BlockManager property below.
        /// </summary>
        public static readonly DirectProperty<FavouritesPage, BlockManager> BlockManagerProperty =
            AvaloniaProperty.RegisterDirect<FavouritesPage, BlockManager>(
            "BlockManagerProperty",
            page => page.BlockManager,
            ((page, manager) =>
            {
                if (page != null)
                {
                    if (page.BlockManager != null)
                    {
                        // Detaching from the old manager first means a replaced manager stops
                        // calling this page, and setting the same manager twice does not attach a
                        // second handler.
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
            }), enableDataValidation: true);

        /// <summary>
        /// A plain auto-property, so assigning it directly skips the event wiring done by the
        /// property setter above; only the Avalonia property path keeps the handlers in step.
        /// </summary>
        public BlockManager BlockManager { get; set; }

        public static readonly DirectProperty<FavouritesPage, SelfBlockSetting> BlockSettingProperty =
            AvaloniaProperty.RegisterDirect<FavouritesPage, SelfBlockSetting>(
                nameof(BlockSettingProperty), 
                page => page.BlockSetting, 
                (page,setting)=> { page.BlockSetting = setting; }, enableDataValidation: true);

        public SelfBlockSetting BlockSetting { get; set; }

        /// <summary>
        /// Each new list also replaces DisplayBlockList, which is the panel's ItemsSource, and then
        /// re-runs RefreshUI. RefreshUI returns early until the panel's item count catches up with
        /// the new list.
        /// </summary>
        public static readonly DirectProperty<FavouritesPage, PrivotecObservableCollection<BlockStockItem>> BlockListProperty =
            AvaloniaProperty.RegisterDirect<FavouritesPage, PrivotecObservableCollection<BlockStockItem>>(
            nameof(BlockListProperty),
                page => page.BlockList, 
                (page, list) => { 
                    page.BlockList = list;
                    page.DisplayBlockList = new PrivotecObservableCollection<BlockStockItem>(list);
                    page.RefreshUI();
                }, enableDataValidation: true);

        /// <summary>
        /// The full group list in display order, also used by index to map hidden containers back
        /// to their items in RefreshUI.
        /// </summary>
        private PrivotecObservableCollection<BlockStockItem> BlockList { get; set; }

        public static readonly StyledProperty<PrivotecObservableCollection<BlockStockItem>> DisplayBlockListProperty =
             AvaloniaProperty.Register<FavouritesPage, PrivotecObservableCollection<BlockStockItem>>(
                "DisplayBlockList");

        public PrivotecObservableCollection<BlockStockItem> DisplayBlockList
        {
            get { return GetValue(DisplayBlockListProperty); }
            set { SetValue(DisplayBlockListProperty, value); }
        }

        /// <summary>
        /// Registered as inheritable with a null default. It holds the groups whose tabs RefreshUI
        /// hid, and the combo radio's Items binds to it.
        /// </summary>
        public static readonly StyledProperty<PrivotecObservableCollection<BlockStockItem>> HidenBlockListProperty =
             AvaloniaProperty.Register<FavouritesPage, PrivotecObservableCollection<BlockStockItem>>(
                "HidenBlockList",null,true);

        public PrivotecObservableCollection<BlockStockItem> HidenBlockList
        {
            get { return GetValue(HidenBlockListProperty); }
            set
            {
                SetValue(HidenBlockListProperty, value);
                // Only this CLR setter refreshes the combo header; a change that arrives through
                // SetValue or a binding does not call UpdateHidenBlockListHeader.
                UpdateHidenBlockListHeader();
            }
        }

        /// <summary>
        /// The group the combo radio shows as its face. It is the selected group when that group is
        /// hidden, otherwise the first hidden one, and it is also the combo's command parameter.
        /// </summary>
        public static readonly StyledProperty<BlockStockItem> HidenHeaderBlockProperty =
            AvaloniaProperty.Register<FavouritesPage, BlockStockItem>(
               "HidenHeaderBlock", null, true);

        public BlockStockItem HidenHeaderBlock
        {
            get { return GetValue(HidenHeaderBlockProperty); }
            set { SetValue(HidenHeaderBlockProperty, value); }
        }

        /// <summary>
        /// True when the selected group has no stocks, which shows the centred add-stock icon over
        /// the grids.
        /// </summary>
        public static readonly StyledProperty<bool> VisibleAddButtonProperty =
             AvaloniaProperty.Register<FavouritesPage, bool>(
                "VisibleAddButton");

        public bool VisibleAddButton
        {
            get { return GetValue(VisibleAddButtonProperty); }
            set { SetValue(VisibleAddButtonProperty, value); }
        }

        /// <summary>
        /// Applies a new selection in order: it stores the item, updates the add-stock icon,
        /// switches grids, puts the combo's face (and rise) on it when its tab is hidden and, when
        /// the page is visible and the item is not among the displayed tabs, moves the combo onto it.
        /// </summary>
        public static readonly DirectProperty<FavouritesPage, BlockStockItem> SelectedBlockProperty =
            AvaloniaProperty.RegisterDirect<FavouritesPage, BlockStockItem>(
            nameof(SelectedBlockProperty),
                page => page.SelectedBlock, 
                (page, item) => {
                    page.SelectedBlock = item;
                    page.UpdateAddSecurityButton();
                    if (item != null)
                    {
                        page.UpdateBlockSelect(item);
                        page.UpdateHidenBlockListHeader();
                        if (!page.ControlIsVisible)
                        {
                            return;
                        }
                        if (!page.DisplayBlockList.Contains(item))
                        {
                            // The combo face is matched by Block.id rather than by reference, so
                            // an item whose Block has the same id still finds its hidden entry.
                            page.HidenHeaderBlock = page.HidenBlockList.FirstOrDefault(t => t.Block.id == item.Block.id);
                            page._comboBlocks.IsChecked = true;

                        }
                    }
                }, enableDataValidation: true);

        private BlockStockItem _selectedBlock;
        public BlockStockItem SelectedBlock
        { 
            get { return _selectedBlock; }
            set
            {
                _selectedBlock = value;
                this.RaisePropertyChanged(nameof(SelectedBlock));
            }
        }

        public ICommand DeleteBlockCommand { get; private set; }
        public ICommand EditBlockCommand { get; private set; }

        /// <summary>
        /// The dialogs are built on first use and then reused for every later open.
        /// </summary>
        private readonly Lazy<EditBlock> _editBlockView =
            new Lazy<EditBlock>(() => new EditBlock());

        private readonly Lazy<BlockSelector> _blockSelector =
            new Lazy<BlockSelector>(() => new BlockSelector());

        private readonly Lazy<BlockOperater> _blockOperator =
            new Lazy<BlockOperater>(() => new BlockOperater());
        private readonly Lazy<GuestPrompter> _guestPrompter =
            new Lazy<GuestPrompter>(() => new GuestPrompter());

        /// <summary>
        /// Registration page opened for guests; CookieManager.GetServerByDNCheck may replace it
        /// when that delegate is set.
        /// </summary>
        private const string RegisterUrl = "https://account.example/register";

        /// <summary>
        /// These are readonly and are assigned only in the constructor, from the named elements in
        /// the XAML.
        /// </summary>
        private readonly PrivotecIcon _addButton = null;
        private readonly PrivotecIcon _managerButton = null;
        private readonly PrivotecIcon _addSecurityButton = null;
        private readonly BlockSecurityGridWidget _blockWidget= null;
        private readonly PrivotecItemsControl _blocksPanel = null;
        private readonly Border _managerPanel = null;
        private readonly BlockComboRadio _comboBlocks= null;

        public BlockSecurityGridWidget BlockWidget=> _blockWidget;
        
        public FavouritesPage()
        {
            // The collections are created before InitializeComponent so the XAML bindings see
            // empty lists rather than null. The HidenBlockList setter's header update returns at
            // once here because _comboBlocks is still unset.
            DisplayBlockList =new PrivotecObservableCollection<BlockStockItem>();
            HidenBlockList = new PrivotecObservableCollection<BlockStockItem>();

            InitializeComponent();
          
            _blocksPanel = this.FindControl<PrivotecItemsControl>(nameof(blocks_panel));
            _blockWidget = this.FindControl<BlockSecurityGridWidget>(nameof(BlockSecurityDataGrid));
            _addButton = this.FindControl<PrivotecIcon>(nameof(add_button));
            _managerButton = this.FindControl<PrivotecIcon>(nameof(manager_button));
            _addSecurityButton = this.FindControl<PrivotecIcon>(nameof(add_security_button));
            _managerPanel = this.FindControl<Border>(nameof(manager_panel));
            _comboBlocks = this.FindControl<BlockComboRadio>(nameof(combo_blocks));
            
            _addButton.Click += _addButton_Click;
            _managerButton.Click += _managerButton_Click;
            _addSecurityButton.Click += _addSecurityButton_Click;
            // Favourites changed through the self-stock service (e.g. the new-user dialog's 加入自选)
            // raise no manager event; posted, so the view model has passed them to the manager first.
            MainController.Instance.SelfStock.SelfStockChanged += (_, _) => Dispatcher.UIThread.Post(UpdateAddSecurityButton);

            // my_favourite can never be deleted. Any other group is removed together with its
            // securities, and only after the user answers OK or YES to the confirm box.
            DeleteBlockCommand = ReactiveCommand.Create<BlockStockItem>(block =>
            {
                if (block != null && block.Block != my_favourite)
                {
                    // An action record (page, list, right mouse, delete, open) is sent before the
                    // confirm box opens, whatever the user then answers.
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput()
                    {
                        Right_value = CbasUserInput.Activation
                    }, new string[] { "自选", "板块列表", "鼠标右键", "删除板块", "打开" });
                    MessageBox.ShowConfirmBox($"是否删除“{block.Name}”及板块中的股票？", (result) =>
                    {
                        if (result == MessageResult.OK || result == MessageResult.YES)
                        {
                            BlockManager.RemoveBlock(block.Block, removeSecuritys: true);
                        }

                    }, "确认");
                }
            
            });

            // A null parameter does nothing. Otherwise the rename dialog opens over the main
            // desktop window, and RenameBlock runs only when the dialog closes with OK.
            EditBlockCommand = ReactiveCommand.Create<BlockStockItem>(block =>
            {
                if (block == null)
                {
                    return;
                }
                 
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput()
                {
                    Right_value = CbasUserInput.Activation
                }, new string[] { "自选", "板块列表", "鼠标右键", "板块重命名", "打开" });
                 _editBlockView.Value.ShowDialog(block.Name, (Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime).MainWindow, (name) =>
                 {
                     // Keeping the current name passes validation even though IsValidName might
                     // reject a name that already exists.
                     if (name == block.Name)
                     {
                         return true;
                     }
 
                     return BlockManager.IsValidName(name);
 
                 }, (bool isOk, string name) =>
                 {
                     if (isOk)
                     {
                         BlockManager.RenameBlock(block.Block, name);
                     }
                 });
            });
         
            RegistPropertySubscribe();
            // Any sender using the token "OpenSelectorToken" opens the stock selector exactly as
            // the add-stock icon does.
            Messenger.Default.Register<object>(this, "OpenSelectorToken", (_) =>
            {
                _addSecurityButton_Click(null,null);
            });
        }

        /// <summary>
        /// Focuses whichever grid matches the selection, my_favourite or a group, and then starts
        /// the view model's synchronization.
        /// </summary>
        public override void StartRefreshData()
        {
            Logger.Info("Start FavouritesPage StartRefreshData", true);
            if (this.SelectedBlock?.Block == my_favourite)
            {
                SecurityDataGrid?.SetTableFocus();
            }
            else
            {
                _blockWidget?.SetTableFocus();
            }
            (this.DataContext as FavouritePageViewModel)?.StartSynchronize();
            Logger.Info("Stop FavouritesPage StartRefreshData", true);
        }

        public override void StopRefreshData()
        {
            // The base stop runs first, then the view model's synchronization stops.
            base.StopRefreshData();
            Logger.Info("Start FavouritesPage StopRefreshData", true);
            (this.DataContext as FavouritePageViewModel)?.StopSynchronize();
            Logger.Info("Stop FavouritesPage StopRefreshData", true);
        }

        /// <summary>
        /// Makes exactly one of the two grids visible and gives it table focus. It does nothing
        /// while either grid or the item is null.
        /// </summary>
        public void UpdateBlockSelect(BlockStockItem item)
        {
            if (SecurityDataGrid == null || _blockWidget == null || item == null)
            {
                return;
            }
            if (item.Block == my_favourite)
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
        /// Tab layout is recomputed when the tab panel resizes, when the combo radio resizes or
        /// moves, and when the page itself resizes.
        /// </summary>
        private void RegistPropertySubscribe()
        {
            this._blocksPanel.PropertyChanged += (sender, e) =>
            {
                if (e.Property.Name.Equals(BoundsProperty.Name))
                {
                    this.RefreshUI();
                }
            };

            this._comboBlocks.PropertyChanged += (sender, e) =>
            {
                if (e.Property.Name.Equals(BoundsProperty.Name))
                {
                    this.RefreshUI();
                }
                else if (e.Property.Name.Equals("TransformedBounds"))
                {
                    this.RefreshUI();
                }
            };
            // Only Bounds changes of this page itself trigger a refresh.
            this.PropertyChanged += (sender, e) =>
            {
                if (e.Property.Name.Equals(BoundsProperty.Name))
                {
                    this.RefreshUI();
                }
            };
        }

        /// <summary>
        /// Shows tabs left to right while they fit beside the manager buttons, and always reserves
        /// room for the selected tab. Hidden tabs are copied into HidenBlockList, and the combo
        /// header is then updated.
        /// </summary>
        private void RefreshUI()
        {
            // It stops when the page has no width yet or when the panel's containers do not yet
            // match BlockList; BlockList[i] below relies on the two counts being equal.
            if ((Bounds.Width <= 0 || BlockList == null || _blocksPanel == null || BlockList.Count != _blocksPanel.ItemCount))
            {
                return;
            }
            HidenBlockList.Clear();
            // The room left for tabs is the page width minus the manager panel's width and its
            // horizontal margins.
            double maxWidth =this.Bounds.Width - (_managerPanel.Bounds.Width + _managerPanel.Margin.Left + _managerPanel.Margin.Right);
            // A fixed 17-pixel allowance is counted together with the selected tab's width before
            // any other tab is placed.
            int tempWidth = 17;

            int selectIndex = BlockList.IndexOf(SelectedBlock);
            var selectControl = _blocksPanel.ContainerFromIndex(selectIndex);
            double selectWidth = selectControl?.Bounds.Width ?? 0 ;
            // Example: maxWidth 300 and a selected tab 60 wide start needWidth at 77. Three other
            // tabs 80 wide give 157 and show, 237 and show, then 317 and hide.
            double needWidth =selectWidth + tempWidth;
            // Starts at 1 rather than 0, so when no tab fits the check below treats index 1 as the
            // last shown tab.
            int displayLastIndex = 1;
            for (int i = 0; i < _blocksPanel.ItemCount; i++)
            {
                Control control = _blocksPanel.ContainerFromIndex(i);
                if (control == null)
                {
                    continue;
                }

                control.IsVisible = true;
                // The selected tab counts as zero here because its width is already in needWidth,
                // so it always stays visible.
                var conWidth = control != selectControl ? control.Bounds.Width : 0;
                if (needWidth + conWidth < maxWidth)
                {
                    control.IsVisible = true;
                    displayLastIndex = i;
                }
                else
                {
                    control.IsVisible = false;
                }

                // needWidth grows even for hidden tabs, so once one tab fails to fit, every later
                // tab is hidden as well.
                needWidth += conWidth;
            }
            // When some tabs are hidden and the selection is not past the last shown tab, that
            // last shown tab is hidden too, which frees its space next to the combo radio.
            if (displayLastIndex < BlockList.Count -1 && selectIndex <= displayLastIndex)
            {
                Control control = _blocksPanel.ContainerFromIndex(displayLastIndex);
                if (control != null)
                {
                    control.IsVisible = false;
                }
            }
            for (int i = 0; i < _blocksPanel.ItemCount; i++)
            {
                Control control = _blocksPanel.ContainerFromIndex(i);
                if (control == null)
                {
                    continue;
                }
                if (!control.IsVisible)
                {
                    var item = BlockList[i];
                    HidenBlockList.Add(item);
                }
            }
            // A visible selected tab gets its inner BlockRadio checked, so the radio group shows
            // it as active and the combo radio is cleared.
            if (selectControl != null && selectControl.IsVisible)
            {
                var rsieBtn = selectControl.GetVisualChildren().OfType<BlockRadio>().FirstOrDefault();
                if (rsieBtn != null)
                {
                    rsieBtn.IsChecked = true;
                }
            }
            UpdateHidenBlockListHeader();
        }

        /// <summary>
        /// With nothing hidden the combo radio is collapsed. If the selection is hidden, the combo
        /// is checked and shows it; otherwise the combo is unchecked and shows the first hidden
        /// group.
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
                return;
            }
            _comboBlocks.IsVisible = true;
            if (HidenBlockList.Contains(SelectedBlock))
            {
                _comboBlocks.IsChecked = true;
                // The header is assigned only when it differs, which avoids a redundant property
                // change when RefreshUI runs repeatedly.
                if(HidenHeaderBlock != SelectedBlock)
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

        /// <summary>
        /// Both manager events only re-check whether the selected group is empty.
        /// </summary>
        private void BlockManager_BlocksChanged(object sender, BlocksChangedEventArgs args)
            => UpdateAddSecurityButton();

        private void BlockManager_FavoritesChanged(object sender, FavoritesChangedEventArgs args)
            => UpdateAddSecurityButton();

        /// <summary>
        /// Manager events may be raised on any thread. The visibility flag is set directly on the
        /// UI thread and is otherwise posted to it.
        /// </summary>
        private void UpdateAddSecurityButton()
        {
            if (SelectedBlock == null)
            {
                return;
            }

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
        /// Handles clicks from the tab radios and from the combo radio. A checked combo always
        /// shows the group grid, and a tab shows the favourites grid only when its text is the
        /// favourites tab name "自选股".
        /// </summary>
        private void BlockSelect(object sender, RoutedEventArgs e)
        {
            if (sender is BlockComboRadio comboRadio)
            {
                if (comboRadio.IsChecked == true)
                {
                    SecurityDataGrid.IsVisible = false;
                    _blockWidget.IsVisible = true;
                }
            }
            else if (sender is BlockRadio radio)
            {
                if (radio.Content != null && radio.Content.Equals("自选股"))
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
        /// Static because the static login callback and restart prompt need it. It holds the
        /// registration browser's window so that either answer to the restart prompt can close it.
        /// </summary>
        private static Window CurWindow = null;
        private void _managerButton_Click(object sender, RoutedEventArgs e)
        {           
            // The manager dialog opens only for users who pass LoginCheck; guests get the
            // registration prompt instead.
            if (LoginCheck())
            {
                _blockOperator.Value.ShowDialog(BlockManager, BlockSetting);
            }
        }

        /// <summary>
        /// Because the method is async void, any exception is caught and logged here, since the
        /// caller cannot observe it.
        /// </summary>
        private async void _addButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (LoginCheck())
                {
                    var tmpBlock = BlockManager.GetNextBlock();
                    // A null next block means the group limit has been reached, so the user sees a
                    // prompt and no dialog opens.
                    if (tmpBlock == null)
                    {
                        await MessageBox.ShowPromptBox("创建板块数量已达上限", null);
                        return;
                    }
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "自选", "自选板块", "新建", "打开" });
                    _editBlockView.Value.ShowDialog(tmpBlock.name, (Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime).MainWindow, (name) =>
                    {
                        return BlockManager.IsValidName(name);
                    }, (isOk, name) =>
                    {
                        if (isOk)
                        {
                            // The new Block keeps the id reserved by GetNextBlock and takes the
                            // name the user entered. It is added, selected through the view
                            // model's command, and the stock selector then opens for it.
                            tmpBlock = new Block(tmpBlock.id, name);
                            this.BlockManager.AddBlock(tmpBlock);

                            (DataContext as FavouritePageViewModel).SelectCommand
                                ?.Execute(BlockManager.SelectBlock(tmpBlock));
                            this._addSecurityButton_Click(null, null);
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
        /// Opens the stock selector on the view model's current selection and manager.
        /// AddNewItemToTop decides where new stocks are inserted.
        /// </summary>
        private void _addSecurityButton_Click(object sender, RoutedEventArgs e)
        {
            var model = this.DataContext as FavouritePageViewModel;
            _blockSelector.Value.ShowDialog(model.SelectionBlock, model.BlockManager, BlockSetting.AddNewItemToTop);
        }

        /// <summary>
        /// Returns true for registered users. A guest, when the guest invitation switch is on, gets
        /// the prompter instead and false is returned at once, so the caller's action never runs in
        /// that call.
        /// </summary>
        private bool LoginCheck()
        {
            if (DataCenter.Current.UserToken.IsGuest && Singleton<FunctionSwitchHelper>.GetInstance().IsNeedGuestInvitation)
            {
                this._guestPrompter.Value.ShowDialog((select) =>
                {
                    if (select == GuestPrompter.Select.Login)
                    {
                        var obj = PageAPI.PageApiObject.GetObject();
                        // The register address is passed through the DNS-check delegate when one
                        // is set, otherwise it is used as is. It opens in a 640 by 552 browser
                        // window that reports logins.
                        var url = CookieManager.GetServerByDNCheck?.Invoke(RegisterUrl) ?? RegisterUrl;
                        var cefCntrol = BrowserCommand.OpenUrlInCef(url, obj, Width: 640, Height: 552, isHtmlEvent: true, isNavigationButton: false, onCeflogin: true);
                        // The static handler receives the credentials the page sends back after a
                        // login in the browser.
                        cefCntrol.cefLoginHandler+= OnCefLogin;
                        CurWindow = TopLevel.GetTopLevel(cefCntrol) as Window;
                    }
                    else if (select == GuestPrompter.Select.None)
                    {
                        // Closing the prompter still leads to the restart question.
                        ShowDialog();
                    }
                });
                return false;
            }
            else
            return true;
        }
        /// <summary>
        /// Stores the returned account as the active saved-password OAuth user and writes the
        /// history file. A write failure is only logged, and the restart prompt is shown either
        /// way.
        /// </summary>
        public static void OnCefLogin(string account,string passwd, string exprtime, HxCefBrowser hxBrowser)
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

            FavouritesPage.ShowDialog();
        }

        /// <summary>
        /// On YES, the browser window is closed and a new process is started with a callback that
        /// closes the main controller. Any other answer only closes the browser window. Both paths
        /// send an action record for the chosen answer.
        /// </summary>
        private static void ShowDialog()
        {
            MessageBox.ShowConfirmBox("是否立即重启客户端？", (result) =>
            {
                switch (result)
                {
                    case MessageResult.YES:
                        {
                            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "游客", "自选板块", "立即登录", "是" });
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
                        break;
                    default:
                        {
                            if (CurWindow != null)
                            {
                                CurWindow.Close();
                            }
                            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "游客", "自选板块", "立即登录", "否" });
                            break;
                        }
                }
            }, null, true);
        }

    }

    /// <summary>
    /// Hides the rename and delete context menu on the my_favourite tab. Any value that is not a
    /// BlockStockItem counts as true.
    /// </summary>
    public class NotFavoritesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool result = true;
            if (value is BlockStockItem obj)
            {
                result = obj.Block != my_favourite;
            }
            return result;
        }

        /// <summary>
        /// The converter works one way only; nothing is written back to the source.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return AvaloniaProperty.UnsetValue;
        }
    }
}
