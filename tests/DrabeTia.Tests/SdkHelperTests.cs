using System.Runtime.InteropServices;
using Privotec.Core.Protocols;
using Xunit;

namespace DrabeTia.Tests
{
    // The SDK helpers the protocols rest on: encodings, query strings, packet bytes, time stamps
    // and the log file.
    public class SdkHelperTests
    {
        [Fact]
        public void Gbk_EncodesChineseAsCodePage936()
        {
            var bytes = PrivotecHelper.GbkEncoding.GetBytes("中文");
            Assert.Equal(new byte[] { 0xD6, 0xD0, 0xCE, 0xC4 }, bytes);
            Assert.Equal("中文", PrivotecHelper.GbkEncoding.GetString(bytes));
        }

        [Fact]
        public void SelfStockRequest_QueryStringThroughGbkAndBase64RoundTrips()
        {
            var kvs = new Dictionary<string, string> { { "op", "put" }, { "name", "自选股" }, { "codes", "600000|000001" } };
            var query = PrivotecHelper.MakeQueryString(kvs);
            Assert.Equal("op=put&name=自选股&codes=600000|000001", query);

            var text = PrivotecHelper.SelfStockBase64Encode(PrivotecHelper.GbkEncoding.GetBytes(query));
            Assert.Equal(query, PrivotecHelper.GbkEncoding.GetString(PrivotecHelper.SelfStockBase64Decode(text)));

            // '+' and '/' would be read as a space and a path in a form value.
            var special = PrivotecHelper.SelfStockBase64Encode(new byte[] { 0xFB, 0xFF, 0xBF, 0x01 });
            Assert.Equal("-_-_AQ==", special);
            Assert.Equal(new byte[] { 0xFB, 0xFF, 0xBF, 0x01 }, PrivotecHelper.SelfStockBase64Decode("+/+/AQ"));
        }

        [Fact]
        public void SelfStockDecode_WithLength_ReadsFileTextAndRefusesGarbage()
        {
            var xml = "<Users><User Name=\"张三\" /></Users>";
            int length = -1;
            var data = PrivotecHelper.SelfStockBase64Encode(System.Text.Encoding.UTF8.GetBytes(xml)).SelfStockBase64Decode(ref length);
            Assert.Equal(xml, System.Text.Encoding.UTF8.GetString(data, 0, length));

            data = PrivotecHelper.SelfStockBase64Decode("not base64!", ref length);
            Assert.Empty(data);
            Assert.Equal(0, length);
        }

        [Fact]
        public void HexinSpecialEncode_IsUnpaddedAndDecodable()
        {
            var extra = PrivotecHelper.GbkEncoding.GetBytes("ywlb=1&账号=a");
            var text = PrivotecHelper.GarvitiaBase64SpecialEncode(extra);
            Assert.DoesNotContain('=', text);
            Assert.DoesNotContain('+', text);
            Assert.DoesNotContain('/', text);
            Assert.Equal(extra, PrivotecHelper.SelfStockBase64Decode(text));
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct Head
        {
            public short TotalSize;
            public byte AuthType;
            public short SignatureLength;
        }

        [Fact]
        public void AuthPacket_HeadSignatureAndPassportAreLaidOutInOrder()
        {
            var sign = PrivotecHelper.EncodeSignature(new byte[] { 0x41, 0x42 });
            Assert.Equal(new byte[] { 0x41, 0x42, 0 }, sign);

            var head = PrivotecHelper.StructToBytes(new Head { TotalSize = 0x0102, AuthType = 6, SignatureLength = (short)sign.Length });
            Assert.Equal(new byte[] { 0x02, 0x01, 6, 3, 0 }, head);

            var packet = PrivotecHelper.CombineBytes(head, sign, new byte[] { 0x50 }, new byte[1]);
            Assert.Equal(new byte[] { 0x02, 0x01, 6, 3, 0, 0x41, 0x42, 0, 0x50, 0 }, packet);
        }

        [Fact]
        public void ToTimeStamp_UsesZoneSecondsWestOfUtcAndDaylightHour()
        {
            var time = new DateTime(2024, 1, 2, 9, 30, 0);
            Assert.Equal(1704159000, time.ToTimeStamp(-28800, false));
            Assert.Equal(1704159000 - 3600, PrivotecHelper.ToTimeStamp(time, -28800, true));
            Assert.Equal(1704159000 + 8 * 3600, time.ToTimeStamp(0, false));
        }

        [Fact]
        public void Utility_SavedPasswordsUrlsAndHashes()
        {
            var saved = Utility.EncryByBase64("密码pw");
            Assert.Equal("密码pw", Utility.DecryptFromBase64(saved));
            Assert.Equal(string.Empty, Utility.DecryptFromBase64("%%%"));
            Assert.Equal(string.Empty, Utility.DecryptFromBase64(null));

            Assert.Equal("ab+c/d==", Utility.DecodeUrl("ab+c%2Fd%3D%3D"));
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", Utility.GetSHA256Value("abc"));
        }

        [Fact]
        public async Task HttpGet_ReadsGbkBodiesAndGivesEmptyOnFailure()
        {
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var prefix = $"http://127.0.0.1:{port}/";
            using var listener = new System.Net.HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            var serve = Task.Run(async () =>
            {
                for (int i = 0; i < 2; i++)
                {
                    var ctx = await listener.GetContextAsync();
                    var body = PrivotecHelper.GbkEncoding.GetBytes("财务" + ctx.Request.Url.AbsolutePath);
                    ctx.Response.StatusCode = ctx.Request.Url.AbsolutePath == "/missing" ? 404 : 200;
                    await ctx.Response.OutputStream.WriteAsync(body);
                    ctx.Response.Close();
                }
            });

            Assert.Equal("财务/f10", await Privotec.Core.Globals.HttpGetGbkStringAsync(prefix + "f10"));
            Assert.Equal(string.Empty, await Privotec.Core.Globals.HttpGetStringAsync(prefix + "missing", false));
            await serve;
        }

        [Fact]
        public void Logger_WritesByLevelIntoTheFolderSet()
        {
            var folder = Path.Combine(Path.GetTempPath(), "privotec-log-" + Guid.NewGuid().ToString("N"));
            var oldFolder = PrivotecLog.LocalFilePath;
            var oldLevel = Logger.DebugLogLevel;
            var seen = new List<string>();
            LogOutputEventHandler handler = (content, level) => seen.Add(level + ":" + content);
            Logger.LogOutput += handler;
            try
            {
                PrivotecLog.LocalFilePath = folder;
                Logger.DebugLogLevel = 2;
                Logger.Error("err-1");
                Logger.Info("info-hidden");
                Logger.Info("info-forced", true);
                PrivotecLog.Debug("debug-direct");

                var file = Assert.Single(Directory.GetFiles(folder));
                Assert.Equal($"privotec_{DateTime.Now:yyyyMMdd}.log", Path.GetFileName(file));
                var text = File.ReadAllText(file);
                Assert.Contains("[Error] err-1", text);
                Assert.Contains("[Info] info-forced", text);
                Assert.Contains("[Debug] debug-direct", text);
                Assert.DoesNotContain("info-hidden", text);
                Assert.Contains("Info:info-hidden", seen);
            }
            finally
            {
                Logger.LogOutput -= handler;
                Logger.DebugLogLevel = oldLevel;
                PrivotecLog.LocalFilePath = oldFolder;
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }
    }
}
