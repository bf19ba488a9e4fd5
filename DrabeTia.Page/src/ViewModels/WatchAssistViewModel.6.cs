/*
 * Keeps a scrollable feed of short-term market events for three sources: the whole market, the
 * user's self-selected stocks, or the currently selected security. Viewport bounds fix how many
 * rows and columns fit on screen. A play or reload fetches twice that many events through a single
 * guarded request, fills the cache for the active filter, then moves the view to the newest screen
 * and starts live push subscriptions. Pushed events are appended to every matching cache under a
 * lock. Each write to FirstIndex picks the active cache, bounds the index and redraws the visible
 * window.
 */
using Avalonia;
using Avalonia.Threading;
using DynamicData;
using Privotec;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.SelfStock.Common.Domain.Args;
using DrabeTia.Glue;
using DrabeTia.Page.Controller;
using DrabeTia.Widgets;
using DrabeTia.Widgets.Privotec.Extensions;
using ReactiveUI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;

namespace DrabeTia.Page.ViewModels
{
    public partial class WatchAssistViewModel : ViewModelBase
    {
        /// <summary>
        /// 单行高度最小值
        /// </summary>
        private const float LINE_MIN_HEIGHT = 20f;
        /// <summary>
        /// 单行宽度最小值
        /// </summary>
        private const float LINE_MIN_WIDTH = 253f;
        /// <summary>
        /// Fixed integer IDs held as a read-only list; the code below does not read them.
        /// </summary>
        private readonly List<int> _volumeIdList = new List<int> {
            1074269398,
            1074269399,
            592572,
            592573,
            592574,
            592575,
            133990,
            133991,
            133794,
            133795,
            133796,
            133797,
            //老的放量
            133996,
            133998,
            133997,
            133998,
            133994,
            133995,
        };
        /// <summary>
        /// 涨跌幅占比
        /// </summary>
        private readonly List<double> _scale = new List<double> { 1.5, 3, 4.5, 6, 7.5, 9, 10.5 };
        /// <summary>
        /// 急速拉升的ID
        /// </summary>
        private readonly List<string> _riseQuicklyId = new List<string>()
        {
            "1074269404",//老ID
            "1074269423",//5
            "1074269424",//10
            "1074269425",//15
            "1074269426",//20
            "1074269427",//25
        };
        /// <summary>
        /// 急速跳水的ID
        /// </summary>
        private readonly List<string> _fallQuicklyId = new List<string>()
        {
             "1074269405",//老ID
            "1074269428",//5
            "1074269429",//10
            "1074269430",//15
            "1074269431",//20
            "1074269432",//25
        };

        /// <summary>
        /// Serializes the AddRange calls that push handling makes on the cache lists.
        /// </summary>
        private readonly object _lock = new object();
        private WatchAssistDisplayFilter _displayFilter;
        private ObservableCollection<WatchAssistDisplayItemData> _displayWatchAssistList = new ObservableCollection<WatchAssistDisplayItemData>();
        private double _viewportHeight;
        private double _viewportWidth;
        /// <summary>
        /// Rows times columns that fit in the viewport. It stays 0 until bounds arrive, which keeps
        /// StartRefreshDataHandler from doing anything.
        /// </summary>
        private int _displayCount;
        private double _lineActualHeight;
        private double _lineActualWidth;
        /// <summary>
        /// Index into the active cache of the first visible item. It is written only through the
        /// FirstIndex setter, which bounds it and redraws.
        /// </summary>
        private int _firstIndex;

        /// <summary>
        /// Receives every filtered pushed item together with the all-market cache. It is cleared
        /// only on a config refresh.
        /// </summary>
        private readonly List<WatchAssistItemData> _cacheWatchAssistList = new List<WatchAssistItemData>();

        /// <summary>
        /// One cache per DisplayFilter value. FirstIndex and paging read whichever matches the
        /// active filter, and each can be cleared on its own when its source changes.
        /// </summary>
        private readonly List<WatchAssistItemData> _cacheAllMarketList = new List<WatchAssistItemData>();
        private readonly List<WatchAssistItemData> _cacheSelfStockList = new List<WatchAssistItemData>();
        private readonly List<WatchAssistItemData> _cacheCurrentSecurityList = new List<WatchAssistItemData>();

        /// <summary>
        /// Live push jobs for the two index markets, kept so StopSubscribe can stop and then forget
        /// them before new ones are made.
        /// </summary>
        private readonly List<DataPushJob> _pushJobSHList = new List<DataPushJob>();
        private readonly List<DataPushJob> _pushJobSZList = new List<DataPushJob>();

        private bool _changeAmoutOrHand = false;
        /// <summary>
        /// Zero when no request is running and 1 while DoRequest holds it, swapped atomically with
        /// Interlocked.Exchange.
        /// </summary>
        private int _requestLock;
        private Security _currentSelectedSecurity;

        /// <summary>
        /// Wraps each handler in a ReactiveCommand for view binding and listens for self-stock and
        /// current-security changes on the shared MainController.
        /// </summary>
        public WatchAssistViewModel()
        {
            StartRefreshDataCommand = ReactiveCommand.Create(StartRefreshDataHandler);
            StopRefreshDataCommand = ReactiveCommand.Create(StopRefreshDataHandler);
            BoundsChangedCommand = ReactiveCommand.Create<Rect>(BoundsChangedHandler);
            PlayedCommand = ReactiveCommand.Create(PlayedHandle);
            PausedCommand = ReactiveCommand.Create(PausedHandle);
            PageUpCommand = ReactiveCommand.Create<int>(PageUpHandle);
            PageDownCommand = ReactiveCommand.Create<int>(PageDownHandle);
            RefreshWatchAssisConfigCommand = ReactiveCommand.Create(RefreshWatchAssistConfigHandle);
            MainController.Instance.SelfStock.SelfStockChanged += SelfStock_SelfStockChanged;
            MainController.Instance.MainViewModel.CurrentSecurityChangedEvent += MainViewModel_CurrentSecurityChangedEvent;
        }

        private void SelfStock_SelfStockChanged(object sender, SelfStockChangedEventArgs args)
        {
            // Drops the stale self-stock cache so the next request rebuilds it. A reload starts
            // only when that filter is showing; other filters keep their caches.
            _cacheSelfStockList.Clear();
            if (DisplayFilter == WatchAssistDisplayFilter.SelfStock)
            {
                PlayedHandle();
            }
        }

        public ReactiveCommand<Unit,Unit> StartRefreshDataCommand { get; private set; }

        public ReactiveCommand<Unit,Unit> StopRefreshDataCommand { get; private set; }

        public ReactiveCommand<Rect, Unit> BoundsChangedCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> PlayedCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> PausedCommand { get; private set; }

        public ReactiveCommand<int,Unit> PageUpCommand { get; private set; }

        public ReactiveCommand<int, Unit> PageDownCommand { get; private set; }

        public ReactiveCommand<Unit,Unit> RefreshWatchAssisConfigCommand { get; private set; }

        private void MainViewModel_CurrentSecurityChangedEvent(Security currentSecurity)
        {
            CurrentSelectedSecurity = currentSecurity;
        }

        /// <summary>
        /// Does nothing until BoundsChangedHandler has produced a nonzero display count, so no
        /// request is sized for an empty screen.
        /// </summary>
        public async void StartRefreshDataHandler()
        {
            if (_displayCount == 0)
            {
                return;
            }

            PlayedHandle();
        }

        public void StopRefreshDataHandler()
        {
            StopSubscribe();
        }

        /// <summary>
        /// Example: bounds 600 wide by 205 high give row = floor(205/20) = 10 and column =
        /// floor(600/253) = 2. Each line is then 300 wide and 20 items are shown. Any width under
        /// 253 still yields one column because of Math.Max, but a height under 20 gives 0 rows and
        /// a display count of 0, and PlayedHandle still runs.
        /// </summary>
        public void BoundsChangedHandler(Rect bounds)
        {
            _viewportHeight = bounds.Height;
            _viewportWidth = bounds.Width;

            var row = (int)Math.Floor(_viewportHeight / LINE_MIN_HEIGHT);
            var column = Math.Max(1, (int)Math.Floor(_viewportWidth / LINE_MIN_WIDTH));
            LineActualHeight = LINE_MIN_HEIGHT;
            LineActualWidth = _viewportWidth / column;
            _displayCount = row * column;
            PlayedHandle();
        }

        /// <summary>
        /// Loads twice the display count so one screen of older events sits above the visible one.
        /// </summary>
        public async void PlayedHandle()
        {
            var flag = await DoRequest(_displayCount * 2);
            // False means another request was running or the config was empty, so neither the
            // position nor the subscriptions change.
            if (!flag)
            {
                return;
            }
            // Queued at SystemIdle so it runs after pending UI work. Example: 40 cached items with
            // 20 shown asks for index 20, the last full screen.
            Dispatcher.UIThread.InvokeAsync(() => FirstIndex = GetCurrentDataCount() - _displayCount, DispatcherPriority.SystemIdle);
            //定制推送
            SubscribeWatchAssistData();
        }

        public void PausedHandle()
        {
            StopSubscribe();
        }

        /// <summary>
        /// Scrolls toward older events. When the move would pass the start of the cache, it fetches
        /// older data first and keeps the view anchored on the item that was on top.
        /// </summary>
        public async void PageUpHandle(int scrollCount)
        {
            var dataList = GetCurrentDataList();
            if (dataList == null)
            {
                return;
            }

            if (FirstIndex < scrollCount)
            {
                WatchAssistItemData firstItem;
                // If FirstIndex is past the end of the list, the first item is used as the anchor
                // instead.
                if (dataList.Count - 1 < FirstIndex)
                {
                    firstItem = dataList.FirstOrDefault();
                }
                else
                {
                    firstItem = dataList[FirstIndex];
                }

                if (firstItem == null)
                {
                    return;
                }

                // Requests scrollCount events before the anchor's timestamp. The result is not
                // checked, so a skipped request leaves the list as it was and the index below is
                // worked out from that unchanged list.
                await DoRequest(scrollCount, firstItem.TimeStamp);

                var dataList2 = GetCurrentDataList();
                if (dataList2 == null)
                {
                    return;
                }

                // The anchor's index moves by however many items landed before it. Example: anchor
                // at 3 and five older items inserted ahead of it gives index 8 and a new
                // FirstIndex of 8 - 5 = 3.
                var oldIndex = dataList2.IndexOf(firstItem);
                Dispatcher.UIThread.InvokeAsync(() => FirstIndex = oldIndex - scrollCount, DispatcherPriority.SystemIdle);
            }
            else
            {
                FirstIndex = FirstIndex - scrollCount;
            }
        }

        /// <summary>
        /// Scrolls toward newer events without fetching.
        /// </summary>
        public void PageDownHandle(int scrollCount)
        {
            var dataList = GetCurrentDataList();
            if (dataList == null)
            {
                return;
            }

            // Example: 50 cached items with 20 shown, FirstIndex 25 and scrollCount 30 give 55,
            // which is past the end, so the view jumps to 50 - 20 = 30, the last full screen.
            if (FirstIndex + scrollCount < dataList.Count)
            {
                FirstIndex = FirstIndex + scrollCount;
            }
            else
            {
                FirstIndex = GetCurrentDataCount() - _displayCount;
            }
        }

        /// <summary>
        /// Empties every cache and replaces the bound collection so the view drops old rows, then
        /// reloads with the config read fresh inside DoRequest.
        /// </summary>
        public void RefreshWatchAssistConfigHandle()
        {
            _cacheWatchAssistList.Clear();
            _cacheAllMarketList.Clear();
            _cacheSelfStockList.Clear();
            _cacheCurrentSecurityList.Clear();
            DisplayWatchAssistList = new ObservableCollection<WatchAssistDisplayItemData>();
            PlayedHandle();
        }

        //数据源
        public WatchAssistDisplayFilter DisplayFilter
        {
            get => _displayFilter;
            set => this.RaiseAndSetIfChanged(ref _displayFilter, value);
        }
        /// <summary>
        /// 当前显示的短线精灵
        /// </summary>
        public ObservableCollection<WatchAssistDisplayItemData> DisplayWatchAssistList
        {
            get => _displayWatchAssistList;
            set => this.RaiseAndSetIfChanged(ref _displayWatchAssistList, value);
        }
        /// <summary>
        /// 单行高度
        /// </summary>
        public double LineActualHeight
        {
            get => _lineActualHeight;
            set => this.RaiseAndSetIfChanged(ref _lineActualHeight, value);
        }
        /// <summary>
        /// 单行宽度
        /// </summary>
        public double LineActualWidth
        {
            get => _lineActualWidth;
            set => this.RaiseAndSetIfChanged(ref _lineActualWidth, value);
        }
        /// <summary>
        /// 第一个短线精灵的下标
        /// </summary>
        public int FirstIndex
        {
            get => _firstIndex;
            // There is no change check: each assignment, even with the same value, runs
            // GetFirstIndex on the active cache's count and redraws through ShowDataView. For a
            // DisplayFilter value outside the three cases, nothing is stored or redrawn.
            set
            {
                switch (DisplayFilter)
                {
                    case WatchAssistDisplayFilter.AllMarket:
                        _firstIndex = GetFirstIndex(value, _cacheAllMarketList.Count, _displayCount);
                        ShowDataView(_firstIndex, _cacheAllMarketList);
                        break;
                    case WatchAssistDisplayFilter.SelfStock:
                        _firstIndex = GetFirstIndex(value, _cacheSelfStockList.Count, _displayCount);
                        ShowDataView(_firstIndex, _cacheSelfStockList);
                        break;
                    case WatchAssistDisplayFilter.CurrentStock:
                        _firstIndex = GetFirstIndex(value, _cacheCurrentSecurityList.Count, _displayCount);
                        ShowDataView(_firstIndex, _cacheCurrentSecurityList);
                        break;
                }
            }
        }

        public bool ChangeAmoutOrHand { get => _changeAmoutOrHand; set => this.RaiseAndSetIfChanged(ref _changeAmoutOrHand, value); }
        public Security CurrentSelectedSecurity
        {
            get
            {
                return _currentSelectedSecurity;
            }
            set
            {
                // Setting the same security again is ignored. A new one clears only the
                // current-security cache, and a reload starts only if that filter is showing.
                if (_currentSelectedSecurity == value)
                {
                    return;
                }

                _currentSelectedSecurity = value;
                _cacheCurrentSecurityList.Clear();
                if (DisplayFilter == WatchAssistDisplayFilter.CurrentStock)
                {
                    PlayedHandle();
                }
            }
        }

        /// <summary>
        /// 请求短线精灵数据
        /// </summary>
        private async Task<bool> DoRequest(int count, long? timeStamp = null)
        {
            // only one thread could run now
            if (Interlocked.Exchange(ref _requestLock, 1) != 0)
            {
                return false;
            }
            try
            {
                var config = GetWatchAssistConfig();
                // An empty config returns false, and the finally block still releases the lock.
                if (config.Count == 0)
                {
                    return false;
                }

                switch (DisplayFilter)
                {
                    case WatchAssistDisplayFilter.AllMarket:
                        // The two index markets are requested one after the other with no code
                        // filter, each adding its events to the caches.
                        await RequestWatchAssistData(Markets.ShanghaiIndex, count, timeStamp, null, config);
                        await RequestWatchAssistData(Markets.ShenzhenIndex, count, timeStamp, null, config);
                        break;
                    case WatchAssistDisplayFilter.SelfStock:
                        //自选股数据
                        var shCode = new List<Code>();
                        var shCode_ = new List<Code>();
                        var shCode_tf = new List<Code>();
                        var shCode_tf_s = new List<Code>();
                        var shCode_tf_g = new List<Code>();
                        foreach (var security in MainController.Instance.SelfStock.SelfSecuities)
                        {
                            if (Markets.ShanghaiStockA.Equals(security.Market))
                            {
                                shCode.Add(security.Code);
                            }
                            else if (Markets.ShanghaiRisk.Equals(security.Market))
                            {
                                shCode_tf.Add(security.Code);
                            }
                            else if (Markets.StockOff.Equals(security.Market))
                            {
                                shCode_tf_s.Add(security.Code);
                            }
                            else if (Markets.ShenzhenStockA.Equals(security.Market))
                            {
                                shCode_.Add(security.Code);
                            }
                            else if (Markets.QuitArrange.Equals(security.Market))
                            {
                                shCode_tf_g.Add(security.Code);
                            }
                        }
                        // With no matching self-stock codes, no request runs, so the bound list is
                        // replaced with an empty one here.
                        if (!shCode.Any() && !shCode_tf.Any() && !shCode_tf_s.Any() && !shCode_.Any() && !shCode_tf_g.Any())
                        {
                            //自选股为空的时候也要清空下面的数据
                            DisplayWatchAssistList = new ObservableCollection<WatchAssistDisplayItemData>();
                        }
                        if (shCode.Any())
                        {
                            await RequestWatchAssistData(Markets.ShanghaiStockA, count, timeStamp, shCode, config);
                        }
                        if (shCode_tf.Any())
                        {
                            await RequestWatchAssistData(Markets.ShanghaiRisk, count, timeStamp, shCode_tf, config);
                        }
                        if (shCode_.Any())
                        {
                            await RequestWatchAssistData(Markets.ShenzhenStockA, count, timeStamp, shCode_, config);
                        }
                        if (shCode_tf_s.Any())
                        {
                            await RequestWatchAssistData(Markets.StockOff, count, timeStamp, shCode_tf_s, config);
                        }
                        if (shCode_tf_g.Any())
                        {
                            await RequestWatchAssistData(Markets.QuitArrange, count, timeStamp, shCode_tf_g, config);
                        }
                        break;
                    case WatchAssistDisplayFilter.CurrentStock:
                        //当前标的物数据
                        if (CurrentSelectedSecurity != null)
                        {
                            // Passes a null config, unlike the other two filters.
                            await RequestWatchAssistData(CurrentSelectedSecurity.Market, count, timeStamp, new List<Code> { CurrentSelectedSecurity.Code }, null);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, and the method still returns true below,
                // so callers proceed as if the request succeeded.
                Logger.Error($"请求短线精灵数据异常:{ex.ToString()}", true);
            }
            finally
            {
                Interlocked.Exchange(ref _requestLock, 0);
            }
            return true;
        }

        private async Task RequestWatchAssistData(Market market, int count, long? timeStamp, IEnumerable<Code> codes, List<string> config)
        {

            // Converts and caches each returned event in order, then sorts once after the whole
            // batch rather than after each item.
            var watchAssistDataV3 = new WatchAssistDataV3(await DataCenter.Current.RequestShortTermEventsV3Async(market, count, timeStamp, codes, config, "", null));
            foreach (var data in watchAssistDataV3.data)
            {
                CacheWatchAssistData(await CreateWatchAssistItem(data));
            }
            Sort();
        }

        /// <summary>
        /// 定制推送短线精灵
        /// </summary>
        private void SubscribeWatchAssistData()
        {
            // Stopping first means repeated plays never leave more than one job per market
            // running.
            StopSubscribe();
            // 创建定制推送短线精灵数据上海
            var pushJobSH = DataCenter.Current.SubscribeShortTermEventsV3(Markets.ShanghaiIndex, "add");
            pushJobSH.Pushed += PushJob_Pushed;
            _pushJobSHList.Add(pushJobSH);

            // 创建定制推送短线精灵数据深圳
            var pushJobSZ = DataCenter.Current.SubscribeShortTermEventsV3(Markets.ShenzhenIndex, "add");
            pushJobSZ.Pushed += PushJob_Pushed;
            _pushJobSZList.Add(pushJobSZ);
        }
        private void StopSubscribe()
        {
            _pushJobSHList?.Stop();
            _pushJobSZList?.Stop();
            _pushJobSHList?.Clear();
            _pushJobSZList?.Clear();
        }

        private async void PushJob_Pushed(DataPushJob dataPushJob, DataResponse dataResponse)
        {
            // The response is cast with as before wrapping it. Events whose conversion yields null
            // are dropped, and an empty batch changes nothing.
            var watchAssistDataV3 = new WatchAssistDataV3(dataResponse as DataResponseV3);
            var watchAssistItemDataList = new List<WatchAssistItemData>();
            foreach (var data in watchAssistDataV3.data)
            {
                var watchAssistItemData = await CreateWatchAssistItem(data);
                if (watchAssistItemData != null)
                {
                    watchAssistItemDataList.Add(watchAssistItemData);
                }
            }
            if (watchAssistItemDataList.Count > 0)
            {
                UpdateCacheData(watchAssistItemDataList);
            }
        }

        // 更新数据
        private void UpdateCacheData(List<WatchAssistItemData> pushedDataList)
        {
            // 排序 1
            Sort(pushedDataList);

            // 过滤掉不需要显示的指标
            var dataList = FilterPushedDataByConfig(pushedDataList);

            // 更新缓存 1 lock
            lock (_lock)
            {
                _cacheWatchAssistList.AddRange(dataList);
                _cacheAllMarketList.AddRange(dataList);
            }

            // 自选股数据
            var selfDataList = dataList.Where(item => MainController.Instance.SelfStock.Contains(item.Security));
            if (selfDataList.Any())
            {
                lock (_lock)
                {
                    _cacheSelfStockList.AddRange(selfDataList);
                }
            }

            // 当前标的物判断
            var currentDataList = dataList.Where(item => item.Security.Equals(CurrentSelectedSecurity));
            if (currentDataList.Any())
            {
                lock (_lock)
                {
                    _cacheCurrentSecurityList.AddRange(currentDataList);
                }
            }

            // 更新UI
            Dispatcher.UIThread.InvokeAsync(() => FirstIndex = GetCurrentDataCount() - _displayCount, DispatcherPriority.SystemIdle);
        }
    }
}
