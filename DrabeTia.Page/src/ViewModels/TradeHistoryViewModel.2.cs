/*
 * Keeps a fixed-size window of trade-by-trade rows for the current Security and feeds it to the
 * view through live pushes and on-demand history fetches. StartRefreshDataCommand and the refresh
 * and market commands call RequestTradingData, which reloads a full page and subscribes to pushes
 * that TradeHistory_Pushed appends at the bottom. The view sends ReloadItemsCommand as it resizes
 * or scrolls. Scrolling back through older rows freezes the window, so rows moved out of view go
 * to a stack and new pushes wait in a queue until the user scrolls forward or asks for the newest
 * rows. Both buffers are guarded by locking _cachePush.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Threading;
using DynamicData;
using DrabeTia.Glue;
using DrabeTia.Page.Helpers;
using DrabeTia.UI.Avalonia;
using DrabeTia.Util;
using DrabeTia.Util.Extensions;
using Privotec.Core;
using Privotec.Core.Common;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using Newtonsoft.Json;
using ReactiveUI;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using System.Threading.Tasks;
using System.Security;
using SecurityUtils = DrabeTia.Util.Extensions.SecurityUtilExtension;
using Privotec.Core.Trade;
using System.Collections.Concurrent;
using System.Collections.Generic;
using SkiaSharp;
using Avalonia.Platform;

namespace DrabeTia.Page.ViewModels
{
    public class TradeHistoryViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the live subscriptions so TradeHistory_StopPush can end them before a new one is
        /// made.
        /// </summary>
        private readonly ConcurrentBag<DataPushJob> pushJobs = new ConcurrentBag<DataPushJob>();
        /// <summary>
        /// Static, so RequestTradingData runs one at a time across every instance of this view
        /// model, not just within one.
        /// </summary>
        static SemaphoreSlim refreshTradeSemp = new SemaphoreSlim(1);
        /// <summary>
        /// Serializes ReloadHistoryDatas; its WaitCount lets a running reload give up when a newer
        /// request is already queued.
        /// </summary>
        CountSemaphoreSlim tradeSemp = new CountSemaphoreSlim();
        private bool _isShowing;
        private bool _isShowVolumnCount;
        /// <summary>
        /// Page size last reported by the view; 0 until the first reload, and push trimming and
        /// RequestTradingData's initial reload both depend on it.
        /// </summary>
        private int _cacheItemCount;
        private double _prevclose;
        private bool _isInvalid;
        private Security security;
        private HandiCapAmountSet amountSet;
        private bool _isDataFrozen;
        private bool _isHaveNewest;

        /// <summary>
        /// Same field list is used for the push subscription and for every history fetch, so both
        /// produce rows of the same shape.
        /// </summary>
        private readonly List<QuoteField> _fields = new List<QuoteField>()
            {
                QuoteFields.date_time,
                QuoteFields.latest,
                QuoteFields.volclass,
                QuoteFields.transaction_count,
                QuoteFields.latest_transaction_volume,
                QuoteFields.QZXCCBHL
            };

        /// <summary>
        /// Rows newer than the visible window that were cut off while scrolling back; the top of
        /// the stack is the oldest of them, the row that comes right after the window.
        /// </summary>
        private readonly Stack<QuoteTradingHistoryData> _cacheItems = new Stack<QuoteTradingHistoryData>();
        /// <summary>
        /// Pushed rows that arrived while the window was frozen, in arrival order.
        /// </summary>
        private readonly Queue<QuoteTradingHistoryData> _cachePush = new Queue<QuoteTradingHistoryData>();

        private ObservableCollection<QuoteTradingHistoryData> _quoteTradingHistoryDatas = new ObservableCollection<QuoteTradingHistoryData>();
        public ObservableCollection<QuoteTradingHistoryData> QuoteTradingHistoryDatas
        {
            get => _quoteTradingHistoryDatas;
            set => this.RaiseAndSetIfChanged(ref _quoteTradingHistoryDatas, value);
        }

        private readonly Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>> _refreshTradingHistoryCommand;
        public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> RefreshTradingHistoryCommand => _refreshTradingHistoryCommand.Value;

        public TradeHistoryViewModel()
        {
            // Runs on a Security property change, but only while the view is showing, and requests
            // data for the new value.
            _refreshTradingHistoryCommand = new Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>>(() =>
            {
                return ReactiveCommand
                .Create((AvaloniaPropertyChangedEventArgs arg) =>
                {
                    if (_isShowing)
                    {
                        RequestTradingData((Security)arg.NewValue);
                    }
                });
            });
            // Reloads only when the market name contains the given text starting at its second
            // character, a Security is set and the view is showing.
            _marketChangedCommand = new Lazy<ReactiveCommand<string, Unit>>(() =>
            {
                return ReactiveCommand
                .Create((string market) =>
                {
                    if (Security != null && Security.Market.ToString().IndexOf(market) == 1 && _isShowing)
                    {
                        RequestTradingData(Security);
                    }
                });
            });
            _startRefreshDataCommand = new Lazy<ReactiveCommand<Unit, Unit>>(() =>
            {
                return ReactiveCommand
                .Create(() =>
                {
                    _isShowing = true;
                    if (Security != null)
                    {
                        RequestTradingData(Security);
                    }
                });
            });
            // Pushes are stopped before _isShowing is cleared.
            _stopRefreshDataCommand = new Lazy<ReactiveCommand<Unit, Unit>>(() =>
            {
                return ReactiveCommand
                .Create(() =>
                {
                    TradeHistory_StopPush();
                    _isShowing = false;
                });
            });
            // Skipped after a full reload returned no rows; _isInvalid is reset only by assigning
            // Security.
            _reloadItemsCommand = new Lazy<ReactiveCommand<ItemsReloadEventArgs<QuoteTradingHistoryData>, Unit>>(() =>
            {
                return ReactiveCommand
                .Create((ItemsReloadEventArgs<QuoteTradingHistoryData> arg) =>
                {
                    if (_isShowing && !_isInvalid)
                    {
                        ReloadHistoryDatas(arg);
                    }
                });
            });
        }

        private readonly Lazy<ReactiveCommand<string, Unit>> _marketChangedCommand;
        public ReactiveCommand<string, Unit> MarketChangedCommand => _marketChangedCommand.Value;

        private readonly Lazy<ReactiveCommand<Unit, Unit>> _startRefreshDataCommand;
        public ReactiveCommand<Unit, Unit> StartRefreshDataCommand => _startRefreshDataCommand.Value;

        private readonly Lazy<ReactiveCommand<Unit, Unit>> _stopRefreshDataCommand;
        public ReactiveCommand<Unit, Unit> StopRefreshDataCommand => _stopRefreshDataCommand.Value;

        private readonly Lazy<ReactiveCommand<ItemsReloadEventArgs<QuoteTradingHistoryData>, Unit>> _reloadItemsCommand;
        public ReactiveCommand<ItemsReloadEventArgs<QuoteTradingHistoryData>, Unit> ReloadItemsCommand => _reloadItemsCommand.Value;

        public Security Security
        {
            get => security;
            // A new Security clears the no-data flag so reloads are accepted again.
            set { this.RaiseAndSetIfChanged(ref security, value); _isInvalid = false; }
        }

        /// <summary>
        /// The work runs on the thread pool under the static semaphore. Any exception is logged
        /// with its stack trace only and swallowed, and the semaphore is always released.
        /// </summary>
        async Task RequestTradingData(Security security)
        {
            await Task.Run(async () =>
            {
                await refreshTradeSemp.WaitAsync();
                try
                {
                    if (security.IsBadSecurity()) { return; }
                    _isShowVolumnCount = false;
                    // Volume-count display is turned on only for these markets or for REITs, and
                    // the flag is passed to every later parse and fetch.
                    if (security.Market.IsOneOf(Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShanghaiStockB, Markets.ShanghaiBond, Markets.ShenzhenBond) || SecurityToBlock.Instance.IsREITs(security))
                    {
                        _isShowVolumnCount = true;
                    }
                    // Old subscriptions are stopped first so pushes for the previous Security stop
                    // arriving.
                    TradeHistory_StopPush();
                    // With a known page size, Items = null and Step = 0 sends ReloadHistoryDatas
                    // down its full-reload path.
                    if (_cacheItemCount > 0)
                    {
                        await ReloadHistoryDatas(new ItemsReloadEventArgs<QuoteTradingHistoryData>() { Count = _cacheItemCount, Items = null, Security = security, Step = 0 });
                    }

                    // The previous close must be stored before subscribing, because each pushed
                    // row is parsed against it.
                    var prevclose = await FetchHelper.RefreshPrevClose(security);
                    _prevclose = prevclose;
                    var job = DataCenterExtension.SubscribeTradeHistoryV2(DataCenter.Current, security, _fields);
                    job.Pushed += TradeHistory_Pushed;
                    pushJobs.Add(job);
                }
                catch (Exception ex)
                {
                    Logger.Warning("RequestTradingData;StackTrace:" + ex.StackTrace, true);
                }
                finally
                {
                    refreshTradeSemp.Release();
                }
            });
        }

        /// <summary>
        /// Drops pushes whose code no longer matches Security. Matching rows are either appended at
        /// the bottom or, while frozen, held in _cachePush with IsHaveNewest set.
        /// </summary>
        private void TradeHistory_Pushed(DataPushJob pushJob, DataResponse data_response)
        {
            try
            {
                var data = new TradeHistoryReplyData(data_response as DataResponseV2);
                // usingSource acts as a spin lock: the exchange returns 0 only for the caller that
                // moved it from 0 to 1. Both exits of the block reset it to 0.
                SpinWait.SpinUntil(() => Interlocked.Exchange(ref usingSource, 1) == 0);
                {
                    if (data.Code != this.Security)
                    {
                        Interlocked.Exchange(ref usingSource, 0);
                        Logger.Error($"{nameof(TradeHistory_Pushed)}推送错误 {data.Code}->{Security}", true);
                        return;
                    }
                    Interlocked.Exchange(ref usingSource, 0);
                }

                // Locking _cachePush keeps these appends from interleaving with the scroll and
                // jump-to-newest code, which hold the same lock.
                lock (_cachePush)
                {
                foreach (TradeHistroyDataItem item in data.data)
                {
                    if (QuoteTradingHistoryDatas != null)
                    {
                        // Rows older than the last shown row are ignored; equal times are
                        // accepted.
                        if ((QuoteTradingHistoryDatas.Count <= 0 || (QuoteTradingHistoryDatas.Count > 0 && QuoteTradingHistoryDatas.Last().TradingTime <= item.date_time)))
                        {
                            var historyData = FetchHelper.ParseTradingHistoryData(item, Security, _prevclose, _isShowVolumnCount);
                            if (IsDataFrozen)
                            {
                                _cachePush.Enqueue(historyData);
                                IsHaveNewest = true;
                            }
                            else
                            {
                                _quoteTradingHistoryDatas.Add(historyData);
                                // Keeps the window at the page size. For example, with
                                // _cacheItemCount 50 and 50 rows shown, one added row makes 51 and
                                // the oldest is removed. With a page size of 0, every added row is
                                // removed at once.
                                if (_quoteTradingHistoryDatas.Count > _cacheItemCount)
                                    _quoteTradingHistoryDatas.RemoveAt(0);
                            }
                        }
                    }
                }
                }
                if (!IsDataFrozen)
                {
                    // The backing field gets a new copy, so the notification below hands the view
                    // a different collection instance; the setter is bypassed, so no notification
                    // is raised here.
                    _quoteTradingHistoryDatas = new ObservableCollection<QuoteTradingHistoryData>(QuoteTradingHistoryDatas);
                    RefreshWithoutLagging.ExecuteCurrent(() =>
                    {
                        RaisePropertyChanged(nameof(QuoteTradingHistoryDatas));
                    }, 200);
                }
            }
            catch (Exception ex)
            {
                Logger.Warning("TradeHistory_Pushed;StackTrace:" + ex.StackTrace, true);
            }
        }

        /// <summary>
        /// Calls Stop on the bag of held jobs and then empties it, so a later RequestTradingData
        /// adds only its new job.
        /// </summary>
        void TradeHistory_StopPush()
        {
            pushJobs?.Stop();
            pushJobs?.Clear();
        }

        /// <summary>
        /// 0 when free and 1 when held by the push handler's spin lock.
        /// </summary>
        int usingSource = 0;
        /// <summary>
        /// Items is the view's current list and Count its page size. Step &lt; 0 prepends older
        /// rows fetched from the server. Step &gt; 0 replays cached rows at the bottom.
        /// RefreshNewest jumps to the newest rows, and Items null or empty means a full reload.
        /// </summary>
        async Task ReloadHistoryDatas(ItemsReloadEventArgs<QuoteTradingHistoryData> args)
        {
            if (args.Items != null && args.Items.Count > 0 && args.Items.First().Security != args.Security)
            {
                return;
            }
            await tradeSemp.WaitAsync();
            try
            {
                // When another reload is already waiting, this one yields so only the latest
                // request does the work; the same check is repeated before each fetch.
                if (tradeSemp.WaitCount > 0) { return; }
                // A different, already full list from the view means nothing needs to load.
                if (QuoteTradingHistoryDatas != null && args.Items is not null && QuoteTradingHistoryDatas != args.Items && args.Items.Count == args.Count)
                {
                    return;
                }
                var count = args.Count;
                long startTime = 0;
                // Edits go to a copy, and the bound collection is replaced only when a result is
                // ready.
                ObservableCollection<QuoteTradingHistoryData> tmpDatas = null;
                if (QuoteTradingHistoryDatas == null)
                {
                    tmpDatas = new ObservableCollection<QuoteTradingHistoryData>();
                }
                else
                {
                    tmpDatas = new ObservableCollection<QuoteTradingHistoryData>(QuoteTradingHistoryDatas);
                }

                if (args.RefreshNewest && args.Security == Security)
                {
                    RefreshBottomData(args.Count);
                    return;
                }
                if (args.Security == null)
                {
                    Logger.Warning("获取成交明细Security为null", true);
                    return;
                }
                if (!args.Security.Code.Equals(Security.Code)) { return; }
                // Full reload. It fetches the newest count rows from start time 0, trims the
                // oldest above count, clears both buffers and unfreezes. An empty result leaves an
                // empty list and marks the data invalid.
                if (args.Items is null || args.Items.Count == 0)
                {
                    _cacheItemCount = count;
                    if (tradeSemp.WaitCount > 0) { return; }
                    var result = await FetchHelper.FetchTradingHistoryData(security, _fields, (int)startTime, count, _isShowVolumnCount);
                    if (result != null && result.Count > 0)
                    {
                        while (result.Count > count) { result.RemoveAt(0); }
                        QuoteTradingHistoryDatas = result;
                        _cacheItems.Clear();
                        lock (_cachePush)
                        {
                            _cachePush.Clear();
                        }
                        IsDataFrozen = false;
                    }
                    else
                    {
                        QuoteTradingHistoryDatas = new();
                        Logger.Warning("请求历史成交明细未获取到有效数据", true);
                        _isInvalid = true;
                    }
                    return;
                }
                else if (args.Items?.Count == args.Count && args.Step == 0) { return; }
                else
                {
                    if (QuoteTradingHistoryDatas is null || QuoteTradingHistoryDatas.Count == 0) { return; }
                    else
                    {
                        // Scrolling back anchors on the oldest shown row and asks for 2 - Step
                        // rows. For example, Step -3 requests 5 rows.
                        if (args.Step < 0)
                        {
                            _cacheItemCount = args.Count;
                            startTime = GetEndTimeStamp(QuoteTradingHistoryDatas[0], args.Security);
                            if (tradeSemp.WaitCount > 0) { return; }
                            var result = await FetchHelper.FetchTradingHistoryData(security, _fields, (int)startTime, 2 - args.Step, _isShowVolumnCount);
                            
                            // Fewer than 2 rows changes nothing. Otherwise the first row is
                            // dropped when there are more than 2, and the last row is always
                            // dropped, so 5 returned rows become 3.
                            if (result != null && result.Count >= 2)
                            {
                                if (result.Count > 2)
                                    result.RemoveAt(0);
                                result.RemoveAt(result.Count - 1);
                                // Inserting at index 0 from the newest fetched row backwards
                                // leaves the older rows on top in time order. Rows whose
                                // TradingTime is already shown are skipped.
                                for (int i = result.Count - 1; i >= 0; i--)
                                {
                                    if (!tmpDatas.Any(t => t.TradingTime == result[i].TradingTime))
                                    {
                                        tmpDatas.Insert(0, result[i]);
                                    }
                                }

                                // With a full page in view, overflow is cut from the bottom and
                                // the window freezes. For example, with count 50 and 53 rows,
                                // indices 52, 51 and 50 are pushed in that order, so index 50 ends
                                // up on top of the stack.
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
                                    while (tmpDatas.Count > count) { tmpDatas.RemoveAt(0); }
                                }
                                _cacheItemCount = count; 
                                QuoteTradingHistoryDatas = tmpDatas;
                            }
                            return;
                        }
                        else if (args.Step > 0)
                        {
                            // Each step moves the window one row forward, taking the stack before
                            // the push queue, appending at the bottom and dropping the top row.
                            // When both buffers are empty the loop stops and the window unfreezes,
                            // which also clears IsHaveNewest.
                            if (IsDataFrozen)
                            {
                                lock (_cachePush)
                                {
                                for (int i = args.Step; i > 0; i--)
                                {
                                    if (_cacheItems.Count > 0)
                                    {
                                        tmpDatas.Add(_cacheItems.Pop());
                                        tmpDatas.RemoveAt(0);
                                    }
                                    else if (_cachePush.Count > 0)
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
                                // The window stays frozen only while rows remain in either buffer.
                                IsDataFrozen = _cacheItems.Count == 0 && _cachePush.Count == 0 ? false : true;
                                QuoteTradingHistoryDatas = tmpDatas;
                                }
                            }
                            else
                            {
                                // When not frozen, a positive step only shrinks the window from
                                // the top to the new page size.
                                if (tmpDatas.Count > args.Count)
                                {
                                    while (tmpDatas.Count > args.Count) { tmpDatas.RemoveAt(0); }
                                    QuoteTradingHistoryDatas = tmpDatas;
                                    _cacheItemCount = args.Count;
                                }
                            }
                            
                            return;
                        }
                        else { return; }
                    }
                } 
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message + ex.StackTrace, true);
                return;
            }
            finally
            {
                tradeSemp.Release();
            }
        }

        /// <summary>
        /// Called from ReloadHistoryDatas while tradeSemp is held; it takes the push lock, fills
        /// the window with the newest buffered rows and always unfreezes.
        /// </summary>
        void RefreshBottomData(int count)
        {
            lock (_cachePush)
            {
            ObservableCollection<QuoteTradingHistoryData> tmpDatas = null;
            if (QuoteTradingHistoryDatas == null)
            {
                tmpDatas = new ObservableCollection<QuoteTradingHistoryData>();
            }
            else
            {
                tmpDatas = new ObservableCollection<QuoteTradingHistoryData>(QuoteTradingHistoryDatas);
            }
            // When the queue alone exceeds a page, the stacked rows are all older, so they are
            // discarded. For example, with count 50 and 60 queued rows, the first 10 are dequeued
            // and dropped, and the last 50 are appended, each pushing one row off the top.
            if (_cachePush.Count > count)
            {
                _cacheItems.Clear();
                while (_cachePush.Count > 0)
                {
                    if (_cachePush.Count > count)
                    {
                        _cachePush.Dequeue();
                    }
                    else
                    {
                        tmpDatas.Add(_cachePush.Dequeue());
                        if (tmpDatas.Count > count) { tmpDatas.RemoveAt(0); }
                    }
                }
            }
            else if ((_cacheItems.Count + _cachePush.Count) > 0)
            {
                // Otherwise, stacked rows are popped and discarded, oldest first, until at most
                // count rows remain across both buffers. The remaining stack rows are then
                // appended, followed by the queue, trimming the top to count.
                while ((_cacheItems.Count + _cachePush.Count) > 0)
                {
                    if ((_cacheItems.Count + _cachePush.Count) > count && _cacheItems.Count > 0)
                    {
                        _cacheItems.Pop();
                    }
                    else if (_cacheItems.Count > 0)
                    {
                        tmpDatas.Add(_cacheItems.Pop());
                        if (tmpDatas.Count > count) { tmpDatas.RemoveAt(0); }
                    }
                    else
                    {
                        tmpDatas.Add(_cachePush.Dequeue());
                        if (tmpDatas.Count > count) { tmpDatas.RemoveAt(0); }
                    }
                }
            }
            
            QuoteTradingHistoryDatas = tmpDatas;
            IsDataFrozen = false;
            }
        }

        /// <summary>
        /// Converts the row's time to a timestamp using the Security's time-zone offset and
        /// daylight data. DateTime.MinValue gives 0.
        /// </summary>
        private long GetEndTimeStamp(QuoteTradingHistoryData data, Security security)
        {
            long time = 0;
            DateTime date = data.TradingTime;
            var timeOffset = PublicDictionary.instance.get_time_zone(security);
            var daylights = PublicDictionary.instance.get_time_daylights(security);
            if (!date.Equals(DateTime.MinValue))
            {
                time = PrivotecHelper.ToTimeStamp(date, timeOffset, daylights);
            }
            return time;
        }

        /// <summary>
        /// Not bound by change notification. Setting it false also clears IsHaveNewest, so every
        /// unfreeze hides the new-rows indicator.
        /// </summary>
        protected bool IsDataFrozen
        {
            get { return _isDataFrozen; }
            set { if (!value) { IsHaveNewest = false; } _isDataFrozen = value; }
        }

        /// <summary>
        /// Raised when pushes are queued while frozen, so the view can show that newer rows are
        /// waiting.
        /// </summary>
        public bool IsHaveNewest
        {
            get => _isHaveNewest;
            set => this.RaiseAndSetIfChanged(ref _isHaveNewest, value);
        }

        public HandiCapAmountSet AmountSet
        {
            get => amountSet;
            set => this.RaiseAndSetIfChanged(ref amountSet, value);
        }
    }
}
