/*
 * Drives a grid over a user-managed block of securities. SetBlockStockItem picks the block item.
 * GetSortedCollectionReplyData fetches one page through the inherited fetch service, using the
 * request begin, step, sort field and sort order. The commands change the block through
 * BlockManager: they delete or reorder the selected security. When the page cannot be served, push
 * jobs and the retry timer are stopped and an empty grid is drawn on the UI thread. InitData keeps
 * a sort that is already set instead of the caller's defaults.
 */
using System.Collections.Generic;
using System.Linq;
using DrabeTia.Glue;
using System.Reactive;
using Privotec.Core;
using System.Threading.Tasks;
using System;
using Avalonia.Threading;
using Privotec.Core.Extension;
using Privotec.Sdk;
using ReactiveUI;
using Privotec.Core.Protocols;
using DrabeTia.Page.BlocksFetchSecurityList;
using Privotec.Sdk.Misc.SlidingController;

namespace DrabeTia.Page.ViewModels.SecurityGridViewModels
{
    public class StockSecurityGridViewModel : SecurityGridViewModel
    {
        /// <summary>
        /// Null until SetBlockStockItem runs. While it is null, paging returns null and the delete
        /// and sort commands dereference it.
        /// </summary>
        private BlockStockItem _blockStockItem;

        private readonly BlockManager _blockManager;
        
        /// <summary>
        /// 自选合约模块排序命令
        /// </summary>
        public ReactiveCommand<SelfStockSortedEventArgs, Task> BlockStockSortedCommand { get; private set; }

        /// <summary>
        /// 删除板块命令
        /// </summary>
        public ReactiveCommand<Unit, Unit> DeleteBlockCommand { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public StockSecurityGridViewModel(BlockManager manager)
        {
            // 自选模型，初始化
            _blockManager = manager;
            // Each run awaits SelfStockSorted, so the block has been reordered and data
            // re-requested before the command's result is produced.
            BlockStockSortedCommand = ReactiveCommand.CreateFromTask<SelfStockSortedEventArgs, Task>(async args => { await SelfStockSorted(args); return Task.CompletedTask; });
            DeleteBlockCommand = ReactiveCommand.Create(DeleteBlockCommandExecute);
            CanAddSecurity = true;
        }

        /// <summary>
        /// 自选合约模块重置标的合约集合
        /// </summary>
        /// <param name="blockStockItem">板块合约集合</param>
        public void SetBlockStockItem(BlockStockItem blockStockItem)
        {
            // Old rows are cleared only when a different item arrives. Setting the same item again
            // keeps its rows.
            if (_blockStockItem != blockStockItem)
            {
                ReplySecurityList?.Clear();
            }
            // The selection is reset on every call, even when the item is unchanged.
            SelectionSecurity = Security.BadSecurity;
            _blockStockItem = blockStockItem;
        }

        /// <summary>
        /// Returns null, with no fetch, if any request input is invalid or no block item is set.
        /// Returns null after blanking the grid if the page is past the end or the reply is bad.
        /// </summary>
        public override async Task<SortedCollectionReplyData> GetSortedCollectionReplyData()
        {
            if (RequestBlock.IsBad() || RequestBlock.IsBad || RequestBeginValue < 0 || RequestStepLength <= 0 || RequestSortField == null || _blockStockItem == null)
            {
                return null;
            }

            // Convert参考：https://docs.microsoft.com/en-us/dotnet/api/system.convert.toint64?redirectedfrom=MSDN&view=net-5.0#System_Convert_ToInt64_System_Double_
            // 注意double和int的计算会产生精度问题
            int begin = Convert.ToInt32(RequestBeginValue);
            // If these values are doubles, Convert.ToInt32 rounds to the nearest integer with
            // halves going to even (2.5 becomes 2, 3.5 becomes 4) rather than truncating.
            int count = Convert.ToInt32(RequestStepLength);

            var allSecurities = _blockStockItem.Securities;
            // Example: with 30 securities, begin 30 yields an empty grid, while begin 29 continues
            // even if count reaches past the end.
            if (allSecurities == null || begin >= allSecurities.Count)
            {
                ClearPushJobs();
                StopRequestAgainTimer();
                // The draw is queued but not awaited, so null can be returned before the grid is
                // blanked.
                Dispatcher.UIThread.InvokeAsync(() =>
                 {
                     DrawEmpty();
                 });
                return null;
            }
            SortArgs secargs = new SortArgs(begin, count, RequestSortOrder, RequestSortField);
            // The fetch asks for RequestBlock, not _blockStockItem. The local list serves only the
            // bounds check above.
            FetchSecurityListBySecurityOrBlock fetchSecurityListOp = new FetchSecurityListBySecurityOrBlock(RequestBlock, RequestLinkSecurity, secargs);
            var replyData = await _fetchSecurityList?.FetchSecurityList(fetchSecurityListOp);

            if (replyData == null || replyData.IsBad())
            {
                ClearPushJobs();
                StopRequestAgainTimer();
                Dispatcher.UIThread.InvokeAsync(() =>
                {
                    DrawEmpty();
                });
                return null;
            }

            // Kept for ResetSelected and for clearing when the block item changes.
            ReplySecurityList = replyData.securities;

            return replyData;
        }
        /// <summary>
        /// 选中自选合约切换模块时，此时的SelectionSecurity没能更新造成数据异常
        /// </summary>
        public void ResetSelected()
        {
            // Applies when the selection is missing from the rows or there are no rows. In that
            // case the first row is picked, or null if the list is empty or null.
            if (ReplySecurityList?.Contains(SelectionSecurity) != true)
            {
                SelectionSecurity = ReplySecurityList?.FirstOrDefault();
            }
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        /// <param name="displayFields">字段</param>
        /// <param name="block">板块</param>
        /// <param name="sortField">排序字段</param>
        /// <param name="gridTytpe">市场类型</param>
        /// <param name="sortOrder">排序方式</param>
        public void InitData(List<DataField> displayFields, Block block, Field sortField, GRID_TYPE gridTytpe = GRID_TYPE.def, SortOrder sortOrder = SortOrder.descending)
        {
            // Example: if the user sorted by latest ascending, a later call asking for
            // rise_percentage descending keeps latest ascending.
            if (RequestSortField != null)
            {
                sortField = RequestSortField;
                sortOrder = RequestSortOrder;
            }
            base.InitData(displayFields, block, sortField, gridTytpe, sortOrder);
        }

        private void DeleteBlockCommandExecute()
        {
            // Removes only the single selected security. It is wrapped in a list to match the
            // manager's signature.
            _blockManager.RemoveSecurityFromBlock(_blockStockItem.Block, new List<Security>() { SelectionSecurity });
        }

        #region 自选合约排序

        private async Task SelfStockSorted(SelfStockSortedEventArgs args)
        {
            // Null arguments and NONE return early, with no change and no refresh.
            if (args == null || args.SortedOperator.Equals(SelfStockSortedEventArgs.SORTED_OPERATOR.NONE))
            {
                return;
            }

            // TOP and BOTTOM move SelectionSecurity. AFTER and BEFORE move only the first of
            // ToBeMovedSecurities relative to TargetSecurity, and the rest are ignored.
            switch (args.SortedOperator)
            {
                case SelfStockSortedEventArgs.SORTED_OPERATOR.TOP:
                    _blockManager.MoveSecurityToTop(_blockStockItem.Block, SelectionSecurity);
                    break;
                case SelfStockSortedEventArgs.SORTED_OPERATOR.BOTTOM:
                    _blockManager.MoveSecurityToBottom(_blockStockItem.Block, SelectionSecurity);
                    break;
                case SelfStockSortedEventArgs.SORTED_OPERATOR.AFTER:
                    _blockManager.MoveSecurityAfter(_blockStockItem.Block, args.TargetSecurity, args.ToBeMovedSecurities?.FirstOrDefault());
                    break;
                case SelfStockSortedEventArgs.SORTED_OPERATOR.BEFORE:
                    _blockManager.MoveSecurityBefore(_blockStockItem.Block, args.TargetSecurity, args.ToBeMovedSecurities?.FirstOrDefault());
                    break;
            }
            // Re-requests data so that the grid shows the new order.
            await RequestSecurityData(true);
        }
        #endregion

        /// <summary>
        /// 自选合约页面，打开标的选择器
        /// </summary>
        protected override void ExecuteAddSecurity()
        {
            // Sends a null payload under the "OpenSelectorToken" token. Listeners for that token
            // open the selector, and no security data is passed.
            Messenger.Default.Send((object)null, "OpenSelectorToken");
        }
    }
}
