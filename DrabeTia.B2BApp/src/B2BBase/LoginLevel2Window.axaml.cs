/*
 * Second login dialog that asks the authentication centre whether an account has Level-2 rights.
 * The constructor fills the name and password boxes and creates one message window that every
 * error reuses. Clicking save checks the input and sends one request at a time. On success it
 * stores the credentials, sets DialogResult and closes; on any failure it shows the message and
 * keeps this window open. Closing through the icon sets DialogResult to false.
 */
using System;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Input;
using Avalonia;
using Avalonia.Markup.Xaml;
using Privotec;

namespace DrabeTia.B2BApp.B2BBase
{
    public partial class LoginLevel2Window : Window, IWindowDialogResult
    {
        public bool DialogResult { get; set; }
        public string UserNameResult { get; set; }
        public string PasswordResult { get; set; }
        /// <summary>
        /// Zero when idle and one while a check is running; it is swapped atomically so repeated
        /// clicks never start a second request.
        /// </summary>
        private int level2Locker;

        readonly LoginMessageWindow _loginMessageWindow;


        public LoginLevel2Window(String username, String password)
            : this()
        {
            UsernameTextBox usernameControl = this.Get<UsernameTextBox>("UserName");
            PasswordTextBox passwordControl = this.Get<PasswordTextBox>("Password");

            usernameControl.Text = username;
            passwordControl.Text = password;

            _loginMessageWindow = new LoginMessageWindow(true);
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }


        /// <summary>
        /// Dragging anywhere on the window moves it, and marking the event handled stops it from
        /// reaching parent handlers.
        /// </summary>
        private void LoginLevel2Window_PointerPressed(object? sender, PointerPressedEventArgs e)
        {
            BeginMoveDrag(e);
            e.Handled = true;
        }

        private void ClosedPrivotecIcon_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this._loginMessageWindow?.Close();
            this.Close();
        }

        private async void SaveButton_Click(object? sender, RoutedEventArgs e)
        {
            UsernameTextBox usernameControl = this.Get<UsernameTextBox>("UserName");
            PasswordTextBox passwordControl = this.Get<PasswordTextBox>("Password");
            String usernameText = usernameControl.Text;
            String passwordText = passwordControl.Text;
            
            if (string.IsNullOrEmpty(usernameText) || string.IsNullOrEmpty(passwordText))
            {
                _loginMessageWindow.UpdateMessage("账号和密码不能为空！");

                _loginMessageWindow.ShowDialog(this);
                return;
            }

            // Exchange returns the previous value, so only the click that changes 0 to 1 goes on;
            // every other click returns at once.
            if(System.Threading.Interlocked.Exchange(ref level2Locker, 1) != 0)
            {
                return ;
            }

            try
            {
                //调用认证中心查询此账号是否有Level 2权限，存在L2权限才允许登陆
                await AuthLevel2AccountAndPassword(usernameText, passwordText);

                UserNameResult = usernameText;
                PasswordResult = passwordText;
                DialogResult = true;
            }
            catch(Exception ex)
            {
                _loginMessageWindow.UpdateMessage("Level2账号信息验证失败！"+$"错误信息:{ex.Message}");
                _loginMessageWindow.ShowDialog(this);
                return;
            }
            finally
            {
                // Runs after both success and failure, so the button works again after an error.
                System.Threading.Interlocked.Exchange(ref level2Locker, 0);
            }

            this._loginMessageWindow?.Close();
            this.Close();
        }

        /// <summary>
        /// Finishes normally only when a token comes back, all three of its parts are good and the
        /// passport has Level 2; every other case throws, and the save handler shows that message.
        /// </summary>
        private async Task AuthLevel2AccountAndPassword(String username, String password)
        {
            // 调用认证中心，检查用户名和密码
            var token = await Privotec.Core.AuthCenter.AuthB2CAsync(username, password);

            if (token == null)
            {
                throw new Exception("认证中心连接失败！");
            }

            if (token.PublicKey.IsBad
            || token.Info.IsBad
            || token.Passport.IsBad)
            {
                // When several parts are bad, only the first in the order key, info, passport is
                // reported.
                if (token.PublicKey.IsBad)
                {
                    throw new Exception(token.PublicKey.ErrorMessage);

                }
                if (token.Info.IsBad)
                {
                    throw new Exception(token.Info.ErrorMessage);
                }
                if (token.Passport.IsBad)
                {
                    throw new Exception(token.Passport.ErrorMessage);

                }
                throw new Exception("未知错误！");
            }

            if(!token.Passport.IsLevel2)
            {
                throw new Exception("该账号没有Level2权限！");
            }

            
        }
    }
}
