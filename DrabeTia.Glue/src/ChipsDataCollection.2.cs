/*
 * Keeps a chip distribution (ChipsData) together with its summary figures: total and largest chip
 * amount, top price and the two spacings. It derives readiness from those figures. Count reads
 * through Chips.Datas, and IsValid needs at least one entry and a positive total. IsReady needs
 * both spacings to be positive, so a freshly constructed object is neither valid nor ready until
 * the figures are filled in.
 */
namespace DrabeTia.Glue
{
    /// <summary>
    /// 筹码数据集
    /// </summary>
    public class ChipsDataCollection
    {
        /// <summary>
        /// 获取筹码数据集的数量
        /// </summary>
        public long Count
        {
            get
            {
                // Chips is set at construction and has a private setter, but Datas may still be
                // null; Count then reports 0 instead of throwing.
                if (Chips?.Datas == null)
                    return 0;

                return Chips.Datas.Count;
            }
        }

        /// <summary>
        /// 所有筹码的总量.
        /// </summary>
        public double AllJeton { get; set; }

        /// <summary>
        /// 最大筹码的数量
        /// </summary>
        public double MaxJeton { get; set; }

        /// <summary>
        /// 最大价格
        /// </summary>
        public long MaxPrice { get; set; }

        /// <summary>
        /// 价格的间隔
        /// </summary>
        public long lDelta { get; set; }

        /// <summary>
        /// 最大筹码与最小值筹码的大小之差
        /// </summary>
        public double fDelta { get; set; }
        /// <summary>
        /// 获取是否可以绘制
        /// </summary>
        public bool IsReady
        {
            // Both spacings must be strictly positive; the default 0 of a new object keeps this
            // false.
            get { return lDelta > 0 && fDelta > 0; }
        }

        /// <summary>
        /// 获取筹码数据集是否有效
        /// </summary>
        public bool IsValid
        {
            // Count alone is not enough: entries whose total AllJeton is 0 or negative still read
            // as invalid.
            get { return Count > 0 && AllJeton > 0; }
        }
        /// <summary>
        /// 获取比较特殊的筹码
        /// </summary>
        public ChipsData Chips { get; private set; } = new ChipsData();
    }
}
