/*
 * Holds everything a candlestick chart binds to: candles, volume bars, indicator series, axis
 * ranges, zoom and the list of dividend-adjustment modes. Outside code fills it in by setting
 * properties, and each setter raises a change notification that redraws the bound view.
 * SecurityChartKLineDataContext also supplies two label functions for the axes: one formats
 * volumes, and one turns a candle index into a date label. ChartDrawingData holds a single plotted
 * series. ExRightStatusDisplay wraps one adjustment mode so the settings list can show it and
 * change which mode is selected.
 */
using Privotec.Cbas;
using Privotec.Core;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.PrivotecConvers;
using System;
using System.Collections.Generic;
using System.Linq;
using Privotec.Sdk;
using OxyPlot.Series;
using Avalonia.Media;
using System.ComponentModel;

namespace DrabeTia.Widgets
{
    /// <summary>
    /// Most setters go through RaiseAndSetIfChanged, so a binding hears about a change only when
    /// the stored value actually differs. TradingKLineData and the ZoomIndex clamp are the
    /// exceptions: they write their fields directly.
    /// </summary>
    public class SecurityChartKLineDataContext : DataContextBase
    {
        /// <summary>
        /// PeriodConverter later casts Control to SecurityKLineChart. Any other control type would
        /// make that label function throw InvalidCastException.
        /// </summary>
        public SecurityChartKLineDataContext(PrivotecControl control)
        {
            Control = control;
        }

        private int decimalDigit = 2;
        public int DecimalDigit
        {
            get => decimalDigit;
            set
            {
                RaiseAndSetIfChanged(ref decimalDigit, value);
            }
        }

        /// <summary>
        /// The axis date labels read the period from the control, not from this property, so
        /// setting this alone does not change how dates are formatted.
        /// </summary>
        private string _period = "日线";
        public string Period
        {
            get
            {
                return _period;
            }
            set
            {
                RaiseAndSetIfChanged(ref _period, value);
            }
        }

        private List<ExRightStatus> _kLineExRight;//所有除权信息
        /// <summary>
        /// The assigned list must not be null, because Select throws on a null source.
        /// </summary>
        public List<ExRightStatus> KLineExRight
        {
            get => _kLineExRight;
            set
            {
                RaiseAndSetIfChanged(ref _kLineExRight, value);
                // Every assignment rebuilds the display wrappers, so wrappers taken from an
                // earlier list stop being the ones shown.
                KLineExRightDisplay = KLineExRight.Select(s => new ExRightStatusDisplay(s)).ToList();
                // The first mode already flagged as selected wins. If none is flagged, the first
                // mode is used. An empty list gives null.
                var selected = _kLineExRightDisplay.FirstOrDefault(r => r.Selected) ?? _kLineExRightDisplay.FirstOrDefault();
                // This writes the backing field rather than the SelectedKLineExRightDisplay
                // setter, so loading a list sends no action and leaves the stored Selected flags
                // as they were.
                _selectedkLineExRightDisplay = selected;
                // IndexOf returns -1 for a null selection on an empty list, and the
                // SelectedExRightIndex setter ignores negative values, so the old index stays.
                SelectedExRightIndex = _kLineExRightDisplay.IndexOf(selected);
                // The notification is raised by hand because the field above was written without
                // one.
                RaisePropertyChanged("SelectedKLineExRightDisplay");
            }
        }
        private List<ExRightStatusDisplay> _kLineExRightDisplay; //setting、显示所有除权信息
        public List<ExRightStatusDisplay> KLineExRightDisplay
        {
            get => _kLineExRightDisplay;
            set
            {
                RaiseAndSetIfChanged(ref _kLineExRightDisplay, value);
            }
        }

        private ExRightStatusDisplay _selectedkLineExRightDisplay;//setting、显示点击了除权信息
        /// <summary>
        /// A null value is ignored, so a binding that clears the selection cannot unset it.
        /// </summary>
        public ExRightStatusDisplay SelectedKLineExRightDisplay
        {
            get => _selectedkLineExRightDisplay;
            set
            {
                if (value == null) return;
                RaiseAndSetIfChanged(ref _selectedkLineExRightDisplay, value);
                // The action is sent on every non-null assignment, even when the same mode is
                // chosen again.
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "K线设置", value.Name);
                // Only the chosen wrapper keeps Selected = true. Because each wrapper writes
                // through to its ExRightStatus, the flags in KLineExRight change too, and the next
                // list load starts from this choice.
                foreach (var e in _kLineExRightDisplay)
                {
                    e.Selected = e == value;
                }
            }
        }


        private int _selectedExRightIndex;//selectedIndex
        public int SelectedExRightIndex
        {
            get => _selectedExRightIndex;
            set
            {
                // Negative indexes are dropped, which keeps -1 from a list with no match out of
                // the bound selector.
                if (value < 0) return;
                RaiseAndSetIfChanged(ref _selectedExRightIndex, value);
            }
        }


        private bool _isExRightAvailable;//是否支持除权
        public bool IsExRightAvailable
        {
            get => _isExRightAvailable;
            set
            {
                RaiseAndSetIfChanged(ref _isExRightAvailable, value);
            }
        }

        private int _gapCount = 0;
        public int GapCount
        {
            get => _gapCount;
            set
            {
                RaiseAndSetIfChanged(ref _gapCount, value);
            }
        }

        private double _volumeRangeMax = 1;
        public double VolumeRangeMax
        {
            // The getter adds 10% headroom above the stored maximum: storing 1000 returns 1100.
            // The change check in the setter compares the raw stored value, not the padded one.
            get => _volumeRangeMax+_volumeRangeMax*0.1;
            set
            {
                RaiseAndSetIfChanged(ref _volumeRangeMax, value);
            }
        }

        /// <summary>
        /// Before real data arrives, the price axis defaults to the range -1 to 1.
        /// </summary>
        private double _priceRangeMax = 1;
        public double PriceRangeMax
        {
            get => _priceRangeMax;
            set
            {
                RaiseAndSetIfChanged(ref _priceRangeMax, value);
            }
        }
       
        private double _priceRangeMin = -1;
        public double PriceRangeMin
        {
            get => _priceRangeMin;
            set
            {
                RaiseAndSetIfChanged(ref _priceRangeMin, value);
            }
        }

        private double _openPrice;
        public double OpenPrice
        {
            get => _openPrice;
            set
            {
                RaiseAndSetIfChanged(ref _openPrice, value);
            }
        }

        private bool _isPercent = false;
        public bool IsPercent
        {
            get => _isPercent;
            set
            {
                RaiseAndSetIfChanged(ref _isPercent, value);

            }
        }

        public Func<double, string> VolumeConverter
        {
            get
            {
                // A new delegate is built on every read. Volumes are always formatted with 2
                // decimal digits.
                return new Func<double, string>(v => QuoteFieldConvers.GetVolumeValueText(v, 2));
            }
        }

        /// <summary>
        /// Turns an x-axis position into a date label taken from Periods, showing only some indexes
        /// so the labels do not crowd each other.
        /// </summary>
        public Func<double, string> PeriodConverter
        {
            get
            {
                return new Func<double, string>(v =>
                {
                    // Casting to int drops the fraction, so 120.7 reads the date at index 120.
                    var index = (int)v;
                    int gap = 60;
                    // Index 0, indexes past the end and a null Periods all give an empty label.
                    if (_periods == null || index < 1 || index >= _periods.Length) return string.Empty;
                    var interval = _periods.Length / 4;
                    // The spacing is the larger of 60 and a quarter of the candle count. With 200
                    // dates, 200 / 4 = 50 is below 60, so labels fall at 60, 120 and 180. With 400
                    // dates the spacing is 100, so labels fall at 100, 200 and 300.
                    gap = interval > gap ? interval : gap;
                    var data = _periods[index];
                    // Index 1 always gets a label, even though it is not a multiple of the
                    // spacing. It uses a year-month form so the left edge shows where the data
                    // starts.
                    if(index == 1)
                    {
                        // An unusable date here (min, max, or a year up to 1970) is replaced by
                        // the server time in its default string form.
                        if(data == DateTime.MinValue || data == DateTime.MaxValue || data.Year <= 1970)
                        {
                            return DataCenter.Current.ServerTimeV2.ToString();
                        }
                        else
                        {
                            return data.ToString("yyyy-MM");
                        }
                    }

                    // Every other index is labelled only when it is an exact multiple of the
                    // spacing.
                    var mod = index % gap;
                    if (mod > 0) return string.Empty;
                    // An unusable date at a label position gives an empty label instead of a
                    // fallback.
                    if (data == DateTime.MaxValue || data == DateTime.MinValue || data.Year <= 1970) return string.Empty;

                    string label = ((SecurityKLineChart)Control).Period;
                    string formatter = string.Empty;
                    // The first label group shows month, day and time. The next two show month and
                    // day. The next two show the full date. The last shows only the year. Any
                    // other period string gives no label.
                    switch (label)
                    {
                        case "1分":
                        case "5分":
                        case "15分":
                        case "30分":
                        case "60分":
                            formatter = "MM/dd HH:mm";
                            break;
                        case "日线":
                        case "周线":
                            formatter = "MM/dd";
                            break;
                        case "月线":
                        case "季线":
                            formatter = "yyyy/MM/dd";
                            break;
                        case "年线":
                            formatter = "yyyy";
                            break;
                        default:
                            formatter = string.Empty;
                            break;
                    }
                    if (!string.IsNullOrEmpty(formatter))
                    {
                        return data.ToString(formatter);
                    }
                    return string.Empty;
                });
            }
        }

        private DateTime[] _periods;
        public DateTime[] Periods
        {
            get => _periods;
            set
            {
                RaiseAndSetIfChanged(ref _periods, value);
                // The axis bounds are computed from Periods, so they are raised by hand to make
                // bindings read them again.
                RaisePropertyChanged("PeriodsDayMax");
                RaisePropertyChanged("PeriodsDayMin");
            }
        }

        public double PeriodsDayMax
        {
            get
            {
                // Without dates, the axis maximum is 0. Otherwise it is the number of dates, so
                // the axis runs from 0 to Length.
                if (_periods == null) return 0;
                return _periods.Length;
            }
        }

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
            get
            {
                return _firstCandleMargin;
            }
            set
            {
                RaiseAndSetIfChanged(ref _firstCandleMargin, value);
            }
        }

        private int _zoomIndex = ChartHelpers.DefaultZoomIndex;
        public int ZoomIndex
        {
            get
            {
                return _zoomIndex;
            }
            // The value is clamped to valid indexes of ChartHelpers.StickWidths: -3 becomes 0, and
            // anything past the end becomes the last index.
            set
            {
                // The early return compares the raw value before clamping, so an out-of-range
                // value that clamps to the current index still raises both notifications.
                if (value == _zoomIndex) return;
                if (value < 0)
                    _zoomIndex = 0;
                else if (value >= ChartHelpers.StickWidths.Length)
                    _zoomIndex = ChartHelpers.StickWidths.Length - 1;
                else
                    _zoomIndex = value;
                // The index changes without a ZoomIndex notification. Only the two values derived
                // from it are announced.
                RaisePropertyChanged("CandleWidth");
                RaisePropertyChanged("CandleInterval");
            }
        }

        public double CandleWidth
        {
            get => ChartHelpers.StickWidths[_zoomIndex];
        }

        public double CandleInterval
        {
            // This reads StickIntervals at the same index that was clamped against StickWidths, so
            // StickIntervals must be at least as long as StickWidths.
            get => ChartHelpers.StickIntervals[_zoomIndex];
        }

        private List<CandleItem> _tradingKLineDatas;
        public List<CandleItem> TradingKLineDatas
        {
            get => _tradingKLineDatas;
            set
            {
                RaiseAndSetIfChanged(ref _tradingKLineDatas, value);
            }
        }

        private ChartDrawingData _tradingKLineVolumes;
        public ChartDrawingData TradingKLineVolumes
        {
            get => _tradingKLineVolumes;
            set
            {
                RaiseAndSetIfChanged(ref _tradingKLineVolumes, value);
            }
        }
        private string _PriceFormat;
        public string PriceFormat
        {
            get => _PriceFormat;
            set
            {
                RaiseAndSetIfChanged(ref _PriceFormat, value);
            }
        }

        private int dateTimeAxisSelected = 0;
        public int DateTimeAxisSelected
        {
            get => dateTimeAxisSelected;
            set
            {
                RaiseAndSetIfChanged(ref dateTimeAxisSelected, value);
            }
        }

        private List<CandleItem> _originalTradingKLineDatas;
        public List<CandleItem> OriginalTradingKLineDatas
        {
            get => _originalTradingKLineDatas;
            set
            {
                RaiseAndSetIfChanged(ref _originalTradingKLineDatas, value);
            }
        }

        private int _kLineStep;
        public int KLineStep
        {
            get => _kLineStep;
            set
            {
                RaiseAndSetIfChanged(ref _kLineStep, value);
            }
        }

        private string _securityName;
        public string SecurityName
        {
            get => _securityName;
            set
            {
                RaiseAndSetIfChanged(ref _securityName, value);
            }
        }
        private bool _isShowMA = true;
        private List<ChartDrawingData> maDatas = new List<ChartDrawingData>();
        private bool _isShowZhuan9 = false;
        private List<ChartDrawingData> zhuan9Datas = new List<ChartDrawingData>();
        /// <summary>
        /// Besides the flag, this raises MADatas so bindings read the series list again and can
        /// show or hide it.
        /// </summary>
        public bool IsShowMA
        {
            get => _isShowMA;
            set
            {
                RaiseAndSetIfChanged(ref _isShowMA, value);
                RaisePropertyChanged("MADatas");
            }
        }

        public List<ChartDrawingData> MADatas
        {
            get => maDatas;
            set
            {
                RaiseAndSetIfChanged(ref maDatas, value);
            }
        }

        /// <summary>
        /// Like IsShowMA, this also raises Zhuan9Datas so the series is redrawn when the flag
        /// changes.
        /// </summary>
        public bool IsShowZhuan9
        {
            get => _isShowZhuan9;
            set
            {
                RaiseAndSetIfChanged(ref _isShowZhuan9, value);
                RaisePropertyChanged("Zhuan9Datas");
            }
        }

        public List<ChartDrawingData> Zhuan9Datas
        {
            get => zhuan9Datas;
            set
            {
                RaiseAndSetIfChanged(ref zhuan9Datas, value);
            }
        }


        private List<ChartDrawingData> volumeMADatas = new List<ChartDrawingData>();
        public List<ChartDrawingData> VolumeMADatas
        {
            get => volumeMADatas;
            set
            {
                RaiseAndSetIfChanged(ref volumeMADatas, value);
            }
        }

        private TradingKLineData _tradingKLineData;
        /// <summary>
        /// The setter raises no notification, so bindings are not told when this value is replaced.
        /// </summary>
        public TradingKLineData TradingKLineData
        {
            get => _tradingKLineData;
            set
            {
                _tradingKLineData = value;
            }
        }

        private string _macdTitle = "MACD";
        public string MACDTitle { get => _macdTitle; set => RaiseAndSetIfChanged(ref _macdTitle, value); }

        /// <summary>
        /// The MACD pane, and the KDJ and BOLL panes below, start with the range -1 to 1 until real
        /// bounds are set.
        /// </summary>
        private double _macdRangeMax = 1;
        private double macdRangeMin = -1;
        public double MACDRangeMax
        {
            get => _macdRangeMax;
            set =>
                RaiseAndSetIfChanged(ref _macdRangeMax, value);
        }
        public double MACDRangeMin
        {
            get => macdRangeMin;
            set =>
                RaiseAndSetIfChanged(ref macdRangeMin, value);
        }

        private List<ChartDrawingData> macdDatas = new List<ChartDrawingData>();
        public List<ChartDrawingData> MACDDatas
        {
            get => macdDatas;
            set
            {
                RaiseAndSetIfChanged(ref macdDatas, value);
            }
        }

        private bool isShowMACD = false;
        public bool IsShowMACD
        {
            get => isShowMACD;
            set => RaiseAndSetIfChanged(ref isShowMACD, value);
        }

        private bool _isShowVolume = true;
        public bool IsShowVolume
        {
            get => _isShowVolume;
            set => RaiseAndSetIfChanged(ref _isShowVolume, value);
        }

        private string _KDJTitle = "KDJ";
        public string KDJTitle { get => _KDJTitle; set => RaiseAndSetIfChanged(ref _KDJTitle, value); }

        private double _kdjRangeMax = 1;
        private double kdjRangeMin = -1;
        /// <summary>
        /// This public property is named in lower case. It backs the KDJ pane maximum, next to
        /// KdjRangeMin.
        /// </summary>
        public double kdjRangeMax
        {
            get => _kdjRangeMax;
            set =>
                RaiseAndSetIfChanged(ref _kdjRangeMax, value);
        }
        public double KdjRangeMin
        {
            get => kdjRangeMin;
            set =>
                RaiseAndSetIfChanged(ref kdjRangeMin, value);
        }

        private List<ChartDrawingData> kdjDatas = new List<ChartDrawingData>();
        public List<ChartDrawingData> KDJDatas
        {
            get => kdjDatas;
            set
            {
                RaiseAndSetIfChanged(ref kdjDatas, value);
            }
        }

        private bool _isShowKDJ = false;
        public bool IsShowKDJ
        {
            get => _isShowKDJ;
            set => RaiseAndSetIfChanged(ref _isShowKDJ, value);
        }

        private string _BOLLTitle = "BOLL";
        public string BOLLTitle { get => _BOLLTitle; set => RaiseAndSetIfChanged(ref _BOLLTitle, value); }

        private double _BOLLRangeMax = 1;
        private double _BOLLRangeMin = -1;
        public double BOLLRangeMax
        {
            get => _BOLLRangeMax;
            set =>
                RaiseAndSetIfChanged(ref _BOLLRangeMax, value);
        }
        public double BOLLRangeMin
        {
            get => _BOLLRangeMin;
            set =>
                RaiseAndSetIfChanged(ref _BOLLRangeMin, value);
        }

        private List<ChartDrawingData> _BOLLDatas = new List<ChartDrawingData>();
        public List<ChartDrawingData> BOLLDatas
        {
            get => _BOLLDatas;
            set
            {
                RaiseAndSetIfChanged(ref _BOLLDatas, value);
            }
        }

        private bool _isShowBOLL = false;
        public bool IsShowBOLL
        {
            get => _isShowBOLL;
            set => RaiseAndSetIfChanged(ref _isShowBOLL, value);
        }

        private bool _isVolumeButtonVisible = true;
        public bool VolumeButtonVisible
        {
            get => _isVolumeButtonVisible;
            set => RaiseAndSetIfChanged(ref _isVolumeButtonVisible, value);
        }

        private bool _isMAButtonVisible = true;
        public bool MAButtonVisible
        {
            get => _isMAButtonVisible;
            set => RaiseAndSetIfChanged(ref _isMAButtonVisible, value);
        }

        private bool _isMACDButtonVisible = true;
        public bool MACDButtonVisible
        {
            get => _isMACDButtonVisible;
            set => RaiseAndSetIfChanged(ref _isMACDButtonVisible, value);
        }

        private bool _isKDJButtonVisible = true;
        public bool KDJButtonVisible
        {
            get => _isKDJButtonVisible;
            set => RaiseAndSetIfChanged(ref _isKDJButtonVisible, value);
        }

        private bool _isBOLLButtonVisible = true;
        public bool BOLLButtonVisible
        {
            get => _isBOLLButtonVisible;
            set => RaiseAndSetIfChanged(ref _isBOLLButtonVisible, value);
        }

        private bool _isZhuan9ButtonVisible = true;
        public bool Zhuan9ButtonVisible
        {
            get => _isZhuan9ButtonVisible;
            set => RaiseAndSetIfChanged(ref _isZhuan9ButtonVisible, value);
        }
    }


    /// <summary>
    /// A single plotted series, such as one indicator line or a set of volume bars, with its label,
    /// brush, visibility and value bounds. Points, IsVisible, Content, Arrow, Name and Brush
    /// announce their changes. CachePoints, MaxValue and MinValue do not.
    /// </summary>
    public class ChartDrawingData : INotifyPropertyChanged
    {
        private List<ChartDataItem> points;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Assigning a new list notifies the chart. Changing items inside the existing list does
        /// not.
        /// </summary>
        public List<ChartDataItem> Points
        {
            get
            {
                return points;
            }
            set
            {
                points = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Points)));
            }
        }

        /// <summary>
        /// This is the full set of points. CreatePoints either reuses it as Points or replaces
        /// Points with an empty list.
        /// </summary>
        public List<ChartDataItem> CachePoints { get; set; }

        private bool isVisible = true;
        public bool IsVisible
        {
            get
            {
                return isVisible;
            }
            set
            {
                isVisible = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisible)));
            }
        }

        private string content;

        public string Content
        {
            get
            {
                return content;
            }
            set
            {
                content = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Content)));
            }
        }

        /// <summary>
        /// The bounds start at opposite extremes, so any real value compared against them replaces
        /// them. Until then MaxValue is smaller than MinValue.
        /// </summary>
        public double MaxValue { get; set; } = double.MinValue;
        public double MinValue { get; set; } = double.MaxValue;

        private string arrow = "";
        public string Arrow
        {
            get
            {
                return arrow;
            }
            set
            {
                arrow = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Arrow)));
            }
        }

        private string name;
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name)));
            }
        }

        private IBrush brush;
        public IBrush Brush
        {
            get
            {
                return brush;
            }
            set
            {
                brush = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Brush)));
            }
        }

        /// <summary>
        /// The indicator parameter a line stands for (5 for MA5); the chart finds its series by this Tag.
        /// </summary>
        public int RangeIndex { get; set; }

        /// <summary>The colour of Brush, as the series take it.</summary>
        public Color Color => (Brush as ISolidColorBrush)?.Color ?? default;

        /// <summary>The line's name, which the BOLL series carry as their Title.</summary>
        public string YLabel => Name;

        /// <summary>
        /// This writes the points field directly and raises no PropertyChanged, so the caller must
        /// assign Points, or otherwise trigger a redraw, for the chart to see the change.
        /// </summary>
        public void CreatePoints(int step)
        {
            // A step of 0 or 1 makes Points the same list object as CachePoints. Any larger step
            // starts an empty list for the caller to fill.
            if (step <= 1)
                points = CachePoints;
            else
                points = new List<ChartDataItem>();
        }
    }

    //处理除权类型问题的类
    public class ExRightStatusDisplay : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private readonly ExRightStatus config;
        /// <summary>
        /// The wrapper keeps the status it is given. Name and Selected read and write that object's
        /// values, and every write also raises a notification for the settings view.
        /// </summary>
        public ExRightStatusDisplay(ExRightStatus status)
        {
            this.config = status;
        }

        public string Name
        {
            get => config.Name;
            set
            {
                config.Name = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name)));
            }
        }
        /// <summary>
        /// Writing this changes the wrapped status itself, which is how the
        /// SelectedKLineExRightDisplay setter marks a single mode as selected.
        /// </summary>
        public bool Selected
        {
            get => config.Selected;
            set
            {
                config.Selected = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Selected)));
            }
        }
    }
}
