/*
 * Answers a fuzzy security search. The request's code strings go to the data center's fuzzy
 * lookup, and each match that has both a code and a market is returned as a market/code pair. Any
 * failure of the lookup is logged and becomes an empty result list rather than an error.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Google.Protobuf;
using Privotec.Core;
using Privotec.Core.Protocols;
namespace ZenveFen.NET.SDK
{
    internal class FuzzySecuritiesWorker : IWorker
    {
        public Quotation.RequestType WorkerType => Quotation.RequestType.FuzzySecurities;

        public async Task<Quotation.QuotationResponse> DoWork(ByteString byteString)
        {
            IEnumerable<string> codes;
            // The parser's return value is ignored, so the lookup runs with whatever codes it
            // produced.
            ParseByteString.ParseFuzzySecuritiesRequest(byteString, out codes);
            IEnumerable<Security> securities = await RequestFuzzySecuritiesData(codes);
            return ParseFuzzySecuritiesData(securities);
        }

        /// <summary>
        /// 请求模糊匹配接口
        /// </summary>
        /// <param name="codes"></param>
        private async Task<IEnumerable<Security>> RequestFuzzySecuritiesData(IEnumerable<string> codes)
        {
            // Stays null when the lookup or the reply conversion throws, which
            // ParseFuzzySecuritiesData treats as no matches.
            IEnumerable<Security> result = null;
            try
            {
                SearchLikeSecurityReplyData replyData = new SearchLikeSecurityReplyData(await DataCenter.Current.RequestFuzzySecurityV2(codes));
                result = replyData.securities;
            }
            catch (Exception ex)
            {
                Logger.Error("交易模糊匹配股票数据异常，Message: " + ex.ToString(), true);
            }
            return result;
        }

        /// <summary>
        /// 组装模糊匹配数据
        /// </summary>
        /// <param name="securities"></param>
        private Quotation.QuotationResponse ParseFuzzySecuritiesData(IEnumerable<Security> securities)
        {
            Quotation.QuotationResponse response = new Quotation.QuotationResponse();
            Quotation.FuzzySecuritiesResponse result = new Quotation.FuzzySecuritiesResponse();
            // A null result still yields a serialized, empty FuzzySecuritiesResponse, so the
            // caller always gets decodable data.
            if (securities == null)
            {
                response.ResponseData = result.ToByteString();
                return response;
            }

            foreach (Security security in securities)
            {
                // Matches missing a code or market are dropped, because both are needed to fill a
                // Base.Security.
                if (security.Code == null || security.Market == null)
                {
                    continue;
                }
                Base.Security tmpSecurity = new Base.Security();
                tmpSecurity.Code = security.Code.ToString();
                tmpSecurity.Market = security.Market.ToString();
                result.Securities.Add(tmpSecurity);
            }
            response.ResponseData = result.ToByteString();
            return response;
        }
    }
}
