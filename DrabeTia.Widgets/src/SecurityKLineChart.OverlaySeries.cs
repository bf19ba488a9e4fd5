/*
 * Builds the drawable indicator series for the K-line chart from whole price arrays, starting at a
 * visible offset. Each calculator finds the indicator settings for the current Period and computes
 * raw values through ChartDataCalcuator. It then walks from offset, adding every usable value to
 * CachePoints, and when KLineStep is above one it also adds one value per step to Points. The
 * methods share the SecurityChartKLineDataContext. They read KLineStep and DecimalDigit from it,
 * and CalculateBoll writes the BOLL title and range back. _pointerIndex picks which value fills
 * each series' Content and Arrow: -1 means the latest value, otherwise the cursor position
 * relative to offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Threading;
using DrabeTia.Glue;
using DrabeTia.Resources;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.PrivotecConvers;
using DrabeTia.Util;
using Privotec.Sdk;
using static OxyPlot.Axes.LinearAxis;
using Privotec.Core.Protocols;
using System.Reactive;
using System.Diagnostics;
using Avalonia.Data.Converters;
using OxyPlot.Avalonia;
using OxyPlot;
using OxyPlot.Series;
using DrabeTia.Widgets;

namespace DrabeTia.Widgets
{
    public partial class SecurityKLineChart : PrivotecControl
    {
        /// <summary>
        /// Returns the MID, UPPER and LOWER series in that order, because the style loop at the end
        /// matches styles to series by position. If no BOLL indicator exists for the current
        /// Period, the list comes back empty.
        /// </summary>
        private List<ChartDrawingData> CalculateBoll(double[] closeValues, int offset)
        {
            var after = new List<ChartDrawingData>();

            try
            {
                // Without a matching configuration there are no period or deviation parameters, so
                // the method leaves before touching the context.
                var indicator = Indicators.FirstOrDefault(i => i.Name == "BOLL" && i.Period == Period);
                if (indicator == null)
                    return after;

                // Both parameter values are cast to int, and they are found by the exact Name
                // strings shown.
                var day = (int)indicator.Parameters.FirstOrDefault(p => p.Name == "计算周期").Value;
                var numdev = (int)indicator.Parameters.FirstOrDefault(p => p.Name == "股票参数特性").Value;

                var context = Context as SecurityChartKLineDataContext;
                int kLineStep = context.KLineStep;

                context.BOLLTitle = $"BOLL({day},{numdev})";
                // The calculator fills the three arrays in place, one slot per close value. They are
                // read below as the MID, UPPER and LOWER bands.
                var midValues = new double[closeValues.Length];
                var upperValues = new double[closeValues.Length];
                var lowerValues = new double[closeValues.Length];
                ChartDataCalcuator.CalcKLineBoll(closeValues, midValues, upperValues, lowerValues, day, numdev);
                // maxVal starts at 0 and minVal starts at NaN, so the first usable value seeds the
                // minimum. Both are shared across all three bands, so the range stored in the
                // context covers the whole band set.
                double maxVal = 0, minVal = double.NaN;



                var ma = new ChartDrawingData();
                ma.Name = "MID";
                ma.CachePoints = new List<ChartDataItem>();
                ma.CreatePoints(kLineStep);
                double val = 0;
                var cur = 0;
                // Values before offset are never drawn. Leading NaN values, where the band is not
                // yet defined, are skipped without taking an X slot number.
                for (var i = offset; i < midValues.Length; i++)
                {
                    if (double.IsNaN(midValues[i]))
                        continue;


                    // X is 1-based from offset. For example, with offset 100, index 100 gets X 1
                    // and index 105 gets X 6.
                    ma.CachePoints.Add(new TrendItem { X = i + 1 - offset, Value = midValues[i] });
                    // With kLineStep 3 and offset 100, indexes 100, 103 and 106 become Points X 1,
                    // 2 and 3. If one of those indexes is NaN, it was skipped above and adds no
                    // point.
                    if (kLineStep > 1 && (i - offset) % kLineStep == 0)
                    {
                        ma.Points.Add(new TrendItem { X = ma.Points.Count + 1, Value = midValues[i] });
                    }


                    if (maxVal < Math.Abs(midValues[i]))
                        maxVal = Math.Abs(midValues[i]);
                    if (double.IsNaN(minVal))
                        minVal = midValues[i];
                    else if (minVal > Math.Abs(midValues[i]))
                        minVal = Math.Abs(midValues[i]);
                    // After the loop, cur holds the last non-NaN index. It is the value shown when
                    // no cursor is active.
                    cur = i;
                }

                bool isNext = true;
                // When _pointerIndex is -1, cur stays at the latest value. Otherwise cur becomes
                // offset + _pointerIndex, so with offset 100 and pointer 5 the legend reads
                // midValues[105].
                if (midValues.Length >= offset + _pointerIndex)
                    cur = _pointerIndex == -1 ? cur : offset + _pointerIndex;
                if (midValues.Any() && cur >= 0 && cur < midValues.Count())
                {
                    val = midValues[cur];
                }
                else
                    isNext = false;
                double pre;
                // At cur 0 there is no previous value, so isNext is cleared and no arrow is set.
                if (cur >= 1 && cur < midValues.Count() + 1)
                    pre = midValues[cur - 1];
                else
                {
                    pre = 0;
                    isNext = false;
                }
                // A NaN at the chosen index is shown as 0.00, because Content is formatted with
                // two decimals.
                val = double.IsNaN(val) ? 0 : val;
                ma.Content = val.ToString("F2");

                // An equal value counts as down. A NaN previous value also gives ArrowDown,
                // because comparisons with NaN are false.
                if (isNext)
                    ma.Arrow = val > pre ? ArrowUp : ArrowDown;
                

                after.Add(ma);
                // The UPPER band repeats the MID steps on upperValues. It keeps extending maxVal and
                // minVal.
                var up = new ChartDrawingData();
                up.Name = "UPPER";
                up.CachePoints = new List<ChartDataItem>();
                up.CreatePoints(kLineStep);
                val = 0;
                cur = 0;
                for (var i = offset; i < upperValues.Length; i++)
                {
                    if (double.IsNaN(upperValues[i]))
                        continue;


                    up.CachePoints.Add(new TrendItem { X = i + 1 - offset, Value = upperValues[i] });
                    if (kLineStep > 1 && (i - offset) % kLineStep == 0)
                    {
                        up.Points.Add(new TrendItem { X = up.Points.Count + 1, Value = upperValues[i] });
                    }


                    if (maxVal < Math.Abs(upperValues[i]))
                        maxVal = Math.Abs(upperValues[i]);
                    if (double.IsNaN(minVal))
                        minVal = upperValues[i];
                    else if (minVal > Math.Abs(upperValues[i]))
                        minVal = Math.Abs(upperValues[i]);
                    cur = i;
                }

                // The cursor and arrow are resolved again against upperValues, the same way as for MID.
                isNext = true;
                if (upperValues.Length >= offset +_pointerIndex)
                    cur = _pointerIndex == -1 ? cur : offset + _pointerIndex;
                if (upperValues.Any() && cur >= 0 && cur < upperValues.Count())
                {
                    val = upperValues[cur];
                }
                else
                    isNext = false;
                double pre2;
                if (cur >= 1 && cur < upperValues.Count() + 1)
                    pre2 = upperValues[cur - 1];
                else
                {
                    pre2 = 0;
                    isNext = false;
                }
                val = double.IsNaN(val) ? 0 : val;
                up.Content = val.ToString("F2");

                if (isNext)
                    up.Arrow = val > pre2 ? ArrowUp : ArrowDown;
                
                after.Add(up);
                // The LOWER band repeats the same steps on lowerValues.
                var down = new ChartDrawingData();
                down.Name = "LOWER";
                down.CachePoints = new List<ChartDataItem>();
                down.CreatePoints(kLineStep);
                val = 0;
                cur = 0;
                for (var i = offset; i < upperValues.Length; i++)
                {
                    if (double.IsNaN(lowerValues[i]))
                        continue;


                    down.CachePoints.Add(new TrendItem { X = i + 1 - offset, Value = lowerValues[i] });
                    if (kLineStep > 1 && (i - offset) % kLineStep == 0)
                    {
                        down.Points.Add(new TrendItem { X = down.Points.Count + 1, Value = lowerValues[i] });
                    }


                    if (maxVal < Math.Abs(lowerValues[i]))
                        maxVal = Math.Abs(lowerValues[i]);
                    if (double.IsNaN(minVal))
                        minVal = lowerValues[i];
                    else if (minVal > Math.Abs(lowerValues[i]))
                        minVal = Math.Abs(lowerValues[i]);
                    cur = i;
                }

                isNext = true;
                if (lowerValues.Length >= offset + _pointerIndex)
                    cur = _pointerIndex == -1 ? cur : offset + _pointerIndex;
                if (lowerValues.Any() && cur >= 0 && cur < lowerValues.Count())
                {
                    val = lowerValues[cur];
                }
                else
                    isNext = false;

                double pre3;
                if (cur >= 1 && cur < lowerValues.Count() + 1)
                    pre3 = lowerValues[cur - 1];
                else
                {
                    pre3 = 0;
                    isNext = false;
                }
                val = double.IsNaN(val) ? 0 : val;
                down.Content = val.ToString("F2");

                if (isNext)
                    down.Arrow = val > pre3 ? ArrowUp : ArrowDown;
                
                after.Add(down);

                // Receives the largest absolute value across the three bands. If no value was
                // usable, the minimum falls back to 0.
                context.BOLLRangeMax = maxVal;
                if (double.IsNaN(minVal))
                {
                    minVal = 0;
                }
                context.BOLLRangeMin = minVal;
                // Style i is applied to series i, which matches the MID, UPPER and LOWER order of
                // after.
                for (int i = 0; i < indicator.Styles.Count; i++)
                {
                    after[i].IsVisible = indicator.Styles[i].IsVisible;
                    after[i].Brush = Brush.Parse(indicator.Styles[i].StrokeColor);
                }
            }
            catch(Exception ex)
            {
                // Failures are logged and the series built so far are still returned. The caller
                // may get fewer than three series.
                Logger.Error($"{nameof(CalculateBoll)} Error:{ex.Message}, {ex.StackTrace}", true);
            }
            return after;
        }

        /// <summary>
        /// Builds one series of nine-turn markers. Each point's Value is the bar's high for rise
        /// counts or its low for fall counts. Average carries the count, positive for rise and
        /// negated for fall.
        /// </summary>
        private List<ChartDrawingData> Calculate9Zhuan(double[] closeValues, double[] highValues, double[] lowValues, int offset, int kLineStep)
        {
            var after = new List<ChartDrawingData>();
            var m9 = new ChartDrawingData();
            m9.Name = "Zhuan9";
            m9.CachePoints = new List<ChartDataItem>();
            var context = Context as SecurityChartKLineDataContext;
            // Points are sized from the context's KLineStep. The loops below step by the kLineStep
            // argument.
            var kLineStep1 = context.KLineStep;
            m9.CreatePoints(kLineStep1);
            // m9 is added before the try block, so even a failure returns the series with whatever
            // markers were added.
            after.Add(m9);
            try
            {
                int[] turnRise = new int[closeValues.Length];
                int[] turnFall = new int[closeValues.Length];
                // Both arrays receive one turn count per close value. Only indexes with a nonzero
                // count become markers.
                ChartDataCalcuator.GetNineTurnRiseData(closeValues, turnRise, false);
                ChartDataCalcuator.GetNineTurnFallData(closeValues, turnFall, false);


                // barCount goes up by one at each index that is a multiple of kLineStep, which
                // numbers the merged bars.
                int barCount = 0;

                for (var i = 0; i < turnRise.Length; i++)
                {
                    if (kLineStep > 1)
                    {
                            if (i % kLineStep == 0)
                            {
                                barCount += 1;
                                // An index must be at or past offset, and barCount must also reach
                                // the merged offset, before a marker is kept.
                                if (i - offset >= 0 && barCount - offset / kLineStep >= 0 && turnRise[i] != 0)
                                {
                                    // With kLineStep 2 and offset 0, indexes 0, 1, 2 and 3 get X
                                    // 1, 2, 2 and 3 through these two formulas.
                                    m9.Points.Add(new TrendItem { X = barCount - 1 - (offset / kLineStep) + 1, Value = highValues[i], Average = turnRise[i] });
                                }
                            }
                            else
                            {
                                if (i - offset >= 0 && barCount - offset / kLineStep >= 0 && turnRise[i] != 0)
                                {
                                    m9.Points.Add(new TrendItem { X = barCount - (offset / kLineStep) + 1, Value = highValues[i], Average = turnRise[i] });
                                }
                            }
                    }
                    else
                    {
                        // Without merging, X is 1-based from offset, the same as CachePoints in
                        // the line series.
                        if (i - offset >= 0 && turnRise[i] != 0)
                        {
                            m9.Points.Add(new TrendItem { X = i - offset + 1, Value = highValues[i], Average = turnRise[i] });
                        }
                    }
                }

                // barCount restarts so fall markers are numbered the same way as rise markers.
                barCount = 0;
                for (var i = 0; i < turnFall.Length; i++)
                {
                    if (kLineStep > 1)
                    {
                        if (i % kLineStep == 0)
                        {
                            barCount += 1;
                            if (i - offset >= 0 && barCount - offset / kLineStep >= 0 && turnFall[i] != 0)
                            {
                                m9.Points.Add(new TrendItem { X = barCount - 1 - (offset / kLineStep) + 1, Value = lowValues[i], Average = -turnFall[i] });
                            }
                        }
                        else
                        {
                            if (i - offset >= 0 && barCount - offset / kLineStep >= 0 && turnFall[i] != 0)
                            {
                                m9.Points.Add(new TrendItem { X = barCount - (offset / kLineStep) + 1, Value = lowValues[i], Average = -turnFall[i] });
                            }
                        }
                    }
                    else
                    {
                        if (i - offset >= 0 && turnFall[i] != 0)
                        {
                            m9.Points.Add(new TrendItem { X = i - offset + 1, Value = lowValues[i], Average = -turnFall[i] });
                        }
                    }
                }


                return after;

            }
            catch (Exception)
            {
                return after;
            }
        }

        /// <summary>
        /// Builds one moving-average series for each integer parameter of the indicator named
        /// identity in the current Period. Each series is named "MA" plus that parameter value.
        /// </summary>
        private List<ChartDrawingData> CalculateMA(List<double> sourceValues, int offset, string identity)
        {
            var after = new List<ChartDrawingData>();
            var context = Context as SecurityChartKLineDataContext;

            // Indicators may be null here, and the method then returns an empty list.
            var indicator = Indicators?.FirstOrDefault(i => i.Name == identity && i.Period == Period);
            if (indicator == null)
                return after;
            // Two decimals are used unless identity is exactly "MA", which uses the security's
            // DecimalDigit.
            int precision = 2;
            if (identity == "MA")
            {
                precision = context.DecimalDigit;
            }
            int kLineStep = context.KLineStep;
            foreach (var parameter in indicator.Parameters)
            {
                // Parameters that are not int are skipped and add no series.
                if (parameter.Value is int)
                {
                    double val = 0;
                    var item = new ChartDrawingData
                    {
                        Name = "MA" + parameter.Value.ToString(),
                        CachePoints = new List<ChartDataItem>()
                    };
                    item.CreatePoints(kLineStep);
                    var seriesValues = ChartDataCalcuator.CalculateAverage(sourceValues, (int)parameter.Value);
                    int cur = -1;
                    int start;
                    // start only affects the X of merged Points below, through start / kLineStep.
                    if (offset < (int)parameter.Value)
                        start = 0;
                    else
                        start = Math.Max(0, (int)parameter.Value - offset);
                    for (var i = offset; i < seriesValues.Count; i++)
                    {
                        if (double.IsNaN(seriesValues[i]))
                            continue;


                        // MaxValue and MinValue follow each drawn value from offset onward, so
                        // they describe only the visible part.
                        if (!double.IsNaN(seriesValues[i]) && seriesValues[i] > item.MaxValue)
                            item.MaxValue = seriesValues[i];
                        if (!double.IsNaN(seriesValues[i]) && seriesValues[i] < item.MinValue)
                            item.MinValue = seriesValues[i];

                        item.CachePoints.Add(new TrendItem { X = i + 1 - offset, Value = seriesValues[i] });
                        if (kLineStep > 1 && (i - offset) % kLineStep == 0)
                        {
                            item.Points.Add(new TrendItem { X = start / kLineStep + item.Points.Count + 1, Value = seriesValues[i] });
                        }
                        cur = i;
                    }
                    // Unlike the BOLL code, cur begins at -1 here. A series with no usable value
                    // therefore shows 0 and no arrow.
                    bool isNext = true;
                    if (seriesValues.Count != 0)
                    {
                        // The cursor is used only while offset + _pointerIndex is strictly inside
                        // the series. Otherwise the latest value stays.
                        if (seriesValues.Count > offset + _pointerIndex)
                            cur = _pointerIndex == -1 ? cur : offset + _pointerIndex;
                        if (seriesValues.Count != 0 && cur >= 0 && cur < seriesValues.Count)
                        {
                            val = seriesValues[cur];
                        }
                        else
                            isNext = false;
                    }

                    val = double.IsNaN(val) ? 0 : val;
                    // A midpoint rounds toward positive infinity, so 2.5 at precision 0 gives 3
                    // and -2.5 gives -2. Only the displayed text uses the rounded value, and the
                    // arrow compares the unrounded val.
                    double scale = Math.Pow(10, precision);
                    double cval = Math.Floor(val * scale + 0.5) / scale;
                    item.Content = QuoteFieldConvers.GetMaValueText(cval, precision);
                    double pre;
                    if (cur >= 1 && cur < seriesValues.Count + 1)
                        pre = seriesValues[cur - 1];
                    else
                    {
                        pre = 0;
                        isNext = false;
                    }
                    if(isNext)
                        item.Arrow = val > pre ? ArrowUp : ArrowDown;
                    after.Add(item);
                }
            }


            // Styles are matched to series by position. A series is visible only if its style is
            // visible and the indicator's KlineIndicatorStatus IsShow is exactly true.
            for (int i = 0; i < indicator.Styles.Count; i++)
            {
                after[i].IsVisible = (indicator.Styles[i].IsVisible == true && Indicators.KlineIndicatorStatus[indicator.Name].IsShow == true);
                after[i].Brush = Brush.Parse(indicator.Styles[i].StrokeColor);
            }
            return after;
        }
    }
}
