/*
 * Holds one menu group for a set of markets, read from or written to a "MenuStatus" element whose
 * "Menu" children become Menu objects. Merged import keeps the default's Menu order and
 * membership, pairing each with the user Menu of equal Identity. Identity and Markets come from
 * the user element when present, else from the default. IsUpdated reports a change here or in any
 * Menu, and UpdatedMarkAs with Recursion pushes the flag down to each Menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DrabeTia.Glue
{
    public class MenuStatus:IConfig<XElement>
    {
        #region Private varible
        private bool isUpdated;
        #endregion
     

        #region Properties

        public List<Menu> Menus { get; private set; } = new List<Menu>();
     
        #endregion

        #region Properties for IConfig

        public bool IsUpdated
        {
            get => isUpdated || Menus.Exists(t => t.IsUpdated);
            set => isUpdated = value;
        }
        public string Markets
        {
            get;
            private set;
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
            // XAttribute rejects a null value, so Identity and Markets must be set before export.
            XElement xmlInfo = new XElement("MenuStatus", 
                new XAttribute("Identity", Identity),
                new XAttribute("Markets",Markets)
 
            );
            
            foreach (var item in Menus)
            {
                xmlInfo.Add(item.ExportConfig());
            }

            return xmlInfo;
        }

        public void ImportConfig(XElement xe)
        {

            foreach (var item in xe.Elements("Menu"))
            {
                Menu newMenus = new Menu();
                newMenus.ImportConfig(item);
                Menus.Add(newMenus);
            }
            this.Identity = xe.Attribute("Identity").Value;
            // Markets is optional here and stays null when absent, while Identity is required.
            this.Markets = xe.Attribute("Markets")?.Value;

        }

        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            if (xe_user == null)
            {
                ImportConfig(xe_default);
                return;
            }
           
            foreach (var item in xe_default.Elements("Menu"))
            {
                Menu newMenus = new Menu();
                var identity = item.Attribute("Identity").Value;
                // The first user Menu with a matching Identity wins; it is null when none matches,
                // letting Menu use the default alone.
                XElement menu = xe_user.Elements("Menu").FirstOrDefault(e => e.Attribute("Identity").Value.Equals(identity));
                newMenus.ImportMergedConfig(item, menu);
                Menus.Add(newMenus);
            }
            this.Identity = (xe_user.Attribute("Identity") ?? (xe_default.Attribute("Identity"))).Value;
            
            this.Markets = (xe_user.Attribute("Markets") ?? (xe_default.Attribute("Markets"))).Value;
            
        }

        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            this.IsUpdated = updated;
            // Direct sets only this flag; Recursion also sets it on each Menu.
            if (UpdateMethod.Recursion == method) { Menus.ForEach(t => t.UpdatedMarkAs(updated, method)); }
        }

        #endregion
    }
}
