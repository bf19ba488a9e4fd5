/*
 * Creates Privotec controls from component descriptions and connects their properties to
 * view-model data through Avalonia bindings. CreateComponent turns a ComponentInfo key into a
 * control type in the controls assembly and instantiates it. If the new control is a layout,
 * CreateComponent also passes it the child component list. AddBinding attaches one-way bindings to
 * an existing control, chosen by the control's runtime type. TypeResolver serves both paths: it
 * finds the control types to create, and it resolves the PrivotecControl type name inside
 * $parent[...] binding paths.
 */
using Avalonia;
using Avalonia.Data;
using Avalonia.Layout;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using System;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class PrivotecControlFactory
    {
        /// <summary>
        /// These two values form the assembly-qualified names that TypeResolver builds. They are
        /// mutable statics, so changing them affects every later lookup, including the lookups that
        /// bindings make.
        /// </summary>
        private static string _namespace = "DrabeTia.UI.Avalonia.Controls";
        private static string _assembly = "DrabeTia.UI.Avalonia";

        /// <summary>
        /// Creates the control named by info.Key through its public parameterless constructor; for
        /// example, a key of BidAskBoard yields a new BidAskBoard. For an unknown key, Type.GetType
        /// returns null and Activator.CreateInstance throws an ArgumentNullException. A type that
        /// is not a PrivotecControl fails the cast with an InvalidCastException. Neither exception
        /// is caught here.
        /// </summary>
        public static PrivotecControl CreateComponent(ComponentInfo info)
        {
            PrivotecControl newComponent = (PrivotecControl)Activator.CreateInstance(TypeResolver(string.Empty, info.Key));
            // Only controls that implement IPrivotecLayout receive the nested component
            // descriptions; for any other control, info.Components is not used.
            IPrivotecLayout privotecLayout = newComponent as IPrivotecLayout;
            if (privotecLayout != null)
            {
                privotecLayout.LoadPrivotecComponents(info.Components);
            }
            return newComponent;
        }

        /// <summary>
        /// Builds an assembly-qualified name from strType, so WatchListBox becomes
        /// DrabeTia.UI.Avalonia.Controls.WatchListBox,DrabeTia.UI.Avalonia, and returns null when
        /// no such type is found. The two-string signature lets it serve as Binding.TypeResolver,
        /// which calls it to turn the PrivotecControl name in $parent[PrivotecControl] into a Type.
        /// </summary>
        public static Type TypeResolver(string ns, string strType)
        {
            return Type.GetType($"{_namespace}.{strType},{_assembly}");
        }

        /// <summary>
        /// Attaches one-way bindings, flowing from source to control, according to the control's
        /// runtime type. The chain of type tests stops at the first match, so a control that
        /// matches several types gets only the first matching branch's bindings, and a control that
        /// matches none gets no bindings. Paths are plain strings, so renaming a view-model
        /// property is not caught at compile time.
        /// </summary>
        public static void AddBinding(PrivotecControl control)
        {
            try
            {
                // Paths starting with $parent.DataContext read from the parent's DataContext
                // rather than the control's own, so the chart's data and refresh commands come
                // from the view model of the element that contains it.
                if (control is SecurityTrendChart stChart)
                {
                    stChart.Bind(PrivotecControl.SecurityChangeProperty, new Binding() { Path = "$parent.DataContext.RefreshTradingTrendCommand", Mode = BindingMode.OneWay });
                    stChart.Bind(SecurityTrendChart.PeriodsProperty, new Binding() { Path = "$parent.DataContext.TradingTrendPeriods", Mode = BindingMode.OneWay });
                    stChart.Bind(SecurityTrendChart.TradingTrendDatasProperty, new Binding() { Path = "$parent.DataContext.TradingTrendDatas", Mode = BindingMode.OneWay });
                    // $parent[PrivotecControl] finds the nearest ancestor of that type, so the
                    // chart follows the Security of the PrivotecControl it is nested in.
                    // TypeResolver is needed here to find the PrivotecControl type by its name.
                    stChart.Bind(PrivotecControl.SecurityProperty, new Binding() { Path = "$parent[PrivotecControl].Security", Mode = BindingMode.OneWay, TypeResolver = TypeResolver });
                    stChart.Bind(SecurityTrendChart.TrendChartOperationProperty, new Binding() { Path = "$parent.DataContext.TrendChartOperationCommand", Mode = BindingMode.OneWay });
                    stChart.Bind(PrivotecControl.MarketChangedCommandProperty, new Binding() { Path = "$parent.DataContext.MarketChangedCommand", Mode = BindingMode.OneWay });
                    // PointerIndex and DecimalDigit use the same parent property names as the
                    // K-line branch, so trend and K-line charts under one parent show the same
                    // pointer position and digit count.
                    stChart.Bind(SecurityTrendChart.PointerIndexProperty, new Binding() { Path = "$parent.DataContext.PointerIndex", Mode = BindingMode.OneWay });
                    stChart.Bind(SecurityTrendChart.DecimalDigitProperty, new Binding() { Path = "$parent.DataContext.DecimalDigit", Mode = BindingMode.OneWay });
                }
                else if (control is SecurityKLineChart skChart)
                {
                    // This branch follows the trend-chart pattern but also takes indicators, zoom
                    // index, first-candle margin and the ex-right page list from the parent's view
                    // model.
                    skChart.Bind(PrivotecControl.SecurityChangeProperty, new Binding() { Path = "$parent.DataContext.RefreshTradingKLineCommand", Mode = BindingMode.OneWay });
                    skChart.Bind(SecurityKLineChart.KLineChartOperationProperty, new Binding() { Path = "$parent.DataContext.KLineChartOperationCommand", Mode = BindingMode.OneWay });
                    skChart.Bind(SecurityKLineChart.PeriodsProperty, new Binding() { Path = "$parent.DataContext.TradingKLinePeriods", Mode = BindingMode.OneWay });
                    skChart.Bind(SecurityKLineChart.TradingKLineDatasProperty, new Binding() { Path = "$parent.DataContext.TradingKLineDatas", Mode = BindingMode.OneWay });
                    skChart.Bind(SecurityKLineChart.IndicatorsProperty, new Binding() { Path = "$parent.DataContext.TradingKLineIndicators", Mode = BindingMode.OneWay });
                    skChart.Bind(SecurityKLineChart.PointerIndexProperty, new Binding() { Path = "$parent.DataContext.PointerIndex", Mode = BindingMode.OneWay });
                    skChart.Bind(SecurityKLineChart.DirectZoomIndexProperty, new Binding() { Path = "$parent.DataContext.ZoomIndex", Mode = BindingMode.OneWay });
                    skChart.Bind(SecurityKLineChart.DirectFirstCandleMarginProperty, new Binding() { Path = "$parent.DataContext.FirstCandleMargin", Mode = BindingMode.OneWay });
                    skChart.Bind(SecurityKLineChart.KLineExRightProperty, new Binding() { Path = "$parent.DataContext.LstRightCurrentPage", Mode = BindingMode.OneWay });
                    skChart.Bind(PrivotecControl.SecurityProperty, new Binding() { Path = "$parent[PrivotecControl].Security", Mode = BindingMode.OneWay, TypeResolver = TypeResolver });
                    skChart.Bind(PrivotecControl.MarketChangedCommandProperty, new Binding() { Path = "$parent.DataContext.MarketChangedCommand", Mode = BindingMode.OneWay });
                    skChart.Bind(SecurityKLineChart.DecimalDigitProperty, new Binding() { Path = "$parent.DataContext.DecimalDigit", Mode = BindingMode.OneWay });
                }
                else if (control is CrossLineMask crossLineMask)
                {
                    // The mask's visibility and margin come from the parent's view model, so that
                    // view model, not the layout, decides where the mask sits and when it appears.
                    crossLineMask.Bind(global::Avalonia.Visual.IsVisibleProperty, new Binding() { Path = "$parent.DataContext.CrossLineAndFloatWindowVisible", Mode = BindingMode.OneWay });
                    crossLineMask.Bind(Layoutable.MarginProperty, new Binding() { Path = "$parent.DataContext.CrossLineMaskMargin", Mode = BindingMode.OneWay });
                    crossLineMask.Bind(CrossLineMask.HorizontalLineYProperty, new Binding() { Path = "$parent.DataContext.HorizontalLineY", Mode = BindingMode.OneWay });
                    crossLineMask.Bind(CrossLineMask.VerticalLineXProperty, new Binding() { Path = "$parent.DataContext.VerticalLineX", Mode = BindingMode.OneWay });
                    crossLineMask.Bind(CrossLineMask.CrossLineVisibleProperty, new Binding() { Path = "$parent.DataContext.CrossLineVisible", Mode = BindingMode.OneWay });
                    crossLineMask.Bind(CrossLineMask.FloatWindowVisibleProperty, new Binding() { Path = "$parent.DataContext.FloatWindowVisible", Mode = BindingMode.OneWay });
                    crossLineMask.Bind(CrossLineMask.BottomSliderTextProperty, new Binding() { Path = "$parent.DataContext.BottomSliderText", Mode = BindingMode.OneWay });
                    crossLineMask.Bind(CrossLineMask.LeftSliderTextProperty, new Binding() { Path = "$parent.DataContext.LeftSliderText", Mode = BindingMode.OneWay });
                    crossLineMask.Bind(CrossLineMask.RightSliderTextProperty, new Binding() { Path = "$parent.DataContext.RightSliderText", Mode = BindingMode.OneWay });
                    crossLineMask.Bind(CrossLineMask.FloatWindowProperty, new Binding() { Path = "$parent.DataContext.FloatWindowData", Mode = BindingMode.OneWay });
                }
                else if (control is WatchListBox wlb)
                {
                    // Unlike the chart branches, this path has no $parent prefix, so it resolves
                    // against the list box's own DataContext, which it inherits from its ancestors
                    // unless one is set on it directly.
                    wlb.Bind(PrivotecControl.SecurityListChangeProperty, new Binding() { Path = "RefreshWatchListCommand", Mode = BindingMode.OneWay });
                    // The security list, by contrast, comes from the nearest enclosing
                    // PrivotecControl, just as Security does in the other branches.
                    wlb.Bind(PrivotecControl.SecurityListProperty, new Binding() { Path = "$parent[PrivotecControl].SecurityList", Mode = BindingMode.OneWay, TypeResolver = TypeResolver });
                }
                else if (control is SecurityNewsListBox newsList)
                {
                    newsList.Bind(PrivotecControl.SecurityChangeProperty, new Binding() { Path = "RefreshNewsCommand", Mode = BindingMode.OneWay });
                    newsList.Bind(PrivotecControl.SecurityProperty, new Binding() { Path = "$parent[PrivotecControl].Security", Mode = BindingMode.OneWay, TypeResolver = TypeResolver });
                }
                else if (control is QuoteDetailLayout detail)
                {
                    // Both commands resolve against the control's own DataContext. Tab switching
                    // uses a separate command from the security refresh, so each can be handled on
                    // its own.
                    detail.Bind(PrivotecControl.SecurityChangeProperty, new Binding() { Path = "RefreshQuoteDetailCommand", Mode = BindingMode.OneWay });
                    detail.Bind(QuoteDetailLayout.TabChangeProperty, new Binding() { Path = "SwitchQuoteDetailCommand", Mode = BindingMode.OneWay });
                    detail.Bind(PrivotecControl.SecurityProperty, new Binding() { Path = "$parent[PrivotecControl].Security", Mode = BindingMode.OneWay, TypeResolver = TypeResolver });
                }
                else if (control is BidAskBoard bidAskBoard)
                {
                    bidAskBoard.Bind(PrivotecControl.SecurityChangeProperty, new Binding() { Path = "$parent.DataContext.RefreshAskBidDataCommand", Mode = BindingMode.OneWay });
                    bidAskBoard.Bind(BidAskBoard.AskBidDatasProperty, new Binding() { Path = "$parent.DataContext.AskBidData", Mode = BindingMode.OneWay });
                    bidAskBoard.Bind(PrivotecControl.SecurityProperty, new Binding() { Path = "$parent[PrivotecControl].Security", Mode = BindingMode.OneWay, TypeResolver = TypeResolver });
                    // Whether the board shows its Hong Kong form is decided by the parent's view
                    // model rather than by the control.
                    bidAskBoard.Bind(BidAskBoard.IsShowInHongKongProperty, new Binding() { Path = "$parent.DataContext.AskBidBoardShowInHongKong", Mode = BindingMode.OneWay });
                }
                else if (control is WatchBoard watchBoard)
                {
                    // The watch board takes its refresh command, data list and hint flag from the
                    // parent's view model, and its Security from the enclosing PrivotecControl.
                    watchBoard.Bind(PrivotecControl.SecurityChangeProperty, new Binding() { Path = "$parent.DataContext.RefreshWatchDataCommand", Mode = BindingMode.OneWay });
                    watchBoard.Bind(WatchBoard.SecurityDataListProperty, new Binding() { Path = "$parent.DataContext.SecurityDataList", Mode = BindingMode.OneWay });
                    watchBoard.Bind(PrivotecControl.SecurityProperty, new Binding() { Path = "$parent[PrivotecControl].Security", Mode = BindingMode.OneWay, TypeResolver = TypeResolver });
                    watchBoard.Bind(WatchBoard.ShowB2BHintProperty, new Binding() { Path = "$parent.DataContext.WatchBoardShowB2BHint", Mode = BindingMode.OneWay });
                }
                else if (control is TradingHistory tradingHistory)
                {
                    tradingHistory.Bind(PrivotecControl.SecurityChangeProperty, new Binding() { Path = "$parent.DataContext.RefreshTradingHistoryCommand", Mode = BindingMode.OneWay });
                    tradingHistory.Bind(TradingHistory.HistoryDatasProperty, new Binding() { Path = "$parent.DataContext.QuoteTradingHistoryDatas", Mode = BindingMode.OneWay });
                    tradingHistory.Bind(PrivotecControl.SecurityProperty, new Binding() { Path = "$parent[PrivotecControl].Security", Mode = BindingMode.OneWay, TypeResolver = TypeResolver });
                }
                else if (control is MainFunds mainFunds)
                {
                    mainFunds.Bind(PrivotecControl.SecurityChangeProperty, new Binding() { Path = "$parent.DataContext.RefreshMainFundCommand", Mode = BindingMode.OneWay });
                    mainFunds.Bind(MainFunds.MainFundDatasProperty, new Binding() { Path = "$parent.DataContext.MainFundDatas", Mode = BindingMode.OneWay });
                    mainFunds.Bind(PrivotecControl.SecurityProperty, new Binding() { Path = "$parent[PrivotecControl].Security", Mode = BindingMode.OneWay, TypeResolver = TypeResolver });
                }
                else if (control is SecurityInfo securityInfo)
                {
                    // SecurityInfo receives only the Security of its enclosing PrivotecControl and
                    // no refresh command or data property.
                    securityInfo.Bind(PrivotecControl.SecurityProperty, new Binding() { Path = "$parent[PrivotecControl].Security", Mode = BindingMode.OneWay, TypeResolver = TypeResolver });
                }
                else if (control is FinancePanel panel)
                {
                    // Unlike the other branches, the data property is bound before the refresh
                    // command, so a failure in the first Bind leaves the panel with neither
                    // binding.
                    panel.Bind(FinancePanel.FinanceDatasProperty, new Binding() { Path = "$parent.DataContext.FinanceDatas", Mode = BindingMode.OneWay });
                    panel.Bind(PrivotecControl.SecurityChangeProperty, new Binding() { Path = "$parent.DataContext.RefreshFinanceCommand", Mode = BindingMode.OneWay });
                    panel.Bind(PrivotecControl.SecurityProperty, new Binding() { Path = "$parent[PrivotecControl].Security", Mode = BindingMode.OneWay, TypeResolver = TypeResolver });
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown while binding is logged with only its stack trace and then
                // swallowed. Bindings made before the failing Bind call remain in place, and those
                // after it in the same branch are not attached.
                Logger.Info(ex.StackTrace, true);
            }
        }
    }
}
