/*
 * The stock-picking (问财) service, asked over HTTP through Globals: a question in words, answered
 * with the securities that meet it ({"status_code":0,"data":[{"market":..,"code":..},..]}).
 * GetNewStocks asks for the stocks listed within a number of days; a failed request gives none.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Privotec.Core;

namespace Privotec.Sdk
{
    public class WenCaiHttpQuery
    {
        public const string QueryUrl = "http://picking.stockdata.example/api/query?question=";

        /// <summary>The stocks listed within the last <paramref name="listedDays"/> days.</summary>
        public async Task<List<Security>> GetNewStocks(int listedDays)
        {
            var text = await Globals.HttpGetStringAsync(QueryUrl + Uri.EscapeDataString($"上市天数<={listedDays}"), false);
            try
            {
                var reply = JObject.Parse(text);
                if ((int?)reply["status_code"] != 0)
                    return new List<Security>();
                return reply["data"].Select(item => new Security((string)item["market"], (string)item["code"])).ToList();
            }
            catch (JsonReaderException)
            {
                return new List<Security>();
            }
        }
    }
}
