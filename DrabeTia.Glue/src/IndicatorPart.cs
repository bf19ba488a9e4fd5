/*
 * The parts of an indicator that Indicator.EqualWith compares, as flags.
 */
using System;

namespace DrabeTia.Glue
{
    [Flags]
    public enum IndicatorPart : byte
    {
        /// <summary>
        /// 参数
        /// </summary>
        Para = 1,
        /// <summary>
        /// 样式
        /// </summary>
        Style = 2,
    }
}
