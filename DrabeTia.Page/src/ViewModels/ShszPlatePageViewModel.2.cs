/*
 * View model for a page with two linked quote grids: a block grid listing sectors from the first
 * entry of ShszPlateBlocks, and a detail grid whose contents follow the sector picked in the
 * first. A selection goes through BlockDataGridSecurityChanged. In list mode it links the detail
 * grid to that sector and looks up its name. When IsIndustryIndex is set, it runs
 * RequestSecurities on a background task, which fetches the sub-industries, counts each one's
 * members, fills the tag data through view-supplied delegates and subscribes to live
 * rise-percentage pushes. Detail-grid exclusion filters are read from the user's
 * HsBlockFilterBlockConfig, turned into request options by SetFilterCondition, and written back
 * when the filter changes.
 */
using Avalonia;
using Avalonia.Media;
using Avalonia.Threading;
using DynamicData;

using Privotec.Api.Quotes;
using Privotec.Core;
using Privotec.Core.DataModel;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using Privotec.SelfStock.Common;
using Privotec.Sdk;

using DrabeTia.Glue;
using DrabeTia.Page.BlocksFetchSecurityList;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Interfaces;
using DrabeTia.Page.Pages.SecondLevelPages;
using DrabeTia.Util;
using DrabeTia.Util.Extensions;
using DrabeTia.UI.Avalonia.PrivotecConvers;
using DrabeTia.UI.Avalonia;

using Newtonsoft.Json;

using ReactiveUI;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;

using static Privotec.Sdk.WenCaiHttpQuery;

namespace DrabeTia.Page.ViewModels
{
    public class ShszPlatePageViewModel : ViewModelBase
    {
        /// <summary>
        /// 行业Data网格视图绑定模型
        /// </summary>
        public SecurityGridViewModel BlockViewModel { get; private set; }

        /// <summary>
        /// 二级行业Data网格视图绑定模型
        /// </summary>
        public SecurityGridViewModel DetailedViewModel { get; private set; }

        /// <summary>
        ///  被选中的股票
        /// </summary>
        public Security CurrentSecurity
        {
            get => _currentSecurity;
            set => this.RaiseAndSetIfChanged(ref _currentSecurity, value);
        }

        /// <summary>
        /// Starts as the bad-security marker so BlockDataGridSecurityChanged's comparison and
        /// MarketChanged have a non-null value before any real selection arrives.
        /// </summary>
        private Security _currentSecurity = Security.BadSecurity;

        /// <summary>
        /// 二级行股票列表，被选中的股票
        /// </summary>
        public Security DetailedSecurity
        {
            get => _detailedSecurity;
            set => this.RaiseAndSetIfChanged(ref _detailedSecurity, value);
        }

        /// <summary>
        /// Holds the tag the user last picked; CreateTeriaryIndustryTags keeps it only while it is
        /// still in the fresh tag list, otherwise it falls back to the list's first entry.
        /// </summary>
        private Security _detailedSecurity = Security.BadSecurity;

        /// <summary>
        /// 二级行业股票列表数目
        /// </summary>
        public int SecuritiesCount
        {
            get => _securitiesCount;
            set => this.RaiseAndSetIfChanged(ref _securitiesCount, value);
        }

        /// <summary>
        /// Written only by the detail grid's after-request notification, and only outside index
        /// mode, so in index mode it keeps the last count from list mode.
        /// </summary>
        private int _securitiesCount;

        /// <summary>
        /// 该页面块子视图标题
        /// </summary>
        public string BlockName
        {
            get => _blockName;
            set
            {
                // Null or empty, including the null written when the name lookup throws, is shown
                // as "--" so the title never goes blank.
                if (string.IsNullOrEmpty(value))
                {
                    value = "--"; ;
                }
                this.RaiseAndSetIfChanged(ref _blockName, value);
            }
        }

        private string _blockName;

        /// <summary>
        /// 三级行业标签块Panel位置
        /// </summary>
        public Rect TeriaryIndustryTagPanelBounds
        {
            get => _teriaryIndustryTagPanelBounds;
            set
            {
                // RaiseAndSetIfChanged already skips equal values; the explicit check also keeps
                // the view's layout handler from running again when the panel reports the same
                // bounds.
                if (value != _teriaryIndustryTagPanelBounds)
                {
                    this.RaiseAndSetIfChanged(ref _teriaryIndustryTagPanelBounds, value);

                    // Passes the current scroll start with the new bounds so the view can lay out
                    // tags from the same index after a resize.
                    TeriaryIndustryTagPanelBoundChangedHandle?.Invoke(value, TeriaryIndustryTagStart);
                }
            }
        }

        private Rect _teriaryIndustryTagPanelBounds;

        /// <summary>
        /// 三级行业标签块滚动Index起始位置
        /// </summary>
        public int TeriaryIndustryTagStart
        {
            get => _teriaryIndustryTagStart;
            set => this.RaiseAndSetIfChanged(ref _teriaryIndustryTagStart, value);
        }

        /// <summary>
        /// Reset to 0 when a different sector is chosen in index mode, and kept when the same
        /// sector is re-requested, e.g. through MarketChanged.
        /// </summary>
        private int _teriaryIndustryTagStart;

        /// <summary>
        /// 三级行业标签块数据
        /// </summary>
        public ObservableCollection<TeriaryIndustryTagData> TeriaryIndustryTagDatas => _teriaryIndustryTagDatas;

        /// <summary>
        /// One entry per tag; RefreshDetailsIndustryData and DetailIndustryDataPushed find an entry
        /// by its Security and overwrite its name, rise text and brush in place.
        /// </summary>
        private ObservableCollection<TeriaryIndustryTagData> _teriaryIndustryTagDatas = new ObservableCollection<TeriaryIndustryTagData>();

        /// <summary>
        /// 是否是浏览三级行业指数
        /// </summary>
        public bool IsIndustryIndex
        {
            get => _isIndustryIndex;
            set => this.RaiseAndSetIfChanged(ref _isIndustryIndex, value);
        }

        private bool _isIndustryIndex;

        /// <summary>
        /// 三级行业行情数据是否请求回来
        /// </summary>
        public bool IsIndustryDataReply
        {
            get => _isIndustryDataReply;
            set => this.RaiseAndSetIfChanged(ref _isIndustryDataReply, value);
        }

        /// <summary>
        /// Set true once RefreshDetailsIndustryData has filled in tag values, and set false when a
        /// sector name is resolved in list mode.
        /// </summary>
        private bool _isIndustryDataReply;

        public FilterBlockMode FilterBlockMode 
        { 
            get => _filterBlockMode;
            set => this.RaiseAndSetIfChanged(ref _filterBlockMode, value);
        }

        private FilterBlockMode _filterBlockMode;

        /// <summary>
        /// 三级行业标签块大小改变事件
        /// </summary>
        public Action<Rect, int> TeriaryIndustryTagPanelBoundChangedHandle
        {
            // This and the two delegates below are assigned by the view; the view model calls them
            // to lay out, clear and build tag controls, and skips the call when a delegate is
            // unset.
            get => _teriaryIndustryTagPanelBoundChangedHandle;
            set => this.RaiseAndSetIfChanged(ref _teriaryIndustryTagPanelBoundChangedHandle, value);
        }

        private Action<Rect, int> _teriaryIndustryTagPanelBoundChangedHandle;
        /// <summary>
        /// 三级行业标签块内子节点清除事件
        /// </summary>
        public Action TeriaryIndustryTagPanelChildrenClearHandle
        {
            get => _teriaryIndustryTagPanelChildrenClearHandle;
            set => this.RaiseAndSetIfChanged(ref _teriaryIndustryTagPanelChildrenClearHandle, value);
        }

        private Action _teriaryIndustryTagPanelChildrenClearHandle;

        /// <summary>
        /// 创建三级行业标签事件
        /// </summary>
        public Action<IEnumerable<Security>, IEnumerable<int>> CreateTeriaryIndustryTagsHandle
        {
            get => _createTeriaryIndustryTagsHandle;
            set => this.RaiseAndSetIfChanged(ref _createTeriaryIndustryTagsHandle, value);
        }

        private Action<IEnumerable<Security>, IEnumerable<int>> _createTeriaryIndustryTagsHandle;

        #region 命令

        /// <summary>
        /// 行业Block网格视图改变选中股票命令
        /// </summary>
        public ReactiveCommand<Unit, Unit> BlockDataGridSecurityChangedCommand { get; private set; }

        /// <summary>
        /// 市场改变命令，用来刷新，二三级行业标签列表
        /// </summary>
        public ReactiveCommand<string, Unit> MarketChangedCommand { get; private set; }

        /// <summary>
        /// 清除任务命令，用于当前股票改变或界面离开时，移除当前所有订阅任务
        /// </summary>
        public ReactiveCommand<Unit, Unit> ClearPushJobCommand { get; private set; }

        /// <summary>
        /// 行业Block请求指定行业命令
        /// </summary>
        public ReactiveCommand<Block, Unit> BlockRequestBlockChangedCommand { get; private set; }

        /// <summary>
        /// 详细股票请求指定股票命令
        /// </summary>
        public ReactiveCommand<Security, Unit> DetailedRequestLinkSecurityChangedCommand { get; private set; }

        /// <summary>
        /// 过滤块改变命令
        /// </summary>
        public ReactiveCommand<FilterBlockMode, Unit> FilterBlockChangedCommand { get; private set; }

        #endregion


        private readonly DrabeTia.UI.Avalonia.PrivotecConvers.FieldValueTextConver textConvert = new DrabeTia.UI.Avalonia.PrivotecConvers.FieldValueTextConver();
        private readonly DrabeTia.UI.Avalonia.PrivotecConvers.FieldValueColorConver colorConvert = new DrabeTia.UI.Avalonia.PrivotecConvers.FieldValueColorConver();

        /// <summary>
        /// Live subscriptions for the current tags. They are added in RefreshDetailsIndustryData
        /// and stopped and emptied by ClearPushJob under a lock on this same bag, so a clear cannot
        /// interleave with a batch being added.
        /// </summary>
        private readonly ConcurrentBag<DataPushJob> pushJobs = new();

        /// <summary>
        /// Belongs to the latest RequestSecurities run; each new run cancels the previous source
        /// before replacing it.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        /// <summary>
        /// The first entry is the block the block grid loads at construction;
        /// BlockRequestBlockChanged can switch the grid to another block later.
        /// </summary>
        public List<Block> ShszPlateBlocks // 二级行业块
        {
            get;set;
        }= new List<Block>()
        {
            Blocks.jalsavan_hszs_bk,Blocks.hy_index_bk,Blocks.gn_index_bk,
            Blocks.dp_fx_bk,
            Blocks.dy_index_bk
        };

        /// <summary>
        /// Bound to Blocks.industry_type in the constructor; CreateTeriaryIndustryTags uses it to
        /// count the members of each tag under the current exclusion settings.
        /// </summary>
        private IFetchSecurityList _fetchSecurityList;

        // 一级行业视图要显示的字段
        private readonly List<DataField> _displayQuoteFieldsForBlock = new List<DataField>()
        {
             new DataField(){ Field = QuoteFields.zero , TextAlignment= "Left" , Width = 60 },
             new DataField(){ Field = QuoteFields.security_name , TextAlignment = "Left" , Width = 150  },
             new DataField(){ Field = QuoteFields.rise_percentage, TextAlignment = "Right" , Width = 100},
             new DataField(){ Field = QuoteFields.rise_per_five_minutes,TextAlignment = "Right" , Width = 100, DisplayName = "涨速%"},

             new DataField(){ Field = QuoteFields.rise_limit_count, TextAlignment = "Right",DisplayName = "涨停数"  ,Width = 100},
             new DataField(){ Field = QuoteFields.BLOCK_DDE , TextAlignment = "Right",DisplayName = "主力净量" ,Width = 100, },
             new DataField(){ Field = QuoteFields.DDE_MONEY, TextAlignment = "Right" ,Width = 100},
             new DataField(){ Field = QuoteFields.volume_ratio ,TextAlignment = "Right", Width = 100},
             new DataField(){ Field = QuoteFields.NCZJ, TextAlignment = "Right", Width = 100},
            
             new DataField(){ Field = QuoteFields.rise_count ,TextAlignment = "Right", DisplayName = "涨家数", Width = 100},
             new DataField(){ Field = QuoteFields.fall_count, TextAlignment = "Right",DisplayName = "跌家数" , Width = 100 },
             new DataField(){ Field = QuoteFields.ZHANGDIFU_5D,TextAlignment = "Right",DisplayName = "5日涨幅%"  ,Width = 100},
             new DataField(){ Field = QuoteFields.ZHANGDIFU_10D,TextAlignment = "Right",DisplayName = "10日涨幅%" ,Width = 100},
             new DataField(){ Field = QuoteFields.ZHANGDIFU_20D,TextAlignment = "Right",DisplayName = "20日涨幅%" ,Width = 100},
             new DataField(){ Field = QuoteFields.transaction_volume_shou,TextAlignment = "Right",DisplayName = "总手",Width = 100},
             new DataField(){ Field = QuoteFields.transaction_amount,TextAlignment = "Right",DisplayName = "总金额", Width = 100},
             new DataField(){ Field = QuoteFields.market_capitalization,TextAlignment = "Right" ,Width = 100},
             new DataField(){ Field = QuoteFields.shared_capitalization,TextAlignment = "Right",DisplayName = "流通市值", Width = 100},
        };

        // 二级行业视图要显示的字段
        private readonly List<DataField> _displayQuoteFieldsForDetailed = new List<DataField>()
        {
             new DataField(){ Field = QuoteFields.zero , TextAlignment= "Left" , Width = 60 },
             new DataField(){ Field = QuoteFields.full_code , TextAlignment= "Left" , Width = 100 },
             new DataField(){ Field = QuoteFields.security_name , TextAlignment = "Left" , Width = 150  },
             new DataField(){ Field = QuoteFields.rise_percentage, TextAlignment = "Right" , Width = 100},
             new DataField(){ Field = QuoteFields.latest, TextAlignment = "Right" ,DisplayName="现价", Width = 100},
             new DataField(){ Field = QuoteFields.RiseLimitState, Width = 110 , TextAlignment = "Left"},
             new DataField(){ Field = QuoteFields.RiseLimitType, Width = 110 , TextAlignment = "Left" ,DisplayName = "涨停类型"},
             new DataField(){ Field = QuoteFields.DDE, TextAlignment = "Right",  Width = 100},
             new DataField(){ Field = QuoteFields.DDE_MONEY, TextAlignment = "Right" ,Width = 100},
             new DataField(){ Field = QuoteFields.rise_amount, TextAlignment = "Right", Width = 100},

             new DataField(){ Field = QuoteFields.rise_per_five_minutes,TextAlignment = "Right" , Width = 100, DisplayName = "涨速%"},
             new DataField(){ Field = QuoteFields.transaction_volume_shou,TextAlignment = "Right",DisplayName = "总手", Width = 100},
             new DataField(){ Field = QuoteFields.turnover_rate , TextAlignment = "Right",DisplayName = "换手%", Width = 100},
             new DataField(){ Field = QuoteFields.market_capitalization,TextAlignment = "Right", Width = 100},
             new DataField(){ Field = QuoteFields.LTSZ, TextAlignment = "Right",DisplayName="流通市值", Width = 100},
             new DataField(){ Field = QuoteFields.industry, TextAlignment = "Right", Width = 100},
             new DataField(){ Field = QuoteFields.volume_ratio,TextAlignment = "Right", Width = 100},
             new DataField(){ Field = QuoteFields.ZHANGDIFU_5D,TextAlignment = "Right",DisplayName = "5日涨幅%"  ,Width = 100},
             new DataField(){ Field = QuoteFields.ZHANGDIFU_10D,TextAlignment = "Right",DisplayName = "10日涨幅%" ,Width = 100},
             new DataField(){ Field = QuoteFields.ZHANGDIFU_20D,TextAlignment = "Right",DisplayName = "20日涨幅%" ,Width = 100},
             new DataField(){ Field = QuoteFields.latest_transaction_volume_shou,TextAlignment = "Right",DisplayName = "现手",Width = 100},
             new DataField(){ Field = QuoteFields.open,TextAlignment = "Right" ,Width = 100},
             new DataField(){ Field = QuoteFields.prev_close,TextAlignment = "Right",Width = 100},
             new DataField(){ Field = QuoteFields.high,TextAlignment = "Right",  Width = 100},
             new DataField(){ Field = QuoteFields.low ,TextAlignment = "Right",Width = 100},
             new DataField(){ Field = QuoteFields.bid_price_1,TextAlignment = "Right", Width = 100},
             new DataField(){ Field = QuoteFields.ask_price_1 ,TextAlignment = "Right",Width = 100},
             new DataField(){ Field = QuoteFields.price_to_earning_ratio_new,TextAlignment = "Right", Width = 100},
             new DataField(){ Field = QuoteFields.price_to_book_ratio,TextAlignment = "Right", Width = 100},
             new DataField(){ Field = QuoteFields.bid_count_1,TextAlignment = "Right",Width = 100},
             new DataField(){ Field = QuoteFields.ask_count_1,TextAlignment = "Right",Width = 100},
             new DataField(){ Field = QuoteFields.commission_ratio,TextAlignment = "Right", DisplayName = "委比%" ,Width=100},
             new DataField(){ Field = QuoteFields.amplitude,TextAlignment = "Right" ,Width=100 , DisplayName = "振幅%"},
             new DataField(){ Field = QuoteFields.transaction_amount,TextAlignment = "Right",DisplayName = "总金额", Width = 100},
             new DataField(){ Field = QuoteFields.transaction_count, TextAlignment = "Right",DisplayName= "笔数",Width=100},
             new DataField(){ Field = QuoteFields.MEIBISHOU,TextAlignment = "Right",DisplayName= "手/笔",Width=100},
             new DataField(){ Field = QuoteFields.out_volume,TextAlignment = "Right" ,Width=100},
             new DataField(){ Field = QuoteFields.new_in_volume,TextAlignment = "Right" ,Width=100},
             new DataField(){ Field = QuoteFields.all_day_contribution,TextAlignment = "Right" ,DisplayName="贡献度",Width=100},
        };

        /// <summary>
        /// Identity keys of the four entries in HsBlockFilterBlockConfig.FilterBlockStates. The
        /// pairing is StartBlockIsFiltered with STBlock, ScienceAndTechnologyBlockIsFiltered with
        /// ScienceAndTechnologyBlock, STBlockIsFiltered with STTBlock, and NewBlockIsFiltered with
        /// NewBlock plus its Days. FilterConfigToMode and FilterBlockChangedHandle must keep the
        /// same pairing or saved settings would load into the wrong flags.
        /// </summary>
        private const string StartBlockIsFiltered = "StartBlockIsFiltered";
        private const string ScienceAndTechnologyBlockIsFiltered = "ScienceAndTechnologyBlockIsFiltered";
        private const string STBlockIsFiltered = "STBlockIsFiltered";
        private const string NewBlockIsFiltered = "NewBlockIsFiltered";

        public ShszPlatePageViewModel()
        {
            // Must run before InitDetaildViewModel, because SetFilterCondition reads
            // FilterBlockMode to build the detail grid's exclusions.
            FilterBlockMode = FilterConfigToMode();


            BlockDataGridSecurityChangedCommand = ReactiveCommand.Create(BlockDataGridSecurityChanged);
            MarketChangedCommand = ReactiveCommand.Create<string>(MarketChanged);
            ClearPushJobCommand = ReactiveCommand.Create(ClearPushJob);
            BlockRequestBlockChangedCommand = ReactiveCommand.Create<Block>(BlockRequestBlockChanged);
            DetailedRequestLinkSecurityChangedCommand = ReactiveCommand.Create<Security>(DetailedRequestLinkSecurityChanged);
            FilterBlockChangedCommand = ReactiveCommand.Create<FilterBlockMode>(FilterBlockChangedHandle);


            // The block grid opens on the first configured block, sorted by rise percentage
            // descending. A change in its selection feeds BlockDataGridSecurityChanged directly.
            BlockViewModel = new SecurityGridViewModel();
            BlockViewModel.InitData(_displayQuoteFieldsForBlock, ShszPlateBlocks[0], QuoteFields.rise_percentage, GRID_TYPE.ID_ShszPlatePageViewBlockData, SortOrder.Descending);
            BlockViewModel.SelectionSecurityChangedNotify += BlockDataGridSecurityChanged;

            // Not awaited. DetailedViewModel is assigned before the method's first await, so it
            // exists when the constructor returns. InitData and the after-request hook run only
            // after SetFilterCondition finishes, which is later when the new-listing filter has to
            // query the stock list.
            InitDetaildViewModel();

            _fetchSecurityList = FetchSecurityListFactory.Instance.GetIFetchSecurityList(Blocks.industry_type);
        }

        /// <summary>
        /// Re-runs the selection for the current sector when the given market text appears inside
        /// the name of the sector's market. Passing CurrentSecurity itself keeps
        /// TeriaryIndustryTagStart unchanged in index mode.
        /// </summary>
        public void MarketChanged(string market)
        {
            if(CurrentSecurity.Market.ToString().IndexOf( market) >= 0)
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
        /// async void, so any exception must be caught here. The order is: store the mode, rebuild
        /// the detail grid's exclusions, reload its data, then write each flag and the listed-days
        /// value back into the four user-config entries.
        /// </summary>
        public async void FilterBlockChangedHandle(FilterBlockMode data)
        {
            try
            {
                FilterBlockMode = data;

                await SetFilterCondition(true);

                await DetailedViewModel.RequestSecurityData(null, true);

                var filterConfig = MainController.UserConfig.HsBlockFilterBlockConfig;

                var startBlockIsFiltered = filterConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals(StartBlockIsFiltered));
                var stblockIsFiltered = filterConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals(ScienceAndTechnologyBlockIsFiltered));
                var sttblockIsFiltered = filterConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals(STBlockIsFiltered));
                var newBlockIsFiltered = filterConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals(NewBlockIsFiltered));


                // Same key-to-flag pairing as FilterConfigToMode, so the saved config round-trips
                // to the same mode on the next construction.
                startBlockIsFiltered.State = FilterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.STBlock);
                stblockIsFiltered.State = FilterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.ScienceAndTechnologyBlock);
                sttblockIsFiltered.State = FilterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.STTBlock);
                newBlockIsFiltered.State = FilterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.NewBlock);

                newBlockIsFiltered.Days = FilterBlockMode.ListedDays;
            }
            catch (Exception e)
            {
                Logger.Warning(e.Message + e.StackTrace);
            }
        }

        #region 二级行业

        /// <summary>
        /// 初始化详细行情视图
        /// </summary>
        private async Task InitDetaildViewModel()
        {
            // Created first and synchronously, so the commands and selection handlers that use
            // DetailedViewModel find an instance even while the filter setup below is still
            // pending.
            DetailedViewModel = new SecurityGridViewModel();

            try
            {
                await SetFilterCondition(true);
            }
            catch (Exception e)
            {
                Logger.Warning(e.Message + e.StackTrace);
            }

            // The detail grid starts on Blocks.industry_type sorted by rise percentage descending.
            // Its after-request notification updates SecuritiesCount.
            DetailedViewModel.InitData(_displayQuoteFieldsForDetailed, Blocks.industry_type, QuoteFields.rise_percentage, GRID_TYPE.ID_ShszPlatePageViewDetailedData, SortOrder.Descending);
            DetailedViewModel.AfterRequestSecurityNotify += DetailedSecurityDataGridAfterRequestSecurityListEveHandle;
        }
        /// <summary>
        /// Translates FilterBlockMode into the detail grid's exclusion properties. With isFilter
        /// set, ST-blackout and suspended securities are always excluded, and each block flag ORs
        /// in its id. For example, STBlock plus STTBlock gives FullNone | ST | STT. With isFilter
        /// false, all three exclusions are reset. In index mode the tags are then rebuilt for the
        /// current sector, so their member counts use the new exclusions.
        /// </summary>
        private async Task SetFilterCondition(bool isFilter)
        {
            if (isFilter)
            {
                DetailedViewModel.RequestExcludeOption = Privotec.Core.ExcludeOption.StBlackout | Privotec.Core.ExcludeOption.Suspended;

                var blockIds = ExcludeBlockIds.FullNone;

                if (FilterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.STBlock))
                {
                    blockIds |= ExcludeBlockIds.ST;
                }

                if (FilterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.ScienceAndTechnologyBlock))
                {
                    blockIds |= ExcludeBlockIds.KCB;
                }

                if (FilterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.STTBlock))
                {
                    blockIds |= ExcludeBlockIds.STT;
                }

                DetailedViewModel.RequestExcludeBlockIds = blockIds;


                if (FilterBlockMode.FilterBlock.HasFlag(FilterBlockEnum.NewBlock))
                {
                    // The new-listing filter asks the query service for stocks listed within
                    // ListedDays and excludes them by code. Without that flag the code exclusion
                    // list is cleared to null.
                    var securities = await Singleton<WenCaiHttpQuery>.GetInstance().GetNewStocks(FilterBlockMode.ListedDays);
                    DetailedViewModel.RequestExcludeCodes = securities.Select(item => item.Code.ToString()).ToList();
                }
                else
                {
                    DetailedViewModel.RequestExcludeCodes = null;
                }
            }
            else
            {
                DetailedViewModel.RequestExcludeOption = 0;
                DetailedViewModel.RequestExcludeBlockIds = 0;
                DetailedViewModel.RequestExcludeCodes = null;
            }

            if (IsIndustryIndex)
            {
                RequestSecurities(CurrentSecurity);
            }
        }

        /// <summary>
        /// Builds the starting filter mode from the saved user config. Each stored state that is
        /// true ORs one flag into FilterBlock, and ListedDays is copied whether or not the
        /// new-listing flag is on.
        /// </summary>
        private FilterBlockMode FilterConfigToMode()
        {
            var mode = new FilterBlockMode();

            var filterConfig = MainController.UserConfig.HsBlockFilterBlockConfig;
            var startBlockIsFiltered = filterConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals(StartBlockIsFiltered));
            var stblockIsFiltered = filterConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals(ScienceAndTechnologyBlockIsFiltered));
            var sttblockIsFiltered = filterConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals(STBlockIsFiltered));
            var newBlockIsFiltered = filterConfig.FilterBlockStates.FirstOrDefault(item => item.Identity.Equals(NewBlockIsFiltered));

            if (startBlockIsFiltered.State)
            {
                mode.FilterBlock |= FilterBlockEnum.STBlock;
            }

            if (stblockIsFiltered.State)
            {
                mode.FilterBlock |= FilterBlockEnum.ScienceAndTechnologyBlock;
            }

            if (sttblockIsFiltered.State)
            {
                mode.FilterBlock |= FilterBlockEnum.STTBlock;
            }

            if (newBlockIsFiltered.State)
            {
                mode.FilterBlock |= FilterBlockEnum.NewBlock;
            }

            mode.ListedDays = newBlockIsFiltered.Days;

            return mode;
        }

        /// <summary>
        /// 详细股票网格请求列表后的事件处理
        /// </summary>
        /// <param name="value"></param>
        private void DetailedSecurityDataGridAfterRequestSecurityListEveHandle(int value)
        {
            // In index mode the detail grid is not the visible list, so its row count is not shown
            // as the list size.
            if (!IsIndustryIndex)
            {
                SecuritiesCount = value;
            }
        }

        /// <summary>
        /// 行业BLock网格改变选中股票
        /// </summary>
        private void BlockDataGridSecurityChanged()
        {
            BlockDataGridSecurityChanged(CurrentSecurity);
        }

        /// <summary>
        /// 行业BLock网格改变选中股票
        /// </summary>
        /// <param name="security"></param>
        private void BlockDataGridSecurityChanged(Security security)
        {
            // The bad-security marker, e.g. the initial CurrentSecurity or an empty selection, is
            // ignored, and the current state is kept.
            if (security.IsBadSecurity())
            {
                return;
            }

            if (IsIndustryIndex)
            {
                // 保存前一次的三级行业TAG起始
                if (CurrentSecurity != security)
                {
                    TeriaryIndustryTagStart = 0;
                }

                // Index mode rebuilds the tag row for this sector in the background instead of
                // relinking the detail grid directly.
                RequestSecurities(security);
            }
            else
            {
                // List mode points the detail grid at the sector, drops any tag subscriptions, and
                // clears the tag controls. The name lookup is started without being awaited, so
                // BlockName fills in when its reply arrives.
                DetailedViewModel.RequestLinkSecurity = security;
                ClearPushJob();

                // 清除旧的三级标签
                TeriaryIndustryTagPanelChildrenClearHandle?.Invoke();

                RequestSelectedBlockName(security);
            }

            // Stored last so the comparison above sees the old value; MarketChanged and
            // SetFilterCondition reuse it.
            CurrentSecurity = security;
        }

        /// <summary>
        /// Runs the fetch on a new task after cancelling any earlier run. The token is checked
        /// once, after the sub-industry list arrives, so a superseded run stops before touching
        /// tags. The resulting OperationCanceledException is caught and logged like any other
        /// error.
        /// </summary>
        private void RequestSecurities(Security security)
        {
            cancellationTokenSource?.Cancel();
            cancellationTokenSource = new();
            var token = cancellationTokenSource.Token;

            var task = new Task(async () =>
            {
                try
                {
                    var securityList = await GetDetailSecurityList(security);
                    token.ThrowIfCancellationRequested();
                    // The sector itself goes first. For sector X with sub-industries A and B, the
                    // tag list is [X, A, B], and X becomes the default DetailedSecurity in
                    // CreateTeriaryIndustryTags.
                    securityList.Insert(0, security);
                    await RefreshDetailsIndustryData(securityList, new List<QuoteField>() { QuoteFields.security_name, QuoteFields.rise_percentage });
                }
                catch (Exception e)
                {
                    Logger.Error(e.Message);
                }

            }, token);

            task.Start();
        }

        /// <summary>
        /// 创建/刷新 详细行情数据 三级行业标签
        /// </summary>
        /// <returns></returns>
        private async Task RefreshDetailsIndustryData(List<Security> securityList, ICollection<QuoteField> fields)
        {
            // An empty list or empty field set leaves existing tags and subscriptions as they are.
            if (securityList == null || securityList.Count == 0 || fields == null || !fields.Any())
            {
                return;
            }

            // Old subscriptions are stopped before new data is requested, so pushes for a previous
            // tag set cannot update entries after this point.
            ClearPushJob();

            // A deferred LINQ query: it is enumerated again by the realtime request, by the
            // per-tag counting loop, and by the Contains and FirstOrDefault checks, each time
            // filtering the same list.
            var filterSecurities = securityList.Where(it => !it.IsBadSecurity());

            var rspV2 = await DataCenter.Current.RequestRealtimeV2(filterSecurities, fields);

            // A bad reply stops the refresh before tags are created, so the previous tag controls,
            // already cleared of subscriptions, stay on screen.
            if (rspV2.IsBad())
            {
                Logger.Error("三级行业数据请求空包");
                return;
            }

            /////创建标签
            await CreateTeriaryIndustryTags(filterSecurities);


            ////请求数据
            try
            {
                // The full list, bad entries included, is passed to the reply parser alongside the
                // response. Only entries that match an existing tag by Security are updated.
                RealtimeReplyData replyData = new RealtimeReplyData(rspV2, securityList, fields);

                foreach (KeyValuePair<Security, Dictionary<Field, object>> kv in replyData.data)
                {
                    Security sec = kv.Key;

                    var dsUITag = TeriaryIndustryTagDatas.FirstOrDefault(it => it.Security.Equals(sec));

                    if (dsUITag != null)
                    {
                        if (kv.Value.TryGetValue(QuoteFields.security_name, out var securityName))
                        {
                            if (securityName.IsBad())
                            {
                                dsUITag.SecurityName = "--";
                            }
                            else
                            {
                                dsUITag.SecurityName = securityName.ToString();
                            }
                        }

                        if (kv.Value.TryGetValue(QuoteFields.rise_percentage, out var risePercentage))
                        {
                            // The converters format the rise value as percentage text and pick the
                            // rise/fall brush, the same conversion DetailIndustryDataPushed
                            // applies to pushed values.
                            dsUITag.RisePercentage = textConvert.Convert(risePercentage, typeof(string), FieldValueFormat.Percentage, null).ToString();
                            dsUITag.RisePercentageForeground = colorConvert.Convert(risePercentage, typeof(Brush), FieldValueColor.Rise, null) as Brush;
                        }
                    }
                }

                IsIndustryDataReply = true;


                // Asks the view to lay out again with the current bounds and scroll start now that
                // tag values are filled in.
                await Dispatcher.UIThread.InvokeAsync(() =>
                {
                    TeriaryIndustryTagPanelBoundChangedHandle?.Invoke(TeriaryIndustryTagPanelBounds, TeriaryIndustryTagStart);

                }, DispatcherPriority.Normal);


                // 数据获取成功后，开启订阅
                IEnumerable<DataPushJob> jobs = DataCenter.Current.SubscribeRealtimeV2(securityList.Where(item => !item.IsBadSecurity() && !item.IsNull()), fields);
                
                lock (pushJobs)
                {
                    foreach (var job in jobs)
                    {
                        job.Pushed += DetailIndustryDataPushed;

                        pushJobs.Add(job);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error($"message:{e.Message}\nstacktrance:{e.StackTrace}");
            }
        }

        /// <summary>
        /// 创建三级行业标签
        /// </summary>
        /// <param name="securities"></param>
        /// <returns></returns>
        private async Task CreateTeriaryIndustryTags(IEnumerable<Security> securities)
        {
            // Uses the detail grid's current exclusion option, codes and block ids, so each tag's
            // member count matches what the detail grid would show under the same filters.
            var sortArgs = new SortArgs(0, 1, SortOrder.Descending, QuoteFields.rise_percentage, DetailedViewModel.RequestExcludeOption, DetailedViewModel.RequestExcludeCodes, DetailedViewModel.RequestExcludeBlockIds);

            List<int> blockCountList = new();

            // One fetch per tag, awaited in sequence. blockCountList therefore lines up index for
            // index with securities, and the tag-creation handler relies on that pairing.
            foreach (var sec in securities)
            {
                FetchSecurityListBySecurityOrBlock parameter = new(null, sec, sortArgs);

                var decMessage = await _fetchSecurityList.FetchSecurityList(parameter);
                
                var cnt = decMessage.total;
                
                blockCountList.Add(cnt);
            }

            /// 设置选中行业
            /// 该线程优化级别为Normal ,BlockViewModel.SelectedSecurity 赋值使用的是全局的优化级别 , 故上下行代码不会同步执行
            /// 为了避免因优化级别造成的联动失效问题 ,此处使用同样的优化级别
            /// 若此处使用Background ,有一定概率会造成程序崩溃问题
            await Dispatcher.UIThread.InvokeAsync(() =>
            {
                // Keeps the user's picked tag if it is still in the new set; otherwise it selects
                // the first tag, normally the parent sector placed at index 0.
                if (Security.IsNullOrBad(DetailedSecurity) || !securities.Contains(DetailedSecurity))
                {
                    DetailedSecurity = securities.FirstOrDefault();
                }

                // When the parent sector is the selected tag, the detail grid is linked to it, so
                // the grid shows the whole sector.
                if (CurrentSecurity.Equals(DetailedSecurity))
                {
                    DetailedViewModel.RequestLinkSecurity = CurrentSecurity;
                }

                /// 创建标签
                CreateTeriaryIndustryTagsHandle?.Invoke(securities, blockCountList);

            }, DispatcherPriority.Normal);
        }

        /// <summary>
        /// 请求二级行业Block名称
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        private async Task RequestSelectedBlockName(Security security)
        {
            // Requests only the name field for the selected sector. The first matching entry sets
            // BlockName and clears IsIndustryDataReply; any exception leaves the title as "--".
            var fields = new List<QuoteField>() { QuoteFields.security_name };

            try
            {
                var replyData = new RealtimeReplyData(await DataCenter.Current.RequestRealtimeV2(security, fields), fields);

                foreach (KeyValuePair<Security, Dictionary<Field, object>> kv in replyData.data)
                {
                    if (security == kv.Key && kv.Value.TryGetValue(QuoteFields.security_name, out var secName))
                    {
                        BlockName = secName.ToString();

                        IsIndustryDataReply = false;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error($"message:{e.Message}\nstacktrance:{e.StackTrace}");
                BlockName = null;
            }
        }

        /// <summary>
        /// Asks the data center for the sector's sub-industries and returns them as parsed by
        /// DetailIndustryReplyData; RequestSecurities then prepends the sector itself.
        /// </summary>
        private async Task<List<Security>> GetDetailSecurityList(Security security)
        {
            var data = await DataCenter.Current.RequestDetailsIndustry(security);

            var reply = new DetailIndustryReplyData(data);

            return reply.Securities;
        }

        #region Push

        /// <summary>
        /// Handles a live push for the tag subscriptions. Entries are matched by comparing
        /// full_code with each tag Security's string form. Only rise percentage and its colour are
        /// updated; names stay as set by the initial reply.
        /// </summary>
        private void DetailIndustryDataPushed(DataPushJob pushJob, DataResponse response)
        {
            GenericSubscribePushData asyncgData = new GenericSubscribePushData(response as Privotec.Core.Protocols.DataResponseV2, new List<QuoteField>() { QuoteFields.security_name, QuoteFields.rise_percentage });

            try
            {
                foreach (Dictionary<Field, object> dt in asyncgData.data)
                {
                    // Rows without a code cannot be matched to a tag and are skipped.
                    if (dt.ContainsKey(QuoteFields.full_code))
                    {
                        string full_code = dt[QuoteFields.full_code].ValueAsString();

                        var dsUITag = TeriaryIndustryTagDatas.FirstOrDefault(f => f.Security.ToString() == full_code);

                        if (dsUITag != null && dt.TryGetValue(QuoteFields.rise_percentage, out var value))
                        {
                            dsUITag.RisePercentage = textConvert.Convert(value, typeof(string), FieldValueFormat.Percentage, null).ToString();
                            dsUITag.RisePercentageForeground = colorConvert.Convert(value, typeof(Brush), FieldValueColor.Rise, null) as Brush;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                Logger.Error($"message:{e.Message}\nstacktrance:{e.StackTrace}");
            }
        }

        #endregion

        /// <summary>
        /// Stops every job and then empties the bag under the same lock RefreshDetailsIndustryData
        /// takes while adding. It is called on list-mode selection changes, at the start of each
        /// tag refresh, and through ClearPushJobCommand.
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
