/*
 * Drives the login window. It restores saved accounts from the user history file, checks either
 * account and password or phone and SMS code, and authenticates through AuthCenter. It then starts
 * DataCenter with the returned token and, on success, builds the main window and closes the login
 * window. Password, SMS, guest and browser-based third-party logins (the last reported through
 * OnCefLogin) all converge on InitializeDataCenter, then ConfigurationFileInit and LoginSuccess.
 * The fields _account, _password, expireTime and _isDataCenterInitialized are shared by these
 * paths, so each path sets the credentials before authenticating. SMS login also needs a
 * successful slider verification to have stored the key, phrase, ticket and signature.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Input;
using Avalonia.Interactivity;
using CefNet.Avalonia.PrivotecCef;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Auth.V1;
using Privotec.Core.Protocols;
using Privotec.SelfStock;
using Privotec.SelfStock.Domain;
using Privotec.Sdk;
using Privotec.Util;
using DrabeTia.B2CApp.Views;
using DrabeTia.Glue;
using DrabeTia.Page;
using DrabeTia.Page.BrowserAPI;
using PageAPI = DrabeTia.Page.BrowserAPI.PageAPI;
using DrabeTia.Page.Controller;
using DrabeTia.Page.ViewModels;
using DrabeTia.Page.Views;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.Helpers;
using DrabeTia.Util;
using DrabeTia.Util.Extensions;
using Microsoft.Extensions.Configuration;
using ConfigurationManager = Privotec.Util.ConfigurationManager;
using Newtonsoft.Json.Linq;
using Syleren.Identity.Client.Application.Contracts.Dto;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reactive;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Timers;
using System.Xml.Linq;
using Timer = System.Timers.Timer;

namespace DrabeTia.B2CApp.ViewModels
{
    public class LoginViewModel : ViewModelBase
    {
        /// <summary>
        /// Set only from InitializeDataCenter's result, or reset to false when guest registration
        /// fails. Once it is true, later attempts skip authentication and go straight to the
        /// post-login steps.
        /// </summary>
        private bool _isDataCenterInitialized = false;
        /// <summary>
        /// Stays null until the verification slider succeeds. Login checks it before sending an SMS
        /// code to the server.
        /// </summary>
        private AuthPublicKeyV1 authPublicKey;
        private bool _isRememberPassword;
        private bool _isAutoLogin;
        private string _verification;
        private string _phoneNumber;
        /// <summary>
        /// Expiry timestamp stored with the user record. It is cleared whenever Account or Password
        /// is edited, so a hand-typed credential is saved without an expiry. It is set from the SMS
        /// check response or from the restored record.
        /// </summary>
        private string expireTime = string.Empty;
        /// <summary>
        /// Together with phrase and signature, this holds the slider verification result. All three
        /// are passed unchanged to AuthCenter.CheckVerifyCode.
        /// </summary>
        private string ticket = string.Empty;
        private string phrase = string.Empty;
        private string signature = string.Empty;

        /// <summary>
        /// InitUserConfig runs before the commands are created, so the restored Account, Password
        /// and IsAutoLogin are already set. InitAuthCenter must run before any AuthCenter call. The
        /// auto-login check comes last because it needs LoginCommand to exist.
        /// </summary>
        public LoginViewModel()
        {
            InitUserConfig();
            InitAuthCenter();

            // Login is asynchronous and reports its outcome through LoginMessage and
            // LoginButtonIsEnable, not through the command's result.
            LoginCommand = ReactiveCommand.Create(() =>
            {
                Login();
            });

            // The event arguments are passed in, but neither LogOut nor GuestLogin reads them.
            LogoutCommand = ReactiveCommand.Create<CancelEventArgs>((args) =>
            {
                LogOut(args);
            });

            GuestCommand = ReactiveCommand.Create<PointerPressedEventArgs>((args) =>
            {
                GuestLogin();
            });

            RegisterCommand = ReactiveCommand.Create<RoutedEventArgs>(arg =>
            {
                RegisterHandler(arg);
            });

            ForgetPasswordCommand = ReactiveCommand.Create<RoutedEventArgs>((args) =>
            {
                ForgetPasswordHandler(args);
            });

            NameTextBoxColorCommand = ReactiveCommand.Create<RoutedEventArgs>((args) =>
            {
                TextBoxFocusHandler(args);
            });

            FetchSMSCodeCommand = ReactiveCommand.Create(() =>
            {
                FetchSMSCode();
            });

            CloseCommand = ReactiveCommand.Create(() =>
            {
                Close();
            });

            MinimizeCommand = ReactiveCommand.Create(() =>
            {
                Minimize();
            });

            NotSupportCommand = ReactiveCommand.Create(() =>
            {
                NotSupportEvent();
            });

            QrCodeCommand = ReactiveCommand.Create(() =>
            {
                QrLogin();
            });

            WeixinCommand = ReactiveCommand.Create(() =>
            {
                WeixinLogin();
            });

            QQCommand = ReactiveCommand.Create(() =>
            {
                QQLogin();
            });

            WeiBoCommand = ReactiveCommand.Create(() =>
            {
                WeiBoLogin();
            });

            // This is true only if InitUserConfig found an unexpired active user whose record had
            // both the saved-password and OAuth-login flags set.
            if (IsAutoLogin)
            {
                LoginCommand.Execute().Subscribe();
            }
        }

        private void NotSupportEvent()
        {
            LoginMessage = "暂不支持此登录方式";
        }

        /// <summary>
        /// Finds the login window among the desktop lifetime's open windows and minimizes only that
        /// window.
        /// </summary>
        private void Minimize()
        {
            var lifetime = Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
            var window = lifetime.Windows.First(w => w is LoginWindow);
            if (window != null)
            {
                window.WindowState = WindowState.Minimized;
            }
        }

        /// <summary>
        /// Shutting down the desktop lifetime ends the whole application, not just the login
        /// window; LogOut goes through here as well.
        /// </summary>
        private void Close()
        {
            var lifetime = Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
            lifetime.Shutdown();
        }

        /// <summary>
        /// Switches between password and SMS login. IsLoginForSMS is derived from this field, so
        /// its change notification has to be raised by hand here.
        /// </summary>
        private bool _isLoginForPassword = true;
        public bool IsLoginForPassword
        {
            get => _isLoginForPassword;
            set
            {
                this.RaiseAndSetIfChanged(ref _isLoginForPassword, value);
                RaisePropertyChanged(nameof(IsLoginForSMS));
            }
        }

        public bool IsLoginForSMS => !_isLoginForPassword;

        /// <summary>
        /// Clearing remember-password also clears auto-login, and setting auto-login turns
        /// remember-password on, so auto-login is never on without a remembered password. Each
        /// setter calls the other only in the direction that keeps this rule, so they do not
        /// recurse.
        /// </summary>
        public bool IsRememberPassword
        {
            get => _isRememberPassword;
            set
            {
                if (!value)
                {
                    IsAutoLogin = value;
                }
                this.RaiseAndSetIfChanged(ref _isRememberPassword, value);
            }
        }

        public bool IsAutoLogin
        {
            get => _isAutoLogin;
            set
            {
                if (value)
                {
                    IsRememberPassword = value;
                }
                this.RaiseAndSetIfChanged(ref _isAutoLogin, value);
            }
        }

        /// <summary>
        /// Turned off while the slider is open and during the countdown. FetchSMSCode returns early
        /// while it is false, so a second request cannot start.
        /// </summary>
        private bool _verificationButtonIsEnabled = true;
        public bool VerificationButtonIsEnabled
        {
            get => _verificationButtonIsEnabled;
            set
            {
                this.RaiseAndSetIfChanged(ref _verificationButtonIsEnabled, value);
            }
        }

        /// <summary>
        /// Shows either the default prompt or the seconds left, such as "59s". VerificationClosed
        /// compares it with the default text to tell whether a countdown is running.
        /// </summary>
        private string _verificationButtonContent = "获取验证码";
        public string VerificationButtonContent
        {
            get => _verificationButtonContent;
            set
            {
                this.RaiseAndSetIfChanged(ref _verificationButtonContent, value);
            }
        }

        /// <summary>
        /// In SMS mode an empty code disables the login button. A non-empty code enables it once a
        /// phone number is present. The tip flag follows whether the field is empty.
        /// </summary>
        public string Verification
        {
            get => _verification;
            set
            {
                this.RaiseAndSetIfChanged(ref _verification, value);

                if (string.IsNullOrEmpty(value))
                {
                    VerifyCodeShowTip = false;
                    if (IsLoginForSMS)
                    {
                        LoginButtonIsEnable = false;
                    }
                }
                else
                {
                    VerifyCodeShowTip = true;
                    if (!string.IsNullOrEmpty(_phoneNumber) && !string.IsNullOrEmpty(value))
                    {
                        LoginButtonIsEnable = true;      
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors Verification. An empty number disables login in SMS mode, and the button is
        /// enabled only when both the number and the code are filled in.
        /// </summary>
        public string PhoneNumber
        {
            get => _phoneNumber;
            set
            {
                this.RaiseAndSetIfChanged(ref _phoneNumber, value);

                if (string.IsNullOrEmpty(value))
                {
                    PhoneShowTip = false;
                    if (IsLoginForSMS)
                    {
                        LoginButtonIsEnable = false;
                    }
                }
                else
                {
                    PhoneShowTip = true;
                    if (IsLoginForSMS && !string.IsNullOrEmpty(_phoneNumber) && !string.IsNullOrEmpty(_verification))
                    {
                        LoginButtonIsEnable = true;
                    }
                }
            }
        }

        /// <summary>
        /// Read by Login after a successful SMS check. It decides whether the credentials returned
        /// by the server are remembered when saved.
        /// </summary>
        private bool _is30DayPasswordFreeLogin = true;
        public bool Is30DayPasswordFreeLogin
        {
            get => _is30DayPasswordFreeLogin;
            set
            {
                this.RaiseAndSetIfChanged(ref _is30DayPasswordFreeLogin, value);
            }
        }

        /// <summary>
        /// Set false during any login attempt and set back to true in each login method's finally
        /// block. HotKeyLogin also checks it.
        /// </summary>
        private bool _loginButtonIsEnable = true;
        public bool LoginButtonIsEnable
        {
            get => _loginButtonIsEnable;
            set
            {
                this.RaiseAndSetIfChanged(ref _loginButtonIsEnable, value);
            }
        }

        /// <summary>
        /// Assigned in the constructor; each forwards to the private handler for that action.
        /// </summary>
        public ReactiveCommand<Unit, Unit> LoginCommand { get; private set; }
        public ReactiveCommand<Unit, Unit> QrCodeCommand { get; private set; }
        public ReactiveCommand<Unit, Unit> WeixinCommand { get; private set; }
        public ReactiveCommand<Unit, Unit> QQCommand { get; private set; }
        public ReactiveCommand<Unit, Unit> WeiBoCommand { get; private set; }
        public ReactiveCommand<CancelEventArgs, Unit> LogoutCommand { get; private set; }
        public ReactiveCommand<PointerPressedEventArgs, Unit> GuestCommand { get; private set; }
        public ReactiveCommand<RoutedEventArgs, Unit> RegisterCommand { get; private set; }
        public ReactiveCommand<RoutedEventArgs, Unit> ForgetPasswordCommand { get; private set; }
        public ReactiveCommand<Unit, Unit> FetchSMSCodeCommand { get; private set; }
        public ReactiveCommand<Unit, Unit> CloseCommand { get; private set; }
        public ReactiveCommand<Unit, Unit> MinimizeCommand { get; private set; }
        public ReactiveCommand<Unit, Unit> NotSupportCommand { get; private set; }
        public ReactiveCommand<KeyEventArgs, Unit> KeyDownCommand { get; set; }

        public ReactiveCommand<PointerEventArgs, Unit> MouseEnterCommand { get; private set; }
        public ReactiveCommand<RoutedEventArgs, Unit> NameTextBoxColorCommand { get; private set; }

        /// <summary>
        /// Each ShowTip flag is true while its field is non-empty. The Account, Password,
        /// PhoneNumber and Verification setters keep them up to date.
        /// </summary>
        public bool AccountShowTip 
        { 
            get => _AccountShowTip;
            set
            {
                this.RaiseAndSetIfChanged(ref _AccountShowTip, value);
            }
        }
        public bool PasswordShowTip
        { 
            get => _PasswordShowTip;
            set
            {
                this.RaiseAndSetIfChanged(ref _PasswordShowTip, value);
            }
        }
        public bool PhoneShowTip
        { 
            get => _PhoneShowTip;
            set
            {
                this.RaiseAndSetIfChanged(ref _PhoneShowTip, value);
            }
        }
        public bool VerifyCodeShowTip
        {
            get => _VerifyCodeShowTip;
            set
            {
                this.RaiseAndSetIfChanged(ref _VerifyCodeShowTip, value);
            }
        }

        private bool _AccountShowTip;
        private bool _PasswordShowTip;
        private bool _PhoneShowTip;
        private bool _VerifyCodeShowTip;

        /// <summary>
        /// Setting the account first clears the password, then refills it from history if the name
        /// is a known non-guest account. For example, picking a remembered name whose record has
        /// IsPasswordSaved true fills Password and turns IsRememberPassword on, while an unknown
        /// name leaves Password empty. Password's setter runs before _account is updated, so its
        /// enable check still sees the old account. The check below repeats it with the new one.
        /// </summary>
        private string _account;
        public string Account
        {
            get => _account;
            set
            {
                Password = string.Empty;
                // The list holds only non-guest names from history (built in InitUserConfig), so
                // guest records are never restored this way.
                if (_accountNameList.Contains(value))
                {
                    var userRecord = UserDataService.UserRecordHistory.FirstOrDefault(u => u.InputedUserName == value);
                    if (userRecord != null)
                    {
                        Password = userRecord.SavedPassword;
                        IsRememberPassword = userRecord.IsPasswordSaved;
                    }
                }

                // Cleared after the Password setter has run, so neither a restored nor a typed
                // credential keeps an old expiry. InitUserConfig sets expireTime again afterwards.
                expireTime = string.Empty;
                this.RaiseAndSetIfChanged(ref _account, value);
                if (string.IsNullOrEmpty(value))
                {
                    AccountShowTip = false;
                    if (_isLoginForPassword)
                    {
                        LoginButtonIsEnable = false;
                    }
                }
                else
                {
                    AccountShowTip = true;
                    if (_isLoginForPassword && !string.IsNullOrEmpty(_account) && !string.IsNullOrEmpty(_password))
                    {
                        LoginButtonIsEnable = true;
                    }
                }
            }
        }

        /// <summary>
        /// Names offered for selection. The Account setter restores saved credentials only for
        /// names in this list.
        /// </summary>
        private List<string> _accountNameList = new List<string>();
        public List<string> AccountNameList
        {
            get => _accountNameList;
            set
            {
                this.RaiseAndSetIfChanged(ref _accountNameList, value);
            }
        }

        private string _password;
        /// <summary>
        /// Editing the password drops any saved expiry. In password mode the login button is
        /// enabled only when both account and password are non-empty, and disabled as soon as
        /// either is emptied.
        /// </summary>
        public string Password
        {
            get => _password;
            set
            {
                expireTime = string.Empty;

                this.RaiseAndSetIfChanged(ref _password, value);
                if (string.IsNullOrEmpty(value))
                {
                    PasswordShowTip = false;
                    if (_isLoginForPassword)
                    {
                        LoginButtonIsEnable = false;
                    }
                }
                else
                {
                    PasswordShowTip = true;
                    if (_isLoginForPassword && !string.IsNullOrEmpty(_account) && !string.IsNullOrEmpty(_password))
                    {
                        LoginButtonIsEnable = true;
                    }

                }
            }
        }

        private string _message;
        /// <summary>
        /// The single status line shown to the user. Validation errors, authentication errors,
        /// slider errors and progress text are all written here.
        /// </summary>
        public string LoginMessage
        {
            get => _message;
            set
            {
                this.RaiseAndSetIfChanged(ref _message, value);
            }
        }

        /// <summary>
        /// 初始化数据仓库
        /// </summary>
        /// <returns></returns>
        private async Task<bool> InitializeDataCenter()
        {
            // Registering the code-pages provider makes the legacy code-page encodings available
            // through Encoding.GetEncoding. It is registered again on every call.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            NetworkManager.Current.CreateProxyProvider();

            // Credentials come from the shared _account and _password fields, so every caller sets
            // them first. All login paths authenticate in Account mode, including SMS, guest and
            // third-party logins.
            var authLoginToken = new AuthLoginTokenV1
            {
                Account = _account,
                AccountToken = _password,
                LoginMode = AuthRequestType.Account
            };

            // A null token means the auth request itself failed. Otherwise the public key, info
            // and passport parts are checked in that order, and the first bad part's error message
            // becomes LoginMessage.
            var authToken = await AuthCenter.AuthAsync(authLoginToken);

            if (authToken == null)
            {
                LoginMessage = "认证网络连接失败";
                return false;
            }
            if (authToken.AuthPublicKey.IsBad)
            {
                LoginMessage = authToken.AuthPublicKey.ErrorMessage;
                return false;
            }
          
            if (authToken.Info.IsBad)
            {
                LoginMessage = authToken.Info.ErrorMessage;
                return false;
            }
            if (authToken.AuthPassport.IsBad)
            {
                LoginMessage = authToken.AuthPassport.ErrorMessage;
                return false;
            }

            // Only a token whose parts all passed is stored. The method returns TryStartAsync's
            // result, which callers keep in _isDataCenterInitialized.
            DataCenter.Current.UserToken = authToken;

            var result = await DataCenter.Current.TryStartAsync();
            Logger.Info($"Login TryStartAsync: {result}");
            return result;
        }

        /// <summary>
        /// 验证码登录
        /// </summary>
        /// <returns></returns>
        private async Task<string> CheckSMSVerifyCode(string verifyCode, string phoneNumber)
        {
            // Uses a fixed country code of 86 and the slider values stored by
            // ShowVerifycationSlider. Login parses the raw response string as JSON.
            return await AuthCenter.CheckVerifyCode("86", verifyCode, phoneNumber, authPublicKey, phrase, ticket, signature);
        }

        /// <summary>
        /// 密码登录
        /// </summary>
        /// <returns></returns>
        private async Task Login()
        {
            try
            {
                var lifetime = Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;

                // Closes every window except the login window before starting, so logging in again
                // leaves no stale windows open.
                foreach (Window w in lifetime.Windows.ToList())
                {
                    if (!(w is LoginWindow))
                    {
                        w.Close();
                    }
                }

                // Turned off here and turned back on in finally, whether the attempt succeeds,
                // fails validation or throws.
                LoginButtonIsEnable = false;

                // Checking and authentication run on a thread-pool thread, so the property setters
                // inside raise change notifications from that thread. A return inside the lambda
                // leaves only the lambda. The code after it decides on _isDataCenterInitialized
                // alone.
                await Task.Run(async () =>
                {
                    LoginMessage = "正在登录";
                    if (IsLoginForSMS)
                    {
                        // The pattern matches any character that is not a digit, '.' or '-'. A
                        // number passes only if it is exactly 11 characters from that set. For
                        // example, "12345678901" passes, "1234567890a" fails the regex, and
                        // "1234567890" fails the length check.
                        var reg = new Regex(@"[^0-9.-]+");
                        if (string.IsNullOrEmpty(this.PhoneNumber) || reg.IsMatch(PhoneNumber) || this.PhoneNumber.Length != 11)
                        {
                            LoginMessage = "请正确输入手机号";
                            return;
                        }
                        if(string.IsNullOrEmpty(this.Verification))
                        {
                            LoginMessage = "请正确输入验证码";
                            return;
                        }
                        // Null until a slider verification in this session has succeeded.
                        if(authPublicKey == null)
                        {
                            LoginMessage = "请先完成获取验证码滑块验证";
                            return;
                        }
                        // The response carries errorcode and errormsg, and code "0" means success.
                        // The account, password and expiry are then written to the fields
                        // directly, not through the property setters. This skips the Account
                        // setter's history lookup and the clearing of expireTime.
                        JObject jsonObject = JObject.Parse(await CheckSMSVerifyCode(this.Verification, this.PhoneNumber));
                        JToken errcode = jsonObject["errorcode"];
                        JToken errmsg = jsonObject["errormsg"];
                        if (errcode.ToString() == "0")    // 验证码登录
                        {
                            _password = jsonObject["passwd"]?.ToString();
                            _account = jsonObject["account"]?.ToString();
                            expireTime = jsonObject["expireTime"]?.ToString();
                            if (string.IsNullOrEmpty(_password) || string.IsNullOrEmpty(_account))
                            {
                                LoginMessage = "未查询到用户信息";
                                return;
                            }

                            // The 30-day option decides whether SaveUserConfig stores the
                            // password. With IsRememberPassword false, its setter also clears
                            // IsAutoLogin.
                            if (Is30DayPasswordFreeLogin)
                            {
                                IsRememberPassword = true;
                            } else 
                            {
                                IsRememberPassword = false;
                            }
                        }
                        else   // 验证码错误
                        {
                            // Shows the code and the message joined by a colon, so code "1" with
                            // message "x" shows "1:x".
                            LoginMessage = errcode.ToString() + ":" + errmsg.ToString();
                            return;
                        }
                    }

                    Logger.Info("STARTLogin");

                    // Reached directly in password mode. In SMS mode it is reached after the
                    // server has supplied the credentials.
                    if (string.IsNullOrEmpty(_account) || string.IsNullOrEmpty(_password))
                    {
                        LoginMessage = "请输入用户名与密码";
                        return;
                    }

                    // Authentication runs only while the flag is false. After one success, later
                    // attempts in this view model skip it.
                    if (!_isDataCenterInitialized)
                    {
                        _isDataCenterInitialized = await InitializeDataCenter();
                    }

                });
               
                // Post-login work runs outside Task.Run. SaveUserConfig stores the current account
                // before the main window opens. ConfigurationFileInit starts loading market and
                // stock-link data, and LoginSuccess builds the main window.
                if (_isDataCenterInitialized)
                {
                    Logger.Info("Login OK");

                    SaveUserConfig();

                    ConfigurationFileInit();
                   
                    await LoginSuccess();
                 
                    Logger.Info("ENDLogin");
                }
            }
            catch (Exception ex)
            {
                // Any exception from checking, authentication or the post-login steps is logged
                // with its stack trace and shown as a general failure message.
                Logger.Error("登录错误信息:" + ex.GetMessageAndStackTrace());

                LoginMessage = "登录失败";
            }
            finally
            {
                LoginButtonIsEnable = true;
            }
        }

        /// <summary>
        /// Opens an embedded browser page with the page API object attached and subscribes
        /// OnCefLogin. The browser window raises it with the credentials once the page finishes
        /// logging in.
        /// </summary>
        private void QrLogin()
        {
            object objApi = PageAPI.PageApiObject.GetObject();
            var wnd = BrowserCommand.OpenUrlInCef(@"https://passport.example/scan", objApi, 650, 500);
            wnd.cefLoginHandler += OnCefLogin;
        }

        /// <summary>
        /// Same flow as QrLogin, on a different login page.
        /// </summary>
        private void WeixinLogin()
        {
            object objApi = PageAPI.PageApiObject.GetObject();
            var wnd = BrowserCommand.OpenUrlInCef("https://passport.example/wechatlogin/wxscanlogin", objApi, 632, 616);
            wnd.cefLoginHandler += OnCefLogin;
        }

        /// <summary>
        /// Same flow as QrLogin, on a different login page.
        /// </summary>
        private void QQLogin()
        {
            object objApi = PageAPI.PageApiObject.GetObject();
            var wnd = BrowserCommand.OpenUrlInCef("https://passport.example/third?platform=pc&type=qq", objApi, 980, 513);
            wnd.cefLoginHandler += OnCefLogin;
        }

        /// <summary>
        /// Same flow as QrLogin, on a different login page.
        /// </summary>
        private void WeiBoLogin()
        {
            object objApi = PageAPI.PageApiObject.GetObject();
            var wnd = BrowserCommand.OpenUrlInCef("https://passport.example/third?platform=pc&type=weibo", objApi, 790, 492);
            wnd.cefLoginHandler += OnCefLogin;
        }

        /// <summary>
        /// Closes the window hosting the browser control and records the returned credentials as
        /// the active user, with the password saved and the OAuth flag set. It then logs in.
        /// Because both flags are stored, the next start auto-logs in with these credentials unless
        /// the expiry has passed. A failure writing the history file is only logged and does not
        /// stop the login.
        /// </summary>
        public void OnCefLogin(string account, string passwd, string exprtime, HxCefBrowser hxCefBrowser)
        {
            var wnd = TopLevel.GetTopLevel(hxCefBrowser) as Window;
            wnd.Close();
           
            try
            {
                UserRecord user = new UserRecord();
                user.InputedUserName = account;
                user.IsPasswordSaved = true;
                user.IsOAuthLogin = true;
                user.ExpireTimestamp = exprtime;
                user.SavedPassword = passwd;
                UserDataService.UserRecordHistory.SetActiveUser(user);
                UserDataService.UserRecordHistory.Save(UserDataService.UserHistoryPath);
            }
            catch
            {
                Logger.Error("用户登录配置文件写入错误");
            }

            ThridLogin(account, passwd, exprtime);
        }

        /// <summary>
        /// 登录成功打开客户端主页
        /// </summary>
        /// <returns></returns>
        private async Task LoginSuccess()
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            // Loads the user configuration from this assembly first, because the Cbas rules and
            // the main controller setup below read MainController.UserConfig.
            DrabeTia.Page.Controller.MainController.UserConfig.Load(asm, false);

            //初始化Cbas
            CbasData.IsCbasEnabled = true;
            // Cbas reporting gets static settings plus callbacks that are evaluated when data is
            // sent. OpTime gives the server time in whole seconds since the Unix epoch, and pushes
            // are forwarded to DataCenter.PushCbas.
            CbasData.IsSendRightNow = false;
            CbasData.Mark = "privotec_linux";
            CbasData.QsId = "8012";
            CbasData.ThemeType = () => "DefaultDark";
            CbasData.OpTime = () => (long)(DataCenter.Current.ServerTimeV2 - new DateTime(1970, 1, 1)).TotalSeconds;
            CbasData.OsVersion = ApplicationHelpers.GetOSVersionName();
            CbasData.SoftwareVersion = ApplicationHelpers.GetExeVersion();
            CbasData.UserId = ApplicationHelpers.GetUserID();
            CbasData.OnPushCbas += async (arg1, arg2) =>
            {
                await DataCenter.Current.PushCbas(arg1, arg2);
            };
            // Each GlobalStatus pairs a path of UI names with a function that reports that item's
            // current state. The two indicator-bar groups use GetIndexSwitchStatus: intraday
            // entries use the default isTrend true, and K-line entries pass false.
            CbasData.StatusFuncRules.AddRange(new List<GlobalStatus>
            {
                new GlobalStatus
                {
                    StatusNameList = new List<string>{ "个股", "分时", "简版F10" },
                    Func = MainController.Instance.GetSimpleF10Status ,
                },
                new GlobalStatus
                {
                    StatusNameList = new List<string>{ "盘口", "买卖盘金额显示" },
                    Func = MainController.Instance.GetHandicapAmountStatus ,
                },
                new GlobalStatus
                {
                    StatusNameList = new List<string>{ "个股", "图表" },
                    Func = MainController.Instance.GetFullScreenStatus ,
                },
                new GlobalStatus
                {
                    StatusNameList = new List<string>{ "个股", "左侧列表" },
                    Func = MainController.Instance.GetLeftBarStatus ,
                },
                new GlobalStatus
                {
                    StatusNameList = new List<string>{ "个股", "右侧盘口" },
                    Func = MainController.Instance.GetRightBarStatus ,
                },
                new GlobalStatus
                {
                    StatusNameList = new List<string>{ "沪深", "全部A股", "全部A股", "菜单", "报价表过滤", "创业板" },
                    Func = MainController.Instance.GetChineseAllStockCYBFilterStatus ,
                },
                new GlobalStatus
                {
                    StatusNameList = new List<string>{ "沪深", "全部A股", "全部A股", "菜单", "报价表过滤", "科创板" },
                    Func = MainController.Instance.GetChineseAllStockKCBFilterStatus ,
                },
                new GlobalStatus
                {
                    StatusNameList = new List<string>{ "沪深", "全部A股", "全部A股", "菜单", "报价表过滤", "ST股" },
                    Func = MainController.Instance.GetChineseAllStockSTFilterStatus ,
                },
                new GlobalStatus
                {
                    StatusNameList = new List<string>{ "沪深", "全部A股", "全部A股", "菜单", "报价表过滤", "新股" },
                    Func = MainController.Instance.GetChineseAllStockNewFilterStatus ,
                },
                new GlobalStatus
                {
                    StatusNameList = new List<string>{ "沪深", "全部A股", "全部A股", "菜单", "报价表过滤", "新股", "打开" },
                    Func = MainController.Instance.GetChineseAllStockNewDaysFilterStatus ,
                },
                new GlobalStatus
                {
                    StatusNameList = new List<string>{ "沪深", "沪深板块", "菜单", "报价表过滤", "创业板" },
                    Func = MainController.Instance.GetChineseBlockCYBFilterStatus ,
                },
                new GlobalStatus
                {
                    StatusNameList = new List<string>{ "沪深", "沪深板块", "菜单", "报价表过滤", "科创板" },
                    Func = MainController.Instance.GetChineseBlockKCBFilterStatus ,
                },
                new GlobalStatus
                {
                    StatusNameList = new List<string>{ "沪深", "沪深板块", "菜单", "报价表过滤", "ST股" },
                    Func = MainController.Instance.GetChineseBlockSTFilterStatus ,
                },
                new GlobalStatus
                {
                    StatusNameList = new List<string>{ "沪深", "沪深板块", "菜单", "报价表过滤", "新股" },
                    Func = MainController.Instance.GetChineseBlockNewFilterStatus ,
                },
                new GlobalStatus
                {
                    StatusNameList = new List<string>{ "沪深", "沪深板块", "菜单", "报价表过滤", "新股", "打开" },
                    Func = MainController.Instance.GetChineseBlockNewDaysFilterStatus ,
                },
                new GlobalStatus
                {
                    StatusNameList = new List<string>{ "分时指标栏", "成交量" },
                    Func = () => GetIndexSwitchStatus("Volume"),
                },
                new GlobalStatus
                {
                    StatusNameList = new List<string>{ "分时指标栏", "MACD" },
                    Func = () => GetIndexSwitchStatus("MACDFS"),
                },
                new GlobalStatus
                {
                    StatusNameList = new List<string>{ "分时指标栏", "KDJ" },
                    Func = () => GetIndexSwitchStatus("KDJFS"),
                },
                new GlobalStatus
                {
                    StatusNameList = new List<string>{ "分时指标栏", "BOLL" },
                    Func = () => GetIndexSwitchStatus("BOLLFS"),
                },
                new GlobalStatus
                {
                    StatusNameList = new List<string>{ "分时指标栏", "分时九转" },
                    Func = () => GetIndexSwitchStatus("Zhuan9Fs"),
                },
                new GlobalStatus
                {
                    StatusNameList = new List<string>{ "K线指标栏", "成交量" },
                    Func = () => GetIndexSwitchStatus("Volume",false),
                },
                new GlobalStatus
                {
                    StatusNameList = new List<string>{ "K线指标栏", "MACD" },
                    Func = () => GetIndexSwitchStatus("MACD",false),
                },
                new GlobalStatus
                {
                    StatusNameList = new List<string>{ "K线指标栏", "KDJ" },
                    Func = () => GetIndexSwitchStatus("KDJ",false),
                },
                new GlobalStatus
                {
                    StatusNameList = new List<string>{ "K线指标栏", "均线" },
                    Func = () => GetIndexSwitchStatus("MA",false),
                },
                new GlobalStatus
                {
                    StatusNameList = new List<string>{ "K线指标栏", "BOLL" },
                    Func = () => GetIndexSwitchStatus("BOLL",false),
                },
                new GlobalStatus
                {
                    StatusNameList = new List<string>{ "K线指标栏", "神奇九转" },
                    Func = () => GetIndexSwitchStatus("Zhuan9",false),
                },
            });

            // Pushed right after the rules above are registered. This snapshot therefore leaves
            // out the K-line settings rule that is added after the main window opens.
            PrivotecCbas.Current.PushStatusData();

            //设置Cookie
            App privotecApp = Application.Current as App;
            // Cookies are fetched only when the current application is this project's App type.
            // The data goes to App.SetCookieData.
            if (privotecApp != null)
            {
                CookieManager.get_cookie(privotecApp.SetCookieData);
            }

            //云端自选股拉取
            string account = DataCenter.Current.UserToken.Info.Account;
            // Credentials come from the token info stored by InitializeDataCenter, not from the
            // view model's fields, so guest and third-party logins use the account the token
            // reports.
            string pwd = DataCenter.Current.UserToken.Info.InputPassword;
            // The watchlist service gets the token credentials and 3000 as SelfStockMaxCount.
            // After Initialize, the settings from the loaded UserConfig and the controller's
            // indicator and handicap configs are copied into the quote views.
            SelfStockService SelfStockOb = new SelfStockService(new SelfStockAuthDto { UserName = account, PassWord = pwd, SelfStockMaxCount = 3000});
            MainController.Instance.Initialize( SelfStockOb,null);
            MainController.Instance.MainViewModel.QuoteViewModel.Indicators = MainController.IndicatorConfigs;
            MainController.Instance.MainViewModel.QuoteViewModel.ChartAndCrossLineMaskViewModel.KLineRightConfig = MainController.UserConfig.KLineRightConfig;
            MainController.Instance.MainViewModel.QuoteViewModel.ChartAndCrossLineMaskViewModel.TrendMenuConfig = MainController.UserConfig.TrendMenuConfig;
            MainController.Instance.MainViewModel.QuoteViewModel.ChartAndCrossLineMaskViewModel.KLineMenuConfig = MainController.UserConfig.KLineMenuConfig;
            MainController.Instance.MainViewModel.QuoteViewModel.HandicapViewModel.MenuConfig = MainController.UserConfig.BidAskMenu;
            MainController.Instance.MainViewModel.QuoteViewModel.HandicapStateConfig = MainController.UserConfig.HandicapStateConfig;
            MainController.Instance.MainViewModel.QuoteViewModel.HandicapViewModel.QuoteDetailHandicapStatus = MainController.HandicapStatusConfig;
            MainController.Instance.MainViewModel.QuoteViewModel.InfomationViewModel.HandicapStateConfig = MainController.UserConfig.HandicapStateConfig;
            
            // The main window opens only after the cloud watchlist query finishes. If the query
            // throws, the exception reaches the calling login method's catch and the login window
            // stays open.
            var selfstock = await MainController.Instance.SelfStock.QueryAsync();
            Logger.Info(string.Format("拉取云端自选股信息成功：自选股数量：{0}", selfstock.Count));

            //自选股拉取完毕，打开主页面
            var lifetime = Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
            var mainWindow = new DrabeTia.Page.Views.MainWindow();
            // The new window is registered as the lifetime's main window and shown before the
            // login window is closed.
            lifetime.MainWindow = mainWindow;
            mainWindow.Icon = DrabeTia.B2CApp.App.WindowIcon;
            mainWindow.Show();

            var settingWindow = lifetime.Windows.FirstOrDefault(w => w is LoginWindow);
            if (settingWindow != null)
            {
                settingWindow.Close();
            }

            // From here on, DataCenter's market initialization events go to MarketInitialService.
            DataCenter.Current.MarketInitial += MarketInitialService.Instance.MarketInitialHandler;

            GlobalTimers.Instance.Registry(MainController.UserConfig, 10);

            CbasData.StatusFuncRules.Add(new GlobalStatus
            {
                StatusNameList = new List<string>{ "K线设置" },
                Func = () => MainController.UserConfig.KLineRightConfig.GetCbasStatus(),
            });
            Logger.Info("StartSessionMonitor");

            // Session monitoring starts last and is awaited. The help center is set up only after
            // it returns.
            await DataCenter.Current.StartSessionMonitor();

            MainController.Instance.MainViewModel.SetHelpCenter();
        }

        private async Task ConfigurationFileInit()
        {
            // The market ini, stock link and block tree loads start together and are awaited as a
            // group. The new-stock link request starts only after all three finish.
            var miTask = InitMarketIni.Instance.Initialize();
            var scTask = StockLinkClass.Instance.GetStockLink();
            var bcTask = BlockTreeClass.Instance.GetBlockTree();

            await Task.WhenAll(new List<Task>() { scTask, bcTask, miTask });
            await NewStockLinkClass.Instance.RequestNewStockLink();
        }

        #region 星云指标状态

        /// <summary>
        /// Returns the "open" text when the indicator config marks the identity as shown. It
        /// returns the "closed" text otherwise, including when IndicatorConfigs or the entry is
        /// null. isTrend picks the intraday table over the K-line table; for example, ("MACD",
        /// false) reads KlineIndicatorStatus["MACD"].
        /// </summary>
        private string GetIndexSwitchStatus(string identity, bool isTrend = true)
        {
            if (isTrend)
            {
                return MainController.IndicatorConfigs?.TrendIndicatorStatus[identity]?.IsShow == true ? "打开" : "关闭";
            }
            else
            {
                return MainController.IndicatorConfigs?.KlineIndicatorStatus[identity]?.IsShow == true ? "打开" : "关闭";
            }
        }

        #endregion

        /// <summary>
        /// Logging out from the login view closes the whole application through Close.
        /// </summary>
        private void LogOut(CancelEventArgs args)
        {
            Logger.Info("STARTLogOut");

            Close();

            Logger.Info("ENDLogOut");
        }

        /// <summary>
        /// 来源登录错误统计
        /// </summary>
        private void LoginErrorBuryingPoint()
        {
            string requestUri = "http://stat.example/q?ts=" + TimeHelpers.DateTimeToUnixTimeStamp(DateTime.UtcNow) + "&ld=client&id=pc_hevolinuxloginbox&platform=hevolinux";
            using (var client = new HttpClient())
            {
                client.GetStringAsync(requestUri);
            };
        }

        #region 游客登录

        /// <summary>
        /// 游客登录
        /// </summary>
        /// <returns></returns>
        public async Task GuestLogin()
        {
            try
            {
                await Task.Run(async () =>
                {
                    // Unlike Login, this does not close other windows, and the button is turned
                    // off inside the background task.
                    LoginButtonIsEnable = false;
                    LoginMessage = "正在登录";

                    Logger.Info("STARTGuestLogin");

                    // A bad guest record means registration failed. The flag is then reset so the
                    // post-login steps after the task are skipped.
                    var user = await UserDataService.UserRecordHistory.GetGuestUser();

                    if (user.IsBad())
                    {
                        _isDataCenterInitialized = false;
                        LoginMessage = "注册游客账户失败！";
                    }
                    else
                    {
                        // Guest credentials go into the fields directly, so the Account setter's
                        // list and password logic do not run. The guest becomes the active user in
                        // history whether or not authentication succeeded.
                        _account = user.InputedUserName;
                        _password = user.SavedPassword;

                        if (!_isDataCenterInitialized)
                        {
                            _isDataCenterInitialized = await InitializeDataCenter();
                        }
                        UserDataService.UserRecordHistory.SetActiveUser(user);
                        UserDataService.UserRecordHistory.Save(UserDataService.UserHistoryPath);
                    }
                });
               
                if (_isDataCenterInitialized)
                {
                    Logger.Info("Guest Login OK");
                    
                    // Guest login does not call SaveUserConfig, because the history was already
                    // saved inside the task.
                    ConfigurationFileInit();
                   
                    await LoginSuccess();

                    Logger.Info("ENDGuestLogin");
                }
            }
            catch (Exception ex)
            {
                Logger.Error("游客登录错误信息:" + ex.GetMessageAndStackTrace());
                LoginMessage = "登录失败";
            }
            finally
            {
                LoginButtonIsEnable = true;
            }
        }

        /// <summary>
        /// 三方登录
        /// </summary>
        /// <returns></returns>
        public async Task ThridLogin(string account, string passwd, string exprtime)
        { 
            try
            {
                // Unlike Login and GuestLogin, this runs on the caller's thread. OnCefLogin has
                // already made the third-party user active, so the save here writes that history
                // again.
                LoginButtonIsEnable = false;
                LoginMessage = "正在登录";
                _account = account;
                _password = passwd;
                if (!_isDataCenterInitialized)
                {
                    _isDataCenterInitialized = await InitializeDataCenter();
                }
                UserDataService.UserRecordHistory.Save(UserDataService.UserHistoryPath);

                if (_isDataCenterInitialized)
                {
                    ConfigurationFileInit();
                    await LoginSuccess();
                }
            }
            catch (Exception ex)
            {
                Logger.Error("三方登录错误信息:" + ex.GetMessageAndStackTrace());
                LoginMessage = "登录失败";
            }
            finally
            {
                LoginButtonIsEnable = true;
            }
        }

        #endregion

        #region UserConfig
        /// <summary>
        /// Restores the last active user when the view model is created. It fills the account list
        /// with non-guest names, selects the active account, and restores remember, auto-login and
        /// password only if the saved expiry has not passed. Without a history file the defaults
        /// stay; any error is logged and swallowed.
        /// </summary>
        private void InitUserConfig()
        {
            try
            {
                if (File.Exists(UserDataService.UserHistoryPath))
                {
                    LoadUserHistory(UserDataService.UserHistoryPath);

                    AccountNameList = UserDataService.UserRecordHistory.Where(u => !u.IsGuest())
                        .Select(u => u.InputedUserName).ToList();

                    UserRecord userRecord = UserDataService.UserRecordHistory.GetActiveUser();
                    if (userRecord == null)
                    {
                        return;
                    }

                    string timestamp = string.Empty;
                    bool isTimeout = true;

                    // Setting Account runs its history lookup. The assignments below then override
                    // remember and password according to the expiry.
                    Account = userRecord.InputedUserName;
                    timestamp = userRecord.ExpireTimestamp;
                    isTimeout = IsPasswordExpired(timestamp); //判断账号是否过期、

                    // For example, a record with IsPasswordSaved true, IsOAuthLogin false and an
                    // unexpired timestamp restores the password with remember on and auto-login
                    // off. The same record with timestamp "0" restores neither. expireTime is set
                    // last because the Account and Password setters clear it.
                    IsRememberPassword = (!isTimeout && userRecord.IsPasswordSaved);
                    IsAutoLogin = IsRememberPassword && userRecord.IsOAuthLogin;
                    Password = IsRememberPassword ? userRecord.SavedPassword : string.Empty;
                    expireTime = timestamp;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("InitUserConfig: " + ex.Message + ", " + ex.StackTrace);
            }
        }

        /// <summary>
        /// An empty or whitespace timestamp never expires, and "0" always counts as expired. A
        /// numeric value is read as Unix seconds and expires once the server time reaches it, so
        /// "100" is long past and gives true. A non-numeric string counts as not expired.
        /// </summary>
        private bool IsPasswordExpired(string timestamp)
        {
            long longTime = 0;
            if (string.IsNullOrWhiteSpace(timestamp))
            {
                return false;
            }

            if (timestamp == "0")
            {
                return true;
            }

            if (long.TryParse(timestamp, out longTime))
            {
                DateTime dt = TimeHelpers.UnixTimeStampToDateTime(longTime, false);//ts为秒
                if (DateTime.Compare(DataCenter.Current.ServerTimeV2, dt) >= 0)//时间戳已经到期
                {
                    return true;
                }
            }

            return false;
        }

        private void InitAuthCenter()
        {
            // The app info and the display name register this client with AuthCenter. The
            // constructor calls this before any authentication or SMS check can happen.
            var appInfo = new AuthAppInfo
            {
                Appid = "YOUR_APP_ID",
                EncryptedKey = "YOUR_ENCRYPTED_KEY",
                InitialValue = "YOUR_INITIAL_VALUE",
            };

            AuthCenter.Initial("示例行情终端", appInfo, null);
        }

        /// <summary>
        /// Builds a new record from the current properties and makes it the active user. The
        /// password is stored only while remember-password is on. expireTime carries the server
        /// expiry from an SMS login, or is empty for a typed password. Write failures are logged
        /// and swallowed, so the login still goes on.
        /// </summary>
        private void SaveUserConfig()
        {
            try
            {
                UserRecord user = new UserRecord();
                user.InputedUserName = Account;
                user.IsPasswordSaved = IsRememberPassword;
                user.IsOAuthLogin = IsAutoLogin;
                user.ExpireTimestamp = expireTime;
                user.SavedPassword = IsRememberPassword ? Password : string.Empty;
                UserDataService.UserRecordHistory.SetActiveUser(user);
                UserDataService.UserRecordHistory.Save(UserDataService.UserHistoryPath);
            }
            catch
            {
                Logger.Error("用户登录配置文件写入错误");
            }
        }

        private void LoadUserHistory(string path)
        {
            try
            {
                // The file is read as ASCII text and Base64-decoded by the helper, which reports
                // the decoded byte count through length. Only that many bytes become UTF-8 XML for
                // import. Any failure is logged and leaves the history as it was.
                int length = 0;
                //获取配置文件内容
                var content = File.ReadAllText(path, Encoding.ASCII);
                //base64解密
                var contentBase64Decode = PrivotecHelper.SelfStockBase64Decode(content, ref length);
                XElement xElement = XElement.Parse(Encoding.UTF8.GetString(contentBase64Decode, 0, length));
                //xml反序列化
                UserDataService.UserRecordHistory.ImportConfig(xElement);
            }
            catch (Exception ex)
            {
                Logger.Error("UserConfigLoaded: " + ex.Message + ", " + ex.StackTrace);
            }
        }
        #endregion

        void TextBoxFocusHandler(RoutedEventArgs args)
        {
        }

        void ForgetPasswordHandler(RoutedEventArgs args)
        {
            // The URL comes from the Hosts:Upass configuration entry. OnCefLogin is subscribed, so
            // a login finished in that page also logs in here.
            string url = ConfigurationManager.Configuration["Hosts:Upass"] + "/lostpass/index/";
            object objApi = PageAPI.PageApiObject.GetObject();
            var wnd = BrowserCommand.OpenUrlInCef(url, objApi, 932, 616);
            wnd.cefLoginHandler += OnCefLogin;
        }

        void RegisterHandler(RoutedEventArgs args)
        {
            Logger.Info("STARTRegisterHandler");
            // Same flow as ForgetPasswordHandler, on the registration page of the same configured
            // host.
            string url = ConfigurationManager.Configuration["Hosts:Upass"] + "/register";
            object objApi = PageAPI.PageApiObject.GetObject();
            var wnd = BrowserCommand.OpenUrlInCef(url, objApi, 632, 616);
            wnd.cefLoginHandler += OnCefLogin;

            Logger.Info("ENDRegisterHandler");
        }

        /// <summary>
        /// Callback for StartTimer. A positive remainder such as 59 shows "59s" and keeps the
        /// button off; zero or less restores the prompt and turns the button back on.
        /// </summary>
        private void StartVerificationTimer(double duration, double current)
        {
            if (current <= 0)
            {
                VerificationButtonContent = "获取验证码";
                VerificationButtonIsEnabled = true;
            }
            else
            {
                VerificationButtonContent = current.ToString() + "s";
                VerificationButtonIsEnabled = false;
            }
        }

        private void VerificationErrorMessage(string msg)
        {
            LoginMessage = msg;
        }

        /// <summary>
        /// For example, closing the slider after an error leaves the prompt text, so the button
        /// turns back on. After a success it shows seconds and stays off until the countdown ends.
        /// </summary>
        private void VerificationClosed()
        {
            // the slider closes after a sent code started the countdown, which re-enables the button itself
            VerificationButtonIsEnabled = VerificationButtonContent == "获取验证码";
        }

        /// <summary>
        /// 获取短信验证码
        /// </summary>
        private void FetchSMSCode()
        {
            // The early return and turning the button off at once stop a second click from opening
            // another slider. Only the phone-number failure turns it back on here; after the
            // slider opens, VerificationClosed or the countdown decides.
            if (!_verificationButtonIsEnabled)
            {
                return;
            }

            VerificationButtonIsEnabled = false;

            LoginMessage = "";
            // Same phone-number rule as in Login: exactly 11 characters, only digits, '.' or '-'.
            var reg = new Regex(@"[^0-9.-]+");
            if (string.IsNullOrEmpty(this.PhoneNumber) || reg.IsMatch(PhoneNumber) || this.PhoneNumber.Length != 11)
            {
                VerificationButtonIsEnabled = true;
                LoginMessage = "请正确输入手机号";
                return;
            }

            ShowVerifycationSlider(PhoneNumber, StartVerificationTimer, VerificationErrorMessage, VerificationClosed);
        }

        /// <summary>
        /// Opens the slider as a topmost modal dialog over the login window. On success the new
        /// key, phrase, ticket and signature replace the stored ones, the message is cleared, and a
        /// 60-second countdown starts in one-second steps. An error message is kept and shown only
        /// when the slider closes, so a later success in the same dialog discards it.
        /// </summary>
        private void ShowVerifycationSlider(string phonenumber, Action<double, double> timerAction, Action<string> errorAction, Action closeAction)
        {
            var lifetime = Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
            var slider = new VerificationSlider();
            string errorMessage = string.Empty;
            slider.OnSuccess = (authPublicKey, phrase, ticket, signature) =>
            {
                this.authPublicKey = authPublicKey;
                this.phrase = phrase;
                this.ticket = ticket;
                this.signature = signature;
                errorAction("");
                errorMessage = string.Empty;
                StartTimer(60, 1, timerAction);
            };

            slider.OnError = (msg) =>
            {
                errorMessage = msg;
                PrivotecLog.Error(msg);
            };

            slider.Closed += (s, e) =>
            {
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    errorAction.Invoke(errorMessage);
                }
                closeAction.Invoke();
            };

            slider.PhoneNumber = phonenumber;
            var window = lifetime.Windows.First(w => w is LoginWindow);

            if (window != null)
            {
                slider.Topmost = true;
                slider.ShowDialog(window);
            }
        }

        /// <summary>
        /// Calls action once right away with the full duration. On each tick it subtracts step and
        /// calls it again, and it stops the timer once the count reaches zero. With duration 60 and
        /// step 1 the button shows "60s", then "59s", and so on, until the prompt returns after
        /// about a minute. Elapsed runs on a thread-pool thread, so the callbacks set view-model
        /// properties from there.
        /// </summary>
        private void StartTimer(double duration, double step, Action<double, double> action)
        {
            Timer timer = new Timer(step * 1000);
            double current = duration;
            action(duration, current);
            timer.Elapsed += (s, args) =>
            {
                current -= step;
                action(duration, current);
                if (current <= 0)
                {
                    timer.Enabled = false;
                }
            };
            timer.Enabled = true;
        }

        /// <summary>
        /// Lets a keyboard shortcut start a login only while the login button is enabled, which is
        /// not the case while an attempt is running.
        /// </summary>
        public void HotKeyLogin()
        {
            if (LoginButtonIsEnable)
            {
                Login();
            }
        }
    }
}
