/*
 * Static handlers for browser-side calls, each taking an instance, a parameter array and a count,
 * that return data about the signed-in user and their securities. GetPassport and Get read from
 * the current user token: Get looks up keys in its passport value dictionary and falls back to a
 * fixed default string. GetMarketStock runs a fuzzy security search and reports the first match's
 * market id. SelfStocksEx serializes the user's self-selected securities to JSON as
 * SelfStockExMode records.
 */
using Privotec.Core;
using Privotec.Core.Common;
using Privotec.Core.Common.Helper;
using Privotec.Core.DataModel;
using DrabeTia.Glue;
using DrabeTia.Page.Controller;
using DrabeTia.UI.Avalonia.Control;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.Dialogs;
using DrabeTia.UI.Avalonia.Managers;
using DrabeTia.UI.Avalonia.Presenter;
using DrabeTia.UI.Avalonia.View;
using DrabeTia.Util;
using DrabeTia.Resources;
using DrabeTia.Widgets;
using ReactiveUI;
using System;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Newtonsoft.Json.Linq;
using System.Linq;
using CefNet;
using Privotec.Api.Quotes.DataModel;
using Privotec.CBAS.DataModel;
using Privotec.Core.Protocols.Common;
using Privotec.Core.Protocols.Protos;
using Privotec.Sdk;
using Privotec.Sdk.Common.Protocols;
using Privotec.Sdk.DataCenter;
using Privotec.Sdk.Util;
using Google.Protobuf;
using Privotec.Core.Func.Global;
using Privotec.Core.Services;
using Privotec.SelfStock.Common.Interface;
using DrabeTia.Util.Runtimes;
using Newtonsoft.Json;

namespace DrabeTia.Page.BrowserAPI
{
    public class Passport
    {
        public static object GetPassport(object pInstance, object[] objParams, int paramCount)
        {
            // Returns the Account of the token info cast to BaseAuth directly, unlike Get, which
            // wraps its result in a Task.
            return ((BaseAuth)Privotec.Core.DataCenter.Current.UserToken.Info).Account;
        }

        public static object Get(object pInstance, object[] objParams, int paramCount)
        {
            // Returned when there are no parameters, no key matches, or any exception is caught.
            string defaultRetParam = "26";
            string getParamTemp = string.Empty;
            if (paramCount == 0)
                return Task.FromResult((object)defaultRetParam);

            try
            {
                // A parameter that is not a JToken becomes null here and falls through to the
                // default.
                JToken JsonParam = objParams[0] as JToken;
                if (JsonParam != null && JsonParam.Type == JTokenType.String)
                {
                    string jsonString = JsonParam.ToString();
                    if (jsonString == "userid")
                    {
                        // Exact, case-sensitive match on "userid" reads the dictionary by that key
                        // directly; a missing key throws and the catch returns the default.
                        return Task.FromResult((object)Privotec.Core.DataCenter.Current.UserToken.AuthPassport
                            .PassportValueDictionary["userid"]);
                    }
                    else if (jsonString.ToLower() == "m_qs")
                    {
                        // Any casing of m_qs returns the QSID from ApplicationHelpers rather than
                        // a passport value.
                        return Task.FromResult((object)ApplicationHelpers.QSID);
                    }
                    else if (Privotec.Core.DataCenter.Current.UserToken.AuthPassport.PassportValueDictionary
                                 .ToDictionary(item => item.Key,
                                     item => item.Value, StringComparer.CurrentCultureIgnoreCase)
                                 .TryGetValue(jsonString, out getParamTemp))
                    {
                        // Other keys are matched against a case-insensitive copy of the dictionary
                        // rebuilt on every call; keys differing only in case make ToDictionary
                        // throw, which ends in the default.
                        return Task.FromResult((object)getParamTemp);
                    }
                }
                else if (JsonParam != null)
                {
                    // A non-string token is read as an object with a "cefparams" property naming
                    // the key; a missing property yields null, TryGetValue then throws, and the
                    // catch returns the default.
                    string ceFparams = JsonParam.Value<string>("cefparams");
                    if (Privotec.Core.DataCenter.Current.UserToken.AuthPassport.PassportValueDictionary
                        .ToDictionary(it => it.Key,
                            it => it.Value, StringComparer.CurrentCultureIgnoreCase)
                        .TryGetValue(ceFparams, out getParamTemp))
                    {
                        return Task.FromResult((object)getParamTemp);
                    }
                }

                return Task.FromResult((object)defaultRetParam);
            }
            catch (Exception)
            {
                return Task.FromResult((object)defaultRetParam);
            }
        }

        public static async Task<object> GetMarketStock(object pInstance, object[] objParams, int paramCount)
        {
            try
            {
                // Splits the first parameter's text on commas into search terms; an empty array
                // throws and yields the empty string.
                var param = objParams[0]?.ToString()?.Split(",");
                if (param == null)
                {
                    return string.Empty;
                }
                var data = await Privotec.Core.DataCenterExtension.RequestFuzzySecurityV2(Privotec.Core.DataCenter.Current,param);
                var originData = new Privotec.Core.SearchLikeSecurityReplyData(data);
                var security = originData.securities.FirstOrDefault(); 
                // Empty string when the search finds nothing or the market info is absent.
                return security?.Market?.Info?.OldID.ToString() ?? string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
        public static async Task<object> SelfStocksEx(object pInstance, object[] objParams, int paramCount)
        {
            // The filter drops entries without market info, which lets the null-forgiving accesses
            // below stand.
            var selfStocks = MainController.Instance.SelfStock?.SelfSecuities?.Where(item => item.Market.Info != null);
            // Null when there is no self-stock list; ShowCode repeats the code text.
            return selfStocks == null ? null : JsonConvert.SerializeObject(selfStocks.Select(item =>
                new SelfStockExMode()
                {
                    Code = item.Code.ToString(),
                    Market = item.Market!.Info!.OldID,
                    ShowCode = item.Code.ToString()
                }));
        }
    }

    public class SelfStockExMode
    {
        /// <summary>
        /// Serialized with lowercase property names code, market and showcode.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("code")]
        public string Code { get; set; }
        [Newtonsoft.Json.JsonProperty("market")]
        public short Market { get; set; }
        [Newtonsoft.Json.JsonProperty("showcode")]
        public string ShowCode { get; set; }
    }
}
