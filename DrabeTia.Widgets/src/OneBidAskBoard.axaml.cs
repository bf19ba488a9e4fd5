/*
 * Links the board to its view model: the constructor binds Security and three commands from the
 * DataContext, and the market and refresh overrides run those commands.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Glue;
using Privotec.Core.Common;
using Avalonia.Data;

namespace DrabeTia.Widgets
{
    /// <summary>
    /// 双向盘
    /// </summary>
    public partial class OneBidAskBoard : PrivotecControl
    {
        public OneBidAskBoard()
        {
            InitializeComponent();
            // Paths resolve against the DataContext, so these values follow whichever view model
            // is set.
            this.Bind(SecurityProperty, new Binding("Security",BindingMode.OneWay));
            this.Bind(MarketChangedCommandProperty, new Binding("MarketChangedCommand",BindingMode.OneWay));
            this.Bind(StartRefreshDataCommandProperty, new Binding("StartRefreshDataCommand"), BindingMode.OneWay);
            this.Bind(StopRefreshDataCommandProperty, new Binding("StopRefreshDataCommand"), BindingMode.OneWay);

        }
        /// <summary>
        /// Does nothing while the command is unbound (null); the market string becomes the command
        /// parameter.
        /// </summary>
        public override void MarketChanged(string market)
        {
            MarketChangedCommand?.Execute(market);
        }

        /// <summary>
        /// The command receives null as its parameter.
        /// </summary>
        public override void StartRefreshData()
        {
            StartRefreshDataCommand?.Execute(null);
        }
        public override void StopRefreshData()
        {
            StopRefreshDataCommand?.Execute(null);
        }
    }
}
