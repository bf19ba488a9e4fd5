/*
 * Hosts the holdings-distribution chart as a stack of layers: one column layer for the full
 * distribution, six line layers for per-period distributions, and a price cursor on top. Before
 * plotting, the parent sets the price range, plot height, close and cursor prices, selected time,
 * security and source data through properties. Each layer copies these values through
 * UpdateChipLayerSetting when it is drawn. Two fixed sets of six brush-and-period settings, one
 * for each overlay mode, decide what each line layer shows.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using DrabeTia.Glue;
using DrabeTia.UI;
using System;
using System.Collections.Generic;
using Privotec.Core;
using Privotec.Sdk.Chips;


namespace DrabeTia.Widgets.Chips
{
    internal partial class ChipsPanel : Panel
    {
        /// <summary>
        /// Six settings for the earlier-period overlay, where index i drives line layer i. Init
        /// replaces them with red brushes for 5 to 100 periods.
        /// </summary>
        private LineChipSet[] _flameSets = new LineChipSet[6];
        /// <summary>
        /// Six settings for the recent-period overlay, stored longest first (100 down to 5
        /// periods), so line layer 0 gets the 100-period set.
        /// </summary>
        private LineChipSet[] _activitySets = new LineChipSet[6];
        private readonly ColumnChipLayer _columnChip;
        /// <summary>
        /// Exactly six line layers, one per overlay setting. The plotting loops index all three
        /// arrays together from 0 to 5.
        /// </summary>
        private readonly LineChipLayer[] _lineChips = new LineChipLayer[6]
        {
            new LineChipLayer(), new LineChipLayer(),
            new LineChipLayer(), new LineChipLayer(),
            new LineChipLayer(), new LineChipLayer()
        };
        /// <summary>
        /// Hidden until IsVisibleCursor is set, and UpdateCursor draws nothing while it stays
        /// hidden.
        /// </summary>
        private readonly CursorChipLayer _cursor = new CursorChipLayer() { IsVisible = false };
        private readonly ChipsProvider _chipsProvider = new ChipsProvider();

        #region Property

        public double ClosePrice { get; set; }

        /// <summary>
        /// 绘制区域的最大值
        /// </summary>
        public double MaxPrice { get; set; }

        /// <summary>
        /// 绘制区域的最小值
        /// </summary>
        public double MinPrice { get; set; }

        /// <summary>
        /// 绘制区域的高度
        /// </summary>
        public double DrawAreaHeight { get; set; }

        /// <summary>
        /// 当前价格
        /// </summary>
        public double CrossLineRightValue { get; set; }

        /// <summary>
        /// 当前日期
        /// </summary>
        public DateTime SelectTime { get; set; }

        /// <summary>
        /// 交易标的
        /// </summary>
        public Security Security { get; set; }

        /// <summary>
        /// chip材料
        /// </summary>
        public List<ChipMaterialData> ChipMaterialDatas { get; set; }

        /// <summary>
        /// 光标是否可见
        /// </summary>
        public bool IsVisibleCursor
        {
            set => _cursor.IsVisible = value;
            get => _cursor.IsVisible;
        }

        /// <summary>
        /// 当前chips数据
        /// </summary>
        public ChipsDataCollection CurrentData => _columnChip.ChipsCollection;

        /// <summary>
        /// Chip的周期成本信息
        /// </summary>
        internal IList<CycleCost> CycleCostInfos { get; private set; }

        #endregion

        #region 构造方法

        /// <summary>
        /// Init runs first so both overlay sets hold brushes before anything draws. Layers are then
        /// added in drawing order: columns at the bottom, the line overlays above them, and the
        /// cursor on top.
        /// </summary>
        public ChipsPanel()
        {
            Init();

            _columnChip = new ColumnChipLayer();

            SetLayerToVisual(_columnChip);

            foreach (var item in _lineChips)
            {
                SetLayerToVisual(item);
            }

            SetLayerToVisual(_cursor);
        }

        #endregion

        #region Private Method

        /// <summary>
        /// 初始化画筹码线的颜色和周期
        /// </summary>
        private void Init()
        {
            // Brushes come from the application theme, and a missing key leaves Brush null rather
            // than failing here.
            _flameSets = new LineChipSet[6]
            {
                new LineChipSet(){Brush = GetBrush(BrushKeys.Red4), CycleCount = 5},
                new LineChipSet(){Brush = GetBrush(BrushKeys.Red6), CycleCount = 10},
                new LineChipSet(){Brush = GetBrush(BrushKeys.Red7), CycleCount = 20},
                new LineChipSet(){Brush = GetBrush(BrushKeys.Red8), CycleCount = 30},
                new LineChipSet(){Brush = GetBrush(BrushKeys.Red9), CycleCount = 60},
                new LineChipSet(){Brush = GetBrush(BrushKeys.Red10), CycleCount = 100},
            };
            _activitySets = new LineChipSet[6]
            {
                new LineChipSet(){Brush = GetBrush(BrushKeys.Blue10), CycleCount = 100},
                new LineChipSet(){Brush = GetBrush(BrushKeys.Blue9), CycleCount = 60},
                new LineChipSet(){Brush = GetBrush(BrushKeys.Blue8), CycleCount = 30},
                new LineChipSet(){Brush = GetBrush(BrushKeys.Blue7), CycleCount = 20},
                new LineChipSet(){Brush = GetBrush(BrushKeys.Blue6), CycleCount = 10},
                new LineChipSet(){Brush = GetBrush(BrushKeys.Blue4), CycleCount = 5},
            };
        }

        /// <summary>
        /// 更新geometryAreas设置
        /// </summary>
        /// <param name="chipLayer">Chip图层</param>
        private void UpdateChipLayerSetting(ChipLayer chipLayer)
        {
            chipLayer.MaxPrice = MaxPrice;
            chipLayer.MinPrice = MinPrice;
            chipLayer.ClosePrice = ClosePrice;
            // Every layer gets the same fixed 10-unit top offset and the same range and height, so
            // all layers map prices to the same vertical positions.
            chipLayer.PlotAreaOffsetY = 10d;
            chipLayer.PlotAreaHeight = DrawAreaHeight;
            chipLayer.PlotPrice = CrossLineRightValue;
        }

        /// <summary>
        /// 获取brush
        /// </summary>
        /// <param name="key">主题笔刷key值</param>
        /// <returns></returns>
        private Brush? GetBrush(string key)
        {
            // Needs a running Application. Returns null when the key is absent or the resource is
            // not a Brush.
            if (Application.Current!.TryFindResource(key, out var value) && value is Brush brush)
            {
                return brush;
            }
            return null;
        }

        protected void SetLayerToVisual<T>(T visual) where T : Visual
        {
            // Adding the layer to both collections makes it render and also places it in the
            // logical tree, which Avalonia uses for things like resource lookup.
            VisualChildren.Add(visual);
            LogicalChildren.Add(visual);
        }
        #endregion
    }
}
