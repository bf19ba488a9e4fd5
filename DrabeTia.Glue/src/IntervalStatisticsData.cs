/*
 * Bundles one security's interval statistics for display: a title, the date format, start and end
 * times, a count, two flags and a list of named values. When a Security is set, the title is built
 * on read from the security name and code.
 */
using Privotec.Core;
using System;
using System.Collections.Generic;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 区间统计数据
    /// </summary>
    public class IntervalStatisticsData
    {
        /// <summary>
        /// 股票
        /// </summary>
        public Security Security { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        private string _title;
        public string Title
        {
            get
            {
                // With Security set, the stored title gets the name and code in front, two spaces
                // apart: name X, code 123 and title Stats give X  123  Stats.
                if (Security == null)
                    return _title;
                return $"{SecurirtyName}  {Security.Code}  {_title}";
            }

            // Stores the raw title, so while Security is not null the value read back differs from
            // the value set.
            set { _title = value; }
        }

        /// <summary>
        /// 证券名称
        /// </summary>
        public string SecurirtyName { get; set; }

        /// <summary>
        /// 日期格式
        /// </summary>
        public string DateTimeFormat { get; set; } = "yyyy-MM-dd";

        /// <summary>
        /// 数据个数
        /// </summary>
        public int IntervalCount { get; set; }

        /// <summary>
        /// 起始时间
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// 可选的最早/最晚时间
        /// </summary>
        public DateTime MinTime { get; set; }

        public DateTime MaxTime { get; set; }

        /// <summary>
        /// 是否能够更新数据
        /// </summary>
        public bool CanUpdateInterval { get; set; }

        /// <summary>
        /// 是否有第二列
        /// </summary>
        public bool HasSecondList { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        public List<BaseStyleItemData> IntervalData { get; set; }
    }
}
