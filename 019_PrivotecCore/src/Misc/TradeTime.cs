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

    /// <summary>How to turn a market's times into local ones: the market's zone offset in hours and
    /// daylight flag, and those of the zone to convert to.</summary>
    public class ConvertTimeArg
    {
        /// <summary>The time to convert.</summary>
        public DateTime Time { get; set; }
        public int TimeZone { get; set; }
        public bool IsDayLight { get; set; }
        public int TimeZoneConvert { get; set; }
        public bool IsDayLightConvert { get; set; }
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
