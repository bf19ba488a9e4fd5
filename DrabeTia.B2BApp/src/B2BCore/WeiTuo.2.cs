/*
 * Holds WeiTuo login fields and turns them into an XML login request string that ends with a fixed
 * data block.
 */
using DrabeTia.B2BApp.B2BBase;
using System.Xml;

namespace DrabeTia.B2BApp.B2BCore
{
    /// <summary>
    /// 委托信息
    /// </summary>
    class WeiTuo
    {

        public string account;
        public AccountType account_type;
        public string trade_pwd;
        public LoginTypes login_type;
        public VerifyType comm_type;
        public string comm_pwd;
        public bool? default_pincode;
        public YWLBTypes ywlb;
        public string deptid = "";
        public string deptname = "";
        public LoginPtjy login_ptjy;

        public string MakeExtraRequest()
        {
            XmlDocument xmlDocument = new XmlDocument();

            // InnerXml returns this declaration as text, and the GBK label only holds if the
            // caller encodes the string that way.
            xmlDocument.AppendChild(xmlDocument.CreateXmlDeclaration("1.0", "GBK", ""));
            XmlElement root = xmlDocument.CreateElement("request");
            xmlDocument.AppendChild(root);
            root.AppendChild(get_XmlElement(xmlDocument, "cmd", "login"));
            root.AppendChild(get_XmlElement(xmlDocument, "account", this.account));
            root.AppendChild(get_XmlElement(xmlDocument, "deptid", this.deptid));
            // deptname and server are always sent as empty elements.
            root.AppendChild(get_XmlElement(xmlDocument, "deptname", ""));
            // Enum fields are written as the single character whose code equals the enum's numeric
            // value.
            root.AppendChild(get_XmlElement(xmlDocument, "account_type", ((char)this.account_type).ToString()));
            root.AppendChild(get_XmlElement(xmlDocument, "server", ""));
            root.AppendChild(get_XmlElement(xmlDocument, "trade_pwd", this.trade_pwd));

            // SSL mode sends comm_pwd as pincode and adds default_pincode, which is "1" only when
            // the flag is true, so null or false give "0". Other modes send comm_pwd together with
            // comm_type.
            if (this.comm_type == VerifyType.SSLEncryption)
            {
                root.AppendChild(get_XmlElement(xmlDocument,"sslmode","1"));
                root.AppendChild(get_XmlElement(xmlDocument, "default_pincode", default_pincode == true ? "1":"0"));
                root.AppendChild(get_XmlElement(xmlDocument, "pincode", this.comm_pwd));
            }
            else
            {
                root.AppendChild(get_XmlElement(xmlDocument, "comm_pwd", this.comm_pwd));
                root.AppendChild(get_XmlElement(xmlDocument, "comm_type", ((char)this.comm_type).ToString()));
            }
            
            root.AppendChild(get_XmlElement(xmlDocument, "wt_showmini", "1"));
            root.AppendChild(get_XmlElement(xmlDocument, "login_type", ((char)this.login_type).ToString()));
            root.AppendChild(get_XmlElement(xmlDocument, "ywlb", ((char)this.ywlb).ToString()));

            XmlElement data = xmlDocument.CreateElement("data");
            root.AppendChild(data);
            // These flags are fixed and do not depend on any field.
            data.AppendChild(get_XmlElement(xmlDocument, "is_save_account", "1"));
            data.AppendChild(get_XmlElement(xmlDocument, "is_mask_account", "0"));
            data.AppendChild(get_XmlElement(xmlDocument, "is_link_fast", "0"));

            return xmlDocument.InnerXml;
        }

        private XmlElement get_XmlElement(XmlDocument document, string name, string value)
        {
            XmlElement element = document.CreateElement(name);
            // A null or empty value still produces an empty element instead of omitting it, for
            // example an empty deptname element.
            if (!string.IsNullOrEmpty(value))
            {
                element.InnerText = value;
            }
            return element;
        }
    }
}
