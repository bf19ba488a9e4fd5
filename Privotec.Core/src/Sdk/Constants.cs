/*
 * The request types of the quote protocol (the "op" names of QuoteProtocol), V2 and V3, each with
 * the service tag of the server group that answers it and a remark that the debug window's traffic
 * filter shows. A type equals another of its version with the same RequestID, so a lookup with
 * new RequestTypeV3("select") finds the registered entry.
 */
namespace Privotec.Core
{
    public class RequestTypeInfo
    {
        public string Remarks { get; init; } = string.Empty;
    }

    public abstract class RequestType
    {
        protected RequestType(string requestID, string remarks, string serverTag)
        {
            RequestID = requestID;
            Info = new RequestTypeInfo { Remarks = remarks ?? string.Empty };
            ServerTag = serverTag ?? string.Empty;
        }

        public string RequestID { get; }
        public RequestTypeInfo Info { get; }
        public string ServerTag { get; }

        public override bool Equals(object obj) => obj is RequestType other && other.GetType() == GetType() && other.RequestID == RequestID;
        public override int GetHashCode() => RequestID?.GetHashCode() ?? 0;
        public override string ToString() => RequestID;
    }

    public class RequestTypeV2 : RequestType
    {
        public RequestTypeV2(string requestID, string remarks = "", string serverTag = "") : base(requestID, remarks, serverTag) { }
    }

    public class RequestTypeV3 : RequestType
    {
        public RequestTypeV3(string requestID, string remarks = "", string serverTag = "") : base(requestID, remarks, serverTag) { }
    }

    public static class Constants
    {
        public static readonly IReadOnlyDictionary<RequestTypeV2, RequestTypeV2> RequestTypeV2Dictionary = Table(
            new RequestTypeV2("realtime", "实时行情"), new RequestTypeV2("sorted", "排序"), new RequestTypeV2("candle", "K线"),
            new RequestTypeV2("trend", "分时"), new RequestTypeV2("trade", "成交明细"), new RequestTypeV2("query", "查询"),
            new RequestTypeV2("fuzzy", "模糊搜索"), new RequestTypeV2("industries", "行业"), new RequestTypeV2("info", "资讯"),
            new RequestTypeV2("finance", "财务"), new RequestTypeV2("finance_core", "核心财务"),
            new RequestTypeV2("finance_standard", "标准财务"), new RequestTypeV2("finance_terms", "财务条目"),
            new RequestTypeV2("mainfund", "主力资金"), new RequestTypeV2("timeinfo", "交易时间"), new RequestTypeV2("file", "信息文件"),
            new RequestTypeV2("wencai", "问财"), new RequestTypeV2("cbas", "统计"));

        public static readonly IReadOnlyDictionary<RequestTypeV3, RequestTypeV3> RequestTypeV3Dictionary = Table(
            new RequestTypeV3("select", "选股", "select"), new RequestTypeV3("statselect", "条件选股"),
            new RequestTypeV3("statscalc", "统计计算"), new RequestTypeV3("statssort", "统计排序"),
            new RequestTypeV3("events", "短线精灵"), new RequestTypeV3("wencai", "问财"));

        private static IReadOnlyDictionary<T, T> Table<T>(params T[] types) where T : RequestType => types.ToDictionary(t => t);
    }
}
