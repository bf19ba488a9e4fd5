using System.Data;
using System.Xml.Linq;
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

        /// <summary>The request as typed in the debug window: "op {json args}".</summary>
        public string RequestString => ToString();

        public override string ToString() => $"{Operation} {Args.ToString(Formatting.None)}";
    }

    /// <summary>The subscription a push answers: its kind and arguments.</summary>
    public class PushKey
    {
        public PushKey(string kind, JObject args)
        {
            Kind = kind;
            Args = args;
        }

        public string Kind { get; }
        public JObject Args { get; }
        /// <summary>The subscription in the form of a typed request, shared by every push it gets.</summary>
        public string SharedKey => $"{Kind} {Args?.ToString(Formatting.None)}";
    }

    /// <summary>A reply or push from a quote server. InstanceID is that of the request (0 for a push).</summary>
    public abstract class DataResponse
    {
        public int InstanceID { get; init; }
        public int InstanceId => InstanceID;
        public int Status { get; init; }
        public string Message { get; init; }
        private JToken data;
        public JToken Data { get => data; init => data = value; }
        public bool IsPush { get; init; }
        /// <summary>The subscription of a push; null for a reply.</summary>
        public PushKey PushKey { get; internal set; }

        /// <summary>Lets go of the reply's data once it has been read.</summary>
        public void Reset() => data = null;
        public virtual bool IsBad => Status != 0 || Data is null || Data.Type == JTokenType.Null;

        public virtual string AsString() => Data?.ToString(Formatting.None) ?? string.Empty;

        /// <summary>The reply as XML for the debug monitor: its state, and its data where the names allow.</summary>
        public string ToXml()
        {
            var root = new XElement("response", new XAttribute("id", InstanceID), new XAttribute("status", Status), new XAttribute("push", IsPush));
            if (!string.IsNullOrEmpty(Message))
                root.Add(new XAttribute("msg", Message));
            try
            {
                if (Data is JObject)
                    root.Add(JsonConvert.DeserializeXNode(Data.ToString(Formatting.None), "data").Root);
                else if (Data is not null)
                    root.Add(new XElement("data", AsString()));
            }
            catch (Exception e) when (e is JsonException or System.Xml.XmlException)
            {
                root.Add(new XElement("data", AsString()));
            }
            return root.ToString();
        }

        /// <summary>The rows of the reply in one table: a column for the security and one for each field any row holds.</summary>
        public DataTable AsMergedSingleDataTable()
        {
            var table = new DataTable();
            foreach (var row in Data?["rows"] as JArray ?? new JArray())
            {
                var cells = new Dictionary<string, string>();
                foreach (var (name, value) in row as JObject ?? new JObject())
                    if (value is JObject inner)
                        foreach (var (field, v) in inner)
                            cells[field] = v.ToString();
                    else
                        cells[name] = value.ToString();
                foreach (var name in cells.Keys.Where(n => !table.Columns.Contains(n)))
                    table.Columns.Add(name);
                var line = table.NewRow();
                foreach (var (name, value) in cells)
                    line[name] = value;
                table.Rows.Add(line);
            }
            return table;
        }
        public override string ToString() => IsBad ? $"bad response {Status} {Message}" : AsString();
    }

    public class DataResponseV2 : DataResponse
    {
        public static DataResponseV2 Bad(int instanceId, string message) => new() { InstanceID = instanceId, Status = -1, Message = message };

        /// <summary>The rows of a quote reply or push, by security: field to number or text.</summary>
        public Dictionary<Security, Dictionary<Field, object>> AsPushChanged() => QuoteRows.Read(Data);

        /// <summary>The rows of a series reply ({"rows":[{field:value}]}), in order.</summary>
        public List<Dictionary<Field, FieldValue>> GetDataSetToDictionaryList() => QuoteRows.Series(Data);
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

namespace Privotec.Core
{
    public static class DataResponseV2Extension
    {
        /// <summary>Lets go of the data of replies that have been read.</summary>
        public static void Reset(this IEnumerable<Protocols.DataResponseV2> responses)
        {
            foreach (var response in responses ?? Enumerable.Empty<Protocols.DataResponseV2>())
                response?.Reset();
        }
    }
}
