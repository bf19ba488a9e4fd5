/*
 * Keeps a paged, scrollable window of short-term market alert items for one of three scopes that
 * DisplayFilter chooses: the whole market, the user's self-selected stocks, or the currently
 * selected security. A bounds change sizes the grid and sets how many items fit on a page.
 * PlayedHandle then fetches twice that many through DoRequest, jumps FirstIndex to the newest page
 * and starts push subscriptions for the Shanghai and Shenzhen index markets. Pushed items are
 * filtered, appended to the shared and per-scope caches, and FirstIndex moves to the last page
 * again. Setting FirstIndex is what redraws, and changes to the watchlist, the current security or
 * the alert configuration clear the affected caches and reload.
 */
using Avalonia;
using Avalonia.Input;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.SelfStock.Common.Domain.Args;
using DrabeTia.Glue;
using DrabeTia.Page.Controller;
using DrabeTia.Util.Inherit;
using ReactiveUI;
using System.Reactive;

namespace DrabeTia.Page.ViewModels
{
    public partial class WatchAssistViewModel : ViewModelBase
    {
        /// <summary>
        /// Fixed row height in pixels; rows never stretch, so the row count is the viewport height
        /// divided by this, rounded down.
        /// </summary>
        private const float LINE_MIN_HEIGHT = 20;
        /// <summary>
        /// Minimum column width in pixels; the column count is the viewport width divided by this,
        /// rounded down, and the spare width is shared out evenly among the columns.
        /// </summary>
        private const float LINE_MIN_WIDTH = 253;

        private readonly List<int> _volumeIdList = new List<int>()
        {
            1074269398, 1074269399, 592572, 592573, 592574, 592575, 133990, 133991, 133794, 133795, 133796
            , 133797, 133996, 133998, 133997, 133998, 133994, 133995
        };

        private readonly List<double> _scale = new List<double>()
        {
            1.5, 3, 4.5, 6, 7.5, 9, 10.5
        };

        private readonly List<string> _riseQuicklyId = new List<string>()
        {
            "1074269404", "1074269423", "1074269424", "1074269425", "1074269426", "1074269427"
        };

        private readonly List<string> _fallQuicklyId = new List<string>()
        {
            "1074269405", "1074269428", "1074269429", "1074269430", "1074269431", "1074269432"
        };

        //请求数据的标记锁，1为正在进行数据请求，0是请求已经完成
        private int _requestLock = 0;

        /// <summary>
        /// Guards the AddRange calls in UpdateCacheData that append pushed items to the cache
        /// lists.
        /// </summary>
        private readonly object _lock = new object();

        /// <summary>
        /// 开始刷新数据
        /// </summary>
        public ReactiveCommand<Unit, Unit> StartRefreshDataCommand
        {
            get;
            private set;
        }
        /// <summary>
        /// 停止监听
        /// </summary>
        public ReactiveCommand<Unit, Unit> StopRefreshDataCommand
        {
            get;
            private set;
        }
        /// <summary>
        /// 监听的矩形变化
        /// </summary>
        public ReactiveCommand<Rect, Unit> BoundsChangedCommand
        {
            get;
            private set;
        }
        /// <summary>
        /// 播放
        /// </summary>
        public ReactiveCommand<Unit, Unit> PlayedCommand
        {
            get;
            private set;
        }
        /// <summary>
        /// 暂停
        /// </summary>
        public ReactiveCommand<Unit, Unit> PausedCommand
        {
            get;
            private set;
        }
        /// <summary>
        /// 上翻页命令
        /// </summary>
        public ReactiveCommand<int, Unit> PageUpCommand
        {
            get;
            private set;
        }
        /// <summary>
        /// 下翻页命令
        /// </summary>
        public ReactiveCommand<int, Unit> PageDownCommand
        {
            get;
            private set;
        }
        /// <summary>
        /// Bound to RefreshWatchAssistConfigHandle, which rebuilds every cache after the alert
        /// configuration changes.
        /// </summary>
        public ReactiveCommand<Unit, Unit> RefreshWatchAssisConfigCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Chooses which cache the FirstIndex setter reads from and which markets and codes
        /// DoRequest asks for.
        /// </summary>
        private DrabeTia.Glue.WatchAssistDisplayFilter _displayFilter;
        public DrabeTia.Glue.WatchAssistDisplayFilter DisplayFilter
        {
            get => _displayFilter;
            set
            {
                this.RaiseAndSetIfChanged(ref _displayFilter, value);
            }
        }

        /// <summary>
        /// Last viewport size from BoundsChangedHandler; _displayCount is rows times columns and
        /// sets both the page size and how many items a reload asks for.
        /// </summary>
        private double _viewportHeight;
        private double _viewportWidth;
        private int _displayCount;

        /// <summary>
        /// 显示的行高
        /// </summary>
        private double _lineActualHeight;
        public double LineActualHeight
        {
            get => _lineActualHeight;
            set
            {
                this.RaiseAndSetIfChanged(ref _lineActualHeight, value);
            }
        }
        /// <summary>
        /// 显示的行宽
        /// </summary>
        private double _lineActualWidth;
        public double LineActualWidth
        {
            get => _lineActualWidth;
            set
            {
                this.RaiseAndSetIfChanged(ref _lineActualWidth, value);
            }
        }

        /// <summary>
        /// 当前的首行数据的索引
        /// </summary>
        private int _firstIndex;
        /// <summary>
        /// Setting this is the single redraw path: the requested index is passed to GetFirstIndex
        /// along with the scope's cache size and _displayCount, the result is stored, and
        /// ShowDataView shows the slice that begins there. For a filter value outside the three
        /// cases nothing is stored or shown.
        /// </summary>
        public int FirstIndex
        {
            get
            {
                return _firstIndex;
            }
            set
            {
                switch (DisplayFilter)
                {
                    case WatchAssistDisplayFilter.AllMarket:
                        //校验偏移
                        _firstIndex = GetFirstIndex(value, _cacheAllMarketList.Count, _displayCount);
                        ShowDataView(_firstIndex, _cacheAllMarketList);
                        break;
                    case WatchAssistDisplayFilter.SelectStocks:
                        _firstIndex = GetFirstIndex(value, _cacheSelfStockList.Count, _displayCount);
                        ShowDataView(_firstIndex, _cacheSelfStockList);
                        break;
                    case WatchAssistDisplayFilter.Security:
                        _firstIndex = GetFirstIndex(value, _cacheCurrentSecurityList.Count, _displayCount);
                        ShowDataView(_firstIndex, _cacheCurrentSecurityList);
                        break;
                }
            }
        }

        private bool _changeAmoutOrHand;
        public bool ChangeAmoutOrHand
        {
            get => _changeAmoutOrHand;
            set
            {
                this.RaiseAndSetIfChanged(ref _changeAmoutOrHand, value);
            }
        }

        /// <summary>
        /// Fed from the main view's current-security event; the reference check below keeps a
        /// repeated notification from clearing the cache.
        /// </summary>
        private Privotec.Core.Security _currentSelectedSecurity;
        public Privotec.Core.Security CurrentSelectedSecurity
        {
            get { return _currentSelectedSecurity; }
            set
            {
                if (_currentSelectedSecurity == value)
                {
                    return;
                }

                _currentSelectedSecurity = value;
                // The per-security cache holds only items for the old security, so it is emptied.
                // A reload happens only while the Security scope is showing; otherwise the cache
                // stays empty until that scope is played again.
                _cacheCurrentSecurityList.Clear();
                if (DisplayFilter == WatchAssistDisplayFilter.Security)
                {
                    PlayedHandle();
                }
            }
        }

        private PrivotecObservableCollection<WatchAssistDisplayItemData> _displayWatchAssistList = new PrivotecObservableCollection<WatchAssistDisplayItemData>();
        public PrivotecObservableCollection<WatchAssistDisplayItemData> DisplayWatchAssistList
        {
            get => _displayWatchAssistList;
            set
            {
                this.RaiseAndSetIfChanged(ref _displayWatchAssistList, value);
            }
        }

        /// <summary>
        /// Wires each command to its handler and listens to the controller singleton for watchlist
        /// and current-security changes.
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

            DrabeTia.Page.Controller.MainController.Instance.SelfStock.SelfStockChanged += SelfStock_SelfStockChanged;
            DrabeTia.Page.Controller.MainController.Instance.MainViewModel.CurrentSecurityChangedEvent += MainViewModel_CurrentSecurityChangedEvent;
        }

        private void SelfStock_SelfStockChanged(object sender, SelfStockChangedEventArgs args)
        {
            // Watchlist items are cached separately, so any change to the list drops that cache.
            // It is refilled at once only when the watchlist scope is showing.
            _cacheSelfStockList.Clear();
            if (DisplayFilter==WatchAssistDisplayFilter.SelectStocks)
            {
                PlayedHandle();
            }
        }

        private void MainViewModel_CurrentSecurityChangedEvent(Privotec.Core.Security currentSecurity)
        {
            CurrentSelectedSecurity = currentSecurity;
        }

        /// <summary>
        /// Four caches: every accepted pushed item, the whole market, the watchlist and the current
        /// security. Pushes append to them under _lock, and the last three back the three
        /// DisplayFilter values.
        /// </summary>
        private readonly List<DrabeTia.Glue.WatchAssistItemData> _cacheWatchAssistList = new List<DrabeTia.Glue.WatchAssistItemData>();

        private readonly List<DrabeTia.Glue.WatchAssistItemData> _cacheAllMarketList = new List<DrabeTia.Glue.WatchAssistItemData>();

        private readonly List<DrabeTia.Glue.WatchAssistItemData> _cacheSelfStockList = new List<DrabeTia.Glue.WatchAssistItemData>();

        private readonly List<DrabeTia.Glue.WatchAssistItemData> _cacheCurrentSecurityList = new List<DrabeTia.Glue.WatchAssistItemData>();

        #region 事件

        public async void StartRefreshDataHandler()
        {
            // Zero means no bounds have arrived yet, so there is no page size to request with;
            // BoundsChangedHandler starts playing once it has one.
            if (_displayCount == 0) return;
            PlayedHandle();
        }
        public void StopRefreshDataHandler()
        {
            StopSubscribe();
        }

        public void BoundsChangedHandler(Rect bounds)
        {
            _viewportHeight = bounds.Height;
            _viewportWidth = bounds.Width;
            // Example: bounds 600 wide and 230 high give row = floor(230 / 20) = 11 and column =
            // floor(600 / 253) = 2. Each column is then 300 wide and 22 items fit on a page.
            int row = (int)Math.Floor(_viewportHeight / LINE_MIN_HEIGHT);
            int column = Math.Max(1, (int)Math.Floor(_viewportWidth / LINE_MIN_WIDTH));
            LineActualHeight = LINE_MIN_HEIGHT;
            LineActualWidth = _viewportWidth / column;
            _displayCount = row * column;
            // Every resize reloads with the new page size and restarts the subscriptions.
            PlayedHandle();
        }

        public async void PlayedHandle()
        {
            //提前多请求一倍数据，预防数据不够的情况发生或者删除了一些数据
            var requestRet = await DoRequest(_displayCount * 2, null);
            // False means another request was already in flight or no alert configuration is set.
            // In that case the page position and subscriptions are left as they are. With 22 items
            // per page, 44 are asked for.
            if (!requestRet) return;
            // FirstIndex is set on the UI thread because its setter redraws the bound list. Count
            // minus page size puts the newest page in view; for example, 44 cached items and 22
            // per page give index 22.
            Avalonia.Threading.Dispatcher.UIThread.InvokeAsync((() =>
            {
                FirstIndex = GetCurrentDataCount() - _displayCount;
            }));
            // Subscribing only after the first fetch means pushed items are appended to a cache
            // that already holds the latest page.
            SubscribeWatchAssistData();
        }

        public void PausedHandle()
        {
            StopSubscribe();
        }

        public async void PageUpHandle(int scrollCount)
        {
            // Null means the current filter has no cache to page through.
            var currentList = GetCurrentDataList();
            if (currentList == null)
                return;

            // Scrolling up by more rows than lie above the first visible item first requests more
            // history, anchored at that item's timestamp. Otherwise the index simply moves back.
            if (FirstIndex < scrollCount)
            {
                WatchAssistItemData firstItem;
                // If FirstIndex is past the end of the list, the first cached item serves as the
                // anchor instead; an empty list gives no anchor and nothing happens.
                if (currentList.Count - 1 < FirstIndex)
                    firstItem = currentList.FirstOrDefault();
                else
                    firstItem = currentList[FirstIndex];

                if (firstItem == null)
                {
                    return;
                }

                //是否能够往上翻滚动条，不能的话需要去获取更多的数据
                //由于引起多了更多的数据，所以更新FirstIndex的索引
                await DoRequest(scrollCount, firstItem.TimeStamp);
                // The cache is looked up again because the request may have inserted items and
                // merged duplicates, which shifts positions.
                var updateCurrentList = GetCurrentDataList();
                if (updateCurrentList == null)
                {
                    return;
                }
                //查询当前的首位置数据在合并重复项之后的位置索引
                int oldIndex = updateCurrentList.IndexOf(firstItem);
                // The new index counts back from where the old first item now sits. Example:
                // FirstIndex 3 and scrollCount 5; if five items land before the anchor, it moves
                // to index 8 and the new FirstIndex is 3.
                Avalonia.Threading.Dispatcher.UIThread.InvokeAsync((() =>
                {
                    FirstIndex = oldIndex - scrollCount;
                }));
            }
            else
            {
                // Enough rows lie above the view, so the setter only re-slices the cache.
                FirstIndex -= scrollCount;
            }
        }

        public void PageDownHandle(int scrollCount)
        {
            var currentList = GetCurrentDataList();
            if (currentList == null)
            {
                return;
            }
                
            // Example: FirstIndex 10, scrollCount 5 and 40 items give 15. Once a move would pass
            // the last item, the view snaps to the last full page at count minus page size, which
            // is 18 with 22 per page.
            if (FirstIndex + scrollCount < currentList.Count)
            {
                FirstIndex += scrollCount;
            }
            else
            {
                FirstIndex = GetCurrentDataCount() - _displayCount;
            }
        }

        /// <summary>
        /// Drops every cache and swaps in a fresh display collection so nothing from the old
        /// configuration stays on screen, then reloads for the current scope.
        /// </summary>
        public void RefreshWatchAssistConfigHandle()
        {
            _cacheWatchAssistList.Clear();
            _cacheAllMarketList.Clear();
            _cacheSelfStockList.Clear();
            _cacheCurrentSecurityList.Clear();
            DisplayWatchAssistList = new PrivotecObservableCollection<WatchAssistDisplayItemData>();

            PlayedHandle();
        }
        #endregion

        #region 数据请求

        /// <summary>
        /// 请求短线精灵数据
        /// </summary>
        /// <param name="count"></param>
        /// <param name="timeStamp"></param>
        /// <returns></returns>
        private async Task<bool> DoRequest(int count, long? timeStamp = null)
        {
            //标记锁，进行中则返回，已经有在请求的情况则返回，防止界面数据跳动
            if (Interlocked.Exchange(ref _requestLock, 1) != 0)
            {
                // Only one request runs at a time. Exchange stores 1 and returns the previous
                // value, so a second caller sees 1 and leaves without touching the caches while
                // the first keeps running.
                return false;
            }
            try
            {
                // An empty configuration means no event types are selected, so nothing is
                // requested.
                var config = GetWatchAssistConfig();
                if (config.Count == 0)
                {
                    return false;
                }

                // Each branch awaits its requests one after another, so items from every market
                // are cached and sorted before the method returns.
                switch (DisplayFilter)
                {
                    case WatchAssistDisplayFilter.AllMarket:
                        {
                            //所有显示
                            await RequestWatchAssistData(Privotec.Core.Markets.ShanghaiIndex, count, timeStamp, null, config);
                            // The whole-market scope queries the Shanghai and Shenzhen index
                            // markets with no code filter.
                            await RequestWatchAssistData(Privotec.Core.Markets.ShenzhenIndex, count, timeStamp, null, config);
                            break;
                        }
                    case WatchAssistDisplayFilter.SelectStocks:
                        {
                            //自选证券的数据请求

                            //分交易所类型 A股和风险上还有停牌退出整理
                            var ShangHaiCode = new List<Code>();
                            // Watchlist codes are grouped by market because each request covers
                            // one market; codes whose market is none of these five are not
                            // requested.
                            var ShenZhenCode = new List<Code>();
                            var ShangHaiRiskCode = new List<Code>();
                            var ShangHaiStockOffCode = new List<Code>();
                            var ShangHaiQuitCode = new List<Code>();

                            var securityList = MainController.Instance.SelfStock.SelfSecuities;
                            foreach (var security in securityList)
                            {
                                if (Privotec.Core.Markets.ShanghaiStockA.Equals(security.Market))
                                {
                                    ShangHaiCode.Add(security.Code);
                                }
                                else if (Privotec.Core.Markets.ShanghaiRisk.Equals(security.Market))
                                {
                                    ShangHaiRiskCode.Add(security.Code);
                                }
                                else if (Privotec.Core.Markets.StockOff.Equals(security.Market))
                                {
                                    ShangHaiStockOffCode.Add(security.Code);
                                }
                                else if (Privotec.Core.Markets.ShenzhenStockA.Equals(security.Market))
                                {
                                    ShenZhenCode.Add(security.Code);
                                }
                                else if (Privotec.Core.Markets.QuitArrange.Equals(security.Market))
                                {
                                    ShangHaiQuitCode.Add(security.Code);
                                }
                            }

                            //清空更新显示
                            if (!ShangHaiCode.Any() && !ShangHaiRiskCode.Any() && !ShangHaiStockOffCode.Any() && !ShenZhenCode.Any() && !ShangHaiQuitCode.Any())
                            {
                                // With no codes in any group, the display is replaced by an empty
                                // collection so old watchlist items disappear.
                                DisplayWatchAssistList = new PrivotecObservableCollection<WatchAssistDisplayItemData>();
                            }
                            if (ShangHaiCode.Any())
                            {
                                await RequestWatchAssistData(Privotec.Core.Markets.ShanghaiStockA, count, timeStamp, ShangHaiCode, config);
                            }
                            if (ShangHaiRiskCode.Any())
                            {
                                await RequestWatchAssistData(Privotec.Core.Markets.ShanghaiRisk, count, timeStamp, ShangHaiRiskCode, config);
                            }
                            if (ShenZhenCode.Any())
                            {
                                await RequestWatchAssistData(Privotec.Core.Markets.ShenzhenStockA, count, timeStamp, ShenZhenCode, config);
                            }
                            if (ShangHaiStockOffCode.Any())
                            {
                                await RequestWatchAssistData(Privotec.Core.Markets.StockOff, count, timeStamp, ShangHaiStockOffCode, config);
                            }
                            if (ShangHaiQuitCode.Any())
                            {
                                await RequestWatchAssistData(Privotec.Core.Markets.QuitArrange, count, timeStamp, ShangHaiQuitCode, config);
                            }

                            break;
                        }
                    case WatchAssistDisplayFilter.Security:
                        {
                            //当前的证券数据请求
                            if (CurrentSelectedSecurity != null)
                            {
                                // Only the selected security's code is sent, and the configuration
                                // is passed as null. With no selected security nothing is
                                // requested, yet true is still returned.
                                await RequestWatchAssistData(CurrentSelectedSecurity.Market, count, timeStamp, new List<Code> { CurrentSelectedSecurity.Code }, null);
                            }
                            break;
                        }
                }
                return true;
            }
            catch (Exception ex)
            {

                // A failure is logged and falls through to the final return of true. The finally
                // block releases the gate on every path, including the early returns.
                Logger.Error($"请求短线精灵数据异常:{ex.ToString()}", true);
            }
            finally
            {
                Interlocked.Exchange(ref _requestLock, 0);
            }
            return true;
        }

        /// <summary>
        /// Fetches up to count events for one market, optionally narrowed by codes and
        /// configuration and anchored at timeStamp. Each record is turned into an item and cached,
        /// and the cache is sorted once all records are in.
        /// </summary>
        private async Task RequestWatchAssistData(Privotec.Core.Market market, int count, long? timeStamp, IEnumerable<Code>? codes, List<string>? config)
        {
            var rspV3 = await DataCenter.Current.RequestShortTermEventsV3Async(market, count, timeStamp, codes, config);
            WatchAssistDataV3 replyData = new WatchAssistDataV3(rspV3);
            foreach (Dictionary<Privotec.Core.Field, object> data in replyData.data)
            {
                WatchAssistItemData itemData = await CreateWatchAssistItem(data);
                CacheWatchAssistData(itemData);
            }
            //服务端数据已经是排序后的数据，但是pushjob推送的数据是乱序的，因此每次请求后都要进行一次排序
            Sort();
        }

        #endregion

        #region 数据订阅

        private readonly List<DataPushJob> _pushJobSHList = new List<DataPushJob>();
        private readonly List<DataPushJob> _pushJobSZList = new List<DataPushJob>();

        /// <summary>
        /// Stopping first empties both job lists, so after each call each list holds exactly one
        /// job, and both jobs feed PushJob_Pushed.
        /// </summary>
        private void SubscribeWatchAssistData()
        {
            StopSubscribe();

            var pushJobSH = DataCenter.Current.SubscribeShortTermEventsV3(Privotec.Core.Markets.ShanghaiIndex, "add");
            pushJobSH.Pushed += PushJob_Pushed;
            _pushJobSHList.Add(pushJobSH);

            var pushJobSZ = DataCenter.Current.SubscribeShortTermEventsV3(Privotec.Core.Markets.ShenzhenIndex, "add");
            pushJobSZ.Pushed += PushJob_Pushed;
            _pushJobSZList.Add(pushJobSZ);
        }

        /// <summary>
        /// Stops and then forgets every job in both lists; pausing, stopping and each new
        /// subscription all go through here.
        /// </summary>
        private void StopSubscribe()
        {
            _pushJobSHList?.Stop();
            _pushJobSZList?.Stop();
            _pushJobSHList?.Clear();
            _pushJobSZList?.Clear();
        }

        /// <summary>
        /// Each push is decoded into items. Records for which CreateWatchAssistItem gives null are
        /// skipped, and a push that yields no items changes nothing.
        /// </summary>
        private async void PushJob_Pushed(DataPushJob dataPushJob, DataResponse dataResponse)
        {
            WatchAssistDataV3 replyData = new WatchAssistDataV3(dataResponse as DataResponseV3);
            List<WatchAssistItemData> watchAssistItemDataList = new List<WatchAssistItemData>();
            foreach (Dictionary<Privotec.Core.Field, dynamic> data in replyData.data)
            {
                WatchAssistItemData watchAssistItemData = await CreateWatchAssistItem(data);
                if (watchAssistItemData == null)
                {
                    continue;
                }
                watchAssistItemDataList.Add(watchAssistItemData);
            }

            if (watchAssistItemDataList.Count > 0)
            {
                //更改并更新变化数据到显示
                Avalonia.Threading.Dispatcher.UIThread.Post(() => UpdateCacheData(watchAssistItemDataList));
            }
        }

        /// <summary>
        /// The pushed batch is sorted before filtering because pushes arrive out of order. Every
        /// accepted item goes into the global and whole-market caches; items for watched securities
        /// also go into the watchlist cache, and items for the current security into the
        /// per-security cache.
        /// </summary>
        private void UpdateCacheData(List<WatchAssistItemData> pushedDataList)
        {
            //推送数据排序
            Sort(pushedDataList);
            //根据实体配置过滤后的数据
            List<WatchAssistItemData> filterDataList = FilterPushedDataByConfig(pushedDataList);
            lock (_lock)
            {
                //总缓存全局数据
                _cacheWatchAssistList.AddRange(filterDataList);
                _cacheAllMarketList.AddRange(filterDataList);
            }
            //自选缓存
            var selfDataList = filterDataList.Where(item => MainController.Instance.SelfStock.Contains(item.Security));
            // Watchlist membership is checked at push time through the controller's Contains.
            if (selfDataList.Any())
            {
                lock (_lock)
                {
                    _cacheSelfStockList.AddRange(selfDataList);
                }
            }
            //个股缓存
            var securityDataList = filterDataList.Where(item => item.Security.Equals(CurrentSelectedSecurity));
            // Matching compares each item's security with CurrentSelectedSecurity as it stands
            // when the push arrives.
            if (securityDataList.Any())
            {
                lock (_lock)
                {
                    _cacheCurrentSecurityList.AddRange(securityDataList);
                }
            }

            //更新为最新的数据显示
            Avalonia.Threading.Dispatcher.UIThread.InvokeAsync((() =>
            {
                // Every accepted push moves the view to the newest page, even if the user had
                // paged up.
                FirstIndex = GetCurrentDataCount() - _displayCount;
            }));
        }
        #endregion
    }
}
