/*
 * Drives a stock-sector page with two quote grids: BlockViewModel lists sector indices, and
 * DetailedViewModel lists the stocks of the selected sector, minus whatever the user's filter
 * settings exclude. When a sector row is selected, the flow depends on IsIndustryIndex. If it is
 * false, the stock grid is linked to that sector and its name is fetched. If it is true, the
 * sector's detailed industries are loaded in the background and drawn as tags through view
 * callbacks, each with a stock count and a live change percentage. Filter flags are read from the
 * saved user config at construction and written back whenever they change. Tag push subscriptions
 * are collected in one bag, which is cleared before every reload.
 */
using Avalonia;
using DynamicData;
using DynamicData.Binding;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using DrabeTia.Page.BlocksFetchSecurityList;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Helpers;
using DrabeTia.Page.Interfaces;
using DrabeTia.Page.Pages.SecondLevelPages;
using DrabeTia.UI.Avalonia.PrivotecConvers;
using DrabeTia.Util;
using DrabeTia.Util.Extensions;
using DrabeTia.Util.Inherit;
using ReactiveUI;
using System.Collections;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reactive;
using System.Security;

namespace DrabeTia.Page.ViewModels
{
    /// <summary>
    /// Holds the selected sector (CurrentSecurity) and the selected tag (DetailedSecurity). Both
    /// start as Security.BadSecurity. The view drives the class through its commands and supplies
    /// the Action properties that this class calls back to clear, create and lay out tag controls.
    /// </summary>
    public class ShszPlatePageViewModel : ViewModelBase
    {
        /// <summary>
        /// Identity keys of the entries in the user's HsBlockFilterBlockConfig.FilterBlockStates.
        /// FilterConfigToMode reads the entry found by each key, and FilterBlockChangedHandle
        /// writes its State back.
        /// </summary>
        private const string StartBlockIsFiltered = "StartBlockIsFiltered";
        private const string ScienceAndTechnologyBlockIsFiltered = "ScienceAndTechnologyBlockIsFiltered";
        private const string STBlockIsFiltered = "STBlockIsFiltered";
        private const string NewBlockIsFiltered = "NewBlockIsFiltered";

        private Security _currentSecurity = Security.BadSecurity;
        private Security _detailedSecurity = Security.BadSecurity;
        /// <summary>
        /// Index of the first tag to show. It is handed to the view together with the panel bounds,
        /// and it resets to 0 when another sector is chosen in industry-index mode.
        /// </summary>
        private int _teriaryIndustryTagStart = 0;
        /// <summary>
        /// Tag entries are updated in place. A realtime reply finds them by Security, and a push
        /// finds them by full code.
        /// </summary>
        private PrivotecObservableCollection<TeriaryIndustryTagData> _teriaryIndustryTagDatas = new PrivotecObservableCollection<TeriaryIndustryTagData>();

        /// <summary>
        /// Set to true once tag quotes have been filled in, and back to false when
        /// RequestSelectedBlockName stores a sector name.
        /// </summary>
        private bool _isIndustryDataReply = false;

        private FilterBlockMode _filterBlockMode = null;

        /// <summary>
        /// Used only by CreateTeriaryIndustryTags to read how many stocks each tag holds.
        /// </summary>
        private IFetchSecurityList _fetchSecurityList;

        private readonly FieldValueTextConver textConvert = new FieldValueTextConver();
        private readonly FieldValueColorConver colorConvert = new FieldValueColorConver();
        /// <summary>
        /// Filled by a background task and emptied by ClearPushJob, so a thread-safe bag holds the
        /// live subscriptions.
        /// </summary>
        private readonly ConcurrentBag<DataPushJob> pushJobs = new ConcurrentBag<DataPushJob>();
        /// <summary>
        /// The first entry is the block the sector grid opens with; BlockRequestBlockChanged can
        /// switch the grid to another block later.
        /// </summary>
        public List<Block> ShszPlateBlocks { get; set; } = new List<Block>() { Blocks.jalsavan_hszs_bk, Blocks.hy_index_bk, Blocks.gn_index_bk, Blocks.dp_fx_bk, Blocks.dy_index_bk };
        /// <summary>
        /// Column layout of the sector grid, shown in list order with the given widths and
        /// alignment. The grid starts sorted by rise_percentage, descending.
        /// </summary>
        private readonly List<DataField> _displayQuoteFieldsForBlock = new List<DataField>()
        {
            #region Block
            new DataField() { Field = QuoteFields.zero, TextAlignment = "Left", Width = 60 },
            new DataField() { Field = QuoteFields.security_name, TextAlignment = "Left", Width = 150 },
            new DataField() { Field = QuoteFields.rise_percentage, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.rise_per_five_minutes, TextAlignment = "Right", Width = 100, DisplayName = "涨速%" },
            new DataField() { Field = QuoteFields.rise_limit_count, TextAlignment = "Right", DisplayName = "涨停数", Width = 100 },
            new DataField() { Field = QuoteFields.BLOCK_DDE, TextAlignment = "Right", DisplayName = "主力净量", Width = 100 },
            new DataField() { Field = QuoteFields.DDE_MONEY, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.volume_ratio, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.NCZJ, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.rise_count, TextAlignment = "Right", DisplayName = "涨家数", Width = 100 },
            new DataField() { Field = QuoteFields.fall_count, TextAlignment = "Right", DisplayName = "跌家数", Width = 100 },
            new DataField() { Field = QuoteFields.ZHANGDIFU_5D, TextAlignment = "Right", DisplayName = "5日涨幅%", Width = 100 },
            new DataField() { Field = QuoteFields.ZHANGDIFU_10D, TextAlignment = "Right", DisplayName = "10日涨幅%", Width = 100 },
            new DataField() { Field = QuoteFields.ZHANGDIFU_20D, TextAlignment = "Right", DisplayName = "20日涨幅%", Width = 100 },
            new DataField() { Field = QuoteFields.transaction_volume_shou, TextAlignment = "Right", DisplayName = "总手", Width = 100 },

            new DataField() { Field = QuoteFields.transaction_amount, TextAlignment = "Right", DisplayName = "总金额", Width = 100 },
            new DataField() { Field = QuoteFields.market_capitalization, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.shared_capitalization, TextAlignment = "Right", DisplayName = "流通市值", Width = 100 }
        #endregion
    };

        /// <summary>
        /// Column layout of the stock grid. Like the sector grid, it starts sorted by
        /// rise_percentage, descending.
        /// </summary>
        private readonly List<DataField> _displayQuoteFieldsForDetailed = new List<DataField>()
        {
            #region 三级行业
            new DataField() { Field = QuoteFields.zero, TextAlignment = "Left", Width = 60 },
            new DataField() { Field = QuoteFields.full_code, TextAlignment = "Left", Width = 100 },
            new DataField() { Field = QuoteFields.security_name, TextAlignment = "Left", Width = 150 },
            new DataField() { Field = QuoteFields.rise_percentage, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.latest, TextAlignment = "Right", DisplayName = "现价", Width = 100 },
            new DataField() { Field = QuoteFields.RiseLimitState, TextAlignment = "Left", Width = 110 },
            new DataField() { Field = QuoteFields.RiseLimitType, TextAlignment = "Left", Width = 110, DisplayName = "涨停类型" },
            new DataField() { Field = QuoteFields.DDE, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.DDE_MONEY, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.rise_amount, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.rise_per_five_minutes, TextAlignment = "Right", Width = 100, DisplayName = "涨速%" },
            new DataField() { Field = QuoteFields.transaction_volume_shou, TextAlignment = "Right", DisplayName = "总手", Width = 100 },
            new DataField() { Field = QuoteFields.turnover_rate, TextAlignment = "Right", Width = 100, DisplayName = "换手%" },
            new DataField() { Field = QuoteFields.market_capitalization, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.LTSZ, TextAlignment = "Right", DisplayName = "流通市值", Width = 100 },
            new DataField() { Field = QuoteFields.industry, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.volume_ratio, TextAlignment = "Right", Width = 100 },

            new DataField() { Field = QuoteFields.ZHANGDIFU_5D, TextAlignment = "Right", DisplayName = "5日涨幅%", Width = 100 },
            new DataField() { Field = QuoteFields.ZHANGDIFU_10D, TextAlignment = "Right", DisplayName = "10日涨幅%", Width = 100 },
            new DataField() { Field = QuoteFields.ZHANGDIFU_20D, TextAlignment = "Right", DisplayName = "20日涨幅%", Width = 100 },
            new DataField() { Field = QuoteFields.latest_transaction_volume, TextAlignment = "Right", DisplayName = "现手", Width = 100 },
            new DataField() { Field = QuoteFields.open, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.prev_close, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.high, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.low, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.bid_price_1, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.ask_price_1, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.price_to_earning_ratio_new, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.price_to_book_ratio, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.bid_count_1, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.ask_count_1, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.commission_ratio, TextAlignment = "Right", DisplayName = "委比%", Width = 100 },
            new DataField() { Field = QuoteFields.amplitude, TextAlignment = "Right", Width = 100, DisplayName = "振幅%" },
            new DataField() { Field = QuoteFields.transaction_amount, TextAlignment = "Right", DisplayName = "总金额", Width = 100 },
            new DataField() { Field = QuoteFields.transaction_count, TextAlignment = "Right", DisplayName = "笔数", Width = 100 },
            new DataField() { Field = QuoteFields.MEIBISHOU, TextAlignment = "Right", DisplayName = "手/笔", Width = 100 },
            new DataField() { Field = QuoteFields.out_volume, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.new_in_volume, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.all_day_contribution, TextAlignment = "Right", DisplayName = "贡献度", Width = 100 },
            #endregion
        };
        public SecurityGridViewModel BlockViewModel { get; private set; }
        public SecurityGridViewModel DetailedViewModel { get; private set; }

        /// <summary>
        /// Assigned at the end of BlockDataGridSecurityChanged, so during that method it still
        /// holds the previous sector.
        /// </summary>
        public Security CurrentSecurity
        {
            get { return _currentSecurity; }
            set { this.RaiseAndSetIfChanged(ref _currentSecurity, value); }
        }

        /// <summary>
        /// The selected tag. CreateTeriaryIndustryTags keeps it if it is still in the new tag list
        /// and otherwise replaces it with the first entry.
        /// </summary>
        public Security DetailedSecurity
        {
            get { return _detailedSecurity; }
            set { this.RaiseAndSetIfChanged(ref _detailedSecurity, value); }
        }


        private int _securitiesCount;
        /// <summary>
        /// Only the stock grid's after-request notification writes this, and only outside
        /// industry-index mode.
        /// </summary>
        public int SecuritiesCount
        {
            get { return _securitiesCount; }
            set
            {
                this.RaiseAndSetIfChanged(ref _securitiesCount, value);
            }
        }


        private string _blockName;
        public string BlockName
        {
            get { return _blockName; }
            set
            {
                // A null or empty name is shown as "--".
                if (string.IsNullOrEmpty(value))
                    value = "--";
                this.RaiseAndSetIfChanged(ref _blockName, value);
            }
        }


        private Rect _teriaryIndustryTagPanelBounds;
        public Rect TeriaryIndustryTagPanelBounds
        {
            get { return _teriaryIndustryTagPanelBounds; }
            set
            {
                // The extra equality check makes the view callback fire only on a real change; it
                // receives the new bounds and the current tag start index.
                if (value != _teriaryIndustryTagPanelBounds)
                {
                    this.RaiseAndSetIfChanged(ref _teriaryIndustryTagPanelBounds, value);
                    TeriaryIndustryTagPanelBoundChangedHandle?.Invoke(value, TeriaryIndustryTagStart);
                }
            }
        }

        public int TeriaryIndustryTagStart
        {
            get { return _teriaryIndustryTagStart; }
            set { this.RaiseAndSetIfChanged(ref _teriaryIndustryTagStart, value); }
        }

        /// <summary>
        /// The collection instance is never replaced, so the view can bind to it once.
        /// </summary>
        public PrivotecObservableCollection<TeriaryIndustryTagData> TeriaryIndustryTagDatas
        {
            get { return _teriaryIndustryTagDatas; }
        }

        private bool _isIndustryIndex;
        /// <summary>
        /// Chooses how a sector selection is handled, and whether a filter change reloads the tags.
        /// </summary>
        public bool IsIndustryIndex
        {
            get { return _isIndustryIndex; }
            set { this.RaiseAndSetIfChanged(ref _isIndustryIndex, value); }
        }

        public bool IsIndustryDataReply
        {
            get { return _isIndustryDataReply; }
            set { this.RaiseAndSetIfChanged(ref _isIndustryDataReply, value); }
        }


        public FilterBlockMode FilterBlockMode
        {
            get { return _filterBlockMode; }
            set { this.RaiseAndSetIfChanged(ref _filterBlockMode, value); }
        }

        private Action<Rect, int>? _teriaryIndustryTagPanelBoundChangedHandle;
        /// <summary>
        /// Set by the view and used to lay out tags inside the given bounds, starting from the
        /// given index. It is invoked null-conditionally, so nothing happens while the view has not
        /// set it.
        /// </summary>
        public Action<Rect, int>? TeriaryIndustryTagPanelBoundChangedHandle
        {
            get { return _teriaryIndustryTagPanelBoundChangedHandle; }
            set { this.RaiseAndSetIfChanged(ref _teriaryIndustryTagPanelBoundChangedHandle, value); }
        }

        private Action? _teriaryIndustryTagPanelChildrenClearHandle;
        /// <summary>
        /// Invoked when a sector is chosen outside industry-index mode, so the tags of the previous
        /// sector disappear.
        /// </summary>
        public Action? TeriaryIndustryTagPanelChildrenClearHandle
        {
            get { return _teriaryIndustryTagPanelChildrenClearHandle; }
            set { this.RaiseAndSetIfChanged(ref _teriaryIndustryTagPanelChildrenClearHandle, value); }
        }

        private Action<IEnumerable<Security>, IEnumerable<int>>? _createTeriaryIndustryTagsHandle;
        /// <summary>
        /// Receives the tag securities and their stock counts as two sequences of equal length; the
        /// count at position i belongs to the security at position i.
        /// </summary>
        public Action<IEnumerable<Security>, IEnumerable<int>>? CreateTeriaryIndustryTagsHandle
        {
            get { return _createTeriaryIndustryTagsHandle; }
            set { this.RaiseAndSetIfChanged(ref _createTeriaryIndustryTagsHandle, value); }
        }
        public ReactiveCommand<Unit, Unit> BlockDataGridSecurityChangedCommand
        {
            get;
            private set;
        }
        public ReactiveCommand<string, Unit> MarketChangedCommand
        {
            get;
            private set;

        }

        public ReactiveCommand<Unit, Unit> ClearPushJobCommand
        {
            get;
            private set;
        }


        public ReactiveCommand<Block, Unit> BlockRequestBlockChangedCommand
        {
            get;
            private set;
        }
        public ReactiveCommand<Security, Unit> DetailedRequestLinkSecurityChangedCommand
        {
            get;
            private set;
        }

        public ReactiveCommand<FilterBlockMode, Unit> FilterBlockChangedCommand
        {
            get;
            private set;
        }



        public ShszPlatePageViewModel()
        {
            // This must run before InitDetaildViewModel, because SetFilterCondition reads
            // FilterBlockMode.FilterBlock to build the grid exclusions.
            FilterBlockMode = FilterConfigToMode();
            BlockDataGridSecurityChangedCommand = ReactiveCommand.Create(BlockDataGridSecurityChanged);
            MarketChangedCommand = ReactiveCommand.Create<string>(MarketChanged);
            ClearPushJobCommand = ReactiveCommand.Create(ClearPushJob);
            BlockRequestBlockChangedCommand = ReactiveCommand.Create<Block>(BlockRequestBlockChanged);
            DetailedRequestLinkSecurityChangedCommand = ReactiveCommand.Create<Security>(DetailedRequestLinkSecurityChanged);
            FilterBlockChangedCommand = ReactiveCommand.Create<FilterBlockMode>(FilterBlockChangedHandle);


            BlockViewModel = new SecurityGridViewModel();
            // The sector grid opens on ShszPlateBlocks[0]. Selection changes in that grid are
            // routed into BlockDataGridSecurityChanged.
            BlockViewModel.InitData(_displayQuoteFieldsForBlock, ShszPlateBlocks[0], QuoteFields.rise_percentage, Privotec.Sdk.GRID_TYPE.SHSZ_BLOCK, SortOrder.Descending);
            BlockViewModel.SelectionSecurityChangedNotify += BlockDataGridSecurityChanged;
            // This call is not awaited. DetailedViewModel is assigned before the first await, so
            // it is never null once the constructor returns. InitData and the handler
            // subscription, however, wait for SetFilterCondition, and that can finish after the
            // constructor returns when the new-stock lookup has to be awaited. IsIndustryIndex is
            // still false at this point, so no tag request starts here.
            InitDetaildViewModel();
            // Created last; the only shown use is CreateTeriaryIndustryTags, which can only run
            // after construction.
            _fetchSecurityList = FetchSecurityListFactory.Instance.GetIFetchSecurityList(Blocks.industry_type);
        }
        /// <summary>
        /// Reloads the current sector when its market name contains the given market text. An
        /// empty or null market, or no match, is ignored.
        /// </summary>
        public void MarketChanged(string market)
        {
            if (string.IsNullOrEmpty(market)) return;
            if (CurrentSecurity.Market.ToString().IndexOf(market) >= 0)
            {
                BlockDataGridSecurityChanged(CurrentSecurity);
            }
        }
        public void BlockRequestBlockChanged(Block block)
        {
            BlockViewModel.RequestBlock = block;
        }
        public void DetailedRequestLinkSecurityChanged(Security security)
        {
            DetailedViewModel.RequestLinkSecurity = security;
        }
        /// <summary>
        /// Declared async void, so callers cannot await it; every exception, including a missing
        /// config entry, is only logged as a warning, and the remaining steps are skipped.
        /// </summary>
        public async void FilterBlockChangedHandle(FilterBlockMode data)
        {
            try
            {
                if (data == null) return;
                FilterBlockMode = data;
                // Rebuilds the stock-grid exclusions first, which also reloads the tags in
                // industry-index mode, and then asks the stock grid to fetch again under the new
                // exclusions.
                await SetFilterCondition(true);
                await DetailedViewModel.RequestSecurityData(null, true);
                // The new flags are written back to the saved config only after both requests
                // succeed. ListedDays is copied even when the NewBlock flag is off.
                var filterBlockConfig = MainController.UserConfig.HsBlockFilterBlockConfig;
                var startBlockConfig = filterBlockConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals(StartBlockIsFiltered));
                var scienceAndTechnologyBlockConfig = filterBlockConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals(ScienceAndTechnologyBlockIsFiltered));
                var stBlockConfig = filterBlockConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals(STBlockIsFiltered));
                var newBlockConfig = filterBlockConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals(NewBlockIsFiltered));
                startBlockConfig.State = FilterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.StartBlock);
                scienceAndTechnologyBlockConfig.State = FilterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.ScienceAndTechnologyBlock);
                stBlockConfig.State = FilterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.STBlock);
                newBlockConfig.State = FilterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.NewBlock);
                newBlockConfig.Days = FilterBlockMode.ListedDays;
            }
            catch (Exception e)
            {
                Logger.Warning(e.Message + e.StackTrace);
            }

        }
        /// <summary>
        /// Creates the stock grid, applies the saved exclusions, and only then initialises it on
        /// Blocks.industry_type, so its first request already carries the filter.
        /// </summary>
        private async Task InitDetaildViewModel()
        {
            DetailedViewModel = new SecurityGridViewModel();
            try
            {
                await SetFilterCondition(true);
            }
            catch (Exception e)
            {
                Logger.Warning(e.Message + e.StackTrace);
            }
            DetailedViewModel.InitData(_displayQuoteFieldsForDetailed, Blocks.industry_type, QuoteFields.rise_percentage, Privotec.Sdk.GRID_TYPE.SHSZ_DETAILED_BLOCK, SortOrder.Descending);
            DetailedViewModel.AfterRequestSecurityNotify += DetailedSecurityDataGridAfterRequestSecurityListEveHandle;
        }
        /// <summary>
        /// Turns the filter flags into exclusions on the stock grid. Every call in this class
        /// passes true. For example, StartBlock together with STBlock yields StartBlockIsFiltered | ST as
        /// ExcludeBlockIds; Index and ETF are always excluded while filtering.
        /// </summary>
        private async Task SetFilterCondition(bool isFilter)
        {
            if (isFilter)
            {
                DetailedViewModel.RequestExcludeOption = ExcludeOption.Index | ExcludeOption.ETF;
                ExcludeBlockIds excludeBlockIds = ExcludeBlockIds.None;
                if (FilterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.StartBlock))
                {
                    excludeBlockIds |= ExcludeBlockIds.StartBlockIsFiltered;
                }

                if (FilterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.ScienceAndTechnologyBlock))
                {
                    excludeBlockIds |= ExcludeBlockIds.STAR;
                }
                if (FilterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.STBlock))
                {
                    excludeBlockIds |= ExcludeBlockIds.ST;
                }
                DetailedViewModel.RequestExcludeBlockIds = excludeBlockIds;
                // With NewBlock set, the codes returned by GetNewStocks for ListedDays become
                // RequestExcludeCodes; without it the code list is set to null.
                if (FilterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.NewBlock))
                {
                    var newStockSecurityes = await Singleton<Privotec.Sdk.WenCaiHttpQuery>.GetInstance().GetNewStocks(FilterBlockMode.ListedDays);
                    DetailedViewModel.RequestExcludeCodes = newStockSecurityes.Select(item => item.Code.ToString()).ToList();
                }
                else
                {
                    DetailedViewModel.RequestExcludeCodes = null;
                }
            }
            else
            {
                DetailedViewModel.RequestExcludeOption = ExcludeOption.None;
                DetailedViewModel.RequestExcludeBlockIds = ExcludeBlockIds.None;
                DetailedViewModel.RequestExcludeCodes = null;
            }
            // The tag counts depend on these exclusions, so in industry-index mode the tags of the
            // current sector are rebuilt.
            if (IsIndustryIndex)
            {
                RequestSecurities(CurrentSecurity);
            }
        }
        /// <summary>
        /// The reverse of the write-back in FilterBlockChangedHandle: each saved State set to true
        /// adds its flag. If any of the four keys has no entry, FirstOrDefault returns null and
        /// reading State throws.
        /// </summary>
        private FilterBlockMode FilterConfigToMode()
        {
            var filterBlockMode = new FilterBlockMode();
            var filterBlockConfig = MainController.UserConfig.HsBlockFilterBlockConfig;
            var startBlockConfig = filterBlockConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals(StartBlockIsFiltered));
            var scienceAndTechnologyBlockConfig = filterBlockConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals(ScienceAndTechnologyBlockIsFiltered));
            var stBlockConfig = filterBlockConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals(STBlockIsFiltered));
            var newBlockConfig = filterBlockConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals(NewBlockIsFiltered));
            if (startBlockConfig.State)
            {
                filterBlockMode.FilterBlock |= FilterBlockEnum.StartBlock;
            }
            if (scienceAndTechnologyBlockConfig.State)
            {
                filterBlockMode.FilterBlock |= FilterBlockEnum.ScienceAndTechnologyBlock;
            }
            if (stBlockConfig.State)
            {
                filterBlockMode.FilterBlock |= FilterBlockEnum.STBlock;
            }
            if (newBlockConfig.State)
            {
                filterBlockMode.FilterBlock |= FilterBlockEnum.NewBlock;
            }
            filterBlockMode.ListedDays = newBlockConfig.Days;
            return filterBlockMode;
        }
        private void DetailedSecurityDataGridAfterRequestSecurityListEveHandle(int value)
        {
            // In industry-index mode the count shown is not taken from the stock grid.
            if (!IsIndustryIndex)
            {
                SecuritiesCount = value;
            }
        }
        /// <summary>
        /// The parameterless overload backs the command and replays the stored CurrentSecurity.
        /// </summary>
        private void BlockDataGridSecurityChanged()
        {
            BlockDataGridSecurityChanged(CurrentSecurity);
        }
        private void BlockDataGridSecurityChanged(Security security)
        {
            // A bad security is ignored and leaves CurrentSecurity unchanged.
            if (security.IsBadSecurity()) return;
            if (IsIndustryIndex)
            {
                // This runs before CurrentSecurity is assigned, so it compares the new sector with
                // the previous one; re-selecting the same sector keeps the tag scroll position.
                if (CurrentSecurity != security)
                {
                    TeriaryIndustryTagStart = 0;
                }
                RequestSecurities(security);
            }
            else
            {
                // Outside industry-index mode the stock grid follows the sector directly. Old tag
                // subscriptions and tag controls are dropped, and the sector name is fetched
                // without being awaited.
                DetailedViewModel.RequestLinkSecurity = security;
                ClearPushJob();
                TeriaryIndustryTagPanelChildrenClearHandle?.Invoke();
                RequestSelectedBlockName(security);
            }
            CurrentSecurity = security;
        }

        #region 三级行业请求
        /// <summary>
        /// Replaced on every RequestSecurities call after the previous source is cancelled.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Token of the tag load running in the current async flow.
        /// </summary>
        private readonly AsyncLocal<CancellationToken> requestToken = new AsyncLocal<CancellationToken>();
        /// <summary>
        /// Starts a background load of the tags for one sector, cancelling the source of the
        /// previous load first.
        /// </summary>
        private void RequestSecurities(Security security)
        {
            cancellationTokenSource?.Cancel();
            cancellationTokenSource = new CancellationTokenSource();
            // Because the Task wraps an async lambda, it counts as finished at the lambda's first
            // await; nothing here waits for the tag load to complete.
            CancellationToken token = cancellationTokenSource.Token;
            Task task = new Task(async () =>
            {
                try
                {
                    requestToken.Value = token;
                    List<Security> securities = null;
                    securities = await GetDetailSecurityList(security);
                    token.ThrowIfCancellationRequested();
                    // The sector itself is placed first. For a sector S with detailed industries A, B
                    // and C, the list becomes [S, A, B, C]: S gets a tag and a quote, and it becomes
                    // the default DetailedSecurity.
                    securities.Insert(0, security);
                    await RefreshDetailsIndustryData(securities, new List<QuoteField>() { QuoteFields.security_name, QuoteFields.rise_percentage });
                    // Cancellation of this load is checked between its steps; the resulting
                    // exception is logged.
                    token.ThrowIfCancellationRequested();
                }
                catch (Exception e)
                {
                    Logger.Error(e.Message);
                }

            }, cancellationTokenSource.Token);
            task.Start();
        }
        /// <summary>
        /// Fills the tags for one sector. It drops old subscriptions, requests name and change for
        /// the valid securities, asks the view to create tags, copies the values into the tag
        /// entries, asks for a layout, and finally subscribes to pushes for the same fields.
        /// </summary>
        private async Task RefreshDetailsIndustryData(List<Security> securityList, ICollection<QuoteField> fields)
        {
            // An empty or null security list, or an empty field list, leaves everything untouched,
            // including the existing subscriptions.
            if (securityList == null || securityList.Count == 0 || fields == null || fields.Any() != true)
            {
                return;
            }
            // Previous subscriptions are stopped before new ones are added, so pushes from the
            // last sector do not keep updating tags.
            CancellationToken token = requestToken.Value;
            ClearPushJob();
            IEnumerable<Security> filterSecurities = securityList.Where(it => !it.IsBadSecurity());
            IEnumerable<DataResponseV2> rspV2 = await DataCenter.Current.RequestRealtimeV2(filterSecurities, fields, "", null, "");
            // On a bad reply the method returns before any tag is created; the subscriptions were
            // already cleared above.
            if (rspV2.IsBad())
            {
                Logger.Error("三级行业数据请求空包");
                return;
            }
            // Tags are created before values are copied. Securities with no entry in
            // TeriaryIndustryTagDatas are skipped in the loop below.
            if (token.IsCancellationRequested) return;
            await CreateTeriaryIndustryTags(filterSecurities);
            try
            {
                if (token.IsCancellationRequested) return;
                RealtimeReplyData reply = new RealtimeReplyData(rspV2, securityList, fields);
                foreach (KeyValuePair<Security, Dictionary<Field, object>> data in reply.data)
                {
                    Security sec = data.Key;
                    var item = TeriaryIndustryTagDatas.FirstOrDefault(it => it.Security.Equals(sec));
                    if (item == null)
                    {
                        continue;
                    }

                    if (data.Value.TryGetValue(QuoteFields.security_name, out object name))
                    {
                        // A bad name value is shown as "--".
                        if (name.IsBad())
                        {
                            item.SecurityName = "--";
                        }
                        else
                        {
                            item.SecurityName = name.ToString();
                        }
                    }
                    if (data.Value.TryGetValue(QuoteFields.rise_percentage, out object rise))
                    {
                        // The change is formatted as Percentage2 text and coloured with the
                        // RiseOrPrimary brush; pushes later use the same formatting.
                        item.RisePercentage = textConvert.Convert(rise, typeof(string), FieldValueFormat.Percentage2, null).ToString();
                        item.RisePercentageForeground = colorConvert.Convert(rise, typeof(Avalonia.Media.IBrush), FieldValueColor.RiseOrPrimary, null) as Avalonia.Media.IBrush;

                    }
                }
                IsIndustryDataReply = true;
                // Layout runs on the UI thread with the stored panel bounds and start index, after
                // the values are in place.
                await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
                {
                    TeriaryIndustryTagPanelBoundChangedHandle?.Invoke(TeriaryIndustryTagPanelBounds, TeriaryIndustryTagStart);
                });
                // Subscribes to the same fields for the valid, non-null securities. Each job goes
                // into the bag so that the next ClearPushJob reaches it.
                if (token.IsCancellationRequested) return;
                var tempPushJobs = DataCenter.Current.SubscribeRealtimeV2(securityList.Where(item => !item.IsBadSecurity() && !item.IsNull()), fields);
                lock (pushJobs)
                {
                    foreach (DataPushJob pushjob in tempPushJobs)
                    {
                        pushjob.Pushed += DetailIndustryDataPushed;
                        pushJobs.Add(pushjob);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Error("message:" + exception.Message + "\nstacktrance:" + exception.StackTrace);
                
            }

        }

        /// <summary>
        /// Reads one stock count per security, asks the view to create the tags, and fixes the
        /// selected tag. The counts use the stock grid's current exclusions, so they match the
        /// filtered stock list.
        /// </summary>
        private async Task CreateTeriaryIndustryTags(IEnumerable<Security> securities)
        {
            CancellationToken token = requestToken.Value;
            SortArgs sortArgs = new SortArgs(0, 1, SortOrder.Descending, QuoteFields.rise_percentage, DetailedViewModel.RequestExcludeOption, DetailedViewModel.RequestExcludeCodes, DetailedViewModel.RequestExcludeBlockIds);
            List<int> blockCountList = new List<int>();
            foreach (Security security in securities)
            {
                FetchSecurityListBySecurityOrBlock args = new FetchSecurityListBySecurityOrBlock(null, security, sortArgs);
                // One fetch per security, awaited in order. Only the reply's total is kept, so for
                // [S, A, B, C] the counts list holds the four totals in that order.
                SortedCollectionReplyData sortedCollectionReplyData = await _fetchSecurityList.FetchSecurityList(args);
                var blockCount = sortedCollectionReplyData.total;
                blockCountList.Add(blockCount);
            }

            await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
            {
                if (token.IsCancellationRequested) return;
                // The selected tag survives if it is still in the list; otherwise the first entry,
                // which is the sector itself, is selected.
                if ((Security.IsNullOrBad(DetailedSecurity) || !securities.Contains(DetailedSecurity)))
                {
                    DetailedSecurity = securities.FirstOrDefault();
                }
                // When the selected tag is the sector, the stock grid is linked to the whole
                // sector.
                if (CurrentSecurity.Equals(DetailedSecurity))
                {
                    DetailedViewModel.RequestLinkSecurity = CurrentSecurity;
                }
                CreateTeriaryIndustryTagsHandle?.Invoke(securities, blockCountList);
            });
        }

        /// <summary>
        /// Fetches only the sector name. The first matching entry sets BlockName and marks the tag
        /// data as not replied.
        /// </summary>
        private async Task RequestSelectedBlockName(Security security)
        {
            List<QuoteField> fields = new List<QuoteField> { QuoteFields.security_name };
            try
            {
                IEnumerable<DataResponseV2> rspV2 = await DataCenter.Current.RequestRealtimeV2(security, fields, "", null);
                RealtimeReplyData reply = new RealtimeReplyData(rspV2, fields);
                foreach (KeyValuePair<Security, Dictionary<Field, object>> data in reply.data)
                {
                    // Entries for other securities in the reply are ignored.
                    if (security != data.Key)
                    {
                        continue;
                    }
                    if (data.Value.TryGetValue(QuoteFields.security_name, out object name))
                    {
                        BlockName = name.ToString();
                        IsIndustryDataReply = false;
                        break;
                    }
                }
            }
            catch (Exception exception)
            {
                // A failed request clears the name, so the previous sector's name is not shown.
                Logger.Error("message:" + exception.Message + "\nstacktrance:" + exception.StackTrace);
                BlockName = null;
            }
        }

        /// <summary>
        /// 请求详细行业中的股票列表
        /// </summary>
        /// <param name="security">板块股票</param>
        /// <returns></returns>
        private async Task<List<Security>> GetDetailSecurityList(Security security)
        {
            // Requests the detailed industries of a sector and returns the securities parsed from
            // the reply.
            var rspSecurities = await DataCenter.Current.RequestDetailsIndustry(security, "", null);
            DetailIndustryReplyData allSecurities = new DetailIndustryReplyData(rspSecurities);
            return allSecurities.Securities;
        }
        /// <summary>
        /// 二级行业中股票推送回调
        /// </summary>
        /// <param name="pushJob"></param>
        /// <param name="response"></param>
        private void DetailIndustryDataPushed(DataPushJob pushJob, DataResponse response)
        {
            // Parses a pushed update for name and change. Only the change of the matching tag is
            // updated; the name is not.
            GenericSubscribePushData genericSubscribePushData = new GenericSubscribePushData(response as DataResponseV2, new List<QuoteField>() { QuoteFields.security_name, QuoteFields.rise_percentage });
            try
            {
                foreach (Dictionary<Field, object> securityData in genericSubscribePushData.data.Values)
                {
                    // An entry without a full code cannot be matched and is skipped. Tags are
                    // matched by comparing Security.ToString() with that code.
                    if (securityData.ContainsKey(QuoteFields.full_code))
                    {
                        string full_code = securityData[QuoteFields.full_code].ValueAsString();
                        var tempData = TeriaryIndustryTagDatas.FirstOrDefault(f => f.Security.ToString() == full_code);
                        if (tempData != null && securityData.TryGetValue(QuoteFields.rise_percentage, out object rise))
                        {
                            tempData.RisePercentage = textConvert.Convert(rise, typeof(string), FieldValueFormat.Percentage2, null).ToString();
                            tempData.RisePercentageForeground = colorConvert.Convert(rise, typeof(Avalonia.Media.IBrush), FieldValueColor.RiseOrPrimary, null) as Avalonia.Media.IBrush;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Error("message:" + exception.Message + "\nstacktrance:" + exception.StackTrace);
            }


        }
        /// <summary>
        /// Runs Stop on the collected push jobs and then empties the bag. Every tag refresh and
        /// every sector switch outside industry-index mode calls this first.
        /// </summary>
        private void ClearPushJob()
        {
            lock (pushJobs)
            {
                pushJobs?.Stop();
                pushJobs?.Clear();
            }
        }
        #endregion
    }
}
