using Avalonia.Animation;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media.Imaging;
using DrabeTia.Glue;
using System;
using System.Reactive.Threading.Tasks;
using DrabeTia.Mvvm.Controller;
using System.Linq;
using ReactiveUI;
using Privotec.Core;
using Privotec.Sdk;
using System.Collections.ObjectModel;
using DrabeTia.Mvvm.Helpers;
using Privotec.Core.Protocols;

namespace DrabeTia.Mvvm.ViewModels
{
    public class ElfKeyBoardViewModel : ViewModelBase
    {
        private string searchText = "";
        private int selectedindex = 0;

        private ObservableCollection<WatchSecurity> _result = new ObservableCollection<WatchSecurity>();

        private bool isopen = false;
        public ElfKeyBoardViewModel()
        {

            this.TextInputCommand = ReactiveCommand.Create<TextInputEventArgs>(arg => this.TextInputHandler(arg));

            this.KeyUpCommand = ReactiveCommand.Create<KeyEventArgs>(arg => this.KeyUpHandler(arg));

            this.KeyDownCommand = ReactiveCommand.Create<KeyEventArgs>(arg => this.KeyDownHandler(arg));

            this.MouseDownCommand = ReactiveCommand.Create<RoutedEventArgs>(arg => this.MouseDownHandler(arg));

            this.LostFocusCommand = ReactiveCommand.Create<RoutedEventArgs>(arg => this.LostFocusHandler(arg));
        }

        private void KeyUpHandler(KeyEventArgs e)
        {

        }


        public ReactiveCommand<TextInputEventArgs, System.Reactive.Unit> TextInputCommand { get; set; }

        private void TextInputHandler(TextInputEventArgs arg)
        {
            Logger.Info("STARTTextInputHandler");
            // Setting -2 first makes the change to 0 raise a notification even when the index is
            // already 0, so the view reselects the first row.
            SelectedIndex = -2;
            SelectedIndex = 0;
            // Opened first, so the elf's text box it focuses is shown and keeps the focus.
            IsOpen = true;
            // The text sent is SearchText plus the new characters, because SearchText itself has
            // not been updated yet at this point.
            EventHelper.Instance.KeyDown(SearchText + arg.Text);
            // Marking the input handled stops it from also reaching the focused control.
            arg.Handled = true;

            Logger.Info("ENDTextInputHandler");
        }

        private void LostFocusHandler(object args)
        {
            Logger.Info("STARTLostFocusHandler");
            IsOpen = false;
            SearchText = string.Empty;
            Logger.Info("ENDLostFocusHandler");
        }

        /// <summary>
        /// This runs as async void, so an exception from SwitchSecurity is not passed back through
        /// the command.
        /// </summary>
        private async void MouseDownHandler(object args)
        {
            var resume = new SecurityBase()
            {
                Security = SwitchSecurity
            };

            // The press that picks closes the popup, so it lets go of the pointer its row took: its release goes to the
            // closed popup and would leave the next press of the window to that row.
            (args as TappedEventArgs)?.Pointer.Capture(null);
            IsOpen = false;
            SearchText = string.Empty;
            // The switch is awaited before navigating, so the view opens with the new security
            // already set.
            await MainController.Instance.SwitchSecurity(resume);
            MainController.Instance.NavigateTo(1);
        }

        public ReactiveCommand<KeyEventArgs, System.Reactive.Unit> KeyUpCommand { get; set; }

        public ReactiveCommand<KeyEventArgs, System.Reactive.Unit> KeyDownCommand { get; set; }

        public ReactiveCommand<RoutedEventArgs, System.Reactive.Unit> MouseDownCommand { get; set; }

        public ReactiveCommand<RoutedEventArgs, System.Reactive.Unit> LostFocusCommand { get; set; }





        private async void KeyDownHandler(KeyEventArgs e)
        {
            // Keys are only handled while the popup is open; otherwise they pass through
            // untouched.
            if (!IsOpen)
                return;
            // The window sees the key first (tunnel); the keys the elf takes go no further, so Tab
            // does not move the focus and Back does not also reach the text box.
            e.Handled = e.Key is Key.Enter or Key.Up or Key.Down or Key.Tab or Key.Back;

            if (e.Key == Key.Enter)
            {
                // Nothing else opens the debug window: its code typed into the elf opens it.
                if (string.Equals(SearchText, "HEVODEBUG1", StringComparison.OrdinalIgnoreCase))
                    new Views.DebugWindow().Show();
                IsOpen = false;
                SearchText = string.Empty;
                return;
            }

            if (e.Key == Key.Up)
            {
                // The SelectedIndex setter ignores values out of range, so at the first row Up
                // does nothing.
                SelectedIndex--;
                return;
            }

            if (e.Key == Key.Down)
            {
                SelectedIndex++;

                return;
            }

            if (e.Key == Key.Tab)
            {
                var resume = new SecurityBase()
                {
                    Security = SwitchSecurity
                };

                IsOpen = false;
                SearchText = string.Empty;
                await MainController.Instance.SwitchSecurity(resume);
                MainController.Instance.NavigateTo(1);
                return;
            }

            if (e.Key == Key.Back)
            {
                if (SearchText.Length > 0)
                {
                    SearchText = SearchText.Substring(0, SearchText.Length - 1);
                }
                return;
            }

        }

        public string SearchText
        {
            get
            {
                return searchText;
            }
            set
            {

                this.RaiseAndSetIfChanged(ref searchText, value);

                // An empty value closes the popup rather than running a search; any other value
                // starts an async fetch that is not awaited.
                if (string.IsNullOrEmpty(value))
                {
                    IsOpen = false;
                }
                else
                    ShowElfKeyBoard(searchText);

            }
        }

        public int SelectedIndex
        {
            get
            {
                return selectedindex;
            }
            set
            {
                // Only indexes of existing rows are accepted; -2 is
                // allowed only as the reset value used to force a notification.
                if ((value < 0 || value >= Result.Count) && value != -2)
                    return;

                this.RaiseAndSetIfChanged(ref selectedindex, value);

            }
        }

        /// <summary>
        /// Fetches are not cancelled; results of a search whose text is no longer the current
        /// SearchText are discarded.
        /// </summary>
        private async void ShowElfKeyBoard(string SearchContent)
        {
            // 1. get security from server
            var security_list = await FetchHelper.FetchElfKeyboardData(SearchContent);

            // 3. prepare data for view binding
            var watch_list = await FetchHelper.FetchWatchListData(security_list.ToList());
            if (SearchContent != SearchText)
                return;
            Result = watch_list;
        }

        public ObservableCollection<WatchSecurity> Result
        {
            get
            {
                return _result;
            }
            set
            {

                this.RaiseAndSetIfChanged(ref _result, value);
                // New results always reopen the popup and reset the selection to the first row.
                IsOpen = true;
                
                SelectedIndex = -2;
                SelectedIndex = 0;
            }
        }
        public bool IsOpen
        {
            get
            {
                return isopen;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref isopen, value);

            }
        }

        public Security SwitchSecurity
        {
            get
            {
                try
                {
                    // The catch covers an out-of-range or invalid index and an entry that is not a
                    // SecurityBase, returning BadSecurity in those cases.
                    return ((SecurityBase)this.Result[selectedindex]).Security;
                }
                catch
                {
                    return Security.BadSecurity;
                }
            }
        }
    }
    
}
