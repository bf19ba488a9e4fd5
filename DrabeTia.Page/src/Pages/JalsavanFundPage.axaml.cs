/*
 * Pairs a category selector with a securities grid and passes each chosen block to the data
 * context's BlockChangedCommand, logging the choice. The selector's BlockChanged event and
 * SwithSubTab both end in the same handler. StartRefreshData only returns keyboard focus to the
 * grid.
 */
using Avalonia;
using Avalonia.Data;
using Privotec.Cbas;
using Privotec.Core;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Widgets;
using ReactiveUI;
using System.Windows.Input; 
using Avalonia.Controls;

namespace DrabeTia.Page.Pages;

public partial class ETFFundPage : PrivotecControl
{
    private readonly ThridBlockWidget _jalsavanFundThridBlockWidget;

    private readonly SecurityGridWidget _jalsavanFundSecurityDataGrid;
    public ETFFundPage()
    {
        this.InitializeComponent();

        _jalsavanFundThridBlockWidget = this.FindControl<ThridBlockWidget>("JalsavanFundThridBlockWidget");
        _jalsavanFundSecurityDataGrid = this.FindControl<SecurityGridWidget>("JalsavanFundSecurityDataGrid");

        // The path is resolved against DataContext; if it has no BlockChangedCommand, BlockChanged
        // stays null and the handler only logs.
        this.Bind(BlockChangedProperty, new Binding("BlockChangedCommand", BindingMode.OneWay));

        _jalsavanFundThridBlockWidget.BlockChanged += JalsavanFundThridBlockWidget_BlockChanged;
    }


    public override void StartRefreshData()
    {
        _jalsavanFundSecurityDataGrid?.SetTableFocus();
    }

    public override void StopRefreshData()
    {
    }

    public static readonly StyledProperty<ICommand> BlockChangedProperty = AvaloniaProperty.Register<ETFFundPage, ICommand>(nameof(BlockChanged));

    public ICommand BlockChanged
    {
        get => GetValue(BlockChangedProperty);
        set => SetValue(BlockChangedProperty, value);
    }

    /// <summary>
    /// Ignores anything that is not a Block. It sets the selector and then calls the handler
    /// directly, so the command runs and the choice is logged.
    /// </summary>
    public override void SwithSubTab(object param)
    {
        if (param != null && param is Block block && _jalsavanFundThridBlockWidget != null)
        {
            _jalsavanFundThridBlockWidget.SelectedBlock = block;
            JalsavanFundThridBlockWidget_BlockChanged(null, block);
        }
    }

    private void JalsavanFundThridBlockWidget_BlockChanged(object? sender, Block e)
    {
        BlockChanged?.Execute(e);

        PrivotecCbas.Current.SendShow("场内基金", e.name, "打开");
    }
}
