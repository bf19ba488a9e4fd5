using Privotec.Core;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 股票列表排序事件
    /// </summary>
    public class SecurityDataGridSortedArg
    {
        /// <summary>
        /// 新排序品种
        /// </summary>
        public Field NewQuoteField { get; set; }

        /// <summary>
        /// 新排序类型
        /// </summary>
        public SortOrder NewSortOrder { get; set; }

        /// <summary>
        /// 旧排序品种
        /// </summary>
        public Field OldQuoteField { get; set; }

        /// <summary>
        /// 旧排序类型
        /// </summary>
        public SortOrder OldSortOrder { get; set; }
    }
}
