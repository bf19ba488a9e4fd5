/*
 * Holds one status entry with identity, visibility, order, title and description, and reads or
 * writes it as an IndicatorStatus XML element. Every property setter raises IsUpdated, while the
 * import methods write the fields directly and leave the flag unchanged.
 */
using System.Xml.Linq;

namespace DrabeTia.Glue
{
    public class IndicatorStatus : IConfig<XElement>
    {
        private string _identity;
        private bool _isShow;
        private int _index;
        private string _title;

        private string _description;

        private bool _isShowDescription;

        public string Identity
        {
            get => _identity;
            set
            {
                _identity = value;
                IsUpdated = true;
            }
        }
        public bool IsShow
        {
            get => _isShow;
            set
            {
                _isShow = value;
                IsUpdated = true;
            }
        }
        public int Index
        {
            get => _index;
            set
            {
                _index = value;
                IsUpdated = true;
            }
        }
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                IsUpdated = true;
            }

        }
        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                IsUpdated = true;
            }
        }
        public bool IsShowDescription
        {
            get => _isShowDescription;
            set
            {
                _isShowDescription = value;
                IsUpdated = true;
            }
        }

        /// <summary>
        /// Set by every property setter and by UpdatedMarkAs; IndicatorConfig.IsUpdated reads it.
        /// </summary>
        public bool IsUpdated { get; set; }

        /// <summary>
        /// XAttribute rejects a null value, so Identity, Title and Description must be non-null
        /// before export; the bools are written as lowercase true or false.
        /// </summary>
        public XElement ExportConfig()
        {
            XElement configElement = new XElement("IndicatorStatus",
                                            new XAttribute("Identity", _identity),
                                            new XAttribute("Index", _index.ToString()),
                                            new XAttribute("Title", _title),
                                            new XAttribute("IsShow", _isShow),
                                            new XAttribute("Description", _description),
                                            new XAttribute("IsShowDescription", _isShowDescription)

                                        );
            return configElement;

        }
        public void ImportConfig(XElement xe)
        {
            // Only Identity may be absent, becoming null; any other missing attribute throws, and
            // a non-numeric Index makes Convert.ToInt32 throw.
            _identity = xe.Attribute("Identity")?.Value;
            // IsShow is compared case-insensitively, while IsShowDescription below matches only an
            // exact lowercase true.
            _isShow = xe.Attribute("IsShow").Value.ToLower() == "true";
            _index = System.Convert.ToInt32(xe.Attribute("Index").Value);
            _title = xe.Attribute("Title").Value;
            _description = xe.Attribute("Description").Value;
            _isShowDescription = xe.Attribute("IsShowDescription").Value == "true";
        }
        /// <summary>
        /// Without a user element this is ImportConfig of the default. Otherwise only IsShow comes
        /// from the user, falling back to the default's attribute when the user lacks it; every
        /// other field comes from the default.
        /// </summary>
        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            if (xe_user == null)
            {
                ImportConfig(xe_default);
                return;
            }
            this._identity = xe_default.Attribute("Identity")?.Value;
            this._isShow = (xe_user.Attribute("IsShow") ?? xe_default.Attribute("IsShow")).Value.ToLower() == "true";
            this._index = System.Convert.ToInt32(xe_default.Attribute("Index").Value);
            this._title = xe_default.Attribute("Title").Value;
            this._description = xe_default.Attribute("Description").Value;
            this._isShowDescription = xe_default.Attribute("IsShowDescription").Value == "true";
        }
        /// <summary>
        /// The method argument is ignored because a status has no children to recurse into.
        /// </summary>
        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            IsUpdated = updated;
        }
    }
}
