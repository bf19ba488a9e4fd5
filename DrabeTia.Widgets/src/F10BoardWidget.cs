/*
 * Points an embedded browser at a company-fundamentals page for the current security, building the
 * page path from the security's code and, for the listed market families, its parent market's
 * OldID. The browser is created on the first URL request and reused afterwards, so later calls
 * only replace its Url. ApiObject is handed to the browser's constructor, so its binding must have
 * resolved before that first creation.
 */
using Avalonia;
using CefNet;
using Privotec.Core;
using Privotec.Core.Extension;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util.Extensions;
using static CefNet.Avalonia.PrivotecCef.HxCefBrowser;

namespace DrabeTia.Widgets
{
	public class F10BoardWidget : PrivotecControl
	{
		public static readonly StyledProperty<object> ApiObjectProperty = AvaloniaProperty.Register<F10BoardWidget, object>(nameof(ApiObject));

		public object ApiObject
		{
			get => GetValue<object>(ApiObjectProperty);
			set => SetValue<object>(ApiObjectProperty, value);
		}
		public MainWndCefInputHandler OnCefInput { get; set; }

		private CefNet.Avalonia.PrivotecCef.HxCefBrowser _browser = null;
		public F10BoardWidget()
		{
			this.Bind(ApiObjectProperty, new Avalonia.Data.Binding("$parent.DataContext.F10WidgetAPIObject", Avalonia.Data.BindingMode.OneWay));
		}

		public override void StartRefreshData()
		{
            if (!Privotec.Core.Security.IsNullOrBad(this.Security))
            {
				SetBrowserUrl();
			}
			base.StartRefreshData();
		}

		public void SetSecurity(Security security)
		{
			Security = security;
			// Nothing loads while the widget is hidden; StartRefreshData later loads the page for
			// the security stored here.
			if (this.ControlIsVisible && !security.IsBad() && !security.IsBadSecurity())
			{
                SetBrowserUrl();
            }
		}
		
		private void SetBrowserUrl()
		{
			string prefix = "http://basic.10jqka.com.cn";
			string postfix = string.Empty;
			if (Security.Market.IsOneOfShanghaiShenzhenStockA() ||
				Security.Market.IsOneofBonds() ||
				Security.Market.IsOneOfStockB() ||
				Security.Market.IsOneOf(Markets.UKQBYG) ||
				Security.Market.IsOption())
			{
				// Matched markets get the parent market's OldID as an extra path segment, giving
				// "/OldID/code/"; every other market gets only "/code/".
				postfix = $"/{Security.Market.ParentMarket.Info.OldID.ToString()}/{Security.Code}/";
            }
            else
            {
                postfix = "/" + Security.Code.ToString() + "/";
            }

			// The browser is built only once and becomes this widget's Content; its input handler
			// and bounds are set before it is shown.
			if (null == _browser)
			{
				_browser = new CefNet.Avalonia.PrivotecCef.HxCefBrowser(ApiObject);
				_browser.cefInputMainWndHandler = OnCefInput;
				_browser.SetIsInOpenWindow();
				_browser.ResetBounds();
				this.Content = _browser;
			}

			_browser.Url = prefix + postfix;
        }
	}
}
