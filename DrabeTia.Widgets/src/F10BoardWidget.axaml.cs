/*
 * Shows a web page for the current security inside an embedded Chromium browser. The ApiObject
 * value comes one-way from the parent's DataContext. SetSecurity and StartRefreshData build a URL
 * path from the security's market and code, then navigate. The browser is created on the first
 * navigation and reused after that.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using CefNet.Avalonia.PrivotecCef;
using Privotec.Core;
using Privotec.Core.Extension;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util;
using DrabeTia.Util.Extensions;

namespace DrabeTia.Widgets
{
    public class F10BoardWidget : PrivotecControl
    {
        /// <summary>
        /// Bound in the constructor, but read only when the browser is first created, so later
        /// changes do not reach an existing browser.
        /// </summary>
        public static readonly StyledProperty<object> ApiObjectProperty =
            AvaloniaProperty.Register<F10BoardWidget, object>(nameof(ApiObject));

        private HxCefBrowser _browser;

        /// <summary>
        /// Copied onto the browser only when it is created, so it must be set before the first URL
        /// load.
        /// </summary>
        public HxCefBrowser.MainWndCefInputHandler OnCefInput { get; set; }

        public object ApiObject
        {
            get => GetValue(ApiObjectProperty);
            set => SetValue(ApiObjectProperty, value);
        }

        public F10BoardWidget()
        {
            // "$parent" resolves against the nearest ancestor's DataContext. OneWay keeps the
            // control from writing the object back.
            this.Bind(ApiObjectProperty, new Avalonia.Data.Binding("$parent.DataContext.F10WidgetAPIObject", Avalonia.Data.BindingMode.OneWay));
        }

        public override void StartRefreshData()
        {
            // With no usable security there is nothing to navigate to, so only the base refresh
            // runs.
            if (!Security.IsNullOrBad(Security))
            {
                SetBrowserUrl();
            }
            base.StartRefreshData();
        }

        public void SetSecurity(Security security)
        {
            Security = security;
            // The security is stored even when the page is not loaded, so a later StartRefreshData
            // can use it.
            if (ControlIsVisible
                && !security.IsBad()
                && !security.IsBadSecurity())
            {
                SetBrowserUrl();
            }
        }

        private void SetBrowserUrl()
        {
            const string webUrl = "http://f10.quotes.example";
            string strId = string.Empty;
            // Markets in these groups get the parent market's old ID in the path. For example, old
            // ID 17 and code "600000" give "/17/600000/"; any other market gives "/600000/".
            if (Security.Market.IsOneOfShanghaiShenzhenStockA()
               || Security.Market.IsOneofBonds()
               || Security.Market.IsOneOfStockB()
               || Security.Market.IsOneOf(Markets.UKQBYG)
               || Security.Market.IsOption())
            {
                int id = Security.Market.ParentMarket.Info.OldID;
                strId = "/" + id + "/" + Security.Code + "/";
            }
            else
            {
                strId = "/" + Security.Code + "/";
            }
            // Later calls only change Url on the existing browser.
            if (_browser == null)
            {
                _browser = new HxCefBrowser(ApiObject);
                _browser.cefInputMainWndHandler = OnCefInput;
                _browser.SetIsInOpenWindow();
                _browser.ResetBounds();
                Content = _browser;
            }
            _browser.Url = webUrl + strId;
        }
    }
}
