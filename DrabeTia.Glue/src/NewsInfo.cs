using Privotec.Core;
using System;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 资讯信息
    /// </summary>
    public class NewsInfo
    {
        /// <summary>
        /// 资讯id
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// 资讯类型名称
        /// </summary>
        public string TypeName { get; set; }

        /// <summary>
        /// 资讯日期
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// 资讯时间
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// 资讯简介
        /// </summary>
        public string Summary { get; set; }

        /// <summary>
        /// 资讯标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 资讯url
        /// </summary>
        public string URL { get; set; }

        /// <summary>
        /// 资讯类型
        /// </summary>
        public InfoType InfoType { get; set; }
    }
}
