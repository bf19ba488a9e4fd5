/*
 * Shows a diagnosis web page for the current security in an embedded browser. Both a refresh of
 * the visible panel and a security change go through SetBrowserUrl, which requests the security's
 * name and then appends code, market, name and theme to a fixed page address.
 */
using Avalonia.Controls;
using CefNet.Avalonia.PrivotecCef;
using Privotec.Core;
using DrabeTia.UI.Avalonia.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DrabeTia.Widgets
{
    /// <summary>
    /// 智能诊断
    /// </summary>
    public class IntelligentDiagnosisWidget : PrivotecControl
    {
        readonly HxCefBrowser _browser = null;
        public IntelligentDiagnosisWidget()
        {
            _browser = new HxCefBrowser();
            _browser.SetIsInOpenWindow();
            Content = _browser;
        }

        public override void StartRefreshData()
        {
            SetBrowserUrl();

            base.StartRefreshData();
        }

        public void SetSecurity(Privotec.Core.Security security)
        {
            // The security is stored even when the panel is hidden, so the next StartRefreshData
            // loads the page for it.
            Security = security;

            if (!this.ControlIsVisible)
                return;

            SetBrowserUrl();
        }

        private async Task SetBrowserUrl()
        {
            // Nothing is loaded until a security is set.
            if (Security == null)
                return;

            string umUrl = "https://erup.10jqka.com.cn/platform/stockdiagnosefront/html/index2.html#/?platform=yhb&pos=diagnose&iswin=1";

            var securityNameQuoteField = new List<QuoteField>() { QuoteFields.security_name };
            var securityName = string.Empty;
            try
            {
                // Requests only the security name field.
                var response = await DataCenter.Current.RequestRealtimeV2(this.Security, securityNameQuoteField, "", null);
                var reply = new RealtimeReplyData(response, securityNameQuoteField, null);

                // With no reply data the name stays empty, and the page still loads with the code and
                // market.
                if (reply.data != null && reply.data.Any())
                    securityName = reply.data.FirstOrDefault().Value[QuoteFields.security_name] as string;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex);
            }

            var url = $"{umUrl}&code={Security.Code}&market={Security.Market.OldIdOrNewMarket}&name={string.Concat((securityName ?? string.Empty).Select(c => "%&#+=".Contains(c) ? Uri.EscapeDataString(c.ToString()) : c.ToString()))}&theme={GetTheme()}";

            // Leaves the browser untouched when a refresh produces the same address.
            if(_browser.Url != url)
            {
                _browser.Url = url;
            }
        }

        private string GetTheme()
        {
            // The theme is always this gray value.
            var grayTheme = "yhbgray";

            return grayTheme;
        }
    }
}
