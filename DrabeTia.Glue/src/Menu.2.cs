/*
 * Models a menu and its nested items as bindable objects that round-trip through XML. Menu keeps a
 * list of MenuItemData, and each item may own children that are read recursively. ExportConfig
 * writes a Menu element with one MenuItemData element per item, and ImportConfig reads that shape
 * back. ImportMergedConfig lays a user element over a default one, matching items by their
 * Identity attribute. Edit state lives in IsUpdated flags, which Menu combines from its items, and
 * selection and visibility setters raise PropertyChanged for bound views.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 菜单明细
    /// </summary>
    public class Menu : IConfig<XElement>, INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;

        public List<MenuItemData> MenuItems { get; private set; } = new List<MenuItemData>();

        // 是否被用户更新过
        private bool isUpdated;
        public bool IsUpdated
        {
            // A menu reads as updated if its own flag or any top-level item's flag is set.
            // Children of items are not consulted.
            get => isUpdated || MenuItems.Exists(t => t.IsUpdated);
            // Setting false clears only the menu's own flag, so the getter can still return true
            // while an item remains updated.
            set => isUpdated = value;
        }
        public string DisplayName{ get; private set; }
        public string Identity { get; private set; }

        private bool menuIsVisible = true; 
        public bool MenuIsVisible
        {
            get => menuIsVisible;
            set
            {
                menuIsVisible = value;
                // Raised on every assignment, even when the value is unchanged.
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MenuIsVisible)));
            }
        }


        public XElement ExportConfig()
        {
            var rt = new XElement("Menu",new XAttribute("Identity",Identity),new XAttribute("DisplayName",DisplayName));
            foreach(var item in MenuItems)
            {
                rt.Add(item.ExportConfig());
            }
            return rt;
        }

        /// <summary>
        /// Items are appended rather than replaced, so importing twice into one instance duplicates
        /// them. Identity and DisplayName must be present, or reading .Value throws.
        /// </summary>
        public void ImportConfig(XElement xe)
        {
            foreach(var item in xe.Elements("MenuItemData"))
            {
                var mItem = new MenuItemData();
                mItem.ImportConfig(item);
                this.MenuItems.Add(mItem);
            }
            Identity = xe.Attribute("Identity").Value;
            DisplayName = xe.Attribute("DisplayName").Value;
        }

        /// <summary>
        /// With no user element, this is a plain import of the defaults.
        /// </summary>
        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            if (xe_user == null)
            {
                ImportConfig(xe_default);
                return;
            }
            // The defaults decide which items exist and in what order. Example: defaults A,B with
            // user B,C yield A from defaults alone and B merged, while C is dropped.
            foreach(var item in xe_default.Elements("MenuItemData"))
            {
                var mItem = new MenuItemData();
                var identity = item.Attribute("Identity").Value;
                // Every user item is scanned for each default item, and the first match wins on
                // repeated identities. A user item lacking Identity throws here.
                var user_item = xe_user.Elements("MenuItemData").FirstOrDefault(e => e.Attribute("Identity").Value.Equals(identity));
                mItem.ImportMergedConfig(item, user_item);
                this.MenuItems.Add(mItem);
            }
            // The user attribute wins, and the default is used only when it is absent.
            Identity = (xe_user.Attribute("Identity") ?? xe_default.Attribute("Identity")).Value;
            DisplayName = (xe_user.Attribute("DisplayName") ?? xe_default.Attribute("DisplayName")).Value;
        }

        /// <summary>
        /// 使用方手动设置是否更新过
        /// </summary>
        /// <param name="updated"></param>
        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            this.IsUpdated = updated;
            // Direct marks only the menu. Recursion also marks the top-level items, whose own
            // UpdatedMarkAs does not descend further.
            if (UpdateMethod.Recursion == method)
            {
                this.MenuItems.ForEach(t => t.UpdatedMarkAs(updated, method));
            }
        }
    }

    /// <summary>
    /// 菜单明细
    /// </summary>
    public class MenuItemData : IConfig<XElement>, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public string DisplayName { get; private set; }

        private bool isSelected = false;
        public bool IsSelected 
        {
            get => isSelected;
            set 
            {
                // The early return keeps no-op assignments from touching IsUpdated or raising the
                // event.
                if (isSelected == value)
                {
                    return;
                }
                isSelected = value;
                // Any change of selection, selecting or deselecting, marks the item updated.
                IsUpdated = true;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }

        public string Identity { get; private set; }
        public bool IsUpdated { get; set; }

        /// <summary>
        /// 菜单是否可见
        /// </summary>
        private bool menuItemIsVisible = true;
        public bool MenuItemIsVisible
        {
            get => menuItemIsVisible;
            set
            {
                menuItemIsVisible = value;
                this.PropertyChanged?.Invoke(
                    this,
                    new PropertyChangedEventArgs(nameof(MenuItemIsVisible)));
            }
        }

        public bool IsHaveChildren { get; set; }

        //孩子菜单
        public List<MenuItemData> Children { get; set; }


        public XElement ExportConfig()
        {
            // XAttribute writes the booleans as "true"/"false", which both imports compare after
            // lowercasing.
            var rt = new XElement(
                "MenuItemData",
                new XAttribute("Identity", Identity),
                new XAttribute("IsSelected", IsSelected),
                new XAttribute("DisplayName", DisplayName),
                new XAttribute("IsHaveChildren", IsHaveChildren)); 

            // Children are written only while the flag is set, so a list with IsHaveChildren false
            // is not exported.
            if (IsHaveChildren && Children != null)
            {
                foreach (var child in Children)
                {
                    rt.Add(child.ExportConfig());
                }
            }
            return rt;
        }

        public void ImportConfig(XElement xe)
        {
            DisplayName = xe.Attribute("DisplayName").Value;
            // This assigns the field, so loading neither marks the item updated nor raises
            // PropertyChanged. A missing value or any value other than "true" means false.
            isSelected = (xe.Attribute("IsSelected")?.Value.ToLower().Equals("true")) ?? false;
            Identity = xe.Attribute("Identity").Value;
            IsHaveChildren = xe.Attribute("IsHaveChildren")?.Value.ToLower().Equals("true") ?? false;
            if (IsHaveChildren)
            {
                Children = GetChildren(xe);
            }
        }

        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            if (xe_user == null)
            {
                ImportConfig(xe_default);
                return;
            }
            Identity = (xe_user.Attribute("Identity") ?? xe_default.Attribute("Identity")).Value;

            // Unlike ImportConfig, IsSelected must exist on one of the two elements, or reading
            // .Value throws.
            isSelected = (xe_user.Attribute("IsSelected") ?? xe_default.Attribute("IsSelected")).Value.ToLower().Equals("true");
            DisplayName = (xe_user.Attribute("DisplayName") ?? xe_default.Attribute("DisplayName")).Value;
            IsHaveChildren = (xe_user.Attribute("IsHaveChildren") ?? xe_default.Attribute("IsHaveChildren"))?.Value.ToLower().Equals("true") ?? false;
            if (IsHaveChildren)
            {
                // Children come wholly from one side: from the user element if it has any child
                // elements, otherwise from the default. They are not merged item by item.
                var merge_xe = xe_user.HasElements ? xe_user : xe_default;
                Children = GetChildren(merge_xe);
            }
        }

        /// <summary>
        /// 使用方手动设置是否更新过
        /// </summary>
        /// <param name="updated"></param>
        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            // The method argument is ignored here, so children are never marked.
            IsUpdated = updated;
        }

        /// <summary>
        /// Returns null when the element has no child elements, so Children can be null even while
        /// IsHaveChildren is true. Elements not named MenuItemData are skipped, and each child
        /// loads its own descendants through ImportConfig.
        /// </summary>
        private List<MenuItemData> GetChildren(XElement xe)
        {
            List<MenuItemData> rt = null;
            if (xe.HasElements)
            {
                rt = new List<MenuItemData>();
                foreach (var childElement in xe.Elements())
                {
                    MenuItemData t = null;
                    if(childElement.Name.LocalName == "MenuItemData")
                    {
                        t = new MenuItemData();
                    }
                    if(t!=null)
                    {
                        t.ImportConfig(childElement);
                        rt.Add(t);
                    }
                }
            }
            return rt;
        }
    }
}
