/*
 * Holds two on/off switches and moves them to and from a single XML element named after the class,
 * with each switch stored as a boolean attribute. Setters raise IsUpdated only when a value
 * actually changes. Because imports go through those setters, importing a true value over the
 * false defaults also marks the object updated.
 */
using System.Xml.Linq;

namespace DrabeTia.Glue
{
    public class FirstReleaseUsed : IConfig<XElement>
    {
        #region -- 属性和变量 --

        /// <summary>
        /// Set by the property setters on a real change, and cleared only through UpdatedMarkAs or
        /// direct assignment.
        /// </summary>
        public bool IsUpdated { set; get; }

        private bool _trend9Zhuan = false;
        /// <summary>
        /// 走势趋势是否开启
        /// </summary>
        public bool Trend9Zhuan
        {
            set
            {
                if (_trend9Zhuan != value)
                {
                    IsUpdated = true;
                    _trend9Zhuan = value;
                }
            }
            get
            {
                return _trend9Zhuan;
            }
        }

        private bool _kLine9Zhuan = false;
        /// <summary>
        /// k线走势趋势是否开启
        /// </summary>
        public bool KLine9Zhuan
        {
            set
            {
                if (_kLine9Zhuan != value)
                {
                    IsUpdated = true;
                    _kLine9Zhuan = value;
                }
            }
            get
            {
                return _kLine9Zhuan;
            }
        }

        #endregion

        #region -- 方法 --

        public XElement ExportConfig()
        {
            // XAttribute writes bools as "true" or "false", which the imports read back.
            return new XElement(nameof(FirstReleaseUsed),
                new XAttribute("Trend9Zhuan", Trend9Zhuan),
                new XAttribute("KLine9Zhuan", KLine9Zhuan));
        }

        public void ImportConfig(XElement xe)
        {
            // The comparison is case-insensitive and any text other than "true" gives false. A
            // missing attribute throws NullReferenceException.
            Trend9Zhuan = xe.Attribute("Trend9Zhuan").Value.ToLower().Equals("true");
            KLine9Zhuan = xe.Attribute("KLine9Zhuan").Value.ToLower().Equals("true");
        }

        /// <summary>
        /// Each switch comes from the user element when it has that attribute, else from the
        /// default. A null user element means defaults only, and the default element must carry
        /// every attribute it is asked for.
        /// </summary>
        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            if (xe_user == null)
            {
                ImportConfig(xe_default);
            }
            else
            {
                Trend9Zhuan = xe_user.Attribute("Trend9Zhuan")?.Value?.ToLower().Equals("true")
                    ?? xe_default.Attribute("Trend9Zhuan").Value.ToLower().Equals("true");
                KLine9Zhuan = xe_user.Attribute("KLine9Zhuan")?.Value?.ToLower().Equals("true")
                    ?? xe_default.Attribute("KLine9Zhuan").Value.ToLower().Equals("true");
            }
        }

        /// <summary>
        /// The method argument is ignored because there are no child configs to recurse into.
        /// </summary>
        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            IsUpdated = updated;
        }

        #endregion
    }
}
