/*
 * Fetches intraday trend points for one security and returns them as timestamped field lists.
 * DoWork decodes the security and fields and calls RequestTrendV2 with "0" as its second argument.
 * It builds TrendReplyData with a time-conversion setting derived from the security's market.
 * ParseTrendReplyData then writes one RealtimeData per point, formatting values the same way the
 * candle handler does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Google.Protobuf;
using Privotec.Core;
using Privotec.Core.Common;
using Privotec.Core.Protocols;
using Security = Privotec.Core.Security;
namespace ZenveFen.NET.SDK
{
    internal class TrendDataWorker : IWorker
    {
        public Quotation.RequestType WorkerType => Quotation.RequestType.TrendData;

        public async Task<Quotation.QuotationResponse> DoWork(ByteString byteString)
        {
            Security security;
            IEnumerable<QuoteField> fields;
            ParseByteString.ParseTrendDataRequest(byteString, out security, out fields);
            Logger.Info($"交易日志：Trend请求数据: securities:{security.ToString()}, fields:{string.Join(",", fields.Select(item => item.ToString()))}", true);
            Quotation.TrendDataResponse response = new Quotation.TrendDataResponse();
            Privotec.Core.TrendReplyData trendReplyData = new Privotec.Core.TrendReplyData(await DataCenter.Current.RequestTrendV2(security, "0", fields), GetTimeConvertArg(security));
            Quotation.QuotationList list = ParseTrendReplyData(security, fields, trendReplyData);
            response.List.Add(list);
            Logger.Info("交易日志：KLine返回数据: " + response.ToByteString().ToStringUtf8(), true);
            return new Quotation.QuotationResponse { ResponseData = response.ToByteString() };
        }

        private Privotec.Core.ConvertTimeArg GetTimeConvertArg(Privotec.Core.Security security)
        {
            // Time zone and daylight flag come from PublicDictionary for this security's market.
            // TimeZoneConvert is fixed at -8 * 3600 = -28800 seconds, and IsDayLightConvert is off
            // whatever the market.
            return new Privotec.Core.ConvertTimeArg
            {
                TimeZone = PublicDictionary.instance.get_time_zone(security),
                IsDayLight = PublicDictionary.instance.get_time_daylights(security),
                TimeZoneConvert = -8 * 3600,
                IsDayLightConvert = false
            };
        }

        private Quotation.QuotationList ParseTrendReplyData(Security security, IEnumerable<Privotec.Core.QuoteField> fields, Privotec.Core.TrendReplyData trendReplyData)
        {
            Quotation.QuotationList list = new Quotation.QuotationList();
            // All numeric fields share the security's decimal count in StrValue, so with 2
            // decimals the value 7 becomes "7.00".
            uint priceUnit = security.GetCodeDecimal();
            list.Security = new Base.Security { Market = security.Market.ToString(), Code = security.Code.ToString() };
            foreach (Privotec.Core.TrendReplyDataItem trendReplyDataItem in trendReplyData.data)
            {
                Quotation.RealtimeData realtimeData = new Quotation.RealtimeData();
                // date_time is only formatted here, with no arithmetic, unlike the integer
                // timestamps in the candle handler.
                realtimeData.Time = trendReplyDataItem.date_time.ToString("yyyy-MM-ddTHH:mm:ss");
                foreach (Privotec.Core.QuoteField field in fields)
                {
                    // Requested fields missing from a point are left out, and output keeps the
                    // requested field order.
                    if (trendReplyDataItem.field_values.ContainsKey(field))
                    {
                        Quotation.FieldData fieldData = new Quotation.FieldData();
                        fieldData.Id = field.FieldID;
                        string fieldValueStr = trendReplyDataItem.field_values[field].ToString();
                        double value = 0.0;
                        if (Double.TryParse(fieldValueStr, out value))
                        {
                            if (Double.IsNaN(value))
                            {
                                // A NaN drops the field from this point only; the point itself is
                                // still added.
                                continue;
                            }
                            fieldData.Value = value;
                            fieldData.StrValue = value.ToString($"F{priceUnit}");
                        }
                        else
                        {
                            fieldData.StrValue = fieldValueStr;
                        }
                        realtimeData.List.Add(fieldData);
                    }
                }
                list.List.Add(realtimeData);
            }
            return list;
        }
    }
}
