/*
 * Draws a chip distribution chart from stacked layers: one column layer for the full distribution,
 * six line layers for per-cycle overlays, and a cursor layer. Plot asks ChipsProvider for the
 * column data from Security, SelectTime and ChipMaterialDatas, so those and the price properties
 * must be set first. For the flame or activity types it also fills the line layers, one per
 * selected cycle set, and rebuilds CycleCostInfos from how their totals compare with the column
 * total. UpdateCursor reuses the column data from the last Plot, so it only shows current data
 * after Plot has run.
 */
using System;
using System.Collections.Generic;
using DrabeTia.Glue;
using Avalonia;
using Avalonia.Controls;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.VisualTree;
using Privotec.Sdk.Chips;
using DrabeTia.UI;
using Security = Privotec.Core.Security;

namespace DrabeTia.Widgets.Chips
{
    class ChipsPanel : Panel
    {
        private readonly ColumnChipLayer _columnChip;
        /// <summary>
        /// Six overlay layers; index i draws _flameSets[i] or _activitySets[i], depending on the
        /// chart type.
        /// </summary>
        private readonly LineChipLayer[] _lineChips = new[]
            {new LineChipLayer(), new LineChipLayer(), new LineChipLayer(), new LineChipLayer(), new LineChipLayer(), new LineChipLayer()};
        private readonly CursorChipLayer _cursor = new CursorChipLayer() {IsVisible = false};
        private readonly ChipsProvider _chipsProvider = new ChipsProvider();
        /// <summary>
        /// These placeholder arrays are replaced by Init in the constructor.
        /// </summary>
        private LineChipSet[] _flameSets = new LineChipSet[6];
        private LineChipSet[] _activitySets = new LineChipSet[6];

        public double ClosePrice { get; set; }

        public double MaxPrice { get; set; }

        public double MinPrice { get; set; }

        public double DrawAreaHeight { get; set; }

        public double CrossLineRightValue { get; set; }

        public bool IsVisibleCursor
        {
            get => _cursor.IsVisible;
            set => _cursor.IsVisible = value;
        }

        internal IList<CycleCost> CycleCostInfos { get; private set; }

        public DateTime SelectTime { get; set; }

        public Security Security { get; set; }

        public List<ChipMaterialData> ChipMaterialDatas { get; set; }

        public ChipsDataCollection CurrentData => _columnChip.ChipsCollection;

        public ChipsPanel()
        {
            // Init runs before the layers exist; it only fills the flame and activity sets.
            Init();

            _columnChip = new ColumnChipLayer();
            SetLayerToVisual(_columnChip);
            foreach (var line in _lineChips)
            {
                SetLayerToVisual(line);
            }
            // Avalonia renders later visual children over earlier ones at equal ZIndex, so the
            // cursor, added last, sits above the chip layers.
            SetLayerToVisual(_cursor);
        }

        public bool Plot(Rect rect, ChipsType type = ChipsType.HistoryCost)
        {
            UpdateChipLayerSetting(_columnChip);
            _columnChip.ChipsCollection = CaculateChipsData();

            // On missing or invalid data the overlays keep their old content, but the cycle costs
            // are still rebuilt for the given type.
            if (_columnChip.ChipsCollection == null || !_columnChip.ChipsCollection.IsValid)
            {
                UpdateCycleCostInfo(type);
                return false;
            }

            if (type == ChipsType.HistoryCost)
            {
                _columnChip.IsDrawFullColor = true;
                _columnChip.Plot(rect);
                foreach (var line in _lineChips)
                {
                    line.IsVisible = false;
                }
            }
            else
            {
                // All overlays are shown here, and UpdateLineChips then hides those whose set is
                // not selected.
                foreach (var line in _lineChips)
                {
                    line.IsVisible = true;
                }

                _columnChip.IsDrawFullColor = false;
                _columnChip.Plot(rect);
                UpdateLineChips(type, rect);
                // This runs after UpdateLineChips so each cost ratio reads the freshly computed
                // line totals.
                UpdateCycleCostInfo(type);
            }

            return true;
        }

        public void ClearLayer()
        {
            _columnChip.Clear();
            foreach (var line in _lineChips)
            {
                line.Clear();
            }
        }

        public void UpdateCursor(Rect rect, double y)
        {
            // A NaN position, for example when no pointer position is known, leaves the cursor as
            // it was.
            if (double.IsNaN(y)) return;

            if (IsVisibleCursor)
            {
                UpdateChipLayerSetting(_cursor);
                _cursor.Security = Security;
                _cursor.ChipsCollection = _columnChip.ChipsCollection;
                _cursor.PositionY = y;
                _cursor.Plot(rect);
            }
        }

        /// <summary>
        /// FarCosts and NearCosts are each read at indexes 0..5, so both lists need at least six
        /// entries.
        /// </summary>
        public void UpdateCalculateParas(ChipsSetting setting)
        {
            if (setting == null) return;
            _chipsProvider.CostAlgorithm = setting.CostAlgorithmType;
            _chipsProvider.Weaken = setting.Weaken;
            for (int i = 0; i < 6; i++)
            {
                _flameSets[i].CycleCount = setting.FarCosts[i].CycleCount;
                _flameSets[i].IsVisible = setting.FarCosts[i].IsSelected;
                // Near settings are applied in reverse because _activitySets runs from 100 cycles
                // down to 5; NearCosts[0] therefore lands on _activitySets[5], which starts at 5
                // cycles.
                _activitySets[5 - i].CycleCount = setting.NearCosts[i].CycleCount;
                _activitySets[5 - i].IsVisible = setting.NearCosts[i].IsSelected;
            }
        }

        /// <summary>
        /// Builds the legend rows for flame or activity charts; any other type leaves
        /// CycleCostInfos unchanged.
        /// </summary>
        public void UpdateCycleCostInfo(ChipsType type, bool isReset = false)
        {
            if (type == ChipsType.FlameCost)
            {
                var infoList = new List<CycleCost>();

                for (int i = 0; i < 6; i++)
                {
                    var info = new CycleCost()
                    {
                        Brush = _flameSets[i].Brush,
                        IsVisible = _flameSets[i].IsVisible,
                        CycleCount = _flameSets[i].CycleCount,
                        Cost = (_lineChips[i].ChipsCollection?.AllJeton ?? 0) / (_columnChip.ChipsCollection?.AllJeton ?? 1),
                        IsFlame = true
                    };
                    // Without column data, or on reset, the share is forced to zero instead of
                    // using the fallback divisor.
                    if (_columnChip.ChipsCollection?.AllJeton == null || isReset)
                    {
                        info.Cost = 0;
                    }

                    infoList.Add(info);
                }

                CycleCostInfos = infoList;
            }
            else if (type == ChipsType.ActivityCost)
            {
                var infoList = new List<CycleCost>();

                // Walking the activity sets backwards lists them from 5 cycles up to 100 by
                // default, the same order as the flame list.
                for (int i = 5; i >= 0; i--)
                {
                    var info = new CycleCost()
                    {
                        Brush = _activitySets[i].Brush,
                        IsVisible = _activitySets[i].IsVisible,
                        CycleCount = _activitySets[i].CycleCount,
                        Cost = (_lineChips[i].ChipsCollection?.AllJeton ?? 0) / (_columnChip.ChipsCollection?.AllJeton ?? 1)
                    };
                    if (_columnChip.ChipsCollection?.AllJeton == null || isReset)
                    {
                        info.Cost = 0;
                    }

                    infoList.Add(info);
                }

                CycleCostInfos = infoList;
            }
        }

        private void UpdateLineChips(ChipsType type, Rect rect)
        {
            // Any type other than flame or activity gives null sets, and no overlay is touched.
            var sets = type switch
            {
                ChipsType.FlameCost => _flameSets,
                ChipsType.ActivityCost => _activitySets,
                _ => default
            };

            if (sets == null) return;

            for (int i = 0; i < 6; i++)
            {
                var set = sets[i];
                var line = _lineChips[i];
                if (set.IsVisible)
                {
                    line.IsVisible = true;
                    UpdateChipLayerSetting(line);
                    line.Brush = set.Brush;
                    line.ChipsCollection = CaculateChipsData(type, set.CycleCount);
                    // Line layers take the column's MaxJeton so that overlays and columns share
                    // one horizontal scale.
                    line.ChipsCollection.MaxJeton = _columnChip.ChipsCollection.MaxJeton;
                    line.Plot(rect);
                }
                else
                {
                    line.IsVisible = false;
                }
            }
        }

        private void Init()
        {
            _flameSets = new[]
            {
                new LineChipSet(){Brush = GetBrush(BrushKeys.Red4),CycleCount = 5},
                new LineChipSet(){Brush = GetBrush(BrushKeys.Red6),CycleCount = 10},
                new LineChipSet(){Brush = GetBrush(BrushKeys.Red7),CycleCount = 20},
                new LineChipSet(){Brush = GetBrush(BrushKeys.Red8),CycleCount = 30},
                new LineChipSet(){Brush = GetBrush(BrushKeys.Red9),CycleCount = 60},
                new LineChipSet(){Brush = GetBrush(BrushKeys.Red10),CycleCount = 100},
            };

            _activitySets = new[]
            {
                new LineChipSet(){Brush = GetBrush(BrushKeys.Blue10),CycleCount = 100},
                new LineChipSet(){Brush = GetBrush(BrushKeys.Blue9),CycleCount = 60},
                new LineChipSet(){Brush = GetBrush(BrushKeys.Blue8),CycleCount = 30},
                new LineChipSet(){Brush = GetBrush(BrushKeys.Blue7),CycleCount = 20},
                new LineChipSet(){Brush = GetBrush(BrushKeys.Blue6),CycleCount = 10},
                new LineChipSet(){Brush = GetBrush(BrushKeys.Blue4),CycleCount = 5}
            };
        }

        private void UpdateChipLayerSetting(ChipLayer chipLayer)
        {
            chipLayer.MaxPrice = MaxPrice;
            chipLayer.MinPrice = MinPrice;
            chipLayer.ClosePrice = ClosePrice;
            // Every layer starts plotting 10 px below the panel top.
            chipLayer.PlotAreaOffsetY = 10; ;
            chipLayer.PlotAreaHeight = DrawAreaHeight;
            chipLayer.PlotPrice = CrossLineRightValue;
        }

        /// <summary>
        /// Returns null when the application resource is missing or is not a Brush.
        /// </summary>
        private Brush GetBrush(string key)
        {
            if (Application.Current.TryFindResource(key, out var c))
            {
                if (c is Brush value)
                    return value;
            }

            return null;
        }

        protected void SetLayerToVisual<T>(T visual) where T : ILogical, IVisual
        {
            // Layers are added to both trees, so they are rendered and also join the logical tree
            // that resources and styles pass through.
            VisualChildren.Add(visual);
            LogicalChildren.Add(visual);
        }

        /// <summary>
        /// With the defaults this yields the full history distribution used by the column layer;
        /// overlays pass their own type and cycle count.
        /// </summary>
        private ChipsDataCollection CaculateChipsData(ChipsType type = ChipsType.HistoryCost, int cycleCount = 0)
        {
            return _chipsProvider.CaculateChips(Security, SelectTime, ChipMaterialDatas, type, cycleCount);
        }
    }
}
