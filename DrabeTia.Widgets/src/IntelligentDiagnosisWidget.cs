/*
 * Shows a stock diagnosis web page for the current Security in an embedded browser. The page
 * address is built from the security's code, market, display name and a theme. It is rebuilt when
 * refreshing starts and when SetSecurity is called while the control is visible.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CefNet.Avalonia.PrivotecCef;
using Privotec.Core;
using Privotec.Core.Protocols;
using DrabeTia.UI.Avalonia.Controls;

namespace DrabeTia.Widgets
{
    public class IntelligentDiagnosisWidget : PrivotecControl
    {
        private readonly HxCefBrowser _browser;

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

        public void SetSecurity(Security security)
        {
            Security = security;
            // When hidden, the security is only stored; StartRefreshData applies it later.
            if (!ControlIsVisible)
                return;
            SetBrowserUrl();
        }

        private async Task SetBrowserUrl()
        {
            if (Security == null)
                return;
            string baseUrl = "https://diagnosis.example/platform/stockdiagnosefront/html/index2.html#/?platform=yhb&pos=diagnose&iswin=1";
            List<QuoteField> securityNameQuoteFields = new() { QuoteFields.security_name };
            // Only the name field is requested. An empty reply leaves the name as an empty string.
            RealtimeReplyData securityNameData = new(await DataCenter.Current.RequestRealtimeV2(Security, securityNameQuoteFields, "", null), securityNameQuoteFields, null);
            string securityName = string.Empty;
            if (securityNameData.data != null && securityNameData.data.Any())
            {
                securityName = securityNameData.data.FirstOrDefault().Value[QuoteFields.security_name] as string;
            }

            string targetUrl = $"{baseUrl}&code={Security.Code}&market={Security.Market.OldIdOrNewMarket}&name={securityName}&theme={GetTheme()}";
            // The address is assigned only when it differs, so repeated calls do not reload the
            // page.
            if (_browser.Url != targetUrl)
                _browser.Url = targetUrl;
        }

        private string GetTheme()
        {
            return "yhbgray";
        }
    }
}
