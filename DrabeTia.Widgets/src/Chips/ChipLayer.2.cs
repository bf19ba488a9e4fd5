/*
 * Serves as the base for chip-distribution layers. The host sets the price range, plot-area
 * geometry and data collection, then calls Plot with a target rectangle or calls Clear. Both calls
 * only request a repaint, so the drawing happens later in each subclass's Render, which checks
 * IsReadyPlot and NeedClear first.
 */
using System;
using Avalonia;
using Avalonia.Input;
using Avalonia.Media;
using DrabeTia.UI;
using DrabeTia.Util.Extensions;
using Privotec.Sdk.Chips;
using Privotec.Core.Protocols;
using DrabeTia.Glue;

namespace DrabeTia.Widgets.Chips
{
    internal abstract class ChipLayer : Visual
    {
        /// <summary>
        /// Holds the drawing bounds from the last Plot call; subclasses read its width and height
        /// when rendering.
        /// </summary>
        protected Rect _rect;

        public ChipsDataCollection ChipsCollection { get; set; }

        protected bool NeedClear { get; private set; }

        public void Plot(Rect rect)
        {
            _rect = rect;
            NeedClear = false;

            InvalidateVisual();
        }

        public void Clear()
        {
            NeedClear = true;

            InvalidateVisual();
        }

        /// <summary>
        /// NaN means the host hasn't set the value yet; IsReadyPlot blocks drawing until the two
        /// geometry values and both price bounds are set.
        /// </summary>
        public double PlotAreaHeight { get; set; } = double.NaN;
        public double PlotAreaOffsetY { get; set; } = double.NaN;
        public double MaxPrice { get; set; } = double.NaN;
        public double MinPrice { get; set; } = double.NaN;
        public double ClosePrice { get; set; } = double.NaN;
        public double PlotPrice { get; set; } = double.NaN;


        protected bool IsReadyPlot()
        {
            try
            {
                if (!IsVisible) return false;
                if (ChipsCollection == null || ChipsCollection.Chips == null || ChipsCollection.Chips.Datas == null)
                    return false;

                if (double.IsNaN(PlotAreaHeight) || double.IsNaN(PlotAreaOffsetY) || double.IsNaN(MaxPrice) ||
                    double.IsNaN(MinPrice))
                    return false;

                // A zero or inverted price range would divide by zero or flip the price-to-y
                // mapping the subclasses use.
                if (PlotAreaHeight <= 0 || MaxPrice <= MinPrice)
                    return false;

                return true;
            }
            catch (Exception e)
            {
                Logger.Warning("ChipLayer Read Exception " + e.GetMessageAndStackTrace(), true);
                return false;
            }
        }
    }
}
