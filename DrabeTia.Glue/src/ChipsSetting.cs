/*
 * Carries the cost-distribution display settings (algorithm, smoothing, near and far cycle
 * choices, chart type and detail-legend position) and copies itself through a JSON round trip.
 */
using System;
using Privotec.Core;
using Newtonsoft.Json;

namespace DrabeTia.Glue;

/// <summary>
/// 资金成本配置
/// </summary>
[Serializable]
public class ChipsSetting  : ICloneable{
    /// <summary>
    /// 算法类型
    /// </summary>
    [JsonProperty]
    public CostAlgorithmType CostAlgorithmType { get; set; }

    /// <summary>
    /// 平滑
    /// </summary>
    public double Weaken { get; set; }

    /// <summary>
    /// 近期成本的周期数
    /// </summary>
    public CostSetting[] NearCosts { get; set; }

    /// <summary>
    /// 远期成本的周期数
    /// </summary>
    public CostSetting[] FarCosts { get; set; }

    /// <summary>
    /// 图表显示类型，移动窗口，日图或者周图
    /// </summary>
    [JsonProperty]
    public ChipsType SelectChipsType { get; set; }

    /// <summary>
    /// 是否显示价格对应的图例
    /// </summary>
    public bool IsShowDetail { get; set; }
    

    /// <summary>
    /// 显示详情图例的Y坐标
    /// </summary>
    public double ShowDetailY { get; set; }

    /// <summary>
    /// 控件区域的高度
    /// </summary>
    public double ContainerHeight { get; set; }
        
    public object Clone()
    {
        // Serializing and then deserializing with Json.NET builds a deep copy, so the clone gets
        // new NearCosts and FarCosts arrays with new CostSetting items, and editing them leaves
        // the original untouched.
        string strSetStr = JsonConvert.SerializeObject(this);
        return JsonConvert.DeserializeObject<ChipsSetting>(strSetStr);
    }
}

/// <summary>
/// 配置
/// </summary>
[Serializable]
public class CostSetting
{
    public int CycleCount { get; set; }

    public bool IsSelected { get; set; }
}
