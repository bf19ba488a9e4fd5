/*
 * Holds the settings of one gauge-style control and moves them to and from a single XML element
 * whose attribute names are the property names. Every public setter raises IsUpdated, a dirty flag
 * that callers set or clear through UpdatedMarkAs. The import methods write the backing fields
 * instead, so loading does not mark the object changed, except for Tick in ImportConfig. The range
 * and tick values are parsed according to ValueType, so ValueType has to be loaded before them.
 * ImportMergedConfig layers a user element over a default one.
 */
using System.Xml.Linq;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 有标题设置的手表型控件
    /// </summary>
    public class WatchAssistSpecialControl : DynamicParameterBase, IConfig<XElement>
    {
        #region 属性
        /// <summary>
        /// 标记句柄
        /// </summary>
        private string _identity;
        /// <summary>
        /// 获取或者设置标记句柄
        /// </summary>
        public string Identity
        {
            get => _identity;
            set
            {
                _identity = value;
                // Every setter in this class raises the flag unconditionally, even when the new
                // value equals the old one, so any assignment counts as a change.
                IsUpdated = true;
            }
        }
        /// <summary>
        /// 用户给予的命名
        /// </summary>
        private string _name;
        /// <summary>
        /// 获取或者设置用户的命名
        /// </summary>
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                IsUpdated = true;
            }
        }
        /// <summary>
        /// 内置id
        /// </summary>
        private string _id;
        /// <summary>
        /// 获取或者设置内置id
        /// </summary>
        public string Id
        {
            get => _id;
            set
            {
                _id = value;
                IsUpdated = true;
            }
        }
        /// <summary>
        /// 控件宽度
        /// </summary>
        private object _width;
        /// <summary>
        /// 获取或者设置控件宽度
        /// </summary>
        public object Width
        {
            // Width and Height are held as object; both import methods fill them by passing the
            // attribute text to GetValue with the type name "int".
            get => _width;
            set
            {
                _width = value;
                IsUpdated = true;
            }
        }
        /// <summary>
        /// 控件高度
        /// </summary>
        private object _height;
        /// <summary>
        /// 获取或者设置控件高度
        /// </summary>
        public object Height
        {
            get => _height;
            set
            {
                _height = value;
                IsUpdated = true;
            }
        }
        /// <summary>
        /// 值是否控制最大值为无限大
        /// </summary>
        private bool _isInfiniteMax;
        /// <summary>
        /// 获取或者设置值是否控制最大值为无限大
        /// </summary>
        public bool IsInfiniteMax
        {
            get => _isInfiniteMax;
            set
            {
                _isInfiniteMax = value;
                IsUpdated = true;
            }
        }
        /// <summary>
        /// 值开始值
        /// </summary>
        private object _startValue;
        /// <summary>
        /// 获取或者设置值开始值
        /// </summary>
        public object StartValue
        {
            // StartValue, EndValue, MinValue, MaxValue and Tick are parsed on import with
            // ValueType as the type name, so their runtime type follows whatever ValueType held
            // when they were loaded.
            get => _startValue;
            set
            {
                _startValue = value;
                IsUpdated = true;
            }
        }
        /// <summary>
        /// 值结束值
        /// </summary>
        private object _endValue;
        /// <summary>
        /// 获取或者设置值结束值
        /// </summary>
        public object EndValue
        {
            get => _endValue;
            set
            {
                _endValue = value;
                IsUpdated = true;
            }
        }
        /// <summary>
        /// 值最小值
        /// </summary>
        private object _minValue;
        /// <summary>
        /// 获取或者设置值最小值
        /// </summary>
        public object MinValue
        {
            get => _minValue;
            set
            {
                _minValue = value;
                IsUpdated = true;
            }
        }
        /// <summary>
        /// 值最大值
        /// </summary>
        private object _maxValue;
        /// <summary>
        /// 获取或者设置值最大值
        /// </summary>
        public object MaxValue
        {
            get => _maxValue;
            set
            {
                _maxValue = value;
                IsUpdated = true;
            }
        }
        /// <summary>
        /// 值得类型
        /// </summary>
        private string _valueType;
        /// <summary>
        /// 获取或者设置值得类型
        /// </summary>
        public string ValueType
        {
            // Changing ValueType later only stores the new text and does not convert values that
            // are already held.
            get => _valueType;
            set
            {
                _valueType = value;
                IsUpdated = true;
            }
        }
        /// <summary>
        /// 数字刻度
        /// </summary>
        private object _tick;
        /// <summary>
        /// 获取或者设置数字刻度
        /// </summary>
        public object Tick
        {
            get => _tick;
            set
            {
                _tick = value;
                IsUpdated = true;
            }
        }
        /// <summary>
        /// 数据刻度类型
        /// </summary>
        private string _type;
        /// <summary>
        /// 获取或者设置数字刻度类型
        /// </summary>
        public string Type
        {
            get => _type;
            set
            {
                _type = value;
                IsUpdated = true;
            }
        }
        /// <summary>
        /// 内置小数点
        /// </summary>
        private int _decimal;
        /// <summary>
        /// 获取或者设置内置小数点
        /// </summary>
        public int Decimal
        {
            get => _decimal;
            set
            {
                _decimal = value;
                IsUpdated = true;
            }
        }
        /// <summary>
        /// 是否已经更新过值
        /// </summary>
        public bool IsUpdated { get; set; }
        #endregion
        #region 方法
        /// <summary>
        /// 导出该控件的配置文件
        /// </summary>
        /// <returns>配置文件</returns>
        public XElement ExportConfig()
        {
            // Attribute names come from nameof, so renaming a property changes the XML format and
            // older elements would no longer match ImportConfig. XAttribute's constructor rejects
            // null values, so every property must be set before export. Tick alone goes through
            // SetValue with ValueType, and the cast to dynamic makes the SetValue overload be
            // chosen from Tick's runtime type rather than from object.
            return new XElement(nameof(WatchAssistSpecialControl), new XAttribute(nameof(Identity), Identity), new XAttribute(nameof(Name), Name), new XAttribute(nameof(Id), Id), new XAttribute(nameof(ValueType), ValueType), new XAttribute(nameof(Width), Width), new XAttribute(nameof(Height), Height), new XAttribute(nameof(IsInfiniteMax), IsInfiniteMax), new XAttribute(nameof(StartValue), StartValue), new XAttribute(nameof(EndValue), EndValue), new XAttribute(nameof(MinValue), MinValue), new XAttribute(nameof(MaxValue), MaxValue), new XAttribute(nameof(Tick), SetValue((dynamic)Tick, ValueType)), new XAttribute(nameof(Type), Type), new XAttribute(nameof(Decimal), Decimal));
        }
        /// <summary>
        /// 导入控件的属性
        /// </summary>
        /// <param name="xe">导入的配置文件</param>
        public void ImportConfig(XElement xe)
        {
            // Each attribute is required: Attribute returns null for a missing name and reading
            // Value from that throws, so an element without, say, Decimal fails after the earlier
            // fields have already been overwritten.
            _identity = xe.Attribute(nameof(Identity)).Value;
            _name = xe.Attribute(nameof(Name)).Value;
            _id = xe.Attribute(nameof(Id)).Value;
            // ValueType is loaded before the range values below because they read the ValueType
            // property to decide how to parse; moving this line lower would parse them with the
            // previous type.
            _valueType = xe.Attribute(nameof(ValueType)).Value;
            _width = GetValue(xe.Attribute(nameof(Width)).Value, "int");
            _height = GetValue(xe.Attribute(nameof(Height)).Value, "int");
            _isInfiniteMax = (bool)GetValue(xe.Attribute(nameof(IsInfiniteMax)).Value, "bool");
            _startValue = GetValue(xe.Attribute(nameof(StartValue)).Value, ValueType);
            _endValue = GetValue(xe.Attribute(nameof(EndValue)).Value, ValueType);
            _minValue = GetValue(xe.Attribute(nameof(MinValue)).Value, ValueType);
            _maxValue = GetValue(xe.Attribute(nameof(MaxValue)).Value, ValueType);
            // Unlike the lines around it, Tick is assigned through its property, so IsUpdated is
            // true after this method.
            Tick = GetValue(xe.Attribute(nameof(Tick)).Value, ValueType);
            _type = xe.Attribute(nameof(Type)).Value;
            _decimal = (int)GetValue(xe.Attribute(nameof(Decimal)).Value, "int");
        }
        /// <summary>
        /// 导入控件的属性
        /// </summary>
        /// <param name="xe_default">默认导入的配置文件</param>
        /// <param name="xe_user">用户更改导入的配置文件</param>
        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            // With no user element the defaults are loaded as they are; otherwise each value comes
            // from the user element and falls back to the default element only when the user
            // result is null.
            if (xe_user == null)
            {
                ImportConfig(xe_default);
            }
            else
            {
                // Both elements must carry every attribute, because reading Value of a missing one
                // throws before ?? is reached; for parsed values the default applies when GetValue
                // on the user text returns null.
                _identity = xe_user.Attribute(nameof(Identity)).Value ?? xe_default.Attribute(nameof(Identity)).Value;
                _name = xe_user.Attribute(nameof(Name)).Value ?? xe_default.Attribute(nameof(Name)).Value;
                _id = xe_user.Attribute(nameof(Id)).Value ?? xe_default.Attribute(nameof(Id)).Value;
                _width = GetValue(xe_user.Attribute(nameof(Width)).Value, "int") ?? GetValue(xe_default.Attribute(nameof(Width)).Value, "int");
                _height = GetValue(xe_user.Attribute(nameof(Height)).Value, "int") ?? GetValue(xe_default.Attribute(nameof(Height)).Value, "int");
                _isInfiniteMax = (bool)(GetValue(xe_user.Attribute(nameof(IsInfiniteMax)).Value, "bool") ?? GetValue(xe_default.Attribute(nameof(IsInfiniteMax)).Value, "bool"));
                // As in ImportConfig, ValueType is merged before the values parsed with it, so
                // both the user and the default range attributes are read with the merged type.
                _valueType = xe_user.Attribute(nameof(ValueType)).Value ?? xe_default.Attribute(nameof(ValueType)).Value;
                _startValue = GetValue(xe_user.Attribute(nameof(StartValue)).Value, ValueType) ?? GetValue(xe_default.Attribute(nameof(StartValue)).Value, ValueType);
                _endValue = GetValue(xe_user.Attribute(nameof(EndValue)).Value, ValueType) ?? GetValue(xe_default.Attribute(nameof(EndValue)).Value, ValueType);
                _minValue = GetValue(xe_user.Attribute(nameof(MinValue)).Value, ValueType) ?? GetValue(xe_default.Attribute(nameof(MinValue)).Value, ValueType);
                _maxValue = GetValue(xe_user.Attribute(nameof(MaxValue)).Value, ValueType) ?? GetValue(xe_default.Attribute(nameof(MaxValue)).Value, ValueType);
                // _tick is written to its field here, so unlike ImportConfig this path leaves
                // IsUpdated unchanged.
                _tick = GetValue(xe_user.Attribute(nameof(Tick)).Value, ValueType) ?? GetValue(xe_default.Attribute(nameof(Tick)).Value, ValueType);
                _type = xe_user.Attribute(nameof(Type)).Value ?? xe_default.Attribute(nameof(Type)).Value;
                _decimal = (int)(GetValue(xe_user.Attribute(nameof(Decimal)).Value, "int") ?? GetValue(xe_default.Attribute(nameof(Decimal)).Value, "int"));
            }
        }
        /// <summary>
        /// 将当前的脏位设置为更新过
        /// </summary>
        /// <param name="updated">当前更新状态</param>
        /// <param name="method">实现方式</param>
        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            // Lets callers set or clear the flag that every setter raises.
            IsUpdated = updated;
        }
        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public WatchAssistSpecialControl Clone()
        {
            // The copy is built through the public setters, so the new instance starts with
            // IsUpdated true whatever the source's flag is. Object-typed values such as Width and
            // Tick are assigned by reference, which for boxed numbers and strings behaves like a
            // copy because those cannot be changed in place.
            return new WatchAssistSpecialControl
            {
                Identity = this.Identity,
                Name = this.Name,
                Id = this.Id,
                Width = this.Width,
                Height = this.Height,
                IsInfiniteMax = this.IsInfiniteMax,
                StartValue = this.StartValue,
                EndValue = this.EndValue,
                MinValue = this.MinValue,
                MaxValue = this.MaxValue,
                ValueType = this.ValueType,
                Tick = this.Tick,
                Type = this.Type,
                Decimal = this.Decimal
            };
        }
        #endregion
    }
}
