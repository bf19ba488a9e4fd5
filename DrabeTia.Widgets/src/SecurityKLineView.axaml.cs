/*
 * Builds the data and styling behind a candlestick chart and a see-through cover for the main
 * window. RefreshData is the main path: it turns a TradingKLineData snapshot into candle items on
 * the data context, then volume, MA, MACD, KDJ, BOLL and nine-turn series for each indicator
 * switched on, a padded price range and the date-axis choice, then restyles the period's
 * indicators and replots every part. RefreshIndicatorPara recomputes one indicator from the stored
 * TradingKLineDatas without replotting, and RefreshIndicatorStyle copies colours and line widths
 * onto series already in the plots. AddBlockPanel and RemoveBlockPanel share one reusable
 * gridBlock, and BeginInvoke moves work onto the UI thread.
 */
using Avalonia.Threading;
using Privotec.Sdk;
using DrabeTia.Glue;

using OxyPlot.Avalonia;
using OxyPlot.Series;

using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Media;
using DrabeTia.UI.Avalonia.Controls;

namespace DrabeTia.Widgets {
	public partial class SecurityKLineChart : PrivotecControl {
        private Grid gridBlock;

        /// <summary>
        /// 增加一个蒙版用于清除想紧急的K线
        /// </summary>
        private void AddBlockPanel() {
            // The main window is read through the classic desktop lifetime, so this only finds a
            // window in a desktop application.
            Window window = (Avalonia.Application.Current.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime).MainWindow;

            var mainWindowGrid = window.FindControl<Grid>("mainWindowGrid");

            if (mainWindowGrid != null) {
                var mainWindowTab = mainWindowGrid.FindControl<TabControl>("mainWindowTab");

                if (mainWindowTab != null) {
                    // The cover Grid is created once and reused, so RemoveBlockPanel can later
                    // find the same instance and take it out.
                    gridBlock = gridBlock ??= new Grid();

                    gridBlock.Background = new SolidColorBrush(Colors.White, 1);
                    // A white brush with zero opacity leaves the cover fully transparent, so
                    // nothing underneath looks different.
                    gridBlock.Opacity = 0;
                    // Putting the cover in the tab control's row makes it span exactly the area
                    // the tabs occupy.
                    gridBlock.SetValue(Grid.RowProperty, Grid.GetRow(mainWindowTab));
                    gridBlock.Name = "blockGrid";

                    // It is added as the last child, so with equal ZIndex it is drawn above the
                    // tab control.
                    mainWindowGrid.Children.Add(gridBlock);
                }
            }
        }

        /// <summary>
        /// 移除蒙版
        /// </summary>
        private void RemoveBlockPanel() {
            Window window = (Avalonia.Application.Current.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime).MainWindow;

            var mainWindowGrid = window.FindControl<Grid>("mainWindowGrid");

            // Removal happens only when the cover is really in the grid, so calling this twice, or
            // before AddBlockPanel, does nothing; gridBlock is kept for the next AddBlockPanel.
            if (mainWindowGrid != null && gridBlock != null && mainWindowGrid.Children.Contains(gridBlock)) {
                mainWindowGrid.Children.Remove(gridBlock);
            }
        }

        /// <summary>
        /// 刷新指标的显示状态
        /// </summary>
        /// <param name="indicator"></param>
        private void RefreshIndicatorStyle(Indicator indicator) {
            var dataContext = Context as SecurityChartKLineDataContext;

            // Each branch first copies the indicator's show flag into the data context, then
            // matches series in the named plot to the computed data and copies colour and width
            // across.
            switch (indicator.Name) {
                case "MA": {
                        dataContext.IsShowMA = Indicators.KlineIndicatorStatus["MA"].IsShow;
                        var control = this.FindControl<Plot>("CandleMain");
                        if (dataContext.MADatas != null) {
                            for (var i = 0; i < dataContext.MADatas.Count; i++) {
                                var a = dataContext.MADatas[i];
                                var targetIndex = a.RangeIndex;
                                // Series are matched by an integer Tag equal to the data's
                                // RangeIndex; a RangeIndex with no tagged series is skipped.
                                var s = control.Series.Where(item => item is TrendSeries && (item?.Tag is int) && (int)item.Tag == targetIndex).Select(item => item as TrendSeries).FirstOrDefault();
                                if (s != null) {
                                    s.Color = a.Color;
                                    // The width comes from the parameter keyed "MA" plus the range
                                    // index, e.g. RangeIndex 5 reads Paras["MA5"]; text that does
                                    // not parse as a number leaves the current thickness in place.
                                    if (double.TryParse(indicator.Paras["MA" + targetIndex], out var lineW)) {
                                        s.StrokeThickness = lineW;
                                    }
                                }
                            }
                        }

                        break;
                    }
                case "Volume": {
                        dataContext.IsShowVolume = Indicators.KlineIndicatorStatus["Volume"].IsShow;

                        var control = this.FindControl<Plot>("CandleVolume");
                        if (dataContext.VolumeMADatas != null) {
                            for (var i = 0; i < dataContext.VolumeMADatas.Count; i++) {
                                var a = dataContext.VolumeMADatas[i];

                                var targetIndex = a.RangeIndex;

                                var s = control.Series.Where(item => item is TrendSeries && (item?.Tag is int) && (int)item.Tag == targetIndex).Select(item => item as TrendSeries).FirstOrDefault();

                                if (s != null) {
                                    s.Color = a.Color;
                                    // The volume averages use the same "MA" plus range index keys
                                    // as the price averages.
                                    if (double.TryParse(indicator.Paras["MA" + targetIndex], out var lineW)) {
                                        s.StrokeThickness = lineW;
                                    }
                                }
                            }
                        }
                        break;
                    }
                case "MACD": {
                        dataContext.IsShowMACD = Indicators.KlineIndicatorStatus["MACD"].IsShow;

                        var control = this.FindControl<Plot>("CandleMACD");
                        if (dataContext.MACDDatas != null) {
                            for (var i = 0; i < dataContext.MACDDatas.Count; i++) {
                                var a = dataContext.MACDDatas[i];

                                var targetIndex = a.RangeIndex;

                                var s = control.Series.Where(item => item is TrendSeries && (item?.Tag is int) && (int)item.Tag == targetIndex).Select(item => item as TrendSeries).FirstOrDefault();

                                if (s != null) {
                                    s.Color = a.Color;
                                    // MACD lines are also looked up by the "MA" prefix plus their
                                    // RangeIndex.
                                    if (double.TryParse(indicator.Paras["MA" + targetIndex], out var lineW)) {
                                        s.StrokeThickness = lineW;
                                    }
                                }
                            }
                        }
                        break;
                    }
                case "KDJ": {
                        dataContext.IsShowKDJ = Indicators.KlineIndicatorStatus["KDJ"].IsShow;

                        var control = this.FindControl<Plot>("CandleKDJ");
                        if (dataContext.KDJDatas != null) {
                            for (var i = 0; i < dataContext.KDJDatas.Count; i++) {
                                var a = dataContext.KDJDatas[i];

                                var targetIndex = a.RangeIndex;

                                var s = control.Series.Where(item => item is TrendSeries && (item?.Tag is int) && (int)item.Tag == targetIndex).Select(item => item as TrendSeries).FirstOrDefault();

                                if (s != null) {
                                    s.Color = a.Color;
                                    // KDJ lines read their widths from "MA" plus RangeIndex keys
                                    // as well.
                                    if (double.TryParse(indicator.Paras["MA" + targetIndex], out var lineW)) {
                                        s.StrokeThickness = lineW;
                                    }
                                }
                            }
                        }

                        break;
                    }

                case "BOLL": {
                        dataContext.IsShowBOLL = Indicators.KlineIndicatorStatus["BOLL"].IsShow;

                        var control = this.FindControl<Plot>("CandleMain");

                        // BOLL lines share the string tag "BOLL" on the main plot, so they are
                        // told apart by title rather than by index.
                        List<TrendSeries> plotSeries = control.Series.Where(item => item is TrendSeries && item.Tag?.ToString() == "BOLL").Select(item => item as TrendSeries).ToList();

                        if (dataContext.BOLLDatas != null) {
                            for (var i = 0; i < dataContext.BOLLDatas.Count; i++) {
                                var a = dataContext.BOLLDatas[i];

                                var targetIndex = a.RangeIndex;

                                // A band line is matched when the series Title equals the data's
                                // YLabel; the RangeIndex is used only for the width key.
                                var s = plotSeries.Where(item => item.Title == a.YLabel).Select(item => item as TrendSeries).FirstOrDefault();

                                if (s != null) {
                                    s.Color = a.Color;
                                    if (double.TryParse(indicator.Paras["MA" + targetIndex], out var lineW)) {
                                        s.StrokeThickness = lineW;
                                    }
                                }
                            }
                        }

                        break;
                    }
                case "Zhuan9": {
                        // The nine-turn indicator has no line styling here; only its visibility
                        // flag is updated.
                        dataContext.IsShowZhuan9 = Indicators.KlineIndicatorStatus["Zhuan9"].IsShow;

                        break;
                    }
            }
        }

        /// <summary>
        /// 刷新指标的指标参数和状态
        /// </summary>
        /// <param name="indicator"></param>
        private void RefreshIndicatorPara(Indicator indicator) {
            // The context is read through base.DataContext with a direct cast, and each case
            // replaces one indicator's data from the stored TradingKLineDatas without replotting
            // or changing price ranges.
            SecurityChartKLineDataContext dt = (SecurityChartKLineDataContext)base.DataContext;

            switch (indicator.Name) {
                case "MA": {
                        // MA uses closing prices, and Volume below uses traded volume, through the
                        // same CalculateMA with a different type name.
                        dt.MADatas = CalculateMA(TradingKLineDatas.KLineDatas.Select(d => d.TradingClose).ToList(), TradingKLineDatas.OffSet, "MA");

                        break;
                    }
                case "Volume": {
                        dt.VolumeMADatas = CalculateMA(TradingKLineDatas.KLineDatas.Select(d => d.TradingVolume).ToList(), TradingKLineDatas.OffSet, "Volume");

                        break;
                    }

                case "MACD": {
                        // MACD is given closes and opens as separate arrays taken from the same
                        // candles, so index i in both refers to the same bar.
                        dt.MACDDatas = CalculateMACD(TradingKLineDatas.KLineDatas.Select(d => d.TradingClose).ToArray(), TradingKLineDatas.KLineDatas.Select(d => d.TradingOpen).ToArray(), TradingKLineDatas.OffSet);

                        break;
                    }
                case "KDJ": {
                        dt.KDJDatas = CalculateKDJ(TradingKLineDatas.KLineDatas.Select(d => d.TradingClose).ToArray(), TradingKLineDatas.KLineDatas.Select(d => d.TradingHigh).ToArray(), TradingKLineDatas.KLineDatas.Select(d => d.TradingLow).ToArray(), TradingKLineDatas.OffSet);

                        break;
                    }
                case "BOLL": {
                        dt.BOLLDatas = CalculateBoll(TradingKLineDatas.KLineDatas.Select(d => d.TradingClose).ToArray(), TradingKLineDatas.OffSet);

                        break;
                    }
                case "Zhuan9": {
                        // The nine-turn calculation is the only one that also takes KLineStep,
                        // besides closes, highs, lows and the offset.
                        dt.Zhuan9Datas = Calculate9Zhuan(TradingKLineDatas.KLineDatas.Select(d => d.TradingClose).ToArray(), TradingKLineDatas.KLineDatas.Select(d => d.TradingHigh).ToArray(), TradingKLineDatas.KLineDatas.Select(d => d.TradingLow).ToArray(), TradingKLineDatas.OffSet, TradingKLineDatas.KLineStep);

                        break;
                    }
            }
        }

        /// <summary>
        /// 行情价格格式
        /// </summary>
        public string PriceFormat {
            // The value lives in PriceFormatProperty, so it can be bound and styled like any
            // Avalonia property.
            get => GetValue(PriceFormatProperty);
            set => SetValue(PriceFormatProperty, value);
        }

        /// <summary>
        /// K线是否添加副图内涨跌幅百分比，默认否
        /// </summary>
        public bool KLineShowPercent {
            get => GetValue(KLineShowPercentProperty);
            set => SetValue(KLineShowPercentProperty, value);
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        /// <param name="tradingKLineDatas"></param>
        private void RefreshData(TradingKLineData tradingKLineDatas) {
            // A null snapshot leaves every chart and the data context as they are.
            if (tradingKLineDatas == null) {
                return;
            }

            SecurityChartKLineDataContext dt = Context as SecurityChartKLineDataContext;

            if (dt == null) {
                return;
            }

            //没数据时清循环绘制副图
            if (tradingKLineDatas.KLineDatas == null || tradingKLineDatas.KLineDatas.Count == 0) {
                dt.TradingKLineDatas = new List<CandleItem>();
                dt.OriginalTradingKLineDatas = new List<CandleItem>();
                dt.TradingKLineVolumes = new ChartDrawingData { Points = new List<ChartDataItem>() };
                dt.VolumeMADatas = new List<ChartDrawingData>();
                dt.MADatas = new List<ChartDrawingData>();
                dt.MACDDatas = new List<ChartDrawingData>();
                dt.KDJDatas = new List<ChartDrawingData>();
                dt.BOLLDatas = new List<ChartDrawingData>();
                dt.Zhuan9Datas = new List<ChartDrawingData>();
                dt.PriceRangeMin = 0;
                dt.PriceRangeMax = 0;
                dt.VolumeRangeMax = 0;
                dt.OpenPrice = 0;
                dt.BOLLRangeMax = 0;
                dt.BOLLRangeMin = 0;
                //刷新图形
                PlotAllChart(MainPlotPart.KLine | MainPlotPart.Volume | MainPlotPart.MACD | MainPlotPart.KDJ | MainPlotPart.BOLL | MainPlotPart.Zhuan9);
                return;
            }

            dt.KLineStep = tradingKLineDatas.KLineStep;

            dt.TradingKLineData = tradingKLineDatas;

            // The candle items are built with the snapshot's step, so each item may merge several
            // source bars.
            dt.TradingKLineDatas = CalculateKLineDatas(tradingKLineDatas.KLineDatas, tradingKLineDatas.OffSet, tradingKLineDatas.KLineStep);

            // When bars are merged, a second list at step 1 is kept for drawing comparisons; at
            // step 1 both properties point to the same list.
            if (tradingKLineDatas.KLineStep > 1) {
                //仍然需要计算原始数据用于绘制，直接与当前数据比较
                dt.OriginalTradingKLineDatas = CalculateKLineDatas(tradingKLineDatas.KLineDatas, tradingKLineDatas.OffSet, 1);
            }
            else {
                dt.OriginalTradingKLineDatas = dt.TradingKLineDatas;
            }

            EnumCandleDateTimeAxisSelected axisSelected = EnumCandleDateTimeAxisSelected.None;

            // Volume data is rebuilt only when volume is shown; otherwise the previous
            // TradingKLineVolumes stays on the context.
            if (dt.IsShowVolume) {
                //计算成交量副图数据
                dt.TradingKLineVolumes = CalculateVolume(tradingKLineDatas.KLineDatas, tradingKLineDatas.OffSet, tradingKLineDatas.KLineStep);

                dt.VolumeMADatas = CalculateMA(tradingKLineDatas.KLineDatas.Select(d => d.TradingVolume).ToList(), tradingKLineDatas.OffSet, "Volume");

                // The axis choice only moves to a higher enum value, so among shown sub-charts the
                // one with the greatest EnumCandleDateTimeAxisSelected value carries the date
                // axis.
                axisSelected = axisSelected < EnumCandleDateTimeAxisSelected.Volume ? EnumCandleDateTimeAxisSelected.Volume : axisSelected;
            }

            // The reference open price is taken from the bar at OffSet; for example with 100 bars
            // and OffSet 20 it is bar 20's open, and with fewer bars than OffSet it falls back to
            // the first bar.
            if (tradingKLineDatas.KLineDatas.Count > tradingKLineDatas.OffSet) {
                // 计算当前行情报价基准，如果X轴向下偏移将获取现有集合最下限索引的开盘价
                dt.OpenPrice = tradingKLineDatas.KLineDatas[tradingKLineDatas.OffSet]?.TradingOpen ?? 0;
            } else {
                dt.OpenPrice = tradingKLineDatas.KLineDatas?.FirstOrDefault()?.TradingOpen ?? 0;
            }

            //最大最小纵坐标区间计算
            double min = tradingKLineDatas.MinPrice;

            double max = tradingKLineDatas.MaxPrice;

            // A flat range is widened by its own size on each side: min and max of 10 become 0 and
            // 20, while 0 and 0 stay 0.
            if (min == max) {
                var l = Math.Abs(max);
                min -= l;
                max += l;
            }

            if (dt.IsShowMA) {
                dt.MADatas = CalculateMA(tradingKLineDatas.KLineDatas.Select(d => d.TradingClose).ToList(), tradingKLineDatas.OffSet, "MA");

                // With no MA series the pair (MaxValue, MinValue) is used, so the Min and Max
                // calls below leave the range unchanged.
                var typeMinMax = dt.MADatas != null && dt.MADatas.Count > 0 ? (dt.MADatas.Min(t => t.MinValue), dt.MADatas.Max(t => t.MaxValue)) : (double.MaxValue, double.MinValue);

                min = Math.Min(min, typeMinMax.Item1);

                max = Math.Max(max, typeMinMax.Item2);
            }

            if (dt.IsShowMACD) {
                dt.MACDDatas = CalculateMACD(tradingKLineDatas.KLineDatas.Select(d => d.TradingClose).ToArray(), tradingKLineDatas.KLineDatas.Select(d => d.TradingOpen).ToArray(), tradingKLineDatas.OffSet);

                axisSelected = axisSelected < EnumCandleDateTimeAxisSelected.Macd ? EnumCandleDateTimeAxisSelected.Macd : axisSelected;
            }

            if (dt.IsShowKDJ) {
                dt.KDJDatas = CalculateKDJ(tradingKLineDatas.KLineDatas.Select(d => d.TradingClose).ToArray(),
                                           tradingKLineDatas.KLineDatas.Select(d => d.TradingHigh).ToArray(),
                                           tradingKLineDatas.KLineDatas.Select(d => d.TradingLow).ToArray(),
                                           tradingKLineDatas.OffSet);

                axisSelected = axisSelected < EnumCandleDateTimeAxisSelected.KDJ ? EnumCandleDateTimeAxisSelected.KDJ : axisSelected;
            }

            if (dt.IsShowBOLL) {
                dt.BOLLDatas = CalculateBoll(tradingKLineDatas.KLineDatas.Select(d => d.TradingClose).ToArray(), tradingKLineDatas.OffSet);

                // The band limits are read from the data context after CalculateBoll; a lower
                // limit of exactly 0 is never used to lower min.
                if (dt.BOLLRangeMax > max) {
                    max = dt.BOLLRangeMax;
                }

                if (dt.BOLLRangeMin < min && dt.BOLLRangeMin != 0) {
                    min = dt.BOLLRangeMin;
                }
            }

            if (dt.IsShowZhuan9) {
                dt.Zhuan9Datas = Calculate9Zhuan(tradingKLineDatas.KLineDatas.Select(d => d.TradingClose).ToArray(),
                                                 tradingKLineDatas.KLineDatas.Select(d => d.TradingHigh).ToArray(),
                                                 tradingKLineDatas.KLineDatas.Select(d => d.TradingLow).ToArray(),
                                                 tradingKLineDatas.OffSet,
                                                 tradingKLineDatas.KLineStep);
            }

            //X坐标不显示时（有MACD时显示，无MACD显示K线）
            MainChartBottomMargin = axisSelected == EnumCandleDateTimeAxisSelected.None ? 15 : 0;

            dt.DateTimeAxisSelected = (int)axisSelected;

            //Y轴刻度上下延长10%显示，避免图形压线显示不全
            double range = (max - min) * 0.1;

            // An infinite padding makes the method stop here, so the previous price range, styles
            // and drawings stay as they were.
            if (double.IsInfinity(range)) {
                return;
            }

            max += range;

            min -= range;

            dt.PriceRangeMin = min;

            dt.PriceRangeMax = max;

            // The padded limits are written back into the snapshot, so a later call with the same
            // object starts from these padded values.
            tradingKLineDatas.MaxPrice = max;
            tradingKLineDatas.MinPrice = min;

            // The volume axis is not padded; it uses the snapshot's MaxVolume as it stands.
            dt.VolumeRangeMax = tradingKLineDatas.MaxVolume;
            //刷新指标样式
            if (Indicators != null) {
                // Only indicators whose Period equals this chart's Period are restyled, after all
                // series data above has been rebuilt.
                var temp = Indicators.Where(i => i.Period == this.Period);

                foreach (Indicator indicator in temp) {
                    RefreshIndicatorStyle(indicator);
                }
            }

            //刷新图形
            PlotAllChart(MainPlotPart.KLine | MainPlotPart.Volume | MainPlotPart.BOLL | MainPlotPart.MACD | MainPlotPart.KDJ | MainPlotPart.Zhuan9);
        }

        /// <summary>
        /// 主线程操作的调用方法
        /// </summary>
        /// <param name="action"></param>
        private void BeginInvoke(Action action) {
            // On the UI thread the action runs at once, before this method returns.
            if (Dispatcher.UIThread.CheckAccess()) {
                action?.Invoke();
            } else if (action != null) {
                // From other threads the action is queued at Send priority and not awaited, so the
                // caller continues before it runs; a null action is ignored.
                Dispatcher.UIThread.InvokeAsync(action, DispatcherPriority.Send);
            }
        }
    }
}
