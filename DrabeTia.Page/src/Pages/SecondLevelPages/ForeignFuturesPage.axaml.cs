/*
 * The foreign futures page (境外交易所): a click on an exchange tag hands its Block to the view
 * model's BlockRequestBlockChangedCommand and is reported to PrivotecCbas, as on the night session
 * page.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using DrabeTia.Page.ViewModels;
using DrabeTia.UI.Avalonia.Controls;
using Privotec.Cbas;
using Privotec.Core;

namespace DrabeTia.Page.Pages.SecondLevelPages;

public partial class ForeignFuturesPage : UserControl
{
    public ForeignFuturesPage()
    {
        InitializeComponent();
        BlockDataGrid?.SetTableFocus();
        ThridPrivotecBar.AddHandler(Button.ClickEvent, BlockTagClickHandler);
    }

    private void BlockTagClickHandler(object sender, RoutedEventArgs args)
    {
        if (args.Source is PrivotecTag tag && tag.Tag is Block block)
        {
            (DataContext as ForeignFuturesPageViewModel)?.BlockRequestBlockChangedCommand?.Execute(block).Subscribe();
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new[] { "期货_境外交易所." + block.name });
        }
    }
}
