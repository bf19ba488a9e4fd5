/*
 * Shows a contract's recent trades as a fixed-height, scrollable grid that is kept up to date by
 * push jobs. RequestData fetches the previous close, the trading sessions and an initial block of
 * trades, then subscribes to pushes. Both loaded and pushed trades are parsed into _dataCaches,
 * which is kept sorted by Time with the oldest row at index 0. BeginIndex is a window into that
 * cache: setting it redraws ViewStepLength rows of _virtualTable. Maximum caps how far the window
 * can move, so it must be refreshed before BeginIndex whenever the cache grows.
 */
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Core.Extension;
using DrabeTia.Page.ViewModels;
using DrabeTia.Page.Helpers;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using Privotec.Sdk;
using ReactiveUI;
using DrabeTia.Util.Inherit;
using DrabeTia.Glue;
using DrabeTia.Resources;
using DrabeTia.UI;

namespace DrabeTia.Page
{
    /// <summary>
    /// 数字期货-分时成交小组件ViewModel
    /// </summary>
    public class FuturesTradeHistoryWidgetViewModule : ViewModelBase
    {
        /// <summary>
        /// Every live subscription is kept here so that StopPush and ClearPushJobs can stop them
        /// all before a new request subscribes again.
        /// </summary>
        private readonly ConcurrentBag<DataPushJob> _pushJobs = new ConcurrentBag<DataPushJob>();
        /// <summary>
        /// Ascending by Time, so index 0 is the oldest trade. DoHistoryData replaces the whole
        /// queue after re-sorting, which is why this field is not readonly.
        /// </summary>
        private ConcurrentQueue<FuturesHistoryData> _dataCaches = new ConcurrentQueue<FuturesHistoryData>();
        /// <summary>
        /// The five columns, in order, match SecurityDataGridColumns indexes 0 to 4 in
        /// ShowDataToView, and their count sets the cell count of each row that SizeChanged
        /// creates.
        /// </summary>
        private List<PrivotecDataGridHeader> _privotecDataGridHeaders = new List<PrivotecDataGridHeader>
        {
            new PrivotecDataGridHeader(){Name = "时间",Width=75,TextAlignment = "Left"},
            new PrivotecDataGridHeader(){Name = "成交",Width=90,WidthType=WidthUnitType.Abs,TextAlignment = "Left"},
            new PrivotecDataGridHeader(){Name = "现手",Width=60,WidthType=WidthUnitType.Abs,TextAlignment = "Left"},
            new PrivotecDataGridHeader(){Name = "增仓",Width=60,WidthType=WidthUnitType.Abs,TextAlignment = "Left"},
            new PrivotecDataGridHeader(){Name = "开平",Width=60,WidthType=WidthUnitType.Abs,TextAlignment = "Left"},
        };
        /// <summary>
        /// 当前选择序号
        /// </summary>
        public int SelectionIndex
        {
            // Row selected in the view. KeyDown and KeyUp read it to tell whether the cursor sits
            // on the bottom or top visible row.
            get { return _selectionIndex; }
            protected set { this.RaiseAndSetIfChanged(ref _selectionIndex, value); }
        }

        /// <summary>
        /// One row per visible line. SizeChanged keeps its length equal to ViewStepLength, and
        /// ShowDataToView indexes it from 0 up to ViewStepLength - 1.
        /// </summary>
        public PrivotecObservableCollection<SecurityGridRow<DateTime>> VirtualTable => _virtualTable;

        public List<PrivotecDataGridHeader> PrivotecDataGridHeaders
        {
            get { return _privotecDataGridHeaders; }
            private set { this.RaiseAndSetIfChanged(ref _privotecDataGridHeaders, value); }
        }

        /// <summary>
        /// 当前数据开始位置
        /// </summary>
        public int BeginIndex
        {
            get { return _beginIndex; }
            set
            {
                // The value is clamped to the range 0 to Maximum. For example, with Maximum 30 a
                // request for 45 gives 30, and -5 gives 0. The grid is redrawn even when the value
                // does not change.
                int currentBeginIndex = Math.Max(0, Math.Min(value, Maximum));
                this.RaiseAndSetIfChanged(ref _beginIndex, currentBeginIndex);
                ShowDataToView(currentBeginIndex);
            }
        }

        private int _maximum = 0;

        public int Maximum
        {
            get
            {
                return _maximum;
            }

            set
            {
                // Negative values become 0. For example, 12 cached trades in a 20-row view give 12
                // - 20 = -8, so the window cannot move.
                var defValue = Math.Max(0, value);
                this.RaiseAndSetIfChanged(ref _maximum, defValue);

            }
        }
       
        private int _viewStepLength;

        public int ViewStepLength
        {
            get
            {
                return _viewStepLength;
            }

            set
            {
                // Negative sizes are ignored. Zero is stored, but RequestData will not fetch
                // anything while it is zero.
                if (value < 0) return;
                this.RaiseAndSetIfChanged(ref _viewStepLength, value);
            }
        }
        /// <summary>
        /// 是否显示提示
        /// </summary>
        public bool IsShowTip
        {
            get
            {
                return _isShowTip;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref _isShowTip, value);
            }
        }
        /// <summary>
        /// 配置合约对象
        /// </summary>
        public Security Security
        {
            get { return _security; }
            set
            {
                this.RaiseAndSetIfChanged(ref _security, value);
                // The request is started without being awaited, so the setter returns before any
                // data arrives.
                RequestData();
            }
        }

        /// <summary>
        /// 市场变化命令
        /// </summary>
        public ReactiveCommand<string, Unit> MarketChangedCommand { get; private set; }
        /// <summary>
        /// 开始刷新数据命令
        /// </summary>
        public ReactiveCommand<Unit, Unit> StartRefreshDataCommand { get; private set; }
        /// <summary>
        /// 停止刷新数据命令
        /// </summary>
        public ReactiveCommand<Unit, Unit> StopRefreshDataCommand { get; private set; }
        /// <summary>
        /// 清理推送任务命令
        /// </summary>
        public ReactiveCommand<Unit, Unit> ClearPushJobsCommand { get; private set; }

        /// <summary>
        /// 窗口大小改变命令
        /// </summary>
        public ReactiveCommand<Unit, Unit> SizeChangedCommand { get; private set; }
        /// <summary>
        /// 按下键命令（参数：步长）
        /// </summary>
        public ReactiveCommand<int, Unit> KeyDownCommand { get; private set; }
        /// <summary>
        /// 拉起键命令（参数：步长）
        /// </summary>
        public ReactiveCommand<int, Unit> KeyUpCommand { get; private set; }
        /// <summary>
        /// 更新数据到最新的命令
        /// </summary>
        public ReactiveCommand<Unit, Unit> UpdateLatestDataCommand { get; private set; }
        
        /// <summary>
        /// Wires each command to its handler. No data is loaded until StartRefreshDataCommand sets
        /// _isShow, or until Security is assigned after that.
        /// </summary>
        public FuturesTradeHistoryWidgetViewModule()
        {
            MarketChangedCommand = ReactiveCommand.Create<string>(MarketChanged);
            ClearPushJobsCommand = ReactiveCommand.Create(ClearPushJobs);
            SizeChangedCommand = ReactiveCommand.Create(SizeChanged);
            KeyDownCommand = ReactiveCommand.Create<int>(KeyDown);
            KeyUpCommand = ReactiveCommand.Create<int>(KeyUp);
            UpdateLatestDataCommand = ReactiveCommand.Create(UpdateLatestData);
            StopRefreshDataCommand = ReactiveCommand.Create(StopRefreshDataHandle);
            StartRefreshDataCommand = ReactiveCommand.Create(StartRefreshDataHandle);
        }
        /// <summary>
        /// 市场改变（命令）
        /// </summary>
        /// <param name="market"></param>
        public void MarketChanged(string market)
        {
            // Data is reloaded only when a valid contract is set, its market text contains the
            // given market, and the widget is showing.
            if (!Security.IsNullOrBad(_security) && Security.Market.ToString().IndexOf(market) >= 0 && _isShow)
            {
                RequestData();
            }
        }
        /// <summary>
        /// 请求数据
        /// </summary>
        public async Task RequestData()
        {
            // Nothing is done without a valid contract, a positive row count and a visible widget.
            // All three are needed for the request and for the drawing that follows it.
            if (Security.IsNullOrBad(Security) || ViewStepLength <= 0 || !_isShow)
            {
                return;
            }
            // Old subscriptions are stopped first, so pushes for a previous contract no longer
            // reach the cache.
            this.StopPush();

            // 数字期货、期权昨收盘使用昨结算
            if ((Security.Market.IsFutureOrSpot() || Security.Market.IsOption()) && !_fields.Contains(QuoteFields.pre_settlement))
            {
                // The pre_settlement field is added when the market is futures, spot or options
                // and the list lacks it.
                _fields.Add(QuoteFields.pre_settlement);
            }
            else if (!(Security.Market.IsFutureOrSpot() || Security.Market.IsOption()) && _fields.Contains(QuoteFields.pre_settlement))
            {
                // For other markets the field is removed if the list already has it.
                _fields.Remove(QuoteFields.pre_settlement);
            } 
            
            // Waits for the realtime snapshot. If the reply has no entry for the current contract,
            // the method returns early and _preClose keeps its old value.
            var rspv2 = await DataCenter.Current.RequestRealtimeV2(Security, _fields);
            var reply = new RealtimeReplyData(rspv2);
            if (!reply.data.ContainsKey(_security))
            {
                return;
            }
            var dic = reply.data[_security];

            // _preClose is only refreshed when prev_close is present. For futures, spot and
            // options a non-NaN pre_settlement then replaces it, so those rows are coloured
            // against settlement.
            if (dic.TryGetValue(QuoteFields.prev_close, out _))
            {
                _preClose = dic[QuoteFields.prev_close].ValueAsDouble();
                if ((Security.Market.IsFutureOrSpot() || Security.Market.IsOption()) && dic.ContainsKey(QuoteFields.pre_settlement))
                {
                    var PreSettlement = dic[QuoteFields.pre_settlement].ValueAsDouble();

                    if (!double.IsNaN(PreSettlement))
                    {
                        _preClose = PreSettlement;
                    }
                }
            }

            var sesstionSecurity = Security;

            // When no session times are stored for the contract, today's time info is fetched and
            // saved, so later lookups of the session find it.
            DateTime[] sessions = TimeZoneMarketInfoService.Instance.GetSession(sesstionSecurity);
            if (sessions.Length == 0)
            {
                // 去请求交易时段，保存使用
                var timeInfoV2 = await DataCenter.Current.RequestTodayTimeInfoV2(sesstionSecurity);
                string replyString = timeInfoV2.AsString();
                TimeZoneMarketInfoService.Instance.SaveData(sesstionSecurity, replyString);
            }

            // This call reloads the cache and subscribes to pushes. UpdateLatestData then scrolls
            // to the newest rows.
            await RequestTransactionHistoryData(ViewStepLength);

            UpdateLatestData();
        }
        /// <summary>
        /// 清空推送任务
        /// </summary>
        public void ClearPushJobs()
        {
            // Same as StopPush, except that IsShowTip is left unchanged.
            _pushJobs.Stop();
            _pushJobs.Clear();
        }

        #region ---------------- Private Methods -----------

        /// <summary>
        /// 窗口大小改变
        /// </summary>
        public void SizeChanged()
        {
            // Rows cannot be sized without column headers, so the method stops here.
            if (PrivotecDataGridHeaders == null || !PrivotecDataGridHeaders.Any())
                return;

            // The row count is grown or shrunk to match ViewStepLength, which ShowDataToView
            // relies on when it writes _virtualTable[i].
            while (VirtualTable.Count < ViewStepLength)
            {
                var row = new SecurityGridRow<DateTime>(PrivotecDataGridHeaders.Count);
                VirtualTable.Add(row);
            }

            while (VirtualTable.Count > ViewStepLength)
            {
                VirtualTable.RemoveAt(VirtualTable.Count - 1);
            }

            // If the cache cannot fill the resized view, a full reload is done. Otherwise the view
            // jumps to the newest trades.
            if (_dataCaches.Count < ViewStepLength)
            {
                RequestData();
            }
            else
            {

                UpdateLatestData();
            }

        }
       
        /// <summary>
        /// 按键下按
        /// </summary>
        /// <param name="stepLength"></param>
        public void KeyDown(int stepLength)
        {
            // The view scrolls only when the cursor is on the last visible row. The BeginIndex
            // setter stops it at Maximum.
            if (SelectionIndex >= ViewStepLength - 1)
            {
                BeginIndex += stepLength;
            }
        }

        /// <summary>
        /// 按键上拉起
        /// </summary>
        /// <param name="stepLength"></param>
        public async void KeyUp(int stepLength)
        {
            // Scrolling up by stepLength would pass the start of the cache, so earlier trades must
            // be fetched.
            bool isNeedRequest = BeginIndex - stepLength < 0;
            if (SelectionIndex == 0 && !isNeedRequest)
            {
                BeginIndex -= stepLength;
            }
            else if (isNeedRequest && _dataCaches.Count >= ViewStepLength)
            {
                // Example: with a 20-row view and BeginIndex 3, 17 rows are fetched. Two extra are
                // requested because the reply is trimmed at both ends.
                var reqCount = ViewStepLength - BeginIndex;
                // The request uses the oldest cached Time as its anchor.
                var rspV2 = await DataCenter.Current.RequestTradeHistoryV2(Security, _dataCaches.FirstOrDefault().Time,reqCount + 2, _tradeFields);
                var replyData = await System.Threading.Tasks.Task.Run(() => new TradeHistoryReplyData(rspV2));
                
                // The reply is ignored if the contract changed while the request was running.
                if (!replyData.security.Equals(Security))
                    return;

                var replyDataCount = replyData.data.Count;
                if (replyDataCount > 2)
                {
                    // The first and last items of the reply are dropped. Only replies with more
                    // than two items get here, so at least one trade remains.
                    replyData.data.RemoveAt(0);
                    replyData.data.RemoveAt(replyData.data.Count - 1);
                    var countBefore = _dataCaches.Count;
                    DoHistoryData(replyData);
                    // Maximum is refreshed first so that the BeginIndex clamp below uses the
                    // larger cache.
                    Maximum = _dataCaches.Count - ViewStepLength;
                    // The re-sort moves the fetched trades to the front. Continuing the example
                    // with all 17 kept: 3 + 17 - 5 = 15, which is five rows above where the view
                    // was.
                    BeginIndex = BeginIndex + (_dataCaches.Count - countBefore) - stepLength;
                }
                else if (BeginIndex > 0)
                {
                    // With nothing earlier to load, the view snaps to the top of the cache.
                    BeginIndex = 0;
                }
            }
        }

        /// <summary>
        /// 开始刷新数据
        /// </summary>
        public void StartRefreshDataHandle()
        {
            // _isShow gates RequestData and MarketChanged, so it must be set before the request.
            _isShow = true;
            RequestData();
        }

        /// <summary>
        /// 停止刷新数据
        /// </summary>
        public void StopRefreshDataHandle()
        {
            // Clearing _isShow makes later size, market or contract changes skip their requests
            // until the widget is started again.
            _isShow = false;
            StopPush();
        }

        /// <summary>
        /// 停止推送
        /// </summary>
        public void StopPush()
        {
            // Hides the "new data" tip, because no pushes will arrive after the jobs stop.
            IsShowTip = false;

            _pushJobs?.Stop();
            _pushJobs?.Clear();
        }
        /// <summary>
        /// 请求配置周期的数据
        /// </summary>
        /// <param name="RequestCount"></param>
        /// <returns></returns>
        private async Task RequestTransactionHistoryData(int RequestCount)
        {

            // Fetches the latest RequestCount trades, with a start value of 0.
            var rspV2 = await DataCenter.Current.RequestTradeHistoryV2(Security, 0, RequestCount, _tradeFields);

            // The reply is parsed on a thread-pool thread. The code check below drops replies that
            // finish after the contract has changed.
            var replyData = await Task.Run(() => new TradeHistoryReplyData(rspV2));
            if (!replyData.security.Equals(_security))
            {
                return;
            }

            // The old cache is cleared only once a matching reply is in hand. Setting BeginIndex
            // to 0 redraws the grid as blank rows.
            ClearDataAndView();

            DoHistoryData(replyData);
           
            //请求推送数据
            var job = DataCenter.Current.SubscribeTradeHistoryV2(Security, _tradeFields);
            // Pushes go to HistoryPushJobr_Pushed. The job is stored so StopPush can end it.
            job.Pushed += HistoryPushJobr_Pushed;
            _pushJobs.Add(job);
        }

        /// <summary>
        /// 处理历史数据
        /// </summary>
        /// <param name="reply"></param>
        public void DoHistoryData(TradeHistoryReplyData reply)
        {
            // Null replies are ignored, so a failed fetch leaves the cache as it is.
            if (reply == null || reply.data == null) return;

            //处理数据
            foreach (var item in reply.data)
            {
                AnalyzeData(item);
            }

            // AnalyzeData appends to the end, so earlier trades fetched in KeyUp would sit after
            // the newer ones. Re-sorting by Time restores oldest-first order.
            _dataCaches = new ConcurrentQueue<FuturesHistoryData>(_dataCaches.OrderBy(c => c.Time));            
        }

        /// <summary>
        /// 订阅推送数据
        /// </summary>
        /// <param name="pushjob"></param>
        /// <param name="data_response"></param>
        private void HistoryPushJobr_Pushed(DataPushJob pushjob, DataResponse data_response)
        {
            // A push that is not a DataResponseV2 reaches the parser as null.
            var pushdata = new TradeHistoryReplyData(data_response as DataResponseV2);
            DoneSubscribeData(pushdata);
        }

        /// <summary>
        /// 处理推送数据
        /// </summary>
        /// <param name="pushdata"></param>
        private void DoneSubscribeData(TradeHistoryReplyData pushdata)
        {
            //1、数据格式校验
            if (Security.IsNullOrBad(pushdata.security) || !pushdata.security.Equals(_security))
            {
                return;
            }
            //处理数据
            foreach (var item in pushdata.data)
            {
                // Pushed trades are appended without re-sorting, so the cache depends on pushes
                // arriving in time order.
                AnalyzeData(item);
            }
            //处理数据
            if (BeginIndex < Maximum)
            {
                // If the user has scrolled back (BeginIndex below Maximum), the view stays where
                // it is, the scroll range grows and a tip is shown. Example: 100 cached trades and
                // 20 rows give Maximum 80; at BeginIndex 80 the view follows new data instead.
                Maximum = _dataCaches.Count - ViewStepLength;
                IsShowTip = true;
            }
            else {
                UpdateLatestData();
            }
        }

        /// <summary>
        /// 解析数据
        /// </summary>
        /// <param name="item"></param>
        private bool AnalyzeData(TradeHistoryReplyDataItem item)
        {
            try
            {
                // Time is the raw trade time used for ordering and paging. DisplayTime is shifted
                // for the clock shown in the grid.
                var time = item.date_time;
                FieldValue latest = FieldValue.bad_value;
                FieldValue latestTransactionVolume = FieldValue.bad_value;
                FieldValue volclass = FieldValue.bad_value;
                FieldValue positionIncrease = FieldValue.bad_value;

                // Fields missing from the item stay as FieldValue.bad_value before conversion to
                // double.
                item.values.TryGetValue(QuoteFields.latest, out latest);
                item.values.TryGetValue(QuoteFields.latest_transaction_volume, out latestTransactionVolume);
                item.values.TryGetValue(QuoteFields.volclass, out volclass);
                item.values.TryGetValue(QuoteFields.position_increase, out positionIncrease);

                var timeArg = FetchHelper.GetTimeConvertArg(Security);

                // The shift in hours is the target zone's offset (with its daylight hour) minus
                // the source zone's offset (with its daylight hour), each written as
                // -seconds/3600. Example: TimeZoneConvert -28800, TimeZone 0 and no daylight time
                // give 8 - 0 = 8 hours.
                var conver = -timeArg.TimeZoneConvert / 3600 + (timeArg.IsDayLightConvert ? 1 : 0) -
                             (-timeArg.TimeZone / 3600 + (timeArg.IsDayLight ? 1 : 0));


                var data = new FuturesHistoryData()
                {
                    DisplayTime = time.AddHours(conver),
                    Time = time,
                    Latest = latest.ValueAsDouble(),
                    LatestTransactionVolume = latestTransactionVolume.ValueAsDouble(),
                    Volclass = volclass.ValueAsDouble(),
                    PositionIncrease = positionIncrease.ValueAsDouble(),
                };
                //20180509 数字期货有时候持仓增量推送空数据，此时将上一次的值作为当前值
                if (data.PositionIncrease == double.MinValue && _dataCaches.Count > 0)
                {
                    // When the increase comes back as double.MinValue, the newest cached record's
                    // increase is reused. That record is the last in the queue.
                    data.PositionIncrease = _dataCaches.ElementAtOrDefault(_dataCaches.Count - 1).PositionIncrease;
                }
                //2022-12-22：小组件分时成交没有现手数据的展示空数据
                if (double.IsNaN(data.LatestTransactionVolume) && Security.Market.IsNotOneOf(Markets.PreciousMetal))
                {
                    // Trades with no volume are dropped, except in the precious-metal market,
                    // where they are kept.
                    return false;
                }
                _dataCaches.Enqueue(data);
                return true;
            }
            catch
            {
                // Any parse failure skips only that trade. The rest of the batch is still
                // processed.
                return false;
            }

        }

        /// <summary>
        /// 清空和重置数据
        /// </summary>
        private void ClearDataAndView()
        {
            _dataCaches.Clear();
            // Setting BeginIndex redraws the now-empty window.
            BeginIndex = 0;
            
        }

        /// <summary>
        /// 更新数据到最后
        /// </summary>
        private void UpdateLatestData()
        {
            IsShowTip = false;
            // Maximum must be set before BeginIndex, or the clamp would use the old limit and stop
            // short of the newest rows. Example: 57 trades and 20 rows give 37 for both.
            Maximum = _dataCaches.Count - ViewStepLength;
            BeginIndex = _dataCaches.Count - ViewStepLength;
        }

        /// <summary>
        /// 从序号开始显示数据
        /// </summary>
        /// <param name="nBeginIndex"></param>
        private void ShowDataToView(int nBeginIndex)
        {
            // Fills every visible row. Rows beyond the end of the cache are blanked, so a short
            // cache shows empty lines at the bottom.
            for (int i = 0; i < ViewStepLength; i++)
            {
                FuturesHistoryData showItem = null;

                var nIndex = nBeginIndex + i;
                if (nIndex < _dataCaches.Count )
                {
                    //设置数据值
                    showItem = _dataCaches.ElementAtOrDefault(nIndex);
                    // Row identity is the raw trade time, not the shifted DisplayTime.
                    _virtualTable[i].Identity = showItem.Time;
                    //成交价
                    double latest = showItem.Latest;
                    //内外盘性质，5：外盘，1：内盘
                    int volClass = (int)showItem.Volclass;
                    //现手
                    double latestTransactionVolume = showItem.LatestTransactionVolume;
                    //增仓
                    double positionIncrease = showItem.PositionIncrease;
                    //开平
                    string OpenClose = string.Empty;
                    string positionIncreaseColor = BrushKeys.DataUnchanged;
                    // The 增仓 column text is built from positionIncrease as a whole number. Only
                    // the sign prefix is added below.
                    string latestTransactionVolumeStr = positionIncrease.ToString("F0");
                    bool latestTransactionVolumeColor = false;
                    string LatestTransactionVolumeColor = BrushKeys.DataUnchanged;
                    // Volclass 5 sets the volume cell to the rise brush and marks the trade as
                    // buyer-side. 1 sets the fall brush. Any other value keeps the neutral brush
                    // and counts as the 1 side for the labels below.
                    if (volClass == 5)
                    {
                        //外盘
                        LatestTransactionVolumeColor = BrushKeys.DataRise;
                        latestTransactionVolumeColor = true;
                    }
                    else if (volClass == 1)
                    {
                        //内盘
                        LatestTransactionVolumeColor = BrushKeys.DataFall;
                        latestTransactionVolumeColor = false;
                    }
                    #region 逻辑计算
                    // A positive increase means positions were opened. Example: volume 10 with
                    // increase 10 gives 双开, and volume 10 with increase 4 on the 5 side gives 多开.
                    if (positionIncrease > 0)
                    {
                        latestTransactionVolumeStr = "+" + latestTransactionVolumeStr;
                        positionIncreaseColor = BrushKeys.DataRise;
                        if (latestTransactionVolume != positionIncrease && latestTransactionVolumeColor)
                        {
                            OpenClose = "多开";
                        }
                        if (latestTransactionVolume != positionIncrease && !latestTransactionVolumeColor)
                        {
                            OpenClose = "空开";
                        }
                        if (latestTransactionVolume == positionIncrease)
                        {
                            OpenClose = "双开";
                        }
                    }
                    else if (positionIncrease < 0)
                    {
                        // A negative increase means positions were closed. Example: volume 6 with
                        // increase -6 sums to 0 and gives 双平, and volume 6 with increase -2 on the
                        // 1 side gives 多平.
                        positionIncreaseColor = BrushKeys.DataFall;
                        if (latestTransactionVolume + positionIncrease != 0 && !latestTransactionVolumeColor)
                        {
                            OpenClose = "多平";
                        }
                        if (latestTransactionVolume + positionIncrease != 0 && latestTransactionVolumeColor)
                        {
                            OpenClose = "空平";
                        }
                        if (latestTransactionVolume + positionIncrease == 0)
                        {
                            OpenClose = "双平";
                        }
                    }
                    else
                    {
                        // A zero increase gets a "+" and a 换 label. A NaN increase also ends up
                        // here, because every comparison above is false.
                        latestTransactionVolumeStr = "+" + latestTransactionVolumeStr;
                        if (latestTransactionVolumeColor)
                        {
                            OpenClose = "多换";
                        }
                        else
                        {
                            OpenClose = "空换";
                        }
                    }
                    // NaN is shown as "--". The 换 label chosen above is kept.
                    if (double.IsNaN(positionIncrease))
                    {
                        latestTransactionVolumeStr = "--";
                    }
                    #endregion
                    string latestColor = BrushKeys.DataUnchanged;
                    // Price is coloured against _preClose, which is the previous settlement for
                    // futures, spot and options. Equal prices use the neutral brush.
                    if (latest > _preClose)
                    {
                        latestColor = BrushKeys.DataRise;
                    }
                    else if (latest < _preClose)
                    {
                        latestColor = BrushKeys.DataFall;
                    }
                    //时间
                    SecurityGridCell signCell = CreateCellData(showItem.DisplayTime.ToString("HH:mm:ss"),BrushKeys.C2);
                    //成交价
                    SecurityGridCell volCell = CreateCellData(latest.ToString("F" + collection_profile.GetCodeDecimal(Security)), latestColor);
                    //现手
                    SecurityGridCell hvpoolVolCell = CreateCellData(latestTransactionVolume.ToString("F0"), LatestTransactionVolumeColor);
                    //增仓
                    SecurityGridCell hvPerformVolCell = CreateCellData(latestTransactionVolumeStr, positionIncreaseColor);
                    //开平
                    SecurityGridCell OpenCloseCell = CreateCellData(OpenClose, BrushKeys.DataFieldValue);

                    //设置数据值
                    _virtualTable[i].SecurityDataGridColumns[0] = signCell;
                    _virtualTable[i].SecurityDataGridColumns[1] = volCell;
                    _virtualTable[i].SecurityDataGridColumns[2] = hvpoolVolCell;
                    _virtualTable[i].SecurityDataGridColumns[3] = hvPerformVolCell;
                    _virtualTable[i].SecurityDataGridColumns[4] = OpenCloseCell;
                }
                else
                {
                    // Rows past the data are blanked so that old cells do not remain visible after
                    // a scroll or reload.
                    _virtualTable[i].SecurityDataGridColumns[0] =CreateCellData(string.Empty, BrushKeys.C2);
                    _virtualTable[i].SecurityDataGridColumns[1] = CreateCellData(string.Empty, BrushKeys.C2);
                    _virtualTable[i].SecurityDataGridColumns[2] = CreateCellData(string.Empty, BrushKeys.C2);
                    _virtualTable[i].SecurityDataGridColumns[3] = CreateCellData(string.Empty, BrushKeys.C2);
                    _virtualTable[i].SecurityDataGridColumns[4] = CreateCellData(string.Empty, BrushKeys.C2);
                }
            }
        }

        /// <summary>
        /// 创建cell
        /// </summary>
        /// <param name="TextValue"></param>
        /// <param name="BrushKey"></param>
        /// <returns></returns>
        private SecurityGridCell CreateCellData(string TextValue, string BrushKey)
        {
            var cell = new SecurityGridCell();
            cell.FieldValue = TextValue;
            // The brush comes from the theme dictionary by key, so every key passed in must exist
            // in PrivotecTheme.Brushes.
            cell.Foreground = PrivotecTheme.Brushes[BrushKey] as Avalonia.Media.Brush;
            return cell;
        }

        #endregion

        #region ---------------- private Fields --------------
        private int _selectionIndex = 0;
        private int _beginIndex = 0;
        /// <summary>
        /// Reference price for the price colours. It is only updated when the snapshot includes
        /// prev_close.
        /// </summary>
        private double _preClose = 0;
        private bool _isShowTip = false;
        /// <summary>
        /// Set by StartRefreshDataHandle and cleared by StopRefreshDataHandle. Requests are skipped
        /// while it is false.
        /// </summary>
        private bool _isShow = false;
        private readonly PrivotecObservableCollection<SecurityGridRow<DateTime>> _virtualTable = new PrivotecObservableCollection<SecurityGridRow<DateTime>>();
        private Security _security;
        /// <summary>
        /// Fields for the realtime snapshot. RequestData adds or removes pre_settlement in place
        /// depending on the market.
        /// </summary>
        private List<QuoteField> _fields = new List<QuoteField> { QuoteFields.prev_close };

        /// <summary>
        /// Fields requested for both the history fetches and the push subscription.
        /// </summary>
        private readonly QuoteField[] _tradeFields = new[] {
            QuoteFields.date_time,//时间
            QuoteFields.latest,//成交
            QuoteFields.volclass,  //盘口性质
            QuoteFields.latest_transaction_volume,//现手
            QuoteFields.position_increase,//增仓
            QuoteFields.transaction_count,//成交笔数
        };
        #endregion
    }
    /// <summary>
    /// One parsed trade held in the cache. Time orders the rows and anchors paging requests, while
    /// DisplayTime is only for display.
    /// </summary>
    public class FuturesHistoryData
    {
        public DateTime DisplayTime { set; get; }

        public DateTime Time { set; get; }

        public double Latest { set; get; }

        /// <summary>
        /// Read as an integer in ShowDataToView, where 5 and 1 select the two trade sides.
        /// </summary>
        public double Volclass { set; get; }

        /// <summary>
        /// 现手
        /// </summary>
        public double LatestTransactionVolume { set; get; }

        /// <summary>
        /// 增仓
        /// </summary>
        public double PositionIncrease { set; get; }

        public double QZXCCBHL { set; get; }

        public double QZXCJL { set; get; }
    }
}
