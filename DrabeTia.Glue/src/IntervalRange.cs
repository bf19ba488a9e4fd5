namespace DrabeTia.Glue
{
    /// <summary>
    /// 区间范围
    /// </summary>
    public record IntervalRange
    {
        /// <summary>
        /// 起始值
        /// </summary>
        public double Start { get; set; }

        /// <summary>
        /// 结束值
        /// </summary>
        public double End { get; set; }
    }
}
