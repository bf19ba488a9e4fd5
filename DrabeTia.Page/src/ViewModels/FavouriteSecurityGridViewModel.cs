/*
 * Backs the favourites grid, keeping the self-stock list and the displayed page of quotes in step.
 * Reorders, deletions and list-change events all edit `MainController.Instance.SelfStock` first
 * and then call `RequestSecurityData(true)`, which loads the page through
 * `GetSortedCollectionReplyData`. That method reads the shared request window
 * (`RequestBeginValue`, `RequestStepLength`, sort field and order). It pulls the window back when
 * the list has shrunk below it, and on a failed fetch it either draws the empty grid or retries.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Avalonia.Threading;
using DrabeTia.Glue;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using DrabeTia.Page.Controller;
using DrabeTia.Util;
using ReactiveUI;
using Privotec.Sdk;


namespace DrabeTia.Page.ViewModels
{
    /// <summary>
    /// 自选股
    /// </summary>
    public class FavouriteSecurityGridViewModel : SecurityGridViewModel
    { 
        /// <summary>
        /// The command's result is the `Task` from `SelfStockSorted`, so running the command starts
        /// the reorder but does not await it.
        /// </summary>
        public ReactiveCommand<SelfStockSortedEventArgs, Task> SelfStockSortedCommand { get; private set; }

        public FavouriteSecurityGridViewModel()
        {
            SelfStockSortedCommand = ReactiveCommand.Create<SelfStockSortedEventArgs, Task>(SelfStockSorted);
            CanAddSecurity = true;
        }

        public async Task SelfStockSorted(SelfStockSortedEventArgs args)
        {
            // A null argument and the `Normal` operator both return before anything else, so
            // neither reorders the list nor fetches data.
            if(args == null || args.SortedOperator.Equals(SelfStockSortedEventArgs.SORTED_OPERATOR.Normal)){
                return;
            }
            switch(args.SortedOperator)
            {
                case SelfStockSortedEventArgs.SORTED_OPERATOR.Move:
                    // The moved securities are first removed from `CurrentSecuities` and then
                    // passed to `MoveSecuritiesAfter` together with the target.
                    MainController.Instance.SelfStock.CurrentSecuities.RemoveAll(item => args.ToBeMovedSecurities.Contains(item));
                    MainController.Instance.SelfStock.MoveSecuritiesAfter(args.TargetSecurity, args.ToBeMovedSecurities);
                    break;
                case SelfStockSortedEventArgs.SORTED_OPERATOR.MoveForward:
                    MainController.Instance.SelfStock.MoveSecuritiesBefore(args.TargetSecurity, args.ToBeMovedSecurities);
                    break;
                case SelfStockSortedEventArgs.SORTED_OPERATOR.MoveTop:
                    // `MoveTop` and `MoveBottom` move only `SelectionSecurity` and ignore
                    // `args.ToBeMovedSecurities`.
                    List<Privotec.Core.Security> beginRequest = new() {SelectionSecurity};
                    MainController.Instance.SelfStock.MoveSecuritiesToBegin(beginRequest);
                    break;
                case SelfStockSortedEventArgs.SORTED_OPERATOR.MoveBottom:
                    List<Privotec.Core.Security> endRequest = new() { SelectionSecurity };
                    MainController.Instance.SelfStock.MoveSecuritiesToEnd(endRequest);
                    break;
            }

            // Every reorder case ends here, so the grid always reloads its current page after the
            // list changes.
            await RequestSecurityData(true);
        }

        /// <summary>
        /// 取得扫终板数据
        /// </summary>
        /// <returns></returns>
        public override async Task<SortedCollectionReplyData> GetSortedCollectionReplyData()
        {
            // Returns null without fetching if there is no usable block, the start is negative,
            // the page length is zero or less, or there is no sort field.
            if (RequestBlock.IsBad() || RequestBlock.IsBad || RequestBeginValue < 0 || RequestStepLength <= 0 || RequestSortField == null)
            {
                return null;
            }

            // `Convert.ToInt32` rounds these double fields to the nearest integer rather than
            // truncating them.
            int begin = Convert.ToInt32(RequestBeginValue);
            int count = Convert.ToInt32(RequestStepLength);
            SortArgs sortArgs = new(begin, count, RequestSortOrder, RequestSortField);
            var args = new BlocksFetchSecurityList.FetchSecurityListBySecurityOrBlock(RequestBlock, RequestLinkSecurity, sortArgs);
            SortedCollectionReplyData collection = await (_fetchSecurityList?.FetchSecurityList(args));
            if (collection.IsBad())
            {
                // With no favourites left, the push jobs and the retry timer are stopped so that
                // nothing fetches again, and the blank grid is drawn.
                if (MainController.Instance.SelfStock.CurrentSecuities.Count == 0)
                {
                    ClearPushJobs();
                    StopRequestAgainTimer();

                    // `DrawEmpty` is queued on the Avalonia UI thread and not awaited.
                    Dispatcher.UIThread.InvokeAsync(() =>
                    {
                        DrawEmpty();
                    });

                }
                else
                {
                    // If favourites remain, the failed fetch is retried instead of clearing the
                    // grid.
                    RequestAgain(true);
                }



                return null;
            }

            //删除自选数据后发生异常,做以下处理
            int displayScope = (int)(RequestBeginValue + RequestStepLength);
            // For example, with start 40, length 20 and total 45, 60 > 45, so the start becomes 25
            // and the fetch runs again. If the total were 10, the start would become 0. After the
            // reset, start plus length is no longer greater than the total, or the start is 0, so
            // the retry does not recurse again.
            if(displayScope > collection.total && RequestBeginValue > 0){
                double resetBeginValue = collection.total - RequestStepLength;
                RequestBeginValue = resetBeginValue>0?resetBeginValue:0;
                return await GetSortedCollectionReplyData();
            }

            ReplySecurityList = collection.securities; 

            return collection;
        }

        // 从自选股删除证券
        // 删除证券要重新订阅
        public override async void DeleteSecurityToFavourite()
        {
            try
            {
                base.DeleteSecurityToFavourite();
                if (MainController.Instance.SelfStock.CurrentSecuities.Count != 0)
                {
                    // 删除后表格会滚动定位
                    double begin = RequestBeginValue;
                    // For example, with 25 items, start 20 and length 20, 25 − 20 = 5 < 20, so the
                    // start becomes 5. If neither condition holds, for example 50 items at start
                    // 10, the start stays 10.
                    if (MainController.Instance.SelfStock.CurrentSecuities.Count - RequestBeginValue < RequestStepLength)
                    {
                        begin = MainController.Instance.SelfStock.CurrentSecuities.Count - RequestStepLength;
                    }

                    if (MainController.Instance.SelfStock.CurrentSecuities.Count < RequestStepLength)
                    {
                        begin = 0;
                    }

                    RequestBeginValue = begin;
                    // 重新请求数据
                    await RequestSecurityData(true);
                    // 再次设置选中行索引为-1，需要先重新请求数据
                    SelectionSecurity = Security.BadSecurity;
                }
            }
            catch (Exception e)
            {
                Logger.Warning(e.Message + e.StackTrace, true);
            }

        }

        public void InitData(List<DataField> displayFields, Block block, Field sortField, GRID_TYPE gridTytpe = GRID_TYPE.SECURITY, SortOrder sortOrder = SortOrder.Descending)
        {
            // An existing sort field and order override the arguments, so calling this again keeps
            // the current sort.
            if (RequestSortField != null)
            {
                sortField = RequestSortField;
                sortOrder = RequestSortOrder;
            }
            base.InitData(displayFields, block, sortField, gridTytpe, sortOrder);
        }


        // 处理自选股变更
        protected override void SelfStock_SelfStockChanged(object sender, Privotec.SelfStock.Common.Domain.Args.SelfStockChangedEventArgs args)
        {
            // Any change to the self-stock list reloads the page; the returned task is not
            // awaited.
            RequestSecurityData(true);
        }

        /// <summary>
        /// 弹出证券选择框
        /// </summary>
        protected override void ExecuteAddSecurity()
        {
            // Sends a null payload under the "OpenSelectorToken" key; whoever registered for that
            // key opens the selector.
            Messenger.Default.Send<object>(null, "OpenSelectorToken");
        }

    }
}
