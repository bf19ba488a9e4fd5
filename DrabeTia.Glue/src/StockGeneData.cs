/*
 * Holds one stock's limit-up statistics for display. Text fields default to "--" when no value
 * arrives, and daily analyses are read from the JSON keys date, desc and reason.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace DrabeTia.Glue
{
    public class StockGeneData
    {
        public string Name { get; set; }

        public string DateLimitsStr { get; set; }

        public int LimitUpTimes { get; set; }

        public int NaturalLimitUpTimes { get; set; }

        public int HitTimes { get; set; }

        public string HighPropbability { get; set; } = "--";

        public string AverageHigh { get; set; } = "--";

        public string RiseProbability { get; set; } = "--";

        public string AverageIncrease { get; set; } = "--";

        /// <summary>
        /// The share of natural limit-ups among natural plus hit counts, as a percentage with two
        /// decimals: 3 and 1 give "75.00%". When both counts are zero or below, the result is "--".
        /// </summary>
        public string SuccessRate
        {
            get
            {
                if (this.NaturalLimitUpTimes <= 0 && this.HitTimes <= 0)
                {
                    return "--";
                }

                return (this.NaturalLimitUpTimes * 100.0 / (this.NaturalLimitUpTimes + this.HitTimes)).ToString("f2") +
                       "%";
            }
        }

        public List<LimitAnalyzeItem> LimitAnalyzes { get; set; }
    }

    public record LimitAnalyzeItem
    {
        [JsonProperty("date")]
        public string Date { get; set; }

        [JsonProperty("desc")]
        public string EndData { get; set; }

        private string _analyze = "--"; //analyze为null或者空时，防止转换错误，设成--

        [JsonProperty("reason")]
        public string Analyze
        {
            get => _analyze;
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    _analyze = value;
                }
            }
        }
    }
}
