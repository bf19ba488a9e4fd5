/*
 * The maker's SDK chart calculator, written from what the K-line and trend charts call: MACD, KDJ,
 * BOLL, moving averages and the nine-turn counts. Results go into the arrays the caller passes,
 * one slot per bar; a slot the indicator has no value for is NaN (nine-turn: 0). A NaN close (an
 * intraday minute not traded yet) gives NaN at that bar and leaves the running averages as they
 * were.
 */
using System;
using System.Collections.Generic;

namespace Privotec.Sdk
{
    public static class ChartDataCalcuator
    {
        /// <summary>
        /// MACD: DIFF = EMA(close, shortLength) - EMA(close, longLength), DEA = EMA(DIFF, averageLength),
        /// MACD = 2 * (DIFF - DEA). Each EMA starts at its first value and goes on as
        /// EMA = (2 * X + (N - 1) * EMA') / (N + 1). The flag, openValues, crosses and mode are
        /// taken in the callers' form; no caller reads crosses.
        /// </summary>
        public static void CaculateMACD(bool calcAll, double[] closeValues, double[] openValues, int shortLength, int longLength, int averageLength,
            double[] diff, double[] dea, double[] macd, Dictionary<int, KeyValuePair<int, bool>> crosses, int mode)
        {
            double emaShort = double.NaN, emaLong = double.NaN, emaDiff = double.NaN;
            for (int i = 0; i < closeValues.Length; i++)
            {
                var close = closeValues[i];
                if (double.IsNaN(close))
                {
                    diff[i] = dea[i] = macd[i] = double.NaN;
                    continue;
                }
                emaShort = Ema(emaShort, close, shortLength);
                emaLong = Ema(emaLong, close, longLength);
                diff[i] = emaShort - emaLong;
                emaDiff = Ema(emaDiff, diff[i], averageLength);
                dea[i] = emaDiff;
                macd[i] = 2 * (diff[i] - dea[i]);
            }
        }

        /// <summary>
        /// KDJ: RSV = (close - lowest low) / (highest high - lowest low) * 100 over the last n bars
        /// (fewer at the start), K = ((m1 - 1) * K' + RSV) / m1, D = ((m2 - 1) * D' + K) / m2, both
        /// starting from 50, J = 3K - 2D. A flat range keeps RSV at the previous K.
        /// </summary>
        public static void CalcKdj(double[] highValues, double[] lowValues, double[] closeValues, int n, int m1, int m2,
            double[] kValues, double[] dValues, double[] jValues)
        {
            double k = 50, d = 50;
            for (int i = 0; i < closeValues.Length; i++)
            {
                if (double.IsNaN(closeValues[i]))
                {
                    kValues[i] = dValues[i] = jValues[i] = double.NaN;
                    continue;
                }
                double high = double.MinValue, low = double.MaxValue;
                for (int j = Math.Max(0, i - n + 1); j <= i; j++)
                {
                    if (!double.IsNaN(highValues[j])) high = Math.Max(high, highValues[j]);
                    if (!double.IsNaN(lowValues[j])) low = Math.Min(low, lowValues[j]);
                }
                var rsv = high > low ? (closeValues[i] - low) / (high - low) * 100 : k;
                k = ((m1 - 1) * k + rsv) / m1;
                d = ((m2 - 1) * d + k) / m2;
                kValues[i] = k;
                dValues[i] = d;
                jValues[i] = 3 * k - 2 * d;
            }
        }

        /// <summary>
        /// BOLL of a K-line chart: MID = MA(close, day), UPPER/LOWER = MID ± numdev * STD(close, day),
        /// STD being the sample deviation (divided by day - 1). NaN before the first full window.
        /// </summary>
        public static void CalcKLineBoll(double[] closeValues, double[] mid, double[] upper, double[] lower, int day, int numdev)
        {
            Boll(closeValues, mid, upper, lower, day, numdev);
        }

        /// <summary>BOLL of the intraday chart, the same bands over minutes.</summary>
        public static void CalcTrendBoll(double[] closeValues, double[] mid, double[] upper, double[] lower, int period, int width)
        {
            Boll(closeValues, mid, upper, lower, period, width);
        }

        /// <summary>Simple moving average over n values, NaN until n values are there.</summary>
        public static List<double> CalculateAverage(List<double> values, int n)
        {
            var result = new List<double>(values.Count);
            for (int i = 0; i < values.Count; i++)
            {
                double sum = double.NaN;
                if (n > 0 && i >= n - 1)
                {
                    sum = 0;
                    for (int j = i - n + 1; j <= i; j++)
                        sum += values[j];
                }
                result.Add(sum / n);
            }
            return result;
        }

        /// <summary>
        /// Nine-turn rise counts: each bar closing above the close four bars before goes on the run
        /// (1, 2, … 9); another bar ends it, and after 9 a new run starts. With onlyFullRuns only the
        /// runs that reach 9 are marked; the other slots stay 0.
        /// </summary>
        public static void GetNineTurnRiseData(double[] closeValues, int[] result, bool onlyFullRuns = false)
        {
            NineTurn(closeValues, result, onlyFullRuns, (now, before) => now > before);
        }

        /// <summary>Nine-turn fall counts: as the rise counts, for bars closing below the close four bars before.</summary>
        public static void GetNineTurnFallData(double[] closeValues, int[] result, bool onlyFullRuns = false)
        {
            NineTurn(closeValues, result, onlyFullRuns, (now, before) => now < before);
        }

        private static double Ema(double previous, double value, int n)
        {
            return double.IsNaN(previous) ? value : (2 * value + (n - 1) * previous) / (n + 1);
        }

        private static void Boll(double[] closeValues, double[] mid, double[] upper, double[] lower, int n, int width)
        {
            for (int i = 0; i < closeValues.Length; i++)
            {
                mid[i] = upper[i] = lower[i] = double.NaN;
                if (i < n - 1 || n < 2)
                    continue;
                double sum = 0;
                for (int j = i - n + 1; j <= i; j++)
                    sum += closeValues[j];
                var ma = sum / n;
                if (double.IsNaN(ma))
                    continue;
                double squares = 0;
                for (int j = i - n + 1; j <= i; j++)
                    squares += (closeValues[j] - ma) * (closeValues[j] - ma);
                var std = Math.Sqrt(squares / (n - 1));
                mid[i] = ma;
                upper[i] = ma + width * std;
                lower[i] = ma - width * std;
            }
        }

        private static void NineTurn(double[] closeValues, int[] result, bool onlyFullRuns, Func<double, double, bool> onRun)
        {
            int count = 0;
            for (int i = 0; i < closeValues.Length; i++)
            {
                result[i] = 0;
                count = i >= 4 && onRun(closeValues[i], closeValues[i - 4]) ? count % 9 + 1 : 0;
                if (!onlyFullRuns)
                    result[i] = count;
                else if (count == 9)
                    for (int j = 0; j < 9; j++)
                        result[i - j] = 9 - j;
            }
        }
    }
}
