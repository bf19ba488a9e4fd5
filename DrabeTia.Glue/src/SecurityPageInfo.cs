/*
 * Reads page layouts from XML and picks the one for a market. SecurityPageInfoConfig turns each
 * "SecurityPageInfo" child into a SecurityPageInfo, which reads its attributes and every child
 * element as a ComponentInfo. ComponentInfo recurses the same way into nested components. Merged
 * import reads only the default element. IsUpdated is a plain flag on each type and is not
 * combined with children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DrabeTia.Glue
{
    public class SecurityPageInfoConfig : IConfig<XElement>
    {
        /// <summary>
        /// Returns the first page whose Markets is null or empty, else null; Pages must already be
        /// set by ImportConfig.
        /// </summary>
        public SecurityPageInfo GetRestPage()
        {
            return Pages.FirstOrDefault(p => string.IsNullOrEmpty(p.Markets));
        }

        public SecurityPageInfo GetPageForMarket(string market)
        {
            // Pages are tried in XML order and the first whose Markets contains the market wins;
            // with no match the rest page is returned.
            var page = Pages.FirstOrDefault(p => p.IsAvailableForMarket(market));
            if (page == null)
            {
                return GetRestPage();
            }
            return page;
        }

        #region properties

        public List<SecurityPageInfo> Pages
        {
            get;
            set;
        }

        #endregion

    #region Properties for IConfig

        public bool IsUpdated
        {
            get;
            set;
        }

        #endregion

        #region Methods

        public XElement ExportConfig()
        {
            return null;
        }

        public void ImportConfig(XElement xe)
        {
            // Pages is replaced on each import, so a second import does not add to the first.
            Pages = new List<SecurityPageInfo>();
            foreach (XElement item in xe.Elements("SecurityPageInfo"))
            {
                SecurityPageInfo v = new SecurityPageInfo();
                v.ImportConfig(item);
                Pages.Add(v);
            }
   
        }

        /// <summary>
        /// The user element is ignored.
        /// </summary>
        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            ImportConfig(xe_default);
        }

        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            this.IsUpdated = updated;
        }


        #endregion
    }
    public class SecurityPageInfo : IConfig<XElement>
    {
        #region properties

        public string Identity
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        public string Markets
        {
            get;
            set;
        }

        public IList<ComponentInfo> Components
        {
            get;
            set;
        } = new List<ComponentInfo>();

        /// <summary>
        /// Ordinal substring test on the Markets text: "A" matches "A,B" and also "AB".
        /// </summary>
        public bool IsAvailableForMarket(string market)
        {
            return Markets.Contains(market);
        }

        #endregion

        #region Properties for IConfig

        public bool IsUpdated
        {
            get;
            set;
        }

        #endregion

        #region Methods

        public XElement ExportConfig()
        {
            // Each attribute value must be non-null, as XAttribute throws on null.
            var xElement = new XElement("SecurityPageInfo",
                new XAttribute("Identity", Identity),
                new XAttribute("Name",Name),
                new XAttribute("Description",Description),
                new XAttribute("Markets",Markets)
            );
            foreach (ComponentInfo info in Components)
            {
                xElement.Add(info.ExportConfig());
            }
            return xElement;
        }

        public void ImportConfig(XElement xe)
        {
            // All four attributes are required; a missing one throws before any component is read.
            Identity = xe.Attribute("Identity").Value;
            Name = xe.Attribute("Name").Value;
            Description = xe.Attribute("Description").Value;
            Markets = xe.Attribute("Markets").Value;
            // Every child element, whatever its name, is parsed as a ComponentInfo and appended to
            // Components.
            foreach (XElement item in xe.Elements())
            {
                ComponentInfo w = new ComponentInfo();
                w.ImportConfig(item);
                Components.Add(w);
            }
         
        }

        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            ImportConfig(xe_default);
        }

        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            this.IsUpdated = updated;
        }


        #endregion
    }

    /// <summary>
    /// One control placement in a page slot, which may hold nested placements of its own.
    /// </summary>
    public class ComponentInfo : IConfig<XElement>
    {
        #region properties

        public string Slot
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string Key
        {
            get;
            set;
        }

        public string Assembly
        {
            get;
            set;
        }

        public string NameSpace
        {
            get;
            set;
        }

        public HideStatus HideCondition
        {
            get;
            set;
        }

        public IList<ComponentInfo> Components
        {
            get;
            set;
        } = new List<ComponentInfo>();

        #endregion

        #region Properties for IConfig

        public bool IsUpdated
        {
            get;
            set;
        }

        #endregion

        #region Methods

        public XElement ExportConfig()
        {
            // Null entries are skipped when the list is given to XElement, so an unset NameSpace
            // or Assembly adds no attribute; Slot, Key and Name must be set.
            List<XAttribute> xAttributes = new List<XAttribute>
            {
                new XAttribute("Slot", Slot),
                new XAttribute("Key", Key),
                new XAttribute("Name", Name),
                NameSpace == null ? null : new XAttribute("NameSpace", NameSpace),
                Assembly == null ? null : new XAttribute("Assembly", Assembly)
            };

            // HideCondition is written only when it is not None, matching ImportConfig, which sets
            // None when the attribute is absent.
            if (HideCondition != HideStatus.None)
            {
                xAttributes.Add(new XAttribute("HideCondition", HideCondition.ToString()));
            }
            // The element name is fixed here, while ImportConfig accepts any name.
            XElement component = new XElement("PrivotecControl", xAttributes);

            foreach (ComponentInfo ci in Components)
            {
                component.Add(ci.ExportConfig());
            }
            return component;
        }

        public void ImportConfig(XElement xe)
        {
            // Slot, Name and Key are required; Assembly and NameSpace stay null when absent.
            Slot = xe.Attribute("Slot").Value;
            Name = xe.Attribute("Name").Value;
            Key = xe.Attribute("Key").Value;
            Assembly = xe.Attribute("Assembly")?.Value;
            NameSpace = xe.Attribute("NameSpace")?.Value;
            var m = xe.Attribute("HideCondition")?.Value;
            // Reset to None before parsing so repeated imports do not carry old flags.
            HideCondition = HideStatus.None;
            if (!string.IsNullOrWhiteSpace(m))
            {
                string[] hideConditions = m.Split(',');
                foreach (string item in hideConditions)
                {
                    // Each comma-separated name is parsed case-insensitively and ORed in, so two
                    // names give the union of both values; an unknown name makes Enum.Parse throw.
                    HideCondition |= (HideStatus)Enum.Parse(typeof(HideStatus), item, true);
                }
            }

            // Nested components recurse through the same method and are appended to Components.
            foreach (XElement item in xe.Elements())
            {
                ComponentInfo component = new ComponentInfo();
                component.ImportConfig(item);
                Components.Add(component);
            }
        }

        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            ImportConfig(xe_default);
        }

        /// <summary>
        /// Only this object's flag is set; nested components keep their own.
        /// </summary>
        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            this.IsUpdated = updated;
        }
        #endregion
    }
    
}
