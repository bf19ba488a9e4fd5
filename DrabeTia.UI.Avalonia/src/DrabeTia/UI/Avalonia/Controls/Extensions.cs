/*
 * Extension helpers treat a DateTime array as consecutive start/end pairs that describe time
 * segments. They total the segments' minutes, map a minute offset across the segments to a clock
 * time, and pick out the array entries where the month changes. Callers must pass an even-length
 * array to the two minute helpers.
 */
using System;

namespace DrabeTia.UI.Avalonia.Controls
{
    internal static class Extensions
    {
        public static double TotalMinutes(this DateTime[] dateArray)
        {
            // A null array yields 0. An odd length throws, because the last start would have no
            // end.
            if (dateArray == null) return 0;
            if (dateArray.Length % 2 != 0) throw new Exception("Data Invalid");
            int arrayLen = dateArray.Length / 2;
            // The sum starts at 1.0, so one pair 09:00–10:00 returns 61.
            double totalMinutes = 1.0;
            for (int i = 0; i < arrayLen; i++)
            {
                var st = dateArray[i * 2];
                var ed = dateArray[i * 2 + 1];
                totalMinutes += ed.Subtract(st).TotalMinutes;
            }
            return totalMinutes;
        }

        /// <summary>
        /// 根据分钟索引获取时间
        /// </summary>
        /// <param name="dateArray"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static DateTime GetDateTimeByMinuteIndex(this DateTime[] dateArray, double index)
        {
            if (dateArray.Length % 2 != 0) throw new Exception("Data Invalid");
            int arrayLen = dateArray.Length / 2;
            DateTime retDate = dateArray[0];
            for (int i = 0; i < arrayLen; i++)
            {
                var st = dateArray[i * 2];
                // Negating before the remainder keeps the step negative and rounds the start down
                // to the half hour, e.g. 9:45 gives -45 % 30 = -15, so 9:30.
                if (st.Minute % 30 != 0) st = st.AddMinutes(-st.Minute % 30);
                retDate = st;
                var ed = dateArray[i * 2 + 1];
                var seg = ed.Subtract(st).TotalMinutes;
                // For [9:10,10:00,13:00,14:00] and index 70: the first segment is 9:00–10:00 (60),
                // leaving 10, so the result is 13:10. Past the end, the last rounded start is
                // returned.
                if (index <= seg)
                {
                    retDate = retDate.AddMinutes(index);
                    break;
                }
                index -= seg;
            }
            return retDate;
        }

        /// <summary>
        /// 根据天的索引获取时间
        /// </summary>
        /// <param name="dateArray"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static DateTime GetDateTimeByDayIndex(this DateTime[] dateArray, double index)
        {
            // Only id 1, or an id whose month differs from the previous entry, returns a date.
            // Anything else, including 0, returns MaxValue.
            int id = (int)index;
            if (id == 1)
                return dateArray[id];
            else if (id > 1 && id < dateArray.Length && dateArray[id - 1].Month != dateArray[id].Month)
            {
                return dateArray[id];
            }
            return DateTime.MaxValue;
        }
    }

}
