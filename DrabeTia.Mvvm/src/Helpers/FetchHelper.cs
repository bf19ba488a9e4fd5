/*
 * Fetches quote data from DataCenter.Current and maps the replies onto bindable view-model
 * collections: watch lists, news lists, per-field drill-down rows, five-level ask/bid ladders,
 * tick-by-tick trade history, intraday trend points, daily candles and security search results.
 * Each fetch method builds or receives a field list, awaits one DataCenter request, wraps the raw
 * reply in a matching ReplyData parser and copies the parsed values into model objects. Several
 * methods first call PrevDataRequestAsync so each row can carry the previous close for comparison.
 * Most methods log an exception and return whatever they built so far, while FetchTradingTrendData
 * rethrows it wrapped. PreBidCountUp is static state that FetchTradingHistoryData reseeds and
 * updates row by row.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia;
using Avalonia.Controls;
using System.IO;
using Avalonia.Layout;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using Privotec.Core.Common;

namespace DrabeTia.Mvvm.Helpers
{
    /// <summary>
    /// Every member is static, so callers use FetchHelper directly and share its static fields
    /// across all calls.
    /// </summary>
    internal class FetchHelper
    {
        /// <summary>
        /// Field list for the previous-close pre-request; passing it to PrevDataRequestAsync asks
        /// the server for prev_close only.
        /// </summary>
        private static List<QuoteField> IDataQuoteFields = new List<QuoteField>() { QuoteFields.prev_close };

        /// <summary>
        /// Public static lists of push jobs, one per view by name; being static, the same list
        /// instances are shared by every caller for the life of the process.
        /// </summary>
        public static List<DataPushJob> WatchListPushjobs = new List<DataPushJob>();
        public static List<DataPushJob> WatchSecurityPushjobs = new List<DataPushJob>();
        public static List<DataPushJob> BriefBoardPushjobs = new List<DataPushJob>();
        public static List<DataPushJob> WatchListPanelPushjobs = new List<DataPushJob>();
        public static List<DataPushJob> AskBidPushjobs = new List<DataPushJob>();

        //每一行是price和count对应的id
        public static Dictionary<Field, Field> DicPriceIdToCountId = new Dictionary<Field, Field>() {
            {  QuoteFields.bid_price_1,QuoteFields.bid_count_1},
            {  QuoteFields.ask_price_1,QuoteFields.ask_count_1},
            {  QuoteFields.bid_price_2,QuoteFields.bid_count_2},
            {  QuoteFields.ask_price_2,QuoteFields.ask_count_2},
            {  QuoteFields.bid_price_3,QuoteFields.bid_count_3},
            {  QuoteFields.ask_price_3,QuoteFields.ask_count_3},
            {  QuoteFields.bid_price_4,QuoteFields.bid_count_4},
            {  QuoteFields.ask_price_4,QuoteFields.ask_count_4},
            {  QuoteFields.bid_price_5,QuoteFields.bid_count_5},
            {  QuoteFields.ask_price_5,QuoteFields.ask_count_5}
        };

        /// <summary>
        /// Running cumulative transaction count carried from one trade-history row to the next, so
        /// each row's TradingCount is a difference. Static, so it is shared by all calls;
        /// FetchTradingHistoryData reseeds it from the first record of each reply before use.
        /// </summary>
        public static double PreBidCountUp = 0;

        /// <summary>
        /// Further shared static push-job lists, for the trade history and trend views by name.
        /// </summary>
        public static List<DataPushJob> TradeHistoryPushjobs = new List<DataPushJob>();
        public static List<DataPushJob> TradeTrendPushjobs = new List<DataPushJob>();
        /// <summary>
        /// Requests only the given fields for one security and wraps the reply in RealtimeReplyData
        /// for that single security; callers check that data contains the security before reading
        /// prev_close from it.
        /// </summary>
        static async Task<RealtimeReplyData> PrevDataRequestAsync(Security security, List<QuoteField> QuoteFields)
        {
            var rsp_v2 = await DataCenter.Current.RequestRealtimeV2(security, QuoteFields);
            var result = new RealtimeReplyData(rsp_v2, new List<Security>() { security }, QuoteFields);
            return result;
        }
        /// <summary>
        /// 获取自选股行情数据
        /// </summary>
        /// <param name="securities"></param>
        /// <returns></returns>
        internal static async Task<ObservableCollection<WatchSecurity>> FetchWatchListData(List<Security> securities)
        {
            // Created before the try, so a failure partway through returns the rows already added
            // rather than null.
            var watchList = new ObservableCollection<WatchSecurity>();
            try
            {
                // All five fields go in one batched request for every security; the loop below
                // reads each of them by indexer, so a field dropped here must also be dropped
                // there.
                var fieldList = new List<QuoteField>();
                fieldList.Add(QuoteFields.security_name);
                fieldList.Add(QuoteFields.latest);
                fieldList.Add(QuoteFields.prev_close);
                fieldList.Add(QuoteFields.rise_percentage);
                fieldList.Add(QuoteFields.rise_amount);
                var rsp_v2 = await DataCenter.Current.RequestRealtimeV2(securities, fieldList);
                var result = new RealtimeReplyData(rsp_v2, securities, fieldList);
                // One WatchSecurity per security in the parsed reply, in the reply's enumeration
                // order rather than the order of the securities argument.
                foreach (var s in result.data)
                {
                    double latest = s.Value[QuoteFields.latest].ValueAsDouble();
                    double prevClose = s.Value[QuoteFields.prev_close].ValueAsDouble();
                    double riseamount = s.Value[QuoteFields.rise_amount].ValueAsDouble();
                    double risepercentage = s.Value[QuoteFields.rise_percentage].ValueAsDouble();

                    // Decimal places for this code, so Latest and Rise are built as Price values
                    // with that precision; RisePercentage and PrevClose stay plain doubles.
                    uint decimaldigit = collection_profile.GetCodeDecimal(s.Key);

                    var security = new WatchSecurity()
                    {
                        Code = s.Key.Code.ToString(),
                        Latest = new Price(latest, decimaldigit),
                        Name = s.Value[QuoteFields.security_name].ValueAsString(),
                        RisePercentage = risepercentage,
                        Rise = new Price(riseamount, decimaldigit),
                        PrevClose = prevClose,
                        Security = s.Key,
                    };
                    watchList.Add(security);
                }
            }
            catch (Exception exp)
            {
                // Only the stack trace is logged; the caller still receives the partially filled
                // collection.
                Privotec.Core.Protocols.Logger.Info(exp.StackTrace, true);
            }
            return watchList;
        }


        /// <summary>
        /// Loads the info list of the given type for one security, maps each item onto NewsInfo
        /// with TypeName set to the enum value's name, and returns the list newest Date first.
        /// </summary>
        internal static async Task<ObservableCollection<NewsInfo>> FetchNewsInfoListData(Security security,InfoType infoType)
        {List<NewsInfo> newsInfoList = new List<NewsInfo>();
            try
            {
                var rsp_v2 = await DataCenter.Current.RequestSecurityInfoListV2(security, infoType);
                var result = new InfoReplyData(rsp_v2);
                foreach (var s in result.data)
                {
                    NewsInfo info = new NewsInfo
                    {
                        TypeName = infoType.ToString(),
                        ID = s.id,
                        Summary = s.summary,
                        Date = s.time,
                        Time = s.ctime,
                        Title = s.title,
                        URL = s.url,
                    };
                    newsInfoList.Add(info);
                }
            }
            catch (Exception exp)
            {
                Privotec.Core.Protocols.Logger.Info(exp.StackTrace, true);
            }

            // Sorting happens after the try, so a partial list left by a failure is still ordered
            // by Date descending; OrderByDescending is stable, so items with equal dates keep
            // reply order.
            return new ObservableCollection<NewsInfo>(newsInfoList.OrderByDescending(info => info.Date));
        }

        /// <summary>
        /// 获取批量证券的下钻数据
        /// </summary>
        /// <param name="security"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        internal static async Task<ObservableCollection<SecurityWatchData>> FetchWatchSecurityData(
            Security security, IEnumerable<QuoteField> fields)
        {
            // The prev-close pre-request sits outside the try, so its failure reaches the caller
            // instead of being logged.
            var prevResult = await PrevDataRequestAsync(security, FetchHelper.IDataQuoteFields);
            // Stays NaN when the pre-request has no entry for the security, so rows still get a
            // PrevClose value.
            double prevclose = double.NaN;
            var securityWatchDataList = new ObservableCollection<SecurityWatchData>();
            try
            {
                if (prevResult.data.ContainsKey(security))
                {
                    var dic = prevResult.data[security];
                    prevclose = dic[QuoteFields.prev_close].ValueAsDouble();
                }

                var rsp = await DataCenter.Current.RequestRealtimeV2(security, fields);
                var result = new RealtimeReplyData(rsp, fields.ToList());

                // One row per requested field, in field order, whether or not the reply has a
                // value for it; a present field whose value is null also falls back to the
                // placeholder "--" through the ?? in the else branch.
                foreach (var field in fields)
                {
                    if (result.data[security].ContainsKey(field))
                    {
                        // PE (TTM) is converted to a double and NaN is replaced by -1, so this row
                        // always carries a number; e.g. NaN becomes -1 while 12.3 stays 12.3.
                        if (field.Equals(QuoteFields.price_earnings_ttm))
                        {
                            var value = result.data[security].GetValueOrDefault<Field, object>(field).ValueAsDouble();
                            securityWatchDataList.Add(new SecurityWatchData()
                            {
                                FieldInfo = field,
                                FieldValue = double.IsNaN(value) ? -1D : value,
                                PrevClose = prevclose,
                                Security = security,
                            });
                        }
                        else
                            securityWatchDataList.Add(new SecurityWatchData()
                            {
                                FieldInfo = field,
                                FieldValue = result.data[security].GetValueOrDefault<Field, object>(field) ?? "--",
                                PrevClose = prevclose,
                                Security = security,
                            });
                    }
                    else
                    {
                        // Fields missing from the reply still get a row with "--", so a run
                        // without exceptions yields exactly one row per requested field.
                        securityWatchDataList.Add(new SecurityWatchData()
                        {
                            FieldInfo = field,
                            FieldValue = "--",
                            PrevClose = prevclose,
                            Security = security,
                        });
                    }
                }
            }
            catch (Exception exp)
            {
                Privotec.Core.Protocols.Logger.Info(exp.StackTrace, true);
            }
            return securityWatchDataList;
        }

        /// <summary>
        /// 获取自选股面板的行情数据
        /// </summary>
        /// <param name="securityList"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        internal static async Task<ObservableCollection<WatchListData>> FetchWatchListPanelData(
            List<Security> securityList, IEnumerable<DataField> fields)
        {
            // Returned even on failure, holding the WatchListData built before the exception.
            var securityWatchDataList = new ObservableCollection<WatchListData>();
            try
            {
                // The DataField list is projected to QuoteField twice, once for the request and
                // once for the parser, and the two projections are identical so the parser reads
                // back exactly the requested fields.
                var rsps = await DataCenter.Current.RequestRealtimeV2(securityList, fields.Select(f => (QuoteField)f.Field));
                var result = new RealtimeReplyData(rsps, securityList, fields.Select(f => (QuoteField)f.Field).ToList());
                // One WatchListData per security the reply contains; a requested security absent
                // from the reply produces no entry.
                foreach (var security in result.data.Keys)
                {
                    WatchListData watchListData = new WatchListData()
                    {
                        Security = security,
                        WatchDataList = new ObservableCollection<SecurityWatchData>(),
                    };
                    // Per security, one SecurityWatchData per requested field in field order; a
                    // field absent from the reply leaves FieldValue, TextAlignment and PrevClose
                    // at their defaults.
                    foreach (var field in fields)
                    {
                        SecurityWatchData watchData = new SecurityWatchData()
                        {
                            FieldInfo = field.Field,
                            Security = security,
                        };
                        if (result.data[security].ContainsKey(field.Field))
                        {
                            watchData.FieldValue = result.data[security][field.Field];
                            watchData.TextAlignment = field.TextAlignment;
                            // Previous close comes from the same batched reply, not a separate
                            // request, and is read again for every present field of the security.
                            watchData.PrevClose = result.data[security][QuoteFields.prev_close].ValueAsDouble();
                        }
                        watchListData.WatchDataList.Add(watchData);

                    }
                    securityWatchDataList.Add(watchListData);
                }
            }
            catch (Exception exp)
            {
                Privotec.Core.Protocols.Logger.Info(exp.StackTrace, true);
            }
            return securityWatchDataList;
        }

        /// <summary>
        /// 获取买卖盘数据
        /// </summary>
        /// <param name="security"></param>
        /// <param name="fieldList"></param>
        /// <returns></returns>
        internal static async Task<Tuple<ObservableCollection<QuoteAskBidData>, ObservableCollection<QuoteAskBidData>>> FetchSecurityAskBidData(
            Security security, List<QuoteField> fieldList)
        {
            // As in the other detail fetchers, the prev-close request is awaited before the try,
            // so only later failures are caught and logged.
            var prevResult = await PrevDataRequestAsync(security, FetchHelper.IDataQuoteFields);
            double prevclose = double.NaN;
            var askDataList = new ObservableCollection<QuoteAskBidData>();
            var bidDataList = new ObservableCollection<QuoteAskBidData>();

            // Decimal places looked up once, before the try, and shared by all ten Price objects.
            var decimaldigit = collection_profile.GetCodeDecimal(security);

            try
            {
                if (prevResult.data.ContainsKey(security))
                {
                    var dic = prevResult.data[security];
                    prevclose = dic[QuoteFields.prev_close].ValueAsDouble();
                }

                var rsp = await DataCenter.Current.RequestRealtimeV2(security, fieldList);
                // Parsed without a security or field list; the lookup below goes straight to this
                // security's values.
                var result = new RealtimeReplyData(rsp);

                var data = result.data[security];
                // The ask side is added from level 5 down to level 1 and the bid side from level 1
                // up to level 5, so listing asks above bids places both level-1 entries next to
                // each other. At each level Amount is price times count, e.g. price 10.5 with
                // count 200 gives 2100.
                askDataList.Add(new QuoteAskBidData()
                {
                    Index = 5,
                    Price = new Price(data.GetValueOrDefault(QuoteFields.ask_price_5).ValueAsDouble(), decimaldigit),
                    Count = data.GetValueOrDefault(QuoteFields.ask_count_5).ValueAsDouble(),
                    Amount = data.GetValueOrDefault(QuoteFields.ask_price_5).ValueAsDouble() * data.GetValueOrDefault(QuoteFields.ask_count_5).ValueAsDouble(),
                    PrevClose = prevclose,
                    FieldInfo = QuoteFields.ask_price_5
                });
                askDataList.Add(new QuoteAskBidData()
                {
                    Index = 4,
                    Price = new Price(data.GetValueOrDefault(QuoteFields.ask_price_4).ValueAsDouble(), decimaldigit),
                    Count = data.GetValueOrDefault(QuoteFields.ask_count_4).ValueAsDouble(),
                    Amount = data.GetValueOrDefault(QuoteFields.ask_price_4).ValueAsDouble() * data.GetValueOrDefault(QuoteFields.ask_count_4).ValueAsDouble(),
                    PrevClose = prevclose,
                    FieldInfo = QuoteFields.ask_price_4
                });
                askDataList.Add(new QuoteAskBidData()
                {
                    Index = 3,
                    Price = new Price(data.GetValueOrDefault(QuoteFields.ask_price_3).ValueAsDouble(), decimaldigit),
                    Count = data.GetValueOrDefault(QuoteFields.ask_count_3).ValueAsDouble(),
                    Amount = data.GetValueOrDefault(QuoteFields.ask_price_3).ValueAsDouble() * data.GetValueOrDefault(QuoteFields.ask_count_3).ValueAsDouble(),
                    PrevClose = prevclose,
                    FieldInfo = QuoteFields.ask_price_3
                });
                askDataList.Add(new QuoteAskBidData()
                {
                    Index = 2,
                    Price = new Price(data.GetValueOrDefault(QuoteFields.ask_price_2).ValueAsDouble(), decimaldigit),
                    Count = data.GetValueOrDefault(QuoteFields.ask_count_2).ValueAsDouble(),
                    Amount = data.GetValueOrDefault(QuoteFields.ask_price_2).ValueAsDouble() * data.GetValueOrDefault(QuoteFields.ask_count_2).ValueAsDouble(),
                    PrevClose = prevclose,
                    FieldInfo = QuoteFields.ask_price_2
                });
                askDataList.Add(new QuoteAskBidData()
                {
                    Index = 1,
                    Price = new Price(data.GetValueOrDefault(QuoteFields.ask_price_1).ValueAsDouble(), decimaldigit),
                    Count = data.GetValueOrDefault(QuoteFields.ask_count_1).ValueAsDouble(),
                    Amount = data.GetValueOrDefault(QuoteFields.ask_price_1).ValueAsDouble() * data.GetValueOrDefault(QuoteFields.ask_count_1).ValueAsDouble(),
                    PrevClose = prevclose,
                    FieldInfo = QuoteFields.ask_price_1
                });

                // Each entry's FieldInfo is its price field, which DicPriceIdToCountId maps to the
                // matching count field.
                bidDataList.Add(new QuoteAskBidData()
                {
                    Index = 1,
                    Price = new Price(data.GetValueOrDefault(QuoteFields.bid_price_1).ValueAsDouble(), decimaldigit),
                    Count = data.GetValueOrDefault(QuoteFields.bid_count_1).ValueAsDouble(),
                    Amount = data.GetValueOrDefault(QuoteFields.bid_price_1).ValueAsDouble() * data.GetValueOrDefault(QuoteFields.bid_count_1).ValueAsDouble(),
                    PrevClose = prevclose,
                    FieldInfo = QuoteFields.bid_price_1
                });
                bidDataList.Add(new QuoteAskBidData()
                {
                    Index = 2,
                    Price = new Price(data.GetValueOrDefault(QuoteFields.bid_price_2).ValueAsDouble(), decimaldigit),
                    Count = data.GetValueOrDefault(QuoteFields.bid_count_2).ValueAsDouble(),
                    Amount = data.GetValueOrDefault(QuoteFields.bid_price_2).ValueAsDouble() * data.GetValueOrDefault(QuoteFields.bid_count_2).ValueAsDouble(),
                    PrevClose = prevclose,
                    FieldInfo = QuoteFields.bid_price_2
                });
                bidDataList.Add(new QuoteAskBidData()
                {
                    Index = 3,
                    Price = new Price(data.GetValueOrDefault(QuoteFields.bid_price_3).ValueAsDouble(), decimaldigit),
                    Count = data.GetValueOrDefault(QuoteFields.bid_count_3).ValueAsDouble(),
                    Amount = data.GetValueOrDefault(QuoteFields.bid_price_3).ValueAsDouble() * data.GetValueOrDefault(QuoteFields.bid_count_3).ValueAsDouble(),
                    PrevClose = prevclose,
                    FieldInfo = QuoteFields.bid_price_3
                });
                bidDataList.Add(new QuoteAskBidData()
                {
                    Index = 4,
                    Price = new Price(data.GetValueOrDefault(QuoteFields.bid_price_4).ValueAsDouble(), decimaldigit),
                    Count = data.GetValueOrDefault(QuoteFields.bid_count_4).ValueAsDouble(),
                    Amount = data.GetValueOrDefault(QuoteFields.bid_price_4).ValueAsDouble() * data.GetValueOrDefault(QuoteFields.bid_count_4).ValueAsDouble(),
                    PrevClose = prevclose,
                    FieldInfo = QuoteFields.bid_price_4
                });
                bidDataList.Add(new QuoteAskBidData()
                {
                    Index = 5,
                    Price = new Price(data.GetValueOrDefault(QuoteFields.bid_price_5).ValueAsDouble(), decimaldigit),
                    Count = data.GetValueOrDefault(QuoteFields.bid_count_5).ValueAsDouble(),
                    Amount = data.GetValueOrDefault(QuoteFields.bid_price_5).ValueAsDouble() * data.GetValueOrDefault(QuoteFields.bid_count_5).ValueAsDouble(),
                    PrevClose = prevclose,
                    FieldInfo = QuoteFields.bid_price_5
                });
                // For Hong Kong markets Count and Amount of every level are multiplied by 100
                // after the ladder is built, e.g. count 200 at price 10.5 becomes 20000 with
                // amount 210000; this runs inside the try, so it is skipped when an earlier step
                // threw.
                if (security.Market.IsOneOfHongkong())
                {
                    askDataList.ToList().ForEach(item => { item.Count *= 100; item.Amount *= 100; });
                    bidDataList.ToList().ForEach(item => { item.Count *= 100; item.Amount *= 100; });
                }
            }
            catch (Exception exp)
            {
                Privotec.Core.Protocols.Logger.Info(exp.StackTrace, true);
            }
            // Ask list first, bid list second.
            return Tuple.Create(askDataList, bidDataList);
        }

        /// <summary>
        /// 获取最新交易数据
        /// </summary>
        /// <param name="security"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        internal async static Task<ObservableCollection<QuoteTradingHistoryData>> FetchTradingHistoryData(Security security, List<QuoteField> fields, bool isShowTradingCount = true)
        {
            var tradingHistoryDataList = new ObservableCollection<QuoteTradingHistoryData>();
            // Logs the security on every call, before any request.
            Privotec.Core.Protocols.Logger.Info("*********security=" + security.ToString() + "*******", true);
            // Awaited outside the try, so a failed prev-close request propagates instead of being
            // logged.
            var prevResult = await PrevDataRequestAsync(security, FetchHelper.IDataQuoteFields);
            double prevclose = double.NaN;

            try
            {
                if (prevResult.data.ContainsKey(security))
                {
                    var dic = prevResult.data[security];
                    prevclose = dic[QuoteFields.prev_close].ValueAsDouble();
                }
                // Start and count are passed as 0, and the reply is parsed with isAddPreIfHistory
                // set to false.
                var rsp = await DataCenter.Current.RequestTradeHistoryV2(security, 0, 0, fields);
                var result = new TradeHistoryReplyData(rsp, isAddPreIfHistory: false);
                if (result.data.Count > 0)
                {

                    // Seeding PreBidCountUp with the first record's count makes the first row's
                    // TradingCount zero plus its QZXCCBHL value, and every later row the
                    // difference from the row before.
                    var dataFirst = result.data.FirstOrDefault();
                    double firstCountValue = dataFirst.values[QuoteFields.transaction_count].ValueAsDouble();
                    PreBidCountUp = firstCountValue;
                    uint decimaldigit = collection_profile.GetCodeDecimal(security);
                    foreach (var item in result.data)
                    {
                        double BidCount = item.values[QuoteFields.transaction_count].ValueAsDouble();
                        // Rows whose count is NaN are skipped entirely and do not move
                        // PreBidCountUp.
                        if (double.IsNaN(BidCount))
                        {
                            continue;
                        }
                        // Both default to 0; QZXCCBHL is read only when volclass is present and
                        // equals 16, 17 or 21.
                        int vloClass = 0, TradingQZXCCBHL = 0;
                        if (item.values.TryGetValue(QuoteFields.volclass, out var volClassValue))
                        {
                            vloClass = volClassValue.ValueAsInt32();
                            if (vloClass == 16 || vloClass == 17 || vloClass == 21)
                            {
                                if (item.values.TryGetValue(QuoteFields.QZXCCBHL, out var tradingQZXCCBHLValue))
                                {
                                    TradingQZXCCBHL = tradingQZXCCBHLValue.ValueAsInt32();
                                }
                            }
                        }
                        // double.MinValue is replaced by the running value, so TradingCount for
                        // that row reduces to TradingQZXCCBHL alone.
                        if (BidCount == double.MinValue)
                        {
                            BidCount = PreBidCountUp;
                        }
                        // Example: counts 100, 105, 110 with QZXCCBHL 0, 2, 0 give TradingCount 0,
                        // then 7 (105 - 100 + 2), then 3 (110 - 107), as PreBidCountUp moves
                        // through 100, 107 and 110. TradingVolume is stored as a string and holds
                        // NaN when latest_transaction_volume is missing.
                        tradingHistoryDataList.Add(new QuoteTradingHistoryData()
                        {
                            TradingTime = item.date_time,
                            TradingPrice = new Price(item.values[QuoteFields.latest].ValueAsDouble(), decimaldigit),
                            TradingVolume = (item.values.TryGetValue(QuoteFields.latest_transaction_volume, out var volume) ? item.values[QuoteFields.latest_transaction_volume].ValueAsDouble() : double.NaN).ToString(),
                            TradingCount = BidCount - PreBidCountUp + TradingQZXCCBHL,
                            TradingVolclass = vloClass,
                            PrevClose = prevclose,
                            IsShowTradingCount = isShowTradingCount
                        });
                        // The running value includes QZXCCBHL, so the next row subtracts it rather
                        // than counting it again.
                        PreBidCountUp = BidCount + TradingQZXCCBHL;
                    }

                    // Hong Kong volumes are parsed back from the stored strings, multiplied by 100
                    // and stored as strings again; this applies only when the reply had records.
                    if (security.Market.IsOneOfHongkong())
                    {
                        tradingHistoryDataList.ToList().ForEach(item => item.TradingVolume = (double.Parse(item.TradingVolume) * 100).ToString());
                    }
                }
                else
                {
                    // An empty reply is only logged, and the empty collection is returned.
                    Privotec.Core.Protocols.Logger.Info("FetchTradingHistoryData result.data.Coun为0", true);
                }
            }
            catch (Exception exp)
            {
                Privotec.Core.Protocols.Logger.Info("FetchTradingHistoryData Failed " + exp.StackTrace, true);
            }
            return tradingHistoryDataList;
        }
        //获取指定证券的时区转换参数
        public static ConvertTimeArg GetTimeConvertArg(Security security)
        {
            // The source time zone and daylight flag come from PublicDictionary for the security,
            // the target zone and daylight flag from collection_profile; FetchTradingTrendData
            // passes the result to TrendReplyData to convert point times.
            ConvertTimeArg args = new ConvertTimeArg();
            args.TimeZone = PublicDictionary.instance.get_time_zone(security);
            args.IsDayLight = PublicDictionary.instance.get_time_daylights(security);
            args.TimeZoneConvert = collection_profile.GetTimeZone();
            args.IsDayLightConvert = collection_profile.GetIsDaylights();
            return args;
        }

        /// <summary>
        /// 获取最近交易趋势数据
        /// </summary>
        /// <param name="security"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        internal async static Task<TradingTrendData> FetchTradingTrendData(SecurityBase security, IEnumerable<QuoteField> fields)
        {
            // Fills the caller's PrevClose when it is missing, then turns the trend reply into
            // TradingTrendData holding per-point data plus the price range and largest per-point
            // volume.
            TradingTrendData results = new TradingTrendData();

            // The trend request runs before the try, so its failure propagates unwrapped, while
            // later failures come back wrapped.
            var rsp = await DataCenter.Current.RequestTrendV2(security.Security, "0", fields);
            try
            {
                // double.Equals treats NaN as equal to NaN, unlike ==, so this detects a missing
                // previous close; the fetched value is written back onto the caller's
                // SecurityBase.
                if (security.PrevClose.Equals(double.NaN))
                {
                    var prevResult = await PrevDataRequestAsync(security.Security, FetchHelper.IDataQuoteFields);
                    if (prevResult.data.ContainsKey(security.Security))
                    {
                        var dic = prevResult.data[security.Security];
                        security.PrevClose = dic[QuoteFields.prev_close].ValueAsDouble();
                    }
                }

                var result = new TrendReplyData(rsp, GetTimeConvertArg(security.Security));
                results.PointDatas = new Dictionary<DateTime, SecurityPointData>();
                int index = 0;//记录下标
                // Amount and volume in the reply are cumulative, so the previous point's totals
                // are kept to turn them into per-point increments; preLatest starts as NaN so the
                // first point uses its own latest price as TradingPreLatest.
                double preVolume = 0, preAmount = 0, preLatest = double.NaN;
                foreach (var item in result.data)
                {
                    // Example: cumulative volumes 5000 then 8000 give TradingVolume 50 then 30
                    // after the division by 100, while amounts are differenced without division;
                    // TradingSumAmount and TradingSumVolume keep the raw totals.
                    var pointData = new SecurityPointData()
                    {
                        Index = index,
                        TradingTime = item.date_time,
                        TradingLatest = item.field_values[QuoteFields.latest].ValueAsDouble(),
                        TradingPreLatest = double.IsNaN(preLatest) ? item.field_values[QuoteFields.latest].ValueAsDouble() : preLatest,
                        TradingAmount = item.field_values[QuoteFields.transaction_amount].ValueAsDouble() - preAmount,//成交额
                        TradingVolume = (item.field_values[QuoteFields.transaction_volume].ValueAsDouble() - preVolume) / 100,//分时量
                        TradingAverage = item.field_values[QuoteFields.average_price].ValueAsDouble(),
                        TradingPreClose = security.PrevClose,
                        TradingSumAmount = item.field_values[QuoteFields.transaction_amount].ValueAsDouble(),
                        TradingSumVolume = item.field_values[QuoteFields.transaction_volume].ValueAsDouble(),
                    };

                    preAmount = item.field_values[QuoteFields.transaction_amount].ValueAsDouble();
                    preVolume = item.field_values[QuoteFields.transaction_volume].ValueAsDouble();
                    preLatest = pointData.TradingLatest;
                    index++;
                    results.PrevClose = security.PrevClose;
                    // Keyed by TradingTime, so two points with the same time make Add throw, which
                    // surfaces as the wrapped exception below.
                    results.PointDatas.Add(pointData.TradingTime, pointData);
                    // For securities in the index list the range is bounded by the latest price
                    // alone; others use both average and latest, e.g. latest 10.2 with average
                    // 10.0 contribute a minimum of 10.0 and a maximum of 10.2.
                    bool isIndex = Security.GetSecurityIndexList().Contains(security.Security);
                    double minPrice = isIndex ? pointData.TradingLatest : Math.Min(pointData.TradingAverage,
              pointData.TradingLatest);
                    double maxPrice = isIndex ? pointData.TradingLatest : Math.Max(pointData.TradingAverage,
                        pointData.TradingLatest);
                    if (results.MaxPrice < maxPrice)
                        results.MaxPrice = maxPrice;
                    if (results.MinPrice > minPrice)
                        results.MinPrice = minPrice;
                    // MaxVolume tracks the largest per-point increment, already divided by 100,
                    // not the cumulative total.
                    if (results.MaxVolume < pointData.TradingVolume)
                        results.MaxVolume = pointData.TradingVolume;
                }
            }
            catch (Exception exp)
            {
                // Unlike the other fetchers this rethrows, with the original exception kept as the
                // inner exception.
                throw new Exception("FetchTradingTrendData Failed.", exp);
            }
            return results;
        }

        /// <summary>
        /// 获取最近交易kline数据
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        internal async static Task<TradingKLineData> FetchTradingKLineData(SecurityBase security)
        {
            // Eight fields per candle, each read by indexer in the loop below.
            List<QuoteField> fields = new List<QuoteField>() { QuoteFields.low, QuoteFields.high, QuoteFields.transaction_volume, QuoteFields.open, QuoteFields.close, QuoteFields.prev_close, QuoteFields.transaction_amount, QuoteFields.turnover_rate };

            TradingKLineData results = new TradingKLineData();
            try
            {

                // Requests 178 daily candles from "0" with RightStatus.QFQ and volume not
                // excluded, then parses them by day period.
                var rsp = await DataCenter.Current.RequestCandleV2(security.Security, Periods.day, 178, "0", fields, new RightArgs() { Status = RightStatus.QFQ, IsVolumeExclude = false });
                var result = new CandleReplyDataV2(rsp, period: Periods.day);

                results.KLineDatas = new List<SecurityKLineData>();
                // Periods has 180 slots while index starts at 1, so slot 0 stays default and a
                // full reply of 178 candles fills slots 1 through 178; Index on each
                // SecurityKLineData matches its slot.
                results.Periods = new DateTime[180];
                int index = 1;//记录下标
                foreach (var item in result.data)
                {

                    // date_time arrives as a yyyymmdd number: dividing by 10000 gives the year,
                    // the middle two digits give the month and the last two the day.
                    int datetime = (int)item[QuoteFields.date_time].ValueAsDouble();

                    DateTime dt = new DateTime(datetime / 10000, (datetime % 10000) / 100, (datetime % 100));
                    results.Periods[index] = dt;
                    var kLineData = new SecurityKLineData()
                    {
                        Index = index,
                        TradingDateTime = dt,
                        TradingClose = item[QuoteFields.close].ValueAsDouble(),
                        TradingOpen = item[QuoteFields.open].ValueAsDouble(),
                        TradingVolume = item[QuoteFields.transaction_volume].ValueAsDouble() / 100,
                        TradingVolumeAmount = item[QuoteFields.transaction_amount].ValueAsDouble(),
                        TradingHigh = item[QuoteFields.high].ValueAsDouble(),
                        TradingLow = item[QuoteFields.low].ValueAsDouble(),
                        TradingPrevClose = item[QuoteFields.prev_close].ValueAsDouble(),
                        TradingTurnoverRate = item[QuoteFields.turnover_rate].ValueAsDouble()
                    };
                    results.KLineDatas.Add(kLineData);
                    // Price extremes come from each candle's high and low, and MaxVolume from its
                    // volume after the division by 100.
                    if (results.MaxPrice < kLineData.TradingHigh)
                        results.MaxPrice = kLineData.TradingHigh;
                    if (results.MinPrice > kLineData.TradingLow)
                        results.MinPrice = kLineData.TradingLow;
                    if (results.MaxVolume < kLineData.TradingVolume)
                        results.MaxVolume = kLineData.TradingVolume;
                    index++;
                }
            }
            catch (Exception exp)
            {
                // Failures are logged and the partially filled result is returned.
                Logger.Info(exp.StackTrace, true);
            }
            return results;
        }
        /// <summary>
        /// Sends the search text as a securities query and returns one Security per match, built
        /// from its market string and code in reply order.
        /// </summary>
        internal async static Task<ObservableCollection<Security>> FetchElfKeyboardData(string SearchContent)
        {
            var tradingHistoryDataList = new ObservableCollection<Security>();
            try
            {
                var Result = await DataCenter.Current.RequestQuerySecuritiesV2(SearchContent);

                new CodeListReplyData(Result).data.ForEach(it =>
                {
                    tradingHistoryDataList.Add(new Security(it.market_str, it.code));
                });

            }
            catch (Exception exp)
            {
                // On failure the log gets the stack trace and the caller gets the matches added so
                // far.
                Logger.Info(exp.StackTrace, true);
            }
            return tradingHistoryDataList;
        }
    }
}
