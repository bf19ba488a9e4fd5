/*
 * Extends the security grid for sector stock lists with a six-item right-click menu and row
 * drag-and-drop. Menu actions go to commands bound from the DataContext in the constructor or to
 * handlers on the base grid, and some first report an action to PrivotecCbas.Current. Each time the
 * menu opens, the watchlist add and remove items are shown or hidden depending on whether
 * IsSelfSecurityHandle reports the selected stock as already in the watchlist. Stopping refresh
 * also removes the drag behaviour's canvas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Privotec.Core;
using DrabeTia.Glue;
using Privotec.Cbas;
using System.Windows.Input;
using Avalonia.Data;
using CefNet;
using ReactiveUI;
using System.Reactive;

namespace DrabeTia.Widgets
{
    public class BlockSecurityGridWidget : SecurityGridWidget, IDragDropable
    {
        /// <summary>
        /// Registered under the name StockSorted rather than the field's name, and one-way, so its
        /// value comes from the binding to BlockStockSortedCommand.
        /// </summary>
        public static readonly StyledProperty<ICommand> BlockStockSortedProperty = AvaloniaProperty.Register<BlockSecurityGridWidget, ICommand>(nameof(StockSorted), null, false, Avalonia.Data.BindingMode.OneWay);

        public static readonly StyledProperty<ICommand> DeletBlockProperty = AvaloniaProperty.Register<BlockSecurityGridWidget, ICommand>(nameof(DeletBlock), null, false, Avalonia.Data.BindingMode.OneWay);

        public Field SortedField
        {
            get;
            set;
        }

        /// <summary>
        /// Created once per widget and attached to securityDataGrid, with this widget passed as the
        /// IDragDropable owner whose DragGrid is MainGrid.
        /// </summary>
        private readonly RowDragDropBehavior _dropBehavior;

        public Grid DragGrid => this.MainGrid;

        public ICommand? StockSorted
        {
            get => GetValue(BlockStockSortedProperty);
            set => SetValue(BlockStockSortedProperty, value);
        }

        public ICommand? DeletBlock
        {
            get => GetValue(DeletBlockProperty);
            set => SetValue(DeletBlockProperty, value);
        }

        public BlockSecurityGridWidget():base()
        {

            // Both commands are looked up by name on the inherited DataContext. If the context
            // lacks them, the properties stay null, and the null-conditional Execute calls make
            // the matching menu items do nothing.
            this.Bind(BlockStockSortedProperty, new Binding("BlockStockSortedCommand", BindingMode.OneWay));
            this.Bind(DeletBlockProperty, new Binding("DeleteBlockCommand", BindingMode.OneWay));

            _dropBehavior = new RowDragDropBehavior(this);
            _dropBehavior.Attach(this.securityDataGrid);
        }

        /// <summary>
        /// Stops the base refresh first, then clears the drag canvas so no drag visual remains
        /// while refresh is stopped.
        /// </summary>
        public override void StopRefreshData()
        {
            base.StopRefreshData();
            _dropBehavior.RemoveCanvas();
        }

        protected override ContextMenu MakeContextMenu()
        {
            var contextMenu = new ContextMenu();
            contextMenu.Classes.Add("DarkTheme");

            var menuItems = new List<MenuItem>()
            {
                new MenuItem()
                {
                     Header="股市便签"
                },
                new MenuItem()
                {
                    Header="从当前板块删除"
                },
                new MenuItem()
                {
                    Header="添加自选股"
                },
                new MenuItem()
                {
                    Header="删除自选股"
                },
                new MenuItem()
                {
                    Header="置顶"
                },
                new MenuItem()
                {
                    Header="置底"
                }
            };

            // Handlers are wired by list position, so reordering the items above without updating
            // these indexes connects entries to the wrong actions. Only the tag item reacts on
            // press; the others act on release.
            var securityGrade = menuItems[0];
            securityGrade.PointerPressed += SecurityTagItem_PointerPressed;

            var deleteSecurity = menuItems[1];
            deleteSecurity.PointerReleased += DeleteBlockItem_PointerReleased;
            var addSelf = menuItems[2];
            addSelf.PointerReleased += AddSelfItem_PointerReleased;
            var deleteSelf = menuItems[3];
            deleteSelf.PointerReleased += DeleteSelfItem_PointerReleased;
            var toTop = menuItems[4];
            toTop.PointerReleased += ToTopItem_PointerReleased;
            var toBottom = menuItems[5];
            toBottom.PointerReleased += ToBottomItem_PointerReleased;

            // On macOS the Insert and Delete gestures are stored only in Tag. On other platforms
            // they are set as InputGesture on the add-to-watchlist and delete-from-sector items.
            if (PlatformInfo.IsMacOS)
            {
                addSelf.Tag = new KeyGesture(Key.Insert);
                deleteSecurity.Tag = new KeyGesture(Key.Delete);
            }
            else
            {
                addSelf.InputGesture = new KeyGesture(Key.Insert);
                deleteSecurity.InputGesture = new KeyGesture(Key.Delete);
            }

            contextMenu.ItemsSource = menuItems;
            contextMenu.Opening += ContextMenu_ContextMenuOpening;

            this.securityDataGrid.ContextMenu = contextMenu;
            return contextMenu;
        }

        /// <summary>
        /// Returns early and leaves item visibility as it was when no menu exists, the selection is
        /// not a SecurityGridRow&lt;Security&gt;, or the row has no columns.
        /// </summary>
        protected override void OpeningContextMenu()
        {
            if (this._contextMenu == null) return;
            if (!(this.securityDataGrid.SelectedItem is SecurityGridRow<Security> securityGridRow)) return;
            var cell = securityGridRow.SecurityDataGridColumns.FirstOrDefault();
            if (cell == null) return;

            //在自选板块列表里的股票不允许再加入自选股（允许再加入其他板块），在其他的板块中则不允许删除！
            bool isSelfSecurity = false;
            // isSelfSecurity is read right after Subscribe returns, so only a result delivered
            // during that call affects the menu. If there is no handle or no such result, it stays
            // false, which shows the add item and hides the remove item.
            this.IsSelfSecurityHandle?.Execute(securityGridRow.Identity)
                .Subscribe(res =>
                {
                    isSelfSecurity = res;
                });
            // Items are matched by header text, so changing a header in MakeContextMenu requires
            // the same change here. The sector-delete, tag and sort items are never hidden.
            foreach (MenuItem item in this._contextMenu.ItemsSource)
            {
                if (((string)item.Header).Equals("添加自选股"))
                {
                    if (isSelfSecurity)
                    {
                        item.IsVisible = false;
                    }
                    else
                    {
                        item.IsVisible = true;
                    }
                }
                if (((string)item.Header).Equals("删除自选股"))
                {
                    if (isSelfSecurity)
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

        //置底
        private void ToBottomItem_PointerReleased(object? sender, PointerReleasedEventArgs e)
        {
            var eventArg = new SelfStockSortedEventArgs() { SortedOperator = SelfStockSortedEventArgs.SORTED_OPERATOR.TO_BOTTOM };
            this.StockSorted?.Execute(eventArg);
        }
        //置顶
        private void ToTopItem_PointerReleased(object? sender, PointerReleasedEventArgs e)
        {
            var eventArg = new SelfStockSortedEventArgs() { SortedOperator = SelfStockSortedEventArgs.SORTED_OPERATOR.TO_TOP };
            // Unlike move-to-bottom, this reports the action to PrivotecCbas.Current before the
            // sort command runs.
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Right_value = CbasUserInput.click }, "自选", "板块列表", "分组股票置顶", "打开");
            this.StockSorted?.Execute(eventArg);
        }
        /// <summary>
        /// 添加自选股
        /// </summary>
        private void AddSelfItem_PointerReleased(object? sender, PointerReleasedEventArgs e)
        {
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Right_value = CbasUserInput.click }, "自选", "板块列表", "鼠标右键", "添加自选");
            // Passes Unit.Default, so no row identity is sent with the command.
            InsertSecurity?.Execute(Unit.Default);
        }
        /// <summary>
        /// 从当前板块删除
        /// </summary>
        private void DeleteBlockItem_PointerReleased(object? sender, PointerReleasedEventArgs e)
        {
            // Does nothing unless the DeleteBlockCommand binding resolved, and unlike the
            // watchlist items it reports nothing to PrivotecCbas.
            this.DeletBlock?.Execute(Unit.Default);
        }
        /// <summary>
        /// 删除自选股
        /// </summary>
        private void DeleteSelfItem_PointerReleased(object? sender, PointerReleasedEventArgs e)
        {
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Right_value = CbasUserInput.click }, "自选", "板块列表", "鼠标右键", "删除自选");
            DeleteSecurity?.Execute(Unit.Default);
        }
        private void SecurityTagItem_PointerPressed(object? sender, PointerPressedEventArgs e)
        {
            OpenSecurityTagHandle?.Execute(Unit.Default);
        }
    }
}
