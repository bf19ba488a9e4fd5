/*
 * Filters a caller-supplied list of securities by parent market and by sector block, and answers
 * with the securities that pass. DoWork decodes the request into securities, block IDs and market
 * names. RequestFilterSecuritiesData keeps each security that passes both tests, and
 * ParseFilterSecuritiesData packs the kept ones into the response bytes. A request that fails to
 * decode gets a new, empty QuotationResponse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Google.Protobuf;
using Privotec.Core;
using Privotec.Core.Protocols;
using Security = Privotec.Core.Security;
namespace ZenveFen.NET.SDK
{
    internal class FilterSecuritiesWorker : IWorker
    {
        public Quotation.RequestType WorkerType => Quotation.RequestType.FilterSecurities;

        public Task<Quotation.QuotationResponse> DoWork(ByteString byteString)
        {
            IEnumerable<Base.Security> quotationSecurities;
            IEnumerable<int> blocks;
            IEnumerable<string> markets;
            if (!ParseByteString.ParseFilterSecuritiesRequest(byteString, out quotationSecurities, out blocks, out markets))
            {
                return Task.FromResult(new Quotation.QuotationResponse());
            }

            IEnumerable<Base.Security> securitys = RequestFilterSecuritiesData(quotationSecurities, blocks, markets);
            return Task.FromResult(ParseFilterSecuritiesData(securitys));
        }

        private Quotation.QuotationResponse ParseFilterSecuritiesData(IEnumerable<Base.Security> quotationSecurities)
        {
            Quotation.QuotationResponse response = new Quotation.QuotationResponse();
            Quotation.FilterSecuritiesResponse securitiesResponse = new Quotation.FilterSecuritiesResponse();
            securitiesResponse.Securities.AddRange(quotationSecurities);
            response.ResponseData = securitiesResponse.ToByteString();
            return response;
        }

        /// <summary>
        /// The original request objects are returned, not the Privotec.Core.Security built for testing,
        /// so the reply echoes codes and markets exactly as sent. Request order and duplicates are
        /// kept.
        /// </summary>
        IEnumerable<Base.Security> RequestFilterSecuritiesData(IEnumerable<Base.Security> quotationSecurities, IEnumerable<int> blocks, IEnumerable<string> markets)
        {
            List<Base.Security> results = new List<Base.Security>();
            IEnumerator<Base.Security> enumerator = quotationSecurities.GetEnumerator();
            while (enumerator.MoveNext())
            {
                Base.Security quotationSecurity = enumerator.Current;
                Privotec.Core.Security security = new Privotec.Core.Security(quotationSecurity.Market, quotationSecurity.Code);

                //判断市场
                if (markets != null && markets.Any() && !markets.Contains(security.Market.ParentMarket.ToString()))
                {
                    continue;
                }

                //根据板块过滤
                if (blocks != null && blocks.Any())
                {
                    // When no FilterBlocks delegate is registered, the null-coalescing default of
                    // true keeps the security, so block filtering is skipped rather than rejecting
                    // everything.
                    bool filtered = BlazerService.Instance.FilterBlocks?.Invoke(security, blocks) ?? true;
                    if (!filtered)
                    {
                        continue;
                    }
                }
                results.Add(quotationSecurity);
            }

            // Logging sits in its own try, so a failure while building the log text cannot lose
            // the filtered results.
            try
            {
                string[] codes = results.Select(item => item.Code.ToString()).ToArray();
                Logger.Info("H5交易过滤股票回值：" + string.Join(",", codes), true);
            }
            catch (Exception ex)
            {
                Logger.Error($"FilterSecurity Exception: {ex.Message}", true);
            }

            return results;
        }
    }
}
