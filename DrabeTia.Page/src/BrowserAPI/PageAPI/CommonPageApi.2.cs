/*
 * Exposes host functions to pages in the embedded browser, where each BrowserApi attribute carries
 * the call name, such as Quote.getData, that its method is bound to. Every method takes the
 * calling instance, the argument array and the argument count. Most forward these to the static
 * Quote, Util, Passport or External helpers and hand back whatever those return. The rest answer
 * straight away with an already completed Task holding a fixed value. Two quote calls also log and
 * send a Cbas action before forwarding.
 */
using CefNet.Avalonia.PrivotecCef;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk.API2;
using System.Threading.Tasks;

namespace DrabeTia.Page.BrowserAPI.PageAPI
{
    public class CommonPageApi : BrowserAPI.Common
    {
        [BrowserApi("Quote.syncStockList")]
        public object SyncStockList(object pInstance, object[] objParams, int paramCount)
        {
            // SyncStockList and SetSelfStock run the same three steps in order. They log through
            // Logger.Info, pass PrivotecCbas.Current.SendAction a no-key, left-button-down action
            // with three label strings, then return the Quote helper's result.
            Logger.Info("iWenCai -> Execute Method SyncStockList - 跳转分时", true);
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "选股", "i问财", "跳转分时");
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
            // Quote.SetNewuserInfo is called with the instance and the arguments only, so
            // paramCount is not passed on.
            return Quote.SetNewuserInfo(pInstance, objParams);
        }
        [BrowserApi("Quote.setSelfStock")]
        public object SetSelfStock(object pInstance, object[] objParams, int paramCount)
        {
            Logger.Info("iWenCai -> Execute Method SetSelfStock - 加自选", true);
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "选股", "i问财", "加自选");
            return Quote.SetSelfStock(pInstance, objParams, paramCount);
        }
        [BrowserApi("Quote.request")]
        public object QuoteRequest(object pInstance, object[] objParams, int paramCount)
        {
            // Returns an already completed task holding a fresh plain object; the page's arguments
            // are never read.
            return Task.FromResult<object>(new object());
        }

        [BrowserApi("Quote.getData")]
        public object QuoteGetData(object pInstance, object[] objParams, int paramCount)
        {
            // From here the quote calls pass all three arguments unchanged and return the helper's
            // result as is, so the reply type is whatever Quote produces.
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
            return Quote.SetNewuserInfo(pInstance, objParams);
        }
        [BrowserApi("Util.addStockToBlock")]
        public object AddStockToBlock(object pInstance, object[] objParams, int paramCount)
        {
            return Util.AddStockToBlock(pInstance, objParams, paramCount);
        }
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
            // Answers with a completed task holding the fixed string "8", whatever arguments the
            // page sends.
            return Task.FromResult<object>("8");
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
        /// Bound under a lowercase spelling next to Util.getHxVer above, so a page calling either
        /// name reaches Util.GetHxVer.
        /// </summary>
        [BrowserApi("util.getHxVer")]
        public object utilgetHxVer(object pInstance, object[] objParams, int paramCount)
        {
            return Util.GetHxVer(pInstance, objParams, paramCount);
        }

        [BrowserApi("PrivotecCef.IsPrivotecCef")]
        public object IsPrivotecCef(object pInstance, object[] objParams, int paramCount)
        {
            // Returns a boxed boolean true inside a completed task, while PassportPage answers the
            // same two names with the string "true".
            return Task.FromResult<object>(true);
        }

        [BrowserApi("PrivotecCef.IsAsyncObj")]
        public object IsAsyncObj(object pInstance, object[] objParams, int paramCount)
        {
            return Task.FromResult<object>(true);
        }

        [BrowserApi("Passport.get")]
        public object PassportGet(object pInstance, object[] objParams, int paramCount)
        {
            return Passport.Get(pInstance, objParams, paramCount);
        }

        [BrowserApi("Passport.selfStocks")]
        public object PassportSelfStocks(object pInstance, object[] objParams, int paramCount)
        {
            var model = Controller.MainController.Instance.SelfStock;
            var securities = model.SelfSecuities;
            var s = "([";
            foreach (var item in securities)
            {
                s += "\'" + item.Code + "\',";
            }
            s += "])";
            return Task.FromResult<object>("");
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
        //获取通行证相关
        [BrowserApi("passport.get")]
        public object passportget(object pInstance, object[] objParams, int paramCount)
        {
            // Lowercase twin of Passport.get that forwards to the same Passport.Get helper.
            return Passport.Get(pInstance, objParams, paramCount);
        }
        [BrowserApi("external.registerEvent")]
        public object ExternalRegisterEvent(object pInstance, object[] objParams, int paramCount)
        {
            // Replies with the string "true" without reading objParams, so no event handler is
            // stored by this method.
            return Task.FromResult<object>("true");
        }
        [BrowserApi("external.getUserPath")]
        public object ExternalGetUserPath(object pInstance, object[] objParams, int paramCount)
        {
            // The user path comes entirely from External.GetUserPath; the arguments are passed
            // through untouched.
            return External.GetUserPath(pInstance, objParams, paramCount);
        }

        [BrowserApi("Info.CanJumpToNewInfoUrl")]
        public object InfoCanJumpToNewInfoUrl(object pInstance, object[] objParams, int paramCount)
        {
            // Answers with a completed Task<int> holding 1, whatever the arguments.
            return Task.FromResult<int>(1);
        }
    }
}
