namespace Privotec.Core
{
    /// <summary>A chart period by its id: the unit in bits 12-15 (0x2000 seconds, 0x3000 minutes,
    /// 0x4000 days, 0x5000 weeks, 0x6000 months, 0x7000 years) and the count below; the trend
    /// (intraday) periods have negative ids. Equal when the ids are.</summary>
    public sealed class Period : IEquatable<Period>
    {
        private readonly int id;

        public string name { get; }

        public Period(int id, string name)
        {
            this.id = id;
            this.name = name ?? string.Empty;
        }

        public int Id() => id;
        public int GetRealId() => id;

        /// <summary>No period has the id 0.</summary>
        public bool IsBad => id == 0;
        public bool IsMinute => (id & 0xF000) == 0x3000 && id > 0;
        public bool IsOverDay => id >= Periods.day.id;
        /// <summary>A period the user made, not one of Periods.</summary>
        public bool IsCustom => !Periods.All.Contains(this);

        public static explicit operator int(Period period) => period.id;
        public static explicit operator uint(Period period) => (uint)period.id;

        public override string ToString() => name;
        public bool Equals(Period other) => other is not null && other.id == id;
        public override bool Equals(object obj) => obj is Period p && Equals(p);
        public override int GetHashCode() => id;
        public static bool operator ==(Period a, Period b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(Period a, Period b) => !(a == b);
    }

    public static class Periods
    {
        public static readonly Period trend = new(-1, "分时");
        public static readonly Period tick = new(0x1000, "分笔");
        public static readonly Period candle_financial = new(0x1F01, "财务");
        public static readonly Period five_sec = new(0x2005, "5秒");
        public static readonly Period ten_sec = new(0x200A, "10秒");
        public static readonly Period fifteen_sec = new(0x200F, "15秒");
        public static readonly Period thirty_sec = new(0x201E, "30秒");
        public static readonly Period one_min = new(0x3001, "1分钟");
        public static readonly Period three_min = new(0x3003, "3分钟");
        public static readonly Period five_min = new(0x3005, "5分钟");
        public static readonly Period fifteen_min = new(0x300F, "15分钟");
        public static readonly Period thirty_min = new(0x301E, "30分钟");
        public static readonly Period sixty_min = new(0x303C, "60分钟");
        public static readonly Period day = new(0x4001, "日线");
        public static readonly Period week = new(0x5001, "周线");
        public static readonly Period month = new(0x6001, "月线");
        public static readonly Period season = new(0x6003, "季线");
        public static readonly Period year = new(0x7001, "年线");

        public static readonly IReadOnlyList<Period> All = new[]
        {
            trend, tick, candle_financial, five_sec, ten_sec, fifteen_sec, thirty_sec, one_min, three_min, five_min,
            fifteen_min, thirty_min, sixty_min, day, week, month, season, year,
        };
    }
}
