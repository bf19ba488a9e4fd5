/*
 * Code-behind for a K-line chart control that turns pointer, wheel and resize input on its plot
 * panes into PersonalEventArgs and hands them to the KLineChartOperation command, so the view
 * model does the crosshair, drag, zoom and layout math. Pointer input does not come from the plots
 * directly: on attach to the visual tree, the handlers register with a shared
 * ChartEventNotifyController under the hash code of the enclosing IChartRoot, and on detach they
 * are removed under the same key. Each raw event is mapped to the plot pane under the pointer,
 * then turned into Y and X crosshair info or drag information. Visibility checks on the parent and
 * the control gate every forwarded event and the refresh commands. Hover handlers on the indicator
 * switches send an analytics action only after the pointer has stayed one second.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Glue;
using Privotec.Util;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.ChartEventManager;
using DrabeTia.Util;
using DrabeTia.Util.Extensions;
using DrabeTia.Util.Helpers;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Avalonia;
using OxyPlot.Series;
using Avalonia.LogicalTree;
using DynamicData;
using ReactiveUI;
namespace DrabeTia.Widgets;

public partial class SecurityKLineChart : PrivotecControl
{
    /// <summary>
    /// Key that links this control's event registrations to its chart root; set on attach and
    /// reused on detach so removal matches registration.
    /// </summary>
    private int chartRootHashCode;
    private IndicatorConfig _indicators;
    private string securityName;

    /// <summary>
    /// 主Chart与边框的间隔,用于K线图水平方向缩小放大时的计算，因通过左右坐标调整chart边框与周围的距离，加载初始化时计算KLine图的偏移值
    /// </summary>
    public double DirectFirstCandleMargin
    {
        get => GetValue(DirectFirstCandleMarginProperty);
        set => SetValue(DirectFirstCandleMarginProperty, value);
    }

    /// <summary>
    /// K线缩放倍数的初始化值，以三个小K线（红、绿、红）为一个单位,每个放大倍数为10，即一个一单位的小K线加原K线宽度
    /// </summary>
    public double DirectZoomIndex
    {
        get => GetValue(DirectZoomIndexProperty);
        set => SetValue(DirectZoomIndexProperty, value);
    }

    public string Period
    {
        get => GetValue(PeriodProperty);
        set => SetValue(PeriodProperty, value);
    }

    public ICommand KLineChartOperation
    {
        get => GetValue(KLineChartOperationProperty);
        set => SetValue(KLineChartOperationProperty, value);
    }

    public int DecimalDigit
    {
        get => GetValue(DecimalDigitProperty);
        set => SetValue(DecimalDigitProperty, value);
    }

    public int PointerIndex
    {
        get => GetValue(PointerIndexProperty);
        set => SetValue(PointerIndexProperty, value);
    }

    public IndicatorConfig Indicators
    {
        get => GetValue(IndicatorsProperty);
        set => SetValue(IndicatorsProperty, value);
    }

    public IBrush SecurityForeground
    {
        get => GetValue(SecurityForegroundProperty);
        set => SetValue(SecurityForegroundProperty, value);
    }

    public double MainChartBottomMargin
    {
        get => GetValue(MainChartBottomMarginProperty);
        set => SetValue(MainChartBottomMarginProperty, value);
    }

    public Period CurrentPeriod
    {
        get => GetValue(CurrentPeriodProperty);
        set => SetValue(CurrentPeriodProperty,value);
    }

    public int GapCount
    {
        get => GetValue(GapCountProperty);
        set => SetValue(GapCountProperty, value);
    }

    public ICommand OpenInvitation
    {
        get => GetValue(OpenInvitationProperty);
        set => SetValue(OpenInvitationProperty, value);
    }

    public ICommand OpenZhuan9Url
    {
        get => GetValue(OpenZhuan9UrlProperty);
        set => SetValue(OpenZhuan9UrlProperty, value);
    }

    public bool Is9ZhuanUsed
    {
        get => GetValue(Is9ZhuanUsedProperty);
        set => SetValue(Is9ZhuanUsedProperty, value);
    }

    public string SecurityName
    {
        get => securityName;
        set => SetAndRaise(SecurityNameProperty, ref securityName, value);
    }


    /// <summary>
    /// Runs on every security change; a null new security leaves the data context untouched.
    /// </summary>
    protected override void OnSecurityChanged(AvaloniaPropertyChangedEventArgs args)
    {
        base.OnSecurityChanged(args);
        var security = (Security)args.NewValue!;
        if (security == null) return;
        SecurityChartKLineDataContext ctx = DataContext as SecurityChartKLineDataContext;
        // Ex-right availability depends only on the market, so it is recomputed before the view
        // visibility check that follows.
        ctx.IsExRightAvailable = MarketUtilExtension.IsExRightAvailable(security.Market);
        ChangeViewVisibility();
    }

    /// <summary>
    /// 根据标的更改K线的复权、成交量、数据栏的显示
    /// </summary>
    public void ChangeViewVisibility()
    {
        // Does nothing until both a security and a SecurityChartKLineDataContext are present, so
        // it is safe to call before the data context is set.
        var ctx = DataContext as SecurityChartKLineDataContext;
        if (Security != null && ctx != null)
        {
            // Foreign markets hide volume; every other market shows it.
            bool visible = !Security.Market.IsOneOfForeign(); //是否需要显示
            
            //不是外盘显示成交量
            if (ctx.VolumeButtonVisible != visible)
            {
                ctx.VolumeButtonVisible = visible;
                IndicatorStatusSwitch("Volume", null);
                // Redraws from the cached K-line data so the pane layout follows the new volume
                // visibility without fetching data again.
                RefreshData(cacheTradingKLineData);
            }
        }
    }

    /// <summary>
    /// K线OX图，使用OxyPlot的Plot
    /// </summary>
    private readonly Plot candleMainPlot;
    private readonly Plot candleVolumePlot;
    private readonly Plot candleMacdPlot;
    private readonly Plot candleKdjPlot;
    private readonly Plot candleBollPlot;

    /// <summary>
    /// Panes that take part in hit testing for pointer events; filled once in the constructor.
    /// </summary>
    private readonly ConcurrentBag<Plot> plotList = new ConcurrentBag<Plot>();

    /// <summary>
    /// Last K-line data kept for redraws; ChangeViewVisibility passes it to RefreshData.
    /// </summary>
    private TradingKLineData cacheTradingKLineData = null;
   
    public SecurityKLineChart()
    {
        // The named controls exist only after the XAML is loaded, so every FindControl lookup must
        // come after this call.
        InitializeComponent();
        Context = new SecurityChartKLineDataContext(this);
        candleMainPlot = this.FindControl<Plot>("CandleMain");
        candleVolumePlot = this.FindControl<Plot>("CandleVolume");
        candleMacdPlot = this.FindControl<Plot>("CandleMACD");
        candleKdjPlot = this.FindControl<Plot>("CandleKDJ");
        // AddPlotToEventFactor skips missing panes, so a pane that the XAML does not declare is
        // simply left out of hit testing.
        AddPlotToEventFactor(candleKdjPlot);
        AddPlotToEventFactor(candleMacdPlot);
        AddPlotToEventFactor(candleVolumePlot);
        AddPlotToEventFactor(candleMainPlot);
        maIcon.PointerEntered += MaIcon_PointerEnter;
        // Context is built with a reference back to this control and then set as the DataContext
        // that ChangeViewVisibility and OnSecurityChanged cast back.
        DataContext = Context;

        // Children are wired by index, so the order of the switch panel's children in the XAML
        // must stay Volume, MACD, MA, KDJ.
        switchPanel.PointerPressed += SwitchPanel_Tapped;
        switchPanel.Children[0].PointerEntered += VolumePanel_Hover;
        switchPanel.Children[1].PointerEntered += MACDPanel_Hover;
        switchPanel.Children[2].PointerEntered += MAPanel_Hover;
        switchPanel.Children[3].PointerEntered += kdjPanel_Hover;

        // The third grid row starts collapsed to zero height.
        mainGrid.RowDefinitions[2].Height = GridLength.Parse("0");
        
        KLineExRightChangedCommand = ReactiveCommand.Create((string args) => KLineExRightChanged(args));
        cbxExRight.SelectionChangedEvent = KLineExRightChangedCommand;

        //在PlotArea双击时会报错，所以改用下面的，直接监视绑定，通过属性的变化来处理
        this.Bind(KLineChartBoundsProperty,
            new Binding("Bounds", BindingMode.OneWay) {Source = candleMainPlot});
        // Only this instance's changes are observed; KLineChartSizeChanged still works on
        // args.Sender instead of this.
        this.GetPropertyChangedObservable(KLineChartBoundsProperty).Subscribe(KLineChartSizeChanged);
        
        //小九专按钮
        _zhuan9Button = this.FindControl<PopupShieldButton>("ButtonZhuan9");
        _zhuan9Popup = this.FindControl<Popup>("zhuan9_pop");
        // The hover timer handlers are attached only when the function switch asks for the tip.
        if (_zhuan9Button != null && Singleton<FunctionSwitchHelper>.GetInstance().IsDisplay9ZhuanTip)
        {
            _zhuan9Button.PointerEntered += PointerStartTimer;
            _zhuan9Button.PointerExited += PointerStartTimer;
        }

        // Only this instance's changes are observed; a guest user always sees the mark, and any
        // other user sees it only while Is9ZhuanUsed is false.
        this.GetPropertyChangedObservable(Is9ZhuanUsedProperty).Subscribe(arg =>
        {
            if (arg.Sender == this)
            {
                if (DataCenter.Current.UserToken.IsGuest)
                {
                    _zhuan9Button.IsMark = true;
                    return;
                }

                _zhuan9Button.IsMark = !(bool)arg.NewValue;
            }
        });
    }

    /// <summary>
    /// Ignores null and duplicate plots, so calling it twice with the same pane adds it once.
    /// </summary>
    private void AddPlotToEventFactor(Plot plot)
    {
        if(!plotList.Contains(plot) && plot != null)
        {
            plotList.Add(plot);
        }
    }

    public List<ExRightStatus> KLineExRight
    {
        get => GetValue(KLineExRightProperty);
        set => SetValue(KLineExRightProperty, value);
    }

    private void KLineChartSizeChanged(AvaloniaPropertyChangedEventArgs args)
    {
        // Forwards only real size changes: both values must be Rects and differ, so re-layouts
        // that keep the same bounds send nothing.
        if (args.Sender is SecurityKLineChart && args.NewValue is Rect newRect && args.OldValue is Rect oldRect
                                             && oldRect.Equals(newRect) == false)
        {
            SecurityKLineChart control = args.Sender as SecurityKLineChart;
            if(control == null) return;
            PersonalEventArgs ce = new PersonalEventArgs{Args = newRect, TypeOption = EventTypeOption.SizeChanged};
            control.KLineChartOperation?.Execute(ce);
        }
    }
    private bool isHandleMove = false;

    /// <summary>
    /// Dwell filter: after one second the action is sent only if the pointer is still over the
    /// icon. Exceptions are caught and logged because an async void handler has no caller that
    /// could observe them.
    /// </summary>
    private async void MaIcon_PointerEnter(object sender, PointerEventArgs e) 
    {
        try
        {
            await Task.Delay(1000);  
            if (((PrivotecIcon)sender).IsPointerOver)
            {
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey,new CbasMouseInput{Left_value = CbasUserInput.hover}, "K线指标栏","设置");
            }
        }
        catch (Exception e1)
        {
            Logger.Warning(e1.Message+e1.StackTrace,true);
        }
    }


    #region 十字光标效果

    /// <summary>
    /// 获取主图、成交量、MACD三种表格中鼠标所在的
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    private Plot GetTriggeredPlot(PointerEventArgs args)
    {
        // Tests the pointer against each pane in that pane's own coordinates, edges included;
        // returns null when no pane contains it, and the handlers then do nothing because they
        // require a Plot.
        return this.plotList.FirstOrDefault(it =>
        {
            Point pt = args.GetPosition(it);
            Rect bounds = it.Bounds;
            if (pt.X >= 0 && pt.X <= bounds.Width
                          && pt.Y >= 0 && pt.Y <= bounds.Height)
            {
                return true;
            }

            return false;
        });
    }

    /// <summary>
    /// 处理鼠标按下鼠标左键时事件
    /// </summary>
    /// <param name="args"></param>
    private void PlotPointerPressedHandler(EventArgs args)
    {
        // Receives the raw event from the notify controller and resolves which pane it hit before
        // delegating.
        if (args is PointerEventArgs e) 
            // 防止加载没有完成，父类为空的情况。还有用户切换的情况，把父类设置为不可见，还是会收到通知，做下判断。
            if ((Parent as Control)?.IsVisible is true && ControlIsVisible)
                PlotPointerPressedHandler(GetTriggeredPlot(e), e);
    }

    private void PlotPointerPressedHandler(object? sender, PointerEventArgs e)
    {
        if (sender is Plot plot)
        {
            #region 计算十字光标
            // 将十字光标方法内置合到KLineDrag防止因优先级顺序执行不稳定
            PlotPointerMovedHandler(sender, e);
            #endregion

            // Position is taken relative to this control, not to the pane, so drag distances stay
            // comparable across panes.
            KLineDragArgs dragArgs = new KLineDragArgs
            {
                Position = e.GetPosition(this),
                IsLeftButtonPressed = e.GetCurrentPoint(this).Properties.IsLeftButtonPressed,
                IsHandled = e.Handled
            };
            PersonalEventArgs ke = new PersonalEventArgs{Args = dragArgs, TypeOption = EventTypeOption.KLineDrag};
            this.KLineChartOperation?.Execute(ke);
        }
    }

    /// <summary>
    /// 进行标题栏、K线图、MACD、成交量更改时的处理
    /// </summary>
    /// <param name="args"></param>
    private void PointerReleasedHanlder(EventArgs args)
    {
        // Set before the visibility check, so even an ignored release suppresses the next move
        // event.
        isHandleMove = true;
        if (args is PointerReleasedEventArgs e) 
            // 防止加载没有完成，父类为空的情况。还有用户切换的情况，把父类设置为不可见，还是会收到通知，做下判断。
            if ((Parent as Control)?.IsVisible is true && ControlIsVisible)
            {
                KLineDragArgs dragArgs = new KLineDragArgs
                {
                    Position = e.GetPosition(this),
                    IsLeftButtonPressed = e.InitialPressMouseButton == MouseButton.Left ,
                    IsHandled = e.Handled
                };

                PersonalEventArgs ke = new PersonalEventArgs { Args = dragArgs, TypeOption = EventTypeOption.KLineDragEnd };
                this.KLineChartOperation?.Execute(ke);
            }

    }

    /// <summary>
    /// 进行滚轮缩放时处理
    /// </summary>
    /// <param name="args"></param>
    private void PointerWheelChangedHandler(EventArgs args)
    {
        if (args is PointerWheelEventArgs e)
            // 防止加载没有完成，父类为空的情况。还有用户切换的情况，把父类设置为不可见，还是会收到通知，做下判断。
            if ((Parent as Control)?.IsVisible is true && ControlIsVisible)
            {
                // Marked handled so the wheel is used for zooming here and does not bubble further
                // up the tree.
                e.Handled = true;
                PersonalEventArgs ke = new PersonalEventArgs { Args = e, TypeOption = EventTypeOption.Wheel};
                this.KLineChartOperation?.Execute(ke);
            }
    }


    private int _pointerIndex = -1;

    private void PlotPointerMovedHandler(EventArgs args)
    {
        //判断鼠标事件是否处理，在滑动的处理过程中，如果将events设置为处理的值为true，那在鼠标释放时就不会触发mouseMove的固定频率，就不可能实现平滑滑动的效果，所以在PointerMove中进行记录是否处理的标志，如果是则需要鼠标抬起后将标识复位
        if (isHandleMove)
        {
            isHandleMove = false;
        }
        else
        {
            if (args is PointerEventArgs componentArg)
                // 防止加载没有完成，父类为空的情况。还有用户切换的情况，把父类设置为不可见，还是会收到通知，做下判断。
                if ((Parent as Control)?.IsVisible is true && ControlIsVisible)
                    PlotPointerMovedHandler(GetTriggeredPlot(componentArg), componentArg);
            }
    }

    private void PlotPointerMovedHandler(object sender, PointerEventArgs e)
    { 
        if (sender is Plot invokePlot)
        {

            //此处为了实现十字光标跟随鼠标平滑移动的效果，所以将原来的通过事件触发的效果更改为事件处理中进行直接调用
            ChartYAxisCalcInfo info = new ChartYAxisCalcInfo()
            {
                ActualHeight = invokePlot.Bounds.Height - (invokePlot).PlotMargins.Bottom - (invokePlot).PlotMargins.Top,
                MousePostionY = e.GetPosition(invokePlot).Y,
                RangeMin = invokePlot.Axes[0].Minimum,
                RangeMax = invokePlot.Axes[0].Maximum,
                PlotName = invokePlot.Name
            };
            // The Y crosshair is sent before the X crosshair for each move.
            PersonalEventArgs ke = new PersonalEventArgs{Args = info, TypeOption = EventTypeOption.CrossHairY };
            this.KLineChartOperation?.Execute(ke);
            // X info uses this control's full size and a position relative to this control, unlike
            // the Y info, so one vertical line can span all panes.
            ChartXAxisCalcInfo xAxisCalcInfo = new ChartXAxisCalcInfo
            {
                Height = Bounds.Height,
                Width = Bounds.Width,
                Position = e.GetPosition(this)
            };
            PersonalEventArgs personalEvent = new PersonalEventArgs { Args = xAxisCalcInfo, TypeOption = EventTypeOption.CrossHairX};
            this.KLineChartOperation?.Execute(personalEvent);
        }
    }
    
    /// <summary>
    /// 500 ms timer kept alongside the signal button and popup; the handlers that use it are
    /// attached in the constructor.
    /// </summary>
    private readonly System.Timers.Timer _zhuan9Timer = new System.Timers.Timer(500);
    private readonly DrabeTia.UI.Avalonia.Controls.PopupShieldButton _zhuan9Button;
    private readonly Popup _zhuan9Popup;
    
    /// <summary>
    /// 绑定事件
    /// </summary>
    protected override void PrivotecControlAttachedToVisualTree(object sender, VisualTreeAttachmentEventArgs e)
    {
        // Without an IChartRoot ancestor no handlers are registered, and this control gets no
        // pointer or wheel events.
        var dock = this.GetParent<DrabeTia.UI.ChartEventManager.IChartRoot>();
        if(dock != null)
        {
            chartRootHashCode = dock.GetHashCode();
            // All four handlers share one priority (Level3, below the draw layer's presses) and are keyed by the chart root hash plus
            // the event type.
            Singleton<ChartEventNotifyController>.GetInstance()?.RegisterEvnet(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerMoved), new ChartEventAndPriority(EnumPriorityLevel.Level3, PlotPointerMovedHandler));
            Singleton<ChartEventNotifyController>.GetInstance()?.RegisterEvnet(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerWheelChanged), new ChartEventAndPriority(EnumPriorityLevel.Level3, PointerWheelChangedHandler));
            // Avalonia 比winform事件频繁PreviewMouseLeftButtonDown事件与鼠标移动事件冲突，会影响横竖屏转屏模式内容效果，故使用OnMouseLeftButtonDown
            Singleton<ChartEventNotifyController>.GetInstance()?.RegisterEvnet(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerPressed), new ChartEventAndPriority(EnumPriorityLevel.Level3, PlotPointerPressedHandler));
            Singleton<ChartEventNotifyController>.GetInstance()?.RegisterEvnet(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerReleased), new ChartEventAndPriority(EnumPriorityLevel.Level3, PointerReleasedHanlder));
        }

        base.PrivotecControlAttachedToVisualTree(sender, e);
    }

    protected override void PrivotecControlDetachedFromVisualTree(object sender, VisualTreeAttachmentEventArgs e)
    {
        // Removal rebuilds the same identities from the stored hash code, so chartRootHashCode
        // must not change between attach and detach.
        Singleton<ChartEventNotifyController>.GetInstance()?.RemoveEvent(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerMoved) , new ChartEventAndPriority(EnumPriorityLevel.Level3, PlotPointerMovedHandler));
        Singleton<ChartEventNotifyController>.GetInstance()?.RemoveEvent(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerWheelChanged), new ChartEventAndPriority(EnumPriorityLevel.Level3, PointerWheelChangedHandler));
        Singleton<ChartEventNotifyController>.GetInstance()?.RemoveEvent(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerPressed), new ChartEventAndPriority(EnumPriorityLevel.Level3, PlotPointerPressedHandler));
        Singleton<ChartEventNotifyController>.GetInstance()?.RemoveEvent(new ChartEventIdentity(chartRootHashCode, EnumChartEventType.PointerReleased), new ChartEventAndPriority(EnumPriorityLevel.Level3, PointerReleasedHanlder));
        base.PrivotecControlDetachedFromVisualTree(sender, e);
    }
  

    #endregion


  
    /// <summary>
    /// Market changes are forwarded only while this control and its parent are visible.
    /// </summary>
    public override void MarketChanged(string market)
    {
        if ((Parent as Control)?.IsVisible is true && ControlIsVisible)
            MarketChangedCommand?.Execute(market);
    }

    public override void StartRefreshData()
    {
        // Without an indicator configuration, neither the styles nor the data refresh start.
        if (Indicators == null) return;
        
        // Picks the MA configuration for the current Period string; if none matches, null is
        // passed to the three refresh calls.
        var ind = Indicators.FirstOrDefault(i => i.Name == "MA" && i.Period == Period);
        // Indicator styles, switch state and plot layout are refreshed before data starts, so the
        // first data arrives into the right layout.
        RefreshIndicatorStyle(ind);
        RefreshSwitchStyle(ind, false);
        RefreshPlotByIndicator(ind);
        
        // Styles are applied even when hidden; only the data refresh command is held back for a
        // hidden control.
        if ((Parent as Control)?.IsVisible is true && ControlIsVisible) 
            StartRefreshDataCommand?.Execute(null);
    }

    public override void StopRefreshData()
    {
        // Runs without a visibility check, so stopping works even after the control has been
        // hidden.
        StopRefreshDataCommand?.Execute(null);
    }

    /// <summary>
    /// Same one-second dwell filter as the MA icon, sending the hover action with the volume
    /// switch's label.
    /// </summary>
    private async void VolumePanel_Hover(object sender, PointerEventArgs e)
    {
        try
        {
            await Task.Delay(1000);  
            if ((sender as Control).IsPointerOver)
            {
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey,new CbasMouseInput{Left_value = CbasUserInput.hover}, "K线指标栏","成交额");
            }
        }
        catch (Exception e1)
        {
            Logger.Warning(e1.Message+e1.StackTrace,true);
        }
    }

    /// <summary>
    /// Same dwell filter, sending the hover action with the MA switch's label.
    /// </summary>
    private async void MAPanel_Hover(object sender, PointerEventArgs e)
    {
        try
        {
            await Task.Delay(1000);  
            if ((sender as Control).IsPointerOver)
            {
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey,new CbasMouseInput{Left_value = CbasUserInput.hover}, "K线指标栏","均线");
            }
        }
        catch (Exception e1)
        {
            Logger.Warning(e1.Message+e1.StackTrace,true);
        }
    }
    /// <summary>
    /// Same dwell filter, sending the hover action with the KDJ label.
    /// </summary>
    private async void kdjPanel_Hover(object sender, PointerEventArgs e)
    {
        try
        {
            await Task.Delay(1000);  
            if ((sender as Control).IsPointerOver)
            {
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey,new CbasMouseInput{Left_value = CbasUserInput.hover}, "K线指标栏","KDJ");
            }
        }
        catch (Exception e1)
        {
            Logger.Warning(e1.Message+e1.StackTrace,true);
        }
    }

    /// <summary>
    /// Same dwell filter, sending the hover action with the MACD label.
    /// </summary>
    private async void MACDPanel_Hover(object sender, PointerEventArgs e)
    {
        try
        {
            await Task.Delay(1000);  
            if ((sender as Control).IsPointerOver)
            {
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey,new CbasMouseInput{Left_value = CbasUserInput.hover}, "K线指标栏","MACD");
            }
        }
        catch (Exception e1)
        {
            Logger.Warning(e1.Message+e1.StackTrace,true);
        }
    }

    /// <summary>
    /// Same dwell filter, sending the hover action with the BOLL label.
    /// </summary>
    private async void BOLLPanel_Hover(object sender, PointerEventArgs e)
    {
        try
        {
            await Task.Delay(1000);  
            if ((sender as Control).IsPointerOver)
            {
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey,new CbasMouseInput{Left_value = CbasUserInput.hover}, "K线指标栏","BOLL");
            }
        }
        catch (Exception e1)
        {
            Logger.Warning(e1.Message+e1.StackTrace,true);
        }
    }
}
