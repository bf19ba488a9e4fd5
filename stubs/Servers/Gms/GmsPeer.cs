// Stand-in for the GMS session server that CSharpGMS reaches through the GmsSessionSdk stand-in
// (stubs/native/GmsSessionSdk), on 127.0.0.1. Frames: u32 length of the rest, u8 type, u32 sequence,
// u16 word (service type or status), u32 header length, header, body; little-endian.
// A session is admitted when its auth info names a passport; a request is answered with the length
// and SHA-256 of its body; a pushed message is acknowledged and pushed on to every open session.
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StandIn.Servers.Gms
{
    public class GmsPeer : IStandInServer
    {
        public const int DefaultPort = 18860;
        private const byte Auth = 1, AuthReply = 2, Request = 3, Response = 4, Push = 5, PushAck = 6, ServerPush = 7;

        private readonly List<Connection> _sessions = new();

        /// <summary>Port to listen on (0 picks a free one; the port taken is read back after Start).</summary>
        public int Port { get; set; } = DefaultPort;

        public string Name => $"GMS peer on 127.0.0.1:{Port}";

        public void Start()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Port = Program.Listen(Port, client => Serve(new Connection(client.GetStream())));
        }

        private async Task Serve(Connection conn)
        {
            try
            {
                while (await conn.ReadAsync() is { } frame)
                {
                    switch (frame.Type)
                    {
                        case Auth:
                            var passport = ReadPassport(frame.Body);
                            var admitted = !string.IsNullOrEmpty(passport);
                            await conn.SendAsync(AuthReply, 0, (ushort)(admitted ? 0 : 401), "",
                                admitted ? $"welcome {passport}" : "auth info names no passport");
                            conn.Admitted = admitted;
                            if (admitted)
                                lock (_sessions) _sessions.Add(conn);
                            break;
                        case Request when conn.Admitted:
                            var started = DateTime.UtcNow;
                            var body = JsonSerializer.Serialize(new { length = frame.Body.Length, sha256 = Convert.ToHexStringLower(SHA256.HashData(frame.Body)) });
                            await conn.SendAsync(Response, frame.Seq, 0, Head(frame, 1, (int)(DateTime.UtcNow - started).TotalMilliseconds), body);
                            break;
                        case Push when conn.Admitted:
                            await conn.SendAsync(PushAck, frame.Seq, 0, "", "");
                            Connection[] open;
                            lock (_sessions) open = _sessions.ToArray();
                            foreach (var other in open)
                                await other.TrySendAsync(ServerPush, Head(frame, 2, 0), Encoding.UTF8.GetString(frame.Body));
                            break;
                    }
                }
            }
            catch (Exception e) when (e is IOException or ObjectDisposedException)
            {
            }
            lock (_sessions) _sessions.Remove(conn);
        }

        private static string ReadPassport(byte[] authInfo)
        {
            try
            {
                return JsonNode.Parse(Encoding.GetEncoding("gb2312").GetString(authInfo))?["login_info"]?["passport"]?.GetValue<string>();
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static string Head(Frame frame, int packType, int cost)
        {
            var traceId = JsonNode.Parse(frame.Head.Length > 0 ? frame.Head : "{}"u8.ToArray())?["trace_id"]?.GetValue<string>();
            return JsonSerializer.Serialize(new Dictionary<string, object>
            {
                ["cache_time"] = 0, ["trace_id"] = traceId, ["status_code"] = 0, ["server_cost"] = cost,
                ["service_type"] = frame.Word, ["format_type"] = "json", ["pack_type"] = packType, ["response_flag"] = 0,
            });
        }

        private record Frame(byte Type, uint Seq, ushort Word, byte[] Head, byte[] Body);

        private class Connection(Stream stream)
        {
            private readonly SemaphoreSlim _write = new(1);

            public volatile bool Admitted;

            public async Task<Frame> ReadAsync()
            {
                var len = new byte[4];
                if (!await Fill(len)) return null;
                var data = new byte[BinaryPrimitives.ReadUInt32LittleEndian(len)];
                if (data.Length < 11 || !await Fill(data)) return null;
                var headLen = (int)BinaryPrimitives.ReadUInt32LittleEndian(data.AsSpan(7));
                return new Frame(data[0], BinaryPrimitives.ReadUInt32LittleEndian(data.AsSpan(1)), BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(5)),
                    data[11..(11 + headLen)], data[(11 + headLen)..]);
            }

            private async Task<bool> Fill(byte[] buffer)
            {
                try
                {
                    await stream.ReadExactlyAsync(buffer);
                    return true;
                }
                catch (EndOfStreamException)
                {
                    return false;
                }
            }

            public async Task TrySendAsync(byte type, string head, string body)
            {
                try
                {
                    await SendAsync(type, 0, 0, head, body);
                }
                catch (Exception e) when (e is IOException or ObjectDisposedException)
                {
                }
            }

            public async Task SendAsync(byte type, uint seq, ushort word, string head, string body)
            {
                var h = Encoding.UTF8.GetBytes(head);
                var b = Encoding.UTF8.GetBytes(body);
                var frame = new byte[15 + h.Length + b.Length];
                BinaryPrimitives.WriteUInt32LittleEndian(frame, (uint)(frame.Length - 4));
                frame[4] = type;
                BinaryPrimitives.WriteUInt32LittleEndian(frame.AsSpan(5), seq);
                BinaryPrimitives.WriteUInt16LittleEndian(frame.AsSpan(9), word);
                BinaryPrimitives.WriteUInt32LittleEndian(frame.AsSpan(11), (uint)h.Length);
                h.CopyTo(frame, 15);
                b.CopyTo(frame, 15 + h.Length);
                await _write.WaitAsync();
                try
                {
                    await stream.WriteAsync(frame);
                }
                finally
                {
                    _write.Release();
                }
            }
        }
    }
}
