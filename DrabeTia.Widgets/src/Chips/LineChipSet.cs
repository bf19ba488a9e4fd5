using Avalonia.Media;

namespace DrabeTia.Widgets.Chips;

/// <summary>
/// 线性筹码设置
/// </summary>
internal record LineChipSet
{
    /// <summary>
    /// 画刷
    /// </summary>
    public IBrush Brush { get; init; }
    /// <summary>
    /// 是否可见
    /// </summary>
    public bool IsVisible { get; set; } = true;
    /// <summary>
    /// 周期数
    /// </summary>
    public int CycleCount { get; set; }
}

/// <summary>
/// 周期成本
/// </summary>
internal record CycleCost : LineChipSet
{
    /// <summary>
    /// 是否是火焰山（多周期）
    /// </summary>
    public bool IsFlame { get; set; } = false;
    /// <summary>
    /// 周期成本
    /// </summary>
    public double Cost { get; set; }

    /// <summary>
    /// 标题
    /// </summary>
    public string Title => $"{CycleCount}周期{(IsFlame ? "前" : "内")}成本";
}
