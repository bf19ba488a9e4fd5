/*
 * Holds one trade record on top of SecurityBase: time, price, count, amount and volume. Amount and
 * volume are kept as preformatted strings, and count is a double.
 */
using System;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 成交明细
    /// </summary>
    public class QuoteTradingHistoryData : SecurityBase
    {
        public DateTime TradingTime { get; set; }

        /// <summary>
        /// Kept separately from TradingTime; nothing here derives one value from the other.
        /// </summary>
        public DateTime ConvertTradingTime { get; set; }

        public Price TradingPrice { get; set; }

        /// <summary>
        /// 成交量
        /// </summary>
        public double TradingCount { get; set; }

        /// <summary>
        /// 成交额
        /// </summary>
        public string TradingAmount { get; set; }

        /// <summary>
        /// 结算量
        /// </summary>
        public string TradingVolume { get; set; }

        public double TradingVolclass { get; set; }

        /// <summary>
        /// 是否显示成交量，只有期货中用到
        /// </summary>
        public bool IsShowTradingCount { get; set; } = true;
    }
}
