/*
 * The request types the quote servers answer, as the debug monitor lists them and the passport's
 * server groups are ordered by: each operation of the wire protocol (Protocol.cs) with its number,
 * its remark and the service tag of the group that serves it ("" is the default group).
 */
namespace Privotec.Core.Protocols
{
    public class RequestTypeInfo
    {
        public RequestTypeInfo(string remarks) => Remarks = remarks;

        public string Remarks { get; }
    }

    public class RequestTypeV2 : IEquatable<RequestTypeV2>
    {
        public RequestTypeV2(int requestId, string operation, string remarks)
        {
            RequestID = requestId;
            Operation = operation;
            Info = new RequestTypeInfo(remarks);
        }

        public int RequestID { get; }
        public string Operation { get; }
        public RequestTypeInfo Info { get; }

        public bool Equals(RequestTypeV2 other) => other is not null && other.RequestID == RequestID;
        public override bool Equals(object obj) => Equals(obj as RequestTypeV2);
        public override int GetHashCode() => RequestID;
    }

    public class RequestTypeV3 : IEquatable<RequestTypeV3>
    {
        public RequestTypeV3(string name) => Name = name;

        public string Name { get; }

        public bool Equals(RequestTypeV3 other) => other is not null && other.Name == Name;
        public override bool Equals(object obj) => Equals(obj as RequestTypeV3);
        public override int GetHashCode() => Name?.GetHashCode() ?? 0;
    }

    public class RequestFunction
    {
        public RequestFunction(string operation, string serverTag = "")
        {
            Operation = operation;
            ServerTag = serverTag;
        }

        public string Operation { get; }
        public string ServerTag { get; }
    }

    public static class Constants
    {
        public static Dictionary<RequestTypeV2, RequestFunction> RequestTypeV2Dictionary { get; } = new[]
        {
            new RequestTypeV2(1, "time", "服务器时间"),
            new RequestTypeV2(2, "realtime", "实时行情"),
            new RequestTypeV2(3, "sorted", "排序"),
            new RequestTypeV2(4, "query", "代码查询"),
            new RequestTypeV2(5, "fuzzy", "模糊查询"),
            new RequestTypeV2(6, "candle", "K线"),
            new RequestTypeV2(7, "trend", "分时"),
            new RequestTypeV2(8, "trade", "成交明细"),
            new RequestTypeV2(9, "timeinfo", "交易时间"),
            new RequestTypeV2(10, "info", "资讯"),
            new RequestTypeV2(11, "wencai", "问财"),
            new RequestTypeV2(12, "industries", "行业"),
            new RequestTypeV2(13, "finance", "财务"),
            new RequestTypeV2(14, "mainfund", "主力资金"),
            new RequestTypeV2(15, "file", "资讯文件"),
            new RequestTypeV2(16, "cbas", "统计"),
        }.ToDictionary(t => t, t => new RequestFunction(t.Operation));

        public static Dictionary<RequestTypeV3, RequestFunction> RequestTypeV3Dictionary { get; } = new[]
        {
            "statselect", "statscalc", "statssort", "wencai", "events",
        }.ToDictionary(op => new RequestTypeV3(op), op => new RequestFunction(op));

        /// <summary>The V2 request type of an operation, or null.</summary>
        public static RequestTypeV2 RequestTypeOf(string operation) => RequestTypeV2Dictionary.Keys.FirstOrDefault(t => t.Operation == operation);
    }
}
