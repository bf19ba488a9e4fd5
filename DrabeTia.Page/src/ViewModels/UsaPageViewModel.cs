/*
 * Sets up the view model behind a page listing US securities. It owns one SecurityGridViewModel
 * and, while being constructed, hands it a fixed column layout, the all_usa block, a grid type and
 * a descending sort on rise_percentage. All setup runs in the constructor, so the grid is
 * configured before any caller can read UsaSecurityGridViewModel.
 */
using Privotec.Core;
using Privotec.Sdk;
using DrabeTia.Glue;
using System.Collections.Generic;

namespace DrabeTia.Page.ViewModels
{
    public class UsaPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Created and initialized in the constructor; because the setter is public, a grid
        /// assigned here later would not have received that InitData call.
        /// </summary>
        public SecurityGridViewModel UsaSecurityGridViewModel { get; set; }

        /// <summary>
        /// Column layout passed to the grid, where each entry pairs a quote field with an alignment
        /// and a width. Text columns are left-aligned and numeric ones right-aligned. Only some
        /// entries set DisplayName; the rest leave it unset. Field initializers run before the
        /// constructor body, so this list is already complete when InitData receives it.
        /// </summary>
        private readonly List<DataField> _displayQuoteFieldsForUSA = new List<DataField>()
        {
            new DataField(){Field = QuoteFields.zero, TextAlignment = "Left", Width = 60},
            new DataField(){Field = QuoteFields.full_code, TextAlignment = "Left", Width = 100},
            new DataField(){Field = QuoteFields.security_name, TextAlignment = "Left", Width = 150},
            new DataField(){Field = QuoteFields.rise_percentage, TextAlignment = "Right", Width = 100},
            new DataField(){Field = QuoteFields.latest, TextAlignment = "Right", Width = 100, DisplayName = "现价"},
            new DataField(){Field = QuoteFields.rise_amount, TextAlignment = "Right", Width = 100},
            new DataField(){Field = QuoteFields.volume_ratio, TextAlignment = "Right", Width = 100},
            new DataField(){Field = QuoteFields.rise_per_five_minutes, TextAlignment = "Right", Width = 100, DisplayName = "涨速%"},
            new DataField(){Field = QuoteFields.market_capitalization, TextAlignment = "Right", Width = 100},
            new DataField(){Field = QuoteFields.LTSZ, TextAlignment = "Right", Width = 100},
            new DataField(){Field = QuoteFields.transaction_amount, TextAlignment = "Right", Width = 100},
            new DataField(){Field = QuoteFields.turnover_rate, TextAlignment = "Right", Width = 100, DisplayName = "换手%"},
            new DataField(){Field = QuoteFields.amplitude, TextAlignment = "Right", Width = 100, DisplayName = "振幅%"},
            new DataField(){Field = QuoteFields.price_to_earning_ratio_new, TextAlignment = "Right", Width = 100},
            new DataField(){Field = QuoteFields.high, TextAlignment = "Right", Width = 100},
            new DataField(){Field = QuoteFields.low, TextAlignment = "Right", Width = 100},
            new DataField(){Field = QuoteFields.open, TextAlignment = "Right", Width = 100},
            new DataField(){Field = QuoteFields.prev_close, TextAlignment = "Right", Width = 100},
            new DataField(){Field = QuoteFields.out_volume, TextAlignment = "Right", Width = 100},
            new DataField(){Field = QuoteFields.in_volume, TextAlignment = "Right", Width = 100},
            new DataField(){Field = QuoteFields.ZHANGDIFU_5D, TextAlignment = "Right", Width = 100, DisplayName = "5日涨幅%"},
            new DataField(){Field = QuoteFields.ZHANGDIFU_10D, TextAlignment = "Right", Width = 100, DisplayName = "10日涨幅%"},
            new DataField(){Field = QuoteFields.ZHANGDIFU_20D, TextAlignment = "Right", Width = 100, DisplayName = "20日涨幅%"},
        };

        public UsaPageViewModel()
        {
            // The grid has to be created before InitData can be called on it.
            UsaSecurityGridViewModel = new SecurityGridViewModel();
            // Arguments are the column list, the all_usa block, rise_percentage as the sort field,
            // the OTHERPAGEUSA grid type and SortOrder.DESC, which asks for larger rise_percentage
            // values to come first.
            UsaSecurityGridViewModel.InitData(_displayQuoteFieldsForUSA,
                Blocks.all_usa,
                QuoteFields.rise_percentage,
                GRID_TYPE.OTHERPAGEUSA,
                SortOrder.DESC);
        }
    }
}
