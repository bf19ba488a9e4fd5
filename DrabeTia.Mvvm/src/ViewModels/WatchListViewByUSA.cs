/*
 * Backs a watch list table: it holds the rows, the column set, and the scroll and sort state a
 * view binds to, and exposes three commands for the view to fire. A refresh stops the previous
 * realtime push jobs, fetches a snapshot for the given securities, then subscribes to pushes for
 * the same columns. Each push is moved onto the UI thread and written into the matching row's
 * cells. A list request records the requested window and sort, filling in the stored order when
 * the request has none, and passes the request to MainController. A double click switches the
 * controller to the clicked security and then navigates to its detail view.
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
    public class WatchListViewByUSA : ViewModelBase
    {
        public bool IsCanResume { get; set; } = false;
        /// <summary>
        /// RequestSecurityList writes _scrollValue and _scrollViewportSize directly, so those two
        /// updates raise no change notification.
        /// </summary>
        private double _scrollValue = 0;
        private double _scrollMaximum = 0;
        private double _scrollMiniimum = 0;
        private double _scrollViewportSize = 0;
        /// <summary>
        /// The sort starts as descending by rise percentage. RequestSecurityList replaces the field
        /// on every request, but replaces the order only when the request carries a nonzero one.
        /// </summary>
        public QuoteField SortQuoteField = QuoteFields.rise_percentage;
        public SortOrder SortOrder = SortOrder.desc;
        private ObservableCollection<WatchListData>? _watchList;
        /// <summary>
        /// Every refresh increments this counter. An awaited fetch compares the value it captured
        /// with the current one to learn whether a later refresh started in the meantime.
        /// </summary>
        private int _refreshVersion;
        /// <summary>
        /// Columns in display order. The same list chooses the fields the snapshot fetch asks for,
        /// the fields the realtime subscription carries, and the fields a push is parsed with, so
        /// adding a field here adds it to all three. Pushed rows are matched to table rows through
        /// their full_code value, and a pushed row without it is ignored.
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
        /// Each command wraps a private handler that is either synchronous or async void, so a
        /// command completes as soon as its handler returns or reaches its first await.
        /// </summary>
        public WatchListViewByUSA()
        {
            RefreshWatchListDataCommand = ReactiveCommand.Create((AvaloniaPropertyChangedEventArgs args) => RefreshWatchListPanelData(args));
            RequestSecurityListCommad = ReactiveCommand.Create((EventArgs args) => RequestSecurityList(args));
            DoubleClickSwitchSecurityCommand = ReactiveCommand.Create((WatchListData args) => DoubleClickSwitchSecurity(args));
        }
        /// <summary>
        /// Only the maximum is set from outside here, through the property, so ScrollMaximum change
        /// notification is raised.
        /// </summary>
        public void SetScrollBarParameter(double maximum)
        {
            ScrollMaximum = maximum;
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
        public double ScrollMiniimum
        {
            get { return _scrollMiniimum; }
            set
            {
                _scrollMiniimum = value; RaisePropertyChanged("ScrollMiniimum");
            }
        }
        public double ScrollViewportSize
        {
            get { return _scrollViewportSize; }
            set
            {

                _scrollViewportSize = value; RaisePropertyChanged("ScrollViewportSize");
            }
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
            // A hard cast: any NewValue that is not a List<Security> throws here. An empty list
            // clears the rows after the old push jobs are stopped.
            var securityList = (List<Security>)args.NewValue;
            // The counter is incremented before the await, so any later call, including one with
            // an empty list, invalidates this call's result.
            var version = ++_refreshVersion;

            // The previous subscription is stopped and cleared first, so its Pushed handlers stop
            // writing into rows of the table being replaced.
            FetchHelper.WatchListPanelPushjobs?.Stop();
            FetchHelper.WatchListPanelPushjobs?.Clear();
            if (securityList.Count == 0)
            {
                WatchListPanelData = new ObservableCollection<WatchListData>();
                return;
            }


            var result = await FetchHelper.FetchWatchListPanelData(securityList, _displayQuoteFields);
            // Example: refresh A takes version 1 and awaits; refresh B takes version 2 before A's
            // fetch returns. A then sees 1 != 2 and returns without setting rows or subscribing,
            // which leaves B's rows and jobs in place.
            if (version != _refreshVersion) return;
            WatchListPanelData = result;
            // The subscription starts only after the rows are set, because pushes are applied by
            // looking up rows in _watchList. Each column's Field is cast to QuoteField.
            var jobs = DataCenter.Current.SubscribeRealtimeV2(securityList, _displayQuoteFields.Select(f => (QuoteField)f.Field));
            foreach (var job in jobs)
            {

#pragma warning disable CS0612 // Type or member is obsolete

                job.Pushed += WatchListPane_Pushed;
#pragma warning restore CS0612 // Type or member is obsolete

                // Jobs are kept in this list so the next refresh can stop and clear them.
                FetchHelper.WatchListPanelPushjobs.Add(job);
            }
        }
        /// <summary>
        /// Applies one realtime push to the existing row objects in place, then asks the view to
        /// refresh.
        /// </summary>
        private void WatchListPane_Pushed(DataPushJob pushJob, DataResponse rsp_v2)
        {
            // Rows are bound to the UI, so a callback arriving on another thread is re-posted to
            // the UI thread and this invocation ends.
            if (!Dispatcher.UIThread.CheckAccess())
            {
                Dispatcher.UIThread.Post(() => WatchListPane_Pushed(pushJob, rsp_v2));
                return;
            }
            var isRefreshUI = false;
            try
            {
                // The response is parsed with the current column list into one field dictionary
                // per pushed security.
                var data = new GenericSubscribePushData(rsp_v2 as DataResponseV2, _displayQuoteFields.Select(f => (QuoteField)f.Field).ToList());

                foreach (Dictionary<Field, object> d in data.data.Values)
                {

                    if (d.ContainsKey(QuoteFields.full_code))
                    {
                        var code = d[QuoteFields.full_code].ValueAsString();

                        // A row is found by comparing its Security.ToString() with the pushed
                        // full_code string. A code that matches no row is skipped.
                        var model = _watchList.FirstOrDefault(f => f.Security.ToString() == code);
                        if (model != null)
                        {
                            foreach (var field in d)
                            {

                                foreach (var item in model.WatchDataList)
                                {
                                    // Only cells whose FieldInfo equals the pushed key are
                                    // touched, and equal values are skipped, so unchanged cells
                                    // are not reassigned.
                                    if (item.FieldInfo.Equals(field.Key))
                                    {
                                        if (Equals(item.FieldValue, field.Value))
                                            continue;

                                        item.FieldValue = field.Value;

                                    }
                                }
                            }
                            // DynamicData's Replace puts the item back at its own index. The
                            // collection then raises a Replace change, so the bound row re-renders
                            // even though the object is the same.
                            _watchList.Replace(model, model);
                            // This flag is set once any matched row is processed, even if none of
                            // its values differed.
                            isRefreshUI = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception while parsing or updating is logged with its stack trace and the
                // rest of the push is dropped. Rows updated before it keep their new values.
                Logger.Info(ex.StackTrace, true);
            }
            finally
            {
                // This runs after a partial failure too, so rows changed before the exception are
                // still refreshed. The notification is queued at SystemIdle priority, behind other
                // pending UI work.
                if (isRefreshUI)
                {
                    Dispatcher.UIThread.InvokeAsync(
                               () => { RaisePropertyChanged("WatchListPanelData"); },
                               DispatcherPriority.SystemIdle);

                }
            }
        }
        /// <summary>
        /// Builds the SecurityBase the controller expects from the clicked row, carrying over the
        /// previous close from the row's prev_close cell.
        /// </summary>
        private async void DoubleClickSwitchSecurity(WatchListData data)
        {
            var security = new SecurityBase();
            security.Security = data.Security;
            security.Code = data.Security.Code.ToString();
            // First throws if the row has no prev_close cell. The cell value is unboxed to double,
            // so a non-null value must be a boxed double.
            var fieldData = data.WatchDataList.First(d => d.FieldInfo.FieldID == QuoteFields.prev_close.FieldID);
            if (fieldData != null && fieldData.FieldValue != null)
                security.PrevClose = (double)fieldData.FieldValue;
            // Navigation waits for the switch to finish, so the detail view opens on the new
            // security.
            await MainController.Instance.SwitchSecurity(security);
            MainController.Instance.NavigateTo(ViewModelList.SECURITY_PRIVOTEC);
        }

        private void RequestSecurityList(EventArgs args)
        {
            var rList = args as RequestListEventArgs;
            if (rList != null)
            {
                _scrollValue = rList.Begin;
                _scrollViewportSize = rList.Count;
                SortQuoteField = rList.SortQuoteField;
                // A zero order is treated as no choice: the stored order is written into the
                // request instead. Example: a first request with order 0 goes out as desc, the
                // field's default. A later request with asc makes asc the order filled into
                // requests after it.
                if (rList.SortOrder != 0)
                {
                    SortOrder = rList.SortOrder;
                }
                else
                {
                    rList.SortOrder = SortOrder;
                }

                MainController.Instance.NavigateTo(rList);
            }
        }

        /// <summary>
        /// Reacts to a value change raised by a PrivotecControl. It acts only while that control is
        /// visible, and only when the value goes from null to a row. It then switches the
        /// controller to that row's security, without waiting and without navigating.
        /// </summary>
        private void SwitchSecurity(AvaloniaPropertyChangedEventArgs args)
        {

            // The sender is cast with as and then dereferenced, so it must be a PrivotecControl.
            if (!(args.Sender as PrivotecControl).IsVisible) { return; }
            if (args.OldValue == null && args.NewValue != null)
            {
                var securityData = args.NewValue as WatchListData;

                var security = new SecurityBase();
                security.Security = securityData.Security;
                security.Code = securityData.Security.Code.ToString();
                var fieldData = securityData.WatchDataList.First(d => d.FieldInfo.FieldID == QuoteFields.prev_close.FieldID);
                if (fieldData != null)
                    security.PrevClose = (double)fieldData.FieldValue;
                MainController.Instance.SwitchSecurity(security);
            }

        }
    }
}
