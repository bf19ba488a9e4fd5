/*
 * Backs a watch list table by holding its rows, columns, scroll position and sort state, and by
 * exposing refresh, list request and double-click commands. A refresh replaces the previous
 * realtime subscription, loads a snapshot of the given securities, and subscribes to pushes for
 * the displayed fields. Pushes are marshalled to the UI thread and merged cell by cell into the
 * matching rows. A list request stores the requested window and sort and forwards the request to
 * MainController, always adopting the request's sort order. A double click switches to the clicked
 * security and then opens its detail view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Collections.ObjectModel;

using ReactiveUI;
using DrabeTia.Glue;
using DrabeTia.Mvvm.Controller;

using Avalonia;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Controls.Selection;
using Avalonia.Controls;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Threading;
using Avalonia.Styling;
using Avalonia.Markup.Xaml;

using Privotec.Core;
using Privotec.Core.Protocols;
using DynamicData;
using DynamicData.Binding;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Mvvm.Helpers;

namespace DrabeTia.Mvvm.ViewModels
{
    public class WatchListViewModel : ViewModelBase
    {
        public bool IsCanResume { get; set; } = true;
        /// <summary>
        /// The list request handler sets _scrollValue and _scrollViewportSize here directly,
        /// without going through the notifying properties.
        /// </summary>
        private double _scrollValue = 0;
        private double _scrollMaximum = 0;
        private double _scrollViewportSize = 0;
        public QuoteField SortQuoteField = QuoteFields.rise_percentage;
        /// <summary>
        /// The order starts as none and, unlike the column, is replaced by whatever each request
        /// carries.
        /// </summary>
        public SortOrder SortOrder = SortOrder.none;
        private ObservableCollection<WatchListData>? _watchList;
        /// <summary>
        /// Identifies the latest refresh. A fetch that finishes after a newer refresh has started
        /// sees a different value and discards its result.
        /// </summary>
        private int _refreshVersion;
        /// <summary>
        /// Column definitions in display order. This one list drives the snapshot fetch, the
        /// realtime subscription fields and push parsing, so a change here affects all three. Rows
        /// are matched to pushes by full_code.
        /// </summary>
        private ObservableCollection<DataField> _displayQuoteFields = new ObservableCollection<DataField>
        {
        new DataField { Field = QuoteFields.full_code,TextAlignment="Left"},
        new DataField { Field = QuoteFields.security_name,TextAlignment="Left"},
        new DataField { Field = QuoteFields.rise_percentage,TextAlignment="Right"},
        new DataField { Field = QuoteFields.latest,TextAlignment="Right"},
        new DataField { Field = QuoteFields.rise_amount ,TextAlignment="Right"},
        new DataField { Field = QuoteFields.DDE_MONEY,TextAlignment="Right"},
        new DataField { Field = QuoteFields.DDE,TextAlignment="Right"},
        new DataField { Field =QuoteFields.volume_ratio,TextAlignment="Right"},
        new DataField { Field =QuoteFields.rise_per_five_minutes,TextAlignment="Right"},
        new DataField { Field =QuoteFields.market_capitalization,TextAlignment="Right"},
        new DataField { Field =QuoteFields.LTSZ,TextAlignment="Right"},
        new DataField { Field =QuoteFields.transaction_amount,TextAlignment="Right"},
        new DataField { Field =QuoteFields.turnover_rate,TextAlignment="Right"},
        new DataField { Field =QuoteFields.amplitude,TextAlignment="Right"},
        new DataField { Field =QuoteFields.price_to_earning_ratio_new,TextAlignment="Right"},//市盈率（TTM）
        new DataField { Field = QuoteFields.high,TextAlignment="Right"},
        new DataField { Field = QuoteFields.low,TextAlignment="Right"},
        new DataField { Field = QuoteFields.open,TextAlignment="Right"},
        new DataField { Field = QuoteFields.prev_close,TextAlignment="Right"},
        new DataField { Field = QuoteFields.out_volume,TextAlignment="Right"},
        new DataField { Field = QuoteFields.in_volume,TextAlignment="Right"},
        new DataField { Field = QuoteFields.ZHANGDIFU_5D,TextAlignment="Right"},
        new DataField { Field = QuoteFields.ZHANGDIFU_10D,TextAlignment="Right"},
        new DataField { Field = QuoteFields.ZHANGDIFU_20D,TextAlignment="Right"}
        };
        /// <summary>
        /// The commands only wrap private handlers. Because the async ones are async void, the
        /// commands do not wait for them to finish.
        /// </summary>
        public WatchListViewModel()
        {
            RefreshWatchListDataCommand = ReactiveCommand.Create((AvaloniaPropertyChangedEventArgs args) => RefreshWatchListPanelData(args));
            RequestSecurityListCommad = ReactiveCommand.Create((EventArgs args) => RequestSecurityList(args));
            DoubleClickSwitchSecurityCommand = ReactiveCommand.Create((WatchListData args) => DoubleClickSwitchSecurity(args));
        }
        public double ScrollValue
        {
            get { return _scrollValue; }
            set
            {
                _scrollValue = value; RaisePropertyChanged("ScrollValue");
            }
        }
        public double ScrollMaximum
        {
            get { return _scrollMaximum; }
            set
            {

                _scrollMaximum = value; RaisePropertyChanged("ScrollMaximum");
            }
        }
        public double ScrollViewportSize
        {
            get { return _scrollViewportSize; }
            // Unlike ScrollValue and ScrollMaximum, this setter raises no PropertyChanged, so a
            // bound view does not learn of the new value from it.
            set { _scrollViewportSize = value; }
        }
        public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> RefreshWatchListDataCommand { get; private set; }
        public ReactiveCommand<EventArgs, Unit> RequestSecurityListCommad { get; private set; }
        public ReactiveCommand<WatchListData, Unit> DoubleClickSwitchSecurityCommand { get; private set; }
        public ObservableCollection<WatchListData>? WatchListPanelData
        {
            get { return _watchList; }
            set { this.RaiseAndSetIfChanged(ref _watchList, value); }
        }
        public ObservableCollection<DataField> DisplayQuoteFields { get => _displayQuoteFields; set => this.RaiseAndSetIfChanged(ref _displayQuoteFields, value); }

        private async void RefreshWatchListPanelData(AvaloniaPropertyChangedEventArgs args)
        {
            // A hard cast: NewValue must be a List<Security>. An empty list clears the table and
            // returns early.
            var securityList = (List<Security>)args.NewValue;
            // Incrementing before anything is awaited means a newer call, even one that only
            // clears the table, makes this call's pending fetch stale.
            var version = ++_refreshVersion;

            // Old jobs are stopped and cleared before the fetch, so their pushes no longer reach
            // the rows being replaced.
            FetchHelper.WatchListPanelPushjobs?.Stop();
            FetchHelper.WatchListPanelPushjobs?.Clear();
            if (securityList.Count == 0)
            {
                WatchListPanelData = new ObservableCollection<WatchListData>();
                return;
            }


            var result = await FetchHelper.FetchWatchListPanelData(securityList, _displayQuoteFields);
            // A newer refresh started while the fetch ran. Returning here keeps the newer rows and
            // subscriptions and skips subscribing for this stale list.
            if (version != _refreshVersion) return;
            WatchListPanelData = result;
            // Pushes are looked up in _watchList, so subscribing happens only after the fetched
            // rows have been assigned.
            var jobs = DataCenter.Current.SubscribeRealtimeV2(securityList, _displayQuoteFields.Select(f => (QuoteField)f.Field));
            foreach (var job in jobs)
            {

#pragma warning disable CS0612 // Type or member is obsolete
                job.Pushed += WatchListPane_Pushed;
#pragma warning restore CS0612 // Type or member is obsolete

                // Registered jobs are what the next refresh stops and clears.
                FetchHelper.WatchListPanelPushjobs.Add(job);
            }
        }
        /// <summary>
        /// Merges one push into the row objects already in the table, then schedules a view
        /// refresh.
        /// </summary>
        private void WatchListPane_Pushed(DataPushJob pushJob, DataResponse rsp_v2)
        {
            // A push arriving off the UI thread is posted back to it, and this call returns
            // without touching the rows.
            if (!Dispatcher.UIThread.CheckAccess())
            {
                Dispatcher.UIThread.Post(() => WatchListPane_Pushed(pushJob, rsp_v2));
                return;
            }
            var isRefreshUI = false;
            try
            {
                var data = new GenericSubscribePushData(rsp_v2 as DataResponseV2, _displayQuoteFields.Select(f => (QuoteField)f.Field).ToList());

                foreach (Dictionary<Field, object> d in data.data.Values)
                {

                    if (d.ContainsKey(QuoteFields.full_code))
                    {
                        var code = d[QuoteFields.full_code].ValueAsString();

                        // Pushes are matched by comparing full_code with each row's
                        // Security.ToString(). A push for a security not in the table changes
                        // nothing.
                        var model = _watchList.FirstOrDefault(f => f.Security.ToString() == code);
                        if (model != null)
                        {
                            foreach (var field in d)
                            {

                                foreach (var item in model.WatchDataList)
                                {
                                    if (item.FieldInfo.Equals(field.Key))
                                    {
                                        // Values equal to the cell's current value are skipped, so
                                        // only changed cells are written.
                                        if (object.Equals(item.FieldValue, field.Value))
                                            continue;

                                        item.FieldValue = field.Value;

                                    }
                                }
                            }
                            // Setting the same item back at its index through DynamicData's
                            // Replace raises a Replace change, which makes the view redraw that
                            // row.
                            _watchList.Replace(model, model);
                            isRefreshUI = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged with the stack trace. Rows changed before the exception
                // stay changed.
                Logger.Info(ex.StackTrace, true);
            }
            finally
            {
                // Even after an exception, any row already touched triggers the refresh, which is
                // queued at SystemIdle priority behind other UI work.
                if (isRefreshUI)
                {
                    Dispatcher.UIThread.InvokeAsync(
                               () => { RaisePropertyChanged("WatchListPanelData"); },
                               DispatcherPriority.SystemIdle);

                }
            }
        }
        private async void DoubleClickSwitchSecurity(WatchListData data)
        {
            var security = new SecurityBase();
            security.Security = data.Security;
            security.Code = data.Security.Code.ToString();
            // The row must contain a prev_close cell or First throws. A non-null value is unboxed
            // to double, so it must be a boxed double.
            var fieldData = data.WatchDataList.First(d => d.FieldInfo.FieldID == QuoteFields.prev_close.FieldID);
            if (fieldData != null && fieldData.FieldValue != null)
                security.PrevClose = (double)fieldData.FieldValue;
            // The switch is awaited, so the view navigates only after the controller holds the new
            // security.
            await MainController.Instance.SwitchSecurity(security);
            MainController.Instance.NavigateTo(ViewModelList.SECURITY_PRIVOTEC);
        }

        private void RequestSecurityList(EventArgs args)
        {
            var rList = args as RequestListEventArgs;
            if (rList != null)
            {
                // The requested window is recorded in the backing fields, so no ScrollValue
                // notification is raised for it.
                _scrollValue = rList.Begin;
                _scrollViewportSize = rList.Count;
                SortQuoteField = rList.SortQuoteField;
                // The request's order is taken as is, so nothing carries over from earlier
                // requests.
                SortOrder = rList.SortOrder;

                MainController.Instance.NavigateTo(rList);
            }
        }

        /// <summary>
        /// Switches the controller to a row when a visible PrivotecControl's value changes from
        /// null to a WatchListData. It does not wait for the switch and does not navigate.
        /// </summary>
        private void SwitchSecurity(AvaloniaPropertyChangedEventArgs args)
        {

            // The sender is cast with as and then dereferenced, so it has to be a PrivotecControl.
            if (!(args.Sender as PrivotecControl).IsVisible) { return; }
            if (args.OldValue == null && args.NewValue != null)
            {
                var securityData = args.NewValue as WatchListData;

                var security = new SecurityBase();
                security.Security = securityData.Security;
                security.Code = securityData.Security.Code.ToString();
                var fieldData = securityData.WatchDataList.First(d => d.FieldInfo.FieldID == QuoteFields.prev_close.FieldID);
                if (fieldData != null && fieldData.FieldValue != null)
                    security.PrevClose = (double)fieldData.FieldValue;
                MainController.Instance.SwitchSecurity(security);
            }

        }
    }
}
