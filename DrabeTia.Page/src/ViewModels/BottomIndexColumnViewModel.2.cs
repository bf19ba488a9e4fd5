/*
 * Keeps a bottom bar of four fixed index securities filled with quote data and reacts to the user
 * pointing at or clicking them. A refresh for one security fetches a snapshot of five quote fields
 * and stores it in the slot matching that security's position in the securities list. It replaces
 * the name entry with a short abbreviation, then starts a realtime subscription whose pushes
 * rewrite the same slot entry by entry. The securities list, the watch-data collections and the
 * push jobs are linked only by that shared position. Self-stock changes recolour the name entries,
 * and pointer events locate the clicked item to log it and switch to its security.
 */
using Avalonia;
using Avalonia.Input;
using Privotec.Api.Quotes;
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
using DrabeTia.Widgets;
using ReactiveUI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Threading.Tasks;

namespace DrabeTia.Page.ViewModels
{
    public class BottomIndexColumnViewModel : ViewModelBase
    {
        /// <summary>
        /// Wires each view event to its handler and subscribes to self-stock changes on the
        /// MainController singleton, so name colours stay current for as long as this instance
        /// lives.
        /// </summary>
        public BottomIndexColumnViewModel()
        {
            RefreshBottomIndexColumnCommand = ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>(args =>
            {
                // The cast yields null for any value that is not a Security, and the handler then
                // returns at once; the returned task is not awaited here.
                HandleRefreshBottomIndexColumn(args.NewValue as Security);
            });

            StartRefreshDataHandleCommand = ReactiveCommand.Create<Security, Task>(HandleRefreshBottomIndexColumn);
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

        public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> RefreshBottomIndexColumnCommand
        {
            get;
            private set;
        }

        public ReactiveCommand<Security, Task> StartRefreshDataHandleCommand
        {
            get;
            private set;
        }

        public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> StopRefreshDataHandleCommand
        {
            get;
            private set;
        }

        public ReactiveCommand<PointerPressedEventArgs, Task> BottomIndexColumnPointerPressedCommand
        {
            get;
            private set;
        }

        public ReactiveCommand<PointerEventArgs, Unit> BottomIndexColumnPointerEnterCommand
        {
            get;
            private set;
        }

        public ReactiveCommand<string, Unit> MarketChangedHandleCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Holds five flags, the same count as the quoted fields below; nothing in this class reads
        /// them.
        /// </summary>
        private List<Boolean> _enableList = new(){ true, true, false, true, false };
        public List<Boolean> EnableList
        {
            get => _enableList;
            set => _enableList = value;
        }

        /// <summary>
        /// These five fields are fetched for each security; the push subscription omits
        /// security_name because the name shown is the fixed abbreviation.
        /// </summary>
        private readonly List<QuoteField> fields = new() {
            QuoteFields.security_name,
            QuoteFields.latest,
            QuoteFields.rise_amount,
            QuoteFields.rise_percentage,
            QuoteFields.transaction_amount
        };

        private List<Security> securities = new List<Security>() {
            new ("USHI1A0001"),
            new ("USZI399001"),
            new ("USZI399006"),
            new ("UHKIHSI"),
        };

        public List<Security> Securities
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

        /// <summary>
        /// Slot i of dataPushJobs and of bottomIndexColumnWatchDatas belongs to securities[i], so
        /// all three must keep the same order and count, which is four here.
        /// </summary>
        private readonly DataPushJob[] dataPushJobs = { new(), new(), new(), new()};
        private ObservableCollection<ObservableCollection<SecurityWatchData>> bottomIndexColumnWatchDatas = new(){new(), new(), new(), new()};

        /// <summary>
        /// Keys are fresh Security instances, so lookups with instances from elsewhere match only
        /// if Security equality compares by value rather than by reference.
        /// </summary>
        private readonly Dictionary<Security,string> secutrityAbbreviationDic = new(){
            {new("USHI1A0001"), "沪指"},
            {new("USZI399001"), "深指"},
            {new("USZI399006"), "创指"},
            {new("UHKIHSI"),"恒生指数"}
        };

        private void MarketChangedHandle(string market)
        {
            foreach (var item in securities)
            {
                // Matches only when the given text occurs starting at the second character of the
                // market string, not at the first or later; each match triggers a full refetch and
                // resubscription for that security.
                if (item.Market.ToString().IndexOf(market) == 1)
                {
                    HandleRefreshBottomIndexColumn(item);
                }
            }
        }

        private void BottomIndexColumnPointerEnter(PointerEventArgs e)
        {
            var obj = e.Source;
            // The event source may be a child element inside the item, so the loop climbs
            // InteractiveParent until it finds a DataWrapPanelItem or runs out of parents.
            while (obj != null && obj is not DataWrapPanelItem)
            {
                obj = obj.InteractiveParent;
            }
            var item = obj as DataWrapPanelItem;
            if (item != null)
            {
                if (secutrityAbbreviationDic.TryGetValue(item.Security,
                         out var result))
                {
                    // Only securities that have an abbreviation are logged; for any other item
                    // nothing is sent.
                    PrivotecCbas.Current.SendShow("底部栏_" + result);
                }
            }
        }

        private async Task BottomIndexColumnPointerPressed(PointerPressedEventArgs e)
        {
            var obj = e.Source;
            while (obj != null && obj is not DataWrapPanelItem)
            {
                obj = obj.InteractiveParent;
            }
            var item = obj as DataWrapPanelItem;
            if (item != null)
            {
                if (secutrityAbbreviationDic.TryGetValue(item.Security,
                        out var result))
                {
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "底部栏", result);
                }
                // The switch is awaited so that it finishes before navigation; the switch and
                // navigation run even when no abbreviation exists, and only the action log is
                // skipped.
                await MainController.Instance.SwitchSecurity(item.Security);
                MainController.Instance.NavigateTo(1);
            }
        }

        public ObservableCollection<ObservableCollection<SecurityWatchData>> BottomIndexColumnWatchDatas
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

        private void StopRefreshData()
        {
            // Stops the push jobs through a call on the whole array; the watch data stays as last
            // shown.
            dataPushJobs?.Stop();
        }

        private async Task HandleRefreshBottomIndexColumn(Security sec)
        {
            if (sec == null)
            {
                return;
            }
            var result = await FetchHelper.FetchWatchSecurityData(sec, (ICollection<QuoteField>)fields);
            // A security absent from the list gives -1, and the fetched data is then dropped
            // without any subscription.
            var index = securities.IndexOf(sec);
            if (result.Count > 0 && index >= 0)
            {
                var resultList = result.ToList<SecurityWatchData>();
                var tempResult = resultList.Find(f => f.FieldInfo.FieldID == QuoteFields.security_name.FieldID);
                // The name entry is not edited in place but swapped for a new object carrying the
                // abbreviation, so the collection raises a replace notification the view can act
                // on.
                if (tempResult != null && secutrityAbbreviationDic.ContainsKey(sec))
                {
                    int itemIndex = resultList.IndexOf(tempResult);
                    var newTempResult = new SecurityWatchData();
                    newTempResult.FieldInfo = tempResult.FieldInfo;
                    newTempResult.PrevClose = tempResult.PrevClose;
                    newTempResult.FieldValue = secutrityAbbreviationDic[sec];
                    newTempResult.Security = sec;
                    // Only the entry at position 0 gets a foreground key, derived from the
                    // security itself; other positions keep the default.
                    if (itemIndex == 0)
                    {
                        newTempResult.ForegroundKey = sec.SecurityForegroundKey();
                    }
                    result[itemIndex] = newTempResult;
                }
                BottomIndexColumnWatchDatas[index] = result;
                // The old job for this slot is stopped before a new one replaces it, so repeated
                // refreshes of one security do not leave several subscriptions feeding the same
                // slot.
                dataPushJobs[index].Stop();
                dataPushJobs[index] =
                    DataCenter.Current.SubscribeRealtimeV2(sec, fields.Except(new List<QuoteField> { QuoteFields.security_name }).ToList());
                dataPushJobs[index].Pushed += BottomIndexColumnViewModel_Pushed;
            }
        }

        private void BottomIndexColumnViewModel_Pushed(DataPushJob pushJob, DataResponse rsp_v2)
        {
            try
            {
                // Bad responses are ignored, leaving the cached values as they were.
                if (rsp_v2.IsBad) return;
                var pdata = new GenericSubscribePushData(rsp_v2 as DataResponseV2, (ICollection<QuoteField>)fields);
                var secs = pdata.GetSecurities();
                foreach (var sec in secs)
                {
                    var index = securities.IndexOf(sec);
                    if (index >= 0)
                    {
                        var pdict = pdata.find_data_by_security(sec);
                        if (pdict != null)
                        {
                            // Pushes from any job are mapped back to slots by the security's list
                            // position, not by which job raised the event.
                            var caches = BottomIndexColumnWatchDatas[index];
                            double prevClose = double.NaN;
                            // The previous close from this push fills in cached entries that still
                            // lack one; it stays NaN if the push does not carry it.
                            if (pdict.TryGetValue(QuoteFields.prev_close, out var _prev_close))
                            {
                                prevClose = _prev_close.ValueAsDouble();
                            }
                            foreach (var item in pdict)
                            {
                                // The snapshot is rebuilt on every field because each earlier pass
                                // may have replaced an element of caches.
                                var tempCaches = caches.ToList<SecurityWatchData>();
                                // Name entries are excluded so that a pushed name can never
                                // overwrite the abbreviation; fields with no cached entry are
                                // skipped.
                                var tempResult = tempCaches.Find(f => f.FieldInfo == item.Key && f.FieldInfo.FieldID != QuoteFields.security_name.FieldID);
                                if (tempResult != null)
                                {
                                    // A known previous close is never overwritten; it is set only
                                    // while the cached value is still NaN.
                                    if (double.IsNaN(tempResult.PrevClose) && !double.IsNaN(prevClose))
                                    {
                                        tempResult.PrevClose = prevClose;
                                    }
                                    int itemIndex = tempCaches.IndexOf(tempResult);
                                    var newTempResult = new SecurityWatchData();
                                    newTempResult.FieldInfo = tempResult.FieldInfo;
                                    newTempResult.PrevClose = tempResult.PrevClose;
                                    newTempResult.FieldValue = item.Value;
                                    newTempResult.Security = sec;
                                    if (itemIndex == 0)
                                    {
                                        newTempResult.ForegroundKey = sec.SecurityForegroundKey();
                                    }
                                    // Assigning a new object at the same index raises a replace
                                    // notification; changing the old object would not.
                                    caches[itemIndex] = newTempResult;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so one bad push does not propagate back into
                // the push job that raised it.
                Logger.Error($"{ex.Message} {ex.StackTrace}", true);
            }
        }

        private void SelfStock_SelfStockChanged(object? sender, SelfStockChangedEventArgs args)
        {
            try
            {
                foreach(var item in bottomIndexColumnWatchDatas)
                {
                    // Here the name entry is found by comparing FieldInfo with Equals, while the
                    // refresh paths compare FieldID.
                    var warmInstrumentId = item.FirstOrDefault(it => it.FieldInfo.Equals(QuoteFields.security_name));
                    if(warmInstrumentId != null)
                    {
                        // The key is recomputed from the security, since a change in self-stock
                        // state may change its colour.
                        warmInstrumentId.ForegroundKey = warmInstrumentId.Security.SecurityForegroundKey();
                        if(item.IndexOf(warmInstrumentId) >= 0)
                        {
                            // Writing the same instance back at its own index forces a replace
                            // notification, so bound views re-read the new foreground key.
                            item[item.IndexOf(warmInstrumentId)] = warmInstrumentId;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged rather than rethrown, so a failure here does not affect
                // the code that raised the self-stock event.
                Logger.Error("底部指数栏自选股变更通知异常：" + ex.GetMessageAndStackTrace(), true);
            }
        }
    }
}
