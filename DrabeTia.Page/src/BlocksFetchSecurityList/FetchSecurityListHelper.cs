/*
 * Builds a request grouped by market from the given securities, asks the quote server for a
 * realtime statistics ranking, and turns the reply's keys back into Security objects.
 */
using Privotec.Core;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Privotec.Core.Protocols;
using System.Threading.Tasks;

namespace DrabeTia.Page.BlocksFetchSecurityList
{
    public static class FetchSecurityListHelper
    {
        public static async Task<List<Security>> FetchRiseLimitSecurityListAsync(IEnumerable<Security> allSecurities, SortArgs sortArgs)
        {
            Dictionary<string, StringBuilder> marketCodesDic = new Dictionary<string, StringBuilder>();
            foreach (Security sec in allSecurities)
            {
                string market = sec.Market.ToString();
                if (marketCodesDic.Keys.Contains(market))
                {
                    marketCodesDic[market].Append(sec.Code.ToString() + ",");
                }
                else
                {
                    // Codes are comma-joined per market with a trailing comma. A market M with
                    // codes 1 and 2 becomes the entry M(1,2,) in the request.
                    marketCodesDic[market] = new StringBuilder(sec.Code.ToString() + ",");
                }
            }
            IEnumerable<DataResponseV3> limmitUpperResponse = await DataCenter.Current.RequestStatssortRealtimeV3(marketCodesDic.Keys, marketCodesDic.Select((it => it.Key + "(" + it.Value.ToString() + ")")).ToList(), sortArgs);
            Dictionary<Security, Dictionary<Field, object>> resultResponse = new RealtimeReplyDataV3(limmitUpperResponse).data;
            // Null characters are stripped from each key's text before it is parsed into a new
            // Security.
            List<Security> resSecurities = resultResponse.Keys.Select((it => new Security(it.ToString().Replace("\0", string.Empty)))).ToList();
            return resSecurities;
        }
    }
}
