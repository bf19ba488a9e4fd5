/*
 * Carries the display settings for one chip line: an optional brush fixed at init, plus a
 * visibility flag and a cycle count that can still change after creation.
 */
using Avalonia.Media;

namespace DrabeTia.Widgets.Chips
{
    /// <summary>
    ///     筹码线的设置
    /// </summary>
    internal record LineChipSet
    {
        /// <summary>
        ///     画刷
        /// </summary>
        public IBrush? Brush { get; init; }

        /// <summary>
        ///     可见
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        ///     周期的个数
        /// </summary>
        public int CycleCount { get; set; }

        #region Ctor

        public LineChipSet()
        {
            // Lines start visible, and CycleCount stays 0 unless it is set.
            IsVisible = true;
        }

        #endregion
    }
}
