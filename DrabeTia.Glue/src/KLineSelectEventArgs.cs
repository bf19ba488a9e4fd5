using Privotec.Core;
using System;

namespace DrabeTia.Glue
{
    /// <summary>
    /// K线的选择事件
    /// </summary>
    public class KLineSelectEventArgs : EventArgs
    {
        /// <summary>
        /// 选择的证券
        /// </summary>
        public Security Security { get; set; }

        /// <summary>
        /// 选择的日期
        /// </summary>
        public DateTime SelectDate { get; set; }
    }
}
