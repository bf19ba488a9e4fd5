/*
 * Turns one quote snapshot into the figures, ring chart and net-flow bars of the panel. The
 * MainFundDatas property setter derives four order-size rows from the snapshot and assigns
 * LstInOutflows, whose setter runs RecalPercentageAndVolume. That method updates the totals,
 * builds the eight ring slices through ExtractFromInOutflow, and sets each row's colours and bar
 * length. The flag _isBadRequest and the total fields are shared between these two methods, so
 * totals must be set before slices are built. CanvasPointerMoved then hit-tests the ring and
 * places the tip.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Threading;

using OxyPlot;

using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Common;

using DrabeTia.Glue;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util;
using DrabeTia.Util.Inherit;

namespace DrabeTia.Widgets
{
    public partial class MainFunds : PrivotecControl
    {
        /// <summary>
        /// Snapshots that are null or fail IsHSAB are ignored, so the panel keeps showing the
        /// previous data. The final true turns on data validation for the binding.
        /// </summary>
        public static readonly DirectProperty<MainFunds, MainFundData> MainFundDatasProperty = AvaloniaProperty.RegisterDirect<MainFunds, MainFundData>(
            nameof(MainFundDatas),
            (component) => component.MainFundDatas,
            (component, maindata) =>
            {
                if(maindata != null && maindata.IsHSAB) {
                    component.MainFundDatas = maindata;
                    Dictionary<Privotec.Core.QuoteField, double> mainFundDatas = maindata.MainFundDatas;
                    //收盘后和开盘前无成交笔数数据（=NaN），用0代替
                    double totalTranNumber = mainFundDatas[Privotec.Core.QuoteFields.transaction_amount];
                    // A NaN total would spread through the small-order subtractions below, so it
                    // is replaced by zero.
                    if(Double.IsNaN(totalTranNumber)) {
                        totalTranNumber = 0;
                    }
                    // Each band adds the plain and P_ fields of the same index: index 1 feeds the
                    // first row, 2 the second and 3 the third.
                    double inBuy = mainFundDatas[Privotec.Core.QuoteFields.BIGBUYMONEY1] + mainFundDatas[Privotec.Core.QuoteFields.P_BIGBUYMONEY1];
                    double inSell = mainFundDatas[Privotec.Core.QuoteFields.BIGSELLMONEY1] + mainFundDatas[Privotec.Core.QuoteFields.P_BIGSELLMONEY1];

                    double outBuy = mainFundDatas[Privotec.Core.QuoteFields.BIGBUYMONEY2] + mainFundDatas[Privotec.Core.QuoteFields.P_BIGBUYMONEY2];
                    double outSell = mainFundDatas[Privotec.Core.QuoteFields.BIGSELLMONEY2] + mainFundDatas[Privotec.Core.QuoteFields.P_BIGSELLMONEY2];

                    double midBuy = mainFundDatas[Privotec.Core.QuoteFields.BIGBUYMONEY3] + mainFundDatas[Privotec.Core.QuoteFields.P_BIGBUYMONEY3];
                    double midSell = mainFundDatas[Privotec.Core.QuoteFields.BIGSELLMONEY3] + mainFundDatas[Privotec.Core.QuoteFields.P_BIGSELLMONEY3];

                    // Small-order flow is whatever the three larger bands leave of the total. For
                    // example, total 1,000,000 minus 300,000, 200,000 and 100,000 gives 400,000,
                    // shown as 40.
                    double netOinBuy = totalTranNumber - inBuy - outBuy - midBuy;
                    double netOoutSell = totalTranNumber - inSell - outSell - midSell;

                    // Row order matters: row i takes colour keys In{i+1}/Out{i+1}, and the ring
                    // code expects exactly four rows.
                    PrivotecObservableCollection<InOutflow> lstInOutflows = new ();
                    lstInOutflows.Add(new InOutflow("特大单", inBuy / 10000, inSell / 10000, "净特大"));
                    lstInOutflows.Add(new InOutflow("大单", outBuy / 10000, outSell / 10000, "净大单"));
                    lstInOutflows.Add(new InOutflow("中单", midBuy / 10000, midSell / 10000, "净中单"));
                    lstInOutflows.Add(new InOutflow("小单", netOinBuy / 10000, netOoutSell / 10000, "净小单"));

                    // A new collection always differs by reference, so this assignment always
                    // triggers RecalPercentageAndVolume.
                    component.LstInOutflows = lstInOutflows;

                    // Only the first two bands count as main flow, and the setter truncates the
                    // sum. For example, 12.7 + 3.6 = 16.3 is stored as 16.
                    component.MainInflow = inBuy / 10000 + outBuy / 10000;
                    component.MainOutflow = inSell / 10000 + outSell / 10000;
                    // piePlot is null until InitializeComponent has run; passing true makes the
                    // plot reread its items.
                    component.piePlot?.ActualModel.InvalidatePlot(true);
                }
            },
            null,
            BindingMode.OneWay,
            true);
        public MainFundData MainFundDatas { get; set; }

        #region 初始化构造函数属性
        /// <summary>
        /// Written by RecalPercentageAndVolume and read by ExtractFromInOutflow, so it must be set
        /// before any slice is built.
        /// </summary>
        private bool _isBadRequest = false;
        /// <summary>
        /// Filled once in the constructor with keys In1–In4, Out1–Out4 and, for colours only, Bad.
        /// </summary>
        private readonly Dictionary<string, Color> _colors;
        private readonly Dictionary<string, Brush> _brushs;
        private double _totalInflow;
        private double _totalOutflow;
        private double _totalFlow;
        private double _maxNetFlow;


        private double _mainInflow;
        private double _mainOutflow;
        private PrivotecObservableCollection<InOutflow> _lstInOutflows;
        private PieItem _currentPiece;
        private Point _tipPos = new Point(0, 0);
        private bool _showTip;
        private PrivotecObservableCollection<PieItem> _lstPiePercentage;
        #endregion
        #region 属性
        public double TotalInflow
        {
            get => _totalInflow;
            set
            {
                // TotalNetflow and NetflowColor are computed, so their change must be raised by
                // hand.
                RaiseAndSetIfChanged(ref _totalInflow, value);
                RaisePropertyChanged(nameof(TotalNetflow));
                RaisePropertyChanged(nameof(NetflowColor));
            }
        }
        public double TotalOutflow
        {
            get => _totalOutflow;
            set
            {
                RaiseAndSetIfChanged(ref _totalOutflow, value);
                RaisePropertyChanged(nameof(TotalNetflow));
                RaisePropertyChanged(nameof(NetflowColor));
            }
        }
        public double TotalFlow
        {
            get => _totalFlow;
            set => RaiseAndSetIfChanged(ref _totalFlow, value);
        }
        public double MaxNetFlow
        {
            get => _maxNetFlow;
            set => RaiseAndSetIfChanged(ref _maxNetFlow, value);
        }

        public double TotalNetflow
        {
            get => _totalInflow - _totalOutflow;
        }

        public double MainInflow
        {
            get => _mainInflow;
            set
            {
                // The (int) cast truncates toward zero, so -3.9 is stored as -3 and the stored
                // value is always whole.
                RaiseAndSetIfChanged(ref _mainInflow, (int)value);
                RaisePropertyChanged(nameof(MainNetflow));
                RaisePropertyChanged(nameof(NetflowColor));
            }
        }
        public double MainOutflow
        {
            get => _mainOutflow;
            set
            {
                RaiseAndSetIfChanged(ref _mainOutflow, (int)value);
                RaisePropertyChanged(nameof(MainNetflow));
                RaisePropertyChanged(nameof(NetflowColor));
            }
        }
        public double MainNetflow
        {
            get => (int)(_mainInflow - _mainOutflow);
        }

        public Brush NetflowColor
        {
            get
            {
                // Zero net flow counts as inflow. Index 1 brushes come from Brush.Red7 and
                // Brush.Green7, because the constructor maps i to 8 - i.
                return _mainInflow - _mainOutflow >= 0 ? _brushs["MainFundBrush.Chart.In1"] : _brushs["MainFundBrush.Chart.Out1"];
            }
        }

        public PrivotecObservableCollection<InOutflow> LstInOutflows
        {
            set
            {
                // Comparison is by reference, so assigning the same instance again skips the
                // recalculation.
                if(_lstInOutflows != value) {
                    _lstInOutflows = value;
                    RaisePropertyChanged(nameof(LstInOutflows));
                    RecalPercentageAndVolume();
                }
            }
            get => _lstInOutflows;
        }

        public PieItem CurrentPiece
        {
            get => _currentPiece;
            set => RaiseAndSetIfChanged(ref _currentPiece, value);
        }

        public Point TipPos
        {
            get => _tipPos;
            set => RaiseAndSetIfChanged(ref _tipPos, value);
        }

        public bool ShowTip
        {
            get => _showTip;
            set => RaiseAndSetIfChanged(ref _showTip, value);
        }

        public PrivotecObservableCollection<PieItem> LstPiePercentage
        {
            get => _lstPiePercentage;
            set => RaiseAndSetIfChanged(ref _lstPiePercentage, value);
        }
        #endregion

        public MainFunds()
        {
            //初始化颜色
            Dictionary<string, Color> colors = new Dictionary<string, Color>();
            Dictionary<string, Brush> brushs = new Dictionary<string, Brush>();
            // Key suffix i maps to resource number 8 - i: In1 uses Red7 and In4 uses Red4, so the
            // first row gets the highest-numbered shade.
            for(int i = 1; i <= 4; i++) {
                string inKey = $"MainFundColor.Chart.In{i}";
                Color inColor = (Color)Application.Current.FindResource($"Color.Red{8 - i}")!;
                colors.Add(inKey, inColor);

                string outKey = $"MainFundColor.Chart.Out{i}";
                Color outColor = (Color)Application.Current.FindResource($"Color.Green{8 - i}")!;
                colors.Add(outKey, outColor);

                inKey = $"MainFundBrush.Chart.In{i}";
                var inBrush = Application.Current.FindResource($"Brush.Red{8 - i}")!;
                brushs.Add(inKey, inBrush as Brush);

                outKey = $"MainFundBrush.Chart.Out{i}";
                var outBrush = Application.Current.FindResource($"Brush.Green{8 - i}")!;
                brushs.Add(outKey, outBrush as Brush);
            }
            Color colorBad = (Color)Application.Current.FindResource("Color.Gray6");
            colors.Add("MainFundColor.Chart.Bad", colorBad);
            _colors = colors;
            _brushs = brushs;

            // Named elements such as borderCanvas exist only after InitializeComponent, so the
            // handler must be attached after it.
            InitializeComponent();
            // The handler listens on the whole border rather than the plot, so moving off the ring
            // still reaches it and hides the tip.
            borderCanvas.PointerMoved += CanvasPointerMoved;
        }

        #region 自定义方法
        //主力资金饼图数据
        public void RecalPercentageAndVolume()
        {
            PrivotecObservableCollection<PieItem> pieItems = new PrivotecObservableCollection<PieItem>();
            double totalInflow = 0;
            double totalOutflow = 0;
            double maxNetFlow = 0;
            
            //对MainFundData进行数据提取处理
            foreach(InOutflow inOutflow in LstInOutflows) {
                totalInflow += inOutflow.Inflow;
                totalOutflow += inOutflow.Outflow;
                maxNetFlow = Math.Abs(inOutflow.Netflow) > maxNetFlow ? Math.Abs(inOutflow.Netflow) : maxNetFlow;
            }

            // These setters fill _totalInflow, _totalOutflow and _totalFlow, which
            // ExtractFromInOutflow reads.
            TotalInflow = totalInflow;
            TotalOutflow = totalOutflow;
            TotalFlow = totalInflow + totalOutflow;
            MaxNetFlow = maxNetFlow;

            _isBadRequest = _totalFlow <= 0;//当流入、流出都为0时，需要特殊处理
            // Inflow slices are added in row order and outflow slices in reverse. The ring
            // therefore runs In1..In4 then Out4..Out1, which places index 0 and index 7 on the
            // first row.
            for(int i = 0; i < LstInOutflows.Count; i++) {
                InOutflow inOutflow = LstInOutflows[i];
                PieItem pieItem = ExtractFromInOutflow(inOutflow, FlowDirectory.In);
                string inKey = $"MainFundColor.Chart.{FlowDirectory.In}{i + 1}";
                var inColor = _isBadRequest ? _colors["MainFundColor.Chart.Bad"] : _colors[inKey];
                pieItem.Color = OxyPlot.OxyColor.FromArgb(inColor.A, inColor.R, inColor.G, inColor.B);
                // Every inflow slice gets the index 1 brush for its tip value, whatever its own
                // shade.
                pieItem.Brush = _brushs["MainFundBrush.Chart.In1"];
                LstInOutflows[i].InflowColor = (SolidColorBrush)_brushs[$"MainFundBrush.Chart.{FlowDirectory.In}{i + 1}"];
                pieItems.Add(pieItem);
                //饼图resert时，更新tip内容
                if(CurrentPiece != null && pieItem.Name == CurrentPiece.Name) {
                    CurrentPiece = pieItem;
                }
            }
            for(int i = LstInOutflows.Count - 1; i >= 0; i--) {
                InOutflow inOutflow = LstInOutflows[i];
                PieItem pieItem = ExtractFromInOutflow(inOutflow, FlowDirectory.Out);
                string outKey = $"MainFundColor.Chart.{FlowDirectory.Out}{i + 1}";
                var outColor = _isBadRequest ? _colors["MainFundColor.Chart.Bad"] : _colors[outKey];
                
                pieItem.Color = OxyPlot.OxyColor.FromArgb(outColor.A, outColor.R, outColor.G, outColor.B);
                pieItem.Brush = _brushs["MainFundBrush.Chart.Out1"];
                LstInOutflows[i].OutflowColor = (SolidColorBrush)_brushs[$"MainFundBrush.Chart.{FlowDirectory.Out}{i + 1}"];
                // Bars scale to 80 pixels for the row with the largest absolute net flow. With
                // nets 40 and -20, the second bar is 80*20/40 = 40, and a value such as 12.5
                // rounds up to 13.
                LstInOutflows[i].BarLength = MaxNetFlow > 0 ? Math.Round(80 * Math.Abs(LstInOutflows[i].Netflow) / MaxNetFlow, MidpointRounding.ToPositiveInfinity) : 0;
                pieItems.Add(pieItem);
                if(CurrentPiece != null && pieItem.Name == CurrentPiece.Name) {
                    CurrentPiece = pieItem;
                }
            }

            //当无法获取主力资金数据时，显示圆环
            if(_isBadRequest) {
                // Every slice is already grey here. These two indices are the first-row inflow and
                // outflow slices, which relies on four rows.
                pieItems[0].ActualPercent = 50;
                pieItems[0].PiePercent = 50;
                pieItems[7].ActualPercent = 50;
                pieItems[7].PiePercent = 50;
            }
            // Replacing the collection replaces the pie's ItemsSource as a whole.
            LstPiePercentage = pieItems; //resert piechart
        }

        //把每组inflow/outflow数据转换成饼图用的数据
        public PieItem ExtractFromInOutflow(InOutflow inOutflow, FlowDirectory directory)
        {
            // Slice values are in ten-thousand units, as given by the rows.
            double flow = directory == FlowDirectory.In ? inOutflow.Inflow : inOutflow.Outflow;//流入或流出
            double totalFlow = directory == FlowDirectory.In ? _totalInflow : _totalOutflow;
            string name = directory == FlowDirectory.In ? "流入" : "流出";

            //当无法获取主力资金时，使用固定数值
            if(_isBadRequest) {
                // With no flow, fixed values give each slice the same share and avoid dividing by
                // a zero direction total.
                totalFlow = 1;
                flow = 2;
            }

            // PiePercent scales within one direction, so inflow slices always fill half the ring
            // and outflow slices the other half. ActualPercent is the share of all flow. For
            // example, inflow 30 of 60 total inflow and 100 total flow gives PiePercent 25 and
            // ActualPercent 30.
            PieItem pieItem = new PieItem
            {
                Name = name + inOutflow.Name,
                Flow = flow,
                //主力资金的百分比
                ActualPercent = (flow / _totalFlow * 100),
                //饼图显示主力资金的百分比 和流出流出一起饼图显示是一个正圆
                PiePercent = (flow / totalFlow * 50),
            };
            //不小于5.5%，显示百分比；小于5.5%，则不显示
            if(!_isBadRequest) {
                // Labels below 5.5 percent stay empty. An ActualPercent of 7.46 shows as "7%".
                pieItem.Label = pieItem.ActualPercent >= 5.5 ? pieItem.ActualPercent.ToString("f0") + "%" : "";
            }
            return pieItem;
        }

        //主力资金饼图tooltip 鼠标事件
        private void CanvasPointerMoved(object sender, PointerEventArgs args)
        {
            // Negative coordinates mean the pointer is left of or above the plot. Other points
            // outside it fail the hit test below.
            Point point = args.GetPosition(this.piePlot);
            if(point.X < 0 || point.Y < 0) {
                ShowTip = false;
                CurrentPiece = null;
                return;
            }
            var args2 = new HitTestArguments(new ScreenPoint(point.X, point.Y), 0.0);
            // A zero tolerance means only points inside a slice match. The matched item is the
            // PieItem from LstPiePercentage.
            var result = this.pie.InternalSeries.HitTest(args2);
            if(result == null) {
                ShowTip = false;
                CurrentPiece = null;
                return;
            }
            // The tip moves only when the hovered slice changes, not as the pointer moves within
            // one slice.
            if(CurrentPiece != result.Item) {
                if(CurrentPiece == null) {
                    // The action is sent only when a tip first appears, not on each change of
                    // slice.
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Left_value = CbasUserInput.Click }, new string[] { "盘口", "资金", "资金饼图tip" });
                }
                Point posTip = args.GetPosition(this.canvas);
                PieItem tipPiece = (result.Item as PieItem)!;
                // The slice is tracked even when the grey ring's zero total keeps the tip hidden.
                ShowTip = TotalFlow > 0;
                CurrentPiece = tipPiece;
                // Width is estimated from character counts. For example, a five-character name and
                // Flow 1234 give 5*14 + 4*8 + 16 = 118.
                double tipWidth = tipPiece.Name.Length * 14 + tipPiece.Flow.ToString("f0").Length * 8 + 16;//文字+数字部分+左padding
                double canvasWidth = canvas.Bounds.Width;
                // The tip sits 15 pixels right of and below the pointer, pulled back so it stays
                // inside the canvas. On a 300-wide canvas a 118-wide tip goes no further right
                // than 182.
                double posX = Math.Min(posTip.X + 15, canvasWidth - tipWidth);
                double tipHeight = tooltip.Height;
                double canvasHeight = canvas.Bounds.Height;
                double posY = Math.Min(posTip.Y + 15, canvasHeight - tipHeight);
                TipPos = new Point(posX, posY);
            }
        }
        #endregion
    }
}
