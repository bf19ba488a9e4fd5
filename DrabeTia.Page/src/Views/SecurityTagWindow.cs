/*
 * Shows and edits the notes for one security in a window. The window binds its styled properties
 * and commands to a SecurityTagViewModel that it sets as its own DataContext, and it keeps one
 * control per SecurityTagPM in a stack panel. A full rebuild happens when the collection is
 * replaced, and incremental updates happen on add or remove events. Picking a swatch in a lazily
 * built context menu writes a resource key into DisplayMarkColor, which recolours the mark
 * rectangle and flows back to the view model. Opening the window starts the view model's refresh,
 * and closing it stops the refresh and disposes the property subscriptions.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Privotec;
using Privotec.Core;
using DrabeTia.Page.ViewModels;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.Input;
using DrabeTia.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Windows.Input;

namespace DrabeTia.Page.Views
{
    /// <summary>
    /// 个股便签
    /// </summary>
    public partial class SecurityTagWindow : Window , IHotKey
    {
        private Border _titleBorder;
        private TextBlock _titleTextBlock;
        private TextBlock _selectedTextBlock;
        private PrivotecIcon _selectedStatuButton;
        /// <summary>
        /// Holds one control per tag. Each control's Tag is its SecurityTagPM, which the remove
        /// handler relies on to find it again.
        /// </summary>
        private StackPanel _contentStackPanel;

        private Button _addNewTagButton;
        private Avalonia.Controls.Shapes.Rectangle _markColorRectangle;
        private TextBox _markTextBox;
        private ContextMenu _colorPickerContextMenu;
        private ScrollViewer _contentScrollViewer;
        /// <summary>
        /// The Changed observables below are static and fire for every SecurityTagWindow instance.
        /// The handlers therefore filter on Sender, and these subscriptions are disposed on close
        /// so a closed window stops receiving events.
        /// </summary>
        private readonly List<IDisposable> _propertySubscriptions = new List<IDisposable>();

        #region 便签属性

        /// <summary>
        /// Tag.Date作为Tag的Key唯一标识
        /// </summary>
        public static readonly StyledProperty<ObservableCollection<SecurityTagPM>> SecurityTagsProperty =
            AvaloniaProperty.Register<SecurityTagWindow, ObservableCollection<SecurityTagPM>>(nameof(SecurityTags));

        /// <summary>
        /// Assigning a new collection triggers SecurityTagsPropertyChanged, which rebuilds every
        /// tag control. Later edits to the same collection arrive through CollectionChanged.
        /// </summary>
        public ObservableCollection<SecurityTagPM> SecurityTags
        {
            get { return this.GetValue(SecurityTagsProperty); }
            set { this.SetValue(SecurityTagsProperty, value); }
        }

        public static readonly StyledProperty<Privotec.Core.Security> CurrentSecurityProperty =
            AvaloniaProperty.Register<SecurityTagWindow, Privotec.Core.Security>("CurrentSecurity");

        /// <summary>
        /// Drives the title text through CurrentSecurityNamePropertyChanged.
        /// </summary>
        public static readonly StyledProperty<string> CurrentSecurityNameProperty =
            AvaloniaProperty.Register<SecurityTagWindow, string>("CurrentSecurityName");

        public static readonly StyledProperty<string> DisplayMarkColorProperty =
            AvaloniaProperty.Register<SecurityTagWindow, string>(nameof(DisplayMarkColor));
        /// <summary>
        /// Holds a resource key such as "Brush.Red7", not a colour value. It is bound two-way, so a
        /// pick made here reaches the view model. A null or empty value falls back to
        /// "Brush.Cyan7".
        /// </summary>
        public string DisplayMarkColor
        {
            get { return this.GetValue(DisplayMarkColorProperty); }
            set { this.SetValue(DisplayMarkColorProperty, value); }
        }

        #endregion 便签属性

        #region 命令

        /// <summary>
        /// 开始刷新数据
        /// </summary>
        public static readonly StyledProperty<ICommand> StartRefreshDataCommandProperty =
            AvaloniaProperty.Register<SecurityTagWindow, ICommand>(nameof(StartRefreshDataCommand));

        public ICommand StartRefreshDataCommand
        {
            get { return this.GetValue(StartRefreshDataCommandProperty); }
            set { this.SetValue(StartRefreshDataCommandProperty, value); }
        }

        /// <summary>
        /// 停止刷新数据
        /// </summary>
        public static readonly StyledProperty<ICommand> StopRefreshDataCommandProperty =
           AvaloniaProperty.Register<SecurityTagWindow, ICommand>(nameof(StopRefreshDataCommand));

        /// <summary>
        /// 停止刷新数据
        /// </summary>
        public ICommand StopRefreshDataCommand
        {
            get { return this.GetValue(StopRefreshDataCommandProperty); }
            set { this.SetValue(StopRefreshDataCommandProperty, value); }
        }

        /// <summary>
        /// 添加空便签项
        /// </summary>
        public static readonly StyledProperty<ICommand> AddEmptyTagCommandProperty =
            AvaloniaProperty.Register<SecurityTagWindow, ICommand>(nameof(AddEmptyTagCommand));

        /// <summary>
        /// 添加空便签项
        /// </summary>
        public ICommand AddEmptyTagCommand
        {
            get { return this.GetValue(AddEmptyTagCommandProperty); }
            set { this.SetValue(AddEmptyTagCommandProperty, value); }
        }

        /// <summary>
        /// 删除便签项
        /// </summary>
        public static readonly StyledProperty<ICommand> DeleteTagCommandProperty =
            AvaloniaProperty.Register<SecurityTagWindow, ICommand>(nameof(DeleteTagCommand));

        /// <summary>
        /// 删除便签项
        /// </summary>
        public ICommand DeleteTagCommand
        {
            get { return this.GetValue(DeleteTagCommandProperty); }
            set { this.SetValue(DeleteTagCommandProperty, value); }
        }

        #endregion 命令

        public SecurityTagWindow()
        {
            this.InitializeComponent();
            this.InitScaling();
            this.Opened += SecurityTagWindow_Opened;
            this.Closed += SecurityTagWindow_Closed;

            // The handlers are subscribed before the DataContext is assigned, so the first values
            // delivered by the bindings already build the title, tag list and mark colour.
            _propertySubscriptions.Add(SecurityTagsProperty.Changed.Subscribe(SecurityTagsPropertyChanged));
            _propertySubscriptions.Add(CurrentSecurityNameProperty.Changed.Subscribe(CurrentSecurityNamePropertyChanged));
            _propertySubscriptions.Add(DisplayMarkColorProperty.Changed.Subscribe(DisplayMarkColorPropertyChanged));
            // Each binding path names a view-model member; the paths resolve once the DataContext
            // below is set.
            this.Bind(StartRefreshDataCommandProperty, new Binding(nameof(StartRefreshDataCommand), BindingMode.Default), BindingMode.OneWay);
            this.Bind(StopRefreshDataCommandProperty, new Binding(nameof(StopRefreshDataCommand), BindingMode.Default), BindingMode.OneWay);
            this.Bind(AddEmptyTagCommandProperty, new Binding(nameof(AddEmptyTagCommand), BindingMode.OneWay));
            this.Bind(DeleteTagCommandProperty, new Binding(nameof(DeleteTagCommand), BindingMode.OneWay));

            this.Bind(SecurityTagsProperty, new Binding("DisplayTags", BindingMode.OneWay));
            this.Bind(CurrentSecurityProperty, new Binding("CurrentSecurity", BindingMode.OneWay));
            this.Bind(CurrentSecurityNameProperty, new Binding("CurrentSecurityName", BindingMode.OneWay));
            this.Bind(DisplayMarkColorProperty, new Binding("DisplayMarkColor", BindingMode.TwoWay));

            // Assigning the DataContext last makes all bindings above resolve together against
            // this view model.
            this.DataContext = new SecurityTagViewModel();

            // Escape closes the window through the global hot-key registration.
            this.RegisterGlobalHotKey(Key.Escape, Escape_KeyDown);
            this.Focus();
        }

        #region 便签标记颜色

        /// <summary>
        /// Builds a menu with a single item whose header is a 2×3 grid of colour swatches. The
        /// item's padding and border are zeroed, and its template parts are hidden so only the grid
        /// shows.
        /// </summary>
        private ContextMenu CreateContextMenu()
        {
            ContextMenu menu = new ContextMenu();

            //新建便签颜色标记的ContextMenu的MnuItem的模板上所有选项都赋了初始值，为了便于识别和记忆将其全部隐藏
            MenuItem menuItem = new MenuItem()
            {
                BorderThickness = new Avalonia.Thickness(0d),
                Padding = new Avalonia.Thickness(0d)
            };
            menuItem.TemplateApplied += ColorPickerMenuItem_TemplateApplied;

            // The grid background follows the "Brush.F2" resource dynamically, so it tracks
            // resource changes.
            Grid pickerGrid = new Grid()
            {
                Margin = new Avalonia.Thickness(1d, 0d, 1d, 0d),
                Width = 100,
                Height = 60,
                [!Panel.BackgroundProperty] = new DynamicResourceExtension("Brush.F2")
            };

            // The two rows and three columns share space equally, giving six same-sized cells for
            // the swatches.
            pickerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            pickerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            pickerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            pickerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            pickerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // Row and column pairs place the six swatches across the grid, each tied to a brush
            // resource key.
            Border redColorBorder = CreatePickerColorItem(0, 0, "Brush.Red7");
            Border goldColorBorder = CreatePickerColorItem(0, 1, "Brush.Gold7");
            Border pinkColorBorder = CreatePickerColorItem(0, 2, "Brush.Pink6");
            Border cyanColorBorder = CreatePickerColorItem(1, 0, "Brush.Cyan7");
            Border greenColorBorder = CreatePickerColorItem(1, 1, "Brush.Green7");
            Border purpleColorBorder = CreatePickerColorItem(1, 2, "Brush.Purple7");

            pickerGrid.Children.Add(redColorBorder);
            pickerGrid.Children.Add(goldColorBorder);
            pickerGrid.Children.Add(pinkColorBorder);
            pickerGrid.Children.Add(cyanColorBorder);
            pickerGrid.Children.Add(greenColorBorder);
            pickerGrid.Children.Add(purpleColorBorder);

            menuItem.Header = pickerGrid;
            // The menu holds only this one item.
            menu.Items = new List<object> { menuItem };

            return menu;
        }

        /// <summary>
        /// Hides the input-gesture text and the icon presenter in the menu item template so they
        /// take no room beside the swatch grid.
        /// </summary>
        private static void ColorPickerMenuItem_TemplateApplied(object sender, TemplateAppliedEventArgs e)
        {
            TextBlock inputTextBlock = e.NameScope.Find<TextBlock>("PART_InputGestureText");
            ContentPresenter iconPresenter = e.NameScope.Find<ContentPresenter>("PART_IconPresenter");

            inputTextBlock.IsVisible = false;
            iconPresenter.IsVisible = false;
        }

        /// <summary>
        /// Hover feedback grows a swatch from 15 to 18 pixels; the exit handler restores it to 15.
        /// </summary>
        private static void PickerColorItem_Border_PointerEntered(object sender, PointerEventArgs e)
        {
            if (sender is Border tagColorBorder)
            {
                tagColorBorder.Width = 18;
                tagColorBorder.Height = 18;
            }
        }

        private static void PickerColorItem_Border_PointerExited(object sender, PointerEventArgs e)
        {
            if (sender is Border tagColorBorder)
            {
                tagColorBorder.Width = 15;
                tagColorBorder.Height = 15;
            }
        }

        /// <summary>
        /// The swatch's Tag holds its resource key. Writing it to DisplayMarkColor updates the
        /// rectangle fill and, through the two-way binding, the view model.
        /// </summary>
        private void PickerColorItem_Border_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            if (sender is Border pickerColorborder)
                //设置个股便签标记的颜色
                this.DisplayMarkColor = pickerColorborder.Tag.ToString();
        }

        #endregion 便签标记颜色

        #region 命令

        /// <summary>
        /// 删除便签组件
        /// </summary>
        private void DeleteTagButton_Click(object sender, RoutedEventArgs e)
        {
            // The delete icon's Tag carries its SecurityTagPM. Only the Date is passed to the
            // command, because Date is the tag key. The resulting removal from the collection is
            // reflected by SecurityTags_CollectionChanged.
            if (sender is PrivotecIcon deleteTagButton)
            {
                if (deleteTagButton.Tag is SecurityTagPM tag)
                {
                    DeleteTagCommand?.Execute(tag.Date);
                }
            }
        }

        #endregion 命令

        #region 属性变更

        /// <summary>
        /// 个股备忘录TAG改变
        /// </summary>
        private void SecurityTagsPropertyChanged(AvaloniaPropertyChangedEventArgs args)
        {
            // The observable is static, so a change on another window instance is ignored here.
            if (args.Sender != this) return;
            // The panel is cleared even when the new value is null, which leaves an empty list.
            _contentStackPanel.Children.Clear();

            var itemsList = args.NewValue as IEnumerable<SecurityTagPM>;
            if (itemsList == null) return;
            var firstTag = itemsList.FirstOrDefault();
            foreach (var item in itemsList)
            {
                // The first item in enumeration order, matched with ==, is built as the first tag.
                // For example, with items A, B, C only A gets true.
                bool isFirst = item == firstTag;
                IControl tag = this.CreateTag(item, isFirst);
                _contentStackPanel.Children.Add(tag);
            }

            if (this.SecurityTags != null)
            {
                // Subscribes to the current collection so later adds and removes update the panel
                // without a full rebuild.
                this.SecurityTags.CollectionChanged += SecurityTags_CollectionChanged;
            }
        }

        /// <summary>
        /// Only Add and Remove are handled. Replace, Move and Reset fall through and leave the
        /// panel unchanged.
        /// </summary>
        private void SecurityTags_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        var items = e.NewItems;
                        foreach (SecurityTagPM securityTag in items)
                        {
                            // Every new item is inserted at index 0, so a batch ends up reversed
                            // on screen. The last item of the batch lands topmost and is the one
                            // marked first. For example, with NewItems [X, Y] (count 2), Y has
                            // index 1 == 2 - 1, so Y is first and sits above X.
                            bool isFirst = items.Count - 1 == items.IndexOf(securityTag);
                            IControl tag = this.CreateTag(securityTag, isFirst);
                            _contentStackPanel.Children.Insert(0, tag);
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    {
                        foreach (SecurityTagPM removedTag in e.OldItems)
                        {
                            // Matches a child control by its SecurityTagPM Date rather than by
                            // reference, relying on Date being unique among the tags.
                            var rmTag = _contentStackPanel.Children.FirstOrDefault(item =>
                            {
                                if (item is Control control)
                                {
                                    if (control.Tag is SecurityTagPM oldTag && removedTag.Date == oldTag.Date) return true;
                                }

                                return false;
                            });
                            _contentStackPanel.Children.Remove(rmTag);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// 当前品种名称改变
        /// </summary>
        private void CurrentSecurityNamePropertyChanged(AvaloniaPropertyChangedEventArgs args)
        {
            if (args.Sender != this) return;
            // A null name yields empty parentheses; for example, the name "ABC" gives "股市便签(ABC)".
            string securityName = args.NewValue?.ToString();
            _titleTextBlock.Text = $"股市便签({securityName})";
        }

        private void DisplayMarkColorPropertyChanged(AvaloniaPropertyChangedEventArgs args)
        {
            if (args.Sender != this) return;
            // A null or empty key falls back to "Brush.Cyan7". Otherwise the fill is bound to the
            // resource named by the new value, so it follows that resource dynamically.
            if (args.NewValue == null || string.IsNullOrEmpty(args.NewValue.ToString()))
            {
                _markColorRectangle[!Avalonia.Controls.Shapes.Shape.FillProperty] = new DynamicResourceExtension("Brush.Cyan7");
                return;
            }

            _markColorRectangle[!Avalonia.Controls.Shapes.Shape.FillProperty] = new DynamicResourceExtension(args.NewValue.ToString());
        }

        /// <summary>
        /// 窗体打开时，加载数据
        /// </summary>
        private void SecurityTagWindow_Opened(object sender, EventArgs e)
        {
            // Unit.Default is the command parameter; the command itself decides what refreshing
            // means.
            StartRefreshDataCommand?.Execute(Unit.Default);
        }

        /// <summary>
        /// 窗口关闭时，停止刷新数据
        /// </summary>
        private void SecurityTagWindow_Closed(object sender, EventArgs e)
        {
          // The refresh is stopped first, then every property subscription is disposed and the
          // list is emptied.
          StopRefreshDataCommand?.Execute(Unit.Default);
            foreach (var subscription in _propertySubscriptions)
            {
                subscription.Dispose();
            }
            _propertySubscriptions.Clear();
        }

        #endregion 属性变更

        #region 事件

        private void AddNewTagButton_Click(object sender, RoutedEventArgs e)
        {
            // New tags are inserted at the top of the panel, so the view scrolls home to show
            // them, assuming the command adds the item before returning.
            this.AddEmptyTagCommand?.Execute(Unit.Default);
            _contentScrollViewer.ScrollToHome();
        }

        /// <summary>
        /// TAG文本变更
        /// 处理换行问题
        /// </summary>
        private void ContentTextBox_EnterKeyDown(object sender)
        {
            // Inserts a "\r" at the caret and replaces any selection first. For example, with
            // "abcd" and a selection from 1 to 3, "bc" is removed to give "ad", the cursor becomes
            // 1, the text becomes "a\rd", and the caret moves to 2.
            if (sender is TextBox textBox)
            {
                int cursor = textBox.CaretIndex;

                // With empty text, the break is appended and the caret goes to cursor + 1.
                if (string.IsNullOrEmpty(textBox.Text))
                {
                    textBox.Text += "\r";
                }
                else
                {
                    // 选中区域的一端
                    int start = textBox.SelectionEnd;
                    // 选中区域的另一端
                    int end = textBox.SelectionStart;
                    // 如果选中的文本的开始位置不等于结束位置，表示有选中文本
                    if (start != end)
                    {
                        // 删除选中的文本
                        var left = Math.Min(start, end);
                        var right = Math.Max(start, end);
                        textBox.Text = textBox.Text.Remove(left, right - left);
                        cursor = left;
                    }
                    // （在文本中插入换行符）
                    textBox.Text = textBox.Text.Insert(cursor, "\r");
                }

                // 重新赋值 Caret
                int top = cursor + 1;
                // Both selection ends and the caret are set to the same index, so no text stays
                // selected after the insert.
                textBox.SelectionEnd = top;
                textBox.SelectionStart = top;
                textBox.CaretIndex = top;
                // 获取焦点
                FocusManager.Instance.Focus(textBox);
            }
        }

        private void TitleBorder_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            // Pressing the title area drags the window.
            this.BeginMoveDrag(e);
        }

        /// <summary>
        /// Builds the colour menu on first use and reuses the same instance afterwards, opening it
        /// anchored to the mark rectangle.
        /// </summary>
        private void MarkColorRectangle_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            //如果控件已经创建了，则不再重新创建
            if (_colorPickerContextMenu == null)
            {
                _colorPickerContextMenu = CreateContextMenu();
            }
            _colorPickerContextMenu.Open(_markColorRectangle);
        }

        /// <summary>
        /// 关闭个股备忘录窗口
        /// </summary>
        private void Close_Window(object sender, RoutedEventArgs e)
        {
            // Closing raises Closed, which stops the refresh and disposes the subscriptions.
            this.Close();
        }

        private void Escape_KeyDown(object sender, HotKeyEventArgs e)
        {
            // Shares the same close path as the close button.
            this.Close();
        }

        #endregion 事件
    }
}
