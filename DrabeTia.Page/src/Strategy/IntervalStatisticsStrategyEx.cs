/*
 * Picks the K-line date-time format: minute periods show month, day and time, and all other
 * periods show the full date.
 */
using Privotec.Core;

namespace DrabeTia.Page.Strategy;

public static class IntervalStatisticsStrategyEx
{
    public static string GetKLineDateTimeFormat(this IIntervalStatisticsStrategy interval, Period period)
    {
        var format = "yyyy-MM-dd";

        if (period.IsMinute)
        {
            format = "MM-dd HH:mm";
        }

        return format;
    }
}
