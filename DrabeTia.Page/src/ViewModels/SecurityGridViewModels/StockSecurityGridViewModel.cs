/*
 * Shows the securities of one user block and lets the user reorder, remove and add them.
 * SetBlockStockItem must be called before data is requested: GetSortedCollectionReplyData returns
 * null without it, and the delete and reorder commands act on its Block through the BlockManager
 * given to the constructor. Pages come from _fetchSecurityList, while the block item's own list
 * only checks that the start lies within it. After a reorder the grid is refreshed with
 * RequestSecurityData(true).
 */
using Avalonia.Threading;
using DynamicData;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Sdk;
using Privotec.SelfStock.Common;
using DrabeTia.Glue;
using DrabeTia.Page.BlocksFetchSecurityList;
using DrabeTia.Page.ViewModels.PageViewModels;
using DrabeTia.Util;
using Newtonsoft.Json.Linq;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using Field = Privotec.Core.Field;

namespace DrabeTia.Page.ViewModels.SecurityGridViewModels
{
    public class StockSecurityGridViewModel : SecurityGridViewModel
    {
        private readonly Privotec.Sdk.BlockManager _blockManager;
        private BlockStockItem _blockStockItem = null;
        public ReactiveCommand<SelfStockSortedEventArgs, Task> BlockStockSortedCommand { get; private set; }
        public ReactiveCommand<Unit, Unit> DeleteBlockCommand { get; private set; }

        public StockSecurityGridViewModel(Privotec.Sdk.BlockManager manager)
        {
            _blockManager = manager;
            BlockStockSortedCommand = ReactiveCommand.Create<SelfStockSortedEventArgs, Task>(SelfStockSorted);
            DeleteBlockCommand = ReactiveCommand.Create(DeleteBlockCommandExecute);

            CanAddSecurity = true;
        }

        /// <summary>
        /// The cached rows are cleared only when a different item is set, so setting the same item
        /// again keeps them; the selection is reset to BadSecurity either way.
        /// </summary>
        public void SetBlockStockItem(BlockStockItem blockStockItem)
        {
            if (_blockStockItem != blockStockItem)
            {
                ReplySecurityList?.Clear();
            }

            SelectionSecurity = Security.BadSecurity;
            _blockStockItem = blockStockItem;
        }

        public override async Task<SortedCollectionReplyData> GetSortedCollectionReplyData()
        {
            if (RequestBlock.IsBad() || RequestBlock.IsBad || RequestBeginValue < 0 || RequestStepLength <= 0 ||
                RequestSortField == null || _blockStockItem == null)
            {
                return null;
            }

            int begin = Convert.ToInt32(RequestBeginValue);
            int count = Convert.ToInt32(RequestStepLength);

            var allSecurities = _blockStockItem.Securities;

            // A start at or past the end, for example begin 30 with 30 securities, leaves nothing
            // to show, so push jobs and the retry timer are stopped and the grid is drawn empty on
            // the UI thread.
            if (allSecurities == null || begin >= allSecurities.Count)
            {
                ClearPushJobs();
                StopRequestAgainTimer();
                Dispatcher.UIThread.InvokeAsync(() => { DrawEmpty(); });
                return null;
            }

            SortArgs sortArgs = new SortArgs(begin, count, RequestSortOrder, RequestSortField);

            var args = new FetchSecurityListBySecurityOrBlock(this.RequestBlock, this.RequestLinkSecurity, sortArgs);

            var sortedCollectionReplyData = await _fetchSecurityList?.FetchSecurityList(args);

            // A null or bad reply is handled like an empty block, so earlier rows are replaced by
            // an empty grid.
            if (sortedCollectionReplyData == null || sortedCollectionReplyData.IsBad())
            {
                ClearPushJobs();
                StopRequestAgainTimer();
                Dispatcher.UIThread.InvokeAsync(() => { DrawEmpty(); });
                return null;
            }

            ReplySecurityList = sortedCollectionReplyData.securities;

            return sortedCollectionReplyData;
        }

        /// <summary>
        /// Keeps the selection while it is still in the reply list; otherwise it takes the first
        /// security, or the default when the list is empty or null.
        /// </summary>
        public void ResetSelected()
        {
            if (ReplySecurityList?.Contains(SelectionSecurity) != true)
            {
                SelectionSecurity = ReplySecurityList?.FirstOrDefault();
            }
        }

        /// <summary>
        /// Once a sort field has been set, a later call keeps the current field and order instead
        /// of the ones passed in. Being declared new rather than override, it applies only when
        /// called through a StockSecurityGridViewModel reference.
        /// </summary>
        public new void InitData(List<DataField> displayFields, Privotec.Core.Block block, Field sortField, GRID_TYPE gridTytpe = GRID_TYPE.Index, SortOrder sortOrder = SortOrder.Descending)
        {
            if (RequestSortField != null)
            {
                sortField = RequestSortField;
                sortOrder = RequestSortOrder;
            }
            
            base.InitData(displayFields, block, sortField, gridTytpe, sortOrder);
        }

        private void DeleteBlockCommandExecute()
        {
            // Removes only the selected security from the current block.
            _blockManager.RemoveSecurityFromBlock(_blockStockItem.Block, new List<Security>() { SelectionSecurity });
        }

        /// <summary>
        /// Does nothing for a null argument or the NULL operator. Top and bottom moves use the
        /// current selection; before and after moves place the first of ToBeMovedSecurities
        /// relative to TargetSecurity. The data is then requested again so the new order shows.
        /// </summary>
        private async Task SelfStockSorted(SelfStockSortedEventArgs args)
        {
            if (args?.SortedOperator == null || args.SortedOperator.Equals(SelfStockSortedEventArgs.SORTED_OPERATOR.NULL))
            {
                return;
            }

            switch (args.SortedOperator)
            {
                case SelfStockSortedEventArgs.SORTED_OPERATOR.MOVE_TO_TOP:
                    _blockManager.MoveSecurityToTop(_blockStockItem.Block, SelectionSecurity);
                    break;
                case SelfStockSortedEventArgs.SORTED_OPERATOR.MOVE_TO_BOTTOM:
                    _blockManager.MoveSecurityToBottom(_blockStockItem.Block, SelectionSecurity);
                    break;
                case SelfStockSortedEventArgs.SORTED_OPERATOR.MOVE_TO_AFTER:
                    _blockManager.MoveSecurityAfter(_blockStockItem.Block, args.TargetSecurity,
                        args.ToBeMovedSecurities?.FirstOrDefault());
                    break;
                case SelfStockSortedEventArgs.SORTED_OPERATOR.MOVE_TO_BEFORE:
                    _blockManager.MoveSecurityBefore(_blockStockItem.Block, args.TargetSecurity,
                        args.ToBeMovedSecurities?.FirstOrDefault());
                    break;
            }

            await RequestSecurityData(true);
        }

        /// <summary>
        /// Adding does not touch the block here; it sends a null message with the OpenSelectorToken
        /// token through the default messenger.
        /// </summary>
        protected override void ExecuteAddSecurity() => Privotec.Sdk.Messenger.Default.Send<object>(null, "OpenSelectorToken");
    }
}
