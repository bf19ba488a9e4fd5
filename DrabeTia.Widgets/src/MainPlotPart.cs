/*
 * The chart areas a redraw covers; the K-line and trend charts combine them as flags.
 */
using System;

namespace DrabeTia.Widgets
{
    [Flags]
    public enum MainPlotPart
    {
        None = 0,
        KLine = 1,
        Volume = 2,
        MACD = 4,
        KDJ = 8,
        BOLL = 16,
        Zhuan9 = 32
    }
}
