/*
 * Holds the grid of B shares and the AllBThridBlockList of block tags shown with it.
 * InitAllBStockPageViewModel starts the grid on the sh_sz_b block with the SHSZB display fields,
 * sorted by rise_percentage descending. Choosing a tag later changes only the grid's RequestBlock,
 * so the fields and sort stay as they were.
 */
using Avalonia.Collections;
using Avalonia.Threading;
using DynamicData;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using Privotec.SelfStock.Common;
using DrabeTia.Glue;
using DrabeTia.Util;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Timers;
using DrabeTia.Util.Inherit;

namespace DrabeTia.Page.ViewModels.PageViewModels
{
    public class AllBStockPageViewModel : ViewModelBase
    {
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

        public PrivotecObservableCollection<DrabeTia.Widgets.BlockTagModel> AllBThridBlockList { get; set; } = new PrivotecObservableCollection<Widgets.BlockTagModel>()
        {
            new Widgets.BlockTagModel("全部B股", Blocks.sh_sz_b, true),
            new Widgets.BlockTagModel("沪市B股", Blocks.sh_b, false),
            new Widgets.BlockTagModel("深市B股", Blocks.sz_b, false),
        };
        public SecurityGridViewModel StockBSecurityGridViewModel { get; private set; }
        public ReactiveCommand<Block, Unit> BlockChangedCommand { get; private set; }

        public AllBStockPageViewModel()
        {
            BlockChangedCommand = ReactiveCommand.Create<Block>(BlockChangedHandle);
            StockBSecurityGridViewModel = new SecurityGridViewModel();
            InitAllBStockPageViewModel();
        }

        public void SelectedThridBlock(Block block)
        {
            BlockChangedHandle(block);
        }

        /// <summary>
        /// A failure while setting RequestBlock is logged as a warning with its message and stack
        /// trace instead of being thrown to the caller.
        /// </summary>
        public void BlockChangedHandle(Block block)
        {
            try
            {
                StockBSecurityGridViewModel.RequestBlock = block;
            }
            catch (Exception ex)
            {
                Logger.Warning($"{ex.Message}{ex.StackTrace}", true);
            }
        }

        private void InitAllBStockPageViewModel()
        {
            StockBSecurityGridViewModel.InitData(_displayQuoteFieldsForSHSZB,
                    Privotec.Core.Blocks.sh_sz_b, Privotec.Core.QuoteFields.rise_percentage, GRID_TYPE.NO_NUMER, SortOrder.Descending);
        }
    }
}
