/*
 * Event arguments describing a finished load of chart items for one security. They carry the
 * items, the count requested, the load step, and whether this is an incremental update of the
 * newest item rather than history.
 */
using System;
using System.Collections.Generic;

namespace DrabeTia.Glue
{
    /// <summary>
    /// Items加载完成事件参数
    /// </summary>
    public class ItemsReloadEventArgs<T> : EventArgs
    {
        public Privotec.Core.Security Security { get; set; }

        /// <summary>
        /// 加载的Items集合
        /// </summary>
        public IList<T> Items { get; set; }

        /// <summary>
        /// 需要加载的数量，有可能Items.Count与该Count不一致
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// 加载的步长
        /// </summary>
        public int Step { get; set; }

        /// <summary>
        /// 增量刷新最新一条数据，与历史数据区分
        /// </summary>
        public bool RefreshNewest { get; set; }
    }
}
