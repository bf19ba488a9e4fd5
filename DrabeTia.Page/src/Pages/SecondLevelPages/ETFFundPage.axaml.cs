/*
 * A page that loads its layout from XAML, finds a block selector and a security grid in it, and
 * passes each block picked in the selector to a command bound from the data context, then reports
 * the pick through PrivotecCbas. Starting refresh only focuses the grid, and stopping does
 * nothing.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Markup.Xaml;

using Privotec.Core;
using Privotec.Cbas;

using System.Windows.Input;

using DrabeTia.Widgets;
using DrabeTia.UI.Avalonia.Controls;

namespace DrabeTia.Page.Pages.SecondLevelPages
{
    public class ETFFundPage : PrivotecControl
    {
        private readonly ThridBlockWidget _jalsavanFundThridBlockWidget;
        private readonly SecurityGridWidget _jalsavanFundSecurityDataGrid;

        public static readonly StyledProperty<ICommand?> BlockChangedProperty =
            AvaloniaProperty.Register<ETFFundPage, ICommand?>(nameof(BlockChanged));

        public ICommand? BlockChanged
        {
            get => GetValue(BlockChangedProperty);
            set => SetValue(BlockChangedProperty, value);
        }

        public ETFFundPage()
        {
            // Loading the XAML must come first, because FindControl below looks up names in the
            // loaded tree.
            InitializeComponent();
            #region 获取控件
            _jalsavanFundThridBlockWidget = this.FindControl<ThridBlockWidget>("JalsavanFundThridBlockWidget");
            _jalsavanFundSecurityDataGrid = this.FindControl<SecurityGridWidget>("JalsavanFundSecurityDataGrid");
            #endregion
            // This one-way binding takes BlockChangedCommand from the data context into
            // BlockChanged, so the command follows data context changes.
            this.Bind(BlockChangedProperty, new Binding("BlockChangedCommand", BindingMode.OneWay));
            _jalsavanFundThridBlockWidget.BlockChanged += JalsavanFundThridBlockWidget_BlockChanged;
        }

        public override void StartRefreshData()
        {
            _jalsavanFundSecurityDataGrid.SetTableFocus();
        }

        public override void StopRefreshData()
        {
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        private void JalsavanFundThridBlockWidget_BlockChanged(object? sender, Block e)
        {
            // With no command bound, the call is skipped, but the send below still runs.
            BlockChanged?.Execute(e);
            PrivotecCbas.Current.SendShow("沪深京", "场内基金", e.name, "打开");
        }
    }
}
