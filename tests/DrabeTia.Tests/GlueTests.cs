using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DrabeTia.Glue;
using DrabeTia.Glue.SelfBlock;
using DrabeTia.Resources;
using Newtonsoft.Json;
using Privotec.Core;
using Privotec.Core.Auth.V1;
using Xunit;

namespace DrabeTia.Tests
{
    // The user configuration: each section of the shipped UserConfig.xml loads, a user's
    // change is written and survives the merge over the defaults on the next load.
    public class GlueTests
    {
        private static XElement Shipped(string name) =>
            XElement.Load(Path.Combine(AppContext.BaseDirectory, "UserConfig.xml")).Element(name);

        private static T Reload<T>(string name, T saved) where T : IConfig<XElement>, new()
        {
            var user = XElement.Parse(saved.ExportConfig().ToString());
            var loaded = new T();
            loaded.ImportMergedConfig(Shipped(name), user);
            return loaded;
        }

        [Fact]
        public void UserConfigSections_SavedChangesReloadOverShippedDefaults()
        {
            var filter = new FilterBlockConfig();
            filter.ImportConfig(Shipped("StockAFilterBlockConfig"));
            filter.FilterBlockStates.Single(s => s.Identity == "STBlockIsFiltered").State = true;
            var filterBack = Reload("StockAFilterBlockConfig", filter);
            Assert.True(filterBack.FilterBlockStates.Single(s => s.Identity == "STBlockIsFiltered").State);
            Assert.False(filterBack.FilterBlockStates.Single(s => s.Identity == "NewBlockIsFiltered").State);

            var chart = new ChartSettingsConfig();
            chart.ImportConfig(Shipped("KLineSettings"));
            Assert.Equal(CoordinateStatus.NormalCoordinate, chart.CoordinateConfig.State);
            chart.CoordinateConfig.State = CoordinateStatus.PercentageCoordinate;
            Assert.True(chart.IsUpdated);
            chart.UpdatedMarkAs(false, UpdateMethod.Recursion);
            Assert.False(chart.IsUpdated);
            var chartBack = Reload("KLineSettings", chart);
            Assert.Equal("KLineSettings", chartBack.ExportConfig().Name.LocalName);
            Assert.Equal(CoordinateStatus.PercentageCoordinate, chartBack.CoordinateConfig.State);

            var right = new ExRightConfig();
            right.ImportConfig(Shipped("ExRightConfig"));
            Assert.Equal("前复权", right.ExRightSettings.Single(s => s.Selected).Name);
            right.ExRightSettings.ForEach(s => s.Selected = s.Name == "后复权");
            Assert.True(right.IsUpdated);
            Assert.Equal("后复权", Reload("ExRightConfig", right).ExRightSettings.Single(s => s.Selected).Name);

            var first = new FirstReleaseUsed();
            first.ImportConfig(Shipped("FirstReleaseUsed"));
            first.KLine9Zhuan = true;
            Assert.True(Reload("FirstReleaseUsed", first).KLine9Zhuan);

            var pages = new WebPageConfig();
            pages.ImportConfig(Shipped("WebPageConfig"));
            Assert.StartsWith("http://127.0.0.1:", pages.LstWebPage.Single().Url);

            var menu = new MenuConfig();
            menu.ImportConfig(Shipped("TrendMenuConfig"));
            Assert.Equal("TrendMenuConfig", Reload("TrendMenuConfig", menu).ExportConfig().Name.LocalName);
        }

        // Menus merge by the defaults: their entries and order stay, a user entry the defaults no
        // longer hold is dropped, and the user's attributes win where both have the entry.
        [Fact]
        public void MenuConfigMerge_DefaultsDecideEntriesUserValuesWin()
        {
            var xeDefault = XElement.Parse(
                "<KLineMenuConfig Identity='KLineMenuConfig'><MenuStatus Identity='a' Markets='' /><MenuStatus Identity='b' Markets='HK' /></KLineMenuConfig>");
            var xeUser = XElement.Parse(
                "<KLineMenuConfig Identity='KLineMenuConfig'><MenuStatus Identity='b' Markets='US' /><MenuStatus Identity='gone' Markets='' /></KLineMenuConfig>");
            var menu = new MenuConfig();
            menu.ImportMergedConfig(xeDefault, xeUser);
            Assert.Equal(new[] { "a", "b" }, menu.MenuSettings.Select(m => m.Identity));
            Assert.Equal("US", menu.MenuSettings[1].Markets);
            Assert.Equal("a", menu.GetMarketConfig("SZ").Identity);
        }

        // Page components are left out by login state: HideCondition names are read as flags.
        [Fact]
        public void PageComponentHideCondition_ReadAsFlagsAndWrittenBack()
        {
            var info = new ComponentInfo();
            info.ImportConfig(XElement.Parse(
                "<PrivotecControl Slot='s' Key='k' Name='n' NameSpace='x' Assembly='y' HideCondition='LoginOnly,visitonly' />"));
            Assert.True(info.HideCondition.HasFlag(HideStatus.Guest));
            Assert.True(info.HideCondition.HasFlag(HideStatus.Vip));
            var again = new ComponentInfo();
            again.ImportConfig(info.ExportConfig());
            Assert.Equal(info.HideCondition, again.HideCondition);
        }

        // The watch-list switches and chips settings come from the JSON defaults DrabeTia.Resources
        // ships; both must deserialize into the Glue classes.
        [Fact]
        public void DefaultJsonConfigs_DeserializeIntoSettings()
        {
            var self = JsonConvert.DeserializeObject<SelfBlockSetting>(DefaultConfigs.SelfBlock);
            Assert.True(self.AddNewItemToTop);
            Assert.True(self.DisplayRiseRate);
            var chips = JsonConvert.DeserializeObject<ChipsSetting>(DefaultConfigs.Chips);
            Assert.Equal(CostAlgorithmType.Triangle, chips.CostAlgorithmType);
            Assert.Equal(ChipsType.Chips, chips.SelectChipsType);
            Assert.Equal(new[] { 5, 10 }, chips.NearCosts.Where(c => c.IsSelected).Select(c => c.CycleCount));
            var copy = (ChipsSetting)chips.Clone();
            copy.NearCosts[0].IsSelected = false;
            Assert.True(chips.NearCosts[0].IsSelected);
        }

        // A watch-assist control's value is parsed by its ValueType and its Decimal always as int.
        [Fact]
        public void WatchAssistControl_ValuesParsedByTheirType()
        {
            var control = new WatchAssistControl();
            control.ImportConfig(XElement.Parse(
                "<WatchAssistControl Identity='i' Name='n' Id='1' Compare='>' Value='2.5' ValueType='double' MinValue='0' StepNumber='0.5' Type='t' Unit='%' Flag='f' Decimal='2' />"));
            Assert.Equal(2.5, control.Value);
            Assert.Equal(2, control.Decimal);
            var merged = new WatchAssistControl();
            merged.ImportMergedConfig(control.ExportConfig(), XElement.Parse(control.ExportConfig().ToString().Replace("Decimal=\"2\"", "Decimal=\"3\"")));
            Assert.Equal(3, merged.Decimal);
        }

        // The watch-assist settings load from the shipped default file, which holds one
        // group for each display filter under the name the settings window looks it up by.
        [Fact]
        public void WatchAssistDefaults_HoldAGroupPerDisplayFilter()
        {
            WatchAssistsConfig.Instance.LoadDefaultConfig();
            var groups = WatchAssistsConfig.Instance.Clone();
            foreach (var filter in new[] { WatchAssistDisplayFilter.AllMarket, WatchAssistDisplayFilter.Favorites, WatchAssistDisplayFilter.CurrentStk })
            {
                var group = groups.Single(g => g.Identity == filter.ToString());
                var item = group.ItemParent.First().WatchAssistItems.First();
                Assert.True(item.IsChecked);
                Assert.Equal(10.5, item.ControlsTitle[0].WatchAssistSpecialControls[0].EndValue);
            }
        }

        // The settings as the window's 确定 saves them (their export) and a restart reads them
        // back (merged with the defaults) keep an unticked item unticked.
        [Fact]
        public void WatchAssistSettings_SavedAndReadBackOverTheDefaults()
        {
            var config = WatchAssistsConfig.Instance;
            config.LoadDefaultConfig();
            config.WatchAssistItems[0].ItemParent[0].WatchAssistItems[1].IsChecked = false;
            var saved = config.ExportConfig();
            config.LoadDefaultConfig();
            config.ImportMergedConfig(config.ExportConfig(), saved);
            Assert.False(config.WatchAssistItems[0].ItemParent[0].WatchAssistItems[1].IsChecked);
            config.LoadDefaultConfig();
        }

        // A K-line period the user hid in the period bar stays hidden after the merge over
        // the shipped defaults, which show it.
        [Fact]
        public void IndicatorPeriodHiddenByTheUser_StaysHiddenAfterReload()
        {
            var indicators = new IndicatorConfig();
            indicators.ImportConfig(Shipped("IndicatorConfig"));
            indicators.IndicatorPeriods.Single(p => p.Period.name == "5分钟").Show = false;
            var periods = Reload("IndicatorConfig", indicators).IndicatorPeriods;
            Assert.False(periods.Single(p => p.Period.name == "5分钟").Show);
            Assert.True(periods.Single(p => p.Period.name == "日线").Show);
        }
    }

    // The user configuration is saved under the logged-in account and reloaded for it only.
    [Collection("DataCenter")]
    public class UserConfigAccountTests
    {
        private static void LogIn(string account) =>
            DataCenter.Current.UserToken = new AuthTokenV1 { Info = new AuthSessionV1 { Account = account } };

        [Fact]
        public void UserConfig_SavedAndReloadedPerAccount()
        {
            var before = DataCenter.Current.UserToken;
            var a = "glue-a-" + Guid.NewGuid().ToString("N");
            var b = "glue-b-" + Guid.NewGuid().ToString("N");
            try
            {
                LogIn(a);
                var config = new UserConfig();
                config.Load(typeof(UserConfig).Assembly);
                Assert.Equal("前复权", config.KLineRightConfig.ExRightSettings.Single(s => s.Selected).Name);
                config.KLineRightConfig.ExRightSettings.ForEach(s => s.Selected = s.Name == "后复权");
                Assert.True(config.Save());
                Assert.True(File.Exists(Path.Combine(DrabeTia.Util.AppPath.ConfFolder, a, "UserConfig.xml")));

                LogIn(b);
                var other = new UserConfig();
                other.Load(typeof(UserConfig).Assembly);
                Assert.Equal("前复权", other.KLineRightConfig.ExRightSettings.Single(s => s.Selected).Name);

                LogIn(a);
                var again = new UserConfig();
                again.Load(typeof(UserConfig).Assembly);
                Assert.Equal("后复权", again.KLineRightConfig.ExRightSettings.Single(s => s.Selected).Name);
                again.Load(typeof(UserConfig).Assembly, forDefault: true);
                Assert.Equal("前复权", again.KLineRightConfig.ExRightSettings.Single(s => s.Selected).Name);
            }
            finally
            {
                DataCenter.Current.UserToken = before;
                foreach (var account in new[] { a, b })
                {
                    var dir = Path.Combine(DrabeTia.Util.AppPath.ConfFolder, account);
                    if (Directory.Exists(dir)) Directory.Delete(dir, true);
                }
            }
        }

        [Fact]
        public void UserConfig_TheTimerSavesAChangedKLineSettingOnce()
        {
            var before = DataCenter.Current.UserToken;
            var a = "glue-k-" + Guid.NewGuid().ToString("N");
            try
            {
                LogIn(a);
                var config = new UserConfig();
                config.Load(typeof(UserConfig).Assembly);
                config.KLineSettings.CoordinateConfig.State = CoordinateStatus.PercentageCoordinate;
                config.TimerElapedCallBack();
                Assert.True(File.Exists(Path.Combine(DrabeTia.Util.AppPath.ConfFolder, a, "UserConfig.xml")));
                Assert.False(config.IsUpdated);
            }
            finally
            {
                DataCenter.Current.UserToken = before;
                var dir = Path.Combine(DrabeTia.Util.AppPath.ConfFolder, a);
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }

        // Notes, marker and colour per security are written to the user's folder and read
        // back; the latest note is the newest by date, a deleted note is gone, listeners hear of each change.
        [Fact]
        public void SecurityTags_SavedPerSecurityAndReloaded()
        {
            var folder = Path.Combine(Path.GetTempPath(), "tags" + Guid.NewGuid().ToString("N"));
            var service = new SecurityTagService();
            var sec = new Security("sh", "600000");
            int changes = 0;
            service.TagChangedEvent += s => changes++;
            service.AddOrUpdateTag(sec, new DateTime(2024, 1, 2), "second");
            service.AddOrUpdateTag(sec, new DateTime(2024, 1, 1), "first");
            service.AddOrUpdateTag(sec, new DateTime(2024, 1, 3), "gone");
            service.DeleteTag(sec, new DateTime(2024, 1, 3));
            service.AddOrUpdateMark(sec, "M");
            service.AddOrUpdateColor(sec, "Red");
            service.SaveData(folder);

            var reloaded = new SecurityTagService();
            reloaded.LoadData(folder);
            Assert.Equal(4, changes);
            Assert.Equal(new[] { "first", "second" }, reloaded.GetTags(sec).Select(t => t.Content));
            Assert.Equal("second", reloaded.GetLastestTag(sec).Content);
            Assert.Equal(("M", "Red"), (reloaded.GetMark(sec), reloaded.GetColor(sec)));
            Assert.Null(reloaded.GetLastestTag(new Security("sz", "000001")));
            Directory.Delete(folder, true);
        }
    }
}
