namespace Privotec.Core
{
    public enum SortOrder
    {
        None = 0, NONE = None, none = None, UNSORTED = None, Default = None,
        Descending = 1, Desc = Descending, desc = Descending, DESC = Descending, descending = Descending, DESCENDING = Descending, DESENDING = Descending,
        Ascending = 2, Asc = Ascending, ASC = Ascending, ASCENDING = Ascending, PositiveOrder = Ascending,
    }

    /// <summary>How a field value is written out; the converters of the UI read it.</summary>
    public enum FieldValueFormat
    {
        Text, Code, Number, Number3, NumerctorTwo, Decimal, Precise, Precise3, Precise4, precise2EndWithX, money_precise,
        Price, MarketPrice, PlusMarketPrice, Brand127Price, Percentage, Percentage2, PlusPercentage, PlusPercentage2,
        percentage_no_plus, Brand127Percentage, ratio_to_percentage, Percent, PlusNumber,
        number_no_plus, plus_int, Volume, MarketVolume, market_volume_no_unit, market_volume_no_plus, plus_market_volume,
        TradingHistoryVolume, LongExtraVolume, Count, money, UnitYuan, UnitYuan3, Unit, WithThusand, EarningRatio,
        RiseUpLimitType, RiseUpLimitState, ExtendUpDown, timestamp_to_normaltime,
        annual_seasons_report, F8, F9,
        // the names the key-data strategies and the limit-up grid give the formats the text converter writes
        FormatWithPercent = Percentage, WithPercent = Percentage, RiseLimitType = RiseUpLimitType, RiseLimitState = RiseUpLimitState,
    }

    /// <summary>Which colour a field value is drawn in.</summary>
    public enum FieldValueColor
    {
        None, none_color = None, Macro, RiseFallByZero, RiseFallByPreClose, rise_fall_by_pre_settlement, RiseFallByVolclass,
        Rise, Fall, Unchanged, RiseOrPrimary, SelfStockName, SecurityName, Price, Change, White, white = White, Foreground,
        FundCalculatePrice, custom,
    }

    /// <summary>Ex-rights adjustment of a K line.</summary>
    public enum RightStatus
    {
        None = 0, none = None, no_right = None,
        Forward = 1, QFQ = Forward, FORWARD_ADJUSTED_RIGHT = Forward, pre_right = Forward,
        Backward = 2, exrightafter = Backward, RightIn = Backward, post_right = Backward,
    }

    public class RightArgs
    {
        public RightStatus Status { get; set; } = RightStatus.None;
        public bool IsVolumeExclude { get; set; }
    }

    public enum MarketStatus { Unkown, CallAuction, Trading, Closed }

    public enum PeriodType { Others, Trend, Day }
}
