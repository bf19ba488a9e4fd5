/*
 * Exposes host functions to the web pages the client embeds. Each method carries a BrowserApi
 * attribute with the dotted name a page calls, and takes the calling instance, the argument array
 * and the argument count. It returns either what a Quote, Util, Passport or External helper
 * returns, or a Task already completed with a fixed value. Most methods pass all three arguments
 * on unchanged, so argument checking is done in those helpers. Two methods first log a line and
 * send a mouse-action event through PrivotecCbas.Current before forwarding. Some names are declared
 * twice in different casing, so both spellings reach the same helper.
 */
using Privotec.Core;
using Privotec.Core.Protocols;
using CefNet.Avalonia.PrivotecCef;
using System.Threading.Tasks;
using Logger = Privotec.Core.Protocols.Logger;
using DrabeTia.Page.Controller;
using Avalonia.Threading;
using Privotec.Cbas;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia;
using CefNet;

namespace DrabeTia.Page.BrowserAPI.PageAPI
{
    public class CommonPageApi : Common
    {
        [BrowserApi("Quote.syncStockList")]
        public object SyncStockList(object pInstance, object[] objParams, int paramCount)
        {
            Logger.Info("iWenCai -> Execute Method SyncStockList - 跳转分时", true);
            // The left-button-down event, tagged with three labels, is sent on every call and
            // before Quote.SyncStockList runs, so it is recorded whatever the helper then returns.
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new[] { "选股", "i问财", "跳转分时" });

            return Quote.SyncStockList(pInstance, objParams, paramCount);
        }

        [BrowserApi("Quote.smsorqrcodeLogin")]
        public object SmsOrqrCodeLogin(object pInstance, object[] objParams, int paramCount)
        {
            return Quote.SmsOrqrCodeLogin(pInstance, objParams, paramCount);
        }

        [BrowserApi("Quote.SetNewuserInfo")]
        public object SetNewuserInfo(object pInstance, object[] objParams, int paramCount)
        {
            // Only the instance and the argument array are passed on; paramCount is not given to
            // this helper.
            return Quote.SetNewuserInfo(pInstance,objParams);
        }

        [BrowserApi("Quote.setSelfStock")]
        public object SetSelfStock(object pInstance, object[] objParams, int paramCount)
        {
            Logger.Info("iWenCai -> Execute Method SetSelfStock - 加自选", true);
            // Sends the same kind of labelled mouse event as SyncStockList, with a different third
            // label, before the call reaches Quote.SetSelfStock.
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new[] { "选股", "i问财", "加自选" });
            return Quote.SetSelfStock(pInstance, objParams, paramCount);
        }

        [BrowserApi("Quote.request")]
        public object QuoteRequest(object pInstance, object[] objParams, int paramCount)
        {
            // Returns a completed task holding a fresh empty object and reads none of the
            // arguments, so a page awaiting this call always gets an empty object back.
            return Task.FromResult(new object());
        }

        [BrowserApi("Quote.getData")]
        public object QuoteGetData(object pInstance, object[] objParams, int paramCount)
        {
            return Quote.GetData(pInstance, objParams, paramCount);
        }


        [BrowserApi("Quote.getData2")]
        public object QuoteGetData2(object pInstance, object[] objParams, int paramCount)
        {
            return Quote.GetData2(pInstance, objParams, paramCount);
        }

        [BrowserApi("Quote.getServerTime")]
        public object QuoteGetServerTime(object pInstance, object[] objParams, int paramCount)
        {
            return Quote.GetServerTime(pInstance, objParams, paramCount);
        }

        [BrowserApi("Quote.getSHTradeDate")]
        public object QuoteGetSHTradeDate(object pInstance, object[] objParams, int paramCount)
        {
            return Quote.GetSHTradeDate(pInstance, objParams, paramCount);
        }

        [BrowserApi("Quote.getPreSHTradeDate")]
        public object QuoteGetPreSHTradeDate(object pInstance, object[] objParams, int paramCount)
        {
            return Quote.GetPreSHTradeDate(pInstance, objParams, paramCount);
        }

        [BrowserApi("Quote.switchPage")]
        public object QuoteSwitchPage(object pInstance, object[] objParams, int paramCount)
        {
            return Quote.SwitchPage(pInstance, objParams, paramCount);
        }

        [BrowserApi("Quote.switchCode")]
        public object QuoteSwitchCode(object pInstance, object[] objParams, int paramCount)
        {
            return Quote.SwitchCode(pInstance, objParams, paramCount);
        }

        [BrowserApi("Util.restartClient")]
        public object restartClient(object pInstance, object[] objParams, int paramCount)
        {
            // Routed to the same helper as Quote.SetNewuserInfo, again without paramCount.
            return Quote.SetNewuserInfo(pInstance, objParams);
        }

        [BrowserApi("Util.addStockToBlock")]
        public object AddStockToBlock(object pInstance, object[] objParams, int paramCount)
        {
            return Util.AddStockToBlock(pInstance, objParams, paramCount);
        }

        /// <summary>
        /// No BrowserApi attribute is declared on this method, so no page-facing name is given for
        /// it here; it only forwards to Util.GetCustomBlockIDByQuery.
        /// </summary>
        public object GetCustomBlockIDByQuery(object pInstance, object[] objParams, int paramCount)
        {
            return Util.GetCustomBlockIDByQuery(pInstance, objParams, paramCount);
        }

        [BrowserApi("Util.getHxVer")]
        public object GetHxVer(object pInstance, object[] objParams, int paramCount)
        {
            return Util.GetHxVer(pInstance, objParams, paramCount);
        }

        [BrowserApi("Util.getHxProduct")]
        public object UtilGetHxProduct(object pInstance, object[] objParams, int paramCount)
        {
            // Answers with the fixed string "8" in a completed task, whatever the arguments.
            return Task.FromResult((object)"8");
        }

        [BrowserApi("Util.openURL2")]
        public object UtilOpenUrl2(object pInstance, object[] objParams, int paramCount)
        {
            return Util.OpenUrl2(pInstance, objParams, paramCount);
        }

        [BrowserApi("Util.openURL")]
        public object UtilOpenUrl(object pInstance, object[] objParams, int paramCount)
        {
            return Util.OpenUrl(pInstance, objParams, paramCount);
        }
        [BrowserApi("Util.isGuestAccount")]
        public object UtilIsGuestAccount(object pInstance, object[] objParams, int paramCount)
        {
            return Util.IsGuestAccount(pInstance, objParams, paramCount);
        }
        [BrowserApi("Util.filterStock")]
        public object UtilFilterStock(object pInstance, object[] objParams, int paramCount)
        {
            return Util.FilterStock(pInstance, objParams, paramCount);
        }

        /// <summary>
        /// Lower-case duplicate of Util.getHxVer, so pages that use either spelling reach
        /// Util.GetHxVer.
        /// </summary>
        [BrowserApi("util.getHxVer")]
        public object utilgetHxVer(object pInstance, object[] objParams, int paramCount)
        {
            return Util.GetHxVer(pInstance, objParams, paramCount);
        }

        [BrowserApi("PrivotecCef.IsPrivotecCef")]
        public object IsPrivotecCef(object pInstance, object[] objParams, int paramCount)
        {
            // Both PrivotecCef probes here answer with a boxed boolean true. PassportPage answers
            // the same names with the string "true", so a page that compares strictly sees a
            // different type depending on which class serves it.
            return Task.FromResult((object)true);
        }

        [BrowserApi("PrivotecCef.IsAsyncObj")]
        public object IsAsyncObj(object pInstance, object[] objParams, int paramCount)
        {
            return Task.FromResult((object)true);
        }

        [BrowserApi("Passport.get")]
        public object PassportGet(object pInstance, object[] objParams, int paramCount)
        {
            return Passport.Get(pInstance, objParams, paramCount);
        }

        [BrowserApi("Passport.selfStocks")]
        public object PassportSelfStocks(object pInstance, object[] objParams, int paramCount)
        {
            var list = MainController.Instance.SelfStock.SelfSecuities;
            // Walks the in-memory self-stock list and builds the text of a bracketed list of
            // quoted codes. For example, codes A and B give (['A','B',]) with a trailing comma.
            var s = "([";
            foreach (var security in list)
            {
                s += "'";
                s += security.Code;
                s += "',";
            }
            s += "])";
            return Task.FromResult((object)s);
        }


        [BrowserApi("Passport.getMarketStock")]
        public object PassportGetMarketStock(object pInstance, object[] objParams, int paramCount)
        {
            return Passport.GetMarketStock(pInstance, objParams, paramCount);
        }


        [BrowserApi("Passport.selfStocksEx")]
        public object PassportSelfStocksEx(object pInstance, object[] objParams, int paramCount)
        {
            return Passport.SelfStocksEx(pInstance, objParams, paramCount);
        }

        /// <summary>
        /// Lower-case passport.get duplicate, served by the same Passport.Get helper.
        /// </summary>
        [BrowserApi("passport.get")]
        public object passportget(object pInstance, object[] objParams, int paramCount)
        {
            return Passport.Get(pInstance, objParams, paramCount);
        }

        [BrowserApi("external.registerEvent")]
        public object ExternalRegisterEvent(object pInstance, object[] objParams, int paramCount)
        {
            // Answers with the string "true" and reads none of the arguments.
            return Task.FromResult((object)"true");
        }

        [BrowserApi("external.getUserPath")]
        public object ExternalGetUserPath(object pInstance, object[] objParams, int paramCount)
        {
            return External.GetUserPath(pInstance, objParams, paramCount);
        }

        [BrowserApi("Info.CanJumpToNewInfoUrl")]
        public object InfoCanJumpToNewInfoUrl(object pInstance, object[] objParams, int paramCount)
        {
            // The completed task here is typed Task<int> holding 1, while the other fixed answers
            // in this class are Task<object>.
            return Task.FromResult(1);
        }
    }
}
