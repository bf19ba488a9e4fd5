/*
 * A named set of FilterBlockState entries, stored under an XML element whose tag name and Identity
 * attribute both carry this config's Identity. Import appends one state per FilterBlockState
 * child. Merged import walks the default children and pairs each with the user child of the same
 * Identity. User entries that have no default counterpart are therefore dropped. UpdatedMarkAs can
 * pass its flag down to every state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DrabeTia.Glue
{
    public class FilterBlockConfig : IConfig<XElement>
    {
        public List<FilterBlockState> FilterBlockStates = new List<FilterBlockState>();

        public bool IsUpdated { get; set; }
        public string Identity { get; private set; }

        public XElement ExportConfig()
        {
            // Identity is set only by an import, and the XML name cannot be null, so an import
            // must run before export.
            var xe = new XElement(Identity, new XAttribute("Identity", Identity));
            foreach (var item in FilterBlockStates)
            {
                xe.Add(item.ExportConfig());
            }
            return xe;
        }

        public void ImportConfig(XElement xe)
        {
            foreach (var item in xe.Elements("FilterBlockState"))
            {
                FilterBlockState fbs = new FilterBlockState();
                fbs.ImportConfig(item);
                FilterBlockStates.Add(fbs);
            }
            // Identity is read after the states are added; the element must have an Identity
            // attribute.
            Identity = xe.Attribute("Identity").Value;
        }

        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            if (xe_user == null)
            {
                ImportConfig(xe_default);
                return;
            }

            foreach (var item in xe_default.Elements("FilterBlockState"))
            {
                FilterBlockState fbs = new FilterBlockState();
                string identity = item.Attribute("Identity").Value;
                // Every user FilterBlockState element must carry Identity, or the lookup throws.
                var xeUserItem = xe_user.Elements("FilterBlockState").FirstOrDefault(e => e.Attribute("Identity").Value.Equals(identity));
                fbs.ImportMergedConfig(item, xeUserItem);
                FilterBlockStates.Add(fbs);
            }
            // The user's Identity wins when present; otherwise the default's is kept.
            Identity = (xe_user.Attribute("Identity") ?? xe_default.Attribute("Identity")).Value;
        }

        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            this.IsUpdated = updated;
            if (UpdateMethod.Recursion == method)
            {
                // Recursion also sets every state's flag; Direct touches only this object.
                FilterBlockStates.ForEach(item => item.UpdatedMarkAs(updated, method));
            }
        }
    }
}
