/*
 * Holds per-stock statistics as display strings that default to "--", plus limit-up counts from
 * which a success-rate percentage is computed on each read.
 */
using System.Collections.Generic;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 基因数据
    /// </summary>

    public class StockGeneData
    {
        public string Name { get; set; }

        /// <summary>
        /// 精准值
        /// </summary>
        public string HighPropbability { get; set; } = "--";

        /// <summary>
        /// 关键数值
        /// </summary>
        public string AverageHigh { get; set; } = "--";

        /// <summary>
        /// 价格振幅
        /// </summary>
        public string RiseProbability { get; set; } = "--";

        /// <summary>
        /// 次日平均振幅
        /// </summary>
        public string AverageIncrease { get; set; } = "--";

        /// <summary>
        /// 区间日期字符串
        /// </summary>
        public string DateLimitsStr { get; set; }

        public int LimitUpTimes { get; set; }

        public int NaturalLimitUpTimes { get; set; }

        public int HitTimes { get; set; }

        /// <summary>
        /// Read-only. Returns "--" when both counts are zero or below; otherwise natural limit-ups
        /// divided by natural limit-ups plus hits, as a percentage with two decimals. For example,
        /// 3 and 1 give 3*100/4 = "75.00%".
        /// </summary>
        public string SuccessRate { get => NaturalLimitUpTimes <= 0 && HitTimes <= 0 ? "--" : (NaturalLimitUpTimes * 100d / (NaturalLimitUpTimes + HitTimes)).ToString("f2") + "%"; }

        public List<LimitAnalyzeItem> LimitAnalyzes { get; set; }
    }
}
