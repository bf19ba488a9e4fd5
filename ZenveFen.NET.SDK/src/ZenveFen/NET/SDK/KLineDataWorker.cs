/*
 * Fetches candles for one security and period and returns them as timestamped field lists. DoWork
 * decodes the request and maps the numeric period onto a known Period. It converts the optional
 * end time into the form the candle query expects, adds the date_time field and maps the reversal
 * type onto a right status before calling RequestCandleV2. ParseCandleReplyData turns each candle
 * into a RealtimeData entry, reading date_time differently for intraday and multi-day periods.
 * ToGarvitiaTime packs a time into the same bit layout that TrendTimeLineWorker unpacks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Google.Protobuf;
using Privotec.Core;
using Privotec.Core.Protocols;
namespace ZenveFen.NET.SDK
{
    internal class KLineDataWorker : IWorker
    {
        public Quotation.RequestType WorkerType => Quotation.RequestType.KlineData;

        /// <summary>
        /// Known periods, searched by real ID so that a request gets the matching predefined Period
        /// with its flags. The list is filled once per worker instance and only read afterwards.
        /// </summary>
        private List<Period> _defaultPeriods;

        public KLineDataWorker()
        {
            _defaultPeriods = new List<Period>();
            _defaultPeriods.Add(Periods.day);
            _defaultPeriods.Add(Periods.trend);
            _defaultPeriods.Add(Periods.week);
            _defaultPeriods.Add(Periods.month);
            _defaultPeriods.Add(Periods.season);
            _defaultPeriods.Add(Periods.year);
            _defaultPeriods.Add(Periods.one_min);
            _defaultPeriods.Add(Periods.three_min);
            _defaultPeriods.Add(Periods.five_min);
            _defaultPeriods.Add(Periods.fifteen_min);
            _defaultPeriods.Add(Periods.thirty_min);
            _defaultPeriods.Add(Periods.sixty_min);
            _defaultPeriods.Add(Periods.candle_financial);
            _defaultPeriods.Add(Periods.tick);
            _defaultPeriods.Add(Periods.five_sec);
            _defaultPeriods.Add(Periods.ten_sec);
            _defaultPeriods.Add(Periods.fifteen_sec);
            _defaultPeriods.Add(Periods.thirty_sec);
        }

        public async Task<Quotation.QuotationResponse> DoWork(ByteString byteString)
        {
            Quotation.KlineDataRequest klineDataRequest = Quotation.KlineDataRequest.Parser.ParseFrom(byteString);
            Privotec.Core.Security security = new Privotec.Core.Security(klineDataRequest.Security.Market, klineDataRequest.Security.Code);
            Privotec.Core.Period period = _defaultPeriods.FirstOrDefault(item => item.GetRealId() == klineDataRequest.Period);
            // An ID not in the list gets a new Period with an empty name, so unknown periods are
            // still passed to the query rather than rejected.
            if (period == null)
            {
                period = new Period(klineDataRequest.Period, string.Empty);
            }
            Int32 requestCount = klineDataRequest.KlineCount;
            // "0" is sent when EndTime is missing or not in the exact yyyy-MM-ddTHH:mm:ss form.
            string endTime = "0";
            if (DateTime.TryParseExact(klineDataRequest.EndTime, "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsedTime))
            {
                endTime = GetEndTime(period, parsedTime);
            }
            //输出参数
            List<Privotec.Core.QuoteField> fields = klineDataRequest.Fields.Select(item => new QuoteField(item, string.Empty, Privotec.Core.FieldDataType.Double)).ToList();
            //确保必返回的字段
            if (!fields.Contains(Privotec.Core.QuoteFields.date_time))
            {
                // date_time is appended when absent, because ParseCandleReplyData reads it by key
                // from every candle to set the Time.
                fields.Add(Privotec.Core.QuoteFields.date_time);
            }
            //复权类型转化
            Privotec.Core.RightStatus rightStatus = Privotec.Core.RightStatus.no_right;
            // Any reversal type outside these three cases leaves the no_right default.
            switch (klineDataRequest.ReversalType)
            {
                case Quotation.ReversalType.NoReversal:
                    rightStatus = Privotec.Core.RightStatus.no_right;
                    break;
                case Quotation.ReversalType.PreReversal:
                    rightStatus = Privotec.Core.RightStatus.pre_right;
                    break;
                case Quotation.ReversalType.PostReversal:
                    rightStatus = Privotec.Core.RightStatus.post_right;
                    break;
            }
            Logger.Info($"交易日志：KLine请求数据: security:{security}, period:{period}, requestCount:{requestCount}, endTime:{endTime}, fields:{string.Join(",", fields.Select(item => item.ToString()))}", true);
            Quotation.KlineDataResponse response = new Quotation.KlineDataResponse();
            Privotec.Core.RightArgs rights = new Privotec.Core.RightArgs { Status = rightStatus, IsVolumeExclude = false };
            IEnumerable<DataResponseV2> responsesV2 = await DataCenter.Current.RequestCandleV2(security, period, requestCount, endTime, fields, rights);
            DataResponseV2 responseV2 = responsesV2.FirstOrDefault();
            // A missing or bad first response is only logged. Processing continues, and the reply
            // is built from whatever CandleReplyDataV2 produces.
            if (responseV2 == null || responseV2.IsBad)
            {
                Logger.Warning("FetchTradingKLineData response is bad", logPrint: true);
            }
            CandleReplyDataV2 replyData = new CandleReplyDataV2(responsesV2, period, null);
            Quotation.QuotationList kLines = ParseCandleReplyData(security, period, fields, replyData);
            response.List.Add(kLines);
            Logger.Info("交易日志：KLine返回数据: " + response.ToByteString().ToStringUtf8(), true);
            return new Quotation.QuotationResponse { ResponseData = response.ToByteString() };
        }

        private Quotation.QuotationList ParseCandleReplyData(Privotec.Core.Security security, Privotec.Core.Period period, IEnumerable<Privotec.Core.QuoteField> fields, Privotec.Core.CandleReplyDataV2 candleReplyData)
        {
            Quotation.QuotationList list = new Quotation.QuotationList();
            // Every numeric field, not only prices, gets this many decimals in StrValue; for
            // example, 2 turns 10.456 into "10.46".
            uint priceUnit = security.GetCodeDecimal();
            list.Security = new Base.Security { Market = security.Market.ToString(), Code = security.Code.ToString() };
            for (int index = 0; index < candleReplyData.data.Count; ++index)
            {
                Dictionary<Privotec.Core.Field, Privotec.Core.FieldValue> fieldValues = candleReplyData.data[index];
                Quotation.RealtimeData realtimeData = new Quotation.RealtimeData();
                DateTime candleDate = DateTime.MinValue;
                // Intraday periods carry date_time as Unix seconds, shifted by eight hours through
                // UnixTimeStampToDateTime. Multi-day periods carry it as an int laid out as
                // yyyyMMdd, split into x / 10000, (x % 10000) / 100 and x % 100, with the time
                // left at midnight.
                if (!period.IsOverDay)
                {
                    candleDate = UnixTimeStampToDateTime(fieldValues[Privotec.Core.QuoteFields.date_time].ValueAsInt64(), true);
                }
                else
                {
                    int candleDateInt = fieldValues[Privotec.Core.QuoteFields.date_time].ValueAsInt32();
                    candleDate = new DateTime(candleDateInt / 10000, (candleDateInt % 10000) / 100, candleDateInt % 100);
                }
                realtimeData.Time = candleDate.ToString("yyyy-MM-ddTHH:mm:ss");
                // Output follows the order of the requested fields, and fields absent from a
                // candle are left out.
                foreach (Privotec.Core.QuoteField field in fields)
                {
                    if (fieldValues.ContainsKey(field))
                    {
                        Quotation.FieldData fieldData = new Quotation.FieldData();
                        fieldData.Id = field.FieldID;
                        string fieldValueStr = fieldValues[field].ToString();
                        double value = 0.0;
                        if (Double.TryParse(fieldValueStr, out value))
                        {
                            // A NaN drops the field from this candle's list entirely.
                            if (Double.IsNaN(value))
                            {
                                continue;
                            }
                            fieldData.Value = value;
                            fieldData.StrValue = value.ToString($"F{priceUnit}");
                        }
                        else
                        {
                            // Values that do not parse as numbers are passed through as text, with
                            // Value left unset.
                            fieldData.StrValue = fieldValueStr;
                        }
                        realtimeData.List.Add(fieldData);
                    }
                }
                list.List.Add(realtimeData);
            }
            return list;
        }

        /// <summary>
        /// Minute periods send the packed integer as a decimal string and drop the seconds. All
        /// other periods send the date as yyyyMMdd and drop the time of day.
        /// </summary>
        private string GetEndTime(Privotec.Core.Period period, DateTime time)
        {
            if (period.IsMinute)
            {
                return ToGarvitiaTime(time).ToString();
            }
            else
            {
                return time.ToString("yyyyMMdd");
            }
        }

        /// <summary>
        /// Packs minute into bits 0-5, hour into 6-10, day into 11-15, month into 16-19 and years
        /// since 1900 into 20-27. Each part is masked so an out-of-range value cannot spill into
        /// its neighbours. For example, minute 30 and hour 9 give 30 + (9 &lt;&lt; 6) = 606, and
        /// day 15 adds 15 &lt;&lt; 11 = 30720.
        /// </summary>
        private Int64 ToGarvitiaTime(DateTime dateTime)
        {
            return (dateTime.Minute & 0x3F) + ((dateTime.Hour & 0x1F) << 6) + ((dateTime.Day & 0x1F) << 11) + ((dateTime.Month & 0x0F) << 16) + (((dateTime.Year - 1900) & 0xFF) << 20);
        }

        /// <summary>
        /// When localtime is true the epoch starts at 08:00 instead of midnight. The result is then
        /// eight hours ahead of the UTC instant while still marked DateTimeKind.Utc.
        /// </summary>
        private DateTime UnixTimeStampToDateTime(Int64 timestamp, bool localtime = false)
        {
            int hourOffset = 0;
            if (localtime)
            {
                hourOffset = 8;
            }
            DateTime dtDateTime = new DateTime(1970, 1, 1, hourOffset, 0, 0, DateTimeKind.Utc);
            return dtDateTime.AddSeconds(timestamp);
        }
    }
}
