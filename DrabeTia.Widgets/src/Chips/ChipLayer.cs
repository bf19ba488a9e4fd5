/*
 * Base visual for chip drawing layers, holding the chip data and axis values the owner sets and
 * deciding when a subclass's render draws. Plot records the drawing rectangle and clears the clear
 * flag, Clear sets the flag, and both request a redraw. Subclasses check IsReadyPlot and NeedClear
 * at the start of Render.
 */
using Avalonia;
using Avalonia.Media;
using DrabeTia.Glue;
using DrabeTia.UI;
using DrabeTia.Util.Extensions;
using System;
using Privotec.Core.Protocols;

namespace DrabeTia.Widgets.Chips
{
    abstract class ChipLayer : Visual
    {
        /// <summary>
        /// 筹码数据
        /// </summary>
        public ChipsDataCollection ChipsCollection { get; set; }

        /// <summary>
        /// 绘制区域宽高
        /// </summary>
        protected Rect _rect;

        /// <summary>
        /// 需要清理
        /// </summary>
        protected bool NeedClear { get; private set; }

        /// <summary>
        /// 绘制区：高度
        /// </summary>
        public double PlotAreaHeight { get; set; } = double.NaN;

        /// <summary>
        /// 绘制区：Y轴偏移量
        /// </summary>
        public double PlotAreaOffsetY { get; set; } = double.NaN;

        /// <summary>
        /// 最大值
        /// </summary>
        public double MaxPrice { get; set; } = double.NaN;

        /// <summary>
        /// 最小值
        /// </summary>
        public double MinPrice { get; set; } = double.NaN;

        /// <summary>
        /// 昨收价格
        /// </summary>
        public double ClosePrice { get; set; } = double.NaN;

        /// <summary>
        /// 当前价格
        /// </summary>
        public double PlotPrice { get; set; } = double.NaN;

        /// <summary>
        /// 绘制图填坐标轴参数
        /// </summary>
        /// <param name="rect">区域宽高</param>
        public void Plot(Rect rect)
        {
            _rect = rect;
            // Resetting the flag here is what re-enables drawing after Clear.
            NeedClear = false;
            InvalidateVisual();
        }

        /// <summary>
        /// 清空绘制
        /// </summary>
        public void Clear()
        {
            NeedClear = true;
            InvalidateVisual();
        }

        /// <summary>
        /// Ready only when visible, the chip data chain is non-null, height, offset and price
        /// bounds are numbers, height is positive and MaxPrice exceeds MinPrice, which keeps the
        /// price-span divisions in subclasses positive. ClosePrice and PlotPrice are not checked.
        /// </summary>
        protected bool IsReadyPlot()
        {
            try
            {
                if (!IsVisible)
                {
                    return false;
                }
                else if (ChipsCollection == null || ChipsCollection.Chips == null || ChipsCollection.Chips.Datas==null)
                {
                    return false;
                }
                else if (double.IsNaN(PlotAreaHeight) || double.IsNaN(PlotAreaOffsetY) || double.IsNaN(MaxPrice) || double.IsNaN(MinPrice))
                {
                    return false;
                }
                else if (PlotAreaHeight <= 0 || MaxPrice <= MinPrice)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception while checking is logged and treated as not ready.
                Logger.Warning("ChipLayer Read Exception " + ex.GetMessageAndStackTrace());
                return false;
            }
        }
    }
}
