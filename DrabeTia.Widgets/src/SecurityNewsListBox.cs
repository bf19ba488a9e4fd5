/*
 * A news list control for securities. It gets an API object from its parent's DataContext and a
 * code-switch command from its own DataContext, both through one-way bindings. Market changes and
 * refresh start/stop calls are passed on to commands inherited from the base control. A clicked
 * news item of type 终端直播 opens through BrowserCommand.OpenUrl. Any other item loads in one
 * embedded browser that later clicks reuse, and pages in that browser can ask to switch the shown
 * code through SwitchCodeCommand.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using CefNet.Avalonia.PrivotecCef;
using Privotec.Core;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.Helpers;
using System.Windows.Input;

namespace DrabeTia.Widgets
{
    public class SecurityNewsListBox : PrivotecControl
    {
        public static readonly StyledProperty<object> ApiObjectProperty = AvaloniaProperty.Register<SecurityNewsListBox, object>(nameof(ApiObject));

        public static readonly StyledProperty<ICommand> SwitchCodeCommandProperty = AvaloniaProperty.Register<SecurityNewsListBox, ICommand>(nameof(SwitchCodeCommand));

        public object ApiObject { get => GetValue(ApiObjectProperty); set => SetValue(ApiObjectProperty, value); }

        public ICommand SwitchCodeCommand { get => GetValue(SwitchCodeCommandProperty); set => SetValue(SwitchCodeCommandProperty, value); }

        /// <summary>
        /// Set by the first in-app click. It is reused while it stays effectively visible and
        /// replaced by a new browser once it is not.
        /// </summary>
        private HxCefBrowser NewsBrowser;

        public SecurityNewsListBox()
        {
            InitializeComponent();
            // The API object is read from the nearest parent's DataContext, so it follows whatever
            // that parent exposes. It is handed to each newly opened browser.
            this.Bind(ApiObjectProperty, new Binding("$parent.DataContext.SecurityNewsListBoxAPIObject", BindingMode.OneWay));
            this.Bind(SwitchCodeCommandProperty, new Binding("SwitchCodeCommand", BindingMode.OneWay));
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        public override void MarketChanged(string market)
        {
            MarketChangedCommand?.Execute(market);
        }

        public override void StartRefreshData()
        {
            // Refresh starts only while the control is visible. Stopping has no such check.
            if (ControlIsVisible)
                StartRefreshDataCommand?.Execute(null);
        }

        public override void StopRefreshData()
        {
            StopRefreshDataCommand?.Execute(null);
        }

        private void Control_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            // The handler acts only when the sender is a DockPanel whose DataContext is a
            // NewsInfo. Any other click returns here.
            var dataContext = (sender as DockPanel)?.DataContext as Glue.NewsInfo;
            if (dataContext == null) return;

            // A null URL is passed on as an empty string.
            var url = dataContext.URL ?? "";
            if (dataContext.InfoType == Glue.PublicData.NewsType.终端直播)
            {
                BrowserCommand.OpenUrl(url);
                return;
            }

            // A new browser is opened when there is none or the old one is hidden. Its switch-page
            // hook is wired to SwitchPageHandler.
            if (NewsBrowser == null || !NewsBrowser.IsEffectivelyVisible)
            {
                NewsBrowser = BrowserCommand.OpenUrlInCef(url, ApiObject);
                NewsBrowser.cefSwitchPageHandler = SwitchPageHandler;
                return;
            }

            // If the hosting window is minimized, it is restored and activated so the reused
            // browser shows the new page.
            if (Helper.GetParentWindow(NewsBrowser) is PrivotecWindow parentWindow)
            {
                if (parentWindow.WindowState == WindowState.Minimized)
                {
                    parentWindow.WindowState = WindowState.Normal;
                    parentWindow.Activate();
                }
            }
            BrowserCommand.UpdateUrlInCef(NewsBrowser, url);
        }

        private void SwitchPageHandler(string commandCode)
        {
            // Does nothing when no command is bound.
            SwitchCodeCommand?.Execute(commandCode);
        }
    }
}
