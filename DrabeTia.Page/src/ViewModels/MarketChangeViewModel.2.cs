/*
 * Shows a list of market-change entries, each a timestamped title with its stocks and their
 * percent change. While showing, the list is refreshed from an info-server JSON file every 30
 * seconds, and the percent changes are kept current through realtime pushes.
 * UpdateMarketChangeData fetches and splits the file, parses each entry with DealMarketChangeData,
 * and skips the rest when the newest title is unchanged. Otherwise it resolves codes to securities
 * through a fuzzy search, which RepliedDoUI applies, and fills the percents from a realtime
 * snapshot. It then publishes the list and replaces the push subscriptions. MarketChange_Push
 * updates matching items as pushes arrive. Start, stop and trigger commands mirror the fund view,
 * and one more command switches the main controller to a chosen security.
 */
using Avalonia;
using Avalonia.Media;
using Avalonia.Threading;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using DrabeTia.Page.Controller;
using DrabeTia.Widgets;
using Newtonsoft.Json.Linq;
using ReactiveUI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DrabeTia.Page.ViewModels
{
    public class MarketChangeViewModel : ViewModelBase
    {
        /// <summary>
        /// Set by start and cleared by stop; it gates the two trigger commands and whether a
        /// fetched list is published and subscribed.
        /// </summary>
        bool _isShowing = false;
        private ObservableCollection<MarketChangeData> marketChangeDatas;
        public ObservableCollection<MarketChangeData> MarketChangeDatas
        {
            get
            {
                return marketChangeDatas;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref marketChangeDatas, value);
            }
        }

        private Security security;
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

        private readonly Lazy<ReactiveCommand<String, Unit>> _marketChangedCommand;
        public ReactiveCommand<String, Unit> MarketChangedCommand => _marketChangedCommand.Value;

        private readonly Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>> _refreshMarketChangeCommand;

        public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> RefreshMarketChangeCommand => _refreshMarketChangeCommand.Value;

        private readonly Lazy<ReactiveCommand<Unit, Unit>> _startRefreshDataCommand;
        public ReactiveCommand<Unit, Unit> StartRefreshDataCommand => _startRefreshDataCommand.Value;

        private readonly Lazy<ReactiveCommand<Unit, Unit>> _stopRefreshDataCommand;
        public ReactiveCommand<Unit, Unit> StopRefreshDataCommand => _stopRefreshDataCommand.Value;

        private readonly Lazy<ReactiveCommand<Security, Unit>> _changeSecurityCommand;
        public ICommand ChangeSecurityCommand => _changeSecurityCommand.Value;

        /// <summary>
        /// Holds the subscriptions for the current list; MarketChangeData_StopPush empties it
        /// before each new set is added, so only one set is live at a time.
        /// </summary>
        private readonly ConcurrentBag<DataPushJob> _pushJobs = new ConcurrentBag<DataPushJob>();

        /// <summary>
        /// Code-to-Security cache filled by RepliedDoUI; entries are only added, never replaced or
        /// removed, so the first Security seen for a code is kept across refreshes.
        /// </summary>
        private readonly Dictionary<string, Security> dictionary = new Dictionary<string, Security>();
        private readonly DispatcherTimer marketChangeTimer = new DispatcherTimer() { Interval = new TimeSpan(0, 0, 0, 30, 0) };
        private EventHandler marketChangeHandler;

        public MarketChangeViewModel()
        {
            _marketChangedCommand = new Lazy<ReactiveCommand<String, Unit>>(() => {
                return ReactiveCommand.Create<String>((market) =>
                {
                    // Same substring test as the fund view: the market's text only has to contain
                    // the passed string, and an empty string matches every market.
                    if (Security != null && Security.Market.ToString().IndexOf(market) >= 0 && _isShowing == true)
                    {
                        RefreshMarketChange(Security);
                    }
                });
            });

            _refreshMarketChangeCommand = new Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>>(() => {
                return ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>((arg) =>
                {
                    if (_isShowing == true)
                    {
                        RefreshMarketChange((Security)arg.NewValue);
                    }
                });
            });

            _startRefreshDataCommand = new Lazy<ReactiveCommand<Unit, Unit>>(() => {
                return ReactiveCommand.Create(() => {
                    // With no Security, nothing is fetched and the timer is not started. The
                    // refresh is not awaited, so the flag below is set as soon as the refresh
                    // first pauses on an unfinished await. The publish check inside reads the flag
                    // only after those awaits.
                    if (Security != null)
                    {
                        RefreshMarketChange(Security);
                    }
                    _isShowing = true;
                });
            });

            _stopRefreshDataCommand = new Lazy<ReactiveCommand<Unit, Unit>>(() => {
                return ReactiveCommand.Create(() => {
                    // The timer is stopped first so no tick refetches. The bound collection is
                    // cleared in place and the pushes are stopped before the flag drops, and an
                    // in-flight fetch then skips publishing.
                    marketChangeTimer.Stop();
                    marketChangeDatas?.Clear();
                    MarketChangeData_StopPush();
                    _isShowing = false;
                });
            });

            _changeSecurityCommand = new Lazy<ReactiveCommand<Security, Unit>>(() => {
                // The async lambda becomes a void-returning action, so the command finishes as
                // soon as SwitchSecurity first awaits, and exceptions are not observed by the
                // command.
                return ReactiveCommand.Create<Security>(async (security) =>
                {
                    await MainController.Instance.SwitchSecurity(security);
                });
            });
        }

        internal async Task RefreshMarketChange(Security security)
        {
            // One fetch runs before the timer is armed. Unlike the fund view, the timer is not
            // stopped here, so if it is already running its ticks can overlap this fetch.
            await UpdateMarketChangeData();

            // Detaching the old handler first keeps repeated calls from stacking handlers on the
            // timer.
            marketChangeTimer.Tick -= marketChangeHandler;
            marketChangeHandler = async (obj, args) =>
            {
                // The handler is async void, so the true/false result of each update is ignored.
                await UpdateMarketChangeData();
            };
            marketChangeTimer.Tick += marketChangeHandler;
            marketChangeTimer.Start();
        }

        private async Task<bool> UpdateMarketChangeData()
        {
            try
            {
                ObservableCollection<MarketChangeData> datas = new ObservableCollection<MarketChangeData>();

                var rsp = await DataCenter.Current.RequestInfoServerFileV2("/zx/freeclient/homepage/marketchange.json");
                var replyData = await Task.Run(() => { return new InfoServerFileReplyData(rsp); });
                var str = replyData.data;
                // The first and last characters are dropped. For example, [{a},{b}] becomes
                // {a},{b}, and splitting on '}' gives {a, then ,{b, then an empty piece.
                str = str.Substring(1);
                str = str.Substring(0, str.Length - 1);
                string[] arrayData = str.Split('}');
                for (int i = 0; i < arrayData.Length; i++)
                {
                    // Empty pieces are skipped, and a leading comma is removed, so ,{b becomes {b.
                    if (arrayData[i].Length > 0)
                    {
                        if (arrayData[i][0] == ',')
                        {
                            arrayData[i] = arrayData[i].Substring(1);
                        }
                        // Split removes every '}', so this check always passes and the brace is
                        // restored, giving {a} and {b}. This relies on no entry containing a '}'
                        // of its own.
                        if (arrayData[i][arrayData[i].Length - 1] != '}')
                        {
                            arrayData[i] += "}";
                        }
                        var data = DealMarketChangeData(arrayData[i]);
                        if (data != null)
                        {
                            // Inserting at index 0 reverses the order, so the file's last entry
                            // becomes the first in the list.
                            datas.Insert(0, data);
                        }
                    }
                }
                // When nothing parses, the raw text is logged and the current list stays
                // unchanged.
                if (datas.Count <= 0)
                {
                    Logger.Warning("大盘异动未获取到数据：" + replyData.data, true);
                    return false;
                }

                if (marketChangeDatas != null && marketChangeDatas.Count > 0)
                {
                    // Titles include the HH:mm time. If the newest one equals the one already
                    // shown, the update stops here, with no quote requests and no resubscription.
                    if (marketChangeDatas[0].Title.Equals(datas[0].Title))
                    {
                        return false;
                    }
                }
                // Codes come from every entry, with duplicates kept.
                List<string> codes = new List<string>();
                foreach (var item in datas)
                {
                    foreach (var v in item.Items)
                    {
                        codes.Add(v.Code);
                    }
                }

                var fuzzyRsp = await DataCenter.Current.RequestFuzzySecurityV2(codes);
                var fuzzyReplyData = new SearchLikeSecurityReplyData(fuzzyRsp);
                List<Security> list = fuzzyReplyData.securities;
                RepliedDoUI(list, datas);
                // One snapshot of the four fields for all resolved securities. The percents
                // computed from it show until pushes replace them.
                var requestData = await DataCenter.Current.RequestRealtimeV2(200, list, new List<QuoteField>() { QuoteFields.full_code, QuoteFields.latest, QuoteFields.security_name, QuoteFields.prev_close });

                var realtimeReplyData = new RealtimeReplyData(requestData);
                Dictionary<Security, Dictionary<Field, object>> dic = realtimeReplyData.data;

                foreach (var item in datas)
                {
                    foreach (var code in item.Items)
                    {
                        // Linear search by code text. Items with no snapshot keep their empty
                        // Percent and whatever Security RepliedDoUI gave them.
                        var securityKV = dic.FirstOrDefault(t => t.Key.Code.ToString().Equals(code.Code));
                        if (securityKV.Value != null)
                        {
                            // Example: latest 10.5 and prev_close 10 give (10.5 - 10) / 10 = 0.05,
                            // which formats as 5.00% and is shown as +5.00%. NaN shows as --, and
                            // a missing field throws into the outer catch, so the whole update
                            // returns false.
                            var percent = (securityKV.Value[QuoteFields.latest].ValueAsDouble() - securityKV.Value[QuoteFields.prev_close].ValueAsDouble()) / securityKV.Value[QuoteFields.prev_close].ValueAsDouble();
                            var percentStr = Double.IsNaN(percent) ? "--" : percent.ToString("P2");
                            code.Security = securityKV.Key;
                            code.Percent = percent > 0 ? "+" + percentStr : percentStr;
                        }
                    }
                }

                // A stop during any of the awaits above discards the fetched list instead of
                // publishing it.
                if (!_isShowing)
                {
                    return false;
                }
                // A new collection instance is published. The stop command later clears this same
                // instance.
                MarketChangeDatas = datas;
                // The old subscriptions are stopped before one new subscription per resolved
                // security is added.
                MarketChangeData_StopPush();
                foreach (var kv in list)
                {
                    var pushJob = DataCenter.Current.SubscribeRealtimeV2(kv, new List<QuoteField>() {
                        QuoteFields.full_code,
                        QuoteFields.latest,
                        QuoteFields.security_name,
                        QuoteFields.prev_close
                    });

                    pushJob.Pushed += MarketChange_Push;
                    _pushJobs.Add(pushJob);
                }
                // True only when a new list was published and subscribed.
                return true;
            }
            catch (Exception)
            {
                // Any failure in fetching, parsing or requesting returns false without logging and
                // leaves the shown list as it was.
                return false;
            }
        }

        /// <summary>
        /// Recomputes the percent from each pushed row and replaces the matching item in every
        /// entry, so a stock listed in several entries is updated in each one.
        /// </summary>
        private void MarketChange_Push(DataPushJob pushJob, DataResponse data_response)
        {
            try
            {
                var rsp = data_response as DataResponseV2;

                var increaseMarketPushData = new Privotec.Api.Quotes.GenericSubscribePushData(rsp, new List<QuoteField>() {
                    QuoteFields.full_code,
                    QuoteFields.latest,
                    QuoteFields.security_name,
                    QuoteFields.prev_close
                });

                foreach (var data in increaseMarketPushData.data)
                {
                    // A missing field stays NaN, which makes the percent NaN, and the row is
                    // skipped below.
                    double latest = double.NaN;
                    if (data.TryGetValue(QuoteFields.latest, out var latesObj))
                    {
                        latest = latesObj.ValueAsDouble();
                    }
                    double prevClose = double.NaN;
                    if (data.TryGetValue(QuoteFields.prev_close, out var prevCloseObj))
                    {
                        prevClose = prevCloseObj.ValueAsDouble();
                    }

                    // Same formula as the snapshot. Here a NaN result skips the row instead of
                    // showing --, so the previous value stays on screen.
                    double percent = (latest - prevClose) / prevClose;
                    if (double.IsNaN(percent))
                    {
                        continue;
                    }
                    var percentStr = percent.ToString("P2");
                    var increasePercent = percent > 0 ? "+" + percentStr : percentStr;
                    foreach (var item in MarketChangeDatas)
                    {
                        bool flag = false;
                        for (int j = 0; j < item.Items.Count; j++)
                        {
                            var v = item.Items[j];
                            // Within one entry, only the first item for the security is replaced,
                            // because the inner loop breaks at the match.
                            if (v.Security == (Security)data[QuoteFields.full_code])
                            {
                                // The foreground color comes from the item's previous Security,
                                // and the code and name are copied over unchanged.
                                var foreground = v.Security.SecurityForeground();
                                item.Items[j] = new MarketChangeItem()
                                {
                                    Code = v.Code,
                                    Security = (Security)data[QuoteFields.full_code],
                                    Name = v.Name,
                                    Percent = increasePercent,
                                    Foreground = foreground,
                                };
                                flag = true;
                                break;
                            }
                        }
                        if (flag)
                        {
                            continue;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Push errors are logged with their stack trace and are not rethrown to the push
                // job.
                Logger.Error(e.Message + " " + e.StackTrace, true);
            }
        }

        /// <summary>
        /// Parses one entry with a maintitle, an rtime in seconds since the Unix epoch, and a
        /// stocklist text of the form code:name,code:name. Any parse error or missing key logs a
        /// warning and returns null, and the caller then skips that entry.
        /// </summary>
        private MarketChangeData DealMarketChangeData(string data)
        {
            try
            {
                JObject o = JObject.Parse(data);
                var maintitle = o["maintitle"].Value<string>();
                var items = o["stocklist"].Value<string>();
                var rtime = o["rtime"].Value<long>();
                // The epoch is converted to local time before the seconds are added, so Time and
                // the HH:mm title prefix are both local clock time.
                DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
                DateTime dtResult = startTime.AddSeconds(rtime);

                string[] arrayData = items.Split(',');
                MarketChangeData marketChangeData = new MarketChangeData()
                {
                    Title = dtResult.ToString("HH:mm") + " " + maintitle,
                    Time = dtResult,
                };
                foreach (var item in arrayData)
                {
                    // A piece without a ':' throws here, which discards the whole entry, not just
                    // that stock.
                    string[] temp = item.Split(':');
                    Security s = new Security(temp[0]);
                    marketChangeData.Items.Add(new MarketChangeItem()
                    {
                        Name = temp[1],
                        Code = temp[0],
                    });
                }
                return marketChangeData;
            }
            catch (Exception)
            {
                Logger.Warning("解析大盘异动数据错误", true);
                return null;
            }
        }

        /// <summary>
        /// Adds newly returned securities to the cache by code text, then sets Security and
        /// foreground color on every item whose code is cached. Items whose codes were never
        /// returned keep a null Security.
        /// </summary>
        private void RepliedDoUI(List<Security> securities, IEnumerable<MarketChangeData> datas)
        {
            foreach (var i in securities)
            {
                if (!dictionary.ContainsKey(i.Code.ToString()))
                {
                    dictionary.Add(i.Code.ToString(), i);
                }
            }

            var repliedDatas = new List<MarketChangeItem>();
            foreach (var data in datas)
            {
                repliedDatas.AddRange(data.Items);
            }
            foreach (var replied in repliedDatas)
            {
                if (dictionary.ContainsKey(replied.Code))
                {
                    replied.Security = dictionary[replied.Code];
                    replied.Foreground = replied.Security.SecurityForeground();
                }
            }
        }

        private void MarketChangeData_StopPush()
        {
            // Stops every job, then empties the bag so the next subscription set starts from
            // nothing.
            _pushJobs.Stop();
            _pushJobs.Clear();
        }
    }
}
