namespace Privotec.Core.Common
{
    /// <summary>The time zone each market trades in, as ConvertTimeArg counts zones (seconds west of
    /// UTC) with its daylight-saving flag now: New York for the US markets and New York's commodity
    /// exchange, Chicago for its exchange, London for London's, China's zone for the rest.</summary>
    public class PublicDictionary
    {
        public static PublicDictionary instance { get; } = new PublicDictionary();

        private static TimeZoneInfo ZoneOf(Security security)
        {
            var market = security?.Market;
            var id = market.IsOneOfUsa() || market == Markets.UMEF ? "America/New_York"
                : market == Markets.UNXF ? "America/Chicago"
                : market.IsOneOf(Markets.LondonIce, Markets.UKQBYG) ? "Europe/London"
                : "Asia/Shanghai";
            try
            {
                return TimeZoneInfo.FindSystemTimeZoneById(id);
            }
            catch (Exception e) when (e is TimeZoneNotFoundException or InvalidTimeZoneException)
            {
                return TimeZoneInfo.CreateCustomTimeZone(id, TimeSpan.FromHours(8), id, id);
            }
        }

        public int get_time_zone(Security security) => -(int)ZoneOf(security).BaseUtcOffset.TotalSeconds;

        public bool get_time_daylights(Security security)
        {
            var zone = ZoneOf(security);
            return zone.IsDaylightSavingTime(TimeZoneInfo.ConvertTime(DateTime.UtcNow, zone));
        }
    }
}
