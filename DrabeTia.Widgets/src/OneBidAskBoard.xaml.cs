/*
 * A bid/ask board control that pulls its security and three commands from its data context by
 * one-way bindings. Its market-change and refresh overrides simply forward to those bound
 * commands.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using DrabeTia.UI.Avalonia.Controls;

namespace DrabeTia.Widgets
{
    public class OneBidAskBoard : PrivotecControl
    {
        public OneBidAskBoard()
        {
            InitializeComponent();
            // Each binding resolves its path against the DataContext, so a context lacking a
            // property simply leaves that control property unset.
            this.Bind(PrivotecControl.SecurityProperty, new Binding("Security") { Mode = BindingMode.OneWay });
            this.Bind(PrivotecControl.MarketChangedCommandProperty, new Binding("MarketChangedCommand") { Mode = BindingMode.OneWay });
            this.Bind(PrivotecControl.StartRefreshDataCommandProperty, new Binding("StartRefreshDataCommand"), BindingMode.OneWay);
            this.Bind(PrivotecControl.StopRefreshDataCommandProperty, new Binding("StopRefreshDataCommand"), BindingMode.OneWay);
        }

        /// <summary>
        /// Null-conditional calls make each forwarder a no-op until the matching command has been
        /// bound.
        /// </summary>
        public override void MarketChanged(string market)
        {
            MarketChangedCommand?.Execute(market);
        }

        public override void StartRefreshData()
        {
            StartRefreshDataCommand?.Execute(null);
        }

        public override void StopRefreshData()
        {
            StopRefreshDataCommand?.Execute(null);
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
