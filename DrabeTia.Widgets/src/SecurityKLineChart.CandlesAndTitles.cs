/*
 * Turns raw per-bar price and volume records into chart points, optionally merging every kLineStep
 * consecutive records into one wider bar, and fills the title readouts shown above the candle,
 * volume, MACD, KDJ and Bollinger panes. Points carry a 1-based X, and every readout method
 * depends on that numbering: a 0-based bar index is looked up as X == index + 1, and the bar
 * before it as X - 1. An index of -1 means no bar is hovered and selects the last point instead.
 * CaculateTitleValues is the single entry point; it calls the per-indicator readout methods
 * according to the context's visibility flags.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using DrabeTia.Glue;
using DrabeTia.Resources;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.Controls;
using Newtonsoft.Json.Linq;
using OxyPlot;
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using DrabeTia.UI.Avalonia.PrivotecConvers;
using OxyPlot.Annotations;
using OxyPlot.Avalonia;
using OxyPlot.Axes;
using OxyPlot.Series;

namespace DrabeTia.Widgets
{
    public partial class SecurityKLineChart : PrivotecControl
    {
        /// <summary>
        /// Builds candles from kLineDatas starting at offset. With kLineStep of 1 or less, each
        /// record maps directly to one candle. Otherwise consecutive records are merged in groups
        /// of kLineStep, counted from offset.
        /// </summary>
        private List<CandleItem> CalculateKLineDatas(List<SecurityKLineData> kLineDatas, int offset, int kLineStep)
        {
            List<CandleItem> ret;
            // The single-step path filters on each record's own Index rather than its list
            // position, and sets X = Index - offset, so every kept record with a whole-number
            // Index gets an X of at least 1.
            if (kLineStep <= 1)
            {
                ret = new List<CandleItem>(kLineDatas
                .Where(item => item.Index > offset)
                .Select(item => new CandleItem()
                {
                    X = item.Index - offset,
                    DateTime = item.TradingDateTime,
                    Low = item.TradingLow,
                    Close = item.TradingClose,
                    PreClose = item.TradingPrevClose,
                    Open = item.TradingOpen,
                    High = item.TradingHigh,
                }));
            }
            else
            {
                ret = new List<CandleItem>();
                CandleItem itemTemp = new CandleItem();
                for (int i = offset; i < kLineDatas.Count; i++)
                {
                    int transIndex = i - offset;
                    SecurityKLineData item = kLineDatas[i];
                    // A group starts whenever the position counted from offset is a multiple of
                    // kLineStep. High and Low start at the extreme double values so that the first
                    // record's high and low always replace them. X is the candle's 1-based place
                    // in the result.
                    if (transIndex % kLineStep == 0)//组内第一个数据
                    {
                        itemTemp = new CandleItem()
                        {
                            X = ret.Count + 1,
                            High = double.MinValue,
                            Low = double.MaxValue,
                            DateTime = item.TradingDateTime,
                            PreClose = item.TradingPrevClose,
                            Open = item.TradingOpen//组中的开盘价为组内第一个开盘价
                        };
                    }
                    // Running maximum of highs and minimum of lows across the records of the
                    // current group.
                    itemTemp.High = itemTemp.High < item.TradingHigh ? item.TradingHigh : itemTemp.High;
                    itemTemp.Low = itemTemp.Low > item.TradingLow ? item.TradingLow : itemTemp.Low;

                    // A group closes on its last slot or at the final record, so a short trailing
                    // group still yields a candle. Example: 7 records, offset 0 and step 3 give
                    // groups 0–2, 3–5 and 6, producing candles X = 1, 2, 3; the third holds the
                    // high, low and close of a single record.
                    if (transIndex % kLineStep == kLineStep - 1 || i == kLineDatas.Count - 1)//组后最后一个数据
                    {
                        itemTemp.Close = item.TradingClose;//组中的收盘价为组内最后一个收盘价
                        ret.Add(itemTemp);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Builds the volume series and its title readout. CachePoints always receives one unmerged
        /// point per record from offset on, with X = position from offset plus 1. Merged points go
        /// to Points only when kLineStep is above 1. The readout is taken from CachePoints, so
        /// _pointerIndex counts unmerged bars.
        /// </summary>
        private ChartDrawingData CalculateVolume(List<SecurityKLineData> kLineDatas, int offset, int kLineStep)
        {

            ChartDrawingData volume = new ChartDrawingData();
            volume.Name = "总量";
            volume.CachePoints = new List<ChartDataItem>();
            volume.CreatePoints(kLineStep);
            double endValue = 0, close = 0, open = 0;
            VolumeItem itemTemp = new VolumeItem();
            for (int i = offset; i < kLineDatas.Count; i++)
            {
                int transIndex = i - offset;
                SecurityKLineData item = kLineDatas[i];
                volume.CachePoints.Add(new VolumeItem()
                {
                    X = transIndex + 1,
                    DateTime = item.TradingDateTime,
                    EndValue = item.TradingVolume,
                    BeginValue = 0,
                    Open = item.TradingOpen,
                    Close = item.TradingClose,
                    PreClose = item.TradingPrevClose,
                });
                if (kLineStep > 1)
                {
                    // A merged volume bar starts on the same group boundary as the candles, taking
                    // its open, date and previous close from the group's first record.
                    if (transIndex % kLineStep == 0)//组内第一个数据
                    {
                        itemTemp = new VolumeItem()
                        {
                            X = volume.Points.Count + 1,
                            DateTime = item.TradingDateTime,
                            EndValue = item.TradingVolume,
                            Close = item.TradingClose,
                            BeginValue = 0,
                            Open = item.TradingOpen,
                            PreClose = item.TradingPrevClose
                        };
                    }
                    // The merged bar's height is the largest single volume in the group, not the
                    // sum: volumes 100, 300 and 200 give 300.
                    itemTemp.EndValue = itemTemp.EndValue > item.TradingVolume ? itemTemp.EndValue : item.TradingVolume;
                    
                    // The group closes on the same rule as candles, taking Close from its last
                    // record, so a short trailing group is still added.
                    if (transIndex % kLineStep == kLineStep - 1 || i == kLineDatas.Count - 1)//组后最后一个数据
                    {
                        itemTemp.Close = item.TradingClose;//组中的收盘价为组内最后一个收盘价
                        volume.Points.Add(itemTemp);
                    }
                }
            }

            // isFill records whether both the current and the previous point were found; Arrow is
            // written only then and otherwise keeps its earlier value.
            bool isFill = true;

            // With nothing hovered, the current point is the last cache point. With a hover, it is
            // the point at X == _pointerIndex + 1, falling back to the last point when no point
            // has that X.
            var mpoint = volume.CachePoints.LastOrDefault();
            if (_pointerIndex != -1)
                mpoint = volume.CachePoints.FirstOrDefault(it =>
                    it.X == _pointerIndex + 1) ?? mpoint;

            if (mpoint is VolumeItem point)
            {
                endValue = point.EndValue;
                close = point.Close;
                open = point.Open;
            }
            else
            {
                isFill = false;
            }

            // The volume is rounded upward to two decimals before formatting.
            volume.Content = QuoteFieldConvers.GetVolumeValueText(Math.Round(endValue, 2, MidpointRounding.ToPositiveInfinity), 2);
            double prevValue = 0;
            // The previous point is one X below the current one. With no hover, X == Count - 1 is
            // the second to last, since the last point has X == Count. With a hover, X ==
            // _pointerIndex is the bar just before X == _pointerIndex + 1. For the first bar no
            // point has X == 0, so the arrow is skipped.
            var p = (_pointerIndex == -1
                        ? volume.CachePoints.FirstOrDefault(it => it.X == volume.CachePoints.Count - 1)
                        : volume.CachePoints.FirstOrDefault(it => it.X == _pointerIndex)) as VolumeItem;
            if (p != null) prevValue = p.EndValue;
            else
            {
                prevValue = 0;
                isFill = false;
            }
            if (isFill) volume.Arrow = endValue > prevValue ? ArrowUp : ArrowDown;
            // The colour follows the current bar's close against its open. On a flat bar, when a
            // previous point was found, close is compared with the previous bar's close instead.
            var col = close > open ? candleRiseBrushKey : candleFallBrushKey;
            if (close == open && p != null)
            {
                col = close > p.Close ? candleRiseBrushKey : candleFallBrushKey;
            }
            volume.Brush = col;

            return volume;
        }


        /// <summary>
        /// Wraps the Avalonia property TradingKLineDatasProperty, so the value goes through the
        /// property system and can be bound or styled.
        /// </summary>
        public TradingKLineData TradingKLineDatas
        {
            get
            {
                return GetValue<TradingKLineData>(TradingKLineDatasProperty);
            }
            set
            {
                SetValue<TradingKLineData>(TradingKLineDatasProperty, value);
            }
        }
        /// <summary>
        /// Wraps the Avalonia property PeriodsProperty in the same way as TradingKLineDatas.
        /// </summary>
        public DateTime[] Periods
        {
            get
            {
                return GetValue<DateTime[]>(PeriodsProperty);
            }
            set
            {
                SetValue<DateTime[]>(PeriodsProperty, value);
            }
        }

        /// <summary>
        /// Refreshes every visible indicator readout for one bar, where index is the 0-based bar
        /// position or -1 for the latest bar. Nothing is updated when the context is not a
        /// SecurityChartKLineDataContext or the control is hidden, so the readouts keep their old
        /// text until the next call.
        /// </summary>
        private void CaculateTitleValues(int index)
        {
            if (Context is not SecurityChartKLineDataContext context) return;
            if (!ControlIsVisible) return;
            if (context.IsShowMA)
            {
                CaculateMATitleValues(index, context);
            }
            if (context.IsShowVolume)
            {
                // Volume readouts always use two decimals, independent of the context.DecimalDigit
                // that the MA readout uses.
                CaculateVolumeTitleValues(index, context, 2);
            }
            if (context.IsShowMACD)
            {
                CaculateMACDTitleValues(index, context);
            }
            if (context.IsShowKDJ)
            {
                CaculateKDJTitleValues(index, context);
            }
            if (context.IsShowBOLL)
            {
                CaculateBOLLTitleValues(index, context);
            }
        }



        /// <summary>
        /// A MACD series may hold line points or bar points, so each point is tried both as
        /// TrendItem and as VolumeItem. Whichever type matches sets Content and Arrow, with three
        /// decimals.
        /// </summary>
        private void CaculateMACDTitleValues(int index, SecurityChartKLineDataContext context)
        {
            if (context.MACDDatas == null) return;
            foreach (var item in context.MACDDatas)
            {
                if (item.CachePoints != null)
                {

                    // If neither lookup matches, Content, Arrow and Brush keep their previous
                    // values.
                    var point = (index == -1
                            ? item.CachePoints.LastOrDefault()
                            : item.CachePoints.FirstOrDefault(p => p.X == index + 1)) as TrendItem;
                    if (point is not null) item.Content = point.Value.ToString("F3");

                    if (point is not null)
                    {
                        // The arrow compares against the point at X - 1. The first bar has no such
                        // point, so its arrow is cleared.
                        var last = item.CachePoints.FirstOrDefault(p => p.X == point.X - 1) as TrendItem;
                        if (last is not null)
                        {
                            item.Arrow = point.Value > last.Value ? ArrowUp : ArrowDown;
                        }
                        else
                        {
                            item.Arrow = string.Empty;
                        }
                    }
                    var vpoint = (index == -1
                            ? item.CachePoints.LastOrDefault()
                            : item.CachePoints.FirstOrDefault(p => p.X == index + 1)) as VolumeItem;
                    // Bar points also set the brush by sign: a positive value takes the rise
                    // colour, while zero or a negative value takes the fall colour.
                    if (vpoint is not null)
                    {
                        item.Content = vpoint.EndValue.ToString("F3");
                        item.Brush = vpoint.EndValue > 0 ? candleRiseBrushKey : candleFallBrushKey;
                        var last = item.CachePoints.FirstOrDefault(p => p.X == vpoint.X - 1) as VolumeItem;
                        if (last is not null)
                        {
                            item.Arrow = vpoint.EndValue > last.EndValue ? ArrowUp : ArrowDown;
                        }
                        else
                        {
                            item.Arrow = string.Empty;
                        }
                    }
                }
            }
        }



        /// <summary>
        /// KDJ readouts use the same lookup as MACD but only for line points, with three decimals.
        /// A series with no matching point is left unchanged.
        /// </summary>
        private void CaculateKDJTitleValues(int index, SecurityChartKLineDataContext context)
        {
            if (context.KDJDatas == null) return;
            foreach (var item in context.KDJDatas)
            {
                if (item.CachePoints != null)
                {

                    var point = (index == -1
                            ? item.CachePoints.LastOrDefault()
                            : item.CachePoints.FirstOrDefault(p => p.X == index + 1)) as TrendItem;
                    if (point is not null) item.Content = point.Value.ToString("F3");


                    if (point is not null)
                    {
                        var last = item.CachePoints.FirstOrDefault(p => p.X == point.X - 1) as TrendItem;
                        if (last is not null)
                        {
                            item.Arrow = point.Value > last.Value ? ArrowUp : ArrowDown;
                        }
                        else
                        {
                            item.Arrow = string.Empty;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the volume moving-average readouts, then the total-volume readout, for the bar at
        /// index. A missing MA point resets Content to "0.00" but leaves Arrow as it was.
        /// </summary>
        private void CaculateVolumeTitleValues(int index, SecurityChartKLineDataContext context, int decimalDigit = 2)
        {
            if (context.VolumeMADatas == null) return;
            foreach (var item in context.VolumeMADatas)
            {
                var point = (index == -1
                            ? item.CachePoints?.LastOrDefault()
                            : item.CachePoints?.FirstOrDefault(p => p.X == index + 1)) as TrendItem;
                if (point is not null) item.Content = QuoteFieldConvers.GetMaValueText(point.Value, decimalDigit);
                else item.Content = "0.00";

                if (point is not null)
                {
                    var last = item.CachePoints?.FirstOrDefault(p => p.X == point.X - 1) as TrendItem;
                    if (last is not null)
                    {
                        item.Arrow = point.Value > last.Value ? ArrowUp : ArrowDown;
                    }
                    else
                    {
                        item.Arrow = string.Empty;
                    }
                }
            }
            if (context.TradingKLineVolumes is not null)
            {
                var item = (index == -1
                            ? context.TradingKLineVolumes.CachePoints?.LastOrDefault()
                            : context.TradingKLineVolumes.CachePoints?.FirstOrDefault(v => v.X == index + 1)) as VolumeItem;

                if (item is not null)
                {
                    context.TradingKLineVolumes.Content = QuoteFieldConvers.GetVolumeValueText(Math.Round(item.EndValue, decimalDigit, MidpointRounding.ToPositiveInfinity), decimalDigit);
                    // CachePoints is indexed by list position, and CalculateVolume numbers points
                    // X = position + 1, so the bar before X sits at position X - 2. Example: X = 5
                    // gives prev = 3, which is the point with X = 4; X = 1 gives -1, which clears
                    // the arrow.
                    var prev = (int)item.X - 1 - 1;
                    if (prev < 0 || prev >= context.TradingKLineVolumes.CachePoints.Count)
                        context.TradingKLineVolumes.Arrow = string.Empty;
                    else
                    {
                        var prevValue = (context.TradingKLineVolumes.CachePoints[prev] as VolumeItem).EndValue;
                        context.TradingKLineVolumes.Arrow = item.EndValue > prevValue ? ArrowUp : ArrowDown;
                    }
                    // A flat bar, where close equals open, is always coloured as falling here.
                    // This readout has no previous-value tie-break like the one in
                    // CalculateVolume.
                    context.TradingKLineVolumes.Brush = item.Close > item.Open ? candleRiseBrushKey : candleFallBrushKey;
                }
            }
        }

        /// <summary>
        /// MA values use context.DecimalDigit. A missing point shows zero with that many decimals,
        /// for example 3 gives "0.000".
        /// </summary>
        private void CaculateMATitleValues(int index, SecurityChartKLineDataContext context)
        {
            if (context.MADatas == null) return;
            int decimalDigit = context.DecimalDigit;
            foreach (var c in context.MADatas)
            {
                var point = (index == -1
                            ? c.CachePoints?.LastOrDefault()
                            : c.CachePoints?.FirstOrDefault(p => p.X == index + 1)) as TrendItem;
                if (point is not null) c.Content = QuoteFieldConvers.GetMaValueText(point.Value, decimalDigit);
                else c.Content = 0.ToString($"F{decimalDigit}");
                if (point is not null)
                {
                    // CachePoints needs no null check here, because a non-null point can only have
                    // come from a non-null CachePoints.
                    var last = c.CachePoints.FirstOrDefault(p => p.X == point.X - 1) as TrendItem;
                    if (last is not null)
                    {
                        c.Arrow = point.Value > last.Value ? ArrowUp : ArrowDown;
                    }
                    else
                    {
                        c.Arrow = string.Empty;
                    }
                }

            }
        }

        /// <summary>
        /// Bollinger readouts use the same lookup and arrow rule as KDJ, but show two decimals.
        /// </summary>
        private void CaculateBOLLTitleValues(int index, SecurityChartKLineDataContext context)
        {
            if (context.BOLLDatas == null) return;
            foreach (var item in context.BOLLDatas)
            {
                if (item.CachePoints != null)
                {

                    var point = (index == -1
                            ? item.CachePoints.LastOrDefault()
                            : item.CachePoints.FirstOrDefault(p => p.X == index + 1)) as TrendItem;
                    if (point is not null) item.Content = point.Value.ToString("F2");


                    if (point is not null)
                    {
                        var last = item.CachePoints.FirstOrDefault(p => p.X == point.X - 1) as TrendItem;
                        if (last is not null)
                        {
                            item.Arrow = point.Value > last.Value ? ArrowUp : ArrowDown;
                        }
                        else
                        {
                            item.Arrow = string.Empty;
                        }
                    }
                }
            }
        }




        internal Grid mainGrid;
        internal DockPanel KLineTitlePanel;
        internal PrivotecIcon maIcon;
        internal PrivotecSimpleComboBox cbxExRight;
        internal TextBlock txtPeriod;
        internal Plot CandleMain;
        internal Plot CandleVolume;
        internal DockPanel macdTitlePanel;
        internal Plot CandleMACD;
        internal DockPanel kdjTitlePanel;
        internal Plot CandleKDJ;
        internal StackPanel switchPanel;
        internal PopupShieldButton ButtonZhuan9;
        internal Popup zhuan9_pop;

        /// <summary>
        /// Loads the XAML unless loadXaml is false, then resolves named elements into fields. A
        /// field stays null if the name scope or the element isn't found. It must therefore run
        /// after the markup is loaded and before any code uses these fields.
        /// </summary>
        public void InitializeComponent(bool loadXaml = true)
        {


            if (loadXaml)
            {
                AvaloniaXamlLoader.Load(this);
            }

            mainGrid = this.FindNameScope()?.Find<Grid>("mainGrid");
            KLineTitlePanel = this.FindNameScope()?.Find<DockPanel>("KLineTitlePanel");
            maIcon = this.FindNameScope()?.Find<PrivotecIcon>("maIcon");
            cbxExRight = this.FindNameScope()?.Find<PrivotecSimpleComboBox>("cbxExRight");
            txtPeriod = this.FindNameScope()?.Find<TextBlock>("txtPeriod");
            CandleMain = this.FindNameScope()?.Find<Plot>("CandleMain");
            CandleVolume = this.FindNameScope()?.Find<Plot>("CandleVolume");
            macdTitlePanel = this.FindNameScope()?.Find<DockPanel>("macdTitlePanel");
            CandleMACD = this.FindNameScope()?.Find<Plot>("CandleMACD");
            kdjTitlePanel = this.FindNameScope()?.Find<DockPanel>("kdjTitlePanel");
            CandleKDJ = this.FindNameScope()?.Find<Plot>("CandleKDJ");
            switchPanel = this.FindNameScope()?.Find<StackPanel>("switchPanel");
            ButtonZhuan9 = this.FindNameScope()?.Find<PopupShieldButton>("ButtonZhuan9");
            zhuan9_pop = this.FindNameScope()?.Find<Popup>("zhuan9_pop");
        }


    }
}
