/*
 * A radio-style block that also offers a drop-down list of items, where picking an entry both
 * selects it and checks the radio. Pressing a TextBlock in the list arms a flag and assigns
 * SelectedItem, whose registered setter renames the title and closes the drop-down. Closing with
 * the flag armed raises ItemsSelectClick, runs Command with the selection and checks the control.
 * The flag is cleared on every open or close, so closes not started by a press do none of this.
 * When the popup opens, the list box is pointed back at the current selection.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Markup;
using Avalonia.Input;
using Avalonia.Styling;
using DrabeTia.Glue;
using Privotec.Core.Protocols;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;

namespace DrabeTia.UI.Avalonia.Controls
{
    public partial class BlockComboRadio : BlockRadio, IStyleable
    {
        /// <summary>
        /// Registered as inheriting, so the value also reaches descendant elements that use this
        /// property.
        /// </summary>
        public static readonly StyledProperty<IEnumerable<BlockStockItem>> ItemsProperty =
            AvaloniaProperty.Register<BlockComboRadio, IEnumerable<BlockStockItem>>(nameof(Items), inherits: true);

        public static readonly DirectProperty<BlockComboRadio, BlockStockItem> SelectedItemProperty =
            AvaloniaProperty.RegisterDirect<BlockComboRadio, BlockStockItem>(nameof(SelectedItemProperty),
                radio => radio.SelectedItem,
                (radio, select) =>
                {
                    radio._selectedItem = select;
                    // Only a checked radio passes the new selection to Command; an unchecked one
                    // just records it and updates the title.
                    if (radio.IsChecked.GetValueOrDefault())
                    {
                        radio.Command?.Execute(select);
                    }
                    radio.Title = select?.Name;
                    // Closing here hands control to the IsDropDownOpen setter, which acts only if
                    // a press armed _isReadyToChange.
                    radio.IsDropDownOpen = false;
                },
                null, BindingMode.OneWay ,true);

        public static readonly StyledProperty<string> TitleProperty =
            AvaloniaProperty.Register<BlockComboRadio, string>(nameof(Title));

        internal static readonly StyledProperty<bool> IsDropDownOpenProperty =
            AvaloniaProperty.Register<BlockComboRadio, bool>(nameof(IsDropDownOpen));

        private bool _isReadyToChange;

        private BlockStockItem _selectedItem;

        Type IStyleable.StyleKey => typeof(BlockComboRadio);

        public BlockComboRadio()
        {
            this.InitializeComponent();
            // Bindings without an explicit source resolve against this control's own properties.
            this.DataContext = this;
        }

        public IEnumerable<BlockStockItem> Items
        {
            get => GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        public BlockStockItem SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                // SetValue on the direct property runs the registered setter above, so this also
                // updates Title and closes the drop-down.
                SetValue(SelectedItemProperty, value);
            }
        }

        public string Title
        {
            get => GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        internal bool IsDropDownOpen
        {
            get => GetValue(IsDropDownOpenProperty);
            set
            {
                SetValue(IsDropDownOpenProperty, value);
                if (!value && _isReadyToChange)
                {
                    //下拉是时候才出发选中菜单栏切换
                    this.ItemsSelectClick?.Invoke(this, null);
                    Command?.Execute(SelectedItem);
                    this.IsChecked = true;
                }
                _isReadyToChange = false;
            }
        }



        private void TextBlock_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            _isReadyToChange = true;
            var textBlock = sender as TextBlock;
            SelectedItem = textBlock.Tag as BlockStockItem;
        }

        private void Popup_Opened(object sender, EventArgs e)
        {
            var popup = sender as Popup;
            var lisBox = (((popup.Child as Border)?.Child as PrivotecScrollViewer)?.Content as ListBox);

            if (lisBox != null)
                lisBox.SelectedItem = SelectedItem;
        }

        public event EventHandler<RoutedEventArgs> ItemsSelectClick;
    }
}
