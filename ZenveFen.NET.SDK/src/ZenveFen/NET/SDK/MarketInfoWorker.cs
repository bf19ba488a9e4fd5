/*
 * Reports the price decimal count and lot size for one security. The request bytes are a bare
 * Base.Security, and the reply carries GetCodeDecimal as PriceDecimal and the market's
 * ShareCountPerUnit as VolumeUnit.
 */
using System;
using System.Threading.Tasks;
using Google.Protobuf;
using Privotec.Core;
using Privotec.Core.Protocols;
using Security = Privotec.Core.Security;
namespace ZenveFen.NET.SDK
{
    internal class MarketInfoWorker : IWorker
    {
        public Quotation.RequestType WorkerType => Quotation.RequestType.MarketInfo;

        public Task<Quotation.QuotationResponse> DoWork(ByteString byteString)
        {
            Privotec.Core.Security security = RequestMarketInfoData(byteString);
            return Task.FromResult(ResponseMarketInfoData(security));
        }

        /// <summary>
        /// 请求市场信息接口
        /// </summary>
        /// <param name="byteString"></param>
        private Privotec.Core.Security RequestMarketInfoData(ByteString byteString)
        {
            // Malformed bytes make ParseFrom throw, and the exception leaves DoWork.
            Base.Security quotationSecurity = Base.Security.Parser.ParseFrom(byteString);
            Privotec.Core.Security security = new Privotec.Core.Security(quotationSecurity.Market, quotationSecurity.Code);
            return security;
        }

        /// <summary>
        /// 组装市场数据数据
        /// </summary>
        /// <param name="security">股票市场方式</param>
        private Quotation.QuotationResponse ResponseMarketInfoData(Privotec.Core.Security security)
        {
            uint volumeUnit = security.Market.Info.ShareCountPerUnit;
            int priceUnit = (int)security.GetCodeDecimal();

            Quotation.QuotationResponse response = new Quotation.QuotationResponse();
            Quotation.MarketInfoResponse marketInfo = new Quotation.MarketInfoResponse();
            marketInfo.PriceDecimal = priceUnit;
            // ShareCountPerUnit is unsigned, and above int.MaxValue Convert.ToInt32 throws
            // OverflowException. That exception is logged and leaves VolumeUnit at its default of
            // 0, while PriceDecimal is still sent.
            try
            {
                marketInfo.VolumeUnit = Convert.ToInt32(volumeUnit);
            }
            catch (OverflowException)
            {
                Logger.Error("VolumeUnit Convert OverflowException at MarketInfoWorker.RequestMarketInfoData", true);
            }
            response.ResponseData = marketInfo.ToByteString();
            // The log shows the unconverted unit, so after an overflow it differs from the value
            // sent.
            Logger.Info("H5交易请求市场信息：" + security.ToString() + ", PriceDecimal:" + priceUnit + ", VolumeUnit:" + volumeUnit, true);
            return response;
        }
    }
}
