/*
 * Keeps help-center version markers and links: an identity, two last-seen version strings and
 * three URLs. Only the two version setters raise IsUpdated, and only when the value actually
 * changes, so assigning the same string again leaves the config unchanged. Export writes the
 * identity and versions but not the URLs. The merge import takes identity and versions from the
 * user element, falling back to the default, while the URLs are always read from the default
 * element, so user XML cannot override them.
 */
using System;
using System.Xml.Linq;
using System.Xml;

namespace DrabeTia.Glue
{
    public class HelpCenterConfig : IConfig<System.Xml.Linq.XElement>
    {
        public bool IsUpdated { get; set; }

        public string Identity { get; set; }

        private string _lastVerison;

        public string LastVersion
        {
            get
            {
                return _lastVerison;
            }
            set
            {
                // Example: if LastVersion is "2" and "2" is assigned again, IsUpdated stays as it
                // was.
                if (_lastVerison != value)
                {
                    _lastVerison = value;
                    IsUpdated = true;
                }
            }
        }
        private string _pointLastVersion;
        public string PointLastVersion
        {
            get
            {
                return _pointLastVersion;
            }
            set
            {
                if (_pointLastVersion != value)
                {
                    _pointLastVersion = value;
                    IsUpdated = true;
                }
            }
        }

        public string NormalUrl { get; set; }
        public string PointUrl { get; set; }
        public string PopUrl { get; set; }

        /// <summary>
        /// 导出配置
        /// </summary>
        /// <returns></returns>
        public XElement ExportConfig()
        {
            return new XElement("HelpCenterConfig",
                new XAttribute("Identity", this.Identity),
                new XAttribute("LastVersion", LastVersion),
                new XAttribute("PointLastVersion", PointLastVersion));
        }

        /// <summary>
        /// 导入配置
        /// </summary>
        /// <param name="xe"></param>
        public void ImportConfig(System.Xml.Linq.XElement xe)
        {
            // Every attribute, including the three URLs, must be present in the element; a missing
            // one makes .Value throw. Writing the backing fields keeps the import from raising
            // IsUpdated.
            Identity = xe.Attribute("Identity").Value;
            _lastVerison = xe.Attribute("LastVersion").Value;
            _pointLastVersion = xe.Attribute("PointLastVersion").Value;
            NormalUrl = xe.Attribute("NormalUrl").Value;
            PointUrl = xe.Attribute("PointUrl").Value;
            PopUrl = xe.Attribute("PopUrl").Value;
        }

        /// <summary>
        /// 组合配置
        /// </summary>
        /// <param name="xe_default"></param>
        /// <param name="xe_user"></param>
        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            if (xe_user == null)
            {
                this.ImportConfig(xe_default);
                return;
            }
            this.Identity = (xe_user.Attribute("Identity") ?? xe_default.Attribute("Identity")).Value;
            this._lastVerison = (xe_user.Attribute("LastVersion") ?? xe_default.Attribute("LastVersion")).Value;
            this._pointLastVersion = (xe_user.Attribute("PointLastVersion") ?? xe_default.Attribute("PointLastVersion")).Value;
            // A missing URL attribute in the default element throws here even when the user
            // element exists.
            this.NormalUrl =   xe_default.Attribute("NormalUrl").Value;
            this.PointUrl =  xe_default.Attribute("PointUrl").Value;
            this.PopUrl =  xe_default.Attribute("PopUrl").Value;
        }

        
        /// <summary>
        /// The method argument has no effect; this config has no children to pass the flag to.
        /// </summary>
        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            IsUpdated = updated;
        }
    }
}
