/*
 * Creates Privotec controls from ComponentInfo descriptions and wires their Avalonia properties to
 * view-model members. CreateComponent resolves a CLR type through TypeResolver, instantiates it
 * and passes nested component descriptions to controls that implement IPrivotecLayout.
 * TypeResolver builds an assembly-qualified type name either from the description's own namespace
 * and assembly or from the two static default fields. The two-string overload also serves as the
 * type resolver for several Security bindings. AddBinding picks the first matching control type
 * and attaches a fixed set of bindings: some read from the parent control's DataContext through
 * "$parent", others from the control's own DataContext after it has been rebound to a
 * sub-view-model. Exceptions raised while binding are logged, not rethrown.
 */
using System;
using DrabeTia.ClientServices;
using DrabeTia.Glue;
using Privotec.Cbas;
using DrabeTia.ToolTip;
using DrabeTia.UI.Avalonia.Controls;
using ReactiveUI;
using Avalonia;
using Avalonia.Data;
using Avalonia.Layout;
using DrabeTia.Login;
using Avalonia.Controls.Converters;
using Avalonia.Styling;

namespace DrabeTia.Widgets
{
    /// <summary>
    /// Stateless apart from the two default name fields, which every caller shares.
    /// </summary>
    public static class PrivotecControlFactory
    {
        /// <summary>
        /// The func argument is not used here; it is handed unchanged, with info.Components, to
        /// LoadPrivotecComponents on layout controls.
        /// </summary>
        public static PrivotecControl CreateComponent(ComponentInfo info, Func<HideStatus, bool> func)
        {
            // Uses the type's parameterless constructor. When the name cannot be resolved,
            // Type.GetType yields null and Activator.CreateInstance throws ArgumentNullException.
            // A type that does not derive from PrivotecControl makes the cast throw
            // InvalidCastException. Neither exception is caught here, so the caller receives it.
            PrivotecControl control = (PrivotecControl)Activator.CreateInstance(TypeResolver(info));
            // Only layout controls receive info.Components; for any other control the child list
            // is ignored. Children are loaded before this method returns, so the caller gets a
            // control with its child components already loaded.
            if (control is IPrivotecLayout privotecLayout)
                privotecLayout.LoadPrivotecComponents(info.Components, func);
            return control;

        }
        /// <summary>
        /// Example: NameSpace "A.B", Key "Chart" and Assembly "Lib" give "A.B.Chart,Lib". If either
        /// part is null or empty, both are ignored and the default fields are used, so a
        /// description that has only a namespace still resolves against the default namespace and
        /// assembly.
        /// </summary>
        public static Type TypeResolver(ComponentInfo info)
        {
            if (!string.IsNullOrEmpty(info.NameSpace) && !string.IsNullOrEmpty(info.Assembly))
                return Type.GetType($"{info.NameSpace}.{info.Key},{info.Assembly}");
            else
                return TypeResolver(string.Empty, info.Key);
        }

        /// <summary>
        /// Default namespace prefixed to a bare type key. It is a mutable static, so changing it
        /// alters every later resolution, including the ones made by bindings.
        /// </summary>
        static string _namespace = "DrabeTia.UI.Avalonia.Controls";

        /// <summary>
        /// Default assembly appended after the comma of the assembly-qualified name.
        /// </summary>
        static string _assembly = "DrabeTia.UI.Avalonia";
        /// <summary>
        /// The (string, string) signature lets this method group be assigned to
        /// Binding.TypeResolver. The name is built only from strType and the two default fields;
        /// for example, "WatchBoard" becomes
        /// "DrabeTia.UI.Avalonia.Controls.WatchBoard,DrabeTia.UI.Avalonia". This overload of
        /// Type.GetType returns null when the type is not found.
        /// </summary>
        static public Type TypeResolver(string ns, string strType)
        {
            return Type.GetType($"{_namespace}.{strType},{_assembly}");
        }

        /// <summary>
        /// Only the first branch whose type test matches is applied, so a control deriving from a
        /// type tested earlier takes that earlier branch. Controls of an unlisted type get no
        /// bindings. Paths starting with "$parent" resolve only once the control has a parent in
        /// the visual tree.
        /// </summary>
        public static void AddBinding(PrivotecControl control)
        {
            // One try covers the whole chain. The first failing Bind call skips the rest of that
            // branch and leaves the control partially bound.
            try
            {
                if (control is SecurityTrendChart)
                {
                    var tc = control as SecurityTrendChart;
                    // These paths read from the immediate parent's DataContext, not from the
                    // chart's own, so they work whatever the chart's own DataContext is. The
                    // shared base properties get the trend-specific commands; the K-line branch
                    // binds the same properties to K-line commands.
                    control.Bind(PrivotecControl.StartRefreshDataCommandProperty, new Binding("$parent.DataContext.TrendStartRefreshDataCommand", BindingMode.OneWay));
                    control.Bind(PrivotecControl.StopRefreshDataCommandProperty, new Binding("$parent.DataContext.TrendStopRefreshDataCommand", BindingMode.OneWay));
                    control.Bind(PrivotecControl.SecurityChangeProperty, new Binding("$parent.DataContext.RefreshTradingTrendCommand", BindingMode.OneWay));
                    control.Bind(SecurityTrendChart.PeriodsProperty, new Binding("$parent.DataContext.TradingTrendPeriods", BindingMode.OneWay));
                    control.Bind(SecurityTrendChart.SecurityNameProperty, new Binding("$parent.DataContext.SecurityName", BindingMode.OneWay));
                    control.Bind(SecurityTrendChart.TradingTrendDatasProperty, new Binding("$parent.DataContext.TradingTrendDatas", BindingMode.OneWay));
                    control.Bind(SecurityTrendChart.IndicatorsProperty, new Binding("$parent.DataContext.Indicators", BindingMode.OneWay));
                    // The resolver passed here looks up any type name in the binding against the
                    // default controls namespace and assembly, not against the description's
                    // namespace.
                    control.Bind(PrivotecControl.SecurityProperty, new Binding("$parent.DataContext.Security", BindingMode.OneWay) { TypeResolver = TypeResolver });

                    control.Bind(SecurityTrendChart.SecurityForegroundProperty, new Binding("$parent.DataContext.SecurityForeground", BindingMode.OneWay));
                    control.Bind(SecurityTrendChart.TrendChartOperationProperty, new Binding("$parent.DataContext.TrendChartOperationCommand", BindingMode.OneWay));
                    control.Bind(PrivotecControl.MarketChangedCommandProperty, new Binding("$parent.DataContext.MarketChangedCommand", BindingMode.OneWay));
                    control.Bind(SecurityTrendChart.PointerIndexProperty, new Binding("$parent.DataContext.PointerIndex", BindingMode.OneWay));

                    control.Bind(SecurityTrendChart.DecimalDigitProperty, new Binding("$parent.DataContext.DecimalDigit", BindingMode.OneWay));
                    // OneWayToSource: the chart pushes its page info and main-chart bottom margin
                    // into the parent view model, and values set on the view model never flow back
                    // into the chart.
                    control.Bind(PrivotecControl.PageInfoProperty, new Binding("$parent.DataContext.PageInfo", BindingMode.OneWayToSource));
                    control.Bind(SecurityTrendChart.MainChartBottomMarginProperty, new Binding("$parent.DataContext.TrendMainChartBottomMargin", BindingMode.OneWayToSource));


                    // The trend chart takes the period through PeriodProperty; the K-line chart
                    // receives the same "Period" source through CurrentPeriodProperty.
                    control.Bind(SecurityTrendChart.PeriodProperty, new Binding("$parent.DataContext.Period", BindingMode.OneWay));
                    control.Bind(SecurityTrendChart.OpenInvitationProperty, new Binding("$parent.DataContext.OpenGuestInvitationCommand", BindingMode.OneWay));
                    control.Bind(SecurityTrendChart.OpenZhuan9UrlProperty, new Binding("$parent.DataContext.OpenZhuan9UrlCommand", BindingMode.OneWay));
                    // This path has no "$parent" prefix, so it resolves against the chart's own
                    // DataContext. nameof supplies only the string "IsTrend9ZhuanUsed";
                    // TradingViewModel is not checked at runtime. TwoWay lets a toggle inside the
                    // chart write back to that flag.
                    control.Bind(SecurityTrendChart.Is9ZhuanUsedProperty, new Binding(nameof(TradingViewModel.IsTrend9ZhuanUsed), BindingMode.TwoWay));
                }
                else if (control is SecurityKLineChart)
                {
                    var klc = control as SecurityKLineChart;
                    // Mirrors the trend branch for the base properties but uses K-line commands
                    // and the TradingKLinePeriods list.
                    control.Bind(PrivotecControl.StartRefreshDataCommandProperty, new Binding("$parent.DataContext.KLineStartRefreshDataCommand", BindingMode.OneWay));
                    control.Bind(PrivotecControl.StopRefreshDataCommandProperty, new Binding("$parent.DataContext.KLineStopRefreshDataCommand", BindingMode.OneWay));
                    control.Bind(PrivotecControl.SecurityChangeProperty, new Binding("$parent.DataContext.RefreshTradingKLineCommand", BindingMode.OneWay));
                    control.Bind(SecurityKLineChart.SecurityNameProperty, new Binding("$parent.DataContext.SecurityName", BindingMode.OneWay));
                    control.Bind(SecurityKLineChart.KLineChartOperationProperty, new Binding("$parent.DataContext.KLineChartOperationCommand", BindingMode.OneWay));
                    control.Bind(SecurityKLineChart.PeriodsProperty, new Binding("$parent.DataContext.TradingKLinePeriods", BindingMode.OneWay));
                    control.Bind(SecurityKLineChart.TradingKLineDatasProperty, new Binding("$parent.DataContext.TradingKLineDatas", BindingMode.OneWay));
                    control.Bind(SecurityKLineChart.IndicatorsProperty, new Binding("$parent.DataContext.Indicators", BindingMode.OneWay));
                    control.Bind(SecurityKLineChart.PointerIndexProperty, new Binding("$parent.DataContext.PointerIndex", BindingMode.OneWay));
                    // Zoom index and first-candle margin flow one way from the view model into the
                    // chart.
                    control.Bind(SecurityKLineChart.DirectZoomIndexProperty, new Binding("$parent.DataContext.ZoomIndex", BindingMode.OneWay));
                    control.Bind(SecurityKLineChart.DirectFirstCandleMarginProperty, new Binding("$parent.DataContext.FirstCandleMargin", BindingMode.OneWay));
                    control.Bind(SecurityKLineChart.KLineExRightProperty, new Binding("$parent.DataContext.LstRightCurrentPage", BindingMode.OneWay));
                    control.Bind(PrivotecControl.SecurityProperty, new Binding("$parent.DataContext.Security", BindingMode.OneWay) { TypeResolver = TypeResolver });

                    control.Bind(SecurityKLineChart.SecurityForegroundProperty, new Binding("$parent.DataContext.SecurityForeground", BindingMode.OneWay));
                    control.Bind(PrivotecControl.MarketChangedCommandProperty, new Binding("$parent.DataContext.MarketChangedCommand", BindingMode.OneWay));
                    control.Bind(SecurityKLineChart.DecimalDigitProperty, new Binding("$parent.DataContext.DecimalDigit", BindingMode.OneWay));
                    // Writes to KlineMainChartBottomMargin, a different source member from the
                    // trend chart's TrendMainChartBottomMargin, so the two charts report their
                    // margins separately.
                    control.Bind(SecurityKLineChart.MainChartBottomMarginProperty, new Binding("$parent.DataContext.KlineMainChartBottomMargin", BindingMode.OneWayToSource));
                    control.Bind(SecurityKLineChart.CurrentPeriodProperty, new Binding("$parent.DataContext.Period", BindingMode.OneWay));
                    control.Bind(SecurityKLineChart.GapCountProperty, new Binding("$parent.DataContext.GapCount", BindingMode.OneWay));
                    control.Bind(SecurityKLineChart.OpenInvitationProperty, new Binding("$parent.DataContext.OpenGuestInvitationCommand", BindingMode.OneWay));
                    control.Bind(SecurityKLineChart.OpenZhuan9UrlProperty, new Binding("$parent.DataContext.OpenZhuan9UrlCommand", BindingMode.OneWay));
                    // Like the trend flag, this binds TwoWay against the chart's own DataContext,
                    // but to IsKLine9ZhuanUsed, so the two charts keep independent flags.
                    control.Bind(SecurityKLineChart.Is9ZhuanUsedProperty, new Binding(nameof(TradingViewModel.IsKLine9ZhuanUsed), BindingMode.TwoWay));
                    control.Bind(SecurityKLineChart.KLineShowPercentProperty, new Binding("$parent.DataContext.KLineShowPercent", BindingMode.OneWay));
                }
                else if (control is CrossLineMask)
                {
                    var clm = control as CrossLineMask;

                    // Every path in this branch is a plain member name resolved against the mask's
                    // own DataContext. IsVisible is TwoWay, so a visibility change made by the
                    // control itself is written back to CrossLineAndFloatWindowVisible.
                    control.Bind(Visual.IsVisibleProperty, new Binding(nameof(KLineChartViewModel.CrossLineAndFloatWindowVisible), BindingMode.TwoWay));
                    control.Bind(Layoutable.MarginProperty, new Binding(nameof(KLineChartViewModel.CrossLineMaskMargin), BindingMode.OneWay));
                    // Line coordinates, slider texts and float-window data flow only from the view
                    // model into the mask.
                    control.Bind(CrossLineMask.HorizontalLineYProperty, new Binding(nameof(KLineChartViewModel.HorizontalLineY), BindingMode.OneWay));
                    control.Bind(CrossLineMask.VerticalLineXProperty, new Binding(nameof(KLineChartViewModel.VerticalLineX), BindingMode.OneWay));
                    control.Bind(CrossLineMask.CrossLineVisibleProperty, new Binding(nameof(KLineChartViewModel.CrossLineVisible), BindingMode.OneWay));
                    control.Bind(CrossLineMask.FloatWindowVisibleProperty, new Binding(nameof(KLineChartViewModel.FloatWindowVisible), BindingMode.OneWay));
                    control.Bind(CrossLineMask.BottomSliderTextProperty, new Binding(nameof(KLineChartViewModel.BottomSliderText), BindingMode.OneWay));
                    control.Bind(CrossLineMask.LeftSliderTextProperty, new Binding(nameof(KLineChartViewModel.LeftSliderText), BindingMode.OneWay));
                    control.Bind(CrossLineMask.RightSliderTextProperty, new Binding(nameof(KLineChartViewModel.RightSliderText), BindingMode.OneWay));
                    control.Bind(CrossLineMask.FloatWindowProperty, new Binding(nameof(KLineChartViewModel.FloatWindowData), BindingMode.OneWay));
                }
                else if (control is DrawLayerMask)
                {
                    var dl = control as DrawLayerMask;
                    // Directions are mixed in this branch: interval range goes from mask to view
                    // model; the selection flag and the real interval rectangle go both ways; the
                    // rest flows into the mask.
                    control.Bind(PrivotecControl.SecurityProperty, new Binding(nameof(KLineChartViewModel.Security), BindingMode.OneWay) { TypeResolver = TypeResolver });
                    // OneWayToSource: the mask reports the interval the user selects and never
                    // reads it back. KLineShowPercent is bound the same way further down.
                    control.Bind(DrawLayerMask.IntervalRangeProperty, new Binding(nameof(KLineChartViewModel.IntervalRange), BindingMode.OneWayToSource));
                    // IsVisbleMenuProperty (spelled as declared) tracks SelectedRectValid both
                    // ways, so hiding the menu in the mask clears that value in the view model.
                    control.Bind(DrawLayerMask.IsVisbleMenuProperty, new Binding(nameof(KLineChartViewModel.SelectedRectValid), BindingMode.TwoWay));
                    control.Bind(DrawLayerMask.CalculateIntervalProperty, new Binding(nameof(KLineChartViewModel.CalculateIntervalCommand), BindingMode.OneWay));
                    control.Bind(DrawLayerMask.RealIntervalRectProperty, new Binding(nameof(KLineChartViewModel.RealIntervalRect), BindingMode.TwoWay));
                    control.Bind(DrawLayerMask.IntervalStatisticsDataProperty, new Binding(nameof(KLineChartViewModel.IntervalData), BindingMode.OneWay));
                    control.Bind(DrawLayerMask.CanvasBoundsProperty, new Binding(nameof(KLineChartViewModel.DrawLayerRect), BindingMode.OneWay));
                    control.Bind(DrawLayerMask.IsClearCanvasProperty, new Binding(nameof(KLineChartViewModel.IsClearCanvas), BindingMode.OneWay));
                    control.Bind(DrawLayerMask.UpdatePointValidXProperty, new Binding(nameof(KLineChartViewModel.UpdateMaxPointXCommand), BindingMode.OneWay));
                    control.Bind(DrawLayerMask.MaxPointXProperty, new Binding(nameof(KLineChartViewModel.MaxPointX), BindingMode.OneWay));
                    control.Bind(DrawLayerMask.MenuConfigProperty, new Binding(nameof(KLineChartViewModel.TrendMenuConfig), BindingMode.OneWay));
                    control.Bind(DrawLayerMask.SimpleF10DataProperty, new Binding(nameof(KLineChartViewModel.SimpleF10Data), BindingMode.OneWay));
                    control.Bind(DrawLayerMask.TradingTrendDatasProperty, new Binding(nameof(KLineChartViewModel.TradingTrendDatas), BindingMode.OneWay));
                    control.Bind(DrawLayerMask.PeriodProperty, new Binding(nameof(KLineChartViewModel.Period), BindingMode.OneWay));
                    // Here the mask writes KLineShowPercent to its view model, whereas the K-line
                    // chart branch reads "$parent.DataContext.KLineShowPercent" OneWay.
                    control.Bind(DrawLayerMask.KLineShowPercentProperty, new Binding(nameof(KLineChartViewModel.KLineShowPercent), BindingMode.OneWayToSource));
                    control.Bind(DrawLayerMask.OnOpenSecurityTagCommandProperty, new Binding(nameof(KLineChartViewModel.OpenSecurityTagCommand), BindingMode.OneWay));
                }
                else if (control is ChipsControl)
                {
                    var chip = control as ChipsControl;
                    // All chip bindings read from the parent's DataContext. ChipsType,
                    // DistributionInfo and CrossLineRightValue are TwoWay, so the control can
                    // change them in the view model.
                    control.Bind(PrivotecControl.SecurityProperty, new Binding("$parent.DataContext.Security", BindingMode.OneWay) { TypeResolver = TypeResolver });

                    control.Bind(ChipsControl.PeriodProperty, new Binding("$parent.DataContext.Period", BindingMode.OneWay));
                    control.Bind(ChipsControl.SelectTimeProperty, new Binding("$parent.DataContext.SelectTime", BindingMode.OneWay));
                    control.Bind(ChipsControl.DrawAreaHeightProperty, new Binding("$parent.DataContext.DrawAreaHeight", BindingMode.OneWay));
                    control.Bind(ChipsControl.DisplayKLineDatasProperty, new Binding("$parent.DataContext.DisplayKLineDatas", BindingMode.OneWay));
                    control.Bind(ChipsControl.CursorYProperty, new Binding("$parent.DataContext.CursorY", BindingMode.OneWay));
                    control.Bind(ChipsControl.IsVisibleCursorProperty, new Binding("$parent.DataContext.IsVisibleCursor", BindingMode.OneWay));
                    // Visibility is driven one way by the parent view model's IsVisible member.
                    control.Bind(ChipsControl.IsVisibleProperty, new Binding("$parent.DataContext.IsVisible", BindingMode.OneWay));
                    control.Bind(ChipsControl.ChipsTypeProperty, new Binding("$parent.DataContext.ChipsType", BindingMode.TwoWay));
                    control.Bind(ChipsControl.ChipsSettingProperty, new Binding("$parent.DataContext.Setting", BindingMode.OneWay));
                    control.Bind(ChipsControl.DistributionInfoProperty, new Binding("$parent.DataContext.DistributionInfo", BindingMode.TwoWay));
                    control.Bind(ChipsControl.CrossLineRightValueProperty, new Binding("$parent.DataContext.CrossLineRightValue", BindingMode.TwoWay));
                }
                else if (control is SecurityNewsListBox)
                {
                    var newslist = control as SecurityNewsListBox;
                    // A binding on DataContext takes its source from the parent's DataContext, so
                    // this selects the InfomationViewModel member (spelled as declared). The plain
                    // paths that follow then resolve against that sub-view-model.
                    control.Bind(StyledElement.DataContextProperty, new Binding(nameof(V3QuoteViewModel.InfomationViewModel), BindingMode.OneWay));
                    control.Bind(PrivotecControl.StartRefreshDataCommandProperty, new Binding(nameof(InformationViewModel.StartRefreshDataCommand), BindingMode.OneWay));
                    control.Bind(PrivotecControl.MarketChangedCommandProperty, new Binding(nameof(InformationViewModel.MarketChangedCommand), BindingMode.OneWay));
                    // The base stop and security-change properties map to the news-specific
                    // StopRefreshNewsCommand and RefreshNewsCommand, not to commands with matching
                    // names.
                    control.Bind(PrivotecControl.StopRefreshDataCommandProperty, new Binding(nameof(InformationViewModel.StopRefreshNewsCommand), BindingMode.OneWay));
                    control.Bind(PrivotecControl.SecurityChangeProperty, new Binding(nameof(InformationViewModel.RefreshNewsCommand), BindingMode.OneWay));
                    control.Bind(PrivotecControl.SecurityProperty, new Binding(nameof(InformationViewModel.Security), BindingMode.OneWay) { TypeResolver = TypeResolver });
                }
                else if (control is QuoteDetailLayout)
                {
                    var qdl = control as QuoteDetailLayout;
                    // Only the security-change command and Security are bound; start, stop and
                    // market-changed commands are left unbound for this layout.
                    control.Bind(StyledElement.DataContextProperty, new Binding(nameof(V3QuoteViewModel.HandicapViewModel), BindingMode.OneWay));
                    control.Bind(PrivotecControl.SecurityChangeProperty, new Binding(nameof(HandicapViewModel.RefreshQuoteDetailCommand), BindingMode.OneWay));
                    control.Bind(PrivotecControl.SecurityProperty, new Binding(nameof(HandicapViewModel.Security), BindingMode.OneWay) { TypeResolver = TypeResolver });
                }
                else if (control is BidAskBoard)
                {
                    var bab = control as BidAskBoard;
                    // The only binding is the DataContext switch, so the parent's DataContext must
                    // expose a BidAsk member for the board to receive data.
                    control.Bind(StyledElement.DataContextProperty, new Binding(nameof(HandicapViewModel.BidAsk), BindingMode.OneWay));
                }
                else if (control is TradingHistory)
                {
                    var trah = control as TradingHistory;
                    // The data context becomes the TradeHistory member; the bindings after it
                    // resolve against that view model.
                    control.Bind(StyledElement.DataContextProperty, new Binding(nameof(HandicapViewModel.TradeHistory), BindingMode.OneWay));
                    control.Bind(PrivotecControl.SecurityChangeProperty, new Binding(nameof(TradingHistoryViewModel.RefreshTradingHistoryCommand), BindingMode.OneWay));
                    control.Bind(PrivotecControl.MarketChangedCommandProperty, new Binding(nameof(TradingHistoryViewModel.MarketChangedCommand), BindingMode.OneWay));
                    control.Bind(PrivotecControl.StartRefreshDataCommandProperty, new Binding(nameof(TradingHistoryViewModel.StartRefreshDataCommand), BindingMode.OneWay));
                    control.Bind(PrivotecControl.StopRefreshDataCommandProperty, new Binding(nameof(TradingHistoryViewModel.StopRefreshDataCommand), BindingMode.OneWay));
                    control.Bind(PrivotecControl.SecurityProperty, new Binding(nameof(TradingHistoryViewModel.Security), BindingMode.OneWay) { TypeResolver = TypeResolver });

                    // AmountSet is TwoWay, so a change made in the control reaches the view model.
                    control.Bind(TradingHistory.AmountSetProperty, new Binding(nameof(TradingHistoryViewModel.AmountSet), BindingMode.TwoWay));
                    // IsDataFrozenProperty is fed from IsHaveNewest, a member with a different
                    // name; renaming either side needs this path updated.
                    control.Bind(TradingHistory.IsDataFrozenProperty, new Binding(nameof(TradingHistoryViewModel.IsHaveNewest), BindingMode.OneWay));
                    control.Bind(TradingHistory.ReloadItemsProperty, new Binding(nameof(TradingHistoryViewModel.ReloadItemsCommand), BindingMode.OneWay));
                    control.Bind(TradingHistory.ItemDatasProperty, new Binding(nameof(TradingHistoryViewModel.QuoteTradingHistoryDatas), BindingMode.OneWay));
                }
                else if (control is MainFunds)
                {
                    var mfs = control as MainFunds;
                    // nameof on a type yields the type name itself, so the path is
                    // "MainFundDataViewModel": the parent DataContext needs a member with exactly
                    // that name.
                    control.Bind(StyledElement.DataContextProperty, new Binding(nameof(MainFundDataViewModel), BindingMode.OneWay));
                    control.Bind(PrivotecControl.SecurityChangeProperty, new Binding(nameof(MainFundDataViewModel.RefreshMainFundCommand), BindingMode.OneWay));
                    control.Bind(MainFunds.MainFundDatasProperty, new Binding(nameof(MainFundDataViewModel.MainFundDatas), BindingMode.OneWay));
                    control.Bind(PrivotecControl.MarketChangedCommandProperty, new Binding(nameof(MainFundDataViewModel.MarketChangedCommand), BindingMode.OneWay));
                    control.Bind(PrivotecControl.StartRefreshDataCommandProperty, new Binding(nameof(MainFundDataViewModel.StartRefreshDataCommand), BindingMode.OneWay));
                    control.Bind(PrivotecControl.StopRefreshDataCommandProperty, new Binding(nameof(MainFundDataViewModel.StopRefreshDataCommand), BindingMode.OneWay));
                    control.Bind(PrivotecControl.SecurityProperty, new Binding(nameof(MainFundDataViewModel.Security), BindingMode.OneWay) { TypeResolver = TypeResolver });
                }
                else if (control is FinancePanel)
                {
                    var fp = control as FinancePanel;
                    control.Bind(StyledElement.DataContextProperty, new Binding(nameof(HandicapViewModel.FinancePanel), BindingMode.OneWay));
                    // FinanceDatas is TwoWay, unlike most data lists here, so the panel can
                    // replace the collection in its view model.
                    control.Bind(FinancePanel.FinanceDatasProperty, new Binding(nameof(FinancePanelViewModel.FinanceDatas), BindingMode.TwoWay));
                    control.Bind(PrivotecControl.SecurityChangeProperty, new Binding(nameof(FinancePanelViewModel.RefreshFinanceCommand), BindingMode.OneWay));
                    control.Bind(PrivotecControl.MarketChangedCommandProperty, new Binding(nameof(FinancePanelViewModel.MarketChangedCommand), BindingMode.OneWay));
                    control.Bind(PrivotecControl.StartRefreshDataCommandProperty, new Binding(nameof(FinancePanelViewModel.StartRefreshDataCommand), BindingMode.OneWay));
                    control.Bind(PrivotecControl.StopRefreshDataCommandProperty, new Binding(nameof(FinancePanelViewModel.StopRefreshDataCommand), BindingMode.OneWay));
                    control.Bind(PrivotecControl.SecurityProperty, new Binding(nameof(FinancePanelViewModel.Security), BindingMode.OneWay) { TypeResolver = TypeResolver });
                }
                else if (control is WatchBoard)
                {
                    var watch = control as WatchBoard;
                    // As with MainFunds, the path is the type name "WatchBoardViewModel", which
                    // must exist as a member on the parent DataContext.
                    control.Bind(StyledElement.DataContextProperty, new Binding(nameof(WatchBoardViewModel), BindingMode.OneWay));
                    control.Bind(WatchBoard.ShowB2BHintProperty, new Binding(nameof(WatchBoardViewModel.WatchBoardShowB2BHint), BindingMode.OneWay));
                    control.Bind(PrivotecControl.SecurityChangeProperty, new Binding(nameof(WatchBoardViewModel.RefreshWatchDataCommand), BindingMode.OneWay));
                    // SecurityDataList is TwoWay, so the board can write a new list back to the
                    // view model.
                    control.Bind(WatchBoard.SecurityDataListProperty, new Binding(nameof(WatchBoardViewModel.SecurityDataList), BindingMode.TwoWay));
                    control.Bind(PrivotecControl.MarketChangedCommandProperty, new Binding(nameof(WatchBoardViewModel.MarketChangedCommand), BindingMode.OneWay));
                    control.Bind(PrivotecControl.StartRefreshDataCommandProperty, new Binding(nameof(WatchBoardViewModel.StartRefreshDataCommand), BindingMode.OneWay));
                    control.Bind(PrivotecControl.StopRefreshDataCommandProperty, new Binding(nameof(WatchBoardViewModel.StopRefreshDataCommand), BindingMode.OneWay));
                    control.Bind(PrivotecControl.SecurityProperty, new Binding(nameof(WatchBoardViewModel.Security), BindingMode.OneWay) { TypeResolver = TypeResolver });
                }
                else if (control is SecurityInfo)
                {
                    var info = control as SecurityInfo;
                    // The data context becomes the SecurityInfo member of the parent's view model.
                    control.Bind(StyledElement.DataContextProperty, new Binding(nameof(V3QuoteViewModel.SecurityInfo), BindingMode.OneWay));
                    control.Bind(SecurityInfo.DeleteOrAddWatchTextProperty, new Binding(nameof(SecurityInfoViewModel.DeleteOrAddWatchText), BindingMode.OneWay));
                    control.Bind(PrivotecControl.MarketChangedCommandProperty, new Binding(nameof(SecurityInfoViewModel.MarketChangedCommand), BindingMode.OneWay));
                    control.Bind(PrivotecControl.StartRefreshDataCommandProperty, new Binding(nameof(SecurityInfoViewModel.StartRefreshDataCommand), BindingMode.OneWay));
                    control.Bind(PrivotecControl.StopRefreshDataCommandProperty, new Binding(nameof(SecurityInfoViewModel.StopRefreshDataCommand), BindingMode.OneWay));
                    // WatchSecurity flows only from the control to the view model.
                    control.Bind(SecurityInfo.WatchSecurityProperty, new Binding(nameof(SecurityInfoViewModel.WatchSecurity), BindingMode.OneWayToSource));
                    // Security is TwoWay here and has no TypeResolver, so the control can push a
                    // changed security back into SecurityInfoViewModel.
                    control.Bind(PrivotecControl.SecurityProperty, new Binding(nameof(SecurityInfoViewModel.Security), BindingMode.TwoWay));
                    control.Bind(SecurityInfo.HighLightProperty, new Binding(nameof(SecurityInfoViewModel.HighLight), BindingMode.OneWay));
                    control.Bind(SecurityInfo.AddOrDeleteStockCommandProperty, new Binding(nameof(SecurityInfoViewModel.DeleteOrAddSecurityCommand), BindingMode.OneWay));
                }
                else if (control is ConstituentStockBoard)
                {
                    var cs = control as ConstituentStockBoard;
                    control.Bind(StyledElement.DataContextProperty, new Binding(nameof(V3QuoteViewModel.ConstituentStock), BindingMode.OneWay));
                    // The board's ViewModelProperty receives the Constituent member, and
                    // CountProperty receives ConstituentStockCount.
                    control.Bind(ConstituentStockBoard.ViewModelProperty, new Binding(nameof(ConstituentStockViewModel.Constituent), BindingMode.OneWay));
                    control.Bind(ConstituentStockBoard.CountProperty, new Binding(nameof(ConstituentStockViewModel.ConstituentStockCount), BindingMode.OneWay));
                    control.Bind(PrivotecControl.MarketChangedCommandProperty, new Binding(nameof(ConstituentStockViewModel.MarketChangedCommand), BindingMode.OneWay));
                    control.Bind(PrivotecControl.SecurityChangeProperty, new Binding(nameof(ConstituentStockViewModel.RefreshConstituentStockCommand), BindingMode.OneWay));
                    control.Bind(PrivotecControl.SecurityProperty, new Binding(nameof(ConstituentStockViewModel.Security), BindingMode.OneWay) { TypeResolver = TypeResolver });
                }
                else if (control is MarketChangeBoard)
                {
                    var mcb = control as MarketChangeBoard;
                    control.Bind(StyledElement.DataContextProperty, new Binding(nameof(V3QuoteViewModel.MarketChange), BindingMode.OneWay));
                    // ChanageSecurityCommandProperty (spelled as declared) receives
                    // ChangeSecurityCommand. MarketChangeDatas is TwoWay.
                    control.Bind(MarketChangeBoard.ChanageSecurityCommandProperty, new Binding(nameof(MarketChangeViewModel.ChangeSecurityCommand), BindingMode.OneWay));
                    control.Bind(MarketChangeBoard.MarketChangeDatasProperty, new Binding(nameof(MarketChangeViewModel.MarketChangeDatas), BindingMode.TwoWay));
                    control.Bind(PrivotecControl.MarketChangedCommandProperty, new Binding(nameof(MarketChangeViewModel.MarketChangedCommand), BindingMode.OneWay));
                    control.Bind(PrivotecControl.StartRefreshDataCommandProperty, new Binding(nameof(MarketChangeViewModel.StartRefreshDataCommand), BindingMode.OneWay));
                    control.Bind(PrivotecControl.StopRefreshDataCommandProperty, new Binding(nameof(MarketChangeViewModel.StopRefreshDataCommand), BindingMode.OneWay));
                    control.Bind(PrivotecControl.SecurityChangeProperty, new Binding(nameof(MarketChangeViewModel.RefreshMarketChangeCommand), BindingMode.OneWay));
                    control.Bind(PrivotecControl.SecurityProperty, new Binding(nameof(MarketChangeViewModel.Security), BindingMode.OneWay) { TypeResolver = TypeResolver });
                }
                else if (control is TurnoverBoard)
                {
                    var tb = control as TurnoverBoard;
                    control.Bind(StyledElement.DataContextProperty, new Binding(nameof(V3QuoteViewModel.Turnover), BindingMode.OneWay));
                    control.Bind(TurnoverBoard.TurnoverProperty, new Binding(nameof(TurnoverViewModel.TurnoverData), BindingMode.OneWay));
                    control.Bind(PrivotecControl.MarketChangedCommandProperty, new Binding(nameof(TurnoverViewModel.MarketChangedCommand), BindingMode.OneWay));
                    control.Bind(PrivotecControl.StopRefreshDataCommandProperty, new Binding(nameof(TurnoverViewModel.StopRefreshDataCommand), BindingMode.OneWay));
                    // In this branch the security-change property receives the view model's
                    // StartRefreshDataCommand, and StartRefreshDataCommandProperty itself is not
                    // bound.
                    control.Bind(PrivotecControl.SecurityChangeProperty, new Binding(nameof(TurnoverViewModel.StartRefreshDataCommand), BindingMode.OneWay));
                    control.Bind(PrivotecControl.SecurityProperty, new Binding(nameof(TurnoverViewModel.Security), BindingMode.OneWay) { TypeResolver = TypeResolver });
                }
                else if (control is StockGene)
                {
                    var sg = control as StockGene;
                    control.Bind(StyledElement.DataContextProperty, new Binding(nameof(V3QuoteViewModel.StockGene), BindingMode.OneWay));
                    // GeneProperty receives StockGeneData; SelectKLineCommand is bound to the
                    // control's own SelectKLineCommandProperty.
                    control.Bind(StockGene.GeneProperty, new Binding(nameof(StockGeneViewModel.StockGeneData), BindingMode.OneWay));
                    control.Bind(PrivotecControl.StartRefreshDataCommandProperty, new Binding(nameof(StockGeneViewModel.StartRefreshDataCommand), BindingMode.OneWay));
                    control.Bind(PrivotecControl.StopRefreshDataCommandProperty, new Binding(nameof(StockGeneViewModel.StopRefreshDataCommand), BindingMode.OneWay));
                    control.Bind(PrivotecControl.SecurityChangeProperty, new Binding(nameof(StockGeneViewModel.RefreshStockGeneDataCommand), BindingMode.OneWay));
                    control.Bind(StockGene.SelectKLineCommandProperty, new Binding(nameof(StockGeneViewModel.SelectKLineCommand), BindingMode.OneWay));
                    // Security is bound OneWay here without a TypeResolver.
                    control.Bind(PrivotecControl.SecurityProperty, new Binding(nameof(StockGeneViewModel.Security), BindingMode.OneWay));
                }
                else if (control is HongKongPrompt)
                {
                    var hk = control as HongKongPrompt;
                    // The path is the member name "hongKong" exactly as declared on
                    // HandicapViewModel.
                    control.Bind(StyledElement.DataContextProperty, new Binding(nameof(HandicapViewModel.hongKong), BindingMode.OneWay));
                }
            }
            catch (Exception ex)
            {
                // Only the stack trace is logged; the exception's message and type are not. The
                // exception is swallowed, so AddBinding returns normally with whatever bindings
                // were attached before the failure.
                Privotec.Core.Protocols.Logger.Info(ex.StackTrace, true);
            }
        }
    }
}
