/*
 * One menu bar for a set of markets: an Identity, a Markets string and its Menu list, read from
 * and written to a MenuStatus element. Import and merge follow the same steps as MenuConfig, one
 * level down, and hand each Menu element on to Menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 菜单栏显示位置
    /// </summary>
    public class MenuStatus : IConfig<XElement>
    {
        public List<Menu> Menus { private set; get; }
        = new List<Menu>();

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
                // Reads true while any Menu reports an update, even after the own flag has been
                // cleared directly.
                if (isUpdated == false)
                {
                    // 只要有一个是更改过的，就返回true
                    return Menus.Exists(t => { return t.IsUpdated; });
                }
                return true;
            }
            set
            {
                isUpdated = value;
            }
        }

        /// <summary>
        /// 市场代码
        /// </summary>
        public string Markets { get; private set; }

        public string Identity { get; private set; }

        public XElement ExportConfig()
        {
            XElement xe = new XElement("MenuStatus",
                new XAttribute("Identity", this.Identity),
                this.Markets == null ? null : new XAttribute("Markets", this.Markets));
            foreach (var item in Menus)
                xe.Add(item.ExportConfig());
            return xe;
        }

        public void ImportConfig(XElement xe)
        {
            foreach (var item in xe.Elements("Menu"))
            {
                Menu it = new Menu();
                it.ImportConfig(item);
                Menus.Add(it);
            }
            Identity = xe.Attribute("Identity").Value;
            // In a plain import Markets is optional and stays null when absent, while Identity
            // must be present.
            Markets = xe.Attribute("Markets")?.Value;
        }

        /// <summary>
        /// With no user element the default is loaded as is. Otherwise menus come from the default
        /// in its order, each paired with the user Menu of the same Identity, and user-only menus
        /// are left out.
        /// </summary>
        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            if (xe_user == null)
            {
                ImportConfig(xe_default);
                return;
            }

            // 需要添加的配置文件来源于default
            foreach (var item in xe_default.Elements("Menu"))
            {
                Menu it = new Menu();
                string identity = item.Attribute("Identity").Value;
                // diff操作在Menu的合并中做，这里不需要
                XElement xee = xe_user.Elements("Menu").FirstOrDefault(e => e.Attribute("Identity").Value.Equals(identity));
                it.ImportMergedConfig(item, xee);
                Menus.Add(it);
            }

            Identity = (xe_user.Attribute("Identity") ?? xe_default.Attribute("Identity")).Value;
            // As in ImportConfig, Markets is optional and stays null when neither element has it;
            // the user value wins.
            Markets = (xe_user.Attribute("Markets") ?? xe_default.Attribute("Markets"))?.Value;
        }

        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            IsUpdated = updated;
            // Only Recursion reaches the menus and, through Menu, their items; Direct changes this
            // level alone.
            if (UpdateMethod.Recursion == method)
            {
                Menus.ForEach(t => { t.UpdatedMarkAs(updated, method); });
            }
        }
    }

}
