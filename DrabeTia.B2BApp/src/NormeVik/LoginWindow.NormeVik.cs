/*
 * Code-behind for a login window. After the XAML loads, it fills the account-type and verification
 * combo boxes, then reacts to user input. Focus events record which of the username, password or
 * verification field was focused last, and the Enter key either starts login through the view
 * model or moves focus onward based on that record. Radio buttons choose the business category,
 * and account-type selection sets one of seven username prompts. Other handlers drag or minimize
 * the window, shut the application down, mask the username and collect Level-2 credentials through
 * a modal dialog.
 */
using DrabeTia.B2BApp.B2BBase;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using ReactiveUI;

namespace DrabeTia.B2BApp.NormeVik
{
    public class LoginWindow : Window,ILoginWindowView
    {
        /// <summary>
        /// The input field that last received focus, written only by Element_GotFocus; it stays
        /// None until one of the three fields is focused, and while it is None an Enter with empty
        /// fields moves focus nowhere.
        /// </summary>
        private LoginWindow.FOCUSMODE _focusTag = LoginWindow.FOCUSMODE.None;
        private readonly List<B2BBase.AccountItem> _accountItems;
        private readonly List<VerifyItem> _verifyItems;

        /// <summary>
        /// Styled property registered under the name ClosedHandle so that a command can be bound to
        /// it; the window runs that command while closing.
        /// </summary>
        public static readonly StyledProperty<ICommand> ClosedProperty = AvaloniaProperty.Register<LoginWindow, ICommand>("ClosedHandle");

        /// <summary>
        /// Null when DataContext is not a LoginWindowViewModel, so the handlers that use it rely on
        /// the view model having been set.
        /// </summary>
        LoginWindowViewModel ViewModel
        {
            get
            {
                return DataContext as LoginWindowViewModel;
            }
        }

        public ICommand ClosedHandle
        {
            get { return GetValue(ClosedProperty); }
            set { SetValue(ClosedProperty, value, BindingPriority.LocalValue); }
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Runs the bound command, if there is one, with Unit.Default before the base closing
            // logic.
            ClosedHandle?.Execute(System.Reactive.Unit.Default);
            base.OnClosing(e);
        }
        /// <summary>
        /// The XAML must load first, because the Get lookups in the combo setup methods find named
        /// controls that exist only after loading.
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);

            MakeAccountCombox();
            MakeVertifyCombox();
        }
        private void MakeAccountCombox()
        {
            ComboBox accountCombox = this.Get<ComboBox>("AccountCombox");
            accountCombox.Items = _accountItems;
            // Preselecting the first item requires a non-empty list; with an empty list the
            // indexer throws ArgumentOutOfRangeException.
            accountCombox.SelectedItem = _accountItems[0];
        }
        private void MakeVertifyCombox()
        {
            ComboBox vertifyCombox = this.Get<ComboBox>("VertifyCombox");
            vertifyCombox.Items = _verifyItems;
            // The same rule holds here: at least one verification item is needed for the
            // preselection.
            vertifyCombox.SelectedItem = _verifyItems[0];
        }
        private void LoginWindow_PointerPressed(object sender, Avalonia.Input.PointerPressedEventArgs e)
        {
            // Starts a window move only on left-button presses while both drop-downs are closed,
            // so clicks inside an open list don't begin a drag.
            if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed == true)
            {
                ComboBox accountCombox = this.Get<ComboBox>("AccountCombox");
                if (accountCombox.IsDropDownOpen == false)
                {
                    ComboBox vertifyCombox = this.Get<ComboBox>("VertifyCombox");
                    if (vertifyCombox.IsDropDownOpen == false)
                    {
                        BeginMoveDrag(e);
                    }

                }
            }
        }
        private void LoginWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                PasswordTextBox passwordTextBox = this.Get<PasswordTextBox>("password");
                UsernameTextBox usernameTextBox = this.Get<UsernameTextBox>("username");
                VerifyControl verifyControl = this.Get<VerifyControl>("vertify");
                // When all three fields are filled, Enter submits the login; otherwise it advances
                // focus in the cycle username, password, verification input, then back to
                // username, based on _focusTag.
                if (string.IsNullOrEmpty(passwordTextBox.Text) == false && string.IsNullOrEmpty(usernameTextBox.Text) == false && string.IsNullOrEmpty(verifyControl.InputTextBox.Text) == false)
                {
                    ViewModel.LoginHQAndWeituo();
                }
                else
                {
                    switch (_focusTag)
                    {
                        case LoginWindow.FOCUSMODE.Username:
                            passwordTextBox.Focus();
                            break;
                        case LoginWindow.FOCUSMODE.Password:
                            verifyControl.InputTextBox.Focus();
                            break;
                        case LoginWindow.FOCUSMODE.Vertify:
                            usernameTextBox.Focus();
                            break;
                        default:
                            break;
                    }

                }
            }

        }
        private void Element_GotFocus(object sender, GotFocusEventArgs e)
        {
            // The sender's type decides which field gained focus; any other sender leaves
            // _focusTag unchanged.
            if (sender is UsernameTextBox)
            {
                _focusTag = LoginWindow.FOCUSMODE.Username;
            }
            else if (sender is PasswordTextBox)
            {
                _focusTag = LoginWindow.FOCUSMODE.Password;
            }
            else if (sender is VerifyControl)
            {
                _focusTag = LoginWindow.FOCUSMODE.Vertify;
            }
        }
        private void CloseHevoIcon_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            // Shuts down the whole desktop application with exit code 0, not just this window.
            IControlledApplicationLifetime ownerHost = Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
            ownerHost.Shutdown(0);
        }
        private void MinHevoIcon_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// The two radio buttons set the view model's business category: this one to Putong, and
        /// XyjyRadioButton_Checked to Xinyong.
        /// </summary>
        private void PtjyRadioButton_Checked(object sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            ViewModel.YWLBTypesSelectedValue = YWLBTypes.Putong;
        }
        private void XyjyRadioButton_Checked(object sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            ViewModel.YWLBTypesSelectedValue = YWLBTypes.Xinyong;
        }
        private void HiddenAccount_Checked(object sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            UsernameTextBox usernameTextBox = this.Get<UsernameTextBox>("username");
            // '●' masks each character of the username, and HiddenAccount_UnChecked resets it to
            // '\0', which shows the text plainly; marking the event handled stops it from routing
            // further.
            usernameTextBox.PasswordChar = '●';

            e.Handled = true;
        }

        private void HiddenAccount_UnChecked(object sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            UsernameTextBox usernameTextBox = this.Get<UsernameTextBox>("username");
            usernameTextBox.PasswordChar = '\0';

            e.Handled = true;
        }
        private async void GSHQCheckBox_Checked(object sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            // The modal dialog is prefilled with the stored Level-2 credentials. Confirming saves
            // its results to the view model, while cancelling unchecks the box, which raises
            // Unchecked rather than re-entering this handler.
            LoginLevel2Window level2Window = new LoginLevel2Window(ViewModel.Level2AccountText, ViewModel.Level2PasswordText);
            await level2Window.ShowDialog(this);
            if (level2Window.DialogResult)
            {
                ViewModel.Level2AccountText = level2Window.UserNameResult;
                ViewModel.Level2PasswordText = level2Window.PasswordResult;
            }
            else
            {
                CheckBox gshqcheckBox = this.Get<CheckBox>("GSHQCheckBox");
                gshqcheckBox.IsChecked = false;
            }
        }
        private void AccountCombox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox accountCombox = sender as ComboBox;
            UsernameTextBox usernameTextBox = this.Get<UsernameTextBox>("username");

            // ClientID, FundAccount and the four SH/SZ A/B account types each get their own
            // prompt; for example, SZ_A asks for a Shenzhen A-share account. Any other type, or a
            // selection that is not an AccountItem, gets the ordinary or margin-trading account
            // prompt.
            if (accountCombox.SelectedItem is B2BBase.AccountItem)
            {
                B2BBase.AccountItem selectedItem = (B2BBase.AccountItem)accountCombox.SelectedItem;
                if (selectedItem.Type == AccountType.ClientID)
                {
                    usernameTextBox.Watermark = "请输入客户号";
                }
                else if (selectedItem.Type == AccountType.FundAccount)
                {
                    usernameTextBox.Watermark = "请输入资金账号";
                }
                else if (selectedItem.Type == AccountType.SH_A)
                {
                    usernameTextBox.Watermark = "请输入上证A股账号";
                }
                else if (selectedItem.Type == AccountType.SZ_A)
                {
                    usernameTextBox.Watermark = "请输入深证A股账号";
                }
                else if (selectedItem.Type == AccountType.SH_B)
                {
                    usernameTextBox.Watermark = "请输入上证B股账号";
                }
                else if (selectedItem.Type == AccountType.SZ_B)
                {
                    usernameTextBox.Watermark = "请输入深证B股账号";
                }
                else
                {
                    usernameTextBox.Watermark = "请输入普通/融资融券账号";
                }
            }
            else
            {
                usernameTextBox.Watermark = "请输入普通/融资融券账号";
            }

            e.Handled = true;
        }
        private void VertifyCombox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.Get<VerifyControl>("vertify");
        }

        /// <summary>
        /// The values stored in _focusTag; None means no tracked field has been focused yet.
        /// </summary>
        private enum FOCUSMODE
        {
            None = 0,
            Username = 1,
            Password = 2,
            Vertify = 3,
        }
    }
}
