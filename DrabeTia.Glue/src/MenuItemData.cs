/*
 * One menu entry with a display name, an Identity, a selection state and optional nested entries,
 * read from and written to a MenuItemData element. Loading writes the selection field directly, so
 * no PropertyChanged fires and IsUpdated stays false. Later clicks go through IsSelected, which
 * raises the event and sets IsUpdated on any change. GetChildren builds nested entries
 * recursively.
 */
using DrabeTia.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Linq;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 菜单项标识
    /// </summary>
    public class MenuItemData : IConfig<XElement>, INotifyPropertyChanged
    {

        /// <summary>
        /// 菜单显示的名称
        /// </summary>
        public string DisplayName { get; private set; }

        /// <summary>
        /// 标记是否有选中
        /// </summary>
        private bool isSelected = false;
        /// <summary>
        /// 外观层用到的属性，表示菜单是否被选中，一般是由用户点击操作导致的。
        /// 注意：需要加载上一次配置文件刚进入主界面时，需要特殊处理这个属性，因为set时，会触发property change事件（它依赖于IsUpdate），
        /// 而触发事件这时候的时机还未到（主界面未加载出来），所以需要做特殊处理。
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                // The guard stops repeated sets of the same value from raising PropertyChanged or
                // touching IsUpdated; selecting and deselecting both mark the item updated.
                if (isSelected != value)
                {
                    isSelected = value;
                    IsUpdated = true;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
                }
            }
        }

        /// <summary>
        /// 标识
        /// </summary>

        public string Identity { get; private set; }

        /// <summary>
        /// 是否被更新过
        /// </summary>
        public bool IsUpdated { get; set; } = false;

        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// 菜单栏目的显示状态，如果为false，则不显示，不生成按钮，因为设置页面和上面列表有绑定，所以可以联动界面。
        /// </summary>
        public bool MenuItemIsVisible
        {
            get { return menuItemIsVisible; }
            set
            {
                menuItemIsVisible = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MenuItemIsVisible)));
            }
        }

        private bool menuItemIsVisible = true;

        public XElement ExportConfig()
        {
            // XAttribute writes IsSelected and IsHaveChildren as lowercase true or false, which
            // the imports read back case-insensitively.
            XElement mi = new XElement("MenuItemData",
                new XAttribute("Identity", Identity),
                new XAttribute("IsSelected", IsSelected),
                new XAttribute("DisplayName", DisplayName),
                new XAttribute("IsHaveChildren", IsHaveChildren));

            // Children are written only when IsHaveChildren is set and the list exists, so a set
            // flag with a null list exports no nested items.
            if (IsHaveChildren == true && Children != null)
            {
                foreach (var item in Children)
                    mi.Add(item.ExportConfig());
            }

            return mi;
        }

        public void ImportConfig(XElement xe)
        {
            // 菜单设置（名称 和 是否选中）
            DisplayName = xe.Attribute("DisplayName").Value;

            // Any casing of true selects the item, and a missing attribute or any other text reads
            // as false; setting the field skips the IsSelected setter and its event.
            isSelected = xe.Attribute("IsSelected")?.Value.ToLower().Equals("true") ?? false;

            Identity = xe.Attribute("Identity").Value;

            IsHaveChildren = xe.Attribute("IsHaveChildren")?.Value.ToLower().Equals("true") ?? false;
            // 菜单设置加载完毕

            if (IsHaveChildren == true)
            {
                Children = GetChildren(xe);
            }

        }

        /// <summary>
        /// default的配置覆盖user的配置
        /// </summary>
        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            // Merges attribute by attribute, taking the user value when present and the default
            // otherwise. Identity, IsSelected and DisplayName must exist in one of the two
            // elements; IsHaveChildren may be absent from both and then reads false.
            if (xe_user == null)
            {
                ImportConfig(xe_default);
                return;
            }

            Identity = (xe_user.Attribute("Identity") ?? xe_default.Attribute("Identity")).Value;
            isSelected = (xe_user.Attribute("IsSelected") ?? xe_default.Attribute("IsSelected")).Value.ToLower().Equals("true");
            DisplayName = (xe_user.Attribute("DisplayName") ?? xe_default.Attribute("DisplayName")).Value;
            IsHaveChildren = (xe_user.Attribute("IsHaveChildren") ?? xe_default.Attribute("IsHaveChildren"))?.Value?.ToLower().Equals("true") == true;

            if (IsHaveChildren == true)
            {
                // The whole child list comes from the user element when it has any child elements,
                // otherwise from the default; children are loaded with ImportConfig, not merged.
                Children = GetChildren(xe_user.HasElements == true ? xe_user : xe_default);
            }
        }

        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            // The method argument is ignored; Children keep their own flags, and IsUpdated here
            // never reads them.
            IsUpdated = updated;
        }


        private List<MenuItemData> GetChildren(XElement xe)
        {
            List<MenuItemData> res = null;
            // Returns null, not an empty list, when the element has no children. Child elements
            // with other names are skipped, and each kept one loads its own nested items the same
            // way.
            if (xe.HasElements == true)
            {
                res = new List<MenuItemData>();
                foreach (var child in xe.Elements())
                {
                    MenuItemData mi = null;
                    if (child.Name.LocalName == "MenuItemData")
                    {
                        mi = new MenuItemData();
                    }

                    if (mi != null)
                    {
                        mi.ImportConfig(child);
                        res.Add(mi);
                    }
                }
            }
            return res;
        }


        /// <summary>
        /// 是否有子菜单(设置界面使用）
        /// </summary>
        public bool IsHaveChildren { get; set; }

        /// <summary>
        /// 菜单(设置界面使用）
        /// </summary>
        public List<MenuItemData> Children { get; set; }
    }
}
