/*
 * A modal dialog for searching securities and adding one to a watchlist block. ShowDialog stores
 * the target block, the manager and the insert position, then clears the search and opens the
 * dialog over the main window. Each key release that changes the input text queries DataCenter for
 * matches and rebuilds Items, flagging each entry through BlockStockItem.IsExist. Enter or a
 * pointer release on the list passes the selected entry to AddSecurityToList, which hands it to
 * BlockManager. Up and Down move the selection and Escape hides the window. ShowDialog must run
 * before any search or add, because UpdateItems reads BlockStockItem and AddSecurityToList uses
 * _manager.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Input;
using DrabeTia.UI.ViewBase;
using DrabeTia.Util.Inherit;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Sdk;
using Avalonia.Controls.Primitives;

namespace DrabeTia.Widgets
{
    public partial class BlockSelector : WindowImplBase, IHotKey
    {
        // 用于绑定的数据集合
        internal static readonly StyledProperty<PrivotecObservableCollection<SelectorDisplaySecurity>> ItemsProperty =
            AvaloniaProperty.Register<BlockSelector, PrivotecObservableCollection<SelectorDisplaySecurity>>(
                nameof(Items)
            );
        internal PrivotecObservableCollection<SelectorDisplaySecurity> Items
        {
            get => GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        private readonly TextBox _input;                // 输入框
        public BlockStockItem BlockStockItem { get; private set; } // 当前操作的板块
        private bool _isAddToTop = true;                // 是否添加到股票的头部
        private BlockManager _manager;                  // 板块函数
        private readonly ListBox _list;                 // 股票列表
        /// <summary>
        /// Null means no text has been seen since the dialog opened, so the next key release always
        /// runs a query.
        /// </summary>
        private string _cacheText;                      // 用于判断输入是否正确
        private int _queryVersion;                      // 最近一次查询的序号

        public BlockSelector() 
        {
            InitializeComponent();
            DataContext = this;

            _input = this.FindControl<TextBox>("input");
            _input.KeyUp += _input_KeyUp;
            // Whenever the input loses focus, for example after a click on the list, focus is
            // pulled back after 50 ms, so typing and the hotkeys keep going to the input.
            _input.LostFocus += async (sender, e) =>
            {
                await Task.Delay(50);
                Dispatcher.UIThread.InvokeAsync(() =>
                {
                    _input.Focus();
                    _input.SelectionStart = 0;
                });
            };
            _list = this.FindControl<ListBox>("list");
            _list.PointerReleased += List_PointerReleased;

            // 快捷键绑定 Enter 快速添加选中的股票
            this.RegisterWindowHotKey(Key.Enter, (_, _) =>
            {
                // If nothing is selected, the cast yields null, which AddSecurityToList ignores.
                AddSecurityToList(_list?.SelectedItem as SelectorDisplaySecurity);
            }, KeyModifiers.None);

            this.RegisterWindowHotKey((_, e) =>
            {
                if (e.Key == Key.Down)       // 下键
                {
                    if (Items == null) return;

                    // IndexOf returns -1 when nothing is selected, so Down then picks Items[0].
                    // With Count 3 and index 2 selected, the new index is 3, which is greater than 2, so the
                    // selection stays.
                    int index = Items.IndexOf(_list.SelectedItem as SelectorDisplaySecurity) + 1;
                    if (index > Items.Count - 1) return;

                    _list.SelectedItem = Items[index];
                    _input.Focus();
                }
                else if (e.Key == Key.Up)    // 上键
                {
                    if (Items == null) return;

                    // With no selection, the new index is -2, and from index 0 it is -1, so both cases
                    // return without moving.
                    int index = Items.IndexOf(_list.SelectedItem as SelectorDisplaySecurity) - 1;
                    if (index < 0) return;

                    _list.SelectedItem = Items[index];
                    _input.Focus();
                }
                else if (e.Key == Key.Escape) // Esc
                {
                    // The window is hidden, not closed, so the same instance can be shown again;
                    // ShowDialog resets its text and list each time.
                    this.Hide();
                }
            }, new HotKeyRegisterPara(Key.Down), new HotKeyRegisterPara(Key.Up), new HotKeyRegisterPara(Key.Escape));
        }

        /// <summary>
        /// 以模态窗口的形式弹出选择框
        /// </summary>
        /// <param name="item">所属的板块目录对象</param>
        /// <param name="isAddToTop">是否直接添加到板块的头部</param>
        public void ShowDialog(BlockStockItem item, BlockManager blockManager, bool isAddToTop = true)
        {
            _isAddToTop = isAddToTop;
            _manager = blockManager;
            BlockStockItem = item;

            this.Title = item.Name + "添加股票";
            _input.Text = string.Empty;
            _cacheText = null;
            // With null, UpdateItems clears and returns before any await, so the old results are
            // gone before the window opens.
            UpdateItems(null);

            // 发送交互启动事件
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, new string[]
            {
                "自选",         // 页面
                "自选板块",     // 板块管理
                "添加板块股",   // 添加板块股
                "打开"          // 打开事件
            });

            // The returned task is not awaited, so the focus call below runs right after the
            // window opens.
            this.ShowDialog((Avalonia.Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime).MainWindow);
            _input.Focus();
        }

        // 输入框输入事件
        private void _input_KeyUp(object sender, KeyEventArgs e)
        {
            // Arrow keys and Enter leave the text unchanged, so they skip the query; a re-query
            // would reset the selection to the first item.
            if (_cacheText == null || !_cacheText.Equals(_input.Text))
            {
                // This is not awaited, so the handler returns at once and Items is replaced when
                // the query finishes.
                UpdateItems(_input.Text);
            }

            _cacheText = _input.Text;
        }

        // 属性更新
        private async Task UpdateItems(string keys = "")
        {
            int version = ++_queryVersion;
            if (string.IsNullOrEmpty(keys))
            {
                // Null or empty input clears the current collection in place instead of replacing
                // it.
                Items?.Clear();
                return;
            }

            var rsp = await DataCenter.Current.RequestQuerySecuritiesV2(keys);
            if (version != _queryVersion) return;
            CodeListReplyData replyData = new CodeListReplyData(rsp);

            var securities = new PrivotecObservableCollection<SelectorDisplaySecurity>();
            foreach (var item in replyData.data)
            {
                SelectorDisplaySecurity security = new SelectorDisplaySecurity()
                {
                    RealCode = item.code,
                    Code = item.code_display,
                    Market = item.market_display,
                    MarketStr = item.market_str,
                    Name = item.name,
                    IsAdded = BlockStockItem.IsExist(item.market_str, item.code)
                };
                securities.Add(security);
            }

            // The new collection is built in full and then assigned once, so the bound ListBox
            // gets a single replacement.
            Items = securities;
            if (Items.Count > 0)
            {
                // The first match is preselected, so Enter adds the top result without any arrow
                // key.
                _list.SelectedItem = Items.FirstOrDefault();
            }
        }

        // 关闭按钮点击
        void CancelSelected(object sender, RoutedEventArgs e) => this.Hide();

        // 列表选择框选择了某个选项
        private void List_PointerReleased(object sender, PointerReleasedEventArgs e)
        {
            if (_list.SelectedItem is SelectorDisplaySecurity target)
            {
                AddSecurityToList(target);
            }
        }

        // 添加某只股票到列表
        private void AddSecurityToList(SelectorDisplaySecurity target)
        {
            // Entries already in the block, or set below, return here, so repeated clicks or Enter
            // add nothing.
            if (target == null || target.IsAdded) return;

            Security s = new Security(target.MarketStr, target.RealCode);
            // The security is added at the head or the end of the block, following the flag given
            // to ShowDialog.
            _manager.AddSecurityToBlock(this.BlockStockItem.Block, new List<Security>() { s }, _isAddToTop);
            target.IsAdded = true;

            _input.Focus();
            _input.SelectionStart = 0;
        }
    }

}
