/*
 * The embedded web pages of the stock-picking page, read from the WebPageConfig section of the
 * user configuration: one WebPage element per tab with its title, address and, optionally, the
 * script-bridge object the browser is given. The pages come from the shipped defaults only.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 资源连接配置
    /// </summary>
    public class WebPageConfig : IConfig<XElement>
    {
        public List<WebPage> LstWebPage { get; private set; } = new List<WebPage>();

        public bool IsUpdated { get; set; }

        public XElement ExportConfig()
        {
            return new XElement("WebPageConfig", LstWebPage.Select(p => new XElement("WebPage",
                new XAttribute("Title", p.Title), new XAttribute("Url", p.Url), new XAttribute("ApiObject", p.ApiObject ?? ""))));
        }

        public void ImportConfig(XElement xe)
        {
            LstWebPage = xe.Elements("WebPage").Select(e => new WebPage
            {
                Title = e.Attribute("Title")?.Value,
                Url = e.Attribute("Url")?.Value,
                ApiObject = e.Attribute("ApiObject")?.Value,
            }).ToList();
        }

        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            ImportConfig(xe_default);
        }

        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            IsUpdated = updated;
        }
    }

    /// <summary>
    /// 网页
    /// </summary>
    public class WebPage
    {
        public string Title { get; set; }

        public string Url { get; set; }

        /// <summary>
        /// 交给浏览器的脚本对象类型名，空则不给
        /// </summary>
        public string ApiObject { get; set; }
    }
}
