/*
 * Holds a summary of a holdings distribution at one point in time: profit share, average cost, and
 * the 70% and 90% cost bands, all NaN until set. IsValid accepts the record only when every band
 * bound is set and each band's low is strictly below its high.
 */
using System;

namespace DrabeTia.Widgets.Chips;

/// <summary>
/// 筹码分布数据
/// </summary>
internal record ChipsDistributionData
{
    /// <summary>
    /// 是否为分钟线
    /// </summary>
    public bool IsMinutes { get; init; }

    /// <summary>
    /// 时间
    /// </summary>
    public DateTime DateTime { get; init; }

    /// <summary>
    /// 获利比例
    /// </summary>
    public double CloseProfit { get; init; } = double.NaN;

    /// <summary>
    /// 平均成本
    /// </summary>
    public double AverageCost { get; init; } = double.NaN;

    /// <summary>
    /// 90%成本，元组1LowPrice是低位成本1，元组2HighPrice高位成本2
    /// </summary>
    public (double low, double high) Percent90 { get; init; } = new(double.NaN, double.NaN);

    /// <summary>
    /// 70%成本，元组1LowPrice是低位成本1，元组2HighPrice高位成本2
    /// </summary>
    public (double low, double high) Percent70 { get; init; } = new(double.NaN, double.NaN);

    /// <summary>
    /// 是否有效
    /// </summary>
    public bool IsValid
    {
        // A band with equal bounds, such as a Percent90 of (12.5, 12.5), fails these checks just
        // like a band with a NaN bound.
        get
        {
            if (double.IsNaN(Percent70.low) || double.IsNaN(Percent70.high) ||
                double.IsNaN(Percent90.low) || double.IsNaN(Percent90.high))
            {
                return false;
            }

            if (Percent90.low >= Percent90.high)
            {
                return false;
            }

            if (Percent70.low >= Percent70.high)
            {
                return false;
            }

            return true;
        }
    }
}
