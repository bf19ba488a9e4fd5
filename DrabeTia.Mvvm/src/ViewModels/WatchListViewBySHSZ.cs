/*
 * Drives a watch-list grid from a security list pushed in by the view. A refresh fetches a
 * snapshot for the _displayQuoteFields columns, publishes it as WatchListPanelData and subscribes
 * to realtime updates for the same securities and fields. The push handler matches rows by full
 * code, updates cells on the UI thread and re-announces the list. Grid requests for a range or
 * sort order, and double-clicked rows, are handed to MainController. Subscriptions are held in
 * FetchHelper.WatchListPanelPushjobs, which each refresh stops and empties first.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Threading;
using DynamicData;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using DrabeTia.Mvvm.Controller;
using DrabeTia.Mvvm.Helpers;
using DrabeTia.Mvvm.Views;
using DrabeTia.UI.Avalonia.Controls;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Concurrency;

namespace DrabeTia.Mvvm.ViewModels
{
    public class WatchListViewBySHSZ : ViewModelBase
    {
        /// <summary>
        /// Commands forward their parameter to private methods. Because ReactiveCommand.Create runs
        /// the action synchronously, the async void handlers return at their first await and
        /// complete later.
        /// </summary>
        public WatchListViewBySHSZ()
        {
            RefreshWatchListDataCommand = ReactiveCommand.Create<Avalonia.AvaloniaPropertyChangedEventArgs>((args) => this.RefreshWatchListPanelData(args));
            RequestSecurityListCommad = ReactiveCommand.Create<System.EventArgs>((args) => this.RequestSecurityList(args));
            DoubleClickSwitchSecurityCommand = ReactiveCommand.Create<DrabeTia.Glue.WatchListData>((args) => this.DoubleClickSwitchSecurity(args));
        }

        private double _scrollViewportSize;
        public bool IsCanResume { get; set; } = false;

        /// <summary>
        /// Sets only the maximum, leaving minimum, value and viewport size untouched.
        /// </summary>
        public void SetScrollBarParameter(double maximum)
        {
            ScrollMaximum = maximum;
        }

        private double _scrollMaximum = 0;
        public double ScrollMaximum
        {
            get => _scrollMaximum;
            // Notifies on every assignment, even if the value is the same, unlike properties set
            // through RaiseAndSetIfChanged.
            set
            {
                _scrollMaximum = value;
                RaisePropertyChanged("ScrollMaximum");
            }
        }
        private double _scrollValue = 0;
        public double ScrollValue
        {
            get => _scrollValue;
            set
            {
                _scrollValue = value;
                RaisePropertyChanged("ScrollValue");
            }
        }
        private double _scrollMiniimum = 0;
        public double ScrollMiniimum
        {
            get => _scrollMiniimum;
            set
            {
                _scrollMiniimum = value;
                RaisePropertyChanged("ScrollMiniimum");
            }
        }

        public double ScrollViewportSize
        {
            get => _scrollViewportSize;
            set
            {
                _scrollViewportSize = value;
                RaisePropertyChanged("ScrollViewportSize");
            }

        }

        /// <summary>
        /// Incremented by each refresh with a non-empty list; used after the fetch to drop results
        /// from a refresh that a newer one has overtaken.
        /// </summary>
        private int _refreshVersion;
        /// <summary>
        /// Null until a refresh completes. After that it is swapped per refresh and edited in place
        /// per push.
        /// </summary>
        private ObservableCollection<WatchListData> _watchList;
        public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> RefreshWatchListDataCommand { get; private set; }
        public ReactiveCommand<System.EventArgs, Unit> RequestSecurityListCommad { get; private set; }
        public ReactiveCommand<DrabeTia.Glue.WatchListData, Unit> DoubleClickSwitchSecurityCommand { get; private set; }
        public ObservableCollection<WatchListData> WatchListPanelData
        {
            get => _watchList;
            set => RaiseAndSetIfChanged(ref _watchList, value);
        }
        /// <summary>
        /// Defaults until RequestSecurityList updates them: the field on every request, the order
        /// only when the request is not Default.
        /// </summary>
        public Privotec.Core.QuoteField SortQuoteField = Privotec.Core.QuoteFields.rise_percentage;
        public Privotec.Core.SortOrder SortOrder = Privotec.Core.SortOrder.Descending;
        /// <summary>
        /// The 24 columns serve as the field list for fetching, subscribing and decoding pushes.
        /// Rows are keyed by the full_code value, and double-click reads prev_close.
        /// </summary>
        private ObservableCollection<DataField> _displayQuoteFields = new ObservableCollection<DataField>(new List<DataField>() {
                new DataField() {Field = QuoteFields.full_code,TextAlignment="Left"},
                new DataField() {Field = QuoteFields.security_name,TextAlignment="Left"},
                new DataField() {Field = QuoteFields.rise_percentage,TextAlignment = "Right" },
                new DataField() {Field = QuoteFields.latest,TextAlignment = "Right" },
                new DataField() {Field = QuoteFields.rise_amount,TextAlignment = "Right"},
                new DataField() {Field = QuoteFields.DDE_MONEY,TextAlignment = "Right"},
                new DataField() {Field = QuoteFields.DDE,TextAlignment = "Right"},
                new DataField() {Field = QuoteFields.volume_ratio,TextAlignment = "Right"},
                new DataField() {Field = QuoteFields.rise_per_five_minutes,TextAlignment= "Right"},
                new DataField() {Field = QuoteFields.market_capitalization,TextAlignment = "Right"},
                new DataField() {Field = QuoteFields.LTSZ,TextAlignment = "Right"},
                new DataField() {Field = QuoteFields.transaction_amount,TextAlignment = "Right"},
                new DataField() {Field = QuoteFields.turnover_rate,TextAlignment = "Right"},
                new DataField() {Field = QuoteFields.amplitude,TextAlignment = "Right"},
                new DataField() {Field = QuoteFields.price_to_earning_ratio_new,TextAlignment = "Right"},
                new DataField() {Field = QuoteFields.high,TextAlignment = "Right"},
                new DataField() {Field = QuoteFields.low,TextAlignment = "Right"},
                new DataField() {Field = QuoteFields.open,TextAlignment = "Right"},
                new DataField() {Field = QuoteFields.prev_close,TextAlignment = "Right"},
                new DataField() {Field = QuoteFields.out_volume,TextAlignment = "Right"},
                new DataField() {Field = QuoteFields.in_volume,TextAlignment = "Right"},
                new DataField() {Field = QuoteFields.ZHANGDIFU_5D,TextAlignment = "Right"},
                new DataField() {Field = QuoteFields.ZHANGDIFU_10D,TextAlignment = "Right"},
                new DataField() {Field = QuoteFields.ZHANGDIFU_20D,TextAlignment = "Right"}});
        public ObservableCollection<DataField> DisplayQuoteFields
        {
            get => _displayQuoteFields;
            set => RaiseAndSetIfChanged(ref _displayQuoteFields, value);
        }

        private async void RefreshWatchListPanelData(Avalonia.AvaloniaPropertyChangedEventArgs args)
        {
            // The cast throws unless the new value is a List<Security>. An empty list returns
            // early, before the version changes and before old jobs are stopped.
            var securityList = (List<Privotec.Core.Security>)args.NewValue;
            if (securityList.Count == 0) return;
            // Example: call A gets version 1 and awaits; call B gets version 2. When A resumes, 1
            // != 2, so A neither publishes data nor subscribes.
            var version = ++_refreshVersion;
            // This is the same static collection WatchListViewByHK uses, so refreshing here also
            // stops and clears jobs that view added.
            DrabeTia.Mvvm.Helpers.FetchHelper.WatchListPanelPushjobs?.Stop();
            DrabeTia.Mvvm.Helpers.FetchHelper.WatchListPanelPushjobs?.Clear();
            var data = await DrabeTia.Mvvm.Helpers.FetchHelper.FetchWatchListPanelData(securityList, _displayQuoteFields);
            if (version != _refreshVersion) return;
            // Published before subscribing, so pushes arrive to a list that already holds the rows
            // they update.
            WatchListPanelData = data;
            //推送自选表文字数据更新列表
            var jobs = DataCenter.Current.SubscribeRealtimeV2(securityList, _displayQuoteFields.Select(f => (QuoteField)f.Field));
            // Jobs are stored so the next refresh can stop them.
            foreach(var job in jobs)
            {
                job.Pushed += WatchListPane_Pushed;
                DrabeTia.Mvvm.Helpers.FetchHelper.WatchListPanelPushjobs.Add(job);
            }
        }

        /// <summary>
        /// Calls from a non-UI thread are re-posted to the UI thread and handled there, so the
        /// collection is only touched on the UI thread.
        /// </summary>
        private void WatchListPane_Pushed(DataPushJob pushJob, DataResponse rsp_v2)
        {
            if (!Dispatcher.UIThread.CheckAccess())
            {
                Dispatcher.UIThread.Post(() => WatchListPane_Pushed(pushJob, rsp_v2));
                return;
            }
            bool isDataChanged = false;
            try
            {

                var data = new GenericSubscribePushData(rsp_v2 as DataResponseV2, _displayQuoteFields.Select(f => (QuoteField)f.Field).ToList());

                foreach (var rspData in data.data.Values)
                {
                    if (rspData.ContainsKey(QuoteFields.full_code))
                    {
                        string keyCode = (rspData[QuoteFields.full_code]).ValueAsString();
                        // Compares each row's Security.ToString() with the pushed full_code
                        // string; a security not in the list is skipped.
                        var oldData = _watchList.FirstOrDefault(f => f.Security.ToString() == keyCode);
                        if (oldData != null)
                        {
                            // For each pushed field, every cell is checked. Cells with an equal
                            // value are left alone and others take the pushed value.
                            foreach (var item in rspData)
                            {
                                foreach (var cell in oldData.WatchDataList)
                                {
                                    if (cell.FieldInfo.Equals(item.Key))
                                    {
                                        if (Equals(cell.FieldValue, item.Value))
                                        {
                                            continue;
                                        }
                                        cell.FieldValue = item.Value;
                                    }
                                }
                            }
                            // Setting the row to itself raises a Replace notification so the grid
                            // redraws it. isDataChanged becomes true for any matched row, whether
                            // or not a cell changed.
                            _watchList.Replace(oldData, oldData);
                            isDataChanged = true;
                        }
                    }

                }
            }
            catch (Exception e)
            {
                // Only the stack trace is logged. Updates made before the exception remain and are
                // still announced by finally.
                Logger.Info(e.StackTrace, true);
            }
            finally
            {
                // One WatchListPanelData notification per batch, at Send priority, after all its
                // rows are processed.
                if (isDataChanged)
                {
                    Dispatcher.UIThread.InvokeAsync(() =>
                    {
                        this.RaisePropertyChanged("WatchListPanelData");
                      
                    }, DispatcherPriority.Send);
                }
            }
        }

        /// <summary>
        /// First throws InvalidOperationException if no cell has the prev_close field ID. The
        /// (double) cast unboxes a boxed double, and a null value leaves PrevClose unset.
        /// </summary>
        private async void DoubleClickSwitchSecurity(DrabeTia.Glue.WatchListData data)
        {

            DrabeTia.Glue.SecurityBase security = new DrabeTia.Glue.SecurityBase();
            security.Security = data.Security;
            security.Code = data.Security.Code.ToString();
            var fieldData = data.WatchDataList.First(d => d.FieldInfo.FieldID == QuoteFields.prev_close.FieldID);
            if(fieldData!=null && fieldData.FieldValue!=null)
            security.PrevClose = (double)fieldData.FieldValue;

            // Awaits the switch so that NavigateTo(1) runs only after it completes.
            await DrabeTia.Mvvm.Controller.MainController.Instance.SwitchSecurity(security);
            DrabeTia.Mvvm.Controller.MainController.Instance.NavigateTo(1);
        }

        /// <summary>
        /// Ignores any EventArgs that is not a RequestListEventArgs.
        /// </summary>
        private void RequestSecurityList(System.EventArgs args)
        {
            var request = args as DrabeTia.Glue.RequestListEventArgs;
            if (request != null)
            {
                // The fields are assigned directly, so no ScrollValue or ScrollViewportSize
                // notification is raised; Begin maps to the scroll value, Count to the viewport
                // size.
                _scrollValue = request.Begin;
                _scrollViewportSize = request.Count;
                SortQuoteField = request.SortQuoteField;
                // A Default order in the request is filled from the stored order, e.g. Descending,
                // before forwarding. A non-Default order is remembered instead.
                if (request.SortOrder != Privotec.Core.SortOrder.Default)
                {
                    SortOrder = request.SortOrder;
                }
                else
                {
                    request.SortOrder = this.SortOrder;
                }

                MainController.Instance.NavigateTo(request);
            }
        }

        /// <summary>
        /// Runs only if the sender control is visible and the value changed from null to a row. It
        /// starts the switch without awaiting it and does not navigate.
        /// </summary>
        private void SwitchSecurity(Avalonia.AvaloniaPropertyChangedEventArgs args)
        {
            if (!(args.Sender as DrabeTia.UI.Avalonia.Controls.PrivotecControl).IsVisible)
            {
                return;
            }

            if (args.OldValue == null && args.NewValue != null)
            {
                var data = args.NewValue as DrabeTia.Glue.WatchListData;
                DrabeTia.Glue.SecurityBase security = new DrabeTia.Glue.SecurityBase();
                security.Security = data.Security;
                security.Code = data.Security.Code.ToString();
                // First throws if the row lacks a prev_close cell.
                var fieldData = data.WatchDataList.First(d => d.FieldInfo.FieldID == QuoteFields.prev_close.FieldID);
                if (fieldData != null)
                    security.PrevClose = (double)fieldData.FieldValue;

                DrabeTia.Mvvm.Controller.MainController.Instance.SwitchSecurity(security);
            }
        }
    }
}
