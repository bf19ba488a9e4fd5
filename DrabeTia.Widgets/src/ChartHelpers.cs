/*
 * Layout constants the K-line and trend charts and the cross-line mask share: the margins around
 * the plot area, the candle widths and gaps per zoom step, the fewest bars kept on screen, the
 * half-pixel shift that keeps one-pixel lines sharp, and the trend chart's minutes per axis label
 * by market (ParentOldId).
 */
using System.Collections.Generic;

namespace DrabeTia.Widgets
{
    public static class ChartHelpers
    {
        public const double DefaultKLineMargin = 2;

        public const double DefaultOxyPlotMargin = 8;

        public static readonly double[] StickWidths = { 1, 3, 5, 7, 9, 11, 13, 15, 17, 19, 21 };

        public static readonly double[] StickIntervals = { 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6 };

        public const int DefaultZoomIndex = 3;

        public const int LeastKLineCount = 10;

        public const double OffsetX = 0.5;

        public const double OffsetY = 0.5;

        public static readonly Dictionary<int[], int> BaseMarketStepDic = new()
        {
            // US exchanges: 390-minute sessions
            { new[] { 160, 161, 162, 163, 164, 165, 166, 167, 168, 169, 170, 171, 172, 173 }, 60 },
            // futures, gold and foreign exchanges: long and night sessions
            { new[] { 112, 113, 114, 115, 116, 117, 118, 127, 128, 130, 131, 132, 133, 134, 135 }, 120 },
        };
    }

    public enum EnumCandleDateTimeAxisSelected
    {
        None,
        Volume,
        Macd,
        KDJ
    }

    public enum EnumTrendDateTimeAxisSelected
    {
        None,
        Volume,
        MACD,
        KDJ,
        BOLL
    }
}
