/*
 * Watch board view model that adds a single change-notifying flag controlling a B2B hint.
 * QuoteViewModelB2B sets this flag once, at construction, from the Enable_WatchBoard_B2BHint
 * product switch.
 */
using Privotec.Core.Quotes.Native;
using Avalonia.Media.Imaging;
using Avalonia;
using DrabeTia.B2B.Modules;
using DrabeTia.Page.BrowserAPI;
using DrabeTia.Page.BrowserAPI.objects;
using DrabeTia.Page.ViewModels;
using DrabeTia.Util;
using DrabeTia.Util.CBas;
using DrabeTia.Util.Helpers;
using Avalonia.Threading;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using Privotec.Core.DataModel;
using Privotec.SelfStock.Common.Models;
using ReactiveUI;
using B2BMenuB = DrabeTia.B2BWindow.b2b_window.menu;
using System.Reactive;
using Privotec.Core.Extensions;
using Avalonia.Controls;
using DrabeTia.UI.Avalonia.Botton;
using DrabeTia.PageFactory.SecurityNews.SecurityGridView;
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
