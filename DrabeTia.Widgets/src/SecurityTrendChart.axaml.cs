/*
 * Builds chart series for the time-share view from per-bar price arrays. CalculateKDJ and
 * CalculateBoll each look up their indicator settings in Indicators, run the matching
 * ChartDataCalcuator routine into fresh arrays, and turn each output array into a ChartDrawingData
 * line whose points are shifted left by offset. Both read the shared _pointerIndex to pick which
 * bar's value the label shows. Both also write a title and a min/max range into Context cast to
 * SecurityChartTrendDataContext, so Context must be of that type when they run. Calculate9Zhuan
 * returns signal markers instead of lines, and InitializeComponent resolves the named controls
 * from the loaded layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using DrabeTia.UI.Avalonia.Controls;
using OxyPlot;
using OxyPlot.Series;

namespace DrabeTia.Widgets
{
    public partial class SecurityTrendChart : PrivotecControl
    {
        /// <summary>
        /// Returns the K, D and J lines in that order. Any exception is logged and the lines added
        /// before it are returned, so callers can receive fewer than three. offset drops leading
        /// bars: with offset 5, bar 5 is plotted at X 0 and bars 0 to 4 are not drawn.
        /// </summary>
        List<ChartDrawingData> CalculateKDJ(double[] closeValues, double[] highValues, double[] lowValues, int offset)
        {
            List<ChartDrawingData> result = new List<ChartDrawingData>();

            try
            {
                // Only the KDJ entry configured for the time-share period is used. Without it the
                // method returns an empty list and leaves the context title and range untouched.
                var indicator = Indicators.FirstOrDefault(i => i.Name == @"KDJFS" && i.Period == "分时");
                if (indicator == null)
                    return result;

                // Parameters are matched by name and cast to int. The same three numbers go into
                // the title, so the header shows the settings actually passed to CalcKdj.
                var nCycleCyc = (int)indicator.Parameters.FirstOrDefault(p => p.Name == "计算周期").Value;
                var uCycleCyc1 = (int)indicator.Parameters.FirstOrDefault(p => p.Name == "移动平均周期1").Value;
                var uCycleCyc2 = (int)indicator.Parameters.FirstOrDefault(p => p.Name == "移动平均周期2").Value;
                (Context as SecurityChartTrendDataContext).KDJTitle = $@"KDJ({nCycleCyc},{uCycleCyc1},{uCycleCyc2})";

                // Each output array matches the input length, so index i refers to the same bar in
                // every array; CalcKdj fills them in place.
                double[] kValues = new double[closeValues.Length];
                double[] dValues = new double[closeValues.Length];
                double[] jValues = new double[closeValues.Length];

                ChartDataCalcuator.CalcKdj(highValues, lowValues, closeValues, nCycleCyc, uCycleCyc1, uCycleCyc2,
                    kValues, dValues, jValues);
                
                // K 值线
                var maxValue = 0.0;
                // minValue starts as NaN so the first plotted value of any of the three lines
                // seeds it. maxValue starts at 0 and grows to the largest plotted value, so it is
                // never negative. Both carry over from K to D to J to give one shared scale.
                var minValue = double.NaN;
                var kIndicatorVisible = true;
                ChartDrawingData ltK = new ChartDrawingData();
                ltK.Name = "K";
                ltK.Points = new List<ChartDataItem>();
                double value = 0;
                int cachedIndex = 0;
                // Skips NaN entries and bars before offset. cachedIndex ends on the last plotted
                // bar, which is the label's fallback when there is no pointer position.
                for (int i = 0; i < kValues.Length; ++i)
                {
                    if (double.IsNaN(kValues[i]))
                        continue;
                    
                    if(i - offset < 0)
                        continue;
                    
                    ltK.Points.Add(new TrendItem(){ X = i - offset, Value = kValues[i] });
                    // Example: if J dips to -120 while K peaks at 90, maxValue becomes 90 and
                    // minValue becomes -120, because both compare raw values.
                    if (maxValue < kValues[i])
                        maxValue = kValues[i];
                    if (double.IsNaN(minValue))
                    {
                        minValue = kValues[i];
                    }
                    else if (minValue > kValues[i])
                        minValue = kValues[i];
                        
                    cachedIndex = i;
                }

                kIndicatorVisible = true;
                // A _pointerIndex of -1 means no pointer position, so the last plotted bar is
                // labelled. Otherwise the pointer counts from the first visible bar and offset is
                // added back: offset 10 and _pointerIndex 3 give cachedIndex 13.
                if(offset + _pointerIndex <= kValues.Length)
                    cachedIndex = _pointerIndex == -1 ? cachedIndex : offset + _pointerIndex;
                // An index outside the array leaves value at 0 and hides the arrow instead of
                // throwing.
                if (kValues.Any() && cachedIndex >= 0 && cachedIndex < kValues.Count())
                    value = kValues[cachedIndex];
                else
                    kIndicatorVisible = false;

                var kLastValue = 0.0;
                // The arrow compares against the previous bar. Index 0 has no predecessor, so it
                // gets no arrow. With cachedIndex 13, the arrow compares bar 13 with bar 12.
                if (cachedIndex >= 1 && cachedIndex < kValues.Count() + 1)
                {
                    kLastValue = kValues[cachedIndex - 1];
                }
                else
                {
                    kLastValue = 0;
                    kIndicatorVisible = false;
                }
                
                // NaN is shown as 0. The arrow points up only for a strict rise, so an unchanged
                // value shows the down arrow. K is formatted with three decimals, while D and J
                // use two.
                value = double.IsNaN(value) ? 0 : value;
                ltK.Content = $"{value:F3}";
                ltK.Arrow = kIndicatorVisible ? value > kLastValue ? ArrowUp : ArrowDown : string.Empty;

                result.Add(ltK);


                // D 值线
                var dIndicatorVisible = true;
                ChartDrawingData ltD = new ChartDrawingData();
                ltD.Name = "D";
                ltD.Points = new List<ChartDataItem>();
                // value and cachedIndex are reused from the K pass and must be reset. Otherwise,
                // if D had no plotted bars, its label would fall back to K's last index.
                value = 0;
                cachedIndex = 0;
                for (int i = 0; i < dValues.Length; ++i)
                {
                    if (double.IsNaN(dValues[i]))
                        continue;
                    
                    if(i - offset < 0)
                        continue;
                    
                    ltD.Points.Add(new TrendItem(){ X = i - offset, Value = dValues[i] });
                    if (maxValue < dValues[i])
                        maxValue = dValues[i];
                    if (double.IsNaN(minValue))
                    {
                        minValue = dValues[i];
                    }
                    else if (minValue > dValues[i])
                        minValue = dValues[i];

                    cachedIndex = i;
                }

                dIndicatorVisible = true;
                // Uses the same pointer mapping as K. Both arrays share one length, so D's label
                // always refers to the same bar as K's.
                if(offset + _pointerIndex <= dValues.Length)
                    cachedIndex = _pointerIndex == -1 ? cachedIndex : offset + _pointerIndex;
                if (dValues.Any() && cachedIndex >= 0 && cachedIndex < dValues.Count())
                    value = dValues[cachedIndex];
                else
                    dIndicatorVisible = false;

                var dLastValue = 0.0;
                if (cachedIndex >= 1 && cachedIndex < dValues.Count() + 1)
                {
                    dLastValue = dValues[cachedIndex - 1];
                }
                else
                {
                    dLastValue = 0;
                    dIndicatorVisible = false;
                }
                
                value = double.IsNaN(value) ? 0 : value;
                ltD.Content = $"{value:F2}";
                ltD.Arrow = dIndicatorVisible ? value > dLastValue ? ArrowUp : ArrowDown : string.Empty;

                result.Add(ltD);


                // J 值线
                var jIndicatorVisible = true;
                ChartDrawingData ltJ = new ChartDrawingData();
                ltJ.Name = "J";
                ltJ.Points = new List<ChartDataItem>();
                // J follows the same steps on jValues and keeps extending the shared maxValue and
                // minValue.
                value = 0;
                cachedIndex = 0;
                for (int i = 0; i < dValues.Length; ++i)
                {
                    if (double.IsNaN(jValues[i]))
                        continue;
                    
                    if(i - offset < 0)
                        continue;
                    
                    ltJ.Points.Add(new TrendItem(){ X = i - offset, Value = jValues[i] });
                    if (maxValue < jValues[i])
                        maxValue = jValues[i];
                    if (double.IsNaN(minValue))
                    {
                        minValue = jValues[i];
                    }
                    else if (minValue > jValues[i])
                        minValue = jValues[i];

                    cachedIndex = i;
                }

                jIndicatorVisible = true;
                if(offset + _pointerIndex <= jValues.Length)
                    cachedIndex = _pointerIndex == -1 ? cachedIndex : offset + _pointerIndex;
                if (jValues.Any() && cachedIndex >= 0 && cachedIndex < jValues.Count())
                    value = jValues[cachedIndex];
                else
                    jIndicatorVisible = false;

                var jLastValue = 0.0;
                if (cachedIndex >= 1 && cachedIndex < jValues.Count() + 1)
                {
                    jLastValue = jValues[cachedIndex - 1];
                }
                else
                {
                    jLastValue = 0;
                    jIndicatorVisible = false;
                }
                
                value = double.IsNaN(value) ? 0 : value;
                ltJ.Content = $"{value:F2}";
                ltJ.Arrow = jIndicatorVisible ? value > jLastValue ? ArrowUp : ArrowDown : string.Empty;

                result.Add(ltJ);


                (Context as SecurityChartTrendDataContext).KDJRangeMax = maxValue;
                // If no line had any plotted value, minValue is still NaN and is stored as 0.
                // Together with the unchanged maxValue, that gives a range of 0 to 0.
                if (double.IsNaN(minValue))
                {
                    minValue = 0;
                }
                (Context as SecurityChartTrendDataContext).KDJRangeMin = minValue;
                
                // Styles are applied by position, so the configured style order must match K, D,
                // J. A line without a matching style keeps its ChartDrawingData defaults.
                for (int i = 0; i < indicator.Styles.Count; i++)
                {
                    result[i].IsVisible = indicator.Styles[i].IsVisible;
                    result[i].Brush = Brush.Parse(indicator.Styles[i].StrokeColor);
                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed here, so a bad indicator setting does not propagate
                // to the caller.
                Logger.Error($@"{nameof(CalculateKDJ)} Error:{ex.Message}, {ex.StackTrace}", true);
            }    
            return result;
        }
        
        /// <summary>
        /// Builds the MID, UPR and DWN lines from close prices. It uses the same offset, pointer,
        /// arrow and range rules as CalculateKDJ and writes the BOLL title and range into the
        /// context.
        /// </summary>
        List<ChartDrawingData> CalculateBoll(double[] closeValues, int offset)
        {
            List<ChartDrawingData> result = new List<ChartDrawingData>();

            try
            {
                var indicator = Indicators.FirstOrDefault(i => i.Name == @"BOLLFS" && i.Period == "分时");
                if (indicator == null)
                    return result;

                var nCycleCyc = (int)indicator.Parameters.FirstOrDefault(p => p.Name == "计算周期").Value;
                // The second parameter is passed to CalcTrendBoll after the period and also shown
                // in the title. Its effect on the bands is decided inside that routine.
                var uCycleCyc1 = (int)indicator.Parameters.FirstOrDefault(p => p.Name == "股票参数特性").Value;
                (Context as SecurityChartTrendDataContext).BOLLTitle = $@"BOLL({nCycleCyc},{uCycleCyc1})";
                
                double[] outMidValues = new double[closeValues.Length];
                double[] outUpBollValues = new double[closeValues.Length];
                double[] outDownBollValues = new double[closeValues.Length];

                // Unlike CalcKdj, this call takes the output arrays before the period arguments.
                ChartDataCalcuator.CalcTrendBoll(closeValues, outMidValues, outUpBollValues, outDownBollValues,
                    nCycleCyc, uCycleCyc1);

                
                // MID 中轨线
                var maxValue = 0.0;
                // One maxValue and minValue span all three bands. After the first value, minValue
                // is compared with and replaced by absolute values, which matches the raw values
                // when the bands are positive. Example: MID 10.2, UPR 10.6 and DWN 9.8 give a
                // range of 9.8 to 10.6.
                var minValue = double.NaN;
                var midIndicatorVisible = true;
                ChartDrawingData ltMid = new ChartDrawingData();
                ltMid.Name = "MID";
                ltMid.Points = new List<ChartDataItem>();
                double value = 0;
                int cachedIndex = 0;
                for (int i = 0; i < outMidValues.Length; ++i)
                {
                    if (double.IsNaN(outMidValues[i]))
                        continue;
                    
                    if(i - offset < 0)
                        continue;
                    
                    ltMid.Points.Add(new TrendItem(){ X = i - offset, Value = outMidValues[i] });
                    if (maxValue < Math.Abs(outMidValues[i]))
                        maxValue = Math.Abs(outMidValues[i]);
                    if (double.IsNaN(minValue))
                    {
                        minValue = outMidValues[i];
                    }
                    else if (minValue > Math.Abs(outMidValues[i]))
                        minValue = Math.Abs(outMidValues[i]);

                    cachedIndex = i;
                }

                midIndicatorVisible = true;
                // Uses the same pointer mapping as CalculateKDJ: -1 labels the last plotted bar,
                // and any other value is shifted by offset.
                if (offset + _pointerIndex <= outMidValues.Length)
                    cachedIndex = _pointerIndex == -1 ? cachedIndex : offset + _pointerIndex;
                if (outMidValues.Any() && cachedIndex >= 0 && cachedIndex < outMidValues.Count())
                    value = outMidValues[cachedIndex];
                else
                    midIndicatorVisible = false;

                var midLastValue = 0.0;
                if (cachedIndex >= 1 && cachedIndex < outMidValues.Count() + 1)
                {
                    midLastValue = outMidValues[cachedIndex - 1];
                }
                else
                {
                    midLastValue = 0;
                    midIndicatorVisible = false;
                }
                
                // MID is formatted with three decimals, while UPR and DWN use two.
                value = double.IsNaN(value) ? 0 : value;
                ltMid.Content = $"{value:F3}";
                ltMid.Arrow = midIndicatorVisible ? value > midLastValue ? ArrowUp : ArrowDown : string.Empty;

                result.Add(ltMid);


                // UPR 上轨线
                var uprIndicatorVisible = true;
                ChartDrawingData ltUpr = new ChartDrawingData();
                ltUpr.Name = "UPR";
                ltUpr.Points = new List<ChartDataItem>();
                // Resets the label state reused from the MID pass before the UPR pass.
                value = 0;
                cachedIndex = 0;
                for (int i = 0; i < outUpBollValues.Length; ++i)
                {
                    if (double.IsNaN(outUpBollValues[i]))
                        continue;

                    if(i - offset < 0)
                        continue;
                    
                    ltUpr.Points.Add(new TrendItem(){ X = i - offset, Value = outUpBollValues[i] });
                    if (maxValue < Math.Abs(outUpBollValues[i]))
                        maxValue = Math.Abs(outUpBollValues[i]);
                    if (double.IsNaN(minValue))
                    {
                        minValue = outUpBollValues[i];
                    }
                    else if (minValue > Math.Abs(outUpBollValues[i]))
                        minValue = Math.Abs(outUpBollValues[i]);

                    cachedIndex = i;
                }

                uprIndicatorVisible = true;
                if (offset + _pointerIndex <= outUpBollValues.Length)
                    cachedIndex = _pointerIndex == -1 ? cachedIndex : offset + _pointerIndex;
                if (outUpBollValues.Any() && cachedIndex >= 0 && cachedIndex < outUpBollValues.Count())
                    value = outUpBollValues[cachedIndex];
                else
                    uprIndicatorVisible = false;

                var uprLastValue = 0.0;
                if (cachedIndex >= 1 && cachedIndex < outUpBollValues.Count() + 1)
                {
                    uprLastValue = outUpBollValues[cachedIndex - 1];
                }
                else
                {
                    uprLastValue = 0;
                    uprIndicatorVisible = false;
                }
                
                value = double.IsNaN(value) ? 0 : value;
                ltUpr.Content = $"{value:F2}";
                ltUpr.Arrow = uprIndicatorVisible ? value > uprLastValue ? ArrowUp : ArrowDown : string.Empty;

                result.Add(ltUpr);


                // DWN 下轨线
                var dwnIndicatorVisible = true;
                ChartDrawingData ltDwn = new ChartDrawingData();
                ltDwn.Name = "DWN";
                ltDwn.Points = new List<ChartDataItem>();
                // Resets the reused state again for the DWN pass.
                value = 0;
                cachedIndex = 0;
                for (int i = 0; i < outUpBollValues.Length; ++i)
                {
                    // DWN reads outDownBollValues. All three band arrays were sized from
                    // closeValues, so they share one length.
                    if (double.IsNaN(outDownBollValues[i]))
                        continue;
                    

                    if(i - offset < 0)
                        continue;
                    
                    ltDwn.Points.Add(new TrendItem(){ X = i - offset, Value = outDownBollValues[i] });
                    
                    if (maxValue < Math.Abs(outDownBollValues[i]))
                        maxValue = Math.Abs(outDownBollValues[i]);
                    if (double.IsNaN(minValue))
                    {
                        minValue = outDownBollValues[i];
                    }
                    else if (minValue > Math.Abs(outDownBollValues[i]))
                        minValue = Math.Abs(outDownBollValues[i]);

                    cachedIndex = i;
                }

                dwnIndicatorVisible = true;
                if (offset + _pointerIndex <= outDownBollValues.Length)
                    cachedIndex = _pointerIndex == -1 ? cachedIndex : offset + _pointerIndex;
                if (outDownBollValues.Any() && cachedIndex >= 0 && cachedIndex < outDownBollValues.Count())
                    value = outDownBollValues[cachedIndex];
                else
                    dwnIndicatorVisible = false;

                var dwnLastValue = 0.0;
                if (cachedIndex >= 1 && cachedIndex < outDownBollValues.Count() + 1)
                {
                    dwnLastValue = outDownBollValues[cachedIndex - 1];
                }
                else
                {
                    dwnLastValue = 0;
                    dwnIndicatorVisible = false;
                }
                
                value = double.IsNaN(value) ? 0 : value;
                ltDwn.Content = $"{value:F2}";
                ltDwn.Arrow = dwnIndicatorVisible ? value > dwnLastValue ? ArrowUp : ArrowDown : string.Empty;

                result.Add(ltDwn);


                (Context as SecurityChartTrendDataContext).BOLLRangeMax = maxValue;
                // With no plotted band values, the stored range is 0 to 0, as in CalculateKDJ.
                if (double.IsNaN(minValue))
                {
                    minValue = 0;
                }
                (Context as SecurityChartTrendDataContext).BOLLRangeMin = minValue;

                // Style i applies to line i, in the order MID, UPR, DWN.
                for (int i = 0; i < indicator.Styles.Count; i++)
                {
                    result[i].IsVisible = indicator.Styles[i].IsVisible;
                    result[i].Brush = Brush.Parse(indicator.Styles[i].StrokeColor);
                }
            }
            catch (Exception ex)
            {
                Logger.Error($@"{nameof(CalculateBoll)} Error:{ex.Message}, {ex.StackTrace}", true);
            }

            return result;
        }
        
        /// <summary>
        /// Returns markers for both nine-turn directions in one list, rise markers first and then
        /// fall markers. Each marker sits at its bar's close price and is shifted by offset.
        /// Average carries the calculator's count, positive for rise and negated for fall, so its
        /// sign tells the direction.
        /// </summary>
        List<TrendItem> Calculate9Zhuan(double[] closeValues, int offset)
        {
            var zhuanData9Up = new List<TrendItem>();
            try
            {
                // The calculators fill int arrays of the input length. A zero entry means no mark
                // at that bar and is skipped.
                int[] outNineRiseData = new int[closeValues.Length];
                int[] outNineFallData = new int[closeValues.Length];

                ChartDataCalcuator.GetNineTurnRiseData(closeValues, outNineRiseData, true);
                ChartDataCalcuator.GetNineTurnFallData(closeValues, outNineFallData, true);
                for (int i = 0; i < outNineRiseData.Length; ++i)
                {
                    if (i - offset < 0 || outNineRiseData[i] == 0)
                        continue;

                    // A bar with a count but a NaN close is skipped, because there is no price to
                    // place the marker at.
                    if (double.IsNaN(closeValues[i]))
                        continue;
                    
                    zhuanData9Up.Add(new TrendItem() {X = i - offset, Value = closeValues[i], Average = outNineRiseData[i]});
                }

                for (int i = 0; i < outNineFallData.Length; ++i)
                {
                    if (i - offset < 0 || outNineFallData[i] == 0)
                        continue;

                    if (double.IsNaN(closeValues[i]))
                        continue;
                    
                    // Example: a fall count of 9 at bar 30 with offset 10 becomes X 20, with
                    // Average -9.
                    zhuanData9Up.Add(new TrendItem() {X = i - offset, Value = closeValues[i], Average = -outNineFallData[i]});
                }

                return zhuanData9Up;
            }
            catch (Exception)
            {
                // Any exception returns the markers gathered so far. Unlike the other two methods,
                // nothing is logged.
                return zhuanData9Up;
            }
        }

        internal Grid mainGrid;
        internal DockPanel TrendTitlePanel;
        internal OxyPlot.Avalonia.Plot TrendMain;
        internal OxyPlot.Avalonia.Plot TrendVolume;
        internal DockPanel macdTitlePanel;
        internal OxyPlot.Avalonia.Plot TrendMACD;
        internal DockPanel KDJTitlePanel;
        internal OxyPlot.Avalonia.Plot TrendKDJ;
        internal DockPanel BOLLTitlePanel;
        internal OxyPlot.Avalonia.Plot TrendBOLL;
        internal StackPanel switchPanel;
        internal PopupShieldButton ButtonZhuan9;
        internal Popup zhuan9_pop;

        /// <summary>
        /// With loadXaml false, the layout is not loaded here but the named controls are still
        /// looked up, so it must already be loaded. If no name scope is found, every field is set
        /// to null.
        /// </summary>
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                AvaloniaXamlLoader.Load(this);
            }
            this.mainGrid = this.FindNameScope()?.Find<Grid>("mainGrid");
            this.TrendTitlePanel = this.FindNameScope()?.Find<DockPanel>("TrendTitlePanel");
            this.TrendMain = this.FindNameScope()?.Find<OxyPlot.Avalonia.Plot>("TrendMain");
            this.TrendVolume = this.FindNameScope()?.Find<OxyPlot.Avalonia.Plot>("TrendVolume");
            this.macdTitlePanel = this.FindNameScope()?.Find<DockPanel>("macdTitlePanel");
            this.TrendMACD = this.FindNameScope()?.Find<OxyPlot.Avalonia.Plot>("TrendMACD");
            this.KDJTitlePanel = this.FindNameScope()?.Find<DockPanel>("KDJTitlePanel");
            this.TrendKDJ = this.FindNameScope()?.Find<OxyPlot.Avalonia.Plot>("TrendKDJ");
            this.BOLLTitlePanel = this.FindNameScope()?.Find<DockPanel>("BOLLTitlePanel");
            this.TrendBOLL = this.FindNameScope()?.Find<OxyPlot.Avalonia.Plot>("TrendBOLL");
            this.switchPanel = this.FindNameScope()?.Find<StackPanel>("switchPanel");
            this.ButtonZhuan9 = this.FindNameScope()?.Find<PopupShieldButton>("ButtonZhuan9");
            this.zhuan9_pop = this.FindNameScope()?.Find<Popup>("zhuan9_pop");
        }
    }
}
