/*
 * A dialog for adding securities to a block. Typing in the input box runs a keyword query, and the
 * results become the Items list, with each entry flagged if the block already holds it. Enter or a
 * pointer release adds the selected entry through the BlockManager passed to ShowDialog.
 * ShowDialog must run first, since it sets the block and manager that the query and add steps
 * read. A request version counter drops replies overtaken by newer keystrokes. A separate
 * multi-value converter yields true only when its first value is true and the item's block is not
 * my_favourite.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Input;
using DrabeTia.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Common;
using Privotec.Sdk;
using Privotec.Sdk.Misc;

namespace DrabeTia.Widgets
{
    /// <summary>
    /// Expects values[0] to be a boxed bool and values[1] a BlockStockItem; the unboxing cast
    /// throws if the first value is null or not a bool.
    /// </summary>
    public class NotSelfStockConverter : IMultiValueConverter
    {
        public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
        {
            if ((bool)values[0])
            {
                if (((BlockStockItem)values[1])?.Block != Blocks.my_favourite)
                {
                    return true;
                }
            }

            return false;
        }
    }
    /// <summary>
    /// 选择关联的板块
    /// </summary>
    public class BlockSelector : Window, IHotKey
    {
        private readonly TextBox _input;
        private bool _isAddToTop;
        private BlockManager _manager;
        private readonly ListBox _list;
        private string _cacheText;
        /// <summary>
        /// Incremented on every UpdateItems call, and a reply is applied only if no later call has
        /// started; for keystrokes "a" then "ab", a slow reply for "a" (version 1) is dropped once
        /// the version is 2.
        /// </summary>
        private int _requestVersion;
        internal static readonly StyledProperty<ObservableCollection<SelectorDisplaySecurity>> ItemsProperty =
            AvaloniaProperty.Register<BlockSelector, ObservableCollection<SelectorDisplaySecurity>>(nameof(Items));
        internal ObservableCollection<SelectorDisplaySecurity> Items
        {
            get => GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        public BlockStockItem BlockStockItem { get; private set; }
        public BlockSelector()
        {
            AvaloniaXamlLoader.Load(this);
            PlatformExtensions.InitScaling(this);

            DataContext = this;
            _input = this.FindControl<TextBox>("input");
            _input.KeyUp += _input_KeyUp;
            // About 50 ms after the input loses focus, focus goes back to it with the caret at the
            // start, so typing, arrows and Enter keep working after a click in the list.
            _input.LostFocus += async (sender, e) =>
            {
                await Task.Delay(50);
                Dispatcher.UIThread.InvokeAsync(() =>
                {
                    _input.Focus();
                    _input.SelectionStart = 0;
                }, DispatcherPriority.Normal);
            };
            _list = this.FindControl<ListBox>("list");
            _list.PointerReleased += List_PointerReleased;

            // enter 添加
            this.RegisterWindowHotKey(Key.Enter, (object _, HotKeyEventArgs _) =>
            {
                AddSecurityToList(_list?.SelectedItem as SelectorDisplaySecurity);
            }, KeyModifiers.None);

            this.RegisterWindowHotKey(new HotKeyEventHandler((object _, HotKeyEventArgs e) =>
            {
                if (e.Key == Key.Down)
                {
                    // Moves down only if a next row exists; with no selection IndexOf gives -1, so
                    // Down selects row 0.
                    if (Items != null && Items.IndexOf(_list.SelectedItem as SelectorDisplaySecurity) + 1 <= Items.Count - 1)
                    {
                        _list.SelectedItem = Items[Items.IndexOf(_list.SelectedItem as SelectorDisplaySecurity) + 1];
                        _input.Focus();
                    }
                }
                else if (e.Key == Key.Up)
                {
                    // With no selection, -1 minus 1 fails the check, so Up does nothing; at row 0
                    // it also stays put.
                    if (Items != null && Items.IndexOf(_list.SelectedItem as SelectorDisplaySecurity) - 1 >= 0)
                    {
                        _list.SelectedItem = Items[Items.IndexOf(_list.SelectedItem as SelectorDisplaySecurity) - 1];
                        _input.Focus();
                    }
                }
                else if (e.Key == Key.Escape)
                {
                    // Hides rather than closes, keeping this instance for a later ShowDialog call.
                    Hide();
                }
            }), new HotKeyRegisterPara(Key.Down), new HotKeyRegisterPara(Key.Up), new HotKeyRegisterPara(Key.Escape));
        }
        public void ShowDialog(BlockStockItem item, BlockManager blockManager, bool isAddToTop = true)
        {
            _isAddToTop = isAddToTop;
            _manager = blockManager;
            BlockStockItem = item;
            Title = item.Name + "添加股票";
            // Clears the text, the cache and the list so a previous opening does not carry over;
            // UpdateItems(null) also bumps the version, discarding any reply still in flight.
            _input.Text = string.Empty;
            _cacheText = null;
            UpdateItems(null);
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, new string[] { "自选", "自选板块", "添加板块股", "打开" });
            // Opens modally, owned by the main window of the classic desktop lifetime.
            ShowDialog((Avalonia.Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime).MainWindow);
            _input.Focus();
        }
        private void _input_KeyUp(object sender, KeyEventArgs e)
        {
            // Queries only when the text changed since the last key release, so arrow and Enter
            // releases do not re-run the search; a null cache forces the first query.
            if (_cacheText == null || !_cacheText.Equals(_input.Text))
            {
                UpdateItems(_input.Text);
            }

            _cacheText = _input.Text;
        }
        private async Task UpdateItems(string keys = "")
        {
            var version = ++_requestVersion;
            // Empty or null keys clear the list without a request, but the version was already
            // bumped, so pending replies are ignored.
            if (string.IsNullOrEmpty(keys))
            {
                Items?.Clear();
                return;
            }
            var response = await SlidingController.KeywordWindowLimiter.CallAsync(() => DataCenter.Current.RequestQuerySecuritiesV2(keys));
            if (response == null || version != _requestVersion)
            {
                return;
            }

            var data = new CodeListReplyData(response);
            ObservableCollection<SelectorDisplaySecurity> controllers = new ObservableCollection<SelectorDisplaySecurity>();
            foreach (var item in data.data)
            {
                SelectorDisplaySecurity controller = new SelectorDisplaySecurity
                {
                    RealCode = item.code,
                    Code = item.code_display,
                    Market = item.market_display,
                    MarketStr = item.market_str,
                    Name = item.name,
                    IsAdded = BlockStockItem.IsExist(item.market_str, item.code)
                };
                controllers.Add(controller);
            }

            // Replacing the whole collection through the styled property updates the bindings;
            // preselecting the first row lets Enter add it at once.
            Items = controllers;
            if (Items.Count > 0)
            {
                _list.SelectedItem = Items.FirstOrDefault();
            }
        }
        private void CancelSelected(object sender, RoutedEventArgs e)
        {
            Hide();
        }
        private void List_PointerReleased(object sender, PointerReleasedEventArgs e)
        {
            var target = _list.SelectedItem as SelectorDisplaySecurity;
            if (target != null)
            {
                AddSecurityToList(target);
            }
        }
        private void AddSecurityToList(SelectorDisplaySecurity target)
        {
            if (target != null && !target.IsAdded)
            {
                // Adds one security to the block, passing the top flag given to ShowDialog, then
                // marks the entry added so repeated Enter presses or clicks do not add it twice.
                Security security = new Security(target.MarketStr, target.RealCode);
                _manager.AddSecurityToBlock(BlockStockItem.Block, new List<Security>() { security }, _isAddToTop);
                target.IsAdded = true;
                _input.Focus();
                _input.SelectionStart = 0;
            }
        }
    }
}
