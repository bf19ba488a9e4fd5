/*
 * Builds a borderless settings dialog in code and edits a cloned copy of the shared
 * WatchAssistsConfig singleton instead of the live settings. Each time the window opens, the clone
 * is rebuilt into three check-box trees, one for each scope (all market, favorites, current
 * stock). The trees sit in the pages of a tab control, and three page tags switch between them by
 * index. Ticking boxes writes IsChecked into the clone's objects, and selecting a leaf rebuilds
 * the right-hand panel, whose number boxes write thresholds back into the same clone. Only OK
 * hands the clone to the singleton, saves it and raises UpdatedWatchAssistSetting; Cancel and the
 * close icon only hide the window.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Privotec.Core;
using Privotec.Util;
using DrabeTia.Glue;
using DrabeTia.UI;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.ViewBase;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrabeTia.Widgets
{
    /// <summary>
    /// 短线精灵设置
    /// </summary>
    public class WatchAssistSettingWindow : WindowImplBase
    {
        /// <summary>
        /// 更新短线精灵的消息
        /// </summary>
        public event Action UpdatedWatchAssistSetting;

        /// <summary>
        /// 展示的二级菜单id
        /// </summary>
        private readonly List<string> _level2DisplayIdList = new()
        {
            "592572",
            "592573",
            "592574",
            "592575",
            "133990",
            "133991",
            "133994",
            "133995",
            "133794",
            "133795",
            "133796",
            "133797",
            "133996",
            "133998",
            "133997",
            "133999",
        };

        /// <summary>
        /// 无标头的TabControl
        /// </summary>
        private NoHeaderTabControl _noHeaderTabLeftControl = null;

        /// <summary>
        /// 描述
        /// </summary>
        private TextBlock _descriptionTextBlock = null;

        /// <summary>
        /// 描述详情
        /// </summary>
        private TextBlock _descriptionDetailTextBlock = null;

        /// <summary>
        /// 排序控件展示的面板
        /// </summary>
        private StackPanel _watchAssistConfigStackPanel = null;

        /// <summary>
        /// 全市场
        /// </summary>
        private PageTag _allMarketPageTag = null;

        /// <summary>
        /// 自选股
        /// </summary>
        private PageTag _favoriteStockPageTag = null;

        /// <summary>
        /// 当前个股
        /// </summary>
        private PageTag _currentStockPageTag = null;

        /// <summary>
        /// 最近操作的配置内容
        /// </summary>
        private List<WatchAssistItems> _tempWatchAssistConfig = null;

        /// <summary>
        /// The window has no system title bar, so InitUI supplies its own drag strip and close
        /// icon. Font and background are bound as dynamic resources, so they follow resource
        /// changes. The layout is built once here, while the tree data is loaded on every Opened.
        /// </summary>
        public WatchAssistSettingWindow()
        {
            this[!TemplatedControl.FontFamilyProperty] = new DynamicResourceExtension("FontFamily.Default");
            this[!TemplatedControl.BackgroundProperty] = new DynamicResourceExtension("Brush.F2");

            SystemDecorations = SystemDecorations.None;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            FontSize = 14;
            Width = 550;
            Height = 500;
            // The Opened handler runs only when the window is shown, after InitUI has created
            // every field it touches.
            Opened += WatchAssistSettingWindow_Opened;
            InitUI();
        }

        /// <summary>
        /// Each opening starts from a fresh clone of the saved settings, so edits left behind by an
        /// earlier Cancel are thrown away here.
        /// </summary>
        private void WatchAssistSettingWindow_Opened(object sender, EventArgs e)
        {
            // Puts the scope selector back on the first tag, whose Tag 0 selects the all-market
            // page, whichever tag was active when the window was last hidden.
            _allMarketPageTag.IsChecked = true;
            LoadWatchAssistContent();
            // Fills the detail panel with the first item of the first group of the all-market
            // scope so it does not open blank. Each null-conditional step lets a missing scope, an
            // empty group list or an empty item list leave the panel unchanged.
            var allMarkeWatchAssistItems = _tempWatchAssistConfig.FirstOrDefault(item => item.Identity == WatchAssistDisplayFilter.AllMarket.ToString());
            var watchAssistItemParent = allMarkeWatchAssistItems?.ItemParent?.FirstOrDefault();
            var watchAssistItem = watchAssistItemParent?.WatchAssistItems?.FirstOrDefault();
            if (watchAssistItem != null)
            {
                UpdateDetailControl(watchAssistItem);
            }
        }



        /// <summary>
        /// Builds the fixed layout in four rows: a 30 px title bar, 25 px scope tags, a star-sized
        /// editor area and 50 px of buttons. Nothing here reads config data, which is why it can
        /// run once from the constructor.
        /// </summary>
        private void InitUI()
        {
            var mainBorder = new Border()
            {
                BorderThickness = new Avalonia.Thickness(1),
                [!Border.BorderBrushProperty] = new DynamicResourceExtension("Brush.C4")
            };
            var contentGrid = new Grid();
            contentGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(30, GridUnitType.Pixel) });
            contentGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(25, GridUnitType.Pixel) });
            contentGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            contentGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(50, GridUnitType.Pixel) });
            //标题区域
            var titleDockPanel = new DockPanel()
            {
                Background = Avalonia.Media.Brushes.Transparent
            };

            // Pressing anywhere on the title strip starts a window drag. The Transparent
            // background makes the empty parts of the strip hit-testable for that press.
            titleDockPanel.PointerPressed += TitleDockPanel_PointerPressed;
            Grid.SetRow(titleDockPanel, 0);
            Image icon = new Image()
            {
                Margin = new Avalonia.Thickness(5, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center,
                Width = 16,
                Height = 16,
                Source = Avalonia.Application.Current.GetBitmap()
            };
            DockPanel.SetDock(icon, Dock.Left);

            TextBlock title = new TextBlock()
            {
                Text = "短线精灵设置",
                Margin = new Avalonia.Thickness(5, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            DockPanel.SetDock(title, Dock.Left);

            var closeButton = new PrivotecIcon()
            {
                [!PrivotecIcon.IconGeometryProperty] = new DynamicResourceExtension("DrawingGroup.CloseBtn"),
                [!PrivotecIcon.IconHoverBackProperty] = new DynamicResourceExtension("Brush.ControlRise"),
                HorizontalAlignment = HorizontalAlignment.Right,
            };
            // The close icon shares the Cancel handler, so closing only hides the window and the
            // same instance can be shown again.
            closeButton.Click += CanceledHandle;

            // DockPanel gives its last child the remaining space, so the close icon is added last
            // and kept at the right edge by its HorizontalAlignment.
            DockPanel.SetDock(closeButton, Dock.Right);

            titleDockPanel.Children.Add(icon);
            titleDockPanel.Children.Add(title);
            titleDockPanel.Children.Add(closeButton);

            //条件Tag区域
            StackPanel conditionTagStackPanel = new StackPanel()
            {
                Orientation = Avalonia.Layout.Orientation.Horizontal,
            };
            Grid.SetRow(conditionTagStackPanel, 1);
            // The integer tags 0, 1 and 2 are used directly as the tab control's SelectedIndex, so
            // they must follow the TabItem order built in LoadWatchAssistContent. These tags are
            // created before _noHeaderTabLeftControl exists, which is why PageTag_IsCheckedChanged
            // checks it for null.
            _allMarketPageTag = CreatePageTag(0, "WatchAssistTabControl", "全市场", true);
            _favoriteStockPageTag = CreatePageTag(1, "WatchAssistTabControl", "自选股");
            _currentStockPageTag = CreatePageTag(2, "WatchAssistTabControl", "当前个股");
            conditionTagStackPanel.Children.Add(_allMarketPageTag);
            conditionTagStackPanel.Children.Add(_favoriteStockPageTag);
            conditionTagStackPanel.Children.Add(_currentStockPageTag);

            //配置区域
            var configGrid = new Grid()
            {
                Height = 320,
                Margin = new Avalonia.Thickness(20, 10, 20, 0),
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Top,
            };
            // Column 0 is Auto so it takes the 200 px width of the tree list, and column 1 takes
            // the rest for the detail editor.
            configGrid.RowDefinitions.Add(new RowDefinition(30, GridUnitType.Pixel));
            configGrid.RowDefinitions.Add(new RowDefinition(1, GridUnitType.Star));
            configGrid.ColumnDefinitions.Add(new ColumnDefinition(1, GridUnitType.Auto));
            configGrid.ColumnDefinitions.Add(new ColumnDefinition(1, GridUnitType.Star));
            Grid.SetRow(configGrid, 2);
            //数据选择项
            var configViewTitleDockPanel = new DockPanel() { };
            var configViewTitleTextBlock = new TextBlock()
            {
                Text = "数据选择项",
                HorizontalAlignment = HorizontalAlignment.Left,
            };
            var configViewAllSelectTextBlock = new TextBlock()
            {
                Text = "全选",
                HorizontalAlignment = HorizontalAlignment.Right,
            };
            var configViewAllUnSelectTextBlock = new TextBlock()
            {
                Text = "全不选",
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Avalonia.Thickness(5, 0, 0, 0),
            };
            configViewAllSelectTextBlock.PointerPressed += AllSelectedText_PointerPressed;
            configViewAllUnSelectTextBlock.PointerPressed += AllUnSelectedText_PointerPressed;
            // With two texts docked right, the one added first sits outermost. 全不选 is therefore
            // added before 全选 so they read 全选 then 全不选 from left to right.
            DockPanel.SetDock(configViewTitleTextBlock, Dock.Left);
            DockPanel.SetDock(configViewAllUnSelectTextBlock, Dock.Right);
            DockPanel.SetDock(configViewAllSelectTextBlock, Dock.Right);
            configViewTitleDockPanel.Children.Add(configViewTitleTextBlock);
            configViewTitleDockPanel.Children.Add(configViewAllUnSelectTextBlock);
            configViewTitleDockPanel.Children.Add(configViewAllSelectTextBlock);

            Grid.SetRow(configViewTitleDockPanel, 0);
            Grid.SetColumn(configViewTitleDockPanel, 0);
            configGrid.Children.Add(configViewTitleDockPanel);

            //左侧配置选择控件
            _noHeaderTabLeftControl = new NoHeaderTabControl()
            {
                Width = 200,
                BorderThickness = new Avalonia.Thickness(1),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Stretch,
            };

            Grid.SetRow(_noHeaderTabLeftControl, 1);
            Grid.SetColumn(_noHeaderTabLeftControl, 0);
            configGrid.Children.Add(_noHeaderTabLeftControl);

            //右侧配置显示控件
            var configViewBorder = new Border()
            {
                [!Border.BorderBrushProperty] = new DynamicResourceExtension(BrushKeys.L2),
                BorderThickness = new Avalonia.Thickness(0, 1, 1, 1),
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };

            Grid.SetRow(configViewBorder, 1);
            Grid.SetColumn(configViewBorder, 1);
            configGrid.Children.Add(configViewBorder);

            var configWatchAssistItemStackPannel = new StackPanel()
            {
                Orientation = Avalonia.Layout.Orientation.Vertical,
            };
            _descriptionTextBlock = new TextBlock()
            {
                Margin = new Avalonia.Thickness(10, 10, 10, 0)
            };
            // The description scrolls inside a fixed 60 px height, so the threshold rows below it
            // keep their place whatever the text length.
            var scrollViewer = new ScrollViewer()
            {
                Margin = new Avalonia.Thickness(10, 10, 10, 0),
                Height = 60
            };
            _descriptionDetailTextBlock = new TextBlock();
            scrollViewer.Content = _descriptionDetailTextBlock;
            // UpdateDetailControl refills this panel for each selected leaf item.
            _watchAssistConfigStackPanel = new StackPanel()
            {
                Margin = new Avalonia.Thickness(10, 10, 10, 0),
                Orientation = Avalonia.Layout.Orientation.Vertical,
                HorizontalAlignment = HorizontalAlignment.Left,

            };

            configWatchAssistItemStackPannel.Children.Add(_descriptionTextBlock);
            configWatchAssistItemStackPannel.Children.Add(scrollViewer);
            configWatchAssistItemStackPannel.Children.Add(_watchAssistConfigStackPanel);

            configViewBorder.Child = configWatchAssistItemStackPannel;

            //底部
            var bottomView = new DockPanel()
            {
                Margin = new Avalonia.Thickness(20, 10, 20, 0),
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Top,
            };
            Grid.SetRow(bottomView, 3);

            Button backToDefaultButton = new Button()
            {
                Content = "恢复默认",
                MinWidth = 70,
                MinHeight = 25,
                HorizontalAlignment = HorizontalAlignment.Left,
            };
            backToDefaultButton.Click += BackToDefaultButton_Click;

            Button okButton = new Button()
            {
                Content = "确定",
                MinWidth = 70,
                MinHeight = 25,
                HorizontalAlignment = HorizontalAlignment.Right,
                [!Button.BackgroundProperty] = new DynamicResourceExtension(BrushKeys.T2),
            };
            okButton.Click += OkButton_Click;

            Button cancelButton = new Button()
            {
                Content = "取消",
                MinWidth = 70,
                MinHeight = 25,
                Margin = new Avalonia.Thickness(5, 0, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Right,
            };
            cancelButton.Click += CanceledHandle;


            // Cancel is docked right before OK, so it ends up at the right edge with OK just to
            // its left. OK, added last, is the fill child and keeps to the right through its
            // alignment.
            DockPanel.SetDock(backToDefaultButton, Dock.Left);
            DockPanel.SetDock(cancelButton, Dock.Right);
            DockPanel.SetDock(okButton, Dock.Right);
            bottomView.Children.Add(backToDefaultButton);
            bottomView.Children.Add(cancelButton);
            bottomView.Children.Add(okButton);

            contentGrid.Children.Add(titleDockPanel);
            contentGrid.Children.Add(conditionTagStackPanel);
            contentGrid.Children.Add(configGrid);
            contentGrid.Children.Add(bottomView);

            mainBorder.Child = contentGrid;

            Content = mainBorder;
        }

        /// <summary>
        /// Replaces the current clone and all tree pages with fresh ones built from
        /// WatchAssistsConfig.Instance. It is called on every open and after restoring defaults.
        /// Every node and number box built from here holds references into this clone, so edits
        /// reach the singleton only when OkButton_Click hands the clone over.
        /// </summary>
        private void LoadWatchAssistContent()
        {
            _tempWatchAssistConfig = WatchAssistsConfig.Instance.Clone();
            // Clearing ItemsSource first drops the old pages before the new list is assigned.
            _noHeaderTabLeftControl.ItemsSource = null;

            var allMarketTabItem = new TabItem()
            {
                Header = "全市场",
            };

            var favoriteStockTabItem = new TabItem()
            {
                Header = "自选股"
            };

            var currentStockTabItem = new TabItem()
            {
                Header = "当前个股",
            };

            // 全市场
            var allMarketWatchAssistItems = _tempWatchAssistConfig.FirstOrDefault(item => item.Identity == WatchAssistDisplayFilter.AllMarket.ToString());
            // Scopes are matched by an Identity string equal to the WatchAssistDisplayFilter enum
            // name. If no entry matches, LoadConfig receives null and returns an empty tree for
            // that page.
            allMarketTabItem.Content = LoadConfig(allMarketWatchAssistItems);

            //自选股
            var favoriteStockWatchAssistItems = _tempWatchAssistConfig.FirstOrDefault(item => item.Identity == WatchAssistDisplayFilter.Favorites.ToString());
            favoriteStockTabItem.Content = LoadConfig(favoriteStockWatchAssistItems);

            //个股
            var currentStockWatchAssistItems = _tempWatchAssistConfig.FirstOrDefault(item => item.Identity == WatchAssistDisplayFilter.CurrentStk.ToString());
            currentStockTabItem.Content = LoadConfig(currentStockWatchAssistItems);

            // The order all market, favorites, current stock fixes page indices 0, 1 and 2, which
            // the page tags' Tags select.
            _noHeaderTabLeftControl.ItemsSource = new List<TabItem>() { allMarketTabItem, favoriteStockTabItem, currentStockTabItem };
        }

        /// <summary>
        /// Builds a two-level check tree for one scope: each WatchAssistItemParent becomes a group
        /// node and its WatchAssistItem entries become leaves. The returned TreeView is also what
        /// the select-all and unselect-all handlers find through SelectedContent.
        /// </summary>
        private TreeView LoadConfig(WatchAssistItems watchAssistItems)
        {
            var allMarketTreeView = new TreeView()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                Width = 220,
            };
            if (watchAssistItems == null)
            {
                return allMarketTreeView;
            }

            var itemParent = new List<TreeViewCheckItem>();
            foreach (var allMarketItemParents in watchAssistItems.ItemParent)
            {                
                var treeViewCheckItem = CreateTreeViewCheckItem(allMarketItemParents);
                var items = new List<TreeViewCheckItem>();

                foreach (var allMarketItemParentItem in allMarketItemParents.WatchAssistItems)
                {
                    // && binds tighter than ||, so an item is shown when its Id is not in
                    // _level2DisplayIdList, or when it is listed and the passport reports
                    // IsLevel2. For example, "592572" without level 2 fails both parts and is
                    // skipped. Skipped items stay in the clone untouched, so OK saves their
                    // existing state.
                    if (_level2DisplayIdList.Contains(allMarketItemParentItem.Id) && Privotec.Core.DataCenter.Current.UserToken.AuthPassport.IsLevel2 || (!_level2DisplayIdList.Contains(allMarketItemParentItem.Id)))
                    {
                        var subTreeViewCheckItem = CreateTreeViewCheckItem(allMarketItemParentItem);
                        items.Add(subTreeViewCheckItem);
                    }                    
                }
                treeViewCheckItem.ItemsSource = items;
                // A group whose items were all filtered out is dropped, so no empty heading
                // appears.
                if (items.Count > 0)
                {
                    itemParent.Add(treeViewCheckItem);
                }                
            }
            allMarketTreeView.ItemsSource = itemParent;

            return allMarketTreeView;
        }

        /// <summary>
        /// IsCheckedChanged is hooked before IsChecked is set, so a tag created checked can reach
        /// the handler while InitUI is still running.
        /// </summary>
        private PageTag CreatePageTag(int tag, string groupName, string content, bool isChecked = false)
        {
            var pageTag = new PageTag();
            pageTag.IsCheckedChanged += PageTag_IsCheckedChanged;
            pageTag.GroupName = groupName;
            pageTag.Content = content;
            pageTag.Tag = tag;
            pageTag.IsChecked = isChecked;
            return pageTag;
        }

        /// <summary>
        /// Builds the node for one group. Its Checked and UnChecked handlers keep the group
        /// object's IsChecked in step, and they cascade to the leaves only when the change comes
        /// from ticking or unticking the group itself.
        /// </summary>
        private TreeViewCheckItem CreateTreeViewCheckItem(WatchAssistItemParent watchAssistItemParent)
        {
            var treeViewCheckItem = new TreeViewCheckItem()
            {
                Content = watchAssistItemParent.Name,
                IsChecked = watchAssistItemParent.IsChecked,
                Tag = watchAssistItemParent,
                Foreground = Brushes.White,
                Background = Brushes.Transparent,
                IsExpanded = true
            };

            treeViewCheckItem.Checked += (sender, e) =>
            {
                if (sender is TreeViewCheckItem treeViewCheckItem && treeViewCheckItem.Tag is WatchAssistItemParent watchAssistItemParent)
                {
                    watchAssistItemParent.IsChecked = true;

                    var subTreeViewCheckItems = treeViewCheckItem.ItemsSource.OfType<TreeViewCheckItem>();
                    // Ticking the group ticks every leaf only if some leaf is unchecked. When a
                    // leaf's handler ticks the group because all leaves are already checked,
                    // nothing more happens, so the two handlers do not bounce back and forth.
                    if (subTreeViewCheckItems.Any(item => !item.IsChecked))
                    {
                        foreach (var subTreeViewCheckItem in subTreeViewCheckItems)
                        {
                            subTreeViewCheckItem.IsChecked = true;
                        }
                    }
                }
            };
            treeViewCheckItem.UnChecked += (sender, e) =>
            {
                if (sender is TreeViewCheckItem treeViewCheckItem && treeViewCheckItem.Tag is WatchAssistItemParent watchAssistItemParent)
                {
                    watchAssistItemParent.IsChecked = false;

                    var subTreeViewCheckItems = treeViewCheckItem.ItemsSource.OfType<TreeViewCheckItem>();
                    // Leaves are cleared only if all of them still read checked, which means the
                    // group itself was unticked. If a leaf caused the uncheck, that leaf already
                    // reads unchecked and its siblings keep their state. For example, with A, B
                    // and C checked, unticking B unticks the group, this test sees B false, and A
                    // and C stay checked.
                    if (!subTreeViewCheckItems.Any(item => !item.IsChecked))
                    {
                        foreach (var subTreeViewCheckItem in subTreeViewCheckItems)
                        {
                            subTreeViewCheckItem.IsChecked = false;
                        }
                    }
                }
            };
            return treeViewCheckItem;
        }

        /// <summary>
        /// Builds the node for one alert type. The node writes its check state into the
        /// WatchAssistItem it carries in Tag and keeps its group node consistent.
        /// </summary>
        private TreeViewCheckItem CreateTreeViewCheckItem(WatchAssistItem watchAssistItem)
        {
            var treeViewCheckItem = new TreeViewCheckItem()
            {
                Content = watchAssistItem.Name,
                IsChecked = watchAssistItem.IsChecked,
                Tag = watchAssistItem,
                Foreground = Brushes.White,
                Background = Brushes.Transparent,
            };

            treeViewCheckItem.Checked += (sender, e) =>
            {
                if (sender is TreeViewCheckItem treeViewCheckItem && treeViewCheckItem.Tag is WatchAssistItem watchAssistItem)
                {
                    // Parent is the containing node in the tree. If it is not a TreeViewCheckItem,
                    // the group check is not updated.
                    var parentTreeViewCheckItem = treeViewCheckItem.Parent as TreeViewCheckItem;
                    if (parentTreeViewCheckItem != null)
                    {
                        // The group is ticked only once every sibling is checked, for example when
                        // C is ticked while A and B are already checked. The group's own Checked
                        // handler then finds no unchecked leaf and changes nothing.
                        var allChecked = !parentTreeViewCheckItem.ItemsSource.OfType<TreeViewCheckItem>().Any(item => item.IsChecked == false);
                        if (allChecked && parentTreeViewCheckItem.IsChecked == false)
                        {
                            parentTreeViewCheckItem.IsChecked = true;
                        }
                    }
                    watchAssistItem.IsChecked = true;
                }
            };
            treeViewCheckItem.UnChecked += (sender, e) =>
            {
                if (sender is TreeViewCheckItem treeViewCheckItem && treeViewCheckItem.Tag is WatchAssistItem watchAssistItem)
                {
                    var parentTreeViewCheckItem = treeViewCheckItem.Parent as TreeViewCheckItem;
                    // Unticking any leaf unticks its group, so a group reads checked only while
                    // all of its leaves are checked.
                    if (parentTreeViewCheckItem != null && parentTreeViewCheckItem.IsChecked == true)
                    {
                        parentTreeViewCheckItem.IsChecked = false;
                    }
                    watchAssistItem.IsChecked = false;
                }
            };
            // Selecting a leaf shows its description and editable thresholds. Group nodes have no
            // Selected handler, so selecting one leaves the panel as it was.
            treeViewCheckItem.Selected += (sender, e) =>
            {
                var currentWatchAssitstItem = (sender as TreeViewCheckItem)?.Tag as WatchAssistItem;
                if (currentWatchAssitstItem != null)
                {
                    UpdateDetailControl(currentWatchAssitstItem);
                }
            };

            return treeViewCheckItem;
        }

        /// <summary>
        /// Rebuilds the right-hand panel for one item. It shows the description first, then for
        /// each ControlsTitle a heading followed by one row per control and one row per special
        /// control. Clearing first removes the rows of the item shown before.
        /// </summary>
        private void UpdateDetailControl(WatchAssistItem watchAssistItem)
        {
            _descriptionTextBlock.Text = watchAssistItem.ItemDescription.Name;
            _descriptionDetailTextBlock.Text = watchAssistItem.ItemDescription.Description;


            _watchAssistConfigStackPanel.Children.Clear();

            if (!watchAssistItem.ControlsTitle.Any())
            {
                return;
            }

            foreach (var controlsTitle in watchAssistItem.ControlsTitle)
            {
                var title = new TextBlock()
                {
                    Text = controlsTitle.Name,
                    Height = 20,
                    Margin = new Avalonia.Thickness(0, 8, 0, 0)
                };

                _watchAssistConfigStackPanel.Children.Add(title);

                foreach (var watchAssistControl in controlsTitle.WatchAssistControls)
                {
                    var contentStackPanel = new StackPanel()
                    {
                        HorizontalAlignment = HorizontalAlignment.Left,
                        Orientation = Avalonia.Layout.Orientation.Horizontal,
                    };
                    // TriangleTextBox：三角形数字
                    switch (watchAssistControl.Type)
                    {
                        // Only the TriangleTextBox type gets widgets: a label combining the name
                        // with the Compare text, a number box and a unit. Any other type falls to
                        // default and still adds an empty row.
                        case "TriangleTextBox":
                            var compareTextBlock = new TextBlock()
                            {
                                Text = $"{watchAssistControl.Name}：{watchAssistControl.Compare}",
                                Height = 25,
                                Width = 100,
                                Margin = new Avalonia.Thickness(0, 8, 8, 0)
                            };

                            // The number box carries its WatchAssistControl in Tag, so
                            // NumericTextBox_ValueChanged1 can write each new value back into the
                            // clone. Only a lower bound, MinValue, is set here.
                            var numbericTextBox = new NumericTextBox()
                            {
                                Width = 120,
                                StepLength = (double)watchAssistControl.StepNumber,
                                Value = (double)watchAssistControl.Value,
                                Tag = watchAssistControl,
                                MinValue = (double)watchAssistControl.MinValue
                            };

                            var unitTextBlock = new TextBlock()
                            {
                                Text = watchAssistControl.Unit,
                                Margin = new Avalonia.Thickness(0, 8, 8, 0)
                            };
                            numbericTextBox.ValueChanged += NumericTextBox_ValueChanged1;


                            contentStackPanel.Children.Add(compareTextBlock);
                            contentStackPanel.Children.Add(numbericTextBox);
                            contentStackPanel.Children.Add(unitTextBlock);
                            break;

                        default:
                            break;
                    }

                    _watchAssistConfigStackPanel.Children.Add(contentStackPanel);
                }
                foreach (var watchAssistSpecialControl in controlsTitle.WatchAssistSpecialControls)
                {
                    var contentStackPanel = new StackPanel()
                    {
                        HorizontalAlignment = HorizontalAlignment.Left,
                        Orientation = Avalonia.Layout.Orientation.Horizontal,
                    };
                    // A SilderArrange control is only displayed as the text "start% 至 end%", so
                    // its range cannot be changed in this window. Any other type adds an empty
                    // row.
                    if (watchAssistSpecialControl.Type == "SilderArrange")
                    {
                        var compareTextBlock = new TextBlock()
                        {
                            Text = $"{watchAssistSpecialControl.Name}:",
                            Height = 25,
                            Width = 100,
                            Margin = new Avalonia.Thickness(0, 8, 2, 0)
                        };
                        var titleTextBlock = new TextBlock()
                        {
                            Text = $"{watchAssistSpecialControl.StartValue}% 至 {watchAssistSpecialControl.EndValue}%",
                            Margin = new Avalonia.Thickness(0, 8, 8, 0)
                        };
                        contentStackPanel.Children.Add(compareTextBlock);
                        contentStackPanel.Children.Add(titleTextBlock);
                    }

                    _watchAssistConfigStackPanel.Children.Add(contentStackPanel);
                }
            }
        }

        /// <summary>
        /// Sets a node and then recurses into its ItemsSource. Setting the group first fires its
        /// own handlers: ticking it already ticks all leaves, while unticking it clears them only
        /// if all were checked. The recursion then sets each leaf explicitly, so every node ends in
        /// the same state either way. For example, with A checked and B unchecked, unticking the
        /// group leaves A checked until the recursion reaches A.
        /// </summary>
        private void CheckedAllTreeViewCheckItem(TreeViewCheckItem treeViewCheckItem, bool isChecked)
        {
            treeViewCheckItem.IsChecked = isChecked;
            foreach (var o in treeViewCheckItem.ItemsSource ?? Array.Empty<object>())
            {
                if (o is not TreeViewCheckItem item)
                {
                    continue;
                }
                CheckedAllTreeViewCheckItem(item, isChecked);
            }
        }

        /// <summary>
        /// Applies one state to every group node of a scope's tree and skips entries that are not
        /// TreeViewCheckItem.
        /// </summary>
        private void CheckedAllTreeView(TreeView treeView, bool isChecked)
        {
            foreach (var o in treeView.ItemsSource)
            {
                if (o is not TreeViewCheckItem treeViewCheckItem)
                {
                    continue;
                }
                CheckedAllTreeViewCheckItem(treeViewCheckItem, isChecked);
            }
        }

        /// <summary>
        /// Only a tag that becomes checked acts; its boxed int Tag, set in CreatePageTag, becomes
        /// the page index.
        /// </summary>
        private void PageTag_IsCheckedChanged(object sender, RoutedEventArgs e)
        {
            if (sender is PageTag pageTag)
            {
                if (pageTag.IsChecked == true)
                {
                    if (_noHeaderTabLeftControl != null)
                    {
                        _noHeaderTabLeftControl.SelectedIndex = (int)pageTag.Tag;
                    }
                }
            }
        }

        /// <summary>
        /// 窗口移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TitleDockPanel_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            BeginMoveDrag(e);
        }

        /// <summary>
        /// Works on SelectedContent, so unselect-all clears only the scope currently shown, groups
        /// and leaves alike.
        /// </summary>
        private void AllUnSelectedText_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            if (_noHeaderTabLeftControl.SelectedContent is TreeView treeView)
            {
                CheckedAllTreeView(treeView, false);
            }
        }

        /// <summary>
        /// Ticks every group and leaf of the scope currently shown and leaves the other scopes
        /// unchanged.
        /// </summary>
        private void AllSelectedText_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            if (_noHeaderTabLeftControl.SelectedContent is TreeView treeView)
            {
                CheckedAllTreeView(treeView, true);
            }
        }

        /// <summary>
        /// Only hides the window. The clone stays in memory but is replaced from the singleton on
        /// the next open, so unsaved edits are lost.
        /// </summary>
        private void CanceledHandle(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        /// <summary>
        /// The clone is given to the singleton and saved, and listeners are notified only after
        /// Save returns. If Save throws, the event is not raised.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            WatchAssistsConfig.Instance.WatchAssistItems = _tempWatchAssistConfig;
            WatchAssistsConfig.Instance.Save();

            UpdatedWatchAssistSetting?.Invoke();
        }

        /// <summary>
        /// LoadDefaultConfig acts on the singleton itself, and the reload clones it again, so the
        /// trees show what it left there. The singleton then gets its previous settings back, so
        /// the defaults reach it only through OK.
        /// </summary>
        private void BackToDefaultButton_Click(object sender, RoutedEventArgs e)
        {
            var currentConfig = WatchAssistsConfig.Instance.Clone();
            WatchAssistsConfig.Instance.LoadDefaultConfig();

            WatchAssistSettingWindow_Opened(this, EventArgs.Empty);
            WatchAssistsConfig.Instance.WatchAssistItems = currentConfig;
        }

        /// <summary>
        /// Writes the new value into the WatchAssistControl held in Tag. That object belongs to the
        /// clone, so the value is saved only through OK.
        /// </summary>
        private void NumericTextBox_ValueChanged1(NumericTextBox sender, double value)
        {
            if (sender.Tag is WatchAssistControl watchAssistControl)
            {
                watchAssistControl.Value = value;

            }
        }
    }
}
