/*
 * Holds the state behind a candlestick chart widget and exposes it as bindable properties: candle
 * and volume data, moving-average and indicator series with their value ranges, axis limits, zoom
 * level, the ex-right choices, and formatters for axis labels. Almost every setter goes through
 * RaiseAndSetIfChanged, and some also notify the properties derived from them so that bindings
 * re-read those. Assigning KLineExRight rebuilds the display list and picks the current entry, and
 * a later change to SelectedKLineExRightDisplay sends an action and moves the Selected flags.
 * ZoomIndex selects entries in the ChartHelpers width and interval tables, and PeriodConverter
 * turns axis positions into date labels using Periods and the owning control's period.
 */
using Avalonia.Layout;
using DynamicData;
using DynamicData.Binding;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.Controls;
using OxyPlot;
using DrabeTia.UI.Avalonia.PrivotecConvers;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using OxyPlot.Annotations;
using Avalonia.Interactivity;
using App = Avalonia.Application;
using Privotec.Cbas;
using System.Reactive.Threading.Tasks;
using Privotec.Core;
using Privotec.Core.Common;
using Privotec.Sdk;
namespace DrabeTia.Widgets
{
    /// <summary>
    /// View model for one chart control; the period labels it formats come from that control rather
    /// than from its own Period property.
    /// </summary>
    public class SecurityChartKLineDataContext : DataContextBase
    {
        /// <summary>
        /// The control is stored in Control so that PeriodConverter can read the chart's current
        /// period from it.
        /// </summary>
        public SecurityChartKLineDataContext(PrivotecControl control)
        {
            Control = control;
        }

        private List<ExRightStatus> _kLineExRight = null;
        public  List<ExRightStatus> KLineExRight{
            get { return _kLineExRight; }
            // Replacing the status list rebuilds the display wrappers and chooses the entry
            // flagged Selected, or the first entry if none is flagged. The selection field is
            // written directly rather than through SelectedKLineExRightDisplay, so replacing the
            // list sends no action and leaves the wrappers' flags as they were built; only a
            // change notification is raised afterwards.
            set
            {
                this.RaiseAndSetIfChanged(ref _kLineExRight, value);
                KLineExRightDisplay = _kLineExRight.Select(s => new ExRightStatusDisplay(s)).ToList();
                var curSelect = _kLineExRightDisplay!.FirstOrDefault(r=>r.Selected)??_kLineExRightDisplay!.FirstOrDefault();
                _selectedkLineExRightDisplay = curSelect;
                // With an empty list curSelect is null and IndexOf returns -1, which
                // SelectedExRightIndex ignores, so the previous index stays in place.
                this.SelectedExRightIndex = _kLineExRightDisplay.IndexOf(curSelect);
                RaisePropertyChanged(nameof(SelectedKLineExRightDisplay));
            }
        }
        private List<ExRightStatusDisplay> _kLineExRightDisplay = null;
        /// <summary>
        /// One wrapper per ExRightStatus, in the same order, so an index into this list also
        /// matches the source list.
        /// </summary>
        public List<ExRightStatusDisplay>  KLineExRightDisplay
        {
            get { return _kLineExRightDisplay; }
            set { 
                this.RaiseAndSetIfChanged(ref _kLineExRightDisplay, value);
            }
        }

        private int decimalDigit = 2;
        public int DecimalDigit { 
            get { return decimalDigit; }
            set { 
                this.RaiseAndSetIfChanged(ref decimalDigit, value);

            }
        }

        /// <summary>
        /// The default label matches one of the cases in PeriodConverter's switch, but that switch
        /// reads the control's Period, not this property.
        /// </summary>
        private string _period = "日线";
        public string Period {
            get { return _period; }
            set
            {
                this.RaiseAndSetIfChanged(ref _period, value);
            }
        }

        private ExRightStatusDisplay _selectedkLineExRightDisplay = null;
        /// <summary>
        /// A null value is dropped without raising anything, so a binding that clears its selection
        /// never empties this property.
        /// </summary>
        public ExRightStatusDisplay SelectedKLineExRightDisplay
        {
            get { return _selectedkLineExRightDisplay; }
            set {
                if (value == null)
                {
                    return;
                }
                this.RaiseAndSetIfChanged(ref _selectedkLineExRightDisplay, value);
                // Sends the chosen entry's Name as a left-button-down action before the flags are
                // updated; it runs only through this setter, not when KLineExRight is replaced.
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "K线设置", value.Name);
                // Makes the chosen wrapper the only one marked Selected, so the next KLineExRight
                // assignment that copies those flags would pick it again.
                foreach (var item in _kLineExRightDisplay)
                {
                    item.Selected = item == value;
                }
            }
        }

        private int _selectedExRightIndex = 0;
        /// <summary>
        /// Negative values are ignored, which absorbs the -1 that IndexOf returns when nothing is
        /// found.
        /// </summary>
        public int SelectedExRightIndex
        {
            get { return _selectedExRightIndex; }
            set {
                if (value < 0)
                {
                    return;
                }
                this.RaiseAndSetIfChanged(ref _selectedExRightIndex, value);
            }
        }


        private bool _isExRightAvailable = false;
        public bool IsExRightAvailable
        {
            get { return _isExRightAvailable; }
            set { 
                this.RaiseAndSetIfChanged(ref _isExRightAvailable, value);
            }
        }

        private int _gapCount = 0;
        public int GapCount { 
            get { return _gapCount; }
            set {
                this.RaiseAndSetIfChanged(ref _gapCount, value);
            }
        }


        private double _volumeRangeMax = 1.0;
        /// <summary>
        /// The getter adds 10% headroom to the stored maximum: a stored 500 is returned as 550, so
        /// the tallest volume bar stays below the top of the axis.
        /// </summary>
        public double VolumeRangeMax
        {
            get { return _volumeRangeMax + _volumeRangeMax * 0.1; }
            set
            {
                this.RaiseAndSetIfChanged(ref _volumeRangeMax, value);
            }
        }

        private double _priceRangeMax = 1.0;
        public double PriceRangeMax
        {
            get { return _priceRangeMax; }
            set
            {
                this.RaiseAndSetIfChanged(ref _priceRangeMax, value);
            }
        }

        private double _priceRangeMin = -1.0;
        public double PriceRangeMin
        {
            get { return _priceRangeMin; }
            set
            {
                this.RaiseAndSetIfChanged(ref _priceRangeMin, value);
            }
        }

        private double _openPrice;
        public double OpenPrice
        {
            get { return _openPrice; }
            set
            {
                this.RaiseAndSetIfChanged(ref _openPrice, value);
            }
        }

        private bool _isPercent = false;
        public bool IsPercent
        {
            get { return _isPercent; }
            set
            {
                this.RaiseAndSetIfChanged(ref _isPercent, value);
            }
        }
        /// <summary>
        /// Each read returns a new delegate that formats a volume value through QuoteFieldConvers
        /// with 2 decimal places.
        /// </summary>
        public Func<double, string> VolumeConverter
        {
            get
            {
                return (v) => {
                    return QuoteFieldConvers.GetVolumeValueText(v, 2);
                };
            }
        }

        public Func<double, string> PeriodConverter
        {
            get
            {
                return (v) =>
                {
                    int index = (int)v;
                    int PeriodGapCount = 60;
                    if (_periods == null || index < 1 || index >= _periods.Length)
                    {
                        return string.Empty;
                    }
                    else
                    {
                        // Labels are shown every max(60, Length / 4) positions: with 400 periods
                        // the gap is 100, so indexes 100, 200 and 300 get labels; with 120 periods
                        // the quarter is 30, so the gap stays 60.
                        int gap = _periods.Length / 4;
                        PeriodGapCount = gap > PeriodGapCount ? gap : PeriodGapCount;
                    }
                    DateTime time = _periods[index];
                    // Index 1 always gets a year-month label, so the axis starts with a label even
                    // when no gap multiple falls near the start.
                    if (index == 1)
                    {
                        // A sentinel or pre-1970 time at index 1 is replaced by the data center's
                        // server time rather than showing a meaningless date.
                        if(time == DateTime.MinValue || time == DateTime.MaxValue || time.Year <= 1970)
                        {
                            return Privotec.Core.DataCenter.Current.ServerTimeV2.ToString();
                        }
                        return time.ToString("yyyy-MM");
                    }
                    // Off-gap indexes are blank, and on-gap indexes holding a sentinel or pre-1970
                    // time are blank too, with no server-time fallback here.
                    if (index % PeriodGapCount > 0)
                        return string.Empty;
                    else
                    {
                        if(time == DateTime.MaxValue || time == DateTime.MinValue  || time.Year <= 1970)
                        {
                            return string.Empty;
                        }
                    }
                    string timeFormat;
                    // The format depends on the period label of the control cast to
                    // SecurityKLineChart: the minute-based labels include hour and minute, the
                    // next group shows month and day, the next adds the year, and the last shows
                    // the year only.
                    switch ((Control as SecurityKLineChart).Period)
                    {
                        case "1分":
                        case "5分":
                        case "15分":
                        case "30分":
                        case "60分":
                            timeFormat = "MM/dd HH:mm";
                            break;
                        case "日线":
                        case "周线":
                            timeFormat = "MM/dd";
                            break;
                        case "月线":
                        case "季线":
                            timeFormat = "yyyy/MM/dd";
                            break;
                        case "年线":
                            timeFormat = "yyyy";
                            break;
                        // An unrecognised period label gives an empty format, which the check
                        // below turns into an empty label.
                        default:
                            timeFormat = string.Empty;
                            break;
                    }
                    if (!string.IsNullOrEmpty(timeFormat))
                        return time.ToString(timeFormat);
                    else
                        return string.Empty;
                };
            }
        }


        private DateTime[] _periods = null;
        public DateTime[] Periods
        {
            get { return this._periods; }
            // PeriodsDayMax and PeriodsDayMin are computed from this array, so their notifications
            // are raised too for bindings on the axis limits to refresh.
            set
            {
                this.RaiseAndSetIfChanged(ref _periods, value);
                this.RaisePropertyChanged(nameof(PeriodsDayMax));
                this.RaisePropertyChanged(nameof(PeriodsDayMin));
            }
        }

        /// <summary>
        /// Axis maximum equal to the number of periods, or 0 while Periods is null.
        /// </summary>
        public double PeriodsDayMax
        {
            get
            {
                if (_periods != null)
                    return _periods.Length;
                else
                    return 0;
            }
        }
        /// <summary>
        /// The axis always starts at 0 regardless of the data.
        /// </summary>
        public double PeriodsDayMin
        {
            get
            {
                return 0;
            }
        }

        private double _firstCandleMargin = 20;
        public double FirstCandleMargin
        {
            get { return _firstCandleMargin; }
            set
            {
                this.RaiseAndSetIfChanged(ref _firstCandleMargin, value);
            }
        }

        /// <summary>
        /// Index into ChartHelpers.StickWidths and StickIntervals; the setter keeps it inside that
        /// table.
        /// </summary>
        private int _zoomIndex = ChartHelpers.DefaultZoomIndex;
        public int ZoomIndex
        {
            get { return _zoomIndex; }
            set
            {
                // Out-of-range values are clamped rather than rejected: -3 becomes 0, and any
                // value at or past StickWidths.Length becomes the last index. Only CandleWidth and
                // CandleInterval are notified, not ZoomIndex itself.
                if (value != _zoomIndex)
                {
                    if (value < 0)
                    {
                        _zoomIndex = 0;
                    }
                    else if (value >= ChartHelpers.StickWidths.Length)
                    {
                        _zoomIndex = ChartHelpers.StickWidths.Length - 1;
                    }
                    else
                    {
                        _zoomIndex = value;
                    }
                    RaisePropertyChanged(nameof(CandleWidth));
                    RaisePropertyChanged(nameof(CandleInterval));
                }


            }
        }

        public double CandleWidth
        {
            get
            {
                // The two lookups share _zoomIndex, so StickIntervals has to be at least as long
                // as StickWidths, whose length is what the clamp uses.
                return ChartHelpers.StickWidths[_zoomIndex];
            }
        }

        public double CandleInterval
        {
            get
            {
                return ChartHelpers.StickIntervals[_zoomIndex];
            }
        }

        private List<OxyPlot.Series.CandleItem> _tradingKLineDatas;
        public List<OxyPlot.Series.CandleItem> TradingKLineDatas
        {
            get { return _tradingKLineDatas; }
            set
            {
                this.RaiseAndSetIfChanged(ref _tradingKLineDatas, value);
            }
        }

       
        private ChartDrawingData _tradingKLineVolumes;
        public ChartDrawingData TradingKLineVolumes
        {
            get { return _tradingKLineVolumes; }
            set
            {
                this.RaiseAndSetIfChanged(ref _tradingKLineVolumes, value);
            }
        }

        private string _PriceFormat;
        public string PriceFormat
        {
            get { return _PriceFormat; }
            set
            {
                this.RaiseAndSetIfChanged(ref _PriceFormat, value);

            }
        }

        private int dateTimeAxisSelected = 0;
        public int DateTimeAxisSelected
        {
            get { return dateTimeAxisSelected; }
            set
            {
                this.RaiseAndSetIfChanged(ref dateTimeAxisSelected, value);
            }
        }

        /// <summary>
        /// Kept as a separate list from TradingKLineDatas, each with its own change notification.
        /// </summary>
        private List<OxyPlot.Series.CandleItem> _originalTradingKLineDatas;
        public List<OxyPlot.Series.CandleItem> OriginalTradingKLineDatas
        {
            get { return _originalTradingKLineDatas; }
            set
            {
                this.RaiseAndSetIfChanged(ref _originalTradingKLineDatas, value);
            }
        }

        private int _kLineStep =0;
        public int KLineStep
        {
            get { return _kLineStep; }
            set
            {
                this.RaiseAndSetIfChanged(ref _kLineStep, value);
            }
        }

        private string _securityName;
        public string SecurityName
        {
            get { return _securityName; }
            set
            {
                this.RaiseAndSetIfChanged(ref _securityName, value);
            }
        }

        private bool _isShowMA = true;
        public bool IsShowMA
        {
            get { return _isShowMA; }
            // Raising MADatas as well makes bindings re-read the moving-average series when it is
            // shown or hidden, even though the list itself is unchanged.
            set
            {
                this.RaiseAndSetIfChanged(ref _isShowMA, value);
                this.RaisePropertyChanged(nameof(MADatas));
            }
        }

        private bool _isShowZhuan9 = false;
        public bool IsShowZhuan9
        {
            get { return _isShowZhuan9; }
            // Same pattern as IsShowMA: bindings on Zhuan9Datas are asked to re-read when this
            // flag changes.
            set
            {
                this.RaiseAndSetIfChanged(ref _isShowZhuan9, value);
                this.RaisePropertyChanged(nameof(Zhuan9Datas));
            }
        }

        List<ChartDrawingData> maDatas = new List<ChartDrawingData>();
        public List<ChartDrawingData> MADatas
        {
            get { return maDatas; }
            set
            {
                this.RaiseAndSetIfChanged(ref maDatas, value);
            }
        }
       

        List<ChartDrawingData> zhuan9Datas = new List<ChartDrawingData>();
        public List<ChartDrawingData> Zhuan9Datas
        {
            get { return zhuan9Datas; }
            set
            {
                this.RaiseAndSetIfChanged(ref zhuan9Datas, value);
            }
        }

        List<ChartDrawingData> volumeMADatas = new List<ChartDrawingData>();
        public List<ChartDrawingData> VolumeMADatas
        {
            get { return volumeMADatas; }
            set
            {
                this.RaiseAndSetIfChanged(ref volumeMADatas, value);
            }
        }


        TradingKLineData _tradingKLineData;
        /// <summary>
        /// Unlike the other properties, this setter stores the value without raising any change
        /// notification, so bindings do not see updates to it.
        /// </summary>
        public TradingKLineData TradingKLineData
        {
            get { return _tradingKLineData; }
            set
            {
                _tradingKLineData = value;
            }
        }

        private string _macdTitle = "MACD";
        public string MACDTitle
        {
            get { return _macdTitle; }
            set
            {
                this.RaiseAndSetIfChanged(ref _macdTitle, value);
            }
        }

        /// <summary>
        /// The MACD, KDJ and BOLL panels each pair a title, a min/max range defaulting to -1 and 1,
        /// a series list and a visibility flag; toggling visibility raises only the flag's own
        /// notification.
        /// </summary>
        private double _macdRangeMax = 1.0;
        public double MACDRangeMax
        {
            get { return _macdRangeMax; }
            set
            {
                this.RaiseAndSetIfChanged(ref _macdRangeMax, value);
            }
        }

        private double macdRangeMin = -1.0;
        public double MACDRangeMin
        {
            get { return macdRangeMin; }
            set
            {
                this.RaiseAndSetIfChanged(ref macdRangeMin, value);
            }
        }

        List<ChartDrawingData> macdDatas = new List<ChartDrawingData>();
        public List<ChartDrawingData> MACDDatas
        {
            get { return macdDatas; }
            set
            {
                this.RaiseAndSetIfChanged(ref macdDatas, value);
            }
        }

        private bool isShowMACD = false;
        public bool IsShowMACD
        {
            get { return isShowMACD; }
            set
            {
                this.RaiseAndSetIfChanged(ref isShowMACD, value);
            }
        }


        private bool _isShowVolume = true;
        public bool IsShowVolume
        {
            get { return _isShowVolume; }
            set
            {
                this.RaiseAndSetIfChanged(ref _isShowVolume, value);
            }
        }


        private string _KDJTitle = "KDJ";
        public string KDJTitle
        {
            get { return _KDJTitle; }
            set
            {
                this.RaiseAndSetIfChanged(ref _KDJTitle, value);
            }
        }

        private double _kdjRangeMax = 1.0;
        public double kdjRangeMax
        {
            get { return _kdjRangeMax; }
            set
            {
                this.RaiseAndSetIfChanged(ref _kdjRangeMax, value);
            }
        }

        private double kdjRangeMin = -1.0;
        public double KdjRangeMin
        {
            get { return kdjRangeMin; }
            set
            {
                this.RaiseAndSetIfChanged(ref kdjRangeMin, value);
            }
        }

        List<ChartDrawingData> kdjDatas = new List<ChartDrawingData>();
        public List<ChartDrawingData> KDJDatas
        {
            get { return kdjDatas; }
            set
            {
                this.RaiseAndSetIfChanged(ref kdjDatas, value);
            }
        }


        private bool _isShowKDJ = false;
        public bool IsShowKDJ
        {
            get { return _isShowKDJ; }
            set
            {
                this.RaiseAndSetIfChanged(ref _isShowKDJ, value);
            }
        }

        private string _BOLLTitle = "BOLL";
        public string BOLLTitle
        {
            get { return _BOLLTitle; }
            set
            {
                this.RaiseAndSetIfChanged(ref _BOLLTitle, value);
            }
        }

        private double _BOLLRangeMax = 1.0;
        public double BOLLRangeMax
        {
            get { return _BOLLRangeMax; }
            set
            {
                this.RaiseAndSetIfChanged(ref _BOLLRangeMax, value);
            }
        }

        private double _BOLLRangeMin = -1.0;
        public double BOLLRangeMin
        {
            get { return _BOLLRangeMin; }
            set
            {
                this.RaiseAndSetIfChanged(ref _BOLLRangeMin, value);
            }
        }

        List<ChartDrawingData> _BOLLDatas = new List<ChartDrawingData>();
        public List<ChartDrawingData> BOLLDatas
        {
            get { return _BOLLDatas; }
            set
            {
                this.RaiseAndSetIfChanged(ref _BOLLDatas, value);
            }
        }

        private bool _isShowBOLL = false;
        public bool IsShowBOLL
        {
            get { return _isShowBOLL; }
            set
            {
                this.RaiseAndSetIfChanged(ref _isShowBOLL, value);
            }
        }


    }


}
