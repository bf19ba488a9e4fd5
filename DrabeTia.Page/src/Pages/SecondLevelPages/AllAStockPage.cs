/*
 * Hosts the all-A-share page. The constructor looks up the block selector, filter box and security
 * grid from markup, binds the view model's BlockChangedCommand and SetBlockNotify properties, and
 * subscribes to widget events. Block choices made in the selector flow out through the
 * BlockChanged command and a SendShow report. Block choices from the view model flow in through
 * the SetBlockHandle delegate or through SwithSubTab. Filter and menu clicks only report actions
 * through PrivotecCbas.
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
using System;
using System.Linq;
using System.Windows.Input;

namespace DrabeTia.Page.Pages.SecondLevelPages
{
    public partial class AllAStockPage : PrivotecControl
    {
        /// <summary>
        /// Assigned once in the constructor by FindControl and not reassigned afterwards.
        /// </summary>
        ThridBlockWidget? _thridBlockWidget;
        FilterBoxContent? _filterBox;
        SecurityGridWidget? _securityDataGrid;

        //设置板块属性
        private static readonly StyledProperty<Action<Block>> SetBlockProperty =
        AvaloniaProperty.Register<SecurityGridWidget, Action<Block>>(
       "SetBlock");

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
        public AllAStockPage()
        {
            // Markup must be loaded before the FindControl lookups below. The SetBlock value is
            // then assigned before its OneWayToSource binding, so that the binding hands the
            // SetBlockHandle delegate to the view model's SetBlockNotify.
            InitializeComponent();
            _thridBlockWidget = this.FindControl<ThridBlockWidget>("AllAThridBlockWidget");
            _filterBox = this.FindControl<FilterBoxContent>("FilterBox");
            _securityDataGrid = this.FindControl<SecurityGridWidget>("AllASecurityDataGrid");
            //初始化筛选框小窗口名
            _filterBox.SpecialWindowTitle = Language.全部A股;
            //初始化方法赋值
            SetValue(SetBlockProperty, new Action<Block>(SetBlockHandle));
            //初始化改变属性绑定

            this.Bind(BlockChangedProperty, new Binding("BlockChangedCommand"));

            //初始化设置
            this.Bind(SetBlockProperty, new Binding("SetBlockNotify", BindingMode.OneWayToSource));
            //初始化委托
            _thridBlockWidget.BlockChanged += ThridBlockWidget_BlockChanged;
            // Both filter-box handlers only send a keyboard-style action with no key and a default
            // mouse value, and neither changes page state.
            _filterBox.FilterItemClick += FilterBox_FilterItemClick;
            _filterBox.MenuClick += FilterBox_MenuClick;
        }
        /// <summary>
        /// 重定义启动刷新
        /// </summary>
        public override void StartRefreshData()
        {
            // Starting refresh only gives the grid focus, and StopRefreshData has no matching
            // work.
            _securityDataGrid?.SetTableFocus();
        }

        /// <summary>
        /// 重定义停止刷新
        /// </summary>
        public override void StopRefreshData()
        {
        }
        /// <summary>
        /// 板块方法设置
        /// </summary>
        /// <param name="block">板块</param>
        public void SetBlockHandle(Block block)
        {
            // Reached when the view model invokes the delegate it received through SetBlockNotify,
            // and sets the selector's current block.
            _thridBlockWidget.SelectedBlock = block;
        }
        /// <summary>
        /// 板块改变方法
        /// </summary>
        /// <param name="sender">委托方</param>
        /// <param name="e">数据</param>
        private void ThridBlockWidget_BlockChanged(object sender, Block e)
        {
            // The view model's command runs first, then the SendShow path is sent with the chosen
            // block's name as its third entry.
            BlockChanged?.Execute(e);
            PrivotecCbas.Current.SendShow(new string[] { "沪深京", Language.全部A股, e.name, "打开" });
        }

        /// <summary>
        /// 筛选栏点击委托方法
        /// </summary>
        private void FilterBox_FilterItemClick()
        {
            // This path differs from the one sent by the menu handler only by its extra final
            // entry.
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Left_value = default }, new string[] { "键盘", Language.全部A股, Language.全部A股, "菜单", "市价报价键" });
        }

        /// <summary>
        /// 菜单点击委托方法
        /// </summary>
        private void FilterBox_MenuClick()
        {
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Left_value = default }, new string[] { "键盘", Language.全部A股, Language.全部A股, "菜单" });
        }
        /// <summary>
        /// 设置子节点
        /// </summary>
        /// <param name="param"></param>
        public override void SwithSubTab(object param)
        {
            if (param is string str)
            {
                // Expects text such as "tab-42", which splits into ["tab","42"]. Only the second
                // piece is used, so "tab-42-x" also selects id 42, and text without a dash gives
                // one piece and does nothing.
                string[] keys = str.Split("-");
                if (keys.Length > 1)
                {
                    // An empty id, a missing DataContext or a different view model type leaves the
                    // selection unchanged.
                    if (!String.IsNullOrEmpty(keys[1]) && DataContext != null && DataContext is AllAStockPageViewModel model)
                    {
                        // Matches by comparing the string form of each block id. The first match
                        // wins, and when nothing matches the call is ignored.
                        BlockTagModel? temp = model.MainList.FirstOrDefault(t => t.Block.id.ToString() == keys[1]);
                        if (temp!=null)
                        {
                            // The selection goes through the view model rather than being set on
                            // the widget directly.
                            model.SelectedThridBlock(temp.Block);
                        }
                    }
                }
            }
        }
    }
}
