/*
 * Backs a page that lists Chinese A-share securities in a grid and lets the user switch between
 * market blocks and filter out some categories. A block choice goes through BlockChangedHandle,
 * which sets the grid's exclusion settings through SetFilterCondition and then assigns the grid's
 * RequestBlock. Filtering is only applied, and the filter box only shown, for the sh_sz_a block.
 * The filter choices live in FilterBlockMode, which is loaded from the user config at construction
 * and written back whenever the filter changes. SetFilterCondition reads FilterBlockMode, so that
 * property must hold the current choice before it runs.
 */
using Privotec.Core;
using Privotec.Sdk;
using DrabeTia.Glue;
using DrabeTia.Page.Controller;
using DrabeTia.Util;
using DrabeTia.Widgets;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DrabeTia.Page.ViewModels
{
    public class AllAStockPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Current filter selection as flags plus a listed-days count; SetFilterCondition reads it
        /// to build the grid's exclusions.
        /// </summary>
        public FilterBlockMode FilterBlockMode
        {
            get => _filterBlockMode;
            set => this.RaiseAndSetIfChanged(ref _filterBlockMode, value);
        }

        /// <summary>
        /// True only while the sh_sz_a block is selected, as set in BlockChangedHandle.
        /// </summary>
        public bool FilterBoxIsVisible
        {
            get => _filterBoxIsVisible;
            set => this.RaiseAndSetIfChanged(ref _filterBoxIsVisible, value);
        }

        /// <summary>
        /// Optional callback that SelectedThridBlock invokes with the chosen block before applying
        /// it.
        /// </summary>
        public Action<Privotec.Core.Block> SetBlockNotify
        {
            get => _setBlockNotify;
            set => this.RaiseAndSetIfChanged(ref _setBlockNotify, value);
        }

        public SecurityGridViewModel ChineseSecurityGridViewModel { get; private set; }

        /// <summary>
        /// Block tabs pairing a label with a block id; the first entry's block, sh_sz_bj, is also
        /// the default block passed to the grid in InitChineseSecurityGridViewModel.
        /// </summary>
        public ObservableCollection<BlockTagModel> MainList { get; set; } = new()
        {
            new BlockTagModel("全部A股", Privotec.Core.Blocks.sh_sz_bj, true),
            new BlockTagModel("沪深A股", Privotec.Core.Blocks.sh_sz_a),
            new BlockTagModel("沪市A股", Privotec.Core.Blocks.sh_a),
            new BlockTagModel("深市A股", Privotec.Core.Blocks.sz_a),
            new BlockTagModel("北京A股", Privotec.Core.Blocks.BeiJingA),
            new BlockTagModel("创业板", Privotec.Core.Blocks.cyb),
            new BlockTagModel("科创板", Privotec.Core.Blocks.KCB),
            new BlockTagModel("风险警示", Privotec.Core.Blocks.sh_t),
            new BlockTagModel("退市整理", Privotec.Core.Blocks.sz_t)
        };

        /// <summary>
        /// Both commands wrap async void handlers, so a command finishes when its handler reaches
        /// its first await, not when the work is done.
        /// </summary>
        public ReactiveCommand<Privotec.Core.Block, System.Reactive.Unit> BlockChangedCommand { get; private set; }
        public ReactiveCommand<FilterBlockMode, System.Reactive.Unit> FilterBlockChangedCommand { get; private set; }

        /// <summary>
        /// Column layout handed to the grid's InitData: text columns are left-aligned and numeric
        /// ones right-aligned, and DisplayName is set only where a column gets a custom header.
        /// </summary>
        private readonly List<DataField> _displayQuoteFieldsForSHSZ = new List<DataField>()
        {
            new DataField(){Field = QuoteFields.zero, TextAlignment = "Left", Width=60},
            new DataField(){Field = QuoteFields.full_code, TextAlignment = "Left", Width=100},
            new DataField(){Field = QuoteFields.security_name, TextAlignment = "Left", Width=150},
            new DataField(){Field = QuoteFields.rise_percentage, TextAlignment = "Right", Width=100},
            new DataField(){Field = QuoteFields.latest, TextAlignment = "Right", Width=100, DisplayName="现价"},
            new DataField(){Field = QuoteFields.rise_amount, TextAlignment = "Right", Width=100},
            new DataField(){Field = QuoteFields.DDE_MONEY, TextAlignment = "Right", Width=100},
            new DataField(){Field = QuoteFields.DDE, TextAlignment = "Right", Width=100},
            new DataField(){Field = QuoteFields.volume_ratio, TextAlignment = "Right", Width=100},
            new DataField(){Field = QuoteFields.rise_per_five_minutes, TextAlignment = "Right", Width=100, DisplayName="涨速%"},
            new DataField(){Field = QuoteFields.market_capitalization, TextAlignment = "Right", Width=100},
            new DataField(){Field = QuoteFields.LTSZ, TextAlignment = "Right", Width=100},
            new DataField(){Field = QuoteFields.transaction_amount, TextAlignment = "Right", Width=100},
            new DataField(){Field = QuoteFields.turnover_rate, TextAlignment = "Right", Width=100, DisplayName="换手%"},
            new DataField(){Field = QuoteFields.amplitude, TextAlignment = "Right", Width=100, DisplayName="振幅%"},
            new DataField(){Field = QuoteFields.price_to_earning_ratio_new, TextAlignment = "Right", Width=100},
            new DataField(){Field = QuoteFields.high, TextAlignment = "Right", Width=100},
            new DataField(){Field = QuoteFields.low, TextAlignment = "Right", Width=100},
            new DataField(){Field = QuoteFields.open, TextAlignment = "Right", Width=100},
            new DataField(){Field = QuoteFields.prev_close, TextAlignment = "Right", Width=100},
            new DataField(){Field = QuoteFields.out_volume, TextAlignment = "Right", Width=100},
            new DataField(){Field = QuoteFields.in_volume, TextAlignment = "Right", Width=100},
            new DataField(){Field = QuoteFields.ZHANGDIFU_5D, TextAlignment = "Right", Width=100, DisplayName="5日涨幅%"},
            new DataField(){Field = QuoteFields.ZHANGDIFU_10D, TextAlignment = "Right", Width=100, DisplayName="10日涨幅%"},
            new DataField(){Field = QuoteFields.ZHANGDIFU_20D, TextAlignment = "Right", Width=100, DisplayName="20日涨幅%"},
        };
        private FilterBlockMode _filterBlockMode;
        private bool _filterBoxIsVisible;
        private Action<Privotec.Core.Block> _setBlockNotify;

        /// <summary>
        /// Identity strings of the four entries in StockAFilterBlockConfig.FilterBlockStates, used
        /// both to read and to write the saved filter state.
        /// </summary>
        private const string StartBlockIsFiltered = "StartBlockIsFiltered";
        private const string ScienceAndTechnologyBlockIsFiltered = "ScienceAndTechnologyBlockIsFiltered";
        private const string STBlockIsFiltered = "STBlockIsFiltered";
        private const string NewBlockIsFiltered = "NewBlockIsFiltered";

        public AllAStockPageViewModel()
        {
            BlockChangedCommand = ReactiveCommand.Create<Privotec.Core.Block>(BlockChangedHandle);
            FilterBlockChangedCommand = ReactiveCommand.Create<FilterBlockMode>(FilterBlockChangedHandle);

            // FilterBlockMode is loaded before the grid is built because
            // InitChineseSecurityGridViewModel calls SetFilterCondition.
            FilterBlockMode = FilterConfigToMode();
            ChineseSecurityGridViewModel = new SecurityGridViewModel();
            // The returned task is not awaited, so the constructor returns before InitData runs.
            InitChineseSecurityGridViewModel();
        }

        /// <summary>
        /// Notifies the listener first, then applies the block the same way a tab selection does.
        /// </summary>
        public void SelectedThridBlock(Privotec.Core.Block block)
        {
            SetBlockNotify?.Invoke(block);
            BlockChangedHandle(block);
        }

        /// <summary>
        /// Decides from the block whether exclusions apply: sh_sz_a turns filtering on with the
        /// saved FilterBlockMode, while every other block clears all exclusions. Any exception,
        /// including one from the new-stock query, is logged as a warning and RequestBlock is then
        /// left unchanged.
        /// </summary>
        public async void BlockChangedHandle(Privotec.Core.Block block)
        {
            try
            {
                if (block.Equals(Privotec.Core.Blocks.sh_sz_a))
                {
                    FilterBoxIsVisible = true;
                    await SetFilterCondition(true);
                }
                else
                {
                    FilterBoxIsVisible = false;
                    await SetFilterCondition(false);
                }

                // Assigned only after the exclusion properties are updated, so the grid holds the
                // new block together with matching exclusions.
                ChineseSecurityGridViewModel.RequestBlock = block;
            }
            catch (Exception exc)
            {
                Privotec.Core.Protocols.Logger.Warning(exc.Message + exc.StackTrace);
            }
        }

        /// <summary>
        /// Stores the new filter, applies it to the grid, asks the grid for fresh data, and then
        /// saves the flags back to the user config.
        /// </summary>
        public async void FilterBlockChangedHandle(FilterBlockMode data)
        {
            try
            {
                // Must be set first, because SetFilterCondition reads FilterBlockMode rather than
                // the parameter.
                FilterBlockMode = data;
                // Filtering is applied here whatever block is current.
                await SetFilterCondition(true);
                await ChineseSecurityGridViewModel.RequestSecurityData(null);
                // The config entries are updated only after the data request, so an exception
                // earlier in the handler leaves the saved state unchanged.
                var filterConfig = MainController.UserConfig.StockAFilterBlockConfig;
                var startBlock = filterConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals(StartBlockIsFiltered));
                var sciBlock = filterConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals(ScienceAndTechnologyBlockIsFiltered));
                var stBlock = filterConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals(STBlockIsFiltered));
                var newBlock = filterConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals(NewBlockIsFiltered));
                startBlock.State = FilterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.StartBlock);
                sciBlock.State = FilterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.ScieceAndTechnologyBlock);
                stBlock.State = FilterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.STBlock);
                newBlock.State = FilterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.NewBlock);
                // The listed-days value is saved even when the NewBlock flag is off.
                newBlock.Days = FilterBlockMode.ListedDays;
            }
            catch (Exception exc)
            {
                Privotec.Core.Protocols.Logger.Warning(exc.Message + exc.StackTrace);
            }
        }

        /// <summary>
        /// Clears all exclusions, then sets up the grid with the column list, the sh_sz_bj block
        /// and a descending sort on rise_percentage.
        /// </summary>
        private async System.Threading.Tasks.Task InitChineseSecurityGridViewModel()
        {
            await SetFilterCondition(false);
            ChineseSecurityGridViewModel.InitData(_displayQuoteFieldsForSHSZ, Privotec.Core.Blocks.sh_sz_bj,
                Privotec.Core.QuoteFields.rise_percentage, Privotec.Sdk.GRID_TYPE.BlockGrid,
                Privotec.Core.SortOrder.Descending);
        }

        /// <summary>
        /// Turns the four saved entries into flags. For example, if StartBlock and ST are saved as
        /// on and the others are off, FilterBlock becomes StartBlock | STBlock. ListedDays is
        /// always copied from the new-stock entry, whether or not that entry is on.
        /// </summary>
        private FilterBlockMode FilterConfigToMode()
        {
            FilterBlockMode mode = new FilterBlockMode();
            var filterConfig = MainController.UserConfig.StockAFilterBlockConfig;
            var startBlock = filterConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals(StartBlockIsFiltered));
            var sciBlock = filterConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals(ScienceAndTechnologyBlockIsFiltered));
            var stBlock = filterConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals(STBlockIsFiltered));
            var newBlock = filterConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals(NewBlockIsFiltered));
            if (startBlock.State)
            {
                mode.FilterBlock |= FilterBlockEnum.StartBlock;
            }
            if (sciBlock.State)
            {
                mode.FilterBlock |= FilterBlockEnum.ScieceAndTechnologyBlock;
            }
            if (stBlock.State)
            {
                mode.FilterBlock |= FilterBlockEnum.STBlock;
            }
            if (newBlock.State)
            {
                mode.FilterBlock |= FilterBlockEnum.NewBlock;
            }
            mode.ListedDays = newBlock.Days;

            return mode;
        }

        /// <summary>
        /// With isFilter false, resets the grid to no exclusions. With true, maps three flags to
        /// excluded block ids and handles the NewBlock flag by fetching codes instead. For example,
        /// ScieceAndTechnologyBlock | NewBlock with ListedDays 30 gives RequestExcludeBlockIds =
        /// STAR and excludes the codes that GetNewStocks returns for 30.
        /// </summary>
        private async System.Threading.Tasks.Task SetFilterCondition(bool isFilter)
        {
            if (isFilter)
            {
                // Both block and code exclusion are enabled whenever filtering is on, even if no
                // flag is set.
                ChineseSecurityGridViewModel.RequestExcludeOption = ExcludeOption.Block | ExcludeOption.Codes;
                ExcludeBlockIds excludeBlockIds = ExcludeBlockIds.None;
                if (FilterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.StartBlock))
                {
                    excludeBlockIds |= ExcludeBlockIds.StartBlockIsFiltered;
                }
                if (FilterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.ScieceAndTechnologyBlock))
                {
                    excludeBlockIds |= ExcludeBlockIds.STAR;
                }
                if (FilterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.STBlock))
                {
                    excludeBlockIds |= ExcludeBlockIds.ST;
                }
                ChineseSecurityGridViewModel.RequestExcludeBlockIds = excludeBlockIds;
                if (FilterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.NewBlock))
                {
                    // Awaits the new-stock list for ListedDays; an exception here leaves the
                    // exclusion option and block ids already set on the grid but the codes from
                    // the previous call.
                    var excludeCodes = await Singleton<WenCaiHttpQuery>.GetInstance().GetNewStocks(FilterBlockMode.ListedDays);
                    ChineseSecurityGridViewModel.RequestExcludeCodes = excludeCodes.Select(item => item.Code.ToString()).ToList();
                }
                else
                {
                    // Null means no code exclusion when the NewBlock flag is off.
                    ChineseSecurityGridViewModel.RequestExcludeCodes = null;
                }
            }
            else
            {
                ChineseSecurityGridViewModel.RequestExcludeOption = ExcludeOption.Unknown;
                ChineseSecurityGridViewModel.RequestExcludeBlockIds = ExcludeBlockIds.None;
                ChineseSecurityGridViewModel.RequestExcludeCodes = null;
            }
        }
    }
}
