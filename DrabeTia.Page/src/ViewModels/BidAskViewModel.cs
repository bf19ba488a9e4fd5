/*
 * Keeps the five ask and five bid rows of the current security up to date for the view. A start or
 * refresh request first stops any earlier push jobs. It then builds all ten rows from one realtime
 * request and subscribes, so each push is merged into the rows in place; in history mode it
 * instead reads the cached snapshot at CurTime. Rows are matched by Index, and each row's count
 * field is found through the price-to-count map. Each new row gets a Diff against the row at the
 * same price in the current data. The _isShowing flag gates reloads: start must run before market
 * or security changes reload anything, and stop ends the pushes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using DrabeTia.Page.Helpers;
using DrabeTia.UI.Avalonia;
using DrabeTia.Util;
using DrabeTia.Util.Extensions;
using Avalonia;
using DrabeTia.Util.Inherit;
using Privotec.Cbas;
using DynamicData;
using Privotec.Sdk;
using ReactiveUI;
using Point = Avalonia.Point;

namespace DrabeTia.Page.ViewModels;

/// <summary>
/// 买卖盘ViewModel
/// </summary>
public class BidAskViewModel : ViewModelBase
{
    /// <summary>
    /// 是否正在展示
    /// </summary>
    private bool _isShowing = false;

    bool _isShowTitleBar = true;

    /// <summary>
    /// 买卖盘数据
    /// </summary>
    private SecurityAskBidData? askBidData;

    /// <summary>
    /// 证券数据
    /// </summary>
    private Security? security;

    /// <summary>
    /// 菜单数据
    /// </summary>
    private Menu? menu;

    /// <summary>
    /// 盘口金额设置
    /// </summary>
    private HandiCapAmountSet? amountSet;

    /// <summary>
    /// When true, rows come from the trend-playback history cache at CurTime instead of live
    /// requests, and no push subscription is made. RequestAskBidData and FetchSecurityAskBidData
    /// read it at call time, so set it before a request starts.
    /// </summary>
    public bool IsDataFromSuperTradeCache { get; set; } = false;

    /// <summary>
    /// 买卖盘数据属性
    /// </summary>
    public SecurityAskBidData? AskBidData
    {
        get => askBidData;
        // Assigning a new object notifies bindings here; row changes that update_data makes in
        // place raise this property's change separately.
        set => this.RaiseAndSetIfChanged(ref askBidData, value);
    }

    /// <summary>
    /// 证券信息属性
    /// </summary>
    public Security? Security
    {
        get => security;
        set => this.RaiseAndSetIfChanged(ref security, value);
    }

    /// <summary>
    /// 菜单属性
    /// </summary>
    public Menu? Menu
    {
        get => menu;
        set => this.RaiseAndSetIfChanged(ref menu, value);
    }

    public HandiCapAmountSet? AmountSet
    {
        get => amountSet;
        set => this.RaiseAndSetIfChanged(ref amountSet, value);
    }

    public bool IsShowTitleBar
    {
        get
        {
            return _isShowTitleBar;
        }
        set => this.RaiseAndSetIfChanged(ref _isShowTitleBar, value);
    }

    /// <summary>
    /// Backing field of CurTime; writing it directly skips the history reload that the setter does.
    /// </summary>
    public DateTime _CurTime;

    /// <summary>
    ///  当前时间,SuperTrade是历史时间的证券快照数据
    /// </summary>
    public DateTime CurTime
    {
        get
        {
            return _CurTime;
        }
        set
        {
            // An exactly equal time returns early, so setting the same moment twice does not
            // reload the snapshot.
            if (DateTime.Compare(_CurTime, value) == 0) return;
            _CurTime = value;
            // UpdateHistoryData is async void, so the setter returns before the rows change.
            // Outside history mode it only builds rows when none exist.
            UpdateHistoryData();
        }
    }

    /// <summary>
    /// Holds every live subscription made by RequestAskBidData; AskBidDataStopPush stops and
    /// empties it before each new request, so only one security's pushes feed update_data.
    /// </summary>
    readonly ConcurrentBag<DataPushJob> _pushJobs = new ConcurrentBag<DataPushJob>();
    /// <summary>
    /// The ten price and count fields that are requested and subscribed, plus full_code and
    /// stop_brand; stop_brand is read to tell whether the market is in call auction for the level-2
    /// amount.
    /// </summary>
    readonly List<QuoteField> _fieldList = new()
    {
            QuoteFields.ask_count_1,  QuoteFields.ask_price_1, QuoteFields.ask_count_2, QuoteFields.ask_price_2,
            QuoteFields.ask_count_3, QuoteFields.ask_price_3,  QuoteFields.ask_count_4, QuoteFields.ask_price_4,
            QuoteFields.ask_count_5, QuoteFields.ask_price_5,  QuoteFields.bid_count_1, QuoteFields.bid_price_1,
            QuoteFields.bid_count_2, QuoteFields.bid_price_2,  QuoteFields.bid_count_3, QuoteFields.bid_price_3,
            QuoteFields.bid_count_4, QuoteFields.bid_price_4,  QuoteFields.bid_count_5, QuoteFields.bid_price_5,
            QuoteFields.full_code, QuoteFields.stop_brand,
    };

    /// <summary>
    /// Lets update_data find the count field that pairs with a row's FieldInfo, which always holds
    /// a price field; a FieldInfo missing from this map would throw on lookup.
    /// </summary>
    readonly Dictionary<Field, Field> _dicPriceIdToCountId = new()
        {
            {QuoteFields.bid_price_1, QuoteFields.bid_count_1},{QuoteFields.ask_price_1, QuoteFields.ask_count_1},
            {QuoteFields.bid_price_2, QuoteFields.bid_count_2},{QuoteFields.ask_price_2, QuoteFields.ask_count_2},
            {QuoteFields.bid_price_3, QuoteFields.bid_count_3},{QuoteFields.ask_price_3, QuoteFields.ask_count_3},
            {QuoteFields.bid_price_4, QuoteFields.bid_count_4},{QuoteFields.ask_price_4, QuoteFields.ask_count_4},
            {QuoteFields.bid_price_5, QuoteFields.bid_count_5},{QuoteFields.ask_price_5, QuoteFields.ask_count_5},
        };

    /// <summary>
    /// 市场变更命令
    /// </summary>
    public ReactiveCommand<string, Unit> MarketChangedCommand => _marketChangeCommand.Value;

    /// <summary>
    /// 刷新买卖盘数据命令
    /// </summary>
    public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> RefreshAskBidDataCommand => _refreshAskBidCommand.Value;

    /// <summary>
    /// 开始刷新数据命令
    /// </summary>
    public ReactiveCommand<Unit, Unit> StartRefreshDataCommand => _startRefreshCommand.Value;

    /// <summary>
    /// 停止刷新数据命令
    /// </summary>
    public ReactiveCommand<Unit, Unit> StopRefreshDataCommand => _stopRefreshCommand.Value;

    /// <summary>
    /// 市场变更命令
    /// </summary>
    private readonly Lazy<ReactiveCommand<string, Unit>> _marketChangeCommand;

    /// <summary>
    /// 刷新买卖盘数据命令
    /// </summary>
    private readonly Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>> _refreshAskBidCommand;

    /// <summary>
    /// 开始刷新买卖盘数据命令
    /// </summary>
    private readonly Lazy<ReactiveCommand<Unit, Unit>> _startRefreshCommand;

    /// <summary>
    /// 停止刷新买卖盘数据命令
    /// </summary>
    private readonly Lazy<ReactiveCommand<Unit, Unit>> _stopRefreshCommand;

    /// <summary>
    /// 返回买卖盘ViewModel的实例
    /// </summary>
    public BidAskViewModel()
    {
        // Reloads only when the market text is non-empty, a security is set, the view is showing,
        // and the security's Market string contains the text.
        _marketChangeCommand = new(() => ReactiveCommand.Create<string>(market =>
        {
            if (string.IsNullOrEmpty(market))
            {
                return;
            }
            if (null != Security && Security.Market.ToString().IndexOf(market) >= 0 && _isShowing)
            {
                // The task is discarded; errors are logged inside RequestAskBidData and never
                // reach the command.
                _ = RequestAskBidData(Security);
            }
        }));

        _refreshAskBidCommand = new Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>>(() => ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>(arg =>
        {
            if (_isShowing && arg != null)
            {
                // The event's new value is cast to Security, so this command expects a property
                // change whose value is a Security; a null argument is skipped.
                _ = RequestAskBidData((Security)arg.NewValue);
            }
        }));

        _startRefreshCommand = new(() => ReactiveCommand.Create(() =>
        {
            // Set before the request so that the market and refresh commands also start reloading.
            _isShowing = true;
            if (null != Security)
                _ = RequestAskBidData(Security);
        }));

        _stopRefreshCommand = new(() => ReactiveCommand.Create(() =>
        {
            // Pushes stop before the flag clears; after this only StartRefreshDataCommand reloads,
            // because the other commands check the flag.
            AskBidDataStopPush();
            _isShowing = false;
        }));
    }

    /// <summary>
    /// 请求买卖盘数据
    /// </summary>
    /// <param name="security">证券信息</param>
    /// <returns>返回成功失败</returns>
    private async Task RequestAskBidData(Security security)
    {
        // The body runs on the thread pool, so the awaits and logging stay off the caller's
        // thread; the returned Task ends when the body does.
        await Task.Run(async () =>
        {
            Logger.Info($"STARTRequestAskBidData", true);
            try
            {
                if (security.IsBadSecurity())
                    return;

                // Earlier subscriptions are dropped first so that a previous security's pushes
                // cannot overwrite the new rows.
                AskBidDataStopPush();

                if(IsDataFromSuperTradeCache)
                {
                    // History mode merges the cached snapshot into the existing rows and makes no
                    // subscription; if AskBidData is still null, update_data leaves it null.
                    UpdateDataBySuperTradeCurTime();
                    return;
                }
                // The snapshot is loaded and AskBidData set before subscribing, since update_data
                // ignores pushes while AskBidData.AskDatas is null.
                var result = await FetchSecurityAskBidData(security, _fieldList);
                AskBidData = new SecurityAskBidData
                {
                    AskDatas = result.Item1,
                    BidDatas = result.Item2
                };
                // The subscription uses the same field list, so pushes carry the fields that
                // update_data looks up.
                var job = DataCenter.Current.SubscribeRealtimeV2(security, _fieldList);
                job.Pushed += AskBidData_Pushed;
                _pushJobs.Add(job);
                    
            }
            catch (Exception exp)
            {
                // Failures are only logged; AskBidData keeps whatever was set before the throw.
                Logger.Error($"RequestAskBidData;StackTrace:{exp.StackTrace}", true);
            }
             
            Logger.Info($"ENDRequestAskBidData", true);
        });
    }

    /// <summary>
    /// 获取买卖盘数据
    /// </summary>
    /// <param name="security">证券信息</param>
    /// <param name="fieldList">买卖盘字段列表</param>
    /// <returns>返回买卖盘数据集合</returns>
    internal async Task<Tuple<PrivotecObservableCollection<QuoteAskBidData>, PrivotecObservableCollection<QuoteAskBidData>>> FetchSecurityAskBidData(Security security, List<QuoteField> fieldList)
    {
        // Every row gets the same previous close: the cached one for CurTime's date in history
        // mode, otherwise a freshly fetched one.
        var prevclose = 0.0;
        if(IsDataFromSuperTradeCache)
            prevclose = TrendDetailsDataCache.instance.RefreshHistoryPrevClose(security, CurTime.Date);
        else
            prevclose = await FetchHelper.RefreshPrevClose(security);

        var askDataList = new PrivotecObservableCollection<QuoteAskBidData>();
        var bidDataList = new PrivotecObservableCollection<QuoteAskBidData>();
        var decimaldigit = security.GetCodeDecimal();
        try
        {
            var rsp = await DataCenter.Current.RequestRealtimeV2(security, fieldList);
            var result = new RealtimeReplyData(rsp, null);
            // A bad reply, or one without this security, yields two empty lists; update_data then
            // has no levels to loop over.
            if (result.IsBad() || !result.data.ContainsKey(security))
            {
                Logger.Error("FetchSecurityAskBidData response is bad", true);
                return Tuple.Create(askDataList, bidDataList);
            }
            Dictionary<Field, object> data = result.data[security];

            // Ask rows are added from level 5 down to level 1, and bid rows from level 1 up to 5,
            // so AskDatas.Last() and BidDatas.First() are the two level-1 rows. Amount is price
            // times the count as received, before Count is divided into units below; e.g. price
            // 10.50 and count 3000 with 100 shares per unit give Amount 31500 and Count 30.
            var ask5 = new QuoteAskBidData
            {
                Index = 5,
                Price = new Price(data.GetValueOrDefault(QuoteFields.ask_price_5).ValueAsDouble(), decimaldigit),
                Count = (double)data.GetValueOrDefault(QuoteFields.ask_count_5).ValueAsDouble(),
                Amount = (double)data.GetValueOrDefault(QuoteFields.ask_price_5).ValueAsDouble() * (double)data.GetValueOrDefault(QuoteFields.ask_count_5).ValueAsDouble(),
                PrevClose = prevclose,
                Security = security,
                FieldInfo = QuoteFields.ask_price_5
            };
            // Diff is computed against the rows currently held in askBidData; on the first load
            // that is null and Diff stays unset.
            this.calc_bid_sak_diff(ask5, true);
            askDataList.Add(ask5);

            var ask4 = new QuoteAskBidData
            {
                Index = 4,
                Price = new Price(data.GetValueOrDefault(QuoteFields.ask_price_4).ValueAsDouble(), decimaldigit),
                Count = (double)data.GetValueOrDefault(QuoteFields.ask_count_4).ValueAsDouble(),
                Amount = (double)data.GetValueOrDefault(QuoteFields.ask_price_4).ValueAsDouble() * (double)data.GetValueOrDefault(QuoteFields.ask_count_4).ValueAsDouble(),
                PrevClose = prevclose,
                Security = security,
                FieldInfo = QuoteFields.ask_price_4
            };
            this.calc_bid_sak_diff(ask4, true);
            askDataList.Add(ask4);

            var ask3 = new QuoteAskBidData
            {
                Index = 3,
                Price = new Price(data.GetValueOrDefault(QuoteFields.ask_price_3).ValueAsDouble(), decimaldigit),
                Count = (double)data.GetValueOrDefault(QuoteFields.ask_count_3).ValueAsDouble(),
                Amount = (double)data.GetValueOrDefault(QuoteFields.ask_price_3).ValueAsDouble() * (double)data.GetValueOrDefault(QuoteFields.ask_count_3).ValueAsDouble(),
                PrevClose = prevclose,
                Security = security,
                FieldInfo = QuoteFields.ask_price_3
            };
            this.calc_bid_sak_diff(ask3, true);
            askDataList.Add(ask3);

            // In call auction the level-2 amount uses the level-1 price with the level-2 count.
            // For example, ask_price_1 10.50, ask_price_2 10.52 and ask_count_2 1200 give 12600
            // instead of 12624. stop_brand is read with the indexer, so unlike the other fields it
            // must be in the reply.
            var ask2 = new QuoteAskBidData
            {
                Index = 2,
                Price = new Price(data.GetValueOrDefault(QuoteFields.ask_price_2).ValueAsDouble(), decimaldigit),
                Count = (double)data.GetValueOrDefault(QuoteFields.ask_count_2).ValueAsDouble(),
                /**
                 * 针对于历史数据中出现的售价金额一列出现异常值(指的是集合竞价那段时间因未成交买卖盘两边所出现的负数情况)，
                 * 这边做了一下当前时间是集合竞价时间的情况下需要做以下处理
                 * 卖二金额 = 卖价1 * 卖盘量2
                 * 买二金额 = 买价1 * 买盘量2
                 * 这样就不会出现一下卖一，卖二，卖三，卖四，卖五 价格为0 导致卖价金额为负数的情况了。
                */
                Amount = security.GetMarketStatus(data[QuoteFields.stop_brand].ValueAsString()) == MarketStatus.CallAuction 
                    ? data.GetValueOrDefault(QuoteFields.ask_price_1).ValueAsDouble() * (double)data.GetValueOrDefault(QuoteFields.ask_count_2).ValueAsDouble() 
                    : data.GetValueOrDefault(QuoteFields.ask_price_2).ValueAsDouble() * (double)data.GetValueOrDefault(QuoteFields.ask_count_2).ValueAsDouble(),
                PrevClose = prevclose,
                Security = security,
                FieldInfo = QuoteFields.ask_price_2
            };
            this.calc_bid_sak_diff(ask2, true);
            askDataList.Add(ask2);

            var ask1 = new QuoteAskBidData
            {
                Index = 1,
                Price = new Price(data.GetValueOrDefault(QuoteFields.ask_price_1).ValueAsDouble(), decimaldigit),
                Count = (double)data.GetValueOrDefault(QuoteFields.ask_count_1).ValueAsDouble(),
                Amount = (double)data.GetValueOrDefault(QuoteFields.ask_price_1).ValueAsDouble() * (double)data.GetValueOrDefault(QuoteFields.ask_count_1).ValueAsDouble(),
                PrevClose = prevclose,
                Security = security,
                FieldInfo = QuoteFields.ask_price_1
            };
            // Uses the default bAsk of true, so it is compared with the ask side.
            this.calc_bid_sak_diff(ask1);
            askDataList.Add(ask1);

            var bid1 = new QuoteAskBidData
            {
                Index = 1,
                Price = new Price(data.GetValueOrDefault(QuoteFields.bid_price_1).ValueAsDouble(), decimaldigit),
                Count = (double)data.GetValueOrDefault(QuoteFields.bid_count_1).ValueAsDouble(),
                Amount = (double)data.GetValueOrDefault(QuoteFields.bid_price_1).ValueAsDouble() * (double)data.GetValueOrDefault(QuoteFields.bid_count_1).ValueAsDouble(),
                PrevClose = prevclose,
                Security = security,
                FieldInfo = QuoteFields.bid_price_1
            };
            this.calc_bid_sak_diff(bid1, false);
            bidDataList.Add(bid1);

            // Same call-auction rule as ask level 2, using bid_price_1 with bid_count_2.
            var bid2 = new QuoteAskBidData
            {
                Index = 2,
                Price = new Price(data.GetValueOrDefault(QuoteFields.bid_price_2).ValueAsDouble(), decimaldigit),
                Count = (double)data.GetValueOrDefault(QuoteFields.bid_count_2).ValueAsDouble(),
                /**
                 * 针对于历史数据中出现的售价金额一列出现异常值(指的是集合竞价那段时间因未成交买卖盘两边所出现的负数情况)，
                 * 这边做了一下当前时间是集合竞价时间的情况下需要做以下处理
                 * 卖二金额 = 卖价1 * 卖盘量2
                 * 买二金额 = 买价1 * 买盘量2
                 * 这样就不会出现一下买一或者卖一，买二或者卖二，买三，买四，买五 价格为0 导致买或者卖价金额为负数的情况了。
                */
                Amount = security.GetMarketStatus(data[QuoteFields.stop_brand].ValueAsString()) == MarketStatus.CallAuction
                    ? data.GetValueOrDefault(QuoteFields.bid_price_1).ValueAsDouble() * (double)data.GetValueOrDefault(QuoteFields.bid_count_2).ValueAsDouble()
                    : data.GetValueOrDefault(QuoteFields.bid_price_2).ValueAsDouble() * (double)data.GetValueOrDefault(QuoteFields.bid_count_2).ValueAsDouble(),
                PrevClose = prevclose,
                Security = security,
                FieldInfo = QuoteFields.bid_price_2
            };
            this.calc_bid_sak_diff(bid2, false);
            bidDataList.Add(bid2);

            var bid3 = new QuoteAskBidData
            {
                Index = 3,
                Price = new Price(data.GetValueOrDefault(QuoteFields.bid_price_3).ValueAsDouble(), decimaldigit),
                Count = (double)data.GetValueOrDefault(QuoteFields.bid_count_3).ValueAsDouble(),
                Amount = (double)data.GetValueOrDefault(QuoteFields.bid_price_3).ValueAsDouble() * (double)data.GetValueOrDefault(QuoteFields.bid_count_3).ValueAsDouble(),
                PrevClose = prevclose,
                Security = security,
                FieldInfo = QuoteFields.bid_price_3
            };
            this.calc_bid_sak_diff(bid3, false);
            bidDataList.Add(bid3);

            var bid4 = new QuoteAskBidData
            {
                Index = 4,
                Price = new Price(data.GetValueOrDefault(QuoteFields.bid_price_4).ValueAsDouble(), decimaldigit),
                Count = (double)data.GetValueOrDefault(QuoteFields.bid_count_4).ValueAsDouble(),
                Amount = (double)data.GetValueOrDefault(QuoteFields.bid_price_4).ValueAsDouble() * (double)data.GetValueOrDefault(QuoteFields.bid_count_4).ValueAsDouble(),
                PrevClose = prevclose,
                Security = security,
                FieldInfo = QuoteFields.bid_price_4
            };
            this.calc_bid_sak_diff(bid4, false);
            bidDataList.Add(bid4);

            var bid5 = new QuoteAskBidData
            {
                Index = 5,
                Price = new Price(data.GetValueOrDefault(QuoteFields.bid_price_5).ValueAsDouble(), decimaldigit),
                Count = (double)data.GetValueOrDefault(QuoteFields.bid_count_5).ValueAsDouble(),
                Amount = (double)data.GetValueOrDefault(QuoteFields.bid_price_5).ValueAsDouble() * (double)data.GetValueOrDefault(QuoteFields.bid_count_5).ValueAsDouble(),
                PrevClose = prevclose,
                Security = security,
                FieldInfo = QuoteFields.bid_price_5
            };
            this.calc_bid_sak_diff(bid5, false);
            bidDataList.Add(bid5);

            // Counts are turned into units of ShareCountPerUnit, after Amount has already used the
            // count as received.
            var volumeUnit = security.Market.Info.ShareCountPerUnit;
            foreach (var item in askDataList)
            {
                item.Count /= (volumeUnit);
                this.calc_bid_sak_diff(item, true);
            }

            foreach (var item in bidDataList)
            {
                item.Count /= (volumeUnit);
                this.calc_bid_sak_diff(item, false);
            }
        }
        catch (Exception ex)
        {
            // On an exception the lists are returned with whatever rows were added before it.
            Logger.Error($"Message:{ex.Message}\nStackTrace:{ex.StackTrace}", true);
        }
        return new Tuple<PrivotecObservableCollection<QuoteAskBidData>, PrivotecObservableCollection<QuoteAskBidData>>(askDataList, bidDataList);
    }
    /// <summary>
    /// 计算买卖盘差值
    /// </summary>
    /// <param name="data">买卖盘数据</param>
    /// <param name="bAsk">是否卖盘</param>
    public void calc_bid_sak_diff(QuoteAskBidData data, bool bAsk = true)
    {
        if (null == data)
        {
            return;
        }
        // Only a valid, positive count and price are compared; otherwise Diff stays as it was.
        if (data.Count.IsBad() || data.Count <= 0 || data.Price.PriceValue.IsBad() || data.Price.PriceValue <= 0)
            return;
            
        // The earlier row is matched by equal price on the same side, not by level. A price that
        // moves from level 2 to level 1 is therefore still compared with its own earlier size.
        QuoteAskBidData? i = !bAsk ? askBidData?.BidDatas?.FirstOrDefault(t => t.Price.PriceValue == data.Price.PriceValue)
            : askBidData?.AskDatas?.FirstOrDefault(t => t.Price.PriceValue == data.Price.PriceValue);
        if (null == i)
            return;

        var v = (double)0;
        var prevCout = i.Count;
        var curCout = data.Count;
        // With no earlier size at that price, Diff is left untouched. For example, a previous
        // count of 30 and a new count of 45 give "+15"; a new count of 20 gives "-10"; an equal
        // count gives an empty string.
        if (prevCout > 0)
        {
            var diff = string.Empty;
            v = Math.Abs(curCout - prevCout);
            if (curCout > prevCout)
            {
                diff = $"+{v}";
            }
            else if (curCout < prevCout)
            {
                diff = $"-{v}";
            }
            else
            {
                diff = string.Empty;
            }
            data.Diff = diff;
        }
    }

    /// <summary>
    /// 买卖盘停止推送
    /// </summary>
    private void AskBidDataStopPush()
    {
        // Stops every job in the bag, then empties it so the next request starts with none.
        _pushJobs?.Stop();
        _pushJobs?.Clear();
    }

    /// <summary>
    /// 买卖盘推送后处理
    /// </summary>
    /// <param name="pushJob">推送工作类</param>
    /// <param name="rsp_v2">响应体</param>
    private void AskBidData_Pushed(DataPushJob pushJob, DataResponse rsp_v2)
    {
        try
        {
            // Runs on the push thread; the security field read below is the same one the Security
            // property returns.
            if (Security.IsBadSecurity()) return;

            // Only the fields of _fieldList for this security are taken from the push; any error
            // is logged and the push is dropped.
            var data = new GenericSubscribePushData(rsp_v2 as DataResponseV2, _fieldList).find_data_by_security(security);
            update_data(data);
        }
        catch (Exception ex)
        {
            Logger.Error($"{ex.Message} {ex.StackTrace}", true);
        }
    }

    /// <summary>
    /// 更新买卖盘数据
    /// </summary>
    /// <param name="data">买卖盘数据</param>
    private void update_data(Dictionary<Field, object> data)
    {
        if (null == data) return;

        var decimaldigit = security.GetCodeDecimal();

        // No rows exist before the first snapshot, so pushes that arrive earlier are dropped.
        if (AskBidData?.AskDatas == null)
        {
            return;
        }

        // Levels 1 to the row count are matched by Index on both sides. If a level is missing on
        // either side, the method returns without raising the property change.
        for (var index = 1; index <= AskBidData.AskDatas.Count; index++)
        {
            QuoteAskBidData askData = AskBidData.AskDatas.FirstOrDefault(t => t.Index == index);
            QuoteAskBidData bidData = AskBidData.BidDatas.FirstOrDefault(t => t.Index == index);
            if (askData == null || bidData == null)
            {
                return;
            }
            // Copies are edited and then swapped in, so each level becomes a new row object in the
            // collection.
            QuoteAskBidData temptask = new QuoteAskBidData(askData);
            QuoteAskBidData tempbid = new QuoteAskBidData(bidData);

            // Fields are applied only when both level-1 counts are present; otherwise the
            // unchanged copies are swapped in.
            if (data.Any() && data.ContainsKey(QuoteFields.bid_count_1) && data.ContainsKey(QuoteFields.ask_count_1))
            {
                if (data.ContainsKey(askData.FieldInfo))
                {
                    // A zero price is stored as NaN, so the Amount computed from it is NaN too.
                    temptask.Price = new Price(data[askData.FieldInfo].ValueAsDouble() == 0 ? double.NaN : data[askData.FieldInfo].ValueAsDouble(), decimaldigit);
                }
                if (data.ContainsKey(bidData.FieldInfo))
                {
                    tempbid.Price = new Price(data[bidData.FieldInfo].ValueAsDouble() == 0 ? double.NaN : data[bidData.FieldInfo].ValueAsDouble(), decimaldigit);
                }
                // Each count is found through the price-to-count map, using the row's price field.
                if (data.ContainsKey(_dicPriceIdToCountId[askData.FieldInfo]))
                {
                    temptask.Count = data[_dicPriceIdToCountId[askData.FieldInfo]].ValueAsDouble();
                }
                if (data.ContainsKey(_dicPriceIdToCountId[bidData.FieldInfo]))
                {
                    tempbid.Count = data[_dicPriceIdToCountId[bidData.FieldInfo]].ValueAsDouble();
                }

                // Level 2 follows the same call-auction rule as the initial load. Level 1 was
                // already replaced in the previous pass, so AskDatas.Last() and BidDatas.First()
                // give the newly pushed level-1 prices.
                if (index == 2) 
                {
                    /**
                     * 针对于历史数据中出现的售价金额一列出现异常值(指的是集合竞价那段时间因未成交买卖盘两边所出现的负数情况)，
                     * 这边做了一下当前时间是集合竞价时间的情况下需要做以下处理
                     * 卖二金额 = 卖价1 * 卖盘量2
                     * 买二金额 = 买价1 * 买盘量2
                     * 这样就不会出现一下买一或者卖一，买二或者卖二，买三，买四，买五 价格为0 导致买或者卖价金额为负数的情况了。
                    */
                    if (security.GetMarketStatus(data[QuoteFields.stop_brand].ValueAsString()) == MarketStatus.CallAuction)
                    {
                        temptask.Amount = temptask.Count * askBidData.AskDatas.Last().Price.PriceValue;
                        tempbid.Amount = tempbid.Count * askBidData.BidDatas.First().Price.PriceValue;
                    }
                    else
                    {
                        temptask.Amount = temptask.Price.PriceValue * temptask.Count;
                        tempbid.Amount = tempbid.Price.PriceValue * tempbid.Count;
                    }
                }
                else
                {
                    temptask.Amount = temptask.Price.PriceValue * temptask.Count;
                    tempbid.Amount = tempbid.Price.PriceValue * tempbid.Count;
                }

                // The amounts above used Count before this division into units.
                var volumeUnit = security.Market.Info.ShareCountPerUnit;
                
                temptask.Count /= volumeUnit;
                tempbid.Count /= volumeUnit;

                // Diffs are taken before the swap, so the old row at the same price is still in
                // the collection to compare against.
                calc_bid_sak_diff(temptask, true);
                calc_bid_sak_diff(tempbid, false);
            }

            // ListEx.Replace puts the new row at the old row's position, which keeps the level
            // order of both lists.
            DynamicData.ListEx.Replace(askBidData.AskDatas, askData, temptask);
            DynamicData.ListEx.Replace(askBidData.BidDatas, bidData, tempbid);
        }

        // The AskBidData change is raised through RefreshWithoutLagging with a refresh interval of
        // 700, instead of on every push.
        RefreshWithoutLagging.ExecuteCurrent(() =>
        {
            RaisePropertyChanged("AskBidData");
        }, refreshInterval:700);
    }

    
    /// <summary>
    /// 更新趋势图的买卖盘数据做SuperTrader
    /// </summary>
    private async void UpdateHistoryData()
    {
        // When no rows exist yet, a full load builds the ten levels; in history mode it uses the
        // previous close for CurTime's date.
        try
        {
            if(null == AskBidData)
            {
                var result = await FetchSecurityAskBidData(security, _fieldList);
                AskBidData = new SecurityAskBidData
                {
                    AskDatas = result.Item1,
                    BidDatas = result.Item2
                };
            }
        }
        catch (Exception ex)
        {
            Logger.Error($"{nameof(UpdateHistoryData)} {ex.Message} {ex.StackTrace}", true);
        }
        // The cached snapshot at CurTime is then merged; outside history mode this call does
        // nothing.
        UpdateDataBySuperTradeCurTime();
    }

    /// <summary>
    /// 更新趋势图的买卖盘数据做SuperTrader根据当前的选择时间而变化
    /// </summary>
    private void UpdateDataBySuperTradeCurTime()
    {
        // This guard keeps a CurTime change outside history mode from overwriting live rows.
        if (IsDataFromSuperTradeCache == false) return;
        
        try
        {
            // Looks up the history cache entry for this security at CurTime.
            var dicOrig = TrendDetailsDataCache.instance.GetDataItem(Security, CurTime, _fieldList);
            Dictionary<Field, object> dic = new Dictionary<Field, object>();
            if (dicOrig != null)
            {
                dic = dicOrig.ConvertToObjectDic();
                // Every requested field gets a key, null when absent, so update_data's ContainsKey
                // checks pass and its stop_brand lookup finds a key.
                foreach (var column in _fieldList)
                {
                    if (!dic.ContainsKey(column))
                    {
                        dic[column] = null;
                    }
                }
            };
        
            // With no cache entry the dictionary is empty: update_data applies no fields, but it
            // still swaps in copies and raises the refresh.
            update_data(dic);
        }
        catch (Exception ex)
        {
            Logger.Error($"{nameof(UpdateDataBySuperTradeCurTime)} {ex.Message} {ex.StackTrace}", true);
        }
    }
}
