using System.Collections.Generic;

using Privotec.Core;

namespace DrabeTia.Glue
{
    /// <summary>
    /// DataGrid大小变化事件
    /// </summary>
    public class SecurityDataGridSizeChangedArg
    {
        /// <summary>
        /// 可见行数
        /// </summary>
        public int LinesCount { get; set; }

        /// <summary>
        /// 可用列
        /// </summary>
        public List<DataField> ActiveFields { get; set; }
    }
}
