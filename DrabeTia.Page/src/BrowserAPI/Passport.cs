/*
 * Answers calls from embedded web pages about the logged-in user, reading everything from the
 * shared DataCenter user token or the watchlist service on MainController. Get looks up one
 * session value by key and falls back to the fixed id string for a missing key or any error.
 * SelfStocksEx serializes the watchlist as JSON of SelfStockExMode items. GetMarketStock returns
 * the market id of the first fuzzy-search match for the given codes.
 */
using Privotec.Core;
using Privotec.SelfStock.Common.Interface;
using DrabeTia.Page.Controller;
using DrabeTia.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace DrabeTia.Page.BrowserAPI
{
    public class Passport
    {
        public static object GetPassport(object pInstance, object[] objParams, int paramCount)
        {
            return DataCenter.Current.UserToken.Info.Account;
        }

        public static object Get(object pInstance, object[] objParams, int paramCount)
        {
            string id = "26";
            // A call with no arguments gets the fallback id.
            if (paramCount == 0)
            {
                return Task.FromResult<object>(id);
            }

            string pv;
            try
            {
                // If the argument is not a JToken, argsJson is null and the resulting exception is
                // caught below, returning the fallback id.
                var argsJson = objParams[0] as JToken;
                if (argsJson.Type == JTokenType.String)
                {
                    var key = argsJson.ToString();
                    if (key == "userid")
                    {
                        // Exact, case-sensitive key; if the dictionary lacks "userid" the indexer
                        // throws and the catch returns the fallback id.
                        var userId = DataCenter.Current.UserToken.AuthPassport.PassportValueDictionary["userid"];
                        return Task.FromResult<object>(userId);
                    }

                    if (key.ToLower() == "m_qs")
                    {
                        return Task.FromResult<object>(ApplicationHelpers.QSID);
                    }

                    // Copied into a case-insensitive dictionary so "UserId" and "userid" both
                    // match; source keys differing only by case would make ToDictionary throw,
                    // which also ends in the fallback id.
                    var pvDic = DataCenter.Current.UserToken.AuthPassport.PassportValueDictionary.ToDictionary(item => item.Key, item => item.Value, StringComparer.CurrentCultureIgnoreCase);
                    if (pvDic.TryGetValue(key, out pv))
                    {
                        return Task.FromResult<object>(pv);
                    }
                }
                else
                {
                    // Object form such as {"cefparams":"name"}; a missing property yields null,
                    // and the null-key lookup throws into the catch.
                    var cefparam = argsJson.Value<string>("cefparams");
                    var pvDic = DataCenter.Current.UserToken.AuthPassport.PassportValueDictionary.ToDictionary(it => it.Key, it => it.Value, StringComparer.CurrentCultureIgnoreCase);
                    if (pvDic.TryGetValue(cefparam, out pv))
                    {
                        return Task.FromResult<object>(pv);
                    }
                }

                return Task.FromResult<object>(id);
                
            }
            catch (Exception ex)
            {
                return Task.FromResult<object>(id);
            }
        }



        public static async Task<object> SelfStocksEx(object pInstance, object[] objParams, int paramCount)
        {
            ISelfStockService selfStockService = MainController.Instance.SelfStock;
            // Entries without market info are dropped because OldID is read from it below.
            var selfSecurities = selfStockService?.SelfSecuities?.Where(item => item.Market.Info != null);
            // A missing service or watchlist gives null rather than an empty JSON array.
            if (selfSecurities == null) return null;
            var serializeSecurityes = selfSecurities.Select(item => new SelfStockExMode
            {
                Code = item.Code.ToString(),
                Market = (short)item.Market.Info.OldID,
                ShowCode = item.Code.ToString()
            });
            return JsonConvert.SerializeObject(serializeSecurityes);
        }


        public static async Task<object> GetMarketStock(object pInstance, object[] objParams, int paramCount)
        {
            try
            {
                // "A,B" becomes two codes sent together in one search.
                var codes = objParams[0]?.ToString()?.Split(",");
                if (codes == null) return string.Empty;
                var dataResponse = await (DataCenter.Current.RequestFuzzySecurityV2(codes, ""));
                var searchReplyData = new SearchLikeSecurityReplyData(dataResponse);
                var security = searchReplyData.securities.FirstOrDefault();
                // Only the first match counts; no match yields an empty string.
                var result = security?.Market?.Info?.OldID.ToString() ?? string.Empty;
                return result;

            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }
    }


    /// <summary>
    /// JSON shape of one watchlist entry, with lowercase property names; code and showcode carry
    /// the same value.
    /// </summary>
    public class SelfStockExMode
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("market")]
        public short Market { get; set; }

        [JsonProperty("showcode")]
        public string ShowCode { get; set; }
    }


}
