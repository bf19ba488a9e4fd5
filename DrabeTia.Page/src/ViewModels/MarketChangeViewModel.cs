/*
 * Shows market-movement news entries, each naming a few stocks with their live percentage change,
 * and lets the user switch to one of those stocks. A refresh reads a JSON list from an info-server
 * file and parses it into entries. It then resolves the stock codes to securities, fills in prices
 * from one realtime request and subscribes to push updates for each security. A thirty-second
 * timer repeats the refresh, and a refresh whose newest title matches the one already shown
 * changes nothing. The stop command halts the timer, empties the list and drops all push
 * subscriptions.
 */
using Privotec.Core;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using DrabeTia.Page.BrowserAPI;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Helpers;
using DrabeTia.Util;
using DrabeTia.Util.Inherit;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reactive;
using System.Threading.Tasks;
using Avalonia.Threading;
using ReactiveUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Avalonia.Media;
using DynamicData;
using System.Windows.Input;
using System.Linq;

namespace DrabeTia.Page.ViewModels
{
    public class MarketChangeViewModel : ViewModelBase
    {
        PrivotecObservableCollection<MarketChangeData> _marketChangeDatas;
        /// <summary>
        /// Holds the live subscriptions from the last successful refresh. They are stopped and
        /// emptied before new ones are made, so each refresh leaves one set of jobs.
        /// </summary>
        readonly ConcurrentBag<DataPushJob> _pushJobs = new ConcurrentBag<DataPushJob>();
        /// <summary>
        /// Caches resolved securities keyed by code text. It only grows, and the first security
        /// stored for a code is kept.
        /// </summary>
        readonly Dictionary<string, Security> dictionary = new Dictionary<string, Security>();
        readonly DispatcherTimer marketChangeTimer = new DispatcherTimer() { Interval = new TimeSpan(0, 0, 0, 30, 0) };
        private bool _isShowing;
        private int _stopGeneration;

        public PrivotecObservableCollection<MarketChangeData> MarketChangeDatas { get => _marketChangeDatas; set => this.RaiseAndSetIfChanged(ref _marketChangeDatas, value); }

        readonly Lazy<ReactiveCommand<string, Unit>> _marketChangedCommand;
        readonly Lazy<ReactiveCommand<Avalonia.AvaloniaPropertyChangedEventArgs, Unit>> _refreshMarketChangeCommand;
        readonly Lazy<ReactiveCommand<Unit, Unit>> _startRefreshDataCommand;
        readonly Lazy<ReactiveCommand<Unit, Unit>> _stopRefreshDataCommand;
        private Security security;
        public Security Security
        {
            get => security;
            set => this.RaiseAndSetIfChanged(ref security, value);
        }
        public MarketChangeViewModel()
        {
            _marketChangedCommand = new Lazy<ReactiveCommand<string, Unit>>(() => ReactiveCommand.Create<string>((market) =>
            {
                if (string.IsNullOrEmpty(market)) return;
                // Refreshes only while showing and only when the market text contains the given
                // string. A null or empty market is ignored.
                if (Security != null && Security.Market.ToString().IndexOf(market) >= 0 && _isShowing)
                {
                    RefreshMarketChange(Security);

                }

            }));

            _refreshMarketChangeCommand = new Lazy<ReactiveCommand<Avalonia.AvaloniaPropertyChangedEventArgs, Unit>>(() => ReactiveCommand.Create<Avalonia.AvaloniaPropertyChangedEventArgs>((arg) =>
            {
                if (_isShowing && arg != null)
                {
                    RefreshMarketChange(arg.NewValue as Security);
                }
            }));

            _startRefreshDataCommand = new Lazy<ReactiveCommand<Unit, Unit>>(() => ReactiveCommand.Create(() =>
            {
                // The refresh is started before the showing flag is set, and it is not awaited.
                if (Security != null)
                    RefreshMarketChange(Security);
                _isShowing = true;
            }));

            _stopRefreshDataCommand = new Lazy<ReactiveCommand<Unit, Unit>>(() => ReactiveCommand.Create(() =>
            {

                marketChangeTimer.Stop();
                _stopGeneration++;
                MarketChangeDatas?.Clear();
                MarketChangeData_StopPush();
                _isShowing = false;
            }));

            // Delegates switching to MainController; the command does not await the async lambda.
            _changeSecurityCommand = new Lazy<ReactiveCommand<Security, Unit>>(() => ReactiveCommand.Create<Security>(async (Security security) =>await MainController.Instance.SwitchSecurity(security)));
        }
        public ReactiveCommand<string, Unit> MarketChangedCommand { get => _marketChangedCommand.Value; }
        public ReactiveCommand<Avalonia.AvaloniaPropertyChangedEventArgs, Unit> RefreshMarketChangeCommand { get => _refreshMarketChangeCommand.Value; }
        public ReactiveCommand<Unit, Unit> StartRefreshDataCommand { get => _startRefreshDataCommand.Value; }
        public ReactiveCommand<Unit, Unit> StopRefreshDataCommand { get => _stopRefreshDataCommand.Value; }

        private EventHandler marketChangeHandler = default;
        /// <summary>
        /// The security argument is not used, because the file read does not depend on it. The
        /// first update runs before the timer is rearmed. The old tick handler is removed first, so
        /// repeated refreshes leave a single handler firing every thirty seconds.
        /// </summary>
        internal async Task RefreshMarketChange(Security security)
        {
            int generation = _stopGeneration;
            await UpdateMarketChangeData();
            if (generation != _stopGeneration) return;
            marketChangeTimer.Tick -= marketChangeHandler;
            marketChangeHandler = async (object obj, EventArgs args) => 
            {
                await UpdateMarketChangeData();
            };
            marketChangeTimer.Tick += marketChangeHandler;
            marketChangeTimer.Start();

        }

        /// <summary>
        /// Returns true only when the list was replaced. An exception, an empty parse or an
        /// unchanged newest title returns false and leaves the current list and subscriptions as
        /// they are.
        /// </summary>
        private async Task<bool> UpdateMarketChangeData()
        {
            int generation = _stopGeneration;
            try
            {
                PrivotecObservableCollection<MarketChangeData> datas = new PrivotecObservableCollection<MarketChangeData>();
                var rspData = await DataCenter.Current.RequestInfoServerFileV2("/zx/freeclient/homepage/marketchange.json");
                var reply_data = await Task.Run(() =>
                {
                    return new InfoServerFileReplyData(rspData);
                });
                string strData = reply_data.data;
                // The reply text is a JSON array of flat objects. Dropping the outer brackets and
                // splitting on } turns [{a},{b}] into "{a", ",{b" and an empty piece. Below, the
                // empty piece is skipped, the leading comma removed and the brace added back,
                // giving {a} and {b}. This needs every object to be free of nested braces.
                strData = strData.Substring(1);
                strData = strData.Substring(0, strData.Length - 1);
                string[] vec_data = strData.Split("}");
                for (int i = 0; i < vec_data.Length; i++)
                {
                    if (vec_data[i].Length > 0)
                    {
                        if (vec_data[i][0] == ',')
                        {
                            vec_data[i] = vec_data[i].Substring(1);
                        }
                        // Splitting has already removed every }, so this check always adds one
                        // back.
                        if (vec_data[i][vec_data[i].Length - 1] != '}')
                        {
                            vec_data[i] += "}";
                        }
                        var tmp = DealMarketChangeData(vec_data[i]);
                        if(tmp != null)
                        {
                            // Inserting at the front reverses the file order, so the last object
                            // in the file becomes the first entry, and its title is the one
                            // compared below.
                            datas.Insert(0, tmp);
                        }
                    }
                }
                if (datas.Count <= 0) 
                {
                    Logger.Warning("大盘异动未获取到数据：" + reply_data.data, true);
                    return false; 
                }
                // If the first entry's title equals the one already shown, the refresh stops here
                // and the existing subscriptions keep running.
                if (_marketChangeDatas != null && _marketChangeDatas.Count > 0 && _marketChangeDatas[0].Title.Equals(datas[0].Title)) return false;
                List<string> codes = new List<string>();
                foreach (var tmp in datas)
                {
                    foreach (var code in tmp.Items)
                    {
                        codes.Add(code.Code);
                    }
                }
                // Codes from all entries are resolved in one request, and repeated codes are sent
                // as they appear.
                var rspSecurity = await DataCenter.Current.RequestFuzzySecurityV2(codes);
                var securities = new SearchLikeSecurityReplyData(rspSecurity).securities;
                // Attaches the cached securities and colours before prices are known, so items
                // with no price still get a security.
                RepliedDoUI(securities, datas);
                var rspPrice = await DataCenter.Current.RequestRealtimeV2(200, securities, new List<QuoteField> { QuoteFields.full_code, QuoteFields.latest, QuoteFields.security_name, QuoteFields.prev_close });
                var result = new RealtimeReplyData(rspPrice).data;
                foreach (var tmp in datas)
                {
                    foreach (var code in tmp.Items)
                    {
                        // Matches on the code text of the returned security and uses only the
                        // first match. A code with no price is skipped and keeps no percent.
                        var security = result.FirstOrDefault(t => t.Key.Code.ToString().Equals(code.Code));
                        if (security.Value == null) continue;
                        // For example, latest 10.5 and previous close 10.0 give 0.05. P2 formats
                        // this as 5.00% (spacing depends on culture), and a leading + is added
                        // below. A NaN result, such as from 0/0, is shown as --.
                        double percentValue = (security.Value[QuoteFields.latest].ValueAsDouble() - security.Value[QuoteFields.prev_close].ValueAsDouble()) / security.Value[QuoteFields.prev_close].ValueAsDouble();
                        var percentStr = double.IsNaN(percentValue) ? "--" : percentValue.ToString("P2");
                        code.Security = security.Key;
                        code.Percent = percentValue > 0 ? "+" + percentStr : percentStr;
                    }
                }
                // The list is replaced as a whole rather than edited, so bindings see a new
                // collection.
                if (generation != _stopGeneration) return false;
                MarketChangeDatas = datas;
                // Old subscriptions are dropped before each resolved security is subscribed with
                // the same four fields used for the snapshot.
                MarketChangeData_StopPush();
                foreach (var sec in securities)
                {
                    var job = DataCenter.Current.SubscribeRealtimeV2(sec, new List<QuoteField> { QuoteFields.full_code, QuoteFields.latest, QuoteFields.security_name, QuoteFields.prev_close });
                    job.Pushed += MarketChange_Push;
                    _pushJobs.Add(job);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message + " " + ex.StackTrace, true);
                return false;
            }
        }

        /// <summary>
        /// Runs for every push from any subscription. The variable named prev_close holds the
        /// latest field and latest holds the previous close. The ratio is therefore still (latest -
        /// previous close) / previous close, as in the snapshot. A push lacking either field gives
        /// NaN and is skipped.
        /// </summary>
        private void MarketChange_Push(DataPushJob pushJob, DataResponse data_response)
        {
            try
            {
                var push_data = new GenericSubscribePushData(data_response as DataResponseV2, new List<QuoteField>() { QuoteFields.full_code, QuoteFields.latest, QuoteFields.security_name, QuoteFields.prev_close });
                foreach (var data in push_data.data.Values)
                {
                    double prev_close = double.NaN;
                    if (data.TryGetValue(QuoteFields.latest, out var value))
                    {
                        prev_close = value.ValueAsDouble();
                    }
                    double latest = double.NaN;
                    if (data.TryGetValue(QuoteFields.prev_close, out var value_prev))
                    {
                        latest = value_prev.ValueAsDouble();
                    }
                    double percentValue = (prev_close - latest) / latest;
                    if (double.IsNaN(percentValue)) continue;
                    var percentStr = percentValue.ToString("P2");
                    string percent = percentValue > 0 ? "+" + percentStr : percentStr;
                    // Every entry is searched, and in each the first item holding the pushed
                    // security is updated, so the same stock shows one percent in all entries.
                    foreach (var item in MarketChangeDatas)
                    {
                        for (int i=0;i< item.Items.Count;i++)
                        {
                            MarketChangeItem tmp = item.Items[i];
                            if (tmp.Security == (Security)data[QuoteFields.full_code])
                            {
                                var brush = tmp.Security.SecurityForeground();
                                // The slot receives a new item instead of the old one being
                                // changed, so the collection reports a replacement. Code and name
                                // are carried over from the old item.
                                item.Items[i] = new MarketChangeItem()
                                {
                                    Code = tmp.Code,
                                    Security = (Security)data[QuoteFields.full_code],
                                    Name = tmp.Name,
                                    Percent = percent,
                                    Foreground = brush
                                };
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message + " " + ex.StackTrace, true);
            }
        }
        /// <summary>
        /// Parses one entry from maintitle, stocklist and rtime. stocklist is comma-separated
        /// code:name pairs; for example, A1:Alpha,B2:Beta gives two items with those codes and
        /// names and no security yet. rtime is seconds added to the Unix epoch in local time, and
        /// its HH:mm is put before the title. Any parse error is logged and returns null, which the
        /// caller skips.
        /// </summary>
        private MarketChangeData DealMarketChangeData(string data)
        {
            try
            {
                JObject jObject = JObject.Parse(data);
                string title = jObject["maintitle"].Value<string>();
                string[] strCodes = jObject["stocklist"].Value<string>().Split(",");
                long rtime = jObject["rtime"].Value<long>();
                DateTime dtime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)).AddSeconds(rtime); ;
                MarketChangeData changeData = new MarketChangeData() { Title = dtime.ToString("HH:mm") + " " + title, Time = dtime };
                foreach (var str in strCodes)
                {
                    string[] tmp = str.Split(":");
                    Security security = new Security(tmp[0]);
                    changeData.Items.Add(new MarketChangeItem() { Name = tmp[1], Code = tmp[0] });
                }
                return changeData;
            }
            catch (Exception ex)
            {
                Logger.Warning("解析大盘异动数据错误", true);
                return null;
            }
        }
        /// <summary>
        /// Sets the security and colour for every item whose code is in the cache, including codes
        /// cached by earlier refreshes. Items with unknown codes are left unset.
        /// </summary>
        private void RepliedDoUI(List<Security> securities, IEnumerable<MarketChangeData> datas)
        {
            foreach (var security in securities)
            {
                if (!dictionary.ContainsKey(security.Code.ToString()))
                {
                    dictionary.Add(security.Code.ToString(), security);
                }
            }
            List<MarketChangeItem> items = new List<MarketChangeItem>();
            foreach (var data in datas)
            {
                items.AddRange(data.Items);
            }
            foreach (var item in items)
            {
                if (dictionary.ContainsKey(item.Code))
                {
                    item.Security = dictionary[item.Code];
                    item.Foreground = item.Security.SecurityForeground();
                }
            }

        }

        /// <summary>
        /// Stops every subscription before emptying the bag, so no old job keeps pushing into a
        /// list that has been replaced.
        /// </summary>
        private void MarketChangeData_StopPush()
        {
            _pushJobs.Stop();
            _pushJobs.Clear();
        }
        private readonly Lazy<ReactiveCommand<Security, Unit>> _changeSecurityCommand;
        public ICommand ChangeSecurityCommand { get => _changeSecurityCommand.Value; }
    }
}
