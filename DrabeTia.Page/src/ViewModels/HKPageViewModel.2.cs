/*
 * Builds the view model behind an HK securities grid. It hands a fixed list of column definitions,
 * with the hk_all block, a rise_percentage sort key, the order_hk grid type and PositiveOrder, to
 * a single SecurityGridViewModel during construction. After that the class adds no logic of its
 * own and only exposes that grid through HkSecurityGridViewModel.
 */
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Sdk;
using DrabeTia.Glue;
using ReactiveUI;
using System.Collections.Generic;

namespace DrabeTia.Page.ViewModels
{
    public class HKPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Column layout for the grid, in list order. Each of the 23 entries names a quote field,
        /// an alignment and a fixed width: 60 for zero, 150 for security_name and 100 for the rest,
        /// 2310 in total. Seven entries also set DisplayName. This is a field initializer, so it
        /// runs before the constructor body and the list is complete when InitData receives it.
        /// </summary>
        private readonly List<DataField> _displayQuoteFieldsForHK = new List<DataField>
    {
        new DataField { Field = QuoteFields.zero, TextAlignment="Left", Width = 60 },
        new DataField { Field = QuoteFields.full_code, TextAlignment="Left", Width = 100 },
        new DataField { Field = QuoteFields.security_name, TextAlignment="Left", Width = 150 },
        new DataField { Field = QuoteFields.rise_percentage, TextAlignment="Right", Width = 100 },
        new DataField { Field = QuoteFields.latest, DisplayName = "现价", TextAlignment="Right", Width = 100 },
        new DataField { Field = QuoteFields.rise_amount, TextAlignment="Right", Width = 100 },
        new DataField { Field = QuoteFields.volume_ratio, TextAlignment="Right", Width = 100 },
        new DataField { Field = QuoteFields.rise_per_five_minutes, DisplayName = "涨速%",TextAlignment="Right", Width = 100 },
        new DataField { Field = QuoteFields.market_capitalization, TextAlignment="Right", Width = 100 },
        new DataField { Field = QuoteFields.LTSZ, TextAlignment="Right", Width = 100 },
        new DataField { Field = QuoteFields.transaction_amount, TextAlignment="Right", Width = 100 },
        new DataField { Field = QuoteFields.turnover_rate, DisplayName = "换手%", TextAlignment="Right", Width = 100 },
        new DataField { Field = QuoteFields.amplitude, DisplayName = "振幅%", TextAlignment="Right", Width = 100 },
        new DataField { Field = QuoteFields.price_to_earning_ratio_new, TextAlignment="Right", Width = 100 },
        new DataField { Field = QuoteFields.high, TextAlignment="Right", Width = 100 },
        new DataField { Field = QuoteFields.low, TextAlignment="Right", Width = 100 },
        new DataField { Field = QuoteFields.open, TextAlignment="Right", Width = 100 },
        new DataField { Field = QuoteFields.prev_close, TextAlignment="Right", Width = 100 },
        new DataField { Field = QuoteFields.out_volume, TextAlignment="Right", Width = 100 },
        new DataField { Field = QuoteFields.new_in_volume, TextAlignment="Right", Width = 100 },
        new DataField { Field = QuoteFields.ZHANGDIFU_5D, DisplayName = "5日涨幅%",TextAlignment="Right", Width = 100 },
        new DataField { Field = QuoteFields.ZHANGDIFU_10D, DisplayName = "10日涨幅%",TextAlignment="Right", Width = 100 },
        new DataField { Field = QuoteFields.ZHANGDIFU_20D, DisplayName = "20日涨幅%",TextAlignment="Right", Width = 100 }
    };
        public HKPageViewModel()
        {
            // The grid is created and initialised in the constructor, so the property is non-null
            // as soon as the view model exists. The fourth argument is positional between named
            // ones, which C# accepts only because it sits at its declared position.
            this.HkSecurityGridViewModel = new SecurityGridViewModel();
            this.HkSecurityGridViewModel.InitData(
                columnsFieldsDefined: _displayQuoteFieldsForHK,
                block: Blocks.hk_all,
                sortKey: QuoteFields.rise_percentage,
                GRID_TYPE.order_hk,
                sortOrder: SortOrder.PositiveOrder);
        }

        #region property : HkSecurityGridViewModel

        /// <summary>
        /// The setter is private and only the constructor assigns the property, so a binding view
        /// sees one grid instance for the view model's lifetime.
        /// </summary>
        public SecurityGridViewModel HkSecurityGridViewModel { get; private set; }

        #endregion
    }
}
