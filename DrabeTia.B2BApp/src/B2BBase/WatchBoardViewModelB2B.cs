/*
 * Watch board view model that adds a single change-notifying flag controlling a B2B hint.
 * QuoteViewModelB2B sets this flag once, at construction, from the Enable_WatchBoard_B2BHint
 * product switch.
 */
using Avalonia.Media.Imaging;
using Avalonia;
using DrabeTia.B2B.Modules;
using DrabeTia.Page.BrowserAPI;
using DrabeTia.Page.ViewModels;
using DrabeTia.Util;
using DrabeTia.Util.Helpers;
using Avalonia.Threading;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using ReactiveUI;
using System.Reactive;
using Avalonia.Controls;
using Privotec.SelfStock.Common;

namespace DrabeTia.B2BApp.B2BBase
{
    class WatchBoardViewModelB2B : WatchBoardViewModel
    {
        /// <summary>
        /// Stays false until the quote view model assigns it.
        /// </summary>
        private bool _watchBoardShowB2BHint;
        public bool WatchBoardShowB2BHint
        {
            get => _watchBoardShowB2BHint;
            // A notification is raised only when the new value differs, so assigning the same
            // value again fires nothing.
            set => RaiseAndSetIfChanged(ref _watchBoardShowB2BHint, value);
        }
    }
}
