/*
 * Extends the security grid for a block (sector) stock list, adding sort state, row drag-and-drop
 * and block-level commands. The constructor binds the StockSorted and DeletBlock commands to the
 * data context and attaches a RowDragDropBehavior to the grid. Header clicks run through
 * SecurityDataGrid_SortedChangedHandle, which relabels the headers with arrows, records
 * SortedField, and asks for fresh data through RequestData. Context-menu opening shows either the
 * add or the delete self-stock item for the selected row, and the menu handlers forward each
 * choice to a command.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Util;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;
using System.Linq;
using System.Reactive;
using System.Windows.Input;

namespace DrabeTia.Widgets
{
    //为了存储排序状态字段，创建新类继承原来的{SecurityGridWidget}
    public class BlockSecurityGridWidget : SecurityGridWidget, IDragDropable
    {
        /// <summary>
        /// The field of the last clicked sort header; it is set only after a header click and is
        /// read by whoever handles the RequestData call.
        /// </summary>
        public Field SortedField { get; set; }
        private readonly RowDragDropBehavior _dropBehavior;
        /// <summary>
        /// Exposes MainGrid to the drag-drop behavior through IDragDropable.
        /// </summary>
        public Grid DragGrid => MainGrid;
        /// <summary>
        /// Registered under the name StockSorted, so the CLR property below and this field must
        /// keep that pairing for XAML and binding lookups.
        /// </summary>
        public static readonly StyledProperty<ICommand> BlockStockSortedProperty =
       AvaloniaProperty.Register<BlockSecurityGridWidget, ICommand>(
           nameof(StockSorted));
        public ICommand StockSorted
        {
            get => GetValue(BlockStockSortedProperty);
            set => SetValue(BlockStockSortedProperty, value);
        }

        public static readonly StyledProperty<ICommand> DeletBlockProperty =
        AvaloniaProperty.Register<BlockSecurityGridWidget, ICommand>(
            nameof(DeletBlock));
        public ICommand DeletBlock
        {
            get => GetValue(DeletBlockProperty);
            set => SetValue(DeletBlockProperty, value);
        }

        public BlockSecurityGridWidget()
        {
            // Both bindings are OneWay from the DataContext, so the view model must expose
            // BlockStockSortedCommand and DeleteBlockCommand under exactly these names, or the
            // properties stay null and the ?.Execute calls do nothing.
            this.Bind(BlockStockSortedProperty, new Binding("BlockStockSortedCommand", BindingMode.OneWay));
            this.Bind(DeletBlockProperty, new Binding("DeleteBlockCommand", BindingMode.OneWay));
            // The behavior gets this widget so it can use DragGrid, and it is attached to
            // securityDataGrid, which must already exist when the constructor runs.
            _dropBehavior = new RowDragDropBehavior(this);
            _dropBehavior.Attach(securityDataGrid);
        }

        public override void StopRefreshData()
        {
            base.StopRefreshData();
            // Removes the drag canvas as well, so a stopped grid does not leave a drag overlay
            // behind.
            _dropBehavior.RemoveCanvas();
        }

        /// <summary>
        /// Header text carries the sort state. A column with an arrow is sorted, the restore column
        /// (field QuoteFields.zero) is blanked while it is active and reads 恢复 otherwise, and the
        /// previous header always drops back to its plain name. The method then resets the scroll
        /// position and requests the data again.
        /// </summary>
        protected override void SecurityDataGrid_SortedChangedHandle(object sender, SecurityDataGridSortedArg securityDataGridSortedArg)
        {
            HeaderButton headerButton = sender as HeaderButton;
            DataField dataField = headerButton.Tag as DataField;
            // DisplayName wins when it is non-empty; otherwise BindDisplayName supplies the label.
            string key = string.IsNullOrEmpty(dataField.DisplayName) ? dataField.BindDisplayName : dataField.DisplayName;
            // The restore-default column: clicking it clears the arrow from the previously sorted
            // header and blanks its own label.
            if (dataField.Field.Equals(QuoteFields.zero))//恢复到默认
            {
                //清除标题上的标识
                if (this.sortedColumn != null)
                {
                    HeaderButton preHeaderButton = sortedColumn as HeaderButton;
                    DataField predataField = preHeaderButton.Tag as DataField;
                    string pre = string.IsNullOrEmpty(predataField.DisplayName) ? predataField.BindDisplayName : predataField.DisplayName;
                    preHeaderButton.Content = pre ?? "";
                }
                headerButton.Content = string.Empty;
            }
            else
            {
                // A repeat click on the same header only flips the arrow, which follows
                // NewSortOrder; for example ASCENDING on a column labelled 涨幅 yields 涨幅↑.
                if (this.sortedColumn == sender)
                {
                    var operatesign = securityDataGridSortedArg.NewSortOrder.Equals(SortOrder.ASCENDING) ? "↑" : "↓";
                    headerButton.Content = key + operatesign;
                }
                else
                {
                    // A newly chosen column always starts as ↓, whatever NewSortOrder says.
                    var operatesign = "↓";
                    //清除标题上的标识
                    if (this.sortedColumn != null)
                    {
                        HeaderButton preHeaderButton = sortedColumn as HeaderButton;
                        DataField predataField = preHeaderButton.Tag as DataField;
                        // When leaving the restore column, its blanked label is put back to 恢复
                        // rather than to its display name.
                        if (predataField.Field.Equals(QuoteFields.zero))
                        {
                            preHeaderButton.Content = "恢复";
                        }
                        else
                        {
                            string pre = string.IsNullOrEmpty(predataField.DisplayName) ? predataField.BindDisplayName : predataField.DisplayName;
                            preHeaderButton.Content = pre ?? "";
                        }
                    }
                    headerButton.Content = key + operatesign;
                }
            }
            // Stored after relabelling, because the branches above compare against and clean up
            // the previous sortedColumn.
            this.sortedColumn = sender;


            var df = (sortedColumn as HeaderButton).Tag as DataField;
            SortedField = df.Field;
            // Scrolling goes back to the top so the reordered list is requested from its first
            // row.
            ScrollValue = 0;
            var setArg = new SetSelectionSecurityEventArgs();
            // BadSecurity as the selection tells the RequestData handler that no particular
            // security is to be kept selected.
            setArg.Security = Security.BadSecurity;
            RequestData?.Execute(setArg);
        }

        /// <summary>
        /// Runs before the menu opens and does nothing if there is no menu, no selected row, or the
        /// row has no columns.
        /// </summary>
        protected override void OpeningContextMenu()
        {
            if (contextMenu == null)
            {
                return;
            }
            var securityGridRow = securityDataGrid.SelectedItem as SecurityGridRow;
            if (securityGridRow == null)
            {
                return;
            }
            var first = securityGridRow.SecurityDataGridColumns.FirstOrDefault();
            if (first == null)
                return;
            foreach (var item in contextMenu.Items)
            {
                MenuItem menuItem = item as MenuItem;
                // Headers are matched by exact text, so renaming the menu items in XAML breaks
                // this toggle. The add and delete items are always shown opposite to each other
                // according to IsSelfStock.
                if (menuItem.Header.Equals("添加自选股"))
                {
                    if (securityGridRow.IsSelfStock)
                    {
                        menuItem.IsVisible = false;
                    }
                    else
                    {
                        menuItem.IsVisible = true;
                    }
                }
                if (menuItem.Header.Equals("删除自选股"))
                {
                    if (securityGridRow.IsSelfStock)
                    {
                        menuItem.IsVisible = true;
                    }
                    else
                    {
                        menuItem.IsVisible = false;
                    }
                }
            }
        }

        #region 【交互】
        private void ToBottomItem_PointerReleased(object sender, PointerReleasedEventArgs e)
        {
            var arg = new SelfStockSortedEventArgs();
            // The sort direction travels as SORTED_OPERATOR inside the argument, and StockSorted
            // resolves to the bound BlockStockSortedCommand.
            arg.SortedOperator = SelfStockSortedEventArgs.SORTED_OPERATOR.T_BOTTOM;
            StockSorted?.Execute(arg);
        }
        private void ToTopItem_PointerReleased(object sender, PointerReleasedEventArgs e)
        {
            var arg = new SelfStockSortedEventArgs();
            arg.SortedOperator = SelfStockSortedEventArgs.SORTED_OPERATOR.T_TOP;
            // Reports the pin-to-top action through PrivotecCbas before executing the command.
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Right_value = CbasUserInput.NONE }, "自选", "板块列表", "分组股票置顶", "打开");
            StockSorted?.Execute(arg);
        }

        private void AddSelfItem_PointerReleased(object sender, PointerReleasedEventArgs e)
        {
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Right_value = CbasUserInput.NONE }, "自选", "板块列表", "鼠标右键", "添加自选");
            // InsertSecurity and DeleteSecurity come from the base widget; they are executed with
            // Unit.Default and carry no payload.
            InsertSecurity?.Execute(Unit.Default);
        }

        private void DeleteBlockItem_PointerReleased(object sender, PointerReleasedEventArgs e)
        {
            DeletBlock?.Execute(Unit.Default);
        }

        private void DeleteSelfItem_PointerReleased(object sender, PointerReleasedEventArgs e)
        {
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Right_value = CbasUserInput.NONE }, "自选", "板块列表", "鼠标右键", "删除自选");
            DeleteSecurity?.Execute(Unit.Default);
        }
        private void SecurityTagItem_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            OpenSecurityTagHandle?.Execute(Unit.Default);
        }

        #endregion

    }

}
