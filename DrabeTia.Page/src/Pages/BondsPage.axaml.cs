/*
 * Hosts the bonds page: a block selector above two security grids, only one of which is visible at
 * a time. Choosing a block, either in the selector or through SwithSubTab, runs one handler. That
 * handler passes the block to the bound BlockChanged command, shows the KeZhuan grid for
 * Blocks.kezhuan_bonds or the general grid for any other block, and sends a show record.
 * StartRefreshData only moves focus to the grid that matches the current block.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using DrabeTia.UI.Avalonia.Controls;
using Avalonia;
using DrabeTia.Widgets;
using DrabeTia.Resources;
using Privotec.Core;
using DrabeTia.Util;
using Privotec.Cbas;
using DrabeTia.Glue;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Data;
using CefNet;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using Avalonia.Layout;
using System.Windows.Input;

namespace DrabeTia.Page.Pages
{
    /// <summary>
    /// 债券
    /// </summary>
    public partial class BondsPage : PrivotecControl
    {
        private readonly ThridBlockWidget _bondsThridBlockWidget = null;
        private readonly SecurityGridWidget _keZhuanBondsSecurityGridWidget = null;
        private readonly SecurityGridWidget _bondsSecurityDataGridWidget = null;

        public static readonly StyledProperty<ICommand> BlockChangedProperty =
            AvaloniaProperty.Register<BondsPage, ICommand>(nameof(BlockChanged), defaultBindingMode: BindingMode.OneWay);

        public ICommand BlockChanged
        {
            get => GetValue(BlockChangedProperty);
            set => SetValue(BlockChangedProperty, value);
        }

        public BondsPage()
        {
            this.InitializeComponent();
            // These names must match the x:Name values in BondsPage.axaml. A mismatch leaves the
            // field null, and the event subscription below then throws.
            _bondsThridBlockWidget = this.FindControl<ThridBlockWidget>("BondsThridBlockWidget");
            _keZhuanBondsSecurityGridWidget = this.FindControl<SecurityGridWidget>("KeZhuanBondsSecurityDataGrid");
            _bondsSecurityDataGridWidget = this.FindControl<SecurityGridWidget>("BondsSecurityDataGrid");

            // Binds BlockChanged to BlockChangedCommand on the DataContext, so the command follows
            // whichever view model is set.
            this.Bind(BlockChangedProperty, new Binding("BlockChangedCommand", BindingMode.OneWay));
            _bondsThridBlockWidget.BlockChanged += _bondsThridBlockWidget_BlockChanged;
        }

        public override void StartRefreshData()
        {
            if (_bondsThridBlockWidget != null && _bondsThridBlockWidget.SelectedBlock != null)
            {
                // With no selected block, nothing gets focus. Any block other than
                // Blocks.kezhuan_bonds focuses the general grid.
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

        public override void StopRefreshData()
        {
        }

        public override void SwithSubTab(object param)
        {
            if (param != null && param is Block block && _bondsThridBlockWidget is not null)
            {
                _bondsThridBlockWidget.SelectedBlock = block;
                // The handler is called directly with a null sender, so the command, grid
                // visibility and show record all follow the requested block.
                _bondsThridBlockWidget_BlockChanged(null, block);
            }
        }

        private void _bondsThridBlockWidget_BlockChanged(object sender, Block e)
        {
            this.BlockChanged?.Execute(e);

            // Exactly one grid is visible after this branch. This matches the starting state in
            // the markup, where the KeZhuan grid is shown.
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

            PrivotecCbas.Current.SendShow("债券", e.name, "打开");
        }
    }
}
