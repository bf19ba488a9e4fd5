/*
 * A text box that only accepts typed text which parses as an integer, and that offers a drop-down
 * list of items. Picking an item writes that item's string form into Text and closes the
 * drop-down. IsDropDownOpen holds the open state. A click handler toggles it. Selecting an item,
 * deactivating the window, or pressing the pointer in the same top level while the drop-down is
 * open clears it. Popup_Opened attaches the pointer and window handlers, and Popup_Closed detaches
 * them, so the two must run in pairs.
 */
using System;
using System.Collections;
using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Controls.Templates;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

using Avalonia.Input;
using Avalonia.Interactivity;
using System.Collections.Generic;
using Avalonia.Data.Converters;
using Avalonia.Threading;
using Avalonia.Media;
using Avalonia.VisualTree;

namespace DrabeTia.UI.Avalonia.Controls
{
	public class PrivotecSelectableTextBox : TextBox
	{
		/// <summary>
		/// The default binding mode is OneWay, so a binding without an explicit mode only pushes
		/// values into the control.
		/// </summary>
		public static readonly DirectProperty<PrivotecSelectableTextBox, bool> IsDropDownOpenProperty =
            AvaloniaProperty.RegisterDirect<PrivotecSelectableTextBox, bool>(nameof(IsDropDownOpen),
                o => o.isDropDownOpen, (o, v) => o.isDropDownOpen = v, defaultBindingMode: BindingMode.OneWay);

        public static DirectProperty<PrivotecSelectableTextBox, IEnumerable> ItemsProperty =
        AvaloniaProperty.RegisterDirect<PrivotecSelectableTextBox, IEnumerable>(nameof(Items),
            o => o.items, (o, v) => o.items = v, defaultBindingMode: BindingMode.OneWay);

        public static DirectProperty<PrivotecSelectableTextBox, IDataTemplate> ItemTemplateProperty =
        AvaloniaProperty.RegisterDirect<PrivotecSelectableTextBox, IDataTemplate>(nameof(ItemTemplate),
            o => o.itemTemplate, (o, v) => o.itemTemplate = v, defaultBindingMode: BindingMode.OneWay);

        public static readonly StyledProperty<ITemplate<IPanel>> ItemsPanelProperty = AvaloniaProperty.Register<PrivotecSelectableTextBox, ITemplate<IPanel>>(nameof(ItemsPanel));
        #region Private Fields

        private bool isDropDownOpen;
        private IEnumerable? items;
        private IDataTemplate? itemTemplate;
        /// <summary>
        /// Holds the pointer-pressed subscription made in Popup_Opened. Popup_Closed disposes it
        /// and resets it to null.
        /// </summary>
        private IDisposable? _subscritpionOnOpen;
        #endregion Private Fields

        #region Public Properties

        public bool IsDropDownOpen { get => GetValue(IsDropDownOpenProperty); set => SetAndRaise(IsDropDownOpenProperty, ref isDropDownOpen, value); }
        public IEnumerable Items { get => GetValue(ItemsProperty); set => SetAndRaise(ItemsProperty, ref items, value); }
        public IDataTemplate ItemTemplate { get => GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public ITemplate<IPanel> ItemsPanel
        {
            get => GetValue(ItemsPanelProperty);
            set => SetValue(ItemsPanelProperty, value);
        }
        #endregion Public Properties
        #region Public Constructors

        public PrivotecSelectableTextBox()
        {
            this.InitializeComponent();
        }

        #endregion Public Constructors
        #region Private Methods

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        protected override void OnTextInput(TextInputEventArgs e)
        {
            // Each chunk of input is tested on its own. "7" or "42" passes. "a", "." or a lone "-"
            // fails, because int.TryParse rejects them.
            bool IsNumeric = int.TryParse(e.Text, out _);

            if (!IsNumeric)
            {
                // Marking the event handled, rather than returning early, is what stops base
                // TextBox from inserting the rejected text.
                e.Handled = true;
            }

            base.OnTextInput(e);
        }

        #endregion Private Methods

        #region Private Methods

        private void PART_Icon_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the state, so a second click closes a drop-down that is already open.
            IsDropDownOpen = !IsDropDownOpen;
        }

        private void Root_Deactivated(object? sender, EventArgs e)
        {
            IsDropDownOpen = false;
        }

        #endregion Private Methods
        private void Popup_Closed(object? sender, EventArgs e)
        {
            // Detaches the handler added in Popup_Opened, so a window that is no longer open does
            // not keep closing the drop-down.
            if (this.GetVisualRoot() is Window window)
                window.Deactivated -= Root_Deactivated;

            // Disposing the subscription removes the tunnel handler. Without this, presses after
            // the popup closes would still run it.
            this._subscritpionOnOpen?.Dispose();
            this._subscritpionOnOpen = null;
        }

        private void Popup_Opened(object? sender, EventArgs e)
        {
            if (this.GetVisualRoot() is TopLevel topLevel)
            {
                // With a tunnel handler, the press is seen on its way down, before child elements
                // can handle it. Presses whose source lies under a different visual root are
                // ignored.
                this._subscritpionOnOpen =
                    topLevel.AddDisposableHandler(
                        InputElement.PointerPressedEvent, (s, n) =>
                        {
                            if (this.IsDropDownOpen && (n.Source as IVisual).GetVisualRoot() == topLevel)
                            {
                                this.IsDropDownOpen = false;
                            }
                        }, RoutingStrategies.Tunnel);
            }

            if (this.GetVisualRoot() is Window window)
                window.Deactivated += Root_Deactivated;
        }

        private void lstItems_SelectionChanged(object obj, SelectionChangedEventArgs arg)
        {
            // Closes first, so a selection always dismisses the list, even one that adds no item.
            this.IsDropDownOpen = false;

            // A pure deselection has no added items and leaves Text as it is. When there are
            // several, only the first added item is used.
            if (arg.AddedItems.Count > 0)
            {
                var item = arg.AddedItems[0];

                // Setting Text from code does not pass through OnTextInput, so items whose string
                // is not numeric still reach the box.
                this.Text = item.ToString();
            }
        }
	}
}
