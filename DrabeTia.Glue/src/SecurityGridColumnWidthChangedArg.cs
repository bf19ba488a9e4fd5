using Privotec.Core;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 品种列表列宽变化事件
    /// </summary>
    public class SecurityGridColumnWidthChangedArg
    {
        /// <summary>
        /// 列品种
        /// </summary>
        public DataField DataField { get; set; }

        /// <summary>
        /// 变化后列宽
        /// </summary>
        public double NewWidth { get; set; }
    }
}
