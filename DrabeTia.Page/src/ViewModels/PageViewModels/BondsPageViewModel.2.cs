/*
 * Backs a bonds page with two security grids: one fixed on the convertible-bond block, and one
 * whose block follows the tag the user picks. The constructor wires the block-change command,
 * creates both grids as BondSecurityGridViewModel instances, then gives each its own columns,
 * starting block, grid type and a descending sort on rise percentage. Picking a tag runs
 * BlockChangedHandle, which retargets only the second grid. Errors while switching are logged as
 * warnings rather than thrown out of the command.
 */
using System;
using System.Collections.Generic;
using Avalonia.Controls;
using ReactiveUI;
using System.Collections.ObjectModel;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Core.Common.Protocol;
using Privotec.Core.ParameterModels.Request;
using DrabeTia.Widgets;
using DrabeTia.UI.Avalonia;
using System.Collections.Generic;
using DrabeTia.Util;
using DrabeTia.Glue;
using DrabeTia.Resources.Constants;
using DrabeTia.Resources.Utilities;
using DrabeTia.Resources.Extensions;
using System.Text.Json;
using System.Text.Encodings.Web;
using System.Text.Unicode;
using Avalonia.Input;
using Avalonia.Rendering;
using System.Runtime.Versioning;
using System.Reactive;
using Privotec.Core.Blocks;
using AvaloniaControls = Avalonia.Controls;
using Avalonia.Layout;
using System.ComponentModel;
using Privotec.Core.Common.Protocols;
using Avalonia.Interactivity;
using Privotec.Api.Quotes;
using Privotec.Core.Common;
using DrabeTia.Page.ViewModels.SecurityGridViewModels;

namespace DrabeTia.Page.ViewModels.PageViewModels
{
    public class BondsPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Grid that stays on Blocks.kezhuan_bonds for its whole life, because BlockChangedHandle
        /// never changes its block.
        /// </summary>
        public SecurityGridViewModel? KeZhuanBondsSecurityGridViewModel { get; private set; }

        /// <summary>
        /// Grid that shows whichever non-convertible bond block was picked last, starting on
        /// Blocks.guo_bonds.
        /// </summary>
        public SecurityGridViewModel? BondsSecurityGridViewModel { get; private set; }

        public ReactiveCommand<Block, Unit>? BlockChangedCommand { get; private set; }

        /// <summary>
        /// Tags offered for switching blocks. The convertible-bond entry matches the grid fixed on
        /// that block. Each of the others is passed to BondsSecurityGridViewModel when picked.
        /// </summary>
        public ObservableCollection<BlockTagModel> BondsThridBlockList { get; set; } = new ObservableCollection<BlockTagModel>() {

                new ("可转债",Blocks.kezhuan_bonds,true),
                new ("国债",Blocks.guo_bonds),
                new ("回购",Blocks.huigou_bonds),
                new ("贴债",Blocks.tie_bonds),
                new ("地方债",Blocks.difang_bonds),
                new ("企业债",Blocks.qiye_bonds),

         };

        /// <summary>
        /// Column layout for the convertible-bond grid, in display order. Entries with DisplayName
        /// set give their own header text. The first column uses QuoteFields.zero with a narrower
        /// width of 60.
        /// </summary>
        private readonly List<DataField> _displayQuoteFieldsForKeZhuanBonds = new() {
           new DataField() { Field = QuoteFields.zero, TextAlignment = "Left", Width = 60},
           new DataField() { Field = QuoteFields.full_code, TextAlignment = "Left", Width = 100 },
           new DataField() { Field = QuoteFields.security_name, TextAlignment = "Left", Width = 150  },
           new DataField() { Field = QuoteFields.latest, TextAlignment = "Right", Width = 100,DisplayName="现价" },
           new DataField() { Field = QuoteFields.rise_percentage, TextAlignment = "Right", Width = 100  },
           new DataField() { Field = QuoteFields.ZGJC, TextAlignment = "Right", Width = 100,DisplayName="正股简称" },
           new DataField() { Field = QuoteFields.ZGZF, TextAlignment = "Right", Width = 100,DisplayName="正股涨幅%" },
           new DataField() { Field = QuoteFields.ZGIndustry, TextAlignment = "Right", Width = 100,DisplayName="正股行业" },
           new DataField() { Field = QuoteFields.GZJG, TextAlignment = "Right", Width = 100,DisplayName="转股价格" },
           new DataField() { Field = QuoteFields.ZGJZ, TextAlignment = "Right", Width = 100 ,DisplayName="转股价值"},
           new DataField() { Field = QuoteFields.ZGYJ, TextAlignment = "Right", Width = 100,DisplayName="转股溢价率" },
           new DataField() { Field = QuoteFields.futures_rise_one_minutes, TextAlignment = "Right", Width = 100,DisplayName="1分钟涨速%" },
           new DataField() { Field = QuoteFields.amplitude, TextAlignment = "Right", Width = 100,DisplayName="振幅%" },
           new DataField() { Field = QuoteFields.transaction_amount, TextAlignment = "Right", Width = 100,DisplayName="成交额" },
           new DataField() { Field = QuoteFields.CZJZ, TextAlignment = "Right", Width = 100,DisplayName="纯债价值" },
           new DataField() { Field = QuoteFields.QQJZ, TextAlignment = "Right", Width = 100,DisplayName="期权价值" },
           new DataField() { Field = QuoteFields.TLKJ, TextAlignment = "Right", Width = 100,DisplayName="套利空间" },
           new DataField() { Field = QuoteFields.PZ, TextAlignment = "Right", Width = 100,DisplayName="评级" },
           new DataField() { Field = QuoteFields.ZQYE, TextAlignment = "Right", Width = 100,DisplayName="债券余额" },
           new DataField() { Field = QuoteFields.GM, TextAlignment = "Right", Width = 100,DisplayName="债券规模" },
           new DataField() { Field = QuoteFields.ZGQSR, TextAlignment = "Right", Width = 100,DisplayName="转股起始日" },

        };

        /// <summary>
        /// Column layout for the general bond grid. It is used for every bond block that grid
        /// shows, since switching tags changes only its block, not its columns.
        /// </summary>
        private readonly List<DataField> _displayQuoteFieldsForBonds = new() {
           new DataField() { Field = QuoteFields.zero, TextAlignment = "Left", Width = 60},
           new DataField() { Field = QuoteFields.full_code, TextAlignment = "Left", Width = 100 },
           new DataField() { Field = QuoteFields.security_name, TextAlignment = "Left", Width = 150  },
           new DataField() { Field = QuoteFields.Interest, TextAlignment = "Left", Width = 100,DisplayName="利率" },
           new DataField() { Field = QuoteFields.YJLX, TextAlignment = "Left", Width = 100,DisplayName="利息" },
           new DataField() { Field = QuoteFields.rise_percentage, TextAlignment = "Right", Width = 100  },
           new DataField() { Field = QuoteFields.latest, TextAlignment = "Right", Width = 100 ,DisplayName="现价"},
           new DataField() { Field = QuoteFields.transaction_volume, TextAlignment = "Right", Width = 100 ,DisplayName="成交量"},
           new DataField() { Field = QuoteFields.prev_close, TextAlignment = "Right", Width = 100 },
           new DataField() { Field = QuoteFields.open, TextAlignment = "Right", Width = 100,},
           new DataField() { Field = QuoteFields.high, TextAlignment = "Right", Width = 100,},
           new DataField() { Field = QuoteFields.low, TextAlignment = "Right", Width = 100 },
           new DataField() { Field = QuoteFields.bid_price_1, TextAlignment = "Right", Width = 100 ,DisplayName="买价"},
           new DataField() { Field = QuoteFields.ask_price_1, TextAlignment = "Right", Width = 100 ,DisplayName="卖价"},
           new DataField() { Field = QuoteFields.transaction_amount, TextAlignment = "Right", Width = 100 },
           new DataField() { Field = QuoteFields.bid_count_1, TextAlignment = "Right", Width = 100,DisplayName="买量" },
           new DataField() { Field = QuoteFields.ask_count_1, TextAlignment = "Right", Width = 100,DisplayName="卖量" },

         };

        public BondsPageViewModel()
        {
            // The command passes the Block bound by the view straight to BlockChangedHandle.
            BlockChangedCommand = ReactiveCommand.Create<Block>(BlockChangedHandle);

            // Both grids must exist before InitAllBStockPageViewModel runs, since that method
            // calls InitData on each one directly.
            KeZhuanBondsSecurityGridViewModel = new BondSecurityGridViewModel();

            BondsSecurityGridViewModel = new BondSecurityGridViewModel();

            InitAllBStockPageViewModel();

        }

        public void BlockChangedHandle(Block block)
        {
            try
            {
                // Picking the convertible-bond tag changes nothing here, because its grid already
                // holds that block. Any other block replaces RequestBlock on the general grid. For
                // example, picking Blocks.qiye_bonds moves BondsSecurityGridViewModel to that
                // block, while KeZhuanBondsSecurityGridViewModel keeps Blocks.kezhuan_bonds.
                if (block != Blocks.kezhuan_bonds)
                {
                    BondsSecurityGridViewModel.RequestBlock = block;
                }

            }
            catch (Exception ex)
            {
                // Any exception from setting RequestBlock is caught and logged with its stack
                // trace, so a failed switch does not escape the command.
                Logger.Warning(ex.Message + ex.StackTrace, true);
            }

        }

        /// <summary>
        /// Each grid gets its columns, starting block, default sort field, grid type and sort
        /// order. The two calls differ in layout, block and grid type.
        /// </summary>
        private void InitAllBStockPageViewModel()
        {
            KeZhuanBondsSecurityGridViewModel.InitData(_displayQuoteFieldsForKeZhuanBonds, Blocks.kezhuan_bonds, QuoteFields.rise_percentage, Privotec.Sdk.GRID_TYPE.KE_ZHUANZHAI_BASIC, SortOrder.DESC);
            // The general grid starts on Blocks.guo_bonds, which matches the second tag in
            // BondsThridBlockList.
            BondsSecurityGridViewModel.InitData(_displayQuoteFieldsForBonds, Blocks.guo_bonds, QuoteFields.rise_percentage, Privotec.Sdk.GRID_TYPE.  GUOZAI_BASIC, SortOrder.DESC);
        }
    }
}
