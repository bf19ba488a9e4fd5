/*
 * The bars a K-line chart shows: the bars, the column times, where the shown window starts, how
 * many bars share a column, and the price and volume extremes callers collect while filling it.
 */
using System;
using System.Collections.Generic;
using Privotec.Core;

namespace DrabeTia.Glue
{
    /// <summary>
    /// K线图数据
    /// </summary>
    public class TradingKLineData : IDataBase
    {
        public Security Security { get; set; }
        public List<SecurityKLineData> KLineDatas { get; set; } = new List<SecurityKLineData>();
        public DateTime[] Periods { get; set; }
        public int OffSet { get; set; }
        public int KLineStep { get; set; } = 1;
        public double MaxPrice { get; set; } = double.MinValue;
        public double MinPrice { get; set; } = double.MaxValue;
        public double MaxVolume { get; set; } = double.MinValue;
    }
}
