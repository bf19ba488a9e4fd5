/*
 * Describes one watch control and moves it to and from a single XML element. Its fields are
 * identity, name, an id, a comparison, a value with its type, a minimum and a step, plus type,
 * unit, decimal count and flag. Value, MinValue and StepNumber are held as objects and are read
 * back from text through GetValue using the stored ValueType, which is why that type must be read
 * first. ImportMergedConfig takes each field from a user element and falls back to a default
 * element. Setters raise IsUpdated, while the imports write the fields directly.
 */
using System;
using Avalonia;
using Avalonia.Media;
using Privotec.Core;
using Newtonsoft.Json.Linq;

using System.Xml.Linq;

using System.Numerics;

namespace DrabeTia.Glue
{
    public class WatchAssistControl:DynamicParameterBase, IConfig<XElement>
    {
        #region 

        string _identity;
        string _name;
        string _id;
        string _compare;
        string _valueType;
        /// <summary>
        /// Held as object because its kind is named by ValueType; on import, MinValue and
        /// StepNumber are parsed with that same type.
        /// </summary>
        object _value;
        object _minValue;
        object _StepNumber;


        string _type;
        string _unit;
        int _decimal;
        string _flag;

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

        public string Id
        {
            get
            {
                return _id;
            }

            set
            {
                _id = value;
                IsUpdated = true;
            }
        }

        public string Compare
        {
            get
            {
                return _compare;
            }

            set
            {
                _compare = value;
                IsUpdated = true;
            }
        }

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

        public object StepNumber
        {
            get
            {
                return _StepNumber;
            }

            set
            {
                _StepNumber = value;
                IsUpdated = true;
            }
        }

        public string Type
        {
            get
            {
                return _type;
            }

            set
            {
                _type = value; IsUpdated = true;
            }
        }

        public string Unit
        {
            get
            {
                return _unit;
            }

            set
            {
                _unit = value;
                IsUpdated = true;
            }
        }

        public int Decimal
        {
            get
            {
                return _decimal;
            }

            set
            {
                _decimal = value;
                IsUpdated = true;
            }
        }

        public string Flag
        {
            get
            {
                return _flag;
            }

            set
            {
                _flag = value;
                IsUpdated = true;
            }
        }

        #endregion
        /// <summary>
        /// Raised by every setter; ImportConfig, ImportMergedConfig and ExportConfig leave it as it
        /// is.
        /// </summary>
        public bool IsUpdated { get; set; }

        #region public method


        public XElement ExportConfig()
        {

          

            // ImportConfig reads every one of these attributes, and XAttribute rejects null, so
            // all string and object properties must be set before export. Only Value is converted
            // through SetValue with ValueType; MinValue and StepNumber are passed to XAttribute
            // unchanged, and Decimal is written as an int.
            return  new XElement(nameof(WatchAssistControl), 
            new XAttribute(nameof(Identity),Identity),
            new XAttribute(nameof(Name),Name),
            new XAttribute(nameof(Id),Id),
            new XAttribute(nameof(Compare),Compare),
            new XAttribute(nameof(Value),SetValue(Value,ValueType)),
            new XAttribute(nameof(ValueType),ValueType),
            new XAttribute(nameof(MinValue),MinValue),
            new XAttribute(nameof(StepNumber), StepNumber),
            new XAttribute(nameof(Type), Type),
            new XAttribute(nameof(Unit), Unit),
            new XAttribute(nameof(Flag), Flag),
            new XAttribute(nameof(Decimal), Decimal));

            
        }


        public void ImportConfig(XElement xe)
        {
            _identity = xe.Attribute(nameof(Identity)).Value;
            _name = xe.Attribute(nameof(Name)).Value;
            _id = xe.Attribute(nameof(Id)).Value;
            _compare = xe.Attribute(nameof(Compare)).Value;
            // ValueType is stored before the three values because GetValue receives the ValueType
            // property, which reads this field. If this line came later, the values would be
            // parsed with the previous type, or with null on a new control.
            _valueType = xe.Attribute(nameof(ValueType)).Value;
            _value = GetValue(xe.Attribute(nameof(Value)).Value, ValueType);
            _minValue = GetValue(xe.Attribute(nameof(MinValue)).Value, ValueType);
            _StepNumber = GetValue(xe.Attribute(nameof(StepNumber)).Value, ValueType);
            
            _type = xe.Attribute(nameof(Type)).Value;
            _unit = xe.Attribute(nameof(Unit)).Value;
            _flag=xe.Attribute(nameof(Flag)).Value;

            // Decimal is always parsed with the fixed "int" type, whatever ValueType holds.
            _decimal = (int)GetValue(xe.Attribute(nameof(Decimal)).Value, "int");


        }

        public void ImportMergedConfig(XElement xe_default,XElement xe_user)
        {
            // With no user element only the default is loaded; this is the path taken by a control
            // that exists only in the defaults.
            if(xe_user==null)
            {
                ImportConfig(xe_default);
                return;
            }
            // Each string field uses the user attribute when it exists, even if it is empty;
            // otherwise it uses the default attribute.
            _identity = (xe_user.Attribute(nameof(Identity))?.Value ?? xe_default.Attribute(nameof(Identity)).Value);
            _name = (xe_user.Attribute(nameof(Name))?.Value ?? xe_default.Attribute(nameof(Name)).Value);
            _id = (xe_user.Attribute(nameof(Id))?.Value ?? xe_default.Attribute(nameof(Id)).Value);
            _compare= (xe_user.Attribute(nameof(Compare))?.Value ?? xe_default.Attribute(nameof(Compare)).Value);
            _valueType = (xe_user.Attribute(nameof(ValueType))?.Value ?? xe_default.Attribute(nameof(ValueType)).Value);
            // Here the fallback depends on the parsed result: the default text is used only when
            // GetValue returns null for the user text. Both texts are parsed with the merged
            // ValueType from the line above. Example: if the user element sets its own ValueType
            // but its Value parses to null, the default Value text is parsed with the user's type.
            _value = GetValue(xe_user.Attribute(nameof(Value)).Value, ValueType) 
                ?? GetValue(xe_default.Attribute(nameof(Value)).Value, ValueType);
            _minValue = GetValue(xe_user.Attribute(nameof(MinValue)).Value, ValueType) 
                ?? GetValue(xe_default.Attribute(nameof(MinValue)).Value, ValueType);
            _StepNumber = GetValue(xe_user.Attribute(nameof(StepNumber)).Value, ValueType) 
                ?? GetValue(xe_default.Attribute(nameof(StepNumber)).Value, ValueType);
            _type = (xe_user.Attribute(nameof(Type))?.Value?? xe_default.Attribute(nameof(Type)).Value);
            _unit = (xe_user.Attribute(nameof(Unit))?.Value ?? xe_default.Attribute(nameof(Unit)).Value);
            _flag = (xe_user.Attribute(nameof(Flag))?.Value ?? xe_default.Attribute(nameof(Flag)).Value);
 
            // Decimal follows the same parse-then-fall-back rule, using the fixed "int" type for
            // both texts.
            _decimal = (int)(GetValue(xe_user.Attribute(nameof(Decimal)).Value,"int") 
                ?? GetValue(xe_default.Attribute(nameof(Decimal)).Value, "int"));
        }


        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {

            // Changes the flag of this control only.
            IsUpdated = updated;
        }

        public WatchAssistControl Clone()
        {
            // Values go through the setters, so the clone starts with IsUpdated set to true.
            // Value, MinValue and StepNumber are object fields, so the clone holds the same
            // references as this control.
            return new WatchAssistControl()
            {
                Identity = Identity,
                Name = Name,
                Id = Id,
                Compare = Compare,
                ValueType = ValueType,
                Value =Value,
                MinValue = MinValue,
                StepNumber = StepNumber,
                Type = Type,
                Unit = Unit,
                Decimal = Decimal,
                Flag = Flag
            };
        }


        #endregion
    }
}
