/*
 * Hosts four market tabs and gives each tab its view only when that tab is first selected, binding
 * the view to the matching child view model of the shared ChinesePageViewModel. A selection change
 * from the user goes through TabControl_SelectionChanged, and a key from SwithSubTab goes through
 * GetTabItemByKey; both then reach ChangeTabItem, which creates the view if needed and selects the
 * tab. SwithSubTab then forwards the same key to the selected view so that it can switch its own
 * sub-tab.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Pages.SecondLevelPages;
using DrabeTia.Page.ViewModels;
using DrabeTia.UI.Avalonia.Controls;
using Privotec.Core.Protocols;

namespace DrabeTia.Page.Pages
{
    /// <summary>
    /// 中国市场 页面
    /// </summary>
    public class ChineseMarketPage : PrivotecControl
    {
        #region 属性
        /// <summary>
        /// Set by InitializeComponent through a name-scope lookup, so it is null if no element
        /// named MainTabControl exists, which is why every use is null-checked.
        /// </summary>
        internal TabControl MainTabControl;
        #endregion

        #region 构造
        /// <summary>
        /// 构造函数
        /// </summary>
        public ChineseMarketPage()
        {
            // Must run first, because it loads the XAML and fills MainTabControl, and the
            // tab-switching methods depend on that field.
            this.InitializeComponent();
        }
        #endregion

        #region 公开方法
        /// <summary>
        /// 启动刷新
        /// </summary>
        public override void StartRefreshData()
        {

        }
        #endregion

        #region 事件处理
        /// <summary>
        /// Select Second TabControl
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores selection changes that leave no TabItem selected, such as when the selection
            // is cleared.
            if (sender is TabControl control &&
                control.SelectedItem is TabItem selectedTabItem)
            {
                this.ChangeTabItem(selectedTabItem);
            }
        }

        private void ChangeTabItem(TabItem selectedTabItem)
        {
            if (selectedTabItem != null)
            {
                if (selectedTabItem.Tag is string tabKey)
                {
                    // The tag strings in the XAML must match these class names exactly, or the tab
                    // falls to the default case and stays without content.
                    switch (tabKey)
                    {
                        case nameof(HsPanoramaPage):
                            this.SetTabItemContent<HsPanoramaPage>(selectedTabItem, MainController.Instance.MainViewModel.ChinesePageViewModel.HsPanoramaPageViewModel);
                            break;
                        case nameof(AllAStockPage):
                            this.SetTabItemContent<AllAStockPage>(selectedTabItem, MainController.Instance.MainViewModel.ChinesePageViewModel.AllAStockPageViewModel);
                            break;
                        case nameof(ShszPlatePage):
                            this.SetTabItemContent<ShszPlatePage>(selectedTabItem, MainController.Instance.MainViewModel.ChinesePageViewModel.ShszPlatePageViewModel);
                            break;
                        case nameof(AllBStockPage):
                            this.SetTabItemContent<AllBStockPage>(selectedTabItem, MainController.Instance.MainViewModel.ChinesePageViewModel?.AllBStockPageViewModel);
                            break;
                        default:
                            Logger.Error($"ChineseMarketPage:TabControl_SelectionChanged: Invaild Type {selectedTabItem.Tag}",true);
                            break;
                    }
                }
                else
                {
                    Logger.Error($"ChineseMarketPage:TabControl_SelectionChanged: Invaild Type {selectedTabItem.Tag}",true);
                }
                // When this is reached from SwithSubTab, this line moves the selection, which
                // raises SelectionChanged and calls ChangeTabItem again. On that second pass the
                // view already exists, so nothing new is created.
                if (this.MainTabControl != null)
                {
                    this.MainTabControl.SelectedItem = selectedTabItem;
                }
            }
        }

        /// <summary>
        /// Returns the tab's view, creating it only once, and returns default when the tab is null.
        /// </summary>
        private T SetTabItemContent<T>(TabItem tabItem, ViewModelBase viewModel)
            where T : StyledElement, new()
        {
            if (tabItem == null)
            {
                return default(T);
            }
            else
            {
                // The view model is assigned only when the view is created. If the tab already
                // holds a T, that view and its DataContext are kept. Content of any other type is
                // replaced.
                if (!(tabItem.Content is T))
                {
                    T page = new T();
                    page.DataContext = viewModel;
                    tabItem.Content = page;
                    return page;
                }
                else
                {
                    return tabItem.Content as T;
                }
            }
        }

        /// <summary>
        /// Finds a tab by comparing each container's Tag with the key and returns the first match,
        /// or null if the key is empty or nothing matches.
        /// </summary>
        private TabItem GetTabItemByKey(string strKey)
        {
            if (!string.IsNullOrEmpty(strKey) && this.MainTabControl != null)
            {
                for (int i = 0; i < this.MainTabControl.ItemCount; i++)
                {
                    Control item = this.MainTabControl.ContainerFromIndex(i);
                    if (item is TabItem tabItem && tabItem != null)
                    {
                        if (tabItem.Tag.Equals(strKey))
                        {
                            return tabItem;
                        }
                    }
                }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// 切换子页面
        /// </summary>
        /// <param name="param"></param>
        public override void SwithSubTab(object param)
        {
            if (param != null && param is string str)
            {
                // For example, "AllAStockPage-Detail" gives args[0] = "AllAStockPage", which
                // selects the second tab. A key with no dash gives a one-element array holding the
                // whole string.
                string[] args = str.Split("-");
                if (args.Length > 0)
                {
                    if (!string.IsNullOrEmpty(args[0]))
                    {
                        TabItem selectedTab = this.GetTabItemByKey(args[0]);
                        if (selectedTab != null)
                        {
                            this.ChangeTabItem(selectedTab);
                            if (selectedTab.Content != null && selectedTab.Content is PrivotecControl privotecControl)
                            {
                                // Passes the whole original string, not just the part after the
                                // first dash, so the child view parses the full key itself.
                                privotecControl.SwithSubTab(param);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        /// <param name="loadXaml"></param>
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                AvaloniaXamlLoader.Load(this);
            }
            this.MainTabControl = this.FindNameScope()?.Find<TabControl>("MainTabControl");
        }
    }
}
