/*
 * Encodings and byte helpers of the SDK's protocols.
 * - GbkEncoding: code page 936, from the code-pages provider registered here.
 * - MakeQueryString: "k1=v1&k2=v2" in the dictionary's order, values as given (the text is GBK
 *   encoded and Base64 wrapped afterwards, so nothing is escaped).
 * - SelfStockBase64: Base64 whose '+' and '/' become '-' and '_', so the text can be posted as an
 *   unescaped form value; padding is kept. The decoder takes either alphabet, with or without
 *   padding.
 * - HexinBase64Special: the same alphabet without padding, for data handed to the trade program.
 * - EncodeSignature: the signature as a zero-terminated string, like the passport text it travels
 *   with in the auth packet.
 * - Time stamps: Unix seconds (or microseconds); a zone is given as seconds west of UTC
 *   (-28800 for UTC+8) plus a daylight-saving flag.
 */
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace Privotec.Core.Protocols
{
    public static class PrivotecHelper
    {
        static PrivotecHelper()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            GbkEncoding = Encoding.GetEncoding(936);
        }

        public static Encoding GbkEncoding { get; }

        public static string MakeQueryString(IDictionary<string, string> kvs)
        {
            return string.Join("&", kvs.Select(kv => kv.Key + "=" + kv.Value));
        }

        public static string SelfStockBase64Encode(byte[] data)
        {
            return Convert.ToBase64String(data).Replace('+', '-').Replace('/', '_');
        }

        public static byte[] SelfStockBase64Decode(string text)
        {
            var s = text.Trim().Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(s.PadRight(s.Length + (4 - s.Length % 4) % 4, '='));
        }

        /// <summary>
        /// Decodes into a new buffer and sets length to its byte count; text that is not Base64
        /// gives an empty buffer and 0.
        /// </summary>
        public static byte[] SelfStockBase64Decode(this string text, ref int length)
        {
            byte[] data;
            try
            {
                data = SelfStockBase64Decode(text ?? string.Empty);
            }
            catch (FormatException)
            {
                data = Array.Empty<byte>();
            }
            length = data.Length;
            return data;
        }

        public static string GarvitiaBase64SpecialEncode(byte[] data)
        {
            return SelfStockBase64Encode(data).TrimEnd('=');
        }

        public static byte[] EncodeSignature(byte[] signature)
        {
            return CombineBytes(signature, new byte[1]);
        }

        /// <summary>
        /// The struct's bytes as Marshal lays them out (its StructLayout decides the packing).
        /// </summary>
        public static byte[] StructToBytes<T>(T value) where T : struct
        {
            var bytes = new byte[Marshal.SizeOf<T>()];
            var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                Marshal.StructureToPtr(value, handle.AddrOfPinnedObject(), false);
            }
            finally
            {
                handle.Free();
            }
            return bytes;
        }

        public static byte[] CombineBytes(params byte[][] parts)
        {
            var result = new byte[parts.Sum(p => p.Length)];
            int offset = 0;
            foreach (var part in parts)
            {
                Buffer.BlockCopy(part, 0, result, offset, part.Length);
                offset += part.Length;
            }
            return result;
        }

        /// <summary>
        /// The program's main file: the entry assembly, whose version and product name the
        /// terminal reports.
        /// </summary>
        public static string GetProductFile()
        {
            var entry = Assembly.GetEntryAssembly()?.Location;
            return string.IsNullOrEmpty(entry) ? Environment.ProcessPath : entry;
        }

        /// <summary>
        /// The folder the program runs from.
        /// </summary>
        public static string GetProductPath()
        {
            return AppContext.BaseDirectory;
        }

        /// <summary>The argument's Time moved from the market's zone to the zone converted to.</summary>
        public static DateTime TimeToOtherDateTime(ConvertTimeArg arg) => arg.Time.AddHours(arg.Hours);

        public static DateTime UnixTimeStampToDateTime(long seconds)
        {
            return DateTimeOffset.FromUnixTimeSeconds(seconds).LocalDateTime;
        }

        public static DateTime ConvertMicroSecondsStampToDateTime(long microSeconds)
        {
            return DateTime.UnixEpoch.AddTicks(microSeconds * 10).ToLocalTime();
        }

        /// <summary>
        /// Unix seconds of a wall-clock time in the given zone, e.g. 2024-01-02 09:30 at -28800 is
        /// 2024-01-02 01:30 UTC.
        /// </summary>
        public static long ToTimeStamp(this DateTime time, int timeZone, bool isDayLight)
        {
            var utc = DateTime.SpecifyKind(time, DateTimeKind.Utc).AddSeconds(timeZone - (isDayLight ? 3600 : 0));
            return (long)(utc - DateTime.UnixEpoch).TotalSeconds;
        }
    }
}
