/*
 * The watch-list options kept in SelfBlockConfig.json (default shipped by DrabeTia.Resources):
 * whether a newly added security goes to the top, and whether the rise rate is shown.
 */
namespace DrabeTia.Glue.SelfBlock
{
    /// <summary>
    /// 自选股设置
    /// </summary>
    public class SelfBlockSetting
    {
        /// <summary>
        /// 新加自选股置顶
        /// </summary>
        public bool AddNewItemToTop { get; set; }

        /// <summary>
        /// 显示涨幅
        /// </summary>
        public bool DisplayRiseRate { get; set; }
    }
}
