/*
 * Drives the favourites grid. Sort events reorder the stored favourites list through the main
 * controller, and the grid then requests its data again. Paged fetches build sort arguments from
 * the current request window; when that window runs past the reply's total, the window is shifted
 * back and the fetch is repeated. If a fetch fails while the favourites list is empty, pushes and
 * the retry timer are stopped and an empty grid is drawn instead of retrying. Deleting a
 * favourite, and any change to the favourites list, also trigger a fresh request, with deletion
 * first pulling the window back so it stays filled.
 */
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Sdk;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Threading.Tasks;
using DrabeTia.Glue;
using DrabeTia.Page.BlocksFetchSecurityList;
using DrabeTia.Page.Controller;
using Privotec.SelfStock.Common.Domain.Args;
using static DrabeTia.Glue.SelfStockSortedEventArgs;

namespace DrabeTia.Page.ViewModels
{
    /// <summary>
    /// 我的自选数据表格
    /// </summary>
    public class FavouriteSecurityGridViewModel : SecurityGridViewModel
    {
        public ReactiveCommand<SelfStockSortedEventArgs, Task> SelfStockSortedCommand { get; private set; }
        public FavouriteSecurityGridViewModel()
        {
            SelfStockSortedCommand = ReactiveCommand.Create<SelfStockSortedEventArgs, Task>(SelfStockSorted);
            CanAddSecurity = true;
        }

        /// <summary>
        /// Null args and the INIT operator do nothing. Any other operator, including one not
        /// handled by the switch, ends in a forced refresh. TOP and BOTTOM act only on the current
        /// selection, not on the securities carried in the args.
        /// </summary>
        public async Task SelfStockSorted(SelfStockSortedEventArgs args)
        {
            if (args == null || args.SortedOperator.Equals(SORTED_OPERATOR.INIT))
                return;
            switch (args.SortedOperator)
            {
                case SORTED_OPERATOR.MOVE_AFTER:
                    MainController.Instance.SelfStock.CurrentSecuities.RemoveAll(item => args.ToBeMovedSecurities.Contains(item));
                    MainController.Instance.SelfStock.MoveSecuritiesAfter(args.TargetSecurity, args.ToBeMovedSecurities);
                    break;
                case SORTED_OPERATOR.MOVE_BEFORE:
                    MainController.Instance.SelfStock.MoveSecuritiesBefore(args.TargetSecurity, args.ToBeMovedSecurities);
                    break;
                case SORTED_OPERATOR.TOP:
                    var topList = new List<Security>() { SelectionSecurity };
                    MainController.Instance.SelfStock.MoveSecuritiesToBegin(topList);
                    break;
                case SORTED_OPERATOR.BOTTOM:
                    var bottomList = new List<Security>() { SelectionSecurity };
                    MainController.Instance.SelfStock.MoveSecuritiesToEnd(bottomList);
                    break;
            }
            await RequestSecurityData(true);
        }

        public override async Task<SortedCollectionReplyData> GetSortedCollectionReplyData()
        {
            // No fetch is made and null is returned when the block, the window start or step, or
            // the sort field is unusable.
            if (RequestBlock.IsBad() || RequestBlock.IsBad || RequestBeginValue < 0 || RequestStepLength <= 0 || RequestSortField == null)
            {
                return null;
            }

            int requestBeginValue = Convert.ToInt32(RequestBeginValue);
            int requestStepLength = Convert.ToInt32(RequestStepLength);

            var sortarg_self_stock = new SortArgs(requestBeginValue, requestStepLength, RequestSortOrder, RequestSortField);
            var fetchSecurityBlock = new FetchSecurityListBySecurityOrBlock(RequestBlock, RequestLinkSecurity, sortarg_self_stock);
            var reply = await this._fetchSecurityList?.FetchSecurityList(fetchSecurityBlock);
            // 备注：最特殊的情况是，若股票列表中只有一项新股，复权和量比会请求失败，此时，会导致下面的IsBad判断为true，进而请求失败方法的处理
            // 这是可以接受的，因为只有新股上市后第一天去除手动按钮.
            if (reply.IsBad())
            {
                // With no favourites left, a failed reply is expected, so retrying is pointless.
                // Drawing is marshalled to the UI thread because this method may run elsewhere.
                if (MainController.Instance.SelfStock.CurrentSecuities.Count == 0)
                {
                    ClearPushJobs();
                    StopRequestAgainTimer();
                    Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(
                                  () =>
                                  {
                                      DrawEmpty();
                                  }, Avalonia.Threading.DispatcherPriority.Normal);
                    //当自选为0时，不需要再次请求GetSortedCollectionReplyData.
                }
                else
                    RequestAgain(true);

                return null;
            }

            // The window is corrected only when it overruns the total and does not already start
            // at zero. For example, begin 40, step 20, total 50 gives 60 > 50, so begin becomes
            // 30. With total 10 and begin 20, begin becomes -10, which is clamped to 0.
            if ((int)(RequestBeginValue + RequestStepLength) > reply.total && RequestBeginValue > 0)
            {
                var newRequestBeginValue = reply.total - RequestStepLength;
                RequestBeginValue = newRequestBeginValue > 0 ? newRequestBeginValue : 0;
                // The retry stops because the new window ends exactly at the total or starts at
                // zero, so the condition above is false on the second pass.
                return await this.GetSortedCollectionReplyData();
            }

            ReplySecurityList = reply.securities;

            return reply;
        }

        public override async void DeleteSecurityToFavourite()
        {
            try
            {
                base.DeleteSecurityToFavourite();

                // An empty list leaves no window to adjust or page to refresh.
                if (MainController.Instance.SelfStock.CurrentSecuities.Count == 0)
                {
                    return;
                }

                var newRequestBeginValue = RequestBeginValue;
                // The window slides back so it ends at the list's end. For example, count 25,
                // begin 20, step 10: only 5 rows remain, so begin becomes 15.
                if ((MainController.Instance.SelfStock.CurrentSecuities.Count - RequestBeginValue) < RequestStepLength)
                    newRequestBeginValue = MainController.Instance.SelfStock.CurrentSecuities.Count - RequestStepLength;
                // This check runs after the one above and overrides it when the whole list fits in
                // one window. For example, count 8 with step 10 gives begin 0 rather than -2.
                if (MainController.Instance.SelfStock.CurrentSecuities.Count < RequestStepLength)
                    newRequestBeginValue = 0;

                RequestBeginValue = newRequestBeginValue;

                await RequestSecurityData(true);

                // The selection is cleared only after the refresh completes.
                SelectionSecurity = Security.BadSecurity;
            }
            catch (Exception ex)
            {
                // The method is async void, so callers cannot observe a failure; exceptions are
                // logged here instead.
                Privotec.Core.Protocols.Logger.Warning(ex.Message + ex.StackTrace, true);
            }
        }

        protected override void SelfStock_SelfStockChanged(object sender, SelfStockChangedEventArgs args)
        {
            //如果线程A在刷新证券数据的时候，线程B模拟登陆返回自选股列表并发起前台通知，就有可能发生当前获取到的证券组为是空的情况，
            //这样会导致获取到的证券数据为空的情况，而按排序规则排序发起请求的地方不会再次请求，造成当前证券列表的数据为空的bug（用户的窗口操作数据的bug）
            //因此在此需要刷新一遍证券数据
            _ = RequestSecurityData(true);
        }

        protected override void ExecuteAddSecurity()
        {
            // No security is added here. A null payload is sent under the selector token, and
            // whatever listens for that token handles the add.
            Messenger.Default.Send((object)null, "OpenSelectorToken");
        }
    }
}
