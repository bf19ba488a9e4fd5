namespace Privotec.Core
{
    /// <summary>One trading session, from start to stop.</summary>
    public class TradeTimeSpan
    {
        public DateTime start { get; set; }
        public DateTime stop { get; set; }

        public TradeTimeSpan(DateTime start, DateTime stop)
        {
            this.start = start;
            this.stop = stop;
        }
    }

    /// <summary>A day's trading sessions in order.</summary>
    public class TradeTimeSpanCollection : List<TradeTimeSpan> { }

    /// <summary>How to turn a market's times into those of another zone: the market's zone and
    /// daylight flag, and those of the zone to convert to. A zone is in seconds west of UTC (UTC+8 is
    /// -28800); a daylight flag adds an hour.</summary>
    public class ConvertTimeArg
    {
        /// <summary>The time to convert.</summary>
        public DateTime Time { get; set; }
        public int TimeZone { get; set; }
        public bool IsDayLight { get; set; }
        public int TimeZoneConvert { get; set; }
        public bool IsDayLightConvert { get; set; }

        /// <summary>Hours to add to a market time to get the time of the zone converted to.</summary>
        public int Hours => -TimeZoneConvert / 3600 + (IsDayLightConvert ? 1 : 0) - (-TimeZone / 3600 + (IsDayLight ? 1 : 0));
    }

    /// <summary>An option product of the option page.</summary>
    public class OptionKind
    {
        public int BigKind { get; set; }
        public int SmallKind { get; set; }
        public string DisplayName { get; set; }
        public string LinkName { get; set; }
        public string LinkCode { get; set; }
        public string IsFutures { get; set; }
        public string FuturesCode { get; set; }
        public string MarketCode { get; set; }
    }
}
