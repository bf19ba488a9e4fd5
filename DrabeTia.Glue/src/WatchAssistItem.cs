/*
 * Models one selectable watch item: an identity, a name, an id, a checked state, exactly one
 * description and a list of control titles, serialized as a WatchAssistItem element. Export,
 * import and merge handle the item's own attributes here. They delegate to
 * WatchAssistItemDescription for the single description child and to WatchAssistItemControlsTitle
 * for each title child. The merge pairs default and user children by their Identity attribute.
 * Import and merge assign fields directly, so only the setters and Clone mark an item updated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DrabeTia.Util;

namespace DrabeTia.Glue
{
    public class WatchAssistItem : IConfig<XElement>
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
        /// 唯一Id
        /// </summary>
        private string _id;

        /// <summary>
        /// 唯一Id
        /// </summary>
        public string Id
        {
            get { return _id; }
            set
            {
                _id = value;
                this.IsUpdated = true;
            }
        }

        /// <summary>
        /// 监控项描述
        /// </summary>
        private WatchAssistItemDescription _watchAssistItemDescription;

        /// <summary>
        /// 监控项描述
        /// </summary>
        public WatchAssistItemDescription ItemDescription
        {
            get { return _watchAssistItemDescription; }
            set
            {
                _watchAssistItemDescription = value;
                this.IsUpdated = true;
            }
        }

        /// <summary>
        /// WatchAssistItem项
        /// </summary>
        private List<WatchAssistItemControlsTitle> _watchAssistItemControlsTitle;
        /// <summary>
        /// WatchAssistItem项
        /// </summary>
        public List<WatchAssistItemControlsTitle> ControlsTitle
        {
            get { return _watchAssistItemControlsTitle; }
            set
            {
                _watchAssistItemControlsTitle = value;
                this.IsUpdated = true;
            }
        }

        /// <summary>
        /// A plain flag. Unlike the group and the root, it does not consult the description or the
        /// control titles, so their changes are not reflected here.
        /// </summary>
        public bool IsUpdated { set; get; }

        /// <summary>
        /// 根据本类内容导出XML
        /// </summary>
        public virtual XElement ExportConfig()
        {
            XAttribute name = new XAttribute("Name", Name);
            XAttribute identity = new XAttribute("Identity", Identity);
            XAttribute id = new XAttribute("Id", Id);
            XAttribute ischecked = new XAttribute("IsChecked", IsChecked);
            XElement element = new XElement("WatchAssistItem", identity, name, id, ischecked);
            // Export always writes exactly one description element and needs the description to
            // exist; both import paths create one even when the XML has none.
            element.Add(_watchAssistItemDescription.ExportConfig());
            // Control titles follow the description, each produced by its own ExportConfig.
            foreach (var v in _watchAssistItemControlsTitle)
            {
                XElement element_child1 = v.ExportConfig();
                element.Add(element_child1);
            }

            return element;
        }

        /// <summary>
        /// 从XML导入配置并生成类内容
        /// </summary>
        public virtual void ImportConfig(XElement xe)
        {
            _identity = xe.Attribute("Identity").Value;
            _name = xe.Attribute("Name").Value;
            _id = xe.Attribute("Id").Value;
            // Case-insensitive comparison: anything but true loads as false, and a missing
            // attribute throws.
            _isChecked = xe.Attribute("IsChecked").Value.ToLower() == "true";
            // A blank description is created first so the item always has one. If several
            // description elements exist, the loop keeps the last one.
            _watchAssistItemDescription = new WatchAssistItemDescription();
            _watchAssistItemControlsTitle = new List<WatchAssistItemControlsTitle>();
            foreach (var v in xe.Elements("WatchAssistItemDescription"))
            {
                WatchAssistItemDescription p = new WatchAssistItemDescription();
                p.ImportConfig(v);
                _watchAssistItemDescription = p;
            }

            foreach (var v in xe.Elements("WatchAssistItemControlsTitle"))
            {
                WatchAssistItemControlsTitle item = new WatchAssistItemControlsTitle();
                item.ImportConfig(v);
                _watchAssistItemControlsTitle.Add(item);
            }
        }

        /// <summary>
        /// 根据两个XML生成合并的配置
        /// </summary>
        /// <param name="xe_default">默认XML，开发人员维护的部分</param>
        /// <param name="xe_user">用户自定义XML，用户维护的部分，若为null则直接调用ImportConfig(xe_default)</param>
        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            // Because ImportConfig is virtual, a derived type's override is what runs on this
            // path.
            if (xe_user == null)
            {
                ImportConfig(xe_default);
            }
            else
            {
                this._identity = (string)xe_user.Attribute("Identity") ?? xe_default.Attribute("Identity").Value;
                this._name = (string)xe_user.Attribute("Name") ?? xe_default.Attribute("Name").Value;
                this._id = (string)xe_user.Attribute("Id") ?? xe_default.Attribute("Id").Value;
                this._isChecked = ((string)xe_user.Attribute("IsChecked") ?? xe_default.Attribute("IsChecked").Value).ToLower() == "true";
                

                // Both children are reset before merging, so nothing from an earlier import
                // survives, and a blank description remains when neither file has one.
                _watchAssistItemDescription = new WatchAssistItemDescription();
                _watchAssistItemControlsTitle = new List<WatchAssistItemControlsTitle>();

                // The item holds one description, so each distinct identity overwrites the field
                // and the last one wins. For example, default description D1 and user description
                // D2 give identities D1, D2 and keep only the D2 result; if both files use the
                // same identity, the single result is merged from both elements.
                var elements = xe_default.Elements("WatchAssistItemDescription").ToList();
                elements.AddRange(xe_user.Elements("WatchAssistItemDescription"));

                foreach (var identity in elements.Select(e => e.Attribute("Identity").Value).Distinct())
                {
                    WatchAssistItemDescription item = new WatchAssistItemDescription();
                    var element_user = xe_user.Elements("WatchAssistItemDescription").FirstOrDefault(e => e.Attribute("Identity").Value == identity);
                    var element_default = xe_default.Elements("WatchAssistItemDescription").FirstOrDefault(e => e.Attribute("Identity").Value == identity);
                    item.ImportMergedConfig(element_default, element_user);
                    this._watchAssistItemDescription = item;
                }

                // Control titles are combined by identity in default-first order and merged
                // pairwise, the same way the group merges its items.
                var elements1 = xe_default.Elements("WatchAssistItemControlsTitle").ToList();
                elements1.AddRange(xe_user.Elements("WatchAssistItemControlsTitle"));

                foreach (var identity in elements1.Select(e => e.Attribute("Identity").Value).Distinct())
                {
                    WatchAssistItemControlsTitle item = new WatchAssistItemControlsTitle();
                    var element_user = xe_user.Elements("WatchAssistItemControlsTitle").FirstOrDefault(e => e.Attribute("Identity").Value == identity);
                    var element_default = xe_default.Elements("WatchAssistItemControlsTitle").FirstOrDefault(e => e.Attribute("Identity").Value == identity);
                    item.ImportMergedConfig(element_default, element_user);
                    this._watchAssistItemControlsTitle.Add(item);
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
        public WatchAssistItem Clone()
        {
            // The description and each control title are copied through their own Clone, so the
            // copy shares no child objects with this item.
            WatchAssistItemDescription description= ItemDescription.Clone();
            List<WatchAssistItemControlsTitle> controlsTitle = new List<WatchAssistItemControlsTitle>();
            foreach (var item in ControlsTitle)
            {
                controlsTitle.Add(item.Clone());
            }

            // Setting properties in the initializer marks the copy as updated.
            return new WatchAssistItem()
            {
                Identity = this.Identity,
                Name = this.Name,
                IsChecked=this.IsChecked,
                Id=this.Id,
                ItemDescription = description,
                ControlsTitle = controlsTitle,
            };
        }
    }
}
