/*
 * Presents the favourites list as a security grid that supports row drag and drop, reports sorting
 * to its data context and offers top, bottom and delete actions. The constructor registers the
 * StockSorted command property, binds it to SelfStockSortedCommand and attaches the drag-drop
 * behavior to the data grid. StopRefreshData later removes that behavior's canvas. A header click
 * rewrites the header captions with an arrow, stores SortedField, resets ScrollValue and clears
 * the selected security. The menu handlers pass reorder requests through StockSorted or deletion
 * through DeleteSecurity, and report each action through PrivotecCbas.SendAction.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;

using Avalonia.Controls;
using Avalonia;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Markup.Xaml;

using ReactiveUI;
using System.ComponentModel;
using System.Windows.Input;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Glue;
using Privotec.Core;
using Avalonia.Controls.Templates;
using Privotec.Sdk;
using System.Collections.Concurrent;
using Avalonia.Layout;
using DrabeTia.Util;
using Privotec.Cbas;
using Avalonia.Xaml.Interactivity;

namespace DrabeTia.Widgets
{
    public class FavouriteSecurityGridWidget : SecurityGridWidget, IDragDropable
    {
        /// <summary>
        /// Held per instance and registered in the constructor; StockSorted reads and writes its
        /// value through this field.
        /// </summary>
        public readonly StyledProperty<ICommand> SelfStockSortedProperty;
        /// <summary>
        /// Kept as a field so StopRefreshData can remove the canvas that this behavior uses on the
        /// data grid.
        /// </summary>
        private readonly RowDragDropBehavior dropBehavior;
        public Privotec.Core.Field SortedField { get; set; }

        public ICommand StockSorted
        {
            get { return GetValue<ICommand>(SelfStockSortedProperty); }
            set { SetValue(SelfStockSortedProperty, value); }
        }

        /// <summary>
        /// Returns the base class's MainGrid rather than securityDataGrid, which is the grid the
        /// drop behavior is attached to.
        /// </summary>
        public Avalonia.Controls.Grid DragGrid
        {
            get
            {
                return this.MainGrid;
            }
        }

        public FavouriteSecurityGridWidget()
        {
            // Registration must come before the Bind call below, which targets this property.
            SelfStockSortedProperty = AvaloniaProperty.Register<FavouriteSecurityGridWidget, ICommand>(nameof(StockSorted), defaultBindingMode: Avalonia.Data.BindingMode.OneWay);

            // The binding path is resolved against the data context, so StockSorted stays null
            // until that context exposes SelfStockSortedCommand.
            this.Bind(SelfStockSortedProperty, new Binding("SelfStockSortedCommand", Avalonia.Data.BindingMode.OneWay));

            dropBehavior = new RowDragDropBehavior(this);
            dropBehavior.Attach(securityDataGrid);
        }

        public override void StopRefreshData()
        {
            base.StopRefreshData();
            dropBehavior.RemoveCanvas();
        }

        /// <summary>
        /// Header captions follow three cases. Clicking the zero-field header blanks it and
        /// restores the previous header's name. Clicking the current header again appends an arrow
        /// that matches the new order, so "Price" sorted ascending reads "Price↑". Clicking a
        /// different header restores the previous caption and gives the new one "↓".
        /// </summary>
        protected override void SecurityDataGrid_SortedChangedHandle(object sender, SecurityDataGridSortedArg securityDataGridSortedArg)
        {
            DrabeTia.UI.Avalonia.Controls.HeaderButton headerButton = sender as DrabeTia.UI.Avalonia.Controls.HeaderButton;
            DataField df = headerButton.Tag as DataField;
            // An empty DisplayName falls back to BindDisplayName, which may itself be null.
            string dName = string.IsNullOrEmpty(df.DisplayName) ? df.BindDisplayName : df.DisplayName;
            if (df.Field.Equals(Privotec.Core.QuoteFields.zero))
            {
                if (sortedColumn != null)
                {
                    DrabeTia.UI.Avalonia.Controls.HeaderButton headerButtonPre = sortedColumn as DrabeTia.UI.Avalonia.Controls.HeaderButton;
                    DataField dfpre = headerButtonPre.Tag as DataField;
                    var dNamepre = string.IsNullOrEmpty(dfpre.DisplayName) ? dfpre.BindDisplayName : dfpre.DisplayName;
                    headerButtonPre.Content = (dNamepre ?? "");
                }
                headerButton.Content = string.Empty;
            }
            else if (sortedColumn == sender)
            {
                var mark = securityDataGridSortedArg.NewSortOrder.Equals(Privotec.Core.SortOrder.Ascending) ? "↑" : "↓";
                headerButton.Content = dName + mark;
            }
            else
            {
                // A newly chosen column always shows the descending mark, whatever NewSortOrder
                // holds.
                var markPre = "↓";
                if (sortedColumn != null)
                {
                    DrabeTia.UI.Avalonia.Controls.HeaderButton headerButtonPre = sortedColumn as DrabeTia.UI.Avalonia.Controls.HeaderButton;
                    DataField dfpre = headerButtonPre.Tag as DataField;
                    if (dfpre.Field.Equals(Privotec.Core.QuoteFields.zero))
                    {
                        // A previous zero-field header gets this fixed label instead of a field
                        // name.
                        headerButtonPre.Content = "恢复";
                    }
                    else
                    {
                        var dNamepre = string.IsNullOrEmpty(dfpre.DisplayName) ? dfpre.BindDisplayName : dfpre.DisplayName;
                        headerButtonPre.Content = (dNamepre ?? "");
                    }
                }
                headerButton.Content = dName + markPre;
            }
            // Updated only after the captions are set, so the comparisons above still see the
            // header from the previous click.
            sortedColumn = sender;

            DataField headerds = ((sortedColumn as DrabeTia.UI.Avalonia.Controls.HeaderButton).Tag as DataField);

            SortedField = headerds.Field;
            // Resets the scroll position to the top for the new ordering.
            ScrollValue = 0;


            //点击排序则关闭当前品种
            var cleanSecurity = new SetSelectionSecurityEventArgs();
            cleanSecurity.Security = Privotec.Core.Security.BadSecurity;
            // Nothing is cleared when no RequestData command is set.
            this.RequestData?.Execute(cleanSecurity);

        }
        /// <summary>
        /// The empty override means no action runs here when the context menu opens.
        /// </summary>
        protected override void OpeningContextMenu()
        {
        }
        private void SecurityTagItem_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            OpenSecurityTagHandle?.Execute(Unit.Default);
        }
        private void DeleteSelfItem_PointerReleased(object sender, PointerReleasedEventArgs e)
        {
            // Reports the right-click delete path before the DeleteSecurity command runs.
            Privotec.Cbas.PrivotecCbas.Current.SendAction(Privotec.Cbas.CbasKeyInput.NoneKey, new Privotec.Cbas.CbasMouseInput()
            {
                Right_value = CbasUserInput.Click
            }, new string[] { "自选", "自选股列表", "鼠标右键", "删除自选" });
            DeleteSecurity?.Execute(Unit.Default);
        }

        private void TopSelfItem_PointerReleased(object sender, PointerReleasedEventArgs e)
        {
            // Tells the bound command to move the selected stock to the top, then reports the
            // action.
            var selfStockSortedEventArgs = new SelfStockSortedEventArgs();
            selfStockSortedEventArgs.SortedOperator = SelfStockSortedEventArgs.SORTED_OPERATOR.Top;
            StockSorted?.Execute(selfStockSortedEventArgs);
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput()
            {
                Right_value = CbasUserInput.Click
            }, new string[] { "列表", "鼠标右键", "置顶" });
        }

        private void BottomSelfItem_PointerReleased(object sender, PointerReleasedEventArgs e)
        {
            // Mirrors the top handler, but with the Bottom operator and the matching reported
            // path.
            var selfStockSortedEventArgs = new SelfStockSortedEventArgs();
            selfStockSortedEventArgs.SortedOperator = SelfStockSortedEventArgs.SORTED_OPERATOR.Bottom;
            StockSorted?.Execute(selfStockSortedEventArgs);

            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput()
            {
                Right_value = CbasUserInput.Click
            }, new string[] { "列表", "鼠标右键", "置底" });
        }
    }
}
