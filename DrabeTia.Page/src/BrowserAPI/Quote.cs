/*
 * Answers the Quote.* calls of embedded web pages (stock picking, news, sign-up) from the quote
 * servers and the main window. A page names securities as {"stocklist":"600000|000001",
 * "marketlist":"17|33"} (markets by their old numeric id or by id, as Util.addStockToBlock takes
 * them) and fields by their QuoteFields names. A call the page makes wrongly gets false or an
 * empty answer, never an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Threading;
using CefNet.Avalonia.PrivotecCef;
using DrabeTia.Page.Controller;
using DrabeTia.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk;

namespace DrabeTia.Page.BrowserAPI
{
    public class Quote
    {
        /// <summary>The page's result list becomes the quote page's list (问财), showing the security
        /// named by "code", else the first, on the quote page.</summary>
        public static async Task<object> SyncStockList(object pInstance, object[] objParams, int paramCount)
        {
            var securities = SecuritiesOf(objParams);
            if (securities.Count == 0)
                return false;
            var code = (Arg(objParams) as JObject)?.Value<string>("code");
            Show(securities, securities.FirstOrDefault(s => s.Code.ToString() == code) ?? securities[0]);
            return true;
        }

        /// <summary>A page that signed the user in by SMS or QR code hands the account
        /// ({"account","passwd","expiretime"}) to the browser's login handler.</summary>
        public static Task<object> SmsOrqrCodeLogin(object pInstance, object[] objParams, int paramCount)
        {
            var info = Arg(objParams) as JObject;
            var account = info?.Value<string>("account");
            if (pInstance is not HxCefBrowser browser || browser.cefLoginHandler is null || string.IsNullOrEmpty(account))
                return Task.FromResult<object>(false);
            browser.cefLoginHandler(account, info.Value<string>("passwd"), info.Value<string>("expiretime"), browser);
            return Task.FromResult<object>(true);
        }

        /// <summary>An account a page signed up ({"account","passwd","expiretime"}) becomes the remembered
        /// user, and the client restarts to log in with it; without one (Util.restartClient) it restarts.</summary>
        public static Task<object> SetNewuserInfo(object pInstance, object[] objParams)
        {
            if (Arg(objParams) is JObject info && !string.IsNullOrEmpty(info.Value<string>("account")))
            {
                UserDataService.UserRecordHistory.SetActiveUser(new UserRecord
                {
                    InputedUserName = info.Value<string>("account"),
                    SavedPassword = info.Value<string>("passwd") ?? string.Empty,
                    ExpireTimestamp = info.Value<string>("expiretime") ?? string.Empty,
                    IsPasswordSaved = true,
                    IsOAuthLogin = true,
                });
                UserDataService.UserRecordHistory.Save(UserDataService.UserHistoryPath);
            }
            Dispatcher.UIThread.Post(() => ApplicationHelpers.StartNewProcess(() =>
            {
                MainController.Instance.Close();
                MainController.Instance.Closed(true);
            }));
            return Task.FromResult<object>(true);
        }

        /// <summary>Adds the securities to the watch list.</summary>
        public static Task<object> SetSelfStock(object pInstance, object[] objParams, int paramCount)
        {
            var securities = SecuritiesOf(objParams);
            foreach (var security in securities)
                MainController.Instance.AddStock(security);
            return Task.FromResult<object>(securities.Count > 0);
        }

        /// <summary>The fields of the securities now, as JSON: {"600000":{"latest":10.5,…},…}.</summary>
        public static Task<object> GetData(object pInstance, object[] objParams, int paramCount)
            => Realtime(SecuritiesOf(objParams), objParams);

        /// <summary>As getData, the securities named by codes alone ({"code":"600000,000001"}), each
        /// in the market where the quote servers find it first.</summary>
        public static async Task<object> GetData2(object pInstance, object[] objParams, int paramCount)
        {
            var codes = ((Arg(objParams) as JObject)?.Value<string>("code") ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries);
            if (codes.Length == 0)
                return string.Empty;
            var found = new SearchLikeSecurityReplyData(await DataCenter.Current.RequestFuzzySecurityV2(codes)).securities;
            return await Realtime(codes.Select(c => found.FirstOrDefault(s => s.Code.ToString() == c)).Where(s => s != null).ToList(), objParams);
        }

        /// <summary>Now by the servers' clock, in Unix seconds.</summary>
        public static Task<object> GetServerTime(object pInstance, object[] objParams, int paramCount)
            => Task.FromResult<object>(new DateTimeOffset(DataCenter.Current.ServerTimeV2).ToUnixTimeSeconds());

        /// <summary>The Shanghai market's trade date (yyyyMMdd).</summary>
        public static async Task<object> GetSHTradeDate(object pInstance, object[] objParams, int paramCount)
            => await TradeDate();

        /// <summary>The Shanghai market's trade day before its trade date (yyyyMMdd), from the index's day candles.</summary>
        public static async Task<object> GetPreSHTradeDate(object pInstance, object[] objParams, int paramCount)
        {
            var today = await TradeDate();
            var candles = new CandleReplyDataV2(await DataCenter.Current.RequestCandleV2(releated_securites.sh_index, Periods.day, 2, today), Periods.day, null);
            return candles.data.Select(c => c[QuoteFields.date_time].ValueAsString()).LastOrDefault(d => string.CompareOrdinal(d, today) < 0) ?? string.Empty;
        }

        /// <summary>Hands the page's argument to the calling browser's page-switch handler.</summary>
        public static Task<object> SwitchPage(object pInstance, object[] objParams, int paramCount)
        {
            if (pInstance is not HxCefBrowser { cefSwitchPageHandler: not null } browser || Arg(objParams) is null)
                return Task.FromResult<object>(false);
            browser.cefSwitchPageHandler(Arg(objParams).ToString());
            return Task.FromResult<object>(true);
        }

        /// <summary>Shows the security of a code (the first the quote servers find) on the quote page.</summary>
        public static async Task<object> SwitchCode(object pInstance, object[] objParams, int paramCount)
        {
            var code = Arg(objParams)?.ToString();
            if (string.IsNullOrWhiteSpace(code))
                return false;
            var security = new SearchLikeSecurityReplyData(await DataCenter.Current.RequestFuzzySecurityV2(new[] { code.Trim() })).securities.FirstOrDefault();
            if (security == null)
                return false;
            Show(new List<Security> { security }, security);
            return true;
        }

        private static object Arg(object[] objParams) => objParams?.Length > 0 ? objParams[0] : null;

        private static List<Security> SecuritiesOf(object[] objParams)
        {
            var json = Arg(objParams) as JObject;
            string[] Split(string key) => (json?.Value<string>(key) ?? string.Empty).Split('|', StringSplitOptions.RemoveEmptyEntries);
            return Split("stocklist").Zip(Split("marketlist"), (code, market) =>
                new Security(int.TryParse(market, out var oldId) ? Market.ParseFromOldID(oldId) : Market.Parse(market), code))
                .Where(s => s.IsGood()).ToList();
        }

        private static async Task<object> Realtime(List<Security> securities, object[] objParams)
        {
            var fields = ((Arg(objParams) as JObject)?["fields"]?.Values<string>() ?? Enumerable.Empty<string>())
                .Select(FieldNames.FieldOf).Where(f => f != null).ToList();
            if (securities.Count == 0 || fields.Count == 0)
                return string.Empty;
            var reply = new RealtimeReplyData(await DataCenter.Current.RequestRealtimeV2(securities, fields), securities, fields);
            var answer = new JObject();
            foreach (var (security, values) in reply.data)
                answer[security.Code.ToString()] = new JObject(values.Select(v => new JProperty(FieldNames.NameOf(v.Key), JToken.FromObject(v.Value))));
            return answer.ToString(Formatting.None);
        }

        private static async Task<string> TradeDate()
        {
            var info = await DataCenter.Current.RequestTodayTimeInfoV2(releated_securites.sh_index);
            return info.IsBad ? string.Empty : (string)info.Data["tradedate"] ?? string.Empty;
        }

        /// <summary>The quote page's sector list shows the securities (问财) with the one given selected, and opens.</summary>
        private static void Show(List<Security> securities, Security selected)
        {
            var list = MainController.Instance.MainViewModel.QuoteViewModel.SecurityListViewModel;
            list.SetWatchList(new SortedCollectionReplyData(securities, securities.Count), Blocks.iWencai, selected);
            list.SelectedIndex = 0;
            MainController.Instance.NavigateTo(EPages.Quote);
        }
    }
}
