/*
 * Models one indicator parameter: name, identity, a dynamically typed value, a type name and lower
 * and upper bounds. Each setter raises IsUpdated. Values pass through GetValue and SetValue of
 * DynamicParameterBase, both driven by ValueType, so the type name has to be known before the
 * value and bounds are converted. The imports write backing fields directly and leave the flag as
 * it was.
 */
using System;
using System.Xml.Linq;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 指标参数
    /// </summary>
    public class IndicatorPara : DynamicParameterBase, IConfig<XElement>
    {
        /// <summary>
        /// Own flag only; a parameter has no children to roll up.
        /// </summary>
        public bool IsUpdated { get; set; } = false;
        private string _name;
        /// <summary>
        /// 参数名称
        /// </summary>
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

        /// <summary>
        /// Holds the value after GetValue has converted the XML text according to ValueType.
        /// </summary>
        private dynamic _value;
        /// <summary>
        /// 参数值
        /// </summary>
        public dynamic Value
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
        /// <summary>
        /// 参数值类型
        /// </summary>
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

        private string _identity;
        /// <summary>
        /// 标识符，在全局不能重复
        /// </summary>
        public string Identity
        {
            get
            {
                return _identity;
            }
            set
            {
                _identity = value;
                IsUpdated = true;
            }
        }

        /// <summary>
        /// The bounds are converted with the same ValueType as the value itself.
        /// </summary>
        private object _minValue;
        /// <summary>
        /// 最小值
        /// </summary>
        public object MinValue
        {
            get
            {
                return _minValue;
            }
            set
            {
                _minValue = value;
                IsUpdated = true;
            }
        }

        private object _maxValue;
        /// <summary>
        /// 最大值
        /// </summary>
        public object MaxValue
        {
            get { return _maxValue; }
            set
            {
                _maxValue = value;
                IsUpdated = true;
            }
        }

        /// <summary>
        /// Value is formatted through SetValue, and the object cast makes the constructor bind at
        /// compile time instead of through dynamic dispatch. MinValue and MaxValue are handed to
        /// XAttribute as objects for it to format. Any null property throws here.
        /// </summary>
        public virtual XElement ExportConfig()
        {
            return new XElement("IndicatorPara",
                    new XAttribute("Identity", Identity),
                    new XAttribute("Name", Name),
                    new XAttribute("Value", (object)SetValue(this.Value, this.ValueType)),
                    new XAttribute("ValueType", ValueType),
                    new XAttribute("MinValue", MinValue),
                    new XAttribute("MaxValue", MaxValue));
        }

        public virtual void ImportConfig(XElement xe)
        {
            _identity = xe.Attribute("Identity").Value;
            _name = xe.Attribute("Name").Value;
            // ValueType is read first because the three GetValue calls below depend on it.
            _valueType = xe.Attribute("ValueType").Value;
            _value = GetValue(xe.Attribute("Value").Value, this.ValueType);
            _minValue = GetValue(xe.Attribute("MinValue").Value, this.ValueType);
            _maxValue = GetValue(xe.Attribute("MaxValue").Value, this.ValueType);
        }

        public virtual void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            // Only a null user element falls back to a plain import. With a null default, each
            // attribute must be present on the user element, because the fallback reads from null
            // and throws.
            if (xe_user == null) { ImportConfig(xe_default); return; }

            _identity = (xe_user.Attribute("Identity") ?? xe_default.Attribute("Identity")).Value;
            _name = (xe_user.Attribute("Name") ?? xe_default.Attribute("Name")).Value;
            // The type is resolved before the values, for the same ordering reason as in
            // ImportConfig.
            _valueType = (xe_user.Attribute("ValueType") ?? xe_default.Attribute("ValueType")).Value;
            _value = GetValue((xe_user.Attribute("Value") ?? xe_default.Attribute("Value")).Value, this.ValueType);
            _minValue = GetValue((xe_user.Attribute("MinValue") ?? xe_default.Attribute("MinValue")).Value, this.ValueType);
            _maxValue = GetValue((xe_user.Attribute("MaxValue") ?? xe_default.Attribute("MaxValue")).Value, this.ValueType);
        }

        /// <summary>
        /// 将状态设置为已经修改或者未修改
        /// </summary>
        /// <param name="updated"></param>
        /// <param name="method">是否递归修改所有参数、样式</param>
        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            // method is ignored, since there is nothing to recurse into.
            IsUpdated = updated;
        }
    }
}
