/*
 * Fetches quotes, order-book levels, tick trades, intraday trend points, candles, news, fund flow
 * and financial figures for securities, mostly through DataCenter.Current plus a few plain HTTP
 * calls. It turns each reply into WatchSecurity, SecurityWatchData and similar objects. Replies
 * are wrapped in reply-data classes such as RealtimeReplyData and then read field by field, and
 * several share counts are divided by the market's ShareCountPerUnit. Several fetchers first await
 * RefreshPrevClose, whose static cache, like the name cache, is shared by every caller and pruned
 * by MarketChanged or ClearCache. FetchTradingHistoryData seeds two static counters that
 * ParseTradingHistoryData then advances record by record, so trade records must be parsed in reply
 * order. Many methods log an exception and return an empty or partly filled result instead of
 * throwing.
 */
using Avalonia.Media;
using DrabeTia.Glue;
using DrabeTia.Page.Strategy;
using DrabeTia.UI.Avalonia;
using DrabeTia.Util;
using DrabeTia.Util.Extensions;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using Privotec.SelfStock.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace DrabeTia.Page.Helpers
{
    /// <summary>
    /// All state lives in static fields: the two caches, the reusable prev-close field list and the
    /// trade counters. Every caller in the process therefore sees the same cached values and the
    /// same counters.
    /// </summary>
    internal static class FetchHelper
    {
        /// <summary>
        /// 缓存证券昨收和名称
        /// </summary>
        #region Cache
        static List<QuoteField> prevCloseQuoteFiled = new List<QuoteField> { QuoteFields.prev_close };
        /// <summary>
        /// Previous-close cache keyed by Security. Only RefreshPrevClose writes to it, and only
        /// values that pass its IsWrong check. MarketChanged reads it and swaps in a filtered copy,
        /// so the field is not readonly.
        /// </summary>
        static ConcurrentDictionary<Security, double> securityPreCloseDic
                 = new ConcurrentDictionary<Security, double>();
        /// <summary>
        /// Name cache keyed by Security. RefreshSecurityName writes only real names, never the "--"
        /// placeholder or a blank string.
        /// </summary>
        static ConcurrentDictionary<Security, string> securityNameDic
                 = new ConcurrentDictionary<Security, string>();

        /// <summary>
        /// Drops every cached entry whose market text contains the given text anywhere, since the
        /// test is a substring IndexOf rather than equality. An argument matching part of several
        /// market strings clears all of them, and an empty string matches every entry because
        /// IndexOf("") returns 0.
        /// </summary>
        public static void MarketChanged(string market)
        {
            // A new dictionary is built from the kept pairs and replaces the field in one
            // assignment. Code that read the old reference before the swap keeps using the old
            // instance.
            securityPreCloseDic = new ConcurrentDictionary<Security, double>(
                   securityPreCloseDic.Where(it => it.Key.Market.ToString().IndexOf(market) == -1).ToList());
            securityNameDic = new ConcurrentDictionary<Security, string>(
                 securityNameDic.Where(it => it.Key.Market.ToString().IndexOf(market) == -1).ToList());
        }
        /// <summary>
        /// 清除缓存的所有数据
        /// </summary>
        public static void ClearCache()
        {
            // Unlike MarketChanged, this empties both dictionaries in place, so existing
            // references see the cleared state too.
            securityPreCloseDic.Clear();
            securityNameDic.Clear();
        }

        /// <summary>
        /// 刷新股票名称
        /// </summary>
        /// <param name="sec"></param>
        /// <returns></returns>
        public static async Task<string> RefreshSecurityName(Security sec)
        {
            // A cache hit returns at once, with no request. Only names cached by an earlier
            // successful lookup are served here.
            if (securityNameDic.ContainsKey(sec))
            {
                return securityNameDic[sec];
            }
            // Only security_name is requested. The same list is handed to RealtimeReplyData so it
            // knows which fields to read back.
            var filedList = new List<QuoteField>() { QuoteFields.security_name };
            var rsp = new RealtimeReplyData(await DataCenter.Current.RequestRealtimeV2(sec, filedList), filedList);
            // "--" is the fallback when the reply has no entry for this security or the entry
            // lacks the name field.
            var name = "--";
            // The loop looks for the exact security key and stops at the first entry that carries
            // a name.
            foreach (var item in rsp.data)
            {
                if (sec == item.Key
                    && item.Value.TryGetValue(QuoteFields.security_name, out var itm))
                {
                    name = itm.ToString();
                    break;
                }
            }
            // Blank names and the "--" placeholder are returned but not cached, so the next call
            // for the same security asks the data center again.
            if (!string.IsNullOrWhiteSpace(name) && !name.Equals("--"))
            {
                securityNameDic[sec] = name;
            }
            return name;
        }


        /// <summary>
        /// Gets the previous close from the cache, or else from one realtime request. The result is
        /// NaN when the reply lacks the security or the field, or when the request throws.
        /// </summary>
        public static async Task<double> RefreshPrevClose(Security security)
        {
            var result = double.NaN;
            try
            {
                // The cache is read first, so repeated calls for the same security cost one
                // request in total once a usable value has been stored.
                if (securityPreCloseDic.ContainsKey(security))
                {
                    result = securityPreCloseDic[security];
                }
                else
                {
                    var rsp = new RealtimeReplyData(
                           await DataCenter.Current.RequestRealtimeV2(security, prevCloseQuoteFiled), prevCloseQuoteFiled);
                    // Both the security key and the prev_close field must be present. Otherwise
                    // result stays NaN and only an info line is logged.
                    if (rsp.data.TryGetValue(security, out var it)
                        && it.ContainsKey(QuoteFields.prev_close))
                    {
                        result = it[QuoteFields.prev_close].ValueAsDouble();
                        // A value flagged by IsWrong is still returned to the caller but skips the
                        // cache, so later calls request it again.
                        if (result.IsWrong()) return result;
                        securityPreCloseDic[security] = result;
                    }
                    else
                        Logger.Info($"{security} request prevclose is empty");
                }
            }
            catch (Exception ex)
            {
                // On an exception the method returns whatever result held at that point, which is
                // NaN when the request itself failed.
                Logger.Error(ex.GetMessageAndStackTrace());
            }
            return result;
        }

        #endregion

        #region 搜索
        /// <summary>
        /// Turns a keyword search into WatchSecurity rows carrying only Code, Name and Security. No
        /// quote fields are filled here.
        /// </summary>
        internal static async Task<ObservableCollection<WatchSecurity>> FetchElfKeyboardData(string SearchContent)
        {
            ObservableCollection<WatchSecurity> watchList = new ObservableCollection<WatchSecurity>();
            try
            {
                // The request is wrapped in a delegate so the limiter decides when it actually
                // runs.
                Func<Task<DataResponseV2>> action = () => DataCenter.Current.RequestQuerySecuritiesV2(SearchContent);
                // The search call goes through the keyword window limiter's CallAsync instead of
                // straight to the data center. A null reply yields the empty collection.
                var response = await Privotec.Sdk.Misc.SlidingController.KeywordWindowLimiter.CallAsync(action);
                if (response == null) return watchList;
                var codeData = new CodeListReplyData(response);
                codeData.data.ForEach(it =>
                {
                    // The Security is rebuilt from the reply's market string and code. Row order
                    // follows the order of codeData.data.
                    watchList.Add(new WatchSecurity
                    {
                        Code = it.code,
                        Name = it.name,
                        Security = new Security(it.market_str, it.code)
                    });
                });//end for each code
                return watchList;
            }
            catch (Exception ex)
            {
                // Failures are logged at info level with the stack trace only, and the rows added
                // before the failure are returned.
                Logger.Info(ex.StackTrace);
            }
            return watchList;
        }
        #endregion

        #region Security
        /// <summary>
        /// 根据codelist 请求现量和盘口
        /// </summary>
        /// <param name="securityList"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        internal static async Task<IEnumerable<DataResponseV2>>
   FetchWatchListPanelDataResponse(List<Security> securityList, IEnumerable<QuoteField> fields)
        {
            // ToList makes a private copy, so removing the industry field below never changes the
            // caller's sequence.
            var keyList = fields.ToList();
            var results = new List<DataResponseV2>();
            //判断是否有国证所属行业字段
            if (keyList.Contains(QuoteFields.industry))
            {
                // The industry field is not sent with the realtime fields. It is fetched by its
                // own RequestBelongIndustryNameV2 call, and that reply is placed first in results.
                keyList.Remove(QuoteFields.industry);
                var rsp = await DataCenter.Current.RequestBelongIndustryNameV2(securityList);
                results.Add(rsp);
            }
            // The remaining fields go out in one realtime request. The caller feeds the combined
            // sequence into a single RealtimeReplyData.
            var response = await DataCenter.Current.RequestRealtimeV2(securityList, keyList);
            results.AddRange(response);
            return results;
        }

        /// <summary>
        /// Builds one WatchListData per security found in the reply, each holding one
        /// SecurityWatchData per requested field in field order. Every entry also carries the
        /// security's previous close.
        /// </summary>
        internal static async Task<List<WatchListData>>
   FetchWatchListPanelData(List<Security> securityList, IEnumerable<QuoteField> fields)
        {
            var securityWatchDataList = new List<WatchListData>();
            try
            {
                // prev_close is appended when missing so that every row can carry the previous
                // close. The appended field also produces its own SecurityWatchData at the end of
                // each row.
                if (!fields.Contains(QuoteFields.prev_close))
                {
                    fields = fields.Append(QuoteFields.prev_close);
                }
                // Unlike the single-security overloads, the security list is passed too, along
                // with the fields that now include prev_close.
                var dataResponse = new RealtimeReplyData(
                    await FetchWatchListPanelDataResponse(securityList, fields), securityList, fields.ToList());
                foreach (var security in dataResponse.data.Keys)
                {
                    var watchListData = new WatchListData
                    {
                        Security = security,
                        WatchDataList = new ObservableCollection<SecurityWatchData>()
                    };
                    // NaN stays the previous close when the reply lacks prev_close for this
                    // security.
                    double prevClose = double.NaN;
                    if (dataResponse.data[security].TryGetValue(QuoteFields.prev_close, out var prevCloseValue))
                    {
                        prevClose = prevCloseValue.ValueAsDouble();
                    }
                    // Every field yields an entry. A field missing from the reply still gets one
                    // with only FieldInfo and Security set, and FieldValue and PrevClose keep
                    // their defaults.
                    foreach (var field in fields)
                    {
                        var watchData = new SecurityWatchData
                        {
                            FieldInfo = field,
                            Security = security
                        };
                        if (dataResponse.data[security].ContainsKey(field))
                        {
                            //买一量、卖一量换算为手
                            if (field == QuoteFields.bid_count_1 || field == QuoteFields.ask_count_1)
                            {
                                // Level-1 bid and ask counts are converted from shares to units.
                                // For example, 12,000 shares at 100 shares per unit gives 120.
                                var countValue = dataResponse.data[security][field];
                                watchData.FieldValue = countValue.ValueAsDouble() / security.Market.Info.ShareCountPerUnit;
                            }
                            else
                            {
                                // Any other field keeps the raw reply value, so formatting is left
                                // to the consumer.
                                watchData.FieldValue = dataResponse.data[security][field];
                            }
                            watchData.PrevClose = prevClose;
                        }
                        watchListData.WatchDataList.Add(watchData);
                    }
                    securityWatchDataList.Add(watchListData);
                }
            }
            catch (Exception ex)
            {
                // On an exception the rows completed so far are returned. The row being built when
                // the exception hit is not added.
                Logger.Error("Message:" + ex.Message + "StackTrace:" + ex.StackTrace);
            }
            return securityWatchDataList;
        }

        /// <summary>
        /// 自选股数量列表
        /// </summary>
        /// <param name="securities"></param>
        /// <returns></returns>
        internal static async Task<ObservableCollection<WatchSecurity>> FetchWatchListData(List<Security> securities)
        {
            // Builds a WatchSecurity with price, change and name for each security in one batched
            // realtime request.
            ObservableCollection<WatchSecurity> watchList = new ObservableCollection<WatchSecurity>();
            try
            {
                var fieldList = new List<QuoteField>();
                fieldList.Add(QuoteFields.security_name);//股票名称
                fieldList.Add(QuoteFields.latest);//现在价格
                fieldList.Add(QuoteFields.prev_close);//昨天收盘价格
                fieldList.Add(QuoteFields.rise_percentage);//涨幅
                fieldList.Add(QuoteFields.rise_amount);//涨跌额
                // All securities share one request carrying the five fields listed above.
                var response = await DataCenter.Current.RequestRealtimeV2(securities, fieldList);
                var dataResponse = new RealtimeReplyData(response, securities, fieldList);
                foreach (var item in dataResponse.data)
                {
                    // These reads use the indexer, not TryGetValue. A reply entry lacking any of
                    // the five fields throws, the catch below handles it, and the list holds only
                    // the securities added before it.
                    double latest = item.Value[QuoteFields.latest].ValueAsDouble();//现价
                    double prevClose = item.Value[QuoteFields.prev_close].ValueAsDouble();//昨日收盘价格
                    double rise_amount = item.Value[QuoteFields.rise_amount].ValueAsDouble();//涨跌额
                    double rise_percent = item.Value[QuoteFields.rise_percentage].ValueAsDouble();//涨幅
                    //小数位数
                    uint codedecimal = Hevo.Core.collection_profile.GetCodeDecimal(item.Key);
                    //根据涨跌幅设置SecurityCode,SecurityName前景色
                    Brush fgColor = item.Key.SecurityForeground();
                    // Latest and Rise are wrapped in Price using the decimal count from
                    // GetCodeDecimal, while RisePercentage and PrevClose stay plain doubles. The
                    // foreground comes from SecurityForeground.
                    WatchSecurity watchSecurity = new WatchSecurity
                    {
                        Code = item.Key.Code.ToString(),
                        Latest = new Price(latest, codedecimal),
                        Name = item.Value[QuoteFields.security_name].ValueAsString(),
                        RisePercentage = rise_percent,//涨跌幅
                        Rise = new Price(rise_amount, codedecimal),
                        PrevClose = prevClose,
                        Security = item.Key,
                        Foreground = fgColor
                    };
                    // Rows follow the order of the reply dictionary, not necessarily the order of
                    // the securities argument.
                    watchList.Add(watchSecurity);
                }
                return watchList;
            }
            catch (Exception ex)
            {
                // The message goes to the console as well as the log, and the partly filled list
                // is returned.
                System.Console.WriteLine(ex.Message);
                Logger.Error(ex.GetMessageAndStackTrace());
            }
            return watchList;
        }

        /// <summary>
        /// Fills one WatchSecurity for a single security, adding the suspension flag, stop_brand,
        /// to the fields the list version uses.
        /// </summary>
        internal static async Task<WatchSecurity> FetchWatchSecurity(Security sec)
        {
            // Code, foreground and security are set before the request, so even a failed request
            // returns an object that still identifies the security.
            WatchSecurity watchSecurity = new WatchSecurity
            {
                Code = sec.Code.ToString(),
                Foreground = sec.SecurityForeground(),
                Security = sec
            };
            try
            {
                var fieldList = new List<QuoteField>();
                fieldList.Add(QuoteFields.security_name);//股票名称
                fieldList.Add(QuoteFields.latest);//现在价格
                fieldList.Add(QuoteFields.prev_close);//昨天收盘价格
                fieldList.Add(QuoteFields.rise_percentage);//涨幅
                fieldList.Add(QuoteFields.rise_amount);//涨跌额
                // stop_brand is requested only here, and its raw value's ToString becomes
                // StopBrand.
                fieldList.Add(QuoteFields.stop_brand);//停牌
                var response = await DataCenter.Current.RequestRealtimeV2(sec, fieldList);
                var dataResponse = new RealtimeReplyData(response, fieldList);

                foreach (var item in dataResponse.data)
                {
                    // Reply entries for any other security are skipped. If several entries match,
                    // the last one's values remain.
                    if (!item.Key.Equals(sec)) continue;
                    double latest = item.Value[QuoteFields.latest].ValueAsDouble();//现价
                    double prevClose = item.Value[QuoteFields.prev_close].ValueAsDouble();//昨日收盘价格
                    double rise_amount = item.Value[QuoteFields.rise_amount].ValueAsDouble();//涨跌额
                    double rise_percent = item.Value[QuoteFields.rise_percentage].ValueAsDouble();//涨幅
                    // The decimal count for this security sets how the Latest and Rise values
                    // below are held.
                    uint codedecimal = Hevo.Core.collection_profile.GetCodeDecimal(item.Key);    //小数位数

                    watchSecurity.Latest = new Price(latest, codedecimal);
                    watchSecurity.Name = item.Value[QuoteFields.security_name].ValueAsString();
                    watchSecurity.Rise = new Price(rise_amount, codedecimal);
                    watchSecurity.PrevClose = prevClose;
                    watchSecurity.RisePercentage = rise_percent;
                    watchSecurity.StopBrand = item.Value[QuoteFields.stop_brand].ToString();
                }
            }
            catch (Exception ex)
            {
                // Any failure leaves the pre-filled fields intact. Price fields stay unset unless
                // the failure came after they were assigned.
                Hevo.Core.Protocols.Logger.Error(ex.GetMessageAndStackTrace());
            }
            return watchSecurity;
        }
        #endregion

        /// <summary>
        /// Fetches the info list of one configured type for a security and returns it as NewsInfo
        /// items, newest Date first. Every item is tagged with the config's category in brackets.
        /// </summary>
        internal static async Task<ObservableCollection<NewsInfo>> FetchNewsInfoListData(Security security, InfoConfigItem config)
        {
            //新闻资讯/探索/社区/题材
            List<NewsInfo> newsInfoList = new List<NewsInfo>();
            try
            {
                // The request is keyed by config.type. The same type is copied into each item's
                // InfoType.
                var response = await DataCenter.Current.RequestSecurityInfoListV2(security, config.type);
                // A bad reply is only logged. Parsing continues, so whatever InfoReplyData
                // extracts from it is still used.
                if (response.IsBad)
                {
                    Logger.Warning($"FetchNewsInfoListData response is empty");
                }
                var data = new InfoReplyData(response);
                // The tag is the category wrapped in square brackets, so category X gives "[X]".
                string typeName = $"[{config.category}]";
                foreach (var item in data.data)
                {
                    // Only Environment.NewLine is removed from titles. That is "\r\n" on Windows,
                    // so a bare "\n" in a title would survive there.
                    NewsInfo newsInfo = new NewsInfo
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
                    // Items are collected into a plain list first and wrapped in an observable
                    // collection only once, after sorting.
                    newsInfoList.Add(newsInfo);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.GetMessageAndStackTrace());
            }
            // OrderByDescending is stable, so items with equal Date keep their reply order.
            return new ObservableCollection<NewsInfo>(newsInfoList.OrderByDescending(info => info.Date));
        }

        /// <summary>
        /// Same shaping as FetchNewsInfoListData, but the list comes from a plain HTTP GET whose
        /// route is looked up in OtherInfoRoutes by config.type, not from the security's data
        /// center.
        /// </summary>
        internal static async Task<ObservableCollection<NewsInfo>>
         FetchOtherNewsInfoListData(InfoConfigItem config)
        {
            var newsInfoList = new List<NewsInfo>();
            try
            {
                // The raw response string is handed straight to InfoReplyData, with no bad-reply
                // check before parsing.
                var data = new InfoReplyData((await Globals.HttpGetStringAsync(DataCenterExtension.OtherInfoRoutes[config.type],false)));
                // Items are tagged with the config's category in brackets, as in
                // FetchNewsInfoListData.
                var typeName = $"[{config.category}]";
                foreach (var item in data.data)
                {
                    var newsInfo = new NewsInfo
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
                    newsInfoList.Add(newsInfo);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged at info level with only the stack trace, and the items parsed
                // so far are still returned sorted.
                Logger.Info(ex.StackTrace);
            }
            // As in the security version, items are ordered newest Date first before being
            // wrapped.
            return new ObservableCollection<NewsInfo>(
                newsInfoList.OrderByDescending(info => info.Date));
        }


        /// <summary>
        /// 异步更新个股的数据
        /// </summary>
        /// <param name="security"></param>
        /// <param name="fields"></param>
        internal static async Task<ObservableCollection<SecurityWatchData>> FetchWatchSecurityData(Security security, IEnumerable<QuoteField> fields)
        {
            // The previous close is awaited before the quote request. It is cached after the first
            // usable value, so later calls skip that round trip.
            double prevclose = await RefreshPrevClose(security);
            // The collection is filled in field order below and returned even when the request
            // fails.
            ObservableCollection<SecurityWatchData> securityWatchDataList = new ObservableCollection<SecurityWatchData>();
            try
            {
                // Only the caller's fields are requested. Unlike FetchWatchListPanelData,
                // prev_close is not added here.
                var response = await DataCenter.Current.RequestRealtimeV2(security, fields);
                var rsp = response.FirstOrDefault();
                // A bad or missing first reply is only logged. Parsing still runs, and every field
                // then falls into the "--" branch below.
                if (rsp == null || rsp.IsBad)
                {
                    Logger.Warning($"FetchWatchSecurityData response is bad");
                }
                var dataResponse = new RealtimeReplyData(response, fields.ToList());
                // The output has one entry per field in the caller's order.
                // FetchFinanceSecurityData and FetchFinanceData read results by position and
                // depend on that.
                foreach (var item in fields)
                {
                    if (dataResponse.data.ContainsKey(security)
                        && dataResponse.data[security].ContainsKey(item))
                    {
                        // A NaN price_earnings_ttm is stored as the number -1 rather than NaN, so
                        // that field always carries a double.
                        if (item.Equals(QuoteFields.price_earnings_ttm))
                        {
                            // Only this field is converted to a number here; the others keep their
                            // raw reply value.
                            var PE = dataResponse.data[security].GetValueOrDefault(item).ValueAsDouble();
                            securityWatchDataList.Add(new SecurityWatchData
                            {
                                FieldInfo = item,
                                FieldValue = double.IsNaN(PE) ? -1 : PE,
                                PrevClose = prevclose,
                                Security = security
                            });
                        }
                        else
                            securityWatchDataList.Add(new SecurityWatchData
                            {
                                FieldInfo = item,
                                FieldValue = dataResponse.data[security].GetValueOrDefault(item) ?? "--",
                                PrevClose = prevclose,
                                Security = security
                            });
                    }
                    else
                    {
                        // A security or field absent from the reply becomes the text "--", with
                        // the same previous close attached.
                        securityWatchDataList.Add(new SecurityWatchData
                        {
                            FieldInfo = item,
                            FieldValue = "--",
                            PrevClose = prevclose,
                            Security = security
                        });
                    }
                }
                return securityWatchDataList;
            }
            catch (Exception ex)
            {
                // If anything throws, the entries added before the failure are returned, which can
                // leave fewer entries than fields.
                Logger.Error(ex.GetMessageAndStackTrace());
            }
            return securityWatchDataList;
        }



        /// <summary>
        /// Builds the profit block of the finance view. It starts from five realtime finance
        /// fields, moves the JLRLX text into the zxjlr entry's Tag, and adds two year-over-year
        /// ratios computed from finance history. The final order is YYZSR, ZYZZL, zxjlr, JLRZZL,
        /// KFJLR, KFJLRTB.
        /// </summary>
        internal static async Task<ObservableCollection<SecurityWatchData>> FetchFinanceSecurityData(Security security)
        {
            // The order of this list matters, because the steps below edit the result by position.
            var targetFields = new List<QuoteField>
            {
               QuoteFields.YYZSR,
               QuoteFields.zxjlr,
               QuoteFields.JLRZZL,
               QuoteFields.KFJLR,
               QuoteFields.JLRLX,
            };
            var result = await FetchWatchSecurityData(security, targetFields);
            // An empty result means FetchWatchSecurityData failed before adding anything, so there
            // is nothing to reshape.
            if (result.Count == 0)
            {
                return result;
            }
            else
            {
                // Index 1 is the zxjlr entry, and it receives the JLRLX value as text in its Tag.
                // The JLRLX entry is then removed, leaving four entries: YYZSR, zxjlr, JLRZZL,
                // KFJLR.
                result[1].Tag = result.Last().FieldValue.ToString();
                result.RemoveAt(result.Count - 1);
            }
            //计算扣非净利润同比
            var response = await DataCenter.Current.RequestFinanceHistory(security,
                new List<QuoteField>() { QuoteFields.KFJLR });
            // The KFJLRTB entry stays "--" when the history request fails, has no rows, or has no
            // row exactly one year before the latest.
            var KFJLRTBData = new SecurityWatchData
            {
                FieldInfo = QuoteFields.KFJLRTB,
                FieldValue = "--",
                Security = security
            };

            // Rows are read in reply order, and the last row is taken as the most recent report.
            if (!response.IsBad)
            {
                var data = response.GetDataSetToDictionaryList();
                if (data != null && data.Count > 0)
                {
                    // The year-ago key is the latest row's Unix time turned into a DateTime, moved
                    // back one year and turned back into a Unix timestamp string. It must equal a
                    // row's date_time text exactly, or no match is found.
                    var lastDatetime = TimeHelpers.UnixTimeStampToDateTime(Convert.ToInt64(data.Last()[QuoteFields.date_time].value), false);
                    var oldTimestamp = TimeHelpers.DateTimeToUnixTimeStamp(lastDatetime.AddYears(-1)).ToString();
                    var lastKFJLR = Convert.ToDouble(data.Last()[QuoteFields.KFJLR].value);
                    var oldKFJLR = data.FirstOrDefault(t => t[QuoteFields.date_time].value.ToString().Equals(oldTimestamp));
                    if (oldKFJLR != null)
                    {
                        // The change is divided by the absolute value of the year-ago figure, so
                        // the sign follows the direction of change even from a loss. From 100 to
                        // 120 gives 20; from -50 to 10 gives (10 - (-50)) / 50 × 100 = 120.
                        var result1 = Convert.ToDouble(oldKFJLR[QuoteFields.KFJLR].value);
                        KFJLRTBData = new SecurityWatchData
                        {
                            FieldInfo = QuoteFields.KFJLRTB,
                            FieldValue = ((lastKFJLR - result1) / Math.Abs(result1) * 100.0).ToString(),
                            Security = security
                        };
                    }
                }
            }
            // Appended after KFJLR, at index 4.
            result.Add(KFJLRTBData);

            //计算营业总收入同比
            var response1 = await DataCenter.Current.RequestFinanceHistory(security,
                new List<QuoteField>() { QuoteFields.YYZSR });
            // The revenue-growth entry is labelled QuoteFields.ZYZZL and defaults to "--" under
            // the same conditions as KFJLRTB.
            var YYZSRTBData = new SecurityWatchData
            {
                FieldInfo = QuoteFields.ZYZZL,
                FieldValue = "--",
                Security = security
            };

            if (!response1.IsBad)
            {
                var data1 = response1.GetDataSetToDictionaryList();
                if (data1 != null && data1.Count > 0)
                {
                    // Same year-ago matching as for KFJLR: the latest row's timestamp moved back
                    // one year must match a row's date_time text exactly.
                    var lastDatetime1 = TimeHelpers.UnixTimeStampToDateTime(Convert.ToInt64(data1.Last()[QuoteFields.date_time].value), false);
                    var oldTimestamp1 = TimeHelpers.DateTimeToUnixTimeStamp(lastDatetime1.AddYears(-1)).ToString();
                    var lastYYZSR = Convert.ToDouble(data1.Last()[QuoteFields.YYZSR].value);
                    var oldYYZSR = data1.FirstOrDefault(t => t[QuoteFields.date_time].value.ToString().Equals(oldTimestamp1));
                    if (oldYYZSR != null)
                    {
                        var result2 = Convert.ToDouble(oldYYZSR[QuoteFields.YYZSR].value);
                        // Same formula as KFJLRTB, applied to YYZSR: (latest − year-ago) /
                        // |year-ago| × 100.
                        YYZSRTBData = new SecurityWatchData
                        {
                            FieldInfo = QuoteFields.ZYZZL,
                            FieldValue = ((lastYYZSR - result2) / Math.Abs(result2) * 100.0).ToString(),
                            Security = security
                        };
                    }
                }
            }
            // Inserting at 1 places this entry right after YYZSR and shifts the rest, giving
            // YYZSR, ZYZZL, zxjlr, JLRZZL, KFJLR, KFJLRTB.
            result.Insert(1, YYZSRTBData);
            return result;
        }

        /// <summary>
        /// 请求亮点
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public static async Task<string> RequestHighLight(Security security)
        {
            // The request path is built from the security code and the market's OldID. The reply
            // is parsed as JSON below.
            var response = await Globals.HttpGetStringAsync(string.Format(
                    "http://ai.stockdata.example/stockrecommend/company/highlight/stock/{0}/market/{1}/",
                        security.Code, security.Market.Info.OldID), false);
            // "--" is returned when the response is null, the code is not "0", no item matches, or
            // parsing fails.
            var msg = "--";
            if (response != null)
            {
                try
                {
                    // Only a "code" of "0" is treated as success, and any other code leaves the
                    // placeholder in place.
                    var result = JObject.Parse(response);
                    if (result["code"].ToString() == "0")
                    {
                        // Items are matched by comparing stockCode and marketCode as strings with
                        // the security's code and OldID. When several match, the last non-blank
                        // highlight wins.
                        foreach (var item in result["data"].Where(item => item["stockCode"].ToString() ==
                            security.Code.ToString() &&
                            item["marketCode"].ToString() ==
                            security.Market.Info.OldID.ToString()))      //锁定市场信息
                        {
                            var it = item["highlight"].ToString();
                            if (!string.IsNullOrWhiteSpace(it))
                            {
                                msg = it;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Parse failures are logged together with the raw response text, and msg keeps
                    // its "--" placeholder.
                    Logger.Error("解析亮点数据错误：" + response + ex.Message + ex.StackTrace);
                }
            }
            return msg;
        }

        #region 分钟级别
        /// <summary>
        /// Builds the five ask levels and five bid levels for one security from a single realtime
        /// reply. Each level holds price, count in units, amount and the previous close.
        /// </summary>
        internal static async Task<Tuple<ObservableCollection<QuoteAskBidData>,
            ObservableCollection<QuoteAskBidData>>>
FetchSecurityAskBidData(Security security, List<QuoteField> fieldList)
        {
            // The previous close is fetched before the order-book request and attached to every
            // level built below.
            double prevclose = await RefreshPrevClose(security);

            ObservableCollection<QuoteAskBidData> askDataList = new ObservableCollection<QuoteAskBidData>();
            ObservableCollection<QuoteAskBidData> bidDataList = new ObservableCollection<QuoteAskBidData>();

            // The decimal count is looked up once and reused for all ten Price values.
            uint decimaldigit = collection_profile.GetCodeDecimal(security); //小数位数
            try
            {
                var realReply = new RealtimeReplyData(await DataCenter.Current.RequestRealtimeV2(security, fieldList));
                // A bad reply or a reply without this security returns two empty collections
                // rather than throwing.
                if (realReply.IsBad() || !realReply.data
                            .ContainsKey(security))
                {
                    Logger.Warning($"FetchSecurityAskBidData response is bad");
                    return Tuple.Create(askDataList, bidDataList);
                }
                var data = realReply.data[security];
                // Ask levels are added from 5 down to 1, so the ask list runs from level 5 to
                // level 1. The bid list below runs the other way, from 1 to 5.
                askDataList.Add(new QuoteAskBidData
                {
                    Index = 5,
                    Price = new Price(data.GetValueOrDefault(QuoteFields.ask_price_5).ValueAsDouble(), decimaldigit),
                    Count = data.GetValueOrDefault(QuoteFields.ask_count_5).ValueAsDouble(),
                    Amount = data.GetValueOrDefault(QuoteFields.ask_price_5).ValueAsDouble()
                    * data.GetValueOrDefault(QuoteFields.ask_count_5).ValueAsDouble()
                    ,
                    PrevClose = prevclose,
                    Security = security,
                    FieldInfo = QuoteFields.ask_price_5
                });

                askDataList.Add(new QuoteAskBidData
                {
                    Index = 4,
                    Price = new Price(data.GetValueOrDefault(QuoteFields.ask_price_4).ValueAsDouble(), decimaldigit),
                    Count = data.GetValueOrDefault(QuoteFields.ask_count_4).ValueAsDouble(),
                    Amount = data.GetValueOrDefault(QuoteFields.ask_price_4).ValueAsDouble()
                    * data.GetValueOrDefault(QuoteFields.ask_count_4).ValueAsDouble()
                    ,
                    PrevClose = prevclose,
                    Security = security,
                    FieldInfo = QuoteFields.ask_price_4
                });

                askDataList.Add(new QuoteAskBidData
                {
                    Index = 3,
                    Price = new Price(data.GetValueOrDefault(QuoteFields.ask_price_3).ValueAsDouble(), decimaldigit),
                    Count = data.GetValueOrDefault(QuoteFields.ask_count_3).ValueAsDouble(),
                    Amount = data.GetValueOrDefault(QuoteFields.ask_price_3).ValueAsDouble()
                    * data.GetValueOrDefault(QuoteFields.ask_count_3).ValueAsDouble()
                    ,
                    PrevClose = prevclose,
                    Security = security,
                    FieldInfo = QuoteFields.ask_price_3
                });

                // Level 2 uses the indexer on stop_brand, so the caller's fieldList must include
                // that field. Without it this line throws and the catch returns only asks 5 to 3.
                // During a call auction, the level-2 amount uses the level-1 price times the
                // level-2 count.
                askDataList.Add(new QuoteAskBidData
                {
                    Index = 2,
                    Price = new Price(data.GetValueOrDefault(QuoteFields.ask_price_2).ValueAsDouble(), decimaldigit),
                    Count = data.GetValueOrDefault(QuoteFields.ask_count_2).ValueAsDouble(),
                    Amount = SecurityExt.GetMarketStatus(security,
                            data[QuoteFields.stop_brand].ValueAsString()) == MarketStatus.CallAuction
                              ? data.GetValueOrDefault(QuoteFields.ask_price_1).ValueAsDouble()
                                    * data.GetValueOrDefault(QuoteFields.ask_count_2).ValueAsDouble()
                              : data.GetValueOrDefault(QuoteFields.ask_price_2).ValueAsDouble()
                                * data.GetValueOrDefault(QuoteFields.ask_count_2).ValueAsDouble()
                    ,
                    PrevClose = prevclose,
                    Security = security,
                    FieldInfo = QuoteFields.ask_price_2
                });

                askDataList.Add(new QuoteAskBidData
                {
                    Index = 1,
                    Price = new Price(data.GetValueOrDefault(QuoteFields.ask_price_1).ValueAsDouble(), decimaldigit),
                    Count = data.GetValueOrDefault(QuoteFields.ask_count_1).ValueAsDouble(),
                    Amount = data.GetValueOrDefault(QuoteFields.ask_price_1).ValueAsDouble()
                    * data.GetValueOrDefault(QuoteFields.ask_count_1).ValueAsDouble()
                    ,
                    PrevClose = prevclose,
                    Security = security,
                    FieldInfo = QuoteFields.ask_price_1
                });

                // Bids start at level 1, the mirror image of the ask order above.
                bidDataList.Add(new QuoteAskBidData
                {
                    Index = 1,
                    Price = new Price(data.GetValueOrDefault(QuoteFields.bid_price_1).ValueAsDouble(), decimaldigit),
                    Count = data.GetValueOrDefault(QuoteFields.bid_count_1).ValueAsDouble(),
                    Amount = data.GetValueOrDefault(QuoteFields.bid_price_1).ValueAsDouble()
                    * data.GetValueOrDefault(QuoteFields.bid_count_1).ValueAsDouble()
                    ,
                    PrevClose = prevclose,
                    Security = security,
                    FieldInfo = QuoteFields.bid_price_1
                });

                // Same call-auction rule as ask level 2: the level-1 bid price times the level-2
                // bid count, and the same need for stop_brand in the fields.
                bidDataList.Add(new QuoteAskBidData
                {
                    Index = 2,
                    Price = new Price(data.GetValueOrDefault(QuoteFields.bid_price_2).ValueAsDouble(), decimaldigit),
                    Count = data.GetValueOrDefault(QuoteFields.bid_count_2).ValueAsDouble(),
                    Amount = SecurityExt.GetMarketStatus(security,
                                             data[QuoteFields.stop_brand].ValueAsString()) == MarketStatus.CallAuction
                                             ? data.GetValueOrDefault(QuoteFields.bid_price_1).ValueAsDouble()
                                                    * data.GetValueOrDefault(QuoteFields.bid_count_2).ValueAsDouble()
                                             : data.GetValueOrDefault(QuoteFields.bid_price_2).ValueAsDouble()
                                                * data.GetValueOrDefault(QuoteFields.bid_count_2).ValueAsDouble()
                    ,
                    PrevClose = prevclose,
                    Security = security,
                    FieldInfo = QuoteFields.bid_price_2
                });

                bidDataList.Add(new QuoteAskBidData
                {
                    Index = 3,
                    Price = new Price(data.GetValueOrDefault(QuoteFields.bid_price_3).ValueAsDouble(), decimaldigit),
                    Count = data.GetValueOrDefault(QuoteFields.bid_count_3).ValueAsDouble(),
                    Amount = data.GetValueOrDefault(QuoteFields.bid_price_3).ValueAsDouble()
                    * data.GetValueOrDefault(QuoteFields.bid_count_3).ValueAsDouble()
                    ,
                    PrevClose = prevclose,
                    Security = security,
                    FieldInfo = QuoteFields.bid_price_3
                });

                bidDataList.Add(new QuoteAskBidData
                {
                    Index = 4,
                    Price = new Price(data.GetValueOrDefault(QuoteFields.bid_price_4).ValueAsDouble(), decimaldigit),
                    Count = data.GetValueOrDefault(QuoteFields.bid_count_4).ValueAsDouble(),
                    Amount = data.GetValueOrDefault(QuoteFields.bid_price_4).ValueAsDouble()
                    * data.GetValueOrDefault(QuoteFields.bid_count_4).ValueAsDouble()
                    ,
                    PrevClose = prevclose,
                    Security = security,
                    FieldInfo = QuoteFields.bid_price_4
                });

                bidDataList.Add(new QuoteAskBidData
                {
                    Index = 5,
                    Price = new Price(data.GetValueOrDefault(QuoteFields.bid_price_5).ValueAsDouble(), decimaldigit),
                    Count = data.GetValueOrDefault(QuoteFields.bid_count_5).ValueAsDouble(),
                    Amount = data.GetValueOrDefault(QuoteFields.bid_price_5).ValueAsDouble()
                    * data.GetValueOrDefault(QuoteFields.bid_count_5).ValueAsDouble()
                    ,
                    PrevClose = prevclose,
                    Security = security,
                    FieldInfo = QuoteFields.bid_price_5
                });
                // Counts become units only after every amount has been computed from the raw share
                // counts. For example, price 10.5 and 2,000 shares at 100 per unit gives Amount
                // 21,000 and Count 20.
                var sharePerUnit = security.Market.Info.ShareCountPerUnit;
                foreach (var item in askDataList)
                {
                    item.Count /= sharePerUnit;
                }
                foreach (var item in bidDataList)
                {
                    item.Count /= sharePerUnit;
                }
            }
            catch (Exception ex)
            {
                // On failure the lists hold whatever levels were added before the exception. Their
                // counts stay in shares if the failure came before the division loops.
                Logger.Error($"Message:{ex.Message}\nStackTrace:{ex.StackTrace}");
            }
            return Tuple.Create(askDataList, bidDataList);
        }

        //上次上报的买入量
        public static double PreBidCountUp = 0;
        /// <summary>
        /// These counters, together with PreBidCountUp above, carry the last transaction_count and
        /// the last QZXCCBHL value from one parsed trade record to the next. They are static, so
        /// calls for different securities share them.
        /// </summary>
        public static double LastXSD = 0;
        /// <summary>
        /// Fetches up to count tick trades ending at endTime and parses them in reply order into
        /// QuoteTradingHistoryData. It first seeds the shared counters from the first record.
        /// </summary>
        internal static async Task<ObservableCollection<QuoteTradingHistoryData>>
             FetchTradingHistoryData(Security security, List<QuoteField> fields, int endTime, int count, bool isShowTradingCount = true)
        {
            //逐比数据获取 没有筛选条件 便是全部
            ObservableCollection<QuoteTradingHistoryData> tradingHistoryDataList = new ObservableCollection<QuoteTradingHistoryData>();
            Logger.Info("*********security=" + security.ToString() + "*******", true);
            // The previous close is resolved once before the trade request and passed to every
            // parsed record.
            double prevclose = await RefreshPrevClose(security);

            try
            {
                // A bad reply is only logged, and TradeHistoryReplyData is still built from it.
                var response = await DataCenter.Current.RequestTradeHistoryV2(security, endTime, count, fields, null, false);
                if (response.IsBad)
                {
                    Logger.Warning($"FetchTradingHistoryData response is bad");
                }
                var result = new TradeHistoryReplyData(response);

                // Seeding from the first record makes its own parse produce a difference of 0. For
                // example, a first transaction_count of 500 sets PreBidCountUp to 500, and a
                // second record at 503 then yields a TradingCount of 3.
                if (result.data.Count > 0)  //需要先记录下上次买入量和增仓系数
                {
                    var tmpdata = result.data.FirstOrDefault();
                    if (tmpdata.values.TryGetValue(QuoteFields.transaction_count, out var preBid))
                    {
                        PreBidCountUp = preBid.ValueAsDouble();
                    }
                    // LastXSD takes the first record's QZXCCBHL only when its volclass is 16, 17
                    // or 21, the same values ParseTradingHistoryData tests. Otherwise it resets to
                    // 0.
                    tmpdata.values.TryGetValue(QuoteFields.volclass, out var volclass);
                    int volasint = volclass.ValueAsInt32();
                    if (volasint == 16 || volasint == 17 || volasint == 21)      //加仓
                    {
                        tmpdata.values.TryGetValue(QuoteFields.QZXCCBHL, out var Xsd);
                        LastXSD = Xsd.ValueAsInt32();
                    }
                    else
                    {
                        LastXSD = 0;
                    }

                    // Parsing must follow reply order, because each call reads and then overwrites
                    // the static counters.
                    foreach (var item in result.data)
                    {
                        var tradingHistory = ParseTradingHistoryData(item, security, prevclose, isShowTradingCount);
                        tradingHistoryDataList.Add(tradingHistory);
                    }
                }
                else
                {
                    // An empty reply is only logged at info level, and the empty collection is
                    // returned.
                    Logger.Info("FetchTradingHistoryData result.data.Coun为0");
                }
            }
            catch (Exception ex)
            {
                // Failures are logged at info level with the stack trace, and records parsed
                // before the failure are still returned.
                Logger.Info("FetchTradingHistoryData Failed " + ex.StackTrace);
            }
            return tradingHistoryDataList;
        }

        /// <summary>
        /// Pairs the security's own time zone and DST flag with a fixed target of -28800 seconds
        /// and no DST. FetchTradingTrendData passes the result to TrendReplyData, and
        /// ParseTradingHistoryData turns it into an hour offset.
        /// </summary>
        public static ConvertTimeArg GetTimeConvertArg(Security security)
        {
            return new ConvertTimeArg
            {
                TimeZone = PublicDictionary.instance.get_time_zone(security),
                IsDayLight = PublicDictionary.instance.get_time_daylights(security),
                TimeZoneConvert = -28800,
                IsDayLightConvert = false
            };
        }
        /// <summary>
        /// Builds the intraday trend for one security: one SecurityPointData per minute, holding
        /// per-interval amount and volume taken from cumulative totals. It also tracks the price
        /// and volume range over the points and the strategy's average line.
        /// </summary>
        internal static async Task<TradingTrendData>
                FetchTradingTrendData(Security security, IAverageStrategy averageStrategy)
        {
            var averageFields = averageStrategy.Fields;
            TradingTrendData results = new TradingTrendData
            {
                LineName = averageStrategy?.LineName,
                Security = security,
            };
            // The day's high and low seed MaxPrice and MinPrice, so the range covers them even if
            // no trend point reaches them. NaN values leave the defaults untouched.
            var priceResponse = new RealtimeReplyData(await DataCenter.Current.RequestRealtimeV2(security,
                new List<QuoteField> { QuoteFields.low, QuoteFields.high }));
            if (priceResponse.data.TryGetValue(security, out var data))
            {
                if (data.TryGetValue(QuoteFields.high, out var high) && !double.IsNaN(high.ValueAsDouble()))
                {
                    results.MaxPrice = high.ValueAsDouble();
                }
                if (data.TryGetValue(QuoteFields.low, out var low) && !double.IsNaN(low.ValueAsDouble()))
                {
                    results.MinPrice = low.ValueAsDouble();
                }
            }
            // A bad first reply is only logged. TrendReplyData's own IsBad check below decides
            // whether any points are built.
            var rsp =await DataCenter.Current.RequestTrendV2(security, "0", averageFields);
            var response = rsp.FirstOrDefault();
            if (response == null || response.IsBad)
            {
                Logger.Warning($"FetchTradingTrendData response is bad");
            }

            try
            {
                // The previous close is stored on the strategy before the loop and copied into
                // results.PrevClose and every point.
                averageStrategy.PreClose = await RefreshPrevClose(security);
                var result = new TrendReplyData(rsp, GetTimeConvertArg(security));
                //赋值昨收
                results.PointDatas = new Dictionary<DateTime, SecurityPointData>();
                int index = 0;
                double preLaterestAmount = 0;
                double preLatestVolume = 0;
                double preTradingLatest = double.NaN;
                results.PrevClose = averageStrategy.PreClose;
                // If the parsed trend is bad, no points are added and results.IsBad is set
                // instead.
                if (!result.IsBad())
                {
                    foreach (var item in result.data)
                    {
                        // A latest equal to double.MinValue skips the point entirely: the index
                        // does not advance and the carried totals stay as they were.
                        var latest = item.field_values[QuoteFields.latest].ValueAsDouble();
                        if (latest.Equals(double.MinValue))
                        {
                            continue;
                        }
                        double hlz = double.NaN;
                        // The average comes from the strategy, computed over this point's field
                        // values.
                        double averagePrice = averageStrategy.CalculateRequestAverage(item.field_values);
                        if (item.field_values.TryGetValue(QuoteFields.rise_trend, out var hlzRes))
                        {
                            hlz = item.field_values[QuoteFields.rise_trend].ValueAsDouble();
                        }
                        // Amount and volume arrive as running totals. A missing value, or one
                        // flagged by IsWrong, repeats the previous total, so that interval counts
                        // as 0.
                        var curLatestAmount = preLaterestAmount;
                        if (item.field_values.TryGetValue(QuoteFields.transaction_amount, out var curLatestAmountRes))
                        {
                            curLatestAmount = curLatestAmountRes.ValueAsDouble().IsWrong() ? preLaterestAmount : curLatestAmountRes.ValueAsDouble();
                        }
                        // Volume per point is the difference of totals in units. For example,
                        // running totals of 1,000 then 1,500 shares at 100 per unit give the
                        // second point a volume of 5.
                        var curLatestVolume = preLatestVolume;
                        if (item.field_values.TryGetValue(QuoteFields.transaction_volume, out var curLatestVolumeRes))
                        {
                            curLatestVolume = curLatestVolumeRes.ValueAsDouble().IsWrong() ? preLatestVolume : curLatestVolumeRes.ValueAsDouble();
                        }
                        // TradingPreLatest is the previous point's latest, or the point's own
                        // latest for the first point. It is computed before any NaN is filled in
                        // below.
                        SecurityPointData point = new SecurityPointData
                        {
                            Index = index,
                            TradingTime = item.date_time,
                            TradingLatest = item.field_values[QuoteFields.latest].ValueAsDouble(),
                            TradingPreLatest = double.IsNaN(preTradingLatest) ? item.field_values[QuoteFields.latest].ValueAsDouble() : preTradingLatest,
                            TradingAmount = curLatestAmount - preLaterestAmount,
                            TradingVolume = (curLatestVolume - preLatestVolume) / security.Market.Info.ShareCountPerUnit,
                            TradingAverage = averagePrice,
                            TradingPreClose = results.PrevClose,
                            TradingSumAmount = curLatestAmount,
                            TradingSumVolume = curLatestVolume,
                            TradingHlz = hlz
                        };
                        // A NaN latest is replaced by the previous close on the first point and by
                        // the previous point's latest afterwards, so the line has no gaps.
                        if (double.IsNaN(point.TradingLatest))
                        {
                            point.TradingLatest = index == 0 ? results.PrevClose : preTradingLatest;
                        }
                        // The running totals and the last price are carried forward only for
                        // points that were kept.
                        preLaterestAmount = curLatestAmount;
                        preLatestVolume = curLatestVolume;
                        preTradingLatest = point.TradingLatest;
                        index++;
                        // Points are keyed by trading time. A duplicate time makes Add throw, the
                        // catch logs it, and the points added so far are kept.
                        results.PointDatas.Add(point.TradingTime, point);
                        // With no average line, or a non-finite average, only the latest price
                        // widens the range. Otherwise both the average and the latest count.
                        var tmpMinPrice = averageStrategy?.LineType == LineType.None || !double.IsFinite(point.TradingAverage) ? point.TradingLatest :
                             Math.Min(point.TradingAverage, point.TradingLatest);
                        var tmpMaxPrice = averageStrategy?.LineType == LineType.None || !double.IsFinite(point.TradingAverage) ? point.TradingLatest :
                           Math.Max(point.TradingAverage, point.TradingLatest);
                        if (results.MaxPrice < tmpMaxPrice)
                        {
                            results.MaxPrice = tmpMaxPrice;
                        }
                        if (results.MinPrice > tmpMinPrice)
                        {
                            results.MinPrice = tmpMinPrice;
                        }
                        // The largest per-interval volume in units is tracked for scaling.
                        if (results.MaxVolume < point.TradingVolume)
                        {
                            results.MaxVolume = point.TradingVolume;
                        }
                    }
                }
                else
                    results.IsBad = true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.GetMessageAndStackTrace());
            }
            // A MaxVolume still at double.MinValue is reported as 0.
            results.MaxVolume = results.MaxVolume.Equals(double.MinValue) ? 0 : results.MaxVolume;
            return results;
        }

        /// <summary>
        /// 请求数据
        /// </summary>
        /// <param name="security"></param>
        /// <param name="period"></param>
        /// <param name="requestCount"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        internal static async Task<List<SecurityKLineData>>
                FetchTradingKLineData(Security security, Period period, int requestCount, string endTime)
        {
            #region K线滚动报价的信息

            // Fields for every candle. The reply-parsing loop reads close, open, volume, amount,
            // high and low through the indexer, so those must stay in this list.
            List<QuoteField> fieldList = new List<QuoteField>()
                {
                     QuoteFields.low,
                     QuoteFields.high,
                     QuoteFields.transaction_volume,
                     QuoteFields.open,
                     QuoteFields.close,
                     QuoteFields.transaction_amount,
                     QuoteFields.turnover_rate,
                     QuoteFields.prev_close,
                };
            // Turnover rate is dropped for securities in the index list and for the two index and
            // industry markets. Their candles then get NaN turnover below.
            if (SecurityExtension.GetSecurityIndexList().Contains(security) ||
                security.Market == Markets.JalsavanIndex ||
                security.Market == Markets.JalsavanTreeIndustry)        //指数和行业不包含换手率
            {
                fieldList.Remove(QuoteFields.turnover_rate);
            }
            #endregion
            List<SecurityKLineData> result = new List<SecurityKLineData>();
            try
            {
                // Defaults to exrightafter. Where the market supports ex-right adjustment, the
                // first selected setting in the user's K-line config overrides it.
                RightStatus stauts = RightStatus.exrightafter;
                if (MarketUtilExtension.IsExRightAvailable(security.Market))
                {
                    var status = UserConfig.Instance.KLineRightConfig.ExRightSettings
                    .FirstOrDefault(s => s.Selected);
                    if (status != null)
                    {
                        stauts = status.Value;
                    }
                }

                // requestCount and endTime are passed through as given. The rights options keep
                // volume unadjusted, with IsVolumeExclude set to false.
                var rsp = await DataCenter.Current.RequestCandleV2(
                    security, period, requestCount, endTime, fieldList,
                    new RightArgs { Status = stauts, IsVolumeExclude = false });

                var response = rsp.FirstOrDefault();
                // A bad first reply is only logged, and candle parsing still runs on whatever
                // CandleReplyDataV2 extracts.
                if (response == null || response.IsBad)
                {
                    Logger.Warning($"FetchTradingKLineData response is bad");
                }
                CandleReplyDataV2 candleReply = new CandleReplyDataV2(rsp, period);

                // The starting previous close comes from the first candle's prev_close when
                // present, and is NaN otherwise.
                double prevClose = candleReply.data.Count > 0 && candleReply.data[0].ContainsKey(QuoteFields.prev_close)
                    ? candleReply.data[0][QuoteFields.prev_close].ValueAsDouble()
                    : double.NaN;

                // Fewer than requestCount + 1 candles, together with a missing or non-positive
                // previous close, triggers the offering-price lookup for the first candle's
                // previous close.
                if (candleReply.data.Count < requestCount + 1)
                {
                    if (double.IsNaN(prevClose) || prevClose <= 0.0)
                    {
                        prevClose = await GetOfferingPrice(security);
                    }
                }
                foreach (var KLineItem in candleReply.data)
                {
                    try
                    {
                        DateTime itemDateTime = DateTime.MinValue;
                        // Intraday periods carry a Unix timestamp. Day-and-longer periods carry an
                        // integer ymd, where ymd / 10000 is the year, (ymd % 10000) / 100 the
                        // month and ymd % 100 the day.
                        if (!period.IsOverDay)
                        {
                            itemDateTime = TimeHelpers.UnixTimeStampToDateTime(KLineItem[QuoteFields.date_time].ValueAsInt64());
                        }
                        else
                        {
                            int ymd = KLineItem[QuoteFields.date_time].ValueAsInt32();
                            itemDateTime = new DateTime(ymd / 10000, (ymd % 10000) / 100, ymd % 100);
                        }
                        // Turnover stays NaN when the field was removed or is absent from this
                        // candle.
                        double turnoverRate = double.NaN;
                        if (KLineItem.TryGetValue(QuoteFields.turnover_rate, out var turnover))
                        {
                            turnoverRate = turnover.ValueAsDouble();
                        }

                        SecurityKLineData data = new SecurityKLineData
                        {
                            TradingDateTime = itemDateTime,
                            TradingClose = KLineItem[QuoteFields.close].ValueAsDouble(),
                            TradingOpen = KLineItem[QuoteFields.open].ValueAsDouble(),
                            TradingVolume = KLineItem[QuoteFields.transaction_volume].ValueAsDouble() / security.Market.Info.ShareCountPerUnit,
                            TradingVolumeAmount = KLineItem[QuoteFields.transaction_amount].ValueAsDouble(),
                            TradingHigh = KLineItem[QuoteFields.high].ValueAsDouble(),
                            TradingLow = KLineItem[QuoteFields.low].ValueAsDouble(),
                            TradingPrevClose = prevClose,
                            TradingTurnoverRate = turnoverRate,
                        };
                        // Each candle's close becomes the next candle's previous close, so only
                        // the first candle uses the reply or offering value.
                        prevClose = data.TradingClose;

                        result.Add(data);
                    }
                    catch (Exception ex)
                    {
                        // A candle that fails to parse is skipped without updating prevClose. The
                        // next candle then takes the close from before the skipped one.
                        Logger.Warning($"{security}KLine:-->{ex.StackTrace}");
                    }
                }
                // For a request ending at "0", a last candle with a NaN open gets open, high and
                // low set to its close, so it is a flat bar rather than NaN values.
                if (endTime.Equals("0"))
                {
                    var tmp = result.LastOrDefault();
                    if (tmp != null && double.IsNaN(tmp.TradingOpen))
                    {
                        tmp.TradingHigh = tmp.TradingClose;
                        tmp.TradingLow = tmp.TradingClose;
                        tmp.TradingOpen = tmp.TradingClose;
                    }
                }
            }
            catch (Exception ex)
            {
                // Candles parsed before an outer failure are still returned.
                Logger.Error(ex.GetMessageAndStackTrace());
            }
            return result;
        }
        #endregion

        #region 指标成分
        /// <summary>
        /// Fetches one row of main fund flow figures for the security and fills MainFundData with
        /// the total amount and the remaining fields. NaN values become 0.
        /// </summary>
        internal static async Task<MainFundData> FetchMainFundFlowData(Security security)
        {
            MainFundData mainFund = new MainFundData();
            var fields = new List<QuoteField>()
            {
               QuoteFields.full_code,        //证券完整代码
               QuoteFields.transaction_amount,  //请求成交额
               QuoteFields.BIGBUYMONEY1,        //请求1000万资金流入
               QuoteFields.P_BIGBUYMONEY1,      //请求1000万资金流入笔数
               QuoteFields.BIGSELLMONEY1,       //请求1000万资金流出
               QuoteFields.P_BIGSELLMONEY1,     //请求1000万资金流出笔数
               QuoteFields.BIGBUYMONEY2,        //请求500万资金流入
               QuoteFields.P_BIGBUYMONEY2,      //请求500万资金流入笔数
               QuoteFields.BIGSELLMONEY2,       //请求500万资金流出
               QuoteFields.P_BIGSELLMONEY2,     //请求500万资金流出笔数
               QuoteFields.BIGBUYMONEY3,        //请求100万资金流入
               QuoteFields.P_BIGBUYMONEY3,      //请求100万资金流入笔数
               QuoteFields.BIGSELLMONEY3,       //请求100万资金流出
               QuoteFields.P_BIGSELLMONEY3,     //请求100万资金流出笔数
               QuoteFields.BIGBUYMONEY4,        //请求20万金流入
               QuoteFields.BIGSELLMONEY4,       //请求20万资金流出
            };
            var response = await DataCenter.Current.RequestMainFundFlow(security, fields);
            // A bad reply returns the empty MainFundData, with IsHSAB left at its default.
            if (response.IsBad)
            {
                Logger.Warning("***********Bad MainFund Response!**************");
                return mainFund;
            }

            var data = response.GetDataSetToDictionaryList();
            Dictionary<Field, FieldValue> item = null;
            if (data.Count > 0)
            {
                // The row is picked by comparing full_code text with security.ToString(). No match
                // leaves item null and returns the empty object.
                item = data.FirstOrDefault(row => row[QuoteFields.full_code].ValueAsString() == security.ToString());
            }
            if (item == null)
            {
                return mainFund;
            }
            mainFund.TotalAmount = item[QuoteFields.transaction_amount].ValueAsDouble();
            mainFund.IsHSAB = true;
            // The result keeps every column except the one whose FieldID is 5, keyed by
            // QuoteField. NaN values become 0.
            mainFund.MainFundDatas = item.Where(col => (col.Key as QuoteField).FieldID != 5)
                .ToDictionary(col => col.Key as QuoteField, col =>
                {
                    double num = col.Value.ValueAsDouble();
                    return double.IsNaN(num) ? 0 : num;
                });
            return mainFund;
        }
        /// <summary>
        /// Gathers the finance view in stages: core interpretation text, latest key indicators
        /// headed by PE and PB, the profit block, the balance and cash-flow blocks, and a report
        /// label. Parsing failures in the first two stages are caught and logged so later stages
        /// still run; the report label lookup is outside any try.
        /// </summary>
        internal static async Task<FinanceData>
            FetchFinanceData(Security security)
        {
            FinanceData data = new FinanceData
            {
                Security = security
            };
            //核心解读
            var response = await FinanceHelper.RequestFinanceCoreInterpretation(security.Code.ToString());
            if (response != null)
            {
                try
                {
                    var json = JObject.Parse(response);
                    // Only a "code" of "0" is read, and other codes leave CoreInterpretations
                    // unset.
                    if (json["code"].ToString().Equals("0"))
                    {
                        List<CoreInterpretationData> list = new List<CoreInterpretationData>();
                        List<CoreInterpretationData> highlight = new List<CoreInterpretationData>();
                        if ((json["data"] != null))
                        {
                            foreach (var tempData in json["data"])
                            {
                                // Items whose properties are "财务亮点" become highlight entries,
                                // flagged true. Items marked "风险提示" become risk entries, flagged
                                // false. Other items are ignored.
                                if (tempData["properties"].ToString().Equals("财务亮点"))
                                {
                                    highlight.Add(new CoreInterpretationData(tempData["module"].ToString(), true, tempData["value"].ToString()));
                                }

                                if (tempData["properties"].ToString().Equals("风险提示"))
                                {
                                    list.Add(new CoreInterpretationData(tempData["module"].ToString(), false, tempData["value"].ToString()));
                                }
                            }

                            // Highlights come first and risk items follow, each group in reply
                            // order.
                            highlight.AddRange(list);
                            data.CoreInterpretations = new ObservableCollection<CoreInterpretationData>(highlight);
                        }
                        else
                        {
                            // A null "data" node is logged together with the raw response.
                            Logger.Warning("核心解读数据异常：" + response, true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("解析核心解读数据失败：" + ex.Message + ex.StackTrace, true);
                }
            }
            //主要财务数据
            //最新指标响应
            response = await FinanceHelper.RequestFinanceNewestStandard(security.Code.ToString());
            var dataList = new ObservableCollection<SecurityWatchData>();
            if (!string.IsNullOrEmpty(response))
            {
                try
                {
                    var json = JObject.Parse(response);
                    // Only a status_code of "0" fills indicators. The PE and PB fetch below still
                    // runs for any response that parsed.
                    if (json["status_code"].ToString().Equals("0"))
                    {
                        foreach (var item in json["data"]["index_list"])
                        {
                            var indexName = item["index_name"].ToString();
                            var fieldValue = item["value"].ToString();
                            var status = new SecurityWatchData
                            {
                                FieldValue = fieldValue,
                                Security = security,
                            };
                            // Each known index name maps to one QuoteField. For an unknown name,
                            // continue moves to the next JSON item, so no entry without FieldInfo
                            // is added.
                            switch (indexName)
                            {
                                case "每股收益":
                                    status.FieldInfo = QuoteFields.MGSY;
                                    break;
                                case "每股净资产":
                                    status.FieldInfo = QuoteFields.JZCMG;
                                    break;
                                case "毛利率":
                                    status.FieldInfo = QuoteFields.MLL;
                                    break;
                                case "净利率":
                                    status.FieldInfo = QuoteFields.JLL;
                                    break;
                                case "净资产收益率":
                                    status.FieldInfo = QuoteFields.ROE;
                                    break;
                                case "资产负债率":
                                    status.FieldInfo = QuoteFields.ZCFZL;
                                    break;
                                case "商誉净资产比":
                                    status.FieldInfo = QuoteFields.SYJZCB;
                                    break;
                                case "质押总股本比":
                                    status.FieldInfo = QuoteFields.ZYZGBB;
                                    break;
                                case "存贷款比例":
                                    status.FieldInfo = QuoteFields.CDKBL;
                                    break;
                                case "手续费及佣金":
                                    status.FieldInfo = QuoteFields.SXFJYJ;
                                    break;
                                case "利息净收入":
                                    status.FieldInfo = QuoteFields.LXJSR;
                                    break;
                                case "已赚保费":
                                    status.FieldInfo = QuoteFields.YZBF;
                                    break;
                                case "退保率":
                                    status.FieldInfo = QuoteFields.TBL;
                                    break;
                                case "研发费用率":
                                    status.FieldInfo = QuoteFields.YFFYL;
                                    break;
                                case "现金短债比":
                                    status.FieldInfo = QuoteFields.XJDZB;
                                    break;
                                case "剔除预收款后资产负债率":
                                    status.FieldInfo = QuoteFields.TCYSKHZCFZL;
                                    break;
                                case "不良贷款率":
                                    status.FieldInfo = QuoteFields.BLDKL;
                                    break;
                                case "投资收益":
                                    status.FieldInfo = QuoteFields.TZSY;
                                    break;
                                case "融出资金":
                                    status.FieldInfo = QuoteFields.RCZJ;
                                    break;
                                case "偿付能力充足率":
                                    status.FieldInfo = QuoteFields.CFCZL;
                                    break;
                                case "销售费用率":
                                    status.FieldInfo = QuoteFields.XSFYL;
                                    break;
                                case "净负债率":
                                    status.FieldInfo = QuoteFields.JFZL;
                                    break;
                                default:
                                    continue;
                            }
                            dataList.Add(status);
                        }
                    }
                    // PE and PB come from FetchWatchSecurityData, which returns entries in field
                    // order.
                    List<QuoteField> fields = new List<QuoteField>() { QuoteFields.price_earnings_ttm, QuoteFields.price_to_book_ratio };
                    var arr = await FetchWatchSecurityData(security, fields);
                    // Inserting arr[1] and then arr[0] at position 0 puts PE first and PB second,
                    // ahead of the mapped indicators. If the fetch returned fewer than two
                    // entries, the indexer throws and StandardList stays unset.
                    dataList.Insert(0, arr[1]);
                    dataList.Insert(0, arr[0]);
                    data.StandardList = dataList;
                }
                catch (Exception ex)
                {
                    Logger.Error("解析主要指标数据失败：" + ex.Message);
                }
            }
            //----------------核心财务数据-------------
            var profitList = await FetchFinanceSecurityData(security);
            // The profit block is the six-entry list from FetchFinanceSecurityData.
            data.ProfitList = profitList;
            // Six fields in one request. The first three form the balance block and the last three
            // the cash-flow block.
            var debtList = await
                FetchWatchSecurityData(security,
                new List<QuoteField>() { QuoteFields.ZCZJ, QuoteFields.FZHJ, QuoteFields.total_shareholders_equity, QuoteFields.JYJE, QuoteFields.TZXJLJE, QuoteFields.CZXJLJE });
            // Take(3) and TakeLast(3) split by position, which works because
            // FetchWatchSecurityData keeps field order.
            data.DebtList = new ObservableCollection<SecurityWatchData>(debtList.Take(3));
            data.CashList = new ObservableCollection<SecurityWatchData>(debtList.TakeLast(3));
            //-----------财务数据截止时间
            // 获取日K数据，找出交易时间判定所属年月日
            var resposne3 = await DataCenter.Current.RequestCandleV2(security, (uint)Periods.day, 0, 0, fields: new List<QuoteField>() { QuoteFields.JYJE });
            // The latest day candle's date_time is used as the report period key.
            CandleReplyDataV2 data3 = new CandleReplyDataV2(resposne3, Periods.day);
            // No candles means ReportDate stays unset.
            if (data3.data.Count == 0) return data;
            Dictionary<string, string> dic = new()
            {
               { "0331","一季"},
               { "0630","中"},
               {"0930","三季"},
               {"1231","年"}
            };
            // The date text is split into a four-character year and a month-day suffix.
            var index = data3.data.Last()?[QuoteFields.date_time].ValueAsString();
            // The suffix must be one of the four dictionary keys. For example, a suffix of "0630"
            // gives year + "年中报". Any other suffix throws KeyNotFoundException, which is not
            // caught in this method.
            string str = index.Substring(0, 4) + "年" + dic[index.Substring(4)] + "报";
            data.ReportDate = str;
            return data;
        }
        #endregion

        #region F10
        /// <summary>
        /// Fetches the short F10 summary over HTTP and returns null for an empty response or any
        /// parse error. The business section has three lines, and at most one of the reduction,
        /// unlock and dividend sections is filled.
        /// </summary>
        internal static async Task<SimpleF10Data> FetchSimpleF10Data(Security security)
        {
            try
            {
                string url = "http://basic.stockdata.example/api/stockph/simple/f10/" + security.Code.ToString();
                string response = await Globals.HttpGetStringAsync(url, false);
                if (string.IsNullOrEmpty(response))
                {
                    return null;
                }
                SimpleF10Data data = new SimpleF10Data() { Security = security };
                JObject jsonObj = JObject.Parse(response);
                bool isHaveTag = false;   //  是否有标记
                var jsonArr = jsonObj["data"];
                // The business section always gets main product, blocks, and industry with the
                // area in full-width parentheses.
                data.Bussiness = new List<F10Data>();
                data.Bussiness.Add(new F10Data() { Title = jsonArr["mainproduct"]["showname"].ToString(), Detail = jsonArr["mainproduct"]["info"].ToString() });
                data.Bussiness.Add(new F10Data() { Title = jsonArr["blocks"]["showname"].ToString(), Detail = jsonArr["blocks"]["info"].ToString() });
                data.Bussiness.Add(new F10Data() { Title = "行业地域：", Detail = jsonArr["industry"]["tip"].ToString() + "（" + jsonArr["area"]["info"].ToString() + "）" });
                // For this one hard-coded security the flag starts true, so none of the three
                // optional sections below is filled.
                if (security == new Security("USZA300033"))
                {
                    isHaveTag = true;
                }
                // The sections are tried in order: reduction, then unlock, then dividends. The
                // first with valid info sets isHaveTag and blocks the later ones.
                if (IsValidInfo(jsonArr["reducetotal"]["info"].ToString()) && !isHaveTag)
                {
                    data.Underweight = new List<F10Data>();
                    data.Underweight.Add(new F10Data() { Title = jsonArr["reduceplan"]["showname"].ToString(), Detail = jsonArr["reduceplan"]["info"].ToString() });
                    data.Underweight.Add(new F10Data() { Title = jsonArr["reducetotal"]["showname"].ToString(), Detail = jsonArr["reducetotal"]["info"].ToString() + "（" + jsonArr["newreducedate"]["info"].ToString() + "）" });
                    isHaveTag = true;
                }
                if (IsValidInfo(jsonArr["restrictednum"]["info"].ToString()) && !isHaveTag)
                {
                    data.Unban = new List<F10Data>();
                    data.Unban.Add(new F10Data() { Title = jsonArr["restricted"]["showname"].ToString(), Detail = jsonArr["restricted"]["info"].ToString() + "（" + jsonArr["restrictedtype"]["info"].ToString() + "）" });
                    data.Unban.Add(new F10Data() { Title = jsonArr["restrictednum"]["showname"].ToString(), Detail = jsonArr["restrictednum"]["info"].ToString() + "（" + jsonArr["restrictedpercent"]["showname"].ToString() + jsonArr["restrictedpercent"]["info"].ToString() + "）" });
                    isHaveTag = true;
                }
                // Dividends is the last candidate, so it does not need to set the flag.
                if (IsValidInfo(jsonArr["bonusdate"]["info"].ToString()) && !isHaveTag)
                {
                    data.Dividends = new List<F10Data>();
                    data.Dividends.Add(new F10Data() { Title = jsonArr["bonus"]["showname"].ToString(), Detail = jsonArr["bonus"]["info"].ToString() });
                    data.Dividends.Add(new F10Data() { Title = jsonArr["bonusdate"]["showname"].ToString(), Detail = jsonArr["bonusdate"]["info"].ToString() });
                }
                return data;
            }
            catch (Exception exe)
            {
                Logger.Warning("解析简F10数据错误:" + exe.Message + exe.StackTrace, true);
                // Any missing JSON node or parse error is logged and turns into a null result.
                return null;
            }
        }
        /// <summary>
        /// A value counts as valid only when it is non-empty and not the "--" placeholder. Null and
        /// empty strings are invalid.
        /// </summary>
        internal static bool IsValidInfo(string str)
        {
            if (string.IsNullOrEmpty(str) || str.Equals("--"))
            {
                return false;
            }
            return true;
        }
        #endregion
        /// <summary>
        /// 数据解析
        /// </summary>
        /// <param name="item"></param>
        /// <param name="security"></param>
        /// <param name="prevClose"></param>
        /// <param name="isShowTradingCount"></param>
        /// <returns></returns>
        internal static QuoteTradingHistoryData ParseTradingHistoryData(TradeHistroyDataItem item,
                Security security, double prevClose, bool isShowTradingCount)
        {
            // Turns one tick record into QuoteTradingHistoryData. The trade count comes from the
            // shared counters, the time is shifted by the zone offset, and the amount is formatted
            // in 万 or 亿.
            QuoteTradingHistoryData newItem = new QuoteTradingHistoryData();
            item.values.TryGetValue(QuoteFields.latest, out var latest);//现价
            item.values.TryGetValue(QuoteFields.latest_transaction_volume, out var volume);//量手
            item.values.TryGetValue(QuoteFields.volclass, out var volclass);//成交方向
            item.values.TryGetValue(QuoteFields.transaction_count, out var bidCount);//增仓系数
            double price = latest.ValueAsDouble();
            double type = volclass.ValueAsDouble();
            // A value IsPushNoUpdate reports as not updated is replaced by PreBidCountUp, so that
            // record yields a difference of 0.
            double bidCountUp = bidCount.ValueAsDouble();
            //增仓系数为--的情况，取上次的值
            if (bidCountUp.IsPushNoUpdate())
                bidCountUp = PreBidCountUp;

            // NaN is kept as the count when transaction_count is NaN, and the counters are then
            // left unchanged.
            var bidDifferent = double.NaN;
            if (!double.IsNaN(bidCountUp))
            {
                // The count difference uses the previous record's value. For example, 503 after
                // 500 gives 3.
                bidDifferent = bidCountUp - PreBidCountUp;  //成交笔数，默认取intBidCountUp - PreBidCountUp
                if (type == 16 || type == 17 || type == 21)      //加仓，取QZXCCBHL小数差值
                {
                    // For volclass 16, 17 or 21 the difference comes from QZXCCBHL instead. For
                    // example, 9 after a LastXSD of 7 gives 2, and LastXSD becomes 9.
                    item.values.TryGetValue(QuoteFields.QZXCCBHL, out var bidCountXsd);
                    var XsdInt = bidCountXsd.ValueAsInt32();
                    bidDifferent = XsdInt - LastXSD;
                    LastXSD = XsdInt;
                }
                // PreBidCountUp advances on every record with a non-NaN count, including the 16,
                // 17 and 21 records.
                PreBidCountUp = bidCountUp;
            }

            newItem.Security = security;
            //时区转换
            var timeConvertArg = GetTimeConvertArg(security);
            //成交所在时区与设置时区的差值
            var targetZoneOffset = -timeConvertArg.TimeZoneConvert / 3600 + (timeConvertArg.IsDayLightConvert ? 1 : 0) -
                                   (-timeConvertArg.TimeZone / 3600 + (timeConvertArg.IsDayLight ? 1 : 0));

            // The offset in hours is the target zone minus the source zone. For example, a source
            // TimeZone of -28800 without DST gives 8 − 8 = 0, and a source of 18000 gives 8 − (−5)
            // = 13 hours.
            var transformTime = item.date_time.AddHours(targetZoneOffset);

            // The unshifted time is kept beside the converted one.
            newItem.TradingTime = item.date_time;
            newItem.ConvertTradingTime = transformTime;
            newItem.TradingPrice = new Price(price, collection_profile.GetCodeDecimal(security));

            // The volume text comes from FieldValueTextConver in unit format, and "--" there also
            // forces the amount to "--" below.
            newItem.TradingVolume = FieldValueTextConver.Convert(security, volume, FieldValueFormat.Unit);

            // Math.Abs keeps a backwards step in the counters from showing as a negative count.
            newItem.TradingCount = Math.Abs(bidDifferent);
            newItem.TradingVolclass = type;
            newItem.PrevClose = prevClose;
            newItem.IsShowTradingCount = isShowTradingCount;
            // The amount uses the raw volume value times the price, not the formatted unit text.
            var amount = price * volume.value.ValueAsDouble();         //成交额
            if (newItem.TradingVolume.Equals("--") || double.IsNaN(amount))
            {
                newItem.TradingAmount = "--";
            }
            else if (amount <= 1_0000_0000)
            {
                // Amounts up to 10,000 show as "<1万". Larger amounts up to 100 million show
                // rounded 万, and above that rounded 亿. Math.Round rounds halves to even, so 25,000
                // gives "2万" and 15,000 gives "2万".
                newItem.TradingAmount = amount <= 1_0000 ? "<1万" : System.Math.Round((amount / 10000.0)) + "万";
            }
            else
            {
                newItem.TradingAmount = System.Math.Round(amount / 1_0000_0000.0) + "亿";
            }
            return newItem;
        }

        /// <summary>
        /// Looks up the offering price (the FXJ field) for one security and returns NaN when the
        /// reply has no value for it.
        /// </summary>
        private static async Task<double> GetOfferingPrice(Security currentsecurity)
        {
            double offeringPrice = double.NaN;
            // This overload takes 201, the market and a one-code list, unlike the security-based
            // overload used elsewhere.
            var response = await DataCenter.Current.RequestRealtimeV2(201, currentsecurity.Market,
               new List<Code> { currentsecurity.Code }, new List<QuoteField> { QuoteFields.FXJ });
            if (response.IsBad)
            {
                Logger.Warning($"GetOfferingPrice response is bad");
            }
            var nowPrec = new RealtimeReplyData(response);
            // Both the security key and FXJ must be present. Otherwise the NaN default is
            // returned, and a bad reply is only logged above.
            if (nowPrec.data.TryGetValue(currentsecurity, out var d) && d.TryGetValue(QuoteFields.FXJ, out var fxj))
            {
                offeringPrice = Convert.ToDouble(fxj);
            };
            return offeringPrice;
        }
    }
}
