/*
 * Answers calls from embedded web trading pages under the names given in BrowserApi. Each method
 * receives the calling browser instance and the page's argument array. Arguments arrive as JSON
 * text and are often wrapped in double quotes, which some methods strip before use. Shared state
 * lives in BlazerService.Instance.TradeRecordData, a string store that Blazer.set writes and that
 * Blazer.get and Blazer.auth read. MainController.Instance supplies the watchlist, security
 * switching and navigation. Results go back as strings such as "true", JSON arrays or
 * Base64-encoded protobuf.
 */
using Avalonia.Controls;
using Avalonia.Threading;
using CefNet.Avalonia.PrivotecCef;
using Google.Protobuf;
using Privotec.Core;
using Privotec.Core.Protocols;
using DrabeTia.Page;
using DrabeTia.Page.BrowserAPI;
using DrabeTia.Page.BrowserAPI.PageAPI;
using DrabeTia.Page.Controller;
using ZenveFen.NET.SDK;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DrabeTia.B2BApp.B2BCore
{
    class WebTradeApi : Common
    {
        /// <summary>
        /// 软件是否为HevoCef环境下的标志，仅返回“true”即可满足需求
        /// </summary>
        [BrowserApi("PrivotecCef.IsPrivotecCef")]
        public object IsPrivotecCef(object pInstance, object[] objParams, int paramCount)
        {
            // Returns a completed Task that holds "true", which is the same shape the async
            // methods below produce.
            return Task.FromResult((object)"true");
        }

        /// <summary>
        /// 若event为异步事件，返回:"true",否则为"false"
        /// </summary>        
        [BrowserApi("PrivotecCef.IsAsyncObj")]
        public object IsAsyncObj(object pInstance, object[] objParams, int paramCount)
        {
            return Task.FromResult((object)"true");
        }
        #region Blazer API

        /// <summary>
        /// 发送Mode
        /// </summary>
        [BrowserApi("Blazer.transfer")]
        public async Task<object> BlazerTransfer(object pInstance, object[] objParams, int paramCount)
        {
            var pValue = objParams[0];
            //Avalonia提供的参数携带双引号，需要把双引号去掉再封装传入
            var startIndex = pValue.ToString().IndexOf("\"");
            var endIndex = pValue.ToString().LastIndexOf("\"");
            string sendParam = pValue.ToString().Substring(startIndex + 1, endIndex - startIndex - 1);
            return await BlazerService.Instance.CEFRequestAsync(sendParam, 0);
        }

        /// <summary>
        /// 获取高级权限Mode，例如 setWindowInfo API等
        /// </summary>
        [BrowserApi("Blazer.auth")]
        public async Task<object> BlazerAuth(object pInstance, object[] objParams, int paramCount)
        {
            // Reads the value that an earlier Blazer.set stored under the hallToken enum name; the
            // result is null if nothing was stored.
            var hallKey = TransferDataType.hallToken.ToString();
            string hallValue = null;
            BlazerService.Instance.TradeRecordData.TryGetValue(hallKey, out hallValue);
            return hallValue;
        }

        /// <summary>
        /// 获取权限信息Mode
        /// </summary>
        [BrowserApi("Blazer.getPermission")]
        public async Task<object> BlazerGetPermission(object pInstance, object[] objParams, int paramCount)
        {
            // Reports Allow for all three markets, whatever the input, serialized as JSON.
            var premission = new PremissionData
            {
                CN = PremissionEnum.Allow,
                HK = PremissionEnum.Allow,
                US = PremissionEnum.Allow
            };
            return premission.SerializerToJson();
        }

        [BrowserApi("Blazer.getServers")]
        public async Task<object> BlazerGetServers(object pInstance, object[] objParams, int paramCount)
        {
            // The parsed trade addresses are wrapped in a protobuf message, serialized to bytes
            // and then Base64-encoded so they can pass to the page as a string.
            var tradeRemoteServers = new TradeRemoteServers();
            var serverList = BlazerService.Instance.ParseTradeAddresses();
            tradeRemoteServers.Servers.AddRange(serverList);
            return tradeRemoteServers.ToByteString().ToBase64();
        }

        /// <summary>
        /// 设置主窗口信息
        /// </summary>
        [BrowserApi("Blazer.setWindowInfo")]
        public async Task<object> BlazerSetWindowInfo(object pInstance, object[] objParams, int paramCount)
        {
            // The argument is a JSON array, and only its first element is used.
            var windowInfoMode = BlazerJsonModeBase<SetWindowInfoMode>.DeserializeArrayFromJson(objParams[0].ToString());
            if (pInstance is HxCefBrowser browser && browser.ParentWindow is Window window && windowInfoMode != null && windowInfoMode.Length > 0)
            {
                // The window properties must be changed on the UI thread. The call is not awaited,
                // so the method returns before the window changes.
                Dispatcher.UIThread.InvokeAsync(() =>
                {
                    var title = windowInfoMode[0].Title;
                    // An empty title keeps the current one, but Topmost, Width and Height are
                    // always overwritten.
                    if (!string.IsNullOrEmpty(title))
                        window.Title = title;

                    window.Topmost = windowInfoMode[0].Topmost;
                    window.Width = windowInfoMode[0].Width;
                    window.Height = windowInfoMode[0].Height;
                }, DispatcherPriority.Normal);
            }
            //默认值，无意义
            return false;
        }

        /// <summary>
        /// 获取自选股，序列化为json数组格式
        /// </summary>
        [BrowserApi("Blazer.selfStocksEx")]
        public async Task<object> BlazerSelfStocksEx(object pInstance, object[] objParams, int paramCount)
        {
            // Holds one Market/Code pair per watchlist entry, in watchlist order.
            var selfStockList = new List<SelfSecurityMode>(); //存储selfStock
            var selfStocks = MainController.Instance.SelfStock.SelfSecuities;
            foreach (var item in selfStocks)
            {
                var securityMode = new SelfSecurityMode
                {
                    Market = item.Market.ToString(),
                    Code = item.Code.ToString()
                };
                selfStockList.Add(securityMode);
            }
            return selfStockList.SerializerArrayToJson(); //序列化为json数组格式
        }

        #endregion

        /// <summary>
        /// 根据key获取前端缓存的数据
        /// </summary>
        [BrowserApi("Blazer.get")]
        public async Task<object> BlazerGet(object pInstance, object[] objParams, int paramCount)
        {
            string result = string.Empty;
            // With no arguments the result is an empty string. For a key that was never stored,
            // TryGetValue leaves value null, so null is returned.
            if (objParams == null || objParams.Count() == 0)
                return result;
            string pValue = objParams[0].ToString();
            //Avalonia提供的参数携带双引号，需要把双引号去掉再字段匹配
            var startIndex = pValue.ToString().IndexOf("\"");
            var endIndex = pValue.ToString().LastIndexOf("\"");
            // Uses the same quote stripping as Blazer.transfer: "\"hallToken\"" becomes hallToken.
            string sendParam = pValue.ToString().Substring(startIndex + 1, endIndex - startIndex - 1);
            string value;
            BlazerService.Instance.TradeRecordData.TryGetValue(sendParam, out value);
            result = value;
            return result;
        }

        /// <summary>
        /// 根据key缓存前端传入的数据
        /// </summary>
        [BrowserApi("Blazer.set")]
        public async Task<object> BlazerSet(object pInstance, object[] objParams, int paramCount)
        {
            #region 接入流程
            //0	登录交易端  
            //1 返回登录交易端结果
            //2 消失通知交易端（交易端收到此通知后可关闭页面）
            //3 推送前端券商记录的用户信息,当登录交易端时，前端券商需要上送记录到交易端
            #endregion
            if (objParams == null || objParams.Count() == 0)
                return false;
            string pValue = objParams[0].ToString();
            try
            {
                // An empty array or malformed JSON throws here; the error is logged and false is
                // returned.
                var model = BlazerJsonModeBase<TransferData>.DeserializeArrayFromJson(pValue)[0];
                // The key is matched against the enum without regard to case, and only to detect
                // EventClosed; every key, recognised or not, is still stored below.
                if (Enum.TryParse(model.Key, true, out TransferDataType parseValue))
                {
                    if (parseValue == TransferDataType.EventClosed)
                    {
                        // For EventClosed the window hosting the page is closed, and the value is
                        // still stored afterwards.
                        if (pInstance is HxCefBrowser browser && browser.ParentWindow != null)
                            browser.ParentWindow?.Close();
                    }
                }
                //把前端传的参数根据key值缓存到本地
                BlazerService.Instance.TradeRecordData[model.Key] = model.Value;
            }
            catch (Exception e)
            {
                Logger.Error("Blazer.set 异常：" + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// WebTrader 切换自选股
        /// </summary>
        [BrowserApi("Quote.switchSecurity")]
        public async Task<object> QuoteSwitchSecurity(object pInstance, object[] objParams, int paramCount)
        {
            // Only the first security in the array is used.
            var switchSecurityModes = BlazerJsonModeBase<SwitchSecurityMode>.DeserializeArrayFromJson(objParams[0].ToString());
            if (switchSecurityModes != null && switchSecurityModes.Length > 0)
            {
                Privotec.Core.Security currentSecurity = new Privotec.Core.Security(switchSecurityModes[0].Market, switchSecurityModes[0].Code);
                // The current instance is passed as the sender of the switch, and then the quote
                // page is opened.
                MainController.Instance.SwitchSecurity(currentSecurity, this);
                MainController.Instance.NavigateTo(EPages.Quote);
            }
            return default;
        }

        /// <summary>
        /// 获取自选股，序列化为json数组格式（Code、Market、ShowCode）
        /// </summary>
        [BrowserApi("Passport.selfStocksEx")]
        public async Task<object> PassportSelfStockEx(object pInstance, object[] objParams, int paramCount)
        {
            // Entries whose Market.Info is null are skipped, because the market is reported by
            // Info.OldID; ShowCode repeats Code.
            return MainController.Instance.SelfStock.SelfSecuities
                .Where(item => item.Market.Info != null)
                .Select(item => new SelfStockExMode
                {
                    Code = item.Code.ToString(),
                    Market = (short)item.Market.Info.OldID,
                    ShowCode = item.Code.ToString()
                }).SerializerArrayToJson();
        }
    }
}
