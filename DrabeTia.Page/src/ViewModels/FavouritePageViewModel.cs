/*
 * Manages the watchlist page: a list of blocks (the favourites block plus user groups) supplied by
 * a BlockManager, and two quote grids of which only one is shown at a time. Selecting the
 * favourites block shows the favourites grid, and any other valid block shows the stock grid; both
 * are initialised with the same column layout. BlockManager events rebuild the block list and
 * replay favourites into MainController.SelfStock. Local SelfStock changes are pushed back to the
 * BlockManager, with a flag stopping the replay from echoing back. The constructor takes the
 * shared BlockManager, builds the stock grid on it and loads the groups.
 */
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.SelfStock.Common;
using Privotec.Sdk;
using DrabeTia.Glue;
using DrabeTia.Glue.SelfBlock;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Helpers;
using DrabeTia.Page.ViewModels.SecurityGridViewModels;
using DrabeTia.Util;
using DrabeTia.Util.Helpers;
using DrabeTia.Util.Inherit;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DrabeTia.Page.ViewModels
{
    public class FavouritePageViewModel : ViewModelBase
    {
        /// <summary>
        /// Column layout shared by both grids: identity columns align left, numeric columns align
        /// right, and DisplayName overrides the header text for a few fields.
        /// </summary>
        protected readonly List<DataField> _displayQuoteFieldsForSelf = new List<DataField>
        {
            new DataField() { Field = QuoteFields.zero, TextAlignment = "Left", Width = 60 },
            new DataField() { Field = QuoteFields.full_code, TextAlignment = "Left", Width = 100 },
            new DataField() { Field = QuoteFields.security_name, TextAlignment = "Left", Width = 150 },
            new DataField() { Field = QuoteFields.rise_percentage, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.latest, TextAlignment = "Right", Width = 100 ,DisplayName= "现价"},
            new DataField() { Field = QuoteFields.rise_amount, TextAlignment = "Right", Width =100 },
            new DataField() { Field = QuoteFields.DDE_MONEY, TextAlignment = "Right", Width = 100 },
            new DataField() { Field =QuoteFields.DDE, TextAlignment="Right", Width = 100 },
            new DataField() { Field = QuoteFields.volume_ratio, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.rise_per_five_minutes, TextAlignment = "Right", Width = 100 ,DisplayName= "涨速%"},
            new DataField() { Field = QuoteFields.market_capitalization, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.LTSZ, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.transaction_amount, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.turnover_rate, TextAlignment = "Right", Width = 100 ,DisplayName= "换手%"},
            new DataField() { Field = QuoteFields.amplitude, TextAlignment = "Right", Width = 100,DisplayName= "振幅%" },
            new DataField() { Field = QuoteFields.price_to_earning_ratio_new , TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.high, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.low, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.open, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.prev_close, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.out_volume, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.in_volume, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.ZHANGDIFU_5D, TextAlignment = "Right", Width = 100 ,DisplayName= "5日涨幅%"},
            new DataField() { Field = QuoteFields.ZHANGDIFU_10D, TextAlignment = "Right", Width = 100 ,DisplayName= "10日涨幅%"},
            new DataField() { Field = QuoteFields.ZHANGDIFU_20D, TextAlignment = "Right", Width = 100 ,DisplayName= "20日涨幅%"},
        };

        private FavouriteSecurityGridViewModel favouriteSecurityGridViewModel;

        /// <summary>
        /// True while BlockManager_FavoritesChanged rewrites SelfStock, so
        /// SelfStock_SelfStockChanged does not send those same changes back to the BlockManager.
        /// </summary>
        private bool _holdFavoritesChange = false;
        private StockSecurityGridViewModel _stockSecurityGridViewModel;
        private PrivotecObservableCollection<BlockStockItem> _blocks;
        private BlockStockItem _selectionBlock;
        private BlockManager _blockManager;
        private SelfBlockSetting _selfBlockSetting;

        /// <summary>
        /// Only this class or subclasses can replace the grid, and replacing it raises no change
        /// notification.
        /// </summary>
        public FavouriteSecurityGridViewModel FavouriteSecurityGridViewModel
        {
            get
            {
                return favouriteSecurityGridViewModel;
            }
            protected set
            {
                favouriteSecurityGridViewModel = value;
            }
        }
        public StockSecurityGridViewModel StockSecurityGridViewModel
        {
            get => _stockSecurityGridViewModel;
            set
            {
                this.RaiseAndSetIfChanged(ref _stockSecurityGridViewModel, value);
            }
        }

        public PrivotecObservableCollection<BlockStockItem> BlockList
        {
            get => _blocks;
            set
            {
                this.RaiseAndSetIfChanged(ref _blocks, value);
                // The new list is also published to MainController.SelfBlocks before the selection
                // is restored.
                MainController.Instance.SelfBlocks = value;
                // Keeps the selection by Id across list replacements. If block 5 was selected and
                // the new list holds items 1 and 5, the new item with Id 5 becomes selected; if 5
                // is gone, the first item is selected.
                if (_selectionBlock == null || (_selectionBlock != null && !value.Any(t => t.Id == _selectionBlock.Id)))
                {
                    SelectionBlock = value.FirstOrDefault();
                }
                else
                {
                    SelectionBlock = value.FirstOrDefault(t => t.Id == _selectionBlock.Id);
                }
            }
        }

        public BlockStockItem SelectionBlock
        {
            get => _selectionBlock;
            set
            {
                // Null is never applied as a selection, and a null or unchanged value leaves the
                // current block and grids as they are.
                if (value == null && BlockList.Contains(_selectionBlock))
                {

                }
                else
                {
                    if (value == null || value == _selectionBlock)
                    {
                        return;
                    }
                    Logger.Info("设置选中板块" + _selectionBlock?.Name);
                    this.RaiseAndSetIfChanged(ref _selectionBlock, value);
                    // Any valid block other than favourites uses the stock grid, which is given
                    // the block item before loading its data. A bad block is stored as the
                    // selection but switches no grid.
                    if (!value.Block.IsBad && value.Block != Blocks.my_favourite)
                    {
                        this.FavouriteSecurityGridViewModel.ChangeShowStatus(false);
                        StockSecurityGridViewModel.ChangeShowStatus(true);
                        StockSecurityGridViewModel.SetBlockStockItem(value);
                        StockSecurityGridViewModel.InitData(_displayQuoteFieldsForSelf, value.Block, QuoteFields.zero);
                    }
                    else if (value?.Block == Blocks.my_favourite)
                    {
                        StockSecurityGridViewModel.ChangeShowStatus(false);
                        FavouriteSecurityGridViewModel.ChangeShowStatus(true);
                        FavouriteSecurityGridViewModel.InitData(_displayQuoteFieldsForSelf, Blocks.my_favourite, QuoteFields.zero);
                        // Favourites get an explicit data request after InitData, which the stock
                        // grid branch does not make.
                        FavouriteSecurityGridViewModel.RequestSecurityData(true);
                    }
                }
            }
        }

        public BlockManager BlockManager
        {
            get { return _blockManager; }
            set { this.RaiseAndSetIfChanged(ref _blockManager, value); }
        }

        public SelfBlockSetting SelfBlockSetting
        {
            get => _selfBlockSetting;
            set => this.RaiseAndSetIfChanged(ref _selfBlockSetting, value);
        }

        /// <summary>
        /// Read from the shared FunctionSwitchHelper instance on each access; no change
        /// notification is raised for it here.
        /// </summary>
        public bool SelfBlockVisible
        {
            get => Singleton<FunctionSwitchHelper>.GetInstance().SelfBlockVisible;
        }
        public ICommand SelectCommand { get; private set; }

        /// <summary>
        /// The favourites grid is created and initialised at once, while StockSecurityGridViewModel
        /// is left for the caller to assign. Guests always start with rise rates hidden; this
        /// change to the loaded setting is not saved here.
        /// </summary>
        public FavouritePageViewModel()
        {
            BlockManager = BlockManager.Instance;
            BlockManager.BlocksChanged += BlockManager_BlocksChanged;
            BlockManager.FavoritesChanged += BlockManager_FavoritesChanged;
            StockSecurityGridViewModel = new StockSecurityGridViewModel(BlockManager);
            FavouriteSecurityGridViewModel = new FavouriteSecurityGridViewModel();
            this.FavouriteSecurityGridViewModel.InitData(_displayQuoteFieldsForSelf, Blocks.my_favourite, QuoteFields.zero);
            SelectCommand = ReactiveCommand.Create<BlockStockItem>(SelectCommandExecute);
            SelfBlockSetting = MainController.Instance.SelfBlockSetting.Load();
            if (DataCenter.Current.UserToken.IsGuest)
            {
                SelfBlockSetting.DisplayRiseRate = false;
            }
            RegisterMessenger();
            LoadStocks();
        }

        private void SelectCommandExecute(BlockStockItem item)
        {
            if (item != null)
            {
                SelectionBlock = item;
            }
        }

        public void StartSynchronize()
        {
            _blockManager?.StartSynchronize();
        }
        public void StopSynchronize()
        {
            _blockManager?.StopSynchronize();
        }

        /// <summary>
        /// Requires BlockManager to be set. The list is emptied, and the BlockManager is seeded
        /// with the current favourites before Load. Only then is the SelfStock handler attached, so
        /// the seeding itself is not echoed.
        /// </summary>
        private void LoadStocks()
        {
            BlockList = new PrivotecObservableCollection<BlockStockItem>();

            _blockManager.UpdateFavoriteStocks(MainController.Instance.SelfStock.SelfSecuities);

            _blockManager.Load();

            MainController.Instance.SelfStock.SelfStockChanged += SelfStock_SelfStockChanged;
        }


        /// <summary>
        /// A setting arriving under this token is saved through MainController first and then
        /// applied to the page.
        /// </summary>
        private void RegisterMessenger()
        {
            Messenger.Default.Register<SelfBlockSetting>(this, "SelfBlockSettingChangedToken", (setting) =>
            {
                MainController.Instance.SelfBlockSetting.Save(setting);
                SelfBlockSetting = setting;
            });
        }

        /// <summary>
        /// Runs as async void, so failures are logged here rather than thrown back to the
        /// BlockManager.
        /// </summary>
        protected async void BlockManager_BlocksChanged(object sender, BlocksChangedEventArgs args)
        {
            try
            {
                PrivotecObservableCollection<BlockStockItem> blocks = new PrivotecObservableCollection<BlockStockItem>();
                foreach (BlockStockItem item in args.Blocks)
                {
                    // Only user groups and the favourites item are kept; other block kinds from
                    // the BlockManager are dropped.
                    if ((item.IsSelfBlock) || (item is FavoriteStockItem))
                    {
                        blocks.Add(item);
                    }
                }
                // Rise-rate display is switched off on the old items before they are replaced,
                // then set on the new items from the current setting; both loops run in parallel
                // across items.
                if (BlockList != null && BlockList.Count > 0)
                {
                    System.Threading.Tasks.Parallel.ForEach(BlockList, (t) => t.SwitchRiseRate(false));
                }
                BlockList = blocks;
                System.Threading.Tasks.Parallel.ForEach(BlockList, (t) => t.SwitchRiseRate(_selfBlockSetting.DisplayRiseRate));

                // When a non-favourites block is selected, its grid is refetched and its row
                // selection reset; the favourites grid is not refreshed here.
                if (SelectionBlock.Block != Blocks.my_favourite)
                {
                    await StockSecurityGridViewModel.RequestSecurityData();
                    StockSecurityGridViewModel.ResetSelected();
                }
            }
            catch (Exception ex)
            {
                Logger.Warning(ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// The replay runs on a thread-pool task and replaces all local favourites with
        /// args.Securites. While the hold flag is set, the SelfStock events this causes are not
        /// sent back.
        /// </summary>
        protected void BlockManager_FavoritesChanged(object sender, FavoritesChangedEventArgs args)
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                // 保证持久化间收到自选股时保证自选股数据的一致性
                _holdFavoritesChange = true;
                try
                {
                    MainController.Instance.SelfStock.RemoveRange(MainController.Instance.SelfStock.SelfSecuities);
                    MainController.Instance.SelfStock.AddRange(args.Securites, true);
                    var favoriteBlock = BlockList.FirstOrDefault(item => item.Block == Blocks.my_favourite);
                    // Switching off and then back to the setting makes the favourites block re-apply
                    // its rise-rate display for the new list.
                    favoriteBlock?.SwitchRiseRate(false);
                    favoriteBlock?.SwitchRiseRate(_selfBlockSetting.DisplayRiseRate);
                }
                finally
                {
                    _holdFavoritesChange = false;
                }
            });
        }

        /// <summary>
        /// Sends the full current favourites list, not just the change, to the BlockManager.
        /// </summary>
        protected void SelfStock_SelfStockChanged(object sender, Privotec.SelfStock.Common.Domain.Args.SelfStockChangedEventArgs args)
        {
            if (!_holdFavoritesChange)
            {
                _blockManager.UpdateFavoriteStocks(MainController.Instance.SelfStock.SelfSecuities);
            }
        }

    }
}
