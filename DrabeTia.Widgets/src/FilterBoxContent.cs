/*
 * Shows which stock groups a FilterBlockMode filters out, either as a comma-joined label list or,
 * when IsSimple is set, a fixed ellipsis. The mode arrives through a OneTime binding whose static
 * change hook calls UpdateUI. The button opens a context menu whose single item opens a modal
 * dialog seeded with the current mode. When that dialog reports OK, the box redraws and passes the
 * new mode to the bound command. The full list is cached, so toggling IsSimple swaps texts without
 * rebuilding it.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Primitives.PopupPositioning;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Threading;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.ViewBase;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;

namespace DrabeTia.Widgets
{
	public partial class FilterBoxContent : UserControl
	{
		public event Action FilterItemClick;
		public event Action MenuClick;

		public ICommand FilterContentChanged
		{
			get => GetValue<ICommand>(FilterContentChangedProperty);
			set => SetValue<ICommand>(FilterContentChangedProperty, value);
		}

		public bool IsSimple
		{
			get => GetValue<bool>(IsSimpleProperty);
			set => SetValue<bool>(IsSimpleProperty, value);
		}

		public string SpecialWindowTitle
		{
			get => GetValue<string>(SpecialWindowTitleProperty);
			set => SetValue<string>(SpecialWindowTitleProperty, value);
		}

		/// <summary>
		/// Shown in place of the full list while IsSimple is true.
		/// </summary>
		const string _simpleText = "...";
		public static readonly StyledProperty<FilterBlockMode> FilterBlockModeProperty =
			AvaloniaProperty.Register<FilterBoxContent, FilterBlockMode>(nameof(FilterBlockMode));
		public static readonly StyledProperty<ICommand> FilterContentChangedProperty =
			AvaloniaProperty.Register<FilterBoxContent, ICommand>(nameof(FilterContentChanged));
		public static readonly StyledProperty<bool> IsSimpleProperty =
			AvaloniaProperty.Register<FilterBoxContent, bool>(nameof(IsSimple));
		public static readonly StyledProperty<string> SpecialWindowTitleProperty =
			AvaloniaProperty.Register<FilterBoxContent, string>(nameof(SpecialWindowTitle));

		/// <summary>
		/// Holds the last full list even while the ellipsis is shown, so switching IsSimple off can
		/// restore it.
		/// </summary>
		string _contentText = string.Empty;
		/// <summary>
		/// Starts as a fresh instance, so the dialog has a mode to seed even if no binding value
		/// has arrived.
		/// </summary>
		FilterBlockMode _filterBlockMode = new FilterBlockMode();

		private readonly TextBlock _filterLabel = null;
		private readonly TextBlock _filterContent = null;
		private readonly PrivotecIcon _filterButton = null;
		private readonly ContextMenu _filterContextMenu = null;

		public FilterBoxContent()
		{
			InitializeComponent();
            Focusable = false;
            // Both paths resolve against this control's DataContext. The OneTime mode means later
            // replacements of the source FilterBlockMode do not reach here; afterwards the box
            // changes only through the dialog's OK.
            this.Bind(FilterContentChangedProperty, new Avalonia.Data.Binding("FilterBlockChangedCommand", Avalonia.Data.BindingMode.OneWay));
			this.Bind(FilterBlockModeProperty, new Avalonia.Data.Binding("FilterBlockMode", Avalonia.Data.BindingMode.OneTime));

			_filterLabel = this.FindControl<TextBlock>("FilterLabel");
			_filterContent = this.FindControl<TextBlock>("FilterContent");
			_filterButton = this.FindControl<PrivotecIcon>("FilterButton");

			// Must run after FindControl because the menu's PlacementTarget is _filterButton.
			_filterContextMenu = MakeContextMenu();
            _filterButton.Click += FilterButton_Click;
        }

		static FilterBoxContent()
		{
			// Registered once for all instances; each handler picks the instance from the event
			// sender.
			FilterBlockModeProperty.Changed.Subscribe(FilterBlockModePropertyChanged);
			IsSimpleProperty.Changed.Subscribe(IsSimplePropertyChanged);
		}

		public void UpdateUI(FilterBlockMode filterBlock)
		{
			_filterBlockMode = filterBlock;
			FilterBlockEnum blockEnum = filterBlock.FilterBlock;
			// None hides both text blocks; the old text stays in _filterContent but is not
			// visible.
			if (blockEnum.Equals(FilterBlockEnum.None))
			{
				_filterLabel.IsVisible = false;
                _filterContent.IsVisible = false;
            }
			else
			{
                _filterLabel.IsVisible = true;
                _filterContent.IsVisible = true;
                // Each set flag appends its label and a comma: with SB and ST set, "创业,ST,"
                // becomes "创业,ST" after the trim below.
                StringBuilder content = new StringBuilder();
                if (blockEnum.HasFlag(FilterBlockEnum.SB))
                {
                    content.Append("创业");
                    content.Append(',');
                }
                if (blockEnum.HasFlag(FilterBlockEnum.KC))
                {
                    content.Append("科创");
                    content.Append(',');
                }
                if (blockEnum.HasFlag(FilterBlockEnum.ST))
                {
                    content.Append("ST");
                    content.Append(',');
                }
                if (blockEnum.HasFlag(FilterBlockEnum.XG))
                {
                    content.Append("新股");
                    content.Append(',');
                }
                content.Remove(content.Length - 1, 1);
				_contentText = content.ToString();
				// _contentText is refreshed in both branches, so a later IsSimple change shows the
				// current list.
				if (IsSimple)
				{
					_filterContent.Text = _simpleText;
				}
				else
				{
					_filterContent.Text= _contentText;
				}
			}
		}

		private ContextMenu MakeContextMenu()
		{
			ContextMenu contextMenu = new ContextMenu();
			contextMenu.Classes.Add("DarkTheme");
			// Opens below the button and extends toward the bottom-left.
			contextMenu.PlacementAnchor = PopupAnchor.Bottom;
			contextMenu.Placement = PlacementMode.AnchorAndGravity;
			contextMenu.PlacementGravity = PopupGravity.BottomLeft;
			contextMenu.PlacementTarget = this._filterButton;
			List<MenuItem> menus = new List<MenuItem>();
			MenuItem filterItem = new MenuItem();
			filterItem.Header = "报价表过滤";
			filterItem.PointerPressed += FilterItem_PointerPressed;
			menus.Add(filterItem);
			contextMenu.ItemsSource = menus;
			return contextMenu;
		}

		private void FilterItem_PointerPressed(object sender, Avalonia.Input.PointerPressedEventArgs e)
		{
			FilterSpecialStocksControl filterSpecialStocksControl = new FilterSpecialStocksControl();
			// The dialog starts from the cached mode; its OK comes back through
			// FilterSpecialStocksControl_OkClick.
			filterSpecialStocksControl.UpdateUI(_filterBlockMode);
			filterSpecialStocksControl.OkClick += FilterSpecialStocksControl_OkClick;
			PrivotecWindow privotecWindow = new PrivotecWindow(SpecialWindowTitle, filterSpecialStocksControl, true);
			privotecWindow.CanResize = false;
			privotecWindow.CanMin = false;
			privotecWindow.Width = 350;
			privotecWindow.MinHeight = 200;
            // Width is fixed at 350 while height follows the content, never below 200.
            privotecWindow.SizeToContent = SizeToContent.Height;
            privotecWindow.KeyDown += filterSpecialStocksControl.FilterSpecialStocksControl_KeyDown;
            // The main window of the classic desktop lifetime becomes the owner. The returned task
            // is not awaited, so FilterItemClick fires as soon as the dialog opens, not when it
            // closes.
            privotecWindow.ShowDialog((Application.Current.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime).MainWindow);
			FilterItemClick?.Invoke();
        }

		private void FilterButton_Click(object sender, RoutedEventArgs e)
		{
			_filterContextMenu.Open(_filterButton);
			// MenuClick is raised after the menu opens.
			MenuClick?.Invoke();
		}

		private void FilterSpecialStocksControl_OkClick(object sender, FilterBlockMode e)
		{
			// The box redraws before the command runs. The command receives the new
			// FilterBlockMode and is skipped when none is bound.
			UpdateUI(e);
			FilterContentChanged?.Execute(e);
		}

		private static void FilterBlockModePropertyChanged(AvaloniaPropertyChangedEventArgs args)
		{
			// Values that are not a FilterBlockMode, such as a null from an unresolved binding,
			// are ignored.
			if (args.Sender is FilterBoxContent filterBoxContent &&
			args.NewValue is FilterBlockMode filterBlock)
			{
				filterBoxContent.UpdateUI(filterBlock);
			}
		}

		private static void IsSimplePropertyChanged(AvaloniaPropertyChangedEventArgs args)
		{
			if (args.Sender is FilterBoxContent filterBoxContent &&
			args.NewValue is bool isSimple)
			{
				// Only the text is swapped, never visibility, so while the mode is None the change
				// stays hidden.
				if (isSimple)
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
