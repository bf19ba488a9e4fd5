/*
 * Drives an intraday price-and-volume trend chart whose bindable properties hold no values of
 * their own: every direct property setter writes only into a private reactive context, which the
 * constructor makes the control's DataContext. Along the way, raw trend points become price and
 * volume item lists plus a price range centred on the previous close. Cursor coordinates become
 * cross-line endpoints, slider offsets and a float-window position, and a quote dictionary becomes
 * float-window rows. The context raises change notifications and supplies formatter functions for
 * percent change and clock time. Several setters read Bounds, so their geometry depends on the
 * control's current laid-out size.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Charts;
using Privotec.Core;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Avalonia;
using OxyPlot.Annotations;
using OxyPlot.Series;
using PointAnnotation = OxyPlot.Annotations.PointAnnotation;
using System.Reactive;
using ReactiveUI;
using Avalonia.Layout;
using Avalonia.Controls.Primitives;

namespace DrabeTia.UI.Avalonia.Controls
{
	public partial class SecurityTrendChart : PrivotecControl
	{
		/// <summary>
		/// The markup is loaded first, then the context is created and assigned; every setter below
		/// casts Context to the private context type, so it relies on this assignment having
		/// happened.
		/// </summary>
		public SecurityTrendChart()
		{
			InitializeComponent();
			Context = new SecurityChartTrendDataContext(this);
			DataContext = Context;
		}
		void InitializeComponent()
		{
			AvaloniaXamlLoader.Load(this);
		}
		/// <summary>
		/// The getter reads the format straight from the context; a null assignment is ignored, so
		/// the earlier format stays in effect.
		/// </summary>
		public static readonly DirectProperty<SecurityTrendChart, string> PriceFormatProperty =
			AvaloniaProperty.RegisterDirect<SecurityTrendChart, string>(nameof(PriceFormat), chart => (chart.Context as SecurityChartTrendDataContext).PriceFormat,
				(chart, PriceFormat) =>
				{
					if (PriceFormat != null)
					{
						(chart.Context as SecurityChartTrendDataContext).PriceFormat = PriceFormat;
					}
				}, enableDataValidation: true);
		public string PriceFormat { get => GetValue(PriceFormatProperty); set => SetValue(PriceFormatProperty, value); }

		/// <summary>
		/// The value is not kept on the control; it only positions the horizontal cross line and
		/// the slider tied to it.
		/// </summary>
		public static readonly DirectProperty<SecurityTrendChart, double> HorizontalLineYProperty =
			AvaloniaProperty.RegisterDirect<SecurityTrendChart, double>(nameof(HorizontalLineY), chart => chart.HorizontalLineY,
				(chart, HorizontalLineY) =>
				{
					// Zero is skipped and leaves the line where it was. Otherwise the line spans
					// the width minus 58 at each side: with Bounds.Width 800 it runs from x 58 to
					// 742 at the given y, and BottomSliderTop is y minus 10.
					if (HorizontalLineY != 0)
					{
						(chart.Context as SecurityChartTrendDataContext).HorizontalLineStartPoint = new Point(58, HorizontalLineY);
						(chart.Context as SecurityChartTrendDataContext).HorizontalLineEndPoint = new Point(chart.Bounds.Width - 58, HorizontalLineY);
						(chart.Context as SecurityChartTrendDataContext).BottomSliderTop = HorizontalLineY - 10;
					}
				}, enableDataValidation: true);
		public double HorizontalLineY { get => GetValue(HorizontalLineYProperty); set => SetValue(HorizontalLineYProperty, value); }

		/// <summary>
		/// Positions the vertical cross line from y 0 down to Bounds.Height minus 28, puts
		/// BottomSliderLeft 23 to the left of x, and moves the float window to the side away from
		/// the cursor.
		/// </summary>
		public static readonly DirectProperty<SecurityTrendChart, double> VerticalLineXProperty =
			AvaloniaProperty.RegisterDirect<SecurityTrendChart, double>(nameof(VerticalLineX), chart => chart.VerticalLineX,
				(chart, VerticalLineX) =>
				{
					// With Bounds.Width 800, right is 592; x below 208 puts the float window at
					// 592, x above 592 puts it at 58, and any x in between leaves FloatWindowLeft
					// unchanged.
					var right = chart.Bounds.Width - 58 - 150;
					var left = 58;
					if (VerticalLineX < left + 150)
					{
						(chart.Context as SecurityChartTrendDataContext).FloatWindowLeft = right;
					}
					if (VerticalLineX > right)
					{
						(chart.Context as SecurityChartTrendDataContext).FloatWindowLeft = left;
					}
					(chart.Context as SecurityChartTrendDataContext).VerticalLineStartPoint = new Point(VerticalLineX, 0);
					(chart.Context as SecurityChartTrendDataContext).VerticalLineEndPoint = new Point(VerticalLineX, chart.Bounds.Height - 28);
					(chart.Context as SecurityChartTrendDataContext).BottomSliderLeft = VerticalLineX - 23;
				}, enableDataValidation: true);
		public double VerticalLineX { get => GetValue(VerticalLineXProperty); set => SetValue(VerticalLineXProperty, value); }

		public static readonly DirectProperty<SecurityTrendChart, string> BottomSliderTextProperty =
			AvaloniaProperty.RegisterDirect<SecurityTrendChart, string>(nameof(BottomSliderText), chart => chart.BottomSliderText,
				(chart, BottomSliderText) =>
				{
					// Null is ignored; the text becomes the context's PointerTime, and the left
					// and right slider texts below follow the same rule.
					if (BottomSliderText != null)
					{
						(chart.Context as SecurityChartTrendDataContext).PointerTime = BottomSliderText;
					}
				}, enableDataValidation: true);
		public string BottomSliderText { get => GetValue(BottomSliderTextProperty); set => SetValue(BottomSliderTextProperty, value); }

		public static readonly DirectProperty<SecurityTrendChart, string> LeftSliderTextProperty =
			AvaloniaProperty.RegisterDirect<SecurityTrendChart, string>(nameof(LeftSliderText), chart => chart.LeftSliderText,
				(chart, LeftSliderText) =>
				{
					if (LeftSliderText != null)
					{
						(chart.Context as SecurityChartTrendDataContext).LeftText = LeftSliderText;
					}
				}, enableDataValidation: true);
		public string LeftSliderText { get => GetValue(LeftSliderTextProperty); set => SetValue(LeftSliderTextProperty, value); }

		public static readonly DirectProperty<SecurityTrendChart, string> RightSliderTextProperty =
			AvaloniaProperty.RegisterDirect<SecurityTrendChart, string>(nameof(RightSliderText), chart => chart.RightSliderText,
				(chart, RightSliderText) =>
				{
					if (RightSliderText != null)
					{
						(chart.Context as SecurityChartTrendDataContext).RightText = RightSliderText;
					}
				}, enableDataValidation: true);
		public string RightSliderText { get => GetValue(RightSliderTextProperty); set => SetValue(RightSliderTextProperty, value); }

		/// <summary>
		/// 浮窗是否显示
		/// </summary>
		public static readonly DirectProperty<SecurityTrendChart, bool> FloatWindowVisibleProperty =
			AvaloniaProperty.RegisterDirect<SecurityTrendChart, bool>(nameof(FloatWindowVisible), chart => chart.FloatWindowVisible,
				(chart, FloatWindowVisible) =>
				{
					(chart.Context as SecurityChartTrendDataContext).FloatWindowVisible = FloatWindowVisible;
				}, enableDataValidation: true);
		public bool FloatWindowVisible { get => GetValue(FloatWindowVisibleProperty); set => SetValue(FloatWindowVisibleProperty, value); }

		/// <summary>
		/// 十字线是否显示
		/// </summary>
		public static readonly DirectProperty<SecurityTrendChart, bool> CrossLineVisibleProperty =
			AvaloniaProperty.RegisterDirect<SecurityTrendChart, bool>(nameof(CrossLineVisible), chart => chart.CrossLineVisible,
				(chart, CrossLineVisible) =>
				{
					(chart.Context as SecurityChartTrendDataContext).CrossLineVisible = CrossLineVisible;
				}, enableDataValidation: true);
		public bool CrossLineVisible { get => GetValue(CrossLineVisibleProperty); set => SetValue(CrossLineVisibleProperty, value); }

		/// <summary>
		/// 浮窗和十字线都显示
		/// </summary>
		public static readonly DirectProperty<SecurityTrendChart, bool> CrossLineAndFloatWindowVisibleProperty =
			AvaloniaProperty.RegisterDirect<SecurityTrendChart, bool>(nameof(CrossLineAndFloatWindowVisible), chart => chart.CrossLineAndFloatWindowVisible,
				(chart, CrossLineAndFloatWindowVisible) =>
				{
					(chart.Context as SecurityChartTrendDataContext).CrossLineAndFloatWindowVisible = CrossLineAndFloatWindowVisible;
				}, enableDataValidation: true);
		public bool CrossLineAndFloatWindowVisible { get => GetValue(CrossLineAndFloatWindowVisibleProperty); set => SetValue(CrossLineAndFloatWindowVisibleProperty, value); }

		/// <summary>
		/// Turns a quote-field dictionary into the rows shown in the float window; a null
		/// dictionary is ignored.
		/// </summary>
		public static readonly DirectProperty<SecurityTrendChart, Dictionary<QuoteField, object>> FloatWindowProperty =
			AvaloniaProperty.RegisterDirect<SecurityTrendChart, Dictionary<QuoteField, object>>(nameof(FloatWindow), chart => chart.FloatWindow,
				(chart, FloatWindow) =>
				{
					if (FloatWindow != null)
					{
						// A new collection replaces the old one on each set instead of being
						// updated in place.
						var result = new ObservableCollection<SecurityWatchData>();
						foreach (var item in FloatWindow)
						{
							// Every entry except the previous close becomes one row, and each row
							// also carries that previous close. The indexer needs prev_close to be
							// present and boxed as a double, otherwise KeyNotFoundException or
							// InvalidCastException is thrown.
							if (!item.Key.Equals(QuoteFields.prev_close))
							{
								result.Add(new SecurityWatchData
								{
									Security = chart.Security,
									PrevClose = (double)FloatWindow[QuoteFields.prev_close],
									FieldInfo = item.Key,
									FieldValue = item.Value
								});
							}
						}
						(chart.Context as SecurityChartTrendDataContext).FloatWindowData = result;
					}
				}, enableDataValidation: true);
		public Dictionary<QuoteField, object> FloatWindow
		{
			get => GetValue(FloatWindowProperty);
			set => SetValue(FloatWindowProperty, value);
		}

		/// <summary>
		/// Converts trend data into the chart's item lists and axis ranges; null is ignored.
		/// </summary>
		public static readonly DirectProperty<SecurityTrendChart, TradingTrendData> TradingTrendDatasProperty =
			AvaloniaProperty.RegisterDirect<SecurityTrendChart, TradingTrendData>(nameof(TradingTrendDatas), chart => chart.TradingTrendDatas,
				(chart, tradingTrendDatas) =>
				{
					// Each point yields one price item and one volume bar that starts at 0 and
					// ends at the traded volume, both keyed by the point's Index.
					if (tradingTrendDatas != null)
					{
						(chart.Context as SecurityChartTrendDataContext).TradingTrendDatas = new(tradingTrendDatas.PointDatas.Values.Select(t => new TrendItem() { X = t.Index, DateTime = t.TradingTime, Latest = t.TradingLatest, Average = t.TradingAverage, PrevClose = t.TradingPreClose }));
						(chart.Context as SecurityChartTrendDataContext).TradingTrendVolumes = new(tradingTrendDatas.PointDatas.Values.Select(v => new VolumeItem() { X = v.Index, DateTime = v.TradingTime, EndValue = v.TradingVolume, BeginValue = 0, Close = v.TradingLatest, PreClose = v.TradingPreLatest }));
						// The range below is made symmetric about the previous close using the
						// larger deviation. With prevclose 10, max 10.5 and min 9.8, the bottom is
						// 9.5 and the top is 10.5 * 1.001. With max 10.2 and min 9.6, the bottom
						// is 9.6 and the top is 10.4. If max is not above prevclose the top is
						// prevclose; if min is not below it the bottom is prevclose.
						var max = tradingTrendDatas.MaxPrice;
						var min = tradingTrendDatas.MinPrice;
						var prevclose = tradingTrendDatas.PrevClose;
						(chart.Context as SecurityChartTrendDataContext).PriceRangeMin = min < prevclose ? (max - prevclose) > (prevclose - min) ? prevclose * 2 - max : min : prevclose;
						(chart.Context as SecurityChartTrendDataContext).PriceRangeMax = max > prevclose ? (max - prevclose) > (prevclose - min) ? max * 1.001 : prevclose * 2 - min : prevclose;
						(chart.Context as SecurityChartTrendDataContext).VolumeRangeMax = tradingTrendDatas.MaxVolume;
					}
				}, enableDataValidation: true);
		public TradingTrendData TradingTrendDatas
		{
			get => GetValue(TradingTrendDatasProperty);
			set => SetValue(TradingTrendDatasProperty, value);
		}
		public static readonly DirectProperty<SecurityTrendChart, DateTime[]> PeriodsProperty =
		AvaloniaProperty.RegisterDirect<SecurityTrendChart, DateTime[]>(nameof(Periods), chart => chart.Periods,
			(chart, periods) =>
			{
				// Null is ignored; the context then refreshes the minute bounds derived from the
				// periods.
				if (periods != null)
				{
					(chart.Context as SecurityChartTrendDataContext).Periods = periods;
				}
			}, enableDataValidation: true);
		public DateTime[] Periods
		{
			get => GetValue(PeriodsProperty);
			set => SetValue(PeriodsProperty, value);
		}

		/// <summary>
		/// 当日成交走势数据上下文
		/// </summary>
		private class SecurityChartTrendDataContext : DataContextBase
		{
			private DateTime[] _periods;

			/// <summary>
			/// Until trend data arrives, these defaults give the volume and price axes a nonzero
			/// span.
			/// </summary>
			private double _volumeRangeMax = 1;

			private double _priceRangeMax = 1;

			private double _priceRangeMin = -1;

			private List<TrendItem> _tradingTrendDatas;
			private List<VolumeItem> _tradingTrendVolumes;
			private Point _HorizontalLineStartPoint;
			private Point _HorizontalLineEndPoint;
			private Point _VerticalLineStartPoint;
			private Point _VerticalLineEndPoint;
			private string _PointerTime;
			private string _LeftText;
			private string _RightText;
			private double _FloatWindowLeft = 58;
			private double _BottomSliderLeft;
			private double _BottomSliderTop;
			private bool _CrossLineVisible;
			private bool _FloatWindowVisible;
			private bool _CrossLineAndFloatWindowVisible;
			private ObservableCollection<SecurityWatchData> _FloatWindowData;
			private string _PriceFormat;

			/// <summary>
			/// The owning control is kept so that PriceConverter can check Control.Security.
			/// </summary>
			public SecurityChartTrendDataContext(PrivotecControl control)
			{
				Control = control;
			}
			public ReactiveCommand<PointerEventArgs, Unit> MouseMoveCommand { get; }
			/// <summary>
			/// The stored value is the raw maximum, and change detection compares raw values; the
			/// getter adds 0.1% headroom, so a stored 5000 is read as 5005.
			/// </summary>
			public double VolumeRangeMax
			{
				get => _volumeRangeMax * 1.001;
				set => this.RaiseAndSetIfChanged(ref _volumeRangeMax, value);
			}

			/// <summary>
			/// When the maximum comes from the top price, the setter above has already applied
			/// 1.001, so the effective top is max * 1.001 * 1.001. PriceRangeMin gets no such
			/// margin.
			/// </summary>
			public double PriceRangeMax
			{
				get => _priceRangeMax * 1.001;
				set => this.RaiseAndSetIfChanged(ref _priceRangeMax, value);
			}

			public double PriceRangeMin
			{
				get => _priceRangeMin;
				set => this.RaiseAndSetIfChanged(ref _priceRangeMin, value);
			}

			/// <summary>
			/// Each get returns a new closure that reads the current trend list whenever it runs,
			/// so later data changes are reflected without re-reading the property.
			/// </summary>
			public Func<double, string> PriceConverter
			{
				get
				{
					return v =>
					{
						// The previous close comes with the trend points (Security carries no quote).
						var prevClose = _tradingTrendDatas?.FirstOrDefault()?.PrevClose ?? double.NaN;
						// Formats an axis price as the percent change from the previous close,
						// rounded half away from zero: with prevClose 10, 10.5 gives "5.00%" and
						// 9.8 gives "-2.00%". Without a Security or any trend points it gives
						// "--%".
						if (Control.Security != null && !double.IsNaN(prevClose))
							return Math.Round((v - prevClose) * 100 / prevClose, 2, MidpointRounding.AwayFromZero).ToString("F2") + "%";
						return "--%";
					};
				}
			}
			/// <summary>
			/// Maps a minute index on the time axis to the clock time it falls on in the periods,
			/// in the culture's short-time format; without periods it gives an empty string.
			/// </summary>
			public Func<double, string> PeriodConverter
			{
				get
				{
					return v =>
					{
						if (_periods == null || _periods.Length == 0) return string.Empty;
						return _periods.GetDateTimeByMinuteIndex(v).ToString("t");
					};
				}
			}
			public DateTime[] Periods
			{
				get => _periods;
				set
				{
					// PeriodsMinuteMax and PeriodsMinuteMin have no setters and are computed from
					// the periods, so their notifications are raised here for bindings to re-read
					// them.
					this.RaiseAndSetIfChanged(ref _periods, value);
					this.RaisePropertyChanged(nameof(PeriodsMinuteMax));
					this.RaisePropertyChanged(nameof(PeriodsMinuteMin));
				}
			}

			/// <summary>
			/// The time axis runs from 0 to the total minutes plus 0.1: if TotalMinutes returns
			/// 240, the maximum is 240.1.
			/// </summary>
			public double PeriodsMinuteMax { get => _periods.TotalMinutes() + 0.1; }
			public double PeriodsMinuteMin { get => 0; }
			/// <summary>
			/// Both lists are replaced as a whole; the first trend item's PrevClose is the base
			/// PriceConverter uses.
			/// </summary>
			public List<TrendItem> TradingTrendDatas { get => _tradingTrendDatas; set => this.RaiseAndSetIfChanged(ref _tradingTrendDatas, value); }
			public List<VolumeItem> TradingTrendVolumes { get => _tradingTrendVolumes; set => this.RaiseAndSetIfChanged(ref _tradingTrendVolumes, value); }
			public Point HorizontalLineStartPoint { get => _HorizontalLineStartPoint; set => this.RaiseAndSetIfChanged(ref _HorizontalLineStartPoint, value); }
			public Point HorizontalLineEndPoint { get => _HorizontalLineEndPoint; set => this.RaiseAndSetIfChanged(ref _HorizontalLineEndPoint, value); }
			public Point VerticalLineStartPoint { get => _VerticalLineStartPoint; set => this.RaiseAndSetIfChanged(ref _VerticalLineStartPoint, value); }
			public Point VerticalLineEndPoint { get => _VerticalLineEndPoint; set => this.RaiseAndSetIfChanged(ref _VerticalLineEndPoint, value); }
			public string PointerTime { get => _PointerTime; set => this.RaiseAndSetIfChanged(ref _PointerTime, value); }
			public string LeftText { get => _LeftText; set => this.RaiseAndSetIfChanged(ref _LeftText, value); }
			public string RightText { get => _RightText; set => this.RaiseAndSetIfChanged(ref _RightText, value); }
			/// <summary>
			/// The default of 58 matches the left position that the VerticalLineX setter assigns.
			/// </summary>
			public double FloatWindowLeft { get => _FloatWindowLeft; set => this.RaiseAndSetIfChanged(ref _FloatWindowLeft, value); }
			public double BottomSliderLeft { get => _BottomSliderLeft; set => this.RaiseAndSetIfChanged(ref _BottomSliderLeft, value); }
			public double BottomSliderTop { get => _BottomSliderTop; set => this.RaiseAndSetIfChanged(ref _BottomSliderTop, value); }
			public bool CrossLineVisible { get => _CrossLineVisible; set => this.RaiseAndSetIfChanged(ref _CrossLineVisible, value); }
			public bool FloatWindowVisible { get => _FloatWindowVisible; set => this.RaiseAndSetIfChanged(ref _FloatWindowVisible, value); }
			public bool CrossLineAndFloatWindowVisible { get => _CrossLineAndFloatWindowVisible; set => this.RaiseAndSetIfChanged(ref _CrossLineAndFloatWindowVisible, value); }
			public ObservableCollection<SecurityWatchData> FloatWindowData { get => _FloatWindowData; set => this.RaiseAndSetIfChanged(ref _FloatWindowData, value); }
			public string PriceFormat { get => _PriceFormat; set => this.RaiseAndSetIfChanged(ref _PriceFormat, value); }
		}
	}
}
