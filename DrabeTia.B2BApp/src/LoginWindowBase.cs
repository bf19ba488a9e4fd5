/*
 * Abstract base for login windows. Subclasses supply the layout and the lists of account and
 * verification items, and the base builds the view model from those lists. It fills the two combo
 * boxes, masks the account number on request, handles dragging, minimising and closing, and cycles
 * input focus with the Enter key. It also opens the Level2 check dialog when the GSHQ box is
 * ticked. Controls are looked up by name, so the derived layout must define every name used here.
 * _focusTag records the last focused input and drives the Enter navigation.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using DrabeTia.B2BApp.B2BBase;
using DrabeTia.B2BApp.B2BCore;
using DrabeTia.B2BApp.B2BCore.Config;
using DrabeTia.Page.BrowserAPI;
using DrabeTia.Page.ViewModels;
using DrabeTia.Util;
using DrabeTia.Util.Helpers;
using System;
using System.Collections.Generic;

namespace DrabeTia.B2BApp
{
    public abstract class LoginWindowBase : Window
    {
        /// <summary>
        /// Identifies which of the three inputs last received focus.
        /// </summary>
        private enum FOCUSMODE
        {
            None,
            Username,
            Password,
            Vertify,
        }
        /// <summary>
        /// Starts as None, so pressing Enter on incomplete input moves focus nowhere until a field
        /// has been focused once.
        /// </summary>
        private FOCUSMODE _focusTag = FOCUSMODE.None;

        /// <summary>
        /// Loads the edition's layout, builds the view model from its lists and fills the controls.
        /// </summary>
        protected LoginWindowBase()
        {
            InitializeComponent();
            Icon = App.WindowIcon;
            SetDataContext();
            MakeAccountCombox();
            MakeVertifyCombox();
            MakeHideAccount();
            CustomizeUIFromTransaction();
        }

        /// <summary>
        /// 构造函数中默认初始化组件
        /// </summary>
        protected abstract void InitializeComponent();
        /// <summary>
        /// 账户登录方式
        /// </summary>
        protected virtual List<AccountItem> AccountItems { get; }
        /// <summary>
        /// 验证方式
        /// </summary>
        protected virtual List<VerifyItem> VerifyItems { get; }

        /// <summary>
        /// ViewModel类 = DataContext
        /// </summary>
        protected LoginWindowViewModel ViewModel => DataContext as LoginWindowViewModel;

        /// <summary>
        /// 设置ViewModel = DataContext
        /// </summary>
        protected virtual void SetDataContext() => DataContext = new LoginWindowViewModel(AccountItems, VerifyItems);

        /// <summary>
        /// 按功能开关切换popup按钮视图
        /// </summary>
        protected void CustomizeUIFromTransaction()
        {
            // Only when the trade switch is on are the two remaining buttons widened to 120 and
            // the only-weituo button hidden; otherwise the layout's own sizes apply.
            if (B2BProduct.Current.SwitchConfigMap[B2BCore.Functions.Enable_BlazerTrade])
            {
                var _loginHQAndWeituoBtn = this.Get<Button>("loginHQAndWeituoBtn");
                var _loginOnlyWeituoBtn = this.Get<Button>("loginOnlyWeituoBtn");
                var _loginGuestBtn = this.Get<Button>("loginGuestBtn");

                _loginHQAndWeituoBtn.Width = 120;
                _loginGuestBtn.Width = 120;
                _loginOnlyWeituoBtn.IsVisible = false;
            }
        }

        /// <summary>
        /// 创建可选账户登录方式combox
        /// </summary>
        protected void MakeAccountCombox()
        {
            // The ViewModel must already be set through SetDataContext and must have a selected
            // account item, and the list must be non-empty for the fallback. For example, a
            // selected item of type None selects AccountItems[0].
            var _AccountCombox = this.Get<ComboBox>("AccountCombox");
            _AccountCombox.ItemsSource = AccountItems;
            if (ViewModel.AccountComboxSelectedItem.Type == AccountType.None)//如果选择类型是无，默认使用第一项
            {
                _AccountCombox.SelectedItem = AccountItems[0];
                return;
            }

            _AccountCombox.SelectedItem = ViewModel.AccountComboxSelectedItem;
        }

        /// <summary>
        /// 创建可选验证类型combox
        /// </summary>
        protected void MakeVertifyCombox()
        {
            // This follows the same rules as the account combo box, using VerifyItems and the view
            // model's selected verification item.
            var _VertifyCombox = this.Get<ComboBox>("VertifyCombox");
            _VertifyCombox.ItemsSource = VerifyItems;
            if (ViewModel.VerifyComboxSelectedItem.Type == VerifyType.None)//如果选择类型是无，默认使用第一项
            {
                _VertifyCombox.SelectedItem = VerifyItems[0];
                return;
            }

            _VertifyCombox.SelectedItem = ViewModel.VerifyComboxSelectedItem;
        }

        /// <summary>
        /// 隐藏账户
        /// </summary>
        protected void MakeHideAccount()
        {
            var _HiddenAccount = this.Get<CheckBox>("HiddenAccount");
            // IsChecked is a nullable bool, so an indeterminate state counts as unchecked and
            // shows the account.
            if (_HiddenAccount.IsChecked.HasValue && _HiddenAccount.IsChecked.Value)
            {
                HideAccount();
            }
            else
            {
                ShowAccount();
            }
        }
        /// <summary>
        /// 隐藏登陆账户
        /// </summary>
        protected void HideAccount()
        {
            var _UserName = this.Get<UsernameTextBox>("username");
            _UserName.PasswordChar = '●';
        }

        /// <summary>
        /// 显示登陆账户
        /// </summary>
	    protected void ShowAccount()
        {
            var _UserName = this.Get<UsernameTextBox>("username");
            // '\0' turns masking off, so the account is shown as typed.
            _UserName.PasswordChar = '\0';
        }

        protected void LoginWindow_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            // Only the left button starts a drag; right or middle clicks never move the window.
            if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
            {
                //登录界面在下拉情况下不拖动整个窗口
                // nor on a press on a closed drop-down: it opens on the release, which a window move would take
                var _AccountCombox = this.Get<ComboBox>("AccountCombox");
                var _VertifyCombox = this.Get<ComboBox>("VertifyCombox");
                if (!_AccountCombox.IsDropDownOpen && !_VertifyCombox.IsDropDownOpen && (e.Source as Visual)?.FindAncestorOfType<ComboBox>(true) == null)
                {
                    BeginMoveDrag(e);
                }
            }
        }

        protected void LoginWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                var _password = this.Get<PasswordTextBox>("password");
                var _username = this.Get<UsernameTextBox>("username");
                var _vertify = this.Get<VerifyControl>("vertify");
                // The login starts only when all three fields have text. Otherwise focus moves in
                // the cycle username, password, verification, username. For example, with username
                // filled and focus there, Enter moves to the password box.
                if (!string.IsNullOrEmpty(_password.Text) && !string.IsNullOrEmpty(_username.Text) && !string.IsNullOrEmpty(_vertify.InputTextBox.Text))
                {
                    // Enter always triggers the quotes-plus-trading login, whichever login button
                    // the layout shows.
                    ViewModel.LoginHQAndWeituo();
                }
                else
                {
                    switch (_focusTag)
                    {
                        case FOCUSMODE.Username:
                            _password.Focus();
                            break;
                        case FOCUSMODE.Password:
                            _vertify.InputTextBox.Focus();
                            break;
                        case FOCUSMODE.Vertify:
                            _username.Focus();
                            break;
                        default:
                            break;
                    }
                }
            }
        }



        /// <summary>
        /// Only these three control types update the tag, so focus on any other control keeps the
        /// previous value.
        /// </summary>
        protected void Element_GotFocus(object sender, GotFocusEventArgs e)
        {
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

        /// <summary>
        /// This ends the whole application through the desktop lifetime, not just this window.
        /// </summary>
        protected void ClosePrivotecIcon_Click(object sender, RoutedEventArgs e)
        {
            (Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime).Shutdown();
        }

        protected void MinPrivotecIcon_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        protected void HiddenAccount_Checked(object sender, RoutedEventArgs e)
        {
            HideAccount();
            // Marking the event handled stops it from bubbling to parent controls.
            e.Handled = true;
        }

        protected void HiddenAccount_UnChecked(object sender, RoutedEventArgs e)
        {
            ShowAccount();
            e.Handled = true;
        }

        protected async void GSHQCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // The dialog is prefilled with the saved Level2 credentials. On success the checked
            // credentials are copied back; otherwise the box is unchecked, so it is never left
            // ticked without verified credentials.
            var level2Login = new LoginLevel2Window(ViewModel.Level2AccountText, ViewModel.Level2PasswordText);
            // A remembered Level2 account ticks the box while the window is built; Avalonia 11 shows
            // a dialog only over a visible owner, so it waits until the window is shown.
            if (!IsVisible)
            {
                var opened = new TaskCompletionSource();
                Opened += (s, a) => opened.TrySetResult();
                await opened.Task;
            }
            await level2Login.ShowDialog(this);
            if (level2Login.DialogResult)
            {
                ViewModel.Level2AccountText = level2Login.UserNameResult;
                ViewModel.Level2PasswordText = level2Login.PasswordResult;
            }
            else
            {
                var gshqCheckBox = this.Get<CheckBox>("GSHQCheckBox");
                gshqCheckBox.IsChecked = false;
            }
        }
        /// <summary>
        /// 选择登陆方式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void AccountCombox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var combobox = sender as ComboBox;
            var _UserName = this.Get<UsernameTextBox>("username");
            var selectedItem = combobox.SelectedItem;
            // Any selection that is not an AccountItem, such as null, gets the generic account
            // prompt.
            if (selectedItem is AccountItem)
            {
                AccountItem accountItem = (AccountItem)selectedItem;
                // Each known account type gets its own prompt; any other type, including None,
                // falls through to the generic prompt.
                if (accountItem.Type == AccountType.ClientID)
                {
                    _UserName.Watermark = "请输入客户号";
                }
                else if (accountItem.Type == AccountType.FundAccount)
                {
                    _UserName.Watermark = "请输入资金账号";
                }
                else if (accountItem.Type == AccountType.SH_A)
                {
                    _UserName.Watermark = "请输入上证A股账号";
                }
                else if (accountItem.Type == AccountType.SZ_A)
                {
                    _UserName.Watermark = "请输入深证A股账号";
                }
                else if (accountItem.Type == AccountType.SH_B)
                {
                    _UserName.Watermark = "请输入上证B股账号";
                }
                else if (accountItem.Type == AccountType.SZ_B)
                {
                    _UserName.Watermark = "请输入深证B股账号";
                }
                else
                {
                    _UserName.Watermark = "请输入普通/融资融券账号";
                }
            }
            else
            {
                _UserName.Watermark = "请输入普通/融资融券账号";
            }
            e.Handled = true;
        }
        /// <summary>
        /// 选择验证方式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void VertifyCombox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var combobox = sender as ComboBox;
            var vertify = this.Get<VerifyControl>("vertify");
            var selectedItem = combobox.SelectedItem;
            // A selection that is not a VerifyItem leaves the verify mode and the button
            // unchanged.
            if (selectedItem is VerifyItem)
            {
                VerifyItem verifyItem = (VerifyItem)selectedItem;
                // Pushing the type to the verification control switches its input mode to match
                // the selection.
                vertify.VerifyTypeMode = verifyItem.Type;
                // FindControl returns null when the name is missing, unlike Get, so layouts
                // without the certificate manager button still work.
                var sslManagerButton = this.FindControl<Button>("SLLManagerButton");
                // The certificate manager button is visible only in SSL encryption mode.
                if (verifyItem.Type == VerifyType.SSLEncryption)
                {
                    if (sslManagerButton is not null) sslManagerButton.IsVisible = true;
                }
                else
                {
                    //非SSL安全证书模式下，隐藏证书管理按钮
                    if (sslManagerButton is not null) sslManagerButton.IsVisible = false;
                }
            }
        }
    }
}
