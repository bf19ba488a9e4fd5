/*
 * One market-change event: its time, title line and the securities it names, each with its rise
 * text and colour. A pushed change replaces an item in Items, so the list reports the replacement.
 */
using System;
using System.Collections.ObjectModel;
using Avalonia.Media;
using Privotec.Core;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 大盘异动数据
    /// </summary>
    public class MarketChangeData
    {
        public string Title { get; set; }
        public DateTime Time { get; set; }
        public ObservableCollection<MarketChangeItem> Items { get; set; } = new ObservableCollection<MarketChangeItem>();
    }

    /// <summary>
    /// 异动证券
    /// </summary>
    public class MarketChangeItem
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public Security Security { get; set; }
        /// <summary>
        /// 涨跌幅文本
        /// </summary>
        public string Percent { get; set; }
        public IBrush Foreground { get; set; }
    }
}
