using DrabeTia.Util;
using DrabeTia.Util.Helpers;
using Privotec.Sdk;
using Privotec.Util;
using Xunit;

namespace DrabeTia.Tests
{
    // DrabeTia.Util: the time helpers the charts and requests rest on, and the shared
    // feature switches.
    public class UtilTests
    {
        [Fact]
        public void GarvitiaTime_PacksMinuteToYearAndBack()
        {
            var time = new DateTime(2024, 3, 15, 14, 57, 0);
            long packed = time.ToGarvitiaTime();
            Assert.Equal(57 + (14 << 6) + (15 << 11) + (3 << 16) + (124L << 20), packed);
            Assert.Equal(time, TimeHelpers.GarvitiaTimeToDateTime(packed));
            Assert.Equal(202403151457L, TimeHelpers.GarvitiaTimeToLong(packed));
        }

        [Fact]
        public void UnixTimeStamp_BothWaysAndBeijingOffset()
        {
            var utc = new DateTime(2024, 1, 2, 1, 30, 0, DateTimeKind.Utc);
            Assert.Equal(1704159000, TimeHelpers.DateTimeToUnixTimeStamp(utc));
            Assert.Equal(utc, TimeHelpers.UnixTimeStampToDateTime(1704159000));
            Assert.Equal(utc.AddHours(8), TimeHelpers.UnixTimeStampToDateTime(1704159000, true));
        }

        [Fact]
        public void TrendAxis_CountsMinutesAcrossTheLunchBreak()
        {
            var d = new DateTime(2024, 1, 2);
            var sessions = new[] { d.AddHours(9.5), d.AddHours(11.5), d.AddHours(13), d.AddHours(15) };
            Assert.Equal(242, sessions.TotalMinutes());
            Assert.Equal(d.AddHours(9.5), sessions.GetDateTimeByMinuteIndex(0));
            Assert.Equal(d.AddHours(11.5), sessions.GetDateTimeByMinuteIndex(120));
            Assert.Equal(d.AddHours(13), sessions.GetDateTimeByMinuteIndex(121));
            Assert.Equal(d.AddHours(15), sessions.GetDateTimeByMinuteIndex(241));
            Assert.Throws<System.Data.DataException>(() => new[] { d }.TotalMinutes());
        }

        [Fact]
        public void FunctionSwitches_AreOneSharedInstanceWithTradingHidden()
        {
            var switches = Singleton<FunctionSwitchHelper>.GetInstance();
            Assert.Same(switches, FunctionSwitchHelper.GetInstance());
            Assert.False(new FunctionSwitchHelper().TradingButtonIsVisible);
            Assert.True(new FunctionSwitchHelper().IsNeedGuestInvitation);
        }

        [Fact]
        public void Settings_ComeFromTheShippedAppsettingsFile()
        {
            Assert.True(File.Exists(Path.Combine(AppContext.BaseDirectory, "Appsettings.xml")));
            Assert.Equal("http://finance.example", ConfigurationManager.Configuration["Hosts:Finance"]);
            Assert.Equal(10, ConfigurationManager.CacheOptions.ExpireSeconds);
            Assert.Equal(1024, ConfigurationManager.CacheOptions.Caches.SizeLimit);
            Assert.Equal(1000, ConfigurationManager.CacheOptions.RefreshSlice.SelfWatchList);
        }

        [Fact]
        public void Settings_AMalformedUserFileFallsBackToTheDefaults()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(folder, "Appsettings.xml"), "<Appsettings><Hosts>");
            Privotec.Core.Conf.JGBMethodImpl.GetIFinDPathCallBack = t => t == Privotec.Core.Conf.EPathType.PathTypeConf ? folder : null;
            try
            {
                // a second copy of the class reads the settings afresh; the shared one keeps the shipped file
                var copy = new System.Runtime.Loader.AssemblyLoadContext(null).LoadFromAssemblyPath(typeof(ConfigurationManager).Assembly.Location);
                var config = (Microsoft.Extensions.Configuration.IConfiguration)copy.GetType(typeof(ConfigurationManager).FullName).GetField("Configuration").GetValue(null);
                Assert.Equal("http://auth.example", config["Hosts:Auth"]);
            }
            finally
            {
                Privotec.Core.Conf.JGBMethodImpl.GetIFinDPathCallBack = null;
                Directory.Delete(folder, true);
            }
        }
    }
}
