/*
 * Builds the stock-notes window and keeps its note list in step with a SecurityTagViewModel that
 * the constructor sets as DataContext. Each note object becomes a block with a timestamp, a delete
 * icon and a two-way bound multi-line text box. Static property-changed subscriptions rebuild the
 * whole list when the collection is replaced, then add or remove single blocks as that collection
 * changes. Opening the window starts the view model's refresh and closing stops it. User actions
 * go back as commands, and a six-swatch menu sets DisplayMarkColor, which flows two-way to the
 * view model and drives the mark rectangle's fill.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Privotec.Core;
using DrabeTia.Page.ViewModels;
using DrabeTia.UI;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.Input;
using DrabeTia.Util;
using DrabeTia.Util.Inherit;
using ReactiveUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Windows.Input;

namespace DrabeTia.Page.Views
{
    public partial class SecurityTagWindow : Window, IHotKey
    {
        /// <summary>
        /// Control references filled by name in Initialize; each string passed to FindControl must
        /// match a Name attribute in the window markup, or the later event wiring fails on a null
        /// field.
        /// </summary>
        private Border _titleBorder;
        private TextBlock _titleTextBlock;
        private TextBlock _selectedTextBlock;
        private PrivotecIcon _selectedStatuButton;
        private StackPanel _contentStackPanel;
        private Button _addNewTagButton;
        private Rectangle _markColorRectangle;
        private TextBox _markTextBox;
        private ContextMenu _colorPickerContextMenu;
        private ScrollViewer _contentScrollViewer;
        private readonly CompositeDisposable _propertySubscriptions = new CompositeDisposable();

        /// <summary>
        /// 股票标记集合
        /// </summary>
        public static readonly StyledProperty<PrivotecObservableCollection<SecurityTagPM>> SecurityTagsProperty
            = AvaloniaProperty.Register<SecurityTagWindow, PrivotecObservableCollection<SecurityTagPM>>(
                nameof(SecurityTags), defaultBindingMode: BindingMode.OneWay);
        /// <summary>
        /// The collection currently shown; SecurityTagsPropertyChanged subscribes to its
        /// CollectionChanged so later adds and removes update the panel without a full rebuild.
        /// </summary>
        public PrivotecObservableCollection<SecurityTagPM> SecurityTags
        {
            get { return GetValue(SecurityTagsProperty); }
            set { SetValue(SecurityTagsProperty, value); }
        }

        /// <summary>
        /// 当前股票
        /// </summary>
        public static readonly StyledProperty<Security> CurrentSecurityProperty
           = AvaloniaProperty.Register<SecurityTagWindow, Security>(
                "CurrentSecurity", defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// 当前股票名
        /// </summary>
        public static readonly StyledProperty<String> CurrentSecurityNameProperty
            = AvaloniaProperty.Register<SecurityTagWindow, String>(
                "CurrentSecurityName", defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// 当前显示标记颜色
        /// </summary>
        public static readonly StyledProperty<String> DisplayMarkColorProperty
            = AvaloniaProperty.Register<SecurityTagWindow, String>(
                nameof(DisplayMarkColor), defaultBindingMode: BindingMode.OneWay);
        /// <summary>
        /// Holds a resource key string, not a colour value: the swatch Tags store keys such as
        /// "Brush.Red7", and DisplayMarkColorPropertyChanged looks the key up as a dynamic
        /// resource.
        /// </summary>
        public string DisplayMarkColor {
            get => GetValue(DisplayMarkColorProperty);
            set => SetValue(DisplayMarkColorProperty, value);
        }

        /// <summary>
        /// 开始刷新命令
        /// </summary>
        public static readonly StyledProperty<ICommand> StartRefreshDataCommandProperty
            = AvaloniaProperty.Register<SecurityTagWindow, ICommand>(
                nameof(StartRefreshDataCommand), defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// 停止刷新命令
        /// </summary>
        public static readonly StyledProperty<ICommand> StopRefreshDataCommandProperty
            = AvaloniaProperty.Register<SecurityTagWindow, ICommand>(
                nameof(StopRefreshDataCommand), defaultBindingMode: BindingMode.OneWay);


        /// <summary>
        /// 新增空标记命令
        /// </summary>
        public static readonly StyledProperty<ICommand> AddEmptyTagCommandProperty
            = AvaloniaProperty.Register<SecurityTagWindow, ICommand>(
                nameof(AddEmptyTagCommand), defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// 删除标记命令
        /// </summary>
        public static readonly StyledProperty<ICommand> DeleteTagCommandProperty
            = AvaloniaProperty.Register<SecurityTagWindow, ICommand>(
                nameof(DeleteTagCommand), defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Run once with Unit.Default when the window opens.
        /// </summary>
        public ICommand StartRefreshDataCommand {
            get => GetValue(StartRefreshDataCommandProperty);
            set => SetValue(StartRefreshDataCommandProperty, value);
        }

        /// <summary>
        /// Run once with Unit.Default when the window closes.
        /// </summary>
        public ICommand StopRefreshDataCommand {
            get => GetValue(StopRefreshDataCommandProperty);
            set => SetValue(StopRefreshDataCommandProperty, value);
        }

        /// <summary>
        /// Run with Unit.Default from the add button; the new note is expected to arrive through
        /// the collection's Add notification.
        /// </summary>
        public ICommand AddEmptyTagCommand {
            get => GetValue(AddEmptyTagCommandProperty);
            set => SetValue(AddEmptyTagCommandProperty, value);
        }

        /// <summary>
        /// Receives the note's Date, not the note object, so the view model must identify notes by
        /// Date.
        /// </summary>
        public ICommand DeleteTagCommand {
            get => GetValue(DeleteTagCommandProperty);
            set => SetValue(DeleteTagCommandProperty, value);
        }

        public SecurityTagWindow()
        {
            Initialize();
            this.Opened += this.SecurityTagWindow_Opened;
            this.Closed += this.SecurityTagWindow_Closed;

            // These Changed observables are static and fire for every SecurityTagWindow instance,
            // so each handler first checks that the sender is this window.
            _propertySubscriptions.Add(SecurityTagsProperty.Changed.Subscribe(this.SecurityTagsPropertyChanged));
            _propertySubscriptions.Add(CurrentSecurityNameProperty.Changed.Subscribe(this.CurrentSecurityNamePropertyChanged));
            _propertySubscriptions.Add(DisplayMarkColorProperty.Changed.Subscribe(this.DisplayMarkColorPropertyChanged));


            // The binding paths resolve against the DataContext, which is set after all the Bind
            // calls, so every property takes its value once the view model is assigned.
            this.Bind(StartRefreshDataCommandProperty, new Binding(nameof(SecurityTagViewModel.StartRefreshDataCommand)), BindingMode.OneWay);
            this.Bind(StopRefreshDataCommandProperty, new Binding(nameof(SecurityTagViewModel.StopRefreshDataCommand)), BindingMode.OneWay);

            this.Bind(AddEmptyTagCommandProperty, new Binding(nameof(SecurityTagViewModel.AddEmptyTagCommand)));
            this.Bind(DeleteTagCommandProperty, new Binding(nameof(SecurityTagViewModel.DeleteTagCommand)));
            this.Bind(SecurityTagsProperty, new Binding(nameof(SecurityTagViewModel.DisplayTags)));
            this.Bind(CurrentSecurityProperty, new Binding(nameof(SecurityTagViewModel.CurrentSecurity)));
            this.Bind(CurrentSecurityNameProperty, new Binding(nameof(SecurityTagViewModel.CurrentSecurityName)));
            // Binds TwoWay to a DataContext member named DisplayMarkColor, so a swatch click that
            // sets the window property is written back to the view model.
            this.Bind(DisplayMarkColorProperty, new Binding(nameof(this.DisplayMarkColor)) { Mode = BindingMode.TwoWay });

            this.DataContext = new SecurityTagViewModel();
            // Escape closes the window the same way as the close icon in the title bar.
            this.RegisterGlobalHotKey(Key.Escape, Escape_KeyDown);
            this.Focus();


        }

        private void Initialize()
        {
            // InitializeComponent must run before any FindControl call, because the named controls
            // exist only after the markup is loaded.
            this.InitializeComponent();
            this.InitScaling();

            this._titleBorder = this.FindControl<Border>("titleBorder");
            this._titleTextBlock = this.FindControl<TextBlock>("titleTextBlock");
            this._selectedTextBlock = this.FindControl<TextBlock>("selectedTextBlock");
            this._selectedStatuButton = this.FindControl<PrivotecIcon>("selectedStatuButton");
            this._contentStackPanel = this.FindControl<StackPanel>("contentStackPanel");
            this._addNewTagButton = this.FindControl<Button>("addNewTagButton");
            _addNewTagButton.Click += AddNewTagButton_Click;
            this._markColorRectangle = this.FindControl<Rectangle>("markColorRectangle");
            this._markTextBox = this.FindControl<TextBox>("markTextBox");
            _contentScrollViewer = this.FindControl<ScrollViewer>("contentScrollViewer");
            _titleBorder.PointerPressed += TitleBorder_PointerPressed;
            _markColorRectangle.PointerPressed += MarkColorRectangle_PointerPressed;
        }

        /// <summary>
        /// Builds one note block. The outer Border's Tag holds the note so the Remove handler can
        /// find the block by Date, and the delete icon's Tag holds it so its click handler can read
        /// the Date. When isContentTextFocuse is true, the text box takes focus once the block is
        /// on screen.
        /// </summary>
        private Control CreateTag(SecurityTagPM dataContext, bool isContentTextFocuse = false)
        {
            Border decorator = new Border() {
                Tag = dataContext,
                Margin = new Thickness(10),
                BorderThickness = new Thickness(0, 0, 0, 1),
                [!Border.BorderBrushProperty] = new DynamicResourceExtension("Brush.F2")
            };
            var panel = new StackPanel() { };
            var titlePanel = new DockPanel() { };
            // "tt hh" gives a 12-hour clock with the culture's AM/PM designator.
            var timeTextBlock = new TextBlock() {
                [!TextBlock.ForegroundProperty] = new DynamicResourceExtension(BrushKeys.Gray6),
                FontSize = 12,
                Text = dataContext.Date.ToString("yyyy年MM月dd日 tt hh:mm:ss"),
                HorizontalAlignment = HorizontalAlignment.Left
            };

            PrivotecIcon deleteButton = new PrivotecIcon()
            {
                Width = 14,
                Height = 14,
                Margin = new Thickness(5),
                IconHoverBack = Brushes.Transparent,
                HorizontalAlignment = HorizontalAlignment.Right,
                Tag = dataContext,
                [!PrivotecIcon.IconGeometryProperty] = new DynamicResourceExtension("DrawingGroup.Delete"),
                [!PrivotecIcon.IconHoverFillProperty] = new DynamicResourceExtension(BrushKeys.C4)
            };
            timeTextBlock.SetValue(DockPanel.DockProperty, Dock.Left);
            deleteButton.Click += DeleteTagButton_Click;
            deleteButton.SetValue(DockPanel.DockProperty, Dock.Right);

            // Two-way bound to the note's Content through its own DataContext, so edits reach the
            // note object directly.
            TextBox contentTextBox = new TextBox() {
                [!TextBlock.ForegroundProperty] = new DynamicResourceExtension(BrushKeys.Gray8),
                AcceptsReturn = true,
                AcceptsTab = false,
                TextWrapping = Avalonia.Media.TextWrapping.Wrap,
                FontSize = 14,
                BorderThickness = new Thickness(0),
                DataContext = dataContext,
                Classes = { "DarkTheme" }
            };
            contentTextBox.Bind(TextBox.TextProperty, new Binding(nameof(SecurityTagPM.Content)) { Mode = BindingMode.TwoWay });
            //Enter键按下换行
            contentTextBox.KeyBindings.Add(new KeyBinding()
            {
                Gesture = new KeyGesture(Key.Enter, KeyModifiers.None),
                Command = ReactiveCommand.Create<object>(this.ContentTextBox_EnterKeyDown),
                CommandParameter = contentTextBox
            });

            titlePanel.Children.Add(timeTextBlock);
            titlePanel.Children.Add(deleteButton);

            panel.Children.Add(titlePanel);
            panel.Children.Add(contentTextBox);


            decorator.Child = panel;

            //如果要让新增的内容自动获取焦点,直接让contentTextBox.Focus()在添加到父容器后有几率不成功,要等待界面渲染完毕后才可以设置焦点
            if (isContentTextFocuse == true) {
                // Focusing the box is deferred until the block joins the visual tree; focusing
                // right after adding it to the panel does not always succeed.
                decorator.AttachedToVisualTree += (sender, e) =>
                {
                    contentTextBox.Focusable = true;
                    contentTextBox.Focus();
                };
            }
            return decorator;
        }

        /// <summary>
        /// Builds the colour menu once: a single MenuItem whose header is a 2×3 grid of six
        /// swatches, with the item's border and padding removed.
        /// </summary>
        private ContextMenu CreateContextMenu()
        {
            ContextMenu menuContainer = new ContextMenu() {
                Classes = { "DarkTheme" }
            };
            MenuItem itemContaner
                = new MenuItem() {
                    BorderThickness = new Thickness(0),
                    Padding = new Thickness(0)
                };
            // The gesture-text and icon parts exist only after the template is applied, so they
            // are hidden here rather than at construction.
            itemContaner.TemplateApplied += (sender, e) =>
            {
                //这两个控件用户也不需要看到

                var icon = e.NameScope.Find<TextBlock>("PART_InputGestureText");
                var viewBox = e.NameScope.Find<Viewbox>("PART_IconPresenter");
                icon.IsVisible = false;
                viewBox.IsVisible = false;
            };

            Grid itemPanel = new Grid() {
                [!Panel.BackgroundProperty] = new DynamicResourceExtension("Brush.F2"),
                Margin = new Thickness(1, 0, 1, 0),
                Width = 100, Height = 60
            };

            itemPanel.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            itemPanel.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            itemPanel.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            itemPanel.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            itemPanel.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            
            // Swatches fill the grid row by row, three to a row; each argument is the row, the
            // column and the resource key stored as that swatch's Tag.
            var redMarkBorder = this.CreatColorMarkBorder(0, 0, "Brush.Red7");
            var oldGoldMarkBorder = this.CreatColorMarkBorder(0, 1, "Brush.Gold7");
            var greenMarkBorder = this.CreatColorMarkBorder(0, 2, "Brush.Pink6");

            var purpleMarkBorder = this.CreatColorMarkBorder(1, 0, "Brush.Cyan7");
            var blueMarkBorder = this.CreatColorMarkBorder(1, 1, "Brush.Green7");
            var cyanMarkBorder = this.CreatColorMarkBorder(1, 2, "Brush.Purple7");



            itemPanel.Children.Add(redMarkBorder);
            itemPanel.Children.Add(oldGoldMarkBorder);
            itemPanel.Children.Add(greenMarkBorder);
            itemPanel.Children.Add(purpleMarkBorder);
            itemPanel.Children.Add(blueMarkBorder);
            itemPanel.Children.Add(cyanMarkBorder);


            itemContaner.Header = itemPanel;

            // The menu's only entry is the swatch panel, so a click selects a colour through the
            // swatch's own PointerPressed handler.
            menuContainer.ItemsSource = new List<Object>() { itemContaner };

            return menuContainer;
        }

        /// <summary>
        /// Makes a 15×15 swatch filled from the given resource key and keeps the key in Tag so a
        /// click can hand it back as DisplayMarkColor.
        /// </summary>
        private Border CreatColorMarkBorder(int row, int column, string fillColor)
        {
            Border colorMarkBorder = new Border() {
                Width = 15,
                Height = 15,
                Margin = new Thickness(5),
                Tag = fillColor,
                CornerRadius = new CornerRadius(2)
            };
            colorMarkBorder.PointerPressed += ColorMarkBorder_PointerPressed;
            colorMarkBorder.PointerEntered += ColorMarkBorder_PointerEntered;
            colorMarkBorder.PointerExited += ColorMarkBorder_PointerExited;
            colorMarkBorder[!Border.BackgroundProperty] = new DynamicResourceExtension(fillColor);
            Grid.SetRow(colorMarkBorder, row);
            Grid.SetColumn(colorMarkBorder, column);
            return colorMarkBorder;
        }

        private static void ColorMarkBorder_PointerEntered(object sender, PointerEventArgs e)
        {
            if (sender is Border border)
            {
                // Hover grows the swatch from 15 to 18 pixels; PointerExited restores 15.
                border.Width = 18;
                border.Height = 18;
            }
        }

        private static void ColorMarkBorder_PointerExited(object sender, PointerEventArgs e)
        {
            if (sender is Border border)
            {
                border.Width = 15;
                border.Height = 15;
            }
        }

        private void ColorMarkBorder_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            if (sender is Border border)
            {
                // Sets the window property, which updates the rectangle fill and, through the
                // TwoWay binding, the view model.
                this.DisplayMarkColor = border.Tag.ToString();
            }
        }

        private void DeleteTagButton_Click(object sender, RoutedEventArgs e)
        {
            // Only a PrivotecIcon whose Tag holds a note triggers deletion; the note block itself
            // is removed later by the collection's Remove notification.
            if (sender is PrivotecIcon button && button.Tag is SecurityTagPM dataContext)
            {
                this.DeleteTagCommand?.Execute(dataContext.Date);
            }
        }

        /// <summary>
        /// Runs when a new collection is assigned. It clears the panel, then adds one block per
        /// note in collection order. Only the first note's block gets focus. A null or non-note
        /// value leaves the panel empty and subscribes to nothing.
        /// </summary>
        private void SecurityTagsPropertyChanged(AvaloniaPropertyChangedEventArgs args)
        {
            if (args.Sender != this) return;

            this._contentStackPanel.Children.Clear();

            if (args.NewValue is not IEnumerable<SecurityTagPM> newTags) return;
            var firstTags = newTags.FirstOrDefault();
            foreach (var tag in newTags)
            {
                bool isContentTextFocuse = tag == firstTags;
                var view = CreateTag(tag, isContentTextFocuse);
                this._contentStackPanel.Children.Add(view);
            }

            if (this.SecurityTags != null)
                this.SecurityTags.CollectionChanged += SecurityTags_CollectionChanged;
        }

        /// <summary>
        /// Mirrors collection changes onto the panel. Only Add and Remove change it; other actions
        /// leave the panel as it is.
        /// </summary>
        private void SecurityTags_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Each added note is inserted at index 0, so a batch ends up reversed on
                    // screen. For NewItems [A, B], A goes to the top, then B goes above it, giving
                    // B, A. The last item, B, is the one that gets focus, and it is also the
                    // topmost.
                    foreach (SecurityTagPM addedTag in e.NewItems)
                    {
                        //注意是添加在最开始
                        //将日记倒序添加到界面上
                        bool isContentTextFocuse = e.NewItems.Count - 1 == e.NewItems.IndexOf(addedTag);
                        var view = CreateTag(addedTag, isContentTextFocuse);
                        this._contentStackPanel.Children.Insert(0, view);
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach (SecurityTagPM removedTag in e.OldItems)
                    {
                        // Finds the block by matching the Tag note's Date, not by reference, so
                        // two notes with the same Date would remove whichever block comes first.
                        var deletedControl = this._contentStackPanel.Children.FirstOrDefault(item =>
                        {
                            if (item is Control control
                                && control.Tag is SecurityTagPM tag
                                && (removedTag.Date == tag.Date))
                            {
                                return true;
                            }
                            else return false;
                        });

                        this._contentStackPanel.Children.Remove(deletedControl);
                    }
                    break;
            }
        }

        private void CurrentSecurityNamePropertyChanged(AvaloniaPropertyChangedEventArgs args)
        {
            if (args.Sender != this)
                return;

            // A null name becomes an empty string in the interpolation, so the title shows empty
            // parentheses.
            var _currentSecurityName = args.NewValue?.ToString();
            this._titleTextBlock.Text = $"股市标签({_currentSecurityName})";
        }

        private void DisplayMarkColorPropertyChanged(AvaloniaPropertyChangedEventArgs args)
        {
            if (args.Sender != this)
                return;
            // A null or empty key falls back to the "Brush.Cyan7" resource, so the rectangle is
            // never left without a fill binding.
            if (args.NewValue is not string newValue || string.IsNullOrEmpty(newValue))
            {
                _markColorRectangle[!Rectangle.FillProperty] = new DynamicResourceExtension("Brush.Cyan7");
            }
            else
            {
                _markColorRectangle[!Rectangle.FillProperty] = new DynamicResourceExtension(newValue.ToString());
            }
        }

        private void SecurityTagWindow_Opened(object sender, EventArgs e)
        {
            this.StartRefreshDataCommand?.Execute(Unit.Default);
        }

        private void SecurityTagWindow_Closed(object sender, EventArgs e)
        {
            this.StopRefreshDataCommand?.Execute(Unit.Default);
            _propertySubscriptions.Dispose();
        }

        /// <summary>
        /// Scrolls to the top after adding, because new notes are inserted at the head of the
        /// panel.
        /// </summary>
        private void AddNewTagButton_Click(object sender, RoutedEventArgs e)
        {
            this.AddEmptyTagCommand?.Execute(Unit.Default);
            this._contentScrollViewer.ScrollToHome();
        }

        /// <summary>
        /// Inserts '\r' at the caret, replacing any selection, then puts the caret just after it.
        /// For "abcd" with characters 1 to 3 selected, "bc" is removed, giving "ad" with the caret
        /// at 1. The insert then gives "a\rd" and the caret moves to 2.
        /// </summary>
        private void ContentTextBox_EnterKeyDown(object sender)
        {
            if (sender is TextBox textBox)
            {
                int caretIndex = textBox.CaretIndex;

                //如果文本框内容为空,又按了直接换行,导致文本框内容一开始就是一个换行符
                if (string.IsNullOrEmpty(textBox.Text))
                {
                    // Appending to empty or null text leaves the box holding a single '\r'; with
                    // the caret at 0 it then moves to 1.
                    textBox.Text += '\r';
                }
                else
                {
                    //此时文字是有选中的,需要移除选中部分,并获取插入点
                    if (textBox.SelectionEnd != textBox.SelectionStart)
                    {
                        // SelectionStart can be past SelectionEnd after a backward selection, so
                        // the range is normalised before removing it.
                        int start = Math.Min(textBox.SelectionStart, textBox.SelectionEnd);
                        int end = Math.Max(textBox.SelectionStart, textBox.SelectionEnd);
                        textBox.Text = textBox.Text.Remove(start, end - start);

                        caretIndex = start;
                    }

                    textBox.Text = textBox.Text.Insert(caretIndex, "\r");
                }
                // SelectionStart and SelectionEnd are set to the same index along with CaretIndex,
                // so no selection remains after the insert.
                int nextCaretIndex = (caretIndex + 1);
                textBox.SelectionEnd = nextCaretIndex;
                textBox.SelectionStart = nextCaretIndex;
                textBox.CaretIndex = nextCaretIndex;
                textBox.Focus();
            }
        }

        private void TitleBorder_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            // With SystemDecorations set to None there is no system title bar, so pressing the
            // custom title border starts the window drag.
            this.BeginMoveDrag(e);
        }

        private void MarkColorRectangle_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            // The menu is built on the first click and reused afterwards, so the swatches and
            // their handlers are created only once.
            if (_colorPickerContextMenu == null)
            {
                _colorPickerContextMenu = this.CreateContextMenu();
            }
            _colorPickerContextMenu.Open(_markColorRectangle);
        }

        /// <summary>
        /// Wired from the Click of the close icon in the markup's title bar.
        /// </summary>
        private void Close_Window(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Escape_KeyDown(object sender, HotKeyEventArgs e)
        {
            this.Close();
        }
    }
}
