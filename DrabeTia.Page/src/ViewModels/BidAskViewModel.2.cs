/*
 * Keeps a five-level ask/bid snapshot for the current Security and keeps it live while the view is
 * showing. The start, security-change and market-change commands all go through RequestAskBidData.
 * It stops existing push jobs, fetches a fresh snapshot with the shared field list, then
 * subscribes a realtime job whose Pushed events land in AskBidData_Pushed. That handler rebuilds
 * each level from the pushed fields, swaps it into the snapshot lists in place and raises one
 * change notification. The _isShowing flag gates the market-change and security-change requests;
 * the stop command sets it and clears push jobs.
 */
#region

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using Avalonia;
using DynamicData;
using Privotec.Api.Quotes;
using Privotec.Core;
using Privotec.Core.Common;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using DrabeTia.Glue;
using DrabeTia.Page.Helpers;
using DrabeTia.Util;
using DrabeTia.Util.Extensions;
using ReactiveUI;
using DataItemType = DrabeTia.Glue.DataItemType;

#endregion

namespace DrabeTia.Page.ViewModels
{
    public class BidAskViewModel : ViewModelBase
    {
        /// <summary>
        /// Each command is built on first read of its public property, so the lambdas capture this
        /// instance only when bound.
        /// </summary>
        private readonly Lazy<ReactiveCommand<string, Unit>> _marketChangeCommand;
        private readonly Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>> _refreshAskBidCommand;
        private readonly Lazy<ReactiveCommand<Unit, Unit>> _startRefreshCommand;
        private readonly Lazy<ReactiveCommand<Unit, Unit>> _stopRefreshCommand;
        private bool _isShowing;

        public BidAskViewModel()
        {
            _marketChangeCommand = new Lazy<ReactiveCommand<string, Unit>>(() =>
            {
                return ReactiveCommand.Create<string>((market) =>
                {
                    // Matching is a substring test on the market's string form, so any Market
                    // whose text contains the argument triggers a refetch, and only while the view
                    // is showing.
                    if (Security is not null && Security.Market.ToString().IndexOf(market) >= 0 && _isShowing)
                        RequestAskBidData(Security);
                });
            });
            _refreshAskBidCommand = new Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>>(() =>
            {
                return ReactiveUI.ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>(
                    arg =>
                    {
                        if (_isShowing)
                            RequestAskBidData((Security)arg.NewValue);
                    });
            });
            _startRefreshCommand = new Lazy<ReactiveCommand<Unit, Unit>>(() =>
            {
                return ReactiveUI.ReactiveCommand.Create(() =>
                {
                    // The flag is raised before the request so later market or security changes
                    // are honoured.
                    _isShowing = true;
                    if (Security != null) RequestAskBidData(Security);
                });
            });
            _stopRefreshCommand = new Lazy<ReactiveCommand<Unit, Unit>>(() =>
            {
                return ReactiveUI.ReactiveCommand.Create(() =>
                {
                    // Push jobs are stopped first, then the flag is lowered, so no new request is
                    // started by the gated commands afterwards.
                    AskBidDataStopPush();
                    _isShowing = false;
                });
            });
        }

        public SecurityAskBidData AskBidData
        {
            get => askBidData;
            set => this.RaiseAndSetIfChanged(ref askBidData, value);
        }

        public Security Security
        {
            get => security;
            set => this.RaiseAndSetIfChanged(ref security, value);
        }

        private SecurityAskBidData askBidData;
        private Security security;


        public Menu Menu
        {
            get => menu;
            set => this.RaiseAndSetIfChanged(ref menu, value);
        }

        private Menu menu;


        public HandiCapAmountSet AmountSet
        {
            get => amountSet;
            set => this.RaiseAndSetIfChanged(ref amountSet, value);
        }

        private HandiCapAmountSet amountSet;

        public ReactiveCommand<string, Unit> MarketChangedCommand => _marketChangeCommand.Value;

        public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> RefreshAskBidDataCommand => _refreshAskBidCommand.Value;

        public ReactiveCommand<Unit, Unit> StartRefreshDataCommand => _startRefreshCommand.Value;

        public ReactiveCommand<Unit, Unit> StopRefreshDataCommand => _stopRefreshCommand.Value;

        /// <summary>
        /// Jobs are added from the Task.Run thread in RequestAskBidData and cleared from command
        /// handlers, hence a concurrent collection.
        /// </summary>
        private readonly ConcurrentBag<DataPushJob> _pushJobs = new();

        /// <summary>
        /// The same list drives the snapshot fetch, the realtime subscription and the parsing of
        /// pushes; stop_brand is read when pricing level 2 in the handler.
        /// </summary>
        private readonly List<QuoteField> _fieldList = new()
        {
            QuoteFields.ask_count_1, QuoteFields.ask_price_1,
            QuoteFields.ask_count_2, QuoteFields.ask_price_2, QuoteFields.ask_count_3,
            QuoteFields.ask_price_3, QuoteFields.ask_count_4, QuoteFields.ask_price_4,
            QuoteFields.ask_count_5, QuoteFields.ask_price_5,
            QuoteFields.bid_count_1, QuoteFields.bid_price_1,
            QuoteFields.bid_count_2, QuoteFields.bid_price_2, QuoteFields.bid_count_3,
            QuoteFields.bid_price_3, QuoteFields.bid_count_4, QuoteFields.bid_price_4,
            QuoteFields.bid_count_5, QuoteFields.bid_price_5, QuoteFields.full_code, QuoteFields.stop_brand
        };

        /// <summary>
        /// The handler looks up each level's FieldInfo here, so every snapshot level must carry a
        /// price field listed as a key, or the indexer throws and the outer catch logs it.
        /// </summary>
        private readonly Dictionary<Field, Field> _dicPriceIdToCountId = new()
        {
            { QuoteFields.bid_price_1, QuoteFields.bid_count_1 },
            { QuoteFields.ask_price_1, QuoteFields.ask_count_1 },
            { QuoteFields.bid_price_2, QuoteFields.bid_count_2 },
            { QuoteFields.ask_price_2, QuoteFields.ask_count_2 },
            { QuoteFields.bid_price_3, QuoteFields.bid_count_3 },
            { QuoteFields.ask_price_3, QuoteFields.ask_count_3 },
            { QuoteFields.bid_price_4, QuoteFields.bid_count_4 },
            { QuoteFields.ask_price_4, QuoteFields.ask_count_4 },
            { QuoteFields.bid_price_5, QuoteFields.bid_count_5 },
            { QuoteFields.ask_price_5, QuoteFields.ask_count_5 }
        };

        /// <summary>
        /// Runs on the thread pool; bad securities are skipped, and any failure is only logged,
        /// leaving the previous AskBidData in place.
        /// </summary>
        private async Task RequestAskBidData(Security security)
        {
            await Task.Run(async () =>
            {
                Logger.Info("STARTRequestAskBidData");
                try
                {
                    if (security.IsBadSecurity())
                        return;
                    // Old jobs are stopped before fetching so pushes for a previous security
                    // cannot land on the new snapshot.
                    AskBidDataStopPush();
                    var (askDatas, bidDatas) = await FetchHelper.FetchSecurityAskBidData(security, _fieldList);
                    AskBidData = new SecurityAskBidData { AskDatas = askDatas, BidDatas = bidDatas };
                    // The subscription starts only after AskBidData is set, because the push
                    // handler reads its AskDatas and BidDatas lists.
                    var job = DataCenter.Current.SubscribeRealtimeV2(security, _fieldList);
                    job.Pushed += AskBidData_Pushed;
                    _pushJobs.Add(job);
                }
                catch (Exception ex)
                {
                    Logger.Error("RequestAskBidData;StackTrace:" + ex.StackTrace);
                }

                Logger.Info("ENDRequestAskBidData");
            });
        }

        private void AskBidDataStopPush()
        {
            // Stops the collected jobs, then empties the bag so the next subscribe starts from
            // nothing.
            _pushJobs?.Stop();
            _pushJobs?.Clear();
        }

        private void AskBidData_Pushed(DataPushJob pushJob, DataResponse rsp_v2)
        {
            try
            {
                if (Security.IsBadSecurity())
                    return;
                var data = new GenericSubscribePushData(rsp_v2 as DataResponseV2, _fieldList).find_data_by_security(security);
                if (data == null) return;
                // A push without both level-1 counts is ignored entirely.
                if (data.Any() && data.ContainsKey(QuoteFields.bid_count_1) &&
                    data.ContainsKey(QuoteFields.ask_count_1))
                {
                    var decimalCount = collection_profile.GetCodeDecimal(security);
                    // Levels are looked up by their Index, not list position; a level missing on
                    // either side aborts the whole update without raising a change.
                    for (var index = 1; index <= AskBidData.AskDatas.Count; index++)
                    {
                        var originAskBidData = AskBidData.AskDatas.FirstOrDefault(t => t.Index == index);
                        var originBidData = AskBidData.BidDatas.FirstOrDefault(t => t.Index == index);
                        if (originAskBidData == null || originBidData == null) return;
                        var askbidData = new QuoteAskBidData(originAskBidData);
                        var bidData = new QuoteAskBidData(originBidData);
                        // A zero price becomes NaN so an empty level shows no price, e.g.
                        // ask_price_3 of 0 gives Price(NaN, decimals); a price absent from the
                        // push keeps the copied value.
                        if (data.ContainsKey(originAskBidData.FieldInfo))
                            askbidData.Price = new Price(data[originAskBidData.FieldInfo].ValueAsDouble() == 0
                                ? double.NaN
                                : data[originAskBidData.FieldInfo].ValueAsDouble(), decimalCount);
                        if (data.ContainsKey(originBidData.FieldInfo))
                            bidData.Price = new Price(data[originBidData.FieldInfo].ValueAsDouble() == 0
                                ? double.NaN
                                : data[originBidData.FieldInfo].ValueAsDouble(), decimalCount);

                        // Counts absent from the push keep the value copied from the original
                        // level.
                        if (data.ContainsKey(_dicPriceIdToCountId[originAskBidData.FieldInfo]))
                            askbidData.Count =
                                data[_dicPriceIdToCountId[originAskBidData.FieldInfo]].ValueAsDouble();
                        if (data.ContainsKey(_dicPriceIdToCountId[originBidData.FieldInfo]))
                            bidData.Count =
                                data[_dicPriceIdToCountId[originBidData.FieldInfo]].ValueAsDouble();
                        // During call auction level 2 is valued at the last ask and first bid
                        // prices, e.g. ask count 300 at a last ask price of 10.5 gives 3150. A
                        // push lacking stop_brand makes this indexer throw, caught below.
                        if (index == 2 && security.GetMarketStatus(data[QuoteFields.stop_brand].ValueAsString()) ==
                            MarketStatus.CallAuction)
                        {
                            askbidData.Amount = askbidData.Count * askBidData.AskDatas.Last().Price.PriceValue;
                            bidData.Amount = bidData.Count * askBidData.BidDatas.First().Price.PriceValue;
                        }
                        else
                        {
                            askbidData.Amount = askbidData.Price.PriceValue * askbidData.Count;
                            bidData.Amount = bidData.Price.PriceValue * bidData.Count;
                        }

                        // Counts are scaled after the amounts are computed, so amounts use raw
                        // shares; with 100 shares per unit a count of 500 becomes 5.
                        var shareCountPerUnit = security.Market.Info.ShareCountPerUnit;
                        askbidData.Count /= shareCountPerUnit;
                        bidData.Count /= shareCountPerUnit;
                        // Each level is swapped in place in the existing lists.
                        AskBidData.AskDatas.Replace(originAskBidData, askbidData);
                        AskBidData.BidDatas.Replace(originBidData, bidData);
                    }

                    // One notification covers all levels rather than one per level.
                    RefreshWithoutLagging.ExecuteCurrent(() =>
                    {
                        RaisePropertyChanged(nameof(AskBidData));
                    });
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.Message + " " + e.StackTrace);
            }
        }
    }
}
