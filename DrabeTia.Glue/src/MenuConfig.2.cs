/*
 * Reads, merges and writes a menu configuration as XML, holding one MenuStatus per "MenuStatus"
 * child element. Merged import walks the default element's children and pairs each with the user
 * child of the same Identity. MenuStatus then combines each pair, and the user's Identity
 * attribute is preferred over the default's. IsUpdated reports a change here or in any MenuStatus,
 * and GetMarketConfig picks the settings for a market.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DrabeTia.Glue
{
    public class MenuConfig: IConfig<XElement>
    {
        #region Private varible
        private bool isUpdated;
        #endregion
     

        #region Properties

        public List<MenuStatus> MenuSettings { get; private set; } = new List<MenuStatus>();
     
        #endregion

        #region Properties for IConfig

        public bool IsUpdated
        {
            // True if this flag or any MenuStatus reports a change, so setting false alone does
            // not clear it while a child is still marked.
            get => isUpdated || MenuSettings.Exists(t => t.IsUpdated);
            set => isUpdated = value;
        }
        public string Identity
        {
            get;
            private set;
        }


        #endregion

        #region Methods

        public XElement ExportConfig()
        {
            XElement xmlInfo = new XElement(Identity,
                new XAttribute("Identity",Identity));
            
            foreach (var item in MenuSettings)
            {
                xmlInfo.Add(item.ExportConfig());
            }

            return xmlInfo;
        }

        public void ImportConfig(XElement xe)
        {

            // Entries are appended without clearing MenuSettings, so importing twice keeps both
            // sets.
            foreach (var item in xe.Elements("MenuStatus"))
            {
                MenuStatus newMenus = new MenuStatus();
                newMenus.ImportConfig(item);
                MenuSettings.Add(newMenus);
            }
            this.Identity = xe.Attribute("Identity").Value;
           

        }

        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            if (xe_user == null)
            {
                ImportConfig(xe_default);
                return;
            }

            foreach (var item in xe_default.Elements("MenuStatus"))
            {
                MenuStatus newMenus = new MenuStatus();
                var identity = item.Attribute("Identity").Value;
                // The default's entries set the order and membership: user entries with an unknown
                // Identity are dropped, and a null match makes MenuStatus fall back to the default
                // alone.
                XElement menu = xe_user.Elements("MenuStatus").FirstOrDefault(e => e.Attribute("Identity").Value.Equals(identity));
                newMenus.ImportMergedConfig(item, menu);
                MenuSettings.Add(newMenus);
            }
            this.Identity = (xe_user.Attribute("Identity") ?? (xe_default.Attribute("Identity"))).Value;
            
        }

        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            this.IsUpdated = updated;
            if (UpdateMethod.Recursion == method) { MenuSettings.ForEach(t => t.UpdatedMarkAs(updated, method)); }
        }

        public MenuStatus GetMarketConfig(string market)
        {
          // Substring match on Markets, so "A" matches "A,B"; with no match the entry whose
          // Markets is empty is used, else null is returned.
          var menus =  MenuSettings.FirstOrDefault(t => t.Markets.Contains(market));

            if (menus == null)
            {
                menus = MenuSettings.FirstOrDefault(t => t.Markets.Equals(""));
            }
            return menus;
        }
        #endregion
    }
}
