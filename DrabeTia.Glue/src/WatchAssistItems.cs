/*
 * Holds the root of the watch-assist configuration: an identified, named set of parent groups plus
 * standalone checkboxes, read from and written to a WatchAssistItems XML element. Export, import
 * and merge walk the tree top-down and hand each child element to the matching child type's own
 * ExportConfig, ImportConfig or ImportMergedConfig. The merge pairs default and user child
 * elements by their Identity attribute and rebuilds both lists from scratch. Property setters
 * raise IsUpdated, while both imports assign fields directly and leave it alone, so a freshly
 * loaded tree stays unmarked until a property is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DrabeTia.Util;

namespace DrabeTia.Glue
{
    public class WatchAssistItems : IConfig<XElement>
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
        /// WatchAssistItemParent项
        /// </summary>
        private List<WatchAssistItemParent> _watchAssistItemsParent;

        /// <summary>
        /// WatchAssistItemParent项
        /// </summary>
        public List<WatchAssistItemParent> ItemParent
        {
            get { return _watchAssistItemsParent; }
            set
            {
                _watchAssistItemsParent = value;
                this.IsUpdated = true;
            }
        }

        /// <summary>
        /// Checkbox
        /// </summary>
        private List<Checkbox> _Checkboxes;

        /// <summary>
        /// Checkbox
        /// </summary>
        public List<Checkbox> Checkboxes
        {
            get { return _Checkboxes; }
            set
            {
                _Checkboxes = value;
                this.IsUpdated = true;
            }
        }

        /// <summary>
        /// Backing flag for IsUpdated; false on construction and never changed by ImportConfig or
        /// ImportMergedConfig.
        /// </summary>
        bool _isUpdated;
        /// <summary>
        /// 判断数据是否被修改过
        /// </summary>
        public bool IsUpdated
        {
            get
            {
                return _isUpdated || (_watchAssistItemsParent != null && _watchAssistItemsParent.Exists(i => i.IsUpdated));
            }
            set
            {
                // Assigning true short-circuits the || and never reads the parent list. Assigning
                // false still leaves the flag true while any parent group reports IsUpdated, so
                // clearing through this setter only works once every group is clear.
                _isUpdated = value || _watchAssistItemsParent.Exists(i => i.IsUpdated);
            }
        }

        /// <summary>
        /// 根据本类内容导出XML
        /// </summary>
        public XElement ExportConfig()
        {
            // new XAttribute throws ArgumentNullException for a null value, so Name and Identity
            // must both be set before export.
            XAttribute name = new XAttribute("Name", Name);
            XAttribute identity = new XAttribute("Identity", Identity);
            XElement element = new XElement("WatchAssistItems", name,identity);

            // Parent groups are written before checkboxes; import selects each kind by element
            // name, so their relative order does not matter when loading.
            foreach (var v in _watchAssistItemsParent)
            {
                XElement element_parent = v.ExportConfig();
                element.Add(element_parent);
            }

            foreach (var v in _Checkboxes)
            {
                XElement element_Checkbox = v.ExportConfig();
                element.Add(element_Checkbox);
            }

            return element;
        }

        /// <summary>
        /// 从XML导入配置并生成类内容
        /// </summary>
        public void ImportConfig(XElement xe)
        {
            // Fields are assigned without the setters, so importing does not mark anything
            // updated. Identity and Name are required, because a missing attribute makes Attribute
            // return null and the Value read throw.
            _identity = xe.Attribute("Identity").Value;
            _name = xe.Attribute("Name").Value;

            // Both lists are replaced rather than appended to, so a second import discards
            // whatever the first one loaded.
            _watchAssistItemsParent = new List<WatchAssistItemParent>();
            foreach (var v in xe.Elements("WatchAssistItemParent"))
            {
                WatchAssistItemParent item = new WatchAssistItemParent();
                item.ImportConfig(v);
                _watchAssistItemsParent.Add(item);
            }

            _Checkboxes = new List<Checkbox>();
            foreach (var v in xe.Elements("Checkbox"))
            {
                Checkbox box = new Checkbox();
                box.ImportConfig(v);
                _Checkboxes.Add(box);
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
                this._watchAssistItemsParent = new List<WatchAssistItemParent>();
                _Checkboxes = new List<Checkbox>();
                this._identity = xe_user.Attribute("Identity")?.Value ?? xe_default.Attribute("Identity").Value;
                this._name = xe_user.Attribute("Name")?.Value ?? xe_default.Attribute("Name").Value;

                // Default elements come first and Distinct keeps first occurrences, so merged
                // groups follow the default file's order, then identities found only in the user
                // file. For example, default A,B and user B,C give A,B,C: A is loaded from the
                // default alone, B merges both elements, and C is passed a null default.
                var elements = xe_default.Elements("WatchAssistItemParent").ToList();
                elements.AddRange(xe_user.Elements("WatchAssistItemParent"));

                foreach (var identity in elements.Select(e => e.Attribute("Identity").Value).Distinct())
                {
                    WatchAssistItemParent item = new WatchAssistItemParent();
                    // FirstOrDefault takes the first element with this identity from each file, so
                    // a repeated identity within one file yields a single group built from its
                    // first occurrence.
                    var element_user = xe_user.Elements("WatchAssistItemParent").FirstOrDefault(e => e.Attribute("Identity").Value == identity);
                    var element_default = xe_default.Elements("WatchAssistItemParent").FirstOrDefault(e => e.Attribute("Identity").Value == identity);
                    item.ImportMergedConfig(element_default, element_user);
                    this._watchAssistItemsParent.Add(item);
                }

                // Checkboxes use the same default-first identity union and pairing as the parent
                // groups.
                var elements_check_box = xe_default.Elements("Checkbox").ToList();
                elements_check_box.AddRange(xe_user.Elements("Checkbox"));

                foreach (var identity in elements_check_box.Select(e => e.Attribute("Identity").Value).Distinct())
                {
                    Checkbox item = new Checkbox();
                    var element_user = xe_user.Elements("Checkbox").FirstOrDefault(e => e.Attribute("Identity").Value == identity);
                    var element_default = xe_default.Elements("Checkbox").FirstOrDefault(e => e.Attribute("Identity").Value == identity);
                    item.ImportMergedConfig(element_default, element_user);
                    this._Checkboxes.Add(item);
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
            // Writes the field rather than the property, so this clears the root flag even while
            // groups are still marked; the groups' and checkboxes' own flags are left as they are.
            _isUpdated = updated;
        }


        /// <summary>
        /// 拷贝配置
        /// </summary>
        public WatchAssistItems Clone()
        {
            // Every child is copied through its own Clone, so the result shares no group or
            // checkbox objects with this instance.
            List<WatchAssistItemParent> items = new List<WatchAssistItemParent>();
            foreach (var item in this.ItemParent)
            {
                items.Add(item.Clone());
            }

            List<Checkbox> boxes = new List<Checkbox>();
            foreach (var box in Checkboxes)
            {
                boxes.Add(box.Clone());
            }

            // The object initializer goes through the setters, so the returned copy always has
            // IsUpdated set to true.
            return new WatchAssistItems()
            {
                Identity = this.Identity,
                Name = this.Name,
                ItemParent = items,
                Checkboxes=boxes,
            };
        }

    }
}
