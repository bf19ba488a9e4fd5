/*
 * Holds one named parameter with a value and a type name, saved to and loaded from a single
 * ParameterInfo XML element. Every setter marks the object as updated, while both import methods
 * write the backing fields directly, so loading leaves IsUpdated unchanged. The merge import takes
 * each attribute from the user element when present and from the default element otherwise, and
 * turns the value text into an object through GetValue using the type name.
 */
using Avalonia.Media;
using System;

namespace DrabeTia.Glue
{
    public class ParameterInfo : DynamicParameterBase, IConfig<System.Xml.Linq.XElement>

    {
        public bool IsUpdated { get; set; }
        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                IsUpdated = true;
            }
        }

        private object _value;
        public object Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                IsUpdated = true;
            }
        }

        private string _valueType;
        public string ValueType
        {
            get
            {
                return _valueType;
            }
            set
            {
                _valueType = value;
                IsUpdated = true;
            }
        }

        /// <summary>
        /// 导出配置
        /// </summary>
        /// <returns></returns>
        public System.Xml.Linq.XElement ExportConfig()
        {
            // XAttribute's constructor throws on a null value, so Name, Value and ValueType must
            // all be set before export; Value is written as text.
            return new System.Xml.Linq.XElement("ParameterInfo",
                new System.Xml.Linq.XAttribute("Name", this.Name),
                new System.Xml.Linq.XAttribute("Value", this.Value),
                new System.Xml.Linq.XAttribute("ValueType",this.ValueType));
        }

        /// <summary>
        /// 导入配置
        /// </summary>
        /// <param name="xe"></param>
        public void ImportConfig(System.Xml.Linq.XElement xe)
        {
            this._name = xe.Attribute("Name").Value;
            this._valueType = xe.Attribute("ValueType").Value;
            // ValueType is read before Value because GetValue is given the type name to interpret
            // the text.
            this._value = GetValue(xe.Attribute("Value").Value,this.ValueType);
        }
        /// <summary>
        /// 组合配置
        /// </summary>
        /// <param name="xe_default"></param>
        /// <param name="xe_user"></param>
        public void ImportMergedConfig(System.Xml.Linq.XElement xe_default, System.Xml.Linq.XElement xe_user)
        {
            if (xe_user == null)
            {
                this.ImportConfig(xe_default);
                return;
            }
            // If an attribute is missing from both the user and the default element, reading
            // .Value throws NullReferenceException.
            this._name = (xe_user.Attribute("Name") ?? xe_default.Attribute("Name")).Value;
            this._valueType = (xe_user.Attribute("ValueType") ?? xe_default.Attribute("ValueType")).Value;
            this._value = GetValue((xe_user.Attribute("Value") ?? xe_default.Attribute("Value")).Value,this.ValueType);
        }
        /// <summary>
        /// The method argument has no effect here; the flag is simply set, since this parameter has
        /// nothing to cascade to.
        /// </summary>
        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            IsUpdated = updated;
            
        }
    }
}
