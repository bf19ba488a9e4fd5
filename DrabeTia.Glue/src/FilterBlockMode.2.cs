/*
 * A stock filter choice: which kind of stock to exclude (FilterBlockEnum) and a listed-days count.
 * The parameterless constructor gives None with 1 day, and the other constructor takes both values
 * as given without checks. ClearData resets the filter to None but sets ListedDays to 0.
 */
using DrabeTia.Util;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 过滤的设置
    /// </summary>
    public class FilterBlockMode
    {
        /// <summary>
        /// 过滤哪种类型的股票
        /// </summary>
        public FilterBlockEnum FilterBlock { get; set; }
        /// <summary>
        /// 新股上市时间
        /// </summary>
        public int ListedDays { get; set; }

        /// <summary>
        /// 构造函数，这里对过滤进行初始化
        /// </summary>
        public FilterBlockMode()
        {
            FilterBlock = FilterBlockEnum.None;
            // A new object starts at 1 day, while ClearData leaves 0, so a cleared object is not
            // equal in value to a freshly built one.
            ListedDays = 1;
        }
        /// <summary>
        /// 强制指定过滤
        /// </summary>
        /// <param name="filterBlock">需要过滤的选项</param>
        /// <param name="days">需要过滤的股票天数</param>
        public FilterBlockMode(FilterBlockEnum filterBlock, int days)
        {
            this.FilterBlock = filterBlock;
            this.ListedDays = days;
        }
        /// <summary>
        /// 清除数据
        /// </summary>
        public void ClearData()
        {
            this.FilterBlock = FilterBlockEnum.None;
            this.ListedDays = 0;
        }
    }
}
