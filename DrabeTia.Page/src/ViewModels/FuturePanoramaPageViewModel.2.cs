/*
 * Builds the six grids of a futures overview page as soon as the page is constructed: three
 * domestic commodity exchanges, financial futures, foreign futures and crude oil. Each grid is
 * created and then given a column list, a block, a grid type and the sort field
 * futures_rise_percentage in descending order. The three domestic grids share one column list and
 * one grid type and differ only by block. The crude-oil grid is not tied to an exchange block. It
 * uses local_securities and is handed a fixed list of three contracts instead.
 */
using Privotec.Core;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using DrabeTia.Page.Interfaces;
using Privotec.Sdk;
using ReactiveUI;
using System.Collections.Generic;

namespace DrabeTia.Page.ViewModels
{
    public class FuturePanoramaPageViewModel : ViewModelBase
    {
        /// <summary>
        /// 上期-期现
        /// </summary>
        public SecurityGridViewModel ShangHaiFutureGridViewMode { get; private set;}

        /// <summary>
        /// 郑州 - 期现
        /// </summary>
        public SecurityGridViewModel ZhengZhouFutureGridViewMode { get; private set; }

        /// <summary>
        /// 大连-期现
        /// </summary>
        public SecurityGridViewModel DalianFutureGridViewMode { get; private set; }

        /// <summary>
        /// 金融-期现
        /// </summary>
        public SecurityGridViewModel FinancialFutureGridViewMode { get; private set; }

        /// <summary>
        /// 国际-期现
        /// </summary>
        public SecurityGridViewModel ForeignFutureGridViewMode { get; private set; }

        /// <summary>
        /// 原油 - 期现
        /// </summary>
        public SecurityGridViewModel OilFutureGridViewMode { get; private set; }

        /// <summary>
        /// Column set for the three domestic commodity grids, and the same list instance goes to
        /// all three InitData calls. The name column is 120 wide, the position columns 103 and the
        /// other columns 91.
        /// </summary>
        public readonly List<DataField> _displayQuoteFieldsForShangPin = new List<DataField>()
        {
            new DataField{Field=QuoteFields.security_name, TextAlignment="Left",Width=120,},
            new DataField{Field=QuoteFields.latest, TextAlignment="Right",Width=91,DisplayName="现价"},
            new DataField{Field=QuoteFields.futures_rise_percentage, TextAlignment="Right",Width=91},
            new DataField{Field=QuoteFields.futures_rise_amount, TextAlignment="Right",Width=91},
            new DataField{Field=QuoteFields.position, TextAlignment="Right",Width=103},
            new DataField{Field=QuoteFields.position_increase_daily, TextAlignment="Right",Width=103},
            new DataField{Field=QuoteFields.transaction_amount, TextAlignment="Right",Width=91},
            new DataField{Field=QuoteFields.transaction_volume,TextAlignment="Right",Width=91,DisplayName="总手"},

        };
        /// <summary>
        /// Financial grid columns: a shorter set with no position or volume columns. It ends with a
        /// basis column labelled 基差, taken from futures_price_diff.
        /// </summary>
        public readonly List<DataField> _displayQuoteFieldsForFinancial = new List<DataField>
        {
            new DataField{Field=QuoteFields.security_name, TextAlignment="Left",Width=120,},
            new DataField{Field=QuoteFields.latest, TextAlignment="Right",Width=91,DisplayName="现价"},
            new DataField{Field=QuoteFields.futures_rise_percentage, TextAlignment="Right",Width=91,DisplayName="涨幅(结)"},
            new DataField{Field=QuoteFields.futures_rise_amount, TextAlignment="Right",Width=91},
            new DataField{Field=QuoteFields.futures_price_diff, TextAlignment="Right",Width=91,DisplayName="基差"}
        };
        /// <summary>
        /// Foreign grid columns: the same as the domestic set but without the daily position
        /// change.
        /// </summary>
        public readonly List<DataField> _displayQuoteFieldsForForeign = new List<DataField>
        {
            new DataField{Field=QuoteFields.security_name, TextAlignment="Left",Width=120,},
            new DataField{Field=QuoteFields.latest, TextAlignment="Right",Width=91,DisplayName="现价"},
            new DataField{Field=QuoteFields.futures_rise_percentage, TextAlignment="Right",Width=91},
            new DataField{Field=QuoteFields.futures_rise_amount, TextAlignment="Right",Width=91},
            new DataField{Field=QuoteFields.position, TextAlignment="Right",Width=103},
            new DataField{Field=QuoteFields.transaction_amount, TextAlignment="Right",Width=91},
            new DataField{Field=QuoteFields.transaction_volume,TextAlignment="Right",Width=91,DisplayName="总手"}
        };
        /// <summary>
        /// Oil grid columns replace transaction amount and volume with the day's low and high.
        /// </summary>
        public readonly List<DataField> _displayQuoteFieldsForOil = new List<DataField>
        {
            new DataField{Field=QuoteFields.security_name, TextAlignment="Left",Width=120,},
            new DataField{Field=QuoteFields.latest, TextAlignment="Right",Width=91,DisplayName="现价"},
            new DataField{Field=QuoteFields.futures_rise_percentage, TextAlignment="Right",Width=91},
            new DataField{Field=QuoteFields.futures_rise_amount, TextAlignment="Right",Width=91},
            new DataField{Field=QuoteFields.position, TextAlignment="Right",Width=103},
            new DataField{Field=QuoteFields.low,TextAlignment="Right",Width=91},
            new DataField{Field=QuoteFields.high,TextAlignment="Right",Width=91},

        };

        /// <summary>
        /// All grids are ready once the constructor returns; this page has no separate InitData
        /// step. Instance field initialisers run before the constructor body, so the column lists
        /// are already filled when InitViewModel uses them.
        /// </summary>
        public FuturePanoramaPageViewModel() 
        {
            InitViewModel();
        }


        void InitViewModel()
        {
            
            ShangHaiFutureGridViewMode = new SecurityGridViewModel();
            // A descending sort on futures_rise_percentage puts the largest percentage rise at the
            // top of each grid.
            ShangHaiFutureGridViewMode.InitData(  _displayQuoteFieldsForShangPin, Blocks.shang_futures, QuoteFields.futures_rise_percentage, Privotec.Sdk.GRID_TYPE.Board_ShangHaiContract, SortOrder.Descending);

            ZhengZhouFutureGridViewMode = new SecurityGridViewModel();
            ZhengZhouFutureGridViewMode.InitData(_displayQuoteFieldsForShangPin, Blocks.zheng_shang_futures, QuoteFields.futures_rise_percentage, Privotec.Sdk.GRID_TYPE.Board_ShangHaiContract, SortOrder.Descending);

            DalianFutureGridViewMode = new SecurityGridViewModel();
            DalianFutureGridViewMode.InitData(_displayQuoteFieldsForShangPin, Blocks.da_shang_futures, QuoteFields.futures_rise_percentage, Privotec.Sdk.GRID_TYPE.Board_ShangHaiContract, SortOrder.Descending);

            FinancialFutureGridViewMode = new SecurityGridViewModel();
            FinancialFutureGridViewMode.InitData(_displayQuoteFieldsForFinancial, Blocks.jinrong_futures, QuoteFields.futures_rise_percentage, Privotec.Sdk.GRID_TYPE.Board_JinRongContract, SortOrder.Descending);

            ForeignFutureGridViewMode = new SecurityGridViewModel();
            ForeignFutureGridViewMode.InitData(_displayQuoteFieldsForForeign, Blocks.foreign_futures, QuoteFields.futures_rise_percentage, Privotec.Sdk.GRID_TYPE.Board_ForeignContract, SortOrder.Descending);

            OilFutureGridViewMode = new SecurityGridViewModel();
            // The local_securities block gives this grid no fixed membership; its rows come from
            // the list assigned just below.
            OilFutureGridViewMode.InitData(_displayQuoteFieldsForOil, Blocks.local_securities, QuoteFields.futures_rise_percentage, Privotec.Sdk.GRID_TYPE.Board_LocalContract, SortOrder.Descending);

            // Reads the grid's fetcher only after InitData has run on it. If the fetcher does not
            // implement ILocalSecurityList, no contracts are assigned.
            if (OilFutureGridViewMode.FetchSecurityList is ILocalSecurityList localSecurityList)
            {
                // Three contracts in this order: one from the Shanghai futures market and two from
                // the YYLXFuture market, each passed with its code as it stands.
                localSecurityList.LocalSecurities = new List<Privotec.Core.Security>()
                 {
                     new Security(Markets.ShangHaiFutures, "sc9999"),
                     new Security(Markets.YYLXFuture, "BRN0Y"),
                     new Security(Markets.YYLXFuture, "WBS0Y")
                 };
            }
            
        }
    }
}
