/*
 * Extends the quote-detail handicap view model with a bid/ask board model whose visibility is
 * fixed once from passport configuration. The board is built in the constructor after the base
 * setup and exposed for binding. Its flag raises change notifications, but here it is set only at
 * construction.
 */
using Avalonia.Threading;
using DrabeTia.Page.ViewModels;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using DrabeTia.Glue;
using ReactiveUI;
using Newtonsoft.Json;
using Avalonia.Interactivity;
using DrabeTia.B2BApp.B2BCore;

namespace DrabeTia.B2BApp.B2BBase
{
    class HandicapViewModelB2B : HandicapViewModel
    {
        public HsgtBidAskBoardViewModelB2B HsgtBidAskBoard { get; private set; }

        public HandicapViewModelB2B(QuoteViewModel quoteViewModel) : base(quoteViewModel)
        {
            HsgtBidAskBoard = new HsgtBidAskBoardViewModelB2B();
        }

    }

    class HsgtBidAskBoardViewModelB2B : ViewModelBase
    {
        bool _showBidAskBoard;
        public bool ShowBidAskBoard
        {
            get { return _showBidAskBoard; }
            set { this.RaiseAndSetIfChanged(ref _showBidAskBoard, value); }
        }

        public HsgtBidAskBoardViewModelB2B()
        {
            // A missing step anywhere in the config chain yields null, which does not equal "5",
            // so the board stays hidden; only the exact string "5" shows it.
            if(PassportParser.PassportConfig?.PageService?.HsgtPageBoard == "5")
            {
                ShowBidAskBoard = true;
            }
            else
            {
                ShowBidAskBoard = false;
            }
        }
    }
}
