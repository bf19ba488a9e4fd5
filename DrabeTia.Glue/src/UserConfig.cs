/*
 * Holds one account's chart, menu, display and filter settings as a tree of child configs and
 * saves them as an XML file in a per-account folder. Every private field marked with ConfigName is
 * found by reflection, so the export and import methods need no per-field code; the attribute name
 * is the XML element that field reads. Load merges the user file over the shipped defaults, and
 * Save writes the XML Base64-encoded. TimerElapedCallBack saves only when IsUpdated reports a
 * pending change. Property setters mark this object changed, and child configs report their own
 * changes through IsUpdated.
 */
using Avalonia;
using DrabeTia.Util;
using DrabeTia.Util.Platform;
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Privotec.Core;
using Privotec.Core.Protocols;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 用户配置
    /// </summary>
    public class UserConfig : IConfig<XElement>, ITimerCallBackSettable
    {
        /// <summary>
        /// 指标配置
        /// </summary>
        [ConfigName("IndicatorConfig")]
        private IndicatorConfig _indicatorConfig;

        /// <summary>
        /// 全局显示设置配置
        /// </summary>
        [ConfigName("HandicapStatusConfig")]
        private HandicapStatusConfig _handicapStatusConfig;

        /// <summary>
        /// K线复权配置
        /// </summary>
        [ConfigName("ExRightConfig")]
        private ExRightConfig _kLineRightConfig;

        /// <summary>
        /// 个股页面配置
        /// </summary>
        [ConfigName("SecurityPageInfoConfig")]
        private SecurityPageInfoConfig _securityPageInfoConfig;

        /// <summary>
        /// 分时右键菜单配置
        /// </summary>
        [ConfigName("TrendMenuConfig")]
        private MenuConfig trendMenuConfig;

        /// <summary>
        /// K线右键菜单配置
        /// </summary>
        [ConfigName("KLineMenuConfig")]
        private MenuConfig kLineMenuConfig;

        /// <summary>
        /// K线设置
        /// </summary>
        [ConfigName("KLineSettings")]
        private ChartSettingsConfig _kLineSettings;

        /// <summary>
        /// 买卖盘配置配置
        /// </summary>
        [ConfigName("HandicapStateConfig")]
        private HandicapStateConfig handicapStateConfig;

        /// <summary>
        /// 买卖盘右键菜单配置
        /// </summary>
        [ConfigName("HandicapMenuConfig")]
        private MenuConfig bidAskMenu;

        /// <summary>
        /// 帮助中心的配置
        /// </summary>
        [ConfigName("HelpCenterConfig")]
        private HelpCenterConfig _helperCenter;

        /// <summary>
        /// 首发是否启用
        /// </summary>
        [ConfigName("FirstReleaseUsed")]
        private FirstReleaseUsed _firstReleaseUsed;

        /// <summary>
        /// 资源连接设置
        /// </summary>
        [ConfigName("WebPageConfig")]
        private WebPageConfig _WebPageConfig;

        /// <summary>
        /// A股筛选条件配置
        /// </summary>
        [ConfigName("StockAFilterBlockConfig")]
        private FilterBlockConfig _stockAFilterBlockConfig;

        /// <summary>
        /// 沪深股通条件配置
        /// </summary>
        [ConfigName("HsBlockFilterBlockConfig")]
        private FilterBlockConfig _hsBlockFilterBlockConfig;
        #region 是否更新

        /// <summary>
        /// 配置被修改会自动标记为更新了
        /// </summary>
        private bool _isUpdated;

        #endregion

        /// <summary>
        /// Depends on the logged-in user. The cast requires DataCenter.Current.UserToken.Info to be
        /// a BaseAuth, and its Account names the folder, so Load and Save only work after login.
        /// </summary>
        private static string ConfDir
        {
            get { return (System.IO.Path.Combine(AppPath.ConfFolder, DataCenter.Current.UserToken.Info.Account)); }
        }

        private static string ConfFileFullPath
        {
            get { return Path.Combine(ConfDir, "UserConfig.xml"); }
        }
        /// <summary>
        /// Created at type initialization with every config field null; the settings exist only
        /// after Load has run.
        /// </summary>
        public static UserConfig Instance { get; private set; } = new UserConfig();
        /// <summary>
        /// 指标配置
        /// </summary>
        public IndicatorConfig IndicatorConfig
        {
            get
            {
                return _indicatorConfig;
            }
            set
            {
                _indicatorConfig = value;
                this._isUpdated = true;
            }
        }

        /// <summary>
        /// 全局显示设置
        /// </summary>
        public HandicapStatusConfig HandicapStatusConfig
        {
            get { return _handicapStatusConfig; }
            set
            {
                _handicapStatusConfig = value;
                _isUpdated = true;
            }
        }

        /// <summary>
        /// K线复权
        /// </summary>
        public ExRightConfig KLineRightConfig
        {
            get
            {
                return _kLineRightConfig;
            }
            set
            {
                _kLineRightConfig = value;
                _isUpdated = true;
            }
        }

        /// <summary>
        /// 个股页面配置
        /// </summary>
        public SecurityPageInfoConfig SecurityPageInfoConfig
        {
            get { return _securityPageInfoConfig; }
            set { _securityPageInfoConfig = value; _isUpdated = true; }
        }

        /// <summary>
        /// 分时右键菜单配置
        /// </summary>
        public MenuConfig TrendMenuConfig
        {
            get
            {
                return trendMenuConfig;
            }
            set
            {
                trendMenuConfig = value;
                _isUpdated = true;
            }
        }

        /// <summary>
        /// K线菜单
        /// </summary>
        public MenuConfig KLineMenuConfig
        {
            get { return kLineMenuConfig; }
            set { kLineMenuConfig = value; _isUpdated = true; }
        }

        /// <summary>
        /// K线设置
        /// </summary>
        public ChartSettingsConfig KLineSettings
        {
            get
            {
                return _kLineSettings;
            }
            set
            {
                _kLineSettings = value;
                _isUpdated = true;
            }
        }

        /// <summary>
        /// 买卖盘设置
        /// </summary>
        public HandicapStateConfig HandicapStateConfig
        {
            get { return handicapStateConfig; }
            set { handicapStateConfig = value; _isUpdated = true; }
        }

        /// <summary>
        /// 买卖盘右键菜单配置
        /// </summary>
        public MenuConfig BidAskMenu
        {
            get
            {
                return bidAskMenu;
            }
            set
            {
                bidAskMenu = value;
                _isUpdated = true;
            }
        }

        /// <summary>
        /// 帮助中心配置属性
        /// </summary>
        public HelpCenterConfig HelperCenter
        {
            get { return _helperCenter; }
            set
            {
                _helperCenter = value;
                _isUpdated = true;
            }
        }

        /// <summary>
        /// 首发启动功能配置属性
        /// </summary>
        public FirstReleaseUsed FirstReleaseUsed
        {
            get { return _firstReleaseUsed; }
            set
            {
                _firstReleaseUsed = value;
                _isUpdated = true;
            }
        }

        /// <summary>
        /// 资源连接属性配置资源配置属性
        /// </summary>
        public WebPageConfig WebPageConfig
        {
            get { return _WebPageConfig; }
            set { _WebPageConfig = value; _isUpdated = true; }
        }

        /// <summary>
        /// A股筛选条件配置
        /// </summary>
        public FilterBlockConfig StockAFilterBlockConfig
        {
            get { return _stockAFilterBlockConfig; }
            set { _stockAFilterBlockConfig = value; _isUpdated = true; }
        }

        /// <summary>
        /// 沪深股通条件配置
        /// </summary>
        public FilterBlockConfig HsBlockFilterBlockConfig
        {
            get { return _hsBlockFilterBlockConfig; }
            set { _hsBlockFilterBlockConfig = value; _isUpdated = true; }
        }

        /// <summary>
        /// True when this object's own flag is set or any listed child reports a change, and a null
        /// child counts as unchanged. For example, if only BidAskMenu.IsUpdated is true, the result
        /// is true.
        /// </summary>
        public bool IsUpdated
        {
            get
            {
                return _isUpdated ||
                    (IndicatorConfig?.IsUpdated ?? false) ||
                    (HandicapStatusConfig?.IsUpdated ?? false) ||
                    (KLineRightConfig?.IsUpdated ?? false) ||
                    (SecurityPageInfoConfig?.IsUpdated ?? false) ||
                    (TrendMenuConfig?.IsUpdated ?? false) ||
                    (KLineMenuConfig?.IsUpdated ?? false) ||
                    (KLineSettings?.IsUpdated ?? false) ||
                    (BidAskMenu?.IsUpdated ?? false) ||
                    (HandicapStateConfig?.IsUpdated ?? false) ||
                    (HelperCenter?.IsUpdated ?? false) ||
                    (FirstReleaseUsed?.IsUpdated ?? false) ||
                    (WebPageConfig?.IsUpdated ?? false) ||
                    (StockAFilterBlockConfig?.IsUpdated ?? false) ||
                    (HsBlockFilterBlockConfig?.IsUpdated ?? false);
            }
            set
            {
                // Sets only this object's own flag and leaves the children's flags alone; clearing
                // everything needs UpdatedMarkAs with Recursion.
                _isUpdated = value;
            }
        }

        public XElement ExportConfig()
        {
            XElement xe = new XElement("UserConfig");

            // GetRuntimeFields also returns private fields, which is how the ConfigName-tagged
            // backing fields are found.
            foreach (var field in typeof(UserConfig).GetRuntimeFields())
            {
                var cna = field.GetCustomAttribute<ConfigNameAttribute>();
                if (cna == null) continue;

                // Sections that are not loaded (null) are left out. The element added is whatever
                // the child exports, so a round trip works only if each child's root element name
                // equals its ConfigName.
                var cv = field.GetValue(this) as IConfig<XElement>;
                if (cv == null) continue;

                xe.Add(cv.ExportConfig());
            }
            return xe;
        }

        public void ImportConfig(XElement xe)
        {
            foreach (var field in typeof(UserConfig).GetRuntimeFields())
            {
                // A fresh instance is built for every field before the attribute check, so each
                // field type must be creatable with no arguments. The bool flag yields a plain
                // bool and is skipped here.
                if (Activator.CreateInstance(field.FieldType) is not IConfig<XElement> cv) continue;

                var cna = field.GetCustomAttribute<ConfigNameAttribute>();
                if (cna == null) continue;

                var name = cna.Name;
                var vXE = xe.Element(name);
                // A section missing from the XML leaves the field's current value untouched.
                if (vXE == null) continue;

                cv.ImportConfig(vXE);
                // SetValue writes the field directly and bypasses the property setter, so
                // importing does not set _isUpdated.
                field.SetValue(this, cv);
            }
        }

        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            foreach (var field in typeof(UserConfig).GetRuntimeFields())
            {
                if (Activator.CreateInstance(field.FieldType) is not IConfig<XElement> cv) continue;

                var cna = field.GetCustomAttribute<ConfigNameAttribute>();
                if (cna == null) continue;

                var name = cna.Name;
                var defaultXE = xe_default.Element(name);
                var userXE = xe_user.Element(name);
                // The default XML decides which sections exist: a section found only in the user
                // XML is ignored. A missing user section is passed to the child as null.
                if (defaultXE == null) continue;

                cv.ImportMergedConfig(defaultXE, userXE);
                field.SetValue(this, cv);
            }
        }

        public bool Save()
        {
            try
            {
                // The per-account folder may not exist before the first save.
                if (!Directory.Exists(ConfDir))
                {
                    Directory.CreateDirectory(ConfDir);
                }
                // The file holds the XML text Base64-encoded as UTF-8, which Load reverses with
                // Base64ToString.
                string ch = ExportConfig().ToString().ToBase64(Encoding.UTF8);
                if (!System.IO.File.Exists(ConfFileFullPath))
                {
                    File.Create(ConfFileFullPath).Close();
                }
                // As in the JSON settings writer, the path goes through AddAccess777Rule before
                // the write.
                MyAppBuilderDesktopExtensions.PlatfromFormulas?.AddAccess777Rule(ConfFileFullPath);
                File.WriteAllText(ConfFileFullPath, ch, Encoding.UTF8);

                // Flags are cleared only after a successful write. On failure they stay set, so
                // the next timer call tries again.
                UpdatedMarkAs(false, UpdateMethod.Recursion);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Info("用户设置保存失败" + ex.Message, true);
                Logger.Info(ex.StackTrace, true);
                return false;
            }
        }

        public void Load(Assembly assembly, bool forDefault = false)
        {
            string txtPath = ConfFileFullPath;
            // The shipped defaults sit next to the executable and are loaded outside the try, so a
            // missing or malformed defaults file throws to the caller.
            XElement defaultConfig = XElement.Load(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "UserConfig.xml"));

            // Passing true for forDefault skips the user file and restores the shipped defaults in
            // memory. The user file stays as it is until the next Save.
            if (File.Exists(txtPath) && !forDefault)
            {
                try
                {
                    var str = File.ReadAllText(txtPath, Encoding.UTF8).Base64ToString(Encoding.UTF8);
                    XElement userConfig = XElement.Parse(str);
                    ImportMergedConfig(defaultConfig, userConfig);
                }
                catch (Exception ex)
                {
                    Logger.Error("用户配置合并读取失败：" + ex.Message, true);
                    Logger.Error(ex.StackTrace, true);

                    // Any failure reading, decoding or merging the user file discards that file's
                    // contents and falls back to the defaults alone.
                    ImportConfig(defaultConfig);
                }
            }
            else
            {
                ImportConfig(defaultConfig);
            }

            // Loaded state counts as saved, so the timer does not at once rewrite what was just
            // read. This needs the ten sections cleared recursively to be non-null.
            UpdatedMarkAs(false, UpdateMethod.Recursion);
        }

        public void TimerElapedCallBack()
        {
            // Writes only when something changed, so a quiet timer does no I/O. A failed Save
            // leaves the flags set for the next call.
            if (this.IsUpdated)
            {
                this.Save();
            }
        }

        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            _isUpdated = updated;

            // Direct changes only this object's flag; Recursion also passes the state to these
            // ten sections.
            if (method == UpdateMethod.Recursion)
            {
                this.IndicatorConfig.UpdatedMarkAs(updated, method);
                this.HandicapStatusConfig.UpdatedMarkAs(updated, method);
                this.KLineRightConfig.UpdatedMarkAs(updated, method);
                this.SecurityPageInfoConfig.UpdatedMarkAs(updated, method);
                this.TrendMenuConfig.UpdatedMarkAs(updated, method);
                this.KLineMenuConfig.UpdatedMarkAs(updated, method);
                this.KLineSettings.UpdatedMarkAs(updated, method);
                this.BidAskMenu.UpdatedMarkAs(updated, method);
                this.FirstReleaseUsed.UpdatedMarkAs(updated, method);
                this.WebPageConfig.UpdatedMarkAs(updated, method);
            }
        }


    }

}
