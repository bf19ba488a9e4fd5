/*
 * Backs a page that lists B shares in one quote grid. The constructor builds the grid and sets it
 * up with a fixed column list and the combined Shanghai and Shenzhen B block, sorted descending by
 * rise percentage. After that, picking a block only changes the block the grid requests. Both the
 * reactive command and SelectedThridBlock end in BlockChangedHandle.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive;
using Privotec.Core;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using DrabeTia.Widgets;
using ReactiveUI;

namespace DrabeTia.Page.ViewModels.PageViewModels
{
    /// <summary>
    /// Holds three block tags: combined, Shanghai and Shenzhen B shares. Only the combined tag is
    /// built with true, which matches the block the grid starts on.
    /// </summary>
    public class AllBStockPageViewModel: ViewModelBase
    {

        /// <summary>
        /// 行情报价Model
        /// </summary>
        public SecurityGridViewModel StockBSecurityGridViewModel { get; private set; }

        /// <summary>
        /// 板块改变命令
        /// </summary>
        public ReactiveCommand<Block, Unit> BlockChangedCommand { get; private set; }

        /// <summary>
        /// B股三级板块
        /// </summary>
        public ObservableCollection<BlockTagModel> AllBThridBlockList { get; set; } = new ObservableCollection<BlockTagModel>()
        {
            new BlockTagModel("全部B股", Blocks.sh_sz_b, true),
            new BlockTagModel("沪市B股", Blocks.sh_b, false),
            new BlockTagModel("深市B股", Blocks.sz_b, false),
        };

        /// <summary>
        /// 沪深B股显示字段
        /// </summary>
        private readonly List<DataField> _displayQuoteFieldsForSHSZB = new List<DataField>()
        {
            new DataField(){Field = QuoteFields.zero,TextAlignment = "Left",Width = 60},
            new DataField(){Field = QuoteFields.full_code,TextAlignment = "Left",Width = 100},
            new DataField(){Field = QuoteFields.security_name,TextAlignment = "Left",Width = 150},
            new DataField(){Field = QuoteFields.rise_percentage,TextAlignment = "Right",Width = 100},
            new DataField(){Field = QuoteFields.latest,TextAlignment = "Right",Width = 100, DisplayName = "现价"},
            new DataField(){Field = QuoteFields.rise_amount,TextAlignment = "Right",Width = 100},
            new DataField(){Field = QuoteFields.DDE_MONEY,TextAlignment = "Right",Width = 100},
            new DataField(){Field = QuoteFields.DDE,TextAlignment = "Right",Width =100},
            new DataField(){Field = QuoteFields.volume_ratio,TextAlignment = "Right",Width =100},
            new DataField(){Field = QuoteFields.rise_per_five_minutes,TextAlignment = "Right",Width =100, DisplayName = "涨速%"},
            new DataField(){Field = QuoteFields.market_capitalization,TextAlignment = "Right",Width =100},
            new DataField(){Field = QuoteFields.LTSZ,TextAlignment = "Right",Width =100},
            new DataField(){Field = QuoteFields.transaction_amount,TextAlignment = "Right",Width =100},
            new DataField(){Field = QuoteFields.turnover_rate,TextAlignment = "Right",Width =100, DisplayName = "换手%"},
            new DataField(){Field = QuoteFields.amplitude,TextAlignment = "Right",Width =100 , DisplayName = "振幅%"},
            new DataField(){Field = QuoteFields.price_to_earning_ratio_new,TextAlignment = "Right",Width =100},
            new DataField(){Field = QuoteFields.high,TextAlignment = "Right",Width =100},
            new DataField(){Field = QuoteFields.low,TextAlignment = "Right",Width =100},
            new DataField(){Field = QuoteFields.open,TextAlignment = "Right",Width =100},
            new DataField(){Field = QuoteFields.prev_close,TextAlignment = "Right",Width =100},
            new DataField(){Field = QuoteFields.out_volume,TextAlignment = "Right",Width =100},
            new DataField(){Field = QuoteFields.in_volume,TextAlignment = "Right",Width =100},
            new DataField(){Field = QuoteFields.ZHANGDIFU_5D,TextAlignment = "Right",Width =100 , DisplayName = "5日涨幅%"},
            new DataField(){Field = QuoteFields.ZHANGDIFU_10D,TextAlignment = "Right",Width =100 , DisplayName = "10日涨幅%"},
            new DataField(){Field = QuoteFields.ZHANGDIFU_20D,TextAlignment = "Right",Width =100 , DisplayName = "20日涨幅%"},
        };
        /// <summary>
        /// The order of the constructor steps matters: InitAllBStockPageViewModel calls InitData on
        /// the grid, so the grid has to exist before that call runs.
        /// </summary>
        public AllBStockPageViewModel()
        {
            // The command runs the same handler as SelectedThridBlock, so view bindings and direct
            // calls switch blocks the same way.
            BlockChangedCommand = ReactiveCommand.Create<Block>(BlockChangedHandle);
            StockBSecurityGridViewModel = new SecurityGridViewModel();
            // Running InitAllBStockPageViewModel before the grid is assigned would dereference
            // null.
            InitAllBStockPageViewModel();
        }

        /// <summary>
        /// 选中相应的三级板块
        /// </summary>
        /// <param name="block"></param>
        public void SelectedThridBlock(Block block)
        {
            // Offers the command's path as a plain method call, with the same exception handling.
            BlockChangedHandle(block);
        }

        /// <summary>
        /// Switching blocks does nothing but assign RequestBlock. Any reload of rows depends on
        /// what the grid's RequestBlock setter does.
        /// </summary>
        public void BlockChangedHandle(Block block)
        {
            // Any exception raised by the setter is caught here, so it never reaches the caller or
            // the command.
            try
            {
                /* 初始化行情数据 */
                StockBSecurityGridViewModel.RequestBlock = block;
            }
            catch(System.Exception e)
            {
                // The message and stack trace are joined with no separator into a single warning
                // entry.
                Logger.Warning(e.Message + e.StackTrace);
            }
        }

        /// <summary>
        /// 沪深B股初始化数据
        /// </summary>
        private void InitAllBStockPageViewModel()
        {
            // The columns appear in list order, starting with the zero field at width 60 and then
            // code and name. The grid type is NO_NUMER. Rows start ordered by rise_percentage
            // descending, so the largest gainer comes first.
            StockBSecurityGridViewModel.InitData(_displayQuoteFieldsForSHSZB, Blocks.sh_sz_b, QuoteFields.rise_percentage, Privotec.Sdk.GRID_TYPE.NO_NUMER, SortOrder.descending);
        }
    }
}
