namespace DrabeTia.Glue
{
    /// <summary>
    /// 带强弱的标签
    /// </summary>
    public class TagWithSecurityMode : TagMode
    {
        /// <summary>
        /// 强弱
        /// </summary>
        public string Security { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 标记
        /// </summary>
        public string Mark { get; set; }

        /// <summary>
        /// 颜色
        /// </summary>
        public string Color { get; set; }
    }
}
