/*
 * Settings for the chip view: the cost algorithm, a weight, lists of near and far cost cycles each
 * flagged as selected, the chosen chip type and detail-panel sizing. Clone makes an independent
 * copy by sending the object through a JSON round trip. The copy's NearCosts and FarCosts arrays
 * are therefore new arrays holding new CostSetting objects, and editing the clone leaves the
 * original untouched.
 */
using System;
using Newtonsoft.Json;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 筹码标准
    /// </summary>
    [Serializable]
    public class ChipsSetting : ICloneable
    {
        /// <summary>
        /// 筹码绘制成本类型
        /// </summary>
        [JsonProperty]
        public CostAlgorithmType CostAlgorithmType { get; set; }

        /// <summary>
        /// 筹码的比重权重
        /// </summary>
        public double Weaken { get; set; }

        /// <summary>
        /// 近期筹码的成本
        /// </summary>
        public CostSetting[] NearCosts { get; set; }

        /// <summary>
        /// 远期筹码的成本
        /// </summary>
        public CostSetting[] FarCosts { get; set; }

        /// <summary>
        /// 选中的筹码类型
        /// </summary>
        [JsonProperty]
        public ChipsType SelectChipsType { get; set; }

        /// <summary>
        /// 是否显示个股八卦数据，个股筹码盈亏详情在该版本暂不开启
        /// </summary>
        public bool IsShowDetail { get; set; }
        public double ShowDetailY { get; set; }
        public double ContainerHeight { get; set; }

        /// <summary>
        /// Serializes then deserializes with Newtonsoft.Json, so every public read/write property
        /// is copied; null arrays stay null. The result is typed object, so callers must cast it
        /// back to ChipsSetting.
        /// </summary>
        public object Clone()
        {
            return JsonConvert.DeserializeObject<ChipsSetting>(JsonConvert.SerializeObject(this));
        }
    }

    /// <summary>
    /// 成本设置
    /// </summary>
    [Serializable]
    public class CostSetting
    {
        /// <summary>
        /// 筹码的成本
        /// </summary>
        public int CycleCount { get; set; }

        /// <summary>
        /// 获取是否选中
        /// </summary>
        public bool IsSelected { get; set; }
    }
}
