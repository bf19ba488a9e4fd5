/*
 * Simpler form of AllAStockPage, with no filter box and no SetBlock path back from the
 * DataContext. A block picked in the selector is passed to the bound BlockChangedCommand and
 * reported with SendShow. StartRefreshData focuses the grid.
 */
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using DrabeTia.UI.Avalonia.Controls;
using Privotec.Cbas;
using Privotec.Core;
using DrabeTia.Widgets;

namespace DrabeTia.Page.Pages.SecondLevelPages
{
    public class AllBStockPage : PrivotecControl
    {
        private readonly ThridBlockWidget _allBThridBlockWidget;
        private readonly SecurityGridWidget _allBSecurityDataGrid;

        public static readonly StyledProperty<ICommand> BlockChangedProperty = AvaloniaProperty.Register<AllBStockPage, ICommand>(nameof(BlockChanged));
        public ICommand BlockChanged
        {
            get { return GetValue(BlockChangedProperty); }
            set { SetValue(BlockChangedProperty, value); }
        }
        public AllBStockPage()
        {
            InitializeComponent();
            _allBThridBlockWidget = this.FindControl<ThridBlockWidget>("AllBThridBlockWidget");
            _allBSecurityDataGrid = this.FindControl<SecurityGridWidget>("AllBSecurityDataGrid");
            // OneWay binding: the page reads the DataContext's BlockChangedCommand and never
            // writes it back.
            this.Bind(BlockChangedProperty, new Avalonia.Data.Binding("BlockChangedCommand", Avalonia.Data.BindingMode.OneWay));
            _allBThridBlockWidget.BlockChanged += ThridBlockWidget_BlockChanged;
        }
        public override void StartRefreshData()
        {
            // Only moves focus; no data is loaded here.
            _allBSecurityDataGrid.SetTableFocus();
        }
        public override void StopRefreshData() { }
        private void ThridBlockWidget_BlockChanged(object sender, Block e)
        {
            // A null command is skipped, but the show event is still sent.
            BlockChanged?.Execute(e);
            PrivotecCbas.Current.SendShow("沪深京", "全部B股", e.name, "打开");
        }
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
