/*
 * Hosts the all-B-share page, a reduced form of the A-share page. It finds the block selector and
 * security grid from markup, binds BlockChanged to the view model's BlockChangedCommand, and
 * forwards each block choice from the selector to that command and to a SendShow report. It has no
 * filter box, no SetBlock delegate and no sub-tab switching.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Privotec.Cbas;
using Privotec.Core;
using DrabeTia.Page.ViewModels;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util;
using DrabeTia.Widgets;
using Newtonsoft.Json.Linq;
using ReactiveUI;
using System.Windows.Input;

namespace DrabeTia.Page.Pages.SecondLevelPages
{
    public partial class AllBStockPage : PrivotecControl
    {
        ThridBlockWidget? _allBThridBlockWidget;
        SecurityGridWidget? _allBSecurityDataGrid;

        //板块改变属性
        public static readonly StyledProperty<ICommand> BlockChangedProperty =
        AvaloniaProperty.Register<AllAStockPage, ICommand>(
            nameof(BlockChanged));
        /// <summary>
        /// 板块改变命令
        /// </summary>
        public ICommand BlockChanged
        {
            get => GetValue(BlockChangedProperty);
            set => SetValue(BlockChangedProperty, value);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public AllBStockPage()
        {
            // Markup must be loaded before the lookups, and the selector lookup must succeed
            // before the event subscription below.
            InitializeComponent();
            _allBThridBlockWidget = this.FindControl<ThridBlockWidget>("AllBThridBlockWidget");
            _allBSecurityDataGrid = this.FindControl<SecurityGridWidget>("AllBSecurityDataGrid");
            //初始化改变属性绑定
            this.Bind(BlockChangedProperty, new Binding("BlockChangedCommand"));
            //初始化委托
            _allBThridBlockWidget.BlockChanged += ThridBlockWidget_BlockChanged;
        }

        public override void StartRefreshData()
        {
            // Starting refresh only focuses the grid, and StopRefreshData does nothing.
            _allBSecurityDataGrid?.SetTableFocus();
        }

        /// <summary>
        /// 重定义停止刷新
        /// </summary>
        public override void StopRefreshData()
        {
        }

        /// <summary>
        /// 板块改变方法
        /// </summary>
        /// <param name="sender">委托方</param>
        /// <param name="e">数据</param>
        private void ThridBlockWidget_BlockChanged(object sender, Block e)
        {
            // Runs the view model command with the new block first, then reports the show path
            // with the block's name in third position.
            BlockChanged?.Execute(e);
            PrivotecCbas.Current.SendShow(new string[] { "沪深京", Language.全部B股, e.name, "打开" });
        }

       
    }
}
