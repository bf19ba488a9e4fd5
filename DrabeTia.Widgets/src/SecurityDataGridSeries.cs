/*
 * Shows quote rows in template columns built from a list of header descriptors, and tells
 * listeners how many whole rows fit and which columns are in view. Setting DisplayQuoteFields
 * rebuilds the columns and raises InitedUI. A change to the bound Bounds finds the horizontal
 * scroll bar, reports the line count and visible fields through SizeChangedHandle, and spreads
 * leftover pixels over the rows at the current DPI scale. Width changes, header drags and
 * horizontal scrolling are routed through RefreshWithoutLagging.ExecuteLatest and posted back to
 * the UI thread before their events fire. The scroll bar field is shared state: ActiveField,
 * GetRowActiveHeight and the scroll members fall back to empty or zero results until it has been
 * found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Media;
using Avalonia.Threading;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using Privotec.Util;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util;
using DrabeTia.Util.Extensions;

namespace DrabeTia.Widgets
{
	public partial class SecurityDataGridSeries : DataGrid
	{
		/// <summary>
		/// Names of template parts looked up in the visual tree or name scope; when a part is not
		/// found, the members that use it take their null paths and do nothing.
		/// </summary>
		private const string Horizontal_Scrollbar_Name = "PART_HorizontalScrollbar";
		private const string Horizontal_ScrollBar_UpButton = "PART_LineUpButton";
		private const string Horizontal_ScrollBar_DownButton = "PART_LineDownButton";
		private const string RowsPresenter_Name = "PART_RowsPresenter";
		
		/// <summary>
		/// Set in OnApplyTemplate; RowPixelOffset does nothing while it is null.
		/// </summary>
		private DataGridRowsPresenter _dataGridRowsPresenter = null;

		/// <summary>
		/// When true and the scroll bar is known, GetRowActiveHeight also takes the scroll bar
		/// height out of the row space.
		/// </summary>
		private bool _isNeedHorizontalScrollBar = true;
		
		/// <summary>
		/// Found by DataGrid_SizeChanged or by the HorScrollBarVisibility setter rather than at
		/// template time; until then ActiveField holds every field and HorScrollBarValue reads 0.
		/// </summary>
		private ScrollBar _dataGridHorizontalScrollBar;
		
		private Button _horizontalScrollBarUpButton;

		private Button _horizontalScrollBarDownButton;

		/// <summary>
		/// Copy of DisplayQuoteFields taken when that property changes; its order matches Columns,
		/// which ActiveField relies on when it indexes by column position.
		/// </summary>
		private List<IPrivotecDataGridHeader> _displayFields;

		/// <summary>
		/// Bound one-way to Bounds in the constructor, so every size change reaches
		/// DataGrid_SizeChanged through this property's Changed observable.
		/// </summary>
		private static readonly StyledProperty<Rect> SizeChangedProperty = AvaloniaProperty.Register<SecurityDataGridSeries, Rect>("DataGridBounds");

		/// <summary>
		/// Setting this rebuilds every column through DisplayQuoteFields_Changed; a null value is
		/// ignored and the current columns stay.
		/// </summary>
		public static readonly StyledProperty<IEnumerable<IPrivotecDataGridHeader>> DisplayQuoteFieldsProperty =
			AvaloniaProperty.Register<SecurityGridWidget, IEnumerable<IPrivotecDataGridHeader>>(nameof(DisplayQuoteFields));

		/// <summary>
		/// Reuses the stock DataGrid style and template, so the part names above resolve against
		/// that template.
		/// </summary>
		protected override Type StyleKeyOverride => typeof(DataGrid);
		
		/// <summary>
		/// The button is cached once found; while the scroll bar is still unknown the result is
		/// null and the lookup runs again on the next access.
		/// </summary>
		private Button horizontalScrollBarUpButton => _horizontalScrollBarUpButton ??= _dataGridHorizontalScrollBar?.GetVisualChild<Button>(Horizontal_ScrollBar_UpButton);

		private Button horizontalScrollBarDownButton => _horizontalScrollBarDownButton ??= _dataGridHorizontalScrollBar?.GetVisualChild<Button>(Horizontal_ScrollBar_DownButton);

		/// <summary>
		/// Whole rows that fit the current height, computed as in DataGrid_SizeChanged. Example:
		/// height 300, ColumnHeaderHeight 30, no scroll bar and RowHeight 24 give 300-30-2=268
		/// active pixels and floor(268/25)=10 lines.
		/// </summary>
		public double LineCount
		{
			get
			{
				var rowActiveHeight = GetRowActiveHeight(Bounds.Height);

				var dataGridContentLines = CalcLineCount(rowActiveHeight);

				return dataGridContentLines;
			}
		}

		public IEnumerable<IPrivotecDataGridHeader> DisplayQuoteFields => GetValue(DisplayQuoteFieldsProperty);

		/// <summary>
		/// Fields whose columns overlap the visible horizontal range. When Maximum is 0 nothing can
		/// scroll, so every field is returned. Otherwise widths are summed from the left edge, and
		/// a column is kept when its right edge passes the scroll value. The walk stops once the
		/// running offset passes the viewport plus the value.
		/// </summary>
		public List<IPrivotecDataGridHeader> ActiveField
		{
			get
			{
				var activeFields = new List<IPrivotecDataGridHeader>();
				if (_displayFields != null)
				{
					// No horizontal scroll bar (a grid whose view disables it) scrolls nothing either.
					if (_dataGridHorizontalScrollBar == null || _dataGridHorizontalScrollBar.Maximum == 0)
					{
						foreach (var f in _displayFields)
						{
							activeFields.Add(f);
						}
					}
					else
					{
						var offSetter = _dataGridHorizontalScrollBar.Value;
						var viewportSize = _dataGridHorizontalScrollBar.ViewportSize;
						var itemBeginOffSet = 0.0;
						// Frozen columns stay on screen whatever the scroll value, so they are
						// always added first; this needs _displayFields to hold at least
						// FrozenColumnCount entries.
						if (FrozenColumnCount > 0)
						{
							for (var i = 0; i < FrozenColumnCount; i++)
							{
								activeFields.Add( _displayFields[i]);
							}
						}

						for (var i = FrozenColumnCount; i < _displayFields.Count; i++)
						{
							var item = _displayFields[i];
							var width = item.Width;
							if (itemBeginOffSet + item.Width > offSetter)
							{
								if (itemBeginOffSet < offSetter)
								{
									// For a column cut by the left edge, width holds its visible
									// part; the offset still advances by the full column width.
									// Example with widths of 100, Value 150 and viewport 100: the
									// first column is skipped (offset 100), the second is kept
									// (offset 200), and the third is kept (offset 300) before the
									// walk stops.
									width = itemBeginOffSet + item.Width - offSetter;
								}

								activeFields.Add(item);
							}

							itemBeginOffSet += item.Width;
							if (itemBeginOffSet > viewportSize + offSetter)
							{
								break;
							}
						}
					}
				}

				return activeFields;
			}
		}

		/// <summary>
		/// The setter also forces the grid's HorizontalScrollBarVisibility to Visible or Hidden,
		/// never Auto; the getter returns only the stored flag.
		/// </summary>
		public bool IsNeedHorizontalScrollBar
		{
			get => _isNeedHorizontalScrollBar;

			set
			{
				HorizontalScrollBarVisibility =
					value ? ScrollBarVisibility.Visible : ScrollBarVisibility.Hidden;
				_isNeedHorizontalScrollBar = value;
			}
		}

		/// <summary>
		/// Write-only. It sets Visibility on the template scroll bar directly and caches the bar,
		/// which also lets ActiveField and GetRowActiveHeight start using it.
		/// </summary>
		public ScrollBarVisibility HorScrollBarVisibility
		{
			set
			{
				if (_dataGridHorizontalScrollBar == null)
				{
					_dataGridHorizontalScrollBar = this.GetVisualChild<ScrollBar>(Horizontal_Scrollbar_Name);
				}

				if (_dataGridHorizontalScrollBar != null)
				{
					_dataGridHorizontalScrollBar.Visibility = value;
				}
			}
		}

		/// <summary>
		/// 横向滚动条最大值
		/// </summary>
		public double HorScrollBarMaximum => _dataGridHorizontalScrollBar?.Maximum ?? 0;

		/// <summary>
		/// 横向滚动条值
		/// 外部设置时会引起<see cref="DataGridHorizontalScrollBar_Scroll"/>/<see cref="DataGridHorizontalScrollBar_ValueChanged"/>事件
		/// </summary>
		public double HorScrollBarValue
		{
			get => _dataGridHorizontalScrollBar?.Value ?? 0;
			set
			{
				// The lock guards only the read. While ValueChanged listeners are running the flag
				// is set and the write is skipped, so a value pushed back from a
				// SecurityGridHScrollValueChanged listener is not applied again.
				var bScrollValueChanging = false;
				lock (m_lockScrollValueChanging)
				{
					bScrollValueChanging = !m_bScrollValueChanging;
				}

				if (bScrollValueChanging && _dataGridHorizontalScrollBar != null)
				{
					// 引起<see cref="DataGridHorizontalScrollBar_Scroll"/>/<see cref="DataGridHorizontalScrollBar_ValueChanged"/>事件
					_dataGridHorizontalScrollBar.Value = value;
					// 在行情面板中，如果模板没有绑定触发该事件，这里帮助触发事件；其它模板是否需要参考。。。
					DataGridHorizontalScrollBar_Scroll(_dataGridHorizontalScrollBar,
							new ScrollEventArgs(ScrollEventType.ThumbTrack, value));
				}
			}
		}

		public event Action InitedUI;

		/// <summary>
		/// Raised by DataGrid_SizeChanged with the rounded line count and the ActiveField list for
		/// the new size.
		/// </summary>
		public event Action<object, SecurityDataGridSizeChangedArg> SizeChangedHandle;

		/// <summary>
		/// Raised on the UI thread after horizontal scrolling, with the scroll bar rather than the
		/// grid as sender.
		/// </summary>
		public event Action<object, List<IPrivotecDataGridHeader>> ActiveFieldsChangedHandle;

		public event Action<HeaderButton> HeaderClickHandle;

		/// <summary>
		/// Raised with the current scroll value on every ValueChanged of the scroll bar, while
		/// m_bScrollValueChanging is true.
		/// </summary>
		public event Action<double> SecurityGridHScrollValueChanged = null;

		/// <summary>
		/// The payload is SelectedItem at the moment of the double tap, which may be null.
		/// </summary>
		public event Action<object, object> DoubleClickRowHandle;

		public event Action<object, object> SelectionChangedHandle;

		/// <summary>
		/// Raised on the UI thread from ColumnWidthChangedHandleCallBack, after the change has
		/// passed through ExecuteLatest.
		/// </summary>
		public event Action<HeaderButton, AvaloniaPropertyChangedEventArgs> SecurityGridColumnWidthChangedHandle;

		/// <summary>
		/// 鼠标移入标记飘窗
		/// </summary>
		public event Action<object, Security> MarkTagPointerEnterHandler;

		/// <summary>
		/// 鼠标移出标记飘窗
		/// </summary>
		public event Action MarkTagPointerLeaveHandler;

		/// <summary>
		/// HorizontalScroll is hooked here and again by SetHorizonTalScrollHandler when no Scroll
		/// field is found. The ItemsSource and focus bindings have no Source, so they resolve
		/// against the DataContext, which must expose VirtualTable and IsFocesed; focus is only
		/// pushed out to it, never read back.
		/// </summary>
		public SecurityDataGridSeries()
		{
			Focusable = true;
			SelectionMode = DataGridSelectionMode.Single;
			CanUserResizeColumns = true;
			HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
			HorizontalScroll += DataGrid_HorizontalScroll;
			DoubleTapped += DataGrid_DoubleTapped;
			SelectionChanged += DataGrid_SelectionChanged;
			PointerPressed += SecurityDataGridSeries_PointerPressed;

			this.Bind(SizeChangedProperty,
			 new Binding
			 {
				 Source = this,
				 Path = "Bounds",
				 Mode = BindingMode.OneWay
			 });

			this.Bind(ItemsSourceProperty, new Binding
			 {
				 Path = "VirtualTable",
				 Mode = BindingMode.OneWay
			});

			this.Bind(IsFocusedProperty, new Binding()
			 {
				 Path = "IsFocesed",
				 Mode = BindingMode.OneWayToSource
			});

			// These subscriptions route size and field changes into the handlers;
			// DataGrid_SizeChanged still checks the sender type and visibility itself.
			this.GetPropertyChangedObservable(SizeChangedProperty).Subscribe(DataGrid_SizeChanged);
			this.GetPropertyChangedObservable(DisplayQuoteFieldsProperty).Subscribe(DisplayQuoteFields_Changed);
		}

		public void SetSelectedItem(int index)
		{
			SelectedIndex = index;
		}

		public void SetFocus()
		{
			if (!IsFocused)
			{
				Focus();
			}
		}

		/// <summary>
		/// Simulates a click on the template line button; does nothing until the scroll bar has
		/// been found.
		/// </summary>
		public void RaiseHorizontalScrollUp()
		{
			horizontalScrollBarUpButton?.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
		}

		public void RaiseHorizontalScrollDown()
		{
			horizontalScrollBarDownButton?.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
		}

		/// <summary>
		/// Brings the first non-frozen column into view, which is the leftmost scroll position; it
		/// is skipped when every column is frozen.
		/// </summary>
		public void RaiseHorizontalScrollHome()
		{
			if (FrozenColumnCount < Columns.Count)
			{
				//当前列
				ScrollIntoView(null, Columns[FrozenColumnCount]);
			}
		}

		/// <summary>
		/// Brings the last column into view and returns early on an empty column list.
		/// </summary>
		public void RaiseHorizontalScrollEnd()
		{
			var index = Columns.Count - 1;
			if (index < 0)
			{
				return;
			}

			ScrollIntoView(null, Columns[index]);
		}

		/// <summary>
		/// Header move handlers are attached here, so only the headers already in the presenter at
		/// this moment receive them.
		/// </summary>
		protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
		{
			base.OnApplyTemplate(e);

			_dataGridRowsPresenter = e.NameScope.Find<DataGridRowsPresenter>(RowsPresenter_Name);

			AddColumnHeaderMoveHandle(e);
		}

		#region 绑定逻辑

		/// <summary>
		/// Columns are rebuilt before InitedUI fires, so listeners see the new Columns.
		/// </summary>
		private void InitUI(List<IPrivotecDataGridHeader> displayFields)
		{
			CreateColumns(displayFields);

			InitedUI?.Invoke();
		}

		/// <summary>
		/// Each field becomes a template column. A NaN width defaults to 100 pixels, FillType maps
		/// to star sizing, and MaxWidth starts at 200. Enum.Parse throws when the field's
		/// TextAlignment is not a TextAlignment name, and the remaining fields are then left
		/// without columns.
		/// </summary>
		private void CreateColumns(List<IPrivotecDataGridHeader> displayFields)
		{
			Columns.Clear();

			if (displayFields == null)
			{
				return;
			}

			foreach (var field in displayFields)
			{
				var name = field.Name;
				var textAlignment = Enum.Parse<TextAlignment>(field.TextAlignment);
				var template = new DataTemplate();
				// IndexOf returns the first match, so a field listed twice binds both of its
				// columns to the first index.
				var index = displayFields.IndexOf(field);

				// Runs for every cell created. The cell follows its parent's size and binds to
				// SecurityDataGridColumns at the field's index on the row item, and its mark hover
				// events are forwarded through this grid.
				Func<IServiceProvider, object> resultFunc = sp =>
				{
					var cell = new DataCellControl();
					cell.Bind(HeightProperty, new Binding("$parent.Bounds.Height", BindingMode.OneWay));
					cell.Bind(WidthProperty, new Binding("$parent.Bounds.Width", BindingMode.OneWay));
					cell.DataCell.FontSize = 14;
					cell.DataCell.Padding = new Thickness(8, 0, 8, 0);
					cell.DataCell.TextAlignment = textAlignment;
					cell.DataCell.Bind(DataCellSeries.CellDataProperty,
								new Binding($"SecurityDataGridColumns[{index}]", BindingMode.OneWay));
					cell.MarkPointerEnterHandler += DataCellControl_MarkPointerEnterHandler;
					cell.MarkPointerLeaveHandler += DataCellControl_MarkPointerLeaveHandler;
					return new TemplateResult<Control>(cell, null);
				};

				template.Content = resultFunc;

				// The field is kept in Tag, so clicks and width changes on the header can be
				// traced back to it.
				var headerBtn = new HeaderButton();
				headerBtn.Bind(WidthProperty, new Binding("$parent.Bounds.Width", BindingMode.OneWay));

				headerBtn.Margin = new Thickness(8, 0, 8, 0);
				// Only Left keeps the header left aligned; every other alignment puts it on the
				// right.
				headerBtn.HorizontalContentAlignment = textAlignment == TextAlignment.Left
							? HorizontalAlignment.Left
							: HorizontalAlignment.Right;
				headerBtn.Tag = field;
				headerBtn.Click += HeaderBtn_Click;
				headerBtn.DoubleTapped += HeaderBtn_DoubleTapped;
				headerBtn.PropertyChanged += HeaderBtn_PropertyChanged;
				headerBtn.Content = name ?? "";
				var width = double.IsNaN(field.Width) ? 100 : field.Width;
				var widthType = field.WidthType.Equals(WidthUnitType.FillType)
							? DataGridLengthUnitType.Star
							: DataGridLengthUnitType.Pixel;

				var column = new DataGridTemplateColumn
				{
					Header = headerBtn,
					Width = new DataGridLength(width, widthType),
					CellTemplate = template,
					MaxWidth = 200
				};

				Columns.Add(column);
			}
		}

		/// <summary>
		/// The header width follows its column through the $parent binding, so a column resize
		/// shows up here. Changes from 0, to 0 or NaN, values flagged by IsWrong and steps under 1
		/// pixel are ignored. Example: 120 to 120.6 is dropped, while 120 to 135 writes 135 into
		/// field.Width and forwards the change.
		/// </summary>
		private void HeaderBtn_PropertyChanged(object sender, AvaloniaPropertyChangedEventArgs e)
		{
			if (e.Property == WidthProperty)
			{
				if (sender is not HeaderButton headerButton)
				{
					return;
				}

				var field = headerButton.Tag as IPrivotecDataGridHeader;
				var oldWidth = Convert.ToDouble(e.OldValue);
				var newWidth = Convert.ToDouble(e.NewValue);

				if (oldWidth == 0d || newWidth == 0d || double.IsNaN(newWidth) || newWidth.IsWrong()
				    || Math.Abs(newWidth - oldWidth) < 1)
				{
					return;
				}

				field.Width = newWidth;

				HeaderButtonPropertyChangedMode arg = new()
				{
					Sender = headerButton,
					Args = e
				};

				DoColumnWidthChangedHandle(arg);
			}
		}


		/// <summary>
		/// Reports the selected item, not a hit-tested row; SecurityDataGridSeries_PointerPressed
		/// updates SelectedItem when the pointer is pressed.
		/// </summary>
		private void DataGrid_DoubleTapped(object sender, RoutedEventArgs e)
		{
			if (sender is DataGrid grid)
			{
				DoubleClickRowHandle?.Invoke(sender, grid.SelectedItem);
			}
		}

		/// <summary>
		/// Marks the header double tap as handled, so it does not bubble to the grid and raise
		/// DoubleClickRowHandle.
		/// </summary>
		private void HeaderBtn_DoubleTapped(object sender, TappedEventArgs e)
		{
			e.Handled = true;
		}

		private void HeaderBtn_Click(object sender, RoutedEventArgs e)
		{
			var btn = sender as HeaderButton;
			HeaderClickHandle?.Invoke(btn);
		}

		private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (sender is DataGrid grid)
			{
				SelectionChangedHandle?.Invoke(sender, grid.SelectedItem);
			}
		}

		/// <summary>
		/// Does nothing while hidden. On the first call with the template in place it finds the
		/// scroll bar and attaches its handlers, removing them first so repeated calls never
		/// subscribe twice. It then reports lines and fields, spreads leftover pixels over the
		/// rows, caps frozen column widths and hooks Scroll again.
		/// </summary>
		private void DataGrid_SizeChanged(AvaloniaPropertyChangedEventArgs args)
		{
			if (args.Sender is not SecurityDataGridSeries || !(IsVisible))
			{
				return;
			}

			if (args.NewValue is Rect bounds)
			{
				if (_dataGridHorizontalScrollBar == null)
				{
					_dataGridHorizontalScrollBar =
						this.GetVisualChild<ScrollBar>(Horizontal_Scrollbar_Name);
					if (_dataGridHorizontalScrollBar != null)
					{
						_dataGridHorizontalScrollBar.DoubleTapped -=
							DataGridHorizontalScrollBar_DoubleTapped;
						_dataGridHorizontalScrollBar.DoubleTapped +=
							DataGridHorizontalScrollBar_DoubleTapped;

						_dataGridHorizontalScrollBar.ValueChanged -=
							DataGridHorizontalScrollBar_ValueChanged;
						_dataGridHorizontalScrollBar.ValueChanged +=
							DataGridHorizontalScrollBar_ValueChanged;
					}
				}

				var rowActiveHeight = GetRowActiveHeight(bounds.Height);
				var dataGridContentLines = CalcLineCount(rowActiveHeight);

				//通知内存内存操作接口调整数据承载量
				var sizeData = new SecurityDataGridSizeChangedArg
				{
					LinesCount = Convert.ToInt32(dataGridContentLines),
					ActiveFields = ActiveField
				};
				SizeChangedHandle?.Invoke(args.Sender, sizeData);

				// RowHeight plus one matches the per-line height that CalcLineCount divides by;
				// CalcRowOffset may lower or raise it in place to fit the scaled pixels.
				var rowHeight = RowHeight + 1;

				var offsetBeginIndex = CalcRowOffset(ref rowHeight,
							rowActiveHeight,
							dataGridContentLines);
				RowPixelOffset(offsetBeginIndex, rowHeight);

				SetMaxWidthToColumnHeader(bounds.Width);

				//解决横向滚动条事件丢失问题
				SetHorizonTalScrollHandler();
			}
		}

		/// <summary>
		/// Stops double taps on the scroll bar from bubbling up to DataGrid_DoubleTapped.
		/// </summary>
		private void DataGridHorizontalScrollBar_DoubleTapped(object sender, RoutedEventArgs e)
		{
			e.Handled = true;
		}

		/// <summary>
		/// True only while SecurityGridHScrollValueChanged listeners run; the HorScrollBarValue
		/// setter reads it to skip its write.
		/// </summary>
		private bool m_bScrollValueChanging = false;
		private object m_lockScrollValueChanging = new object();
		/// <summary>
		/// 横向滚动条Value更新
		/// 如果某个列的宽度被几乎撑满容器宽度，横向滚动条就会出现
		/// 横向滚动条更新后，会引起奇怪的事情，如果点击列头排序，将会清除筛选条件
		/// 临时方法为滚动条更新时，使用该锁进行屏蔽。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DataGridHorizontalScrollBar_ValueChanged(object sender, RoutedEventArgs e)
		{
			// The flag is raised only for the length of the listener call and cleared afterwards.
			lock (m_lockScrollValueChanging)
			{
				m_bScrollValueChanging = true;
			}

			SecurityGridHScrollValueChanged?.Invoke(this.HorScrollBarValue);

			lock (m_lockScrollValueChanging)
			{
				m_bScrollValueChanging = false;
			}
		}
		#endregion

		#region 依赖属性绑定

		/// <summary>
		/// A null value keeps the previous columns and field list.
		/// </summary>
		private void DisplayQuoteFields_Changed(AvaloniaPropertyChangedEventArgs args)
		{
			if (DisplayQuoteFields == null)
			{
				return;
			}

			_displayFields = DisplayQuoteFields.ToList();

			InitUI(_displayFields);
		}

		#endregion

		#region 初始化强制章处理碎片

		/// <summary>
		/// Selects the row under the pointer by hit testing and taking the DataContext of the
		/// element that was hit; an element with no DataContext leaves the selection unchanged.
		/// </summary>
		private void SecurityDataGridSeries_PointerPressed(object sender, PointerPressedEventArgs e)
		{
			var p = e.GetPosition(this);
			var result = this.InputHitTest(p);
			if (result is not StyledElement src)
			{
				return;
			}

			var item = src.DataContext;
			if (src.DataContext == null)
			{
				return;
			}

			SelectedItem = item;
		}

		#endregion

		#region 性能处理

		/// <summary>
		/// Pairs the header with its change arguments, so the callback can raise
		/// SecurityGridColumnWidthChangedHandle with both.
		/// </summary>
		private class HeaderButtonPropertyChangedMode
		{
			public HeaderButton Sender { get; set; }
			public AvaloniaPropertyChangedEventArgs Args { get; set; }
		}

		private void DoColumnWidthChangedHandle(HeaderButtonPropertyChangedMode data)
		{
			RefreshWithoutLagging.ExecuteLatest(ColumnWidthChangedHandleCallBack, data, 2000);
		}

		#endregion

		#region 标记处理

		private void DataCellControl_MarkPointerEnterHandler(object sender, Security security)
		{
			MarkTagPointerEnterHandler?.Invoke(sender, security);
		}

		private void DataCellControl_MarkPointerLeaveHandler()
		{
			MarkTagPointerLeaveHandler?.Invoke();
		}

		#endregion

		#region 数据格子Move性能相关
		/// <summary>
		/// Lowers rowHeight until all lines fit in the scaled pixels, then counts how many rows
		/// take one extra pixel to fill what is left; the adjusted rowHeight is passed back to
		/// RowPixelOffset.
		/// </summary>
		private int CalcRowOffset(ref double rowHeight, double rowActiveHeight, double dataGridContentLines)
		{
			FitRowHeight(ref rowHeight, rowActiveHeight, dataGridContentLines);
			var offset = CalcExtraPixelRowCount(ref rowHeight, rowActiveHeight, dataGridContentLines);

			return offset;
		}

		/// <summary>
		/// Divides the leftover device pixels by how much one extra logical pixel grows a row.
		/// Example at scale 1: 268 active pixels, rowHeight 25 and 10 lines give (268-250)/1=18,
		/// which is more than 10, so rowHeight becomes 26. The retry gives (268-260)/1=8, meaning 8
		/// rows of 27 and 2 of 26, which is exactly 268.
		/// </summary>
		internal static int CalcExtraPixelRowCount(ref double rowHeight, double rowActiveHeight, double dataGridContentLines)
		{
			var dpiScale = DrabeTia.Util.Formulas.GetDpiScale();
			var extraRows = (rowActiveHeight * dpiScale - Math.Round(dpiScale * rowHeight) * dataGridContentLines)
					/ (Math.Round(dpiScale * (rowHeight + 1)) - Math.Round(dpiScale * rowHeight));
			var count = (int)extraRows;
			if (dataGridContentLines > 0 && count > dataGridContentLines)
			{
				rowHeight = rowHeight + 1;
				count = CalcExtraPixelRowCount(ref rowHeight, rowActiveHeight, dataGridContentLines);
			}

			return count;
		}

		/// <summary>
		/// Steps rowHeight down one logical pixel at a time until the line count times the rounded
		/// scaled height no longer exceeds the scaled active height.
		/// </summary>
		internal static void FitRowHeight(ref double rowHeight, double rowActiveHeight, double dataGridContentLines)
		{
			var dpiScale = DrabeTia.Util.Formulas.GetDpiScale();
			var remaining = rowActiveHeight * dpiScale - Math.Round(dpiScale * rowHeight) * dataGridContentLines;
			while (remaining < 0)
			{
				rowHeight = rowHeight - 1;
				remaining = rowActiveHeight * dpiScale - Math.Round(dpiScale * rowHeight) * dataGridContentLines;
			}
		}

		/// <summary>
		/// Sets heights on the rows currently in the presenter, in order: the first offset rows get
		/// rowHeight+1 and the rest get rowHeight.
		/// </summary>
		private void RowPixelOffset(int offset, double rowHeight)
		{
			if (_dataGridRowsPresenter != null)
			{
				var count = 0;
				foreach (var item in _dataGridRowsPresenter.Children)
				{
					var row = (DataGridRow)item;
					if (count < offset)
					{
						row.Height = rowHeight + 1;
						count++;
					}
					else
					{
						row.Height = rowHeight;
					}
				}
			}
		}

		/// <summary>
		/// Each line takes RowHeight + 1 pixels, and floor drops a partly visible row; an active
		/// height below that gives 0 or a negative count.
		/// </summary>
		private double CalcLineCount(double rowActiveHeight)
		{
			var dataGridContentLines = Math.Floor(rowActiveHeight / (RowHeight + 1));

			return dataGridContentLines;
		}

		/// <summary>
		/// Takes out the column header height and, when the scroll bar is known and wanted, its
		/// height (0 when IsBad), floors the result and removes 2 more pixels.
		/// </summary>
		private double GetRowActiveHeight(double dataGridHeight)
		{
			double dataGridRowActiveSpace;
			if (_dataGridHorizontalScrollBar != null && IsNeedHorizontalScrollBar)
			{
				var horizonHeight = _dataGridHorizontalScrollBar.Height.IsBad()
							? 0
							: _dataGridHorizontalScrollBar.Height;

				var height = dataGridHeight
						- horizonHeight
						- ColumnHeaderHeight;

				dataGridRowActiveSpace = Math.Floor(height);
			}
			else
			{
				var height = dataGridHeight
						- ColumnHeaderHeight;

				dataGridRowActiveSpace = Math.Floor(height);
			}

			return dataGridRowActiveSpace - 2;
		}
		#endregion
		#region 数据格子宽度相关

		/// <summary>
		/// Each frozen column's MaxWidth becomes an equal share of the grid width less 25; for
		/// example, 800 with 2 frozen columns gives 375 each. The division runs only when
		/// FrozenColumnCount is above zero, and non-frozen columns keep the 200 set in
		/// CreateColumns.
		/// </summary>
		private void SetMaxWidthToColumnHeader(double dataGridWidth)
		{
			var index = 0;
			foreach (var col in Columns)
			{
				if (index < FrozenColumnCount)
				{
					col.MaxWidth = dataGridWidth / FrozenColumnCount - 25;
				}

				index++;
			}
		}

		/// <summary>
		/// The event is posted through InvokeAsync and not awaited, so this catch covers only the
		/// posting step and not the listeners.
		/// </summary>
		private void ColumnWidthChangedHandleCallBack(HeaderButtonPropertyChangedMode data)
		{
			try
			{
				Dispatcher.UIThread.InvokeAsync(() =>
				{
					SecurityGridColumnWidthChangedHandle?.Invoke(data.Sender, data.Args);
				});
			}
			catch (Exception ex)
			{
				Logger.Error(ex.GetMessageAndStackTrace(), true);
			}
		}

		/// <summary>
		/// Tunnel routing with handledEventsToo lets MouseMoveHandler see each move before the
		/// header does.
		/// </summary>
		private void AddColumnHeaderMoveHandle(TemplateAppliedEventArgs e)
		{

			var columnHeadersPresenter = e.NameScope.Find<DataGridColumnHeadersPresenter>("PART_ColumnHeadersPresenter");

			foreach (var item in columnHeadersPresenter.Children)
			{
				var column = item as DataGridColumnHeader;

				if (column != null)
				{
					column.AddHandler(InputElement.PointerMovedEvent, MouseMoveHandler, RoutingStrategies.Tunnel, true);
				}
			}
		}

		/// <summary>
		/// While the left button is held, the move is marked handled so the header's own handling
		/// is held back, and the latest move is replayed through MouseMoveLaggingCallBack.
		/// </summary>
		private void MouseMoveHandler(object sender, PointerEventArgs args)
		{
			if (!args.GetCurrentPoint(null).Properties.IsLeftButtonPressed)
			{
				return;
			}

			args.Handled = true;

			if (sender is DataGridColumnHeader columnHeader)
			{
				CHDownClockMode dc = new()
				{
					Sender = sender,
					DataGridColumnHeader = columnHeader,
					PointerEventArgs = args
				};
				RefreshWithoutLagging.ExecuteLatest(MouseMoveLaggingCallBack, dc, 60);
			}
		}

		private class CHDownClockMode
		{
			public object Sender { get; set; }
			public DataGridColumnHeader DataGridColumnHeader { get; set; }
			public PointerEventArgs PointerEventArgs { get; set; }
		}

		/// <summary>
		/// Finds the header's non-public DataGridColumnHeader_PointerMove by reflection and calls
		/// it on the UI thread with the stored arguments. Handled is cleared first because
		/// MouseMoveHandler set it. Nothing happens when the method is not found.
		/// </summary>
		private async void MouseMoveLaggingCallBack(CHDownClockMode datas)
		{
			try
			{
				var dataGridColumnHeader_PointerMove = datas.DataGridColumnHeader.GetType().GetMethod("DataGridColumnHeader_PointerMove", BindingFlags.Instance | BindingFlags.NonPublic);
				await Dispatcher.UIThread.InvokeAsync(() =>
				{
					if (dataGridColumnHeader_PointerMove == null || datas.PointerEventArgs == null)
					{
						return;
					}

					datas.PointerEventArgs.Handled = false;
					dataGridColumnHeader_PointerMove.Invoke(datas.DataGridColumnHeader, new object[] { datas.DataGridColumnHeader, datas.PointerEventArgs });
				});
			}
			catch (Exception ex)
			{
				Logger.Error(ex.GetMessageAndStackTrace(), true);
			}
		}
		#endregion

		#region 横向滚动条性能相关


		/// <summary>
		/// Runs on every size change. It reads the scroll bar's backing Scroll delegate by
		/// reflection, detaches every handler in it and attaches
		/// DataGridHorizontalScrollBar_Scroll, leaving that as the only listener. When the field is
		/// not found, it subscribes DataGrid_HorizontalScroll to the grid instead.
		/// </summary>
		private void SetHorizonTalScrollHandler()
		{
			var field = _dataGridHorizontalScrollBar?.GetType().GetField("Scroll", BindingFlags.Instance | BindingFlags.NonPublic);
			if (field == null)
			{
				HorizontalScroll += DataGrid_HorizontalScroll;
			}
			else
			{
				var eventHandler = (EventHandler<ScrollEventArgs>)field.GetValue(_dataGridHorizontalScrollBar);
				if (eventHandler != null)
				{
					foreach (var handler in eventHandler.GetInvocationList())
					{
						if (handler is EventHandler<ScrollEventArgs> method)
						{
							_dataGridHorizontalScrollBar.Scroll -= method;
						}
					}
				}

				_dataGridHorizontalScrollBar.Scroll += DataGridHorizontalScrollBar_Scroll;
			}
		}

		/// <summary>
		/// Carries the scroll type, so the callback can replay it on the UI thread.
		/// </summary>
		private class HBDownClockMode
		{
			public object Sender { get; set; }
			public ScrollEventType ScrollEventType { get; set; }
		}

		/// <summary>
		/// Runs for Scroll events from the bar and from the HorScrollBarValue setter; each one is
		/// handed to ExecuteLatest with the scroll type it carries.
		/// </summary>
		private void DataGridHorizontalScrollBar_Scroll(object sender, ScrollEventArgs e)
		{
			HBDownClockMode dc = new()
			{
				Sender = sender,
				ScrollEventType = e.ScrollEventType
			};
			RefreshWithoutLagging.ExecuteLatest(HorizontalScrollBarScrollCallBack, dc, 30);
		}

		/// <summary>
		/// Each listed scroll type leads to an ActiveFieldsChangedHandle report, other scroll types
		/// are ignored, and nothing is reported while the grid is hidden.
		/// </summary>
		private void DataGrid_HorizontalScroll(object sender, ScrollEventArgs e)
		{
			if (IsVisible)
			{
				switch (e.ScrollEventType)
				{
					case ScrollEventType.SmallIncrement: //横向滚动大小
					case ScrollEventType.SmallDecrement:
					case ScrollEventType.LargeIncrement:
					case ScrollEventType.LargeDecrement:
					case ScrollEventType.ThumbTrack: //滚动到指定滚动条位置
					case ScrollEventType.EndScroll:
					{
						DoHorizontalScrollHandle();
					}
					break;
				}
			}
		}

		/// <summary>
		/// Always passes the scroll bar as sender, so listeners receive the bar and not the grid.
		/// </summary>
		private void DoHorizontalScrollHandle()
		{
			RefreshWithoutLagging.ExecuteLatest(HorizontalScrollHandleCallBack, _dataGridHorizontalScrollBar, 300);
		}

		/// <summary>
		/// 横向滚动条滚动处理
		/// </summary>
		private void HorizontalScrollBarScrollCallBack(HBDownClockMode args)
		{
			// Looks up a non-public ProcessHorizontalScroll on the runtime type, calls it on the
			// UI thread with the recorded scroll type and then requests an active-field report;
			// when the method is missing, neither step happens.
			try
			{
				var mi = GetType().GetMethod("ProcessHorizontalScroll", BindingFlags.Instance | BindingFlags.NonPublic);
				Dispatcher.UIThread.InvokeAsync(() =>
				{
					if (mi == null)
					{
						return;
					}

					mi.Invoke(this, new object[] { args.ScrollEventType });
					DoHorizontalScrollHandle();
				});
			}
			catch (Exception e)
			{
				Logger.Error(e.GetMessageAndStackTrace(), true);
			}
		}

		/// <summary>
		/// ActiveField is computed inside the UI-thread callback, where it reads the scroll bar's
		/// Value and ViewportSize.
		/// </summary>
		private void HorizontalScrollHandleCallBack(object sender)
		{
			try
			{
				Dispatcher.UIThread.InvokeAsync(() =>
				{
					ActiveFieldsChangedHandle?.Invoke(sender, ActiveField);
				});
			}
			catch (Exception ex)
			{
				Logger.Error(ex.GetMessageAndStackTrace(), true);
			}
		}

		#endregion
	}
}
