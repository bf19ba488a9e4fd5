/*
 * The points a ChartDrawingData holds and the chart series draw: a line point (price, average,
 * indicator value; the nine-turn markers carry their count in Average), a volume or MACD bar and a
 * candle. X is the bar's 1-based place on the chart; prices left unset are NaN.
 */
using System;

namespace DrabeTia.Widgets
{
    public class ChartDataItem
    {
        public double X { get; set; }

        public DateTime DateTime { get; set; }
    }

    public class TrendItem : ChartDataItem
    {
        public double Value { get; set; } = double.NaN;

        public double Average { get; set; } = double.NaN;

        public double PreClose { get; set; } = double.NaN;
    }

    public class VolumeItem : ChartDataItem
    {
        public double BeginValue { get; set; } = double.NaN;

        public double EndValue { get; set; } = double.NaN;

        public double Open { get; set; } = double.NaN;

        public double Close { get; set; } = double.NaN;

        public double PreClose { get; set; } = double.NaN;
    }

    public class CandleItem : ChartDataItem
    {
        public double Open { get; set; } = double.NaN;

        public double High { get; set; } = double.NaN;

        public double Low { get; set; } = double.NaN;

        public double Close { get; set; } = double.NaN;

        public double PreClose { get; set; } = double.NaN;
    }
}
