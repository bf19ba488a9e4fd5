/*
 * Focuses the exchange grid when refreshing starts and records a page-open analytics event each
 * time the category bar reports a change.
 */
using CefNet;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Common;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Widgets;

namespace DrabeTia.Page.Pages
{
    public partial class ShangHaiGoldPage : PrivotecControl
    {
        public ShangHaiGoldPage()
        {
            this.InitializeComponent();
            // The widget is reached through the field generated from its x:Name in
            // ShangHaiGoldPage.axaml.
            ShangHaiGoldThridBlockWidget.BlockChanged += ThridBlockWidget_BlockChanged;
        }

        public override void StartRefreshData()
        {
            SecurityDataGrid?.SetTableFocus();
        }

        public override void StopRefreshData()
        {
        }

        private void ThridBlockWidget_BlockChanged(object? sender, Block e)
        {
            // The chosen Block is ignored; every event reports the fixed exchange category name.
            PrivotecCbas.Current.SendShow(new string[] { "ShangHaiGoldPage", Blocks.shanghai_gold_exchange.name, "打开" });
        }
    }
}
