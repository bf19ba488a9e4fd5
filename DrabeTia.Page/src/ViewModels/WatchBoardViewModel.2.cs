/*
 * Shows a live list of quote fields for one security while the board is visible. Commands from the
 * view set the visible flag and start a refresh. The refresh asks the current strategy which
 * fields to show, fetches and decorates a snapshot, then subscribes to real-time pushes for those
 * fields. Each push rebuilds the affected rows and hands them to the strategy. A version counter,
 * read and changed only under `_pushLock`, lets a newer refresh or a stop cancel the subscription
 * of an older refresh still in flight.
 */
using Avalonia;
using Privotec.Core;
using Privotec.Core.Common;
using Privotec.Core.DataModel;
using Privotec.Core.Protocols;
using Privotec.Api.Quotes;
using DrabeTia.Glue;
using DrabeTia.Page.Strategy;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.PrivotecConvers;
using DrabeTia.Util.Extensions;
using ReactiveUI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;


namespace DrabeTia.Page.ViewModels
{
    public class WatchBoardViewModel : ViewModelBase
    {
        /// <summary>
        /// Set by the start command and cleared by the stop command; the market and security-change
        /// commands refresh only while it is true.
        /// </summary>
        private bool _isShowing;
        private IImportantDataStrategy _importantDataStrategy;

        public IImportantDataStrategy ImportantDataStrategy
        {
            get => _importantDataStrategy;
            // Stops the outgoing strategy's updates before replacing it. Push jobs already
            // subscribed stay attached, and no property-change notification is raised.
            set
            {
                _importantDataStrategy?.StopUpdate();
                _importantDataStrategy = value;
            }
        }

        private ObservableCollection<SecurityWatchData> securityDataList;
        public ObservableCollection<SecurityWatchData> SecurityDataList
        {
            get => this.securityDataList;
            set => this.RaiseAndSetIfChanged(ref this.securityDataList, value);
        }

        private Security security;
        public Security Security
        {
            get => this.security;
            set => this.RaiseAndSetIfChanged(ref this.security, value);
        }

        /// <summary>
        /// Each command is built on first access to its property, not in the constructor body.
        /// </summary>
        private readonly Lazy<ReactiveCommand<string, Unit>> _marketChangedCommand;
        private readonly Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>> _refreshWatchDataCommand;
        private readonly Lazy<ReactiveCommand<Unit, Unit>> _startRefreshDataCommand;
        private readonly Lazy<ReactiveCommand<Unit, Unit>> _stopRefreshDataCommand;


        public ReactiveCommand<string, Unit> MarketChangedCommand => _marketChangedCommand.Value;
        public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> RefreshWatchDataCommand => _refreshWatchDataCommand.Value;
        public ReactiveCommand<Unit, Unit> StartRefreshDataCommand => _startRefreshDataCommand.Value;
        public ReactiveCommand<Unit, Unit> StopRefreshDataCommand => _stopRefreshDataCommand.Value;

        /// <summary>
        /// Jobs of the current subscription, each with `WatchData_Pushed` attached. Filled only in
        /// `RefreshWatchData` and emptied only in `WatchData_StopPush`, both under `_pushLock`.
        /// </summary>
        readonly ConcurrentBag<DataPushJob> _pushJobs = new ConcurrentBag<DataPushJob>();
        private readonly object _pushLock = new object();
        /// <summary>
        /// Incremented on every stop. A refresh that sees a different value after subscribing
        /// discards its own jobs.
        /// </summary>
        private int _pushVersion;

        public WatchBoardViewModel()
        {
            // Matches by substring of the market's text, so any market whose text contains the
            // argument counts. The refresh starts in the background and is not awaited.
            _marketChangedCommand = new Lazy<ReactiveCommand<string, Unit>>(() => ReactiveCommand.Create<string>(market =>
            {
                if (this.Security != null && this.Security.Market.ToString().IndexOf(market) >= 0 && _isShowing)
                {
                    RefreshWatchData(this.Security);
                }
            }));
            _refreshWatchDataCommand = new Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>>(() => ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>(arg =>
            {
                if (_isShowing)
                {
                    // Expects the changed property's new value to be a `Security`.
                    RefreshWatchData((Security)arg.NewValue);
                }
            }));

            _startRefreshDataCommand = new Lazy<ReactiveCommand<Unit, Unit>>(() => ReactiveCommand.Create(() =>
            {
                // Set before the refresh so that later market and security changes are also
                // handled.
                _isShowing = true;

                if (this.Security != null)
                {
                    RefreshWatchData(this.Security);
                }
            }));

            _stopRefreshDataCommand = new Lazy<ReactiveCommand<Unit, Unit>>(() => ReactiveCommand.Create(() =>
            {
                // Pushes are cut first, so no handler runs against a strategy that has already
                // stopped.
                WatchData_StopPush();

                ImportantDataStrategy?.StopUpdate();
                _isShowing = false;
            }));
        }

        /// <summary>
        /// Runs entirely on a worker task. Every exception is logged and swallowed, so callers
        /// never see a failure.
        /// </summary>
        async Task RefreshWatchData(Security security)
        {
            await Task.Run(async () =>
            {
                if (ImportantDataStrategy == null)
                {
                    return;
                }
                try
                {
                    if (security.IsBadSecurity())
                    {
                        return;
                    }

                    // The strategy starts updating before the old pushes are stopped, and it does
                    // so even if a later fetch fails.
                    this.ImportantDataStrategy.StartUpdate(security);

                    int version;
                    // Stopping and reading the version in one lock ties this refresh to exactly
                    // one subscription generation.
                    lock (_pushLock)
                    {
                        WatchData_StopPush();
                        version = _pushVersion;
                    }

                    var actualDisplayFields = this.ImportantDataStrategy.GetQueryFields();
                    // `GetQueryFields` is read once here, so the same field list drives the fetch,
                    // the decoration and the subscription.
                    var securityWatchDatas = await Helpers.FetchHelper.FetchWatchSecurityData(security, actualDisplayFields);

                    var targetSecurityWatchDatas = this.ImportantDataStrategy.DecorateDatas(securityWatchDatas);
                    // The list variants change only the first row whose field equals each
                    // dictionary key.
                    SetSpecialQuoteFieldListName(this.ImportantDataStrategy.SpecialDispalyNameQuoteField, targetSecurityWatchDatas);
                    SetSpecialQuoteFieldForeground(this.ImportantDataStrategy.SpecialForegroundQuoteField, targetSecurityWatchDatas);
                    SetSpecialQuoteFieldTextFormat(this.ImportantDataStrategy.SpecialTextFormatQuoteField, targetSecurityWatchDatas);

                    // The whole collection is replaced rather than edited, so bindings receive one
                    // change notification.
                    this.SecurityDataList = targetSecurityWatchDatas;
                    var pushJobs = DataCenter.Current.SubscribeRealtimeV2(new[] { security }, actualDisplayFields);
                    lock (_pushLock)
                    {
                        // Example: this refresh captured version 3, then a stop or a second
                        // refresh raised it to 4 before the subscription returned. The new jobs
                        // are stopped and never attached, so only the newer generation pushes.
                        if (version != _pushVersion)
                        {
                            new ConcurrentBag<DataPushJob>(pushJobs).Stop();
                            return;
                        }
                        foreach (var pushJob in pushJobs)
                        {
                            pushJob.Pushed += WatchData_Pushed;
                            _pushJobs.Add(pushJob);
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e.GetMessageAndStackTrace(), true);
                }
            });
        }

        /// <summary>
        /// Reads the current `Security` property, not the security the jobs were subscribed for,
        /// and queries the strategy's fields again on every push.
        /// </summary>
        private void WatchData_Pushed(DataPushJob pushJob, DataResponse rsp_v2)
        {
            try
            {
                if (Security.IsBadSecurity())
                {
                    return;
                }

                var actualDisplayFields = this.ImportantDataStrategy.GetQueryFields();
                // A `null` result means the push carried nothing for this security, and it is
                // ignored.
                var data = new GenericSubscribePushData(rsp_v2 as DataResponseV2, actualDisplayFields).find_data_by_security(Security);
                if (data == null)
                {
                    return;
                }

                foreach (var item in data)
                {
                    // Keys that are not in the current field list are skipped.
                    var realFindData = actualDisplayFields.Find(f => f.Equals(item.Key));
                    if (realFindData != null)
                    {
                        // A new row is built for each pushed field. It keeps the old row's
                        // `PrevClose`, or `0` when no row shows that field yet.
                        var oldWatchData = this.SecurityDataList.FirstOrDefault(it => it.FieldInfo.Equals(realFindData));
                        var securityWatchData = new SecurityWatchData
                        {
                            FieldValue = item.Value,
                            Security = Security,
                            FieldInfo = realFindData,
                            PrevClose = oldWatchData?.PrevClose ?? 0
                        };
                        SetSpecialQuoteFieldName(this.ImportantDataStrategy.SpecialDispalyNameQuoteField, ref securityWatchData);
                        SetSpecialQuoteFieldForeground(this.ImportantDataStrategy.SpecialForegroundQuoteField, ref securityWatchData);
                        SetSpecialQuoteFieldTextFormat(this.ImportantDataStrategy.SpecialTextFormatQuoteField, ref securityWatchData);

                        // The strategy decides how the new row is merged into the displayed list.
                        this.ImportantDataStrategy.DecorateData(this.SecurityDataList, securityWatchData);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message + " " + ex.StackTrace, true);
            }

        }

        private void WatchData_StopPush()
        {
            lock (_pushLock)
            {
                // Raising the version before stopping invalidates any refresh that is between its
                // two locked sections.
                _pushVersion++;
                _pushJobs.Stop();
                _pushJobs.Clear();
            }
        }

        #region KLineMinuteSecurityExtention

        /// <summary>
        /// Sets the special display name on the first matching row for each entry. Entries with no
        /// matching row are ignored.
        /// </summary>
        private void SetSpecialQuoteFieldListName(Dictionary<QuoteField, string> specialDisplayQuoteFields, IEnumerable<SecurityWatchData> securityWatchDatas)
        {
            foreach (var item in specialDisplayQuoteFields)
            {
                var targetSecurityWatchDatas = securityWatchDatas.FirstOrDefault(it => item.Key.Equals(it.FieldInfo));
                if (targetSecurityWatchDatas != null)
                {
                    targetSecurityWatchDatas.DisplayName = item.Value;
                }
            }
        }

        /// <summary>
        /// Single-row form used for pushes. Applies only when the row's field is a `QuoteField`
        /// that is present in the dictionary.
        /// </summary>
        private void SetSpecialQuoteFieldName(Dictionary<QuoteField, string> specialDisplayQuoteFields, ref SecurityWatchData securityWatchData)
        {
            if (securityWatchData.FieldInfo is QuoteField quoteField && specialDisplayQuoteFields.TryGetValue(quoteField, out var displayName))
            {
                securityWatchData.DisplayName = displayName;
            }
        }

        /// <summary>
        /// The colour is computed by `FieldValueColorConver` from the row itself, so the row's
        /// value must already be set.
        /// </summary>
        private void SetSpecialQuoteFieldForeground(Dictionary<QuoteField, FieldValueColor> specialDisplayQuoteFields, IEnumerable<SecurityWatchData> securityWatchDatas)
        {
            foreach (var item in specialDisplayQuoteFields)
            {
                var targetSecurityWatchDatas = securityWatchDatas.FirstOrDefault(it => item.Key.Equals(it.FieldInfo));
                if (targetSecurityWatchDatas != null)
                {
                    targetSecurityWatchDatas.ForegroundKey = FieldValueColorConver.Convert(targetSecurityWatchDatas, item.Value);
                }
            }
        }
        /// <summary>
        /// Single-row form used for pushes, with the same `QuoteField` and dictionary check as the
        /// name variant.
        /// </summary>
        private void SetSpecialQuoteFieldForeground(Dictionary<QuoteField, FieldValueColor> specialDisplayQuoteFields, ref SecurityWatchData securityWatchData)
        {
            if (securityWatchData.FieldInfo is QuoteField quoteField && specialDisplayQuoteFields.TryGetValue(quoteField, out var foregroundKey))
            {
                securityWatchData.ForegroundKey = FieldValueColorConver.Convert(securityWatchData, foregroundKey);
            }
        }

        /// <summary>
        /// Stores the format setting as its `ToString()` text on the first matching row.
        /// </summary>
        private void SetSpecialQuoteFieldTextFormat(Dictionary<QuoteField, FieldValueFormat> specialDisplayQuoteFields, IEnumerable<SecurityWatchData> securityWatchDatas)
        {
            foreach (var item in specialDisplayQuoteFields)
            {
                var targetSecurityWatchDatas = securityWatchDatas.FirstOrDefault(it => item.Key.Equals(it.FieldInfo));
                if (targetSecurityWatchDatas != null)
                {
                    targetSecurityWatchDatas.TextFormat = item.Value.ToString();
                }
            }
        }
        /// <summary>
        /// Single-row form used for pushes. Leaves `TextFormat` unchanged when the field has no
        /// entry in the dictionary.
        /// </summary>
        private void SetSpecialQuoteFieldTextFormat(Dictionary<QuoteField, FieldValueFormat> specialDisplayQuoteFields, ref SecurityWatchData securityWatchData)
        {
            if (securityWatchData.FieldInfo is QuoteField quoteField && specialDisplayQuoteFields.TryGetValue(quoteField, out var textFormat))
            {
                securityWatchData.TextFormat = textFormat.ToString();
            }
        }
        #endregion
    }
}
