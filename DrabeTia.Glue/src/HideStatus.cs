/*
 * When a page component is left out, as flags read from the HideCondition attribute of the page
 * configuration: for guests, or for signed-in users. Each flag goes by several names.
 */
using System;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 组件隐藏条件
    /// </summary>
    [Flags]
    public enum HideStatus
    {
        /// <summary>
        /// 全支持
        /// </summary>
        None = 0,
        Show = None,
        Support = None,
        /// <summary>
        /// 仅非游客支持（游客隐藏）
        /// </summary>
        Guest = 1,
        HideGuest = Guest,
        LoginOnly = Guest,
        /// <summary>
        /// 仅游客支持
        /// </summary>
        Vip = 2,
        HideOnly = Vip,
        VisitOnly = Vip,
    }
}
