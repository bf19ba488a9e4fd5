/*
 * Drives the cost-distribution side panel. When a new K-line set arrives, it rebuilds a list of
 * per-bar chip inputs, fetches historical outstanding-share counts for that range and writes them
 * into each bar, then hands everything to the chart panel to draw in one of three modes. Changes
 * to the selected time, draw height, settings, cursor and mode all lead to Plot, which pushes the
 * current state into the panel and then refreshes the cycle-cost strip and the distribution detail
 * box. The detail box can be dragged vertically. Its position is kept in DistributionInfo as an
 * offset together with the control height at that moment, so it can be rescaled when the control
 * resizes. The last share-count reply is cached per security, period and range, so repeated
 * redraws do not refetch it.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using Privotec.Sdk.Chips;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util;
using DrabeTia.Util.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime;
using System.Threading.Tasks;
using DrabeTia.Resources;
using Privotec;

namespace DrabeTia.Widgets
{
    public partial class ChipsControl : PrivotecControl
    {
        /// <summary>
        /// Found by name in the constructor; it receives all calculation inputs in Plot and holds
        /// the drawn layers, the cursor and the current distribution that the detail box reads.
        /// </summary>
        private readonly Chips.ChipsPanel _chipsPanel;
        /// <summary>
        /// Draggable detail box; its vertical position is its top margin, mirrored into
        /// DistributionInfo.
        /// </summary>
        private readonly Chips.ChipsDistributionInfo _distribution;
        /// <summary>
        /// Strip shown only in the flame and activity modes; its rows come from the panel's
        /// CycleCostInfos.
        /// </summary>
        private readonly Chips.CycleCostInfo _cycleCostInfo;
        /// <summary>
        /// Pointer position inside the detail box at press time, used as the reference for each
        /// move delta.
        /// </summary>
        private Point _pressedPoint;
        /// <summary>
        /// 流通股缓存数据（火焰山与活跃度）
        /// </summary>
        private OutstandingSharesRecord _outstandingSharesCache;

        /// <summary>
        /// 盘后请求流通股返回数据的缓存记录
        /// </summary>
        private record OutstandingSharesRecord
        {
            /// <summary>
            /// 股票请求
            /// </summary>
            public Security Security { get; init; }

            /// <summary>
            /// 周期
            /// </summary>
            public Period Period { get; init; }

            /// <summary>
            /// 请求条数
            /// </summary>
            public int Count { get; init; }

            /// <summary>
            /// 请求的流通股数据
            /// </summary>
            public CandleReplyDataV2 Data { get; init; }

            /// <summary>
            /// 流通股数据最近日期
            /// </summary>
            public DateTime StartTime { get; set; }
        }


        #region Propertys

        public Period Period
        {
            get => GetValue<Period>(PeriodProperty);
            set => SetValue(PeriodProperty, value);
        }
        public static readonly StyledProperty<Period> PeriodProperty =
           AvaloniaProperty.Register<ChipsControl, Period>("Period");

        public TradingKLineData DisplayKLineDatas
        {
            get => GetValue<TradingKLineData>(DisplayKLineDatasProperty);
            set => SetValue(DisplayKLineDatasProperty, value);
        }
        public static readonly StyledProperty<TradingKLineData> DisplayKLineDatasProperty =
           AvaloniaProperty.Register<ChipsControl, TradingKLineData>("DisplayKLineDatas");

        public DateTime SelectTime
        {
            get => GetValue<DateTime>(SelectTimeProperty);
            set => SetValue(SelectTimeProperty, value);
        }
        public static readonly StyledProperty<DateTime> SelectTimeProperty =
           AvaloniaProperty.Register<ChipsControl, DateTime>("SelectTime");

        public double DrawAreaHeight
        {
            get => GetValue<double>(DrawAreaHeightProperty);
            set => SetValue(DrawAreaHeightProperty, value);
        }
        public static readonly StyledProperty<double> DrawAreaHeightProperty =
           AvaloniaProperty.Register<ChipsControl, double>("DrawAreaHeight");

        public double CursorY
        {
            get => GetValue<double>(CursorYProperty);
            set => SetValue(CursorYProperty, value);
        }
        public static readonly StyledProperty<double> CursorYProperty =
          AvaloniaProperty.Register<ChipsControl, double>("CursorY");

        public bool IsVisibleCursor
        {
            get => GetValue<bool>(IsVisibleCursorProperty);
            set => SetValue(IsVisibleCursorProperty, value);
        }
        public static readonly StyledProperty<bool> IsVisibleCursorProperty =
          AvaloniaProperty.Register<ChipsControl, bool>("IsVisibleCursor");

        /// <summary>
        /// 十字线右侧数字
        /// </summary>
        public double CrossLineRightValue
        {
            get => GetValue<double>(CrossLineRightValueProperty);
            set => SetValue(CrossLineRightValueProperty, value);
        }
        public static readonly StyledProperty<double> CrossLineRightValueProperty =
          AvaloniaProperty.Register<ChipsControl, double>("CrossLineRightValue");

        public ChipsType ChipsType
        {
            get => GetValue<ChipsType>(ChipsTypeProperty);
            set => SetValue(ChipsTypeProperty, value);
        }
        public static readonly StyledProperty<ChipsType> ChipsTypeProperty =
          AvaloniaProperty.Register<ChipsControl, ChipsType>("ChipsType");

        public ChipsSetting ChipsSetting
        {
            get => GetValue(ChipsSettingProperty);
            set => SetValue(ChipsSettingProperty, value);
        }
        public static readonly StyledProperty<ChipsSetting> ChipsSettingProperty =
         AvaloniaProperty.Register<ChipsControl, ChipsSetting>("ChipsSetting");

        /// <summary>
        /// 筹码分布详情
        /// </summary>
        public (bool, double, double) DistributionInfo
        {
            get => GetValue<(bool, double, double)>(DistributionInfoProperty);
            set => SetValue(DistributionInfoProperty, value);
        }
        /// <summary>
        /// Tuple of (box visible, box top offset, control height when the offset was taken); the
        /// stored height lets ResetDsitributionLocation rescale the offset after a resize.
        /// </summary>
        public static readonly StyledProperty<(bool, double, double)> DistributionInfoProperty =
          AvaloniaProperty.Register<ChipsControl, (bool, double, double)>("DistributionInfo");
        #endregion


        /// <summary>
        /// Created on first use and then reused, so every settings click on this control shows the
        /// same window instance.
        /// </summary>
        readonly Lazy<Chips.ChipsSettingWindow> _settingWindow = new(() => new Chips.ChipsSettingWindow());
        /// <summary>
        /// One entry per displayed K-line bar, in the same order; cleared and refilled for each new
        /// K-line set, after which the outstanding-share counts are written into it.
        /// </summary>
        private readonly List<ChipMaterialData> _chipMaterialDatas = new();

        /// <summary>
        /// The XAML must be loaded before the FindControl lookups; all three radio buttons share
        /// one handler that picks the mode from the sender.
        /// </summary>
        public ChipsControl()
        {
            InitializeComponent();
            _chipsPanel = this.FindControl<Chips.ChipsPanel>("panel");

            SubscribePropertyChange();

            _distribution = this.FindControl<Chips.ChipsDistributionInfo>("distribution");
            _distribution.PointerPressed += _distribution_PointerPressed;
            _distribution.PointerMoved += _distribution_PointerMoved;
            _distribution.PointerReleased += _distribution_PointerReleased;
            // Closing the box from inside records it as hidden while keeping its current offset
            // and the current height.
            _distribution.Hiden += () => DistributionInfo = (false, _distribution.Margin.Top, Bounds.Height);
            _cycleCostInfo = this.FindControl<Chips.CycleCostInfo>("costInfo");
            radioChips.IsCheckedChanged += RadioIsCheckedChanged;
            radioFlame.IsCheckedChanged += RadioIsCheckedChanged;
            radioActivity.IsCheckedChanged += RadioIsCheckedChanged;
        }

        /// <summary>
        /// Every render re-applies the stored offset to the detail box so it follows size changes,
        /// except while a drag is in progress; an exception here is logged rather than propagated.
        /// </summary>
        public override void Render(DrawingContext context)
        {
            try
            {
                //没有在按下时修改为原位置
                if (!_isPressed) ResetDsitributionLocation(DistributionInfo.Item2);

                base.Render(context);
            }
            catch (Exception e)
            {
                Logger.Warning($"ChipsContrl Render fail" + e.GetMessageAndStackTrace(), true);
            }
        }

        /// <summary>
        /// 订阅所有自身的属性修改
        /// </summary>
        private void SubscribePropertyChange()
        {
            // The observables belong to this instance, so the handlers go with the control; the
            // Sender checks, kept from the class-wide streams these replaced, always hold.
            this.GetPropertyChangedObservable(SelectTimeProperty).Subscribe(arg =>
            {
                if (arg.Sender == this) Plot();
            });
            // Async handler: the share counts are awaited before Plot so each bar carries its
            // outstanding shares when the panel calculates; data is ignored when Period is not a
            // K-line period.
            this.GetPropertyChangedObservable(DisplayKLineDatasProperty).Subscribe(async a =>
            {
                var arg = (AvaloniaPropertyChangedEventArgs<TradingKLineData>)a;
                if (arg.Sender == this && arg.NewValue.Value != null && Period.IsKLinePeriod())
                {
                    // Cleared first so that an empty data set leaves no bars from the previous
                    // one.
                    _chipMaterialDatas.Clear();
                    if (arg.NewValue.Value.KLineDatas is not { Count: > 0 })
                    {
                        // With no bars, the layers are cleared, the cost info is reset and the
                        // detail box is told it has nothing to show.
                        _chipsPanel.ClearLayer();
                        _chipsPanel.UpdateCycleCostInfo(ChipsType, true);
                        _cycleCostInfo.Datas = _chipsPanel.CycleCostInfos;
                        _distribution.InvalidDisplay();
                        return;
                    }

                    DisplayKLineDatas.KLineDatas.ForEach(t => _chipMaterialDatas.Add(ChipMaterialData.From(t, Security)));

                    await UpdateOutstandingShares();
                    Plot();
                    // The detail box and the cost info are refreshed only after Plot has given the
                    // panel its new inputs.
                    _distribution.UpdateDisplay();
                    _chipsPanel.UpdateCycleCostInfo(ChipsType);
                }
            });
            this.GetPropertyChangedObservable(DrawAreaHeightProperty).Subscribe(arg =>
            {
                if (arg.Sender == this) Plot();
            });
            this.GetPropertyChangedObservable(CursorYProperty).Subscribe(a =>
            {
                var arg = (AvaloniaPropertyChangedEventArgs<double>)a;
                // Cursor moves are applied only while the cursor is shown; showing it again
                // redraws it at the latest CursorY.
                if (arg.Sender == this && IsVisibleCursor)
                    _chipsPanel.UpdateCursor(Bounds, arg.NewValue.Value);
            });
            this.GetPropertyChangedObservable(IsVisibleCursorProperty).Subscribe(a =>
            {
                var arg = (AvaloniaPropertyChangedEventArgs<bool>)a;
                if (arg.Sender != this) return;
                if (arg.NewValue.Value)
                {
                    _chipsPanel.IsVisibleCursor = true;
                    _chipsPanel.UpdateCursor(Bounds, CursorY);
                }
                else
                    _chipsPanel.IsVisibleCursor = false;
            });
            // New settings go into the panel's calculation parameters before replotting, so the
            // redraw uses them.
            this.GetPropertyChangedObservable(ChipsSettingProperty).Subscribe(arg =>
            {
                if (arg.Sender == this)
                {
                    _chipsPanel.UpdateCalculateParas(ChipsSetting);
                    Plot();
                }
            });
            // Moves the box, sets its visibility and refreshes its figures;
            // ResetDsitributionLocation may write DistributionInfo back, which re-enters here once
            // with a height ratio of 1 and an unchanged offset, and so stops.
            this.GetPropertyChangedObservable(DistributionInfoProperty).Subscribe(a =>
            {
                var arg = (AvaloniaPropertyChangedEventArgs<(bool, double, double)>)a;
                if (arg.Sender == this)
                {
                    ResetDsitributionLocation(arg.NewValue.Value.Item2);
                    _distribution.IsVisible = arg.NewValue.Value.Item1;
                    UpdateDistributionData();
                }
            });
            // The value is stored on the panel and the cursor is redrawn to show it; the value is
            // ignored while the cursor is hidden.
            this.GetPropertyChangedObservable(CrossLineRightValueProperty).Subscribe(a =>
            {
                var arg = (AvaloniaPropertyChangedEventArgs<double>)a;
                if (arg.Sender == this && IsVisibleCursor)
                {
                    _chipsPanel.CrossLineRightValue = arg.NewValue.Value;
                    _chipsPanel.UpdateCursor(Bounds, CursorY);
                }
            });
        }

        #region 绘制筹码图表

        /// <summary>
        /// 盘后获取数据中的流通股，分时无法获取，暂按最新的计算
        /// </summary>
        private async Task UpdateOutstandingShares()
        {
            try
            {
                // Index markets and UZZI are skipped, leaving CirculationStock unset; exceptions
                // from the request or the merge are logged, so the caller still goes on to Plot.
                if (Security.Market != Markets.ShanghaiIndex && Security.Market != Markets.ShenzhenIndex &&
                    Security.Market != Markets.UZZI && _chipMaterialDatas.Count > 0)
                {
                    await RequestOutstandingShares();
                    PutInOutStandingShagres();
                }
            }
            catch (Exception e)
            {
                Logger.Warning("UpdateOutstandingShares ：" + e.GetMessageAndStackTrace(), true);
            }
        }

        /// <summary>
        /// 请求周期时间范围内最新流通股数据
        /// </summary>
        private async Task RequestOutstandingShares()
        {
            try
            {
                // Reuses the cached reply when security and period match and either the first bar
                // time is unchanged or the cache covered more bars than are now shown. Example: a
                // cache of 300 bars with 250 now shown is reused; 300 shown with a new first bar
                // triggers a refetch.
                if (_outstandingSharesCache is
                    {
                        Security: var security, Period: var period, Data: var data
                    }
                    && security == Security
                    && period == Period
                    && data != null
                    && (_outstandingSharesCache.StartTime == _chipMaterialDatas.First().DateTime ||
                        _outstandingSharesCache.Count > _chipMaterialDatas.Count))
                    return;
                // Asks for as many rows as there are bars, ending at the last bar's time. Minute
                // periods send that time through ToGarvitiaTime and others send it as yyyyMMdd.
                // Only the outstanding_shares field is requested, with forward adjustment.
                var rsp = await DataCenter.Current.RequestCandleV2(Security, Period, _chipMaterialDatas.Count,
                    Period.IsMinute ? _chipMaterialDatas.Last().DateTime.ToGarvitiaTime().ToString() : _chipMaterialDatas.Last().DateTime.ToString("yyyyMMdd"), new List<QuoteField>() { QuoteFields.outstanding_shares },
                    new RightArgs() { IsVolumeExclude = false, Status = RightStatus.Forward });
                // Parsing runs on the thread pool; the reply is read as candle_financial rows.
                var replyDataList = await Task.Run(() => new CandleReplyDataV2(rsp, Periods.candle_financial, null));
                if (_chipMaterialDatas.Count > 0)
                {
                    // StartTime keeps the first bar's time so the next call can tell whether the
                    // displayed range has moved.
                    _outstandingSharesCache = new OutstandingSharesRecord
                    {
                        Security = Security,
                        Period = Period,
                        Count = _chipMaterialDatas.Count,
                        Data = replyDataList,
                        StartTime = _chipMaterialDatas.FirstOrDefault().DateTime
                    };
                }
            }
            catch (Exception e)
            {
                Logger.Warning($"流通股获取失败：" + e.GetMessageAndStackTrace(), true);
                _outstandingSharesCache = null;
            }
        }

        /// <summary>
        /// Writes outstanding shares into the bars from the cached reply, walking from newest to
        /// oldest so each bar takes the reply row currently reached at or before its date.
        /// </summary>
        private void PutInOutStandingShagres()
        {
            var tmpData = _outstandingSharesCache?.Data;
            if (tmpData is { data: not null } && tmpData.data.Count > 0 &&
                _chipMaterialDatas != null && _chipMaterialDatas.Count > 0)
            {
                var last = _chipMaterialDatas.Last();
                // Anchor row: the last reply row dated on or before the last bar; the loop below
                // steps from here towards lower indexes.
                var flagReply = tmpData.data.LastOrDefault(t => DateTime.ParseExact(t[QuoteFields.date_time].ValueAsString(), "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture) <= last.DateTime);

                // If every row is dated after the last bar, no bar gets a value.
                if (flagReply == null) return;

                var flagDataFromTime = DateTime.ParseExact(flagReply[QuoteFields.date_time].ValueAsString(), "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                var outstandingIndex = tmpData.data.IndexOf(flagReply);

                // Reads flagReply and outstandingIndex as captured variables, so it always uses
                // the row the loop has stepped to. A non-positive count is replaced by the nearest
                // earlier positive row. Only when there is none does it search from the current
                // row onward for the first positive one. Otherwise the non-positive value is
                // returned as is.
                double outstandingShares()
                {
                    //若此时流通股为空。则找向前或向后找一个最近不为空的，向前与向后找不到则默认用该数值
                    var outstandingShares = flagReply[QuoteFields.outstanding_shares].ValueAsDouble();
                    if (outstandingShares <= 0)
                    {
                        var forward = outstandingIndex > 0
                            ? tmpData.data.Take(outstandingIndex).LastOrDefault(t => t[QuoteFields.outstanding_shares].ValueAsDouble() > 0)
                            : null;
                        if (forward == null && outstandingIndex < tmpData.data.Count - 1)
                        {
                            // TakeLast(Count - index) starts at the current row itself, which is
                            // already non-positive, so any match is a later row.
                            var backward = tmpData.data.TakeLast(tmpData.data.Count - outstandingIndex)
                                .FirstOrDefault(t => t[QuoteFields.outstanding_shares].ValueAsDouble() > 0);
                            if (backward != null)
                            {
                                outstandingShares = backward[QuoteFields.outstanding_shares].ValueAsDouble();
                            }
                        }
                        else if (forward != null)
                        {
                            outstandingShares = forward[QuoteFields.outstanding_shares].ValueAsDouble();
                        }
                    }
                    return outstandingShares;
                }
                //从后往前走，多余的K线数据忽略跳过，缺失的K线数据采用最新的该数据继续；缺找的筹码使用流通股最后一个数据使用
                for (var i = _chipMaterialDatas.Count - 1; i >= 0; --i)
                {
                    // Example: rows 0101=100 and 0105=120, bars 0103, 0104, 0106. Bar 0106 takes
                    // 120, and the step moves to 0101 because 0104 is earlier than 0105. Bars 0104
                    // and 0103 then take 100.
                    var item = _chipMaterialDatas[i];
                    if (item.DateTime >= flagDataFromTime)
                    {
                        item.CirculationStock = outstandingShares();
                        // Several rows may be skipped when the rows are denser than the bars;
                        // stepping stops at the first row, so bars older than that row fail the
                        // check above and are not assigned.
                        while (i > 0 && _chipMaterialDatas[i - 1].DateTime < flagDataFromTime &&
                               outstandingIndex > 0)
                        {
                            flagReply = tmpData.data[--outstandingIndex];
                            flagDataFromTime = DateTime.ParseExact(
                                flagReply[QuoteFields.date_time].ValueAsString(),
                                "yyyyMMdd",
                                System.Globalization.CultureInfo.CurrentCulture);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Without bars or drawing height, only the cost strip visibility is updated. Otherwise all
        /// inputs are pushed to the panel before its Plot. The close price is taken from the bar
        /// whose trading time equals SelectTime, or 0 when none matches, and it later feeds the
        /// profit ratio in the detail box.
        /// </summary>
        private void Plot()
        {
            if (DisplayKLineDatas == null || DisplayKLineDatas.KLineDatas == null ||
                DisplayKLineDatas.KLineDatas.Count == 0 || DrawAreaHeight <= 0)
            {
                Hide();
                return;
            }

            _chipsPanel.SelectTime = SelectTime;
            _chipsPanel.Security = Security;
            _chipsPanel.ChipMaterialDatas = _chipMaterialDatas;
            _chipsPanel.MaxPrice = DisplayKLineDatas.MaxPrice;
            _chipsPanel.MinPrice = DisplayKLineDatas.MinPrice;
            _chipsPanel.ClosePrice =
                DisplayKLineDatas.KLineDatas.FirstOrDefault(t => t.TradingDateTime == SelectTime)?.TradingClose ??
                0;
            _chipsPanel.DrawAreaHeight = DrawAreaHeight;
            // The cursor is redrawn only after a successful plot; a failed plot clears the layers
            // instead.
            if (_chipsPanel.Plot(Bounds, ChipsType))
                _chipsPanel.UpdateCursor(Bounds, CursorY);
            else
                _chipsPanel.ClearLayer();
            Hide();
            UpdateDistributionData();
        }

        #endregion

        #region 显示、隐藏筹码图互动

        /// <summary>
        /// Shows the cycle-cost strip only in the flame and activity modes and reloads its rows
        /// from the panel; with no bars, the panel's cost info is reset first so rows from earlier
        /// data are not shown.
        /// </summary>
        private void Hide()
        {
            if (ChipsType == ChipsType.FlamRange || ChipsType == ChipsType.Activity)
            {
                _cycleCostInfo.IsVisible = true;
                if (DisplayKLineDatas?.KLineDatas is not { Count: > 0 })
                {
                    _chipsPanel.UpdateCycleCostInfo(ChipsType, true);
                }
                _cycleCostInfo.Datas = _chipsPanel.CycleCostInfos;
            }
            else
                _cycleCostInfo.IsVisible = false;
        }

        /// <summary>
        /// Shows and fills the box, then records it as open with its current offset and the current
        /// height.
        /// </summary>
        private void OpenDistributionInfo(object sender, PointerPressedEventArgs e)
        {
            _distribution.IsVisible = true;
            UpdateDistributionData();
            DistributionInfo = (true, _distribution.Margin.Top, Bounds.Height);
        }

        /// <summary>
        /// Fills the box only when it is shown and the panel holds a valid distribution; otherwise
        /// it gets just the time and the minute flag. Figures come from proportion prices: 0.5 for
        /// the average cost, 0.05 to 0.95 for the 90 percent band and 0.15 to 0.85 for the 70
        /// percent band, each band trimming equal tails.
        /// </summary>
        private void UpdateDistributionData()
        {
            if (_distribution.IsVisible && _chipsPanel.CurrentData != null && _chipsPanel.CurrentData.IsValid)
            {
                _distribution.PricePrecision = (int)Privotec.Core.collection_profile.GetCodeDecimal(Security);
                _distribution.Data = new Chips.ChipsDistributionData
                {
                    DateTime = SelectTime,
                    CloseProfit =
                        ChipsProvider.CaculateWinner(_chipsPanel.CurrentData, _chipsPanel.ClosePrice, Security),
                    AverageCost = ChipsProvider.GetProportionPrice(_chipsPanel.CurrentData, .5),
                    Percent90 = (ChipsProvider.GetProportionPrice(_chipsPanel.CurrentData, .05),
                        ChipsProvider.GetProportionPrice(_chipsPanel.CurrentData, .95)),
                    Percent70 = (ChipsProvider.GetProportionPrice(_chipsPanel.CurrentData, .15),
                        ChipsProvider.GetProportionPrice(_chipsPanel.CurrentData, .85)),
                    IsMinutes = Period.IsMinute
                };
            }
            else
            {
                _distribution.Data = new Chips.ChipsDistributionData { DateTime = SelectTime, IsMinutes = Period?.IsMinute ?? false };
            }
        }

        /// <summary>
        /// Builds a modal help dialog with the help text and a clickable line that opens its own
        /// text in the system browser; the dialog is owned by the desktop main window.
        /// </summary>
        private void OpenTipWindow(object sender, RoutedEventArgs e)
        {
            var panel = new StackPanel
            {
                Margin = new(5)
            };
            panel.Children.Add(new TextBlock { Text = DrabeTia.Resources.Documents.JetonTip, TextWrapping = Avalonia.Media.TextWrapping.Wrap });

            var linkText = new TextBlock
            {
                Text = "http://help.example/chips/tip",
                Foreground = Avalonia.Application.Current.FindResource("Brush.Cyan6") as IBrush,
                TextDecorations = Avalonia.Media.TextDecorations.Underline,
                Margin = new Thickness(5)
            };
            linkText.PointerPressed += (_, _) => CefControl.OpenUrlInNative(linkText.Text);
            panel.Children.Add(linkText);
            var win = new PrivotecInfoWindow
            {
                Title = ApplicationHelpers.ApplicationName,
                Height = 700,
                Width = 950,
                WindowContent = panel
            };
            win.ShowDialog((Avalonia.Application.Current.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime).MainWindow);
        }

        private void OpenSettingWindow(object sender, RoutedEventArgs e)
        {
            // Reports the click to PrivotecCbas, then opens the shared settings window with the
            // current setting and mode.
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Left_value = CbasUserInput.Click }, "个股", "图表", "K线", "筹码", "设置");                                                                                                                                                                          
            _settingWindow.Value.Show(ChipsSetting, ChipsType);
        }

        /// <summary>
        /// Raised on both check and uncheck of any of the three buttons; only the check is acted
        /// on, as the button being replaced reports its uncheck after the new one is checked. The
        /// new mode is chosen from the sender's name. No handler watches ChipsType itself, so Plot
        /// is called here to redraw, and the XAML bindings update the buttons from ChipsType.
        /// </summary>
        private void RadioIsCheckedChanged(object sender, RoutedEventArgs e)
        {
            //选中的按钮促发事件，取消选中不促发事件
            if (((IconRadioButton)sender).IsChecked == true)
            {
                ChipsType chipsType;

                switch (((IconRadioButton)sender).Name)
                {
                    case "radioChips":
                        chipsType = ChipsType.Chip;
                        break;
                    case "radioFlame":
                        chipsType = ChipsType.FlamRange;
                        break;
                    case "radioActivity":
                        chipsType = ChipsType.Activity;
                        break;
                    default:
                        chipsType = ChipsType.None;
                        break;
                }
                ChipsType = chipsType;
                if (ChipsType == ChipsType.FlamRange || ChipsType == ChipsType.Activity)
                {
                    // Only the flame and activity choices are reported to PrivotecCbas.
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Left_value = CbasUserInput.Click }, "个股", "图表", "K线", "筹码", ChipsType == ChipsType.FlamRange ? "火焰山" : "活跃度");
                }
                Plot();
            }


        }
        #endregion

        #region 筹码统计鼠标事件

        /// <summary>
        /// True between press and release on the box; while it is set, Render does not reset the
        /// box position.
        /// </summary>
        private bool _isPressed = false;

        private void _distribution_PointerReleased(object sender, PointerReleasedEventArgs e)
        {
            // The final position is published only on release, not during the drag.
            _isPressed = false;
            DistributionInfo = (true, _distribution.Margin.Top, Bounds.Height);
        }

        /// <summary>
        /// The delta is measured inside the box, which itself moves with its margin, so each event
        /// adds only the movement since the box last followed the pointer. The top is clamped to
        /// the range from 0 to the control height minus the box height; for example, a 400-high
        /// control and a 120-high box give 0 to 280.
        /// </summary>
        private void _distribution_PointerMoved(object sender, PointerEventArgs e)
        {
            if (!_isPressed) return;
            var p = e.GetPosition(_distribution);
            var delta = p.Y - _pressedPoint.Y;
            var y = _distribution.Margin.Top + delta;
            y = y < 0 ? 0 : y;
            y = y > (Bounds.Height - _distribution.Bounds.Height)
                ? Bounds.Height - _distribution.Bounds.Height
                : y;
            _distribution.Margin = new Thickness(0, y, 0, 0);
        }

        private void _distribution_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            _isPressed = true;
            _pressedPoint = e.GetPosition(_distribution);
        }

        /// <summary>
        /// Rescales the offset by the ratio of the current height to the height stored in
        /// DistributionInfo, then clamps it inside the control. Example: an offset of 100 stored at
        /// height 400, with the control now 600 high, gives 150. When the result differs and the
        /// box is shown, the new offset and height are written back, so the next rescale starts
        /// from them.
        /// </summary>
        private void ResetDsitributionLocation(double offset)
        {
            var y = offset;
            if (!double.IsNaN(DistributionInfo.Item3) && DistributionInfo.Item3 > 0 && Bounds.Height > 0)
            {
                var x = Bounds.Height / DistributionInfo.Item3;
                y = y * x;
            }
            if (Bounds.Height > 0)
            {
                y = y < 0 ? 0 : y;
                y = y > (Bounds.Height - _distribution.Height)
                    ? Bounds.Height - _distribution.Height
                    : y;
            }
            _distribution.Margin = new Thickness(0, y, 0, 0);
            if (y != offset && _distribution.IsVisible == true) DistributionInfo = (true, _distribution.Margin.Top, Bounds.Height);
        }

        #endregion
    }
}
