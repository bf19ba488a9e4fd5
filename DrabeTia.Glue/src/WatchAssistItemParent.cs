/*
 * Models a selectable group of watch items with an identity, a name, a checked state and a
 * half-checked state, serialized as a WatchAssistItemParent element whose children are
 * WatchAssistItem elements. WatchAssistItems creates these during import and merge and delegates
 * export to each one, and each group in turn delegates to its items. The group's IsUpdated
 * combines its own edits with those of its items, so the root can notice a change anywhere below
 * it. The merge pairs default and user item elements by Identity, the same way the root pairs
 * groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DrabeTia.Util;

namespace DrabeTia.Glue
{
    public class WatchAssistItemParent : IConfig<XElement>
    {
        /// <summary>
        /// WatchAssist的Identity
        /// </summary>
        private string _identity;

        /// <summary>
        /// WatchAssist的Identity
        /// </summary>
        public string Identity
        {
            get { return _identity; }
            set
            {
                _identity = value;
                this.IsUpdated = true;
            }
        }

        /// <summary>
        /// WatchAssist名称
        /// </summary>
        private string _name;

        /// <summary>
        /// WatchAssist名称
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                this.IsUpdated = true;
            }
        }


        /// <summary>
        /// 是否选中
        /// </summary>
        private bool _isChecked;

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                this.IsUpdated = true;
            }
        }


        /// <summary>
        /// 是否半选
        /// </summary>
        private bool _isHalf;

        /// <summary>
        /// 是否半选
        /// </summary>
        public bool IsHalf
        {
            get { return _isHalf ; }
            set
            {
                _isHalf = value;
                this.IsUpdated = true;
            }
        }

        /// <summary>
        /// WatchAssistItems项
        /// </summary>
        private List<WatchAssistItem> _watchAssistItems;

        /// <summary>
        /// WatchAssistItems项
        /// </summary>
        public List<WatchAssistItem> WatchAssistItems
        {
            get { return _watchAssistItems; }
            set
            {
                _watchAssistItems = value;
                this.IsUpdated = true;
            }
        }

        /// <summary>
        /// Backing flag for IsUpdated; both imports assign fields directly and leave it unchanged.
        /// </summary>
        bool _isUpdated;
        /// <summary>
        /// 判断数据是否被修改过
        /// </summary>
        public bool IsUpdated
        {
            get
            {
                return _isUpdated || (_watchAssistItems != null && _watchAssistItems.Exists(i => i.IsUpdated));
            }
            set
            {
                // Assigning true short-circuits without reading the item list. Assigning false
                // keeps the flag set while any item is still marked, so UpdatedMarkAs(false)
                // clears the group only after all its items are cleared; the items' own flags are
                // never reset from here.
                _isUpdated = value || _watchAssistItems.Exists(i => i.IsUpdated);
            }
        }

        /// <summary>
        /// 根据本类内容导出XML
        /// </summary>
        public XElement ExportConfig()
        {
            XAttribute name = new XAttribute("Name", Name);
            XAttribute identity = new XAttribute("Identity", Identity);
            // Bools serialize as lowercase true or false, which matches the ToLower comparison on
            // import.
            XAttribute ischecked = new XAttribute("IsChecked", IsChecked);
            XAttribute ishalf= new XAttribute("IsHalf", IsHalf);
            XElement element = new XElement("WatchAssistItemParent", identity, name, ischecked, ishalf);

            // Items are appended after the attributes in list order, and import reads them back by
            // element name.
            foreach (var v in _watchAssistItems)
            {
                XElement element_parent = v.ExportConfig();
                element.Add(element_parent);
            }
            return element;
        }

        /// <summary>
        /// 从XML导入配置并生成类内容
        /// </summary>
        public void ImportConfig(XElement xe)
        {
            // Replaces rather than extends the previous item list, so earlier items are dropped on
            // every import.
            _watchAssistItems = new List<WatchAssistItem>();
            _identity = xe.Attribute("Identity").Value;
            _name = xe.Attribute("Name").Value;
            // Any text other than true, in any letter case and including an empty value, loads as
            // false; a missing attribute throws.
            _isChecked = xe.Attribute("IsChecked").Value.ToLower() == "true";
            _isHalf = xe.Attribute("IsHalf").Value.ToLower() == "true";

            foreach (var v in xe.Elements("WatchAssistItem"))
            {
                WatchAssistItem item = new WatchAssistItem();
                item.ImportConfig(v);
                _watchAssistItems.Add(item);
            }
        }

        /// <summary>
        /// 根据两个XML生成合并的配置
        /// </summary>
        /// <param name="xe_default">默认XML，开发人员维护的部分</param>
        /// <param name="xe_user">用户自定义XML，用户维护的部分，若为null则直接调用ImportConfig(xe_default)</param>
        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            if (xe_user == null)
            {
                ImportConfig(xe_default);
            }
            else
            {
                this._watchAssistItems = new List<WatchAssistItem>();
                this._identity = xe_user.Attribute("Identity")?.Value ?? xe_default.Attribute("Identity").Value;
                this._name = xe_user.Attribute("Name")?.Value ?? xe_default.Attribute("Name").Value;
                this._isChecked = (xe_user.Attribute("IsChecked")?.Value ?? xe_default.Attribute("IsChecked").Value).ToLower() == "true";
                this._isHalf = (xe_user.Attribute("IsHalf")?.Value ?? xe_default.Attribute("IsHalf").Value).ToLower() == "true";

                // Default item elements lead and Distinct keeps the first occurrence of each
                // identity, so the merged order follows the default file and then adds identities
                // only the user file has. For example, default X,Y and user Y give X built from
                // the default alone and Y merged from both.
                var elements = xe_default.Elements("WatchAssistItem").ToList();
                elements.AddRange(xe_user.Elements("WatchAssistItem"));

                foreach (var identity in elements.Select(e => e.Attribute("Identity").Value).Distinct())
                {
                    WatchAssistItem item = new WatchAssistItem();
                    // Only the first element with a given identity is taken from each file, so
                    // duplicates within one file collapse into one item.
                    var element_user = xe_user.Elements("WatchAssistItem").FirstOrDefault(e => e.Attribute("Identity").Value == identity);
                    var element_default = xe_default.Elements("WatchAssistItem").FirstOrDefault(e => e.Attribute("Identity").Value == identity);
                    item.ImportMergedConfig(element_default, element_user);
                    this._watchAssistItems.Add(item);
                }
            }
        }

        /// <summary>
        /// 设定此设备更新状态
        /// </summary>
        /// <param name="updated">是否更新</param>
        /// <param name="method">更新方式</param>
        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            IsUpdated = updated;
        }


        /// <summary>
        /// 拷贝配置
        /// </summary>
        public WatchAssistItemParent Clone()
        {
            List<WatchAssistItem> items = new List<WatchAssistItem>();
            // Items are cloned one by one, so the copy can be edited without affecting this group.
            foreach (var item in this.WatchAssistItems)
            {
                items.Add(item.Clone());
            }
            // Initializer assignments run through the setters, so the copy is returned with
            // IsUpdated set to true.
            return new WatchAssistItemParent()
            {
                Identity = this.Identity,
                Name=this.Name,
                IsChecked=this.IsChecked,
                IsHalf=this.IsHalf,
                WatchAssistItems = items,
            };
        }
    }
}
