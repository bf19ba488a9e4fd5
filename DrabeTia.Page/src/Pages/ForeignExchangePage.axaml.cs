/*
 * Hosts the rate-type tabs and the security grid, and turns tab changes into calls of a command
 * bound from the data context. A change comes either from a user click, caught as a Click event
 * bubbling up to the tab bar, or from SwithSubTab, which also sets which tab is checked. Both
 * paths execute BlockRequestChanged with the tab's Market, then log an action marked as a
 * left-button press or as no mouse input.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Styling;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Privotec.Core;
using DrabeTia.UI.Avalonia.Controls;
using Privotec.Cbas;

namespace DrabeTia.Page.Pages
{
    public partial class ForeignExchangePage : PrivotecControl
    {
        public ForeignExchangePage()
        {
            // Must run first so the named bar and grid fields exist before they are used.
            InitializeComponent();
            ForeignExchangeSecurityDataGrid?.SetTableFocus();
            // One handler on the bar receives the clicks of every tag inside it.
            ThridPrivotecBar.AddHandler(Button.ClickEvent, BlockTagClickHandler);
            // This one-way binding pulls BlockRequestChangedCommand from the data context into the
            // command property that both switch paths execute.
            this.Bind(BlockRequestChangedProperty, new Avalonia.Data.Binding("BlockRequestChangedCommand", Avalonia.Data.BindingMode.OneWay));
        }
        public override void StartRefreshData()
        {
            ForeignExchangeSecurityDataGrid?.SetTableFocus();
        }
        public override void StopRefreshData()
        {
        }

        public static readonly StyledProperty<System.Windows.Input.ICommand> BlockRequestChangedProperty =
            StyledProperty<System.Windows.Input.ICommand>.Register<ForeignExchangePage, System.Windows.Input.ICommand>(nameof(BlockRequestChanged));

        public System.Windows.Input.ICommand BlockRequestChanged
        {
            get { return GetValue(BlockRequestChangedProperty); }
            set { SetValue(BlockRequestChangedProperty, value); }
        }

        // Block切换
        private void BlockTagClickHandler(object? sender, RoutedEventArgs args)
        {
            // Clicks whose source is not a tag holding a Market in Tag are ignored.
            var tag = args.Source as PrivotecTag;
            if (tag != null && tag.Tag is Market block)
            {
                BlockRequestChanged?.Execute(block);
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey,
                    CbasMouseInput.LeftButtonDown,
                    new string[] { $"外汇[{block}]" });
            }
        }
        public override void SwithSubTab(object param)
        {
            if (param is Market block)
            {
                foreach (var item in ThridPrivotecBar.Children)
                {
                    if (item is PrivotecTag tag)
                    {
                        var button = tag.Tag as Market;
                        // Only the matching tag ends up checked; every other tag, including one
                        // without a Market, is cleared.
                        if (button != null && button == block)
                        {
                            tag.IsChecked = true;
                        }
                        else
                        {
                            tag.IsChecked = false;
                        }
                    }
                }
                BlockRequestChanged?.Execute(block);
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey,
                    CbasMouseInput.NoneMouse,
                    new string[] { $"外汇[{block}]" });
            }
        }
    }
}
