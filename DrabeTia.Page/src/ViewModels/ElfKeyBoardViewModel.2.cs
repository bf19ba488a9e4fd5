/*
 * Runs a keyboard search popup over securities. Typed characters arrive through the text input
 * command or OnCefInput and are passed with the current text to EventHelper.KeyDown. Setting
 * SearchText opens the popup and starts ShowElfKeyBoard, which loads matches into Result and puts
 * a special entry first for "60", "61", "63" or "94". Hot keys routed to ElfKeyBoardHotKey move
 * SelectedIndex, edit the text, cancel, or confirm. Confirming opens a ranking page for a special
 * code, or switches the main controller to the selected security. Clearing SearchText closes the
 * popup and returns hot-key focus.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Blocks;
using Privotec.Core.DataModel;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using DrabeTia.Glue;
using DrabeTia.Glue.ElfBoard;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Helpers;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.Input;
using DrabeTia.Util;
using DrabeTia.Widgets;
using ReactiveUI;
using Avalonia.Input.Platform;
using Avalonia.Threading;

namespace DrabeTia.Page.ViewModels
{
    public class ElfKeyBoardViewModel : ViewModelBase
    {
        /// <summary>
        /// Index into Result of the highlighted row. It is -2 only briefly, as a step that forces a
        /// change notification.
        /// </summary>
        private int selectedindex;
        private bool isopen;
        /// <summary>
        /// When Enter is pressed and SearchText equals this text, ignoring case, the debug window
        /// opens before the result is handled.
        /// </summary>
        private const string DebugWindowCode = "HEVODEBUG1";

        private string searchText = "";
        private ObservableCollection<WatchSecurity> _result = new ObservableCollection<WatchSecurity>();

        /// <summary>
        /// Binds four of the command properties to their handlers. KeyDownCommand is not assigned
        /// here.
        /// </summary>
        public ElfKeyBoardViewModel()
        {
            TextInputCommand = ReactiveCommand.Create<TextInputEventArgs>(arg =>
            {
                this.TextInputHandler(arg);
            });

            KeyUpCommand = ReactiveCommand.Create<KeyEventArgs>(arg =>
            {
                KeyUpHandler(arg);
            });

            MouseDownCommand = ReactiveCommand.Create<RoutedEventArgs>(arg =>
            {
                MouseDownHandler(arg);
            });

            LostFocusCommand = ReactiveCommand.Create<RoutedEventArgs>(arg =>
            {
                LostFocusHandler(arg);
            });
        }

        /// <summary>
        /// Moves focus back through EventHelper only while there is search text. An empty box
        /// leaves focus alone.
        /// </summary>
        private void KeyUpHandler(KeyEventArgs e)
        {
            if (!string.IsNullOrEmpty(SearchText))
            {
                EventHelper.Instance.SetFocus();
            }
        }

        private void TextInputHandler(TextInputEventArgs arg)
        {
            // Input that is empty or only whitespace is dropped and not marked handled.
            if (string.IsNullOrWhiteSpace(arg.Text))
            {
                return;
            }

            // RaiseAndSetIfChanged notifies only on a change, so going through -2 makes 0 raise a
            // notification even if it was already 0. The SelectedIndex setter allows -2 for this.
            SelectedIndex = -2;
            SelectedIndex = 0;
            // Sends the text as it would read with the new character, e.g. SearchText "60" plus
            // "1" gives "601".
            EventHelper.Instance.KeyDown(SearchText + arg.Text);
            IsOpen = true;

            // Marking the input handled stops the control from also processing the character.
            arg.Handled = true;
        }

        private void LostFocusHandler(object args)
        {
            Logger.Info("STARTLostFocusHandler");
            // Clearing SearchText also sets IsOpen false and restores hot-key focus through its
            // setter. Setting IsOpen here first closes the popup directly.
            IsOpen = false;
            SearchText = string.Empty;
            Logger.Info("ENDLostFocusHandler");
        }

        private async Task MouseDownHandler(object args)
        {
            // Clearing the text leaves Result and selectedindex unchanged, so SwitchSecurity still
            // returns the row that was clicked.
            IsOpen = false;
            SearchText = string.Empty;
            await MainController.Instance.SwitchSecurity(SwitchSecurity);
            MainController.Instance.NavigateTo(1);
        }

        public Action<bool> QuotePanelPeroidNavigateAction { get; set; }

        /// <summary>
        /// Being async void, any exception, including one from an awaited switch, is caught below
        /// and logged rather than thrown to the caller.
        /// </summary>
        public async void ElfKeyBoardHotKey(object sender, HotKeyEventArgs hotKeyEventArgs)
        {
            try
            {
                switch (hotKeyEventArgs.Key)
                {
                    case Key.Enter:
                        if (SearchText.ToLower() == DebugWindowCode.ToLower())
                        {
                            MainController.Instance.OpenDebugWindow();
                        }

                        // With no results, or an index past the end (the setter allows Count
                        // itself), Enter just closes and clears.
                        if (Result == null || Result.Count == 0 || selectedindex >= Result.Count)
                        {
                            IsOpen = false;
                            SearchText = string.Empty;
                            return;
                        }

                        // The special codes match the entries ShowElfKeyBoard inserts with
                        // Market.BadMarket. They open page 2 on tab 1 with a block preselected,
                        // instead of switching security.
                        if (SwitchSecurity.Code.ToString().Equals("60"))
                        {
                            //涨幅排名
                            MainController.Instance.NavigateTo(2);
                            MainController.Instance.MainViewModel.ChinesePageViewModel.ChineseMarketPageSelectedIndex = 1;
                            MainController.Instance.MainViewModel.ChinesePageViewModel.AllAStockPageViewModel.SelectedThridBlock(Blocks.sh_sz_a);
                        }
                        else if (SwitchSecurity.Code.ToString().Equals("61"))
                        {
                            //上海A股涨幅排名
                            MainController.Instance.NavigateTo(2);
                            MainController.Instance.MainViewModel.ChinesePageViewModel.ChineseMarketPageSelectedIndex = 1;
                            MainController.Instance.MainViewModel.ChinesePageViewModel.AllAStockPageViewModel.SelectedThridBlock(Blocks.sh_a);
                        }
                        else if (SwitchSecurity.Code.ToString().Equals("63"))
                        {
                            //深圳A股涨幅排名
                            MainController.Instance.NavigateTo(2);
                            MainController.Instance.MainViewModel.ChinesePageViewModel.ChineseMarketPageSelectedIndex = 1;
                            MainController.Instance.MainViewModel.ChinesePageViewModel.AllAStockPageViewModel.SelectedThridBlock(Blocks.sz_a);
                        }
                        else if (SwitchSecurity.Code.ToString().Equals("94"))
                        {
                            //沪深板块
                            MainController.Instance.NavigateTo(2);
                            // Code "94" only selects tab 2 and selects no block.
                            MainController.Instance.MainViewModel.ChinesePageViewModel.ChineseMarketPageSelectedIndex = 2;
                        }
                        else
                        {
                            // For any ordinary security, the switch is awaited before navigating,
                            // so page 1 opens with the new security.
                            await MainController.Instance.SwitchSecurity(SwitchSecurity);
                            MainController.Instance.NavigateTo(1);
                        }

                        IsOpen = false;
                        SearchText = string.Empty;
                        break;
                    case Key.Back:
                        if (SearchText.Length > 0)
                        {
                            // Removes the last character, e.g. "600" becomes "60", and the
                            // SearchText setter runs the search again. Reaching "" closes the
                            // popup.
                            SearchText = SearchText.Substring(0, SearchText.Length - 1);
                        }

                        break;
                    case Key.Escape:
                        IsOpen = false;
                        SearchText = string.Empty;
                        break;
                    case Key.Up:
                        // Moving up from row 0 tries -1, which the setter rejects, so the
                        // highlight stays at the top.
                        SelectedIndex--;
                        break;
                    case Key.Down:
                        // Down stops at the last row, Result.Count - 1.
                        if (selectedindex < Result.Count - 1)
                        {
                            SelectedIndex++;
                        }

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
        public ReactiveCommand<RoutedEventArgs, Unit> MouseDownCommand { get; set; }
        public ReactiveCommand<RoutedEventArgs, Unit> LostFocusCommand { get; set; }

        /// <summary>
        /// Opens the popup only while it is closed, and only for ASCII letters and digits. While it
        /// is open this method does nothing. The work is posted to the UI thread because it changes
        /// bound properties.
        /// </summary>
        public void OnCefInput(char c)
        {
            if (!IsOpen)
            {
                if (!(c >= 'a' && c <= 'z' || c >= 'A' && c <= 'Z' || c >= '0' && c <= '9'))
                    return;

                Dispatcher.UIThread.InvokeAsync(() =>
                {
                    IsOpen = true;
                    EventHelper.Instance.KeyDown(SearchText + c);
                }, DispatcherPriority.Normal);
            }
        }
        /// <summary>
        /// The rest of the setter runs on every assignment, even when the value is unchanged. An
        /// empty value closes the popup. Any other value opens it and starts a search whose Task is
        /// not awaited.
        /// </summary>
        public string SearchText
        {
            get { return this.searchText; }
            set
            {
                this.RaiseAndSetIfChanged(ref this.searchText, value);
                if (string.IsNullOrEmpty(value))
                {
                    IsOpen = false;
                    PrivotecHotKeyManager.Instance.RecoverHotKeyFocus();
                    return;
                }

                IsOpen = true;
                ShowElfKeyBoard(this.searchText);
            }
        }
        /// <summary>
        /// Accepts 0 through Result.Count inclusive, plus -2. Other values are ignored silently.
        /// With 3 results, 3 is kept but 4 and -1 are dropped.
        /// </summary>
        public int SelectedIndex
        {
            get { return selectedindex; }
            set
            {
                if ((value >= 0 && value <= Result.Count) || value == -2)
                {
                    this.RaiseAndSetIfChanged(ref selectedindex, value);
                }
            }
        }

        private async Task ShowElfKeyBoard(string SearchContent)
        {
            // Goes ahead only if the text still equals the current search text when the call
            // starts.
            if (SearchContent.Equals(this.searchText))
            {
                Result = await FetchHelper.FetchElfKeyboardData(SearchContent);

                // Special entries are added only on an exact match, so "60" gets one but "600"
                // does not. Inserting at 0 makes the special entry the default pick.
                if (SearchContent.Equals("60"))
                {
                    Result.Insert(0, new WatchSecurity
                    {
                        Security = new Security(Market.BadMarket, "60"),
                        Code = "60",
                        Name = "涨幅排名"
                    });
                }
                else if (SearchContent.Equals("61"))
                {
                    Result.Insert(0, new WatchSecurity
                    {
                        Security = new Security(Market.BadMarket, "61"),
                        Code = "61",
                        Name = "上海A股涨幅排名"
                    });
                }
                else if (SearchContent.Equals("63"))
                {
                    Result.Insert(0, new WatchSecurity
                    {
                        Security = new Security(Market.BadMarket, "63"),
                        Code = "63",
                        Name = "深圳A股涨幅排名"
                    });
                }
                else if (SearchContent.Equals("94"))
                {
                    Result.Insert(0, new WatchSecurity
                    {
                        Security = new Security(Market.BadMarket, "94"),
                        Code = "94",
                        Name = "沪深板块"
                    });
                }

                SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Replacing the list resets the highlight to row 0, using the same -2 step to force a
        /// notification.
        /// </summary>
        public ObservableCollection<WatchSecurity> Result
        {
            get => _result;
            set
            {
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
                // SendShow is called on every assignment of true, including one to a popup that is
                // already open.
                this.RaiseAndSetIfChanged(ref isopen, value);
                if (value)
                {
                    PrivotecCbas.Current.SendShow("底部栏", "键盘精灵");
                }
            }
        }

        /// <summary>
        /// Any exception while indexing, such as an index of -2 or Count, gives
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
