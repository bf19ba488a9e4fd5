namespace DrabeTia.Glue
{
    /// <summary>
    /// 推荐股票实体类
    /// </summary>
    public record RecommendStock
    {
        /// <summary>
        /// 代码
        /// </summary>
        public string Code { get; init; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; init; }

        /// <summary>
        /// 原因
        /// </summary>
        public string Reason { get; init; }

        /// <summary>
        /// 上涨概率
        /// </summary>
        public string Probability { get; init; }
    }
}
