/*
 * Code-behind for the login window: it loads the XAML, fills the account and verify combo boxes,
 * and handles input events. It remembers which of the username, password and verify fields last
 * took focus. Pressing Enter logs in through the view model when all three fields have text;
 * otherwise it moves focus to the next field. Other handlers drag or minimize the window, shut
 * down the app, mask the username, change the username watermark to match the account type, and
 * ask for Level-2 credentials in a dialog.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using DrabeTia.B2BApp.B2BBase;
using Privotec.Core.Configuration;
using DrabeTia.Page.Controller;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Windows.Input;

namespace DrabeTia.B2BApp.MelleTor
{
    public class LoginWindow : Window, ILoginWindowView
    {
        /// <summary>
        /// DataContext is cast with "as", so this is null when the DataContext is any other type.
        /// </summary>
        private LoginWindowViewModel ViewModel => DataContext as LoginWindowViewModel;
        private enum FOCUSMODE
        {
            None, Username, Password, Vertify
        }
        /// <summary>
        /// Stays None until Element_GotFocus sees one of the three fields; while it is None, Enter
        /// with an empty field moves focus nowhere.
        /// </summary>
        private FOCUSMODE _focusTag = FOCUSMODE.None;
        /// <summary>
        /// Both lists become combo box items, and element 0 is selected at load time, so each list
        /// must hold at least one item before InitializeComponent runs.
        /// </summary>
        private readonly List<AccountItem> _accountItems;
        private readonly List<VerifyItem> _verifyItems;

        /// <summary>
        /// Registered under the name of ClosedHandle, which wraps it with GetValue and SetValue.
        /// </summary>
        public static readonly StyledProperty<ICommand> ClosedProperty =
            AvaloniaProperty.Register<LoginWindow, ICommand>(nameof(ClosedHandle));

        public ICommand ClosedHandle
        {
            get { return GetValue(ClosedProperty); }
            set { SetValue(ClosedProperty, value); }
        }

        /// <summary>
        /// The command runs with Unit.Default before base.OnClosing; a null command is skipped.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            ClosedHandle?.Execute(Unit.Default);
            base.OnClosing(e);
        }

        /// <summary>
        /// The XAML has to load first, because the named controls that the two Make methods look up
        /// exist only after loading.
        /// </summary>
        void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            MakeAccountCombox();
            MakeVertifyCombox();
        }

        void MakeAccountCombox()
        {
            var accountCombox = this.Get<ComboBox>("AccountCombox");
          
            accountCombox.Items = _accountItems;
            // Indexing [0] throws if the list is empty.
            accountCombox.SelectedItem = _accountItems[0];
        }

        void MakeVertifyCombox()
        {
            var vertifyCombox = this.Get<ComboBox>("VertifyCombox");
            vertifyCombox.Items = _verifyItems;
            vertifyCombox.SelectedItem = _verifyItems[0];
        }

        private void LoginWindow_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
            {
                // No drag starts while either drop-down is open, so a left click in an open list
                // does not move the window.
                if (this.Get<ComboBox>("AccountCombox").IsDropDownOpen || this.Get<ComboBox>("VertifyCombox").IsDropDownOpen)
                {
                }
                else
                {
                    BeginMoveDrag(e);
                }
            }
        }

        private void LoginWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Enter)
            {
                TextBox username = this.Get<TextBox>("username");
                TextBox password = this.Get<TextBox>("password");
                VerifyControl vertify = this.Get<VerifyControl>("vertify");
                // Login runs only when all three fields are non-empty. Otherwise focus cycles
                // username → password → verify → username. For example, with focus in username and
                // an empty password, Enter moves focus to password.
                if (!String.IsNullOrEmpty(password.Text) && !String.IsNullOrEmpty(username.Text) && !string.IsNullOrEmpty(vertify.InputTextBox.Text))
                {
                    ViewModel.LoginHQAndWeituo();
                }
                else
                {
                    switch (_focusTag)
                    {
                        case FOCUSMODE.Username:
                            password.Focus();
                            break;
                        case FOCUSMODE.Password:
                            vertify.InputTextBox.Focus();
                            break;
                        case FOCUSMODE.Vertify:
                            username.Focus();
                            break;
                    }
                }
            }
        }

        private void Element_GotFocus(object sender, GotFocusEventArgs e)
        {
            // The sender's type decides the tag; focus from any other control leaves the previous
            // tag unchanged.
            if (sender is UsernameTextBox)
            {
                _focusTag = FOCUSMODE.Username;
            }
            else if (sender is PasswordTextBox)
            {
                _focusTag = FOCUSMODE.Password;
            }
            else if (sender is VerifyControl)
            {
                _focusTag = FOCUSMODE.Vertify;
            }
        }

        private void ClosePrivotecIcon_Click(object sender, RoutedEventArgs e)
        {
            ((Avalonia.Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)).Shutdown(0);
        }

        private void MinPrivotecIcon_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void HiddenAccount_Checked(object sender, RoutedEventArgs e)
        {
            UsernameTextBox User = this.Get<UsernameTextBox>("username");
            // Masks the username characters; setting '\0' in the unchecked handler shows plain
            // text again.
            User.PasswordChar = '●';
            e.Handled = true;
        }

        private void HiddenAccount_UnChecked(object sender, RoutedEventArgs e)
        {
            UsernameTextBox User = this.Get<UsernameTextBox>("username");
            User.PasswordChar = '\0';
            e.Handled = true;
        }

        private async void GSHQCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // The dialog is prefilled with the view model's current Level-2 values.
            LoginLevel2Window loginLevel2Window = new LoginLevel2Window(ViewModel.Level2AccountText, ViewModel.Level2PasswordText);
            await loginLevel2Window.ShowDialog(this);
            // The credentials are stored only when the dialog returns true; any other result
            // unchecks the box, so it never stays checked without confirmed input.
            if (loginLevel2Window.DialogResult == true)
            {
                ViewModel.Level2AccountText = loginLevel2Window.UserNameResult;
                ViewModel.Level2PasswordText = loginLevel2Window.PasswordResult;
            }
            else
            {
                this.Get<CheckBox>("GSHQCheckBox").IsChecked = false;
            }
        }

        private void AccountCombox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var accountCombox = (sender as ComboBox);
            var usernameTextBox = this.Get<UsernameTextBox>("username");
            var selectedItem = accountCombox.SelectedItem;
            // Only an AccountItem of type ClientID gets the client-number watermark; any other
            // selection, including null, gets the ordinary or margin account watermark.
            if (selectedItem is AccountItem accountType && accountType.Type == AccountType.ClientID)
            {
                usernameTextBox.Watermark = "请输入客户号";
            }
            else
            {
                usernameTextBox.Watermark = "请输入普通/融资融券账号";
            }
            e.Handled = true;
        }
    }
}
