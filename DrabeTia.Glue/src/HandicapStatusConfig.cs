/*
 * Is a dictionary from Identity to HandicapStatus, plus the available and selected tab strings,
 * read from or written to one XML element whose children are HandicapStatus elements. While
 * importing, each newly added status also registers its markets in DicMarktMap, giving a
 * market-to-Identity lookup. DicMarktMap is never cleared, so repeated imports keep earlier
 * mappings. IsUpdated aggregates over all statuses, and UpdatedMarkAs with Recursion cascades
 * through the statuses to their parameters.
 */
using DrabeTia.Util;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DrabeTia.Glue
{
    public class HandicapStatusConfig : Dictionary<string, HandicapStatus>, IConfig<XElement>
    {
        private string _availableTabs = null;
        private string _selectedTab = null;

        private bool _isUpdated = false;
        public string AvailableTabs
        {
            get => _availableTabs;
            // Assignment marks the config updated even when the value is unchanged.
            set { _availableTabs = value; _isUpdated = true; }
        }

        public string SelectedTab
        {
            get => _selectedTab;
            set { _selectedTab = value; _isUpdated = true; }
        }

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
            var xmlNode = new XElement(nameof(HandicapStatusConfig),
                new XAttribute(nameof(AvailableTabs), AvailableTabs),
                new XAttribute(nameof(SelectedTab), SelectedTab));
            // Distinct compares instances, so a status stored under two keys is written once.
            foreach (var item in Values.Distinct())
            {
                XElement xe = item.ExportConfig();
                xmlNode.Add(xe);
            }
            return xmlNode;
        }

        public void ImportConfig(XElement xe)
        {
            // Both tab attributes are required. The import writes the fields directly, leaving
            // IsUpdated untouched.
            _availableTabs = xe.Attribute(nameof(AvailableTabs)).Value;
            _selectedTab = xe.Attribute(nameof(SelectedTab)).Value;
            foreach (var item in xe.Elements())
            {
                HandicapStatus status = new HandicapStatus();
                status.ImportConfig(item);
                // A status whose Identity is already present is skipped together with its markets.
                if (!ContainsKey(status.Identity))
                {
                    Add(status.Identity, status);
                    // Markets must be present. It is split on commas without trimming, so "A, B"
                    // registers "A" and " B". The first status to claim a market keeps it.
                    foreach (var market in status.Markets.Split(","))
                    {
                        if (!DicMarktMap.ContainsKey(market))
                            DicMarktMap.Add(market, status.Identity);
                    }
                }
            }
        }

        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            if (xe_user == null)
            {
                ImportConfig(xe_default);
                return;
            }
            // Tab choices come from the defaults only, so user tab settings are not applied.
            _availableTabs = xe_default.Attribute(nameof(AvailableTabs)).Value;
            _selectedTab = xe_default.Attribute(nameof(SelectedTab)).Value;

            var xe_default_lists = xe_default.Elements().ToList();
            var xe_user_lists = xe_user.Elements().ToList();
            List<XElement> elements = new List<XElement>();
            if (xe_default != null)
                elements.AddRange(xe_default.Elements());

            // Statuses come only from default Identities, so user-only statuses are ignored. Each
            // default status is merged with the user child of the same Identity, or with null if
            // there is none.
            var keys = elements
                .Select(e => e.Attribute("Identity").Value)
                .Distinct();
            foreach (var key in keys)
            {
                var xe_items_default = xe_default_lists.FirstOrDefault(el => el.Attribute("Identity").Value == key);
                var xe_items_user = xe_user_lists.FirstOrDefault(el => el.Attribute("Identity").Value == key);
                HandicapStatus status = new HandicapStatus();
                status.ImportMergedConfig(xe_items_default, xe_items_user);
                if (!ContainsKey(status.Identity))
                {
                    Add(status.Identity, status);
                    foreach (var market in status.Markets.Split(","))
                    {
                        if (!DicMarktMap.ContainsKey(market))
                            DicMarktMap.Add(market, status.Identity);
                    }
                }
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

        /// <summary>
        /// <code>Key:支持展示并存的市场,Value:对应HandicapStatus.Identity</code>
        /// </summary>
        public Dictionary<string, string> DicMarktMap = new Dictionary<string, string>();
    }
}
