/*
 * Drives the Shanghai/Shenzhen A-share list page. It turns the user's filter choices (which boards
 * to exclude, and whether to exclude recent listings) into exclusion parameters on the shared
 * security grid view model. Selecting a block applies the filter only for the sh_sz_a block and
 * clears it for every other block. Changing the filter applies it, reloads the grid and writes the
 * choices back to the user config. FilterConfigToMode reads those saved choices back into a
 * FilterBlockMode.
 */
using DrabeTia.Glue;
using DrabeTia.Util.Inherit;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using DrabeTia.Page.Controller;
using DrabeTia.Util;
using DrabeTia.Widgets;
using ReactiveUI;
using System.Reactive;
using DataField = DrabeTia.Glue.DataField;

namespace DrabeTia.Page.ViewModels
{
    public class AllAStockPageViewModel : ViewModelBase
    {
        /// <summary>
        /// These four identities are how the entries of StockAFilterBlockConfig.FilterBlockStates
        /// are looked up. Each must exist there, because the matched entry is dereferenced without
        /// a null check.
        /// </summary>
        private const string StartBlockIsFiltered = "StartBlockIsFiltered";
        private const string ScienceAndTechnologyBlockIsFiltered = "ScienceAndTechnologyBlockIsFiltered";
        private const string STBlockIsFiltered = "STBlockIsFiltered";
        private const string NewBlockIsFiltered = "NewBlockIsFiltered";

        public PrivotecObservableCollection<BlockTagModel> MainList { get; set; } = new()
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

        private FilterBlockMode _filterBlockMode;
        public FilterBlockMode FilterBlockMode
        {
            get { return _filterBlockMode; }
            set { this.RaiseAndSetIfChanged(ref _filterBlockMode, value); }
        }

        /// <summary>
        /// True only while the selected block is sh_sz_a. For every other block the filter box is
        /// hidden.
        /// </summary>
        private bool _filterBoxIsVisible;
        public bool FilterBoxIsVisible
        {
            get { return _filterBoxIsVisible; }
            set { this.RaiseAndSetIfChanged(ref _filterBoxIsVisible, value); }
        }

        public SecurityGridViewModel ChineseSecurityGridViewModel { get; private set; }

        public ReactiveCommand<Block, Unit> BlockChangedCommand { get; private set; }

        public ReactiveCommand<FilterBlockMode, Unit> FilterBlockChangedCommand { get; private set; }

        private Action<Block> _setBlockNotify;
        public Action<Block> SetBlockNotify
        {
            get { return _setBlockNotify; }
            set { this.RaiseAndSetIfChanged(ref _setBlockNotify, value); }
        }

        /// <summary>
        /// 板块选择通知
        /// </summary>
        /// <param name="block"></param>
        public void SelectedThridBlock(Block block)
        {
            // The notification is raised before the block is handled, so listeners see the new
            // block even if applying the filter later fails.
            SetBlockNotify?.Invoke(block);
            BlockChangedHandle(block);
        }

        /// <summary>
        /// async void, so the try/catch is the only place its failures surface; they are logged as
        /// warnings. A null block does nothing.
        /// </summary>
        public async void BlockChangedHandle(Block block)
        {
            try
            {
                if (block != null)
                {
                    if (block.Equals(Blocks.sh_sz_a))
                    {
                        FilterBoxIsVisible = true;
                        // Applies the current FilterBlockMode, which therefore must be non-null
                        // whenever sh_sz_a is selected.
                        await SetFilterCondition(true);
                    }
                    else
                    {
                        FilterBoxIsVisible = false;
                        // Any block other than sh_sz_a clears all three exclusion fields, so
                        // A-share filters never leak into other lists.
                        await SetFilterCondition(false);
                    }
                    // The block is assigned last, so the exclusion fields are already set for it.
                    ChineseSecurityGridViewModel.RequestBlock = block;
                }
            }
            catch (Exception ex)
            {
                Logger.Warning(ex.Message + ex.StackTrace, true);
            }
        }

        /// <summary>
        /// 处理过滤条件选择之后会出发的事件
        /// </summary>
        /// <param name="data"></param>
        public async void FilterBlockChangedHandle(FilterBlockMode data)
        {
            try
            {
                // A null mode is ignored, leaving both the filter and the saved config unchanged.
                if (data != null)
                {
                    FilterBlockMode = data;
                    // Exclusions are rebuilt before the grid is asked for data. The request is
                    // made with filtering on whichever block is current.
                    await SetFilterCondition(true);
                    await ChineseSecurityGridViewModel.RequestSecurityData(null, true);
                    //保存配置项
                    FilterBlockConfig filterBlockConfig = MainController.UserConfig.StockAFilterBlockConfig;
                    // The config is written only after the data request succeeds. An exception in
                    // either step skips the save and is only logged.
                    var startBlockConfig = filterBlockConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals(StartBlockIsFiltered));
                    var scienceAndTechnologyBlockConfig = filterBlockConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals(ScienceAndTechnologyBlockIsFiltered));
                    var stBlockConfig = filterBlockConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals(STBlockIsFiltered));
                    var newBlockConfig = filterBlockConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals(NewBlockIsFiltered));

                    // Each saved state mirrors one flag. For example, a FilterBlock of
                    // StartBlockIsFiltered|STBlockIsFiltered saves true for the start and ST
                    // entries and false for the other two.
                    startBlockConfig.State = FilterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.StartBlockIsFiltered);
                    scienceAndTechnologyBlockConfig.State = FilterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.ScienceAndTechnologyBlockIsFiltered);
                    stBlockConfig.State = FilterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.STBlockIsFiltered);
                    newBlockConfig.State = FilterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.NewBlockIsFiltered);
                    // ListedDays is saved even when the new-listing flag is off, so the day count
                    // survives switching that filter off and on.
                    newBlockConfig.Days = FilterBlockMode.ListedDays;
                }
            }
            catch (Exception ex)
            {
                Logger.Warning(ex.Message + ex.StackTrace, true);
            }
        }

        #region 初始化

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

        public AllAStockPageViewModel()
        {
            BlockChangedCommand = ReactiveCommand.Create<Privotec.Core.Block>(BlockChangedHandle);
            FilterBlockChangedCommand = ReactiveCommand.Create<FilterBlockMode>(FilterBlockChangedHandle);

            FilterBlockMode = FilterConfigToMode();
            ChineseSecurityGridViewModel = new SecurityGridViewModel();
            InitChineseSecurityGridViewModel();
        }


        /// <summary>
        /// 初始化沪深A股
        /// </summary>
        /// <returns></returns>
        private async Task InitChineseSecurityGridViewModel()
        {
            // The grid starts with no exclusions and on the sh_sz_bj block, not sh_sz_a, so the
            // filter is not active at first.
            await SetFilterCondition(false);
            ChineseSecurityGridViewModel.InitData(_displayQuoteFieldsForSHSZ, Blocks.sh_sz_bj, QuoteFields.rise_percentage);
        }
        #endregion

        /// <summary>
        /// 解析过滤条件
        /// </summary>
        private FilterBlockMode FilterConfigToMode()
        {
            // Inverse of the save in FilterBlockChangedHandle. For example, saved states
            // start=true, ST=true, new=false with Days=30 give FilterBlock =
            // StartBlockIsFiltered|STBlockIsFiltered and ListedDays = 30.
            FilterBlockMode result = new FilterBlockMode();
            FilterBlockConfig filterBlockConfig = MainController.UserConfig.StockAFilterBlockConfig;
            var startBlockConfig = filterBlockConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals(StartBlockIsFiltered));
            var scienceAndTechnologyBlockConfig = filterBlockConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals(ScienceAndTechnologyBlockIsFiltered));
            var stBlockConfig = filterBlockConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals(STBlockIsFiltered));
            var newBlockConfig = filterBlockConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals(NewBlockIsFiltered));

            if (startBlockConfig.State)
            {
                result.FilterBlock |= FilterBlockEnum.StartBlockIsFiltered;
            }
            if (scienceAndTechnologyBlockConfig.State)
            {
                result.FilterBlock |= FilterBlockEnum.ScienceAndTechnologyBlockIsFiltered;
            }
            if (stBlockConfig.State)
            {
                result.FilterBlock |= FilterBlockEnum.STBlockIsFiltered;
            }
            if (newBlockConfig.State)
            {
                result.FilterBlock |= FilterBlockEnum.NewBlockIsFiltered;
            }
            result.ListedDays = newBlockConfig.Days;

            return result;
        }

        /// <summary>
        /// 设定A股数据筛选条件
        /// </summary>
        /// <param name="isFilter"></param>
        /// <returns></returns>
        private async Task SetFilterCondition(bool isFilter)
        {
            // With filtering on, both exclusion kinds are always switched on. If no flag is set,
            // the block ids are None and the code list is null.
            if (isFilter)
            {
                //请求参数
                ChineseSecurityGridViewModel.RequestExcludeOption = ExcludeOption.ExcludeCodes | ExcludeOption.ExcludeBlockIds;
                //筛选板块
                ExcludeBlockIds excludeBlockIds = ExcludeBlockIds.None;
                // Only the three board flags map to ExcludeBlockIds. The new-listing flag has no
                // block id and is handled through a code list below.
                if (FilterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.StartBlockIsFiltered))
                {
                    excludeBlockIds |= ExcludeBlockIds.StartBlockIsFiltered;
                }
                if (FilterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.ScienceAndTechnologyBlockIsFiltered))
                {
                    excludeBlockIds |= ExcludeBlockIds.ScienceAndTechnologyBlockIsFiltered;
                }
                if (FilterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.STBlockIsFiltered))
                {
                    excludeBlockIds |= ExcludeBlockIds.STBlockIsFiltered;
                }
                ChineseSecurityGridViewModel.RequestExcludeBlockIds = excludeBlockIds;
                //新股
                if (FilterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.NewBlockIsFiltered))
                {
                    // New listings are excluded by code: stocks listed within ListedDays are
                    // fetched and their codes sent as RequestExcludeCodes. This lookup runs on
                    // every call with the flag set.
                    var newStockSecurityes = await Singleton<WenCaiHttpQuery>.GetInstance().GetNewStocks(FilterBlockMode.ListedDays);
                    ChineseSecurityGridViewModel.RequestExcludeCodes = newStockSecurityes.Select(item => item.Code.ToString()).ToList();
                }
                else
                {
                    // With the new-listing flag off, the code list is cleared so an earlier list
                    // of new stocks is not kept.
                    ChineseSecurityGridViewModel.RequestExcludeCodes = null;
                }
            }
            else
            {
                // Resets every exclusion field together, so no partial filter from the last
                // A-share selection remains.
                ChineseSecurityGridViewModel.RequestExcludeOption = ExcludeOption.None;
                ChineseSecurityGridViewModel.RequestExcludeBlockIds = ExcludeBlockIds.None;
                ChineseSecurityGridViewModel.RequestExcludeCodes = null;
            }
        }
    }
}
