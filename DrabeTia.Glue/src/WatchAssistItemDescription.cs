/*
 * Holds the identity, name and free-text description of one watch item, stored as a
 * WatchAssistItemDescription element with three attributes and no children. WatchAssistItem owns a
 * single instance and calls its export, import, merge and clone methods. Setters raise IsUpdated,
 * while the import methods assign the fields directly and leave the flag unchanged.
 */
using System;
using System.Xml.Linq;
using DrabeTia.Util;

namespace DrabeTia.Glue
{
    public class WatchAssistItemDescription : DynamicParameterBase, IConfig<XElement>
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
        /// WatchAssist描述
        /// </summary>
        private string _description;

        /// <summary>
        /// WatchAssist描述
        /// </summary>
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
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
        /// Raised by each setter. The owning WatchAssistItem keeps a separate flag that never reads
        /// this one.
        /// </summary>
        public bool IsUpdated { set; get; }

        /// <summary>
        /// 根据本类内容导出XML
        /// </summary>
        public XElement ExportConfig()
        {
            XAttribute name = new XAttribute("Name", Name);
            // Description must be non-null, like Name and Identity, because XAttribute rejects a
            // null value.
            XAttribute description = new XAttribute("Description", Description);
            XAttribute identity = new XAttribute("Identity", Identity);
            XElement element = new XElement("WatchAssistItemDescription", identity, name, description);

            return element;
        }

        /// <summary>
        /// 从XML导入配置并生成类内容
        /// </summary>
        public void ImportConfig(XElement xe)
        {
            _identity = xe.Attribute("Identity").Value;
            // All three attributes are required; a missing one makes Attribute return null and the
            // Value read throw.
            _description = xe.Attribute("Description").Value;
            _name = xe.Attribute("Name").Value;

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
                // WatchAssistItem calls this for each description identity; for an identity found
                // only in the user file, xe_default is null.
                this._identity = (string)xe_user.Attribute("Identity") ?? xe_default.Attribute("Identity").Value;
                this._description = (string)xe_user.Attribute("Description") ?? xe_default.Attribute("Description").Value;
                this._name = (string)xe_user.Attribute("Name") ?? xe_default.Attribute("Name").Value;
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
        public WatchAssistItemDescription Clone()
        {
            // Each initializer assignment passes through a setter, so the copy starts with
            // IsUpdated set to true.
            return new WatchAssistItemDescription()
            {
                Identity = this.Identity,
                Description = this.Description,
                Name=this.Name,
            };
        }
    }
}
