/*
 * Hosts a candlestick chart control whose public Avalonia direct properties are thin front ends
 * for a nested view-model that the XAML binds to. Each setter lambda turns the incoming value into
 * context properties. Crosshair endpoints, indicator offsets and floating-window placement are
 * computed from the control's Bounds at the moment of the call. Each getter reads back from that
 * context, except FloatWindow and TradingKLineDatas, which keep their own backing fields. Trading
 * data is projected into candle and volume lists plus price and volume ranges, and the period
 * array drives the X-axis label converter.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Privotec.Core;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Charts;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System;

namespace DrabeTia.UI.Avalonia.Controls
{
    public partial class SecurityKLineChart : PrivotecControl
    {
        /// <summary>
        /// Loads the XAML first, then creates the context and makes it the DataContext, so the
        /// markup's bindings resolve against the nested context rather than against the control
        /// itself.
        /// </summary>
        public SecurityKLineChart()
        {
            InitializeComponent();
            // Every getter and setter lambda below casts Context with a null-forgiving operator.
            // Reading or setting any property before this assignment would therefore throw a
            // NullReferenceException.
            Context = new SecurityChartKLineDataContext(this);
            this.DataContext = Context;
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        /// <summary>
        /// The setter forwards a non-null format to the context and drops a null one, so the getter
        /// keeps returning the previous format, which starts as null.
        /// </summary>
        public static readonly DirectProperty<SecurityKLineChart, String> PriceFormatProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, String>(
                nameof(PriceFormat),
                chart => chart.PriceFormat,
                (chart, PriceFormat) =>
                {
                    if (PriceFormat != null)
                    {
                        ((chart.Context as SecurityChartKLineDataContext)!).PriceFormat = PriceFormat;
                    }
                }, enableDataValidation: true
            );

        /// <summary>
        /// Reads through to the context, so the value seen here is whatever the context holds.
        /// </summary>
        public string PriceFormat
        {
            get
            {
                return (Context as SecurityChartKLineDataContext)!.PriceFormat;
            }
            set
            {
                SetValue(PriceFormatProperty, value);
            }
        }
        /// <summary>
        /// Turns one Y coordinate into a full-width horizontal crosshair line that starts at x 58
        /// and ends 58 short of the right edge, using Bounds.Width at the moment of the call. With
        /// width 800 and Y 120, the line runs from (58,120) to (742,120) and BottomSliderTop
        /// becomes 110.
        /// </summary>
        public static readonly DirectProperty<SecurityKLineChart, double> HorizontalLineYProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, double>(
                nameof(HorizontalLineY),
                chart => chart.HorizontalLineY,
                (chart, HorizontalLineY) =>
                {
                    // A Y of 0 is skipped entirely, so assigning 0 leaves the previous line and
                    // BottomSliderTop in place, and the getter keeps returning the old start Y.
                    if (HorizontalLineY != 0)
                    {
                        ((chart.Context as SecurityChartKLineDataContext)!).HorizontalLineStartPoint = new Point(58, HorizontalLineY);
                        ((chart.Context as SecurityChartKLineDataContext)!).HorizontalLineEndPoint = new Point(chart.Bounds.Width - 50 - 8, HorizontalLineY);
                        //设置底部指示器文字Top
                        ((chart.Context as SecurityChartKLineDataContext)!).BottomSliderTop = HorizontalLineY - 10;
                    }
                }, enableDataValidation: true
            );


        /// <summary>
        /// Reports the start point's Y, which the setter above writes only for non-zero values.
        /// </summary>
        public double HorizontalLineY
        {
            get
            {
                return (Context as SecurityChartKLineDataContext)!.HorizontalLineStartPoint.Y;
            }
            set
            {
                SetValue(HorizontalLineYProperty, value);
            }
        }

        /// <summary>
        /// Positions the vertical crosshair and moves the floating info window away from the
        /// pointer. W1 is the right-hand window position and X the left one. Near the left edge the
        /// window jumps right, near the right edge it jumps left, and in between FloatWindowLeft
        /// stays unchanged. With width 800, W1 is 592: a pointer at 100 (below 208) puts the window
        /// at 592, one at 600 puts it at 58, and one at 300 leaves it where it was.
        /// </summary>
        public static readonly DirectProperty<SecurityKLineChart, double> VerticalLineXProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, double>(
                nameof(VerticalLineX),
                chart => chart.VerticalLineX,
                (chart, VerticalLineX) =>
                {
                    //悬浮信息窗口避开鼠标位置，出现在 58 或最大右边
                    //最大右边的x为控件的最大X-坐标轴50-8-窗口宽150
                    double W1 = chart.Bounds.Width - 50 - 8 - 150;
                    double X = 58;
                    // The threshold is X plus the window width 150, i.e. 208, which is the span a
                    // window placed at the left would occupy.
                    if (VerticalLineX < (X + 150))
                    {
                        //如果鼠标在最左边，则悬浮信息窗口右移
                        ((chart.Context as SecurityChartKLineDataContext)!).FloatWindowLeft = W1;
                    }
                    // This check runs after the left-edge one. On a control narrow enough that
                    // both hold, the window ends at 58: width 300 gives W1 92, and a pointer at
                    // 100 satisfies both.
                    if (VerticalLineX > W1)
                    {
                        //如果鼠标在最右边，则悬浮信息窗口左移
                        ((chart.Context as SecurityChartKLineDataContext)!).FloatWindowLeft = X;
                    }
                    //设置垂直线位置
                    ((chart.Context as SecurityChartKLineDataContext)!).VerticalLineStartPoint = new Point(VerticalLineX, 0);
                    ((chart.Context as SecurityChartKLineDataContext)!).VerticalLineEndPoint = new Point(VerticalLineX, chart.Bounds.Height - 15 - 8);

                    //设置底部指示器文字左坐标，中心在X轴
                    ((chart.Context as SecurityChartKLineDataContext)!).BottomSliderLeft = VerticalLineX - 60;
                }, enableDataValidation: true
            );

        /// <summary>
        /// The value read back is the start point's X. The setter also puts the line's end at
        /// Bounds.Height minus 23 (y 377 for height 400) and the bottom indicator's Left at X minus
        /// 60, so a pointer at 300 puts that label at 240.
        /// </summary>
        public double VerticalLineX
        {
            get
            {
                return (Context as SecurityChartKLineDataContext)!.VerticalLineStartPoint.X;
            }
            set
            {
                SetValue(VerticalLineXProperty, value);
            }
        }


        //PointerTime
        public static readonly DirectProperty<SecurityKLineChart, String> BottomSliderTextProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, String>(
                nameof(BottomSliderText),
                chart => chart.BottomSliderText,
                (chart, BottomSliderText) =>
                {
                    // Null text is ignored, so the context's PointerTime keeps its last value; the
                    // bottom indicator's text is stored under PointerTime, not under
                    // BottomSliderText.
                    if (BottomSliderText != null)
                    {
                        ((chart.Context as SecurityChartKLineDataContext)!).PointerTime = BottomSliderText;
                    }
                }, enableDataValidation: true
            );

        public string BottomSliderText
        {
            get
            {
                return (Context as SecurityChartKLineDataContext)!.PointerTime;
            }
            set
            {
                SetValue(BottomSliderTextProperty, value);
            }
        }
        /// <summary>
        /// The left and right indicator texts follow the same rule as the bottom one: non-null
        /// values go to the context's LeftText or RightText, and null is dropped.
        /// </summary>
        public static readonly DirectProperty<SecurityKLineChart, String> LeftSliderTextProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, String>(
                nameof(LeftSliderText),
                chart => chart.LeftSliderText,
                (chart, LeftSliderText) =>
                {
                    if (LeftSliderText != null)
                    {
                        ((chart.Context as SecurityChartKLineDataContext)!).LeftText = LeftSliderText;
                    }
                }, enableDataValidation: true
            );
        public static readonly DirectProperty<SecurityKLineChart, String> RightSliderTextProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, String>(
                nameof(RightSliderText),
                chart => chart.RightSliderText,
                (chart, RightSliderText) =>
                {
                    if (RightSliderText != null)
                    {
                        ((chart.Context as SecurityChartKLineDataContext)!).RightText = RightSliderText;
                    }
                }, enableDataValidation: true
            );

        public string LeftSliderText
        {
            get
            {
                return (Context as SecurityChartKLineDataContext)!.LeftText;
            }
            set
            {
                SetValue(LeftSliderTextProperty, value);
            }
        }
        public string RightSliderText
        {
            get
            {
                return (Context as SecurityChartKLineDataContext)!.RightText;
            }
            set
            {
                SetValue(RightSliderTextProperty, value);
            }
        }


        //FloatWindowVisible
        public static readonly DirectProperty<SecurityKLineChart, bool> FloatWindowVisibleProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, bool>(
                nameof(FloatWindowVisible),
                chart => chart.FloatWindowVisible,
                (chart, FloatWindowVisible) =>
                {
                    ((chart.Context as SecurityChartKLineDataContext)!).FloatWindowVisible = FloatWindowVisible;
                }, enableDataValidation: true
            );
        /// <summary>
        /// Unlike the text properties, the three visibility flags forward every value, false
        /// included, so they can hide as well as show.
        /// </summary>
        public bool FloatWindowVisible
        {
            get
            {
                return (Context as SecurityChartKLineDataContext)!.FloatWindowVisible;
            }
            set
            {
                SetValue(FloatWindowVisibleProperty, value);
            }
        }

        //CrossLineVisible
        public static readonly DirectProperty<SecurityKLineChart, bool> CrossLineVisibleProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, bool>(
                nameof(CrossLineVisible),
                chart => chart.CrossLineVisible,
                (chart, CrossLineVisible) =>
                {
                    ((chart.Context as SecurityChartKLineDataContext)!).CrossLineVisible = CrossLineVisible;
                }, enableDataValidation: true
            );
        public bool CrossLineVisible
        {
            get
            {
                return (Context as SecurityChartKLineDataContext)!.CrossLineVisible;
            }
            set
            {
                SetValue(CrossLineVisibleProperty, value);
            }
        }
        //CrossLineAndFloatWindowVisible
        public static readonly DirectProperty<SecurityKLineChart, bool> CrossLineAndFloatWindowVisibleProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, bool>(
                nameof(CrossLineAndFloatWindowVisible),
                chart => chart.CrossLineAndFloatWindowVisible,
                (chart, CrossLineAndFloatWindowVisible) =>
                {
                    ((chart.Context as SecurityChartKLineDataContext)!).CrossLineAndFloatWindowVisible = CrossLineAndFloatWindowVisible;
                }, enableDataValidation: true
            );
        public bool CrossLineAndFloatWindowVisible
        {
            get
            {
                return (Context as SecurityChartKLineDataContext)!.CrossLineAndFloatWindowVisible;
            }
            set
            {
                SetValue(CrossLineAndFloatWindowVisibleProperty, value);
            }
        }

        /// <summary>
        /// Converts a quote snapshot into rows for the floating window. Each entry other than
        /// prev_close becomes one SecurityWatchData carrying the control's Security and the
        /// previous close. For example, {prev_close: 10.0, open: 10.2, high: 10.5} yields two rows,
        /// both with PrevClose 10.0.
        /// </summary>
        public static readonly DirectProperty<SecurityKLineChart, Dictionary<QuoteField, object>> FloatWindowProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, Dictionary<QuoteField, object>>(
                nameof(FloatWindow),
                chart => chart.FloatWindow,
                (chart, FloatWindow) =>
                {
                    // The raw dictionary is stored even when null, because the getter returns this
                    // field; a null value leaves FloatWindowData as it was.
                    chart._floatWindow = FloatWindow;
                    if (FloatWindow != null)
                    {
                        // A fresh collection is built and assigned on every set rather than
                        // updating the existing one in place.
                        var obs = new ObservableCollection<SecurityWatchData>();
                        foreach (var item in FloatWindow)
                        {
                            // prev_close serves only as the comparison value carried by the other
                            // rows, not as a row of its own.
                            if (!item.Key.Equals(QuoteFields.prev_close))
                            {
                                // The prev_close key must be present whenever any other key is, or
                                // the indexer throws KeyNotFoundException. Its value must also be
                                // a boxed double, since unboxing a boxed float or decimal to
                                // double throws InvalidCastException.
                                obs.Add(new SecurityWatchData()
                                {
                                    Security = chart.Security,
                                    PrevClose = (double)FloatWindow[QuoteFields.prev_close],
                                    FieldInfo = item.Key,
                                    FieldValue = item.Value
                                });
                            }
                        }

                        ((chart.Context as SecurityChartKLineDataContext)!).FloatWindowData = obs;
                    }
                }, enableDataValidation: true
            );

        /// <summary>
        /// Backing store for FloatWindow; the context receives only the derived rows, not this
        /// dictionary.
        /// </summary>
        private Dictionary<QuoteField, object> _floatWindow;
        public Dictionary<QuoteField, object> FloatWindow
        {
            get
            {
                return _floatWindow;
            }
            set
            {
                SetValue(FloatWindowProperty, value);
            }
        }

        /// <summary>
        /// Projects trading data into two parallel lists that share the same X index and DateTime
        /// per bar. The candles carry open, high, low, close and previous close. The volume bars
        /// rise from 0 to the traded volume and also carry open, close and previous close. The
        /// precomputed price minimum and maximum and the volume maximum are then copied into the
        /// context for the axes.
        /// </summary>
        public static readonly DirectProperty<SecurityKLineChart, TradingKLineData> TradingKLineDatasProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, TradingKLineData>(
                nameof(TradingKLineDatas),
                chart => chart.TradingKLineDatas,
                (chart, tradingKLineDatas) =>
                {
                    // Stored before the null check, so after a null set the getter returns null
                    // while the context keeps the previous lists and ranges.
                    chart._tradingKLineDatas = tradingKLineDatas;
                    // ToList materializes each projection once, so the context holds fixed lists
                    // rather than queries that would re-run over KLineDatas on every enumeration.
                    if (tradingKLineDatas != null)
                    {
                        ((chart.Context as SecurityChartKLineDataContext)!).TradingKLineDatas =
                        tradingKLineDatas.KLineDatas.Select(item =>
                            new Charts.CandleItem()
                            {
                                X = item.Index,
                                DateTime = item.TradingDateTime,
                                Low = item.TradingLow,
                                Close = item.TradingClose,
                                PreClose = item.TradingPrevClose,
                                Open = item.TradingOpen,
                                High = item.TradingHigh
                            }
                        ).ToList();

                        ((chart.Context as SecurityChartKLineDataContext)!).TradingKLineVolumes =
                        tradingKLineDatas.KLineDatas.Select(v =>
                            new Charts.VolumeItem()
                            {
                                X = v.Index,
                                DateTime = v.TradingDateTime,
                                EndValue = v.TradingVolume,
                                Close = v.TradingClose,
                                BeginValue = 0,
                                Open = v.TradingOpen,
                                PreClose = v.TradingPrevClose
                            }
                        ).ToList();
                        ((chart.Context as SecurityChartKLineDataContext)!).PriceRangeMin = tradingKLineDatas.MinPrice;
                        ((chart.Context as SecurityChartKLineDataContext)!).PriceRangeMax = tradingKLineDatas.MaxPrice;

                        ((chart.Context as SecurityChartKLineDataContext)!).VolumeRangeMax = tradingKLineDatas.MaxVolume;
                    }
                }, enableDataValidation: true
            );

        /// <summary>
        /// Backing store for TradingKLineDatas; the context holds only the projected candle and
        /// volume lists.
        /// </summary>
        private TradingKLineData _tradingKLineDatas;
        public TradingKLineData TradingKLineDatas
        {
            get
            {
                return _tradingKLineDatas;
            }
            set
            {
                SetValue(TradingKLineDatasProperty, value);
            }
        }
        //Periods
        public static readonly DirectProperty<SecurityKLineChart, DateTime[]> PeriodsProperty =
            AvaloniaProperty.RegisterDirect<SecurityKLineChart, DateTime[]>(
                nameof(Periods),
                chart => chart.Periods,
                (chart, periods) =>
                {
                    // A null array is ignored. A non-null one replaces the context's periods,
                    // which the axis bounds and the label converter read from.
                    if (periods != null)
                    {
                        (chart.Context as SecurityChartKLineDataContext)!.Periods = periods;
                    }
                }, enableDataValidation: true
            );


        public DateTime[] Periods
        {
            get
            {
                return (Context as SecurityChartKLineDataContext)!.Periods;
            }
            set
            {
                SetValue(PeriodsProperty, value);
            }
        }

        #region UI图表绑定DataContext

        /// <summary>
        /// View-model bound by the XAML. Every settable property goes through RaiseAndSetIfChanged
        /// from DataContextBase, and the context keeps a reference to the control that created it.
        /// </summary>
        class SecurityChartKLineDataContext : DataContextBase
        {
            /// <summary>
            /// Starts at 1, so VolumeRangeMax reads 2 before any data arrives.
            /// </summary>
            double _volumeRangeMax = 1;
            public SecurityChartKLineDataContext(PrivotecControl control)
            {
                Control = control;
            }

            #region 成交量部分
            public double VolumeRangeMax
            {
                // The getter adds 1 to the stored maximum, so a MaxVolume of 0 still gives an
                // upper bound of 1, and a MaxVolume of 5000 gives 5001.
                get => _volumeRangeMax + 1;
                set => RaiseAndSetIfChanged(ref _volumeRangeMax, value);
            }

            #endregion

            #region 价格部分
            /// <summary>
            /// Price bounds default to -1 and 1 until trading data is assigned, giving the axis a
            /// non-empty range at the start.
            /// </summary>
            double _priceRangeMax = 1;
            public double PriceRangeMax
            {
                get => _priceRangeMax;
                set => RaiseAndSetIfChanged(ref _priceRangeMax, value);
            }

            double _priceRangeMin = -1;
            public double PriceRangeMin
            {
                get => _priceRangeMin;
                set => RaiseAndSetIfChanged(ref _priceRangeMin, value);
            }

            /// <summary>
            /// Builds a new label formatter on each read. The lambda reads _periods when it runs,
            /// not when it is created, so a formatter obtained earlier still sees a later Periods
            /// assignment.
            /// </summary>
            public Func<double, string> PeriodConverter
            {
                get
                {
                    return new Func<double, string>(v =>
                                {
                                    // Without periods, every tick gets an empty label.
                                    if (_periods == null)
                                        return string.Empty;

                                    // The tick value v is treated as a day index into the periods
                                    // array.
                                    var dt = _periods.GetDateTimeByDayIndex(v);
                                    // Index 1 gets a year-month label and other indexes get only
                                    // the month number, so the year appears once at the start of
                                    // the axis.
                                    if (v == 1)
                                        return dt.ToString("yyyy-MM");

                                    // A DateTime.MaxValue result is treated as having no date and
                                    // gets an empty label.
                                    if (dt != DateTime.MaxValue)
                                        return dt.ToString("MM");

                                    return string.Empty;
                                }
                            );
                }
            }
            #endregion

            #region 日K线
            DateTime[] _periods;
            /// <summary>
            /// 日K线的时间集对应字典，通过索引找到对应的时间，用于格式化X轴的标签
            /// </summary>
            public DateTime[] Periods
            {
                get => _periods;
                set
                {
                    // PeriodsDayMax and PeriodsDayMin are computed from _periods and have no
                    // setters, so their change notifications are raised by hand after the field is
                    // set.
                    RaiseAndSetIfChanged(ref _periods, value);
                    RaisePropertyChanged(nameof(PeriodsDayMax));
                    RaisePropertyChanged(nameof(PeriodsDayMin));
                }
            }

            /// <summary>
            /// The X axis spans 0 to the number of periods, e.g. 0 to 250 for 250 daily dates; with
            /// no periods it collapses to 0 to 0.
            /// </summary>
            public double PeriodsDayMax { get { if (_periods == null) return 0; return _periods.Length; } }
            public double PeriodsDayMin { get { return 0; } }
            #endregion

            #region 金融数据
            /// <summary>
            /// The candle and volume lists are replaced whole by the outer setter, and both hold
            /// one item per bar in the same order.
            /// </summary>
            List<Charts.CandleItem> _tradingKLineDatas;
            public List<Charts.CandleItem> TradingKLineDatas
            {
                get => _tradingKLineDatas;
                set => RaiseAndSetIfChanged(ref _tradingKLineDatas, value);
            }

            List<Charts.VolumeItem> _tradingKLineVolumes;
            public List<Charts.VolumeItem> TradingKLineVolumes
            {
                get => _tradingKLineVolumes;
                set => RaiseAndSetIfChanged(ref _tradingKLineVolumes, value);
            }
            #endregion

            #region 水平线
            /// <summary>
            /// Endpoints of the horizontal crosshair line, which the HorizontalLineY setter writes
            /// together. The start's Y is also that property's read-back value.
            /// </summary>
            Point _HorizontalLineStartPoint;
            public Point HorizontalLineStartPoint
            {
                get => _HorizontalLineStartPoint;
                set => RaiseAndSetIfChanged(ref _HorizontalLineStartPoint, value);
            }
            Point _HorizontalLineEndPoint;
            public Point HorizontalLineEndPoint
            {
                get => _HorizontalLineEndPoint;
                set => RaiseAndSetIfChanged(ref _HorizontalLineEndPoint, value);
            }
            #endregion

            #region 垂直
            /// <summary>
            /// Endpoints of the vertical crosshair line. The start's X is what VerticalLineX reads
            /// back, and the end sits 23 above the bottom of the control's Bounds at the time of
            /// setting.
            /// </summary>
            Point _VerticalLineStartPoint;
            public Point VerticalLineStartPoint
            {
                get => _VerticalLineStartPoint;
                set => RaiseAndSetIfChanged(ref _VerticalLineStartPoint, value);
            }
            Point _VerticalLineEndPoint;
            public Point VerticalLineEndPoint
            {
                get => _VerticalLineEndPoint;
                set => RaiseAndSetIfChanged(ref _VerticalLineEndPoint, value);
            }
            #endregion

            #region 文本指示器绑定
            /// <summary>
            /// Indicator texts are copied unchanged from the outer properties. Those setters never
            /// pass null, but the texts start out null.
            /// </summary>
            string _PointerTime;
            public string PointerTime
            {
                get => _PointerTime;
                set => RaiseAndSetIfChanged(ref _PointerTime, value);
            }

            string _LeftText;
            public string LeftText
            {
                get => _LeftText;
                set => RaiseAndSetIfChanged(ref _LeftText, value);
            }

            string _RightText;
            public string RightText
            {
                get => _RightText;
                set => RaiseAndSetIfChanged(ref _RightText, value);
            }
            #endregion

            #region 底部指示器绑定
            /// <summary>
            /// Bottom indicator offsets, derived in the outer setters as pointer X minus 60 and
            /// horizontal line Y minus 10.
            /// </summary>
            double _BottomSliderLeft;
            public double BottomSliderLeft
            {
                get => _BottomSliderLeft;
                set => RaiseAndSetIfChanged(ref _BottomSliderLeft, value);
            }
            double _BottomSliderTop;
            public double BottomSliderTop
            {
                get => _BottomSliderTop;
                set => RaiseAndSetIfChanged(ref _BottomSliderTop, value);
            }
            #endregion

            #region 价格悬浮
            /// <summary>
            /// Crosshair and floating-window visibility are three independent flags; setting one
            /// does not change the others.
            /// </summary>
            bool _CrossLineVisible;
            public bool CrossLineVisible
            {
                get => _CrossLineVisible;
                set => RaiseAndSetIfChanged(ref _CrossLineVisible, value);
            }
            #endregion

            #region FloatWindow
            bool _FloatWindowVisible;
            public bool FloatWindowVisible
            {
                get => _FloatWindowVisible;
                set => RaiseAndSetIfChanged(ref _FloatWindowVisible, value);
            }

            bool _CrossLineAndFloatWindowVisible;
            public bool CrossLineAndFloatWindowVisible
            {
                get => _CrossLineAndFloatWindowVisible;
                set => RaiseAndSetIfChanged(ref _CrossLineAndFloatWindowVisible, value);
            }
            /// <summary>
            /// Defaults to 58, the same left position the VerticalLineX setter chooses when the
            /// pointer is near the right edge.
            /// </summary>
            double _FloatWindowLeft = 58;
            public double FloatWindowLeft
            {
                get => _FloatWindowLeft;
                set => RaiseAndSetIfChanged(ref _FloatWindowLeft, value);
            }
            /// <summary>
            /// Rebuilt as a new collection on every FloatWindow set, with one row per quote field
            /// other than prev_close.
            /// </summary>
            ObservableCollection<SecurityWatchData> _FloatWindowData;
            public ObservableCollection<SecurityWatchData> FloatWindowData
            {
                get => _FloatWindowData;
                set => RaiseAndSetIfChanged(ref _FloatWindowData, value);
            }
            #endregion

            /// <summary>
            /// Holds the format string set through the outer PriceFormat property. It starts null,
            /// and a null assignment from outside never replaces it.
            /// </summary>
            string _PriceFormat;
            public string PriceFormat
            {
                get => _PriceFormat;
                set => RaiseAndSetIfChanged(ref _PriceFormat, value);
            }
        }
        #endregion UI图表绑定DataContext

    }
}
