/*
 * Provides a cached display scaling factor and row-layout arithmetic for grids. GetDpiScale asks
 * the platform hook once and keeps the answer in scaling. It turns a negative value into 1 and
 * adds 0.01 when IsLoop reports false. CalcRowOffset first lowers rowHeight until all rows fit the
 * available height, then raises it while spare space allows, and returns how many rows can gain
 * one more unit.
 */
using DrabeTia.Util.Platform;
using System;

namespace DrabeTia.Util
{
    public static class Formulas
    {
        //求两个数的最大公约数
        private static double GetCommonDivisor(double a, double b)
        {
            double r = 0;
            while (true)
            {
                r = a % b;
                a = b;
                b = r;
                if (b == 0)
                    return a;
            }
        }

        //判断是否是无限循环小数
        private static bool IsLoop(double a, double b)
        {
            // The common divisor is found with floating-point %. IsLoop is false only when 7
            // divided by that divisor leaves no prime factor other than 2 and 5. Examples: scaling
            // 1.75 has divisor 1.75, giving 7/1.75 = 4, so it becomes 1.76. Scaling 1 gives 7 and
            // scaling 1.5 gives 14 then 7, so both are kept.
            double result = GetCommonDivisor(a, b);
            b /= result;
            while (b % 2 == 0)
                b /= 2;
            while (b % 5 == 0)
                b /= 5;
            if (b == 1)
                return false;
            return true;
        }

        /// <summary>
        /// -1 is the marker for "not computed yet"; after the first call the value is fixed for the
        /// rest of the process.
        /// </summary>
        static double scaling = -1;

        public static double GetDpiScale()
        {
            if(scaling < 0)
            {
                try
                {
                    scaling = MyAppBuilderDesktopExtensions.PlatfromFormulas?.GetDpiScale()??1;
                    // A zero result becomes 0.01 through the nudge below, because the divisor of 0
                    // and 7 is 7.
                    scaling = scaling < 0 ? 1 : scaling;
                    if (!IsLoop(scaling, 7))
                        scaling += 0.01;
                }
                catch
                {
                    scaling = 1; //防止下次重复执行
                }
            }
            return scaling;
        }

        public static int CalcRowOffset(ref double rowHeight, double rowActiveHeight, double dataGridContentLines)
        {
            CalRowHeightMinLimit(ref rowHeight, rowActiveHeight, dataGridContentLines);
            return CalRowOffset(ref rowHeight, rowActiveHeight, dataGridContentLines);
        }

        internal static int CalRowOffset(ref double rowHeight, double rowActiveHeight, double dataGridContentLines)
        {
            double scaling = GetDpiScale();
            // Spare scaled pixels divided by the pixel growth of one row when its height rises by
            // 1. Example with scale 1, height 105, 10 lines and row height 9: (105 - 90) / 1 = 15.
            double result = (rowActiveHeight*scaling - Math.Round(scaling*rowHeight)*dataGridContentLines)/(Math.Round(scaling*(rowHeight + 1)) - Math.Round(scaling*rowHeight));
            int resultInt = (int) result;
            // 15 is more than 10 lines, so row height goes to 10 and the spare (105 - 100) / 1 = 5
            // is returned. rowHeight is left at 10 for the caller.
            if(resultInt > dataGridContentLines)
            {
                rowHeight = rowHeight + 1;
                resultInt = CalRowOffset(ref rowHeight, rowActiveHeight, dataGridContentLines);
            }
            return resultInt;
        }

        internal static void CalRowHeightMinLimit(ref double rowHeight, double rowActiveHeight, double dataGridContentLines)
        {
            double scaling = GetDpiScale();
            double result = rowActiveHeight * scaling - Math.Round(scaling * rowHeight) * dataGridContentLines;
            // Example with scale 1, height 100 and 10 lines: row height 12 gives -20, 11 gives
            // -10, and 10 gives 0, where the loop stops.
            while(result < 0)
            {
                rowHeight = rowHeight - 1;
                result = rowActiveHeight * scaling - Math.Round(scaling * rowHeight) * dataGridContentLines;
            }
        }
    }
}
