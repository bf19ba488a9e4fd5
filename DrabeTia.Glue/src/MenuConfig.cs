/*
 * Holds the menu layout as per-market MenuStatus entries and moves it to and from XML. Loading
 * goes down through MenuStatus, Menu and MenuItemData, each level building the next from its child
 * elements, and ExportConfig walks the same tree back out. A level reads as updated when its own
 * flag or any child's flag is set. UpdatedMarkAs with Recursion pushes one value down to every
 * level.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 菜单配置信息
    /// </summary>
    public class MenuConfig : IConfig<XElement>
    {
        /// <summary>
        /// 菜单设置
        /// </summary>
        public List<MenuStatus> MenuSettings { private set; get; }
        = new List<MenuStatus>();

        /// <summary>
        /// 配置是否已经更新
        /// </summary>
        private bool isUpdated = false;
        /// <summary>
        /// 配置是否已经更新
        /// </summary>
        public bool IsUpdated
        {
            get
            {
                // With the own flag clear, the answer comes from the children, so
                // UpdatedMarkAs(false) without Recursion still reads true while any MenuStatus
                // stays marked.
                if (isUpdated == false)
                {
                    // 只要有一个是更改过的，就返回true
                    return MenuSettings.Exists(t => { return t.IsUpdated; });
                }

                return true;
            }
            set
            {
                isUpdated = value;
            }
        }


        public string Identity { get; private set; }

        public XElement ExportConfig()
        {
            // The element name is the Identity itself, so an import must run first and Identity
            // must be a valid XML name.
            XElement xe = new XElement(Identity, new XAttribute("Identity", Identity));
            foreach (var item in MenuSettings)
                xe.Add(item.ExportConfig());
            return xe;
        }

        public void ImportConfig(XElement xe)
        {
            foreach (var item in xe.Elements("MenuStatus"))
            {
                MenuStatus it = new MenuStatus();
                it.ImportConfig(item);
                MenuSettings.Add(it);
            }
            Identity = xe.Attribute("Identity").Value;
        }

        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            if (xe_user == null)
            {
                ImportConfig(xe_default);
                return;
            }

            // 需要添加的配置文件来源于default
            foreach (var item in xe_default.Elements("MenuStatus"))
            {
                MenuStatus it = new MenuStatus();
                // Entries come only from the default, in default order, and each is paired by
                // Identity with a user entry; an entry found only in the user file is dropped.
                string identity = item.Attribute("Identity").Value;
                // diff操作在MenuStauts的合并中做，这里不需要
                XElement xee = xe_user.Elements("MenuStatus").FirstOrDefault(e => e.Attribute("Identity").Value.Equals(identity));
                it.ImportMergedConfig(item, xee);
                MenuSettings.Add(it);
            }

            Identity = (xe_user.Attribute("Identity") ?? xe_default.Attribute("Identity")).Value;
        }

        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            IsUpdated = updated;
            if (UpdateMethod.Recursion == method)
            {
                MenuSettings.ForEach(t => { t.UpdatedMarkAs(updated, method); });
            }
        }

        public MenuStatus GetMarketConfig(string market)
        {
            // Markets is tested as a substring and the first entry in list order wins; without a
            // match, the first entry whose Markets is empty is used, else null.
            var res = MenuSettings.FirstOrDefault(t => (t.Markets ?? "").Contains(market));
            if (res == null)
            {
                res = MenuSettings.FirstOrDefault(t => (t.Markets ?? "").Equals(""));
            }
            return res;
        }
    }

}
