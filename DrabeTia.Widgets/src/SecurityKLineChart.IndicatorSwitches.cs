/*
 * Handles the indicator bar of a candlestick chart: switching indicators on and off, resizing the
 * sub-chart rows, opening settings dialogs and showing a delayed hover popup for the Zhuan9
 * overlay. Clicks go through IndicatorStatusSwitch, which flips the shared per-name status in
 * Indicators.KlineIndicatorStatus, mirrors it onto the data context flags, and restyles the switch
 * buttons. The MA, BOLL and Zhuan9 overlays on the main plot are kept mutually exclusive. After
 * each change, PlotAllChart queues redraws of the affected OxyPlot views on the UI thread. The
 * Zhuan9 popup is driven by one shared timer whose Elapsed handler is attached when the pointer
 * enters and detached when the popup closes.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media;
using DrabeTia.Glue;
using Privotec.Glue;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util;
using DrabeTia.Util.Helpers;
using Privotec.Core;
using Privotec.Cbas;
using System;
using System.Linq;
using System.Reactive;
using Avalonia.Input;
using Avalonia.Threading;
using ReactiveUI;
using Privotec.Sdk;
using System.Timers;
using Timer = System.Timers.Timer;

using OxyPlot.Annotations;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Avalonia;
using Avalonia.Styling;

namespace DrabeTia.Widgets
{
    public partial class SecurityKLineChart
    {
        /// <summary>
        /// Each flag set in refreshPart queues one redraw. For example, KLine | MACD queues the
        /// main and MACD plots. InvalidatePlot(false) repaints from the series already in the model
        /// without asking OxyPlot to update the data. A null plot is skipped through the ?.
        /// operator.
        /// </summary>
        private void PlotAllChart(MainPlotPart refreshPart)
        {
            // MainPlotPart is used as a bit-flag set, so a masked value greater than zero means
            // that flag is present.
            if ((refreshPart & MainPlotPart.KLine) > 0)
                BeginInvoke(new Action(() => { candleMainPlot?.ActualModel.InvalidatePlot(false); }));
            if ((refreshPart & MainPlotPart.Volume) > 0)
                BeginInvoke(new Action(() => { candleVolumePlot?.ActualModel.InvalidatePlot(false); }));
            if ((refreshPart & MainPlotPart.MACD) > 0)
                BeginInvoke(new Action(() => { candleMacdPlot?.ActualModel.InvalidatePlot(false); }));
            if ((refreshPart & MainPlotPart.KDJ) > 0)
                BeginInvoke(new Action(() => { candleKdjPlot?.ActualModel.InvalidatePlot(false); }));
            if ((refreshPart & MainPlotPart.BOLL) > 0)
                BeginInvoke(new Action(() => { candleBollPlot?.ActualModel.InvalidatePlot(false); }));
            // Zhuan9 is drawn on the main candle plot, so it redraws the same view as KLine. When
            // both flags are set, that view is invalidated twice.
            if ((refreshPart & MainPlotPart.Zhuan9) > 0)
                BeginInvoke(new Action(() => { candleMainPlot?.ActualModel.InvalidatePlot(false); }));
        }

        /// <summary>
        /// Maps an indicator name to the single plot area that draws it. Names outside the six
        /// cases are ignored, so nothing is redrawn.
        /// </summary>
        private void RefreshPlotByIndicator(Indicator indicator)
        {
            switch (indicator.Name)
            {
                case "MA":
                    PlotAllChart(MainPlotPart.KLine);
                    break;
                case "Volume":
                    PlotAllChart(MainPlotPart.Volume);
                    break;
                case "MACD":
                    PlotAllChart(MainPlotPart.MACD);
                    break;
                case "KDJ":
                    PlotAllChart(MainPlotPart.KDJ);
                    break;
                case "BOLL":
                    PlotAllChart(MainPlotPart.BOLL);
                    break;
                case "Zhuan9":
                    PlotAllChart(MainPlotPart.Zhuan9);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Volume, MACD and KDJ live in their own sub-plots, so their switches call RefreshData
        /// with the cached K-line data rather than only repainting.
        /// </summary>
        private void VolumeSwitchClick(object sender, RoutedEventArgs e)
        {
            IndicatorStatusSwitch("Volume");
            RefreshData(cacheTradingKLineData);
        }
        /// <summary>
        /// MA is only an overlay on the main plot, so after toggling, a repaint of that plot is
        /// enough.
        /// </summary>
        private void MASwitchClick(object sender, RoutedEventArgs e)
        {
            IndicatorStatusSwitch("MA");
            PlotAllChart(MainPlotPart.KLine);
        }

        /// <summary>
        /// The popup is closed first, so a click always dismisses it, even when the guest path
        /// below returns early.
        /// </summary>
        private void Zhuan9SwitchClick(object sender, RoutedEventArgs e)
        {
            Close9ZhuanPop();
            // Guests are sent only to the invitation when the function switch requires it, along
            // with an analytics action. The indicator state stays untouched.
            if (DataCenter.Current.UserToken.IsGuest && Singleton<FunctionSwitchHelper>.GetInstance().IsNeedGuestInvitation)
            {
                OpenInvitation?.Execute(null);
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new[] { "游客", "神奇九转" });
                return;
            }

            // The button is looked up by name here. Clearing IsMark removes its marker once the
            // feature has been used.
            var _zhuan9Button = this.FindControl<PopupShieldButton>("ButtonZhuan9");
            if (_zhuan9Button != null)
            {
                _zhuan9Button.IsMark = false;
            }

            Is9ZhuanUsed = true;
            IndicatorStatusSwitch("Zhuan9");
            PlotAllChart(MainPlotPart.KLine);
        }

        #region  This is for Zhuan9Popup
        /// <summary>
        /// Restarts the hover delay each time the pointer enters. Removing the handler before
        /// adding it keeps exactly one subscription, so repeated entries cannot fire the popup
        /// logic more than once per tick.
        /// </summary>
        private void PointerStartTimer(object sender, PointerEventArgs e)
        {
            _zhuan9Timer.Stop();
            _zhuan9Timer.Elapsed -= _zhuan9Timer_Elapsed;
            _zhuan9Timer.Elapsed += _zhuan9Timer_Elapsed;
            _zhuan9Timer.Start();
        }

        /// <summary>
        /// The timer is one-shot in practice: it stops and detaches itself first. Because Elapsed
        /// can arrive off the UI thread, all popup and pointer state is read inside
        /// Dispatcher.UIThread.InvokeAsync.
        /// </summary>
        private void _zhuan9Timer_Elapsed(object? sender, ElapsedEventArgs e)
        {
            _zhuan9Timer.Stop();
            _zhuan9Timer.Elapsed -= _zhuan9Timer_Elapsed;
            Dispatcher.UIThread.InvokeAsync(() =>
            {
                // If the popup is already open and the pointer is on it, closing is deferred to
                // the popup's own PointerExited. Otherwise the pointer has left both the button
                // and the popup, so the popup is closed.
                if (_zhuan9Popup.IsOpen)
                {
                    if (_zhuan9Popup.IsPointerOverPopup)
                    {
                        _zhuan9Popup.Child.PointerExited -= _zhuan9Popup_PointerLeave;
                        _zhuan9Popup.Child.PointerExited += _zhuan9Popup_PointerLeave;
                    }
                    else
                    {
                        Close9ZhuanPop();
                    }
                }
                else if (!_zhuan9Popup.IsOpen && _zhuan9Button.IsPointerOver)
                {
                    // Only guests trigger the extra analytics show event. The popup opens for
                    // every user whose pointer is still over the button.
                    if (DataCenter.Current.UserToken.IsGuest)
                    {
                        Privotec.Cbas.PrivotecCbas.Current.SendShow(new[] { "游客", "神奇九转", "tips" });
                    }
                    // While the popup is open, the window's Deactivated event is hooked so that
                    // switching away from the window closes it.
                    _zhuan9Popup.IsOpen = true;
                    (this.VisualRoot as Window).Deactivated -= SecurityTrendChart_Deactivated;
                    (this.VisualRoot as Window).Deactivated += SecurityTrendChart_Deactivated;
                }
            });
        }

        private void SecurityTrendChart_Deactivated(object? sender, EventArgs e)
        {
            Close9ZhuanPop();
        }

        private void _zhuan9Popup_PointerLeave(object? sender, PointerEventArgs e)
        {
            Close9ZhuanPop();
        }

        /// <summary>
        /// Passes the button's Content, cast to string, to the command. A non-string Content
        /// arrives as null.
        /// </summary>
        private void Open9ZhuanUrlClick(object sender, Avalonia.Input.TappedEventArgs e)
        {
            Close9ZhuanPop();
            OpenZhuan9Url?.Execute(_zhuan9Button.Content as string);
        }

        /// <summary>
        /// Posts the close to the UI thread, so it is safe to call from timer callbacks. It also
        /// stops and detaches the timer, so a pending hover tick cannot reopen the popup.
        /// </summary>
        private void Close9ZhuanPop()
        {
            //此段代码不可删除，是修复ButtonZhuan9，Popup，KeyUp的同步问题
            Dispatcher.UIThread.InvokeAsync(() =>
            {
                // The window's Deactivated hook is removed in the same posted action, so a closed
                // popup no longer reacts to window deactivation.
                _zhuan9Popup.IsOpen = false;
                _zhuan9Timer.Elapsed -= _zhuan9Timer_Elapsed;
                _zhuan9Timer.Stop();

                (this.VisualRoot as Window).Deactivated -= SecurityTrendChart_Deactivated;
            });
        }
        #endregion

        private void MACDSwitchClick(object sender, RoutedEventArgs e)
        {
            IndicatorStatusSwitch("MACD");
            RefreshData(cacheTradingKLineData);
        }
        private void KdjSwitchClick(object sender, RoutedEventArgs e)
        {
            IndicatorStatusSwitch("KDJ");
            RefreshData(cacheTradingKLineData);
        }
        /// <summary>
        /// BOLL is an overlay like MA, but it also calls RefreshData before the main-plot repaint.
        /// </summary>
        private void BOLLSwitchClick(object sender, RoutedEventArgs e)
        {
            IndicatorStatusSwitch("BOLL");
            RefreshData(cacheTradingKLineData);
            PlotAllChart(MainPlotPart.KLine);
        }

        /// <summary>
        /// With bShow null the stored state is toggled; otherwise bShow is forced. For example,
        /// IsShow true and bShow null gives false. The status dictionary is keyed by name only, so
        /// one flag covers all periods. The indicator itself is found for the current Period,
        /// except for Zhuan9, whose lookup ignores the period.
        /// </summary>
        private void IndicatorStatusSwitch(string indicatorName, bool? bShow = null)
        {
            var indicator = Indicators.FirstOrDefault(i => i.Name == indicatorName && i.Period == Period);
            if (indicatorName == "Zhuan9")
            {
                indicator = Indicators.FirstOrDefault(i => i.Name == indicatorName);
            }

            // The status entry must exist for the name, or the dictionary indexer throws. The new
            // value is written back before the switch below, which reads it again for the
            // analytics label.
            var isShow = !bShow.HasValue ? !Indicators.KlineIndicatorStatus[indicatorName].IsShow : bShow.Value;
            Indicators.KlineIndicatorStatus[indicatorName].IsShow = isShow;

            switch (indicatorName)
            {
                // Sub-plot indicators use the default ifMainPlot = true, so RefreshSwitchStyle
                // also shows or collapses their grid row.
                case "Volume":
                    (Context as SecurityChartKLineDataContext).IsShowVolume = isShow;

                    RefreshSwitchStyle(indicator);
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new[] { "K线指标栏", Indicators.KlineIndicatorStatus[indicatorName].IsShow ? "成交量打开" : "成交量关闭" });
                    break;
                case "MACD":
                    (Context as SecurityChartKLineDataContext).IsShowMACD = isShow;

                    RefreshSwitchStyle(indicator);
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new[] { "K线指标栏", Indicators.KlineIndicatorStatus[indicatorName].IsShow ? "MACD打开" : "MACD关闭" });
                    break;
                case "KDJ":
                    (Context as SecurityChartKLineDataContext).IsShowKDJ = isShow;

                    RefreshSwitchStyle(indicator);
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new[] { "K线指标栏", Indicators.KlineIndicatorStatus[indicatorName].IsShow ? "KDJ打开" : "KDJ关闭" });
                    break;
                case "BOLL":
                    // The exclusion runs only when turning BOLL on. MA and Zhuan9 are then forced
                    // off in the context, in the status table and on their buttons. Turning BOLL
                    // off leaves the other overlays as they are.
                    if (isShow && ((Context as SecurityChartKLineDataContext).IsShowMA || (Context as SecurityChartKLineDataContext).IsShowZhuan9))
                    {
                        (Context as SecurityChartKLineDataContext).IsShowMA = false;
                        (Context as SecurityChartKLineDataContext).IsShowZhuan9 = false;

                        // Both the MA lookup with the current Period and the Zhuan9 lookup must
                        // find an indicator. A null result would throw on .Name.
                        var relatedIndicator = Indicators.FirstOrDefault(i => i.Name == "MA" && i.Period == Period);
                        Indicators.KlineIndicatorStatus[relatedIndicator.Name].IsShow = false;
                        RefreshSwitchStyle(relatedIndicator, false);

                        relatedIndicator = Indicators.FirstOrDefault(i => i.Name == "Zhuan9");
                        Indicators.KlineIndicatorStatus[relatedIndicator.Name].IsShow = false;
                        RefreshSwitchStyle(relatedIndicator, false);

                        RefreshIndicatorStyle(Indicators.FirstOrDefault(i => i.Name == "MA" && i.Period == Period));
                    }

                    (Context as SecurityChartKLineDataContext).IsShowBOLL = isShow;
                    // The chart host is asked to rebuild the K-line chart, because the set of
                    // main-plot overlays has changed.
                    this.KLineChartOperation?.Execute(new PersonalEventArgs() { TypeOption = EventTypeOption.RefreshKLineChart });

                    // Overlay switches pass false, because they share the main plot row and must
                    // not collapse or resize any grid row.
                    RefreshSwitchStyle(indicator, false);

                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new[] { "K线指标栏", Indicators.KlineIndicatorStatus[indicatorName].IsShow ? "BOLL打开" : "BOLL关闭" });
                    break;
                case "MA":
                    // Same exclusion as BOLL, seen from MA: turning MA on clears BOLL and Zhuan9.
                    if (isShow && ((Context as SecurityChartKLineDataContext).IsShowBOLL || (Context as SecurityChartKLineDataContext).IsShowZhuan9))
                    {
                        (Context as SecurityChartKLineDataContext).IsShowBOLL = false;
                        (Context as SecurityChartKLineDataContext).IsShowZhuan9 = false;

                        var relatedIndicator = Indicators.FirstOrDefault(i => i.Name == "BOLL" && i.Period == Period);
                        Indicators.KlineIndicatorStatus[relatedIndicator.Name].IsShow = false;
                        RefreshSwitchStyle(relatedIndicator, false);
                        relatedIndicator = Indicators.FirstOrDefault(i => i.Name == "Zhuan9");
                        Indicators.KlineIndicatorStatus[relatedIndicator.Name].IsShow = false;
                        RefreshSwitchStyle(relatedIndicator, false);

                        // The now-hidden BOLL gets a style refresh so that its text and lines
                        // match its cleared status.
                        RefreshIndicatorStyle(Indicators.FirstOrDefault(i => i.Name == "BOLL" && i.Period == Period));

                    }

                    (Context as SecurityChartKLineDataContext).IsShowMA = isShow;
                    this.KLineChartOperation?.Execute(new PersonalEventArgs() { TypeOption = EventTypeOption.RefreshKLineChart });
                    RefreshSwitchStyle(indicator, false);
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new[] { "K线指标栏", Indicators.KlineIndicatorStatus[indicatorName].IsShow ? "MA打开" : "MA关闭" });
                    break;
                case "Zhuan9":
                    // Turning Zhuan9 on clears BOLL and MA. The MA and BOLL lookups use the
                    // current Period.
                    if (isShow && ((Context as SecurityChartKLineDataContext).IsShowBOLL || (Context as SecurityChartKLineDataContext).IsShowMA))
                    {
                        (Context as SecurityChartKLineDataContext).IsShowBOLL = false;
                        (Context as SecurityChartKLineDataContext).IsShowMA = false;

                        var relatedIndicator = Indicators.FirstOrDefault(i => i.Name == "MA" && i.Period == Period);
                        Indicators.KlineIndicatorStatus[relatedIndicator.Name].IsShow = false;
                        RefreshSwitchStyle(relatedIndicator, false);

                        relatedIndicator = Indicators.FirstOrDefault(i => i.Name == "BOLL" && i.Period == Period);
                        Indicators.KlineIndicatorStatus[relatedIndicator.Name].IsShow = false;
                        RefreshSwitchStyle(relatedIndicator, false);

                        RefreshIndicatorStyle(Indicators.FirstOrDefault(i => i.Name == "BOLL" && i.Period == Period));
                    }

                    (Context as SecurityChartKLineDataContext).IsShowZhuan9 = isShow;
                    this.KLineChartOperation?.Execute(new PersonalEventArgs() { TypeOption = EventTypeOption.RefreshKLineChart });
                    RefreshSwitchStyle(indicator, false);

                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new[] { "K线指标栏", Indicators.KlineIndicatorStatus[indicatorName].IsShow ? "神奇九转打开" : "神奇九转关闭" });
                    break;
                default:
                    break;
            }
            // 刷新指标样式。主要是部分设计强制约束了文字，按钮，指标的同步显示。
            RefreshIndicatorStyle(indicator);

            // All plot flags are passed, so every view repaints after any switch. The exclusion
            // above can change several overlays at once.
            PlotAllChart(MainPlotPart.KLine | MainPlotPart.Volume | MainPlotPart.MACD | MainPlotPart.KDJ | MainPlotPart.BOLL | MainPlotPart.Zhuan9);
        }
        #region 指标开关点击
        /// <summary>
        /// KlineIndicatorStatus Index is 1-based. Index 2 maps to switchPanel child 1 and to
        /// mainGrid row 2. Only the first three switches control a row: shown gives "3*", hidden
        /// gives 0. For index 3 and above, the method returns after restyling the button. Names
        /// without a status entry are skipped entirely.
        /// </summary>
        private void RefreshSwitchStyle(Indicator indicator, bool ifMainPlot = true)
        {
            if (!Indicators.KlineIndicatorStatus.ContainsKey(indicator.Name))
                return;

            int index = Indicators.KlineIndicatorStatus[indicator.Name].Index - 1;

            // Assumes that switchPanel children follow the status Index order and that the child
            // is a ShieldButton. Otherwise the index throws or the cast yields null.
            var switchbutton = switchPanel.Children[index] as ShieldButton;

            GridLength gridLength = GridLength.Parse("0");

            if (Indicators.KlineIndicatorStatus[indicator.Name].IsShow)
            {
                switchbutton.Background = btnActiveBrushkey;
                switchbutton.IsChecked = true;
                if (index < 3) gridLength = GridLength.Parse("3*");
                else return;
            }
            else
            {
                switchbutton.Background = btnInactiveBrushkey;
                switchbutton.IsChecked = false;

                if (index < 3) gridLength = GridLength.Parse("0");
                else return;

            }
            // Row 0 is the main plot, so the sub-plot rows start at index + 1.
            if (ifMainPlot) mainGrid.RowDefinitions[index + 1].Height = gridLength;
        }
        #endregion
        #region 添加事件

        /// <summary>
        /// Null or empty identities are ignored. Any other value is sent as a KLineButtonOption
        /// event, the same event KLineButtonClick sends.
        /// </summary>
        private void KLineExRightChanged(string? identity)
        {
            if (string.IsNullOrEmpty(identity)) return;
            // the picked mode becomes the selected one, which the reload reads
            if (cbxExRight.SelectedItem is ExRightStatusDisplay picked) (Context as SecurityChartKLineDataContext).SelectedKLineExRightDisplay = picked;
            var param = new PersonalEventArgs() { TypeOption = EventTypeOption.KLineButtonOption, Args = new ChartCustomEventArgs() { Identity = identity } };
            this.KLineChartOperation?.Execute(param);
        }

        /// <summary>
        /// The icon's Tag names the indicator. The analytics action records the original Tag before
        /// any redirection.
        /// </summary>
        private void SettingClick(object sender, RoutedEventArgs e)
        {
            var identity = (sender as PrivotecIcon)!.Tag.ToString();
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new[] { "K线指标栏", "指标说明", identity });
            // The MA settings icon is shared by the main-plot overlays, so it opens the dialog for
            // whichever of BOLL or Zhuan9 is currently shown. MA is used only when neither is
            // shown.
            if (identity == "MA" && (Context as SecurityChartKLineDataContext).IsShowBOLL)
            {
                identity = "BOLL";
            }
            else if (identity == "MA" && (Context as SecurityChartKLineDataContext).IsShowZhuan9)
            {
                identity = "Zhuan9";
            }

            // No indicator for this name and the current Period means no dialog.
            var indicator = Indicators.FirstOrDefault(i => i.Name == identity && i.Period == Period);
            if (indicator == null)
                return;

            // Zhuan9 uses the simple dialog with no commit callback. Only its Closed handler is
            // attached here.
            if (identity == "Zhuan9")
            {
                IndicatorConfigSimpleWindow configWindow = new IndicatorConfigSimpleWindow();
                configWindow.Indicator = indicator;
                configWindow.Period = Period;
                configWindow.IndicatorStatus = Indicators.KlineIndicatorStatus[indicator.Name];
                configWindow.Closed += (s, y) => RemoveBlockPanel();
                configWindow.ShowDialog((Avalonia.Application.Current.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime).MainWindow);
            }
            else
            {
                IndicatorConfigWindow configWindow = new IndicatorConfigWindow();
                // The dialog returns an edited copy. It is applied to every indicator with this
                // name, or only to the current period unless applyToAllPeriod is true.
                configWindow.CommitIndicator = (ind, applyToAllPeriod) =>
                {
                    // The closure uses identity after the MA redirection, so BOLL or Zhuan9 edits
                    // never touch MA.
                    var indicators = Indicators.Where(i => i.Name == identity && (i.Period == Period || applyToAllPeriod));
                    foreach (var indi in indicators)
                    {
                        // Values are matched by position. Each target must have at least as many
                        // Parameters and Styles as the edited copy. Only differing values are
                        // assigned, so unchanged entries are not written.
                        for (int i = 0; i < ind.Parameters.Count; i++)
                        {
                            if (indi.Parameters[i].Value != ind.Parameters[i].Value)
                                indi.Parameters[i].Value = ind.Parameters[i].Value;
                        }
                        for (int j = 0; j < ind.Styles.Count; j++)
                        {
                            if (indi.Styles[j].IsVisible != ind.Styles[j].IsVisible)
                                indi.Styles[j].IsVisible = ind.Styles[j].IsVisible;
                            if (indi.Styles[j].StrokeColor != ind.Styles[j].StrokeColor)
                                indi.Styles[j].StrokeColor = ind.Styles[j].StrokeColor;
                            if (indi.Styles[j].StrokeThickness != ind.Styles[j].StrokeThickness)
                                indi.Styles[j].StrokeThickness = ind.Styles[j].StrokeThickness;
                        }
                    }

                    // After copying, the chart host rebuilds the chart. Then only the dialog's own
                    // indicator, for the current period, gets its parameter text, style and plot
                    // refreshed.
                    KLineChartOperation?.Execute(new PersonalEventArgs() { TypeOption = EventTypeOption.RefreshKLineChart });

                    RefreshIndicatorPara(indicator);
                    RefreshIndicatorStyle(indicator);
                    RefreshPlotByIndicator(indicator);
                };
                configWindow.Indicator = indicator;
                configWindow.IndicatorStatus = Indicators.KlineIndicatorStatus[indicator.Name];
                configWindow.Period = Period;

                // 添加背景面板
                AddBlockPanel();
                configWindow.Closed += (s, y) => RemoveBlockPanel();
                configWindow.ShowDialog((Avalonia.Application.Current.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime).MainWindow);
            }
        }

        /// <summary>
        /// Marking the tap handled keeps it from bubbling to parent handlers.
        /// </summary>
        private void MacdTitlePanel_Tapped(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }

        private void SwitchPanel_Tapped(object sender, RoutedEventArgs e)
        {
            e.Handled = true;//非业务需求禁止事件冒泡，否则会触发MACD
        }

        /// <summary>
        /// Presses on the K-line title panel stop here, so they do not reach the chart beneath it.
        /// </summary>
        private void KLineTitlePanelPointerPressed(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Double taps on the K-line area are consumed at this level.
        /// </summary>
        private void KLineDoubleTapped(object sender, Avalonia.Input.TappedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// The icon's Tag is sent as the identity of a KLineButtonOption event. The event is marked
        /// handled, so the click does not bubble further.
        /// </summary>
        private void KLineButtonClick(object sender, RoutedEventArgs e)
        {
            var identity = (sender as PrivotecIcon)!.Tag.ToString();
            var param = new PersonalEventArgs() { TypeOption = EventTypeOption.KLineButtonOption, Args = new ChartCustomEventArgs() { Identity = identity } };
            this.KLineChartOperation?.Execute(param);
            e.Handled = true;
        }

        #endregion 添加事件

      #region 用于绑定按钮点击K线按周期展示
        /// <summary>
        /// Takes a string and yields Unit. The setter is internal, so only code in the same
        /// assembly can assign it.
        /// </summary>
        public ReactiveCommand<string, Unit> KLineExRightChangedCommand { get; internal set; }
        #endregion
    }

}
