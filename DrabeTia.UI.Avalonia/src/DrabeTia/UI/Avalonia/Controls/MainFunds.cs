/*
 * Draws a money-flow pie chart for one security and shows a tooltip for the slice under the
 * pointer. The MainFundDatas property setter turns incoming MainFundData into four in/out buckets
 * on the view model, which the XAML reads through DataContext. The constructor loads the XAML,
 * resolves the named controls and theme colours, then creates the view model, and pointer moves
 * hit-test the pie to place the tooltip. Refresh and market changes are forwarded to commands from
 * the base control.
 */
using DrabeTia.Glue;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using OxyPlot;
using Avalonia.Interactivity;
using OxyPlot.Avalonia;
using Privotec.Cbas;
using Privotec.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

#nullable disable


namespace DrabeTia.UI.Avalonia.Controls
{

    public class MainFunds : PrivotecControl
    {
        /// <summary>
        /// The getter reads from the view model, which is the only storage; a null or non-IsHSAB
        /// value is ignored and the previous data stays.
        /// </summary>
        public static readonly DirectProperty<MainFunds, MainFundData> MainFundDatasProperty = AvaloniaProperty.RegisterDirect<MainFunds, MainFundData>(
                 nameof(MainFundDatas),
                 component => component.VM.MainFundDatas,
                 (component, maindata) =>
                 {
                     if (maindata != null && maindata.IsHSAB)
                     {
                         component.VM.MainFundDatas = maindata;

                         #region 饼图
                         var maindatas = maindata.MainFundDatas;
                         var transAmount = maindatas[QuoteFields.transaction_amount];
                         // A NaN total becomes 0, which makes the small-order buckets negative
                         // once the other three are subtracted.
                         if (double.IsNaN(transAmount))
                             transAmount = 0;
                         var inTeMoney = maindatas[QuoteFields.BIGBUYMONEY1] + maindatas[QuoteFields.P_BIGBUYMONEY1];//特大净流入
                         var outTeMoney = maindatas[QuoteFields.BIGSELLMONEY1] + maindatas[QuoteFields.P_BIGSELLMONEY1];//特大净流出
                         var inMonay = maindatas[QuoteFields.BIGBUYMONEY2] + maindatas[QuoteFields.P_BIGBUYMONEY2];                        //大单净流入
                         var outMonay = maindatas[QuoteFields.BIGSELLMONEY2] + maindatas[QuoteFields.P_BIGSELLMONEY2];                       //大单净流出
                         var inZhMoney = maindatas[QuoteFields.BIGBUYMONEY3] + maindatas[QuoteFields.P_BIGBUYMONEY3];                       //中单净流入
                         var outZhMoney = maindatas[QuoteFields.BIGSELLMONEY3] + maindatas[QuoteFields.P_BIGSELLMONEY3];                     //中单净流出
                         // Small orders are the remainder of the total: with a total of 1,000,000
                         // and in-flows of 200,000, 300,000 and 100,000, inXiaoMoney is 400,000,
                         // stored as 40 after the division by 10000.
                         var inXiaoMoney = transAmount - inTeMoney - inMonay - inZhMoney;
                         var outXiaoMoney = transAmount - outTeMoney - outMonay - outZhMoney;
                         ObservableCollection<InOutflow> inOuts = new ObservableCollection<InOutflow>();
                         inOuts.Add(new InOutflow("特大单", inTeMoney / 10000, outTeMoney / 10000, "净特大"));
                         inOuts.Add(new InOutflow("大单", inMonay / 10000, outMonay / 10000, "净大单"));
                         inOuts.Add(new InOutflow("中单", inZhMoney / 10000, outZhMoney / 10000, "净中单"));
                         inOuts.Add(new InOutflow("小单", inXiaoMoney / 10000, outXiaoMoney / 10000, "净小单"));
                         component.VM.LstInOutflows = inOuts;
                         // The main flow counts only the extra-large and large buckets.
                         component.VM.MainInflow = inTeMoney / 10000 + inMonay / 10000;
                         component.VM.MainOutflow = outTeMoney / 10000 + outMonay / 10000;
                         // A redraw that also updates the data makes the pie re-read the new
                         // collection; the call is skipped if piePlot is null.
                         component.piePlot?.ActualModel.InvalidatePlot(true);
                         #endregion
                     }
                 },
                 unsetValue: null,
                 defaultBindingMode: BindingMode.OneWay,
                 enableDataValidation: true);

        public MainFundData MainFundDatas
        {
            get { return GetValue(MainFundDatasProperty); }
            set { SetValue(MainFundDatasProperty, value); }
        }

        public override void MarketChanged(string market)
        {
            this.MarketChangedCommand?.Execute(market);
        }

        public override void StartRefreshData()
        {
            // Refresh start and stop are skipped while no Security is set.
            if (this.Security != null)
            {
                this.StartRefreshDataCommand?.Execute(this.Security.Security);
            }
        }

        public override void StopRefreshData()
        {
            if (this.Security != null)
            {
                this.StopRefreshDataCommand?.Execute(this.Security.Security);
            }
        }

        private Border borderCanvas;
        private Canvas canvas;

        private Plot piePlot;
        private PieSeries pie;

        private Border toolTip;

        private MainFundsViewModel VM;
        public MainFunds()
        {
            // InitializeComponent must run first because it assigns borderCanvas, which the
            // pointer handler is attached to.
            this.InitializeComponent();

            borderCanvas.PointerMoved += this.CanvasPointerMoved;

            Dictionary<string, Color> dicColor = new Dictionary<string, Color>();
            Dictionary<string, Brush> dicBrush = new Dictionary<string, Brush>();
            // Loads the In1–In4 and Out1–Out4 colours and brushes plus one Bad colour from
            // application resources; a missing colour key makes the cast to Color throw.
            for (int i = 1; i <= 4; i++)
            {
                string key = "MainFundColor.Chart.In" + i;
                var color = (Color)global::Avalonia.Application.Current.FindResource(key);
                dicColor.Add(key, color);
                string key2 = "MainFundColor.Chart.Out" + i;
                var color2 = (Color)global::Avalonia.Application.Current.FindResource(key2);
                dicColor.Add(key2, color2);

                key = "MainFundBrush.Chart.In" + i;
                var brush = (Brush)global::Avalonia.Application.Current.FindResource(key);
                dicBrush.Add(key, brush);
                key2 = "MainFundBrush.Chart.Out" + i;
                var brush2 = (Brush)global::Avalonia.Application.Current.FindResource(key2);
                dicBrush.Add(key2, brush2);
            }
            var badColor = (Color)global::Avalonia.Application.Current.FindResource("MainFundColor.Chart.Bad");
            dicColor.Add("MainFundColor.Chart.Bad", badColor);

            this.VM = new MainFundsViewModel(dicColor, dicBrush);
            this.DataContext = this.VM;
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);

            borderCanvas = this.FindControl<Border>("borderCanvas");
            canvas = this.FindControl<Canvas>("canvas");
            piePlot = this.FindControl<Plot>("piePlot");
            pie = this.FindControl<PieSeries>("pie");
            toolTip = this.FindControl<Border>("tooltip");
        }

        private void CanvasPointerMoved(object sender, PointerEventArgs args)
        {
            var mouse = args.GetPosition(piePlot);
            // The position is relative to the plot, so a negative coordinate means the pointer is
            // left of or above it, and the tooltip is cleared.
            if (mouse.X < 0 || mouse.Y < 0)
            {
                this.VM.ShowTip = false;
                this.VM.CurrentPiece = null;
                return;
            }

            var htArgs = new HitTestArguments(new ScreenPoint(mouse.X, mouse.Y), 0);
            var result = pie.InternalSeries.HitTest(htArgs);

            if (result == null)
            {
                this.VM.ShowTip = false;
                this.VM.CurrentPiece = null;
                return;
            }

            // Work happens only when the hovered slice changes; entering the pie from no slice
            // records a single mouse-enter action.
            if (this.VM.CurrentPiece != result.Item)
            {
                if (this.VM.CurrentPiece == null)
                {
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Left_value = CbasUserInput.MouseEnter }, "盘口", "资金", "资金饼图tip");
                }
                var p = args.GetPosition(canvas);
                var pieceInfo = result.Item as PieItem;

                // The tooltip stays hidden when the total flow is not positive, though the slice
                // is still tracked.
                this.VM.ShowTip = this.VM.TotalFlow > 0;
                this.VM.CurrentPiece = pieceInfo;

                // The width is estimated: 14 per name character, 8 per digit of the rounded flow,
                // plus 16. For 大单 and a flow of 1234 that is 76; on a 300-wide canvas with the
                // pointer at x 250, x = min(265, 224) = 224.
                double fakeTooltipWidth = pieceInfo.Name.Length * 14 + pieceInfo.Flow.ToString("f0").Length * 8 + 16;
                double fakeCanvasWidth = canvas.Bounds.Width;
                double x = Math.Min(p.X + 15, fakeCanvasWidth - fakeTooltipWidth);

                double fakeTooltipHeight = toolTip.Height;
                double fakeCanvasHeight = canvas.Bounds.Height;
                // The tooltip's set Height limits y the same way, keeping the tooltip above the
                // bottom edge.
                double y = Math.Min(p.Y + 15, fakeCanvasHeight - fakeTooltipHeight);

                this.VM.TipPos = new Point(x, y);
            }
        }
    }
}
