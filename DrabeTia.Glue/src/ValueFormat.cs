/*
 * How a styled value (BaseStyleItemData) is written and which colour it takes. Each converter and
 * strategy version names its own choices, and a switch may list two of them side by side, so every
 * name keeps its own value.
 */
namespace DrabeTia.Glue
{
    /// <summary>
    /// 数值格式
    /// </summary>
    public enum ValueFormat
    {
        String,
        FormatString,
        Direct,
        Int,
        Integer,
        WholeNumber,
        NormalDigits,
        MarketPrice,
        Price2,
        Absolute,
        Change,
        Incremental,
        TotalNumber,
        MarketVolume,
        Count,
        Money,
        Ratio,
        PRatio,
        Percent,
        Percentage,
        IncreasePercentage,
        PlusMinusPercentage,
    }

    /// <summary>
    /// 数值颜色
    /// </summary>
    public enum ValueColor
    {
        Normal,
        Black,
        Standard,
        Original,
        Default,
        SelfInfo,
        Field,
        CurSecurity,
        Self,
        Custom,
        Close,
        Pre,
        PreZero,
        Rise,
        DataRise,
        SolidRise,
        Red,
        Fall,
        DataFall,
        MarketUpAndDown,
        IsPositiveOrNegative,
        IsOverStandard,
    }
}
