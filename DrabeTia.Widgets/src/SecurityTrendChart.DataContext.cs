/*
 * Builds the chart's title row and keeps all of the chart's bindable state in a nested data
 * context. The title templates lay items out left to right, and each item shows a bound Name and
 * Value in its ForeColor. Every property raises change notification, so bound axes, series and
 * panes refresh on assignment. A few setters swap in 100 and hide Y-axis labels when they get a
 * zero volume maximum or a NaN close. The time axis comes from Periods, which holds start/end
 * pairs per session. PeriodsMinuteMax sets the axis length, TickValuesGetter places labels using
 * actualStep, and PeriodConverter turns minute indices back into HH:mm.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using DrabeTia.Glue;
using DrabeTia.UI;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.PrivotecConvers;
using Privotec.Sdk;
using Privotec.Util;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

// ReSharper disable InconsistentNaming
namespace DrabeTia.Widgets;

public partial class SecurityTrendChart: PrivotecControl {
    /// <summary>
    /// Each use calls CreateHorizontalPanel, so every title list gets its own new horizontal
    /// StackPanel.
    /// </summary>
    private static readonly FuncTemplate<Panel?> TitleItemsPanel = new(CreateHorizontalPanel);

    /// <summary>
    /// Both template arguments (item and name scope) are ignored; values reach the TextBlocks only
    /// through bindings resolved against the item as DataContext.
    /// </summary>
    private static readonly FuncDataTemplate<object> TitleItemTemplate = new((_, _) => CreateTitleItem());

    /// <summary>
    /// Uses the same factory as TitleItemsPanel, so secondary items are laid out left to right like
    /// the title items.
    /// </summary>
    private static readonly FuncTemplate<Panel?> SecondaryItemsPanel = new(CreateHorizontalPanel);

    private static StackPanel CreateHorizontalPanel() {
        return new StackPanel {
            Orientation = Orientation.Horizontal
        };
    }

    /// <summary>
    /// One title entry is a 20-pixel-high row with 4-pixel side margins, bottom-aligned, holding
    /// the item's Name text followed by its Value text.
    /// </summary>
    private static StackPanel CreateTitleItem() {
        var panel = new StackPanel {
            Orientation = Orientation.Horizontal,
            Height = 20,
            Margin = new Thickness(4, 0, 4, 0),
            VerticalAlignment = VerticalAlignment.Bottom
        };
        panel.Children.Add(CreateTitleText("Name"));
        panel.Children.Add(CreateTitleText("Value"));
        return panel;
    }

    /// <summary>
    /// Text follows textPath while color and visibility follow the item's ForeColor and IsVisible,
    /// so Name and Value of one item always share a color and show or hide together.
    /// </summary>
    private static TextBlock CreateTitleText(string textPath) {
        var textBlock = new TextBlock();
        textBlock.Bind(TextBlock.TextProperty, new Binding(textPath));
        textBlock.Bind(TextBlock.ForegroundProperty, new Binding("ForeColor"));
        textBlock.VerticalAlignment = VerticalAlignment.Bottom;
        textBlock.Bind(Visual.IsVisibleProperty, new Binding("IsVisible"));
        return textBlock;
    }

    /// <summary>
    /// Holds everything the chart binds to; each setter goes through RaiseAndSetIfChanged unless
    /// noted, so only a new value notifies.
    /// </summary>
    private class SecurityChartTrendDataContext : DataContextBase {
        /// <summary>
        /// Smallest label interval in minutes; actualStep starts here and only doubles, so the
        /// interval is always BaseStep times a power of two.
        /// </summary>
        public int BaseStep { get; set; } = 30;

        /// <summary>
        /// Sample label measured once at size 12 in the default family; its width is taken as the
        /// width of every HH:mm label when spacing ticks.
        /// </summary>
        private readonly FormattedText formattedText = new FormattedText(
            "09:30",
            CultureInfo.InvariantCulture,
            FlowDirection.LeftToRight,
            new Typeface(FontKeys.DefaultFamily),
            12, Brushes.Black) {
            TextAlignment = TextAlignment.Center
        };

        /// <summary>
        /// The control is kept so actualStep can read its current Bounds width, making tick spacing
        /// follow the control's live size.
        /// </summary>
        public SecurityChartTrendDataContext(PrivotecControl control) {
            Control = control;
        }

        private bool isMiniChart = false;
        public bool IsMiniChart {
            get => isMiniChart;
            set => RaiseAndSetIfChanged(ref isMiniChart, value);
        }

        private bool isShowSetting = true;
        public bool IsShowSetting {
            get => isShowSetting;
            set => RaiseAndSetIfChanged(ref isShowSetting, value);
        }

        private bool isHistoryTrend = true;
        public bool IsHistoryTrend {
            get => isHistoryTrend;
            set => RaiseAndSetIfChanged(ref isHistoryTrend, value);
        }

        private double _volumeRangeMax = 1;
        public double VolumeRangeMax {
            get => _volumeRangeMax;
            set {
                // A zero maximum is replaced by 100 and the volume labels are hidden, and the
                // change is raised even if 100 was already stored; any other value shows the
                // labels again.
                if (value == 0) {
                    _volumeRangeMax = 100;
                    IsVolumeYLabelVisible = false;
                    RaisePropertyChanged(nameof(VolumeRangeMax));
                } else {
                    IsVolumeYLabelVisible = true;
                    RaiseAndSetIfChanged(ref _volumeRangeMax, value);
                }
            }
        }

        /// <summary>
        /// Price bounds start at [-1, 1], giving the axis a non-empty span before data arrives; the
        /// HLZ, MACD, KDJ and BOLL ranges use the same default.
        /// </summary>
        private double _priceRangeMax = 1;
        public double PriceRangeMax {
            get => _priceRangeMax;
            set => RaiseAndSetIfChanged(ref _priceRangeMax, value);
        }

        private double _priceRangeMin = -1;
        public double PriceRangeMin {
            get => _priceRangeMin;
            set => RaiseAndSetIfChanged(ref _priceRangeMin, value);
        }

        private bool isTrendYLabelVisible = true;
        public bool IsTrendYLabelVisible {
            get => isTrendYLabelVisible;
            set => RaiseAndSetIfChanged(ref isTrendYLabelVisible, value);
        }

        private bool isVolumeYLabelVisible = true;
        public bool IsVolumeYLabelVisible {
            get => isVolumeYLabelVisible;
            set => RaiseAndSetIfChanged(ref isVolumeYLabelVisible, value);
        }

        private string securityName;
        public string SecurityName {
            get => securityName;
            set => RaiseAndSetIfChanged(ref securityName, value);
        }

        List<TrendTitleData> trendTitleDatas;
        public List<TrendTitleData> TrendTitleDatas {
            get => trendTitleDatas;
            set => RaiseAndSetIfChanged(ref trendTitleDatas, value);
        }

        MenuConfig menuConfig;
        public MenuConfig MenuConfig {
            get => menuConfig;
            set => RaiseAndSetIfChanged(ref menuConfig, value);
        }

        SimpleF10Data simpleF10Data;
        public SimpleF10Data SimpleF10Data {
            get => simpleF10Data;
            set => RaiseAndSetIfChanged(ref simpleF10Data, value);
        }

        double _prevClose;
        public double PrevClose {
            get => _prevClose;
            set {
                // A NaN close is replaced by 100 and hides both the price and the volume labels,
                // always raising the change.
                if (double.IsNaN(value)) {
                    _prevClose = 100;
                    IsTrendYLabelVisible = false;
                    IsVolumeYLabelVisible = false;
                    RaisePropertyChanged(nameof(PrevClose));
                } else {
                    // A real close restores only the price labels; this setter leaves volume
                    // labels hidden, and the VolumeRangeMax setter shows them again on a non-zero
                    // value.
                    IsTrendYLabelVisible = true;
                    RaiseAndSetIfChanged(ref _prevClose, value);
                }
            }
        }

        int decimalDigit = 2;
        public int DecimalDigit {
            get => decimalDigit;
            set => RaiseAndSetIfChanged(ref decimalDigit, value);
        }

        /// <summary>
        /// Picks the minute interval between labels from the control's current width, so it is
        /// recomputed on every read.
        /// </summary>
        private int actualStep {
            get {
                // Usable plot width: control width minus the K-line and OxyPlot margins on both
                // sides.
                var l = Control.Bounds.Width 
                    - (ChartHelpers.DefaultKLineMargin + ChartHelpers.DefaultOxyPlotMargin) * 2;
                var r = PeriodsMinuteMax;
                int step = BaseStep;
                // Pixels covered by one interval, found as pixels per minute (l / r) times the
                // step.
                var spaceWidth = l / r * step;
                var requiredWidth = formattedText.Width * 2;
                // Each interval needs room for two label widths. Example: usable width 400, r =
                // 240, label width 33: step 30 gives 50 px < 66, so step becomes 60, which gives
                // 100 px and stops. The r > step * 2 test ends doubling once a step reaches half
                // the total, so even a narrow or not yet measured control leaves the loop.
                while (spaceWidth < requiredWidth && r > step * 2) {
                    step *= 2;
                    spaceWidth = l / r * step;
                }
                return step;
            }
        }

        /// <summary>
        /// Gives the axis a delegate rather than a list, so ticks are rebuilt from the current
        /// periods and width on every call; tick values are minute indices from 0 to
        /// PeriodsMinuteMax.
        /// </summary>
        public Func<IList<double>> TickValuesGetter {
            get => () => {
                var tickvalues = new List<double>();
                // With no periods the delegate returns an empty list.
                if (_periods == null || _periods.Length == 0) {
                }
                else {
                    var step = actualStep;
                    var minuteMax = PeriodsMinuteMax;
                    // _periods holds start/end pairs, session k starting at 2k and ending at 2k+1,
                    // so this is the session count.
                    var totalIndex = _periods.Length / 2;
                    // When one interval is more than half the axis, only the two ends get labels.
                    if (step > minuteMax / 2d) {
                        tickvalues.Add(0);
                        tickvalues.Add(minuteMax);
                    } else {
                        // time is the clock time of index i as i walks forward; periodIndex is the
                        // session time lies in.
                        var time = _periods[0];
                        var periodIndex = 0;
                        for (int i = 0; i <= minuteMax; i += step) {
                            // Snaps a start off the 5-minute grid back onto it; the remainder
                            // keeps the minus sign, so 09:32 adds -2 and becomes 09:30.
                            if (time.Minute % 5 != 0) time = time.AddMinutes(-time.Minute % 5);
                            // If a full step still ends inside the session, index i gets a label
                            // and time moves one step on.
                            if (time.AddMinutes(step) <= _periods[periodIndex * 2 + 1]) {
                                tickvalues.Add(i);
                                time = time.AddMinutes(step);
                            } else {
                                // Otherwise the label moves to the session close instead of i.
                                // Example: i = 90 at 11:00 with an 11:15 close and step 30: 11:30
                                // overshoots, so _i = 90 + 15 = 105; 11:15 gets a label and 11:00
                                // gets none.
                                var _i = i + Convert.ToInt32((_periods[periodIndex * 2 + 1] - time).TotalMinutes);
                                tickvalues.Add(_i);
                                i = _i;
                                periodIndex++;
                                if (periodIndex >= totalIndex) break;
                                // Moves into the next session; an open on :00 or :30 skips one
                                // extra index. Example: morning close at 120, 13:00 open, step 60:
                                // i becomes 121 and time 14:00, then the loop's i += step labels
                                // 181 as 14:00.
                                var s = _periods[periodIndex * 2].Minute % 30 == 0
                                    ? 1 : 0;
                                i += s;
                                time = _periods[periodIndex * 2].AddMinutes(step);
                            }
                        }
                        // The last computed tick is overwritten by minuteMax, not appended, so the
                        // axis end always gets a label without adding a tick.
                        if (!tickvalues.Contains(minuteMax) && tickvalues.Any()) tickvalues[^1] = minuteMax;
                    }
                }
                return tickvalues;
            };
        }

        int dateTimeAxisSelected = 0;
        public int DateTimeAxisSelected {
            get => dateTimeAxisSelected;
            set => RaiseAndSetIfChanged(ref dateTimeAxisSelected, value);
        }

        /// <summary>
        /// Volume axis text comes from QuoteFieldConvers.GetVolumeValueText, called with 2 as its
        /// second argument.
        /// </summary>
        public Func<double, string> VolumeConverter {
            get => v => QuoteFieldConvers.GetVolumeValueText(v, 2);
        }

        /// <summary>
        /// Maps an axis minute index back to a clock time through the sessions in _periods. The
        /// result is formatted as HH:mm, the same shape as the sample text measured for spacing. It
        /// is empty when no periods are set.
        /// </summary>
        public Func<double, string> PeriodConverter {
            get => (v) => {
                if (_periods == null || _periods.Length == 0) return string.Empty;
                return DateTimeExtension.GetDateTimeByMinuteIndex(_periods, v).ToString("HH:mm");
            };
        }

        DateTime[] _periods;
        public DateTime[] Periods {
            get => _periods;
            set {
                RaiseAndSetIfChanged(ref _periods, value);
                // PeriodsMinuteMax and PeriodsMinuteMin have no setters of their own. They are
                // raised here on every assignment, even an unchanged one, so bindings to them
                // refresh with the new sessions.
                RaisePropertyChanged(nameof(PeriodsMinuteMax));
                RaisePropertyChanged(nameof(PeriodsMinuteMin));
            }
        }

        string[] _zeroTimes;
        public string[] ZeroTimes {
            get => _zeroTimes;
            set => RaiseAndSetIfChanged(ref _zeroTimes, value);
        }

        /// <summary>
        /// Recomputed from _periods on each read; actualStep, TickValuesGetter and the axis all use
        /// it as the axis length.
        /// </summary>
        public double PeriodsMinuteMax {
            get => DateTimeExtension.TotalMinutes(_periods);
        }

        /// <summary>
        /// Always 0, since minute indices count from the first session start and the first tick is
        /// 0.
        /// </summary>
        public double PeriodsMinuteMin {
            get => 0;
        }

        List<TrendItem> _tradingTrendDatas;
        public List<TrendItem> TradingTrendDatas {
            get => _tradingTrendDatas;
            set => RaiseAndSetIfChanged(ref _tradingTrendDatas, value);
        }

        string _lineName;
        public string LineName {
            get => _lineName;
            set => RaiseAndSetIfChanged(ref _lineName, value);
        }

        List<VolumeItem> _tradingTrendVolumes;
        public List<VolumeItem> TradingTrendVolumes {
            get => _tradingTrendVolumes;
            set => RaiseAndSetIfChanged(ref _tradingTrendVolumes, value);
        }

        List<VolumeItem> _tradingHlzVolumes;
        public List<VolumeItem> TradingHlzVolumes {
            get => _tradingHlzVolumes;
            set => RaiseAndSetIfChanged(ref _tradingHlzVolumes, value);
        }

        double _hlzRangeMax = 1;
        public double HlzRangeMax {
            get => _hlzRangeMax;
            set => RaiseAndSetIfChanged(ref _hlzRangeMax, value);
        }

        double _hlzRangeMin = -1;
        public double HlzRangeMin {
            get => _hlzRangeMin;
            set => RaiseAndSetIfChanged(ref _hlzRangeMin, value);
        }

        string _macdTitle = "MACD";
        public string MACDTitle {
            get => _macdTitle;
            set => RaiseAndSetIfChanged(ref _macdTitle, value);
        }

        double _macdRangeMax = 1;
        public double MACDRangeMax {
            get => _macdRangeMax;
            set => RaiseAndSetIfChanged(ref _macdRangeMax, value);
        }

        double _macdRangeMin = -1;
        public double MACDRangeMin {
            get => _macdRangeMin;
            set => RaiseAndSetIfChanged(ref _macdRangeMin, value);
        }

        /// <summary>
        /// Indicator lists start empty rather than null; notification fires only when a list is
        /// replaced, not when items are added to it.
        /// </summary>
        List<ChartDrawingData> _macdDatas = [];
        public List<ChartDrawingData> MACDDatas {
            get => _macdDatas;
            set {
                RaiseAndSetIfChanged(ref _macdDatas, value);
            }
        }

        /// <summary>
        /// MACD, 9Zhuan, KDJ and BOLL panes start hidden; only the volume pane is shown by default.
        /// </summary>
        bool _isShowMACD = false;
        public bool IsShowMACD {
            get => _isShowMACD;
            set => RaiseAndSetIfChanged(ref _isShowMACD, value);
        }

        List<TrendItem> _tradingTrend9Zhuan;
        public List<TrendItem> TradingTrend9Zhuan {
            get => _tradingTrend9Zhuan;
            set => RaiseAndSetIfChanged(ref _tradingTrend9Zhuan, value);
        }

        bool _isShow9Zhuan = false;
        public bool IsShow9Zhuan {
            get => _isShow9Zhuan;
            set => RaiseAndSetIfChanged(ref _isShow9Zhuan, value);
        }

        bool _isShowVolume = true;
        public bool IsShowVolume {
            get => _isShowVolume;
            set => RaiseAndSetIfChanged(ref _isShowVolume, value);
        }


        string _KDJTitle = "KDJ";
        public string KDJTitle {
            get => _KDJTitle;
            set => RaiseAndSetIfChanged(ref _KDJTitle, value);
        }

        double _KDJRangeMax = 1;
        public double KDJRangeMax {
            get => _KDJRangeMax;
            set => RaiseAndSetIfChanged(ref _KDJRangeMax, value);
        }

        double _KDJRangeMin = -1;
        public double KDJRangeMin {
            get => _KDJRangeMin;
            set => RaiseAndSetIfChanged(ref _KDJRangeMin, value);
        }

        List<ChartDrawingData> _KDJDatas = [];
        public List<ChartDrawingData> KDJDatas {
            get => _KDJDatas;
            set {
                RaiseAndSetIfChanged(ref _KDJDatas, value);
            }
        }

        bool _isShowKDJ = false;
        public bool IsShowKDJ {
            get => _isShowKDJ;
            set => RaiseAndSetIfChanged(ref _isShowKDJ, value);
        }

        string _BOLLTitle = "BOLL";
        public string BOLLTitle {
            get => _BOLLTitle;
            set => RaiseAndSetIfChanged(ref _BOLLTitle, value);
        }

        double _BOLLRangeMax = 1;
        public double BOLLRangeMax {
            get => _BOLLRangeMax;
            set => RaiseAndSetIfChanged(ref _BOLLRangeMax, value);
        }

        double _BOLLRangeMin = -1;
        public double BOLLRangeMin {
            get => _BOLLRangeMin;
            set => RaiseAndSetIfChanged(ref _BOLLRangeMin, value);
        }

        List<ChartDrawingData> _BOLLDatas = [];
        public List<ChartDrawingData> BOLLDatas {
            get => _BOLLDatas;
            set {
                RaiseAndSetIfChanged(ref _BOLLDatas, value);
            }
        }

        bool _isShowBOLL = false;
        public bool IsShowBOLL {
            get => _isShowBOLL;
            set => RaiseAndSetIfChanged(ref _isShowBOLL, value);
        }

        /// <summary>
        /// Toggle-button visibility, all shown by default and kept apart from the IsShow flags, so
        /// a button can be hidden while its pane still shows.
        /// </summary>
        bool _isVolumeButtonVisible = true;
        public bool VolumeButtonVisible {
            get => _isVolumeButtonVisible;
            set => RaiseAndSetIfChanged(ref _isVolumeButtonVisible, value);
        }

        bool _isMACDButtonVisible = true;
        public bool MACDButtonVisible {
            get => _isMACDButtonVisible;
            set => RaiseAndSetIfChanged(ref _isMACDButtonVisible, value);
        }

        bool _isKDJButtonVisible = true;
        public bool KDJButtonVisible {
            get => _isKDJButtonVisible;
            set => RaiseAndSetIfChanged(ref _isKDJButtonVisible, value);
        }

        bool _isBOLLButtonVisible = true;
        public bool BOLLButtonVisible {
            get => _isBOLLButtonVisible;
            set => RaiseAndSetIfChanged(ref _isBOLLButtonVisible, value);
        }

        bool _isZhuan9ButtonVisible = true;
        public bool Zhuan9ButtonVisible {
            get => _isZhuan9ButtonVisible;
            set => RaiseAndSetIfChanged(ref _isZhuan9ButtonVisible, value);
        }
    }
}
