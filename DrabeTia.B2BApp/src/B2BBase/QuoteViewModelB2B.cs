/*
 * Replaces the quote view model's handicap view model with the B2B variant, and gives its bid/ask
 * and watch boards B2B subclasses whose visibility flags are seeded from the product's switch map.
 */
using DrabeTia.B2B.Modules;
using DrabeTia.Page.BrowserAPI;
using PageAPI = DrabeTia.Page.BrowserAPI.PageAPI;
using DrabeTia.Page.ViewModels;
using DrabeTia.Util;
using DrabeTia.Util.Helpers;

namespace DrabeTia.B2BApp.B2BBase
{
    class QuoteViewModelB2B : QuoteViewModel
    {
        public QuoteViewModelB2B() : base()
        {
            HandicapViewModel.BidAsk = new BidAskBoardViewModelB2B()
            {
                AskBidBoardShowInHongKong = B2BProduct.Current.SwitchConfigMap[B2BCore.Functions.Enable_HongKongBidAskBoard]
            };
            HandicapViewModel.WatchBoard = new WatchBoardViewModelB2B() { WatchBoardShowB2BHint = B2BProduct.Current.SwitchConfigMap[B2BCore.Functions.Enable_WatchBoard_B2BHint] };
            SecurityNewsListBoxAPIObject = PageAPI.PageApiObject.GetObject();
        }
        /// <summary>
        /// The base initialisation runs first and the handicap view model is then replaced. The
        /// constructor's later assignments to BidAsk and WatchBoard act on whichever handicap view
        /// model exists once the base constructor returns.
        /// </summary>
        protected override void InitViewModels()
        {
            base.InitViewModels();
            HandicapViewModel = new HandicapViewModelB2B(this);
        }
    }
}
