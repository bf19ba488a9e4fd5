/*
 * Builds the favourites grid on top of SecurityGridWidget, adding header-click sorting, row drag
 * reordering and a right-click menu. A header click updates SortOrder and SortQuoteField, then
 * RefreshHeaerUI relabels the old and new header buttons and asks the bound RequestData command
 * for fresh rows. The menu items do not reorder or delete rows themselves. They only execute bound
 * commands, so whatever sits behind those commands owns the list. The drag behaviour is attached
 * once in the constructor, and its canvas is torn down by StopRefreshData.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using System.Windows.Input;

using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Extension;

using ReactiveUI;

using CefNet;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Collections;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Input;

using DrabeTia.Glue;
using DrabeTia.Resources;
using DrabeTia.Util;
using DrabeTia.UI.Avalonia.Controls;

namespace DrabeTia.Widgets
{
    public class FavouriteSecurityGridWidget : SecurityGridWidget, IDragDropable
    {
        /// <summary>
        /// Registered under the name StockSorted, so the wrapper property below and bindings use
        /// that name while code reads and writes the value through this field.
        /// </summary>
        public static readonly StyledProperty<ICommand> SelfStockSortedProperty =
            AvaloniaProperty.Register<FavouriteSecurityGridWidget, ICommand>(nameof(StockSorted));

        /// <summary>
        /// 自选股排序
        /// </summary>
        public ICommand StockSorted
        {
            get => this.GetValue<ICommand>(SelfStockSortedProperty);
            set => this.SetValue(SelfStockSortedProperty, value);
        }
        
        /// <summary>
        /// Gives the drag-drop contract the grid to work on, here the inherited MainGrid.
        /// </summary>
        public Grid DragGrid => MainGrid;

        private readonly RowDragDropBehavior dropBehavior;

        public FavouriteSecurityGridWidget()
        {
            // The binding has no explicit source, so it resolves SelfStockSortedCommand against
            // the DataContext; while that is missing, StockSorted stays null and the top and
            // bottom menu actions do nothing.
            this.Bind(SelfStockSortedProperty, new Binding { Path = "SelfStockSortedCommand"});
            this.dropBehavior = new RowDragDropBehavior(this);
            // Attaches to the inherited securityDataGrid, so rows of that grid become draggable.
            this.dropBehavior.Attach(this.securityDataGrid);
        }

        public override void StopRefreshData()
        {
            base.StopRefreshData();
            // Runs after the base stop so the drag canvas is cleared once refreshing has ended.
            this.dropBehavior.RemoveCanvas();
        }

        protected override void SecurityDataGrid_HeaderClickHandle(HeaderButton sender)
        {
            var sortField = sender.Tag as DataField;
            // Headers without a usable DataField tag are ignored, leaving both the sort state and
            // the header labels unchanged.
            if (sortField.IsBad()) return;
            
            // Clicking the current sort column toggles direction; any other column starts
            // descending. Clicking price three times gives descending, then ascending, then
            // descending.
            if(sortField.Field.Equals(SortQuoteField))
            {
                this.SortOrder = this.SortOrder.Equals(SortOrder.Ascending)
                    ? SortOrder.Descending
                    : SortOrder.Ascending;
                SortQuoteField = sortField.Field;
            }
            else
            {
                this.SortOrder = SortOrder.Descending;
                SortQuoteField = sortField.Field;
            }

            // The header labels and the data request are redrawn only after SortOrder holds the
            // new direction, because the arrow is read from it.
            this.RefreshHeaerUI(sender);
        }
        
        protected override void RefreshHeaerUI(HeaderButton sender)
        {
            var sortField = sender.Tag as DataField;
            if (sortField.IsBad()) return;
            
            // The QuoteFields.zero column restores the original order: the previous sort column
            // drops its arrow and this button's own label is cleared.
            if(sortField.Field.Equals(QuoteFields.zero))
            {
                // 恢复原列排序
                if (this._sortedColumn != null)
                {
                    var oldSortField = this._sortedColumn.Tag as DataField;
                    this._sortedColumn.Content = oldSortField.Name ?? "";
                }
                sender.Content = string.Empty;
            }
            else
            {
                // 指定列排序
                var sortChar = this.SortOrder.Equals(SortOrder.Ascending) ? "↑" : "↓";
                if (this._sortedColumn != null)
                {
                    var oldSortField = this._sortedColumn.Tag as DataField;
                    // Leaving restore-order mode gives the zero column its 恢复 label back; any
                    // other old column shows its plain name. For example, going from 涨幅↑ to a
                    // click on 现价 gives 涨幅 and 现价↓.
                    if (oldSortField.Field.Equals(QuoteFields.zero))
                    {
                        this._sortedColumn.Content = "恢复";
                    }
                    else
                    {
                        this._sortedColumn.Content = oldSortField.Name;
                    }
                }
                sender.Content = sortField.Name + sortChar;
            }
            
            // The clicked button is remembered so the next click knows which header to relabel.
            this._sortedColumn = sender;
            this.ScrollValue = 0;
            var args = new SetSelectionSecurityEventArgs();
            // The request passes BadSecurity as the selection, so no row is pre-selected in the
            // newly sorted data; the scroll position was reset to the top just before.
            args.Security = Security.BadSecurity;
            this.RequestData?.Execute(args);
        }
 
        protected override ContextMenu MakeContextMenu()
        {
            var result = new ContextMenu();
            // The DarkTheme class lets the menu pick up the styles that match that class.
            result.Classes.Add("DarkTheme");
            var menuItems = new List<MenuItem>();
            var tagItem = new MenuItem()
            {
                Header = "股市便签"
            };
            tagItem.PointerPressed += SecurityTagItem_PointerPressed;
            MenuItem deleteSelfMenuItem = new MenuItem()
            {
                Header = "删除自选股"
            };
            
            deleteSelfMenuItem.PointerReleased += DeleteSelfItem_PointerReleased;
            MenuItem topMenuItem = new MenuItem()
            {
                Header = "置顶"
            };
            topMenuItem.PointerReleased += TopSelfItem_PointerReleased;
            
            MenuItem bottomMenuItem = new MenuItem()
            {
                Header = "置底"
            };
            bottomMenuItem.PointerReleased += BottomSelfItem_PointerReleased;
            
            // On macOS the Delete gesture is kept in Tag instead of InputGesture.
            if (PlatformInfo.IsMacOS)
            {
                deleteSelfMenuItem.Tag = new KeyGesture(Key.Delete);
            }
            else
            {
                deleteSelfMenuItem.InputGesture = new KeyGesture(Key.Delete);
            }
            
            // The menu holds only delete, top and bottom, in that order.
            menuItems.Add(deleteSelfMenuItem);
            menuItems.Add(topMenuItem);
            menuItems.Add(bottomMenuItem);

            result.ItemsSource = menuItems;
            result.Opening += ContextMenu_ContextMenuOpening;
            // The menu is assigned to the grid directly as well as returned to the caller.
            this.securityDataGrid.ContextMenu = result;
            return result;
        }
        
        protected override  void OpeningContextMenu()
        {
          
        }
        
        private void SecurityTagItem_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            this.OpenSecurityTagHandle?.Execute(Unit.Default);
        }
        
        private void DeleteSelfItem_PointerReleased(object sender, PointerReleasedEventArgs e)
        {
            // 右键菜单删除自选
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Right_value = 0 },
                "自选", "自选股列表", "鼠标右键", "删除自选");
            // The analytics action is sent first, so the delete is logged even if no
            // DeleteSecurity command is bound.
            this.DeleteSecurity?.Execute(Unit.Default);
        }

        private void TopSelfItem_PointerReleased(object sender, PointerReleasedEventArgs e)
        {
            var args = new SelfStockSortedEventArgs();
            args.SortedOperator = SelfStockSortedEventArgs.SORTED_OPERATOR.UP;
            // UP asks the bound sort command to move the selected stock to the top; the action is
            // logged even when StockSorted is null.
            this.StockSorted?.Execute(args);
            // 右键菜单置顶
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Right_value = 0 },
                "列表", "鼠标右键", "置顶");
        }
        
        private void BottomSelfItem_PointerReleased(object sender, PointerReleasedEventArgs e)
        {
            var args = new SelfStockSortedEventArgs();
            args.SortedOperator = SelfStockSortedEventArgs.SORTED_OPERATOR.DOWN;
            // DOWN is the bottom counterpart of the top handler and follows the same path.
            this.StockSorted?.Execute(args);
            // 右键菜单置底
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Right_value = 0 },
                "列表", "鼠标右键", "置底");
        }
    }
}
