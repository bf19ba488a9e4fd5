/*
 * Switches between two security grids according to the block chosen in the selector.
 * Blocks.kezhuan_bonds shows the KeZhuanBonds grid, and any other block shows the general bonds
 * grid. Every change is also passed to the bound BlockChangedCommand and reported via SendShow.
 * StartRefreshData focuses the grid that matches the current selection, using the same test as the
 * change handler. That way the visible grid and the focused grid stay in step.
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
    public class BondsPage : PrivotecControl
    {
        private readonly ThridBlockWidget _bondsThridBlockWidget;
        private readonly SecurityGridWidget _keZhuanBondsSecurityGridWidget;
        private readonly SecurityGridWidget _bondsSecurityDataGridWidget;

        public static readonly StyledProperty<ICommand> BlockChangedProperty = AvaloniaProperty.Register<BondsPage, ICommand>(nameof(BlockChanged));
        public ICommand BlockChanged
        {
            get { return GetValue(BlockChangedProperty); }
            set { SetValue(BlockChangedProperty, value); }
        }
        public BondsPage()
        {
            InitializeComponent();
            _bondsThridBlockWidget = this.FindControl<ThridBlockWidget>("BondsThridBlockWidget");
            _keZhuanBondsSecurityGridWidget = this.FindControl<SecurityGridWidget>("KeZhuanBondsSecurityDataGrid");
            _bondsSecurityDataGridWidget = this.FindControl<SecurityGridWidget>("BondsSecurityDataGrid");

            this.Bind(BlockChangedProperty, new Avalonia.Data.Binding("BlockChangedCommand", Avalonia.Data.BindingMode.OneWay));
            _bondsThridBlockWidget.BlockChanged += BondsThridBlockWidget_BlockChanged;
        }
        public override void StartRefreshData()
        {

            // If no block is selected yet, neither grid gets focus.
            if (_bondsThridBlockWidget != null && _bondsThridBlockWidget.SelectedBlock != null)
            {
                // Uses ==, so this matches only when Block's equality treats the selection as
                // Blocks.kezhuan_bonds.
                if (_bondsThridBlockWidget.SelectedBlock == Blocks.kezhuan_bonds)
                {
                    _keZhuanBondsSecurityGridWidget.SetTableFocus();
                }
                else
                {
                    _bondsSecurityDataGridWidget.SetTableFocus();
                }
            }
        }
        public override void StopRefreshData() { }
        private void BondsThridBlockWidget_BlockChanged(object sender, Block e)
        {
            // The command runs before the grid visibility changes.
            BlockChanged?.Execute(e);

            // Picking kezhuan_bonds shows its grid and hides the general one; any other block
            // reverses this. After each change exactly one grid is visible.
            if (e == Blocks.kezhuan_bonds)
            {
                _keZhuanBondsSecurityGridWidget.IsVisible = true;
                _bondsSecurityDataGridWidget.IsVisible = false;
            }
            else
            {
                _keZhuanBondsSecurityGridWidget.IsVisible = false;
                _bondsSecurityDataGridWidget.IsVisible = true;
            }
            PrivotecCbas.Current.SendShow("沪深京", "债券", e.name, "打开");
        }
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
