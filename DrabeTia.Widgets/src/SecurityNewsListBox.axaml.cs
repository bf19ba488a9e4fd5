/*
 * Code-behind for a list control whose item rows, defined in markup, send pointer presses to
 * Control_PointerPressed, which picks a browser from the clicked NewsInfo's InfoType. The
 * constructor binds ApiObject to the parent's DataContext and SwitchCodeCommand to this control's
 * own DataContext, and both are read when a row is clicked. Only one HxCefBrowser reference is
 * kept, so later clicks update that browser's URL rather than opening another window. The market
 * and refresh overrides forward to the matching commands, skipping any that are null.
 */
namespace DrabeTia.Widgets
{
    using Avalonia;
    using Avalonia.Markup.Xaml;
    using CefNet.Avalonia.PrivotecCef;
    using DrabeTia.Glue;
    using DrabeTia.UI.Avalonia;
    using DrabeTia.UI.Avalonia.Controls;
    using DrabeTia.UI.Avalonia.Helpers;
    using System.Windows.Input;
    using SolidColorBrush = Avalonia.Media.Immutable.ImmutableSolidColorBrush;
    public class SecurityNewsListBox : PrivotecControl
    {
        public object ApiObject
        {
            get { return this.GetValue<object>(ApiObjectProperty); }
            set { this.SetValue(ApiObjectProperty, value); }
        }
        public static readonly StyledProperty<object> ApiObjectProperty =
               AvaloniaProperty.Register<SecurityNewsListBox, object>(nameof(ApiObject), defaultBindingMode: Avalonia.Data.BindingMode.TwoWay);

        public ICommand SwitchCodeCommand
        {
            get => this.GetValue<ICommand>(SwitchCodeCommandProperty);
            set => this.SetValue(SwitchCodeCommandProperty, value);
        }
        public static readonly StyledProperty<ICommand> SwitchCodeCommandProperty =
               AvaloniaProperty.Register<SecurityNewsListBox, ICommand>(nameof(SwitchCodeCommand), defaultBindingMode: Avalonia.Data.BindingMode.TwoWay);

        /// <summary>
        /// Null until the first non-研报 click, and replaced once the earlier browser is no longer
        /// effectively visible.
        /// </summary>
        HxCefBrowser NewsBrowser = null;
        public SecurityNewsListBox()
        {
            InitializeComponent();
            // The path starts at the parent's DataContext, so ApiObject follows the host view
            // model rather than this control's own.
            this.Bind(ApiObjectProperty, new Avalonia.Data.Binding("$parent.DataContext.SecurityNewsListBoxAPIObject", Avalonia.Data.BindingMode.TwoWay));
            this.Bind(SwitchCodeCommandProperty, new Avalonia.Data.Binding("SwitchCodeCommand", Avalonia.Data.BindingMode.TwoWay));
        }

        public override void MarketChanged(string market)
        {
            this.MarketChangedCommand?.Execute(market);
        }

        public override void StartRefreshData()
        {
            // Starting is skipped while the control is hidden, but stopping below always forwards.
            if (ControlIsVisible) this.StartRefreshDataCommand?.Execute(null);
        }

        public override void StopRefreshData()
        {
            this.StopRefreshDataCommand?.Execute(null);
        }

        private void Control_PointerPressed(object sender, Avalonia.Input.PointerPressedEventArgs e)
        {
            var sp = sender as Avalonia.Controls.DockPanel;
            var info = (sp as Avalonia.StyledElement).DataContext as NewsInfo;
            if (info == null) return;
            // A null URL becomes an empty string, so the open and update calls never receive null.
            var url = info.URL ?? "";
            if (info.InfoType == Privotec.Core.InfoType.NewsListGeGuYanBao)
            {
                BrowserCommand.OpenUrl(url);
            }
            else
            {
                // A closed or hidden browser counts as gone, so a new one is created and the
                // page-switch callback must be attached again.
                if (NewsBrowser == null || !NewsBrowser.IsEffectivelyVisible)
                {
                    NewsBrowser = BrowserCommand.OpenUrlInCef(url, ApiObject);
                    NewsBrowser.cefSwitchPageHandler = SwitchPageHandler;
                }
                else
                {
                    var window = Avalonia.Controls.TopLevel.GetTopLevel(NewsBrowser) as PrivotecWindow;
                    // Only a minimised window is restored and activated; a window hidden behind
                    // others just gets its URL updated.
                    if (window != null && window.WindowState == Avalonia.Controls.WindowState.Minimized)
                    {
                        window.WindowState = Avalonia.Controls.WindowState.Normal;
                        window.Activate();
                    }
                    BrowserCommand.UpdateUrlInCef(NewsBrowser!, url);
                }
            }
        }
        /// <summary>
        /// The browser page calls this with a code, which is passed on to SwitchCodeCommand if one
        /// is bound.
        /// </summary>
        private void SwitchPageHandler(string commandCode)
        {
            SwitchCodeCommand?.Execute(commandCode);
        }
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                AvaloniaXamlLoader.Load(this);
            }
        }
    }
}
