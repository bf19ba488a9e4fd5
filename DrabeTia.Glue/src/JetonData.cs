/*
 * Holds one cost region's bounds, average, block count and limit values as a record, so instances
 * compare by value and all but Average are fixed after initialization.
 */
using System;
using Privotec.Core;

namespace DrabeTia.Glue
{
    /// <summary>
    /// JetonData数据,主要用于成本柱显示图中。
    /// 成本柱的图块的高度，也就是显示高度，会按照JetonData的数据动态调整。
    /// 本质上就是根据JetonData的属性来进行计算，绘制出来的。
    /// </summary>
    public record JetonData
    {
        /// <summary>
        /// 成本区域内最小的图标值
        /// </summary>
        public double Min { get; init; }

        /// <summary>
        /// 成本区域内最大的图标值
        /// </summary>
        public double Max { get; init; }

        /// <summary>
        /// 成本区域的平均值
        /// </summary>
        public double Average { get; set; }

        /// <summary>
        /// 当前JetonData计算出的量化区块个数
        /// </summary>
        public double Jeton { get; init; }

        /// <summary>
        /// 涨跌停规格
        /// </summary>
        public double LimitUpper { get; init; }

        /// <summary>
        /// 涨跌停规格
        /// </summary>
        public double LimitLower { get; init; }

        /// <summary>
        /// Min,Max是否有效，Jeton是否有效
        /// </summary>
        public bool IsValid
        {
            // Jeton must be a positive number, since NaN fails both checks, and Min may equal but
            // not exceed Max, so Min 12 with Max 10 is invalid; a NaN Min or Max also fails the
            // comparison.
            get { return !Double.IsNaN(Jeton) && Jeton > 0 && Min <= Max; }
        }
    }
}
