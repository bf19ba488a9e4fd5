/*
 * Loads page layouts from XML into a tree: a config holds pages, each page holds components, and
 * each component holds nested components to any depth. Import walks down this tree, with each node
 * reading its own attributes and handing child elements to new child nodes; export walks pages and
 * components the same way. A page is chosen for a market by a substring match on its Markets text,
 * and a page without markets is the fallback.
 */
namespace DrabeTia.Glue
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    #region 5.3具体数据结构

    public class SecurityPageInfoConfig : IConfig<XElement>
    {
        public List<SecurityPageInfo> Pages { get; set; }

        /// <summary>
        /// The first page whose Markets is null or empty is the catch-all; the result is null when
        /// there is none.
        /// </summary>
        public SecurityPageInfo GetRestPage()
        {
            return this.Pages.FirstOrDefault(p => string.IsNullOrEmpty(p.Markets));
        }

        /// <summary>
        /// Tries pages in list order, then falls back to the rest page. An empty market string
        /// matches the first page, because every string contains the empty string.
        /// </summary>
        public SecurityPageInfo GetPageForMarket(string market)
        {
            SecurityPageInfo page = this.Pages.FirstOrDefault(p => p.IsAvailableForMarket(market));
            if (page == null)
            {
                page = this.GetRestPage();
            }
            return page;
        }

        public bool IsUpdated { get; set; }

        public XElement ExportConfig()
        {
            return null;
        }

        /// <summary>
        /// Replaces Pages with a new list built only from direct children named SecurityPageInfo.
        /// With no such children, Pages is empty and GetPageForMarket returns null.
        /// </summary>
        public void ImportConfig(XElement xe)
        {
            this.Pages = new List<SecurityPageInfo>();
            foreach (XElement xelement in xe.Elements("SecurityPageInfo"))
            {
                SecurityPageInfo item = new SecurityPageInfo();
                item.ImportConfig(xelement);
                Pages.Add(item);
            }
        }

        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            this.ImportConfig(xe_default);
        }

        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            this.IsUpdated = updated;
        }
    }

    public class SecurityPageInfo : IConfig<XElement>
    {
        public string Identity { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Markets { get; set; }

        public IList<ComponentInfo> Components { get; set; } = new List<ComponentInfo>();

        /// <summary>
        /// A plain substring test, so market "X" matches Markets "X,Y". Markets must be non-null,
        /// and ImportConfig always sets it from an attribute value.
        /// </summary>
        public bool IsAvailableForMarket(string market)
        {
            return this.Markets.Contains(market);
        }

        public bool IsUpdated { get; set; }

        /// <summary>
        /// XAttribute rejects null values, so all four properties must be set before export.
        /// Components follow as HevoControl elements in list order.
        /// </summary>
        public XElement ExportConfig()
        {
            XElement xe_page = new XElement("SecurityPageInfo",
                                            new XAttribute("Identity", this.Identity),
                                            new XAttribute("Name", this.Name),
                                            new XAttribute("Description", this.Description),
                                            new XAttribute("Markets", this.Markets));
            foreach (ComponentInfo comp in this.Components)
            {
                xe_page.Add(comp.ExportConfig());
            }
            return xe_page;
        }

        /// <summary>
        /// All four attributes are required: a missing one makes Attribute return null, and reading
        /// Value then throws. Every child element becomes a ComponentInfo whatever its name, and
        /// each is appended to Components without clearing the list first.
        /// </summary>
        public void ImportConfig(XElement xe)
        {
            this.Identity = xe.Attribute("Identity").Value;
            this.Name = xe.Attribute("Name").Value;
            this.Description = xe.Attribute("Description").Value;
            this.Markets = xe.Attribute("Markets").Value;
            foreach (XElement xelement in xe.Elements())
            {
                ComponentInfo item = new ComponentInfo();
                item.ImportConfig(xelement);
                this.Components.Add(item);
            }
        }

        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            this.ImportConfig(xe_default);
        }

        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            this.IsUpdated = updated;
        }
    }

    public class ComponentInfo : IConfig<XElement>
    {
        public string Slot { get; set; }

        public string Name { get; set; }

        public string Key { get; set; }

        public string Assembly { get; set; }

        public string NameSpace { get; set; }

        public IList<ComponentInfo> Components { get; set; } = new List<ComponentInfo>();

        public HideStatus HideCondition { get; set; }

        public bool IsUpdated { get; set; }

        /// <summary>
        /// Slot, Key and Name must be non-null for XAttribute; NameSpace and Assembly are written only when set.
        /// HideCondition is written only when it differs from None.
        /// </summary>
        public XElement ExportConfig()
        {
            List<XAttribute> attrs = new List<XAttribute>
            {
                new XAttribute("Slot", this.Slot),
                new XAttribute("Key", this.Key),
                new XAttribute("Name", this.Name),
                this.NameSpace == null ? null : new XAttribute("NameSpace", this.NameSpace),
                this.Assembly == null ? null : new XAttribute("Assembly", this.Assembly)
            };
            if (this.HideCondition != HideStatus.None)
            {
                attrs.Add(new XAttribute("HideCondition", this.HideCondition.ToString()));
            }

            XElement xe_comp = new("HevoControl", attrs);
            foreach (ComponentInfo component in this.Components)
            {
                xe_comp.Add(component.ExportConfig());
            }
            return xe_comp;
        }

        /// <summary>
        /// Slot, Name and Key are required; Assembly and NameSpace may be absent and are then left
        /// null.
        /// </summary>
        public void ImportConfig(XElement xe)
        {
            this.Slot = xe.Attribute("Slot").Value;
            this.Name = xe.Attribute("Name").Value;
            this.Key = xe.Attribute("Key").Value;
            this.Assembly = xe.Attribute("Assembly")?.Value;
            this.NameSpace = xe.Attribute("NameSpace")?.Value;
            var hc = xe.Attribute("HideCondition")?.Value;
            // Reset first so that a component without the attribute ends at None.
            this.HideCondition = HideStatus.None;
            if (!string.IsNullOrWhiteSpace(hc))
            {
                // Each comma-separated name is parsed case-insensitively and OR-ed in. An
                // unrecognised name makes Enum.Parse throw.
                var ss = hc.Split(",");
                foreach (var s in ss)
                {
                    this.HideCondition |= (HideStatus)Enum.Parse(typeof(HideStatus), s, true);
                }
            }
            // Recurses into every child element, so components nest to any depth.
            foreach (XElement xe_comp in xe.Elements())
            {
                ComponentInfo item = new ComponentInfo();
                item.ImportConfig(xe_comp);
                this.Components.Add(item);
            }
        }

        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            this.ImportConfig(xe_default);
        }

        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            this.IsUpdated = updated;
        }
    }

    #endregion 5.3具体数据结构
}
