/*
 * Chart kinds of the cost-distribution (chips) panel and the cost algorithms its settings offer.
 * Several names stand for one kind because the widget versions call it differently.
 */
namespace DrabeTia.Glue
{
    /// <summary>
    /// 筹码图类型
    /// </summary>
    public enum ChipsType
    {
        None,
        none = None,
        /// <summary>
        /// 筹码分布
        /// </summary>
        Chips,
        Chip = Chips,
        Cyqk = Chips,
        HistoryCost = Chips,
        Normal = Chips,
        /// <summary>
        /// 火焰山
        /// </summary>
        Flame,
        FlamRange = Flame,
        FlameCost = Flame,
        /// <summary>
        /// 活跃度
        /// </summary>
        Activity,
        ActivityCost = Activity,
        /// <summary>
        /// 移动窗口成本（设置窗口的第一页）
        /// </summary>
        Peek,
        Rating = Peek,
        /// <summary>
        /// 实时成本（设置窗口的第二页）
        /// </summary>
        Real,
        Safe = Real,
        Exchange,
    }

    /// <summary>
    /// 成本算法
    /// </summary>
    public enum CostAlgorithmType
    {
        /// <summary>
        /// 三角分布
        /// </summary>
        Triangle,
        Default = Triangle,
        /// <summary>
        /// 平均分布
        /// </summary>
        Average,
        Safe = Average,
    }
}
