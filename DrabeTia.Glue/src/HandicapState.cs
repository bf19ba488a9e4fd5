/*
 * Holds one show-or-hide state tagged by Identity and converts it to and from an XML element with
 * Identity and State attributes. The setter marks IsUpdated only when the value changes. Imports
 * go through that setter, so loading any state other than ShowContent leaves the object marked
 * updated.
 */
using Privotec.Glue;
using System;
using System.Xml.Linq;

namespace DrabeTia.Glue
{
    public class HandicapState : IConfig<XElement>
    {
        public string Identity { get; private set; }

        private EnumShowOrHide state = EnumShowOrHide.ShowContent;
        public EnumShowOrHide State
        {
            get => state;
            set
            {
                if (state != value)
                {
                    state = value;
                    IsUpdated = true;
                }
            }
        }

        public bool IsUpdated { get; set; }

        public XElement ExportConfig()
        {
            // State is written as its enum name, the form Enum.TryParse reads back.
            return new XElement(nameof(HandicapState),
                new XAttribute("Identity", Identity),
                new XAttribute("State", State)
                );
        }

        public void ImportConfig(XElement xe)
        {
            // An unparseable State keeps the current value, initially ShowContent, instead of
            // throwing. A missing attribute still throws.
            if (Enum.TryParse<EnumShowOrHide>(xe.Attribute("State").Value, out EnumShowOrHide _state))
            {
                State = _state;
            }

            Identity = xe.Attribute("Identity").Value;
        }

        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            if (xe_user == null)
            {
                ImportConfig(xe_default);
                return;
            }
            Identity = (xe_user.Attribute("Identity") ?? xe_default.Attribute("Identity")).Value;
            // The user element supplies State whenever it has the attribute. If that text fails to
            // parse, the previous state is kept rather than falling back to the default.
            if (Enum.TryParse<EnumShowOrHide>((xe_user.Attribute("State") == null ? xe_default : xe_user)
                .Attribute("State").Value, out EnumShowOrHide _state))
            {
                State = _state;
            }
        }

        /// <summary>
        /// There are no children, so the method argument has no effect.
        /// </summary>
        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            IsUpdated = updated;
        }
    }
}
