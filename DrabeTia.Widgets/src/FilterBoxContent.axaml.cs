/*
 * Shows a summary of which special-stock categories are filtered out. Clicking the summary opens a
 * modal FilterSpecialStocksControl dialog. When OK is pressed there, the display is rebuilt and
 * the FilterContentChanged command runs with the chosen mode. IsSimple swaps the list for "..."
 * while keeping the full text, so it can be restored without rebuilding. The static constructor
 * subscribes to property changes for every instance, so setting FilterBlockMode or IsSimple
 * redraws the control.
 */
using System;
using System.Reactive.Linq;
using System.Text;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.Controls;

namespace DrabeTia.Widgets
{
    public partial class FilterBoxContent : UserControl
    {
        public static readonly StyledProperty<FilterBlockMode> FilterBlockModeProperty =
            AvaloniaProperty.Register<FilterBoxContent, FilterBlockMode>(nameof(FilterBlockMode));

        public static readonly StyledProperty<ICommand> FilterContentChangedProperty =
            AvaloniaProperty.Register<FilterBoxContent, ICommand>(nameof(FilterContentChanged));

        /// <summary>
        /// Raised right after the dialog is opened, not when it closes.
        /// </summary>
        public event Action FilterItemClick;

        /// <summary>
        /// Raised after the context menu has been opened.
        /// </summary>
        public event Action MenuClick;

        public ICommand FilterContentChanged
        {
            get => GetValue(FilterContentChangedProperty);
            set => SetValue(FilterContentChangedProperty, value);
        }

        public static readonly StyledProperty<bool> IsSimpleProperty =
            AvaloniaProperty.Register<FilterBoxContent, bool>(nameof(IsSimple), false);

        public bool IsSimple
        {
            get => GetValue(IsSimpleProperty);
            set => SetValue(IsSimpleProperty, value);
        }

        public static readonly StyledProperty<string> SpecialWindowTitleProperty =
            AvaloniaProperty.Register<FilterBoxContent, string>(nameof(SpecialWindowTitle));

        public string SpecialWindowTitle
        {
            get => GetValue(SpecialWindowTitleProperty);
            set => SetValue(SpecialWindowTitleProperty, value);
        }

        private readonly TextBlock _filterLabel;
        private readonly TextBlock _filterContent;
        private readonly PrivotecIcon _filterButton;
        /// <summary>
        /// Full category list, kept even in simple mode so IsSimplePropertyChanged can put it back.
        /// </summary>
        private string _contentText;
        private const string _simpleText = "...";
        private readonly ContextMenu _filterContextMenu;

        /// <summary>
        /// Last mode passed to UpdateUI. It becomes the starting selection of the dialog.
        /// </summary>
        private FilterBlockMode _filterBlockMode;

        static FilterBoxContent()
        {
            FilterBlockModeProperty.Changed.Subscribe(FilterBlockModePropertyChanged);
            IsSimpleProperty.Changed.Subscribe(IsSimplePropertyChanged);
        }

        /// <summary>
        /// Builds the text from the flags in a fixed order, each label followed by a full-width
        /// comma. For example, CYB|ST yields "创业，ST".
        /// </summary>
        public void UpdateUI(FilterBlockMode filterBlock)
        {
            _filterBlockMode = filterBlock;
            var flag = filterBlock.FilterBlock;
            // With no flags set, both the label and the text are hidden, and _contentText keeps
            // its previous value.
            if (flag.Equals(FilterBlockEnum.None))
            {
                _filterLabel.IsVisible = false;
                _filterContent.IsVisible = false;
                return;
            }
            _filterLabel.IsVisible = true;
            _filterContent.IsVisible = true;
            var contentBuilder = new StringBuilder();
            if (flag.HasFlag(FilterBlockEnum.CYB))
            {
                contentBuilder.Append("创业");
                contentBuilder.Append('，');
            }
            if (flag.HasFlag(FilterBlockEnum.KCB))
            {
                contentBuilder.Append("科创");
                contentBuilder.Append('，');
            }
            if (flag.HasFlag(FilterBlockEnum.ST))
            {
                contentBuilder.Append("ST");
                contentBuilder.Append('，');
            }
            if (flag.HasFlag(FilterBlockEnum.XGJYRHGQ))
            {
                contentBuilder.Append("新股");
                contentBuilder.Append('，');
            }
            // Drops the trailing separator left by the last appended label.
            contentBuilder.Remove(contentBuilder.Length - 1, 1);
            _contentText = contentBuilder.ToString();
            // The full text is stored first, so switching IsSimple later shows the current list.
            if (IsSimple)
            {
                _filterContent.Text = _simpleText;
            }
            else
            {
                _filterContent.Text = _contentText;
            }
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        private void FilterItem_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            // A new dialog control is created on every press, starting from the last applied mode.
            var filterSpecialStocksControl = new FilterSpecialStocksControl();
            filterSpecialStocksControl.UpdateUI(_filterBlockMode);
            filterSpecialStocksControl.OkClick += FilterSpecialStocksControl_OkClick;
            var window = new PrivotecWindow(SpecialWindowTitle, filterSpecialStocksControl, true)
            {
                CanResize = false,
                CanMin = false
            };
            // Width is fixed at 350, and height follows the content with a floor of 200.
            window.Width = 350;
            window.MinHeight = 200;
            window.SizeToContent = SizeToContent.Height;
            // Key presses on the window are forwarded to the dialog control's handler.
            window.KeyDown += filterSpecialStocksControl.FilterSpecialStocksControl_KeyDown;
            // ShowDialog returns a task that is not awaited, so execution continues immediately.
            window.ShowDialog((Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime).MainWindow);
            FilterItemClick?.Invoke();
        }

        private void FilterButton_Click(object sender, RoutedEventArgs e)
        {
            _filterContextMenu.Open(_filterButton);
            MenuClick?.Invoke();
        }

        /// <summary>
        /// Updates the display and the field but not the FilterBlockMode styled property. It then
        /// hands the new mode to the bound command, if any.
        /// </summary>
        private void FilterSpecialStocksControl_OkClick(object sender, FilterBlockMode e)
        {
            UpdateUI(e);
            FilterContentChanged?.Execute(e);
        }

        private static void FilterBlockModePropertyChanged(AvaloniaPropertyChangedEventArgs args)
        {
            // The subscription fires for every instance, so the sender and value types are checked
            // before use.
            if ((args.Sender is FilterBoxContent filterBoxContent) && (args.NewValue is FilterBlockMode newValue))
            {
                filterBoxContent.UpdateUI(newValue);
            }
        }

        private static void IsSimplePropertyChanged(AvaloniaPropertyChangedEventArgs args)
        {
            if ((args.Sender is FilterBoxContent filterBoxContent) && args.NewValue is bool flag)
            {
                // Sets the text directly without rebuilding. If UpdateUI has not run yet,
                // _contentText is null and the text is cleared.
                if (flag)
                {
                    filterBoxContent._filterContent.Text = _simpleText;
                }
                else
                {
                    filterBoxContent._filterContent.Text = filterBoxContent._contentText;
                }
            }
        }
    }
}
