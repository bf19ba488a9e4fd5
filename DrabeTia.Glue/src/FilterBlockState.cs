/*
 * One filter switch: an identity, an on/off State and a Days count, kept as attributes of a
 * FilterBlockState element. Only Identity is required. For State and Days, missing or unparsable
 * text leaves the current value, which is false and 0 on a new object. Merged import picks each
 * attribute from the user element first.
 */
using System;
using System.Xml.Linq;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 限制 FilterBlock类使用
    /// </summary>
    public class FilterBlockState : IConfig<XElement>
    {


        public bool IsUpdated { get; set; }
        public string Identity { get; set; }

        public bool State { get; set; }

        public int Days { get; set; }

        public XElement ExportConfig()
        {
            XElement xe = new XElement("FilterBlockState",
                    new XAttribute("Identity", Identity),
                    new XAttribute("State", State),
                    new XAttribute("Days", Days));
            return xe;
        }

        public void ImportConfig(XElement xe)
        {
            Identity = xe.Attribute("Identity").Value;
            // With ?. a missing attribute passes null, so TryParse fails and State keeps its
            // current value; parsing ignores case.
            if (bool.TryParse(xe.Attribute("State")?.Value, out bool state))
            {
                State = state;
            }

            if (int.TryParse(xe.Attribute("Days")?.Value, out int days))
            {
                Days = days;
            }
        }

        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            if (xe_user == null)
            {
                ImportConfig(xe_default);
                return;
            }

            Identity = (xe_user.Attribute("Identity") ?? xe_default.Attribute("Identity")).Value;
            // Here the default element must supply State whenever the user element lacks it.
            // Example: a user element with Days="5" and no State takes State from the default and
            // Days 5.
            if (bool.TryParse((xe_user.Attribute("State") ?? xe_default.Attribute("State")).Value, out bool state))
            {
                State = state;
            }

            if (int.TryParse((xe_user.Attribute("Days") ?? xe_default.Attribute("Days")).Value, out int days))
            {
                Days = days;
            }

        }

        /// <summary>
        /// There are no child items, so method has no effect here.
        /// </summary>
        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            this.IsUpdated = updated;
        }
    }
}
