/*
 * Dialog that checks whether a market-data account has Level2 rights. The constructor prefills the
 * name and password fields. SaveButton_Click validates the input, guards against overlapping
 * attempts and calls the auth center. On success it stores the credentials, sets DialogResult to
 * true and closes. The caller reads DialogResult, UserNameResult and PasswordResult after the
 * dialog has closed.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using DrabeTia.B2BApp.B2BBase;
using Privotec.Core;
using Privotec.Core.Auth.V1;
using System;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Input;
using DrabeTia.Util;
using Avalonia.Controls.Primitives;

namespace DrabeTia.B2BApp
{
    public partial class LoginLevel2Window : Window, IWindowDialogResult
    {
        /// <summary>
        /// 0 means idle and 1 means an authentication call is in flight; it is switched atomically
        /// with Interlocked.Exchange.
        /// </summary>
        private int level2Locker;
        /// <summary>
        /// One message window is created per dialog and reused for every error message.
        /// </summary>
        private readonly LoginMessageWindow _loginMessageWindow;

        /// <summary>
        /// It defaults to false, so closing the dialog any way other than a successful save reports
        /// failure to the caller.
        /// </summary>
        public bool DialogResult { get; set; } = false;
        public string UserNameResult { get; set; }
        public string PasswordResult { get; set; }

        /// <summary>
        /// Get throws when no control has the name, so the chained constructor must have loaded the
        /// layout that defines UserName and Password.
        /// </summary>
        public LoginLevel2Window(string username, string password) : this()
        {
            var _UserName = this.Get<UsernameTextBox>("UserName");
            var _Password = this.Get<PasswordTextBox>("Password");

            _UserName.Text = username;
            _Password.Text = password;

            _loginMessageWindow = new LoginMessageWindow(true);
        }

        public LoginLevel2Window()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        private void LoginLevel2Window_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            BeginMoveDrag(e);
            e.Handled = true;
        }


        private void ClosedPrivotecIcon_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            _loginMessageWindow?.Close();
            this.Close();
        }

        private async void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            var _UserName = this.Get<UsernameTextBox>("UserName");
            var _Password = this.Get<PasswordTextBox>("Password");

            var usernameText = _UserName.Text;
            var passwordText = _Password.Text;
            // The empty-field check runs before the lock is taken, so a validation error never
            // leaves the flag set.
            if (string.IsNullOrEmpty(usernameText) || string.IsNullOrEmpty(passwordText))
            {
                _loginMessageWindow.UpdateMessage("账号和密码不能为空！");
                _loginMessageWindow.ShowDialog(this);
                return;
            }

            // Exchange returns the previous value. On a double click, the first click changes 0 to
            // 1 and awaits, and the second sees 1 and is dropped.
            if (Interlocked.Exchange(ref level2Locker, 1) != 0)
            {
                return;
            }
            try
            {
                await AuthLevel2AccountAndPassword(usernameText, passwordText);
                UserNameResult = usernameText;
                PasswordResult = passwordText;
                // The results are assigned only after the authentication finishes without
                // throwing.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                _loginMessageWindow.UpdateMessage("Level2账号信息验证失败！错误信息:" + ex.Message);
                _loginMessageWindow.ShowDialog(this);
                // Returning from the catch still runs the finally block, so the flag is reset and
                // the dialog stays open for a retry.
                return;
            }
            finally
            {
                Interlocked.Exchange(ref level2Locker, 0);
            }

            _loginMessageWindow?.Close();
            this.Close();
        }

        /// <summary>
        /// 认证Level2账号和密码
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        private async Task AuthLevel2AccountAndPassword(string username, string password)
        {
            // A null token is treated as a failed connection to the auth center.
            AuthTokenV1 authToken = await AuthCenter.AuthB2CAsync(new AuthLoginTokenV1
            {
                Account = username,
                AccountToken = password
            });

            if (authToken == null)
            {
                throw new Exception("认证中心连接失败！");
            }

            // The three parts are checked in a fixed order: public key, then info, then passport.
            // The first bad one supplies the error message shown to the user.
            if (authToken.AuthPublicKey.IsBad ||
                authToken.Info.IsBad ||
                authToken.AuthPassport.IsBad)
            {
                if (authToken.AuthPublicKey.IsBad)
                {
                    throw new Exception(authToken.AuthPublicKey.ErrorMessage);
                }

                if (authToken.Info.IsBad)
                {
                    throw new Exception(authToken.Info.ErrorMessage);
                }

                if (authToken.AuthPassport.IsBad)
                {
                    throw new Exception(authToken.AuthPassport.ErrorMessage);
                }

                throw new Exception("未知错误！");
            }

            // A token with no bad parts still fails if the passport lacks the Level2 right.
            if (!authToken.AuthPassport.IsLevel2)
            {
                throw new Exception("该账号没有Level2权限！");
            }
        }
    }
}
