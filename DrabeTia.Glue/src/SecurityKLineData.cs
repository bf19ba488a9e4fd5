/*
 * One K-line bar: time, open, high, low, close, previous close, volume, amount and turnover rate.
 */
using System;

namespace DrabeTia.Glue
{
    /// <summary>
    /// K线数据
    /// </summary>
    public class SecurityKLineData
    {
        public int Index { get; set; }
        public DateTime TradingDateTime { get; set; }
        public double TradingOpen { get; set; } = double.NaN;
        public double TradingHigh { get; set; } = double.NaN;
        public double TradingLow { get; set; } = double.NaN;
        public double TradingClose { get; set; } = double.NaN;
        public double TradingPrevClose { get; set; } = double.NaN;
        public double TradingVolume { get; set; } = double.NaN;
        public double TradingVolumeAmount { get; set; } = double.NaN;
        public double TradingTurnoverRate { get; set; } = double.NaN;
    }
}
