/*
 * The wire protocol between DataCenter's sessions and the quote servers: each frame is a 4-byte
 * big-endian length followed by that many bytes of UTF-8 JSON.
 *   request  {"id":n,"op":"realtime","args":{...}}
 *   reply    {"id":n,"status":0,"msg":"","data":{...}}       (status != 0 is a bad reply)
 *   push     {"id":0,"push":subscriptionId,"data":{...}}
 * Fields travel under their QuoteFields member names, securities under their string form.
 */
using System.Buffers.Binary;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Privotec.Core.Protocols
{
    public static class QuoteProtocol
    {
        public static async Task WriteFrameAsync(Stream stream, JObject frame, SemaphoreSlim gate, CancellationToken token = default)
        {
            var body = Encoding.UTF8.GetBytes(frame.ToString(Formatting.None));
            var buffer = new byte[4 + body.Length];
            BinaryPrimitives.WriteInt32BigEndian(buffer, body.Length);
            body.CopyTo(buffer, 4);
            await gate.WaitAsync(token);
            try { await stream.WriteAsync(buffer, token); }
            finally { gate.Release(); }
        }

        /// <summary>The next frame, or null when the peer has closed the stream.</summary>
        public static async Task<JObject> ReadFrameAsync(Stream stream, CancellationToken token = default)
        {
            var head = new byte[4];
            if (!await ReadExactlyAsync(stream, head, token))
                return null;
            var body = new byte[BinaryPrimitives.ReadInt32BigEndian(head)];
            if (!await ReadExactlyAsync(stream, body, token))
                return null;
            return JObject.Parse(Encoding.UTF8.GetString(body));
        }

        private static async Task<bool> ReadExactlyAsync(Stream stream, byte[] buffer, CancellationToken token)
        {
            try
            {
                await stream.ReadExactlyAsync(buffer, token);
                return true;
            }
            catch (Exception e) when (e is EndOfStreamException or IOException or SocketException or ObjectDisposedException)
            {
                return false;
            }
        }
    }

    /// <summary>The wire names of the quote fields: the member names of QuoteFields.</summary>
    public static class FieldNames
    {
        private static readonly Dictionary<string, QuoteField> byName = typeof(QuoteFields)
            .GetFields(BindingFlags.Public | BindingFlags.Static)
            .Where(f => f.FieldType == typeof(QuoteField))
            .ToDictionary(f => f.Name, f => (QuoteField)f.GetValue(null));
        private static readonly Dictionary<uint, string> byId = byName.GroupBy(p => p.Value.FieldID).ToDictionary(g => g.Key, g => g.First().Key);

        public static string NameOf(Field field) => field is not null && byId.TryGetValue(field.FieldID, out var name) ? name : null;

        public static QuoteField FieldOf(string name) => name is not null && byName.TryGetValue(name, out var field) ? field : null;

        public static JArray ToJson(IEnumerable<Field> fields) => new(fields?.Select(NameOf).Where(n => n is not null).Distinct() ?? Enumerable.Empty<string>());
    }
}
