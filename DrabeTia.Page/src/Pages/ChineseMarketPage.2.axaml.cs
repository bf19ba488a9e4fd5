/*
 * Builds each market tab's page lazily. When the TabControl's selection changes, the handler maps
 * the selected index to one page type and one view-model binding path. SetTabItemContent then
 * creates that page only if the tab does not already hold a page of that type. The new page's
 * DataContext is bound to a property on its parent's DataContext, so returning to a tab reuses the
 * same page and its state.
 */
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Utilities;
using Avalonia.Controls.Metadata;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using DynamicData;
using DrabeTia.Glue.Model;
using DrabeTia.Page.IndependentComponents;
using DrabeTia.Page.Pages.Detail;
using DrabeTia.Page.Pages.SecondLevelPages;
using DrabeTia.Page.Util;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.DataTemplates;
using DrabeTia.UI.Avalonia.Extensions;
using DrabeTia.UI.Avalonia.SubPage;
using DrabeTia.UI.Avalonia.Tools;
using DrabeTia.Util;
using DrabeTia.Util.Assist;
using DrabeTia.Util.Controller;
using DrabeTia.Util.Helpers;
using DrabeTia.Util.Task;
using DrabeTia.Util.Util;
using DrabeTia.Util.ViewModels;
using DrabeTia.Widgets.Controls;
using Newtonsoft.Json;

namespace DrabeTia.Page.Pages
{
    public class ChineseMarketPage : PrivotecControl
    {
        public ChineseMarketPage()
        {
            this.InitializeComponent();
        }
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
        public override void StartRefreshData()
        {
        }
        /// <summary>
        /// Runs on every selection change; only TabItem selections at indices 0 to 6 receive
        /// content, and any other index leaves the tab untouched.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tabControl = sender as TabControl;
            if (tabControl != null)
            {
                // SelectedItem is null when nothing is selected, and items that are not TabItem
                // controls fail the cast, so both cases return here.
                var tabItem = tabControl.SelectedItem as TabItem;
                if (tabItem != null)
                {
                    // Tab order in the markup must match these cases; for example, index 2
                    // receives a ShszPlatePage whatever that tab's header says.
                    var index = tabControl.SelectedIndex;
                    switch (index)
                    {
                        case 0:
                            SetTabItemContent<HsPanoramaPage>(tabItem, new Binding("$parent.DataContext.HsPanoramaPageViewModel"));
                            break;
                        case 1:
                            SetTabItemContent<AllAStockPage>(tabItem, new Binding("$parent.DataContext.AllAStockPageViewModel"));
                            break;
                        case 2:
                            SetTabItemContent<ShszPlatePage>(tabItem, new Binding("$parent.DataContext.ShszPlatePageViewModel"));
                            break;
                        case 3:
                            SetTabItemContent<AllBStockPage>(tabItem, new Binding("$parent.DataContext.AllBStockPageViewModel"));
                            break;
                        case 4:
                            SetTabItemContent<ETFFundPage>(tabItem, new Binding("$parent.DataContext.ETFFundPageViewModel"));
                            break;
                        case 5:
                            SetTabItemContent<BondsPage>(tabItem, new Binding("$parent.DataContext.BondsPageViewModel"));
                            break;
                        case 6:
                            SetTabItemContent<ReitsPage>(tabItem, new Binding("$parent.DataContext.ReitsPageViewModel"));
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        private T SetTabItemContent<T>(TabItem tabItem, Binding dataContextBinding) where T : StyledElement, new()
        {
            // With no tab there is nothing to fill, and default(T) here is null because T is a
            // class.
            if (tabItem == null)
                return default(T);
            // The type check limits creation to once per tab: the first selection of index 2
            // creates and binds a ShszPlatePage, and later selections find that page already in
            // Content and return it without binding it again.
            if (!(tabItem.Content is T))
            {
                var page = new T();
                // A binding rather than a one-off value, so the page follows later DataContext
                // changes above it.
                page.Bind(StyledElement.DataContextProperty, dataContextBinding);
                tabItem.Content = page;
                return page;
            }
            return tabItem.Content as T;
        }
    }
}
