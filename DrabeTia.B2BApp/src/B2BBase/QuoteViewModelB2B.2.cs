/*
 * Quote page model whose watch-board hint and Hong Kong bid/ask board both come from the current
 * product's switch map, read once when it is built.
 */
using DrabeTia.B2BApp.B2BCore;

namespace DrabeTia.B2BApp.B2BBase
{
    class QuoteViewModelB2B : Page.ViewModels.QuoteViewModel
    {
        public QuoteViewModelB2B():base()
        {
            this.WatchBoardShowB2BHint = B2BProduct.Current.SwitchConfigMap[Functions.Enable_WatchBoard_B2BHint];
            this.AskBidBoardShowInHongKong = B2BProduct.Current.SwitchConfigMap[Functions.Enable_HongKongBidAskBoard];
        }
    }
}
