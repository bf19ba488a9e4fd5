/*
 * Builds a page that holds a block selector, a filter box and a security grid, and connects them
 * to the DataContext through bindings. When the user picks a block, the page passes it to the
 * bound BlockChangedCommand and sends a show event through PrivotecCbas.Current. The DataContext
 * can also push a block back to the page by calling the SetBlockNotify delegate, which sets the
 * selector's SelectedBlock. Clicks on the filter box only send action events. StartRefreshData
 * just gives the grid focus.
 */
using System;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;
using Privotec.Cbas;
using Privotec.Core;
using DrabeTia.Widgets;

namespace DrabeTia.Page.Pages.SecondLevelPages
{
    public class AllAStockPage : PrivotecControl
    {
        private readonly ThridBlockWidget _thridBlockWidget;
        private readonly FilterBoxContent _filterBox;
        private readonly SecurityGridWidget _securityDataGrid;

        public static readonly StyledProperty<ICommand> BlockChangedProperty = AvaloniaProperty.Register<AllAStockPage, ICommand>(nameof(BlockChanged));

        /// <summary>
        /// Private property that holds a delegate to SetBlockHandle; a OneWayToSource binding
        /// writes it into the DataContext's SetBlockNotify.
        /// </summary>
        private static readonly StyledProperty<Action<Block>> SetBlockProperty = AvaloniaProperty.Register<AllAStockPage, Action<Block>>("SetBlock", null);

        public ICommand BlockChanged
        {
            get { return GetValue(BlockChangedProperty); }
            set { SetValue(BlockChangedProperty, value); }
        }
        public AllAStockPage()
        {
            // Must run before the FindControl calls, because the named controls exist only once
            // the XAML is loaded.
            InitializeComponent();
            _thridBlockWidget = this.FindControl<ThridBlockWidget>("AllAThridBlockWidget");
            _filterBox = this.FindControl<FilterBoxContent>("FilterBox");
            _securityDataGrid = this.FindControl<SecurityGridWidget>("AllASecurityDataGrid");
            _filterBox.SpecialWindowTitle = "报价表过滤（仅应用于\"全部A股\"页面）";
            // Set before the OneWayToSource binding below, so that the binding has a delegate to
            // write to the source.
            SetValue(SetBlockProperty, new Action<Block>(SetBlockHandle));
            // OneWay: the DataContext's BlockChangedCommand flows into BlockChanged, and nothing
            // is written back.
            this.Bind(BlockChangedProperty, new Binding("BlockChangedCommand", BindingMode.OneWay));
            this.Bind(SetBlockProperty, new Binding("SetBlockNotify", BindingMode.OneWayToSource));
            _thridBlockWidget.BlockChanged += ThridBlockWidget_BlockChanged;
            _filterBox.FilterItemClick += FilterBox_FilterItemClick;
            _filterBox.MenuClick += FilterBox_MenuClick;
        }
        public override void StartRefreshData()
        {
            _securityDataGrid.SetTableFocus();
        }
        public override void StopRefreshData() { }
        public void SetBlockHandle(Block block)
        {
            _thridBlockWidget.SelectedBlock = block;
        }
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
        private void ThridBlockWidget_BlockChanged(object sender, Block e)
        {
            // With no DataContext or no command, only the show event below is sent.
            BlockChanged?.Execute(e);
            PrivotecCbas.Current.SendShow("沪深京", "全部A股", e.name, "打开");
        }
        private void FilterBox_FilterItemClick()
        {
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Left_value = CbasUserInput.Enabled }, "沪深", "全部A股", "全部A股", "菜单", "报价表过滤");
        }
        private void FilterBox_MenuClick()
        {
            // Same call as for a filter item click, but without the trailing filter argument.
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Left_value = CbasUserInput.Enabled }, "沪深", "全部A股", "全部A股", "菜单");
        }
    }
}
