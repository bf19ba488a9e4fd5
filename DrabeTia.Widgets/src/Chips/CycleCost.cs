/*
 * Holds one chart chip's cost value and span flag, and derives its display title.
 */
using Newtonsoft.Json;

namespace DrabeTia.Widgets.Chips
{
    internal record CycleCost : LineChipSet
    {
        public bool IsFlame { get; set; }

        public double Cost { get; set; }

        /// <summary>
        /// E.g. CycleCount 20 with IsFlame true gives 20周期前成本; false gives 20周期内成本.
        /// </summary>
        public string Title => $"{CycleCount}周期" + (IsFlame ? "前" : "内") + "成本";
    }
}
