/*
 * A compact drop-down picker loaded from a XAML layout: pressing the control toggles a popup list.
 * While the popup is open, a press elsewhere in the same top-level or the window losing activation
 * closes it. Opening the popup attaches those listeners and closing it detaches them, so nothing
 * stays subscribed between cycles. Picking a list entry closes the popup and runs the
 * SelectionChangedEvent command.
 */
using System;
using System.Collections;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.VisualTree;
namespace DrabeTia.UI.Avalonia.Controls
{
    public class PrivotecSimpleComboBox : UserControl
    {
        public static readonly StyledProperty<IEnumerable> ItemsProperty =
            AvaloniaProperty.Register<PrivotecSimpleComboBox, IEnumerable>(nameof(Items));
        public IEnumerable Items
        {
            get => GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        public static readonly StyledProperty<object> SelectedItemProperty =
          AvaloniaProperty.Register<PrivotecSimpleComboBox, object>(nameof(SelectedItem));
        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public static readonly StyledProperty<int> SelectedIndexProperty =
            AvaloniaProperty.Register<PrivotecSimpleComboBox, int>(nameof(SelectedIndex));
        public int SelectedIndex
        {
            get => GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public static readonly StyledProperty<IDataTemplate> ItemTemplateProperty =
           AvaloniaProperty.Register<PrivotecSimpleComboBox, IDataTemplate>(nameof(ItemTemplate));
        public IDataTemplate ItemTemplate
        {
            get => GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public static readonly StyledProperty<bool> IsDropDownOpenProperty =
          AvaloniaProperty.Register<PrivotecSimpleComboBox, bool>(nameof(IsDropDownOpen));

        public bool IsDropDownOpen
        {
            get => GetValue(IsDropDownOpenProperty);
            set => SetValue(IsDropDownOpenProperty, value);
        }

        /// <summary>
        /// Backing field for the direct property; SetAndRaise in the setter stores it and raises a
        /// change notification only when the value differs.
        /// </summary>
        ICommand _selectionChangedEvent;
        public static readonly DirectProperty<PrivotecSimpleComboBox, ICommand> SelectionChangedEventProperty =
          AvaloniaProperty.RegisterDirect<PrivotecSimpleComboBox, ICommand>(
              nameof(SelectionChangedEventProperty),
              control => control.SelectionChangedEvent,
              (control, command) => control.SelectionChangedEvent = command,
              defaultBindingMode: global::Avalonia.Data.BindingMode.OneWay,
              enableDataValidation: true);
        public ICommand SelectionChangedEvent
        {
            get { return _selectionChangedEvent; }
            set { SetAndRaise(SelectionChangedEventProperty, ref _selectionChangedEvent, value); }
        }

        /// <summary>
        /// Named parts of the XAML layout, assigned in InitializeComponent by matching names.
        /// </summary>
        private TextBlock txtSelected;
        private ListBox lstItems;
        private Popup popup;

        public PrivotecSimpleComboBox()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// Handle for the pointer-press listener from Popup_Opened; set only while the popup is
        /// open, then disposed and cleared in Popup_Closed.
        /// </summary>
        IDisposable _subscritpionOnOpen;

        private void Root_Deactivated(object sender, EventArgs e)
        {
            popup.IsOpen = false;
        }
        private void Popup_Closed(object sender, EventArgs e)
        {
            // Detaches what Popup_Opened attached, so repeated opens do not stack handlers on the
            // window or top-level.
            if (this.GetVisualRoot() is Window window)
            {
                window.Deactivated -= Root_Deactivated;
            }

            _subscritpionOnOpen?.Dispose();
            _subscritpionOnOpen = null;
        }

        private void Popup_Opened(object sender, EventArgs e)
        {
            var root = this.GetVisualRoot() as TopLevel;

            if (root != null)
            {
                // Tunnel routing lets this handler see each press in the top-level before its
                // target does. A press whose source has another visual root, such as the popup's
                // own root, leaves the popup open.
                _subscritpionOnOpen =
                    root.AddDisposableHandler(
                        InputElement.PointerPressedEvent,
                        (s, n) =>
                        {
                            if (this.popup.IsOpen && (n.Source as IVisual).GetVisualRoot() == root)
                                popup.IsOpen = false;
                        },
                        global::Avalonia.Interactivity.RoutingStrategies.Tunnel);
            }

            // Also closes the popup when the window is deactivated; unhooked again in
            // Popup_Closed.
            if (this.GetVisualRoot() is Window window)
            {
                window.Deactivated += Root_Deactivated;
            }
        }

        /// <summary>
        /// The layout must load first so the named parts exist when FindControl looks them up.
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            txtSelected = this.FindControl<TextBlock>("txtSelected");
            lstItems = this.FindControl<ListBox>("lstItems");
            popup = this.FindControl<Popup>("PART_Popup");
        }

        private void lstItems_SelectionChanged(object obj, RoutedEventArgs arg)
        {
            // Closes the popup before reporting; the command receives the control's Tag converted
            // to text.
            this.popup.IsOpen = false;
            SelectionChangedEvent?.Execute(this.Tag.ToString());
        }

        private void lstItems_LostFocus(object obj, RoutedEventArgs arg)
        {
            // Marking the event handled stops the list's LostFocus from bubbling further up the
            // tree.
            arg.Handled = true;
        }
        private void PrivotecSimpleComboBox_PointerPress(object obj, RoutedEventArgs arg)
        {
            // Each press toggles the popup; on opening, the list's selection is set from
            // SelectedIndex so the current entry shows highlighted.
            popup.IsOpen = !popup.IsOpen;
            if (this.popup.IsOpen) 
              this.lstItems.SelectedIndex = this.SelectedIndex;
        }
    }
}
