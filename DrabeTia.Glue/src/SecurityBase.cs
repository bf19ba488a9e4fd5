using Privotec.Core;
using Avalonia.Media;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 证券基础数据类
    /// </summary>
    public class SecurityBase : IDataBase
    {
        /// <summary>
        /// 证券
        /// </summary>
        public Security Security { get; set; }

        /// <summary>
        /// 代码
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 昨收价
        /// </summary>
        public double PrevClose { get; set; } = double.NaN;
    }
}
