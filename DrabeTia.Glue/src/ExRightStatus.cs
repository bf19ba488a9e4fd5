/*
 * One price-adjustment choice: its identity, display name, selected flag and RightStatus value.
 * Every public setter raises IsUpdated, while both imports write the backing fields directly, so
 * loading never marks the option as changed. Export keeps only Identity and Selected. Merged
 * import takes each attribute from the user element when present and otherwise from the default
 * element.
 */
using Privotec.Core;
using System;
using System.Xml.Linq;

namespace DrabeTia.Glue
{
    public class ExRightStatus : IConfig<XElement>
    {
        private string _identity;

        private string _name;

        private bool _selected;

        private RightStatus _value;

        public string Identity
        {
            get => _identity; set
            {
                _identity = value;
                IsUpdated = true;
            }
        }

        public bool IsUpdated { get; set; }

        public string Name
        {
            get => _name; set
            {
                _name = value;
                IsUpdated = true;
            }
        }

        public bool Selected
        {
            get => _selected;
            set
            {
                // Only a real change marks this as updated, unlike the other setters; setting the
                // same value again leaves the flag as it was.
                if (!value.Equals(this._selected))
                {
                    this._selected = value;
                    IsUpdated = true;
                }
            }
        }


        public RightStatus Value
        {
            get => _value; set
            {
                _value = value;
                IsUpdated = true;
            }
        }

        /// <summary>
        /// 导出配置文件
        /// </summary>
        /// <returns></returns>
        public XElement ExportConfig()
        {
            // LINQ to XML writes the bool as lowercase "true"/"false", which is the exact text
            // ImportConfig compares against.
            return new XElement("ExRightStatus",
                new XAttribute("Identity", Identity),
                new XAttribute("Selected", Selected));
        }

        public void ImportConfig(XElement xe)
        {
            // All four attributes are required; a missing one throws, and Value must be integer
            // text, which is cast to RightStatus without a range check.
            _identity = xe.Attribute("Identity").Value;
            _name = xe.Attribute("Name").Value;
            // The compare is case-sensitive: "True" reads as false.
            _selected = xe.Attribute("Selected").Value == "true";
            _value = (RightStatus)int.Parse(xe.Attribute("Value").Value);
        }

        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            if (xe_user == null)
            {
                ImportConfig(xe_default);
                return;
            }

            // The fallback is per attribute, so a user element holding only Identity and Selected,
            // as exported, still gets Name and Value from the default.
            _identity = (xe_user.Attribute("Identity") ?? xe_default.Attribute("Identity")).Value;
            _name = (xe_user.Attribute("Name") ?? xe_default.Attribute("Name")).Value;
            _selected = (xe_user.Attribute("Selected") ?? xe_default.Attribute("Selected")).Value == "true";
            _value = (RightStatus)int.Parse((xe_user.Attribute("Value") ?? xe_default.Attribute("Value")).Value);
        }

        /// <summary>
        /// There are no child items, so method has no effect here.
        /// </summary>
        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            this.IsUpdated = updated;
        }

        /// <summary>
        /// The option shows as its Name when converted to text; this is null before import.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
