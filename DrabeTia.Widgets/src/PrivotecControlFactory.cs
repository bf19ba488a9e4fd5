/*
 * Turns a layout description into a live control, then wires known control types to a view-model
 * through Avalonia bindings. CreateComponent resolves a type by reflection and creates it. For
 * layout containers it hands down the child descriptions and a hide predicate. AddBinding is a
 * separate step: it switches on the control's runtime type and attaches a fixed set of bindings
 * whose paths start at the parent control's DataContext, so they produce values only once the
 * control sits under such a parent. Chart overlays bind every property straight to the parent's
 * view-model, while side panels first narrow their own DataContext to one child view-model and
 * resolve everything else against it.
 */
namespace DrabeTia.Widgets;
using System;
using Avalonia;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;

/// <summary>
/// Holds no instance state; the two static strings below are the only shared data, and only the
/// fallback type lookup reads them.
/// </summary>
public static class PrivotecControlFactory
{
    /// <summary>
    /// Default namespace put in front of a component key when the description does not give both a
    /// namespace and an assembly of its own; with key Chart the lookup name becomes
    /// DrabeTia.UI.Avalonia.Controls.Chart.
    /// </summary>
    static string _namespace = "DrabeTia.UI.Avalonia.Controls";
    /// <summary>
    /// Default assembly name, appended after a comma so the lookup string is assembly-qualified and
    /// Type.GetType searches that assembly rather than only the calling assembly and the core
    /// library.
    /// </summary>
    static string _assembly = "DrabeTia.UI.Avalonia";

    /// <summary>
    /// Returns a new control that has no parent and no bindings; this method never calls
    /// AddBinding, so view-model data reaches the control only after a caller does that. The func
    /// predicate is never evaluated here; it is only passed on to layouts.
    /// </summary>
    public static PrivotecControl CreateComponent(ComponentInfo info, Func<HideStatus,bool> func)
    {
        // A null result, when no type of that name can be found, is not checked here, and the next
        // call then throws ArgumentNullException.
        var t = TypeResolver(info);

        // The resolved type needs a public parameterless constructor, or Activator throws
        // MissingMethodException. The hard cast throws InvalidCastException when the created
        // object is not a PrivotecControl, instead of returning null.
        var control = (PrivotecControl)System.Activator.CreateInstance(t);

        // Only containers that implement IPrivotecLayout receive child descriptions; for any other
        // control info.Components is ignored even when it holds entries.
        if(control is IPrivotecLayout layout)
        {
            // The layout receives the raw child descriptions and the same hide predicate
            // unchanged; what it does with them is up to the layout, since this method does not
            // iterate the children itself.
            layout.LoadPrivotecComponents(info.Components,func);
        }

        return control;
    }

    /// <summary>
    /// Resolves a description to a runtime type. The description's own location is used only when
    /// NameSpace and Assembly are both non-empty; if either one is null or empty, both are dropped
    /// and the default namespace and assembly apply.
    /// </summary>
    public static Type TypeResolver(ComponentInfo info)
    {
        if (!String.IsNullOrEmpty(info.NameSpace) && !String.IsNullOrEmpty(info.Assembly))
        {
            // Example: NameSpace A.B, Key Trend and Assembly Lib give the type name A.B.Trend and
            // the lookup string A.B.Trend,Lib.
            var typeName = $"{info.NameSpace}.{info.Key}";
            // With the plain string overload, Type.GetType returns null rather than throwing when
            // no such type is found, and that null goes straight back to the caller.
            return Type.GetType($"{typeName},{info.Assembly}");
        }
        else
        {
            // Fallback: only Key is carried into the default-location lookup below, so a
            // description with only one of NameSpace or Assembly set resolves exactly like one
            // with neither.
            return TypeResolver(string.Empty,info.Key);
        }
    }

    /// <summary>
    /// Also serves as the TypeResolver of the Security bindings in AddBinding. That property takes
    /// a delegate over two strings, and this is the overload whose parameter list matches the
    /// method group. The name it builds always combines the default namespace and assembly with
    /// strType.
    /// </summary>
    public static Type TypeResolver(string ns,string strType)
    {
        // Example: strType SecurityInfo gives DrabeTia.UI.Avalonia.Controls.SecurityInfo, which
        // then becomes DrabeTia.UI.Avalonia.Controls.SecurityInfo,DrabeTia.UI.Avalonia.
        var typeName = $"{_namespace}.{strType}";
        // Returns null when the default assembly holds no type of that name, so every caller has
        // to cope with a null Type.
        return Type.GetType($"{typeName},{_assembly}");
    }

    /// <summary>
    /// Accepts any PrivotecControl. Types not listed in the switch come back untouched, and nothing
    /// here checks whether the control was already bound. Every path used below starts either at
    /// the parent's DataContext or at the control's own replaced DataContext, so the view-model
    /// must expose members with exactly these names.
    /// </summary>
    public static void AddBinding(PrivotecControl control)
    {
        // A throw from any Bind call leaves the control with only the bindings made before it; the
        // rest of that control's case is skipped.
        try
        {
            // Cases are tested from top to bottom and exactly one runs, so a control gets only the
            // binding set of the first type it matches.
            switch (control)
            {
                // Trend chart: every path starts at the parent's DataContext, so when the K-line
                // chart, cross-line mask and draw layer sit under the same parent, all of them
                // share one view-model and its values.
                case Widgets.SecurityTrendChart trend:
                    // Start and stop use trend-specific commands, so the trend and K-line charts
                    // can be started and stopped separately even when both are bound to one
                    // view-model.
                    trend.Bind      (PrivotecControl.StartRefreshDataCommandProperty, new Avalonia.Data.Binding("$parent.DataContext.TrendStartRefreshDataCommand")
                    {
                        Mode = Avalonia.Data.BindingMode.OneWay
                    });
                    trend.Bind      (PrivotecControl.StopRefreshDataCommandProperty, new Avalonia.Data.Binding("$parent.DataContext.TrendStopRefreshDataCommand")
                    {
                        Mode = Avalonia.Data.BindingMode.OneWay
                    });
                    // The security-change hook for this chart is RefreshTradingTrendCommand; each
                    // panel below binds this same control property to its own refresh command, so
                    // the control property carries a command rather than a security.
                    trend.Bind      (PrivotecControl.SecurityChangeProperty, 
                                    new Avalonia.Data.Binding("$parent.DataContext.RefreshTradingTrendCommand"){
                                    Mode = Avalonia.Data.BindingMode.OneWay});
                    // Periods, security name, trend data and indicators all flow one way from
                    // view-model to chart; edits made by the chart do not travel back through
                    // these bindings.
                    trend.Bind      (Widgets.SecurityTrendChart.PeriodsProperty, 
                                    new Avalonia.Data.Binding("$parent.DataContext.TradingTrendPeriods"){
                                    Mode = Avalonia.Data.BindingMode.OneWay});
                    trend.Bind      (Widgets.SecurityTrendChart.SecurityNameProperty, 
                                    new Avalonia.Data.Binding("$parent.DataContext.SecurityName"){
                                    Mode = Avalonia.Data.BindingMode.OneWay});
                    trend.Bind      (Widgets.SecurityTrendChart.TradingTrendDatasProperty, 
                                    new Avalonia.Data.Binding("$parent.DataContext.TradingTrendDatas"){
                                    Mode = Avalonia.Data.BindingMode.OneWay});    
                    // The same Indicators member feeds the K-line chart as well, so one indicator
                    // set in the view-model drives both charts.
                    trend.Bind      (Widgets.SecurityTrendChart.IndicatorsProperty, 
                                    new Avalonia.Data.Binding("$parent.DataContext.Indicators")
                                    {
                                    Mode = Avalonia.Data.BindingMode.OneWay
                                    });    
                    // TypeResolver supplies the default-location lookup above in case the binding
                    // has to resolve a type name; it does not change the Security value that is
                    // read.
                    trend.Bind      (Widgets.SecurityTrendChart.SecurityProperty, 
                                    new Avalonia.Data.Binding("$parent.DataContext.Security")
                                    {
                                        Mode = Avalonia.Data.BindingMode.OneWay,
                                        TypeResolver = TypeResolver
                                    });
                    trend.Bind      (SecurityTrendChart.SecurityForegroundProperty, 
                                    new Avalonia.Data.Binding("$parent.DataContext.SecurityForeground")
                                    {
                                        Mode = Avalonia.Data.BindingMode.OneWay
                                    });
                    // TrendChartOperationCommand is the trend chart's operation command; the
                    // K-line chart receives its own KLineChartOperationCommand instead.
                    trend.Bind      (SecurityTrendChart.TrendChartOperationProperty, 
                                    new Avalonia.Data.Binding("$parent.DataContext.TrendChartOperationCommand")
                                    {
                                        Mode = Avalonia.Data.BindingMode.OneWay
                                    });
                    // Both charts receive the same MarketChangedCommand, unlike their separate
                    // start and stop commands.
                    trend.Bind      (PrivotecControl.MarketChangedCommandProperty, 
                                    new Avalonia.Data.Binding("$parent.DataContext.MarketChangedCommand")
                                    {
                                        Mode = Avalonia.Data.BindingMode.OneWay
                                    });
                    // PointerIndex and DecimalDigit are read from the same paths by the K-line
                    // chart, so one view-model value positions or formats both charts at once.
                    trend.Bind      (Widgets.SecurityTrendChart.PointerIndexProperty, 
                                    new Avalonia.Data.Binding("$parent.DataContext.PointerIndex")
                                    {
                                        Mode = Avalonia.Data.BindingMode.OneWay
                                    });
                    trend.Bind      (Widgets.SecurityTrendChart.DecimalDigitProperty, 
                                    new Avalonia.Data.Binding("$parent.DataContext.DecimalDigit")
                                    {
                                        Mode = Avalonia.Data.BindingMode.OneWay
                                    });
                    // OneWayToSource: the chart writes PageInfo into the view-model and never
                    // reads it back, so a value set on the view-model does not change what the
                    // chart shows.
                    trend.Bind      (PrivotecControl.PageInfoProperty, 
                                    new Avalonia.Data.Binding("$parent.DataContext.PageInfo")
                                    {
                                        Mode = Avalonia.Data.BindingMode.OneWayToSource
                                    });   
                    // Also written by the chart. The trend chart uses TrendMainChartBottomMargin
                    // and the K-line chart uses KlineMainChartBottomMargin, so under one
                    // view-model the two never overwrite each other's margin.
                    trend.Bind      (SecurityTrendChart.MainChartBottomMarginProperty, 
                                    new Avalonia.Data.Binding("$parent.DataContext.TrendMainChartBottomMargin")
                                    {
                                        Mode = Avalonia.Data.BindingMode.OneWayToSource
                                    });                                                                                     
                    // The trend chart reads Period through PeriodProperty, while the K-line chart
                    // reads the same member through CurrentPeriodProperty; the draw layer and
                    // chips panel read it too, so one change reaches all four.
                    trend.Bind      (SecurityTrendChart.PeriodProperty, 
                                    new Avalonia.Data.Binding("$parent.DataContext.Period")
                                    {
                                        Mode = Avalonia.Data.BindingMode.OneWay
                                    });
                    // OpenGuestInvitationCommand and OpenZhuan9UrlCommand are the same view-model
                    // members for both charts, so either chart runs the shared command.
                    trend.Bind      (SecurityTrendChart.OpenInvitationProperty, 
                                    new Avalonia.Data.Binding("$parent.DataContext.OpenGuestInvitationCommand")
                                    {
                                        Mode = Avalonia.Data.BindingMode.OneWay
                                    });
                    trend.Bind      (SecurityTrendChart.OpenZhuan9UrlProperty,
                                    new Avalonia.Data.Binding("$parent.DataContext.OpenZhuan9UrlCommand"){
                                    Mode = Avalonia.Data.BindingMode.OneWay
                                    });
                    // TwoWay: a toggle made on the chart is written to IsTrend9ZhuanUsed and a
                    // change there updates the chart. The K-line chart keeps its own flag,
                    // IsKLine9ZhuanUsed, so the two charts are switched separately.
                    trend.Bind(Widgets.SecurityTrendChart.Is9ZhuanUsedProperty,
                                    new Avalonia.Data.Binding("$parent.DataContext.IsTrend9ZhuanUsed"){
                                    Mode = Avalonia.Data.BindingMode.TwoWay
                                    });
                    break;
                // K-line chart: the same pattern as the trend chart, with K-line commands, periods
                // and data, plus zoom index, first-candle margin, KLineExRight, gap count and the
                // percent display flag.
                case Widgets.SecurityKLineChart kLine:
                    // KLineStartRefreshDataCommand and KLineStopRefreshDataCommand are separate
                    // from the trend chart's pair, which keeps the two charts' refresh cycles
                    // apart.
                    kLine.Bind      (PrivotecControl.StartRefreshDataCommandProperty, 
                                    new Avalonia.Data.Binding("$parent.DataContext.KLineStartRefreshDataCommand"){
                                    Mode = Avalonia.Data.BindingMode.OneWay});
                    kLine.Bind      (PrivotecControl.StopRefreshDataCommandProperty, 
                                    new Avalonia.Data.Binding("$parent.DataContext.KLineStopRefreshDataCommand"){
                                    Mode = Avalonia.Data.BindingMode.OneWay});                    
                    // Security change runs RefreshTradingKLineCommand, the K-line counterpart of
                    // RefreshTradingTrendCommand.
                    kLine.Bind      (PrivotecControl.SecurityChangeProperty, new Avalonia.Data.Binding("$parent.DataContext.RefreshTradingKLineCommand"){
                                    Mode = Avalonia.Data.BindingMode.OneWay});
                    kLine.Bind      (Widgets.SecurityKLineChart.SecurityNameProperty, 
                                    new Avalonia.Data.Binding("$parent.DataContext.SecurityName"){
                                    Mode = Avalonia.Data.BindingMode.OneWay});                    
                    kLine.Bind      (Widgets.SecurityKLineChart.KLineChartOperationProperty, 
                                    new Avalonia.Data.Binding("$parent.DataContext.KLineChartOperationCommand"){
                                    Mode = Avalonia.Data.BindingMode.OneWay});                    
                    // TradingKLinePeriods and TradingKLineDatas are the K-line's own members;
                    // nothing here shares them with the trend chart.
                    kLine.Bind      (Widgets.SecurityKLineChart.PeriodsProperty, 
                                    new Avalonia.Data.Binding("$parent.DataContext.TradingKLinePeriods"){
                                    Mode = Avalonia.Data.BindingMode.OneWay});    
                    kLine.Bind      (Widgets.SecurityKLineChart.TradingKLineDatasProperty, 
                                    new Avalonia.Data.Binding("$parent.DataContext.TradingKLineDatas"){
                                    Mode = Avalonia.Data.BindingMode.OneWay});    
                    kLine.Bind      (Widgets.SecurityKLineChart.IndicatorsProperty, 
                                    new Avalonia.Data.Binding("$parent.DataContext.Indicators"){
                                    Mode = Avalonia.Data.BindingMode.OneWay});    
                    kLine.Bind      (Widgets.SecurityKLineChart.PointerIndexProperty, 
                                    new Avalonia.Data.Binding("$parent.DataContext.PointerIndex"){
                                    Mode = Avalonia.Data.BindingMode.OneWay});
                    // ZoomIndex and FirstCandleMargin are only read, through the Direct
                    // properties; no zoom or scroll state made on the chart is written back to the
                    // view-model by these bindings.
                    kLine.Bind      (Widgets.SecurityKLineChart.DirectZoomIndexProperty,
                                     new Avalonia.Data.Binding("$parent.DataContext.ZoomIndex"){
                                     Mode = Avalonia.Data.BindingMode.OneWay});
                    kLine.Bind      (Widgets.SecurityKLineChart.DirectFirstCandleMarginProperty,
                                     new Avalonia.Data.Binding("$parent.DataContext.FirstCandleMargin"){
                                     Mode = Avalonia.Data.BindingMode.OneWay});
                    // KLineExRightProperty takes its value from the view-model member
                    // LstRightCurrentPage.
                    kLine.Bind      (Widgets.SecurityKLineChart.KLineExRightProperty,
                                     new Avalonia.Data.Binding("$parent.DataContext.LstRightCurrentPage"){
                                     Mode = Avalonia.Data.BindingMode.OneWay});
                    kLine.Bind      (Widgets.SecurityKLineChart.SecurityProperty, 
                                     new Avalonia.Data.Binding("$parent.DataContext.Security")
                                     {
                                       Mode = Avalonia.Data.BindingMode.OneWay,
                                       TypeResolver = TypeResolver
                                     });
                    kLine.Bind      (SecurityKLineChart.SecurityForegroundProperty, 
                                    new Avalonia.Data.Binding("$parent.DataContext.SecurityForeground")
                                    {
                                        Mode = Avalonia.Data.BindingMode.OneWay
                                    });
                    kLine.Bind      (PrivotecControl.MarketChangedCommandProperty, 
                                    new Avalonia.Data.Binding("$parent.DataContext.MarketChangedCommand")
                                    {
                                        Mode = Avalonia.Data.BindingMode.OneWay
                                    });
                    kLine.Bind      (Widgets.SecurityKLineChart.DecimalDigitProperty, 
                                    new Avalonia.Data.Binding("$parent.DataContext.DecimalDigit")
                                    {
                                        Mode = Avalonia.Data.BindingMode.OneWay
                                    });
                    // Chart-to-view-model only, like the trend chart's margin; setting
                    // KlineMainChartBottomMargin on the view-model has no effect on the chart.
                    kLine.Bind      (SecurityKLineChart.MainChartBottomMarginProperty, 
                                    new Avalonia.Data.Binding("$parent.DataContext.KlineMainChartBottomMargin")
                                    {
                                        Mode = Avalonia.Data.BindingMode.OneWayToSource
                                    });
                    kLine.Bind      (SecurityKLineChart.CurrentPeriodProperty, 
                                    new Avalonia.Data.Binding("$parent.DataContext.Period")
                                    {
                                        Mode = Avalonia.Data.BindingMode.OneWay
                                    });
                    // GapCount is read one way; this is the only control in the switch that binds
                    // it.
                    kLine.Bind      (SecurityKLineChart.GapCountProperty, 
                                    new Avalonia.Data.Binding("$parent.DataContext.GapCount")
                                    {
                                        Mode = Avalonia.Data.BindingMode.OneWay
                                    });
                    kLine.Bind      (SecurityKLineChart.OpenInvitationProperty, 
                                    new Avalonia.Data.Binding("$parent.DataContext.OpenGuestInvitationCommand"){
                                    Mode = Avalonia.Data.BindingMode.OneWay});
                    kLine.Bind      (SecurityKLineChart.OpenZhuan9UrlProperty,
                                    new Avalonia.Data.Binding("$parent.DataContext.OpenZhuan9UrlCommand"){
                                    Mode = Avalonia.Data.BindingMode.OneWay
                                    });
                    // Two-way like the trend flag, but on IsKLine9ZhuanUsed.
                    kLine.Bind(SecurityKLineChart.Is9ZhuanUsedProperty,
                                    new Avalonia.Data.Binding("$parent.DataContext.IsKLine9ZhuanUsed"){
                                    Mode = Avalonia.Data.BindingMode.TwoWay
                                    });
                    // Read-only here. The draw layer is the control that writes KLineShowPercent,
                    // so under a shared view-model its value reaches this chart by way of the
                    // view-model.
                    kLine.Bind(SecurityKLineChart.KLineShowPercentProperty, new Avalonia.Data.Binding("$parent.DataContext.KLineShowPercent")
                    {
                        Mode = Avalonia.Data.BindingMode.OneWay
                    });
                    break;

                // Cross-line mask overlay: it displays cursor state kept in the view-model. Only
                // its visibility is two-way; every other value flows into the mask.
                case Widgets.CrossLineMask mask:
                    // TwoWay on IsVisible: hiding the mask from inside writes false to
                    // CrossLineAndFloatWindowVisible, and the view-model can show or hide it too.
                    // CrossLineVisible and FloatWindowVisible below are separate, one-way flags.
                    mask.Bind       (Avalonia.Visual.IsVisibleProperty,new Avalonia.Data.Binding("$parent.DataContext.CrossLineAndFloatWindowVisible")
                    {
                      Mode = Avalonia.Data.BindingMode.TwoWay
                    });
                    // Margin is set only from CrossLineMaskMargin; the mask never reports its own
                    // margin back.
                    mask.Bind       (Avalonia.Layout.Layoutable.MarginProperty,
                                     new Avalonia.Data.Binding("$parent.DataContext.CrossLineMaskMargin"){
                                     Mode = Avalonia.Data.BindingMode.OneWay
                                     });
                    // The horizontal and vertical line positions are read from HorizontalLineY and
                    // VerticalLineX; the mask does not write them through these bindings.
                    mask.Bind       (Widgets.CrossLineMask.HorizontalLineYProperty,
                                     new Avalonia.Data.Binding("$parent.DataContext.HorizontalLineY"){
                                     Mode = Avalonia.Data.BindingMode.OneWay
                                     });
                    mask.Bind       (Widgets.CrossLineMask.VerticalLineXProperty,
                                     new Avalonia.Data.Binding("$parent.DataContext.VerticalLineX"){
                                     Mode = Avalonia.Data.BindingMode.OneWay
                                     });                                                                        
                    mask.Bind       (Widgets.CrossLineMask.CrossLineVisibleProperty,
                                     new Avalonia.Data.Binding("$parent.DataContext.CrossLineVisible"){
                                     Mode = Avalonia.Data.BindingMode.OneWay});
                    mask.Bind       (Widgets.CrossLineMask.FloatWindowVisibleProperty, new Avalonia.Data.Binding("$parent.DataContext.FloatWindowVisible")
                    {
                      Mode = Avalonia.Data.BindingMode.OneWay
                    });
                    // The three slider labels are plain values read one way from BottomSliderText,
                    // LeftSliderText and RightSliderText.
                    mask.Bind       (Widgets.CrossLineMask.BottomSliderTextProperty,
                                     new Avalonia.Data.Binding("$parent.DataContext.BottomSliderText"){
                                     Mode = Avalonia.Data.BindingMode.OneWay
                                     });
                    mask.Bind       (Widgets.CrossLineMask.LeftSliderTextProperty,
                                     new Avalonia.Data.Binding("$parent.DataContext.LeftSliderText"){
                                     Mode = Avalonia.Data.BindingMode.OneWay
                                     });
                                     mask.Bind       (Widgets.CrossLineMask.RightSliderTextProperty,
                                     new Avalonia.Data.Binding("$parent.DataContext.RightSliderText"){
                                     Mode = Avalonia.Data.BindingMode.OneWay
                                     });
                     // FloatWindowData is read one way into FloatWindowProperty, apart from the
                     // visibility flag that governs the float window.
                     mask.Bind       (Widgets.CrossLineMask.FloatWindowProperty,
                                     new Avalonia.Data.Binding("$parent.DataContext.FloatWindowData"){
                                     Mode = Avalonia.Data.BindingMode.OneWay
                                     });
                     break;
                // Draw layer over the chart. It mixes reads, writes and two-way values, so it
                // consumes chart data and also reports interval selection state back to the
                // view-model.
                case Widgets.DrawLayerMask drawLayer:
                     drawLayer.Bind  (Widgets.DrawLayerMask.SecurityProperty, 
                                     new Avalonia.Data.Binding("$parent.DataContext.Security")
                                     {
                                        Mode = Avalonia.Data.BindingMode.OneWay,
                                        TypeResolver = TypeResolver
                                     });
                     // IntervalRange is written by the layer into the view-model; the view-model
                     // cannot set the layer's range through this binding.
                     drawLayer.Bind  (Widgets.DrawLayerMask.IntervalRangeProperty, 
                                     new Avalonia.Data.Binding("$parent.DataContext.IntervalRange")
                                     {
                                       Mode = Avalonia.Data.BindingMode.OneWayToSource
                                     });    
                     // IsVisbleMenuProperty and SelectedRectValid are kept in step both ways, so a
                     // change on either side updates the other.
                     drawLayer.Bind  (Widgets.DrawLayerMask.IsVisbleMenuProperty, 
                                     new Avalonia.Data.Binding("$parent.DataContext.SelectedRectValid")
                                     {
                                       Mode = Avalonia.Data.BindingMode.TwoWay
                                     });
                     // CalculateIntervalCommand and UpdateIntervalCommand are handed to the layer
                     // as commands, so the interval work they do belongs to the view-model and
                     // runs when the layer executes them.
                     drawLayer.Bind  (Widgets.DrawLayerMask.CalculateIntervalProperty, 
                                     new Avalonia.Data.Binding("$parent.DataContext.CalculateIntervalCommand")
                                     {
                                       Mode = Avalonia.Data.BindingMode.OneWay
                                     });  
                     drawLayer.Bind  (Widgets.DrawLayerMask.UpdateIntervalProperty, 
                                     new Avalonia.Data.Binding("$parent.DataContext.UpdateIntervalCommand")
                                     {
                                       Mode = Avalonia.Data.BindingMode.OneWay
                                     });   
                     // RealIntervalRect is two-way, unlike IntervalRange, so either the layer or
                     // the view-model can set the rectangle.
                     drawLayer.Bind  (Widgets.DrawLayerMask.RealIntervalRectProperty, 
                                     new Avalonia.Data.Binding("$parent.DataContext.RealIntervalRect")
                                     {
                                       Mode = Avalonia.Data.BindingMode.TwoWay
                                     });                                     
                     // Interval statistics come in one way from IntervalData; the layer cannot
                     // change them through this binding.
                     drawLayer.Bind  (Widgets.DrawLayerMask.IntervalStatisticsDataProperty, 
                                     new Avalonia.Data.Binding("$parent.DataContext.IntervalData")
                                     {
                                       Mode = Avalonia.Data.BindingMode.OneWay
                                     }); 
                     // CanvasBounds is read from DrawLayerRect; the layer does not report its own
                     // size back here.
                     drawLayer.Bind  (Widgets.DrawLayerMask.CanvasBoundsProperty, 
                                     new Avalonia.Data.Binding("$parent.DataContext.DrawLayerRect")
                                     {
                                       Mode = Avalonia.Data.BindingMode.OneWay
                                     }); 
                     // IsClearCanvas is only read, so the layer cannot reset the flag through this
                     // binding.
                     drawLayer.Bind  (Widgets.DrawLayerMask.IsClearCanvasProperty, 
                                     new Avalonia.Data.Binding("$parent.DataContext.IsClearCanvas")
                                     {
                                       Mode = Avalonia.Data.BindingMode.OneWay,
                                     }); 
                    // The layer receives UpdateMaxPointXCommand and reads MaxPointX one way on its
                    // own; a new MaxPointX reaches the layer only after the view-model changes
                    // that member.
                    drawLayer.Bind(Widgets.DrawLayerMask.UpdatePointValidXProperty,
                                     new Avalonia.Data.Binding("$parent.DataContext.UpdateMaxPointXCommand")
                                     {
                                       Mode = Avalonia.Data.BindingMode.OneWay
                                     });
                    drawLayer.Bind(Widgets.DrawLayerMask.MaxPointXProperty,
                                     new Avalonia.Data.Binding("$parent.DataContext.MaxPointX")
                                     {
                                       Mode = Avalonia.Data.BindingMode.OneWay
                                     });
                    // The menu configuration comes from TrendMenuConfig; this is the only menu
                    // configuration bound anywhere in the switch.
                    drawLayer.Bind(Widgets.DrawLayerMask.MenuConfigProperty,
                                     new Avalonia.Data.Binding("$parent.DataContext.TrendMenuConfig")
                                     {
                                       Mode = Avalonia.Data.BindingMode.OneWay
                                     });
                    drawLayer.Bind(Widgets.DrawLayerMask.SimpleF10DataProperty,
                                    new Avalonia.Data.Binding("$parent.DataContext.SimpleF10Data"){
                                    Mode = Avalonia.Data.BindingMode.OneWay
                                    });
                    // Same TradingTrendDatas source as the trend chart, so both controls see one
                    // data set.
                    drawLayer.Bind(Widgets.DrawLayerMask.TradingTrendDatasProperty,
                                    new Avalonia.Data.Binding("$parent.DataContext.TradingTrendDatas"){
                                    Mode = Avalonia.Data.BindingMode.OneWay
                                    });
                    drawLayer.Bind(DrawLayerMask.PeriodProperty,
                                    new Avalonia.Data.Binding("$parent.DataContext.Period"){
                                    Mode = Avalonia.Data.BindingMode.OneWay
                                    });
                    // OneWayToSource: the layer writes KLineShowPercent, and the K-line chart
                    // reads the same path one way, so the value passes from layer to chart through
                    // the shared view-model.
                    drawLayer.Bind(DrawLayerMask.KLineShowPercentProperty, new Avalonia.Data.Binding("$parent.DataContext.KLineShowPercent")
                    {
                        Mode = Avalonia.Data.BindingMode.OneWayToSource
                    });
                    // OpenSecurityTagCommand is handed to the layer as a command; the layer runs
                    // it, but the work belongs to the view-model.
                    drawLayer.Bind(DrawLayerMask.OnOpenSecurityTagCommandProperty, 
                                    new Avalonia.Data.Binding("$parent.DataContext.OpenSecurityTagCommand")
                                    {
                                       Mode = Avalonia.Data.BindingMode.OneWay
                                    });
                     break;
                // Chips panel: like the charts, it binds straight to the parent's view-model and
                // does not replace its own DataContext.
                case Widgets.ChipsControl chips:
                    chips.Bind      (Widgets.ChipsControl.SecurityProperty, 
                                     new Avalonia.Data.Binding("$parent.DataContext.Security")
                                     {
                                        Mode = Avalonia.Data.BindingMode.OneWay,
                                        TypeResolver = TypeResolver
                                     });
                    chips.Bind      (Widgets.ChipsControl.PeriodProperty, 
                                     new Avalonia.Data.Binding("$parent.DataContext.Period")
                                     {
                                        Mode = Avalonia.Data.BindingMode.OneWay
                                     });
                    // SelectTime, DrawAreaHeight and DisplayKLineDatas come in one way from the
                    // parent view-model, next to the shared Security and Period.
                    chips.Bind      (Widgets.ChipsControl.SelectTimeProperty, 
                                     new Avalonia.Data.Binding("$parent.DataContext.SelectTime")
                                     {
                                        Mode = Avalonia.Data.BindingMode.OneWay
                                     });
                    chips.Bind      (Widgets.ChipsControl.DrawAreaHeightProperty, 
                                     new Avalonia.Data.Binding("$parent.DataContext.DrawAreaHeight")
                                     {
                                        Mode = Avalonia.Data.BindingMode.OneWay
                                     });
                    chips.Bind      (Widgets.ChipsControl.DisplayKLineDatasProperty, 
                                     new Avalonia.Data.Binding("$parent.DataContext.DisplayKLineDatas")
                                     {
                                        Mode = Avalonia.Data.BindingMode.OneWay
                                     });
                    // CursorY and IsVisibleCursor are read one way; the panel does not report
                    // cursor movement back through them.
                    chips.Bind      (Widgets.ChipsControl.CursorYProperty, 
                                     new Avalonia.Data.Binding("$parent.DataContext.CursorY")
                                     {
                                        Mode = Avalonia.Data.BindingMode.OneWay
                                     });
                    chips.Bind      (Widgets.ChipsControl.IsVisibleCursorProperty, 
                                     new Avalonia.Data.Binding("$parent.DataContext.IsVisibleCursor")
                                     {
                                        Mode = Avalonia.Data.BindingMode.OneWay
                                     });           
                    // IsVisible follows the parent view-model's IsVisible member one way, so
                    // hiding the panel from inside is not reported back.
                    chips.Bind      (Avalonia.Visual.IsVisibleProperty, 
                                     new Avalonia.Data.Binding("$parent.DataContext.IsVisible")
                                     {
                                        Mode = Avalonia.Data.BindingMode.OneWay
                                     });     
                    // ChipsType is two-way, so a type switch made on the panel is stored in the
                    // view-model and a change there updates the panel.
                    chips.Bind      (Widgets.ChipsControl.ChipsTypeProperty, 
                                     new Avalonia.Data.Binding("$parent.DataContext.ChipsType")
                                     {
                                        Mode = Avalonia.Data.BindingMode.TwoWay
                                     });
                    // The panel's settings come from the view-model member named Setting.
                    chips.Bind      (Widgets.ChipsControl.ChipsSettingProperty, 
                                     new Avalonia.Data.Binding("$parent.DataContext.Setting")
                                     {
                                        Mode = Avalonia.Data.BindingMode.OneWay
                                     });
                    // DistributionInfo is two-way, so the panel can both read it and write a new
                    // value into the view-model.
                    chips.Bind      (Widgets.ChipsControl.DistributionInfoProperty, 
                                     new Avalonia.Data.Binding("$parent.DataContext.DistributionInfo")
                                     {
                                        Mode = Avalonia.Data.BindingMode.TwoWay
                                     });

                    // CrossLineRightValue is two-way as well, which makes it one of three members
                    // this panel writes back.
                    chips.Bind      (Widgets.ChipsControl.CrossLineRightValueProperty, 
                                     new Avalonia.Data.Binding("$parent.DataContext.CrossLineRightValue")
                                     {
                                        Mode = Avalonia.Data.BindingMode.TwoWay
                                     });
                     break;
                // News list: it first points its own DataContext at InfomationViewModel, then
                // binds the rest with short paths that resolve against that child view-model.
                case SecurityNewsListBox securityNewsListBox:
                    // This binding must keep the $parent prefix. Once it applies, the control's
                    // own DataContext is the child view-model, so a plain path would look for
                    // InfomationViewModel inside that child.
                    securityNewsListBox.Bind(StyledElement.DataContextProperty, new Avalonia.Data.Binding("$parent.DataContext.InfomationViewModel"){
                    Mode = Avalonia.Data.BindingMode.OneWay
                    });
                    // Short path: resolved against InfomationViewModel, and resolved again
                    // whenever the parent supplies a different child view-model.
                    securityNewsListBox.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.StartRefreshDataCommandProperty, 
                                new Avalonia.Data.Binding("StartRefreshDataCommand"){
                                    Mode = Avalonia.Data.BindingMode.OneWay
                                });  
                    securityNewsListBox.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.MarketChangedCommandProperty, 
                                new Avalonia.Data.Binding("MarketChangedCommand"){
                                    Mode = Avalonia.Data.BindingMode.OneWay
                                });                                        
                    // Stop uses StopRefreshNewsCommand, not the StopRefreshDataCommand name used
                    // by the other panels.
                    securityNewsListBox.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.StopRefreshDataCommandProperty, 
                                new Avalonia.Data.Binding("StopRefreshNewsCommand"){
                                    Mode = Avalonia.Data.BindingMode.OneWay
                                });     
                    // RefreshNewsCommand is the security-change hook for this list.
                    securityNewsListBox.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.SecurityChangeProperty, 
                                new Avalonia.Data.Binding("RefreshNewsCommand"){
                                    Mode = Avalonia.Data.BindingMode.OneWay
                                });
                    // Security here is the child view-model's own member, not the parent's
                    // Security that the charts read.
                    securityNewsListBox.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.SecurityProperty, 
                                new Avalonia.Data.Binding("Security")
                                {
                                    Mode = Avalonia.Data.BindingMode.OneWay,
                                    TypeResolver = TypeResolver
                                });
                    break;
                // Quote detail: it binds only a DataContext, a security-change command and the
                // security; no start, stop or market-changed command is bound.
                case QuoteDetailLayout quoteDetailLayout:
                    // HandicapViewModel becomes this control's DataContext, and the two short
                    // paths below resolve against it.
                    quoteDetailLayout.Bind(StyledElement.DataContextProperty, new Avalonia.Data.Binding("$parent.DataContext.HandicapViewModel"){
                                        Mode = Avalonia.Data.BindingMode.OneWay
                                        });
                    // RefreshQuoteDetailCommand is looked up on HandicapViewModel, not on the
                    // parent.
                    quoteDetailLayout.Bind(PrivotecControl.SecurityChangeProperty,
                                        new Avalonia.Data.Binding("RefreshQuoteDetailCommand"){
                                        Mode = Avalonia.Data.BindingMode.OneWay});
                    quoteDetailLayout.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.SecurityProperty, 
                                new Avalonia.Data.Binding("Security")
                                {
                                    Mode = Avalonia.Data.BindingMode.OneWay,
                                    TypeResolver = TypeResolver
                                });
                    break;
                // Bid/ask board: only its DataContext is set, so anything inside it that binds by
                // DataContext resolves against BidAsk.
                case Widgets.BidAskBoard bidAsk:
                    bidAsk.Bind(StyledElement.DataContextProperty, new Avalonia.Data.Binding("$parent.DataContext.BidAsk")
                    {
                    Mode = Avalonia.Data.BindingMode.OneWay
                    });
                    break;
                // Trading history: the full set of refresh, stop, market and security bindings,
                // plus its own list data, all resolved against TradeHistory.
                case Widgets.TradingHistory trading:
                    trading.Bind(StyledElement.DataContextProperty, new Avalonia.Data.Binding("$parent.DataContext.TradeHistory")
                    {
                    Mode = Avalonia.Data.BindingMode.OneWay
                    });
                    // RefreshTradingHistoryCommand is the security-change hook.
                    trading.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.SecurityChangeProperty, new Avalonia.Data.Binding("RefreshTradingHistoryCommand")
                    {
                        Mode = Avalonia.Data.BindingMode.OneWay
                    });                    
                    trading.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.MarketChangedCommandProperty, new Avalonia.Data.Binding("MarketChangedCommand"){
                    Mode = Avalonia.Data.BindingMode.OneWay
                    });                    
                    trading.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.StartRefreshDataCommandProperty, new Avalonia.Data.Binding("StartRefreshDataCommand"){
                    Mode = Avalonia.Data.BindingMode.OneWay
                    });                    
                    trading.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.StopRefreshDataCommandProperty, new Avalonia.Data.Binding("StopRefreshDataCommand"){
                    Mode = Avalonia.Data.BindingMode.OneWay});                    
                    trading.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.SecurityProperty, new Avalonia.Data.Binding("Security")
                    {
                        Mode = Avalonia.Data.BindingMode.OneWay,
                        TypeResolver = TypeResolver
                    });
                    // AmountSet is read one way from TradeHistory.
                    trading.Bind(Widgets.TradingHistory.AmountSetProperty, new Avalonia.Data.Binding("AmountSet"){
                    Mode = Avalonia.Data.BindingMode.OneWay});
                    // IsDataFrozenProperty takes its value from the view-model member
                    // IsHaveNewest.
                    trading.Bind(Widgets.TradingHistory.IsDataFrozenProperty,
                                    new Avalonia.Data.Binding("IsHaveNewest"){
                                    Mode = Avalonia.Data.BindingMode.OneWay
                                    });
                    // ReloadItemsCommand and the item data QuoteTradingHistoryDatas both come from
                    // TradeHistory; the list receives its rows only through ItemDatasProperty.
                    trading.Bind(Widgets.TradingHistory.ReloadItemsProperty,
                                    new Avalonia.Data.Binding("ReloadItemsCommand"){
                                    Mode = Avalonia.Data.BindingMode.OneWay
                                    });
                    trading.Bind(Widgets.TradingHistory.ItemDatasProperty,
                                    new Avalonia.Data.Binding("QuoteTradingHistoryDatas"){
                                    Mode = Avalonia.Data.BindingMode.OneWay
                                    });
                    break;
                // Main funds panel: the same pattern, with MainFund as its DataContext and
                // RefreshMainFundCommand as the security-change hook.
                case Widgets.MainFunds mainfundFlow:
                    mainfundFlow.Bind(StyledElement.DataContextProperty, new Avalonia.Data.Binding("$parent.DataContext.MainFund")
                    {
                    Mode = Avalonia.Data.BindingMode.OneWay
                    });
                    mainfundFlow.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.SecurityChangeProperty, new Avalonia.Data.Binding("RefreshMainFundCommand")
                    {
                        Mode = Avalonia.Data.BindingMode.OneWay
                    });
                    // The chart data comes from MainFundDatas on the MainFund view-model.
                    mainfundFlow.Bind(Widgets.MainFunds.MainFundDatasProperty, new Avalonia.Data.Binding("MainFundDatas")
                    {
                        Mode = Avalonia.Data.BindingMode.OneWay
                    });  
                    mainfundFlow.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.MarketChangedCommandProperty, new Avalonia.Data.Binding("MarketChangedCommand"){
                    Mode = Avalonia.Data.BindingMode.OneWay
                    });
                    mainfundFlow.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.StartRefreshDataCommandProperty, new Avalonia.Data.Binding("StartRefreshDataCommand"){
                    Mode = Avalonia.Data.BindingMode.OneWay
                    });                    
                    mainfundFlow.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.StopRefreshDataCommandProperty, new Avalonia.Data.Binding("StopRefreshDataCommand"){
                    Mode = Avalonia.Data.BindingMode.OneWay});                    
                    mainfundFlow.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.SecurityProperty, new Avalonia.Data.Binding("Security")
                    {
                        Mode = Avalonia.Data.BindingMode.OneWay,
                        TypeResolver = TypeResolver
                    });
                    break;
                // Finance panel: its DataContext becomes the parent's FinancePanel member, data
                // comes from FinanceDatas, and a security change runs RefreshFinanceCommand.
                case Widgets.FinancePanel finance:
                    finance.Bind(StyledElement.DataContextProperty, new Avalonia.Data.Binding("$parent.DataContext.FinancePanel")
                    {
                    Mode = Avalonia.Data.BindingMode.OneWay
                    });
                    finance.Bind(Widgets.FinancePanel.FinanceDatasProperty, new Avalonia.Data.Binding("FinanceDatas")
                    {
                        Mode = Avalonia.Data.BindingMode.OneWay
                    });  
                    finance.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.SecurityChangeProperty, new Avalonia.Data.Binding("RefreshFinanceCommand")
                    {
                        Mode = Avalonia.Data.BindingMode.OneWay
                    });
                    finance.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.MarketChangedCommandProperty, new Avalonia.Data.Binding("MarketChangedCommand"){
                    Mode = Avalonia.Data.BindingMode.OneWay
                    });
                    finance.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.StartRefreshDataCommandProperty, new Avalonia.Data.Binding("StartRefreshDataCommand"){
                    Mode = Avalonia.Data.BindingMode.OneWay
                    });                    
                    finance.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.StopRefreshDataCommandProperty, new Avalonia.Data.Binding("StopRefreshDataCommand"){
                    Mode = Avalonia.Data.BindingMode.OneWay});                    
                    finance.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.SecurityProperty, new Avalonia.Data.Binding("Security")
                    {
                        Mode = Avalonia.Data.BindingMode.OneWay,
                        TypeResolver = TypeResolver
                    });
                    break;
                // Watch board: its DataContext becomes the parent's WatchBoard member, and every
                // later path is looked up there.
                case Widgets.WatchBoard watch:
                    watch.Bind(StyledElement.DataContextProperty, new Avalonia.Data.Binding("$parent.DataContext.WatchBoard"){
                        Mode = Avalonia.Data.BindingMode.OneWay
                    });
                    // ShowB2BHintProperty reads WatchBoardShowB2BHint from the WatchBoard child
                    // view-model, not from the parent.
                    watch.Bind(Widgets.WatchBoard.ShowB2BHintProperty, new Avalonia.Data.Binding("WatchBoardShowB2BHint"){
                    Mode = Avalonia.Data.BindingMode.OneWay
                    });
                    watch.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.SecurityChangeProperty, new Avalonia.Data.Binding("RefreshWatchDataCommand")
                    {
                        Mode = Avalonia.Data.BindingMode.OneWay
                    });
                    // SecurityDataList feeds the board's rows one way, and RefreshWatchDataCommand
                    // above handles a security change.
                    watch.Bind(Widgets.WatchBoard.SecurityDataListProperty, new Avalonia.Data.Binding("SecurityDataList")
                    {
                        Mode = Avalonia.Data.BindingMode.OneWay
                    });  
                    watch.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.MarketChangedCommandProperty, new Avalonia.Data.Binding("MarketChangedCommand"){
                    Mode = Avalonia.Data.BindingMode.OneWay
                    });                    
                    watch.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.StartRefreshDataCommandProperty, new Avalonia.Data.Binding("StartRefreshDataCommand"){
                    Mode = Avalonia.Data.BindingMode.OneWay
                    });                    
                    watch.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.StopRefreshDataCommandProperty, new Avalonia.Data.Binding("StopRefreshDataCommand"){
                    Mode = Avalonia.Data.BindingMode.OneWay});                    
                    watch.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.SecurityProperty, new Avalonia.Data.Binding("Security")
                    {
                        Mode = Avalonia.Data.BindingMode.OneWay,
                        TypeResolver = TypeResolver
                    });
                    break;
                // Security header: unlike most panels it has no security-change command. Instead
                // it binds the watch text, the watch security, a highlight and an add-or-delete
                // command.
                case SecurityInfo securityInfo:
                    securityInfo.Bind(StyledElement.DataContextProperty, new Avalonia.Data.Binding("$parent.DataContext.SecurityInfo")
                    {
                        Mode = Avalonia.Data.BindingMode.OneWay
                    });
                    securityInfo.Bind(SecurityInfo.DeleteOrAddWatchTextProperty, new Avalonia.Data.Binding("DeleteOrAddWatchText")
                    {
                    Mode = Avalonia.Data.BindingMode.OneWay
                    });                    
                    securityInfo.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.MarketChangedCommandProperty, new Avalonia.Data.Binding("MarketChangedCommand"){
                    Mode = Avalonia.Data.BindingMode.OneWay
                    });                    
                    securityInfo.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.StartRefreshDataCommandProperty, new Avalonia.Data.Binding("StartRefreshDataCommand"){
                    Mode = Avalonia.Data.BindingMode.OneWay});                    
                    securityInfo.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.StopRefreshDataCommandProperty, new Avalonia.Data.Binding("StopRefreshDataCommand"){
                    Mode = Avalonia.Data.BindingMode.OneWay});
                    // WatchSecurity and Security are separate members of the SecurityInfo
                    // view-model, each bound one way to its own property.
                    securityInfo.Bind(SecurityInfo.WatchSecurityProperty, new Avalonia.Data.Binding("WatchSecurity")
                    {
                    Mode = Avalonia.Data.BindingMode.OneWay
                    });                    
                    securityInfo.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.SecurityProperty, new Avalonia.Data.Binding("Security")
                    {
                        Mode = Avalonia.Data.BindingMode.OneWay,
                    });
                    securityInfo.Bind(SecurityInfo.HighLightProperty, new Avalonia.Data.Binding("HighLight")
                    {
                        Mode = Avalonia.Data.BindingMode.OneWay
                    });
                    // The command comes from DeleteOrAddSecurityCommand, and the
                    // DeleteOrAddWatchText value bound above comes from the same SecurityInfo
                    // child view-model.
                    securityInfo.Bind(SecurityInfo.AddOrDeleteStockCommandProperty, new Avalonia.Data.Binding("DeleteOrAddSecurityCommand")
                    {
                        Mode = Avalonia.Data.BindingMode.OneWay
                    });
                    break;
                // Constituent board: its DataContext becomes ConstituentStock, and inside that the
                // Constituent member is passed on through ViewModelProperty, one level deeper.
                case Widgets.ConstituentStockBoard constituentStock:
                    constituentStock.Bind(StyledElement.DataContextProperty, new Avalonia.Data.Binding("$parent.DataContext.ConstituentStock")
                    {
                        Mode = Avalonia.Data.BindingMode.OneWay
                    });
                    constituentStock.Bind(Widgets.ConstituentStockBoard.ViewModelProperty, new Avalonia.Data.Binding("Constituent")
                    {
                        Mode = Avalonia.Data.BindingMode.OneWay
                    });
                    // ConstituentStockCount is read one way into CountProperty.
                    constituentStock.Bind(Widgets.ConstituentStockBoard.CountProperty, new Avalonia.Data.Binding("ConstituentStockCount"){
                    Mode = Avalonia.Data.BindingMode.OneWay});
                    constituentStock.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.MarketChangedCommandProperty, new Avalonia.Data.Binding("MarketChangedCommand"){
                    Mode = Avalonia.Data.BindingMode.OneWay
                    });
                    // Security change runs RefreshConstituentStockCommand; this board has no start
                    // or stop command bound.
                    constituentStock.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.SecurityChangeProperty, new Avalonia.Data.Binding("RefreshConstituentStockCommand"){
                    Mode = Avalonia.Data.BindingMode.OneWay});
                    constituentStock.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.SecurityProperty, new Avalonia.Data.Binding("Security")
                    {
                        Mode = Avalonia.Data.BindingMode.OneWay,
                        TypeResolver = TypeResolver
                    });
                    break;
                // Market change board: its DataContext becomes MarketChange, with its own list
                // data and two separate security-related commands.
                case Widgets.MarketChangeBoard marketChange:
                    marketChange.Bind(StyledElement.DataContextProperty, new Avalonia.Data.Binding("$parent.DataContext.MarketChange")
                    {
                        Mode = Avalonia.Data.BindingMode.OneWay
                    });
                    // ChanageSecurityCommandProperty receives ChangeSecurityCommand, which is a
                    // different command from the RefreshMarketChangeCommand bound to
                    // SecurityChangeProperty below.
                    marketChange.Bind(Widgets.MarketChangeBoard.ChanageSecurityCommandProperty, new Avalonia.Data.Binding("ChangeSecurityCommand"){
                    Mode = Avalonia.Data.BindingMode.OneWay
                    });
                    marketChange.Bind(Widgets.MarketChangeBoard.MarketChangeDatasProperty, new Avalonia.Data.Binding("MarketChangeDatas"){
                    Mode = Avalonia.Data.BindingMode.OneWay
                    });
                    marketChange.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.MarketChangedCommandProperty, new Avalonia.Data.Binding("MarketChangedCommand"){
                    Mode = Avalonia.Data.BindingMode.OneWay
                    });                    
                    marketChange.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.StartRefreshDataCommandProperty, new Avalonia.Data.Binding("StartRefreshDataCommand"){
                    Mode = Avalonia.Data.BindingMode.OneWay
                    });                    
                    marketChange.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.StopRefreshDataCommandProperty, new Avalonia.Data.Binding("StopRefreshDataCommand"){
                    Mode = Avalonia.Data.BindingMode.OneWay});
                    marketChange.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.SecurityChangeProperty,new Avalonia.Data.Binding("RefreshMarketChangeCommand"){
                        Mode = Avalonia.Data.BindingMode.OneWay});
                    marketChange.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.SecurityProperty, new Avalonia.Data.Binding("Security")
                    {
                        Mode = Avalonia.Data.BindingMode.OneWay,
                        TypeResolver = TypeResolver
                    });
                    break;
                // Turnover board: no StartRefreshDataCommandProperty binding is made; the child
                // view-model's StartRefreshDataCommand is bound to SecurityChangeProperty instead.
                case TurnoverBoard turnover:
                    turnover.Bind(StyledElement.DataContextProperty, new Avalonia.Data.Binding("$parent.DataContext.Turnover")
                    {
                        Mode = Avalonia.Data.BindingMode.OneWay
                    });
                    // The turnover values come in one way from TurnoverData on the Turnover
                    // view-model.
                    turnover.Bind(TurnoverBoard.TurnoverProperty, new Avalonia.Data.Binding("TurnoverData")
                    {
                        Mode = Avalonia.Data.BindingMode.OneWay
                    });
                    turnover.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.MarketChangedCommandProperty, new Avalonia.Data.Binding("MarketChangedCommand"){
                        Mode = Avalonia.Data.BindingMode.OneWay});
                    turnover.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.StopRefreshDataCommandProperty, 
                                new Avalonia.Data.Binding("StopRefreshDataCommand"){
                                    Mode = Avalonia.Data.BindingMode.OneWay
                                });     
                    // A security change on this board therefore goes through the start-refresh
                    // command of the Turnover view-model.
                    turnover.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.SecurityChangeProperty, 
                                new Avalonia.Data.Binding("StartRefreshDataCommand"){
                                    Mode = Avalonia.Data.BindingMode.OneWay
                                });
                    turnover.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.SecurityProperty, new Avalonia.Data.Binding("Security")
                    {
                        Mode = Avalonia.Data.BindingMode.OneWay
                    });
                    break;
                // Stock gene panel: its DataContext becomes StockGene, gene data comes from
                // StockGeneData, and a security change runs RefreshStockGeneDataCommand.
                case Widgets.StockGene stockGene:
                    stockGene.Bind(StyledElement.DataContextProperty, new Avalonia.Data.Binding("$parent.DataContext.StockGene")
                    {
                        Mode = Avalonia.Data.BindingMode.OneWay
                    });
                    stockGene.Bind(Widgets.StockGene.GeneProperty, new Avalonia.Data.Binding("StockGeneData")
                    {
                        Mode = Avalonia.Data.BindingMode.OneWay
                    });
                    stockGene.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.StartRefreshDataCommandProperty, new Avalonia.Data.Binding("StartRefreshDataCommand"){
                    Mode = Avalonia.Data.BindingMode.OneWay
                    });                    
                    stockGene.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.StopRefreshDataCommandProperty, new Avalonia.Data.Binding("StopRefreshDataCommand"){
                    Mode = Avalonia.Data.BindingMode.OneWay});                    
                    stockGene.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.SecurityChangeProperty, new Avalonia.Data.Binding("RefreshStockGeneDataCommand"){
                    Mode = Avalonia.Data.BindingMode.OneWay
                    });
                    // SelectKLineCommand is handed to the panel; running it is left to the
                    // StockGene view-model.
                    stockGene.Bind(Widgets.StockGene.SelectKLineCommandProperty, new Avalonia.Data.Binding("SelectKLineCommand")
                    {
                    Mode = Avalonia.Data.BindingMode.OneWay});
                    stockGene.Bind(DrabeTia.UI.Avalonia.Controls.PrivotecControl.SecurityProperty, new Avalonia.Data.Binding("Security")
                    {
                        Mode = Avalonia.Data.BindingMode.OneWay
                    });
                    break;
                // Only the DataContext is set, taken from the parent view-model's member hongKong
                // as written in the path.
                case HongKongPrompt hongKong:
                    hongKong.Bind(StyledElement.DataContextProperty,new Avalonia.Data.Binding("$parent.DataContext.hongKong")
                    {
                        Mode = Avalonia.Data.BindingMode.OneWay
                    });
                    break;
                // Any other control type gets no bindings and keeps the DataContext it inherits
                // from its parent.
                default:
                    break;
            }
        }
        catch (Exception ex)
        {
            // Only the stack trace is passed to the logger. The control keeps whatever bindings
            // were made before the throw, and no exception reaches the caller.
            Logger.Info(ex.StackTrace, true);   
        }
    }
}
