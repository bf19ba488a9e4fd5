using System;
using System.Collections.Generic;

using Privotec.Core;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 成交分时图数据类型
    /// </summary>
    public class TradingTrendData : IDataBase
    {
        /// <summary>
        /// 数据是否无效
        /// </summary>
        public bool IsBad { get; set; }

        /// <summary>
        /// 线条名称
        /// </summary>
        public string LineName { get; set; }

        /// <summary>
        /// 证券对象首次请求会带官方数据
        /// </summary>
        public Security Security { get; set; }

        /// <summary>
        /// 代码
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 点数据
        /// </summary>
        public Dictionary<DateTime, SecurityPointData> PointDatas { get; set; } = new Dictionary<DateTime, SecurityPointData>();

        /// <summary>
        /// 最大价
        /// </summary>
        public double MaxPrice { get; set; } = double.MinValue;

        /// <summary>
        /// 最小价
        /// </summary>
        public double MinPrice { get; set; } = double.MaxValue;

        /// <summary>
        /// 最大量
        /// </summary>
        public double MaxVolume { get; set; } = double.MinValue;

        /// <summary>
        /// 上日收盘，用作涨跌幅的基数
        /// </summary>
        public double PrevClose { get; set; } = double.NaN;

        /// <summary>
        /// 昨结算
        /// </summary>
        public double PrevSettlement { get; set; } = double.NaN;
    }
}
