using System.Collections.Generic;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 板块配置
    /// </summary>
    public class BlockConfig
    {
        /// <summary>
        /// 板块（主题）内股票列表版本号，自上次服务端更新
        /// </summary>
        public long Version { get; set; }

        public bool IsListChanged { get; set; } = true;

        /// <summary>
        /// 排序后的股票 Hex ID 字符串
        /// </summary>
        public string SortStr { get; set; }

        public List<int> RemovedIds { get; set; } = new List<int>();

        public List<BlockStockItem> Items { get; set; }
    }
}
