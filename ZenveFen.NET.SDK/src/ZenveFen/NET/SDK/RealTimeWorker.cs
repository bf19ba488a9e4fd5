/*
 * Returns realtime quote fields for a set of securities. DoWork decodes the securities and fields,
 * and RequestQuotationFieldsData collects the raw data-center responses. ParseQuotationFieldsData
 * hands those responses, with the original securities and fields, to RealtimeReplyData. It then
 * writes one SecurityData per security holding its non-null, non-NaN field values. Industry is the
 * only field fetched through a call of its own.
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
    internal class RealTimeWorker : IWorker
    {
        public Quotation.RequestType WorkerType => Quotation.RequestType.RealTime;

        public async Task<Quotation.QuotationResponse> DoWork(ByteString byteString)
        {
            IEnumerable<Security> requestSecurities;
            IEnumerable<Privotec.Core.QuoteField> requestFields;
            ParseByteString.ParseRealtimeRequest(byteString, out requestSecurities, out requestFields);
            IEnumerable<DataResponseV2> dataResponseV2s = await RequestQuotationFieldsData(requestSecurities, requestFields);
            return ParseQuotationFieldsData(dataResponseV2s, requestSecurities, requestFields);
        }

        /// <summary>
        /// 请求行情接口
        /// </summary>
        /// <param name="securities"></param>
        /// <param name="fields"></param>
        private async Task<IEnumerable<DataResponseV2>> RequestQuotationFieldsData(IEnumerable<Security> securities, IEnumerable<Privotec.Core.QuoteField> fields)
        {
            // A copy, so removing industry below leaves the caller's field list unchanged for
            // RealtimeReplyData.
            List<Privotec.Core.QuoteField> quotationFields = fields.ToList();
            List<DataResponseV2> result = new List<DataResponseV2>();
            try
            {
                //查询行业需要单独获取
                if (quotationFields.Contains(QuoteFields.industry))
                {
                    // Industry is removed so RequestRealtimeV2 is not asked for it. Its own
                    // response is added first, ahead of the realtime responses.
                    quotationFields.Remove(QuoteFields.industry);
                    DataResponseV2 dataResponseV2 = await DataCenter.Current.RequestBelongIndustryNameV2(securities);
                    result.Add(dataResponseV2);
                }
                IEnumerable<DataResponseV2> responses = await DataCenter.Current.RequestRealtimeV2(securities, quotationFields);
                result.AddRange(responses);
            }
            catch (Exception ex)
            {
                // On any failure the responses gathered so far are still returned. An industry
                // reply can therefore survive a failed realtime call, and the result may be empty.
                Logger.Error("交易请求行情数据异常，Message: " + ex.ToString(), true);
            }
            return result;
        }

        /// <summary>
        /// 组装行情数据
        /// </summary>
        private Quotation.QuotationResponse ParseQuotationFieldsData(IEnumerable<DataResponseV2> dataResponseV2s, IEnumerable<Privotec.Core.Security> securities, IEnumerable<Privotec.Core.QuoteField> fields)
        {
            Quotation.QuotationResponse response = new Quotation.QuotationResponse();
            Quotation.RealtimeResponse realtimeResponse = new Quotation.RealtimeResponse();
            // The full field list, industry included, is passed here, unlike the reduced list sent
            // to RequestRealtimeV2.
            Privotec.Core.RealtimeReplyData replyData = new Privotec.Core.RealtimeReplyData(dataResponseV2s, securities, fields.ToList());
            foreach (KeyValuePair<Privotec.Core.Security, Dictionary<Privotec.Core.Field, object>> item in replyData.data)
            {
                Quotation.SecurityData securityData = new Quotation.SecurityData();
                securityData.Security = new Base.Security { Market = item.Key?.Market?.ToString(), Code = item.Key?.Code?.ToString() };
                // Every numeric field of this security uses the same decimal count in StrValue;
                // for example, 3 formats 1.5 as "1.500".
                UInt32 priceUnit = item.Key.GetCodeDecimal();
                foreach (var kv in item.Value)
                {
                    // Null keys or values are skipped. A NaN number is dropped by the continue
                    // below, so that field is absent rather than sent as NaN.
                    if (kv.Key != null && kv.Value != null)
                    {
                        Quotation.FieldData realtimeDataField = new Quotation.FieldData();
                        realtimeDataField.Id = kv.Key.FieldID;
                        string fieldValueStr = kv.Value.ToString();
                        double value = 0.0;
                        if (Double.TryParse(fieldValueStr, out value))
                        {
                            if (Double.IsNaN(value))
                            {
                                continue;
                            }
                            realtimeDataField.Value = value;
                            realtimeDataField.StrValue = value.ToString($"F{priceUnit}");
                        }
                        else
                        {
                            // Text values fail to parse and go into StrValue only, with Value left
                            // unset.
                            realtimeDataField.StrValue = fieldValueStr;
                        }
                        securityData.Fields.Add(realtimeDataField);
                    }
                }
                realtimeResponse.List.Add(securityData);
            }
            response.ResponseData = realtimeResponse.ToByteString();
            return response;
        }
    }
}
