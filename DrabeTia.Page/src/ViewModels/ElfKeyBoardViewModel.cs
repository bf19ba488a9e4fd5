/*
 * Drives the keyboard search popup. Typed characters, from Avalonia text input or from the
 * embedded Cef browser, go to EventHelper, and assigning SearchText opens the popup and fetches
 * matching securities into Result. SelectedIndex tracks the highlighted row, and SwitchSecurity
 * reads the security at that row. Hot keys move the selection, delete characters, close the popup
 * or act on Enter. Enter either jumps to a ranking page for one of four shortcut codes or switches
 * MainController to the chosen security and navigates. Clearing SearchText always closes the popup
 * and gives hot key focus back to PrivotecHotKeyManager.
 */
using System;
using System.Reactive;
using ReactiveUI;
using Avalonia.Input;
using DrabeTia.Glue;
using Privotec.Sdk;
using System.Threading.Tasks;
using DrabeTia.Page.Controller;
using Avalonia.Controls.Primitives;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Input.Raw;
using Privotec.Core;
using Privotec.Core.Protocols;
using DrabeTia.UI.Avalonia.Input;
using DrabeTia.Util.Inherit;
using Avalonia.Threading;
using DrabeTia.Page.Helpers;
using CefNet;
using Privotec.Cbas;

namespace DrabeTia.Page.ViewModels
{
    public class ElfKeyBoardViewModel:ViewModelBase
    {
        private string searchText = "";
        private int selectedindex = 0;
        /// <summary>
        /// Typing this code and pressing Enter opens the debug window; the comparison ignores case.
        /// </summary>
        private const string DebugWindowCode = "HEVODEBUG1";
        private PrivotecObservableCollection<WatchSecurity> _result = new PrivotecObservableCollection<WatchSecurity>();
        private bool isopen = false;
        /// <summary>The fetch of the current search; Enter waits for it, so it never takes a row of an earlier search.</summary>
        private Task searching = Task.CompletedTask;

        public ElfKeyBoardViewModel()
        {
            TextInputCommand = ReactiveCommand.Create<TextInputEventArgs>(arg => TextInputHandler(arg));
            KeyUpCommand = ReactiveCommand.Create<KeyEventArgs>(arg => KeyUpHandler(arg));
            MouseDownCommand = ReactiveCommand.Create<TappedEventArgs>(arg => MouseDownHandler(arg));
            LostFocusCommand = ReactiveCommand.Create<RoutedEventArgs>(arg=> LostFocusHandler(arg));
        }

        /// <summary>
        /// Only moves focus while a search is under way, so key releases with an empty search leave
        /// focus alone.
        /// </summary>
        private void KeyUpHandler(KeyEventArgs e)
        {
            if (!string.IsNullOrEmpty(SearchText))
            {
                EventHelper.Instance.SetFocus();
            }
        }

        /// <summary>
        /// Does not assign SearchText itself. It hands the would-be text (current text plus the new
        /// characters) to EventHelper and marks the event handled so the text box does not also
        /// take it.
        /// </summary>
        private void TextInputHandler(TextInputEventArgs arg)
        {
            if (string.IsNullOrWhiteSpace(arg?.Text)) return;
            // Setting -2 first makes the following 0 a real change, so a notification for index 0
            // is raised even when the index was already 0.
            SelectedIndex = -2;
            SelectedIndex = 0;
            EventHelper.Instance.KeyDown(SearchText + arg.Text);
            IsOpen = true;
            arg.Handled = true;
        }

        private void LostFocusHandler(object args)
        {
            Logger.Info("STARTLostFocusHandler");
            IsOpen = false;
            SearchText = string.Empty;
            Logger.Info("ENDLostFocusHandler");
        }

        /// <summary>
        /// Clearing SearchText closes the popup but leaves Result untouched, so SwitchSecurity
        /// still returns the highlighted row's security after the clear.
        /// </summary>
        private async Task MouseDownHandler(object args)
        {
            IsOpen = false;
            SearchText = string.Empty;
            await MainController.Instance.SwitchSecurity(SwitchSecurity);
            MainController.Instance.NavigateTo(1);
        }

        public Action<bool> QuotePanelPeroidNavigateAction { get; set; }
        /// <summary>
        /// Runs as async void, so every failure is caught here and logged as a warning rather than
        /// thrown back to the hot key manager.
        /// </summary>
        public async void ElfKeyBoardHotKey(object sender, DrabeTia.UI.Avalonia.Input.HotKeyEventArgs hotKeyEventArgs)
        {
            try
            {
                switch (hotKeyEventArgs.Key)
                {
                    case Key.Escape:
                        IsOpen = false;
                        SearchText = string.Empty;
                        break;
                    case Key.Up:
                        // At index 0 this tries -1, which the SelectedIndex setter rejects, so the
                        // selection stays on the first row.
                        SelectedIndex--;
                        break;
                    case Key.Down:
                        // Stops at the last row: with 3 results the index never goes past 2.
                        if (selectedindex < Result.Count -1)
                        {
                            SelectedIndex++;
                        }
                        break;
                    case Key.Enter:
                       
                        if (SearchText.ToLower() == DebugWindowCode.ToLower())
                            MainController.Instance.OpenDebugWindow();
                        var typed = SearchText;
                        await searching;
                        // A search cleared or changed while Enter waited (the elf lost the focus)
                        // left the rows of an earlier one, so none is taken.
                        if (SearchText != typed) break;
                        // A shortcut code in the selected row's security opens the market page on
                        // a fixed tab, and block where one is set, instead of switching security.
                        if (Result != null && Result.Count != 0 && SelectedIndex < Result.Count)
                        {
                            if (SwitchSecurity.Code.ToString().Equals("60"))
                            {
                                MainController.Instance.NavigateTo(2);
                                MainController.Instance.MainViewModel.ChinesePageViewModel.ChineseMarketPageSelectedIndex = 1;
                                MainController.Instance.MainViewModel.ChinesePageViewModel.AllAStockPageViewModel.SelectedThridBlock(Blocks.sh_sz_a);
                            }
                            else if (SwitchSecurity.Code.ToString().Equals("61"))
                            {
                                MainController.Instance.NavigateTo(2);
                                MainController.Instance.MainViewModel.ChinesePageViewModel.ChineseMarketPageSelectedIndex = 1;
                                MainController.Instance.MainViewModel.ChinesePageViewModel.AllAStockPageViewModel.SelectedThridBlock(Blocks.sh_a);
                            }
                            else if (SwitchSecurity.Code.ToString().Equals("63"))
                            {
                                MainController.Instance.NavigateTo(2);
                                MainController.Instance.MainViewModel.ChinesePageViewModel.ChineseMarketPageSelectedIndex = 1;
                                MainController.Instance.MainViewModel.ChinesePageViewModel.AllAStockPageViewModel.SelectedThridBlock(Blocks.sz_a);
                            }
                            else if (SwitchSecurity.Code.ToString().Equals("94"))
                            {
                                MainController.Instance.NavigateTo(2);
                                MainController.Instance.MainViewModel.ChinesePageViewModel.ChineseMarketPageSelectedIndex = 2;
                            }
                            else
                            {
                                await MainController.Instance.SwitchSecurity(SwitchSecurity);
                                MainController.Instance.NavigateTo(1);
                            }
                        }
                        // The popup is closed and cleared on every Enter, whether or not anything
                        // was selected.
                        IsOpen = false;
                        SearchText = string.Empty;
                        break;
                    case Key.Back:
                        // Removing the last character of a one-character search empties it, which
                        // closes the popup through the SearchText setter.
                        if (SearchText.Length <= 0) return;
                        SearchText = SearchText.Substring(0, SearchText.Length - 1);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Warning(ex.Message + ex.StackTrace);
            }
        }

        public ReactiveCommand<TextInputEventArgs, Unit> TextInputCommand { get; set; }
        public ReactiveCommand<KeyEventArgs, Unit> KeyUpCommand { get; set; }
        public ReactiveCommand<KeyEventArgs, Unit> KeyDownCommand { get; set; }
        public ReactiveCommand<TappedEventArgs, Unit> MouseDownCommand { get; set; }
        public ReactiveCommand<RoutedEventArgs, Unit> LostFocusCommand { get; set; }

        /// <summary>
        /// Only ASCII letters and digits start a search, and only while the popup is closed; once
        /// it is open this method ignores further characters. The update is posted to the UI thread
        /// through the Dispatcher.
        /// </summary>
        public void  OnCefInput(char c)
        {
            if (IsOpen == false && (('a' <= c && c <= 'z') || ('A' <= c && c <= 'Z') || ('0' <= c && c <= '9')))
            {
                Dispatcher.UIThread.InvokeAsync(() =>
                {
                    IsOpen = true;
                    Privotec.Sdk.EventHelper.Instance.KeyDown(SearchText + c);
                });
            }
           
        }

        public string SearchText
        {
            get => searchText;
            set
            {
                // The side effects below run on every assignment, even when the value did not
                // change.
                this.RaiseAndSetIfChanged(ref searchText, value);
                if (string.IsNullOrEmpty(value))
                {
                    IsOpen = false;
                    PrivotecHotKeyManager.Instance.RecoverHotKeyFocus();
                }
                else
                {
                    IsOpen = true;
                    // The fetch is started without awaiting, so the setter returns before Result
                    // is replaced.
                    searching = ShowElfKeyBoard(searchText);
                }
            }
        }

        public int SelectedIndex
        {
            get => selectedindex;
            set
            {
                // Accepts 0 through Result.Count inclusive, plus the -2 value used to force a
                // notification; anything else, such as -1, is ignored.
                if ((value < 0 || value > Result.Count) && value != -2) return;
                this.RaiseAndSetIfChanged(ref selectedindex, value);
            }
        }

        /// <summary>
        /// Drops the fetched rows if SearchContent no longer equals the current text, so a slower
        /// answer to an earlier prefix does not replace the latest one. After fetching, a
        /// search equal to one of the four shortcut codes gets an extra entry at the top. That
        /// entry's security uses Market.BadMarket and carries the shortcut as its code, which is
        /// how the Enter handler recognises it.
        /// </summary>
        private async Task ShowElfKeyBoard(string SearchContent)
        {
            var result = await FetchHelper.FetchElfKeyboardData(SearchContent);
            if (!SearchContent.Equals(searchText)) return;
            Result = result;
            if (SearchContent.Equals("60")){
                Result.Insert(0, new WatchSecurity{Security= new Security(Market.BadMarket, "60") , Code = "60", Name = "涨幅排名" });
            }
            else if (SearchContent.Equals("61"))
            {
                Result.Insert(0, new WatchSecurity { Security = new Security(Market.BadMarket, "61"), Code = "61", Name = "上海A股涨幅排名" });
            }
            else if (SearchContent.Equals("63"))
            {
                Result.Insert(0, new WatchSecurity{Security= new Security(Market.BadMarket,"63"),Code = "63",Name = "深圳A股涨幅排名" });
            }
            else if (SearchContent.Equals("94"))
            {
                Result.Insert(0, new WatchSecurity { Security = new Security(Market.BadMarket, "94"), Code = "94", Name = "沪深板块" });
            }
            // Index 0 now points at the inserted shortcut entry when there is one.
            SelectedIndex = 0;
        }

        public PrivotecObservableCollection<WatchSecurity> Result
        {
            get => _result;
            set
            {
                // Replacing the collection resets the highlight to the first row with a forced
                // notification.
                this.RaiseAndSetIfChanged(ref _result, value);
                SelectedIndex = -2;
                SelectedIndex = 0;
            }
        }

        public bool IsOpen
        {
            get => isopen;
            set
            {
                this.RaiseAndSetIfChanged(ref isopen, value);
                if (value)
                {
                    // Every assignment of true sends the show notification, even when the popup
                    // was already open.
                    PrivotecCbas.Current.SendShow(new string[] { "底部栏", "键盘精灵" });
                }
            }

        }

        /// <summary>
        /// Out-of-range indexes, for example -2 or an index equal to Result.Count, give
        /// Security.BadSecurity instead of throwing.
        /// </summary>
        public Security SwitchSecurity
        {
            get
            {
                try
                {
                    return Result[selectedindex].Security;
                }
                catch
                {
                    return Security.BadSecurity;
                }
            }
        }
    }
}
