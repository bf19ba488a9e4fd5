using Privotec.Core;
using System;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 证券改变事件
    /// </summary>
    public class SecurityChangeEventArgs : EventArgs
    {
        /// <summary>
        /// 证券
        /// </summary>
        public Security Security { get; set; } = null;


        /// <summary>
        /// 数值
        /// </summary>
        public object Value { get; set; } = null;
    }
}
