/*
 * Shows candlestick bars for one security, loaded in pages from the market service and kept in
 * _kLine ordered by date. KLineRequery sends a request and subscribes for its reply;
 * RestructureData merges the reply into _kLine and drops same-date duplicates, and MergerData
 * rebuilds the plotted point lists, after which the X axis is panned and the price box refreshed
 * on the UI thread. Live quotes replace or extend the last bar, and order and position feeds add
 * markers and quote lines that OnClosing removes again. The crosshair and hover panel code reads
 * the same lists to show the bar under the mouse.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Privotec.Core;
using Privotec.Core.DataModel;
using Privotec.Core.Interfaces;
using Privotec.Core.Messages;
using DrabeTia.Glue;
using DrabeTia.Resources.Commanding;
using DrabeTia.UI.Avalonia.Controls;
using PrivotecRsp;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Avalonia;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

namespace DrabeTia.Widgets
{
	/// <summary>
	/// k线图控件
	/// </summary>
	public partial class SecurityKLineChart : PrivotecControl
	{
		/// <summary>
		/// 复权方式
		/// </summary>
		private int _stockRightsTypeFlag = 1;
		/// <summary>
		/// k线接口数据
		/// </summary>
		private List<KLine> _kLine = new List<KLine>();
		/// <summary>
		/// 值数组
		/// </summary>
		private List<List<Point>> _hlocValues = new();
		/// <summary>
		/// 成交量值数组
		/// </summary>
		private List<Point> _volumeValues = new();
		/// <summary>
		/// 成交量阶段性最大值
		/// </summary>
		private double _volumeMax = 0;
		/// <summary>
		/// 成交量最大值所在的索引位置
		/// </summary>
		private int _volumeMaxFor = 0;
		/// <summary>
		/// 箱体最大值
		/// </summary>
		private double _priceBoxMax = 0;
		/// <summary>
		/// 箱体最大值所在的索引位置
		/// </summary>
		private int _priceBoxMaxFor = 0;
		/// <summary>
		/// 箱体最小值
		/// </summary>
		private double _priceBoxMin = 0;
		/// <summary>
		/// 箱体最小值所在的索引位置
		/// </summary>
		private int _priceBoxMinFor = 0;
		/// <summary>
		/// 当前显示区间
		/// </summary>
		private List<int> _showCountIndex = new();
		/// <summary>
		/// 当前显示区间的左边索引数组
		/// </summary>
		private List<double> _leftIndex = new();
		/// <summary>
		/// 委托线条
		/// </summary>
		private Dictionary<PointAnnotation, QuoteLine> _entrustLines = new Dictionary<PointAnnotation, QuoteLine>();
		/// <summary>
		/// 持仓线条
		/// </summary>
		private Dictionary<(Int64, Int64), QuoteLine> _holdLines = new Dictionary<(Int64, Int64), QuoteLine>();
		/// <summary>
		/// 承载标签视图
		/// </summary>
		private StackPanel? _hoverView;
		/// <summary>
		/// 可见区域
		/// </summary>
		public Avalonia.Point _visibleRange = new Avalonia.Point(0, 0);
		/// <summary>
		/// 复权方式
		/// </summary>
		public int StockRightsTypeFlag
		{
			get
			{
				return _stockRightsTypeFlag;
			}
			set
			{
				_stockRightsTypeFlag = value;
				// Changing the adjustment mode reloads a full page (pt 1) from the earliest loaded
				// bar so the new mode applies; with nothing loaded the value is only stored and
				// used by the next request.
				if (_kLine.Count > 0)
				{
					DateTime date = _kLine[0].Date;
					KLineRequery(1, date, false);
				}
			}
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		public SecurityKLineChart()
		{
			InitializeComponent();
			// The quote and trade subscriptions are registered once per control instance, here,
			// and their handlers post their chart changes to the UI thread.
			ReloadQuote();
			ReloadTrade();
		}

		/// <summary>
		/// k线补充刷新
		/// </summary>
		/// <param name="action"></param>
		public void KLineRecord(Action<List<KLine>>? action)
		{
			// Requires at least one loaded bar, because Max throws on an empty list; the page is
			// requested as pt 2 from the latest loaded date, and action receives the whole merged
			// _kLine on the UI thread.
			DateTime refDate = _kLine.Max(m => m.Date);
			KLineRequery(2, refDate, false, action);
		}
		/// <summary>
		/// 默认视图
		/// </summary>
		public void Default()
		{
			// Returns early until a plot model with an X axis is attached; AttachToPlot calls this
			// again once it is.
			if (PlotModel == null) return;
			if (PlotModel.DefaultXAxis == null) return;
			PlotModel.ResetAllAxes();
			PlotModel.Axes[0].EndPosition = 1;
			// The visible fraction is KLineRequerySize over the loaded bar count: with 200 bars
			// StartPosition becomes 1 - 20/200 = 0.9, and EndPosition stays 1.
			PlotModel.Axes[0].StartPosition = Math.Max(0, 1 - KLineRequerySize / (double)_kLine.Count);
			InvalidatePlot(false);

			// RefreshBoxie posts its scan to the UI thread, so the box is computed after this
			// redraw request.
			RefreshBoxie();
		}
		/// <summary>
		/// {重写} plot型取消
		/// </summary>
		public override void DetachedFromPlot()
		{
			base.DetachedFromPlot();
			// Unhooks what AttachToPlot hooked, so a detached control no longer formats axis
			// labels or answers the pager button.
			ButtonPanel.PreviewToRight = null;
			AxisIndex.FormatValue -= AxisIndexFormatValue;
		}

		/// <summary>
		/// {重写} plot型绑定
		/// </summary>
		/// <param name="plotControl"></param>
		public override void AttachToPlot(PlotControl plotControl)
		{
			base.AttachToPlot(plotControl);
			AxisIndex.FormatValue += AxisIndexFormatValue;
			// The pager button requests another pt 2 page from the latest loaded date; Default
			// then sets the initial window.
			ButtonPanel.PreviewToRight += () => { if (_kLine.Count > 0) KLineRequery(2, _kLine.Max(m => m.Date), false); };
			Default();
		}
		/// <summary>
		/// 图形域坐标轴设置
		/// </summary>
		public override void AxisConfig()
		{
			// Only the left and right borders of the plot area are drawn.
			_privotecPlot.PlotAreaBorderThickness = new OxyThickness(1, 0, 1, 0);
			_privotecPlot.PlotAreaBackground = (OxyColor)_viewContext.Services.Resolve<UIResource>().ThresholdColor;
			for (Int32 i = 0; i < _privotecModel.Axes.Count; ++i)  //纵向坐标轴 0:管理主图 1:管理指标
			{
				Axis axis = _privotecModel.Axes[i];
				// Every axis must be a ValueAxis, or the cast throws InvalidCastException; zoom
				// and pan are turned off so the range is set only by this chart's own code.
				ValueAxis valueAxis = (ValueAxis)axis;
				valueAxis.IsZoomEnabled = false;
				valueAxis.IsPanEnabled = false;
				valueAxis.AxisDistance = 8;
				valueAxis.FormatValue += AxisValueFormatValue;
				// NativePlotSetting renders once with the axis forced visible and then restores
				// its previous visibility, so that render includes this axis even when it is
				// hidden.
				valueAxis.NativePlotSetting = () =>
				{
					var isSafeVisible = valueAxis.IsAxisVisible;
					valueAxis.IsAxisVisible = true;
					PlotModel.Render();
					valueAxis.IsAxisVisible = isSafeVisible;
				};
				// NativePlotPreview clamps the axis to the given range by setting both the visible
				// and absolute limits and renders through NativePlotSetting. It then restores only
				// the absolute limits, so Maximum and Minimum keep the previewed values.
				valueAxis.NativePlotPreview = (maximum, minimum) =>
				{
					var safeMaximum = valueAxis.AbsoluteMaximum;
					var safeMinimum = valueAxis.AbsoluteMinimum;
					valueAxis.Maximum = maximum;
					valueAxis.Minimum = minimum;
					valueAxis.AbsoluteMaximum = maximum;
					valueAxis.AbsoluteMinimum = minimum;
					valueAxis.NativePlotSetting();
					valueAxis.AbsoluteMaximum = safeMaximum;
					valueAxis.AbsoluteMinimum = safeMinimum;
				};
				_privotecModel.Axes[i] = valueAxis;
			}
		}

		/// <summary>
		/// 标签格式化
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void AxisValueFormatValue(Object? sender, FormatValueEventArgs e)
		{
			// Labels are left unformatted while the axis has no positive maximum, for example
			// before any data arrives.
			if (e.Axis.ActualMaximum <= 0) return;
			if (sender is not ValueAxis valueAxis) return;
			// Left axes get price labels whose decimal count follows the main axis scale; all
			// other axes get volume labels.
			if (valueAxis.Position == AxisPosition.Left)
			{
				if (PlotModel == null || PlotModel.Axes.Count == 0) return;
				var privotecAxis = PlotModel.Axes[0];
				if (privotecAxis == null)
					return;
				const int rate = 10000;
				var start = Math.Max(privotecAxis.ActualMinimum, 0);
				var inverseTransform = privotecAxis.InverseTransform(start);
				var transform = privotecAxis.Transform(inverseTransform + rate);
				// The decimal count is the negative base-10 logarithm of the value step taken from
				// the main axis, with a floor of 2: a step of 0.0001 gives 4 and the format "n4",
				// while a step of 0.5 gives about 0.3 and is raised to 2.
				var precision = -Math.Log10(transform - start);
				precision = Math.Max(precision, 2);
				e.Text = e.Value.ToString("n" + (int)Math.Ceiling(precision));
			}
			else
			{
				// Large volumes are scaled to units of 100,000,000 or 10,000 and rounded to 2
				// places: 250,000,000 shows as 2.5亿 and 35,000 as 3.5万; values up to 10,000 keep
				// two decimals.
				if (e.Value > 100000000)
					e.Text = Math.Round(e.Value / 100000000, 2) + "亿";
				else if (e.Value > 10000)
					e.Text = Math.Round(e.Value / 10000, 2) + "万";
				else
					e.Text = e.Value.ToString("n2");
			}
		}
		/// <summary>
		/// 指标数据集配置
		/// </summary>
		public override void SeriesConfig()
		{
			
		}

		/// <summary>
		/// 关闭
		/// </summary>
		/// <param name="e"></param>
		protected override void OnClosing(CancelEventArgs e)
		{
			// Each order line and position line registered with quoteLineHandler is removed by its
			// Harvest value before the local maps are cleared.
			foreach (var item in _entrustLines)
			{
				quoteLineHandler.RemoveQuoteLine(item.Value.Harvest);
			}
			foreach (var item in _holdLines)
			{
				quoteLineHandler.RemoveQuoteLine(item.Value.Harvest);
			}
			_entrustLines.Clear();
			_holdLines.Clear();

			base.OnClosing(e);
		}

		#region 数据
		/// <summary>
		/// 单组数据库最小读取个数
		/// </summary>
		int KLineRequerySize = 20;


		/// <summary>
		/// 请求k线数据
		/// </summary>
		/// <param name="pt">1:全部 2:向前 3:向后</param>
		/// <param name="date">开始时间</param>
		/// <param name="moveToEnd">是否移动至末尾</param>
		private void KLineRequery(Int32 pt, DateTime date, Boolean moveToEnd)
		{
			KLineRequery(pt, date, moveToEnd, action: null);
		}
		/// <summary>
		/// 请求k线数据
		/// </summary>
		/// <param name="pt">1:全部 2:向前 3:向后</param>
		/// <param name="date">开始时间</param>
		/// <param name="moveToEnd">是否移动至末尾</param>
		/// <param name="action"></param>
		private void KLineRequery(Int32 pt, DateTime date, Boolean moveToEnd, Action<List<KLine>>? action)
		{
			// _querying holds the request kinds now in flight, so a second request of the same
			// kind is dropped until the reply handler removes that kind on the UI thread.
			if (_querying.Contains(pt) == true) return;
			if(_querying == null)
			{
				_querying = new List<int> { pt };
			}
			else
			{
				_querying.Add(pt);
			}
			Debug.WriteLine("KLineRequery 登记请求:" + pt);

			String? securityCode = SecurityPair.Item1?.Code;
			String? market = SecurityPair.Item1?.MarketAlias;
			// Without both a security code and a market alias nothing is sent.
			if (securityCode == null || market == null)
			{
				_querying.Remove(pt);
				return;
			}

			String securityId = securityCode + "." + market;
			// A full load (pt 1) asks for 200 bars; paging requests ask for KLineRequerySize,
			// which is 20.
			Int32 requestCount = pt == 1 ? 200 : KLineRequerySize; //需要从数据库里拿的条数

			// The period defaults to DAY; the W, M and Y periods map to WEEK, MONTH and YEAR.
			String period = "DAY";
			if (Period == Privotec.Cbas.MarketDataPeriods.W.Value)
				period = "WEEK";
			if (Period == Privotec.Cbas.MarketDataPeriods.M.Value)
				period = "MONTH";
			if (Period == Privotec.Cbas.MarketDataPeriods.Y.Value)
				period = "YEAR";

			// messageId is built from pt and requestCount; the reply filter below rebuilds a value
			// from the reply's MessageId and KLineCount and compares it, to pick out replies to
			// this request.
			Int32 bzdate = pt; bzdate <<= 16;
			var messageId = (Int32)bzdate | requestCount;
			// The boolean argument is true for pt 1 and 2 and false only for pt 3.
			_viewContext.Services.Resolve<IPrivotecMarket>().AskSessionKLine(
				securityId,
				date,
				KLineType.KLINE_TYPE_DAILY,
				period,
				1,
				requestCount,
				pt != 3,
				_stockRightsTypeFlag,
				messageId
			);
			Debug.WriteLine("KLineRequery 发送请求:" + pt);

			// Every call adds its own subscription, which checks the message id before it acts and
			// ends itself on the reply it takes, so no later reply is merged by it again.
			IDisposable? subscription = null;
			subscription = _viewContext.Events().Single<ResponsePrivotecMarketAskSessionKLine>().Subscribe(
				m =>
				{
					if (((Int32)m.MessageId >> 16 == pt) & ((Int32)m.MessageId | m.KLineCount) == messageId)
					{
						subscription?.Dispose();
						// Merging runs on whatever thread delivers the reply; only the flag, pager
						// and callback bookkeeping is posted to the UI thread.
						RestructureData((Privotec.Api.Quotes.Dtos.Quote.QKLine)m.KLine!, pt, date, moveToEnd);
						Dispatcher.UIThread.Post(() =>
						{
							_querying.Remove(pt);
							// An empty reply sets PreviewToRightFlag, recording that no further
							// page came back.
							ButtonPanel.PreviewToRightFlag = m.KLineCount == 0;
							if (action != null)
							{
								action(_kLine);
							}
						});
						Debug.WriteLine("KLineRequery 收到响应:" + pt + "  _querying.Count: " + _querying.Count + "  m.KLineCount: " + m.KLineCount);
					}
				}
			);
		}
		/// <summary>
		/// 重构数据
		/// </summary>
		/// <param name="quoteKLine"></param>
		/// <param name="pt"></param>
		/// <param name="date"></param>
		/// <param name="moveToEnd"></param>
		private void RestructureData(Privotec.Api.Quotes.Dtos.Quote.QKLine quoteKLine, Int32 pt, DateTime date, Boolean moveToEnd)
		{
			// An empty reply leaves _kLine and the plot untouched.
			var kLine = quoteKLine.Datas!;
			var count = kLine.Count;
			if (count == 0) return;

			List<KLine> sourceKLine = new List<KLine>();
			foreach (var item in kLine)
			{
				sourceKLine.Add(new KLine()
				{
					Close = item.Close,
					Date = item.Date,
					High = item.High,
					Low = item.Low,
					Open = item.Open,
					Volume = item.Volume,
					YClose = item.YClose,
				});
			}

			if (pt == 2 || pt == 3)  //移动
			{
				// Paged bars go in front of the first loaded bar dated after the reference date,
				// or at the end if no bar is later. With bars for the 1st to the 10th and a
				// reference date of the 5th, the new bars go in at the index of the 6th.
				int insertIndex = _kLine.FindIndex(m => m.Date > date);
				if (insertIndex == -1)  //插入末尾
				{
					_kLine.AddRange(sourceKLine);
				}
				else
				{
					_kLine.InsertRange(insertIndex, sourceKLine);
				}
			}

			if (pt == 1) //全量
			{
				// A full load puts the new bars in front and then re-sorts by date, because the new
				// bars may overlap or precede the loaded ones; the stable sort keeps them first.
				_kLine.InsertRange(0, sourceKLine);
				_kLine = _kLine.OrderBy(m => m.Date).ToList();
			}
			// Deduplication relies on _kLine being sorted so that equal dates sit next to each
			// other; MergerData then rebuilds the plotted points from the cleaned list.
			RemoveDub(_kLine);
			MergerData();

			if (pt == 1)
			{
				Dispatcher.UIThread.Post(() =>
				{
					Default();
				});
			}
			// Full loads, pt 3 pages and moveToEnd requests pan the X axis by one unit and redraw.
			if (pt == 1 || pt == 3 || moveToEnd == true)
			{
				Dispatcher.UIThread.Post(() =>
				{
					if (PlotModel == null || PlotModel.DefaultXAxis == null) return;
					Avalonia.Vector avaloniaVector = new Avalonia.Vector(1, 0);
					PlotModel.DefaultXAxis.Pan(Avalonia.Point.Zero, avaloniaVector);
					refreshModel(false);
				});
			}
			else
			{
				if (pt == 2)
				{
					Dispatcher.UIThread.Post(() =>
					{
						if (PlotModel == null || PlotModel.DefaultXAxis == null) return;
						var axis = PlotModel.DefaultXAxis;
						// A pt 2 insert raises the index of every bar after the insertion point by
						// the number of new bars, so the pan distance is that count. The pan is
						// applied twice with a redraw after each, and then the price box is
						// recomputed.
						Avalonia.Vector avaloniaVector = new Avalonia.Vector(-sourceKLine.Count, 0);
						axis.Pan(Avalonia.Point.Zero, avaloniaVector);
						refreshModel(false, false);
						axis.Pan(Avalonia.Point.Zero, avaloniaVector);
						refreshModel(true);

						RefreshBoxie();
					});
				}
			}
		}
		/// <summary>
		/// 去重
		/// </summary>
		/// <param name="kLine"></param>
		private void RemoveDub(List<KLine> kLine)
		{
			// Walks from the end so that RemoveAt never shifts items not yet visited, and removes
			// a bar whose date equals its predecessor's, keeping the earlier one: dates [1, 2, 2,
			// 3] become [1, 2, 3]. A null entry stops the scan.
			for (int i = kLine.Count - 1; i >= 0; i--)
			{
				var _item = kLine[i];
				if (_item == null)
				{
					return;
				}
				if (i > 0)
				{
					if (_item.Date == kLine[i - 1].Date)
					{
						kLine.RemoveAt(i);
					}
				}
			}
		}
		/// <summary>
		/// 刷新箱体数据
		/// </summary>
		int refreshCount = 0;
		/// <summary>
		/// 刷新箱体
		/// </summary>
		private void RefreshBoxie()
		{
			refreshCount++;
			Dispatcher.UIThread.Post(() =>
			{
				// The scan waits for the UI thread and for a model holding more than four series.
				if (PlotModel == null || PlotModel.Series == null || PlotModel.Series.Count <= 4)
				{
					return;
				}
				double max = -1;
				double min = double.MaxValue;
				int maxFor = 0;
				int minFor = 0;

				// Finds the highest high and the lowest low among bars whose position plus one
				// lies between the first and last entries of _leftIndex, and records the position
				// of each. max starts at -1 and min at double.MaxValue, so the first bar in range
				// always replaces both.
				for (int i = 0; i < _hlocValues[0].Count; i++)
				{
					double _high = _hlocValues[0][i].Y;
					double _low = _hlocValues[1][i].Y;
					int _showCountIndex = (int)_hlocValues[0][i].X + 1;
					if (_showCountIndex >= (int)_leftIndex.First() && _showCountIndex <= (int)_leftIndex.Last())
					{
						if (_high > max)
						{
							max = _high;
							maxFor = _showCountIndex;
						}
						if (_low < min)
						{
							min = _low;
							minFor = _showCountIndex;
						}
					}
				}
				// The overload receives the box bounds and the positions where they occur.
				RefreshBoxie(max, min, maxFor, minFor);
			});
		}
		#endregion


		/// <summary>
		/// 全年价格
		/// </summary>
		private Dictionary<string, double> _yPrice = new Dictionary<string, double>();
		/// <summary>
		/// 合并数据
		/// </summary>
		private void MergerData()
		{
			// Rebuilds all plotted lists from _kLine under a lock on the list, so two merges that
			// both take this lock cannot interleave.
			lock (_kLine)
			{
				_hlocValues.Clear();
				List<Point> hValues = new();
				List<Point> lValues = new();
				List<Point> oValues = new();
				List<Point> cValues = new();
				List<double> leftIndex = new();
				_volumeValues.Clear();

				_hlocValues.Clear();
				_hlocValues.Add(hValues);
				_hlocValues.Add(lValues);
				_hlocValues.Add(oValues);
				_hlocValues.Add(cValues);

				// index counts only non-null bars, so positions stay contiguous past a null entry;
				// a bar's position is its X value in all four price lists, in the volume list and
				// in _leftIndex.
				int index = 0;
				foreach (var item in _kLine)
				{
					if (item == null)
						continue;

					hValues.Add(new Point(index, item.High));
					lValues.Add(new Point(index, item.Low));
					oValues.Add(new Point(index, item.Open));
					cValues.Add(new Point(index, item.Close));

					// _yPrice keeps the YClose of the first bar seen for each year and is never
					// overwritten or cleared, so with _kLine sorted it holds the earliest loaded
					// bar's YClose for each year.
					if (!_yPrice.ContainsKey(item.Date.Year.ToString()))
					{
						_yPrice.Add(item.Date.Year.ToString(), item.YClose);
					}

					_volumeValues.Add(new Point(index, item.Volume));
					leftIndex.Add(index);

					index++;
				}
				// _leftIndex is replaced only when at least one bar was found; an empty _kLine
				// leaves the previous positions in place.
				if (leftIndex.Count > 0)
				{
					_leftIndex.Clear();
					_leftIndex.AddRange(leftIndex);
				}
				// The volume peak and the position of its first occurrence: volumes [5, 9, 9] give
				// 9 at position 1; with no bars both are 0.
				_volumeMax = _volumeValues.Count > 0 ? _volumeValues.Max(m => m.Y) : 0;
				_volumeMaxFor = _volumeValues.Count > 0 ? (int)_volumeValues.FirstOrDefault(m => m.Y == _volumeMax).X: 0;
			}
		}
		/// <summary>
		/// 标刷新线条
		/// </summary>
		/// <param name="show"></param>
		protected override void refreshLine(Boolean show)
		{
			int index = showDatas.Count - 1;
			if (!show)
			{
				if (XMoveAXis.Position == XMoveAXis.Position)
					index = 1;
				else
					index = _leftIndex.LastOrDefault(m => (int)m <= hLineValue);
			}

			// flag tells whether index addresses an entry of showDatas; with show true, an
			// out-of-range index ends the method before any line is cleared.
			bool flag = index >= 0 && index < showDatas.Count;
			if (show && !flag)
			{
				return;
			}

			// Both crosshair lines take the highlight background colour.
			lineChartView.SetColor(XMoveChildChildLine.Color, (Avalonia.Media.Color)(_viewContext.Services.Resolve<UIResource>().HighlightBackgroundColor));
			lineChartView.SetColor(YMoveChildChildLine.Color, (Avalonia.Media.Color)(_viewContext.Services.Resolve<UIResource>().HighlightBackgroundColor));

			// Lines extend 0.2 past the visible X range on both sides, and the horizontal line
			// uses these same X bounds as its end points.
			double minimum = XMoveAXis.ActualMinimum - 0.2;
			double maximum = XMoveAXis.ActualMaximum + 0.2;
			XMoveChildLine.Points.Clear();
			YMoveChildLine.Points.Clear();

			double hValue = hLineValue;
			// While the K-line command is active and the mouse is over the plot, the crosshair
			// follows the mouse and snaps to half-unit bar edges; otherwise it is placed from
			// stored values or showDatas, and the tip panel is refreshed.
			if (CommandsWin.Instance.CommandKType == CommandType.KLine && PlotModel.IsMouseOver == true)
			{
				var p = _privotecPlot.InvertMouseControlPoint();

				// Left of hValue the line snaps to the lower half step: p.X = 3.2 gives 2.5 and
				// p.X = 3.7 gives 3.5, while p.X = 0.3 stays at 0 because start is not above 0.
				if (p.X < hValue)
				{
					double start=(int)p.X;
					if(p.X - start < 0.5)
					{
						if (start>0)
						{
							start -= 0.5;
						}
					}
					else
					{
						start += 0.5;
					}
					XMoveChildLine.Points.Add(new DataPoint(start, minimum));
					XMoveChildLine.Points.Add(new DataPoint(start, maximum));
				}
				else
				{
					// At or right of hValue the rule flips: p.X = 6.2 gives 6.5 and p.X = 6.7
					// gives 5.5.
					double end = (int)p.X;
					if (p.X - end < 0.5)
					{
						end += 0.5;
					}
					else
					{
						if(end>0)
						{
							end -= 0.5;
						}
					}
					XMoveChildLine.Points.Add(new DataPoint(end, minimum));
					XMoveChildLine.Points.Add(new DataPoint(end, maximum));
				}
				double y = p.Y;
				YMoveChildLine.Points.Add(new DataPoint(maximum, y));
				YMoveChildLine.Points.Add(new DataPoint(minimum, y));
			}
			else
			{
				// With show true, X is the showDatas entry minus one and Y is the matching
				// showValues entry mapped through the AxisIndex scale and offset; otherwise the
				// stored hLineValue and vLineValue are used.
				hValue = show ? ((int)showDatas[index] - 1) : hValue;
				XMoveChildLine.Points.Add(new DataPoint((hValue), minimum));
				XMoveChildLine.Points.Add(new DataPoint((hValue), maximum));

				double y = show ? showValues[index] * AxisIndex.PrivotecScale + AxisIndex.PrivotecOffset : vLineValue;
				YMoveChildLine.Points.Add(new DataPoint(maximum, y));
				YMoveChildLine.Points.Add(new DataPoint(minimum, y));

				// The tip panel is refreshed only in this branch, with the X position truncated to
				// an integer.
				reloadTipPanel((int)hValue);
			}			
		}

		/// <summary>
		/// 关联行情
		/// </summary>
		private void ReloadQuote()
		{
			RegisterHandler<SymbolQuote>(data =>
			{
				// Quotes for other names are ignored, as are a null name and any quote whose
				// Security is not a Privotec.Cbas.Security.
				if(data.Name != dataAcceptName)
					return;
				if (data.Name == null)
					return;
				if (data.Security is not Privotec.Cbas.Security security)
					return;
				
				var key = data.GetMessageKey();
				// Frequency is read from the view props under the quote's message key and also
				// sets the rate of the recall scheduled below.
				var frequency = _viewContext.Props("News", key).Get<Int32>("Frequency");
				// The first delegate turns a queued item into a (session, bar, packet) tuple,
				// either by converting a SymbolQuote's packet to a local bar or by unpacking a
				// ViewCommandData. Any other item, or a quote without data, yields null, which the
				// second delegate skips.
				var count = quoteWorker.TryEnqueue(data.Name, 1000, (item) =>
				{
					if (item is SymbolQuote item1)
					{
						var datapkts = item1.Data;
						if (datapkts == null)
							return null;

						var history = new List<IDataPakt>
						{
							datapkts
						};
						var historyKLineConvert = new HistoryKLineConvert();
						var (kLines, session, increment) = historyKLineConvert.ConvertToLocalKLine(history);
						return (session, kLine: kLines.FirstOrDefault(), pkt: datapkts.FirstOrDefault());

					}
					else if (item is ViewCommandData viewCommandData)
					{
						return (viewCommandData.Data!.Session, viewCommandData.Data!.KLine, (Privotec.Api.Quotes.DataPakts.QDPMarketQuote)viewCommandData.Data!.Pkt!);
					}
					return null;
				}, (trans) =>
				{
					if (trans == null)
						return;
					var (session, sKLine, pkt) = trans.Value;
					// The bar update is posted to the UI thread, where the chart and tip code also
					// read _kLine.
					Dispatcher.UIThread.Post(() =>
					{
						try
						{
							// Nothing happens until a first page is loaded.
							if (sKLine != null && _kLine.Count > 0)
							{
								KLine _kline = new KLine()
								{
									Close = sKLine.Close,
									Date = sKLine.Date,
									High = sKLine.High,
									Low = sKLine.Low,
									Open = sKLine.Open,
									Volume = sKLine.Volume,
									YClose = sKLine.YClose,
								};
								// A live bar dated the same as the last loaded bar replaces it; a
								// bar with any other date is appended.
								if (sKLine.Date == _kLine.Last().Date)
								{
									_kLine.RemoveAt(_kLine.Count - 1);
								}
								_kLine.Add(_kline);

								// Plotted lists are rebuilt only while the K-line command is
								// active; otherwise only _kLine changes, and the next merge picks
								// it up.
								if (CommandsWin.Instance.CommandKType == CommandType.KLine)
								{
									MergerData();
								}
							}
						}
						catch (Exception exc)
						{
							Debug.Assert(false, "SonChart 更新时间线异常" + exc.Message, exc.StackTrace);
						}
					});
				});
				// A returned count of 2 or more asserts in debug builds, as a hint to lower the
				// quote frequency.
				if (count >= 2)
				{
					Debug.Assert(false, $"Strategy Quote 建议降频: {count}");
				}
				// Cancelling first leaves one pending one-shot recall under this key, rescheduled
				// with each quote at the configured rate.
				Recaller.CancelRecall("SecurityKLineChart.Curve.Update");
				Recaller.Recall("SecurityKLineChart.Curve.Update", new Messages(data, "quote", frequency)
				{
					JustOnce = true,
					Rate = frequency,
				});
			});
		}

		/// <summary>
		/// 关联交易
		/// </summary>
		private void ReloadTrade()
		{
			_viewContext.Events().Outline<OrderStatusFeed>().Subscribe((data) =>
			{
				if (data == null) return;
				// Only live buy-side orders get a marker: executed, cancelled and sell orders are
				// ignored, as are feeds that lack a security, direction, status or price.
				if (data.Security == null || data.Direction == null) return;
				if (data.OrderStatus == null) return;
				if (data.QuotePrice == null) return;
				if ((Int32)data.OrderStatus == (Int32)Privotec.Cbas.Trades.OrderStatus.StatusType.Executed ||
					(Int32)data.OrderStatus == (Int32)Privotec.Cbas.Trades.OrderStatus.StatusType.Canceled ||
					(Int32)data.Direction == (Int32)Privotec.Cbas.Trades.Direction.Sell)
					return;
				// Each order id is recorded once in mWorkingOrderInfo; later feeds for the same
				// order leave the stored entry as it is.
				if (mWorkingOrderInfo.ContainsKey(data.OrderID!) == false)
				{
					mWorkingOrderInfo.Add(data.OrderID!, data);
				}
				Dispatcher.UIThread.Post(() =>
				{
					PointAnnotation crossLine;
					// A marker and a quote line are created only for the first feed of an order;
					// later feeds only rewrite the marker text.
					if (_entrustLines.Values.Any(m => m.OrderID == data.OrderID) == false)
					{
						quote_V.Security = data.Security;
						quote_V.Amount = (double)_quoteClient!.GetQuote(data.Security).LastPx;
						// If QuotePrice does not parse, result stays 0 and the marker sits at
						// price 0.
						Boolean done = double.TryParse(data.QuotePrice, out double result);
						var text = _securities!.First().TickPriceString(result);
						quote_V.Price = text;

						// The marker is an unstroked circle of size 5 at the order price, drawn
						// above the series, red for buys and green otherwise.
						crossLine = new PointAnnotation()
						{
							Layer = AnnotationLayer.AboveSeries,
							Tag = "Entrust",
							Stroke = new OxyColor(),
							StrokeThickness = 0,
							X = 0,
							Y = result,
							TextMargin = 0,
							TextVerticalAlignment = OxyPlot.VerticalAlignment.Middle,
							TextHorizontalAlignment = OxyPlot.HorizontalAlignment.Center,
							Text = quote_V.RenderAsString(),
							Shape = MarkerType.Circle,
							Size = 5,
							Fill = data.Direction == Privotec.Cbas.Trades.Direction.Buy ? OxyColors.Red : OxyColors.Green,
						};
						// Quote line kind 1 marks a buy order and kind 4 any other direction; the
						// annotation is the key that links the marker to its line.
						QuoteLine quoteLine = quoteLineHandler.AddQuoteLine((Int64)data.Security!.SecurityID, (Int64)data.OrderID!, data.Direction == Privotec.Cbas.Trades.Direction.Buy ? 1 : 4,
							quote_V);
						_entrustLines.Add(crossLine, quoteLine);
					}
					quote_V.Security = data.Security;
					quote_V.Amount = (double)_quoteClient!.GetQuote(data.Security).LastPx;
					double.TryParse(data.QuotePrice, out double price);
					quote_V.Price = _securities!.First().TickPriceString(price);
					PointAnnotation annotation = _entrustLines.First(m => m.Value.OrderID == data.OrderID).Key;
					annotation.Text = quote_V.RenderAsString();
					RefreshTag(PlotModel);
					refreshModel(false);
				});	
			});

			_viewContext.Events().Outline<PosEmergentArrival>().Subscribe(data =>
			{
				// Position feeds without a security code are ignored; one quote line is kept for
				// each pair of account and security.
				if (data.SecurityCode == null) return;
				Dispatcher.UIThread.Post(() =>
				{
					if (_holdLines.Values.Any(m => m.AccountID == data.StockHolderID && m.SecurityID == data.SecurityID) == false)
					{
						// A new position line starts at the last traded price of the first
						// security in _securities; its key in _holdLines is its security and account.
						quote_V.Security = _securities!.First();
						quote_V.Amount = (double)_quoteClient!.GetQuote(_securities!.First()).LastPx;
						double current = (double)_quoteClient.GetQuote(_securities!.First()).LastPx;
						var text = _securities!.First().TickPriceString(current);
						quote_V.Price = text;

						QuoteLine quoteLine = quoteLineHandler.AddQuoteLine((Int64)data.SecurityID!, (Int64)data.StockHolderID!, 2,
							quote_V);
						_holdLines.Add(((Int64)data.SecurityID!, (Int64)data.StockHolderID!), quoteLine);
					}
					// Every feed, new or repeated, sets the line's price to the reported Amount,
					// or 0 when it is absent, and refreshes the line.
					QuoteLine annotation = _holdLines.First(m => m.Value.AccountID == data.StockHolderID && m.Value.SecurityID == data.SecurityID).Value;
					annotation.QuoteV.Price = data.Amount ?? 0;
					annotation.UpdateQuoteVCurrent();
					RefreshTag(PlotModel);
					refreshModel(false);
				});
			});
		}


		/// <summary>
		/// 重新加载刻度标签和提示框
		/// </summary>
		/// <param name="x"></param>
		private void reloadTipPanel(int x)
		{
			// Nothing is shown before any bar has been merged.
			if (this._leftIndex.Count == 0)
				return;

			// The hover panel is created once and registered with lineChartView under the
			// CurrentChart slot; later calls only replace its children.
			if (_hoverView == null)
			{
				_hoverView = new StackPanel()
				{
				};
				this.lineChartView.AddElement((int)TypeHoverView.CurrentChart, _hoverView);
			}
			_hoverView.Children.Clear();

			// The bar position is x - 1; in K-line command mode the truncated mouse X is used
			// instead.
			double x_ = x - 1;
			if (CommandsWin.Instance.CommandKType == CommandType.KLine)
			{
				var p = _privotecPlot.InvertMouseControlPoint();
				x_ = (int)p.X;
			}

			// The bar is found by comparing Date.File(), truncated to an int, with that position;
			// when no bar matches, a single error label is shown in place of the tip.
			var _x_ = _kLine.FirstOrDefault(m => (int)m.Date.File() == (int)x_);
			if (_x_ == null)
			{
				TextBlock x_TextBlock = new TextBlock()
				{
					Text = "日期获取失败",
					FontSize = 12,
					Height = 30,
					VerticalAlignment = global::Avalonia.Layout.VerticalAlignment.Center,
					HorizontalAlignment = global::Avalonia.Layout.HorizontalAlignment.Center,
					Background = new global::Avalonia.Media.SolidColorBrush((_viewContext.Services.Resolve<UIResource>().HighlightBackgroundColor)),
					Foreground = new global::Avalonia.Media.SolidColorBrush((_viewContext.Services.Resolve<UIResource>().DangerFillColor)),
				};
				_hoverView.Children.Add(x_TextBlock);
				return;
			}
			DateTime _x = _x_.Date;
			var year = _x.Year;
			string __x = _x.ToString("yyyy/MM/dd");
			// The reference price is the stored YClose for the bar's year, or the first loaded
			// bar's YClose when that year is missing.
			if (!_yPrice.TryGetValue(year.ToString(), out double _priceY))
			{
				_priceY = _kLine.First().YClose;
			}
			// Each row tuple holds a key, a label, the value rounded to 2 places, an integer
			// delta, a glyph chosen by the delta's sign, an optional direction and a colour
			// string.
			Dictionary<int, Dictionary<string, object?>> ValueInfos = new Dictionary<int, Dictionary<string, object?>>();
			ValueInfos.Add(0, new Dictionary<string, object?>()
			{
				["time"] = __x,
				["data"] = new List<(int, string?, decimal?, int?, string?, DrabeTia.UI.Avalonia.Rendering.HorizontalDirection?, string?)>()
			});
			
			var high = _x_.High;
			var low = _x_.Low;
			var ValueInfos2 = ValueInfos[0].ContainsKey("data") ? ((ValueInfos[0]["data"] as List<(int, string?, decimal?, int?, string?, DrabeTia.UI.Avalonia.Rendering.HorizontalDirection?, string?)>) ?? new List<(int, string?, decimal?, int?, string?, DrabeTia.UI.Avalonia.Rendering.HorizontalDirection?, string?)>()) : new List<(int, string?, decimal?, int?, string?, DrabeTia.UI.Avalonia.Rendering.HorizontalDirection?, string?)>();
			ValueInfos[0]["data"] = ValueInfos2;


			ValueInfos2.Add((0, "开盘："
			, (decimal?)Math.Round(_x_.Open, 2),
			(int?)_x_.Date.Hsv(_priceY), (((Int64)((_x_.Date.Hsv(_priceY)))) >= (0L) ? "┇" : "┊"), null, "#fff"));
			// For high and low the delta is Date.Hsv(0) minus the price; a non-negative delta
			// picks the up arrow and up colour, and a negative one the down arrow and down colour.
			ValueInfos2.Add((0, "最高："
			, (decimal?)Math.Round(high, 2),
			(int?)(_x_.Date.Hsv(0) - high), (((Int64)((_x_.Date.Hsv(0) - high))) >= (0L) ? "↑" : "↓"), DrabeTia.UI.Avalonia.Rendering.HorizontalDirection.Left, (((Int64)((_x_.Date.Hsv(0) - high))) >= (0L) ? _viewContext.Services.Resolve<UIResource>().NumberUpColor! : _viewContext.Services.Resolve<UIResource>().NumberDownColor)));
			ValueInfos2.Add((0, "最低："
			, (decimal?)Math.Round(low, 2),
			(int?)(_x_.Date.Hsv(0) - low), (((Int64)((_x_.Date.Hsv(0) - low))) >= (0L) ? "↑" : "↓"), DrabeTia.UI.Avalonia.Rendering.HorizontalDirection.Left, (((Int64)((_x_.Date.Hsv(0) - low))) >= (0L) ? _viewContext.Services.Resolve<UIResource>().NumberUpColor : _viewContext.Services.Resolve<UIResource>().NumberDownColor)));
			ValueInfos2.Add((0, "收盘："
			, (decimal?)Math.Round(_x_.Close, 2),
			(int?)_x_.Date.Hsv(low), (((Int64)((_x_.Date.Hsv(low)))) >= (0L) ? "┇" : "┊"), null, "#fff"));
			// Volume is shown divided by 100 and carries no delta, glyph or direction.
			ValueInfos2.Add((0, "成交量："
			, (decimal?)Math.Round(_x_.Volume / 100, 2),
			null, null, null, "#fff"));
			ValueInfos[0]["data"] = ValueInfos2;

			var _stackPanel = new StackPanel();
			if (ValueInfos is not null && ValueInfos.Count == 0)
			{
				_stackPanel.IsVisible = false;
				return;
			}
			foreach (var panel in ValueInfos)
			{
				_stackPanel.IsVisible = true;
				var _data__ = panel.Value["data"] is List<(int, string?, decimal?, int?, string?, DrabeTia.UI.Avalonia.Rendering.HorizontalDirection?, string?)> __data ? __data : new List<(int, string?, decimal?, int?, string?, DrabeTia.UI.Avalonia.Rendering.HorizontalDirection?, string?)>();
				// A time row is inserted at the top of each group before the rows are rendered.
				_data__.Insert(0, (panel.Key,
				$"时间：{panel.Value["time"]}",
				null, null, null, null, "#fff"));
				// Each row becomes a label, a colon, the value and a delta text; the delta with
				// its glyph appears only when it is non-zero, and a row without a colour falls
				// back to LineNormalColor.
				foreach (var _p in _data__)
				{
					var _panel = new StackPanel();
					_panel.Orientation = global::Avalonia.Layout.Orientation.Horizontal;
					_panel.Children.Add(new TextBlock()
					{
						Foreground = new global::Avalonia.Media.SolidColorBrush(global::Avalonia.Media.Color.Parse(_p.Item7 ?? (string)_viewContext.Services.Resolve<UIResource>().LineNormalColor)),
						FontSize = 10d,
						Text = _p.Item2,
						VerticalAlignment = global::Avalonia.Layout.VerticalAlignment.Center,
					});

					_panel.Children.Add(new TextBlock()
					{
						Foreground = new global::Avalonia.Media.SolidColorBrush(global::Avalonia.Media.Color.Parse(_p.Item7 ?? (string)_viewContext.Services.Resolve<UIResource>().LineNormalColor)),
						FontSize = 10d,
						Text = ":",
						VerticalAlignment = global::Avalonia.Layout.VerticalAlignment.Center,
					});

					_panel.Children.Add(new TextBlock()
					{
						Foreground = new global::Avalonia.Media.SolidColorBrush(global::Avalonia.Media.Color.Parse(_p.Item7 ?? (string)_viewContext.Services.Resolve<UIResource>().LineNormalColor)),
						FontSize = 10d,
						Text = $"{_p.Item3}",
						VerticalAlignment = global::Avalonia.Layout.VerticalAlignment.Center,
					});

					_panel.Children.Add(new TextBlock()
					{
						Foreground = new global::Avalonia.Media.SolidColorBrush(global::Avalonia.Media.Color.Parse(_p.Item7 ?? (string)_viewContext.Services.Resolve<UIResource>().LineNormalColor)),
						FontSize = 10d,
						Text = (int)(_p.Item4 ?? 0) != 0 ? $"{_p.Item4} ({_p.Item5})" : null,
						VerticalAlignment = global::Avalonia.Layout.VerticalAlignment.Center,
					});

					_stackPanel.Children.Add(_panel);
				}
			}

			this._hoverView.Children.Add(_stackPanel);
		}


		/// <summary>
		/// 索引格式化值
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		string AxisIndexFormatValue(int index)
		{
			// Time-axis index labels are formatted as month/day through KLine.
			return KLine(index, dateFormat: "MM/dd");
		}


		/// <summary>
		/// 是否显示鼠标位置
		/// </summary>
		/// <returns></returns>
		public Boolean ShouldShowMouse()
		{
			// True only while the K-line command is active and the mouse is over the plot.
			Boolean flag1 = CommandsWin.Instance.CommandKType == CommandType.KLine;
			if (!flag1)
				return false;

			Boolean flag2 = PlotModel.IsMouseOver;
			if (!flag2)
				return false;

			return true;
		}

		/// <summary>
		/// 提示项模板
		/// </summary>
		/// <param name="alignBottom">是否整体底部对齐</param>
		/// <returns></returns>
		private FuncDataTemplate<object> CreateTipItemTemplate(Boolean alignBottom)
		{
			// Each item gets a fresh tip row built with the same alignment.
			return new FuncDataTemplate<object>((item, scope) => CreateTipItem(alignBottom));
		}

		/// <summary>
		/// 提示项视图：名称、冒号、内容、箭头
		/// </summary>
		/// <param name="alignBottom">是否整体底部对齐</param>
		/// <returns></returns>
		private Control CreateTipItem(Boolean alignBottom)
		{
			// The chosen alignment applies to the name, colon and content; the arrow is always
			// bottom aligned and uses a smaller font.
			var alignment = alignBottom ? global::Avalonia.Layout.VerticalAlignment.Bottom : global::Avalonia.Layout.VerticalAlignment.Stretch;

			// The row binds to the IsVisible, Name, Content, Arrow and Brush values of the item it
			// shows.
			var panel = new StackPanel()
			{
				[!Visual.IsVisibleProperty] = new Binding("IsVisible"),
				Orientation = global::Avalonia.Layout.Orientation.Horizontal,
				Margin = new Thickness(4, 0, 4, 0),
				VerticalAlignment = alignment,
			};

			panel.Children.Add(new TextBlock()
			{
				[!TextBlock.TextProperty] = new Binding("Name"),
				[!TextBlock.ForegroundProperty] = new Binding("Brush"),
				VerticalAlignment = alignment,
			});

			panel.Children.Add(new TextBlock()
			{
				Text = ":",
				[!TextBlock.ForegroundProperty] = new Binding("Brush"),
				VerticalAlignment = alignment,
			});

			panel.Children.Add(new TextBlock()
			{
				[!TextBlock.TextProperty] = new Binding("Content"),
				[!TextBlock.ForegroundProperty] = new Binding("Brush"),
				VerticalAlignment = alignment,
			});

			// The arrow's colour comes from the same Arrow value, passed through the
			// ArrowColorConver_C resource.
			panel.Children.Add(new TextBlock()
			{
				[!TextBlock.TextProperty] = new Binding("Arrow"),
				[!TextBlock.ForegroundProperty] = new Binding("Arrow")
				{
					Converter = this.FindResource("ArrowColorConver_C") as IValueConverter,
				},
				VerticalAlignment = global::Avalonia.Layout.VerticalAlignment.Bottom,
				FontSize = 10d,
			});

			return panel;
		}

		/// <summary>
		/// 提示项横向排列面板
		/// </summary>
		/// <returns></returns>
		private static FuncTemplate<Panel?> CreateTipItemsPanel()
		{
			// Tip rows are laid out left to right.
			return new FuncTemplate<Panel?>(() => new StackPanel()
			{
				Orientation = global::Avalonia.Layout.Orientation.Horizontal,
			});
		}
	}
}
