/*
 * Is itself a dictionary from parameter name to ParameterInfo, and reads or writes a set of
 * parameters tagged with an Identity and a comma-separated Markets list. Imports assign the
 * backing fields directly, so loading does not mark the object updated. The public setters mark it
 * on every assignment, even of an equal value. IsUpdated combines this object's own flag with
 * those of all its parameters.
 */
using DrabeTia.Util;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 并存一级目录详细页面 状态的Status，包涵：时间轴折叠情况，可展示指标的目录
    /// </summary>
    public class HandicapStatus : Dictionary<string, ParameterInfo>, IConfig<XElement>
    {
        private string _identity = null;

        /// <summary>
        /// may be : Normal、Minimal
        /// </summary>
        public string Identity
        {
            get => _identity;
            set { _identity = value; _isUpdated = true; }
        }

        private string _markets = null;
        /// <summary>
        /// 支持的所有市场
        /// </summary>
        public string Markets
        {
            get => _markets;
            set { _markets = value; _isUpdated = true; }
        }


        private bool _isUpdated = false;
        /// <summary>
        /// Reads true if the own flag is set or if any parameter reports an update. Setting false
        /// clears only the own flag, so a changed parameter still keeps this true.
        /// </summary>
        public bool IsUpdated
        {
            get
            {
                if (!_isUpdated)
                    return this.ToList().Where(c => c.Value.IsUpdated).Count() > 0;
                return true;
            }
            set
            {
                _isUpdated = value;
            }
        }

        public XElement ExportConfig()
        {
            var xmlNode = new XElement(nameof(HandicapStatus), new XAttribute(nameof(Identity), Identity),
                Markets == null ? null : new XAttribute(nameof(Markets), Markets));
            foreach (var item in Values)
            {
                XElement xe = item.ExportConfig();
                xmlNode.Add(xe);
            }
            return xmlNode;
        }

        public void ImportConfig(XElement xe)
        {
            _identity = xe.Attribute(nameof(Identity)).Value;
            _markets = xe.Attribute(nameof(Markets))?.Value;
            // Every child element is read as a parameter whatever its element name. When two
            // children share a Name, the first one is kept.
            foreach (var item in xe.Elements())
            {
                ParameterInfo parameter = new ParameterInfo();
                parameter.ImportConfig(item);
                if (!ContainsKey(parameter.Name))
                    Add(parameter.Name, parameter);
            }
        }

        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            if (xe_user == null)
            {
                ImportConfig(xe_default);
                return;
            }

            // Here the default attributes take priority and the user attributes are only a
            // fallback, the reverse of HandicapState.
            _identity = (xe_default.Attribute(nameof(Identity))
                ?? xe_user.Attribute(nameof(Identity))).Value;
            _markets = (xe_default.Attribute(nameof(Markets))
                ?? xe_user.Attribute(nameof(Markets))).Value;

            List<XElement> elements = new List<XElement>();
            elements.AddRange(xe_default.Elements());
            elements.AddRange(xe_user.Elements());
            // Keys are the union of parameter Names from both files, default names first and then
            // names only the user has, so defaults A,B and user B,C give A,B,C. Every child in
            // either file needs a Name attribute.
            var keys = elements.Select(el => el.Attribute("Name").Value).Distinct();
            foreach (var key in keys)
            {
                ParameterInfo parameter = new ParameterInfo();
                var xe_items_default = xe_default.Elements().FirstOrDefault(e => e.Attribute("Name").Value == key);
                var xe_items_user = xe_user.Elements().FirstOrDefault(e => e.Attribute("Name").Value == key);
                // The AvailableTabs parameter is always taken from the defaults alone, so user
                // values for it are not kept.
                if (key == "AvailableTabs")
                    parameter.ImportConfig(xe_items_default);
                else
                parameter.ImportMergedConfig(xe_items_default, xe_items_user);
                if (!ContainsKey(parameter.Name))
                    Add(parameter.Name, parameter);
            }
        }

        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            _isUpdated = updated;
            if (method == UpdateMethod.Recursion)
            {
                foreach (var e in Values)
                    e.UpdatedMarkAs(updated, method);
            }
        }
    }
}
