/*
 * Hosts five OxyPlot panes (price, volume, MACD, KDJ and BOLL) and keeps them in a set that is
 * hit-tested against pointer positions. Pointer moves, presses and wheel turns, plus size changes
 * of the main pane, become PersonalEventArgs passed to the TrendChartOperation command. Pointer
 * events arrive through handlers that are registered with a shared ChartEventNotifyController on
 * attach and removed on detach. Both steps use the hash of the enclosing IChartRoot as the key.
 * CalculateTitleValues fills the title rows and the labels and arrows of each shown indicator,
 * taking the point at a pointer index or else the latest point. A security change sets the base
 * step and which indicator buttons show, and each visibility flip switches that indicator off and
 * redraws from cached data.
 */
using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using DrabeTia.Glue;
using OxyPlot.Series;
using OxyPlot;
using System;
using System.Windows.Input;
using OxyPlot.Avalonia;
using System.Linq;
using DrabeTia.Util;
using Privotec.Util;
using Avalonia.Interactivity;
using System.Collections.Generic;
using System.Collections.Concurrent;
using DrabeTia.UI.ChartEventManager;
using Privotec.Glue;
using DrabeTia.UI.Avalonia.Controls;
using System.Timers;
using static DrabeTia.Widgets.SecurityTrendChart;
using Avalonia.VisualTree;
using Avalonia.Threading;
using DrabeTia.UI;
using Privotec.Sdk;
using Privotec.Core;
using Avalonia.Xaml.Interactions.Core;
using Avalonia.Media;

namespace DrabeTia.Widgets
{
    /// <summary>
    /// 行情走势控件(分时、五日、K线等)
    /// </summary>
    public partial class SecurityTrendChart : PrivotecControl
    {
        #region Private Fields

        /// <summary>
        /// Hash of the enclosing IChartRoot, set on attach. It keys both the registration and the
        /// removal of the chart event handlers, so it must keep the same value between the two.
        /// </summary>
        private int chartRootHashCode;

        /// <summary>
        /// Main price pane. Its Bounds are mirrored into TrendChartBoundsProperty, which drives the
        /// PlotBoundChanged notification.
        /// </summary>
        private readonly Plot trendMainPlot;

        private readonly Plot trendVolumePlot;

        /// <summary>
        /// Panes that GetTriggeredPlot hit-tests. AddPlotToEventFactor keeps nulls and duplicates
        /// out. A bag does not promise to enumerate in insertion order.
        /// </summary>
        ConcurrentBag<Plot> plotList=new ConcurrentBag<Plot>();

        /// <summary>
        /// Starts at -1, which the indicator label calculators treat as "use the latest point".
        /// </summary>
        private int _pointerIndex = -1;

        private string securityName;
        public bool _isHistoryTrend;

        /// <summary>
        /// Button for the zhuan9 tip. When the tip switch is on, both pointer enter and pointer
        /// exit on it go to PointerStartTimer.
        /// </summary>
        private readonly PopupShieldButton _zhuan9Button;
        private readonly Popup _zhuan9Popup;

        private readonly Plot trendMacdPlot;

        private readonly Plot trendKdjPlot;

        private readonly Plot trendBollPlot;

        Grid gridBlock;

        /// <summary>
        /// 多图行情中会传入图集信息
        /// </summary>
        private IndicatorConfig _indicators;


        /// <summary>
        /// 缓存的k线数据
        /// </summary>
        TradingTrendData cacheTradingTrendData = null;

        ///每隔0.5秒检测一次Popup的显隐
        private readonly System.Timers.Timer _zhuan9Timer = new System.Timers.Timer(500);

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SecurityTrendChart"/> class.
        /// </summary>
        public SecurityTrendChart()
        {
            // Must run first, because the FindControl lookups below only find the named panes once
            // the markup is loaded.
            this.InitializeComponent();

            trendMainPlot = this.FindControl<Plot>("TrendMain");

            trendVolumePlot = this.FindControl<Plot>("TrendVolume");

            trendMacdPlot = this.FindControl<Plot>("TrendMACD");

            trendKdjPlot = this.FindControl<Plot>("TrendKDJ");

            trendBollPlot = this.FindControl<Plot>("TrendBOLL");


            // Each pane is added to the hit-test set. A name missing from the markup gives null,
            // which is dropped, so pointer events are never routed to it.
            AddPlotToEventFactor(trendBollPlot);
            AddPlotToEventFactor(trendKdjPlot);
            AddPlotToEventFactor(trendMacdPlot);
            AddPlotToEventFactor(trendVolumePlot);
            AddPlotToEventFactor(trendMainPlot);

            // The context gets this control and also becomes the DataContext. The helpers below
            // cast either Context or DataContext to SecurityChartTrendDataContext.
            this.Context = new SecurityChartTrendDataContext(this);
            this.DataContext = Context;

            // A one-way binding copies the main pane's Bounds into TrendChartBoundsProperty, so
            // resizing that pane raises the property change subscribed below.
            this.Bind(TrendChartBoundsProperty, new Binding
            {
                Source = trendMainPlot,
                Path = nameof(Bounds),
                Mode = BindingMode.OneWay
            });

            // The static Changed observable reports the property change of every instance.
            // TrendChartSizeChanged therefore reads the chart from args.Sender and uses that
            // chart's command.
            TrendChartBoundsProperty.Changed.Subscribe(TrendChartSizeChanged);

            _zhuan9Popup = this.FindControl<Popup>(nameof(zhuan9_pop));
            _zhuan9Button = this.FindControl<PopupShieldButton>("ButtonZhuan9");
            //如果需要显示该提示框，则表示按钮是
            if (_zhuan9Button != null && Singleton<DrabeTia.Util.Helpers.FunctionSwitchHelper>.GetInstance().IsDisplay9ZhuanTip)
            {
                _zhuan9Button.PointerEntered += PointerStartTimer;
                _zhuan9Button.PointerExited += PointerStartTimer;


            }

            #region 9转逻辑
            // The instance change observable reports only this chart's property, and the Sender
            // check keeps that guarantee. Guests always get the mark. Other users get it when
            // Is9ZhuanUsed becomes false, e.g. NewValue true gives IsMark false.
            this.GetPropertyChangedObservable(Is9ZhuanUsedProperty).Subscribe(arg =>
            {
                if (arg.Sender == this)
                {
                    if (DataCenter.Current.UserToken.IsGuest)
                    {
                        _zhuan9Button.IsMark = true;
                    }
                    else
                    {
                        _zhuan9Button.IsMark = !(bool)arg.NewValue;
                    }

                }
            });

            #endregion
        }

        /// <summary>
        /// 将plot添加到EventFactor中
        /// </summary>
        /// <param name="plot"></param>
        private void AddPlotToEventFactor(Plot plot)
        {
            // The bag accepts duplicates, so Contains is checked first. Nulls are never stored, so
            // hit-testing can call GetPosition on every entry.
            if (!plotList.Contains(plot) && plot != null)
            {
                plotList.Add(plot);
            }
        }

        /// <summary>
        /// 获取触发的 Plot
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private Plot GetTriggeredPlot(PointerEventArgs args)
        {
            // Returns the first pane whose own coordinates contain the pointer, edges included, or
            // null when it is over none. Example: for a 400 by 300 pane, (400, 0) counts as inside
            // and (401, 0) does not.
            return plotList.FirstOrDefault(it =>
            {
                Point point = args.GetPosition(it);
                Rect rect = it.Bounds;

                if (point.X >= 0 && point.X <= rect.Width && point.Y >= 0 && point.Y <= rect.Height)
                {
                    return true;
                }
                return false;
            });
        }

        #endregion Public Constructors

        #region Dependency properties

        /// <summary>
        /// 计算标题值
        /// </summary>
        /// <param name="index">传入index=-1时</param>
        private void CalculateTitleValues(int index)
        {
            // Nothing is computed while the control or its ControlIsVisible flag is hidden. The
            // titles keep their last values until a later call.
            if (!this.ControlIsVisible || !IsVisible)
                return;

            SecurityChartTrendDataContext context = Context as SecurityChartTrendDataContext;
            double latestValue = double.NaN;
            double latestPrice = double.NaN;

            if (Security == null)
                return;

            if (context.TradingTrendDatas != null)
            {
                // An index inside the data picks that point's Value and Average. Any other index,
                // including -1 or one past the end, falls back to the last point. Example: with
                // 240 points, index 239 reads the last point directly, while 240 or -1 reach it
                // through LastOrDefault.
                if (index < context.TradingTrendDatas.Count && index >= 0)
                {
                    latestValue = context.TradingTrendDatas[index].Value;

                    latestPrice = context.TradingTrendDatas[index].Average;
                }
                else
                {
                    // An empty list gives NaN for both values, which is then shown as "--".
                    latestValue = context.TradingTrendDatas.LastOrDefault()?.Value ?? double.NaN;

                    latestPrice = context.TradingTrendDatas.LastOrDefault()?.Average ?? double.NaN;
                }
            }

            // NaN becomes "--". Otherwise DecimalDigit sets the number of fixed decimals, e.g.
            // 12.3456 with DecimalDigit 2 gives "12.35".
            var strValue = double.IsNaN(latestValue) ? "--" : latestValue.ToString($"F{context.DecimalDigit}");
            var strPrice = double.IsNaN(latestPrice) ? "--" : latestPrice.ToString($"F{context.DecimalDigit}");

            // The two rows are built once and afterwards changed in place. Row 0 is the price line
            // and row 1 the line named by LineName, so the else branch needs a list of at least
            // two rows.
            if (context.TrendTitleDatas == null)
            {
                List<TrendTitleData> trendTitleDatas = new List<TrendTitleData>()
                {

                    new ()
                    {
                        Name = "最新",
                        Value = strValue,
                        ForeColor = PrivotecTheme.Brushes[BrushKeys.DataTrendLine]
                    },
                    new ()
                    {
                        Name = context.LineName,
                        Value =strPrice,
                        ForeColor = PrivotecTheme.Brushes[BrushKeys.DataAveLine],
                        IsVisible = !string.IsNullOrEmpty(context.LineName)
                    }
                };
                context.TrendTitleDatas = trendTitleDatas;
            }
            else
            {
                context.TrendTitleDatas[0].Value = strValue;
                context.TrendTitleDatas[1].Name = context.LineName;
                context.TrendTitleDatas[1].Value = strPrice;
                // Row 1 is hidden whenever LineName is null or empty.
                context.TrendTitleDatas[1].IsVisible = !string.IsNullOrEmpty(context.LineName);
            }


            // Only shown indicators get new labels. Hidden ones keep whatever they held before.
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
        /// For each MACD series, finds the point whose X equals index, or the last point for -1,
        /// and writes its value with three decimals. The arrow compares that value with the point
        /// at X - 1. Points are matched by X value, not list position, so an index with no matching
        /// X leaves Content and Arrow as they were.
        /// </summary>
        private void CaculateMACDTitleValues(int index, SecurityChartTrendDataContext context)
        {
            foreach (var item in context.MACDDatas)
            {
                if (item.Points != null)
                {
                    TrendItem point;
                    // Unlike CalculateTitleValues, only -1 means the latest point here. An
                    // out-of-range index simply finds no point.
                    if (index == -1)
                    {
                        point = item.Points.LastOrDefault() as TrendItem;
                    }
                    else
                    {
                        point = item.Points.FirstOrDefault(p => p.X == index) as TrendItem;
                    }

                    if (point != null)
                        item.Content = point.Value.ToString("F3");

                    if (point != null)
                    {
                        TrendItem before = item.Points.FirstOrDefault(p => p.X == point.X - 1) as TrendItem;
                        if (before != null)
                        {
                            // Only a strictly greater value points up. Example: 0.120 after 0.118
                            // gives ArrowUp, while 0.120 after 0.120 gives ArrowDown.
                            item.Arrow = point.Value > before.Value ? ArrowUp : ArrowDown;
                        }
                        else
                        {
                            // A point with no predecessor at X - 1, such as the first one, gets no
                            // arrow.
                            item.Arrow = string.Empty;
                        }
                    }
                    // Repeats the lookup for VolumeItem points. When one matches, Content and
                    // Arrow come from its EndValue and the brush is chosen by sign.
                    VolumeItem volumePoint;

                    if (index == -1)
                    {
                        volumePoint = item.Points.LastOrDefault() as VolumeItem;
                    }
                    else
                    {
                        volumePoint = item.Points.FirstOrDefault(p => p.X == index) as VolumeItem;
                    }

                    if (volumePoint != null)
                    {
                        item.Content = volumePoint.EndValue.ToString("F3");
                        // A positive EndValue uses the rise brush, and zero or a negative value
                        // the fall brush, e.g. 0.000 is drawn with the fall brush.
                        item.Brush = volumePoint.EndValue > 0 ? candleRiseBrushKey : candleFallBrushKey;

                        VolumeItem before = item.Points.FirstOrDefault(p => p.X == volumePoint.X - 1) as VolumeItem;
                        if (before != null)
                        {
                            item.Arrow = volumePoint.EndValue > before.EndValue ? ArrowUp : ArrowDown;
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
        /// Uses the same X-matched lookup and strict up/down arrow rule as the MACD line labels,
        /// with two decimals.
        /// </summary>
        private void CaculateKDJTitleValues(int index, SecurityChartTrendDataContext context)
        {
            foreach (var item in context.KDJDatas)
            {
                if (item.Points != null)
                {
                    TrendItem point;
                    if (index == -1)
                    {
                        point = item.Points.LastOrDefault() as TrendItem;
                    }
                    else
                    {
                        point = item.Points.FirstOrDefault(p => p.X == index) as TrendItem;
                    }

                    if (point != null)
                        item.Content = point.Value.ToString("F2");

                    if (point != null)
                    {
                        TrendItem before = item.Points.FirstOrDefault(p => p.X == point.X - 1) as TrendItem;
                        if (before != null)
                        {
                            item.Arrow = point.Value > before.Value ? ArrowUp : ArrowDown;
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
        /// Works like the KDJ labels, except that a missing point clears Content and Arrow instead
        /// of keeping the previous label.
        /// </summary>
        private void CaculateBOLLTitleValues(int index, SecurityChartTrendDataContext context)
        {
            foreach (var item in context.BOLLDatas)
            {
                if (item.Points != null)
                {
                    TrendItem point;
                    if (index == -1)
                    {
                        point = item.Points.LastOrDefault() as TrendItem;
                    }
                    else
                    {
                        point = item.Points.FirstOrDefault(p => p.X == index) as TrendItem;
                    }

                    if (point != null)
                        item.Content = point.Value.ToString("F2");

                    if (point != null)
                    {
                        TrendItem before = item.Points.FirstOrDefault(p => p.X == point.X - 1) as TrendItem;
                        if (before != null)
                        {
                            item.Arrow = point.Value > before.Value ? ArrowUp : ArrowDown;
                        }
                        else
                        {
                            item.Arrow = string.Empty;
                        }
                    }
                    else
                    {
                        item.Content = "";
                        item.Arrow = string.Empty;
                    }
                }
            }
        }

        #endregion Dependency properties

        #region Operation Methods

        /// <summary>
        /// The notify controller calls this with plain EventArgs. Only wheel args pass, and only
        /// while both the parent and this control are visible. The event is marked handled so
        /// Avalonia handlers that skip handled events ignore it, and the raw args go to the command
        /// as ChartMouseWheel.
        /// </summary>
        private void PlotPointerWheelHandler(EventArgs args)
        {
            if (args is PointerWheelEventArgs plotArgs && (Parent as Control)?.IsVisible == true && ControlIsVisible)
            {
                plotArgs.Handled = true;
                var eventArgs = new PersonalEventArgs() { Args = plotArgs, TypeOption = EventTypeOption.ChartMouseWheel };
                TrendChartOperation?.Execute(eventArgs);
            }
        }

        /// <summary>
        /// Resolves the pane under the pointer. If there is none, the overload gets null and does
        /// nothing.
        /// </summary>
        private void PlotPointerPressedHandler(EventArgs args)
        {
            if (args is PointerEventArgs pointer && (Parent as Control)?.IsVisible == true && ControlIsVisible)
            {
                PlotPointerPressedHandler(GetTriggeredPlot(pointer), pointer);
            }
        }

        /// <summary>
        /// Sends the move notifications first, so the axis positions are already current when
        /// PlotPointerPressed reaches the command.
        /// </summary>
        private void PlotPointerPressedHandler(object sender, PointerEventArgs e)
        {
            var plot = (sender as Plot);
            if (plot != null)
            {
                PlotPointerMovedHandler(sender, e);
                var eventArgs = new PersonalEventArgs() { TypeOption = EventTypeOption.PlotPointerPressed };
                TrendChartOperation?.Execute(eventArgs); //通知外面刷新十字光标
            }
        }

        /// <summary>
        /// Same routing as the press path: hit-test the panes, then run the per-pane handler only
        /// when the parent and this control are visible.
        /// </summary>
        private void PlotPointerMovedHandler(EventArgs args)
        {
            if (args is PointerEventArgs pointer && (Parent as Control)?.IsVisible == true && ControlIsVisible)
            {
                PlotPointerMovedHandler(GetTriggeredPlot(pointer), pointer);
            }
        }

        private void PlotPointerMovedHandler(object sender, PointerEventArgs e)
        {
            var plot = (sender as Plot);
            if (plot != null)
            {
                // ActualHeight is the pane's height minus its top and bottom plot margins, sent
                // with the pointer Y and the first axis's Minimum and Maximum. The pane must have
                // at least one axis. Example: a 300-high pane with margins 10 and 20 gives 270.
                var yAxis = new ChartYAxisCalcInfo
                {
                    ActualHeight = plot.Bounds.Height - plot.PlotMargins.Bottom - plot.PlotMargins.Top,
                    MousePostionY = e.GetPosition(plot).Y,
                    RangeMin = plot.Axes[0].Minimum,
                    RangeMax = plot.Axes[0].Maximum,
                    PlotName = plot.Name
                };
                var args = new PersonalEventArgs() { Args = yAxis, TypeOption = EventTypeOption.PlotPointerMove };
                TrendChartOperation?.Execute(args);


                // The X info uses this whole control's size and the pointer position relative to
                // it, not to the pane. All panes therefore report one shared horizontal reference.
                var xAxis = new ChartXAxisCalcInfo
                {
                    Height = Bounds.Height,
                    Width = Bounds.Width,
                    Position = e.GetPosition(this)
                };
                var xArgs = new PersonalEventArgs() { Args = xAxis, TypeOption = EventTypeOption.ChartMouseMove };

                TrendChartOperation?.Execute(xArgs);
            }
        }



        /// <summary>
        /// 附加到可视树时注册图表事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void PrivotecControlAttachedToVisualTree(object sender, VisualTreeAttachmentEventArgs e)
        {
            // Without an enclosing IChartRoot no handlers are registered, and the control gets no
            // pointer events through the controller.
            var chartRoot = this.GetParent<IChartRoot>();
            if (chartRoot != null)
            {
                // Every chart under the same root computes the same key. Each one registers its
                // move, button-down and wheel handlers under that key at Medium priority.
                chartRootHashCode = chartRoot.GetHashCode();

                //注册事件
                Singleton<ChartEventNotifyController>.GetInstance()?
                    .RegisterEvnet(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerMoved),
                    new ChartEventAndPriority(EnumPriorityLevel.Level3, PlotPointerMovedHandler));
                Singleton<ChartEventNotifyController>.GetInstance()?
                    .RegisterEvnet(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerPressed),
                    new ChartEventAndPriority(EnumPriorityLevel.Level3, PlotPointerPressedHandler));
                Singleton<ChartEventNotifyController>.GetInstance()?
                    .RegisterEvnet(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerWheelChanged),
                    new ChartEventAndPriority(EnumPriorityLevel.Level3, PlotPointerWheelHandler));
            }

            base.PrivotecControlAttachedToVisualTree(sender, e);
        }

        /// <summary>
        /// 从可视树移除时注销图表事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void PrivotecControlDetachedFromVisualTree(object sender, VisualTreeAttachmentEventArgs e)
        {
            // Removes the three handlers under the key stored on attach. The identity and priority
            // objects passed are new ones built from the same values and method groups.
            Singleton<ChartEventNotifyController>.GetInstance()?.RemoveEvent(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerMoved),
                new ChartEventAndPriority(EnumPriorityLevel.Level3, PlotPointerMovedHandler));
            Singleton<ChartEventNotifyController>.GetInstance()?.RemoveEvent(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerPressed),
                new ChartEventAndPriority(EnumPriorityLevel.Level3, PlotPointerPressedHandler));
            Singleton<ChartEventNotifyController>.GetInstance()?.RemoveEvent(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerWheelChanged),
                new ChartEventAndPriority(EnumPriorityLevel.Level3, PlotPointerWheelHandler));

            base.PrivotecControlDetachedFromVisualTree(sender, e);
        }

        public override void MarketChanged(string market)
        {
            // A market change is forwarded only while both the parent and this control are
            // visible. Otherwise it is ignored.
            if ((Parent as Control)?.IsVisible == true && ControlIsVisible)
            {
                MarketChangedCommand?.Execute(market);
            }
        }

        /// <summary>
        /// 开始刷新数据
        /// </summary>
        public override void StartRefreshData()
        {
            // As with market changes, a hidden chart does not start refreshing.
            if ((Parent as Control)?.IsVisible == true && ControlIsVisible)
            {
                StartRefreshDataCommand?.Execute(null);
            }
        }

        private void TrendChartSizeChanged(AvaloniaPropertyChangedEventArgs args)
        {
            if (args.Sender is SecurityTrendChart trendChart)
            {
                // The sender's own command gets the new rect only when both the old and new values
                // are Rects and they differ.
                if (args.NewValue is Rect rect && args.OldValue is Rect oldRect && !oldRect.Equals(rect))
                {
                    var eventArgs = new PersonalEventArgs() { Args = rect, TypeOption = EventTypeOption.PlotBoundChanged };
                    trendChart.TrendChartOperation?.Execute(eventArgs);
                }
            }
        }

        #endregion Operation Methods

        #region Properties

        /// <summary>
        /// 根据行情访问类型（分时、K线等）获取相应的命令
        /// </summary>
        public ICommand TrendChartOperation
        {
            get => this.GetValue(TrendChartOperationProperty);
            set => SetValue(TrendChartOperationProperty, value);
        }

        /// <summary>
        /// 行情基础信息
        /// </summary>
        public string SecurityName
        {
            get => securityName;
            // SetAndRaise stores the value and raises SecurityNameProperty's change only when the
            // value actually differs.
            set => SetAndRaise(SecurityNameProperty, ref securityName, value);
        }

        protected override void OnSecurityChanged(AvaloniaPropertyChangedEventArgs args)
        {
            // A null security (its window closed) leaves the chart as it is, as the K-line chart does.
            if (args.NewValue is null) return;
            // The ParentOldId of the new security's market is tested against each key of
            // BaseMarketStepDic with Contains. The loop never breaks, so a later match overwrites
            // an earlier one, and 30 stays when nothing matches.
            var market = ((Security)args.NewValue).Market.ParentOldId;
            int baseStep = 30;
            foreach (var item in ChartHelpers.BaseMarketStepDic)
            {
                if (item.Key.Contains(market))
                    baseStep = item.Value;
            }

            (Context as SecurityChartTrendDataContext).BaseStep = baseStep;
            // Runs after BaseStep is stored, so any redraw it triggers from cached data uses the
            // new step.
            ChangeViewVisibility();
            base.OnSecurityChanged(args);
        }

        /// <summary>
        /// Volume is hidden for foreign markets, MACD for spot, KDJ for foreign or spot, and BOLL
        /// for foreign, futures or spot. Only a flag that actually changes switches its indicator
        /// off and redraws from cacheTradingTrendData. One call can therefore redraw up to four
        /// times, or not at all.
        /// </summary>
        public void ChangeViewVisibility()
        {
            var context = base.DataContext as SecurityChartTrendDataContext;
            if (base.Security != null && context is not null)
            {
                var newValue = !base.Security.Market.IsOneOfForeign();
                if (newValue != context.VolumeButtonVisible)
                {
                    context.VolumeButtonVisible = newValue;
                    this.IndicatorStatusSwitch("Volume", false);
                    this.RefreshData(cacheTradingTrendData);
                }
                var newMACDValue = !base.Security.Market.IsSpot();
                if (newMACDValue != context.MACDButtonVisible)
                {
                    context.MACDButtonVisible = newMACDValue;
                    this.IndicatorStatusSwitch("MACDFS", false);
                    this.RefreshData(cacheTradingTrendData);
                }
                var newKDJValue = !base.Security.Market.IsOneOfForeign() && !base.Security.Market.IsSpot();
                if (newKDJValue != context.KDJButtonVisible)
                {
                    context.KDJButtonVisible = newKDJValue;
                    this.IndicatorStatusSwitch("KDJFS", false);
                    this.RefreshData(cacheTradingTrendData);
                }
                var newBOLLValue = !base.Security.Market.IsOneOfForeign() && !base.Security.Market.IsFutureOrSpot();
                if (newBOLLValue != context.BOLLButtonVisible)
                {
                    context.BOLLButtonVisible = newBOLLValue;
                    this.IndicatorStatusSwitch("BOLLFS", false);
                    this.RefreshData(cacheTradingTrendData);
                }
            }
        }
        #endregion Properties

        #region Private Methods

        /// <summary>
        /// Runs the action at once when already on the UI thread. Otherwise it queues the action at
        /// Send priority and returns without waiting.
        /// </summary>
        private void BeginInvoke(Action action)
        {
            if (!Dispatcher.UIThread.CheckAccess())
            {
                Dispatcher.UIThread.InvokeAsync(action, DispatcherPriority.Send);
            }
            else
            {
                action?.Invoke();
            }
        }

        #endregion Private Methods

    }
}
