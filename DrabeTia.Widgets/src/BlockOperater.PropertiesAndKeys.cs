/*
 * Manages a window that lists stock groups and the securities of the selected group, with the
 * security list paged one step at a time. All paging paths reload the list through
 * UpdateSecurityList with ScrollValue moved by one: the list's own key handler, the page handlers
 * and the hotkey handlers. The hotkey handlers also step through the search results and pick
 * securities to add. CheckChanged finds unsaved edits by comparing the checkbox states and a JSON
 * snapshot of the groups with stored values.
 */
using Avalonia.Controls;
using Avalonia.Threading;
using Privotec.Core;
using DrabeTia.UI.Avalonia.Input;
using DrabeTia.UI.ViewBase;
using DrabeTia.Util.Inherit;
using Newtonsoft.Json;
using Application = Avalonia.Application;
using Avalonia;
using Avalonia.Markup.Xaml;
using Avalonia.Input;
using System;

namespace DrabeTia.Widgets
{
    public partial class BlockOperater : WindowImplBase, IHotKey
    {
        public static readonly StyledProperty<PrivotecObservableCollection<Glue.BlockStockItem>> BlockListProperty = AvaloniaProperty.Register<BlockOperater, PrivotecObservableCollection<Glue.BlockStockItem>>("BlockList");

        /// <summary>
        /// Direct property backed by _selectedBlock; the setter's null-forgiving operator means a
        /// null value is stored as given.
        /// </summary>
        public static readonly DirectProperty<BlockOperater, Glue.BlockStockItem> SelectedBlockProperty = AvaloniaProperty.RegisterDirect<BlockOperater, Glue.BlockStockItem>(
            nameof(SelectedBlock), window => window._selectedBlock, (window, data) => window.SelectedBlock = data!);

        internal static readonly StyledProperty<PrivotecObservableCollection<CodeListItem>> SecurityListProperty = AvaloniaProperty.Register<BlockOperater, PrivotecObservableCollection<CodeListItem>>("SecurityList");

        internal static readonly StyledProperty<PrivotecObservableCollection<SelectorDisplaySecurity>> SelectorItemsProperty = AvaloniaProperty.Register<BlockSelector, PrivotecObservableCollection<SelectorDisplaySecurity>>(nameof(SelectorItems));

        internal static readonly StyledProperty<double> MaxScrollValueProperty = AvaloniaProperty.Register<BlockOperater, double>(nameof(MaxScrollValue));

        public static readonly StyledProperty<double> ScrollValueProperty = AvaloniaProperty.Register<BlockOperater, double>(nameof(ScrollValue));

        public static readonly StyledProperty<double> ScrollViewportSizeProperty = AvaloniaProperty.Register<BlockOperater, double>(nameof(ScrollViewportSize));

        private async void SecurityListBox_KeyDown(object? sender, KeyEventArgs e)
        {
            var list = sender as UI.Avalonia.Controls.NoneKeyListBox;
            if (list != null)
            {
                switch (e.Key)
                {
                    case Key.Up:
                        // Only at the first row does Up page: for ScrollValue 5 the list reloads
                        // from 4, and row 0 stays selected with focus returned to the list.
                        if (list.SelectedIndex == 0)
                        {
                            await UpdateSecurityList(this.SelectedBlock.GetSecurityList(), this.ScrollValue - 1);
                            list.SelectedIndex = 0;
                            list.Focus();
                        }
                        else
                        {
                            list.SelectedIndex--;
                        }
                        break;
                    case Key.Down:
                        // Pages when the selection is on the last row or past it; with 10 rows,
                        // index 9 gives 9 <= 9. An empty list with no selection also pages, since
                        // -1 <= -1.
                        if ((list.ItemCount - 1) <= list.SelectedIndex)
                        {
                            await UpdateSecurityList(this.SelectedBlock.GetSecurityList(), this.ScrollValue + 1);
                            list.SelectedIndex = list.ItemCount - 1;
                            list.Focus();
                        }
                        else
                        {
                            list.SelectedIndex++;
                        }
                        break;
                }
            }
        }

        private void SecurityListBox_UpPageHandler()
        {
            // The reload is not awaited, so these page handlers return before the list is
            // refilled.
            UpdateSecurityList(this.SelectedBlock.GetSecurityList(), this.ScrollValue - 1);
        }

        private void SecurityListBox_DownPageHandler()
        {
            UpdateSecurityList(this.SelectedBlock.GetSecurityList(), this.ScrollValue + 1);
        }

        private bool CheckChanged()
        {
            // Reports no change only when both checkboxes match _inputSetting and the serialized
            // groups equal the cached string exactly. Item order and every serialized member
            // therefore count.
            if (this._settingTop.IsChecked == this._inputSetting.AddNewItemToTop && this._settingRise.IsChecked == this._inputSetting.DisplayRiseRate)
            {
                var str = JsonConvert.SerializeObject(this.BlockList);
                if (str.Equals(this._cacheBlocks))
                {
                    return false;
                }
            }
            return true;
        }

        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml == true)
            {
                BuildLayout(null, this);
            }
            titleImage = this.FindNameScope()?.Find<Image>("titleImage");
            title = this.FindNameScope()?.Find<TextBlock>("title");
            block_list = this.FindNameScope()?.Find<ListBox>("block_list");
            securityListBox = this.FindNameScope()?.Find<UI.Avalonia.Controls.NoneKeyListBox>("securityListBox");
            setting_top = this.FindNameScope()?.Find<UI.Avalonia.Controls.PrivotecCheckBox>("setting_top");
            setting_rise = this.FindNameScope()?.Find<UI.Avalonia.Controls.PrivotecCheckBox>("setting_rise");
            settingRiseComment = this.FindNameScope()?.Find<TextBlock>("settingRiseComment");
            ok_button = this.FindNameScope()?.Find<Button>("ok_button");
            popup_selector = this.FindNameScope()?.Find<Avalonia.Controls.Primitives.Popup>("popup_selector");
            input_text = this.FindNameScope()?.Find<TextBox>("input_text");
            securities_list = this.FindNameScope()?.Find<ListBox>("securities_list");
        }

        private void PopupEnterHotKey(object? c, HotKeyEventArgs d)
        {
            // Passes null when there is no search list or its selection is not a
            // SelectorDisplaySecurity.
            AddSecurityToList(this._searchList?.SelectedItem as SelectorDisplaySecurity);
        }

        private void PopupArrowHotKey(object? c, HotKeyEventArgs e)
        {
            if (e.Key == Key.Down && this.SelectorItems != null)
            {
                // IndexOf gives -1 for an unmatched selection, so Down selects index 0 and Up gets
                // -2 and does nothing. Focus goes back to the input box so typing can continue.
                var index = this.SelectorItems.IndexOf(this._searchList.SelectedItem as SelectorDisplaySecurity) + 1;
                if (index <= this.SelectorItems.Count - 1)
                {
                    (this._searchList!).SelectedItem = this.SelectorItems[index];

                    this._input.Focus();
                }
            }
            else if (e.Key == Key.Up && this.SelectorItems != null)
            {
                var index = this.SelectorItems.IndexOf(this._searchList.SelectedItem as SelectorDisplaySecurity) - 1;
                if (index >= 0)
                {
                    (this._searchList!).SelectedItem = this.SelectorItems[index];
                    this._input.Focus();
                }
            }
        }

        private void EscapeHotKey(object? c, HotKeyEventArgs d)
        {
            // Calls the cancel handler with a null sender and null arguments, so it must not
            // depend on either.
            this.CancelSelected(null, null);
        }

        private void EnterHotKey(object? c, HotKeyEventArgs d)
        {
            // Same for OK: it must work without a sender or event arguments.
            this.OkSelected(null, null);
        }
    }
}
