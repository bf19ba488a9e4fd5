/*
 * Holds two bond grids: one fixed on the kezhuan_bonds block in the EXPAND layout and one starting
 * on guo_bonds in the INDUSTRY layout, both sorted by rise_percentage descending. Selecting a
 * block tag retargets only the second grid, so the first always shows the same block.
 */
using Avalonia.Collections;
using DynamicData;
using Privotec.Core;
using Privotec.Sdk;
using DrabeTia.Glue;
using DrabeTia.Util;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using DrabeTia.Util.Inherit;

namespace DrabeTia.Page.ViewModels.PageViewModels
{
    /// <summary>
    /// Builds both grids as BondSecurityGridViewModel instances, so either one can take that
    /// class's local sort for the special fields and its industry lookup. The command, grid
    /// properties and tag list are public so a view can bind to them. The only state the two grids
    /// share is this page; each keeps its own block, columns and sort.
    /// </summary>
    public class BondsPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Columns for the convertible-bond grid: 21 entries, 60 wide for the first, 150 for the
        /// name and 100 for the rest. Entries without DisplayName leave it unset. Because
        /// ZGIndustry is included, BondSecurityGridViewModel's industry lookup can run for this
        /// grid. ZGJC, ZGZF, ZGJZ, ZGYJ, QQJZ and TLKJ are also present, and sorting by any of them
        /// fetches and sorts the whole block locally on every page request.
        /// </summary>
        private readonly List<DataField> _displayQuoteFieldsForKeZhuanBonds = new()
        {
            new DataField() { Field = QuoteFields.zero, TextAlignment = "Left", Width = 60 },
            new DataField() { Field = QuoteFields.full_code, TextAlignment = "Left", Width = 100 },
            new DataField() { Field = QuoteFields.security_name, TextAlignment = "Left", Width = 150 },
            new DataField() { Field = QuoteFields.latest, TextAlignment = "Right", Width = 100, DisplayName = "现价" },
            new DataField() { Field = QuoteFields.rise_percentage, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.ZGJC, TextAlignment = "Right", Width = 100, DisplayName = "正股简称" },
            new DataField() { Field = QuoteFields.ZGZF, TextAlignment = "Right", Width = 100, DisplayName = "正股涨幅%" },
            new DataField() { Field = QuoteFields.ZGIndustry, TextAlignment = "Right", Width = 100, DisplayName = "正股行业" },
            new DataField() { Field = QuoteFields.GZJG, TextAlignment = "Right", Width = 100, DisplayName = "转股价格" },
            new DataField() { Field = QuoteFields.ZGJZ, TextAlignment = "Right", Width = 100, DisplayName = "转股价值" },
            new DataField() { Field = QuoteFields.ZGYJ, TextAlignment = "Right", Width = 100, DisplayName = "转股溢价率" },
            new DataField() { Field = QuoteFields.futures_rise_one_minutes, TextAlignment = "Right", Width = 100, DisplayName = "1分钟涨速%" },
            new DataField() { Field = QuoteFields.amplitude, TextAlignment = "Right", Width = 100, DisplayName = "振幅%" },
            new DataField() { Field = QuoteFields.transaction_amount, TextAlignment = "Right", Width = 100, DisplayName = "成交额" },
            new DataField() { Field = QuoteFields.CZJZ, TextAlignment = "Right", Width = 100, DisplayName = "纯债价值" },
            new DataField() { Field = QuoteFields.QQJZ, TextAlignment = "Right", Width = 100, DisplayName = "期权价值" },
            new DataField() { Field = QuoteFields.TLKJ, TextAlignment = "Right", Width = 100, DisplayName = "套利空间" },
            new DataField() { Field = QuoteFields.PZ, TextAlignment = "Right", Width = 100, DisplayName = "评级" },
            new DataField() { Field = QuoteFields.ZQYE, TextAlignment = "Right", Width = 100, DisplayName = "债券余额" },
            new DataField() { Field = QuoteFields.GM, TextAlignment = "Right", Width = 100, DisplayName = "债券规模" },
            new DataField() { Field = QuoteFields.ZGQSR, TextAlignment = "Right", Width = 100, DisplayName = "转股起始日" },
        };
        /// <summary>
        /// Columns for the general bond grid: 17 entries with the same width scheme. This list has
        /// no ZGIndustry, so the industry lookup, which runs only when that field is requested,
        /// does not fire for these columns. None of the six special sort fields appear either.
        /// </summary>
        private readonly List<DataField> _displayQuoteFieldsForBonds = new()
        {
            new DataField() { Field = QuoteFields.zero, TextAlignment = "Left", Width = 60 },
            new DataField() { Field = QuoteFields.full_code, TextAlignment = "Left", Width = 100 },
            new DataField() { Field = QuoteFields.security_name, TextAlignment = "Left", Width = 150 },
            new DataField() { Field = QuoteFields.Interest, TextAlignment = "Left", Width = 100, DisplayName = "利率" },
            new DataField() { Field = QuoteFields.YJLX, TextAlignment = "Left", Width = 100, DisplayName = "利息" },
            new DataField() { Field = QuoteFields.rise_percentage, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.latest, TextAlignment = "Right", Width = 100, DisplayName = "现价" },
            new DataField() { Field = QuoteFields.transaction_volume, TextAlignment = "Right", Width = 100, DisplayName = "成交量" },
            new DataField() { Field = QuoteFields.prev_close, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.open, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.high, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.low, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.bid_price_1, TextAlignment = "Right", Width = 100, DisplayName = "买价" },
            new DataField() { Field = QuoteFields.ask_price_1, TextAlignment = "Right", Width = 100, DisplayName = "卖价" },
            new DataField() { Field = QuoteFields.transaction_amount, TextAlignment = "Right", Width = 100 },
            new DataField() { Field = QuoteFields.bid_count_1, TextAlignment = "Right", Width = 100, DisplayName = "买量" },
            new DataField() { Field = QuoteFields.ask_count_1, TextAlignment = "Right", Width = 100, DisplayName = "卖量" },
        };

        /// <summary>
        /// Each tag pairs a display label with a block, and only the first passes a third argument
        /// of true. The kezhuan_bonds tag leads the list, but BlockChangedHandle ignores that
        /// block. Choosing it therefore leaves the second grid on whatever block it last showed.
        /// </summary>
        public PrivotecObservableCollection<DrabeTia.Widgets.BlockTagModel> BondsThridBlockList { get; set; } =
            new PrivotecObservableCollection<Widgets.BlockTagModel>()
            {
                new("可转债", Privotec.Core.Blocks.kezhuan_bonds, true),
                new("国债", Privotec.Core.Blocks.guo_bonds),
                new("回购", Privotec.Core.Blocks.huigou_bonds),
                new("贴债", Privotec.Core.Blocks.tie_bonds),
                new("地方债", Privotec.Core.Blocks.difang_bonds),
                new("企业债", Privotec.Core.Blocks.qiye_bonds),
            };

        /// <summary>
        /// Assigned once in the constructor; the block stays kezhuan_bonds because
        /// BlockChangedHandle never touches this grid.
        /// </summary>
        public SecurityGridViewModel KeZhuanBondsSecurityGridViewModel { get; private set; }
        /// <summary>
        /// The only grid whose RequestBlock changes after startup.
        /// </summary>
        public SecurityGridViewModel BondsSecurityGridViewModel { get; private set; }
        public ReactiveCommand<Block, Unit> BlockChangedCommand { get; private set; }

        public BondsPageViewModel()
        {
            // Created before the grids exist. A call at this point would reach a null grid, and
            // the handler's catch would log that as a warning instead of letting it throw.
            BlockChangedCommand = ReactiveCommand.Create<Block>(BlockChangedHandle);
            // Separate instances, so setting RequestBlock on one never changes the other.
            KeZhuanBondsSecurityGridViewModel = new SecurityGridViewModels.BondSecurityGridViewModel();
            BondsSecurityGridViewModel = new SecurityGridViewModels.BondSecurityGridViewModel();
            // Must run after both grids are assigned, since it calls InitData on each.
            InitAllBStockPageViewModel();
        }

        /// <summary>
        /// The kezhuan_bonds block is ignored here because it already has its own grid; any other
        /// block becomes the RequestBlock of BondsSecurityGridViewModel, and a failure is logged as
        /// a warning with its stack trace.
        /// </summary>
        public void BlockChangedHandle(Block block)
        {
            try
            {
                if (block != Privotec.Core.Blocks.kezhuan_bonds)
                {
                    // Only the block changes here. The columns, sort field, order and layout given
                    // at startup stay as they were.
                    BondsSecurityGridViewModel.RequestBlock = block;
                }
            }
            catch (Exception ex)
            {
                // The stack trace follows the message directly, with no separator between them.
                Privotec.Core.Protocols.Logger.Warning($"{ex.Message}{ex.StackTrace}", true);
            }
        }

        /// <summary>
        /// Sets up both bond grids, each with its own display field list, so the two grids can show
        /// different columns.
        /// </summary>
        private void InitAllBStockPageViewModel()
        {
            // Starts on kezhuan_bonds with the EXPAND layout, sorted by rise_percentage from
            // highest to lowest.
            KeZhuanBondsSecurityGridViewModel.InitData(_displayQuoteFieldsForKeZhuanBonds,
                Privotec.Core.Blocks.kezhuan_bonds, Privotec.Core.QuoteFields.rise_percentage, GRID_TYPE.EXPAND,
                SortOrder.Descending);

            // Starts on guo_bonds, the same block as the second tag, using the INDUSTRY layout.
            // The sort field and order match the first grid.
            BondsSecurityGridViewModel.InitData(_displayQuoteFieldsForBonds,
                Privotec.Core.Blocks.guo_bonds, Privotec.Core.QuoteFields.rise_percentage, GRID_TYPE.INDUSTRY,
                SortOrder.Descending);
        }
    }
}
