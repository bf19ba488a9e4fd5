/*
 * One named menu: its Identity, DisplayName and MenuItemData list, loaded from or written to a
 * Menu element, plus a visibility flag that raises PropertyChanged for bound views. Its IsUpdated
 * follows the same rule as the levels above, with the items as children.
 */
using DrabeTia.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 菜单
    /// </summary>
    public class Menu : IConfig<XElement>, INotifyPropertyChanged
    {
        /// <summary>
        /// 添加usercontrol和xml的对应关系
        /// </summary>
        public List<MenuItemData> MenuItems { private set; get; }
        = new List<MenuItemData>();


        public bool IsUpdated
        {
            get
            {
                // An item turns IsUpdated on when its selection changes, so a new selection or
                // deselection makes the whole menu read as updated.
                if (isUpdated == false)
                {
                    return MenuItems.Exists(t => { return t.IsUpdated; });
                }

                return true;
            }
            set
            {
                isUpdated = value;
            }
        }
        private bool isUpdated = false;

        /// <summary>
        /// 菜单名称
        /// </summary>

        public string DisplayName { get; private set; }

        /// <summary>
        /// 唯一标识
        /// </summary>

        public string Identity { get; private set; }
        /// <summary>
        /// 菜单栏是否可见
        /// </summary>
        public bool MenuIsVisible
        {
            get { return menuIsVisible; }
            set
            {
                menuIsVisible = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MenuIsVisible)));
            }
        }

        /// <summary>
        /// MenuIsVisible starts true and ExportConfig does not write it, so it is true again after
        /// every load.
        /// </summary>
        private bool menuIsVisible = true;

        public event PropertyChangedEventHandler PropertyChanged;


        public XElement ExportConfig()
        {
            // Writes Identity and DisplayName; both must be set by an import first, because
            // XAttribute takes no null value.
            XElement menu = new XElement("Menu",
                new XAttribute("Identity", Identity),
                new XAttribute("DisplayName", DisplayName));

            foreach (var item in MenuItems)

                menu.Add(item.ExportConfig());
            return menu;
        }

        public void ImportConfig(XElement xe)
        {
            // Appends items without clearing the list; Identity and DisplayName are required
            // attributes.
            foreach (var item in xe.Elements("MenuItemData"))
            {
                MenuItemData mi = new MenuItemData();
                mi.ImportConfig(item);
                MenuItems.Add(mi);
            }

            Identity = xe.Attribute("Identity").Value;
            DisplayName = xe.Attribute("DisplayName").Value;
        }

        /// <summary>
        /// Items come only from the default element, in its order; each is merged with the user
        /// item of the same Identity, and items present only in the user file are dropped.
        /// </summary>
        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            if (xe_user == null)
            {
                ImportConfig(xe_default);
                return;
            }

            // 需要添加的配置文件来源于default
            foreach (var item in xe_default.Elements("MenuItemData"))
            {
                MenuItemData mi = new MenuItemData();
                string identity = item.Attribute("Identity").Value;
                // diff操作在MenuItemData的合并中做，这里不需要
                XElement xee = xe_user.Elements("MenuItemData").FirstOrDefault(e => e.Attribute("Identity").Value.Equals(identity));
                mi.ImportMergedConfig(item, xee);
                MenuItems.Add(mi);
            }

            // For these attributes the user value wins when present, with the default as fallback.
            Identity = (xe_user.Attribute("Identity") ?? xe_default.Attribute("Identity")).Value;
            DisplayName = (xe_user.Attribute("DisplayName") ?? xe_default.Attribute("DisplayName")).Value;
        }

        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            IsUpdated = updated;
            // With Recursion each item's own flag is set as well; item Children are not touched.
            if (UpdateMethod.Recursion == method)
            {
                MenuItems.ForEach(t => { t.UpdatedMarkAs(updated, method); });
            }
        }
    }

}
