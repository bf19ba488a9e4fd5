using Privotec.Core;
using System;

namespace DrabeTia.Glue
{
    public class TagMode
    {
        /// <summary>
        /// 标记日期
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        public string Content { get; set; }
    }
}
