using System;
using Privotec.Core;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 新闻和公告项
    /// </summary>
    public class NewsInfo
    {
        /// <summary>
        /// 编号
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public string TypeName { get; set; }

        /// <summary>
        /// 日期
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        public DateTime Time { get; set; }



        /// <summary>
        /// 摘要
        /// </summary>
        public string Summary { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 网址
        /// </summary>
        public string URL { get; set; }

        /// <summary>
        /// 资讯类型（GG:公告，XW:新闻）
        /// </summary>
        public InfoType InfoType { get; set; }


    }

}
