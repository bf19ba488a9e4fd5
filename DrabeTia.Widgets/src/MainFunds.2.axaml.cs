/*
 * Turns a quote snapshot of per-order-size buy and sell amounts into four inflow/outflow rows, an
 * eight-slice pie and a hover tooltip. Assigning MainFundDatas through the Avalonia direct
 * property builds the rows and sets LstInOutflows. That setter calls RecalPercentageAndVolume,
 * which totals the flows, picks colors and builds new PieItem slices through ExtractFromInOutflow,
 * and then the plot is invalidated. Pointer moves over the border hit-test the pie series and
 * place the tooltip by the slice under the pointer. The color and brush dictionaries are filled in
 * the constructor and must hold every key these methods build.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using CefNetApp;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Common.AsyncTasks;
using DrabeTia.Glue;
using DrabeTia.Glue.Models;
using DrabeTia.Resources.Consts;
using DrabeTia.Resources.Res;
using DrabeTia.UI.Avalonia.Avaloina;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util.Tools;
using DrabeTia.Widgets.Util;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DrabeTia.Widgets
{
	public class MainFunds : PrivotecControl
	{
		#region 固定属性

		/// <summary>
		/// Keyed "MainFundColor.Chart.In1" to "In4", "Out1" to "Out4" and "Bad"; keys built
		/// elsewhere in this class must match exactly or the dictionary indexer throws.
		/// </summary>
		private readonly Dictionary<string, Color> _colors;
		private readonly Dictionary<string, Brush> _brushs;

		private double _totalInflow;
		private double _totalOutflow;
		private double _totalFlow;
		private double _maxNetFlow;

		private double _mainInflow;
		private double _mainOutflow;

		/// <summary>
		/// True when summed inflow plus outflow is zero or less; slices then turn gray and get
		/// placeholder values instead of real shares.
		/// </summary>
		private bool _isBadRequest;

		private Border borderCanvas;
		private Canvas canvas;
		private OxyPlot.Avalonia.Plot piePlot;
		private OxyPlot.Avalonia.PieSeries pie;
		private Border toolTip;

		#endregion 固定属性

		#region 绑定属性

		public MainFundData MainFundDatas {
			get;
			set;
		}

		public double TotalInflow {
			get => _totalInflow;
			set {
				// The dependent names are raised after every assignment, even when
				// RaiseAndSetIfChanged found the value unchanged.
				RaiseAndSetIfChanged(ref _totalInflow, value);
				RaisePropertyChanged(nameof(TotalNetflow));
				RaisePropertyChanged(nameof(NetflowColor));
			}
		}

		public double TotalOutflow {
			get => _totalOutflow;
			set {
				RaiseAndSetIfChanged(ref _totalOutflow, value);
				RaisePropertyChanged(nameof(TotalNetflow));
				RaisePropertyChanged(nameof(NetflowColor));
			}
		}

		public double TotalFlow {
			get => _totalFlow;
			set => RaiseAndSetIfChanged(ref _totalFlow, value);
		}

		public double MaxNetFlow {
			get => _maxNetFlow;
			set => RaiseAndSetIfChanged(ref _maxNetFlow, value);
		}

		public double TotalNetflow => _totalInflow - _totalOutflow;

		public double MainInflow {
			get => _mainInflow;
			set {
				RaiseAndSetIfChanged(ref _mainInflow, value);
				RaisePropertyChanged(nameof(MainNetflow));
				RaisePropertyChanged(nameof(NetflowColor));
			}
		}

		public double MainOutflow {
			get => _mainOutflow;
			set {
				RaiseAndSetIfChanged(ref _mainOutflow, value);
				RaisePropertyChanged(nameof(MainNetflow));
				RaisePropertyChanged(nameof(NetflowColor));
			}
		}

		public double MainNetflow => _mainInflow - _mainOutflow;

		/// <summary>
		/// Depends only on the main-force net flow: zero or positive picks the In1 brush, negative
		/// the Out1 brush.
		/// </summary>
		public Brush NetflowColor {
			get => (_mainInflow - _mainOutflow >= 0) ? _brushs["MainFundBrush.Chart.In1"] : _brushs["MainFundBrush.Chart.Out1"];
		}

		private ObservableCollection<InOutflow> _lstInOutflows;

		/// <summary>
		/// Only a new collection reference triggers a recompute; adding to or editing items in the
		/// current collection does not.
		/// </summary>
		public ObservableCollection<InOutflow> LstInOutflows {
			get => _lstInOutflows;
			set {
				if (_lstInOutflows != value) {
					_lstInOutflows = value;
					RaisePropertyChanged(nameof(LstInOutflows));
					RecalPercentageAndVolume();
				}
			}
		}

		/// <summary>
		/// The slice under the pointer; RecalPercentageAndVolume swaps it for the rebuilt slice
		/// with the same Name so the tooltip keeps following it after new data.
		/// </summary>
		private PieItem _currentPiece;

		public PieItem CurrentPiece {
			get => _currentPiece;
			set => RaiseAndSetIfChanged(ref _currentPiece, value);
		}

		private Point _tipPos = new Point(0, 0);

		public Point TipPos {
			get => _tipPos;
			set => RaiseAndSetIfChanged(ref _tipPos, value);
		}

		private bool _showTip = false;

		public bool ShowTip {
			get => _showTip;
			set => RaiseAndSetIfChanged(ref _showTip, value);
		}

		private ObservableCollection<PieItem> _lstPiePercentage;

		public ObservableCollection<PieItem> LstPiePercentage {
			get => _lstPiePercentage;
			set => RaiseAndSetIfChanged(ref _lstPiePercentage, value);
		}

		#endregion 绑定属性

		/// <summary>
		/// Totals are set first because ExtractFromInOutflow reads _totalInflow, _totalOutflow,
		/// _totalFlow and _isBadRequest. Inflow slices go in row order and outflow slices in
		/// reverse, so four rows give In1..In4 then Out4..Out1, with the first row's slices at
		/// indexes 0 and 7.
		/// </summary>
		public void RecalPercentageAndVolume()
		{
			var lstPieItems = new ObservableCollection<PieItem>();
			double in_volume = 0, out_volume = 0, maxNetflow = 0;
			foreach (var item in LstInOutflows) {
				in_volume += item.Inflow;
				out_volume += item.Outflow;
				// Keeps the largest absolute net flow: nets 30, -120, 45, 10 give 120.
				maxNetflow = Math.Abs(item.Netflow) > maxNetflow ? Math.Abs(item.Netflow) : maxNetflow;
			}
			TotalInflow = in_volume;
			TotalOutflow = out_volume;
			TotalFlow = in_volume + out_volume;
			MaxNetFlow = maxNetflow;
			_isBadRequest = _totalFlow <= 0;
			for (var i = 0; i < LstInOutflows.Count; i++) {
				var item = LstInOutflows[i];

				var pieItem = ExtractFromInOutflow(item, FlowDirectory.In);
				// Row i takes shade In{i+1}, so the first row gets In1, which the constructor
				// mapped to Color.Red7.
				var colorVA = _colors[$"MainFundColor.Chart.{FlowDirectory.In.ToString()}{i + 1}"];
				var colorRaw = _isBadRequest ? _colors["MainFundColor.Chart.Bad"] : colorVA;
				pieItem.Color = OxyPlot.OxyColor.FromArgb(colorRaw.A, colorRaw.R, colorRaw.G, colorRaw.B);
				pieItem.Brush = _brushs["MainFundBrush.Chart.In1"];
				// The row's own color uses its shade, while the slice Brush above is always the
				// In1 brush.
				LstInOutflows[i].InflowColor = (SolidColorBrush)_brushs[$"MainFundBrush.Chart.{FlowDirectory.In.ToString()}{i + 1}"];
				lstPieItems.Add(pieItem);

				if (CurrentPiece != null && pieItem.Name == CurrentPiece.Name) {
					CurrentPiece = pieItem;
				}
			}
			for (var i = LstInOutflows.Count - 1; i >= 0; i--) {
				var item = LstInOutflows[i];

				var pieItem = ExtractFromInOutflow(item, FlowDirectory.Out);
				var colorVA = _colors[$"MainFundColor.Chart.{FlowDirectory.Out.ToString()}{i + 1}"];
				var colorRaw = _isBadRequest ? _colors["MainFundColor.Chart.Bad"] : colorVA;
				pieItem.Color = OxyPlot.OxyColor.FromArgb(colorRaw.A, colorRaw.R, colorRaw.G, colorRaw.B);
				pieItem.Brush = _brushs["MainFundBrush.Chart.Out1"];
				LstInOutflows[i].OutflowColor = (SolidColorBrush)_brushs[$"MainFundBrush.Chart.{FlowDirectory.Out.ToString()}{i + 1}"];
				// The row with the largest absolute net gets 80; with MaxNetFlow 250, a net of -90
				// gives 28.8, which this rounding mode raises to 29.
				LstInOutflows[i].BarLength = MaxNetFlow > 0 ? Math.Round((80 * Math.Abs(LstInOutflows[i].Netflow) / MaxNetFlow), MidpointRounding.ToPositiveInfinity) : 0;

				lstPieItems.Add(pieItem);

				if (CurrentPiece != null && pieItem.Name == CurrentPiece.Name) {
					CurrentPiece = pieItem;
				}
			}

			// Placeholder values gave every slice a PiePercent of 100; the first and last slices
			// are overwritten to 50. Relies on exactly eight slices.
			if (_isBadRequest) {
				lstPieItems[0].ActualPercent = 50;
				lstPieItems[0].PiePercent = 50;
				lstPieItems[7].ActualPercent = 50;
				lstPieItems[7].PiePercent = 50;
			}

			LstPiePercentage = lstPieItems;
		}

		/// <summary>
		/// ActualPercent is the share of all flow in both directions; PiePercent is the share
		/// within its own direction scaled to 50, so each direction fills half. Inflow 300, outflow
		/// 100, row inflow 120: ActualPercent 30, PiePercent 20, Label "30%".
		/// </summary>
		public PieItem ExtractFromInOutflow(InOutflow inOutflow, FlowDirectory directory)
		{
			var flow = (directory == FlowDirectory.In) ? inOutflow.Inflow : inOutflow.Outflow;
			var totalFlow = (directory == FlowDirectory.In) ? _totalInflow : _totalOutflow;
			var inout = (directory == FlowDirectory.In) ? "流入" : "流出";

			// Placeholder values stand in for a zero direction total; Label stays unset in this
			// case.
			if (_isBadRequest) {
				totalFlow = 1;
				flow = 2;
			}

			var pieItem = new PieItem();
			pieItem.Name = inout + inOutflow.Name;
			pieItem.Flow = flow;
			pieItem.ActualPercent = (flow / _totalFlow) * 100;
			pieItem.PiePercent = (flow / totalFlow) * 50;
			if (!_isBadRequest) {
				// Slices under 5.5 percent of total flow get an empty label.
				pieItem.Label = pieItem.ActualPercent >= 5.5 ? pieItem.ActualPercent.ToString("f0") + "%" : "";
			}
			return pieItem;
		}

		public MainFunds()
		{
			var colors = new Dictionary<string, Color>();
			var brushs = new Dictionary<string, Brush>();
			// Index i maps In{i} and Out{i} to resource shade 8 - i, so In1 uses Red7 and In4 uses
			// Red4, likewise Green for outflow.
			for (int i = 1; i <= 4; i++) {
				var key = $"MainFundColor.Chart.In{i}";
				var color = (Color)Avalonia.Application.Current.FindResource($"Color.Red{8 - i}");
				colors.Add(key, color);

				key = $"MainFundColor.Chart.Out{i}";
				color = (Color)Avalonia.Application.Current.FindResource($"Color.Green{8 - i}");
				colors.Add(key, color);

				key = $"MainFundBrush.Chart.In{i}";
				var brush = (Brush)Avalonia.Application.Current.FindResource($"Brush.Red{8 - i}");
				brushs.Add(key, brush);

				key = $"MainFundBrush.Chart.Out{i}";
				brush = (Brush)Avalonia.Application.Current.FindResource($"Brush.Green{8 - i}");
				brushs.Add(key, brush);
			}
#pragma warning disable CA1303 // 请不要将文本作为本地化参数传递
			var gray = (Color)Avalonia.Application.Current.FindResource($"Color.Gray6");
			colors.Add($"MainFundColor.Chart.Bad", gray);
#pragma warning restore CA1303 // 请不要将文本作为本地化参数传递

			_colors = colors;
			_brushs = brushs;
			InitializeComponent();

			// Attached after InitializeComponent because borderCanvas is only looked up there.
			borderCanvas.PointerMoved += CanvasPointerMoved;
		}

		private void InitializeComponent()
		{
			AvaloniaXamlLoader.Load(this);
			borderCanvas = this.FindControl<Border>("borderCanvas");
			canvas = this.FindControl<Canvas>("canvas");
			piePlot = this.FindControl<OxyPlot.Avalonia.Plot>("piePlot");
			pie = this.FindControl<OxyPlot.Avalonia.PieSeries>("pie");
			toolTip = this.FindControl<Border>("tooltip");
		}

		private void CanvasPointerMoved(object sender, PointerEventArgs args)
		{
			var movedPoint = args.GetPosition(piePlot);
			// Position is relative to the plot, so negative coordinates mean the pointer is on the
			// border left of or above the plot.
			if (movedPoint.X < 0 || movedPoint.Y < 0) {
				ShowTip = false;
				CurrentPiece = null;
				return;
			}
			var hitarg = new OxyPlot.HitTestArguments(new OxyPlot.ScreenPoint(movedPoint.X, movedPoint.Y), 0);
			var result = pie.InternalSeries.HitTest(hitarg);
			if (result == null) {
				ShowTip = false;
				CurrentPiece = null;
				return;
			}

			// Runs only when the slice changes, so moving within one slice leaves the tooltip
			// where it first appeared.
			if (CurrentPiece != result.Item) {
				// 第一次触发时打cbas
				if (CurrentPiece == null) {
					PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput()
					{ Left_value = CbasUserInput.CLICK, }, "盘口", "资金", "资金饼图tip");
				}
				var aim = args.GetPosition(canvas);
				var pieItem = result.Item as PieItem;
				// The gray placeholder pie still hit-tests, but with no total flow the tooltip
				// stays hidden.
				ShowTip = TotalFlow > 0;
				CurrentPiece = pieItem;
				// Estimated from text length: 14 per name character, 8 per digit of the rounded
				// flow, plus 16; a 5-character name with flow 1234 gives 118.
				var tipWidth = pieItem.Name.Length * 14 + pieItem.Flow.ToString("f0").Length * 8 + 16;
				var lineWidth = canvas.Bounds.Width;
				// Offsets the tip 15 right of the pointer but keeps it inside the canvas: width
				// 300, pointer x 250, tip 118 gives min(265, 182) = 182.
				var aimX = Math.Min(aim.X + 15, lineWidth - tipWidth);
				var tipHeight = toolTip.Height;
				var lineHeight = canvas.Bounds.Height;
				var aimY = Math.Min(aim.Y + 15, lineHeight - tipHeight);
				TipPos = new Point(aimX, aimY);
			}
		}


		#region avalonia

		public static readonly DirectProperty<MainFunds, MainFundData> MainFundDatasProperty =
			AvaloniaProperty.RegisterDirect<MainFunds, MainFundData>("MainFundDatasProperty", component => component.MainFundDatas, (component, maindata) => {
				// Null data, or data whose IsHSAB is false, is ignored and the previous display
				// stays.
				if (maindata != null && maindata.IsHSAB) {
					component.MainFundDatas = maindata;
					var mainFundDatas = maindata.MainFundDatas;

					var amount = mainFundDatas[QuoteFields.transaction_amount];
					// A NaN amount counts as zero before the smallest class is derived from it.
					if (double.IsNaN(amount)) {
						amount = 0;
					}
					var bigin = mainFundDatas[QuoteFields.BIGBUYMONEY1] + mainFundDatas[QuoteFields.P_BIGBUYMONEY1];
					var bigout = mainFundDatas[QuoteFields.BIGSELLMONEY1] + mainFundDatas[QuoteFields.P_BIGSELLMONEY1];

					var medin = mainFundDatas[QuoteFields.BIGBUYMONEY2] + mainFundDatas[QuoteFields.P_BIGBUYMONEY2];
					var medout = mainFundDatas[QuoteFields.BIGSELLMONEY2] + mainFundDatas[QuoteFields.P_BIGSELLMONEY2];

					var smallin = mainFundDatas[QuoteFields.BIGBUYMONEY3] + mainFundDatas[QuoteFields.P_BIGBUYMONEY3];
					var smallout = mainFundDatas[QuoteFields.BIGSELLMONEY3] + mainFundDatas[QuoteFields.P_BIGSELLMONEY3];

					// The smallest class is the remainder, total amount minus the three larger
					// classes, computed separately for buying and selling.
					var minin = amount - bigin - medin - smallin;
					var minout = amount - bigout - medout - smallout;

					var items = new ObservableCollection<InOutflow>();
					// Amounts are divided by 10000 before they reach rows, totals and percentages.
					items.Add(new InOutflow("特大单", bigin / 10000, bigout / 10000, "净特大"));
					items.Add(new InOutflow("大单", medin / 10000, medout / 10000, "净大单"));
					items.Add(new InOutflow("中单", smallin / 10000, smallout / 10000, "净中单"));
					items.Add(new InOutflow("小单", minin / 10000, minout / 10000, "净小单"));

					component.LstInOutflows = items;

					// Main-force flow sums only the first two classes.
					component.MainInflow = bigin / 10000 + medin / 10000;
					component.MainOutflow = bigout / 10000 + medout / 10000;
					// Redraws after the new slice list is published; skipped when piePlot is null.
					component.piePlot?.ActualModel.InvalidatePlot(true);
				}
			}, null, Avalonia.Data.BindingMode.OneWay, true);

		#endregion avalonia
	}

}
