/*
 * Hosts a virtualized quote grid (securityDataGrid) next to a vertical scroll bar and turns
 * scrolling, resizing, sorting, hot keys, right-click menu actions and tag-marker hovering into
 * ICommands bound from the DataContext. The scroll bar is in row units: ViewportSize is the number
 * of visible rows, Value is the scroll offset, and Maximum plus ViewportSize stays equal to the
 * total row count. Most user actions end in RequestData, so data is fetched only for the rows now
 * in view. Replies come back through ReplySecurityList. The view model then calls the delegate it
 * received through AfterDataReplyNotify, and that call reapplies SelectionIndex to the grid. The
 * grid's handlers use securityDataGrid without null checks, so it must exist before any of them
 * fire.
 */
using Avalonia;
using Avalonia.Input;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using System.Collections.Generic;
using System;
using DrabeTia.Util.Extensions;
using Avalonia.Data;
using System.Linq;
using Avalonia.Threading;
using System.Windows.Input;
using Privotec.Core.Protocols;
using Privotec.Core;
using Privotec.Core.Extension;
using DrabeTia.Glue;
using DrabeTia.Util;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.Input;
using System.Reactive;
using Privotec.Sdk;
using Privotec.Cbas;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Newtonsoft.Json;

namespace DrabeTia.Widgets
{
	public partial class SecurityGridWidget : PrivotecControl, IHotKey
	{
		/// <summary>
		/// Holds a delegate, not a setting; the constructor stores AfterRefershVirutalTable here
		/// and pushes it to the view model through a OneWayToSource binding.
		/// </summary>
		readonly StyledProperty<Action> AfterRefershVirutalTableProperty = AvaloniaProperty.Register<SecurityGridWidget, Action>("AfterRefershVirutalTable");
		public readonly StyledProperty<List<DataField>> ActiveSecurityFieldsProperty = AvaloniaProperty.Register<SecurityGridWidget, List<DataField>>("ActiveSecurityFields");
		public readonly StyledProperty<int> SelectionIndexProperty = AvaloniaProperty.Register<SecurityGridWidget, int>("SelectionIndexProperty");
		public readonly StyledProperty<int> FrozenColumnCountProperty = AvaloniaProperty.Register<SecurityGridWidget, int>("FrozenColumnCount");
		public readonly StyledProperty<bool> IsNeedHorizontalScrollBarProperty = AvaloniaProperty.Register<SecurityGridWidget, bool>("IsNeedHorizontalScrollBar", true);
		public readonly StyledProperty<List<Security>> ReplySecurityListProperty = AvaloniaProperty.Register<SecurityGridWidget, List<Security>>("ReplySecurityList");
		public readonly StyledProperty<ICommand> RequestSecurityDataProperty = AvaloniaProperty.Register<SecurityGridWidget, ICommand>("RequestData");
		public readonly StyledProperty<ICommand> SelectionSecurityProperty = AvaloniaProperty.Register<SecurityGridWidget, ICommand>("SelectionSecurity");
		public readonly StyledProperty<ICommand> JumpToSelectionSecurityProperty = AvaloniaProperty.Register<SecurityGridWidget, ICommand>("JumpToSelectionSecurity");
		public readonly StyledProperty<ICommand> GetWatchListPanelDataProperty = AvaloniaProperty.Register<SecurityGridWidget, ICommand>("GetWatchListPanelData");
		public readonly StyledProperty<ICommand> StopRequestAgainTimerProperty = AvaloniaProperty.Register<SecurityGridWidget, ICommand>("StopRequestAgainTimer");
		public readonly StyledProperty<ICommand> ClearPushJobsProperty = AvaloniaProperty.Register<SecurityGridWidget, ICommand>("ClearPushJobs");
		public readonly StyledProperty<ICommand> DrawIndexProperty = AvaloniaProperty.Register<SecurityGridWidget, ICommand>("DrawIndex");
		public readonly StyledProperty<ICommand> DrawEmptyProperty = AvaloniaProperty.Register<SecurityGridWidget, ICommand>("DrawEmpty");
		public readonly StyledProperty<ICommand> InsertSecurityProperty = AvaloniaProperty.Register<SecurityGridWidget, ICommand>("InsertSecurity");
		public readonly StyledProperty<ICommand> DeleteSecurityProperty = AvaloniaProperty.Register<SecurityGridWidget, ICommand>("DeleteSecurity");
		public readonly StyledProperty<ICommand> FTenProperty = AvaloniaProperty.Register<SecurityGridWidget, ICommand>("FTen");
		public readonly StyledProperty<ICommand> KeyDownProperty = AvaloniaProperty.Register<SecurityGridWidget, ICommand>("KeyDownHandle");
		public readonly StyledProperty<ICommand> KeyUpProperty = AvaloniaProperty.Register<SecurityGridWidget, ICommand>("KeyUpHandle");
		public readonly StyledProperty<ICommand> SecurityGridColumnWidthChangedProperty = AvaloniaProperty.Register<SecurityGridWidget, ICommand>("SecurityGridColumnWidthChangedHandle");
		public readonly StyledProperty<ICommand> OpenSecurityTagCommandProperty = AvaloniaProperty.Register<SecurityGridWidget, ICommand>("OpenSecurityTagHandle");

		/// <summary>
		/// The only tag pop-up; hovering checks IsVisible on it so that a second pop-up is not
		/// stacked on an open one.
		/// </summary>
		PopupWindow tagPopupWindow;
		protected ContextMenu contextMenu;
		/// <summary>
		/// The HeaderButton that last took a sort, kept so its arrow can be removed when another
		/// column is sorted.
		/// </summary>
		protected object sortedColumn;
		public Grid MainGrid { get; private set; }
		/// <summary>
		/// Getter returns 0 while there is no scroll bar. The setter clamps to the range 0 to
		/// Maximum: with Maximum 80, a value of 95 becomes 80 and -3 becomes 0.
		/// </summary>
		public double ScrollValue
		{
			get
			{
				if (verticalScrollBar == null) { return 0D; }
				return verticalScrollBar.Value;
			}
			protected set
			{
				if (verticalScrollBar.IsBad()) { return; }
				if (value < 0)
				{
					verticalScrollBar.Value = 0;
					return;
				}
				if (value > verticalScrollBar.Maximum)
				{
					verticalScrollBar.Value = verticalScrollBar.Maximum;
					return;
				}
				verticalScrollBar.Value = value;
			}
		}
		public double ScrollMaximum
		{
			get
			{
				if (verticalScrollBar == null) { return 0D; }
				return verticalScrollBar.Maximum;
			}
			protected set
			{
				// Clamps to zero, so a viewport larger than the total row count leaves nothing to
				// scroll.
				if (!verticalScrollBar.IsNull()) { verticalScrollBar.Maximum = Math.Max(value, 0); }
			}
		}
		/// <summary>
		/// Visible row count; the getter returns 0 when the bar is missing or its ViewportSize
		/// fails IsBad.
		/// </summary>
		public double ScrollViewportSize
		{
			get
			{
				if (verticalScrollBar != null && !verticalScrollBar.ViewportSize.IsBad())
				{
					return verticalScrollBar.ViewportSize;
				}
				return 0D;
			}
			protected set
			{
				if (verticalScrollBar == null) { return; }
				if (value < 0) { return; }
				// Keeps Maximum + ViewportSize constant, which is the total row count. With
				// Maximum 80 and viewport 20 (100 rows), a new viewport of 25 gives Maximum 75. A
				// Maximum of 0 stays 0. Maximum has to be updated before ViewportSize changes,
				// because the old viewport is read here.
				ScrollMaximum = ScrollMaximum != 0 ? (ScrollMaximum + ScrollViewportSize - value) : 0;
				verticalScrollBar.ViewportSize = value;
			}
		}
		public int FrozenColumnCount
		{
			get => GetValue(FrozenColumnCountProperty);
			set => SetValue(FrozenColumnCountProperty, value);
		}
		public bool IsNeedHorizontalScrollBar
		{
			get => GetValue(IsNeedHorizontalScrollBarProperty);
			set => SetValue(IsNeedHorizontalScrollBarProperty, value);
		}
		public List<Security> ReplySecurityList
		{
			get => GetValue(ReplySecurityListProperty);
			set => SetValue(ReplySecurityListProperty, value);
		}
		public ICommand RequestData
		{
			get => GetValue(RequestSecurityDataProperty);
			set => SetValue(RequestSecurityDataProperty, value);
		}
		public ICommand SelectionSecurity
		{
			get => GetValue(SelectionSecurityProperty);
			set => SetValue(SelectionSecurityProperty, value);
		}
		public ICommand JumpToSelectionSecurity
		{
			get => GetValue(JumpToSelectionSecurityProperty);
			set => SetValue(JumpToSelectionSecurityProperty, value);
		}
		public ICommand GetWatchListPanelData
		{
			get => GetValue(GetWatchListPanelDataProperty);
			set => SetValue(GetWatchListPanelDataProperty, value);
		}
		public ICommand StopRequestAgainTimer
		{
			get => GetValue(StopRequestAgainTimerProperty);
			set => SetValue(StopRequestAgainTimerProperty, value);
		}
		public ICommand ClearPushJobs
		{
			get => GetValue(ClearPushJobsProperty);
			set => SetValue(ClearPushJobsProperty, value);
		}
		public ICommand DrawIndex
		{
			get => GetValue(DrawIndexProperty);
			set => SetValue(DrawIndexProperty, value);
		}
		public ICommand DrawEmpty
		{
			get => GetValue(DrawEmptyProperty);
			set => SetValue(DrawEmptyProperty, value);
		}
		public ICommand InsertSecurity
		{
			get => GetValue(InsertSecurityProperty);
			set => SetValue(InsertSecurityProperty, value);
		}
		public ICommand DeleteSecurity
		{
			get => GetValue(DeleteSecurityProperty);
			set => SetValue(DeleteSecurityProperty, value);
		}
		public ICommand FTen
		{
			get => GetValue(FTenProperty);
			set => SetValue(FTenProperty, value);
		}
		public ICommand KeyDownHandle
		{
			get => GetValue(KeyDownProperty);
			set => SetValue(KeyDownProperty, value);
		}
		public ICommand KeyUpHandle
		{
			get => GetValue(KeyUpProperty);
			set => SetValue(KeyUpProperty, value);
		}
		public ICommand SecurityGridColumnWidthChangedHandle
		{
			get => GetValue(SecurityGridColumnWidthChangedProperty);
			set => SetValue(SecurityGridColumnWidthChangedProperty, value);
		}
		public ICommand OpenSecurityTagHandle
		{
			get => GetValue(OpenSecurityTagCommandProperty);
			set => SetValue(OpenSecurityTagCommandProperty, value);
		}
		public List<DataField> ActiveSecurityFields
		{
			get => GetValue(ActiveSecurityFieldsProperty);
			set => SetValue(ActiveSecurityFieldsProperty, value);
		}
		public int SelectionIndex
		{
			get => GetValue(SelectionIndexProperty);
			set => SetValue(SelectionIndexProperty, value);
		}

		protected SecurityDataGridSeries securityDataGrid;
		protected ScrollBar verticalScrollBar;
		/// <summary>
		/// One-shot flag set by SetTableFocus; RestoreSelection consumes it so that only the next
		/// refresh moves focus into the grid.
		/// </summary>
		protected Boolean isDataGridFocusDefault = false;

        public SecurityGridWidget()
		{
			// The XAML is loaded first, then the hot keys are registered, then InitUI runs. The
			// bindings are made last, so property change handlers that touch securityDataGrid find
			// it already created.
			InitializeComponent();
			RegisterHotKey();
			InitUI();

			// 注册属性
			SetValue(AfterRefershVirutalTableProperty, new Action(AfterRefershVirutalTable));
			this.Bind(AfterRefershVirutalTableProperty, new Binding("AfterDataReplyNotify", BindingMode.OneWayToSource));
			this.Bind(ActiveSecurityFieldsProperty, new Binding("RequestSecurityField", BindingMode.TwoWay));
			this.Bind(SelectionIndexProperty, new Binding("SelectionIndex", BindingMode.OneWay));
			this.Bind(ReplySecurityListProperty, new Binding("ReplySecurityList", BindingMode.OneWay));
			// From here on, a SelectionIndex, FrozenColumnCount or IsNeedHorizontalScrollBar
			// change from the view model is applied to securityDataGrid.
			SelectionIndexProperty.Changed.Subscribe(SelectionIndexChanged);
			FrozenColumnCountProperty.Changed.Subscribe(FrozenColumnCountChanged);
			IsNeedHorizontalScrollBarProperty.Changed.Subscribe(IsNeedHorizontalScrollBarChanged);

			this.Bind(RequestSecurityDataProperty, new Binding("RequestSecurityDataCommand", BindingMode.OneWay));
			this.Bind(MarketChangedCommandProperty, new Binding("MarketChangedCommand", BindingMode.OneWay));
			this.Bind(SelectionSecurityProperty, new Binding("SelectionSecurityCommand", BindingMode.OneWay));
			this.Bind(JumpToSelectionSecurityProperty, new Binding("JumpToSelectionSecurityCommand", BindingMode.OneWay));
			this.Bind(GetWatchListPanelDataProperty, new Binding("GetWatchListPanelDataCommand", BindingMode.OneWay));
			this.Bind(StopRequestAgainTimerProperty, new Binding("StopRequestAgainTimerCommand", BindingMode.OneWay));
			this.Bind(ClearPushJobsProperty, new Binding("ClearPushJobsCommand", BindingMode.OneWay));
			this.Bind(DrawIndexProperty, new Binding("DrawIndexCommand", BindingMode.OneWay));
			this.Bind(DrawEmptyProperty, new Binding("DrawEmptyCommand", BindingMode.OneWay));
			this.Bind(InsertSecurityProperty, new Binding("InsertSecurityCommand", BindingMode.OneWay));
			this.Bind(DeleteSecurityProperty, new Binding("DeleteSecurityCommand", BindingMode.OneWay));
			this.Bind(KeyDownProperty, new Binding("KeyDownCommand", BindingMode.OneWay));
			this.Bind(FTenProperty, new Binding("FTenCommand", BindingMode.OneWay));
			this.Bind(KeyUpProperty, new Binding("KeyUpCommand", BindingMode.OneWay));
			this.Bind(SecurityGridColumnWidthChangedProperty, new Binding("SecurityGridColumnWidthChangedCommand", BindingMode.OneWay));
			// Start and stop refresh are bound OneWay like the rest, so the control only reads
			// these commands from the view model.
			this.Bind(StartRefreshDataCommandProperty, new Binding("StartRefreshDataCommand", BindingMode.Default), BindingMode.OneWay);
			this.Bind(StopRefreshDataCommandProperty, new Binding("StopRefreshDataCommand", BindingMode.Default), BindingMode.OneWay);
			this.Bind(OpenSecurityTagCommandProperty, new Binding("OpenSecuirtyTagCommand", BindingMode.OneWay));
		}
		void InitializeComponent() => AvaloniaXamlLoader.Load(this);
		/// <summary>
		/// Removing the handler before adding it keeps repeated calls from attaching duplicates.
		/// Tunnel routing with handledEventsToo set to true sees every key before child controls
		/// do.
		/// </summary>
		public void InitHotKey()
		{
			RemoveHandler(KeyDownEvent, IHotKey_KeyDown);
			AddHandler(KeyDownEvent, IHotKey_KeyDown, RoutingStrategies.Tunnel, true);
		}
		public void IHotKey_KeyDown(object sender, KeyEventArgs e)
		{
			// Every key is passed to the global hot-key manager and then marked handled, so child
			// controls never get KeyDown while this handler is attached.
			PrivotecHotKeyManager.Instance.Execute(e.Key, e.KeyModifiers);
			e.Handled = true;
		}
		private void RegisterHotKey()
		{
			this.RegisterControlHotKey(Key.F5, KeyF5AndKeyEnterHotKeyHandle);
			this.RegisterControlHotKey(Key.Enter, KeyF5AndKeyEnterHotKeyHandle);
			this.RegisterControlHotKey(Key.Down, KeyDownHotKeyHandle);
			this.RegisterControlHotKey(Key.Up, KeyUpHotKeyHandle);
			this.RegisterControlHotKey(Key.Right, KeyRightHotKeyHandle);
			this.RegisterControlHotKey(Key.Left, KeyLeftHotKeyHandle);
			this.RegisterControlHotKey(Key.Home, KeyHomeHotKeyHandle);
			this.RegisterControlHotKey(Key.End, KeyEndHotKeyHandle);
			this.RegisterControlHotKey(Key.PageDown, KeyPageDownHotKeyHandle);
			this.RegisterControlHotKey(Key.PageUp, KeyPageUpHotKeyHandle);
			this.RegisterControlHotKey(Key.Insert, KeyInsertHotKeyHandle);
			this.RegisterControlHotKey(Key.Delete, KeyDeleteHotKeyHandle);
			this.RegisterControlHotKey(Key.F10, KeyF10HotKeyHandle);
		}

		public override void MarketChanged(String market)
		{
			// A null Parent counts as hidden, so a detached control ignores market changes.
			if ((Parent?.IsVisible ?? false) && ControlIsVisible)
			{
				MarketChangedCommand?.Execute(market);
			}
		}

        public override void StartRefreshData()
        {
			// The start command runs only while the control is visible. RequestData always runs,
			// so the visible rows are fetched even when no refresh loop starts.
			if (ControlIsVisible)
			{
				StartRefreshDataCommand?.Execute(null);
			}
			RequestData?.Execute(null);
		}

        public override void StopRefreshData()
        {
			// The stop command runs only when the control is no longer visible. Push jobs and the
			// re-request timer are cleared in every case.
			if (!ControlIsVisible)
			{
				StopRefreshDataCommand?.Execute(null);
			}
			ClearPushJobs?.Execute(Unit.Default);
			StopRequestAgainTimer?.Execute(Unit.Default);
		}

		public void SetTableFocus()
		{
			// The flag is set before focusing, so the next RestoreSelection after a data reply
			// focuses the grid again, after the refresh has reset the selection.
			this.isDataGridFocusDefault = true;
			securityDataGrid.SetFocus();
		}

        public void CalcViewPortSize()
        {
			// The viewport takes the grid's visible line count, and through the ScrollViewportSize
			// setter this also shifts Maximum.
			ScrollViewportSize = securityDataGrid.LineCount;
		}

        private void SelectionIndexChanged(AvaloniaPropertyChangedEventArgs args)
		{
			if (DataContext == null) { return; }
			// Skips the call when the grid already shows this row, so a change that started in the
			// grid is not applied back to it.
			if (securityDataGrid.SelectedIndex == SelectionIndex) { return; }
			securityDataGrid.SetSelectedItem(SelectionIndex);
		}
		private void FrozenColumnCountChanged(AvaloniaPropertyChangedEventArgs args)
		{
			if (securityDataGrid != null)
			{
				securityDataGrid.FrozenColumnCount = FrozenColumnCount;
			}
		}
		private void IsNeedHorizontalScrollBarChanged(AvaloniaPropertyChangedEventArgs args)
        {
			if (securityDataGrid != null)
			{
				securityDataGrid.IsNeedHorizontalScrollBar = IsNeedHorizontalScrollBar;
			}
		}

		private void VerticalScrollBar_Scroll(object sender, Avalonia.Controls.Primitives.ScrollEventArgs e)
		{
			if (IsVisible)
			{
				// Step clicks, page clicks and the end of a drag fetch data for the new position.
				// While the thumb is being dragged, DrawIndex only redraws, so there is no request
				// on every drag tick. Other event types do nothing.
				switch (e.ScrollEventType)
				{
					case Avalonia.Controls.Primitives.ScrollEventType.SmallDecrement:
					case Avalonia.Controls.Primitives.ScrollEventType.LargeDecrement:
					case Avalonia.Controls.Primitives.ScrollEventType.SmallIncrement:
					case Avalonia.Controls.Primitives.ScrollEventType.LargeIncrement:
					case Avalonia.Controls.Primitives.ScrollEventType.EndScroll:
						RequestData?.Execute(null);
						break;
					case Avalonia.Controls.Primitives.ScrollEventType.ThumbTrack:
						DrawIndex?.Execute(Unit.Default);
						break;
				}
			}
		}

		private void SecurityDataGrid_SizeChangedHandle(object sender, Glue.SecurityDataGridSizeChangedArg sizeChangedArg)
		{
			if (!ControlIsVisible || sizeChangedArg == null)
			{
				return;
			}
			// A resize that keeps the same row count and the same active fields sends no request.
			if (ScrollViewportSize == sizeChangedArg.LinesCount && ActiveSecurityFields.SequenceEqual(sizeChangedArg.ActiveFields))
			{
				return;
			}
			ScrollViewportSize = sizeChangedArg.LinesCount;
			ActiveSecurityFields = sizeChangedArg.ActiveFields;
			// Blank rows are drawn before the request, so stale quotes are not shown at the new
			// size while the reply is pending.
			DrawEmpty?.Execute(Unit.Default);
			RequestData?.Execute(null);
		}

		private void SecurityDataGrid_PointerWheelChanged(object sender, PointerWheelEventArgs e)
		{
			// A Maximum of 0 means all rows fit, so the wheel does nothing.
			if (ScrollMaximum == 0) { return; }
			// In RowScroll mode one wheel step moves by a full viewport, which is a page;
			// otherwise it moves by ScrollHelper.NormalScrollValue.
			double value = SystemConfig.Instance.VerticalScroll == Glue.EnumVerticalScroll.RowScroll ?
				ScrollViewportSize : ScrollHelper.NormalScrollValue;
			double n = ScrollHelper.CorrectDeltaY(e.Delta.Y);
			// The sign is flipped so a positive (upward) delta lowers the offset. If CorrectDeltaY
			// gives 1 and the viewport is 20 rows, the step is -20.
			value *= -n;
			double scrollValue = ScrollValue;
			// Only when AddScrollValue reports a change is the offset written back and data
			// requested, so a scroll at either end sends nothing.
			if (ScrollHelper.AddScrollValue(ref scrollValue, ScrollMaximum, value))
			{
				ScrollValue = scrollValue;
				RequestData?.Execute(null);
			}
		}

		private void SecurityDataGrid_ActiveFieldsChangedHandle(object sender, List<Glue.DataField> activeFields)
		{
			// The view model's field list is updated before GetWatchListPanelData runs, so the
			// fetch uses the newly active columns.
			ActiveSecurityFields = activeFields;
			GetWatchListPanelData?.Execute(Unit.Default);
		}
		protected virtual void SecurityDataGrid_SortedChangedHandle(object sender, Glue.SecurityDataGridSortedArg securityDataGridSortedArg)
		{
			// The sender must be a HeaderButton whose Tag is a DataField; other senders cause a
			// null dereference here.
			HeaderButton headerButton = sender as HeaderButton;
			Glue.DataField sortDataField = headerButton.Tag as Glue.DataField;
			String displayName = String.IsNullOrEmpty(sortDataField.DisplayName) ? sortDataField.BindDisplayName : sortDataField.DisplayName;
			// A QuoteFields.zero column cannot be sorted. The grid gets its previous sort field
			// and order back, and the header text is left unchanged.
			if (sortDataField.Field.Equals(QuoteFields.zero))
			{
				securityDataGrid.SortQuoteField = securityDataGridSortedArg.OldQuoteField;
				securityDataGrid.SortOrder = securityDataGridSortedArg.OldSortOrder;
				return;
			}
			// The arrow is added to the header text, and the previously sorted header gets its
			// plain name back. A field with no DisplayName falls back to BindDisplayName.
			String sign = securityDataGridSortedArg.NewSortOrder.Equals(SortOrder.Ascending) ? "↑" : "↓";
			if (sortedColumn != null)
			{
				HeaderButton preHeaderButton = sortedColumn as HeaderButton;
				Glue.DataField preSortDataField = preHeaderButton.Tag as Glue.DataField;
				String preDisplayName = String.IsNullOrEmpty(preSortDataField.DisplayName) ? preSortDataField.BindDisplayName : preSortDataField.DisplayName;
				preHeaderButton.Content = $"{preDisplayName}";
			}
			headerButton.Content = $"{displayName}{sign}";
			sortedColumn = sender;
			// A new sort starts again from the top. BadSecurity is passed as the selection, so the
			// request is not tied to any selected row.
			ScrollValue = 0;
			var column = new Glue.SetSelectionSecurityEventArgs();
			column.Security = Security.BadSecurity;
			RequestData?.Execute(column);
		}

		private void SecurityDataGrid_DoubleClickRowHandle(object sender, Security security)
		{
			JumpToSelectionSecurity?.Execute(Unit.Default);
		}

		private void SecurityDataGrid_SelectionChangedHandle(object sender, Security security)
		{
			var column = new Glue.SetSelectionSecurityEventArgs();
			column.Security = security;
			SelectionSecurity?.Execute(column);
		}

		private void SecurityDataGrid_SecurityGridColumnWidthChangedHandle()
		{
			SecurityGridColumnWidthChangedHandle?.Execute(Unit.Default);
			// The width command runs first, then the view model gets the grid's current
			// ActiveField before the watch-list data is fetched.
			ActiveSecurityFields = securityDataGrid.ActiveField;
			GetWatchListPanelData?.Execute(Unit.Default);
		}

		private void KeyF5AndKeyEnterHotKeyHandle(object sender, HotKeyEventArgs e)
		{
			JumpToSelectionSecurity?.Execute(Unit.Default);
		}
		private void KeyDownHotKeyHandle(object sender, HotKeyEventArgs e)
		{
			// On the last visible row (SelectionIndex at least viewport - 1), moving down is left
			// to the view model's KeyDownHandle, which deals with paging.
			if (SelectionIndex >= ScrollViewportSize - 1)
			{
				KeyDownHandle?.Execute(Unit.Default);
				return;
			}

			if (ReplySecurityList != null)
			{
				int i = 0;
				if (SelectionIndex < ScrollViewportSize - 1)
				{
					i = SelectionIndex + 1;
				}
				else
				{
					i = SelectionIndex;
				}
				// Only rows that came back in the reply can be selected. With a viewport of 20, a
				// reply of 3 rows and SelectionIndex 2, i is 3. The selection then wraps to row 0
				// if cycle page turning is on, and stays on row 2 if it is off.
				int cnt = ReplySecurityList.Count;
				if (i < cnt)
				{
					securityDataGrid.SetSelectedItem(i);
				}
				if (i >= cnt && SystemConfig.Instance.IsCyclePageTurning)
				{
					securityDataGrid.SetSelectedItem(0);
				}
			}
		}
		private void KeyUpHotKeyHandle(object sender, HotKeyEventArgs e)
		{
			// At the top row, moving up is left to the view model's KeyUpHandle; otherwise the
			// selection moves up one row.
			if (SelectionIndex <= 0)
			{
				KeyUpHandle?.Execute(Unit.Default);
				return;
			}
			int i = SelectionIndex == 0 ? 0 : SelectionIndex - 1;
			securityDataGrid.SetSelectedItem(i);
		}

		private void KeyRightHotKeyHandle(object sender, HotKeyEventArgs e)
		{
			securityDataGrid.RaiseHorizontalScrollDown();
		}

		private void KeyLeftHotKeyHandle(object sender, HotKeyEventArgs e)
		{
			securityDataGrid.RaiseHorizontalScrollUp();
		}

		/// <summary>
		/// async void handler: the catch logs failures, so an exception does not escape to the
		/// dispatcher.
		/// </summary>
		private async void KeyHomeHotKeyHandle(object sender, HotKeyEventArgs e)
		{
			try
			{
				securityDataGrid.RaiseHorizontalScrollHome();
				// ActiveField is read on the UI thread at Normal priority and awaited. The view
				// model therefore has the field list for the scrolled-home columns before
				// GetWatchListPanelData runs.
				await Dispatcher.UIThread.InvokeAsync(() => ActiveSecurityFields = securityDataGrid.ActiveField, DispatcherPriority.Normal);
				GetWatchListPanelData?.Execute(Unit.Default);
			}
			catch (Exception ex)
			{
				Logger.Warning(ex.Message + ex.StackTrace, true);
			}
		}

		private async void KeyEndHotKeyHandle(object sender, HotKeyEventArgs e)
		{
			try
			{
				// Same order as Home: scroll to the last columns, then store the new field list,
				// then fetch the watch-list data.
				securityDataGrid.RaiseHorizontalScrollEnd();
				await Dispatcher.UIThread.InvokeAsync(() => ActiveSecurityFields = securityDataGrid.ActiveField, DispatcherPriority.Normal);
				GetWatchListPanelData?.Execute(Unit.Default);
			}
			catch (Exception ex)
			{
				Logger.Warning(ex.Message + ex.StackTrace, true);
			}
		}

		private void KeyPageDownHotKeyHandle(object sender, HotKeyEventArgs e)
		{
			// Page Down is sent as a synthetic wheel event with delta Y = -1, so after the sign
			// flip it scrolls forward by the same step as a wheel notch. Only Delta is read from
			// these arguments.
			Vector verctor = new Vector(0, -1);
			var securityDataGrid_PointerWheelChangedArgs = new PointerWheelEventArgs(null, null, null, new Point(), 0, null, KeyModifiers.None, verctor);
			SecurityDataGrid_PointerWheelChanged(null, securityDataGrid_PointerWheelChangedArgs);
		}
		private void KeyPageUpHotKeyHandle(object sender, HotKeyEventArgs e)
		{
			// A delta Y of +1 scrolls backward by one wheel step.
			Vector verctor = new Vector(0, 1);
			var securityDataGrid_PointerWheelChangedArgs = new PointerWheelEventArgs(null, null, null, new Point(), 0, null, KeyModifiers.None, verctor);
			SecurityDataGrid_PointerWheelChanged(null, securityDataGrid_PointerWheelChangedArgs);
		}

		private void KeyInsertHotKeyHandle(object sender, HotKeyEventArgs e)
		{
			InsertSecurity?.Execute(Unit.Default);
		}

		private void KeyDeleteHotKeyHandle(object sender, HotKeyEventArgs e)
		{
			DeleteSecurity?.Execute(Unit.Default);
		}

		private void KeyF10HotKeyHandle(object sender, HotKeyEventArgs e)
		{
			FTen?.Execute(Unit.Default);
		}

		private void InsertSelfItem_PointerReleased(object sender, PointerReleasedEventArgs e)
		{
			InsertSecurity?.Execute(Unit.Default);
			// Besides inserting, the click is reported through PrivotecCbas as a right-click
			// action, with the label path given by these strings.
			PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Right_value = CbasUserInput.Down }, new string[] { "列表", "鼠标右键", "加自选" });
		}

		private void DeleteSelfItem_PointerReleased(object sender, PointerReleasedEventArgs e)
		{
			DeleteSecurity?.Execute(Unit.Default);
			PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Right_value = CbasUserInput.Down }, new string[] { "列表", "鼠标右键", "删自选" });
		}

		private void SecurityTagItem_PointerPressed(object sender, PointerPressedEventArgs e)
		{
			OpenSecurityTagHandle?.Execute(Unit.Default);
		}

		private void SecurityDataGrid_PointerReleased(object sender, PointerReleasedEventArgs e)
		{
			// On a right-button release the menu opens only if the hit element belongs to a row
			// with a valid security, so empty space and placeholder rows get no menu.
			PointerPoint point = e.GetCurrentPoint(securityDataGrid);
			if (point.Properties.PointerUpdateKind.Equals(PointerUpdateKind.RightButtonReleased))
			{
				if (!(securityDataGrid.InputHitTest(point.Position) is StyledElement visual)) { return; }
				Security security = (visual.DataContext as Glue.SecurityGridRow)?.Security;
				if (security.IsBad() || security.IsBadSecurity()) { return; }
				OpeningContextMenu();
				contextMenu.Open(securityDataGrid);
			}
			// For any release on the grid, the grid's selected row is sent to the view model, so
			// the selection stays in sync after mouse clicks.
			if (sender is SecurityDataGridSeries dataGrid)
			{
				if (dataGrid.SelectedItem is Glue.SecurityGridRow securityGridRow)
				{
					var column = new Glue.SetSelectionSecurityEventArgs();
					column.Security = securityGridRow.Security;
					SelectionSecurity?.Execute(column);
				}
			}
		}

		private void SecurityDataGrid_MarkTagPointerEnterHandler(object sender, Security security)
		{
			if (sender is Control target)
			{
				// Hovering does nothing if a pop-up is already open or there is no security, which
				// keeps it to one pop-up at a time.
				if (security == null || (tagPopupWindow != null && tagPopupWindow.IsVisible)) { return; }
				var tagInfo = SecurityTagService.Instance.GetLastestTag(security);
				if (tagInfo == null) { return; }
				// A 12-hour time with an AM/PM designator (tt). A null tag Content is shown as an
				// empty string.
				string formatDate = tagInfo.Date.ToString("yyyy年MM月dd日 tt hh:mm:ss");
				string formatContent = tagInfo.Content == null ? String.Empty : tagInfo.Content;
				tagPopupWindow = CreateContextMenu(formatDate, formatContent);
				// The pop-up opens under the hovered marker, and the leave handler closes it.
				tagPopupWindow.Open(target, PlacementMode.Bottom);
			}
		}

		private void SecurityDataGrid_MarkTagPointerLeaveHandler()
		{
			if (tagPopupWindow != null && tagPopupWindow.IsVisible)
			{
				tagPopupWindow.Close();
			}
		}

		private PopupWindow CreateContextMenu(string date, string content)
		{
			// The pop-up is 300 wide and at most 300 high. Long content wraps and is cut with an
			// ellipsis. The background is a dynamic resource, so it follows theme changes.
			PopupWindow window = new PopupWindow();
			//顶级布局
			Grid grid = new Grid()
			{
				Margin = new Thickness(1, 0,1,0),	//左，上，右，下
				Width = 300,
				MaxHeight = 300,
				[!Grid.BackgroundProperty] = new DynamicResourceExtension("Brush.F2")
			};
			//纵向排列
			StackPanel bottomStackPanel = new StackPanel();
			//窗口顶部 - 日期
			TextBlock dateBlock = new TextBlock() { Text = date };
			//窗口中间 - 内容
			TextBlock contentBlock = new TextBlock()
			{
				TextWrapping = TextWrapping.Wrap,
				TextTrimming = TextTrimming.CharacterEllipsis,
				Text = content
			};
			bottomStackPanel.Children.Add(dateBlock);
			bottomStackPanel.Children.Add(contentBlock);
			grid.Children.Add(bottomStackPanel);
			window.Child = grid;
			return window;
		}
		private void AfterRefershVirutalTable()
		{
			// The view model may call this from a worker thread. Off the UI thread, the selection
			// restore is queued to the dispatcher rather than run directly.
			if (Dispatcher.UIThread.CheckAccess())
			{
				RestoreSelection();
			}
			else
			{
				Dispatcher.UIThread.InvokeAsync(RestoreSelection, DispatcherPriority.Normal);
			}
		}

		#region 右键菜单
		/// <summary>
		/// Shows the Insert-gesture item only for rows that are not IsSelfStock, and the
		/// Delete-gesture item only for rows that are. Rows with no columns leave the menu as it
		/// was. Every item in contextMenu.Items must be a MenuItem for this loop to run.
		/// </summary>
		protected virtual void OpeningContextMenu()
		{
			if (contextMenu == null) { return; }
			var tag = securityDataGrid.SelectedItem as Glue.SecurityGridRow;
			if (tag == null) { return; }
			var column = tag.SecurityDataGridColumns.FirstOrDefault();
			if (column == null) { return; }
			foreach (MenuItem item in contextMenu.Items)
			{
				if (item.InputGesture != null && item.InputGesture.Key == Key.Insert)
				{
					if (tag.IsSelfStock)
					{
						item.IsVisible = false;
					}
					else
					{
						item.IsVisible = true;
					}
				}
				if (item.InputGesture != null && item.InputGesture.Key == Key.Delete)
				{
					if (tag.IsSelfStock)
					{
						item.IsVisible = true;
					}
					else
					{
						item.IsVisible = false;
					}
				}
			}
		}
		#endregion
		#region 其它方法
		private void RestoreSelection()
		{
			// Reapplies the view model's SelectionIndex after a refresh. Focus moves to the grid
			// only once after SetTableFocus, so later refreshes do not take focus from other
			// controls.
			securityDataGrid.SetSelectedItem(SelectionIndex);
			if (isDataGridFocusDefault)
			{
				securityDataGrid.SetFocus();
				isDataGridFocusDefault = false;
			}
		}
        #endregion

    }

}
