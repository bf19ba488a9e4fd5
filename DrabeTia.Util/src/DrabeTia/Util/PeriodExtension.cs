/*
 * Extension methods that decode period ids. A custom-period id packs a unit code in bits 12–15
 * (0x3000 for minutes through 0x7000 for years) and a count in the low 12 bits. CalId builds such
 * an id, and GetCustomUnit and GetCount split it apart. Other helpers map ids to ordering keys for
 * the main chart and the config file, and sort periods by the sign of Id(): non-negative for
 * K-line, negative for trend.
 */
using Privotec.Core;

namespace DrabeTia.Util
{
    public static class PeriodExtension
    {
        // 0 0 0	1	二进制 分钟  [8~11] 分 计数
        // 6 6 6   16384	十进制 日线       [8~11] 日 计数
        // 8 8 8	20480	十进制 周线       [8~11] 周 计数
        // 9 9 9	24576	十进制 月线       [8~11] 月 计数
        // A A A	28672	十进制 年线       [8~11] 年 计数
        public static readonly int CustomSignId = 10649;//'*' 周期标记
                                                        /// <summary>
                                                        /// 可以支持所有月日年周期组合统一搜索需要 注意不要变动
                                                        /// </summary>
        public static Dictionary<string, int> DicCustomPeriodUnitId { get; private set; } = new Dictionary<string, int>()
    {
      { "分", 0x3000 },
      { "日", 0x4000 },
      { "周", 0x5000},
      { "月",0x6000},
      { "年", 0x7000}
    };

        public static string GetCustomUnit(this Period period)
        {
            // Keeps bits 12–15 only. For example 0x4005 gives 0x4000, which is "日"; any unit code
            // not in the table falls back to "分".
            int unitId = period.GetRealId() & 0xF000;

            var unit = unitId switch
            {
                0x3000 => "分",
                0x4000 => "日",
                0x5000 => "周",
                0x6000 => "月",
                0x7000 => "年",
                _ => "分"
            };

            return unit;
        }

        /// <summary>
        /// 自定义周期的计数（CalId 的 count）
        /// </summary>
        public static int GetCount(this Period period) => period.GetRealId() & 0x0FFF;

        public static int GetOrderIdInMainChart(this Period p)
        {
            //分钟是-1*12288,其他周期是计数器乘以0x1000
            var id = p.GetRealId();
            // Adds 0x6000 (24576) for minute periods and returns every other id unchanged.
            return id + (p.IsMinute ? 6 * 0x1000 : 0);
        }

        //对于自定义的K线,获取其在配置文件中的ID
        public static int GetOrderIdInConfig(this Period p)
        {
            var id = p.GetRealId();
            // Only the '*' marker id is remapped; every other id is used as it is.
            if (id == CustomSignId)//'*'
                return 0x9999;
            else
                return id;
        }

        public static int CalId(int count, string unit)
        {
            int unitId;
            // Unknown units fall back to minutes. Example: CalId(5, "日") is 0x4005. The count is
            // not range-checked, so CalId(0x1000, "分") gives 0x4000, which reads back as "日" with
            // count 0.
            if (!DicCustomPeriodUnitId.TryGetValue(unit, out unitId))
                unitId = DicCustomPeriodUnitId["分"];

            return unitId + count;
        }

        /// <summary>
        /// 是否是正常K线类型
        /// </summary>
        public static bool IsKLinePeriod(this Period period)
        {
            // An id of zero counts as a K-line period, not a trend period.
            return period.Id() >= 0;
        }

        /// <summary>
        /// 是否是分时线类型
        /// </summary>
        public static bool IsTrendPeriod(this Period period)
        {
            return period.Id() < 0;
        }
    }
}
