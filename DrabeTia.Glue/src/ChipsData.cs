/*
 * One cost distribution: the chip amount held at each cost price.
 */
using System.Collections.Generic;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 筹码分布
    /// </summary>
    public class ChipsData
    {
        public List<ChipsItem> Datas { get; set; } = new List<ChipsItem>();
    }

    /// <summary>
    /// 筹码
    /// </summary>
    public class ChipsItem
    {
        /// <summary>
        /// 成本价
        /// </summary>
        public double CostPrice { get; set; }

        /// <summary>
        /// 筹码量
        /// </summary>
        public double Jeton { get; set; }
    }
}
