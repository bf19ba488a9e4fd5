using Privotec.Cbas;
using Xunit;

namespace DrabeTia.Tests
{
    // A user action becomes one tab-separated telemetry record handed to OnPushCbas.
    public class CbasTests
    {
        [Fact]
        public void SendAction_FormatsRecordInFieldOrder()
        {
            CbasData.IsCbasEnabled = true; // a B2B login earlier in the run turns it off
            CbasData.Mark = "uos";
            CbasData.SoftwareVersion = "1.5.1.0";
            CbasData.OsVersion = "debian";
            CbasData.UserId = "u1";
            CbasData.QsId = "200";
            CbasData.OpTime = () => 1700000000;
            CbasData.ThemeType = () => "dark";
            string record = null;
            // main windows other tests left open push their own records meanwhile
            Action<string, bool> handler = (data, now) => { if (data.Contains("uos_watchlist.add")) record = data; };
            CbasData.OnPushCbas += handler;
            try
            {
                var key = new CbasKeyInput { Ctrl_press = true, Key_value = 65 };
                PrivotecCbas.Current.SendAction(key, CbasMouseInput.LeftButtonDown, "watchlist", "add");
            }
            finally
            {
                CbasData.OnPushCbas -= handler;
            }

            var f = record.Split('\t');
            Assert.Equal(18, f.Length);
            Assert.Equal("1700000000", f[1]);
            Assert.Equal("uos_watchlist.add", f[2]);
            Assert.Equal("[1,0,0,65]", f[3]);
            Assert.Equal("[1,0,0]", f[4]);
            Assert.Equal("dark", f[5]);
            Assert.Equal("u1", f[7]);
            Assert.Equal("uos1.5.1.0", f[10]);
            Assert.Equal("act", f[11]);
            Assert.Equal("uos", f[17]);
        }
    }
}
