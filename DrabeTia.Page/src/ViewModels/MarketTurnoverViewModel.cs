/*
 * Shows the summed transaction amount of two fixed securities as formatted text, first from a
 * one-off fetch and then from live pushes. The start command, and a market change that matches the
 * held Security, run GetTurnoverData. It fetches both values, sets TurnoverData, tears down any
 * earlier subscriptions through StopTurnover, then subscribes both securities to one shared
 * handler. The push handler updates the cached total of whichever security arrives and recomputes
 * the sum. The stop command detaches and stops both jobs.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Avalonia;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.PrivotecConvers;
using DrabeTia.Glue;
using DrabeTia.Util;
using ReactiveUI;
using System.Linq;
using System.Reactive;
using DrabeTia.Page.Helpers;

namespace DrabeTia.Page.ViewModels
{
    public class MarketTurnoverViewModel : ViewModelBase
    {
        /// <summary>
        /// Last known transaction amount of each security; both are summed on every fetch and push,
        /// so a push carrying only one of them still shows a full total.
        /// </summary>
        private double hz_turnover;
        private double sz_turnover;
        private string turnover;
        private Security security;
        public string TurnoverData
        {
            get
            {
                return turnover;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref turnover, value);
            }
        }

        public Security Security
        {
            get
            {
                return security;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref security, value);
            }
        }

        /// <summary>
        /// Each command is created on the first read of its public property.
        /// </summary>
        readonly Lazy<ReactiveCommand<string, Unit>> _marketChangeCommand;
        readonly Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>> _startRefreshDataCommand;
        readonly Lazy<ReactiveCommand<Unit, Unit>> _stopRefreshDataCommand;
        public ReactiveCommand<string, Unit> MarketChangedCommand => _marketChangeCommand.Value;
        public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> StartRefreshDataCommand => _startRefreshDataCommand.Value;
        public ReactiveCommand<Unit, Unit> StopRefreshDataCommand => _stopRefreshDataCommand.Value;

        DataPushJob hz_turnoverPushJob = null;
        DataPushJob sz_turnoverPushJob = null;
        public MarketTurnoverViewModel() {
            _marketChangeCommand = new Lazy<ReactiveCommand<string, Unit>>(
                () => ReactiveCommand.Create<string>((market =>
                    {
                        if (string.IsNullOrEmpty(market))
                            return;

                        // Refetches only when the Security's market text contains the market
                        // text; no match does nothing.
                        if (Security != null && Security.Market.ToString().IndexOf(market) >= 0)
                        {
                            GetTurnoverData();
                        }
                    }))
                );

            _startRefreshDataCommand = new Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>>(
                () => ReactiveCommand.CreateFromTask<AvaloniaPropertyChangedEventArgs>((args =>
                    {
                        return GetTurnoverData();
                    }))
                );

            _stopRefreshDataCommand = new Lazy<ReactiveCommand<Unit, Unit>>(() =>
                ReactiveCommand.Create(StopTurnover));
        }

        /// <summary>
        /// Awaited only by the start command; the two fetches run one after the other, and First throws if
        /// a reply holds no transaction_amount; that failure is logged and the pushes are still subscribed.
        /// </summary>
        private async Task GetTurnoverData()
        {
            var hz = new Security("USHI1A0001");
            var sz = new Security("USZI399001");
            var fields = new List<QuoteField>
            {
                QuoteFields.security_name,
                QuoteFields.transaction_amount
            };
            try
            {
                var value1 = await FetchHelper.FetchWatchSecurityData(hz, fields);
                hz_turnover = value1.First(t => t.FieldInfo.Equals(QuoteFields.transaction_amount))
                    .FieldValue.ValueAsDouble();
                var value2 = await FetchHelper.FetchWatchSecurityData(sz, fields);
                sz_turnover = value2.First(t => t.FieldInfo.Equals(QuoteFields.transaction_amount))
                    .FieldValue.ValueAsDouble();

                // For example, totals of 3.0 and 4.5 give 7.5, which is formatted with argument 0 and
                // shown before any push arrives.
                TurnoverData = QuoteFieldConvers.GetVolumeValueText(hz_turnover + sz_turnover, 0);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message + " " + ex.StackTrace, true);
            }
            //停止推送
            StopTurnover();
            //再请求一次推送
            hz_turnoverPushJob = DataCenter.Current.SubscribeRealtimeV2(hz, fields);
            sz_turnoverPushJob = DataCenter.Current.SubscribeRealtimeV2(sz, fields);
            // Both jobs share one handler, which tells the securities apart by their string form.
            hz_turnoverPushJob.Pushed += TurnoverPushJob_Pushed;
            sz_turnoverPushJob.Pushed += TurnoverPushJob_Pushed;
        }

        /// <summary>
        /// Rebuilds the field list for each push and walks every security found in the reply.
        /// </summary>
        private void TurnoverPushJob_Pushed(DataPushJob pushJob, DataResponse data_response)
        {
            var list = new List<QuoteField> {
                QuoteFields.security_name,
                QuoteFields.transaction_amount
            };

            var data = new GenericSubscribePushData(data_response as DataResponseV2, list);
            var secs = data.GetSecurities();
            foreach (var sec in secs)
            {
                var dic = data.find_data_by_security(sec);
                if (dic == null)
                { continue; }

                var field_val = dic.FirstOrDefault(t => t.Key.Equals(QuoteFields.transaction_amount));
                // A default entry with a null Key means the field is absent; that security is
                // then skipped and its cached total kept.
                if (field_val.Key == null)
                    continue;

                // Only the two codes used when subscribing are recognised; any other security is
                // skipped.
                if(sec.ToString().Equals("USHI1A0001"))
                {
                    hz_turnover = field_val.Value.ValueAsDouble();
                }else if(sec.ToString().Equals("USZI399001")){
                    sz_turnover = field_val.Value.ValueAsDouble();
                }
            }
            // Recomputed once after the loop, so a push carrying both securities updates the text
            // a single time.
            TurnoverData = QuoteFieldConvers.GetVolumeValueText(hz_turnover+sz_turnover, 0);
        }

        void StopTurnover()
        {
            //重新请求后，停止之前的推送
            if (hz_turnoverPushJob == null || sz_turnoverPushJob == null)
            {
                // Nothing happens until both jobs exist, that is, before the first GetTurnoverData
                // has subscribed.
                return;
            }
            // Handlers are detached before the jobs are stopped.
            hz_turnoverPushJob.Pushed -= TurnoverPushJob_Pushed;
            sz_turnoverPushJob.Pushed -= TurnoverPushJob_Pushed;
            hz_turnoverPushJob.Stop();
            sz_turnoverPushJob.Stop();
        }
    }    
}
