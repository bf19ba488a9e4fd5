/*
 * Builds a chip (cost) distribution view for the security's K-line data and keeps a draggable info
 * overlay in step with it. When new K-line data arrives, the code rebuilds a list of chip material
 * entries and fills in each entry's circulating shares from a cached candle request. It then hands
 * the list to a chips panel, which calculates and draws the distribution for the selected time.
 * Property-change subscriptions drive the work: time, height and setting changes redraw, and
 * cursor properties move the panel's cursor. After each plot, the overlay is refilled from the
 * panel's current data. The overlay's position is kept in DistributionInfo as a top offset plus
 * the control height it was measured against, so it can be rescaled when the control's height
 * changes.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using DrabeTia.Glue;
using System.Collections.Generic;
using System.Linq;
using System;
using DrabeTia.Util.Extensions;
using DrabeTia.Resources;
using System.Threading.Tasks;
using Privotec.Core;
using Privotec.Sdk;
using Privotec.Sdk.Chips;
using Avalonia.Interactivity;
using Privotec.Cbas;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util;

namespace DrabeTia.Widgets
{
    public class ChipsControl : PrivotecControl
    {
        /// <summary>
        /// Created on the first OpenSettingWindow call and reused on every later call.
        /// </summary>
        private readonly Lazy<DrabeTia.Widgets.Chips.ChipsSettingWindow> _settingWindow = new Lazy<DrabeTia.Widgets.Chips.ChipsSettingWindow>(() => new DrabeTia.Widgets.Chips.ChipsSettingWindow());
        /// <summary>
        /// Does the calculation and drawing; Plot pushes every input into it before each draw.
        /// </summary>
        private readonly DrabeTia.Widgets.Chips.ChipsPanel _chipsPanel = new DrabeTia.Widgets.Chips.ChipsPanel();
        /// <summary>
        /// Rebuilt from DisplayKLineDatas on each data change; Plot hands this same list instance
        /// to the panel, so CirculationStock values written into its entries are what the panel
        /// calculates with.
        /// </summary>
        private readonly List<ChipMaterialData> _chipMaterialDatas = new List<ChipMaterialData>();
        /// <summary>
        /// 收益信息
        /// </summary>
        private readonly DrabeTia.Widgets.Chips.ChipsDistributionInfo _distribution = new DrabeTia.Widgets.Chips.ChipsDistributionInfo();
        /// <summary>
        /// Shown only for the Flame and Activity chip types; its Datas are copied from the panel's
        /// CycleCostInfos.
        /// </summary>
        private readonly DrabeTia.Widgets.Chips.CycleCostInfo _cycleCostInfo = new DrabeTia.Widgets.Chips.CycleCostInfo();
        /// <summary>
        /// While true, Render skips repositioning the overlay, so a drag in progress is not
        /// overwritten by the stored offset.
        /// </summary>
        private bool _isPressed = false;//是否按下
        private Point _pressedPoint;//点击位置


        /// <summary>
        /// Decides whether K-line data is processed at all, which period the share request uses,
        /// and whether dates are treated as minutes.
        /// </summary>
        public static readonly StyledProperty<Period> PeriodProperty =
       AvaloniaProperty.Register<ChipsControl, Period>(nameof(Period));
        public Period Period
        {
            get => GetValue(PeriodProperty);
            set => SetValue(PeriodProperty, value);
        }
        /// <summary>
        /// Setting this rebuilds the material list, reloads circulating shares and redraws.
        /// </summary>
        public static readonly StyledProperty<TradingKLineData> DisplayKLineDatasProperty =
            AvaloniaProperty.Register<ChipsControl, TradingKLineData>(nameof(DisplayKLineDatas));
        public TradingKLineData DisplayKLineDatas
        {
            get => GetValue(DisplayKLineDatasProperty);
            set => SetValue(DisplayKLineDatasProperty, value);
        }

        public static readonly StyledProperty<DateTime> SelectTimeProperty =
            AvaloniaProperty.Register<ChipsControl, DateTime>(nameof(SelectTime));
        public DateTime SelectTime
        {
            get => GetValue(SelectTimeProperty);
            set => SetValue(SelectTimeProperty, value);
        }
        /// <summary>
        /// Plot does nothing but refresh the chip-type state while this is zero or negative.
        /// </summary>
        public static readonly StyledProperty<double> DrawAreaHeightProperty =
            AvaloniaProperty.Register<ChipsControl, double>(nameof(DrawAreaHeight));
        public double DrawAreaHeight
        {
            get => GetValue(DrawAreaHeightProperty);
            set => SetValue(DrawAreaHeightProperty, value);
        }
        public static readonly StyledProperty<double> CursorYProperty =
            AvaloniaProperty.Register<ChipsControl, double>(nameof(CursorY));
        public double CursorY
        {
            get => GetValue(CursorYProperty);
            set => SetValue(CursorYProperty, value);
        }
        public static readonly StyledProperty<bool> IsVisibleCursorProperty =
            AvaloniaProperty.Register<ChipsControl, bool>(nameof(IsVisibleCursor));
        public bool IsVisibleCursor
        {
            get => GetValue(IsVisibleCursorProperty);
            set => SetValue(IsVisibleCursorProperty, value);
        }
        /// <summary>
        /// Forwarded to the panel only while the cursor is visible.
        /// </summary>
        public static readonly StyledProperty<double> CrossLineRightValueProperty =
            AvaloniaProperty.Register<ChipsControl, double>(nameof(CrossLineRightValue));
        public double CrossLineRightValue
        {
            get => GetValue(CrossLineRightValueProperty);
            set => SetValue(CrossLineRightValueProperty, value);
        }
        public static readonly StyledProperty<ChipsType> ChipsTypeProperty =
            AvaloniaProperty.Register<ChipsControl, ChipsType>(nameof(ChipsType));
        public ChipsType ChipsType
        {
            get => GetValue(ChipsTypeProperty);
            set => SetValue(ChipsTypeProperty, value);
        }
        public static readonly StyledProperty<ChipsSetting> ChipsSettingProperty =
            AvaloniaProperty.Register<ChipsControl, ChipsSetting>(nameof(ChipsSetting));
        public ChipsSetting ChipsSetting
        {
            get => GetValue(ChipsSettingProperty);
            set => SetValue(ChipsSettingProperty, value);
        }

        /// <summary>
        /// Item1 is overlay visibility, Item2 its top offset, Item3 the control height when that
        /// offset was recorded; for example, an offset of 50 recorded at height 200 becomes 100
        /// when the control is 400 high.
        /// </summary>
        public static readonly StyledProperty<(bool, double, double)> DistributionInfoProperty =
            AvaloniaProperty.Register<ChipsControl, (bool, double, double)>(nameof(DistributionInfo));
        public (bool, double, double) DistributionInfo
        {
            get { return GetValue(DistributionInfoProperty); }
            set { SetValue(DistributionInfoProperty, value); }
        }

        /// <summary>
        /// 实时更新画面
        /// </summary>
        /// <param name="context"></param>
        public override void Render(DrawingContext context)
        {
            // Rendering errors are logged as warnings rather than thrown.
            try
            {
                // Re-applies the stored offset on every frame, scaled and clamped to the current
                // height.
                if (!_isPressed)
                {
                    ResetDsitributionLocation(DistributionInfo.Item2);
                }

                base.Render(context);
            }
            catch (Exception ex)
            {
                Privotec.Core.Protocols.Logger.Warning("ChipsContrl Render fail" + ex.GetMessageAndStackTrace(), true);
            }
        }

        private void SubscribePropertyChange()
        {
            // Every handler below first checks that the change came from this instance.
            this.GetPropertyChangedObservable(SelectTimeProperty).Subscribe((arg) =>
            {
                if (arg.Sender == this)
                {
                    Plot();
                }
            });

            // Rebuild order matters: clear the list, fill it, await the share data, then plot, and
            // only then refresh the overlay and cycle cost info from the new panel state.
            this.GetPropertyChangedObservable(DisplayKLineDatasProperty).Subscribe((async a) =>
            {
                var arg = (AvaloniaPropertyChangedEventArgs<TradingKLineData>)a;
                if (arg.Sender == this)
                {
                    if (arg.NewValue.Value is not null && Period.IsKLinePeriod())
                    {
                        if (arg.NewValue.Value is not null)
                        {
                            // Cleared before the empty check, so empty data leaves the list empty
                            // and the panel, cycle info and overlay reset.
                            _chipMaterialDatas.Clear();
                            if (arg.NewValue.Value.KLineDatas is null || arg.NewValue.Value.KLineDatas.Count <= 0)
                            {
                                _chipsPanel.ClearLayer();
                                _chipsPanel.UpdateCycleCostInfo(ChipsType, true);
                                _cycleCostInfo.Datas = _chipsPanel.CycleCostInfos;
                                _distribution.InvalidDisplay();
                                return;
                            }
                            // Each K-line becomes one entry converted with the current Security.
                            DisplayKLineDatas.KLineDatas.ForEach(t => _chipMaterialDatas.Add(ChipMaterialData.From(t, Security)));

                            // Must finish before Plot so the panel sees circulating shares.
                            await UpdateOutstandingShares();
                            Plot();
                            _distribution.UpdateDisplay();
                            _chipsPanel.UpdateCycleCostInfo(ChipsType, false);
                        }
                    }
                }
            });
            this.GetPropertyChangedObservable(DrawAreaHeightProperty).Subscribe((arg) =>
            {
                if (arg.Sender == this)
                {
                    Plot();
                }
            });
            // Ignored while the cursor is hidden; the IsVisibleCursor handler re-applies the
            // current CursorY when it is shown again.
            this.GetPropertyChangedObservable(CursorYProperty).Subscribe((a) =>
            {
                var arg = (AvaloniaPropertyChangedEventArgs<double>)a;
                if (arg.Sender == this && this.IsVisibleCursor)
                {
                    _chipsPanel.UpdateCursor(this.Bounds, arg.NewValue.Value);
                    return;
                }
            });
            this.GetPropertyChangedObservable(IsVisibleCursorProperty).Subscribe((a) =>
            {
                var arg = (AvaloniaPropertyChangedEventArgs<bool>)a;
                if (arg.Sender == this && arg.NewValue.Value)
                {
                    _chipsPanel.IsVisibleCursor = true;
                    _chipsPanel.UpdateCursor(this.Bounds, this.CursorY);
                }
                else if (arg.Sender == this)
                {
                    _chipsPanel.IsVisibleCursor = false;
                }
            });
            // Parameters reach the panel before the redraw so it calculates with the new setting.
            this.GetPropertyChangedObservable(ChipsSettingProperty).Subscribe((arg) =>
            {
                if (arg.Sender == this)
                {
                    _chipsPanel.UpdateCalculateParas(ChipsSetting);
                    Plot();
                }
            });
            // ResetDsitributionLocation may write DistributionInfo again, which runs this handler
            // once more; the new offset is already scaled and clamped, so that second pass leaves
            // top equal to offset and stops.
            this.GetPropertyChangedObservable(DistributionInfoProperty).Subscribe((a) =>
            {
                var arg = (AvaloniaPropertyChangedEventArgs<(bool, double, double)>)a;
                if (arg.Sender == this)
                {
                    ResetDsitributionLocation(arg.NewValue.Value.Item2);
                    _distribution.IsVisible = arg.NewValue.Value.Item1;
                    UpdateDistributionData();
                }
            });
            this.GetPropertyChangedObservable(CrossLineRightValueProperty).Subscribe((a) =>
            {
                var arg = (AvaloniaPropertyChangedEventArgs<double>)a;
                if (arg.Sender == this && this.IsVisibleCursor)
                {
                    _chipsPanel.CrossLineRightValue = arg.NewValue.Value;
                    _chipsPanel.UpdateCursor(this.Bounds, this.CursorY);
                }
            });
        }
        /// <summary>
        /// 获取并且放入K线数据的流通股信息
        /// </summary>
        /// <returns></returns>
        private async Task UpdateOutstandingShares()
        {
            try
            {
                // Index markets, the one other listed market and an empty list get no share data;
                // any failure is logged and the entries keep their existing values.
                if (Security.Market == Privotec.Core.Markets.ShanghaiIndex
                    || Security.Market == Privotec.Core.Markets.ShenzhenIndex
                    || Security.Market == Privotec.Core.Markets.UZZI
                    || _chipMaterialDatas.Count <= 0) return;

                await RequestOutstandingShares();
                PutInOutStandingShagres();
            }
            catch (System.Exception ex)
            {
                Privotec.Core.Protocols.Logger.Warning("UpdateOutstandingShares ：" + ex.GetMessageAndStackTrace(), true);
            }
        }
        /// <summary>
        /// Cache key and payload for the last share request; StartTime is the date of the first
        /// material entry at request time.
        /// </summary>
        private record OutstandingSharesRecord
        {
            public Security? Security { get; init; } = null;
            public Period? Period { get; init; } = null;
            public int Count { get; init; } = 0;
            public CandleReplyDataV2? Data { get; init; } = null;
            public DateTime StartTime { get; set; } = default;
        }
        private OutstandingSharesRecord? _outstandingSharesCache = null;
        /// <summary>
        /// Reuses the cached reply or requests a new one; on failure the cache is cleared so the
        /// next call requests again.
        /// </summary>
        private async Task RequestOutstandingShares()
        {
            try
            {
                // Because && binds tighter than ||, the last two conditions form one clause: the
                // cache is reused when security, period and data match and either the start date
                // is unchanged or the cache holds more bars than now; for example, 300 cached bars
                // with a new start date still serve a list of 250.
                if (_outstandingSharesCache is null
                    || _outstandingSharesCache.Security != this.Security
                    || _outstandingSharesCache.Period != this.Period
                    || _outstandingSharesCache.Data is null
                    || _outstandingSharesCache.StartTime != _chipMaterialDatas.First().DateTime
                    && _outstandingSharesCache.Count <= this._chipMaterialDatas.Count)
                {
                    // Asks for as many bars as there are entries, ending at the last entry's date
                    // (converted text for minute periods, yyyyMMdd otherwise), with only the
                    // outstanding-shares field and no rights adjustment.
                    var rsp = await DataCenter.Current.RequestCandleV2(Security, Period, _chipMaterialDatas.Count, Period.IsMinute ? _chipMaterialDatas.Last().DateTime.ToGarvitiaTime().ToString() : _chipMaterialDatas.Last().DateTime.ToString("yyyyMMdd"), new List<Privotec.Core.QuoteField> { QuoteFields.outstanding_shares }, new RightArgs() { IsVolumeExclude = false, Status = RightStatus.none }
                        , "", null);
                    // The reply is parsed on a thread-pool thread, keeping the UI thread free.
                    var data = await Task.Run(() =>
                    {
                        return new CandleReplyDataV2(rsp, Periods.candle_financial);
                    });
                    // The list is checked again after the awaits before the cache is written.
                    if (_chipMaterialDatas.Count > 0)
                    {
                        _outstandingSharesCache = new OutstandingSharesRecord()
                        {
                            Security = this.Security,
                            Period = this.Period,
                            Count = this._chipMaterialDatas.Count,
                            Data = data,
                            StartTime = _chipMaterialDatas.FirstOrDefault().DateTime
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                Privotec.Core.Protocols.Logger.Warning("流通股获取失败：" + ex.GetMessageAndStackTrace(), true);
                _outstandingSharesCache = null;
            }
        }


        /// <summary>
        /// Copies share values into the entries, walking entries and replies backwards together so
        /// each entry gets the latest reply dated on or before it.
        /// </summary>
        private void PutInOutStandingShagres()
        {
            var tmpData = _outstandingSharesCache?.Data;
            if (tmpData is not null && tmpData.data is not null && tmpData.data.Count > 0 && _chipMaterialDatas is not null && _chipMaterialDatas.Count > 0)
            {
                var last = _chipMaterialDatas.Last();
                // Reply dates are parsed as yyyyMMdd; the starting reply is the last one not later
                // than the newest entry, and without one nothing is written.
                var flagReply = tmpData.data.LastOrDefault(t => DateTime.ParseExact(t[QuoteFields.date_time].ValueAsString(), "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture) <= last.DateTime);
                if (flagReply == null) return;
                DateTime flagTime = DateTime.ParseExact(flagReply[QuoteFields.date_time].ValueAsString(), "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                int outstandingIndex = tmpData.data.IndexOf(flagReply);  //找到流通股所到达的日期位置
                flagReply = tmpData.data[outstandingIndex];
                // Example: replies 0101 and 0301, entries 0215, 0302 and 0310. Entries 0310 and
                // 0302 take the 0301 value; since 0215 is before 0301, the reply steps back to
                // 0101 and 0215 takes that value.
                for (int i = _chipMaterialDatas.Count - 1; i >= 0; i--)
                {
                    var data = _chipMaterialDatas[i];
                    if (data.DateTime >= flagTime)
                    {
                        data.CirculationStock = getOutStanding();
                        // Steps back only while earlier replies exist; once the first reply is
                        // reached, entries older than its date are skipped and keep their previous
                        // values.
                        while (i > 0 && _chipMaterialDatas[i - 1].DateTime < flagTime && outstandingIndex > 0) //如果前一天的日期在流通股的日期范围，获取流通股的上一条数据
                        {
                            flagReply = tmpData.data[--outstandingIndex];
                            flagTime = DateTime.ParseExact(flagReply[QuoteFields.date_time].ValueAsString(), "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                        }
                    }
                }

                // Reads flagReply and outstandingIndex from the enclosing loop, so it always uses
                // the reply the walk is currently on.
                double getOutStanding()
                {
                    double circult = flagReply[QuoteFields.outstanding_shares].ValueAsDouble();
                    //排除流通股为0的情况
                    if (circult <= 0)
                    {
                        // A zero or negative value is replaced by the nearest earlier positive
                        // reply, or if none exists and later replies do, by the first positive one
                        // from the current index onward; otherwise the non-positive value is
                        // returned.
                        var validCircult = outstandingIndex > 0 ? tmpData.data.Take(outstandingIndex).LastOrDefault(t => t[QuoteFields.outstanding_shares].ValueAsDouble() > 0) : null;
                        if (validCircult is null && outstandingIndex < tmpData.data.Count - 1)
                        {
                            var lastData = tmpData.data.TakeLast(tmpData.data.Count - outstandingIndex).FirstOrDefault(t => t[QuoteFields.outstanding_shares].ValueAsDouble() > 0);
                            if (lastData is not null)
                                circult = lastData[QuoteFields.outstanding_shares].ValueAsDouble();
                        }
                        else if (validCircult is not null)
                        {
                            circult = validCircult[QuoteFields.outstanding_shares].ValueAsDouble();
                        }
                    }
                    return circult;
                }
            }
        }

        /// <summary>
        /// Pushes current inputs into the panel and draws; with no K-line data or no height it only
        /// refreshes the chip-type state.
        /// </summary>
        private void Plot()
        {
            if (DisplayKLineDatas is null || DisplayKLineDatas.KLineDatas is null || DisplayKLineDatas.KLineDatas.Count == 0 || DrawAreaHeight <= 0)
            {
                UpdateChipsType();
                return;
            }

            _chipsPanel.SelectTime = SelectTime;
            _chipsPanel.Security = Security;
            _chipsPanel.ChipMaterialDatas = _chipMaterialDatas;
            _chipsPanel.MaxPrice = DisplayKLineDatas.MaxPrice;
            _chipsPanel.MinPrice = DisplayKLineDatas.MinPrice;
            // The close price comes from the K-line whose trading time equals SelectTime exactly,
            // and is 0 when none matches.
            _chipsPanel.ClosePrice = DisplayKLineDatas.KLineDatas.FirstOrDefault(t => t.TradingDateTime == SelectTime)?.TradingClose ?? 0;
            _chipsPanel.DrawAreaHeight = DrawAreaHeight;
            // A false result means nothing was drawn, so the old layer is cleared instead of
            // moving the cursor.
            if (_chipsPanel.Plot(Bounds, ChipsType))
            {
                _chipsPanel.UpdateCursor(Bounds, CursorY);
            }
            else
            {
                _chipsPanel.ClearLayer();
            }

            UpdateChipsType();
            UpdateDistributionData();
        }

        /// <summary>
        /// Writing DistributionInfo also runs its change handler, which positions the overlay and
        /// records its offset.
        /// </summary>
        private void OpenDistributionInfo(object sender, PointerPressedEventArgs e)
        {
            _distribution.IsVisible = true;
            UpdateDistributionData();
            DistributionInfo = (true, _distribution.Margin.Top, this.Bounds.Height);
        }

        /// <summary>
        /// Only the visibility flag changes; the handler hides the overlay and keeps its offset.
        /// </summary>
        private void CloseDistributionInfo()
        {
            DistributionInfo = (false, _distribution.Margin.Top, this.Bounds.Height);
        }

        /// <summary>
        /// Fills the overlay. When it is hidden or the panel has no valid data, only the date and
        /// minute flag are set.
        /// </summary>
        private void UpdateDistributionData()
        {
            if (!_distribution.IsVisible || _chipsPanel.CurrentData == null || !_chipsPanel.CurrentData.IsValid)
            {

                _distribution.Data = new DrabeTia.Widgets.Chips.ChipsDistributionData() { DateTime = SelectTime, IsMinutes = Period?.IsMinute ?? false };
            }
            else
            {
                // Average cost is the price at the 0.5 proportion, the 90% band spans the 0.05 to
                // 0.95 proportions, and the 70% band spans 0.15 to 0.85.
                _distribution.PricePrecision = (int)Security.GetCodeDecimal();
                _distribution.Data = new DrabeTia.Widgets.Chips.ChipsDistributionData()
                {
                    DateTime = SelectTime,
                    CloseProfit = ChipsProvider.CaculateWinner(_chipsPanel.CurrentData, _chipsPanel.ClosePrice, Security),
                    AverageCost = ChipsProvider.GetProportionPrice(_chipsPanel.CurrentData, 0.5),
                    Percent90 = (ChipsProvider.GetProportionPrice(_chipsPanel.CurrentData, 0.05), ChipsProvider.GetProportionPrice(_chipsPanel.CurrentData, 0.95)),
                    Percent70 = (ChipsProvider.GetProportionPrice(_chipsPanel.CurrentData, 0.15), ChipsProvider.GetProportionPrice(_chipsPanel.CurrentData, 0.85)),
                    IsMinutes = Period.IsMinute
                };
            }
        }


        private void OpenSettingWindow(object sender, RoutedEventArgs e)
        {
            // Records the click as a user action under a fixed label path before showing the
            // window.
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Left_value = CbasUserInput.Click }, "个股", "图表", "K线", "筹码", "设置");
            _settingWindow.Value.Show(ChipsSetting, ChipsType);
        }

        /// <summary>
        /// Maps the button name to a chip type; any other name gives None.
        /// </summary>
        private void RadioChecked(object sender, RoutedEventArgs e)
        {
            ChipsType = ((IconRadioButton)sender).Name switch
            {
                "radioChips" => ChipsType.Chips,
                "radioFlame" => ChipsType.Flame,
                "radioActivity" => ChipsType.Activity,
                _ => ChipsType.None
            };

            if (ChipsType == ChipsType.Flame || ChipsType == ChipsType.Activity)
            {
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Left_value = CbasUserInput.Click }, "个股", "图表", "K线", "筹码", ChipsType == ChipsType.Flame ? "火焰山" : "活跃度");
            }

            // Redraws so the panel switches to the chosen type at once.
            Plot();
        }

        /// <summary>
        /// Flame and Activity show the cycle cost info; without data, the panel is asked to reset
        /// it before its list is copied.
        /// </summary>
        private void UpdateChipsType()
        {
            if (ChipsType == ChipsType.Flame || ChipsType == ChipsType.Activity)
            {
                _cycleCostInfo.IsVisible = true;
                if (DisplayKLineDatas is null || DisplayKLineDatas.KLineDatas is null || DisplayKLineDatas.KLineDatas.Count <= 0)
                {
                    _chipsPanel.UpdateCycleCostInfo(ChipsType, true);
                }
                _cycleCostInfo.Datas = _chipsPanel.CycleCostInfos;
            }
            else
            {
                _cycleCostInfo.IsVisible = false;
            }

        }

        /// <summary>
        /// Ends the drag and stores the final offset with the current height, so later height
        /// changes rescale from here.
        /// </summary>
        private void _distribution_PointerReleased(object sender, PointerReleasedEventArgs e)
        {
            _isPressed = false;
            DistributionInfo = (true, _distribution.Margin.Top, this.Bounds.Height);
        }

        /// <summary>
        /// The pointer is read relative to the overlay, which moves with each update. The offset
        /// from the pressed point is therefore the movement since the last event: pressed at 10,
        /// read at 15, the top moves down 5 and the pointer reads 10 again.
        /// </summary>
        private void _distribution_PointerMoved(object sender, PointerEventArgs e)
        {
            if (_isPressed)
            {
                var position = e.GetPosition(_distribution);
                var offY = position.Y - _pressedPoint.Y;
                double top = _distribution.Margin.Top + offY;
                top = top < 0 ? 0 : top;
                // Clamped so the overlay stays between the control's top and its bottom edge.
                top = top > this.Bounds.Height - _distribution.Bounds.Height ? this.Bounds.Height - _distribution.Bounds.Height : top;
                _distribution.Margin = new Thickness(0, top, 0, 0);

            }
        }

        private void _distribution_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            _isPressed = true;
            _pressedPoint = e.GetPosition(_distribution);
        }

        /// <summary>
        /// Scales the stored offset by current height over recorded height, then clamps it. It
        /// writes back to DistributionInfo only when the result differs and the overlay is visible.
        /// </summary>
        private void ResetDsitributionLocation(double offset)
        {
            double top = offset;
            if (!double.IsNaN(DistributionInfo.Item3) && DistributionInfo.Item3 > 0)
            {
                if (this.Bounds.Height > 0)
                {
                    var scale = this.Bounds.Height / DistributionInfo.Item3;
                    top *= scale;
                }
            }
            if (this.Bounds.Height > 0)
            {
                top = top < 0 ? 0 : top;
                // This clamp uses the overlay's Height property, not its laid-out Bounds as the
                // drag handler does.
                top = top > this.Bounds.Height - _distribution.Height ? this.Bounds.Height - _distribution.Height : top;
            }
            _distribution.Margin = new Thickness(0, top, 0, 0);
            if (top == offset) return;
            if (_distribution.IsVisible)
            {
                DistributionInfo = (true, _distribution.Margin.Top, this.Bounds.Height);
            }
        }
    }
}
