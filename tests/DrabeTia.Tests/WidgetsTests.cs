using Privotec.Sdk;
using Xunit;

namespace DrabeTia.Tests
{
    // 006's chart indicators (the SDK calculator the K-line and trend charts call), against
    // values worked by hand.
    public class WidgetsTests
    {
        private static void Near(double[] expected, double[] actual, double tolerance)
        {
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
                Assert.Equal(expected[i], actual[i], tolerance);
        }

        [Fact]
        public void Macd_EmasOfCloseThenDeaOfDiff_NaNCloseSkipped()
        {
            // short 2, long 3, average 2: EMA2 = 10, 32/3, 104/9; EMA3 = 10, 21/2, 45/4.
            double[] close = { 10, 11, 12 }, diff = new double[3], dea = new double[3], macd = new double[3];
            ChartDataCalcuator.CaculateMACD(true, close, close, 2, 3, 2, diff, dea, macd, new(), 3);
            Near(new[] { 0, 1.0 / 6, 11.0 / 36 }, diff, 1e-12);
            Near(new[] { 0, 1.0 / 9, 13.0 / 54 }, dea, 1e-12);
            Near(new[] { 0, 1.0 / 9, 7.0 / 54 }, macd, 1e-12);

            // An untraded minute gives NaN at its own bar and leaves the averages as they were.
            close = new[] { 10, double.NaN, 11 };
            ChartDataCalcuator.CaculateMACD(true, close, close, 2, 3, 2, diff, dea, macd, new(), 3);
            Assert.True(double.IsNaN(diff[1]) && double.IsNaN(macd[1]));
            Assert.Equal(1.0 / 6, diff[2], 1e-12);
        }

        [Fact]
        public void Kdj_RsvOverLastNBars_SmoothedFrom50()
        {
            double[] high = { 10, 12, 11, 9, 9 }, low = { 8, 9, 7, 8, 8 }, close = { 9, 12, 7, 8.5, 9 };
            double[] k = new double[5], d = new double[5], j = new double[5];
            ChartDataCalcuator.CalcKdj(high, low, close, 3, 3, 3, k, d, j);
            // RSV 50, 100, 0: K = 50, 200/3, 400/9; D = 50, 500/9, 1400/27; J = 3K - 2D.
            Near(new[] { 50, 200.0 / 3, 400.0 / 9 }, k[..3], 1e-9);
            Near(new[] { 50, 500.0 / 9, 1400.0 / 27 }, d[..3], 1e-9);
            Near(new[] { 50, 800.0 / 9, 800.0 / 27 }, j[..3], 1e-9);
            // Bar 3: highest 12, lowest 7, RSV 30. Bar 4 no longer sees bar 1's high 12:
            // highest 11, lowest 7, RSV 50.
            Assert.Equal(1070.0 / 27, k[3], 1e-9);
            Assert.Equal(3490.0 / 81, k[4], 1e-9);
        }

        [Fact]
        public void BollAndAverage_NaNUntilAFullWindow()
        {
            double[] close = { 1, 2, 3, 4 }, mid = new double[4], up = new double[4], down = new double[4];
            // n 3, width 2: the sample deviation of (1, 2, 3) is 1.
            ChartDataCalcuator.CalcKLineBoll(close, mid, up, down, 3, 2);
            Assert.True(double.IsNaN(mid[0]) && double.IsNaN(up[1]) && double.IsNaN(down[1]));
            Assert.Equal(new[] { 2.0, 3 }, mid[2..]);
            Assert.Equal(new[] { 4.0, 5 }, up[2..]);
            Assert.Equal(new[] { 0.0, 1 }, down[2..]);

            var ma = ChartDataCalcuator.CalculateAverage(new() { 1, 2, 3, 4, 5 }, 3);
            Assert.True(double.IsNaN(ma[0]) && double.IsNaN(ma[1]));
            Assert.Equal(new[] { 2.0, 3, 4 }, ma.GetRange(2, 3));
        }

        [Fact]
        public void NineTurn_CountsBarsAboveTheCloseFourBefore()
        {
            // 1..14 rising: bars 4..12 count 1..9, bar 13 starts a new run.
            var close = Enumerable.Range(1, 14).Select(i => (double)i).ToArray();
            int[] rise = new int[14], fall = new int[14];
            ChartDataCalcuator.GetNineTurnRiseData(close, rise);
            ChartDataCalcuator.GetNineTurnFallData(close, fall);
            Assert.Equal(new[] { 0, 0, 0, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 1 }, rise);
            Assert.All(fall, c => Assert.Equal(0, c));

            // Only full runs: the unfinished run at bar 13 is not marked; a dip ends a run.
            ChartDataCalcuator.GetNineTurnRiseData(close, rise, true);
            Assert.Equal(new[] { 0, 0, 0, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 0 }, rise);
            close[8] = 0;
            ChartDataCalcuator.GetNineTurnRiseData(close, rise, true);
            Assert.All(rise, c => Assert.Equal(0, c));
        }
    }
}
