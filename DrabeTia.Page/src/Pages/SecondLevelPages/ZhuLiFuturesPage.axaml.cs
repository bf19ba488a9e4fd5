/*
 * Shows one securities grid bound to the parent DataContext's grid view model and gives it
 * keyboard focus on construction.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia;
using Privotec.Core;

namespace DrabeTia.Page.Pages.SecondLevelPages
{
    public partial class ZhuLiFuturesPage : UserControl { // 统计主力 实现 ZhuLiFuturesPage.axaml 的交互逻辑

        public ZhuLiFuturesPage() {
            InitializeComponent();
            BlockDataGrid?.SetTableFocus();
        }
    }
}
