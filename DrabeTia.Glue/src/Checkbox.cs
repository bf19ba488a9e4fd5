/*
 * Represents a standalone on/off option with an identity and a display name, stored as a single
 * Checkbox element with Identity, Name and IsChecked attributes. WatchAssistItems creates, merges,
 * exports and clones these. Setters mark the object updated, while the import methods do not.
 */
using System;
using System.Xml.Linq;
using DrabeTia.Util;

namespace DrabeTia.Glue
{
    public class Checkbox : IConfig<XElement>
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
        /// A plain flag with no children to consult. Every property setter raises it, and it is
        /// cleared only by direct assignment or by UpdatedMarkAs.
        /// </summary>
        public bool IsUpdated { set; get; }

        /// <summary>
        /// 根据本类内容导出XML
        /// </summary>
        public XElement ExportConfig()
        {
            XAttribute name = new XAttribute("Name", Name);
            XAttribute identity = new XAttribute("Identity", Identity);
            // A bool attribute is written as lowercase true or false, which the ToLower comparison
            // on import reads back.
            XAttribute id = new XAttribute("IsChecked", IsChecked);

            XElement element = new XElement("Checkbox", identity, name, id);

            return element;
        }

        /// <summary>
        /// 从XML导入配置并生成类内容
        /// </summary>
        public void ImportConfig(XElement xe)
        {
            _identity = xe.Attribute("Identity").Value;
            _name = xe.Attribute("Name").Value;
            // The comparison ignores letter case. Any other text, including an empty value, loads
            // as unchecked, and a missing attribute throws on the Value read.
            _isChecked = xe.Attribute("IsChecked").Value.ToLower() == "true";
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
                // WatchAssistItems reaches this branch when the user file contains this identity;
                // when the identity appears only in the user file, xe_default is null.
                this._identity = xe_user.Attribute("Identity")?.Value ?? xe_default.Attribute("Identity").Value;
                this._name = xe_user.Attribute("Name")?.Value ?? xe_default.Attribute("Name").Value;
                this._isChecked = (xe_user.Attribute("IsChecked")?.Value ?? xe_default.Attribute("IsChecked").Value).ToLower() == "true";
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
        public Checkbox Clone()
        {
            // Assigning through the setters in the initializer leaves the copy with IsUpdated set
            // to true.
            return new Checkbox()
            {
                Identity = this.Identity,
                Name = this.Name,
                IsChecked = this.IsChecked,
            };
        }
    }
}
