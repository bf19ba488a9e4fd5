/*
 * Provides a borderless settings dialog for the watch-assist feature. When it opens, it clones the
 * WatchAssistsConfig singleton into a working list and builds one checkable tree per display
 * filter (all markets, favourites, current stock) inside a header-less tab control. It also shows
 * the description and parameters of whichever leaf item is selected. Check and value handlers
 * write straight into the cloned model objects kept in each tree item's Tag. Only OK copies that
 * working list back to the singleton, saves it and raises UpdatedWatchAssistSetting.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;
using Privotec.Core;
using Privotec.Core.Common;
using Privotec.Sdk;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Markup.Xaml.MarkupExtensions;
namespace DrabeTia.Widgets
{
    public partial class WatchAssistSettingWindow : Window
    {
        /// <summary>
        /// Holds one TreeView per filter as tab content, in the order all markets (index 0),
        /// favourites (1) and current stock (2); PageTag_Checked selects among them by index.
        /// </summary>
        private NoHeaderTabControl _noHeaderTabLeftControl;
        private TextBlock _descriptionTextBlock;
        private TextBlock _descriptionDetailTextBlock;
        private StackPanel _watchAssistConfigStackPanel;
        /// <summary>
        /// The page tags switch tabs through PageTag_Checked; the all-market tag is re-checked on
        /// every open so the first tab is shown again.
        /// </summary>
        PageTag _allMarketPageTag;
        PageTag _favoriteStockPageTag;
        PageTag _currentStockPageTag;

        /// <summary>
        /// Working copy of the configuration that all edits in this window mutate; it is replaced
        /// by a fresh clone on every LoadWatchAssistContent, so unsaved edits are dropped when the
        /// window is reopened or reset.
        /// </summary>
        private List<WatchAssistItems> _tempWatchAssistConfig;
        /// <summary>
        /// 修改铜线助手过滤器或铜线规则回调函数
        /// </summary>
        public event Action UpdatedWatchAssistSetting;
        /// <summary>
        /// Items whose Id is in this list are shown only to users whose passport reports Level2;
        /// items with any other Id are always shown.
        /// </summary>
        private readonly List<string> _level2DisplayIdList = new List<string>()
        {
            "592572", "592573", "592574", "592575", "133990", "133991", "133994", "133995", "133794", "133795", "133796", "133797", "133996", "133998", "133997", "133999"
        }; //Level2需要显示的行情项目;
        public WatchAssistSettingWindow()
        {
            // Font and background are bound as dynamic resources, so they follow later resource
            // changes instead of being fixed at construction.
            this[!FontFamilyProperty] = new DynamicResourceExtension("FontFamily.Default");
            this[!BackgroundProperty] = new DynamicResourceExtension("Brush.F2");
            // With system decorations off there is no native title bar, so moving the window
            // relies on TitleDockPanel_PointerPressed.
            SystemDecorations = SystemDecorations.None;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            FontSize = 14;
            Width = 550;
            Height = 500;
            // Subscribed before InitUI so the first open already reloads the content built against
            // the controls InitUI creates.
            Opened += WatchAssistSettingWindow_Opened;
            InitUI();
        }  

        /// <summary>
        /// 窗口打开时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WatchAssistSettingWindow_Opened(object? sender, EventArgs e)
        {
            // Each open resets to the first tab, reloads a fresh clone (discarding edits left by a
            // cancelled session) and fills the detail panel with the first item of the first
            // all-market group, if one exists.
            _allMarketPageTag.IsChecked = true;
            this.LoadWatchAssistContent();
            // The null-conditional chain yields null when the all-market config, its first group
            // or that group's first item is missing, and the detail panel is then left as it was.
            var selectItem = _tempWatchAssistConfig.FirstOrDefault(item => item.Identity == WatchAssistDisplayFilter.AllMarkets.ToString())
                ?.ItemParent?.FirstOrDefault()?.WatchAssistItems?.FirstOrDefault();
            if (selectItem != null)
            {
                this.UpdateDetailControl(selectItem);
            }
        }

        private void LoadWatchAssistContent()
        {
            _tempWatchAssistConfig = WatchAssistsConfig.Instance.Clone();
            // Items are cleared before the config is re-read, then the three tabs are rebuilt from
            // the new working copy so no tree keeps a reference to an older clone.
            _noHeaderTabLeftControl.Items = null;
            TabItem allMarketTabItem = new() { Header = "全市场" };
            TabItem favoriteStockTabItem = new() { Header = "自选股" };
            TabItem currentStockTabItem = new() { Header = "当前个股" };
            // Each filter config is matched by the enum name as a string, for example
            // "AllMarkets"; if none matches, LoadConfig returns an empty tree for that tab.
            var allMarketConfig = _tempWatchAssistConfig.FirstOrDefault(item => item.Identity == WatchAssistDisplayFilter.AllMarkets.ToString());
            allMarketTabItem.Content = this.LoadConfig(allMarketConfig);
            var favoriteStockConfig = _tempWatchAssistConfig.FirstOrDefault(item => item.Identity == WatchAssistDisplayFilter.FavoriteStocks.ToString());
            favoriteStockTabItem.Content = this.LoadConfig(favoriteStockConfig);
            var currentStockConfig = _tempWatchAssistConfig.FirstOrDefault(item => item.Identity == WatchAssistDisplayFilter.CurrentStock.ToString());
            currentStockTabItem.Content = this.LoadConfig(currentStockConfig);
            _noHeaderTabLeftControl.Items = new List<TabItem>() { allMarketTabItem, favoriteStockTabItem, currentStockTabItem };
        }

        /// <summary>
        /// 加载铜线助手配置
        /// </summary> 
        private TreeView LoadConfig(WatchAssistItems watchAssistItems)
        {
            // A group node is created for every ItemParent, but it is added to the tree only if at
            // least one of its items passes the Level2 filter, so a group whose items are all
            // Level2-only disappears for other users.
            var treeView = new TreeView() { HorizontalAlignment = HorizontalAlignment.Left, Width = 220 };

            if (watchAssistItems == null) { return treeView; }
            var treeViewCheckItems = new List<TreeViewCheckItem>();
            foreach (var watchAssistItemParent in watchAssistItems.ItemParent)
            {
                var treeViewCheckItemParent = this.CreateTreeViewCheckItem(watchAssistItemParent);
                var itemTreeViewCheckList = new List<TreeViewCheckItem>();
                foreach (var watchAssistItem in watchAssistItemParent.WatchAssistItems)
                {
                    // Equivalent to: the Id is not Level2-only, or the user has Level2; for
                    // example a Level2-only Id is skipped when IsLevel2 is false.
                    if ((this._level2DisplayIdList.Contains(watchAssistItem.Id) && DataCenter.Current.UserToken.AuthPassport.IsLevel2) || !this._level2DisplayIdList.Contains(watchAssistItem.Id))
                    {
                        var treeViewCheckItem = this.CreateTreeViewCheckItem(watchAssistItem);  // Level2权限不存在不显示相关行情功能；Level2权限存在需要显示；Level1权限存在不需要显示
                        itemTreeViewCheckList.Add(treeViewCheckItem);
                    }
                }
                // Children are attached before the count check; a parent with zero children is
                // simply not added to the tree.
                treeViewCheckItemParent.Items = itemTreeViewCheckList;
                if (itemTreeViewCheckList.Count > 0)
                {
                    treeViewCheckItems.Add(treeViewCheckItemParent);
                }
            }
            treeView.Items = treeViewCheckItems;
            return treeView;
        }

        /// <summary>
        /// 创建WatchAssistItemParent的TreeView列表项。
        /// </summary>
        /// <param name="watchAssistItemParent"></param>
        /// <returns></returns>
        private TreeViewCheckItem CreateTreeViewCheckItem(WatchAssistItemParent watchAssistItemParent)
        {
            // Tag keeps the model object so check handlers can write IsChecked back to it; group
            // nodes start expanded so their items are visible immediately.
            var treeViewCheckItem = new TreeViewCheckItem { Content = watchAssistItemParent.Name, IsChecked = watchAssistItemParent.IsChecked, Tag = watchAssistItemParent, Foreground = Brushes.White, Background = Brushes.Transparent, IsExpanded = true };
            treeViewCheckItem.Checked += this.WatchAssistItemParent_Checked;
            treeViewCheckItem.UnChecked += this.WatchAssistItemParent_UnChecked;
            return treeViewCheckItem;
        }

        /// <summary>
        /// 创建WatchAssistItem的TreeView列表项。
        /// </summary>
        /// <param name="watchAssistItem"></param>
        /// <returns></returns>
        private TreeViewCheckItem CreateTreeViewCheckItem(WatchAssistItem watchAssistItem)
        {
            // Leaf nodes additionally listen for selection, which drives the detail panel through
            // UpdateDetailControl.
            var treeViewCheckItem = new TreeViewCheckItem { Content = watchAssistItem.Name, IsChecked = watchAssistItem.IsChecked, Tag = watchAssistItem, Foreground = Brushes.White, Background = Brushes.Transparent };
            treeViewCheckItem.Checked += this.WatchAssistItem_Checked;
            treeViewCheckItem.UnChecked += this.WatchAssistItem_UnChecked;
            treeViewCheckItem.Selected += this.WatchAssistItem_Selected;
            return treeViewCheckItem;
        }

        /// <summary>
        /// 更新详情面板的控件。
        /// </summary>
        /// <param name="watchAssistItem"></param>
        private void UpdateDetailControl(WatchAssistItem watchAssistItem)
        {
            // The panel is rebuilt from scratch for each selection: description text first, then
            // one title per ControlsTitle followed by its ordinary and special controls.
            _descriptionTextBlock.Text = watchAssistItem.ItemDescription.Name;
            _descriptionDetailTextBlock.Text = watchAssistItem.ItemDescription.Description;
            this._watchAssistConfigStackPanel.Children.Clear();
            if (!watchAssistItem.ControlsTitle.Any())
            {
                return;
            }
            foreach (var controlsTitle in watchAssistItem.ControlsTitle)
            {
                TextBlock titleTextBlock = new TextBlock() { Text = controlsTitle.Name, Height = 20, Margin = new Thickness(0, 8, 0, 0) };
                this._watchAssistConfigStackPanel.Children.Add(titleTextBlock);
                foreach (var control in controlsTitle.WatchAssistControls)
                {
                    var contenStackPanel = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Left };
                    // Only "TriangleTextBox" controls get widgets; a control of any other type
                    // still adds an empty horizontal row to the panel.
                    if (control.Type == "TriangleTextBox")
                    {
                        // The label joins name and comparison text with a full-width colon; the
                        // numeric box carries the control in Tag so NumericTextBox_ValueChanged1
                        // can write edits back into the working copy.
                        TextBlock nameTextBlock = new TextBlock() { Text = control.Name + "：" + control.Compare, Height = 25, Width = 100, Margin = new Thickness(0, 8, 8, 0) };
                        NumericTextBox numericTextBox = new NumericTextBox { Width = 120, StepLength = control.StepNumber, Value = control.Value, Tag = control, MinValue = control.MinValue};
                        TextBlock unitTextBlock = new TextBlock() { Text = control.Unit, Margin = new Thickness(0, 8, 8, 0) };
                        numericTextBox.ValueChanged += this.NumericTextBox_ValueChanged1;
                        contenStackPanel.Children.Add(nameTextBlock);
                        contenStackPanel.Children.Add(numericTextBox);
                        contenStackPanel.Children.Add(unitTextBlock);
                    }
                    this._watchAssistConfigStackPanel.Children.Add(contenStackPanel);
                }

                foreach(var controlSpecial in controlsTitle.WatchAssistSpecialControls)
                {
                    var contenStackPanel = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Left };
                    // "SilderArrange" entries are display-only text; for StartValue 3 and EndValue
                    // 7 the row reads "3% 至 7%". Other special types add an empty row.
                    if (controlSpecial.Type == "SilderArrange")
                    {
                        TextBlock nameTextBlock = new TextBlock() { Text = controlSpecial.Name + ":", Height = 25, Width = 100, Margin = new Thickness(0, 8, 2, 0) };
                        TextBlock unitTextBlock = new TextBlock() { Text = $"{controlSpecial.StartValue}% 至 {controlSpecial.EndValue}%", Margin = new Thickness(0, 8, 8, 0) };
                        contenStackPanel.Children.Add(nameTextBlock);
                        contenStackPanel.Children.Add(unitTextBlock);
                    }
                    this._watchAssistConfigStackPanel.Children.Add(contenStackPanel);

                }
            }
        }

        /// <summary>
        /// 全选树型控件内所有的选项。
        /// </summary>
        /// <param name="treeViewCheckItem"></param>
        private void CheckedAllTreeViewCheckItem(TreeViewCheckItem treeViewCheckItem, bool isChecked)
        {
            // Recurses depth-first, setting each node and then all its descendants to the same
            // state, so nested levels deeper than two are also covered.
            treeViewCheckItem.IsChecked = isChecked;
            foreach (var item in treeViewCheckItem.Items)
            {
                if (item is TreeViewCheckItem treeViewCheckItemSub)
                {
                    this.CheckedAllTreeViewCheckItem(treeViewCheckItemSub, isChecked);
                }
            }
        }

        /// <summary>
        /// 全选树型控件内所有的选项。
        /// </summary>
        /// <param name="treeView"></param>
        private void CheckedAllTreeView(TreeView treeView, bool isChecked)
        {
            // Walks only the top-level TreeViewCheckItem nodes of one tree and lets
            // CheckedAllTreeViewCheckItem handle their descendants.
            foreach (var item in treeView.Items)
            {
                if (item is TreeViewCheckItem treeViewCheckItem)
                {
                    this.CheckedAllTreeViewCheckItem(treeViewCheckItem, isChecked);
                }
            }
        }

        private void PageTag_Checked(object? sender, RoutedEventArgs e)
        {
            // The tag's Tag must hold a boxed int tab index, because the cast is unchecked; the
            // null guard covers a Checked raised before the tab control exists.
            if (sender is PageTag pageTag && this._noHeaderTabLeftControl != null)
                this._noHeaderTabLeftControl.SelectedIndex = (int)pageTag.Tag;
        }

        private void TitleDockPanel_PointerPressed(object? sender, PointerPressedEventArgs e)
        {
            this.BeginMoveDrag(e);
        }

        private void AllUnSelectedText_PointerPressed(object? sender, PointerPressedEventArgs e)
        {
            // Select-all and clear-all act only on the tree of the currently visible tab, leaving
            // the other two filters untouched.
            if (this._noHeaderTabLeftControl.SelectedContent is TreeView treeView)
            {
                this.CheckedAllTreeView(treeView, false);
            }
        }

        private void AllSelectedText_PointerPressed(object? sender, PointerPressedEventArgs e)
        {
            if (this._noHeaderTabLeftControl.SelectedContent is TreeView treeView)
            {
                this.CheckedAllTreeView(treeView, true);
            }
        }

        private void CanceledHandle(object? sender, RoutedEventArgs e)
        {
            // Cancel only hides the window; the working copy is discarded because the next open
            // reloads a new clone.
            this.Hide();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // The working list itself becomes the singleton's item list, so the next open clones
            // it again rather than sharing it with the window.
            this.Hide();
            WatchAssistsConfig.Instance.WatchAssistItems = this._tempWatchAssistConfig;
            WatchAssistsConfig.Instance.Save();
            // Subscribers are notified only after Save, so they see the persisted settings.
            this.UpdatedWatchAssistSetting?.Invoke();
        }

        private void BackToDefaultButton_Click(object sender, RoutedEventArgs e)
        {
            // The current items are cloned first, then LoadDefaultConfig runs and
            // LoadWatchAssistContent clones whatever the instance holds then into the working
            // copy; afterwards the saved items are assigned back, so the singleton returns to its
            // earlier items and the shown values are written only if OK is pressed.
            var currentConfig = WatchAssistsConfig.Instance.Clone();
            WatchAssistsConfig.Instance.LoadDefaultConfig();
            this.LoadWatchAssistContent();
            WatchAssistsConfig.Instance.WatchAssistItems = currentConfig;
        }

        private void NumericTextBox_ValueChanged1(NumericTextBox sender, double value)
        {
            // Writes into the WatchAssistControl held in Tag, which belongs to the working copy,
            // so the change takes effect only through OK.
            if (sender.Tag is WatchAssistControl control)
            {
                control.Value = value;
            }
        }

        private void WatchAssistItemParent_Checked(object sender, RoutedEventArgs? e)
        {
            if (sender is TreeViewCheckItem treeViewCheckItem)
            {
                if (treeViewCheckItem.Tag is WatchAssistItemParent watchAssistItemParent)
                {
                    watchAssistItemParent.IsChecked = true;
                    // Children are forced to checked only when at least one is unchecked, so when
                    // the parent is checked by its last child (all already checked) nothing is
                    // looped over.
                    var treeViewCheckItems = treeViewCheckItem.Items.OfType<TreeViewCheckItem>();
                    if (treeViewCheckItems.Any(item => !item.IsChecked))
                    {
                        foreach (var item in treeViewCheckItems)
                        {
                            item.IsChecked = true;
                        }
                    }
                }
            }
        }

        private void WatchAssistItemParent_UnChecked(object sender, RoutedEventArgs? e)
        {
            if (sender is TreeViewCheckItem treeViewCheckItem)
            {
                if (treeViewCheckItem.Tag is WatchAssistItemParent watchAssistItemParent)
                {
                    watchAssistItemParent.IsChecked = false;
                    var treeViewCheckItems = treeViewCheckItem.Items.OfType<TreeViewCheckItem>();
                    // The children are cleared only when every child is still checked, i.e. when
                    // the parent itself is unchecked. If the child's IsChecked already reads false
                    // when its UnChecked handler clears the parent, the other siblings keep their
                    // state.
                    if (!treeViewCheckItems.Any(item => !item.IsChecked))
                    {
                        foreach (var item in treeViewCheckItems)
                        {
                            item.IsChecked = false;
                        }
                    }
                }
            }
        }

        private void WatchAssistItem_Checked(object sender, RoutedEventArgs? e)
        {
            if (sender is TreeViewCheckItem treeViewCheckItem)
            {
                if (treeViewCheckItem.Tag is WatchAssistItem watchAssistItem)
                {                    
                        // The parent is checked only when every sibling, this one included, is
                        // checked and the parent is not already checked; for example, checking the
                        // third of three children when the other two are checked marks the group.
                        if (treeViewCheckItem.Parent is TreeViewCheckItem treeViewCheckItemParent 
                            && !treeViewCheckItemParent.Items.OfType<TreeViewCheckItem>().Any(item => !item.IsChecked) 
                            && !treeViewCheckItemParent.IsChecked)
                        {
                            treeViewCheckItemParent.IsChecked = true;
                        }
                    watchAssistItem.IsChecked = true;
                }
            }
        }

        private void WatchAssistItem_UnChecked(object sender, RoutedEventArgs? e)
        {
            if (sender is TreeViewCheckItem treeViewCheckItem)
            {
                if (treeViewCheckItem.Tag is WatchAssistItem watchAssistItem)
                {
                    
                    // Unchecking any single child clears a checked parent, so a group is marked
                    // only while all of its items are.
                    if (treeViewCheckItem.Parent is TreeViewCheckItem treeViewCheckItemParent && treeViewCheckItemParent.IsChecked)
                    {
                        treeViewCheckItemParent.IsChecked = false;
                    }
                    watchAssistItem.IsChecked = false;
                }
            }
        }

        private void WatchAssistItem_Selected(object sender, AvaloniaPropertyChangedEventArgs? e)
        {
            if (sender is TreeViewCheckItem treeViewCheckItem)
            {
                if (treeViewCheckItem.Tag is WatchAssistItem watchAssistItem)
                {
                    // Only leaf items are wired to this handler, so group nodes never change the
                    // detail panel.
                    this.UpdateDetailControl(watchAssistItem);
                }
            }
        }
    }
}
