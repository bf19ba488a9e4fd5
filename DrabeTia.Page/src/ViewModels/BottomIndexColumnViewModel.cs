/*
 * Drives a bottom strip of index quotes: each security in Securities owns one row of watch data at
 * the same position, filled from a snapshot fetch and then updated from a realtime push
 * subscription. When a row is refreshed its security-name entry is replaced by the short name from
 * secutrityAbbreviationDic, and the subscription omits the name field, so pushes never overwrite
 * it. Pushed values replace whole entries so the observable rows raise change notifications.
 * Pointer events walk up to the DataWrapPanelItem under the pointer to report the hover or click
 * and, on click, switch the main controller to that security and navigate to page 1.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using Privotec.SelfStock.Common.Domain.Args;
using DrabeTia.Glue;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Helpers;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util.Extensions;
using DrabeTia.Util.Inherit;
using DrabeTia.Widgets;
using ReactiveUI;
using System.Collections.Concurrent;
using System.Linq;

namespace DrabeTia.Page.ViewModels
{
    public class BottomIndexColumnViewModel : ViewModelBase
    {

        /// <summary>
        /// Quote fields requested for each row; the realtime subscription uses all of them except
        /// security_name.
        /// </summary>
        private readonly List<QuoteField> fields = new() {
            QuoteFields.security_name,
            QuoteFields.latest,
            QuoteFields.rise_amount,
            QuoteFields.rise_percentage,
            QuoteFields.transaction_amount
        };
        private List<Security>? securities = new List<Security>() {
            new ("USHI1A0001"),
            new ("USZI399001"),
            new ("USZI399006"),
            new ("UHKIHSI"),
        };
        /// <summary>
        /// Push jobs matched to rows by position; a refresh stops and replaces the job at the row's
        /// index.
        /// </summary>
        private readonly DataPushJob[] dataPushJobs = { new(), new(), new(), new()};
        /// <summary>
        /// One inner collection per security, indexed by that security's position in securities.
        /// </summary>
        private PrivotecObservableCollection<PrivotecObservableCollection<SecurityWatchData>>? bottomIndexColumnWatchDatas = new(){new(), new(), new(), new()};
        /// <summary>
        /// Short display names; a security without an entry keeps its fetched name and sends no
        /// hover or click report.
        /// </summary>
        private readonly Dictionary<Security, string> secutrityAbbreviationDic = new(){
            {new("USHI1A0001"), "沪指"},
            {new("USZI399001"), "深指"},
            {new("USZI399006"), "创指"},
            {new("UHKIHSI"),"恒生指数"}
        };
        public List<bool> EnableList { get; set; } = new(){ true, true, false, true, false };

        public BottomIndexColumnViewModel()
        {
            RefreshBottomIndexColumnCommand = ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>(args =>
            {
                HandleRefreshBottomIndexColumn(args.NewValue as Security);
            });

            StartRefreshDataHandleCommand = ReactiveCommand.Create<Security?, Task>(HandleRefreshBottomIndexColumn);
            StopRefreshDataHandleCommand = ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>(args =>
            {
                StopRefreshData();
            });

            BottomIndexColumnPointerPressedCommand = ReactiveCommand.Create<PointerPressedEventArgs, Task>(BottomIndexColumnPointerPressed);
            BottomIndexColumnPointerEnterCommand = ReactiveCommand.Create<PointerEventArgs>(args =>
            {
                BottomIndexColumnPointerEnter(args);
            });

            MarketChangedHandleCommand = ReactiveCommand.Create<string>(args =>
            {
                MarketChangedHandle(args);
            });

            MainController.Instance.SelfStock.SelfStockChanged
                += SelfStock_SelfStockChanged;
        }
        public List<Security>? Securities
        {
            get
            {
                return securities;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref securities, value);
            }
        }

        public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> RefreshBottomIndexColumnCommand { get; private set; }

        public ReactiveCommand<Security?, Task> StartRefreshDataHandleCommand { get; private set; }

        public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> StopRefreshDataHandleCommand { get; private set; }

        public ReactiveCommand<PointerPressedEventArgs, Task> BottomIndexColumnPointerPressedCommand { get; private set; }
        public ReactiveCommand<PointerEventArgs, Unit> BottomIndexColumnPointerEnterCommand { get; private set; }
        public ReactiveCommand<string, Unit> MarketChangedHandleCommand { get; private set; }

        /// <summary>
        /// A security is refreshed only when market occurs in its Market text, e.g. "USHA" for
        /// the market "USHA"; the refresh tasks are started without being awaited.
        /// </summary>
        private void MarketChangedHandle(string market)
        {
            if (string.IsNullOrEmpty(market)) return;
            foreach (Security sec in securities)
            {
                if (sec.Market.ToString().IndexOf(market) >= 0)
                {
                    HandleRefreshBottomIndexColumn(sec);
                }
            }
        }

        void BottomIndexColumnPointerEnter(PointerEventArgs e)
        {
            var inter = e?.Source;
            if (inter == null) return;
            Interactive? c = inter as Interactive;
            if (c != null)
            {
                // Climbs from the event source through interactive parents until a
                // DataWrapPanelItem is found or the chain ends with null.
                while (c != null && !(c is DataWrapPanelItem))
                {
                    c = c.GetInteractiveParent();
                }
                // Reports a hover only when the item's security has a short name.
                if (c is DataWrapPanelItem item
                    && secutrityAbbreviationDic.TryGetValue(item.Security, out string? abbr))
                {
                    PrivotecCbas.Current.SendShow("底部栏_" + abbr);
                }
            }
        }
        private async Task BottomIndexColumnPointerPressed(PointerPressedEventArgs e)
        {
            var inter = e?.Source;
            if (inter == null) return;
            Interactive? c = inter as Interactive;
            if (c != null)
            {
                while (c != null && !(c is DataWrapPanelItem))
                {
                    c = c.GetInteractiveParent();
                }
                if (c is DataWrapPanelItem item)
                {
                    // The click report needs a short name, but the switch and navigation below
                    // happen for any item.
                    if (secutrityAbbreviationDic.TryGetValue(item.Security, out string? abbr))
                    {
                        PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "底部栏", abbr);
                    }
                    // Awaited so the security switch completes before page 1 is shown.
                    await MainController.Instance.SwitchSecurity(item.Security);
                    MainController.Instance.NavigateTo(1);

                }

            }
        }

        public PrivotecObservableCollection<PrivotecObservableCollection<SecurityWatchData>>? BottomIndexColumnWatchDatas
        {
            get
            {
                return bottomIndexColumnWatchDatas;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref bottomIndexColumnWatchDatas, value);
            }
        }


        private void StopRefreshData() => dataPushJobs?.Stop();
        /// <summary>
        /// Refreshes one row: fetches a snapshot, swaps the name entry for the short name, stores
        /// it in the row slot and re-subscribes realtime data for the security; nothing changes if
        /// the fetch is empty or sec is not in securities.
        /// </summary>
        private async Task HandleRefreshBottomIndexColumn(Security? sec)
        {
            if (sec == null) return;
            PrivotecObservableCollection<SecurityWatchData> result = await FetchHelper.FetchWatchSecurityData(sec, fields);

            int index = securities.IndexOf(sec);
            if (result.Count > 0 && index >= 0)
            {
                List<SecurityWatchData> list = result.ToList();
                SecurityWatchData? finddata = list.Find(f => f.FieldInfo.FieldID == QuoteFields.security_name.FieldID);
                if (finddata != null)
                {
                    if (secutrityAbbreviationDic.ContainsKey(sec))
                    {
                        int finddataIndex = list.IndexOf(finddata);
                        // The new entry keeps the fetched FieldInfo and PrevClose but shows the
                        // short name; the foreground key is only set when the name is the row's
                        // first entry.
                        SecurityWatchData watch = new SecurityWatchData();
                        watch.FieldInfo = finddata.FieldInfo;
                        watch.PrevClose = finddata.PrevClose;
                        watch.FieldValue = secutrityAbbreviationDic[sec];
                        watch.Security = sec;
                        if (finddataIndex == 0)
                        {
                            watch.ForegroundKey = sec.SecurityForegroundKey();
                        }
                        //替换掉名称
                        result[finddataIndex] = watch;
                    }   
                }

                bottomIndexColumnWatchDatas[index] = result;
                // The old job is stopped before the new subscription is made and wired to the push
                // handler.
                dataPushJobs[index].Stop();
                dataPushJobs[index] = DataCenter.Current.SubscribeRealtimeV2(sec, fields.Except(new List<QuoteField>() { QuoteFields.security_name }));
                dataPushJobs[index].Pushed += BottomIndexColumnViewModelPushed;
            }
        }

        /// <summary>
        /// Applies a realtime push: for each pushed security found in securities, each pushed field
        /// value replaces the matching entry in that security's row; bad responses are ignored and
        /// exceptions are logged, not rethrown.
        /// </summary>
        void BottomIndexColumnViewModelPushed(DataPushJob pushJob, DataResponse rsp_v2)
        {
            try
            {
                if (rsp_v2.IsBad) return;

                GenericSubscribePushData pushData = new GenericSubscribePushData(rsp_v2 as DataResponseV2, fields);
                List<Security> pushSecurities = pushData.GetSecurities();

                foreach (var sec in pushSecurities)
                {
                    int index = securities.IndexOf(sec);
                    if (index < 0) continue;

                    Dictionary<Field, object> data = pushData.find_data_by_security(sec);
                    if (data == null) continue;

                    PrivotecObservableCollection<SecurityWatchData> cur_watch_data = bottomIndexColumnWatchDatas[index];
                    // securityCode holds the pushed prev_close as a double, NaN when absent; e.g.
                    // a push with prev_close 3000.5 fills an entry whose PrevClose is still NaN
                    // with 3000.5.
                    double securityCode = double.NaN;
                    if(data.TryGetValue(QuoteFields.prev_close, out object? objValue))
                    {
                        securityCode = objValue.ValueAsDouble();

                    }
                    foreach (var item in data)
                    {
                        //此处找到第一个
                        List<SecurityWatchData> perfield_old_data = cur_watch_data.ToList();

                        SecurityWatchData? temp_it = perfield_old_data.Find(f =>
                        f.FieldInfo == item.Key
                        && f.FieldInfo.FieldID != QuoteFields.security_name.FieldID);
                        if (temp_it != null)
                        {
                            // An already-known PrevClose is kept; the pushed one only fills a NaN.
                            if (double.IsNaN(temp_it.PrevClose) && !double.IsNaN(securityCode))
                                temp_it.PrevClose = securityCode;
                            int findIndex = perfield_old_data.IndexOf(temp_it);
                            // Assigning a new instance to the slot, rather than editing the old
                            // one, makes the collection raise a replace notification.
                            SecurityWatchData watch = new SecurityWatchData();
                            watch.FieldInfo = temp_it.FieldInfo;
                            watch.PrevClose = temp_it.PrevClose;
                            watch.FieldValue = item.Value;
                            watch.Security = sec;
                            if (findIndex == 0)
                            {
                                watch.ForegroundKey = sec.SecurityForegroundKey();
                            }
                            //replace the old instance with new
                            cur_watch_data[findIndex] = watch;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.Message + " " + e.StackTrace);
            }
        }

        /// <summary>
        /// Recomputes the foreground key of each row's name entry when the self-stock list changes,
        /// then assigns the same entry back to its slot so the row raises a replace notification.
        /// </summary>
        private void SelfStock_SelfStockChanged(object sender, SelfStockChangedEventArgs args)
        {
            try
            {
                foreach (PrivotecObservableCollection<SecurityWatchData> coll in bottomIndexColumnWatchDatas)
                {
                    SecurityWatchData? temp_it = coll.FirstOrDefault(it => it.FieldInfo.Equals(QuoteFields.security_name));
                    if (temp_it != null)
                    {
                        temp_it.ForegroundKey = temp_it.Security.SecurityForegroundKey();
                        int index = coll.IndexOf(temp_it);
                        if (index < 0)
                            continue;
                        coll[coll.IndexOf(temp_it)] = temp_it;
                    }//上面是名称
                }

            }
            catch (Exception e)
            {
                Logger.Error("底部指数栏自选股变更通知异常：" + e.GetMessageAndStackTrace());
            }
        }
    }
}
