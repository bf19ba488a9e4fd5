/*
 * Holds the market-movement alert settings as a list of WatchAssistItems groups in one
 * process-wide instance. Load reads the shipped defaults from the executable folder. If the user
 * file exists, it merges that file group by group, matching groups by the Identity attribute. Save
 * writes the list back as plain XML in the user folder. ImportConfig and ImportMergedConfig
 * replace the whole list, while ExportConfig and Clone read it, so one of the import paths must
 * run before either is used.
 */
using DrabeTia.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace DrabeTia.Glue
{
    public class WatchAssistsConfig : IConfig<XElement>
    {
        private static object _lock = new object();
        private static WatchAssistsConfig _instance = null;

        private List<WatchAssistItems> _watchAssistItems;
        public List<WatchAssistItems> WatchAssistItems
        {
            get { return _watchAssistItems; }
            set { _watchAssistItems = value; }
        }

        public bool IsUpdated { get; set; }

        /// <summary>
        /// 获取实例
        /// </summary>
        public static WatchAssistsConfig Instance
        {
            get
            {
                // Double-checked locking. The outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from building two
                // instances.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new WatchAssistsConfig();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Private so that Instance is the only way to get the object.
        /// </summary>
        private WatchAssistsConfig()
        {
        }

        public XElement ExportConfig()
        {
            var root = new XElement(nameof(WatchAssistsConfig));

            foreach (var item in _watchAssistItems)
            {
                var xe = item.ExportConfig();
                root.Add(xe);
            }

            return root;
        }

        public void ImportConfig(XElement xe)
        {
            // A null element leaves the current list as it is.
            if (xe == null) return;

            _watchAssistItems = new List<WatchAssistItems>();
            foreach (var element in xe.Elements(nameof(WatchAssistItems)))
            {
                WatchAssistItems items = new WatchAssistItems();
                items.ImportConfig(element);
                _watchAssistItems.Add(items);
            }

        }

        public void ImportMergedConfig(XElement xeDefault, XElement xeUser)
        {
            // With no user XML, the defaults alone are imported.
            if (xeUser == null)
            {
                ImportConfig(xeDefault);
                return;
            }

            _watchAssistItems = new List<WatchAssistItems>();

            var elements = new List<XElement>();
            elements.AddRange(xeDefault.Elements(nameof(WatchAssistItems)));
            elements.AddRange(xeUser.Elements(nameof(WatchAssistItems)));

            // Every WatchAssistItems element in both documents needs an Identity attribute,
            // because it is read here without a null check. The keys are the union of default and
            // user identities, each taken once. For example, defaults A, B and user B, C give keys
            // A, B, C: A merges with no user part, B with both, and C with no default part.
            var ids = elements.Select(e => e.Attribute("Identity").Value).Distinct();
            foreach (var key in ids)
            {
                WatchAssistItems items = new WatchAssistItems();
                // Either lookup returns null for a key present on only one side, and that null is
                // passed into the item's merge.
                var xePut = xeDefault.Elements(nameof(WatchAssistItems)).FirstOrDefault(e => e.Attribute("Identity").Value == key);
                var xeUserPut = xeUser.Elements(nameof(WatchAssistItems)).FirstOrDefault(e => e.Attribute("Identity")?.Value == key);

                items.ImportMergedConfig(xePut, xeUserPut);
                _watchAssistItems.Add(items);
            }
        }

        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            // Only sets the flag; method is ignored here.
            IsUpdated = updated;
        }

        public void Load()
        {
            XElement defaultConfig = XElement.Load(Path.Combine(AppPath.ExeEntryFolder, "privotecConfig", "WatchAssist", "DefaultLevelOneConfig.xml"));
            string txtPath = Path.Combine(AppPath.UserUserFolder, $"WatchAssistUserLevelOneConfig.xml");
            if (System.IO.File.Exists(txtPath))
            {
                try
                {
                    XElement userConfig = XElement.Load(txtPath);
                    ImportMergedConfig(defaultConfig, userConfig);
                }
                catch (Exception)
                {
                    // A user file that fails to load is ignored and the defaults are imported
                    // instead. The defaults themselves load outside the try, so their failure
                    // reaches the caller.
                    ImportConfig(defaultConfig);
                }
            }
            else
            {
                ImportConfig(defaultConfig);
            }
        }

        public void LoadDefaultConfig()
        {
            try
            {
                // Unlike Load, errors here are logged and swallowed, and the previous list stays
                // in place.
                XElement defaultConfig = XElement.Load(Path.Combine(AppPath.ExeEntryFolder, "privotecConfig", "WatchAssist", "DefaultLevelOneConfig.xml"));
                ImportConfig(defaultConfig);
            }
            catch (Exception ex)
            {
                Privotec.Core.Protocols.Logger.Error("短剑精灵加载默认配置异常:" + ex.ToString(), true);
            }
        }

        public async Task Save()
        {
            try
            {
                string txtPath = Path.Combine(AppPath.UserUserFolder, $"WatchAssistUserLevelOneConfig.xml");
                var xe = ExportConfig();
                // Writes plain XML, unlike the Base64 user config. IsUpdated is not cleared here,
                // and errors are logged rather than rethrown, so awaiting callers never see a
                // failure.
                await File.WriteAllTextAsync(txtPath, xe.ToString(), Encoding.UTF8);
            }
            catch (Exception ex)
            {
                Privotec.Core.Protocols.Logger.Error("短线精灵用户设置保存失败: " + ex.ToString(), true);
            }
        }

        public List<WatchAssistItems> Clone()
        {
            var list = new List<WatchAssistItems>();
            foreach (var item in this.WatchAssistItems)
            {
                // Each item is copied with its own Clone into a new list, so reordering or
                // replacing entries in the copy leaves the instance's list unchanged.
                list.Add(item.Clone());
            }

            return list;
        }
    }

}
