/*
 * Returns the trading-day timeline for one security. The data center's today-time info is turned
 * into text, read line by line as key=value pairs and copied into a TrendTimeLineResponse. The
 * timeindex entry is a comma list of packed times, which GarvitiaTimeToDateTime unpacks before
 * they are sent as Unix seconds. The other keys become numbers or strings as they stand, and lines
 * with unknown keys are ignored.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Google.Protobuf;
using Privotec.Core;
using Security = Privotec.Core.Security;
namespace ZenveFen.NET.SDK
{
    internal class TrendTimeLineWorker : IWorker
    {
        public Quotation.RequestType WorkerType => Quotation.RequestType.TrendTimeLine;

        public async Task<Quotation.QuotationResponse> DoWork(ByteString byteString)
        {
            Base.Security quotationSecurity = Base.Security.Parser.ParseFrom(byteString);
            Security security = new Security(quotationSecurity.Market, quotationSecurity.Code);
            TodayTimeInfo timeInfo = await DataCenter.Current.RequestTodayTimeInfoV2(security);
            string timeString = timeInfo.AsString();

            Quotation.TrendTimeLineResponse response = ParseTrendTimeLine(timeString);
            Privotec.Core.Protocols.Logger.Info("交易请求时间轴数据返回：AuctionTime = " + response.AuctionTime + ", TimeIndex = " + response.TimeIndex + "," +
                $"DayLight = {response.Daylight}," +
                $"MarketTimeZone = {response.MarketTimezone}," +
                "TradeDate = " + response.TradeDate + "," +
                $"NewMinute = {response.NewMinute}", true);

            return new Quotation.QuotationResponse { ResponseData = response.ToByteString() };
        }

        private Quotation.TrendTimeLineResponse ParseTrendTimeLine(string data)
        {
            Quotation.TrendTimeLineResponse response = new Quotation.TrendTimeLineResponse();
            if (!string.IsNullOrEmpty(data))
            {
                // Lines are split on '\n' only. A line is used only when it holds exactly one '=',
                // so a value containing '=' causes the whole line to be skipped.
                string[] items = data.Split('\n');
                foreach (var item in items)
                {
                    string[] keyVal = item.Split('=');
                    if (keyVal.Length == 2)
                    {
                        if (keyVal[0] == "timeindex")   //时间轴
                        {
                            StringBuilder timeIndex = new StringBuilder();
                            var timeArray = keyVal[1].Split(',');
                            foreach (var timeStr in timeArray)
                            {
                                Int64 time = 0;
                                // Entries that are not integers, including empty ones, are
                                // dropped.
                                if (Int64.TryParse(timeStr, out time))
                                {
                                    //时间转化
                                    var newTime = new DateTimeOffset(GarvitiaTimeToDateTime(time)).ToUnixTimeSeconds();
                                    // The unpacked DateTime has unspecified kind, so
                                    // DateTimeOffset reads it with the machine's local offset
                                    // before turning it into Unix seconds.
                                    timeIndex.Append(newTime);
                                    // Every value is followed by a comma, so a non-empty result
                                    // always ends with one, e.g. "a,b,".
                                    timeIndex.Append(",");
                                }
                            }
                            response.TimeIndex = timeIndex.ToString();
                        }
                        else if (keyVal[0] == "daylight")    //是否为夏令时
                        {
                            int val;
                            // A failed parse leaves val at 0, so a bad daylight value is sent as
                            // 0. By contrast, markettimezone keeps its previous value on failure.
                            int.TryParse(keyVal[1], out val);
                            response.Daylight = val;
                        }
                        else if (keyVal[0] == "markettimezone")   //时区
                        {
                            int val = 0;
                            if (int.TryParse(keyVal[1], out val))
                            {
                                response.MarketTimezone = val;
                            }
                        }
                        else if (keyVal[0] == "newminute") //第几个一分钟（N/A）
                        {
                            int val;
                            // As with daylight, a failed parse sends 0.
                            int.TryParse(keyVal[1], out val);
                            response.NewMinute = val;
                        }
                        else if (keyVal[0] == "tradedate")  //交易日
                        {
                            // Trade date and auction time are copied as text, unparsed.
                            response.TradeDate = keyVal[1];
                        }
                        else if (keyVal[0] == "auctiontime")    //集合竞价时间
                        {
                            response.AuctionTime = keyVal[1];
                        }
                    }
                }
            }
            return response;
        }

        /// <summary>
        /// Reverses the packing in KLineDataWorker.ToGarvitiaTime: six bits of minute, five of
        /// hour, five of day, four of month and eight of years since 1900. For example, 606 yields
        /// minute 606 &amp; 63 = 30 and hour (606 &gt;&gt; 6) &amp; 31 = 9. Seconds are always 0,
        /// and a value whose month or day field is 0 makes the DateTime constructor throw.
        /// </summary>
        private DateTime GarvitiaTimeToDateTime(Int64 time)
        {
            Int64 minute = time & 0x3F;
            Int64 hour = (time >> 6) & 0x1F;
            Int64 day = (time >> 11) & 0x1F;
            Int64 month = (time >> 16) & 0x0F;
            Int64 year = (time >> 20) & 0xFF;
            return new DateTime((int)(year + 1900), (int)month, (int)day, (int)hour, (int)minute, 0);
        }
    }
}
