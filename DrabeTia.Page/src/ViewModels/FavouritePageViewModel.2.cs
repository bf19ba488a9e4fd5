/*
 * Runs the favourites page. It holds the user's own blocks from BlockManager and shows the
 * selected one in one of two grids, both set up with the same column list. The favourite block
 * uses FavouriteSecurityGridViewModel, and other blocks use StockSecurityGridViewModel. The
 * constructor subscribes to BlockManager events, builds both grids, loads the block settings,
 * registers for setting messages, then calls LoadStocks. BlocksChanged rebuilds BlockList while
 * keeping the selection. FavoritesChanged copies the new favourites into MainController.SelfStock,
 * and _holdFavoritesChange stops that copy from being sent back to BlockManager.
 */
using System;
using System.Windows.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Threading;
using ReactiveUI;
using Privotec.Core;
using Privotec.Core.Blocks;
using Privotec.Core.Common;
using Privotec.Sdk;
using DrabeTia.Glue;
using DrabeTia.Glue.SelfBlock;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Helpers;
using DrabeTia.Page.Views;
using DrabeTia.Resources;
using DrabeTia.Util;
using DrabeTia.Page.ViewModels.SecurityGridViewModels;
using DrabeTia.UI.Avalonia;
using DrabeTia.Util.Helpers;

namespace DrabeTia.Page.ViewModels
{
    public class FavouritePageViewModel : ViewModelBase
    {
        #region Private Members
        /// <summary>
        /// Column list used by both grids, in display order. TextAlignment takes "Left" or "Right",
        /// and DisplayName replaces the default heading for the columns that set it.
        /// </summary>
        private readonly List<DataField> _displayQuoteFieldsForSelf = new List<DataField>()
        {
            new DataField
            {
                Field = QuoteFields.zero,
                TextAlignment = "Left",
                Width = 60,
            },
            new DataField
            {
                Field= QuoteFields.full_code,
                TextAlignment = "Left",
                Width = 100,
            },
            new DataField
            {
                Field = QuoteFields.security_name,
                TextAlignment = "Left",
                Width = 150,
            },
            new DataField
            {
                Field= QuoteFields.rise_percentage,
                TextAlignment = "Right",
                Width = 100,
            },
            new DataField
            {
                Field=QuoteFields.latest,
                TextAlignment = "Right",
                Width = 100,
                DisplayName = "现价"
            },
            new DataField
            {
                Field = QuoteFields.rise_amount,
                TextAlignment = "Right",
                Width = 100,
            },
            new DataField
            {
                Field = QuoteFields.DDE_MONEY,
                TextAlignment = "Right",
                Width = 100,
            },
            new DataField
            {
                Field= QuoteFields.DDE,
                TextAlignment = "Right",
                Width = 100,
            },
            new DataField
            {
                Field = QuoteFields.volume_ratio,
                TextAlignment = "Right",
                Width = 100,
            },
            new DataField
            {
                Field= QuoteFields.rise_per_five_minutes,
                TextAlignment = "Right",
                Width = 100,
                DisplayName = "涨速%"
            },
            new DataField
            {
                Field= QuoteFields.market_capitalization,
                TextAlignment = "Right",
                Width = 100,
            },
            new DataField
            {
                Field=QuoteFields.LTSZ,
                TextAlignment = "Right",
                Width = 100,
            },
            new DataField
            {
                Field=QuoteFields.transaction_amount,
                TextAlignment = "Right",
                Width = 100,
            },
            new DataField
            {
                Field=QuoteFields.turnover_rate,
                TextAlignment = "Right",
                Width = 100,
                DisplayName = "换手%"
            },
            new DataField
            {
                Field=QuoteFields.amplitude,
                TextAlignment = "Right",
                Width = 100,
                DisplayName = "振幅%"
            },
            new DataField()
            {
                Field = QuoteFields.price_to_earning_ratio_new,
                TextAlignment = "Right",
                Width = 100,
            },
            new DataField
            {
                Field=QuoteFields.high,
                TextAlignment = "Right",
                Width = 100,
            },
            new DataField
            {
                Field=QuoteFields.low,
                TextAlignment = "Right",
                Width = 100,
            },
            new DataField
            {
                Field=QuoteFields.open,
                TextAlignment = "Right",
                Width = 100,
            },
            new DataField
            {
                Field=QuoteFields.prev_close,
                TextAlignment = "Right",
                Width = 100,
            },
            new DataField
            {
                Field=QuoteFields.out_volume,
                TextAlignment = "Right",
                Width = 100,
            },
            new DataField
            {
                Field=QuoteFields.in_volume,
                TextAlignment = "Right",
                Width = 100,
            },
            new DataField
            {
                Field=QuoteFields.ZHANGDIFU_5D,
                TextAlignment = "Right",
                Width = 100,
                DisplayName = "5日涨幅%"
            },
            new DataField
            {
                Field=QuoteFields.ZHANGDIFU_10D,
                TextAlignment = "Right",
                Width = 100,
                DisplayName = "10日涨幅%"
            },
            new DataField
            {
                Field=QuoteFields.ZHANGDIFU_20D,
                TextAlignment = "Right",
                Width = 100,
                DisplayName = "20日涨幅%"
            },
        };


        #endregion

        #region Publics

        /// <summary>
        /// 自选数据
        /// </summary>
        public FavouriteSecurityGridViewModel FavouriteSecurityGridViewModel { get; private set; }

        #endregion

        #region Properties
        private StockSecurityGridViewModel _stockSecurityGridViewModel;

        public StockSecurityGridViewModel StockSecurityGridViewModel
        {
            get => _stockSecurityGridViewModel;
            set => this.RaiseAndSetIfChanged(ref _stockSecurityGridViewModel, value);
        }


        private ObservableCollection<BlockStockItem> _blocks;

        /// <summary>
        /// 板块集合
        /// </summary>
        public ObservableCollection<BlockStockItem> BlockList
        {
            // Publishes the list to MainController.SelfBlocks. The previous selection is kept by
            // Id, so a new instance with the same Id becomes selected. Otherwise the first block
            // is chosen. The value must be non-null, since Any and FirstOrDefault are called on
            // it.
            get => _blocks;
            set
            {
                this.RaiseAndSetIfChanged(ref _blocks, value);
                MainController.Instance.SelfBlocks = value;
                if (_selectionBlock == null ||
                    _selectionBlock != null && !value.Any(t => t.Id == _selectionBlock.Id))
                {
                    // An empty list gives null here, which the SelectionBlock setter ignores, so
                    // the old selection stays.
                    SelectionBlock = value.FirstOrDefault();
                }
                else
                {
                    SelectionBlock = value.FirstOrDefault(t => t.Id == _selectionBlock.Id);
                }
            }
        }

        private BlockStockItem _selectionBlock;

        /// <summary>
        /// 当前选中板块
        /// </summary>
        public BlockStockItem SelectionBlock
        {
            get => _selectionBlock;
            set
            {
                // Both branches ignore null. Re-assigning the current item is also ignored, so a
                // grid is never set up twice for the same block.
                if (value == null && BlockList.Contains(_selectionBlock))
                {
                    return;
                }
                else if (value == null || value == _selectionBlock)
                {
                    return;
                }

                // Logs the block being replaced, as the name is read before assignment.
                Logger.Info($"设置选中板块{_selectionBlock?.Name}");
                this.RaiseAndSetIfChanged(ref _selectionBlock, value);

                // An ordinary block hides the favourite grid and loads the stock grid for that
                // block. The favourite block does the reverse and also requests data. A bad block
                // that is not the favourite changes only the selection.
                if (!value.Block.IsBad && value.Block != Blocks.my_favourite)
                {
                    FavouriteSecurityGridViewModel.ChangeShowStatus(false);
                    StockSecurityGridViewModel.ChangeShowStatus(true);
                    StockSecurityGridViewModel.SetBlockStockItem(value);
                    StockSecurityGridViewModel.InitData(_displayQuoteFieldsForSelf, value.Block, QuoteFields.zero);
                   
                }
                else if(value?.Block == Blocks.my_favourite )
                {
                    StockSecurityGridViewModel.ChangeShowStatus(false);
                    FavouriteSecurityGridViewModel.ChangeShowStatus(true);
                    FavouriteSecurityGridViewModel.InitData(_displayQuoteFieldsForSelf, Blocks.my_favourite, QuoteFields.zero);
                    FavouriteSecurityGridViewModel.RequestSecurityData();
                }
            }
        }

        private BlockManager _blockManager;

        /// <summary>
        /// 板块管理器
        /// </summary>
        public BlockManager BlockManager
        {
            get => _blockManager;
            set => this.RaiseAndSetIfChanged(ref _blockManager, value);
        }

        private SelfBlockSetting _selfBlockSetting;

        /// <summary>
        /// 自选板块设置
        /// </summary>
        public SelfBlockSetting SelfBlockSetting
        {
            get => _selfBlockSetting;
            set => this.RaiseAndSetIfChanged(ref _selfBlockSetting, value);
        }

        public bool SelfBlockVisible => FunctionSwitchHelper.GetInstance().SelfBlockVisible;
        #endregion

        #region Commands

        /// <summary>
        /// 选择命令
        /// </summary>
        public ICommand SelectCommand { get; private set; }

        #endregion

        /// <summary>
        /// True while a FavoritesChanged update edits SelfStock, so the SelfStockChanged handler in
        /// LoadStocks does not pass the same change back to BlockManager.
        /// </summary>
        private bool _holdFavoritesChange = false;

        #region Constructors
        public FavouritePageViewModel()
        {
            BlockManager = BlockManager.Instance;

            // Handlers are attached before LoadStocks calls BlockManager.Load, so any
            // BlocksChanged raised during loading reaches BlockManager_BlocksChanged.
            BlockManager.BlocksChanged += BlockManager_BlocksChanged;
            BlockManager.FavoritesChanged += (sender, e) =>
            {
                // Runs on a thread pool thread. SelfStock contents are replaced by e.Securites.
                Task.Run(() =>
                {
                    _holdFavoritesChange = true;
                    MainController.Instance.SelfStock.RemoveRange(MainController.Instance.SelfStock.SelfSecuities);
                    MainController.Instance.SelfStock.AddRange(e.Securites, true);
                    var favItem = BlockList.FirstOrDefault(item => item.Block == Blocks.my_favourite);
                    // Turning rise rate off and then on again per the setting refreshes the
                    // favourite block item.
                    favItem?.SwitchRiseRate(false);
                    favItem?.SwitchRiseRate(_selfBlockSetting.DisplayRiseRate);
                    _holdFavoritesChange = false;
                });
            };
            // The favourite grid is set up once here, and SelectionBlock sets it up again whenever
            // the favourite block is chosen.
            FavouriteSecurityGridViewModel = new FavouriteSecurityGridViewModel();
            FavouriteSecurityGridViewModel.InitData(_displayQuoteFieldsForSelf, Blocks.my_favourite, QuoteFields.zero);
            StockSecurityGridViewModel = new StockSecurityGridViewModel(BlockManager);

            SelectCommand = ReactiveCommand.Create<BlockStockItem>(SelectCommandExecute);

            SelfBlockSetting = MainController.Instance.SelfBlockSetting.Load();
            // Guests always start with rise rate display off. This is changed only in memory and
            // is not saved.
            if (DataCenter.Current.UserToken.IsGuest)
            {
                SelfBlockSetting.DisplayRiseRate = false;
            }

            RegisterMessenger();
            LoadStocks();
        }

        private void SelectCommandExecute(BlockStockItem item)
        {
            // Null selections from the view are ignored.
            if (item != null)
            {
                SelectionBlock = item;
            }
        }

        /// <summary>
        /// 开始同步
        /// </summary>
        public void StartSynchronize()
        {
            _blockManager?.StartSynchronize();
        }

        /// <summary>
        /// 停止同步
        /// </summary>
        public void StopSynchronize()
        {
            _blockManager?.StopSynchronize();
        }

        #endregion

        #region Private Method
     
        private void LoadStocks()
        {
            // Sets an empty list first, so later BlockList reads, such as Contains in the
            // SelectionBlock setter, have a list to use. The empty list also leaves the selection
            // null.
            BlockList = new ObservableCollection<BlockStockItem>();
            
            // Gives BlockManager the current favourites before Load, then keeps it updated on each
            // SelfStock change, except changes made while _holdFavoritesChange is set.
            BlockManager.UpdateFavoriteStocks(MainController.Instance.SelfStock.SelfSecuities);
            BlockManager.Load();
            MainController.Instance.SelfStock.SelfStockChanged += (sender, e) =>
            {
                if (!_holdFavoritesChange)
                {
                    BlockManager.UpdateFavoriteStocks(MainController.Instance.SelfStock.SelfSecuities);
                }
            };
        }

        private void RegisterMessenger()
        {
            // Each setting sent under this token is saved through MainController and then becomes
            // the current setting.
            Messenger.Default.Register<SelfBlockSetting>(this, "SelfBlockSettingChangedToken", setting =>
            {
                MainController.Instance.SelfBlockSetting.Save(setting);
                SelfBlockSetting = setting;
            });
        }

        /// <summary>
        /// async void, so errors from the awaited grid request are caught below and logged.
        /// </summary>
        private async void BlockManager_BlocksChanged(object sender, BlocksChangedEventArgs args)
        {
            try
            {
                var list = new ObservableCollection<BlockStockItem>();

                foreach (var item in args.Blocks)
                {
                    // Only the user's own blocks and the favourites item are shown on this page.
                    if (item.IsSelfBlock || item is FavoriteStockItem)
                    {
                        list.Add(item);
                    }
                }

                if (BlockList != null && BlockList.Count > 0)
                {
                    // Rise rate is switched off on every old item before the list is replaced, and
                    // then switched on per the setting for the new items.
                    System.Threading.Tasks.Parallel.ForEach(BlockList, t=>
                     {
                         t.SwitchRiseRate(false);
                     });
                }
                BlockList = list;
                System.Threading.Tasks.Parallel.ForEach(BlockList, t =>
                {
                    t.SwitchRiseRate(_selfBlockSetting.DisplayRiseRate);
                });
                // The favourite grid is not refreshed here. Only a selected ordinary block has its
                // data requested again and its row selection reset.
                if (SelectionBlock.Block != Blocks.my_favourite)
                {
                    await StockSecurityGridViewModel.RequestSecurityData(false);
                    StockSecurityGridViewModel.ResetSelected();
                }
            }
            catch (Exception ex)
            {
                Logger.Warning(ex.Message + ex.StackTrace);
            }
        }
        #endregion
    }
}
