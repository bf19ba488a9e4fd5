/*
 * Fetches a user's stored watchlist from a remote endpoint and uploads a full replacement list.
 * Both public calls build a key/value dictionary, and PostSelfStockRequestAsync turns it into a
 * query string, encodes it as GBK bytes and then base64, and posts it as a form field named param.
 * The response is decoded in the reverse order. A password containing any of &, =, #, ￥, $ or % is
 * sent as its lowercase hex MD5; any other password is sent as given. A failed query is logged and
 * yields an empty stamp, and a failed upload yields false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.SelfStock.Common.Domain;
using Privotec.SelfStock.Common.Interface;
using Privotec.SelfStock.Extensions;

namespace Privotec.SelfStock.Protocol
{
    public class SelfStockProtocol : ISelfStockProtocol
    {
        private readonly string _baseUrl;

        /// <summary>
        /// The base URL is the POST target for every request this instance makes.
        /// </summary>
        public SelfStockProtocol(string baseUrl = "https://watchlist.example/my_stock.php?")
        {
            _baseUrl = baseUrl;
        }

        /// <summary>
        /// One static client is shared by all instances and handed to NetworkManager for each post.
        /// </summary>
        public readonly static HttpClient _httpClient = new HttpClient();

        public virtual async Task<SelfStockStamp> QuerySelfStockStampAsync(string account, string password, long current_version = 0)
        {
            try
            {
                var passWordMy = password;
                // A password containing any of these six characters is swapped for its MD5 hex
                // digest, and GetMD5String falls back to the plain text if hashing throws.
                if (passWordMy.Contains("&")
                    || passWordMy.Contains("=")
                    || passWordMy.Contains("#")
                    || passWordMy.Contains("￥")
                    || passWordMy.Contains("$")
                    || passWordMy.Contains("%"))
                {
                    passWordMy = GetMD5String(password);
                }
                // selfcode_crc is always sent as a single space, and marketcode and expand are
                // fixed at 1 for reads.
                var parameters = new Dictionary<string, string>
                {
                    {"do","get"},
                    {"account", account},
                    {"passwd",passWordMy ?? "" },
                    {"selfcode_crc", " " },
                    {"marketcode","1"},
                    {"expand","1" }
                };

                var result = await PostSelfStockRequestAsync(_baseUrl, parameters);
                // Network, decoding and parsing exceptions all fall into the catch below, so
                // callers never see a throw from this method.
                return await result.ParseSecurities(current_version);
            }
            catch (Exception e)
            {
                Logger.Error("QuerySelfStockStampAsync error, errorMessage:" + e.Message);
                return new SelfStockStamp();
            }
        }

        public virtual async Task<bool> UploadSelfStocksAsync(string user_name, string password, IEnumerable<Security> newFullSelfstocks)
        {
            var selfstock = GetFullString(newFullSelfstocks);
            var passWordMy = password;
            if (passWordMy.Contains("&")
                || passWordMy.Contains("=")
                || passWordMy.Contains("#")
                || passWordMy.Contains("￥")
                || passWordMy.Contains("$")
                || passWordMy.Contains("%"))
            {
                passWordMy = GetMD5String(password);
            }
            var parameters = new Dictionary<string, string>
            {
                {"do","put"},
                {"account", user_name},
                {"passwd", passWordMy ?? ""},
                {"selfstock", selfstock },
                {"selfcode_crc", " "}
            };
            // Only the post is guarded, and the response text is discarded, so true means the
            // request completed without an exception.
            try
            {
                await PostSelfStockRequestAsync(_baseUrl, parameters);
            }
            catch (Exception e)
            {
                Logger.Error("UploadWatchListsAsync error, errorMessage:" + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds two pipe-joined lists, codes then market IDs, separated by one comma. A bad entry
        /// gives an empty slot rather than being skipped, so both lists stay aligned by position:
        /// codes A and B in markets 1 and 2 give "A|B,1|2", and a bad second entry gives "A|,1|". A
        /// null input gives an empty string.
        /// </summary>
        private string GetFullString(IEnumerable<Security> new_full_selfstocks)
        {
            if (new_full_selfstocks != null)
            {
                string codeString = string.Join("|", new_full_selfstocks.Select(security => Security.IsNullOrBad(security) ? "" : security.Code.ToString()));
                string marketString = string.Join("|", new_full_selfstocks.Select(security =>
                {
                    if (!Security.IsNullOrBad(security) && security.Market.Info != null)
                    {
                        return security.Market.Info.OldID.ToString();
                    }
                    return "";
                }));
                return codeString + "," + marketString;
            }
            return string.Empty;
        }

        /// <summary>
        /// BitConverter prints the digest as dash-separated uppercase pairs like "AB-CD-…".
        /// Dropping the dashes and lowering the case yields 32 lowercase hex characters, and on any
        /// exception the input is returned unchanged.
        /// </summary>
        private string GetMD5String(string sourceString)
        {
            try
            {
                var md5 = new MD5CryptoServiceProvider();
                var temp = BitConverter.ToString(md5.ComputeHash(Encoding.Default.GetBytes(sourceString)));
                return String.Join("", temp.Split('-')).ToLower();
            }
            catch (Exception)
            {
                return sourceString;
            }
        }

        private async Task<string> PostSelfStockRequestAsync(string base_url, Dictionary<string, string> kvs)
        {
            var content = PrivotecHelper.MakeQueryString(kvs);
            var base64String = PrivotecHelper.SelfStockBase64Encode(PrivotecHelper.GbkEncoding.GetBytes(content));
            var param = $"param={base64String}";     //参数param
            var postData = PrivotecHelper.GbkEncoding.GetBytes(param);
            var header = new Dictionary<string, string>();
            header.Add("Content-Type", "application/x-www-form-urlencoded");

            var resposne = await NetworkManager.Current.PostAsync(base_url, postData, _httpClient, header, 1024);
            // The body is read as GBK text, base64-decoded with the helper's own decoder, and the
            // resulting bytes are decoded as GBK again.
            var decodeBody = PrivotecHelper.SelfStockBase64Decode(PrivotecHelper.GbkEncoding.GetString(resposne.Body));
            var chineseResult = PrivotecHelper.GbkEncoding.GetString(decodeBody);
            return chineseResult;
        }
    }
}
