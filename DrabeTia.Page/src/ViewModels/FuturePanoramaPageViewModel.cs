/*
 * Builds the futures overview from six quote grids: one each for the Shanghai, Zhengzhou and
 * Dalian commodity blocks, the financial block, the foreign block and a small oil group. All six
 * are set up in the constructor and sorted by futures_rise_percentage in descending order. Four
 * column sets decide what each grid shows. The oil grid has no exchange block of its own and reads
 * from a local list that InitViewModel fills with three fixed contracts right after the grid is
 * set up.
 */
using Privotec.Core;
using Privotec.Sdk;
using DrabeTia.Glue;
using DrabeTia.Page.Interfaces;

namespace DrabeTia.Page.ViewModels;

public class FuturePanoramaPageViewModel :ViewModelBase
{
    public SecurityGridViewModel ShangHaiFutureGridViewMode { get; private set; }
    
    public SecurityGridViewModel ZhengZhouFutureGridViewMode { get; private set; }
    
    public SecurityGridViewModel DalianFutureGridViewMode { get; private set; }
    
    public SecurityGridViewModel FinancialFutureGridViewMode { get; private set; }
    
    public SecurityGridViewModel ForeignFutureGridViewMode { get; private set; }
    
    public SecurityGridViewModel OilFutureGridViewMode { get; private set; }
    

    /// <summary>
    /// Commodity columns. The same list instance goes to the Shanghai, Zhengzhou and Dalian grids,
    /// so a change to it reaches all three. Entries without DisplayName carry no label of their own
    /// here.
    /// </summary>
    public readonly List<DataField> _displayQuoteFieldsForShangPin = new()
    {
        new DataField() { Field = Privotec.Core.QuoteFields.security_name, TextAlignment = "Left", Width = 120, },
        new DataField() { Field = QuoteFields.latest, TextAlignment = "Right", Width = 91, DisplayName = "现价" },
        new DataField() { Field = QuoteFields.futures_rise_percentage, TextAlignment = "Right", Width = 91 },
        new DataField() { Field = QuoteFields.futures_rise_amount, TextAlignment = "Right", Width = 91 },
        new DataField() { Field = QuoteFields.position, TextAlignment = "Right", Width = 103 },
        new DataField() { Field = QuoteFields.position_increase_daily, TextAlignment = "Right", Width = 103 },
        new DataField() { Field = QuoteFields.transaction_amount, TextAlignment = "Right", Width = 91 },
        new DataField() { Field = QuoteFields.transaction_volume, TextAlignment = "Right",Width = 91,DisplayName="总手" }
    };
    
    /// <summary>
    /// Financial columns stop after the rise columns and add futures_price_diff. The rise
    /// percentage carries its own label.
    /// </summary>
    public readonly List<DataField> _displayQuoteFieldsForFinancial = new()
    {
        new DataField() { Field = QuoteFields.security_name, TextAlignment = "Left", Width = 120, },
        new DataField() { Field = QuoteFields.latest, TextAlignment = "Right", Width = 91,DisplayName = "现价" },
        new DataField() { Field = QuoteFields.futures_rise_percentage, TextAlignment = "Right", Width = 91,DisplayName="涨幅(结)" },
        new DataField() { Field = QuoteFields.futures_rise_amount, TextAlignment = "Right", Width = 91 },
        new DataField() { Field = QuoteFields.futures_price_diff, TextAlignment = "Right",Width = 91,DisplayName="基差" }
    };
    
    /// <summary>
    /// Foreign columns are the commodity set without position_increase_daily.
    /// </summary>
    public readonly List<DataField> _displayQuoteFieldsForForeign = new()
    {
        new DataField() { Field = QuoteFields.security_name, TextAlignment = "Left", Width = 120, },
        new DataField() { Field = QuoteFields.latest, TextAlignment = "Right", Width = 91, DisplayName = "现价" },
        new DataField() { Field = QuoteFields.futures_rise_percentage, TextAlignment = "Right" , Width = 91 },
        new DataField() { Field = QuoteFields.futures_rise_amount, TextAlignment = "Right" , Width = 91 },
        new DataField() { Field = QuoteFields.position, TextAlignment = "Right" , Width = 103 },
        new DataField() { Field = QuoteFields.transaction_amount, TextAlignment = "Right", Width = 91 },
        new DataField() { Field = QuoteFields.transaction_volume, TextAlignment = "Right",Width = 91,DisplayName="总手" }
    };

    /// <summary>
    /// Oil columns put low and high in place of amount and volume, after the position column.
    /// </summary>
    public readonly List<DataField> _displayQuoteFieldsForOil = new()
    {
        new DataField() { Field = QuoteFields.security_name, TextAlignment = "Left", Width = 120, },
        new DataField() { Field = QuoteFields.latest, TextAlignment = "Right", Width = 91 , DisplayName = "现价"},
        new DataField() { Field = QuoteFields.futures_rise_percentage, TextAlignment = "Right", Width = 91 },
        new DataField() { Field = QuoteFields.futures_rise_amount, TextAlignment = "Right", Width = 91},
        new DataField() { Field = QuoteFields.position, TextAlignment = "Right", Width = 103 },
        new DataField() { Field = QuoteFields.low, TextAlignment = "Right", Width = 91 },
        new DataField() { Field = QuoteFields.high, TextAlignment = "Right", Width = 91}
    };

    /// <summary>
    /// All grids exist from construction on, so no separate init call is needed, unlike the other
    /// futures pages.
    /// </summary>
    public FuturePanoramaPageViewModel()
    {
        InitViewModel();
    }
    
    /// <summary>
    /// Each grid is created and given InitData at once, with a GRID_TYPE that differs by group. The
    /// three commodity grids share PanoramaGrid, and the rest each get their own.
    /// </summary>
    private void InitViewModel()
    {
        ShangHaiFutureGridViewMode = new SecurityGridViewModel();
        ShangHaiFutureGridViewMode.InitData(_displayQuoteFieldsForShangPin, Blocks.shang_futures, QuoteFields.futures_rise_percentage, GRID_TYPE.PanoramaGrid,SortOrder.Descending);
        ZhengZhouFutureGridViewMode = new SecurityGridViewModel();
        ZhengZhouFutureGridViewMode.InitData(_displayQuoteFieldsForShangPin, Blocks.zheng_shang_futures, QuoteFields.futures_rise_percentage, GRID_TYPE.PanoramaGrid, SortOrder.Descending);
        DalianFutureGridViewMode = new SecurityGridViewModel();
        DalianFutureGridViewMode.InitData(_displayQuoteFieldsForShangPin, Blocks.da_shang_futures, QuoteFields.futures_rise_percentage, GRID_TYPE.PanoramaGrid, SortOrder.Descending);
        FinancialFutureGridViewMode = new SecurityGridViewModel();
        FinancialFutureGridViewMode.InitData(_displayQuoteFieldsForFinancial, Blocks.jinrong_futures,QuoteFields.futures_rise_percentage,GRID_TYPE.FINANCIALGRID, SortOrder.Descending);
        ForeignFutureGridViewMode = new SecurityGridViewModel();
        ForeignFutureGridViewMode.InitData(_displayQuoteFieldsForForeign, Blocks.foreign_futures, QuoteFields.futures_rise_percentage, GRID_TYPE.NOTPANORAMAGRID, SortOrder.Descending);
        OilFutureGridViewMode = new SecurityGridViewModel();
        OilFutureGridViewMode.InitData(_displayQuoteFieldsForOil, Blocks.local_securities, QuoteFields.futures_rise_percentage, GRID_TYPE.SIMPLEGRID, SortOrder.Descending);
        // The local list can be set only when the oil grid's fetcher implements
        // ILocalSecurityList. Otherwise the cast yields null and no contracts are assigned here.
        ILocalSecurityList _LocalsecurityList = OilFutureGridViewMode.FetchSecurityList as ILocalSecurityList;
        if (_LocalsecurityList != null)
        {
            // Three fixed contracts make up the whole oil grid: one on Markets.ShangHaiFutures and
            // two on Markets.YYLXFuture. No later code in this class changes the list.
            _LocalsecurityList.LocalSecurities = new List<Security>
            {
                new(Markets.ShangHaiFutures,"sc9999"),
                new(Markets.YYLXFuture,"BRN0Y"),
                new(Markets.YYLXFuture,"WBS0Y")
            };
        }
    }
}
