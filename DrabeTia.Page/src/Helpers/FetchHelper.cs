/*
 * Pulls market data through DataCenter.Current and plain HTTP and turns each reply into the
 * collections and records that the quote views bind to. Two concurrent caches keyed by Security
 * hold security names and previous closes, so repeat lookups skip the network. RefreshPrevClose
 * fills the close cache and is awaited by the watch, trade-tick and intraday-trend fetchers, so
 * every row they build carries the same reference price. Tick parsing shares two static baselines,
 * PreBidCountUp and LastXSD: FetchTradingHistoryData seeds them from the first tick, and then
 * ParseTradingHistoryData turns running counters into per-tick counts. Most fetchers catch and log
 * their own exceptions and return whatever they built, so callers get empty or partial results
 * rather than exceptions.
 */
using Avalonia.Media;
using Privotec.Core;
using Privotec.Core.Common;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using DrabeTia.Glue;
using DrabeTia.Page.Strategy;
using DrabeTia.UI.Avalonia.PrivotecConvers;
using DrabeTia.Util;
using DrabeTia.Util.Extensions;
using DrabeTia.Util.Inherit;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace DrabeTia.Page.Helpers
{
    /// <summary>
    /// Holds no state apart from the static caches and tick baselines below. Every member is
    /// static, so all views share those values.
    /// </summary>
    public static class FetchHelper
    {
        /// <summary>
        /// Single-field request lists reused by RefreshPrevClose. The first asks for the previous
        /// close. The second asks for the previous settlement price, used for options and for
        /// markets flagged by IsCalRisePercentByPreSettle.
        /// </summary>
        private static List<QuoteField> prevCloseQuoteFiled = new List<QuoteField> { QuoteFields.prev_close };
        private static List<QuoteField> prevCloseQuoteFiled_settlement = new List<QuoteField> { QuoteFields.pre_settlement };

        /// <summary>
        /// Previous close per security. Only values that pass the IsWrong check are stored, so a
        /// failed or missing reply is requested again on the next call. ClearCache empties it and
        /// MarketChanged rebuilds it.
        /// </summary>
        private static ConcurrentDictionary<Security, double> securityPreCloseDic = new ConcurrentDictionary<Security, double>();
        /// <summary>
        /// Security name per security. The "--" placeholder and blank names are never stored, so a
        /// name that could not be resolved is requested again next time.
        /// </summary>
        private static ConcurrentDictionary<Security, string> securityNameDic = new ConcurrentDictionary<Security, string>();


        /// <summary>
        /// Running transaction count of the last parsed tick. ParseTradingHistoryData subtracts it
        /// from the next tick's count to get that tick's trade count, then moves it forward.
        /// FetchTradingHistoryData resets it from the first tick of each batch.
        /// </summary>
        public static double PreBidCountUp = 0;
        /// <summary>
        /// Baseline for the QZXCCBHL counter, which replaces the transaction count when a tick's
        /// volclass is 16, 17 or 21. It is set to 0 when the seeding tick has any other class.
        /// </summary>
        public static double LastXSD = 0;

        //切换市场刷新昨日收盘价
        public static void MarketChanged(string market)
        {
            // Both caches are replaced by new dictionaries built from the entries the filter
            // keeps, rather than cleared in place, so code already iterating an old instance keeps
            // reading that instance.
            securityPreCloseDic = new ConcurrentDictionary<Security, double>(
                       securityPreCloseDic.Where(it => it.Key.Market.ToString().IndexOf(market) == -1).ToList());

            securityNameDic = new ConcurrentDictionary<Security, string>(
                       securityNameDic.Where(it => it.Key.Market.ToString().IndexOf(market) == -1).ToList());
        }

        /// <summary>
        /// Empties both caches in place, so the next name or previous-close lookup for any security
        /// goes to the server.
        /// </summary>
        public static void ClearCache()
        {
            securityPreCloseDic.Clear();
            securityNameDic.Clear();
        }

        /// <summary>
        /// Returns the cached name when there is one. Otherwise it requests only security_name,
        /// scans the reply for this security's entry and returns "--" when no name is found.
        /// </summary>
        public static async Task<string> RefreshSecurityName(Security sec)
        {
            if (securityNameDic.ContainsKey(sec))
                return securityNameDic[sec];

            List<QuoteField> fields = new List<QuoteField> { QuoteFields.security_name };
            var rspV2 = await DataCenter.Current.RequestRealtimeV2(sec, fields);
            RealtimeReplyData reply = new RealtimeReplyData(rspV2, fields, null);
            string result = "--";

            foreach (var data in reply.data)
            {
                if (sec != data.Key) continue;
                if (data.Value.TryGetValue(QuoteFields.security_name, out var name))
                {
                    result = name.ToString();
                    break;
                }
            }

            // Because only real names are cached, a security whose name could not be read is asked
            // for again on the next call instead of keeping "--".
            if (!string.IsNullOrWhiteSpace(result) && !result.Equals("--"))
                securityNameDic[sec] = result;

            return result;
        }

        /// <summary>
        /// Resolves the reference price for rise calculations and returns NaN when nothing usable
        /// comes back. Logged exceptions also yield NaN, so callers must test the result before
        /// using it.
        /// </summary>
        public static async Task<double> RefreshPrevClose(Security security)
        {
            double ret = double.NaN;
            try
            {
                if (securityPreCloseDic.ContainsKey(security))
                {
                    ret = securityPreCloseDic[security];
                }
                else
                {
                    var field = QuoteFields.prev_close;

                    var requestfileds = prevCloseQuoteFiled;
                    // Options, and markets that compute rise percentage from settlement, ask for
                    // pre_settlement instead, and that same field is then read from the reply. The
                    // request list and the field must change together, or the lookup below misses.
                    if (security.Market.IsOption() || security.Market.IsCalRisePercentByPreSettle())
                    {
                        requestfileds = prevCloseQuoteFiled_settlement;
                        field = QuoteFields.pre_settlement;
                    }

                    IEnumerable<DataResponseV2> rsp_v2 = await DataCenter.Current.RequestRealtimeV2(security, requestfileds);
                    var dataReply = new RealtimeReplyData(rsp_v2, requestfileds);
                    // The reply must contain both this security and the chosen field. Otherwise
                    // only an info log is written and NaN is returned.
                    if (dataReply.data.TryGetValue(security, out var fieldValueDic) && fieldValueDic.ContainsKey(field))
                    {
                        ret = fieldValueDic[field].ValueAsDouble();
                        // A value rejected by IsWrong is still returned to this caller but is not
                        // cached, so the next call requests it again.
                        if(!ret.IsWrong())
                        {
                            securityPreCloseDic[security] = ret;
                        }
                    }
                    else
                    {
                        Logger.Info($"{security} request prevclose is empty");
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.Error(ex.GetMessageAndStackTrace());
            }

            return ret;
        }

        /// <summary>
        /// Builds one WatchSecurity per security in the reply, with latest price and rise formatted
        /// to the code's decimal digits. All five fields are read with the indexer, so a reply
        /// missing any of them throws, and the catch returns the rows built up to that point.
        /// </summary>
        internal static async Task<PrivotecObservableCollection<WatchSecurity>> FetchWatchListData(List<Security> securities)
        {
            PrivotecObservableCollection<WatchSecurity> watchList = new PrivotecObservableCollection<WatchSecurity>();

            try
            {
                List<QuoteField> fieldList = new List<QuoteField>()
                {
                    QuoteFields.security_name,
                    QuoteFields.latest,
                    QuoteFields.prev_close,
                    QuoteFields.rise_percentage,
                    QuoteFields.rise_amount,
                };
                IEnumerable<DataResponseV2> rsp_v2 = await DataCenter.Current.RequestRealtimeV2(securities, fieldList);
                RealtimeReplyData result = new RealtimeReplyData(rsp_v2, securities, fieldList);
                foreach (var s in result.data)
                {
                    var latest = s.Value[QuoteFields.latest].ValueAsDouble();
                    var prevClose = s.Value[QuoteFields.prev_close].ValueAsDouble();
                    var riseamount = s.Value[QuoteFields.rise_amount].ValueAsDouble();
                    var risepercentage = s.Value[QuoteFields.rise_percentage].ValueAsDouble();
                    // Decimal digits come from the per-code profile, so Latest and Rise are
                    // printed with the precision configured for that code.
                    var decimaldigit = collection_profile.GetCodeDecimal(s.Key);
                    IBrush foreground = s.Key.SecurityForeground();
                    WatchSecurity security = new WatchSecurity()
                    {
                        Code = s.Key.Code.ToString(),
                        Latest = new Price(latest, decimaldigit),
                        Name = s.Value[QuoteFields.security_name].ValueAsString(),
                        RisePercentage = risepercentage,
                        Rise = new Price(riseamount, decimaldigit),
                        PrevClose = prevClose,
                        Security = s.Key,
                        Foreground = foreground
                    };
                    watchList.Add(security);
                }
            }
            catch (Exception exp)
            {

                Console.WriteLine(exp.Message);

                Logger.Error(exp.GetMessageAndStackTrace());
            }

            return watchList;
        }
        /// <summary>
        /// Unlike FetchWatchListData, this fills a single pre-built WatchSecurity. Code, foreground
        /// and security are set before the request, so a failed request still returns a row with
        /// those set and the quote values empty.
        /// </summary>
        internal static async Task<WatchSecurity> FetchWatchSecurity(Security sec)
        {
            WatchSecurity watchSecurity = new WatchSecurity()
            {
                Code = sec.Code.ToString(),
                Foreground = sec.SecurityForeground(),
                Security = sec
            };
            try
            {
                List<QuoteField> fieldList = new()
                {
                    QuoteFields.security_name,
                    QuoteFields.latest,
                    QuoteFields.prev_close,
                    QuoteFields.rise_percentage,
                    QuoteFields.rise_amount,
                    QuoteFields.stop_brand,
                };
                IEnumerable<DataResponseV2> rsp_v2 = await DataCenter.Current.RequestRealtimeV2(sec, fieldList);
                RealtimeReplyData result = new RealtimeReplyData(rsp_v2, fieldList);
                foreach (var s in result.data)
                {
                    // Only the requested security's entry is used, and the loop stops after it.
                    if (!s.Key.Equals(sec))
                        continue;
                    object latest_value;
                    // Each missing numeric field falls back to 0.0 rather than NaN, and a missing
                    // name falls back to an empty string.
                    var latest = s.Value.TryGetValue(QuoteFields.latest, out latest_value) ? latest_value.ValueAsDouble() : 0.0;

                    object prev_close_value;
                    var prevClose = s.Value.TryGetValue(QuoteFields.prev_close, out prev_close_value) ? prev_close_value.ValueAsDouble() : 0.0;

                    object rise_amount_value;
                    var riseamount = s.Value.TryGetValue(QuoteFields.rise_amount, out rise_amount_value) ? rise_amount_value.ValueAsDouble() : 0.0;

                    object rise_percentage_value;
                    var risepercentage = s.Value.TryGetValue(QuoteFields.rise_percentage, out rise_percentage_value) ? rise_percentage_value.ValueAsDouble() : 0.0;

                    var decimaldigit = collection_profile.GetCodeDecimal(s.Key);

                    watchSecurity.Latest = new Price(latest, decimaldigit);
                    object security_name_value;
                    watchSecurity.Name = s.Value.TryGetValue(QuoteFields.security_name, out security_name_value) ? security_name_value.ValueAsString() : "";
                    watchSecurity.Rise = new Price(riseamount, decimaldigit);
                    watchSecurity.PrevClose = prevClose;
                    watchSecurity.RisePercentage = risepercentage;
                    object value;
                    // An absent field and a null value both leave StopBrand null rather than an
                    // empty string.
                    watchSecurity.StopBrand = (s.Value.TryGetValue(QuoteFields.stop_brand, out value) && value != null) ? value.ToString() : null;
                    break;
                }
            }
            catch (Exception exp)
            {
                Logger.Error(exp.GetMessageAndStackTrace("FetchWatchSecurity"));
            }

            return watchSecurity;
        }
        /// <summary>
        /// Requests the info list of the given type for one security and maps each item to a
        /// NewsInfo tagged with the config's bracketed category. A bad response is only logged, and
        /// parsing is still attempted inside the try.
        /// </summary>
        internal static async Task<PrivotecObservableCollection<NewsInfo>> FetchNewsInfoListData(Security security, InfoConfigItem config)
        {
            List<NewsInfo> newsInfoList = new();
            try
            {
                Logger.Info($"FetchNewsInfoListData:security={security.Code},type={config.type}");
                DataResponseV2 rsp_v2 = await DataCenter.Current.RequestSecurityInfoListV2(security, config.type);
                if (rsp_v2.IsBad)
                {
                    Logger.Warning("FetchNewsInfoListData response is empty");
                }
                InfoReplyData result = new InfoReplyData(rsp_v2);
                // The category label is bracketed once and shared by every item in this list.
                string typeName = "[" + config.category + "]";
                foreach (var s in result.data)
                {
                    NewsInfo info = new NewsInfo()
                    {
                        TypeName = typeName,
                        InfoType = config.type,
                        ID = s.id,
                        Summary = s.summary,
                        Date = s.time,
                        Time = s.ctime,
                        Title = s.title.Replace(Environment.NewLine, string.Empty),
                        URL = s.url
                    };
                    newsInfoList.Add(info);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("FetchNewsInfoListData Error:Message=" + ex.Message + ",stackTrace=\n" + ex.StackTrace);
            }
            // Sorting happens after the catch, so a partial list from a failed parse is still
            // returned newest first by Date.
            return new PrivotecObservableCollection<NewsInfo>(newsInfoList.OrderByDescending(info => info.Date));
        }

        /// <summary>
        /// Uses the same mapping as FetchNewsInfoListData, but the source URL is looked up in
        /// OtherInfoRoutes by config.type and the body is fetched over HTTP. A type with no route
        /// makes the lookup throw; the error is logged and an empty collection is returned.
        /// </summary>
        internal static async Task<PrivotecObservableCollection<NewsInfo>> FetchOtherNewsInfoListData(InfoConfigItem config)
        {
            List<NewsInfo> newsInfoList = new();
            try
            {
                Logger.Info($"FetchOtherNewsInfoListData:type={config.type}");
                var url = DataCenterExtension.OtherInfoRoutes[config.type];
                string rspString = await Globals.HttpGetStringAsync(url);

                InfoReplyData replyData = new InfoReplyData(rspString);
                string typeName = "[" + config.category + "]";
                foreach (var item in replyData.data)
                {
                    NewsInfo info = new NewsInfo()
                    {
                        TypeName = typeName,
                        InfoType = config.type,
                        ID = item.id,
                        Summary = item.summary,
                        Date = item.time,
                        Time = item.ctime,
                        Title = item.title.Replace(Environment.NewLine, string.Empty),
                        URL = item.url
                    };
                    newsInfoList.Add(info);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("FetchOtherNewsInfoListData Error:Message=" + ex.Message + ",stackTrace=\n" + ex.StackTrace);
            }
            return new PrivotecObservableCollection<NewsInfo>(newsInfoList.OrderByDescending(info => info.Date));
        }

        /// <summary>
        /// Fetches a JSON info feed from a caller-supplied URL and parses it with ParseInfoData. An
        /// empty URL or a null config skips the request and returns an empty collection. A parse
        /// exception is logged, and the rows added before it are kept.
        /// </summary>
        internal static async Task<PrivotecObservableCollection<NewsInfo>> FetchNewsInfoListDataByHttp(string strURL, InfoConfigItem config)
        {
            Logger.Info("FetchNewsInfoListDataByHttp:URL=" + strURL);
            List<NewsInfo> newsInfoList = new();
            if (!string.IsNullOrEmpty(strURL) && (config is not null))
            {
                try
                {
                    string rspString = await Globals.HttpGetStringAsync(strURL);
                    ParseInfoData(rspString, config, newsInfoList);
                }
                catch (Exception ex)
                {
                    Logger.Error($"FetchNewsInfoListDataByHttp Error:Url={strURL},Message={ex.Message},stackTrace=\n{ex.StackTrace}");
                }
            }
            return new PrivotecObservableCollection<NewsInfo>(newsInfoList.OrderByDescending(info => info.Date));
        }

        /// <summary>
        /// Appends to the caller's list instead of returning a new one, so rows parsed before an
        /// exception stay in it. A non-zero status_code logs status_msg and adds nothing. Every row
        /// must have itemId, jumpUrl, title, date, tag and abstract: GetProperty throws
        /// KeyNotFoundException for a missing one, and that exception reaches the caller.
        /// </summary>
        public static void ParseInfoData(string response, InfoConfigItem config, List<NewsInfo> newsInfoList)
        {
            using (JsonDocument doc = JsonDocument.Parse(response))
            {
                JsonElement root = doc.RootElement;
                int status_code = root.GetProperty("status_code").GetInt32();
                if(status_code != 0)
                {
                    var errmsg = root.GetProperty("status_msg").GetString();
                    Logger.Error($"ParseInfoData Error,errcode={status_code}, errmsg={errmsg}");
                    return;
                }
                JsonElement j_data = root.GetProperty("data");
                foreach (JsonElement row in j_data.EnumerateArray())
                {
                    string id = row.GetProperty("itemId").GetString();
                    string jumpUrl = row.GetProperty("jumpUrl").GetString();
                    string title = row.GetProperty("title").GetString();
                    string date = row.GetProperty("date").GetString();
                    string tag = row.GetProperty("tag").GetString();
                    string abstracts = row.GetProperty("abstract").GetString();
                    // Unlike the other news fetchers, the bracketed type name comes from each
                    // row's tag, not from the config's category, and Time is left unset. The date
                    // string is read with DateTime.Parse under the current culture.
                    NewsInfo info = new NewsInfo()
                    {
                        TypeName = "[" + tag + "]",
                        InfoType = config.type,
                        ID = id,
                        Summary = abstracts,
                        Date = DateTime.Parse(date),
                        Title = title,
                        URL = jumpUrl
                    };
                    newsInfoList.Add(info);
                }
            }
        }

        /// <summary>
        /// Returns exactly one SecurityWatchData per requested field, in the caller's order, each
        /// carrying the cached previous close. FetchFinanceData and FetchFinanceSecurityData index
        /// into the result by position and depend on that order. A field absent from the reply, or
        /// one with a null value, gets "--".
        /// </summary>
        internal static async Task<PrivotecObservableCollection<SecurityWatchData>> FetchWatchSecurityData(Security security, IEnumerable<QuoteField> fields)
        {
            // This is awaited before the try, so the previous close is resolved (or NaN) even when
            // the field request fails later.
            double prevclose = await RefreshPrevClose(security);
            PrivotecObservableCollection<SecurityWatchData> securityWatchDataList = new PrivotecObservableCollection<SecurityWatchData>();
            try
            {
                var rsp = await DataCenter.Current.RequestRealtimeV2(security, fields);
                DataResponseV2 rspFirst = rsp.FirstOrDefault();
                // A bad first response is only logged. Parsing still runs, and every field then
                // falls through to the "--" branch.
                if (rspFirst is null || rspFirst.IsBad)
                {
                    Logger.Warning("FetchWatchSecurityData response is bad");
                }
                RealtimeReplyData result = new RealtimeReplyData(rsp, fields.ToList());

                foreach (var field in fields)
                {
                    if (result.data.ContainsKey(security) && result.data[security].ContainsKey(field))
                    {
                        // The TTM price-earnings ratio is the only field converted to a number
                        // here. NaN becomes -1, so views get a numeric value instead of "--".
                        if (field.Equals(QuoteFields.price_earnings_ttm))
                        {
                            var value = result.data[security].GetValueOrDefault(field).ValueAsDouble();
                            securityWatchDataList.Add(new SecurityWatchData()
                            {
                                FieldInfo = field,
                                FieldValue = double.IsNaN(value) ? -1 : value,
                                PrevClose = prevclose,
                                Security = security
                            });
                        }
                        else
                        {
                            securityWatchDataList.Add(new SecurityWatchData()
                            {
                                FieldInfo = field,
                                FieldValue = result.data[security].GetValueOrDefault(field) ?? "--",
                                PrevClose = prevclose,
                                Security = security
                            });
                        }
                    }
                    else
                    {
                        securityWatchDataList.Add(new SecurityWatchData()
                        {
                            FieldInfo = field,
                            FieldValue = "--",
                            PrevClose = prevclose,
                            Security = security
                        });
                    }
                }
            }
            catch (Exception exp)
            {
                Logger.Error(exp.GetMessageAndStackTrace());
            }
            return securityWatchDataList;
        }

        /// <summary>
        /// Assembles the finance panel from separate requests: core interpretation JSON, the newest
        /// standard indicators plus PE and PB, profit rows, balance-sheet and cash-flow rows, and
        /// the latest report period taken from day candles. Each section fills its own property. A
        /// failure inside either of the first two parse blocks leaves only that property unset.
        /// </summary>
        internal static async Task<FinanceData> FetchFinanceData(Security security)
        {
            FinanceData result = new FinanceData()
            {
                Security = security
            };

            // 获取核心解读
            string str_reply = await FinanceHelper.RequestFinanceCoreInterpretation(security.Code.ToString());
            // The as-string cast turns a non-string reply into null, which skips this whole
            // section.
            if (str_reply != null)
            {
                try
                {
                    JObject jObj = JObject.Parse(str_reply);
                    // The code token is compared by its string form, so a numeric 0 and a string
                    // "0" both pass.
                    if (jObj["code"].ToString().Equals("0"))
                    {
                        List<CoreInterpretationData> highlights = new List<CoreInterpretationData>();
                        List<CoreInterpretationData> non_highlights = new List<CoreInterpretationData>();
                        if (jObj["data"] != null)
                        {
                            foreach (var item in jObj["data"] as JArray)
                            {
                                // Items labelled as financial highlights are flagged true, and
                                // items labelled as risk warnings are flagged false. Items with
                                // any other label are dropped.
                                if (item["properties"].ToString().Equals("财务亮点"))
                                {
                                    highlights.Add(new CoreInterpretationData(item["module"].ToString(), true, item["value"].ToString()));
                                }
                                if (item["properties"].ToString().Equals("风险提示"))
                                {
                                    non_highlights.Add(new CoreInterpretationData(item["module"].ToString(), false, item["value"].ToString()));
                                }
                            }
                            // Risk items are appended after all the highlights, so positives come
                            // first whatever order the server used.
                            highlights.AddRange(non_highlights);
                            result.CoreInterpretations = new PrivotecObservableCollection<CoreInterpretationData>(highlights);
                        }
                        else
                        {
                            Logger.Warning($"核心解读数据异常：{str_reply}");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error($"解析核心解读数据失败：{ex.Message}{ex.StackTrace}");
                }
            }

            // 获取主要指标和利润表
            string str_reply2 = await FinanceHelper.RequestFinanceNewestStandard(security.Code.ToString());
            // The indicator list is created before parsing, so it exists even when status_code is
            // not 0. It is assigned to StandardList only after PE and PB have been inserted at its
            // front.
            PrivotecObservableCollection<SecurityWatchData> standardList = new PrivotecObservableCollection<SecurityWatchData>();
            if (!string.IsNullOrEmpty(str_reply2))
            {
                try
                {
                    JObject jObj = JObject.Parse(str_reply2);
                    // When status_code is not 0 the indicator loop is skipped, but PE and PB are
                    // still fetched and inserted below.
                    if (jObj["status_code"].ToString().Equals("0"))
                    {
                        foreach (var item in jObj["data"]["index_list"])
                        {
                            var index_name = item["index_name"].ToString();
                            var value = item["value"].ToString();
                            var data = new SecurityWatchData()
                            {
                                FieldValue = value,
                                Security = security
                            };

                            // Maps each server indicator name to its QuoteField. The continue in
                            // the default branch moves to the next item, so names not listed here
                            // never reach standardList.
                            switch (index_name)
                            {
                                case "每股收益":
                                    data.FieldInfo = QuoteFields.MGSY;
                                    break;

                                case "每股净资产":
                                    data.FieldInfo = QuoteFields.JZCMG;
                                    break;

                                case "毛利率":
                                    data.FieldInfo = QuoteFields.MLL;
                                    break;

                                case "净利率":
                                    data.FieldInfo = QuoteFields.JLL;
                                    break;

                                case "净资产收益率":
                                    data.FieldInfo = QuoteFields.ROE;
                                    break;

                                case "资产负债率":
                                    data.FieldInfo = QuoteFields.ZCFZL;
                                    break;

                                case "商誉净资产比":
                                    data.FieldInfo = QuoteFields.SYJZCB;
                                    break;

                                case "质押总股本比":
                                    data.FieldInfo = QuoteFields.ZYZGBB;
                                    break;

                                case "存贷款比例":
                                    data.FieldInfo = QuoteFields.CDKBL;
                                    break;

                                case "手续费及佣金":
                                    data.FieldInfo = QuoteFields.SXFJYJ;
                                    break;

                                case "利息净收入":
                                    data.FieldInfo = QuoteFields.LXJSR;
                                    break;

                                case "已赚保费":
                                    data.FieldInfo = QuoteFields.YZBF;
                                    break;

                                case "退保率":
                                    data.FieldInfo = QuoteFields.TBL;
                                    break;

                                case "研发费用率":
                                    data.FieldInfo = QuoteFields.YFFYL;
                                    break;

                                case "现金短债比":
                                    data.FieldInfo = QuoteFields.XJDZB;
                                    break;

                                case "剔除预收款后资产负债率":
                                    data.FieldInfo = QuoteFields.TCYSKHZCFZL;
                                    break;

                                case "不良贷款率":
                                    data.FieldInfo = QuoteFields.BLDKL;
                                    break;

                                case "投资收益":
                                    data.FieldInfo = QuoteFields.TZSY;
                                    break;

                                case "融出资金":
                                    data.FieldInfo = QuoteFields.RCZJ;
                                    break;

                                case "偿付能力充足率":
                                    data.FieldInfo = QuoteFields.CFCZL;
                                    break;

                                case "销售费用率":
                                    data.FieldInfo = QuoteFields.XSFYL;
                                    break;

                                case "净负债率":
                                    data.FieldInfo = QuoteFields.JFZL;
                                    break;

                                default:
                                    continue;
                            }

                            standardList.Add(data);
                        }
                    }
                    // PE TTM and price-to-book come from the realtime quote through
                    // FetchWatchSecurityData, not from the indicator reply.
                    List<QuoteField> fields = new List<QuoteField>()
                    {
                        QuoteFields.price_earnings_ttm,
                        QuoteFields.price_to_book_ratio
                    };
                    // FetchWatchSecurityData returns one item per field in order, so index 0 is PE
                    // TTM and index 1 is price-to-book. Inserting index 1 and then index 0 at the
                    // front puts PE first and PB second: indicators A, B become PE, PB, A, B. If
                    // fewer items come back, the indexing throws, the catch logs it, and
                    // StandardList stays unset.
                    var standardData = await FetchWatchSecurityData(security, fields);
                    standardList.Insert(0, standardData[1]);
                    standardList.Insert(0, standardData[0]);
                    result.StandardList = standardList;
                }
                catch (Exception ex)
                {
                    Logger.Error($"解析主要指标数据失败：{ex.Message}");
                }
            }

            // 获取利润数据
            result.ProfitList = await FetchFinanceSecurityData(security);

            // 获取财务状况
            List<QuoteField> debtFields = new List<QuoteField>()
            {
                QuoteFields.ZCZJ,
                QuoteFields.FZHJ,
                QuoteFields.total_shareholders_equity,
                QuoteFields.JYJE,
                QuoteFields.TZXJLJE,
                QuoteFields.CZXJLJE
            };
            var debtData = await FetchWatchSecurityData(security, debtFields);
            // The six fields were requested as three balance-sheet items followed by three
            // cash-flow items, and the helper keeps that order, so Take(3) and TakeLast(3) split
            // them into the two groups.
            result.DebtList = new PrivotecObservableCollection<SecurityWatchData>(debtData.Take(3));
            result.CashList = new PrivotecObservableCollection<SecurityWatchData>(debtData.TakeLast(3));

            // 获取报告期
            var candleResults = await DataCenter.Current.RequestCandleV2(security, (int)Periods.day, 0, 0, new List<QuoteField>() { QuoteFields.JYJE });
            // Day candles of the JYJE field are requested only to read their report dates. No
            // value from the candles is shown.
            var candleReply = new CandleReplyDataV2(candleResults, Periods.day, null);

            if (candleReply.data.Count != 0)
            {
                var dic = new Dictionary<string, string>()
                {
                    {"0331", "一季"},
                    {"0630", "中"},
                    {"0930", "三季"},
                    {"1231", "年"},
                };
                // The last candle's date_time is read as a yyyymmdd string. The first four
                // characters give the year, and the last four pick the period label from dic. For
                // example, a month-day of 0630 puts the half-year label between the year and the
                // report suffix.
                var report = candleReply.data.Last()?[QuoteFields.date_time].ValueAsString();
                result.ReportDate = report[..4] + "年" + dic[report[4..]] + "报";
            }

            return result;
        }

        /// <summary>
        /// Produces the profit rows in display order: revenue, revenue year-on-year, net profit
        /// tagged with the JLRLX value, JLRZZL, KFJLR, and KFJLR year-on-year. The first five come
        /// from one realtime request, and the two year-on-year rows are computed from finance
        /// history.
        /// </summary>
        internal static async Task<PrivotecObservableCollection<SecurityWatchData>> FetchFinanceSecurityData(
            Security security)
        {
            List<QuoteField> profitFileds = new List<QuoteField>()
            {
                QuoteFields.YYZSR,
                QuoteFields.zxjlr,
                QuoteFields.JLRZZL,
                QuoteFields.KFJLR,
                QuoteFields.JLRLX
            };

            var result = await FetchWatchSecurityData(security, profitFileds);
            // An empty result means the request failed inside FetchWatchSecurityData. The
            // positional edits below would then fail, so the empty result is returned untouched.
            if (result.Count == 0)
            {
                return result;
            }
            // With the five fields in order, result[1] is zxjlr and the last item is JLRLX. The
            // JLRLX value is moved into zxjlr's Tag and its own row is removed, which leaves four
            // rows.
            result[1].Tag = result.Last().FieldValue.ToString();
            result.RemoveAt(result.Count - 1);

            // 扣非同比
            DataResponseV2 kfjlrResult = await DataCenter.Current.RequestFinanceHistory(security, new List<QuoteField>() { QuoteFields.KFJLR });
            // Starts as "--" and is replaced only when history holds a row exactly one year before
            // the newest row.
            SecurityWatchData kfjlrtb = new SecurityWatchData()
            {
                FieldInfo = QuoteFields.KFJLRTB,
                FieldValue = "--",
                Security = security
            };
            if (!kfjlrResult.IsBad)
            {
                var rows = kfjlrResult.GetDataSetToDictionaryList();
                if (rows is not null && rows.Count > 0)
                {
                    // The newest row's date_time is a Unix timestamp. It is converted to a
                    // DateTime, moved back one year and converted back to a timestamp string, and
                    // the matching row must carry exactly that string. A prior period stored at
                    // any other second is not found.
                    DateTime this_year = TimeHelpers.UnixTimeStampToDateTime(Convert.ToInt64(rows.Last()[QuoteFields.date_time].value), false);
                    string? target = TimeHelpers.DateTimeToUnixTimeStamp(this_year.AddYears(-1)).ToString();
                    var last = Convert.ToDouble(rows.Last()[QuoteFields.KFJLR].value);
                    var last_field = rows.FirstOrDefault(t => t[QuoteFields.date_time].value.ToString().Equals(target));
                    if (last_field is not null)
                    {
                        double last_year = Convert.ToDouble(last_field[QuoteFields.KFJLR].value);
                        // Growth divides by the absolute prior value, so the sign follows the
                        // direction of change. For example, current 120 against prior -100 gives
                        // (120 - (-100)) / 100 * 100 = 220.
                        kfjlrtb = new SecurityWatchData()
                        {
                            FieldInfo = QuoteFields.KFJLRTB,
                            FieldValue = ((last - last_year) / Math.Abs(last_year) * 100).ToString(),
                            Security = security
                        };
                    }
                }
            }
            // The KFJLR year-on-year row is appended at the end, directly after KFJLR.
            result.Add(kfjlrtb);

            // 营收同比
            DataResponseV2 yyzsrResult = await DataCenter.Current.RequestFinanceHistory(security, new List<QuoteField>() { QuoteFields.YYZSR });
            SecurityWatchData zyzzl = new SecurityWatchData()
            {
                FieldInfo = QuoteFields.ZYZZL,
                FieldValue = "--",
                Security = security
            };
            if (!yyzsrResult.IsBad)
            {
                var yyRows = yyzsrResult.GetDataSetToDictionaryList();
                if (yyRows is not null && yyRows.Count > 0)
                {
                    DateTime this_year = TimeHelpers.UnixTimeStampToDateTime(Convert.ToInt64(yyRows.Last()[QuoteFields.date_time].value), false);
                    string? target = TimeHelpers.DateTimeToUnixTimeStamp(this_year.AddYears(-1)).ToString();
                    var last = Convert.ToDouble(yyRows.Last()[QuoteFields.YYZSR].value);
                    var last_field = yyRows.FirstOrDefault(t => t[QuoteFields.date_time].value.ToString().Equals(target));
                    if (last_field is not null)
                    {
                        double last_year = Convert.ToDouble(last_field[QuoteFields.YYZSR].value);
                        zyzzl = new SecurityWatchData()
                        {
                            FieldInfo = QuoteFields.ZYZZL,
                            FieldValue = ((last - last_year) / Math.Abs(last_year) * 100).ToString(),
                            Security = security
                        };
                    }
                }
            }
            // Revenue growth is inserted at index 1 so it sits right after revenue, giving
            // revenue, growth, zxjlr, JLRZZL, KFJLR, KFJLRTB.
            result.Insert(1, zyzzl);

            return result;
        }


        /// <summary>
        /// Collects the raw responses for the watch-list panel. When industry is requested, the
        /// industry-name response is fetched separately through RequestBelongIndustryNameV2 and
        /// placed first, ahead of the realtime responses.
        /// </summary>
        public static async Task<IEnumerable<DataResponseV2>> FetchWatchListPanelDataResponse(List<Security> securityList, IEnumerable<QuoteField> fields)
        {
            var quoteFileds = fields.ToList();
            IEnumerable<DataResponseV2> rsps;
            var result = new List<DataResponseV2>();
            if (quoteFileds.Contains(QuoteFields.industry))
            {
                quoteFileds.Remove(QuoteFields.industry);//不在行情字段中，单独获取
                var industryNameRsp = await DataCenter.Current.RequestBelongIndustryNameV2(securityList);
                result.Add(industryNameRsp);
            }
            rsps = await DataCenter.Current.RequestRealtimeV2(securityList, quoteFileds);
            result.AddRange(rsps);

            return result;
        }
        /// <summary>
        /// Turns either a fresh request or a caller-supplied snapshot into one WatchListData per
        /// security, each holding one SecurityWatchData per field in field order. prev_close is
        /// appended to the fields when missing, so every row can carry the reference price. With
        /// initData, only entries for securities in securityList are used and no request is made.
        /// </summary>
        public static async Task<List<WatchListData>> FetchWatchListPanelData(List<Security> securityList, IEnumerable<QuoteField> fields, Dictionary<Security, Dictionary<Field, object>>? initData = null)
        {
            List<WatchListData> securityWatchDataList = new List<WatchListData>();
            try
            {
                RealtimeReplyData? result = null;
                if (initData == null)
                {
                    // Appending here also adds a prev_close column to each WatchDataList, because
                    // the loop below walks the same fields.
                    if (!fields.Contains(QuoteFields.prev_close))
                        fields = fields.Append(QuoteFields.prev_close);

                    IEnumerable<DataResponseV2> rsps =await FetchWatchListPanelDataResponse(securityList, fields);

                    result = new RealtimeReplyData(rsps, securityList, fields.ToList());
                }
                else
                {
                    // initData is filtered rather than used whole, so securities outside the list
                    // are dropped. A null securityList drops every entry.
                    var _data = initData.Where(kv => securityList?.Contains(kv.Key) ?? false)
                        .ToDictionary(kv => kv.Key, kv => kv.Value);
                    if (_data != null)
                    {
                        result = new RealtimeReplyData(_data);
                    }
                }
                if (result is not null)
                {
                    // Rows follow the key order of result.data, not the order of securityList.
                    foreach (Security security in result.data.Keys)
                    {
                        WatchListData watchListData = new WatchListData
                        {
                            Security = security,
                            WatchDataList = new PrivotecObservableCollection<SecurityWatchData>()
                        };
                        // preClose stays NaN when the entry has no prev_close, and fields that do
                        // have values then carry NaN as their PrevClose.
                        double preClose = double.NaN;
                        if (result.data[security].TryGetValue(QuoteFields.prev_close, out var preCloseTemp))
                        {
                            preClose = preCloseTemp.ValueAsDouble();
                        }

                        foreach (QuoteField field in fields)
                        {
                            SecurityWatchData d = new SecurityWatchData()
                            {
                                FieldInfo = field,
                                Security = security
                            };

                            // A field absent from the entry still gets a row, with FieldValue and
                            // PrevClose left at their defaults, so column positions line up across
                            // securities.
                            if (result.data[security].ContainsKey(field))
                            {
                                // 买卖盘数量转换为百股
                                if (field == QuoteFields.bid_count_1 || field == QuoteFields.ask_count_1)
                                {
                                    object countValue = result.data[security][field];
                                    // Order-book counts are divided by the market's shares per
                                    // unit. For example, 5000 shares at 100 per unit shows as 50.
                                    d.FieldValue = countValue.ValueAsDouble() / security.Market.Info.ShareCountPerUnit;
                                }
                                else
                                {
                                    d.FieldValue = result.data[security][field];
                                }
                                d.PrevClose = preClose;
                            }

                            watchListData.WatchDataList.Add(d);
                        }

                        securityWatchDataList.Add(watchListData);
                    }
                }
            }
            catch (Exception exp)
            {
                Logger.Error("Message:" + exp.Message + "StackTrace:" + exp.StackTrace);
            }

            return securityWatchDataList;
        }

        /// <summary>
        /// Fetches up to count ticks ending at endTime and parses them in reply order. Before
        /// parsing, the shared baselines are seeded from the first tick, so that tick's own count
        /// comes out as 0 and each later tick gets the difference from the tick before it.
        /// </summary>
        internal static async Task<PrivotecObservableCollection<QuoteTradingHistoryData>> FetchTradingHistoryData(Security security, List<QuoteField> fields, int endTime, int count, bool isShowTradingCount = true)
        {
            PrivotecObservableCollection<QuoteTradingHistoryData> tradingHistoryDataList = new PrivotecObservableCollection<QuoteTradingHistoryData>();
            Logger.Info("*********security=" + security + "*******");
            // 获取昨日收盘价

            double prevclose = await RefreshPrevClose(security);
            try
            {
                var rsp = await DataCenter.Current.RequestTradeHistoryV2(security, endTime, count, fields);
                if (rsp.IsBad)
                {
                    Logger.Warning("FetchTradingHistoryData response is bad");
                }
                TradeHistoryReplyData result = new TradeHistoryReplyData(rsp);
                if (result.data.Count > 0)
                {
                    // Seeding from the first tick: PreBidCountUp takes its transaction_count. For
                    // volclass 16, 17 or 21, LastXSD takes its QZXCCBHL; any other class resets
                    // LastXSD to 0. ParseTradingHistoryData depends on these being set before the
                    // loop.
                    var dataFirst = result.data.FirstOrDefault();
                    if (dataFirst.values.TryGetValue(QuoteFields.transaction_count, out FieldValue transaction))
                    {
                        PreBidCountUp = transaction.ValueAsDouble();
                    }
                    dataFirst.values.TryGetValue(QuoteFields.volclass, out FieldValue firstVolClassValue);
                    var firstVolClass = firstVolClassValue.ValueAsInt32();
                    if (firstVolClass == 16 || firstVolClass == 17 || firstVolClass == 21)
                    {
                        dataFirst.values.TryGetValue(QuoteFields.QZXCCBHL, out FieldValue firstQzxccbhlValue);
                        LastXSD = firstQzxccbhlValue.ValueAsInt32();
                    }
                    else
                    {
                        LastXSD = 0;
                    }

                    // Each parse moves the baselines forward. For example, counts 1000, 1003 and
                    // 1010 are shown as 0, 3 and 7.
                    foreach (var item in result.data)
                    {
                        QuoteTradingHistoryData quoteTradingHistoryData = ParseTradingHistoryData(item, security, prevclose, isShowTradingCount);
                        tradingHistoryDataList.Add(quoteTradingHistoryData);
                    }
                }
                else
                {
                    Logger.Info("FetchTradingHistoryData result.data.Coun为0");
                }
            }
            catch (Exception exp)
            {
                // Failures are logged at info level, and the ticks parsed so far are returned.
                Logger.Info("FetchTradingHistoryData Failed " + exp.StackTrace);
            }
            return tradingHistoryDataList;
        }

        /// <summary>
        /// Parses ticks the caller already holds, using the same routine but without seeding. Each
        /// tick's count is measured from whatever PreBidCountUp and LastXSD hold after the previous
        /// parse, so the ticks must continue in order from the last parsed one.
        /// </summary>
        internal static PrivotecObservableCollection<QuoteTradingHistoryData> FetchPlayTradingHistoryData(List<TradeHistoryReplyDataItem> data, Security security, double prevclose, bool isShowTradingCount)
        {
            PrivotecObservableCollection<QuoteTradingHistoryData> tradingHistoryDataList = new();
            if (data != null)
            {
                foreach (var item in data)
                {
                    QuoteTradingHistoryData quoteTradingHistoryData = FetchHelper.ParseTradingHistoryData(item, security, prevclose, isShowTradingCount);
                    tradingHistoryDataList.Add(quoteTradingHistoryData);
                }
            }
            return tradingHistoryDataList;
        }

        /// <summary>
        /// Pairs the security's own time zone and daylight flag with the application's global ones.
        /// ParseTradingHistoryData turns this pair into an hour offset, and TrendReplyData receives
        /// it for its times.
        /// </summary>
        public static ConvertTimeArg GetTimeConvertArg(Security security)
        {
            ConvertTimeArg convertTimeArg = new ConvertTimeArg();
            convertTimeArg.TimeZone = PublicDictionary.instance.get_time_zone(security);
            convertTimeArg.IsDayLight = PublicDictionary.instance.get_time_daylights(security);
            convertTimeArg.TimeZoneConvert = UM.Config.AppSettings.Global.TimeZone;//时区目前认为都是UTC+8
            convertTimeArg.IsDayLightConvert = UM.Config.AppSettings.Global.DayLight;
            return convertTimeArg;
        }

        /// <summary>
        /// Builds the intraday trend: per-minute points keyed by time, the price range to plot and
        /// the largest volume bar. The day's high and low are fetched first to seed MaxPrice and
        /// MinPrice, and after that each trend point can only widen the range.
        /// </summary>
        internal static async Task<TradingTrendData> FetchTradingTrendData(Security security ,IAverageStrategy averageStrategy)
        {
            List<QuoteField> fields = averageStrategy.Fields;
            TradingTrendData results = new TradingTrendData
            {
                LineName = averageStrategy?.LineName,
                Security = security
            };

            var frontRsp= await DataCenter.Current.RequestRealtimeV2(security, new List<QuoteField>() { QuoteFields.low, QuoteFields.high });
            var frontRspV2 = new RealtimeReplyData(frontRsp);
            if (frontRspV2.data.TryGetValue(security, out var frontDic))
            {
                // A NaN high or low is skipped, so that end of the range keeps its default.
                if (frontDic.TryGetValue(QuoteFields.high, out var objHigh) && !double.IsNaN(objHigh.ValueAsDouble()))
                {
                    results.MaxPrice = objHigh.ValueAsDouble();
                }
                if (frontDic.TryGetValue(QuoteFields.low, out var objLow) && !double.IsNaN(objLow.ValueAsDouble()))
                {
                    results.MinPrice = objLow.ValueAsDouble();
                }
            }

            var rsp = await DataCenter.Current.RequestTrendV2(security, "0", fields);
            var rspFirst = rsp.FirstOrDefault();
            if (rspFirst is null || rspFirst.IsBad)
            {
                Logger.Warning("FetchTradingTrendData response is bad");
            }
            try
            {
                // The strategy's PreClose is set before any average is calculated. The same value
                // becomes the result's PrevClose and each point's TradingPreClose.
                averageStrategy.PreClose = await RefreshPrevClose(security);
                var result = new TrendReplyData(rsp, GetTimeConvertArg(security));
               // PointDatas is replaced on every call, so no point carries over from an earlier
               // fetch into this result.
               results.PointDatas = new Dictionary<DateTime, SecurityPointData>();
                int index = 0;
                // Running totals from the previous point. Amount and volume in the reply are
                // cumulative, and each point stores its difference from these totals.
                double preVolume = 0, preAmount = 0, preLatest = double.NaN;
                results.PrevClose = averageStrategy.PreClose;
                //分时数据正常无报错
                if (!result.IsBad())
                {
                    foreach (TrendReplyDataItem item in result.data)
                    {
                        // Points whose latest equals double.MinValue are skipped without moving
                        // index or the running totals.
                        if (item.field_values[QuoteFields.latest].ValueAsDouble().Equals(double.MinValue))//推送的数据
                        {
                            continue;
                        }
                        double hlz = double.NaN;
                        double averagePrice = averageStrategy.CalculateRequestAverage(item.field_values);
                        if (item.field_values.TryGetValue(QuoteFields.rise_trend, out var fieldValue))
                            hlz = item.field_values[QuoteFields.rise_trend].ValueAsDouble();
                        // A missing amount or volume, or one that IsWrong rejects, reuses the
                        // previous total, which gives a zero bar instead of a negative one. For
                        // example, totals of 1000 and then 2500 shares at 100 shares per unit give
                        // volume bars of 10 and 15.
                        double realAmount = preAmount;
                        if (item.field_values.TryGetValue(QuoteFields.transaction_amount, out var tmpAmount))
                            realAmount = tmpAmount.ValueAsDouble().IsWrong() ? preAmount : tmpAmount.ValueAsDouble();
                        double realVolume = preVolume;
                        if (item.field_values.TryGetValue(QuoteFields.transaction_volume, out var tmpVolume))
                            realVolume = tmpVolume.ValueAsDouble().IsWrong() ? preVolume : tmpVolume.ValueAsDouble();
                        SecurityPointData pointData = new SecurityPointData
                        {
                            Index = index,
                            TradingTime = item.date_time,
                            TradingLatest = item.field_values[QuoteFields.latest].ValueAsDouble(),
                            TradingPreLatest = double.IsNaN(preLatest) ? item.field_values[QuoteFields.latest].ValueAsDouble() : preLatest,
                            TradingAmount = realAmount - preAmount,
                            TradingVolume = (realVolume - preVolume) / security.Market.Info.ShareCountPerUnit,
                            TradingAverage = averagePrice,
                            TradingPreClose = results.PrevClose,
                            TradingSumAmount = realAmount,
                            TradingSumVolume = realVolume,
                            TradingHlz = hlz
                        };
                        // A NaN latest is filled with the previous close for the first point and
                        // with the prior latest after that, so the line has no gaps.
                        // TradingPreLatest was already taken before this fill.
                        if (double.IsNaN(pointData.TradingLatest))
                        {
                            pointData.TradingLatest = index == 0 ? results.PrevClose : preLatest;
                        }

                        preAmount = realAmount;
                        preVolume = realVolume;
                        preLatest = pointData.TradingLatest;

                        index++;
                        // Dictionary.Add throws on a repeated TradingTime. That ends the loop
                        // through the catch, and the earlier points are kept.
                        results.PointDatas.Add(pointData.TradingTime, pointData);

                        // The average line widens the price range only when a line is drawn and
                        // its value is finite. Otherwise only the latest price counts.
                        double minPrice = averageStrategy?.LineType == LineType.None || !double.IsFinite(pointData.TradingAverage) ? pointData.TradingLatest :
                                          Math.Min(pointData.TradingAverage, pointData.TradingLatest);
                        double maxPrice = averageStrategy?.LineType == LineType.None || !double.IsFinite(pointData.TradingAverage) ? pointData.TradingLatest :
                                          Math.Max(pointData.TradingAverage, pointData.TradingLatest);

                        if (results.MaxPrice < maxPrice)
                            results.MaxPrice = maxPrice;
                        if (results.MinPrice > minPrice)
                            results.MinPrice = minPrice;
                        if (results.MaxVolume < pointData.TradingVolume)
                            results.MaxVolume = pointData.TradingVolume;
                    }

                }
                else //报错
                {
                    results.IsBad = true;
                }
            }
            catch (Exception exp)
            {
                Logger.Error(exp.GetMessageAndStackTrace());
            }
            finally
            {
                // A MaxVolume still equal to double.MinValue is reported as 0, and this also runs
                // after an exception.
                results.MaxVolume = results.MaxVolume.Equals(double.MinValue) ? 0 : results.MaxVolume;
            }
            return results;
        }

        //k线
        internal static async Task<List<SecurityKLineData>> FetchTradingKLineData(Security security, Period period, int requestCount, string endTime)
        {
            // Requests candles with OHLC, volume, amount, turnover and previous close, then chains
            // each bar's previous close to the close of the bar before it. Bars that fail to parse
            // are skipped one at a time.
            List<QuoteField> fields = new List<QuoteField>
                {
                    QuoteFields.low,                //最低
                    QuoteFields.high,               //最高
                    QuoteFields.transaction_volume, //成交量
                    QuoteFields.open,               //开盘价
                    QuoteFields.close,              //收盘价
                    QuoteFields.transaction_amount, //成交额
                    QuoteFields.turnover_rate,      //换手率
                    QuoteFields.prev_close          //昨日收盘价
                };
            // A security counts as an index when it is in the shared index list or belongs to
            // either of the two index markets.
            bool isIndex = (Security.GetSecurityIndexList().Contains(security) ||
                            security.Market == Markets.JalsavanIndex ||
                            security.Market == Markets.JalsavanTreeIndustry);
            //指数去除换手率字段
            if (isIndex) fields.Remove(QuoteFields.turnover_rate);


            List<SecurityKLineData> result = new List<SecurityKLineData>();
            try
            {
                // Price adjustment defaults to RightIn. Only markets that support ex-rights read
                // the user's selected setting, and when nothing is selected the default stays.
                RightStatus status = RightStatus.RightIn;
                if (security.Market.IsExRightAvailable())
                {
                    var setting = UserConfig.Instance.KLineRightConfig.ExRightSettings
                        .FirstOrDefault(s => s.Selected);
                    if (setting != null) status = setting.Value;
                }
                var rsp = await DataCenter.Current.RequestCandleV2(security, period, requestCount, endTime, fields, new RightArgs { Status = status, IsVolumeExclude = false });
                if (rsp.FirstOrDefault() is null || rsp.FirstOrDefault().IsBad)
                {
                    Logger.Warning("FetchTradingKLineData response is bad");
                }
                var candleReply = new CandleReplyDataV2(rsp, period);
                // The first bar's reference close comes from its own prev_close field. Every later
                // bar uses the close of the bar before it.
                double lastClose = candleReply.data.Count > 0 && candleReply.data[0].ContainsKey(QuoteFields.prev_close) ? candleReply.data[0][QuoteFields.prev_close].ValueAsDouble() : double.NaN;

                // K线第一天的前日收盘价要请求单独请求获取，因为接口截取到了请求的K线时间范围内
                if (candleReply.data.Count < requestCount + 1)
                {
                    // Fewer bars than requested means the history starts inside the range. If the
                    // first bar then has no positive previous close, the offering price from
                    // GetOfferingPrice is used instead.
                    if (double.IsNaN(lastClose) || lastClose <= 0)
                        lastClose = await GetOfferingPrice(security);
                }

                foreach (var item in candleReply.data)
                {
                    // Each bar has its own try, so a bar missing a required field is logged and
                    // skipped without updating lastClose. The next bar then takes its previous
                    // close from the last bar that parsed.
                    try
                    {
                        var dt = DateTime.MinValue;
                        // Intraday periods carry a Unix timestamp. Daily and longer periods carry
                        // a yyyymmdd integer v, split as year = v / 10000, month = v % 10000 / 100
                        // and day = v % 100.
                        if (!period.IsOverDay)
                            dt = TimeHelpers.UnixTimeStampToDateTime(item[QuoteFields.date_time].ValueAsInt64(), true);
                        else
                        {
                            var datetime = item[QuoteFields.date_time].ValueAsInt32();
                            dt = new DateTime(datetime / 10000, datetime % 10000 / 100, datetime % 100);
                        }

                        double turnoverRate = double.NaN;
                        if (item.TryGetValue(QuoteFields.turnover_rate, out var fieldValue))
                        {
                            turnoverRate = fieldValue.ValueAsDouble();
                        }

                        // Volume is divided by shares per unit, as in the trend and order-book
                        // data, while the amount stays in currency.
                        var kLineData = new SecurityKLineData()
                        {
                            TradingDateTime = dt,
                            TradingClose = item[QuoteFields.close].ValueAsDouble(),
                            TradingOpen = item[QuoteFields.open].ValueAsDouble(),
                            TradingVolume = item[QuoteFields.transaction_volume].ValueAsDouble() / security.Market.Info.ShareCountPerUnit,
                            TradingVolumeAmount = item[QuoteFields.transaction_amount].ValueAsDouble(),
                            TradingHigh = item[QuoteFields.high].ValueAsDouble(),
                            TradingLow = item[QuoteFields.low].ValueAsDouble(),
                            TradingPrevClose = lastClose,   //K线昨收价：分钟线读取上一个收盘价；日线读取前日收盘价
                            TradingTurnoverRate = turnoverRate
                        };
                        lastClose = kLineData.TradingClose; //保存上一个收盘价
                        result.Add(kLineData);
                    }
                    catch (Exception exp)
                    {
                        Logger.Warning($"{security}KLine:-->{exp.StackTrace}");
                    }
                }
                // Only for a request ending now: if the last bar's open is NaN, its open, high and
                // low are set to its close, so it draws flat at that price.
                if (endTime.Equals("0"))
                {
                    var klineToday = result.LastOrDefault();
                    if (klineToday != null && double.IsNaN(klineToday.TradingOpen))
                    {
                        klineToday.TradingHigh = klineToday.TradingClose;
                        klineToday.TradingLow = klineToday.TradingClose;
                        klineToday.TradingOpen = klineToday.TradingClose;
                    }
                }
            }
            catch (Exception exp)
            {
                Logger.Error(exp.GetMessageAndStackTrace());
            }

            return result;
        }

        /// <summary>
        /// Requests the fund-flow breakdown and returns this security's row as a map from
        /// QuoteField to value, with NaN replaced by 0. A bad response, or no matching row, returns
        /// an empty MainFundData.
        /// </summary>
        internal static async Task<MainFundData> FetchMainFundFlowData(Security security)
        {
            MainFundData mainFund = new MainFundData();
            //获取资金流向
            List<QuoteField> fields = new List<QuoteField>()
            {
                QuoteFields.full_code,             // 代码
                QuoteFields.transaction_amount,    // 总成交
                QuoteFields.BIGBUYMONEY1,          // 一档大单买
                QuoteFields.P_BIGBUYMONEY1,        // 一档大单买入占比
                QuoteFields.BIGSELLMONEY1,         // 一档大单卖
                QuoteFields.P_BIGSELLMONEY1,       // 一档大单卖出占比
                QuoteFields.BIGBUYMONEY2,          // 二档大单买
                QuoteFields.P_BIGBUYMONEY2,        // 二档大单买入占比
                QuoteFields.BIGSELLMONEY2,         // 二档大单卖
                QuoteFields.P_BIGSELLMONEY2,       // 二档大单卖出占比
                QuoteFields.BIGBUYMONEY3,          // 三档大单买
                QuoteFields.P_BIGBUYMONEY3,        // 三档大单买入占比
                QuoteFields.BIGSELLMONEY3,         // 三档大单卖
                QuoteFields.P_BIGSELLMONEY3,       // 三档大单卖出占比
                QuoteFields.BIGBUYMONEY4,          // 中单买
                QuoteFields.BIGSELLMONEY4,         // 中单卖
            };
            // The reply can hold several rows, so the row for this security is picked below.
            var resp = await DataCenter.Current.RequestMainFundFlow(security, fields);
            if (resp.IsBad)
            {
                Logger.Warning($"***********Bad MainFund Response!**************");
                return mainFund;
            }
            List<Dictionary<Field, FieldValue>> mainFundRows = resp.GetDataSetToDictionaryList();
            Dictionary<Field, FieldValue> dicRow = null;	//返回的结果频率是1秒
            if (mainFundRows.Count > 0)
            {
                // Rows are matched by comparing full_code with the security's string form, and the
                // first match wins.
                dicRow = mainFundRows.FirstOrDefault(row => row[QuoteFields.full_code].ValueAsString() == security.ToString());
            }

            if (dicRow == null)
            {
                return mainFund;
            }

            // 设置总成交额
            mainFund.TotalAmount = dicRow[QuoteFields.transaction_amount].ValueAsDouble();
            // api返回的结果都是沪深股 不需要再判断
            mainFund.IsHSAB = true;

            // The column whose FieldID is 5 is left out of the map. The remaining columns keep
            // their QuoteField keys, and each key appears once.
            mainFund.MainFundDatas = dicRow
                .Where(col => (col.Key as QuoteField).FieldID != 5)
                .ToDictionary(col => col.Key as QuoteField, col => {
                    double d = col.Value.ValueAsDouble();
                    return double.IsNaN(d) ? 0 : d;
                });

            return mainFund;
        }
        /// <summary>
        /// Reads the simple F10 summary over HTTP. Three business rows are always built. After
        /// that, at most one of reduction plans, restricted-share unlocks or dividends is added, in
        /// that priority, because each group sets show_finish once it is filled. An empty reply
        /// returns null, and so does any missing JSON node, through the catch.
        /// </summary>
        internal static async Task<SimpleF10Data> FetchSimpleF10Data(Security security)
        {
            try
            {
                string str_reply = await Globals.HttpGetStringAsync("http://basic.f10source.example/api/stockph/simple/f10/" + security.Code.ToString());
                if(string.IsNullOrEmpty(str_reply))
                {
                    return null;
                }
                // Security is set before parsing, but the whole object is discarded if a later
                // step throws.
                SimpleF10Data result = new SimpleF10Data
                {
                    Security = security
                };
                JObject jObj = JObject.Parse(str_reply);
                bool show_finish = false;

                var data = jObj["data"];
                result.Bussiness = new List<F10Data>();
                result.Bussiness.Add(new F10Data
                {
                    Title = data["mainproduct"]["showname"].ToString(),
                    Detail = data["mainproduct"]["info"].ToString()
                });
                result.Bussiness.Add(new F10Data
                {
                    Title = data["blocks"]["showname"].ToString(),
                    Detail = data["blocks"]["info"].ToString()
                });
                result.Bussiness.Add(new F10Data
                {
                    Title = "行业地域：",
                    Detail = data["industry"]["tip"].ToString()+"（"+ data["area"]["info"].ToString()+"）"
                });

                //指定某股例外不显示最后一个字段的搜索说明。
                Security special = new Security("USZA300033");
                // For this one security show_finish starts true, so none of the three optional
                // groups is added for it.
                if(security == special)
                {
                    show_finish = true;
                }
                // Each group depends on one info field having content according to HasInfo. An
                // empty value or "--" skips the group and lets the next one try.
                if (HasInfo(data["reducetotal"]["info"].ToString()) && (!show_finish))
                {
                    result.Underweight = new List<F10Data>();
                    result.Underweight.Add(new F10Data
                    {
                        Title = data["reduceplan"]["showname"].ToString(),
                        Detail = data["reduceplan"]["info"].ToString()
                    });
                    result.Underweight.Add(new F10Data
                    {
                        Title = data["reducetotal"]["showname"].ToString(),
                        Detail = data["reducetotal"]["info"].ToString() + "（" + data["newreducedate"]["info"].ToString() + "）"
                    });
                    show_finish = true;
                }
                
                if (HasInfo(data["restrictednum"]["info"].ToString()) && (!show_finish))
                {
                    result.Unban = new List<F10Data>();
                    result.Unban.Add(new F10Data
                    {
                        Title = data["restricted"]["showname"].ToString(),
                        Detail = data["restricted"]["info"].ToString() + "（" + data["restrictedtype"]["info"].ToString() + "）"
                    });
                    result.Unban.Add(new F10Data
                    {
                        Title = data["restrictednum"]["showname"].ToString(),
                        Detail = data["restrictednum"]["info"].ToString() + 
                        "（" + data["restrictedpercent"]["showname"].ToString() + data["restrictedpercent"]["info"].ToString() + "）"
                    });
                    show_finish = true;
                }

                if (HasInfo(data["bonusdate"]["info"].ToString()) && (!show_finish))
                {
                    result.Dividends = new List<F10Data>();
                    result.Dividends.Add(new F10Data
                    {
                        Title = data["bonus"]["showname"].ToString(),
                        Detail = data["bonus"]["info"].ToString()
                    });
                    result.Dividends.Add(new F10Data
                    {
                        Title = data["bonusdate"]["showname"].ToString(),
                        Detail = data["bonusdate"]["info"].ToString()
                    });
                }
                 
                return  result;
            }
            catch (Exception ex)
            {
                Logger.Warning("解析简F10数据错误:"+ex.Message+ ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Returns false for null, empty or the "--" placeholder used throughout this file.
        /// Whitespace counts as content.
        /// </summary>
        internal static bool HasInfo(string str)
        {
            if (string.IsNullOrEmpty(str) || str.Equals("--"))
                return false;
            return true;
        }

        /// <summary>
        /// Looks up securities matching free text and wraps each hit as a WatchSecurity built from
        /// its market string and code, with quote fields left unset. Errors are logged, and the
        /// hits added so far are returned.
        /// </summary>
        internal static async Task<PrivotecObservableCollection<WatchSecurity>> FetchElfKeyboardData(string SearchContent)
        {
            PrivotecObservableCollection<WatchSecurity> watchList = new PrivotecObservableCollection<WatchSecurity>();   
            try
            {
                var Result = await DataCenter.Current.RequestQuerySecuritiesV2(SearchContent);
                CodeListReplyData reply = new CodeListReplyData(Result);
                reply.data.ForEach(it =>
                {
                    watchList.Add(new WatchSecurity()
                    {
                        Code = it.code,
                        Name = it.name,
                        Security = new Security(it.market_str, it.code)
                    });
                });
            }
            catch (Exception exp)
            {
                Logger.Info(exp.StackTrace);
            }

            return watchList;
        }

        /// <summary>
        /// Converts one tick into a display row: price at the code's precision, formatted volume,
        /// trade count since the previous tick, amount in compact units, and a time shifted to the
        /// configured zone. It moves PreBidCountUp and LastXSD forward, so ticks must be passed in
        /// order.
        /// </summary>
        internal static QuoteTradingHistoryData ParseTradingHistoryData(TradeHistoryReplyDataItem item, Security security, double prevClose, bool isShowTradingCount)
        {
            QuoteTradingHistoryData historyData = new QuoteTradingHistoryData();

            item.values.TryGetValue(QuoteFields.latest, out FieldValue latestValue);
            item.values.TryGetValue(QuoteFields.latest_transaction_volume, out FieldValue volumeValue);
            item.values.TryGetValue(QuoteFields.volclass, out FieldValue volclassValue);
            item.values.TryGetValue(QuoteFields.transaction_count, out FieldValue transactionCountValue);


            double latestPrice = latestValue.ValueAsDouble();

            double volclass = volclassValue.ValueAsDouble();

            double transactionCount = transactionCountValue.ValueAsDouble();
            // A count marked as not updated by the push is treated as unchanged, which gives a
            // delta of 0.
            if (Privotec.Core.Protocols.DoubleExtension.IsPushNoUpdate(transactionCount))
            {
                transactionCount = FetchHelper.PreBidCountUp;
            }
            double sendCount = double.NaN;
            if (!double.IsNaN(transactionCount))
            {
                sendCount = transactionCount - FetchHelper.PreBidCountUp;
                // For volclass 16, 17 or 21 the shown count comes from the QZXCCBHL counter
                // instead. For example, with LastXSD at 40 and QZXCCBHL at 45 the tick shows 5,
                // and LastXSD moves to 45. PreBidCountUp is still moved forward from
                // transaction_count.
                if (volclass == 16 || volclass == 17 || volclass == 21)
                {
                    //行情v3中不返回qzxccbhl,历史行情传了count之后应该只会传一条，如果传了两条，second的qzxccbhl是比下面更靠前的一个
                    item.values.TryGetValue(QuoteFields.QZXCCBHL, out FieldValue qzxccbhlValue);
                    double qzxccbhl = qzxccbhlValue.ValueAsInt32();
                    sendCount = qzxccbhl - LastXSD;
                    LastXSD = qzxccbhl;
                }
                FetchHelper.PreBidCountUp = transactionCount;
            }

            historyData.Security = security;
            ConvertTimeArg convertTimeArg = FetchHelper.GetTimeConvertArg(security);
            // Hour shift from market time to display time. Each zone is in seconds with its sign
            // flipped by the minus, plus 1 for daylight saving. For example, with TimeZoneConvert
            // -28800, TimeZone 18000 and only the market's daylight flag set, the shift is 8 - (-5
            // + 1) = 12 hours.
            int ConvertTime2 = -convertTimeArg.TimeZoneConvert / 3600 + (convertTimeArg.IsDayLightConvert ? 1 : 0)
                                                     - (-convertTimeArg.TimeZone / 3600 + (convertTimeArg.IsDayLight ? 1 : 0));
            var dt = item.date_time.AddHours(ConvertTime2);

            historyData.TradingTime = item.date_time;	    //真实时间
            historyData.ConvertTradingTime = dt;			//转换时间
            historyData.TradingPrice = new Price(latestPrice, collection_profile.GetCodeDecimal(security));
            historyData.TradingVolume = FieldValueTextConver.Convert(security, volumeValue, FieldValueFormat.TradingHistoryVolume);
            // The absolute value is taken so a count that went down is still shown as a positive
            // number.
            historyData.TradingCount = Math.Abs(sendCount);
            historyData.TradingVolclass = volclass;
            historyData.PrevClose = prevClose;
            historyData.IsShowTradingCount = isShowTradingCount;

            // Amount is price times raw volume. Up to 1e8 it is shown as a rounded number of
            // ten-thousands, and anything at or below 10000 is shown as under one ten-thousand;
            // above 1e8 it is shown in hundred-millions. For example, 10.5 × 30000 = 315000, which
            // gives 31.5, and Math.Round turns that into 32 ten-thousands.
            var amountTemp = latestPrice * volumeValue.value.ValueAsDouble();
            if (historyData.TradingVolume.Equals("--") || double.IsNaN(amountTemp))
            {
                historyData.TradingAmount = "--";
            }
            else
            {
                if ((amountTemp / 100000000) <= 1)
                {
                    historyData.TradingAmount = ((amountTemp / 10000) <= 1) ? "<1万" : Math.Round((amountTemp / 10000)) + "万";
                }
                else
                {
                    historyData.TradingAmount = Math.Round(amountTemp / 100000000) + "亿";
                }
            }

            return historyData;
        }

        /// <summary>
        /// Requests the FXJ field for one code in the security's market. FetchTradingKLineData uses
        /// it as the first bar's previous close. Returns NaN when the field is absent; a bad
        /// response is only logged before parsing.
        /// </summary>
        private static async Task<double> GetOfferingPrice(Security currentsecurity)
        {
            double offeringPrice = double.NaN;
            var res = await DataCenter.Current.RequestRealtimeV2(201, currentsecurity.Market
                , new List<Code> { currentsecurity.Code }
                , new List<QuoteField> { QuoteFields.FXJ }
                , "", null);
            if (res.IsBad)
            {
                Logger.Warning("GetOfferingPrice response is bad");
            }
            var data = new RealtimeReplyData(res).data;
            if (data.TryGetValue(currentsecurity, out var value))
            {
                if (value.TryGetValue(QuoteFields.FXJ, out var value1))
                {
                    offeringPrice = Convert.ToDouble(value1);
                }
            }
            return offeringPrice;
        }

        /// <summary>
        /// Fetches the company highlight text and returns the last non-blank highlight among items
        /// whose stockCode and marketCode match this security. Returns "--" when nothing matches,
        /// when code is not "0", or when parsing fails.
        /// </summary>
        public static async Task<string> RequestHighLight(Security security)
        {
            string url = $"http://ai.highlights.example/stockrecommend/company/highlight/stock/{security.Code}/market/{security.Market.Info.OldID}/";
            string request = await Globals.HttpGetStringAsync(url);
            string result = "--";
            if (request is not null)
            {
                try
                {
                    JObject jObj = JObject.Parse(request);
                    if (jObj["code"].ToString() == "0")
                    {

                        // Both codes are compared as strings, and the market is matched on its
                        // OldID, the same value used to build the request.
                        IEnumerable<JToken> results = from item in jObj["data"]
                                                      where item["stockCode"].ToString() == security.Code.ToString()
                                                      && item["marketCode"].ToString() == security.Market.Info.OldID.ToString()
                                                      select item;

                        foreach (var item in results)
                        {
                            if (!string.IsNullOrWhiteSpace(item["highlight"].ToString()))
                            {
                                result = item["highlight"].ToString();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("解析亮点数据错误：" + request + ex.Message + ex.StackTrace);
                }
            }
            return result;
        }
    }
}
