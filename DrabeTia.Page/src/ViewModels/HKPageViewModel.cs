/*
 * Shows Hong Kong stocks in a single quote grid. The constructor creates the grid view model and
 * at once initializes it with a fixed column list, the all-HK block and a descending sort on
 * percentage rise.
 */
using DynamicData;
using Privotec.Core;
using Privotec.Sdk;
using DrabeTia.Glue;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DrabeTia.Page.ViewModels
{
    public class HKPageViewModel: ViewModelBase
    {
        /// <summary>
        /// Assigned once in the constructor; the private setter lets outside code bind to it but
        /// not replace it.
        /// </summary>
        public SecurityGridViewModel HkSecurityGridViewModel { get; private set; }
        /// <summary>
        /// Column layout for the grid, read only by the constructor. Code and name are
        /// left-aligned, with the name column widened to 150, and the rest are right-aligned at
        /// width 100. DisplayName overrides appear on the price, rise-speed, turnover, amplitude
        /// and 5-, 10- and 20-day rise columns.
        /// </summary>
        private readonly List<DataField> _displayQuoteFieldsForHK = new List<DataField>()
        {
            new DataField { Field = QuoteFields.zero, TextAlignment = "Left", Width = 60},
            new DataField { Field = QuoteFields.full_code, TextAlignment = "Left", Width = 100 },
            new DataField { Field = QuoteFields.security_name, TextAlignment = "Left", Width = 150 },
            new DataField { Field = QuoteFields.rise_percentage, TextAlignment = "Right", Width = 100 },
            new DataField { Field = QuoteFields.latest, TextAlignment = "Right", Width = 100, DisplayName = "现价"},
            new DataField { Field = QuoteFields.rise_amount, TextAlignment = "Right", Width = 100},
            new DataField { Field = QuoteFields.volume_ratio, TextAlignment = "Right", Width = 100},
            new DataField { Field = QuoteFields.rise_per_five_minutes, TextAlignment = "Right", Width = 100, DisplayName = "涨速%"},
            new DataField { Field = QuoteFields.market_capitalization, TextAlignment = "Right", Width = 100},
            new DataField { Field = QuoteFields.LTSZ, TextAlignment = "Right", Width = 100},
            new DataField { Field = QuoteFields.transaction_amount, TextAlignment = "Right", Width = 100},
            new DataField { Field = QuoteFields.turnover_rate, TextAlignment = "Right", Width = 100, DisplayName = "换手%"},
            new DataField { Field = QuoteFields.amplitude, TextAlignment = "Right", Width = 100, DisplayName = "振幅%"},
            new DataField { Field = QuoteFields.price_to_earning_ratio_new, TextAlignment = "Right", Width = 100},
            new DataField { Field = QuoteFields.high, TextAlignment = "Right", Width = 100},
            new DataField { Field = QuoteFields.low, TextAlignment = "Right", Width = 100},
            new DataField { Field = QuoteFields.open, TextAlignment = "Right", Width = 100},
            new DataField { Field = QuoteFields.prev_close, TextAlignment = "Right", Width = 100},
            new DataField { Field = QuoteFields.out_volume, TextAlignment = "Right", Width = 100},
            new DataField { Field = QuoteFields.new_in_volume, TextAlignment = "Right", Width = 100},
            new DataField { Field = QuoteFields.ZHANGDIFU_5D, TextAlignment = "Right", Width = 100, DisplayName = "5日涨幅%"},
            new DataField { Field = QuoteFields.ZHANGDIFU_10D, TextAlignment = "Right", Width = 100, DisplayName = "10日涨幅%"},
            new DataField { Field = QuoteFields.ZHANGDIFU_20D, TextAlignment = "Right", Width = 100, DisplayName = "20日涨幅%"},
        };
        public HKPageViewModel()
        {
            HkSecurityGridViewModel = new SecurityGridViewModel();
            // The columns are passed in together with the block, so the grid has its layout from
            // the first call. Sorting on rise_percentage with SortOrder.Descending puts the
            // highest percentage rise first.
            HkSecurityGridViewModel.InitData(_displayQuoteFieldsForHK, Blocks.hk_all ,QuoteFields.rise_percentage, GRID_TYPE.HK_GRID_LIST, SortOrder.Descending);
        }
    }
}
