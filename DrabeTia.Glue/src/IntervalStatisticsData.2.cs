using System;
using System.Collections.Generic;
using Privotec.Core;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 当前证券某一区间的统计资料
    /// </summary>
    public class IntervalStatisticsData
    {
        /// <summary>
        /// 证券代码
        /// </summary>
        public Security Security { get; set; }

        private string _title;

        /// <summary>
        /// 项目显示名称
        /// </summary>
        public string Title
        {
            get
            {
                if (Security == null)
                {
                    return _title;
                }
                else
                {
                    return $"{SecurirtyName}  {Security.Code}  {_title}";
                }
            }
            set
            {
                _title = value;
            }
        }

        /// <summary>
        /// 时间格式
        /// </summary>
        public string DateTimeFormat { get; set; }= "yyyy-MM-dd";

        /// <summary>
        ///  证券名称
        /// </summary>
        public string SecurirtyName { get; set; }

        /// <summary>
        /// 统计数据持续时间数目，指多少月、多少周、多少天
        /// </summary>
        public int IntervalCount { get; set; }

        /// <summary>
        /// 统计数据的开始日期
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// 统计数据的结束日期
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// 是否可以手工修改间隔
        /// </summary>
        public bool CanUpdateInterval { get; set; }

        /// <summary>
        /// 是否有二级列表
        /// </summary>
        public bool HasSecondList { get; set; }
        /// <summary>
        /// 统计数据
        /// </summary>
        public List<BaseStyleItemData> IntervalData { get; set; }
    }
}
