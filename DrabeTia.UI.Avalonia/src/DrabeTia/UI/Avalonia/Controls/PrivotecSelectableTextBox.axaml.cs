/*
 * Numeric text box that blocks typed chunks int.TryParse rejects and shows a popup list of
 * suggested values from its template. IsDropDownOpen is bound two-way to the popup's IsOpen, so
 * every path opens or closes the popup by setting this property. When the popup opens, it hooks a
 * window-wide pointer handler and the window's Deactivated event, and either one closes it. When
 * it closes, both hooks are removed, so the open and close handlers must stay paired. Picking a
 * list entry writes its ToString into Text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.VisualTree;

namespace DrabeTia.UI.Avalonia.Controls
{
    public partial class PrivotecSelectableTextBox : TextBox
    {
        /// <summary>
        /// Registered with a OneWay default binding mode, but the template binds it two-way to
        /// PART_Popup.IsOpen, so changes made by the popup flow back here.
        /// </summary>
        public static readonly DirectProperty<PrivotecSelectableTextBox, bool> IsDropDownOpenProperty =
            AvaloniaProperty.RegisterDirect<PrivotecSelectableTextBox, bool>(nameof(IsDropDownOpen), ctrl => ctrl.isDropDownOpen, (ctrl, value) => ctrl.isDropDownOpen = value, unsetValue: false, defaultBindingMode: BindingMode.OneWay, enableDataValidation: false);

        public static DirectProperty<PrivotecSelectableTextBox, IEnumerable> ItemsProperty = AvaloniaProperty.RegisterDirect<PrivotecSelectableTextBox, IEnumerable>(nameof(Items), ctrl => ctrl.items, (ctrl, value) => ctrl.items = value);

        public static DirectProperty<PrivotecSelectableTextBox, IDataTemplate> ItemTemplateProperty = AvaloniaProperty.RegisterDirect<PrivotecSelectableTextBox, IDataTemplate>(nameof(ItemTemplate), ctrl => ctrl.itemTemplate, (ctrl, value) => ctrl.itemTemplate = value);

        public static readonly StyledProperty<ITemplate<Panel>> ItemsPanelProperty = AvaloniaProperty.Register<PrivotecSelectableTextBox, ITemplate<Panel>>(nameof(ItemsPanel));

        private bool isDropDownOpen;

        private IEnumerable items = null;

        private IDataTemplate itemTemplate;
        /// <summary>
        /// Non-null only while the popup is open: set in Popup_Opened and disposed and cleared in
        /// Popup_Closed.
        /// </summary>
        private IDisposable? _subscritpionOnOpen;

        public bool IsDropDownOpen
        {
            get { return GetValue(IsDropDownOpenProperty); }
            set { SetAndRaise(IsDropDownOpenProperty, ref isDropDownOpen, value); }
        }

        public IEnumerable Items
        {
            get { return GetValue(ItemsProperty); }
            set { SetAndRaise(ItemsProperty, ref items, value); }
        }

        public IDataTemplate ItemTemplate
        {
            get { return GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }
        public ITemplate<Panel> ItemsPanel
        {
            get { return GetValue(ItemsPanelProperty); }
            set { SetValue(ItemsPanelProperty, value); }
        }

        public PrivotecSelectableTextBox()
        {
            InitializeComponent();
        }

        protected override void OnTextInput(TextInputEventArgs e)
        {
            // The whole chunk is parsed, so typing "7" passes while "a" or a lone "-" is blocked;
            // a multi-character chunk such as "-12" would still pass.
            if (!int.TryParse(e.Text, out _))
                e.Handled = true;

            base.OnTextInput(e);
        }

        /// <summary>
        /// Wired to the PART_Icon button in the template.
        /// </summary>
        private void PART_Icon_Click(object? sender, RoutedEventArgs e)
        {
            IsDropDownOpen = !IsDropDownOpen;
        }

        private void Root_Deactivated(object? sender, EventArgs e)
        {
            IsDropDownOpen = false;
        }

        private void Popup_Closed(object? sender, EventArgs e)
        {
            // Removing a handler that was never added does nothing, so this is harmless if the
            // root was not a Window when the popup opened.
            if (this.VisualRoot is Window root)
            {
                root.Deactivated -= Root_Deactivated;
            }

            _subscritpionOnOpen?.Dispose();
            _subscritpionOnOpen = null;
        }

        private void Popup_Opened(object? sender, EventArgs e)
        {
            if (this.VisualRoot is TopLevel tl)
            {
                // Tunnel routing lets the window see a press before the clicked control does. The
                // visual-root check skips presses inside the popup, which has its own root, so
                // clicks on the list do not close it before the selection is made.
                _subscritpionOnOpen = tl.AddDisposableHandler(InputElement.PointerPressedEvent, (s, i) =>
                {
                    if (IsDropDownOpen && i.Source is Visual v && v.GetVisualRoot() == tl
                        && !(v.FindAncestorOfType<Button>(true) is Button b && this.IsVisualAncestorOf(b)))
                    {
                        IsDropDownOpen = false;
                    }
                }, routes: RoutingStrategies.Tunnel, handledEventsToo: false);
            }

            if (this.VisualRoot is Window root)
            {
                root.Deactivated += Root_Deactivated;
            }

        }

        private void lstItems_SelectionChanged(object? obj, SelectionChangedEventArgs arg)
        {
            IsDropDownOpen = false;
            // AddedItems is empty when the selection is only cleared, and then Text stays
            // unchanged.
            if (arg.AddedItems.Count > 0)
            {
                var item = arg.AddedItems[0];
                this.Text = item.ToString();
            }
        }
    }
}
