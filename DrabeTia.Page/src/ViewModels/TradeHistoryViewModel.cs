/*
 * Keeps a fixed-size window of one security's trades for a view. Commands from the view start and
 * stop refreshing, react to a new security or market, and ask for reloads as the user scrolls.
 * RequestTradingData stops any live push, refills the window through ReloadHistoryDatas, sets the
 * previous close, and then either subscribes to live trade pushes or, in cache replay mode, reads
 * from TrendDetailsDataCache at CurTime. While the user scrolls back, the window is frozen: rows
 * paged out of the bottom are stacked in _cacheItems and live pushes queue in _cachePush.
 * Scrolling forward, or RefreshBottomData, drains them back in order.
 */
using Avalonia;
using DrabeTia.Page.Helpers;
using DrabeTia.UI.Avalonia;
using DrabeTia.Glue;
using ReactiveUI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using DrabeTia.Util.Inherit;
using DrabeTia.Util.Extensions;
using Privotec.Core;
using Privotec.Core.Protocols;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using DrabeTia.Resources;
using DrabeTia.Util;
using Privotec.Cbas;
using Privotec.Sdk;
using Privotec.Core.Common;

namespace DrabeTia.Page.ViewModels
{
    public class TradeHistoryViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds every live subscription made by RequestTradingData. TradeHistory_StopPush stops
        /// and empties it before each new subscription.
        /// </summary>
        private readonly ConcurrentBag<DataPushJob> pushJobs = new ConcurrentBag<DataPushJob>();
        /// <summary>
        /// The same field list is used for the live subscription and for paged history fetches, so
        /// pushed and fetched rows are parsed alike.
        /// </summary>
        private readonly List<QuoteField> _fields = new List<QuoteField>
        {
            QuoteFields.date_time,
            QuoteFields.latest,
            QuoteFields.volclass,
            QuoteFields.transaction_count,
            QuoteFields.latest_transaction_volume,
            QuoteFields.QZXCCBHL,
        };

        /// <summary>
        /// Rows cut off the bottom of the window while scrolling back. The newest is pushed first,
        /// so Pop returns them oldest-first when scrolling forward again.
        /// </summary>
        private Stack<QuoteTradingHistoryData> _cacheItems = new Stack<QuoteTradingHistoryData>();
        /// <summary>
        /// Live rows that arrive while frozen, in arrival order. They are shown only after
        /// _cacheItems is used up, or by RefreshBottomData.
        /// </summary>
        private Queue<QuoteTradingHistoryData> _cachePush = new Queue<QuoteTradingHistoryData>();

        private bool _isShowing = false;
        private bool _isShowVolumnCount = false;
        /// <summary>
        /// The window size last asked for by the view. Pushes trim the window to this count, and
        /// RequestTradingData reloads this many rows when it is above zero; at zero, every pushed
        /// row is added and removed again, so the window stays empty.
        /// </summary>
        private int _cacheItemCount = 0;
        private double _prevclose = 0.0;
        /// <summary>
        /// Set when a full load returns no rows. It blocks ReloadItemsCommand until Security is set
        /// again or cache replay finds data at a new CurTime.
        /// </summary>
        private bool _isInvalid = false;
        private Security security;
        private HandiCapAmountSet amountSet;

        private PrivotecObservableCollection<QuoteTradingHistoryData> _quoteTradingHistoryDatas = new PrivotecObservableCollection<QuoteTradingHistoryData>();

        private bool _isDataFrozen = false; //成交明细数据冻结，滚动查看历史数据时后台数据继续更新，但前台视图不更新
        private bool _isHaveNewest = false; //成交明细冻结时判断是否有最新数据
        private bool _isShowTitleBar = true;
        /// <summary>
        /// Interlocked flag for the security check in TradeHistory_Pushed: 0 while idle, 1 while a
        /// push is running the check.
        /// </summary>
        private int usingSource = 0;

        /// <summary>
        /// Static, so RequestTradingData calls from every instance run one at a time.
        /// </summary>
        private static SemaphoreSlim refreshTradeSemp = new SemaphoreSlim(1);
        /// <summary>
        /// Per instance. ReloadHistoryDatas returns early whenever its WaitCount is above zero, so a
        /// reload gives way to one queued behind it.
        /// </summary>
        private CountSemaphoreSlim tradeSemp = new CountSemaphoreSlim();
        public DateTime _CurTime; //当前成交时间
        public bool IsDataFromSuperTradeCache { get; set; } = false;

        public bool IsShowLastTrade { get; set; } = false;      //是否显示 <最后一笔> 标识

        public TradeHistoryViewModel()
        {
            // Each command is created on first access. This one runs on the view's security
            // property change, refreshes only while showing, and casts NewValue directly to
            // Security.
            _refreshTradingHistoryCommand = new Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>>(() =>
                ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>(arg =>
                {
                    if (_isShowing && arg != null)
                    {
                        RequestTradingData(((Security)arg.NewValue));
                    }
                }));
            _marketChangedCommand = new Lazy<ReactiveCommand<string, Unit>>(() =>
            ReactiveCommand.Create<string>(market =>
            {
                if (string.IsNullOrEmpty(market)) return;
                // Refreshes only while showing, and only when the market text is found in the
                // current security's market string.
                if (Security != null && Security.Market.ToString().IndexOf(market) >= 0 && _isShowing)
                {
                    RequestTradingData(this.Security);
                }
            }));
            _startRefreshDataCommand = new Lazy<ReactiveCommand<Unit, Unit>>(() =>
                ReactiveCommand.Create(() =>
                {
                    // The view is marked as showing before the request, so reloads and pushes are
                    // accepted from then on.
                    _isShowing = true;
                    if (Security != null)
                    {
                        RequestTradingData(Security);
                    }
                }));
            _stopRefreshDataCommand = new Lazy<ReactiveCommand<Unit, Unit>>(() =>
                ReactiveCommand.Create(() =>
                {
                    // _isShowing is cleared before pushes are stopped.
                    _isShowing = false;
                    TradeHistory_StopPush();
                }));
            _reloadItemsCommand = new Lazy<ReactiveCommand<ItemsReloadEventArgs<QuoteTradingHistoryData>, Unit>>(() =>
                ReactiveCommand.Create<ItemsReloadEventArgs<QuoteTradingHistoryData>>(arg =>
                {
                    // Reloads are ignored after an empty full load until _isInvalid is reset.
                    if (_isShowing && !_isInvalid)
                    {
                        ReloadHistoryDatas(arg);
                    }
                }));
        }
        protected bool IsDataFrozen
        {
            get { return _isDataFrozen; }
            set
            {
                // Unfreezing always clears IsHaveNewest, so the view's new-data marker disappears.
                if (value == false)
                {
                    IsHaveNewest = false;
                }
                _isDataFrozen = value;
            }
        }
        public bool IsHaveNewest
        {
            get { return _isHaveNewest; }
            set { this.RaiseAndSetIfChanged(ref _isHaveNewest, value); }
        }
        public PrivotecObservableCollection<QuoteTradingHistoryData> QuoteTradingHistoryDatas
        {
            get { return _quoteTradingHistoryDatas; }
            set { this.RaiseAndSetIfChanged(ref _quoteTradingHistoryDatas, value); }
        }

        public Security Security
        {
            get { return security; }
            // Assigning a security always clears _isInvalid, so reloads run again.
            set { this.RaiseAndSetIfChanged(ref security, value); _isInvalid = false; }
        }
        public HandiCapAmountSet AmountSet
        {
            get { return amountSet; }
            set { this.RaiseAndSetIfChanged(ref amountSet, value); }
        }

        public bool IsShowTitleBar
        {
            get { return _isShowTitleBar; }
            set { this.RaiseAndSetIfChanged(ref _isShowTitleBar, value); }
        }
        public DateTime CurTime
        {
            get
            {
                return _CurTime;
            }
            set
            {
                // The time is stored only when it changes and replay mode is on; otherwise the
                // setter does nothing.
                if (DateTime.Compare(_CurTime, value) != 0)
                {
                    if (IsDataFromSuperTradeCache)
                    {
                        _CurTime = value;
                        // _isInvalid is reset only when the cache has data at the new time, but
                        // the request runs either way.
                        if (TrendDetailsDataCache.instance.GetData_null(security, CurTime) != null)
                        {
                            _isInvalid = false;
                        }
                        RequestTradingData(security);
                    }
                }
            }
        }

        private readonly Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>> _refreshTradingHistoryCommand;
        public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> RefreshTradingHistoryCommand => _refreshTradingHistoryCommand.Value;

        private readonly Lazy<ReactiveCommand<string, Unit>> _marketChangedCommand;
        public ReactiveCommand<string, Unit> MarketChangedCommand => _marketChangedCommand.Value;

        private readonly Lazy<ReactiveCommand<Unit, Unit>> _startRefreshDataCommand;
        public ReactiveCommand<Unit, Unit> StartRefreshDataCommand => _startRefreshDataCommand.Value;

        private readonly Lazy<ReactiveCommand<Unit, Unit>> _stopRefreshDataCommand;
        public ReactiveCommand<Unit, Unit> StopRefreshDataCommand => _stopRefreshDataCommand.Value;

        private readonly Lazy<ReactiveCommand<ItemsReloadEventArgs<QuoteTradingHistoryData>, Unit>> _reloadItemsCommand;
        public ReactiveCommand<ItemsReloadEventArgs<QuoteTradingHistoryData>, Unit> ReloadItemsCommand => _reloadItemsCommand.Value;

        /// <summary>
        /// Runs on the thread pool under refreshTradeSemp. It decides whether volume counts are
        /// shown, stops the old push, reloads the current window size, sets the previous close and,
        /// outside replay mode, subscribes. The command callers do not await the returned task.
        /// </summary>
        private async Task RequestTradingData(Security security)
        {
            await Task.Run(async () =>
              {
                  await refreshTradeSemp.WaitAsync();
                  try
                  {
                      // A bad security returns early; the finally block still releases the
                      // semaphore.
                      if (security.IsBadSecurity()) return;
                      _isShowVolumnCount = false;
                      if (security.Market.IsOneOf(Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShanghaiStockB, Markets.ShanghaiBond, Markets.ShenzhenBond)
                          ||
                          SecurityToBlock.Instance.IsREITs(security))//深圳A股\深圳B股\上海B股\上海债券，显示卷数
                          _isShowVolumnCount = true;
                      // Stopping first keeps pushes for the previous security out of the reload
                      // below.
                      TradeHistory_StopPush();
                      // Null Items with Count set to _cacheItemCount takes the full-load branch of
                      // ReloadHistoryDatas, so the window is refetched at the same size.
                      if (_cacheItemCount > 0) await ReloadHistoryDatas(new ItemsReloadEventArgs<QuoteTradingHistoryData>
                      {
                          Count = _cacheItemCount,
                          Items = null,
                          Security = security,
                          Step = 0
                      });
                      // Replay mode reads the previous close for CurTime's date from the cache and
                      // never subscribes.
                      if (IsDataFromSuperTradeCache)
                      {
                          _prevclose = TrendDetailsDataCache.instance.RefreshHistoryPrevClose(security, CurTime.Date);
                      }
                      else
                      {
                          double pc = await FetchHelper.RefreshPrevClose(security);
                          _prevclose = pc;
                          // The handler is attached after the reload, so pushed rows are appended
                          // to freshly loaded ones.
                          var job = DataCenter.Current.SubscribeTradeHistoryV2(security, _fields);
                          job.Pushed += TradeHistory_Pushed;
                          pushJobs.Add(job);
                          if (!_isShowing) TradeHistory_StopPush();
                      }
                  }
                  catch (Exception exp)
                  {
                      Logger.Warning("RequestTradingData;StackTrace:" + exp.StackTrace, true);
                  }
                  finally
                  {
                      refreshTradeSemp.Release();
                  }
              });
        }

        #region private//
        /// <summary>
        /// Handles one push: it checks that the reply is for the current security, keeps rows not
        /// older than the last shown row, and either shows them or queues them while frozen.
        /// </summary>
        private void TradeHistory_Pushed(DataPushJob pushJob, DataResponse data_response)
        {
            try
            {
                TradeHistoryReplyData reply_data = new TradeHistoryReplyData(data_response as DataResponseV2);

                // Each push waits until it flips usingSource from 0 to 1 and then runs the
                // security check. Both branches reset the flag to 0.
                SpinWait.SpinUntil(() => Interlocked.Exchange(ref usingSource, 1) == 0);
                {
                    if (reply_data.security != Security)
                    {
                        Interlocked.Exchange(ref usingSource, 0);
                        Logger.Error($"{nameof(TradeHistory_Pushed)}推送错误 {reply_data.security}->{this.Security}", true);
                        return;
                    }

                    Interlocked.Exchange(ref usingSource, 0);
                }

                foreach (var item in reply_data.data)
                {
                    // Rows older than the last shown row are skipped; rows with an equal time
                    // pass. For example, with the last row at 10:00:05, an item at 10:00:04 is
                    // skipped and one at 10:00:05 is added.
                    if (QuoteTradingHistoryDatas == null || (QuoteTradingHistoryDatas.Count > 0 && QuoteTradingHistoryDatas.Last().TradingTime > item.date_time))
                    { continue; }
                    QuoteTradingHistoryData toAdd = FetchHelper.ParseTradingHistoryData(item, this.Security, this._prevclose, _isShowVolumnCount);
                    if (IsDataFrozen)
                    {
                        // While frozen, the row is held back and IsHaveNewest tells the view that
                        // new data is waiting.
                        lock (_cachePush) _cachePush.Enqueue(toAdd);
                        IsHaveNewest = true;
                    }
                    else
                    {
                        _quoteTradingHistoryDatas.Add(toAdd);
                        // Keeps the window at _cacheItemCount by dropping the oldest row. With
                        // count 50 and 50 shown, adding one and removing index 0 leaves 50.
                        if (_quoteTradingHistoryDatas.Count > _cacheItemCount)
                        {
                            _quoteTradingHistoryDatas.RemoveAt(0);
                        }

                    }
                }
                if (!IsDataFrozen)
                {
                    // Swaps in a copy of the collection and raises the change by name, so bindings
                    // receive a new collection instance.
                    _quoteTradingHistoryDatas = new PrivotecObservableCollection<QuoteTradingHistoryData>(QuoteTradingHistoryDatas);
                    RefreshWithoutLagging.ExecuteCurrent(() => RaisePropertyChanged(nameof(QuoteTradingHistoryDatas)));
                }
            }
            catch (Exception exp)
            {
                Logger.Warning("TradeHistory_Pushed;StackTrace:" + exp.StackTrace, true);
            }

        }

        /// <summary>
        /// Stops every live subscription in the bag and then empties it.
        /// </summary>
        private void TradeHistory_StopPush()
        {
            //请求取消
            pushJobs?.Stop();
            pushJobs?.Clear();
        }

        /// <summary>
        /// Pages the window for the view. Null or empty Items loads the newest Count rows; a
        /// negative Step fetches older rows and may freeze; a positive Step moves forward through
        /// held rows; RefreshNewest jumps to the bottom.
        /// </summary>
        private async Task ReloadHistoryDatas(ItemsReloadEventArgs<QuoteTradingHistoryData> args)
        {
            if (args == null) return;
            // Items that belong to another security are ignored.
            if (args.Items != null && args.Items.Count > 0 && args.Items.First().Security != args.Security) return;

            await tradeSemp.WaitAsync();
            try
            {
                // When another reload is already waiting, this one returns without work, so only
                // the latest request runs.
                if (tradeSemp.WaitCount > 0)
                {
                    return;
                }
                // A full-size list that is not the bound collection is left alone.
                if (QuoteTradingHistoryDatas != null && args.Items != null && !ReferenceEquals(QuoteTradingHistoryDatas, args.Items) && args.Items.Count == args.Count)
                {
                    return;
                }
                int count = args.Count;
                long end_stamp = 0;
                // Works on a copy, so the bound collection changes only through a single property
                // assignment.
                var tmpDatas = QuoteTradingHistoryDatas == null ? new PrivotecObservableCollection<QuoteTradingHistoryData>() : new PrivotecObservableCollection<QuoteTradingHistoryData>(QuoteTradingHistoryDatas);
                if (args.RefreshNewest && args.Security == this.Security)
                {
                    RefreshBottomData(args.Count);
                    return;
                }
                if (args.Security == null)
                {
                    Logger.Warning("获取成交明细Security为null", true);
                    return;
                }
                // Codes are compared, so a reload for a different security is ignored.
                if (!args.Security.Code.Equals(this.Security.Code)) return;
                if (args.Items == null || args.Items.Count == 0)
                {
                    // The size is recorded before fetching, so pushes trim to it even if the fetch
                    // returns nothing.
                    _cacheItemCount = count;
                    if (tradeSemp.WaitCount > 0)
                    {
                        return;
                    }
                    PrivotecObservableCollection<QuoteTradingHistoryData> tmpDatas1;
                    if (IsDataFromSuperTradeCache)
                    {
                        tmpDatas1 = LoadDataFromSuperTradeCache(CurTime, count);
                    }
                    else
                    {
                        // end_stamp is still zero on this path.
                        tmpDatas1 = await FetchHelper.FetchTradingHistoryData(security, _fields, (int)end_stamp, count, _isShowVolumnCount);
                    }
                    if (tmpDatas1 != null && tmpDatas1.Count > 0)
                    {
                        // Surplus rows are trimmed from the front, which keeps the newest count
                        // rows.
                        while (tmpDatas1.Count > count)
                        {
                            tmpDatas1.RemoveAt(0);
                        }
                        QuoteTradingHistoryDatas = tmpDatas1;
                        // A fresh window discards the stacked older rows and the queued pushes
                        // (which it holds already, or which belong to the security shown before)
                        // and unfreezes.
                        _cacheItems.Clear();
                        lock (_cachePush) _cachePush.Clear();
                        IsDataFrozen = false;
                    }
                    else
                    {
                        // An empty result clears the window and sets _isInvalid.
                        QuoteTradingHistoryDatas = new PrivotecObservableCollection<QuoteTradingHistoryData>();
                        Logger.Warning("请求历史成交明细未获取到有效数据", true);
                        _isInvalid = true;//发送数据错误时，停止请求成交明细数据
                        return;
                    }
                }
                else
                {
                    if (args.Items.Count == args.Count && args.Step == 0)
                    {
                        //来源于 Security 的刷新处理，暂时不处理
                        return;
                    }
                    if (QuoteTradingHistoryDatas == null || QuoteTradingHistoryDatas.Count == 0)
                    {
                        return;
                    }
                    // A negative Step is a scroll upward: -Step older rows are wanted.
                    if (args.Step < 0)
                    {
                        _cacheItemCount = args.Count;
                        // The oldest shown row's time, converted with the security's timezone, is
                        // the end point of the fetch.
                        end_stamp = GetEndTimeStamp(QuoteTradingHistoryDatas[0], args.Security);
                        if (tradeSemp.WaitCount > 0)
                        {
                            return;
                        }
                        PrivotecObservableCollection<QuoteTradingHistoryData> tmpDatas1;
                        if (IsDataFromSuperTradeCache)
                        {
                            // Asks for 2 - Step rows. For example, Step -3 requests 5 rows;
                            // dropping the first and last below leaves 3, which equals -Step.
                            tmpDatas1 = LoadDataFromSuperTradeCache(QuoteTradingHistoryDatas[0].TradingTime, 2 - args.Step);
                        }
                        else
                        {
                            tmpDatas1 = await FetchHelper.FetchTradingHistoryData(security, _fields, (int)end_stamp, 2 - args.Step, _isShowVolumnCount);
                        }
                        // Fewer than two rows means nothing older can be added, so the method
                        // returns.
                        if (tmpDatas1 != null && tmpDatas1.Count >= 2)
                        {
                            if (tmpDatas1.Count > 2)
                            {
                                tmpDatas1.RemoveAt(0);
                            }
                            tmpDatas1.RemoveAt(tmpDatas1.Count - 1);
                            // Inserts from newest to oldest at the front and skips times already
                            // shown, so the order stays oldest-first.
                            for (int i = tmpDatas1.Count - 1; i >= 0; i--)
                            {
                                if (!tmpDatas.Any(t => t.TradingTime == tmpDatas1[i].TradingTime)) tmpDatas.Insert(0, tmpDatas1[i]);
                            }
                            // If the window was full, the surplus at the bottom is stacked and the
                            // view freezes, so pushes queue instead. With count 50 and 53 rows,
                            // indexes 52, 51 and 50 are pushed and removed.
                            if (tmpDatas.Count > count && args.Items.Count == count)
                            {
                                IsDataFrozen = true;
                                for (int i = tmpDatas.Count - 1; i > count - 1; i--)
                                {
                                    _cacheItems.Push(tmpDatas[i]);
                                    tmpDatas.RemoveAt(i);
                                }
                            }
                            else if (tmpDatas.Count > count && args.Items.Count < count)
                            {
                                // If the view showed fewer than count rows, the oldest rows are
                                // trimmed to reach count without freezing.
                                while (tmpDatas.Count > count)
                                {
                                    tmpDatas.RemoveAt(0);
                                }
                            }
                            _cacheItemCount = count;
                            QuoteTradingHistoryDatas = tmpDatas;
                        }
                        else return;
                    }
                    else if (args.Step > 0) //正向获取
                    {
                        if (IsDataFrozen)   //数据冻结的情况
                        {
                            // Each step moves the window one row forward. The next stacked row
                            // comes first, then queued pushes; when both are empty, it unfreezes
                            // and stops.
                            lock (_cachePush)
                            {
                            for (int i = args.Step; i > 0; i--)
                            {
                                if (_cacheItems.Count > 0)
                                {
                                    tmpDatas.Add(_cacheItems.Pop());
                                    tmpDatas.RemoveAt(0);
                                }
                                else
                                {
                                    if (_cachePush.Count > 0)
                                    {
                                        tmpDatas.Add(_cachePush.Dequeue());
                                        tmpDatas.RemoveAt(0);
                                    }
                                    else
                                    {
                                        IsDataFrozen = false;
                                        break;
                                    }
                                }
                            }
                            // The view stays frozen while stacked rows or queued pushes remain.
                            IsDataFrozen = _cacheItems.Count != 0 || _cachePush.Count != 0;
                            }
                            QuoteTradingHistoryDatas = tmpDatas;
                        }
                        else if (tmpDatas.Count > args.Count)
                        {
                            // When not frozen and larger than requested, the window shrinks from
                            // its oldest end.
                            while (tmpDatas.Count > args.Count)
                            {
                                tmpDatas.RemoveAt(0);
                            }
                            QuoteTradingHistoryDatas = tmpDatas;
                            _cacheItemCount = args.Count;
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Logger.Error(exp.Message + exp.StackTrace, true);
            }
            finally
            {
                tradeSemp.Release();
            }
        }

        /// <summary>
        /// Jumps to the newest rows by draining the stack and the queue into the window, keeping at
        /// most count rows, then unfreezes.
        /// </summary>
        private void RefreshBottomData(int count)
        {
            var tmpDatas = QuoteTradingHistoryDatas == null ? new PrivotecObservableCollection<QuoteTradingHistoryData>() : new PrivotecObservableCollection<QuoteTradingHistoryData>(QuoteTradingHistoryDatas);
            lock (_cachePush)
            {
            //当积累的历史数据过多时直接显示显存数据
            if (_cachePush.Count > count)
            {
                // If more pushes are queued than fit, the stacked rows are cleared and only the
                // last count pushes are kept. With count 50 and 70 queued, 20 are dropped and 50
                // are appended, each append trimming the front.
                _cacheItems.Clear();
                while (_cachePush.Count > 0)
                {
                    if (_cachePush.Count > count)
                    {
                        _cachePush.Dequeue();
                        continue;
                    }
                    else
                    {
                        tmpDatas.Add(_cachePush.Dequeue());
                        if (tmpDatas.Count > count)
                        {
                            tmpDatas.RemoveAt(0);
                        }
                    }
                }
            }
            else if (_cacheItems.Count + _cachePush.Count > 0)
            {
                // Otherwise stacked rows go in first, in Pop order, and then the queue. While the
                // total exceeds count, the oldest stacked rows are discarded. With count 10, 4
                // stacked and 8 queued: 2 are popped away, 2 are added, then 8 pushes are added,
                // and the window is trimmed to 10.
                while (_cacheItems.Count + _cachePush.Count > 0)
                {
                    if (_cacheItems.Count + _cachePush.Count > count && _cacheItems.Count > 0)
                    {
                        _cacheItems.Pop();
                        continue;
                    }
                    else if (_cacheItems.Count > 0)
                    {
                        tmpDatas.Add(_cacheItems.Pop());
                        if (tmpDatas.Count > count)
                        {
                            tmpDatas.RemoveAt(0);
                        }
                    }
                    else
                    {
                        tmpDatas.Add(_cachePush.Dequeue());
                        if (tmpDatas.Count > count)
                        {
                            tmpDatas.RemoveAt(0);
                        }
                    }
                }
            }
            QuoteTradingHistoryDatas = tmpDatas;
            IsDataFrozen = false;
            }
        }

        /// <summary>
        /// Converts the row's time with the security's timezone and daylight flag.
        /// DateTime.MinValue returns 0.
        /// </summary>
        private long GetEndTimeStamp(QuoteTradingHistoryData data, Security security)
        {
            long endStamp = 0;
            DateTime time = data.TradingTime;
            int timezone = PublicDictionary.instance.get_time_zone(security);
            bool bDaylight = PublicDictionary.instance.get_time_daylights(security);
            if (!time.Equals(DateTime.MinValue))
            {
                endStamp = time.ToTimeStamp(timezone, bDaylight);
            }
            return endStamp;
        }

        /// <summary>
        /// Replays cached trades up to a time. It keeps at most count rows at or before that time,
        /// in cache order, and parses them with the previous close for that date.
        /// </summary>
        private PrivotecObservableCollection<QuoteTradingHistoryData> LoadDataFromSuperTradeCache(DateTime time, int count)
        {
            PrivotecObservableCollection<QuoteTradingHistoryData> result = new PrivotecObservableCollection<QuoteTradingHistoryData>();
            // DateTime.MinValue falls back to CurTime.
            if (time == DateTime.MinValue)
            {
                time = CurTime;
            }
            TradeHistoryReplyData data = TrendDetailsDataCache.instance.GetData(Security, time);
            if (data != null && data.data.Any())
            {
                List<TradeHistoryReplyDataItem> datas = new List<TradeHistoryReplyDataItem>();
                foreach (var item in data.data)
                {
                    // The loop stops at the first row later than time, so only rows before it are
                    // considered.
                    if (item.date_time > time)
                    {
                        break;
                    }
                    datas.Add(item);
                    // A sliding window keeps the last count rows seen. With count 3 over 5 rows,
                    // rows 3 to 5 remain.
                    if (datas.Count > count)
                    {
                        datas.RemoveAt(0);
                    }
                }
                if (datas != null)
                {
                    // As a side effect, this also overwrites the shared _prevclose.
                    _prevclose = TrendDetailsDataCache.instance.RefreshHistoryPrevClose(security, time.Date);
                    result = FetchHelper.FetchPlayTradingHistoryData(datas, security, _prevclose, _isShowVolumnCount);
                }
            }
            return result;
        }
        #endregion

    }
}
