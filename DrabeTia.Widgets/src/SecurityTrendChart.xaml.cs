/*
 * Turns a cached intraday trend snapshot into the chart's data context, and keeps the indicator
 * panels, their toggle buttons and the nine-turn popup in step. Toggle clicks and the public
 * IndexSwitchClick go through IndicatorStatusSwitch. It flips the shared
 * Indicators.TrendIndicatorStatus entry, copies it onto the context flags, restyles the button and
 * grid row, reports the action and queues redraws. The caller then runs RefreshData on
 * cacheTradingTrendData, so the series are rebuilt for the new flags. The nine-turn popup is
 * driven by a hover timer whose Elapsed handler hands its work to the UI thread, and
 * Close9ZhuanPop removes every hook that handler adds.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Avalonia;
using OxyPlot.Axes;
using OxyPlot.Series;
using Point = System.Drawing.Point;
using Path = System.IO.Path;
using Directory = System.IO.Directory;
using DrabeTia.Util;
using DrabeTia.Util.Helpers;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Media;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Sdk;
using System.Reactive.Linq;
using Avalonia.Data;
using System.Windows.Input;
using Avalonia.Interactivity;
using DrabeTia.UI.Avalonia;


namespace DrabeTia.Widgets
{
    public partial class SecurityTrendChart:PrivotecControl
    {

        /// <summary>
        /// Rebuilds every series on the SecurityChartTrendDataContext from one snapshot. The price
        /// and average line and the Hlz bars are always built; volume, MACD, KDJ and BOLL only when
        /// their flags are set; the nine-turn marks only when enabled. A null snapshot is ignored.
        /// Any exception is caught and dropped, so a failure partway through leaves the context
        /// with whatever was already assigned.
        /// </summary>
        private void RefreshData(Glue.TradingTrendData tradingTrendDatas)
        {
            try
            {
                if (tradingTrendDatas == null )
                {
                    return;
                }
                // Context is expected to be a SecurityChartTrendDataContext; otherwise the as-cast
                // yields null and the first member access throws into the catch below.
                SecurityChartTrendDataContext context = this.Context as SecurityChartTrendDataContext;
                // Each point's dictionary value becomes one TrendItem. X is the point's Index,
                // which places it on the horizontal position that every panel here also uses.
                context.TradingTrendDatas = new System.Collections.Generic.List<TrendItem>(tradingTrendDatas.PointDatas.Select(t => new TrendItem
                {
                    X = t.Value.Index,
                    DateTime = t.Value.TradingTime,
                    Value = t.Value.TradingLatest,
                    Average = t.Value.TradingAverage,
                    PreClose = t.Value.TradingPreClose
                }));
                context.LineName = tradingTrendDatas.LineName;
                // tA tracks the greatest EnumTrendDateTimeAxisSelected value among the shown
                // panels, because each enabled panel keeps the larger of tA and its own value.
                // With Volume and KDJ shown, tA ends as whichever of those two compares greater;
                // with none shown it stays None.
                var tA = EnumTrendDateTimeAxisSelected.None;
                if (context.IsShowVolume)
                {
                    tA = tA > EnumTrendDateTimeAxisSelected.Volume ? tA : EnumTrendDateTimeAxisSelected.Volume;
                    context.TradingTrendVolumes = tradingTrendDatas.PointDatas.Select(v => new VolumeItem()
                    {
                        X = v.Value.Index,
                        DateTime = v.Value.TradingTime,
                        EndValue = v.Value.TradingVolume,
                        BeginValue = 0,
                        Close = v.Value.TradingLatest,
                        PreClose =v.Value.TradingPreLatest
                    }).ToList();
                }

                // Only the latest trade price is used as input. MACD receives this array for both
                // arguments and KDJ for all three, so all these indicators come from the one price
                // line.
                var pList = tradingTrendDatas.PointDatas.Select(d => d.Value.TradingLatest).ToArray();

                if (context.IsShowMACD)
                {
                    tA = tA > EnumTrendDateTimeAxisSelected.MACD ? tA : EnumTrendDateTimeAxisSelected.MACD;
                    context.MACDDatas = CalculateMACD(pList, pList, 0);
                }

                if (context.IsShowKDJ)
                {
                    tA = tA > EnumTrendDateTimeAxisSelected.KDJ ? tA : EnumTrendDateTimeAxisSelected.KDJ;
                    context.KDJDatas = CalculateKDJ(pList, pList, pList, 0);
                }

                if (context.IsShowBOLL)
                {
                    tA = tA > EnumTrendDateTimeAxisSelected.BOLL ? tA : EnumTrendDateTimeAxisSelected.BOLL;
                    context.BOLLDatas = CalculateBoll(pList, 0);
                }
                    
                // When the nine-turn flag is off, the existing list is emptied in place rather
                // than replaced, so anything holding that list sees no marks; a null list is left
                // null.
                if (context.IsShow9Zhuan)
                    context.TradingTrend9Zhuan = Calculate9Zhuan(pList, 0);
                else
                {
                    if (context.TradingTrend9Zhuan !=null)
                        context.TradingTrend9Zhuan.Clear();
                }

                // The main chart gets a bottom margin of 15 only when no lower panel is shown, and
                // 0 otherwise.
                MainChartBottomMargin = tA == EnumTrendDateTimeAxisSelected.None ? 15 : 0;
                context.PriceRangeMin = tradingTrendDatas.MinPrice;
                context.PriceRangeMax = tradingTrendDatas.MaxPrice;
                context.VolumeRangeMax = tradingTrendDatas.MaxVolume;
                context.PrevClose = tradingTrendDatas.PrevClose;
                // A second pass builds the volume and Hlz bar lists in one loop and tracks the
                // largest Hlz magnitude, which gives the Hlz axis a range symmetric around zero.
                var volums = new System.Collections.Generic.List<VolumeItem>();
                var hlzs = new System.Collections.Generic.List<VolumeItem>();
                double maxHlzValue = 0;
                foreach (var i in tradingTrendDatas.PointDatas)
                {
                    var v = new VolumeItem()
                    {
                        X = i.Value.Index,
                        DateTime = i.Value.TradingTime,
                        EndValue = i.Value.TradingVolume,
                        BeginValue = 0,
                        Close = i.Value.TradingLatest,
                        PreClose = i.Value.TradingPreLatest
                    };
                    volums.Add(v);

                    //HlzStart
                    var hlz = new VolumeItem()
                    {
                        X = i.Value.Index,
                        DateTime = i.Value.TradingTime,
                        EndValue = i.Value.TradingHlz * 0.4,
                        BeginValue = 0,
                        Close = i.Value.TradingHlz,
                        PreClose = 0,
                    };
                    hlzs.Add(hlz);
                    // Uses the absolute value so that negative Hlz values widen the range too. On
                    // an empty snapshot it stays 0 and the range collapses to 0..0.
                    if(Math.Abs(i.Value.TradingHlz) > maxHlzValue)
                        maxHlzValue = Math.Abs(i.Value.TradingHlz);
                }

                // Each Hlz bar runs from 0 to 40% of the raw TradingHlz, while Close keeps the raw
                // value. With Hlz values 2, -5 and 3, maxHlzValue is 5, the range is -5 to 5 and
                // the bars end at 0.8, -2 and 1.2.
                context.HlzRangeMax = maxHlzValue;
                context.HlzRangeMin = -maxHlzValue;
                //HlzEnd
                context.TradingTrendVolumes = volums;
                context.TradingHlzVolumes = hlzs;
                // Stored as the enum's integer value, so readers of DateTimeAxisSelected compare
                // ints.
                context.DateTimeAxisSelected = (int)tA;

                // Redraws are queued through BeginInvoke rather than run inline. Passing false
                // asks OxyPlot to repaint without re-reading series data. Only panels whose flag
                // is on are invalidated, and the null-conditional skips a plot control that is
                // null.
                BeginInvoke(() =>
                {
                    trendMainPlot?.ActualModel.InvalidatePlot(false);
                });
                if (context.IsShowVolume)
                    BeginInvoke(() =>
                    {
                        trendVolumePlot?.ActualModel.InvalidatePlot(false);
                    });

                if (context.IsShowMACD)
                    BeginInvoke(() =>
                    {
                        trendMacdPlot?.ActualModel.InvalidatePlot(false);
                    });

                if (context.IsShowKDJ)
                    BeginInvoke(() =>
                    {
                        trendKdjPlot?.ActualModel.InvalidatePlot(false);
                    });

                if (context.IsShowBOLL)
                    BeginInvoke(() =>
                    {
                        trendBollPlot?.ActualModel.InvalidatePlot(false);
                    });

                // Recomputes the header readouts at the current pointer position so that they
                // match the new data.
                CalculateTitleValues(_pointerIndex);
            }
            catch
            {
            }

        }
        
        /// <summary>
        /// Executed with a null parameter when a guest who needs an invitation clicks the nine-turn
        /// switch.
        /// </summary>
        public ICommand OpenInvitation
        {
            get => GetValue(OpenInvitationProperty);
            set => SetValue(OpenInvitationProperty, value);
        }
        /// <summary>
        /// Executed with the nine-turn button's Content when the popup link is tapped.
        /// </summary>
        public ICommand OpenZhuan9Url
        {
            get => GetValue(OpenZhuan9UrlProperty);
            set => SetValue(OpenZhuan9UrlProperty, value);
        }
        /// <summary>
        /// This class only ever sets it to true, on the non-guest path of the nine-turn switch.
        /// </summary>
        public bool Is9ZhuanUsed
        {
            get => GetValue(Is9ZhuanUsedProperty);
            set => SetValue(Is9ZhuanUsedProperty, value);
        }

        /// <summary>
        /// 分时走势数据
        /// </summary>
        public TradingTrendData TradingTrendDatas
        {
            get => GetValue(TradingTrendDatasProperty);
            set => SetValue(TradingTrendDatasProperty, value);
        }

        public bool IsMiniChart
        {
            get => GetValue(IsMiniChartProperty);
            set => SetValue(IsMiniChartProperty, value);
        }

        /// <summary>
        /// Unlike the styled properties around it, this one is backed by a field and raised through
        /// SetAndRaise.
        /// </summary>
        public bool IsHistoryTrend
        {
            get
            {
                return _isHistoryTrend;
            }
            set
            {
                SetAndRaise(IsHistoryTrendProperty, ref _isHistoryTrend, value);
            }
        }

        public int DecimalDigit
        {
            get => GetValue(DecimalDigitProperty);
            set => SetValue(DecimalDigitProperty, value);
        }

        public DateTime[] Periods
        {
            get => GetValue(PeriodsProperty);
            set => SetValue(PeriodsProperty, value);
        }

        public int PointerIndex
        {
            get => GetValue(PointerIndexProperty);
            set => SetValue(PointerIndexProperty, value);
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

        public Period Period
        {
            get => GetValue(PeriodProperty);
            set => SetValue(PeriodProperty, value);
        }

        #region 走势图指标切换
        /// <summary>
        /// Each toolbar handler toggles its indicator and then rebuilds the series from
        /// cacheTradingTrendData, so a freshly enabled panel gets data without waiting for the next
        /// snapshot.
        /// </summary>
        private void VolumeSwitchClick(object sender, RoutedEventArgs e)
        {
            IndicatorStatusSwitch("Volume");
            RefreshData(cacheTradingTrendData);
        }

        private void MACDSwitchClick(object sender, RoutedEventArgs e)
        {
            IndicatorStatusSwitch("MACDFS");
            RefreshData(cacheTradingTrendData);
        }

        private void KDJSwitchClick(object sender, RoutedEventArgs e)
        {
            IndicatorStatusSwitch("KDJFS");
            RefreshData(cacheTradingTrendData);
        }

        private void BOLLSwitchClick(object sender, RoutedEventArgs e)
        {
            IndicatorStatusSwitch("BOLLFS");
            RefreshData(cacheTradingTrendData);
        }

        /// <summary>
        /// With bRefreshData false and an explicit bShow, only the context flag is set.
        /// Indicators.TrendIndicatorStatus, the button style, the row height and reporting are left
        /// as they are, nothing is recalculated, and unknown names are ignored. In every other
        /// case, including bShow null, the full switch runs and is followed by a refresh; there a
        /// null bShow toggles the indicator.
        /// </summary>
        public void IndexSwitchClick(string strSwitch,bool ?bShow = null, bool bRefreshData = false)
        {
            if(!string.IsNullOrEmpty(strSwitch))
            {
                if (!bRefreshData && bShow != null)
                {
                    switch (strSwitch)
                    {
                        case "Volume":
                            (this.Context as SecurityChartTrendDataContext).IsShowVolume = (bool)bShow;
                            break;
                        case "MACDFS":
                            (this.Context as SecurityChartTrendDataContext).IsShowMACD = (bool)bShow;
                            break;
                        case "KDJFS":
                            (this.Context as SecurityChartTrendDataContext).IsShowKDJ = (bool)bShow;
                            break;
                        case "BOLLFS":
                            (this.Context as SecurityChartTrendDataContext).IsShowBOLL = (bool)bShow;
                            break;
                        case "Zhuan9Fs":
                            (this.Context as SecurityChartTrendDataContext).IsShow9Zhuan = (bool)bShow;
                            break;
                    }
                }
                else
                {
                    IndicatorStatusSwitch(strSwitch, bShow);
                    RefreshData(cacheTradingTrendData);
                }
            }
        }

        /// <summary>
        /// Works on base.DataContext rather than Context. A history trend is shown as a mini chart
        /// with its settings hidden. For the mini chart, grid row 7 is collapsed to zero height,
        /// and this method never restores it.
        /// </summary>
        public void SetIsHistoryTrend(bool IsHistory)
        {
            SecurityChartTrendDataContext context = (base.DataContext as SecurityChartTrendDataContext);
            if (context != null)
            {
                //默认迷你图不显示设置
                context.IsShowSetting = !IsHistory;
                context.IsMiniChart = IsHistory;
                if(context.IsMiniChart)
                {
                    //走势图时，富文本不显示
                    if(mainGrid != null)
                        mainGrid.RowDefinitions[7].Height = new GridLength(0);
                }
            }
        }

        /// <summary>
        /// Any open popup is closed first. Guests are sent to the invitation only when the
        /// FunctionSwitchHelper flag asks for it; that path reports the click and returns without
        /// toggling. Otherwise the button's mark is cleared, usage is recorded and the indicator
        /// toggles like the others.
        /// </summary>
        private void Zhuan9SwitchClick(object sender, RoutedEventArgs e)
        {
            Close9ZhuanPop();
            if (DataCenter.Current.UserToken.IsGuest && Singleton<FunctionSwitchHelper>.GetInstance().IsNeedGuestInvitation)
            {
                OpenInvitation?.Execute(null);
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey,CbasMouseInput.LeftButtonDown,new []{ "游客","分时九转"});
                return;
            }
            var zhuan9Button = this.FindControl<PopupShieldButton>("ButtonZhuan9");
            if (zhuan9Button != null)
                zhuan9Button.IsMark = false;
            Is9ZhuanUsed = true;
            IndicatorStatusSwitch("Zhuan9Fs");
            RefreshData(cacheTradingTrendData);
        }

        /// <summary>
        /// Restarts the hover delay on each pointer event. Detaching before attaching keeps exactly
        /// one Elapsed subscription, however often this fires.
        /// </summary>
        private void PointerStartTimer(object sender, PointerEventArgs e)
        {
            _zhuan9Timer.Stop();
            _zhuan9Timer.Elapsed -= _zhuan9Timer_Elapsed;
            _zhuan9Timer.Elapsed += _zhuan9Timer_Elapsed;
            _zhuan9Timer.Start();
        }

        /// <summary>
        /// A System.Timers timer raises Elapsed off the UI thread. The timer is therefore stopped
        /// and detached here, which makes each start one-shot, and all popup work is posted to the
        /// dispatcher.
        /// </summary>
        private void _zhuan9Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _zhuan9Timer.Stop();
            _zhuan9Timer.Elapsed -= _zhuan9Timer_Elapsed;

            Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
            {
                // An open popup stays open while the pointer is over it and closes on the next
                // PointerExited. If the pointer has already left, it closes now.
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
                else
                {
                    // A closed popup opens only if the pointer is still on the button when the
                    // delay ends, and guests also get a show report. Hooking the window's
                    // Deactivated closes the popup when the window loses activation.
                    if (!_zhuan9Popup.IsOpen && _zhuan9Button.IsPointerOver)
                    {
                        if (DataCenter.Current.UserToken.IsGuest)
                        {
                            PrivotecCbas.Current.SendShow(new []{"游客","分时九转","tips"});
                        }
                        _zhuan9Popup.IsOpen = true;
                        if (this.VisualRoot is Window window)
                        {
                            window.Deactivated -= SecurityTrendChart_Deactivated;
                            window.Deactivated += SecurityTrendChart_Deactivated;
                        }
                    }
                }
            });
        }

        private void SecurityTrendChart_Deactivated(object sender, EventArgs e)
        {
            Close9ZhuanPop();
        }

        private void _zhuan9Popup_PointerLeave(object sender, PointerEventArgs e)
        {
            Close9ZhuanPop();
        }

        private void Open9ZhuanUrlClick(object sender, TappedEventArgs e)
        {
            Close9ZhuanPop();
            // The as-cast passes null when the button's Content is not a string.
            OpenZhuan9Url?.Execute(_zhuan9Button.Content as string);
        }

        /// <summary>
        /// The close itself is posted to the UI thread, so the popup can still be open for a moment
        /// after this returns. The timer subscription and the window Deactivated hook are removed
        /// at once, and removing a handler that is not attached has no effect.
        /// </summary>
        private void Close9ZhuanPop()
        {
            Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
            {
                _zhuan9Popup.IsOpen = false;
            });

            _zhuan9Timer.Elapsed -= _zhuan9Timer_Elapsed;
            _zhuan9Timer.Stop();

            if (this.VisualRoot is Window window)
                window.Deactivated -= SecurityTrendChart_Deactivated;
        }

        /// <summary>
        /// A status entry's Index is its one-based position in switchPanel, so the button is child
        /// Index - 1 and its chart row is that child index plus 2. For Index 3 the button is child
        /// 2 and the row is 4. Unknown names return without change.
        /// </summary>
        private void RefreshSwitchStyle(string indicatorName, bool ifMainPlot = true)
        {
            if (!Indicators.TrendIndicatorStatus.ContainsKey(indicatorName))
                return;
            int switchPanelChildIndex = Indicators.TrendIndicatorStatus[indicatorName].Index - 1;
            ShieldButton switchButton = this.switchPanel.Children[switchPanelChildIndex] as ShieldButton;
            // The nine-turn switch has no panel row, so only its button is restyled.
            if(Indicators.TrendIndicatorStatus[indicatorName].Identity == "Zhuan9Fs")
            {
                if (Indicators.TrendIndicatorStatus[indicatorName].IsShow)
                {
                    switchButton.Background = btnActiveBrushkey;
                    switchButton.IsChecked = true;
                }
                else
                {
                    switchButton.Background = btnInactiveBrushkey;
                    switchButton.IsChecked = false;
                }
            }
            else
            {
                // A shown panel gets a 3* star row and a hidden one collapses to zero height. With
                // ifMainPlot false the button is restyled but the row is left as it is.
                GridLength length = GridLength.Parse("0");
                if (Indicators.TrendIndicatorStatus[indicatorName].IsShow)
                {
                    switchButton.Background = btnActiveBrushkey;
                    length = GridLength.Parse("3*");
                    switchButton.IsChecked = true;
                }
                else
                {
                    switchButton.Background = btnInactiveBrushkey;
                    length = GridLength.Parse("0");
                    switchButton.IsChecked = false;
                }
                if(ifMainPlot)
                    mainGrid.RowDefinitions[switchPanelChildIndex + 2].Height = length;
            }
        }

        /// <summary>
        /// Looks up the intraday-period Indicators entry by name. A null bShow flips the stored
        /// IsShow; otherwise bShow is used as given. The status entry drives everything else: the
        /// context flag, the button style and the reported label are all derived from it. Every
        /// panel is then queued for redraw, whatever changed.
        /// </summary>
        private void IndicatorStatusSwitch(string indicatorName, bool? bShow = null)
        {
            var indicator = Indicators.FirstOrDefault(i => i.Name == indicatorName && i.Period == "分时");
            bool ifOpen = bShow == null ? !Indicators.TrendIndicatorStatus[indicatorName].IsShow : (bool)bShow;
            Indicators.TrendIndicatorStatus[indicatorName].IsShow = ifOpen;
            switch (indicatorName)
            {
                case "Volume":
                    (this.Context as SecurityChartTrendDataContext).IsShowVolume = ifOpen;
                    RefreshSwitchStyle(indicator.Name);
                    PrivotecCbas.Current.SendAction(
                        CbasKeyInput.NoneKey,
                        CbasMouseInput.LeftButtonDown,
                        "分时指标栏",
                        Indicators.TrendIndicatorStatus[indicatorName].IsShow ? "成交量打开" : "成交量关闭"
                    );
                    break;
                case "MACDFS":
                    (this.Context as SecurityChartTrendDataContext).IsShowMACD = ifOpen;
                    RefreshSwitchStyle(indicator.Name);
                    PrivotecCbas.Current.SendAction(
                        CbasKeyInput.NoneKey,
                        CbasMouseInput.LeftButtonDown,
                        "分时指标栏",
                        Indicators.TrendIndicatorStatus[indicatorName].IsShow ? "MACD打开" : "MACD关闭"
                    );
                    break;
                case "KDJFS":
                    (this.Context as SecurityChartTrendDataContext).IsShowKDJ = ifOpen;
                    RefreshSwitchStyle(indicator.Name);
                    PrivotecCbas.Current.SendAction(
                        CbasKeyInput.NoneKey,
                        CbasMouseInput.LeftButtonDown,
                        "分时指标栏",
                        Indicators.TrendIndicatorStatus[indicatorName].IsShow ? "KDJ打开" : "KDJ关闭"
                    );
                    break;
                case "BOLLFS":
                    (this.Context as SecurityChartTrendDataContext).IsShowBOLL = ifOpen;
                    RefreshSwitchStyle(indicator.Name);
                    PrivotecCbas.Current.SendAction(
                        CbasKeyInput.NoneKey,
                        CbasMouseInput.LeftButtonDown,
                        "分时指标栏",
                        Indicators.TrendIndicatorStatus[indicatorName].IsShow ? "BOLL打开" : "BOLL关闭"
                    );
                    break;
                case "Zhuan9Fs":
                    (this.Context as SecurityChartTrendDataContext).IsShow9Zhuan = ifOpen;
                    // The nine-turn case uses its fixed key and skips the row update.
                    RefreshSwitchStyle("Zhuan9Fs",false);
                    PrivotecCbas.Current.SendAction(
                        CbasKeyInput.NoneKey,
                        CbasMouseInput.LeftButtonDown,
                        "分时指标栏",
                        Indicators.TrendIndicatorStatus[indicatorName].IsShow ? "分时九转打开" : "分时九转关闭"
                    );
                    break;
            }

            // RefreshIndicatorStyle runs only when a matching intraday entry was found.
            if (indicator != null)
            {
                RefreshIndicatorStyle(indicator);
            }
            PlotAllChart(MainPlotPart.KLine | MainPlotPart.Volume | MainPlotPart.MACD | MainPlotPart.KDJ | MainPlotPart.BOLL | MainPlotPart.Zhuan9);
        }

        /// <summary>
        /// Tests each MainPlotPart flag and queues one invalidate for each selected panel, so
        /// several flags can be combined in one call.
        /// </summary>
        private void PlotAllChart(MainPlotPart refreshPart)
        {
            if(0 < (refreshPart & MainPlotPart.Volume))
                BeginInvoke(() =>
                {
                    trendVolumePlot?.ActualModel.InvalidatePlot(false);
                });

            if (0 < (refreshPart & MainPlotPart.MACD))
                BeginInvoke(() =>
                {
                    trendMacdPlot?.ActualModel.InvalidatePlot(false);
                });

            if (0 < (refreshPart & MainPlotPart.KDJ))
                BeginInvoke(() =>
                {
                    trendKdjPlot?.ActualModel.InvalidatePlot(false);
                });

            if (0 < (refreshPart & MainPlotPart.BOLL))
                BeginInvoke(() =>
                {
                    trendBollPlot?.ActualModel.InvalidatePlot(false);
                });
            if (0 < (refreshPart & MainPlotPart.KLine))
                BeginInvoke(() =>
                {
                    trendMainPlot?.ActualModel.InvalidatePlot(false);
                });
        }
        #endregion
    }
}
