/*
 * Plain settings holders for the addresses and keys of the services a login gives access to.
 * PassportConfig groups one object per service, and each small class below carries only text
 * properties. Nothing here fills, checks or converts the values, so ports and versions stay
 * strings, and any property may be null until some caller sets it.
 */
using System.Collections.Generic;

namespace DrabeTia.B2BApp.B2BCore
{
    public class PassportConfig
    {
        /// <summary>
        /// Both quote-server lists hold objects of the same shape but of distinct types, so the two
        /// are not interchangeable.
        /// </summary>
        public List<Quoteserverv2> QuoteServerV2 { get; set; }
        public List<Quoteserverv3> QuoteServerV3 { get; set; }
        public Notificationserver NotificationServer { get; set; }
        public Middleserver MiddleServer { get; set; }

        public Cbasserver CbasServer { get; set; }
        public Selfstockserver SelfStockServer { get; set; }
        public Iwenguserver IWenGuServer { get; set; }
        public Tcpclientserver TcpClientServer { get; set; }
        /// <summary>
        /// Unlike the other entries, this is a free-form name-to-address map rather than a typed
        /// class.
        /// </summary>
        public Dictionary<string, string> HttpClientServer { get; set; }
        public Accountformatserver AccountFormatServer { get; set; }
        public Financialmarket FinancialMarket { get; set; }
        /// <summary>
        /// Marked obsolete, so any code that reads or writes NetHall gets a compiler warning; the
        /// class and its WebURL carry the same mark.
        /// </summary>
        [System.ObsoleteAttribute("备忘提示: 注释需更新")]
        public NetHall NetHall { get; set; }
        public CustomerService CustomerService { get; set; }
        public CheckVersion CheckVersion { get; set; }
        public PageService PageService { get; set; }
    }

    /// <summary>
    /// 通知中心
    /// </summary>
    public class Notificationserver
    {
        public string URL { get; set; }
        public string Address { get; set; }
        /// <summary>
        /// Port is text; converting it to a number, and handling empty or bad values, is left to
        /// whoever reads it.
        /// </summary>
        public string Port { get; set; }
    }

    /// <summary>
    /// 中间服务器，备注：当某一个请求不知道该请求到那个服务器去，如：服务协议配置的在线客服的反馈交互地址
    /// </summary>
    public class Middleserver
    {
        /// <summary>
        /// 通用中间服务器地址
        /// </summary>
        public string URL { get; set; }
        public string FeedBackUrl { get; set; }
        public string OperationPositionUrl { get; set; }   //持仓地址（现在在中间服务器上）
        public string Version { get; set; }
    }

    /// <summary>
    /// CBAS服务器
    /// </summary>
    public class Cbasserver
    {
        public string URL { get; set; }
        public string AppKey { get; set; }
    }

    /// <summary>
    /// 版本更新地址
    /// </summary>
    public class CheckVersion
    {
        /// <summary>
        /// The spelling here is Url rather than the URL used in the other classes, so code that
        /// matches property names must use the exact casing.
        /// </summary>
        public string Url { get; set; }
    }

    /// <summary>
    /// 数据库服务
    /// </summary>
    public class Selfstockserver
    {
        public string URL { get; set; }
        public string Version { get; set; }
    }

    /// <summary>
    /// 金融咨询服务器
    /// </summary>
    public class Iwenguserver
    {
        public string URL { get; set; }
        public string Type { get; set; }
        public string Search { get; set; }
    }

    /// <summary>
    /// 行情服务器
    /// </summary>
    public class Tcpclientserver
    {
        public string GuestUid { get; set; }
        public string StationType { get; set; }
        public string AppCode { get; set; }
    }

    /// <summary>
    /// 账户名格式
    /// </summary>
    public class Accountformatserver
    {
        public string AccountFormat { get; set; }
    }

    /// <summary>
    /// 金融超市
    /// </summary>
    public class Financialmarket
    {
        public string AppId { get; set; }
        public string WebURL { get; set; }
        public string LoginURL { get; set; }
    }

    /// <summary>
    /// 网上营业厅
    /// </summary>
    [System.ObsoleteAttribute("备忘提示: 注释需更新")]
    public class NetHall
    {
        [System.ObsoleteAttribute("备忘提示: 注释需更新")]
        public string WebURL { get; set; }
    }

    /// <summary>
    /// 在线客服
    /// </summary>
    public class CustomerService
    {
        public string WebURL { get; set; }
    }
    /// <summary>
    /// 第二代 独立页面服务, 全称 = PageService_v2
    /// </summary>
    public class PageService
    {
        public string HsgtPageBoard { get; set; }
    }

    /// <summary>
    /// 行情服务器,已经没它啥事了
    /// </summary>
    public class Quoteserverv2
    {
        /// <summary>
        /// Address and Port are kept apart as strings, unlike the combined host:port text parsed
        /// for authentication centers.
        /// </summary>
        public string Address { get; set; }
        public string Port { get; set; }
        public string ServerTag { get; set; }
    }

    /// <summary>
    /// 行情服务器,已经没它啥事了
    /// </summary>
    public class Quoteserverv3
    {
        public string Address { get; set; }
        public string Port { get; set; }
        public string ServerTag { get; set; }
    }


}
