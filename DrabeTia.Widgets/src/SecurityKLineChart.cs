/*
 * Turns arrays of bar prices into drawable MACD and KDJ series for the chart's indicator panels.
 * Each method finds the configured indicator whose Period matches the chart's, reads its three
 * integer parameters, writes the panel title into the SecurityChartKLineDataContext and fills
 * three result arrays through ChartDataCalcuator. Every array becomes one ChartDrawingData with a
 * per-bar CachePoints list, a sampled Points list when KLineStep exceeds one, and a text value and
 * arrow for the bar chosen by _pointerIndex. The methods then write the vertical axis range into
 * the context and apply the indicator's Styles by position. Any exception is logged, and the list
 * built so far is returned.
 */
using Avalonia;
using Avalonia.Media;
using Privotec.Core.Common;
using Privotec.Sdk;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.Linq;
using Privotec.Core.Protocols;
using Avalonia.Controls;
using Avalonia.Data;
using DrabeTia.Glue;

namespace DrabeTia.Widgets
{
    public partial class SecurityKLineChart : PrivotecControl
    {
        /// <summary>
        /// 计算MACD
        /// </summary>
        private List<ChartDrawingData> CalculateMACD(double[] closeValues, double[] openValues, int offset)
        {
            // Returns the series in a fixed order: MACD bars at index 0, DIFF at 1 and DEA at 2.
            // The style loop at the end relies on this order. The list comes back empty when no
            // MACD indicator is configured for the current Period.
            List<ChartDrawingData> list = new List<ChartDrawingData>();
            try
            {
                // If Context is not a SecurityChartKLineDataContext, context is null. Its first
                // use then throws into the catch below.
                var context = Context as SecurityChartKLineDataContext;

                // keyValuePairs is only handed to CaculateMACD here; nothing below reads it.
                Dictionary<int, KeyValuePair<int, bool>> keyValuePairs = new Dictionary<int, KeyValuePair<int, bool>>();
                var indicator = Indicators.FirstOrDefault(i => i.Name == "MACD" && i.Period == Period);
                if (indicator is null)
                    return list;
                // The three periods are looked up by their exact configured names, and the title
                // shows them in this order: s=12, l=26 and m=9 give "MACD(12,26,9)".
                int s = indicator.Parameters.FirstOrDefault(p=>p.Name=="短周期").Value;
                int l = indicator.Parameters.FirstOrDefault(p => p.Name == "长周期").Value;
                int m = indicator.Parameters.FirstOrDefault(p => p.Name == "移动平均周期").Value;
                // KLineStep drives the sampling into Points below. At a step of 1, this method
                // fills only CachePoints.
                int step = context.KLineStep;

                context.MACDTitle = $"MACD({s},{l},{m})";
                // The result arrays match closeValues in length, so any index valid for closes is
                // also valid for difs, deas and macds.
                double[] difs = new double[closeValues.Length];
                double[] deas = new double[closeValues.Length];
                double[] macds = new double[closeValues.Length];
                ChartDataCalcuator.CaculateMACD(true, closeValues, openValues, s, l, m, difs, deas, macds, keyValuePairs, 3);
                // maxMacd collects the largest absolute value across MACD, DIFF and DEA together,
                // so all three share one symmetric axis.
                double maxMacd = 0;
                var drawingMacd = new ChartDrawingData() { Name = "MACD", CachePoints = new List<ChartDataItem>() };
                drawingMacd.CreatePoints(step); ;
                double macdValue = 0;
                int pointer = 0;
                // Bars before offset are skipped, and X restarts at 1 there: the bar at index
                // offset is plotted at X = 1. A NaN entry gets no point, but X still follows i,
                // which leaves a gap.
                for (var i = offset; i < macds.Length; i++)
                {
                    if (double.IsNaN(macds[i]))
                    {
                        continue;
                    }
                    drawingMacd.CachePoints.Add(new VolumeItem() { X = i + 1 - offset, BeginValue = 0, EndValue = macds[i], Close = macds[i], Open = 0, PreClose = 0 });
                    // With step > 1, the first bar of each group of step bars goes to Points. With
                    // step 3 and offset 0, i = 0, 3 and 6 become X = 1, 2 and 3. The DIFF and DEA
                    // lines below take the same bar of each group.
                    if (step > 1 && (i - offset) % step == 0)
                    {
                        drawingMacd.Points.Add(new VolumeItem() { X = drawingMacd.Points.Count + 1, BeginValue = 0, EndValue = macds[i], Close = macds[i], Open = 0, PreClose = 0 });
                    }
                    if (maxMacd < Math.Abs(macds[i])) maxMacd = Math.Abs(macds[i]);
                    // pointer ends on the last non-NaN index, or stays 0 if every value is NaN.
                    pointer = i;
                }

                bool validCondition = true;
                // A _pointerIndex of -1 keeps the last plotted bar. Any other value selects bar
                // offset + _pointerIndex, provided that does not pass the array length. With
                // offset 100 and length 200, a _pointerIndex of 5 gives 105, while 150 leaves
                // pointer on the last plotted bar.
                if (macds.Length >= offset + _pointerIndex)
                    pointer = _pointerIndex == -1 ? pointer : offset + _pointerIndex;
                // pointer can equal the array length when offset + _pointerIndex reaches it
                // exactly. That index fails this check, so the shown value stays 0.000 and no
                // arrow is set.
                if (macds.Any() && pointer >= 0 && pointer < macds.Length)
                    macdValue = macds[pointer]; 
                else
                    validCondition = false;
                // The arrow compares the selected bar with the bar just before it. At pointer 0
                // there is no previous bar, so no arrow is set.
                double prevMacdValue = 0;
                if (pointer >= 1 && pointer < macds.Count() + 1)
                    prevMacdValue = macds[pointer - 1];
                else
                    validCondition = false;
                // A NaN selected value shows as 0.000. A NaN previous value makes the comparison
                // false, which gives ArrowDown, and an equal value also gives ArrowDown. For
                // example, 0.153 after 0.120 shows "0.153" with ArrowUp.
                macdValue = double.IsNaN(macdValue) ? 0 : macdValue;
                drawingMacd.Content = macdValue.ToString("F3");
                if (validCondition)
                    drawingMacd.Arrow = macdValue > prevMacdValue ? ArrowUp : ArrowDown;
                drawingMacd.IsVisible = true;
                // Bars are colored by the sign of the selected value, and zero counts as falling.
                // This brush survives because the style loop starts at list[1].
                drawingMacd.Brush = macdValue > 0 ? candleRiseBrushKey : candleFallBrushKey;
                list.Add(drawingMacd);

                // DIFF and DEA repeat the MACD steps as lines, with the same X numbering and the
                // same pointer and arrow rules. Their extremes feed the same maxMacd.
                var drawingDif = new ChartDrawingData() { Name = "DIFF", CachePoints = new List<ChartDataItem>() };
                drawingDif.CreatePoints(step);
                macdValue = 0;
                pointer = 0;
                for (var i = offset; i < difs.Length; i++)
                {
                    if (double.IsNaN(difs[i]))
                    {
                        continue;
                    }
                    drawingDif.CachePoints.Add(new TrendItem() { X = i + 1 - offset, Value = difs[i] });
                    if (step > 1 && (i - offset) % step == 0)
                    {
                        drawingDif.Points.Add(new TrendItem() { X = drawingDif.Points.Count + 1, Value = difs[i] });
                    }
                    if (maxMacd < Math.Abs(difs[i])) maxMacd = Math.Abs(difs[i]);
                    pointer = i;
                }
                // validCondition and pointer are reset, so each series judges its own selected
                // bar.
                validCondition = true;
                if (difs.Length >= offset + _pointerIndex)
                    pointer = _pointerIndex == -1 ? pointer : offset + _pointerIndex;
                if (difs.Any() && pointer >= 0 && pointer < difs.Count())
                    macdValue = difs[pointer];
                else
                    validCondition = false;
                prevMacdValue = 0;
                if (pointer >= 1 && pointer < difs.Count() + 1)
                    prevMacdValue = difs[pointer - 1];
                else
                {
                    prevMacdValue = 0;
                    validCondition = false;
                }
                macdValue = double.IsNaN(macdValue) ? 0 : macdValue;
                drawingDif.Content = macdValue.ToString("F3");
                if (validCondition)
                    drawingDif.Arrow = macdValue > prevMacdValue ? ArrowUp : ArrowDown;
                list.Add(drawingDif);

                var drawingDea = new ChartDrawingData() { Name = "DEA", CachePoints = new List<ChartDataItem>() };
                drawingDea.CreatePoints(step);
                macdValue = 0;
                pointer = 0;
                for (var i = offset; i < deas.Length; i++)
                {
                    if (double.IsNaN(deas[i]))
                    {
                        continue;
                    }
                    drawingDea.CachePoints.Add(new TrendItem() { X = i + 1 - offset, Value = deas[i] });
                    if (step > 1 && (i - offset) % step == 0)
                    {
                        drawingDea.Points.Add(new TrendItem() { X = drawingDea.Points.Count + 1, Value = deas[i] });
                    }
                    if (maxMacd < Math.Abs(deas[i])) maxMacd = Math.Abs(deas[i]);
                    pointer = i;
                }
                validCondition = true;
                if (deas.Length >= offset + _pointerIndex)
                    pointer = _pointerIndex == -1 ? pointer : offset + _pointerIndex;
                if (deas.Any() && pointer >= 0 && pointer < deas.Count())
                    macdValue = deas[pointer];
                else
                    validCondition = false;
                prevMacdValue = 0;
                if (pointer >= 1 && pointer < deas.Count() + 1)
                    prevMacdValue = deas[pointer - 1];
                else
                {
                    prevMacdValue = 0;
                    validCondition = false;
                }
                macdValue = double.IsNaN(macdValue) ? 0 : macdValue;
                drawingDea.Content = macdValue.ToString("F3");
                if (validCondition)
                    drawingDea.Arrow = macdValue > prevMacdValue ? ArrowUp : ArrowDown;
                list.Add(drawingDea);

                // Extremes of -0.8, 0.5 and 1.2 give an axis from -1.2 to 1.2. With no valid
                // values, both ends are 0.
                context.MACDRangeMax = maxMacd;
                context.MACDRangeMin = -maxMacd;

                // Styles[0] styles DIFF and Styles[1] styles DEA, so no more than two styles fit
                // the three-entry list. These two lines get their visibility only from here.
                for(var i = 0; i < indicator.Styles.Count; i++)
                {
                    list[i + 1].IsVisible = indicator.Styles[i].IsVisible;
                    list[i + 1].Brush = Brush.Parse(indicator.Styles[i].StrokeColor);
                }

                return list;
            }
            catch (Exception ex)
            {
                // The list is returned as far as it was built. It is empty if the failure came
                // before the first series was added.
                Logger.Error($"{"CalculateMACD"} Error:{ex.Message}, {ex.StackTrace}", true);
                return list;
            }
        }

        /// <summary>
        /// 计算KDJ指标值并绘图
        /// </summary>
        /// <param name="closeValues">收盘价数组</param>
        /// <param name="offset">偏移量</param>
        private List<ChartDrawingData> CalculateKDJ(double[] closeValues, double[] highValues, double[] lowValues, int offset)
        {
            // Returns K, D and J in that order, or an empty list when no KDJ indicator matches the
            // current Period. Unlike MACD, all three entries take their brush from the
            // configuration.
            List<ChartDrawingData> list = new List<ChartDrawingData>();
            try
            {
                var indicator = Indicators.FirstOrDefault(i => i.Name == "KDJ" && i.Period == Period);
                if (indicator is null)
                    return list;
                // Parameters are read by exact name: calPeriod=9, maPeriod1=3 and maPeriod2=3 give
                // the title "KDJ(9,3,3)".
                int calPeriod = indicator.Parameters.FirstOrDefault(p => p.Name == "计算周期").Value;
                int maPeriod1 = indicator.Parameters.FirstOrDefault(p => p.Name == "移动平均周期1").Value;
                int maPeriod2 = indicator.Parameters.FirstOrDefault(p => p.Name == "移动平均周期2").Value;

                var context = Context as SecurityChartKLineDataContext;
                // context is null when Context is of another type, and this line then throws into
                // the catch with the list still empty.
                context.KDJTitle = $"KDJ({calPeriod},{maPeriod1},{maPeriod2})";
                int step = context.KLineStep;

                double[] valuesK = new double[closeValues.Length];
                double[] valuesD = new double[closeValues.Length];
                double[] valuesJ = new double[closeValues.Length];
                // CalcKdj writes into the three arrays passed in. They are sized to closeValues,
                // so the loops below index all of them with the same i.
                ChartDataCalcuator.CalcKdj(highValues, lowValues, closeValues, calPeriod, maPeriod1, maPeriod2, valuesK, valuesD, valuesJ);
                // minkdjclosevalues ends as the largest absolute value over K, D and J and becomes
                // the axis maximum. maxkdjclosevalues ends as the smallest raw value, and NaN
                // marks that no value has been seen yet.
                double minkdjclosevalues = 0;
                double maxkdjclosevalues = double.NaN;
                var drawingK = new ChartDrawingData() { Name = "K", CachePoints = new List<ChartDataItem>() };
                drawingK.CreatePoints(step);
                double kdjValue = 0;
                int pointer = 0;
                for (var i = offset; i < valuesK.Length; i++)
                {
                    if (double.IsNaN(valuesK[i]))
                    {
                        continue;
                    }
                    drawingK.CachePoints.Add(new TrendItem() { X = i + 1 - offset, Value = valuesK[i] });
                    // Points take the first bar of each step-sized group, as the DIFF and DEA
                    // lines do.
                    if (step > 1 && (i - offset) % step == 0)
                    {
                        drawingK.Points.Add(new TrendItem() { X = drawingK.Points.Count + 1, Value = valuesK[i] });
                    }

                    if (minkdjclosevalues < Math.Abs(valuesK[i]))
                        minkdjclosevalues = Math.Abs(valuesK[i]);
                    // The first non-NaN value seeds the smallest value; later values replace it
                    // only when they are smaller.
                    if (double.IsNaN(maxkdjclosevalues))
                    {
                        maxkdjclosevalues = valuesK[i];
                    }
                    else if (maxkdjclosevalues > valuesK[i])
                        maxkdjclosevalues = valuesK[i];
                    pointer = i;
                }

                bool validCondition = true;
                // Uses the same selection as in CalculateMACD: -1 keeps the last plotted bar, and
                // other values pick offset + _pointerIndex when it fits the array.
                if (valuesK.Length >= offset + _pointerIndex)
                    pointer = _pointerIndex == -1 ? pointer : offset + _pointerIndex;
                if (valuesK.Any() && pointer >= 0 && pointer < valuesK.Count())
                    kdjValue = valuesK[pointer];
                else
                    validCondition = false;
                double prevKdjValue = 0;
                if (pointer >= 1 && pointer < valuesK.Count() + 1)
                    prevKdjValue = valuesK[pointer - 1];
                else
                {
                    prevKdjValue = 0;
                    validCondition = false;
                }
                kdjValue = double.IsNaN(kdjValue) ? 0 : kdjValue;
                // KDJ values show two decimals, so 52.318 becomes "52.32". A NaN selected value
                // shows as "0.00".
                drawingK.Content = kdjValue.ToString("F2");
                if (validCondition)
                   drawingK.Arrow = kdjValue > prevKdjValue ? ArrowUp : ArrowDown;
                list.Add(drawingK);

                // D repeats the K steps, and its values widen the same shared range.
                var drawingD = new ChartDrawingData() { Name = "D", CachePoints = new List<ChartDataItem>() };
                drawingD.CreatePoints(step);
                kdjValue = 0;
                pointer = 0;
                for (var i = offset; i < valuesD.Length; i++)
                {
                    if (double.IsNaN(valuesD[i]))
                    {
                        continue;
                    }
                    drawingD.CachePoints.Add(new TrendItem() { X = i + 1 - offset, Value = valuesD[i] });
                    if (step > 1 && (i - offset) % step == 0)
                    {
                        drawingD.Points.Add(new TrendItem() { X = drawingD.Points.Count + 1, Value = valuesD[i] });
                    }
                    if (minkdjclosevalues < Math.Abs(valuesD[i]))
                        minkdjclosevalues = Math.Abs(valuesD[i]);
                    if (double.IsNaN(maxkdjclosevalues))
                    {
                        maxkdjclosevalues = valuesD[i];
                    }
                    else if (maxkdjclosevalues > valuesD[i])
                        maxkdjclosevalues = valuesD[i];
                    pointer = i;
                }
                validCondition = true;
                if (valuesD.Length >= offset + _pointerIndex)
                    pointer = _pointerIndex == -1 ? pointer : offset + _pointerIndex;
                if (valuesD.Any() && pointer >= 0 && pointer < valuesD.Count())
                    kdjValue = valuesD[pointer];
                else
                    validCondition = false;
                prevKdjValue = 0;
                if (pointer >= 1 && pointer < valuesD.Count() + 1)
                    prevKdjValue = valuesD[pointer - 1];
                else
                {
                    prevKdjValue = 0;
                    validCondition = false;
                }
                kdjValue = double.IsNaN(kdjValue) ? 0 : kdjValue;
                drawingD.Content = kdjValue.ToString("F2");
                if (validCondition)
                    drawingD.Arrow = kdjValue > prevKdjValue ? ArrowUp : ArrowDown;
                list.Add(drawingD);

                var drawingJ = new ChartDrawingData() { Name = "J", CachePoints = new List<ChartDataItem>() };
                drawingJ.CreatePoints(step);
                kdjValue = 0;
                pointer = 0;
                // The bound uses valuesD.Length, which equals valuesJ.Length because all three
                // arrays take closeValues.Length.
                for (var i = offset; i < valuesD.Length; i++)
                {
                    if (double.IsNaN(valuesJ[i]))
                    {
                        continue;
                    }
                    drawingJ.CachePoints.Add(new TrendItem() { X = i + 1 - offset, Value = valuesJ[i] });
                    if (step > 1 && (i - offset) % step == 0)
                    {
                        drawingJ.Points.Add(new TrendItem() { X = drawingJ.Points.Count + 1, Value = valuesJ[i] });
                    }
                    if (minkdjclosevalues < Math.Abs(valuesJ[i]))
                        minkdjclosevalues = Math.Abs(valuesJ[i]);
                    if (double.IsNaN(maxkdjclosevalues))
                    {
                        maxkdjclosevalues = valuesJ[i];
                    }
                    else if (maxkdjclosevalues > valuesJ[i])
                        maxkdjclosevalues = valuesJ[i];
                    pointer = i;
                }
                validCondition = true;
                if (valuesJ.Length >= offset + _pointerIndex)
                    pointer = _pointerIndex == -1 ? pointer : offset + _pointerIndex;
                if (valuesJ.Any() && pointer >= 0 && pointer < valuesJ.Count())
                    kdjValue = valuesJ[pointer];
                else
                    validCondition = false;
                prevKdjValue = 0;
                if (pointer >= 1 && pointer < valuesJ.Count() + 1)
                    prevKdjValue = valuesJ[pointer - 1];
                else
                {
                    prevKdjValue = 0;
                    validCondition = false;
                }
                kdjValue = double.IsNaN(kdjValue) ? 0 : kdjValue;
                drawingJ.Content = kdjValue.ToString("F2");
                if (validCondition)
                    drawingJ.Arrow = kdjValue > prevKdjValue ? ArrowUp : ArrowDown;
                list.Add(drawingJ);

                // The axis maximum is the largest absolute value, so a strongly negative J raises
                // it too.
                context.kdjRangeMax = minkdjclosevalues;
                // With no valid values, the smallest value is still NaN and falls back to 0. The
                // next statement compares the axis maximum and the smallest value to three
                // decimals. When these match, the minimum is pinned to 0; otherwise it
                // is the smallest value. If all values are 50, both sides give 50000,
                // so the minimum is 0. With 85.2 against 12.7 the sides give 85200 against 12700,
                // so the minimum is 12.7. With 80.5 against 20.5 the sides differ, and the minimum
                // is 20.5.
                if(double.IsNaN(maxkdjclosevalues))
                    maxkdjclosevalues = 0;
                //kdj相同的时候不让波动坐标
                context.KdjRangeMin = (int)(minkdjclosevalues * 1000) == (int)(maxkdjclosevalues * 1000) ? 0 : maxkdjclosevalues;
              
                // Styles map by position onto K, D and J starting at list[0], so at most three
                // styles fit. The KDJ lines get their visibility from nowhere else.
                for (var i = 0; i < indicator.Styles.Count; i++)
                {
                    list[i].IsVisible = indicator.Styles[i].IsVisible;
                    list[i].Brush = Brush.Parse(indicator.Styles[i].StrokeColor);
                }

                return list;
            }
            catch (Exception ex)
            {
                // The list is returned as far as it was built. A failure in the style loop still
                // returns all three series.
                Logger.Error($"{"CalculateKDJ"} Error:{ex.Message}, {ex.StackTrace}", true);
                return list;
            }
        }
    }
}
