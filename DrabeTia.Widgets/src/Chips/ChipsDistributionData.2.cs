/*
 * Holds one chip distribution snapshot for a day or, when IsMinutes is set, for a minute: the
 * profit, the average cost and the 90% and 70% price ranges as begin/end pairs. The constructor
 * fills every number with NaN, so IsValid stays false until both ranges are set with begin below
 * end.
 */
using System;

namespace DrabeTia.Widgets.Chips
{
    /// <summary>
    ///     筹码模型
    /// </summary>
    internal record ChipsDistributionData
    {
        /// <summary>
        ///     分钟
        /// </summary>
        public bool IsMinutes { get; init; }

        /// <summary>
        ///     时间
        /// </summary>
        public DateTime DateTime { get; init; }

        /// <summary>
        ///     平均获利
        /// </summary>
        public double CloseProfit { get; init; }

        /// <summary>
        ///     平均成本
        /// </summary>
        public double AverageCost { get; init; }

        /// <summary>
        ///     百分之九十
        /// </summary>
        public (double begin, double end) Percent90 { get; init; }

        /// <summary>
        ///     百分之七十
        /// </summary>
        public (double begin, double end) Percent70 { get; init; }

        /// <summary>
        ///     <c>true</c> 代表数据有效;否则 <c>false</c>
        /// </summary>
        public bool IsValid
        {
            get
            {
                // Any NaN bound, or a range whose begin is not strictly below its end, fails; for
                // example, Percent90 = (10.5, 10.5) is invalid. CloseProfit and AverageCost are
                // never checked.
                if (double.IsNaN(Percent70.begin) || double.IsNaN(Percent70.end) || double.IsNaN(Percent90.begin) || double.IsNaN(Percent90.end) ||
                    Percent90.begin >= Percent90.end || Percent70.begin >= Percent70.end)
                {
                    return false;
                }

                return true;
            }
        }

        #region Ctor

        public ChipsDistributionData()
        {
            CloseProfit = double.NaN;
            AverageCost = double.NaN;
            Percent90 = (double.NaN, double.NaN);
            Percent70 = (double.NaN, double.NaN);
        }

        #endregion
    }
}
