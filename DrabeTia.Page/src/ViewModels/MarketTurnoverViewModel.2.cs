/*
 * Keeps a text total of the transaction_amount field summed over two fixed securities,
 * "USHI1A0001" and "USZI399001". A start request fetches both values once and shows their sum. It
 * then subscribes to realtime pushes for both securities. Each push overwrites the value for
 * whichever of the two it carries, then recomputes the sum from the last known pair. Stopping
 * detaches the push handler and stops both jobs, and each new start stops the previous pair first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Media;
using DynamicData;
using Privotec.Api.Quotes;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using DrabeTia.Page.Helpers;
using DrabeTia.UI.Avalonia.PrivotecConvers;
using ReactiveUI;

namespace DrabeTia.Page.ViewModels
{
   public class MarketTurnoverViewModel : ViewModelBase
    {
        /// <summary>
        /// Last known amount for "USHI1A0001", kept between pushes so that a push carrying only the
        /// other security still yields a full sum.
        /// </summary>
        private double hz_turnover;
        private double sz_turnover;
        /// <summary>
        /// Both jobs are assigned only after a start request, so StopTurnover does nothing until
        /// then.
        /// </summary>
        private DataPushJob hz_turnoverPushJob;
        private DataPushJob sz_turnoverPushJob;
        private string turnover;
        private Security security;
        public string TurnoverData
        {
            get => turnover;
            set => this.RaiseAndSetIfChanged(ref turnover, value);
        }

        public Security Security
        {
            get => security;
            set => this.RaiseAndSetIfChanged(ref security, value);
        }

        public MarketTurnoverViewModel()
        {
            // Each command is built lazily, on the first read of its public property. A refresh
            // runs only when the market text occurs exactly at index 1 of
            // Security.Market.ToString(). With a Market text "XAB", the argument "AB" triggers a
            // refresh, while "XA" (index 0) or "B" (index 2) does not. A null Security never
            // triggers one.
            _marketChangeCommand = new Lazy<ReactiveCommand<string, Unit>>(
                () => ReactiveCommand.CreateFromTask<string>(async market =>
                {
                    if (Security != null && Security.Market.ToString().IndexOf(market) == 1)
                    {
                        await GetTurnoverData();
                    }
                }));


            // The event args are ignored, so any property change routed here starts a full fetch
            // and a resubscribe.
            _startRefreshDataCommand = new Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>>(
                () => ReactiveCommand.CreateFromTask<AvaloniaPropertyChangedEventArgs>(async args =>
                {
                    await GetTurnoverData();
                }));

            _stopRefreshDataCommand = new Lazy<ReactiveCommand<Unit, Unit>>(() => ReactiveCommand.Create(StopTurnover));
        }

        #region refresh turnover real-time

        private async Task GetTurnoverData()
        {
            var hz = new Security("USHI1A0001");
            var sz = new Security("USZI399001");
            var fields = new List<QuoteField>()
            {
                QuoteFields.security_name,
                QuoteFields.transaction_amount
            };
            try
            {
                // First throws if the reply has no transaction_amount entry. The catch then logs
                // and leaves TurnoverData at its previous text, although hz_turnover may already
                // hold the new value if only the second fetch failed.
                var _skHeadShareholders = await FetchHelper.FetchWatchSecurityData(hz, fields);
                hz_turnover = _skHeadShareholders.First(t => t.FieldInfo.Equals(QuoteFields.transaction_amount)).FieldValue
                    .ValueAsDouble();
                _skHeadShareholders = await FetchHelper.FetchWatchSecurityData(sz, fields);
                sz_turnover = _skHeadShareholders.First(t => t.FieldInfo.Equals(QuoteFields.transaction_amount)).FieldValue
                    .ValueAsDouble();
                // For example, 1.2e11 and 1.5e11 give 2.7e11, which GetVolumeValueText turns into
                // the displayed text.
                TurnoverData = (hz_turnover + sz_turnover).GetVolumeValueText();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message + " " + ex.StackTrace, true);
            }
            // The subscriptions are made even when the fetch failed, so pushes can still fill in
            // the total later. Stopping first detaches the handler from the previous pair; without
            // this, repeated starts would stack jobs and call the handler more than once per
            // update.
            StopTurnover();
            hz_turnoverPushJob = DataCenter.Current.SubscribeRealtimeV2(hz, fields);
            sz_turnoverPushJob = DataCenter.Current.SubscribeRealtimeV2(sz, fields);
            hz_turnoverPushJob.Pushed += TurnoverPushJob_Pushed;
            sz_turnoverPushJob.Pushed += TurnoverPushJob_Pushed;
        }

        private void TurnoverPushJob_Pushed(DataPushJob pushJob, DataResponse data_response)
        {
            var fields = new List<QuoteField>
            {
                QuoteFields.security_name,
                QuoteFields.transaction_amount
            };
            var data = new GenericSubscribePushData(data_response as DataResponseV2, fields);
            foreach (var security in data.GetSecurities())
            {
                var fieldValues = data.find_data_by_security(security);
                if (fieldValues != null)
                {
                    var fieldValue = fieldValues
                        .FirstOrDefault(kv => kv.Key.Equals(QuoteFields.transaction_amount));
                    // The default pair returned by FirstOrDefault has a null Key, meaning this
                    // security's row carried no amount, so its previous value stays.
                    if (fieldValue.Key == null) continue;
                    if (security.ToString().Equals("USHI1A0001"))
                    {
                        hz_turnover = fieldValue.Value.ValueAsDouble();
                    }
                    else if (security.ToString().Equals("USZI399001"))
                    {
                        sz_turnover = fieldValue.Value.ValueAsDouble();
                    }
                }
            }

            // The total is recomputed after every push, even one that changed neither value.
            TurnoverData = (hz_turnover + sz_turnover).GetVolumeValueText();
        }

        private void StopTurnover()
        {
            // GetTurnoverData assigns both jobs together, so if either one is null no start has
            // happened yet.
            if (hz_turnoverPushJob == null || sz_turnoverPushJob == null) return;
            hz_turnoverPushJob.Pushed -= TurnoverPushJob_Pushed;
            sz_turnoverPushJob.Pushed -= TurnoverPushJob_Pushed;
            hz_turnoverPushJob.Stop();
            sz_turnoverPushJob.Stop();
        }

        #endregion
        #region commands
        private readonly Lazy<ReactiveCommand<string, Unit>> _marketChangeCommand;
        private readonly Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>> _startRefreshDataCommand;
        private readonly Lazy<ReactiveCommand<Unit, Unit>> _stopRefreshDataCommand;
        #endregion
        public ReactiveCommand<string, Unit> MarketChangedCommand => _marketChangeCommand.Value;
        public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> StartRefreshDataCommand => _startRefreshDataCommand.Value;
        public ReactiveCommand<Unit, Unit> StopRefreshDataCommand => _stopRefreshDataCommand.Value;


    }
}
