/*
 * Holds the best ask and bid (price, size, previous close) of the bound Security and keeps them
 * current while the widget is visible. _isShowing gates all work: StartRefreshDataHandle sets it
 * and requests, StopRefreshDataHandle clears it and stops pushes, and setting Security or a
 * matching market change also requests. RequestOneAskBidData, on a pool thread, stops old jobs,
 * fetches the previous close and a one-off snapshot, publishes two new QuoteAskBidData objects,
 * then subscribes. Each push copies the current object, changes only the fields it carries, and
 * records signed size changes in Diff.
 */
using Avalonia;
using Avalonia.Controls;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using DrabeTia.Page.Helpers;
using DrabeTia.UI.Avalonia;
using DrabeTia.Util;
using ReactiveUI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;

namespace DrabeTia.Page.ViewModels;

public class OneBidAskViewModel : ViewModelBase
{
    private Security? _security;
    //卖一数据
    private QuoteAskBidData _oneAskData;
    //买一数据
    private QuoteAskBidData? _oneBidData;
    //Ask/Bid请求/推送的Fields
    private readonly List<QuoteField> _bidAskQuoteFields = new List<QuoteField> {
        QuoteFields.ask_price_1, QuoteFields.ask_count_1,
        QuoteFields.bid_price_1, QuoteFields.bid_count_1
    };
    //推送Job
    private readonly ConcurrentBag<DataPushJob> _pushJobs = new ConcurrentBag<DataPushJob>();
    // Guards stopping and adding push jobs together with the request number
    private readonly object _pushLock = new object();
    // Number of the latest request; an older request does not subscribe
    private int _requestId;
    /// <summary>
    /// While false, requests return at once, so a Security set while hidden is only stored until
    /// the start command runs.
    /// </summary>
    private bool _isShowing = false;

    public ReactiveCommand<string, Unit> MarketChangedCommand { get; private set; }

    public ReactiveCommand<Unit, Unit> StartRefreshDataCommand { get; private set; }

    public ReactiveCommand<Unit, Unit> StopRefreshDataCommand { get; private set; }
    public Security? Security
    {
        get
        {
            return _security;
        }
        set
        {
            this.RaiseAndSetIfChanged(ref _security, value);
            // The request runs on every non-null assignment, even when the value is unchanged and
            // no notification was raised.
            if(value != null)
            {
                RequestOneAskBidData();
            }
        }
    }
    public QuoteAskBidData OneAskData
    {
        get => _oneAskData;
        set => this.RaiseAndSetIfChanged(ref _oneAskData, value);
    }

    public QuoteAskBidData? OneBidData
    {
        get => _oneBidData;
        set => this.RaiseAndSetIfChanged(ref _oneBidData, value);
    }

    public OneBidAskViewModel()
    {
        MarketChangedCommand = ReactiveCommand.Create<string>(MarketChanged);
        StartRefreshDataCommand = ReactiveCommand.Create(StartRefreshDataHandle);
        StopRefreshDataCommand = ReactiveCommand.Create(StopRefreshDataHandle);
    }
    /// <summary>
    /// 请求数据
    /// </summary>
    public async Task RequestOneAskBidData()
    {
        // Nothing is requested without a usable Security or while hidden.
        if(Security == null || Security.IsBad()|| !_isShowing)
        {
            return;
        }

        // The whole request runs on a thread-pool thread, so the properties below are set from
        // that thread; any exception is caught and logged with its stack trace only.
        await Task.Run(async () =>
        {
            try
            {
                //先停止之前的推送
                int requestId;
                lock (_pushLock)
                {
                    requestId = ++_requestId;
                    OneAskBidDataStopPush();
                }
                //获取昨收
                double prevclose = await FetchHelper.RefreshPrevClose(Security);
                //请求一次数据
                var rsp = await DataCenter.Current.RequestRealtimeV2(Security, _bidAskQuoteFields);
                var result = new RealtimeReplyData(rsp, null);
                // On a bad reply, or one without an entry for the Security, the error is logged,
                // both displayed values stay as they were and no subscription is made.
                if (result.IsBad() || !result.data.ContainsKey(Security))
                {
                    Logger.Error("RequestOneAskBidData response is bad");
                    return;
                }
                var data = result.data[Security];
                // Both prices are built with the decimal count of this security.
                var decimaldigit = collection_profile.GetCodeDecimal(Security);
                //一卖数据
                var askCount = data.GetValueOrDefault(QuoteFields.ask_count_1).ValueAsDouble();
                // Snapshot objects carry no Diff; their counts are the baseline that the first
                // push is compared against.
                OneAskData = new QuoteAskBidData
                {
                    Price = new Price(data.GetValueOrDefault(QuoteFields.ask_price_1).ValueAsDouble(), decimaldigit),
                    Count = askCount,
                    PrevClose = prevclose,
                    Security = Security
                };
                //一买数据
                var bidCount = data.GetValueOrDefault(QuoteFields.bid_count_1).ValueAsDouble();
                OneBidData = new QuoteAskBidData
                {
                    Price = new Price(data.GetValueOrDefault(QuoteFields.bid_price_1).ValueAsDouble(), decimaldigit),
                    Count = bidCount,
                    PrevClose = prevclose,
                    Security = Security
                };


                // Subscribing only after the snapshot is set makes the first push diff against the
                // snapshot counts.
                lock (_pushLock)
                {
                    if (requestId != _requestId || !_isShowing)
                    {
                        return;
                    }
                    var job = DataCenter.Current.SubscribeRealtimeV2(Security, _bidAskQuoteFields);
                    job.Pushed += OneAskBidData_Pushed;
                    _pushJobs.Add(job);
                }
            }catch(Exception exp)
            {
                Logger.Error("RequestOneAskBidData;StackTrace:" + exp.StackTrace);
            }
        });
    }
    /// <summary>
    /// 市场变更处理
    /// </summary>
    /// <param name="market"></param>
    public void MarketChanged(string market)
    {
        // The security's market text must contain the market text, and the widget must be
        // visible.
        if (Security != null &&
            Security.Market.ToString().IndexOf(market) >= 0 && _isShowing)
        {
            RequestOneAskBidData();
        }
    }
    /// <summary>
    /// 开始刷新数据
    /// </summary>
    public void StartRefreshDataHandle()
    {
        _isShowing = true;
        if(Security != null)
        {
            RequestOneAskBidData();
        }
    }

    public void StopRefreshDataHandle()
    {
        lock (_pushLock)
        {
            _isShowing = false;
            OneAskBidDataStopPush();
        }
    }
    /// <summary>
    /// 停止推送
    /// </summary>
    void OneAskBidDataStopPush()
    {
        _pushJobs?.Stop();
        // 停止后从包里面移除
        _pushJobs?.Clear();
    }
    /// <summary>
    /// 推送数据处理
    /// </summary>
    /// <param name="pushJob"></param>
    /// <param name="rsp_v2"></param>
    void OneAskBidData_Pushed(DataPushJob pushJob, DataResponse rsp_v2)
    {
        // Reads the current Security, so a push for a security that is no longer bound finds no
        // entry below and is ignored.
        if (Security == null || Security.IsBad())
        {
            return;
        }
        var data = new GenericSubscribePushData(rsp_v2 as DataResponseV2, _bidAskQuoteFields);
        var dic = data.find_data_by_security(Security);
        if (dic == null)
        {
            return;
        }
        var decimaldigit = collection_profile.GetCodeDecimal(Security);
        // Price and size are handled separately; each update copies the current object, so
        // PrevClose, Security and the other side's fields carry over.
        if (dic.ContainsKey(QuoteFields.ask_price_1))
        {
            var askData = new QuoteAskBidData(OneAskData);
            askData.Price = new Price(dic.GetValueOrDefault(QuoteFields.ask_price_1).ValueAsDouble(), decimaldigit);
            OneAskData = askData;
        }
        if (dic.ContainsKey(QuoteFields.ask_count_1))
        {
            var count = dic.GetValueOrDefault(QuoteFields.ask_count_1).ValueAsDouble();
            string diff;
            // Example: previous size 500, pushed size 320 gives 180 and Diff "-180"; an equal size
            // gives an empty Diff, which clears the earlier marker.
            var value = Math.Abs(count - OneAskData.Count);
            //求差值,增加为+,减少为-
            if (count > OneAskData.Count)
            {
                diff = "+" + value.ToString();
            }
            else if (count < OneAskData.Count)
            {
                diff = "-" + value.ToString();
            }
            else
            {
                diff = string.Empty;
            }
            // A new object is assigned instead of editing the old one, so bindings see a changed
            // reference and refresh.
            var oneask = new QuoteAskBidData(OneAskData);
            oneask.Count = count;
            oneask.Diff = diff;
            OneAskData = oneask;
        }
        if (dic.ContainsKey(QuoteFields.bid_price_1))
        {
            var bidData = new QuoteAskBidData(OneBidData);
            bidData.Price = new Price(dic.GetValueOrDefault(QuoteFields.bid_price_1).ValueAsDouble(), decimaldigit);
            OneBidData = bidData;
        }
        if (dic.ContainsKey(QuoteFields.bid_count_1))
        {
            // The indexer is used here, since ContainsKey has already confirmed the key.
            var count = dic[QuoteFields.bid_count_1].ValueAsDouble();
            String diff;
            var value = Math.Abs(count - OneBidData.Count);
            //求差值,增加为+,减少为-
            if (count > OneBidData.Count)
            {
                diff = "+" + value.ToString();
            }
            else if (count < OneBidData.Count)
            {
                diff = "-" + value.ToString();
            }
            else
            {
                diff = string.Empty;
            }
            // Diff is replaced on each bid size push, so the marker shows only the latest change.
            var onebid = new QuoteAskBidData(OneBidData);
            onebid.Count = count;
            onebid.Diff = diff;
            OneBidData = onebid;
        }
    }
}
