/*
 * The product settings of res/Product.xml, loaded once by App.Initialize through Init: the auth
 * centre servers (<AuthCenters><AuthCenter type="ywlb chars">tcp://host:port</AuthCenter>) and
 * the plain values other code reads by element name, such as CheckPassportUrl.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace DrabeTia.B2BApp.B2BCore
{
    class ProductConfigB2B
    {
        public static ProductConfigB2B Current { get; } = new ProductConfigB2B();

        private XElement _root;

        public List<AuthCenterItem> AuthCenterItems { get; private set; } = new List<AuthCenterItem>();

        private ProductConfigB2B()
        {
        }

        public void Init(string productXmlPath)
        {
            _root = XElement.Load(productXmlPath);
            AuthCenterItems = AuthCenterItem.Parse(_root.Element("AuthCenters")?.Elements("AuthCenter"));
        }

        /// <summary>
        /// Text of the root's child element of that name; null when it is missing or Init has not run.
        /// </summary>
        public string GetProductXmlValue(string name) => _root?.Element(name)?.Value;
    }
}
