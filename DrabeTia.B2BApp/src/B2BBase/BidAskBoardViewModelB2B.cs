/*
 * Bid/ask board view model that adds one change-notifying flag, true by default, which
 * QuoteViewModelB2B sets from the Hong Kong board switch.
 */
using Avalonia.Media.Imaging;
using DrabeTia.Page.ViewModels;

namespace DrabeTia.B2BApp.B2BBase
{
    class BidAskBoardViewModelB2B : BidAskViewModel
    {
        private bool _askBidBoardShowInHongKong = true;
        public bool AskBidBoardShowInHongKong
        {
            get => _askBidBoardShowInHongKong;
            set => RaiseAndSetIfChanged(ref _askBidBoardShowInHongKong, value);
        }
    }
}
