/*
 * Plain data object for one row of trade history: times, price, count, preformatted amount and
 * volume text, a volume class value, and a show-count flag that defaults to true.
 */
using System;

namespace DrabeTia.Glue
{
    public class QuoteTradingHistoryData : SecurityBase
    {
        private bool _isShowTradingCount = true;

        public DateTime TradingTime { get; set; }
        public DateTime ConvertTradingTime { get; set; }
        public Price TradingPrice { get; set; }
        public double TradingCount { get; set; }

        public string TradingAmount { get; set; }
        public string TradingVolume { get; set; }

        public double TradingVolclass { get; set; }

        public bool IsShowTradingCount
        {
            get { return _isShowTradingCount; }
            set { _isShowTradingCount = value; }
        }
    }
}
