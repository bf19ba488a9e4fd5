/*
 * Shows the level-1 ask and bid (price and count) for Security, first from a one-off realtime
 * request and then from push updates. Requests run only while the start command has set
 * _isShowing. They are triggered by assigning a non-null Security, by the start command, or by a
 * market change that matches Security. Each request bumps _requestVersion under _pushLock and
 * subscribes only if its version is still the latest and the view is still showing. Pushes replace
 * OneAskData and OneBidData with copies that carry the new price, count and a signed count change.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using Privotec.Api.Quotes;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using DrabeTia.Page.Helpers;
using ReactiveUI;

namespace DrabeTia.Page.ViewModels
{
    public class OneBidAskViewModel : ViewModelBase
    {
        public ReactiveCommand<string, Unit> MarketChangedCommand { get; private set; }
        public ReactiveCommand<Unit, Unit> StartRefreshDataCommand { get; private set; }
        public ReactiveCommand<Unit, Unit> StopRefreshDataCommand { get; private set; }

        private Security _security;
        private bool _isShowing;
        /// <summary>
        /// Counter that identifies the newest request; a new request and a stop both increment it,
        /// which invalidates any request still in flight.
        /// </summary>
        private int _requestVersion;
        /// <summary>
        /// Guards the version counter, the hide step in stop and a request's check-then-subscribe
        /// step, so a stop cannot slip in between a request's version check and its subscription.
        /// </summary>
        private readonly object _pushLock = new object();

        public Security Security
        {
            get => _security;
            set
            {
                // The request below runs on every non-null assignment, even when the value did not
                // change; it returns at once unless the view is showing.
                this.RaiseAndSetIfChanged(ref _security, value);
                if (value != null)
                {
                    RequestOneAskBidData();
                }
            }
        }
        private QuoteAskBidData _oneAskData;
        private QuoteAskBidData _oneBidData;
        private readonly List<QuoteField> _bidAskQuoteFields = new List<QuoteField> {
                        QuoteFields.ask_price_1,
                        QuoteFields.ask_count_1,
                        QuoteFields.bid_price_1,
                        QuoteFields.bid_count_1
                    };
        /// <summary>
        /// Holds the active push jobs; it is emptied whenever a request starts or the view stops.
        /// </summary>
        private readonly ConcurrentBag<DataPushJob> _pushJobs = new ConcurrentBag<DataPushJob>();
        public QuoteAskBidData OneAskData
        {
            get => _oneAskData;
            set => this.RaiseAndSetIfChanged(ref _oneAskData, value);
        }

        public QuoteAskBidData OneBidData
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

        #region handles
        public async Task RequestOneAskBidData()
        {
            // This check comes before the version bump, so a request made while hidden leaves the
            // version and the subscriptions untouched.
            if (Security == null || Security.IsBad() || !_isShowing)
                return;
            int version;
            lock (_pushLock)
            {
                version = ++_requestVersion;
            }
            // The work runs on the thread pool, so the OneAskData and OneBidData setters are
            // called off the caller's thread.
            await Task.Run(async () =>
            {
                try
                {
                    // Earlier subscriptions end before the new snapshot is taken, so handlers for
                    // a previous Security stop writing into the data.
                    OneAskBidDataStopPush();
                    var prevclose = await FetchHelper.RefreshPrevClose(Security);

                    var rsp_v2 = await DataCenter.Current.RequestRealtimeV2(Security, _bidAskQuoteFields);
                    var data = new RealtimeReplyData(rsp_v2);
                    // On a bad reply, or one with no entry for this security, pushes stay stopped
                    // and the display keeps its last values.
                    if (data.IsBad() || !data.data.ContainsKey(Security))
                    {
                        Logger.Error("RequestOneAskBidData response is bad");
                        return;
                    }

                    var dic = data.data[Security];
                    var dec = collection_profile.GetCodeDecimal(Security);
                    var ask_count_1 = dic.GetValueOrDefault(QuoteFields.ask_count_1).ValueAsDouble();
                    OneAskData = new QuoteAskBidData
                    {
                        Price = new Price(
                            dic.GetValueOrDefault(QuoteFields.ask_price_1).ValueAsDouble(), dec
                        ),
                        Count = ask_count_1,
                        PrevClose = prevclose,
                        Security = Security
                    };

                    var bid_count_1 = dic.GetValueOrDefault(QuoteFields.bid_count_1).ValueAsDouble();
                    OneBidData = new QuoteAskBidData
                    {
                        Price = new Price(
                            dic.GetValueOrDefault(QuoteFields.bid_price_1).ValueAsDouble(), dec
                        ),
                        Count = bid_count_1,
                        PrevClose = prevclose,
                        Security = Security
                    };

                    // For example, a request holding version 3 that finishes after a stop has set
                    // the counter to 4 returns here without subscribing, so no push job outlives
                    // the stop. Its snapshot above has still been written.
                    lock (_pushLock)
                    {
                        if (version != _requestVersion || !_isShowing)
                            return;
                        var pushJob = DataCenter.Current.SubscribeRealtimeV2(Security, _bidAskQuoteFields);
                        pushJob.Pushed += OneAskBidData_Pushed;
                        _pushJobs.Add(pushJob);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("RequestOneAskBidData;" + "StackTrace:" + ex.StackTrace);
                }
            });
        }

        public void MarketChanged(string market)
        {
            // The market text must sit at index 1 of Security.Market.ToString(). The returned task
            // is not awaited; failures inside the Task.Run body are caught and logged by the
            // request itself.
            if (Security != null && Security.Market.ToString().IndexOf(market) == 1 && _isShowing)
            {
                RequestOneAskBidData();
            }
        }

        public void StartRefreshDataHandle()
        {
            // This must be set before the request, whose guard returns early while the view is
            // hidden.
            _isShowing = true;
            if (Security != null)
            {
                RequestOneAskBidData();
            }
        }

        public void StopRefreshDataHandle()
        {
            // Clearing _isShowing and bumping the version under the lock means a request that is
            // between its snapshot and its subscription sees the change and skips subscribing.
            lock (_pushLock)
            {
                _isShowing = false;
                _requestVersion++;
                OneAskBidDataStopPush();
            }
        }

        private void OneAskBidDataStopPush()
        {
            // Stop is called on the whole bag before Clear drops the jobs, so later requests begin
            // with no jobs recorded.
            _pushJobs?.Stop();
            _pushJobs?.Clear();
        }
        private void OneAskBidData_Pushed(DataPushJob pushJob, DataResponse rsp_v2)
        {
            if (Security == null || Security.IsBad())
                return;
            var data = new GenericSubscribePushData(rsp_v2 as DataResponseV2, _bidAskQuoteFields);
            // A push with no row for the current Security leaves both sides unchanged.
            var row = data.find_data_by_security(Security);
            if (row == null) return;
            var dec = collection_profile.GetCodeDecimal(Security);
            if (row.ContainsKey(QuoteFields.ask_price_1))
            {
                // Each field present in the row produces a fresh copy of the previous data with
                // only that field replaced. Fields absent from the row keep their earlier values,
                // and every replacement goes through the notifying setter.
                OneAskData = new QuoteAskBidData(OneAskData)
                {
                    Price = new Price(row.GetValueOrDefault(QuoteFields.ask_price_1).ValueAsDouble(), dec)
                };
            }

            if (row.ContainsKey(QuoteFields.ask_count_1))
            {
                var ask_count_1 = row.GetValueOrDefault(QuoteFields.ask_count_1).ValueAsDouble();
                string diff;
                // Example: a previous ask count of 500 and a pushed 300 give count 200 and Diff
                // "-200"; a pushed 700 would give "+200"; an equal count gives an empty Diff.
                var count = Math.Abs(ask_count_1 - OneAskData.Count);
                if (ask_count_1 > OneAskData.Count)
                {
                    diff = "+" + count;
                }
                else if (ask_count_1 < OneAskData.Count)
                {
                    diff = "-" + count;
                }
                else
                {
                    diff = string.Empty;
                }

                OneAskData = new QuoteAskBidData(OneAskData)
                {
                    Count = ask_count_1,
                    Diff = diff
                };
            }

            if (row.ContainsKey(QuoteFields.bid_price_1))
            {
                OneBidData = new QuoteAskBidData(OneBidData)
                {
                    Price = new Price(row.GetValueOrDefault(QuoteFields.bid_price_1).ValueAsDouble(), dec)
                };
            }

            // Returning here ends the handler, so the block below runs only when bid_count_1 is
            // present; that is why the indexer can be used without a missing-key check.
            if (!row.ContainsKey(QuoteFields.bid_count_1)) return;
            {
                var bid_count_1 = row[QuoteFields.bid_count_1].ValueAsDouble();
                string diff;
                var count = Math.Abs(bid_count_1 - OneBidData.Count);
                if (bid_count_1 > OneBidData.Count)
                {
                    diff = "+" + count;
                }
                else if (bid_count_1 < OneBidData.Count)
                {
                    diff = "-" + count;
                }
                else
                {
                    diff = string.Empty;
                }

                OneBidData = new QuoteAskBidData(OneBidData)
                {
                    Count = bid_count_1,
                    Diff = diff
                };
            }
        }
        #endregion
    }
}
