/*
 * Holds the extra login fields for the WT protocol and turns them into a GBK-declared XML login
 * request. MakeExtraRequest appends elements in a fixed order. It chooses between SSL pincode
 * fields and plain communication-password fields by comm_type, and ends with a data block of fixed
 * flags. get_XmlElement builds every element.
 */
using DrabeTia.B2BApp.B2BBase;
using System.Xml;
namespace DrabeTia.B2BApp.B2BCore
{
    /// <summary>
    /// WT 协议额外字段
    /// </summary>
    class WeiTuo
    {
        public string deptid = "";
        public string deptname = "";
        public string account;
        public AccountType account_type;
        public string trade_pwd;
        public LoginTypes login_type;
        public VerifyType comm_type;
        public string comm_pwd;
        public bool? default_pincode;
        public YWLBTypes ywlb;
        public LoginPtjy login_ptjy;
        /// <summary>
        /// 3640和xml都能看
        /// </summary>
        /// <returns></returns>
        public string MakeExtraRequest()
        {
            XmlDocument doc = new XmlDocument();
            // The declaration only names GBK; the method returns a .NET string, and encoding it to
            // bytes is up to the sender.
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "GBK", ""));
            var request = doc.CreateElement("request");
            doc.AppendChild(request);

            request.AppendChild(get_XmlElement(doc, "cmd", "login"));
            request.AppendChild(get_XmlElement(doc, "account", account));
            request.AppendChild(get_XmlElement(doc, "deptid", deptid));
            request.AppendChild(get_XmlElement(doc, "deptname", ""));
            // Enums are sent as their underlying value cast to a character, so a member whose
            // value is 'B' is sent as the text B.
            request.AppendChild(get_XmlElement(doc, "account_type", ((char)account_type).ToString()));
            request.AppendChild(get_XmlElement(doc, "server", ""));
            request.AppendChild(get_XmlElement(doc, "trade_pwd", trade_pwd));
            // In SSL mode comm_pwd is sent as pincode, and default_pincode is "1" only when it is
            // true; null and false both give "0".
            if (comm_type == VerifyType.SSLEncryption)
            {
                request.AppendChild(get_XmlElement(doc, "sslmode", "1"));
                request.AppendChild(get_XmlElement(doc, "default_pincode", default_pincode == true ? "1" : "0"));
                request.AppendChild(get_XmlElement(doc, "pincode", comm_pwd));
            }
            else
            {
                request.AppendChild(get_XmlElement(doc, "comm_pwd", comm_pwd));
                request.AppendChild(get_XmlElement(doc, "comm_type", ((char)comm_type).ToString()));
            }
            request.AppendChild(get_XmlElement(doc, "wt_showmini", "1"));
            request.AppendChild(get_XmlElement(doc, "login_type", ((char)login_type).ToString()));

            request.AppendChild(get_XmlElement(doc, "ywlb", ((char)ywlb).ToString()));
            var data = doc.CreateElement("data");
            request.AppendChild(data);
            data.AppendChild(get_XmlElement(doc, "is_save_account", "1"));
            data.AppendChild(get_XmlElement(doc, "is_mask_account", "0"));
            data.AppendChild(get_XmlElement(doc, "is_link_fast", "0"));
            // The document's InnerXml includes the declaration, so the result starts with <?xml.
            return doc.InnerXml;
        }

        private XmlElement get_XmlElement(XmlDocument document, string name, string value)
        {
            var item = document.CreateElement(name);
            // Null or empty values still produce an empty element, so every tag is always present
            // in the request.
            if (!string.IsNullOrEmpty(value))
            {
                item.InnerText = value;
            }
            return item;
        }
    }
}
