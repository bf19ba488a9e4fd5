using System.Collections.Generic;
using DrabeTia.Glue;
using DrabeTia.Page.ViewModels;
using Xunit;

namespace DrabeTia.Tests
{
    // The 011 pages and windows (J8-J26), through their view models.
    public class PageTests
    {
        // J17 system settings: a chosen option is written to SystemConfig, and the second name of
        // the zoom option follows it.
        [Fact]
        public void SystemSettingsWriteTheChosenOptionToSystemConfig()
        {
            var vm = new SystemSettingViewModel();
            var changed = new List<string>();
            vm.PropertyChanged += (_, e) => changed.Add(e.PropertyName);
            var other = vm.ZoomKlineSelectedIndex == 0 ? 1 : 0;

            vm.ZoomKlineSelectedIndex = other;

            Assert.Equal(other, (int)SystemConfig.Instance.ZoomKline);
            Assert.Equal(other, vm.SwtichSecuritySelectedIndex);
            Assert.Contains(nameof(vm.SwtichSecuritySelectedIndex), changed);
            Assert.Equal(other, new SystemSettingViewModel().ZoomKlineSelectedIndex);
        }
    }
}
