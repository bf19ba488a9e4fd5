/*
 * Shows a category bar above a securities grid and passes each chosen category to the view model.
 * A choice made by the user or through SwithSubTab reaches the command bound to
 * BlockChangedCommand and records a page-open analytics event. The grid takes keyboard focus
 * whenever refreshing starts, and StopRefreshData does nothing.
 */
using Avalonia;
using Avalonia.Controls;
using CefNet;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Common;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util;
using DrabeTia.Widgets;
using System.Windows.Input;

namespace DrabeTia.Page.Pages
{
    public partial class ReitsPage : PrivotecControl
    {
        /// <summary>
        /// Receives each selected Block; it stays null until the data context supplies
        /// BlockChangedCommand.
        /// </summary>
        public static readonly StyledProperty<ICommand> BlockChangedProperty =
         AvaloniaProperty.Register<ReitsPage, ICommand>(nameof(BlockChanged));

        public ICommand BlockChanged
        {
            get { return GetValue(BlockChangedProperty); }
            set { SetValue(BlockChangedProperty, value); }
        }
        private readonly ThridBlockWidget _reitsThridBlockWidget;
        private readonly SecurityGridWidget _reitsSecurityGridWidget;

        public ReitsPage()
        {
            this.InitializeComponent();
            // Lookup names must match the x:Name values in ReitsPage.axaml; FindControl returns
            // null on a mismatch, and the subscription below would then throw.
            _reitsThridBlockWidget = this.FindControl<ThridBlockWidget>("ReitsThridBlockWidget")!;
            _reitsSecurityGridWidget = this.FindControl<SecurityGridWidget>("ReitsSecurityDataGrid")!;
            // One-way, so the page reads the command from its data context and never writes it
            // back.
            this.Bind(BlockChangedProperty, new Avalonia.Data.Binding("BlockChangedCommand") { Mode = Avalonia.Data.BindingMode.OneWay });
            _reitsThridBlockWidget.BlockChanged += ThridBlockWidget_BlockChanged;
        }
        public override void StartRefreshData()
        {
            _reitsSecurityGridWidget?.SetTableFocus();
        }
        public override void StopRefreshData()
        {

        }
        public override void SwithSubTab(object param)
        {
            // The handler is called directly after setting SelectedBlock, so the command and
            // analytics run on programmatic switches too; any param that is not a Block is
            // ignored.
            if (param != null && param is Block block && _reitsThridBlockWidget != null)
            {
                _reitsThridBlockWidget.SelectedBlock = block;
                ThridBlockWidget_BlockChanged(null, block);
            }
        }
        private void ThridBlockWidget_BlockChanged(object? sender, Block e)
        {
            // With no command bound, only the analytics event below is sent.
            BlockChanged?.Execute(e);
            // The event path is page name, category name, then a fixed action label.
            PrivotecCbas.Current.SendShow(new string[] { "REITs", e.name, "打开" });
        }
    }
}
