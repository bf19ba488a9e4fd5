/*
 * A radio-style button paired with a popup list of BlockStockItem entries, whose template binds to
 * the control's own properties. Pressing a list entry arms a flag and assigns SelectedItem, whose
 * direct-property setter sets Title and closes the drop-down. Closing while armed raises
 * ItemsSelectClick, runs Command with the selected item and checks the button. Each time the popup
 * opens, the list's highlighted row is resynced to SelectedItem.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using DrabeTia.Glue;
using System.Collections.Generic;
using System;

namespace DrabeTia.UI.Avalonia.Controls
{
    /// <summary>
    /// 列表按钮
    /// </summary>
    public partial class BlockComboRadio:BlockRadio
    {
        protected override Type StyleKeyOverride => typeof(BlockComboRadio);

        public BlockComboRadio()
        {
            InitializeComponent();
            // The template's {Binding Items} and {Binding SelectedItem} resolve against the
            // control itself because of this.
            DataContext = this;
        }

        /// <summary>
        /// The third argument makes the value inherited by child controls, and the default binding
        /// mode is one-way.
        /// </summary>
        public static readonly StyledProperty<IEnumerable<BlockStockItem>> ItemsProperty =
           AvaloniaProperty.Register<BlockComboRadio, IEnumerable<BlockStockItem>>(
               nameof(Items), default, true, BindingMode.OneWay);
        public IEnumerable<BlockStockItem> Items
        {
            get => GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }


        public static readonly DirectProperty<BlockComboRadio, BlockStockItem> SelectedItemProperty =
            AvaloniaProperty.RegisterDirect<BlockComboRadio, BlockStockItem>(
                nameof(SelectedItemProperty), radio => radio.SelectedItem, (radio, select) =>
                {
                    radio._selectedItem = select;
                    // Command runs here only when the button is already checked and no list pick is
                    // pending; a pick in the list gets its Command run through the IsDropDownOpen setter instead.
                    if (radio.IsChecked==true && !radio._isReadyToChange)
                        radio.Command?.Execute(select);
                    radio.Title = select?.Name;
                    // Closing here synchronously enters the IsDropDownOpen setter, which finishes
                    // a pick made in the list.
                    radio.IsDropDownOpen = false;
                }, defaultBindingMode: BindingMode.OneWay, enableDataValidation: true);
        private BlockStockItem _selectedItem;
        public BlockStockItem SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                SetValue(SelectedItemProperty, value);
            }
        }
        public static readonly StyledProperty<string> TitleProperty =
AvaloniaProperty.Register<BlockComboRadio, string>(nameof(Title));

        public string Title
        {
            get => GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }
        internal static readonly StyledProperty<bool> IsDropDownOpenProperty =
     AvaloniaProperty.Register<BlockComboRadio, bool>(nameof(IsDropDownOpen));

        internal bool IsDropDownOpen
        {
            get => GetValue(IsDropDownOpenProperty);
            set
            {
                SetValue(IsDropDownOpenProperty, value);   
                // Only a close that follows a press on a list entry counts as a pick; a
                // light-dismiss or arrow-toggle close leaves the flag false.
                if (!value && _isReadyToChange)
                {
                    this.ItemsSelectClick?.Invoke(this, null);
                    this.Command?.Execute(this.SelectedItem);
                    this.IsChecked = true;
                }
                // Cleared on every assignment, open or close, so one press yields at most one
                // pick.
                _isReadyToChange = false;
            }
        }
        public event EventHandler<RoutedEventArgs> ItemsSelectClick;
        private bool _isReadyToChange;
        private void TextBlock_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            // The flag must be set before SelectedItem, because that assignment closes the popup
            // and reads the flag right away.
            _isReadyToChange = true;
            var txtb = (TextBlock)sender;
           SelectedItem = txtb.Tag as BlockStockItem;
        }

        private void Popup_Opened(object sender, EventArgs e)
        {
            var popup = (Popup)sender;
            var popupChild = popup.Child as Border;
            // This walks Popup, Border, PrivotecScrollViewer, then ListBox; if any step is a
            // different type, list is null and nothing is selected.
            var list = (popupChild?.Child as PrivotecScrollViewer)?.Content as ListBox;
            if (list != null) list.SelectedItem = SelectedItem;
        }
    }
}
