/*
 * Main fund flow of one security: the total amount traded, whether the figures are for an SH/SZ
 * A or B share, and the flow figures by quote field.
 */
using System.Collections.Generic;
using Privotec.Core;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 主力资金数据
    /// </summary>
    public class MainFundData
    {
        /// <summary>
        /// 总成交额
        /// </summary>
        public double TotalAmount { get; set; } = double.NaN;

        /// <summary>
        /// 是否沪深A/B股
        /// </summary>
        public bool IsHSAB { get; set; }

        /// <summary>
        /// 资金流向数据
        /// </summary>
        public Dictionary<QuoteField, double> MainFundDatas { get; set; }
    }
}
