/*
 * Drives drawing and cost reporting for the panel. Plot first computes the full distribution into
 * the column layer. Only if that result is valid does it draw it and, in the overlay modes,
 * compute and draw one distribution per visible period setting on the matching line layer, then
 * rebuild CycleCostInfos as each period's share of the total. UpdateCalculateParas sets the
 * provider's algorithm and the overlay period counts and visibility, so it must run before Plot
 * for those to take effect. UpdateCursor reuses the column layer's latest data.
 */
using System.Collections.Generic;
using DrabeTia.UI;
using Avalonia;
using DrabeTia.Glue;

namespace DrabeTia.Widgets.Chips
{
    partial class ChipsPanel
    {
        /// <summary>
        /// 绘制
        /// </summary>
        public bool Plot(Rect rect, ChipsType type = ChipsType.Cyqk)
        {
            // Settings are pushed before computing so the column layer draws against the current
            // price range and height.
            UpdateChipLayerSetting(_columnChip);
            //计算筹码数据
            _columnChip.ChipsCollection = CaculateChipsData();
            // A null or invalid result returns false without drawing. In either case,
            // UpdateCycleCostInfo sets every cost to 0.
            if (_columnChip.ChipsCollection is null || !_columnChip.ChipsCollection.IsValid)
            {
                UpdateCycleCostInfo(type, true);
                return false;
            }
            //对筹码数据绘制柱状图
            if (type == ChipsType.Cyqk)
            {
                // In the plain distribution mode the columns are drawn in full color and every
                // overlay is hidden, while CycleCostInfos is left unchanged.
                _columnChip.IsDrawFullColor = true;
                _columnChip.Plot(rect);
                //设置线筹码不可见
                foreach (var item in _lineChips)
                {
                    item.IsVisible = false;
                }
            }
            else
            {
                foreach (var item in _lineChips)
                {
                    item.IsVisible = true;
                }

                // With overlays, the columns are drawn without full color and the period lines are
                // drawn over them.
                _columnChip.IsDrawFullColor = false;
                _columnChip.Plot(rect);
                //绘制套筹码
                UpdateLineChips(type, rect);
                UpdateCycleCostInfo(type);
            }

            return true;
        }
        /// <summary>
        /// 清除筹码
        /// </summary>
        public void ClearLayer()
        {
            //清除筹码
            _columnChip.Clear();
            //清除线性筹码
            foreach (var item in _lineChips)
            {
                item.Clear();
            }
        }

        /// <summary>
        /// 更新光标
        /// </summary>
        /// <param name="rect">绘图区</param>
        /// <param name="y">Y数值</param>
        public void UpdateCursor(Rect rect, double y)
        {
            // A NaN position is ignored, and the cursor keeps its last drawing.
            if (double.IsNaN(y))
            {
                return;
            }

            if (IsVisibleCursor)
            {
                UpdateChipLayerSetting(_cursor);
                _cursor.Security = Security;
                // The cursor reads the same collection the columns were last drawn from.
                _cursor.ChipsCollection = _columnChip.ChipsCollection;
                _cursor.PositionY = y;
                _cursor.Plot(rect);
            }
        }

        /// <summary>
        /// 更新计算参数
        /// </summary>
        public void UpdateCalculateParas(ChipsSetting setting)
        {
            if (setting is null)
                return;
            _chipsProvider.CostAlgorithm = setting.CostAlgorithmType;
            _chipsProvider.Weaken = setting.Weaken;
            // Expects at least six entries in FarCosts and NearCosts. Far settings map straight to
            // line layers, but near settings map in reverse: NearCosts[0] goes to
            // _activitySets[5], which by default is the 5-period set.
            for (int i = 0; i < 6; i++)
            {
                _flameSets[i].CycleCount = setting.FarCosts[i].CycleCount;
                _flameSets[i].IsVisible = setting.FarCosts[i].IsSelected;
                _activitySets[5 - i].CycleCount = setting.NearCosts[i].CycleCount;
                _activitySets[5 - i].IsVisible = setting.NearCosts[i].IsSelected;
            }
        }

        /// <summary>
        /// 更新周期成本
        /// </summary>
        /// <param name="type"><see cref="ChipsType"/>类型</param>
        public void UpdateCycleCostInfo(ChipsType type, bool isReset = false)
        {
            // Cost is the period layer's AllJeton divided by the total's, so 300 over 1200 gives
            // 0.25. A missing total, or isReset, forces every cost to 0.
            if (type == ChipsType.Flame)
            {
                var layers = new List<CycleCost>();
                for (int i = 0; i < 6; i++)
                {
                    var value = new CycleCost
                    {
                        Brush = _flameSets[i].Brush,
                        IsVisible = _flameSets[i].IsVisible,
                        CycleCount = _flameSets[i].CycleCount,
                        Cost = (_lineChips[i].ChipsCollection?.AllJeton ?? 0) / (_columnChip.ChipsCollection?.AllJeton ?? 1),
                        IsFlame = true,

                    };
                    if (!(_columnChip.ChipsCollection?.AllJeton).HasValue || isReset)
                    {
                        value.Cost = 0;
                    }
                    layers.Add(value);
                }
                CycleCostInfos = layers;
            }
            else if (type == ChipsType.Activity)
            {
                var layers = new List<CycleCost>();
                // Walking from 5 down to 0 restores the NearCosts order, so list entry 0 describes
                // NearCosts[0] and pairs it with _lineChips[5].
                for (int i = 5; i >= 0; i--)
                {
                    var value = new CycleCost
                    {
                        Brush = _activitySets[i].Brush,
                        IsVisible = _activitySets[i].IsVisible,
                        CycleCount = _activitySets[i].CycleCount,
                        Cost = (_lineChips[i].ChipsCollection?.AllJeton ?? 0) / (_columnChip.ChipsCollection?.AllJeton ?? 1),
                    };
                    if (!(_columnChip.ChipsCollection?.AllJeton).HasValue || isReset)
                    {
                        value.Cost = 0;
                    }
                    layers.Add(value);
                }
                CycleCostInfos = layers;
            }
        }

        /// <summary>
        /// 更新线性筹码
        /// </summary>
        /// <param name="type"><see cref="ChipsType"/>类型</param>
        /// <param name="rect">绘图区</param>
        private void UpdateLineChips(ChipsType type, Rect rect)
        {
            // Only the two overlay modes have settings, so any other type draws no lines.
            var sp = type switch
            {
                ChipsType.Flame => _flameSets,
                ChipsType.Activity => _activitySets,
                _ => null
            };
            if (sp is null)
                return;
            for (int i = 0; i < 6; i++)
            {
                var set = sp[i];
                var item = _lineChips[i];
                if (set.IsVisible)
                {
                    item.IsVisible = true;
                    UpdateChipLayerSetting(item);
                    item.Brush = set.Brush;
                    // Each visible setting gets its own calculation for its period count, using
                    // the same security, time and source data as the columns.
                    item.ChipsCollection = CaculateChipsData(type, set.CycleCount);
                    if (item.ChipsCollection is null)
                    {
                        item.Clear();
                        continue;
                    }
                    //看谁是累计筹码高
                    item.ChipsCollection.MaxJeton = _columnChip.ChipsCollection.MaxJeton;
                    item.Plot(rect);
                }
                else
                {
                    // A hidden setting hides its layer without clearing it.
                    item.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// 计算筹码数据
        /// </summary>
        /// <param name="type"></param>
        /// <param name="cycleCount"></param>
        /// <returns></returns>
        private ChipsDataCollection? CaculateChipsData(ChipsType type = ChipsType.Cyqk, int cycleCount = 0)
        {
            // The default arguments (plain type, zero periods) produce the full distribution used
            // by the column layer.
            return _chipsProvider.CaculateChips(Security, SelectTime, ChipMaterialDatas, type, cycleCount);
        }
    }
}
