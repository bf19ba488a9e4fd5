/*
 * Event payload carrying a reloaded list of items of any type, with a count, a step and the
 * security they belong to.
 */
using System;
using System.Collections.Generic;
using Privotec.Core;

namespace DrabeTia.Glue
{
    public class ItemsReloadEventArgs<T> : EventArgs
    {
        public IList<T> Items { get; set; }

        public int Count { get; set; }

        public int Step { get; set; }

        public Security Security { get; set; }

        /// <summary>
        /// 从最新数据刷新，如果为false，则从尾部刷新
        /// </summary>
        public bool RefreshNewest { get; set; }
    }
}
