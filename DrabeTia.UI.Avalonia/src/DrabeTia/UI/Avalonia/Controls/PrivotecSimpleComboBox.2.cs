/*
 * A dropdown control whose styled properties hold the items, selection, item template and open
 * state, while a bound command reports picks. The loaded markup supplies a text block, a list box
 * and a popup, found by name. Opening the popup attaches a tunnelling pointer handler on the top
 * level and, inside a window, a deactivation handler. Closing removes both, so each open must be
 * matched by a close before the next. Picking an item closes the popup first and then runs the
 * command.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.VisualTree;
using DrabeTia.Util;
using ReactiveUI;
using System.Windows.Input;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class PrivotecSimpleComboBox : UserControl
    {
        public static readonly StyledProperty<IEnumerable> ItemsProperty =
        AvaloniaProperty.Register<PrivotecSimpleComboBox, IEnumerable>(nameof(Items));

        public static readonly StyledProperty<object> SelectedItemProperty =
            AvaloniaProperty.Register<PrivotecSimpleComboBox, object>(nameof(SelectedItem));

        /// <summary>
        /// Defaults to 0, so the first row is highlighted on the first open unless a binding sets
        /// another index.
        /// </summary>
        public static readonly StyledProperty<int> SelectedIndexProperty =
            AvaloniaProperty.Register<PrivotecSimpleComboBox, int>(nameof(SelectedIndex), 0);

        public static readonly StyledProperty<IDataTemplate> ItemTemplateProperty =
            AvaloniaProperty.Register<PrivotecSimpleComboBox, IDataTemplate>(nameof(ItemTemplate));

        public static readonly StyledProperty<bool> IsDropDownOpenProperty =
            AvaloniaProperty.Register<PrivotecSimpleComboBox, bool>(nameof(IsDropDownOpen), false);

        /// <summary>
        /// A direct property backed by _selectionChangedEvent; it binds one way by default and has
        /// data validation turned on.
        /// </summary>
        public static readonly DirectProperty<PrivotecSimpleComboBox, ICommand> SelectionChangedEventProperty =
            AvaloniaProperty.RegisterDirect<PrivotecSimpleComboBox, ICommand>(nameof(SelectionChangedEventProperty)
                , (control) => control.SelectionChangedEvent, (control, command) => control.SelectionChangedEvent = command
                , null, BindingMode.OneWay, true);

        public IEnumerable Items
        {
            get { return GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public int SelectedIndex
        {
            get { return GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public IDataTemplate ItemTemplate
        {
            get { return GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public bool IsDropDownOpen
        {
            get { return GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        private ICommand _selectionChangedEvent;

        public ICommand SelectionChangedEvent { get { return _selectionChangedEvent; } set { SetAndRaise(SelectionChangedEventProperty, ref _selectionChangedEvent, value); } }
        private TextBlock txtSelected;
        private ListBox lstItems;
        private Popup popup;
        /// <summary>
        /// Holds the top-level pointer subscription only while the popup is open, and is null
        /// otherwise.
        /// </summary>
        IDisposable _subscritpionOnOpen;

        /// <summary>
        /// Root_Deactivated
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Root_Deactivated(object sender, EventArgs e)
        {
            // Losing window focus hides the popup; the close handler then detaches this handler
            // again.
            popup.IsOpen = false;
        }

        /// <summary>
        /// Popup_Closed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Popup_Closed(object sender, EventArgs e)
        {
            // Only a Window has a Deactivated event, so other top levels have nothing to detach.
            if (this.GetVisualRoot() is Window root)
            {
                root.Deactivated -= Root_Deactivated;
            }
            // Disposing removes the tunnelling pointer handler, and clearing the field lets the
            // next open store a fresh one.
            _subscritpionOnOpen?.Dispose();
            _subscritpionOnOpen = null;
        }

        /// <summary>
        /// Popup_Opened
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Popup_Opened(object sender, EventArgs e)
        {
            if (this.GetVisualRoot() is TopLevel r)
            {
                // Tunnel routing lets the top level see the press before any child handles it;
                // already handled presses are skipped.
                _subscritpionOnOpen = r.AddDisposableHandler(PointerPressedEvent, (s, n) =>
                {
                    // Popup content sits under its own visual root, so presses inside the list do
                    // not match r and leave it open. Presses inside this control are left to the
                    // toggle click, while a press elsewhere in the window closes it.
                    var src = ((RoutedEventArgs)n).Source as IVisual;
                    if (popup.IsOpen && src?.GetVisualRoot() == r && !this.IsVisualAncestorOf(src))
                        popup.IsOpen = false;
                }, RoutingStrategies.Tunnel, false);
            }
            if (this.GetVisualRoot() is Window root)
            {
                root.Deactivated += Root_Deactivated;
            }
        }

        /// <summary>
        /// Binds the three fields to named parts; they stay null until this runs, and every handler
        /// below dereferences popup.
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            txtSelected = this.FindControl<TextBlock>(nameof(txtSelected));
            lstItems = this.FindControl<ListBox>(nameof(lstItems));
            popup = this.FindControl<Popup>("PART_Popup");
        }

        /// <summary>
        /// lstItems_SelectionChanged
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="arg"></param>
        private void lstItems_SelectionChanged(object obj, RoutedEventArgs arg)
        {
            popup.IsOpen = false;
            // The argument is the control's Tag as text, not the picked item, so it is the same on
            // every pick.
            SelectionChangedEvent?.Execute(Tag.ToString());
        }

        /// <summary>
        /// ToggleDropDown_Click
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="arg"></param>
        private void ToggleDropDown_Click(object obj, RoutedEventArgs arg)
        {
            // Each click flips the state; outside presses are closed separately by the pointer
            // handler.
            popup.IsOpen = !popup.IsOpen;
            if (popup.IsOpen)
            {
                // Copies SelectedIndex into the list on every open, so the highlighted row follows
                // the bound index.
                lstItems.SelectedIndex = SelectedIndex;
            }
        }
    }
}
