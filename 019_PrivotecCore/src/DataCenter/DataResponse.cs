using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Privotec.Core.Protocols
{
    /// <summary>A request as sent to a quote server; the debug monitor sees each one.</summary>
    public class DataRequest
    {
        private static int lastId;

        public int InstanceID { get; } = Interlocked.Increment(ref lastId);
        public string Operation { get; }
        public JObject Args { get; }
        public DateTime Time { get; } = DateTime.Now;

        public DataRequest(string operation, JObject args)
        {
            Operation = operation;
            Args = args ?? new JObject();
        }

        public override string ToString() => $"{Operation} {Args.ToString(Formatting.None)}";
    }

    /// <summary>A reply or push from a quote server. InstanceID is that of the request (0 for a push).</summary>
    public abstract class DataResponse
    {
        public int InstanceID { get; init; }
        public int InstanceId => InstanceID;
        public int Status { get; init; }
        public string Message { get; init; }
        public JToken Data { get; init; }
        public bool IsPush { get; init; }
        public virtual bool IsBad => Status != 0 || Data is null || Data.Type == JTokenType.Null;

        public string AsString() => Data?.ToString(Formatting.None) ?? string.Empty;
        public override string ToString() => IsBad ? $"bad response {Status} {Message}" : AsString();
    }

    public class DataResponseV2 : DataResponse
    {
        public static DataResponseV2 Bad(int instanceId, string message) => new() { InstanceID = instanceId, Status = -1, Message = message };

        /// <summary>The rows of a quote reply or push, by security: field to number or text.</summary>
        public Dictionary<Security, Dictionary<Field, object>> AsPushChanged() => QuoteRows.Read(Data);
    }

    public class DataResponseV3 : DataResponse
    {
        public static DataResponseV3 Bad(int instanceId, string message) => new() { InstanceID = instanceId, Status = -1, Message = message };
    }

    /// <summary>Reads the row tables of the replies: {"rows":[{"s":security,"f":{field:value}}],"total":n}.</summary>
    internal static class QuoteRows
    {
        public static Dictionary<Security, Dictionary<Field, object>> Read(JToken data, IEnumerable<Field> only = null)
        {
            var result = new Dictionary<Security, Dictionary<Field, object>>();
            if (data?["rows"] is not JArray rows)
                return result;
            var wanted = only?.Where(f => f is not null).ToHashSet();
            foreach (var row in rows)
            {
                var security = new Security((string)row["s"]);
                if (security.IsBad())
                    continue;
                if (!result.TryGetValue(security, out var values))
                    result[security] = values = new Dictionary<Field, object>();
                if (row["f"] is JObject fields)
                    foreach (var (name, value) in fields)
                        if (FieldNames.FieldOf(name) is { } field && (wanted is null || wanted.Contains(field)))
                            values[field] = ToValue(value);
            }
            return result;
        }

        public static object ToValue(JToken value) => value?.Type switch
        {
            JTokenType.Integer or JTokenType.Float => (double)value,
            JTokenType.String => (string)value,
            JTokenType.Boolean => (bool)value ? 1.0 : 0.0,
            _ => double.NaN,
        };

        public static FieldValue ToFieldValue(JToken value) => value?.Type switch
        {
            JTokenType.Integer => new FieldValue((long)value),
            JTokenType.Float => new FieldValue((double)value),
            JTokenType.String => new FieldValue((string)value),
            _ => FieldValue.bad_value,
        };

        /// <summary>The securities of the rows, in reply order.</summary>
        public static List<Security> Securities(JToken data)
            => (data?["rows"] as JArray)?.Select(r => new Security((string)r["s"])).Where(s => s.IsGood()).ToList() ?? new List<Security>();

        /// <summary>The field rows of a series reply: {"s":security,"rows":[{field:value}]}.</summary>
        public static List<Dictionary<Field, FieldValue>> Series(JToken data)
        {
            var result = new List<Dictionary<Field, FieldValue>>();
            if (data?["rows"] is not JArray rows)
                return result;
            foreach (var row in rows.OfType<JObject>())
            {
                var values = new Dictionary<Field, FieldValue>();
                foreach (var (name, value) in row)
                    if (FieldNames.FieldOf(name) is { } field)
                        values[field] = ToFieldValue(value);
                result.Add(values);
            }
            return result;
        }
    }
}
