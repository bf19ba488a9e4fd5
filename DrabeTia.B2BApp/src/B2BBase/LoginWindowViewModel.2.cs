/*
 * Drives the login window: bound properties hold the form state, and the guest, quotes-plus-trade
 * and trade-only commands all feed one pipeline in LoginCore. That pipeline validates the form,
 * builds a user record, authenticates the main account and optionally a second quote account,
 * saves history, then starts quotes, the main window and the trade module. Record building and
 * authentication run on a worker task, so progress updates and message dialogs are sent to the UI
 * thread through the Dispatcher. One static data protector encrypts saved passwords, and the
 * history lookup decrypts them again. An interlocked flag lets only one login run at a time, and
 * every exit after the flag is taken clears it.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Media.Imaging;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Media;
using ReactiveUI;
using Avalonia.Threading;
using Privotec.Sdk;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Cbas;
using Newtonsoft.Json;
using DrabeTia.Page;
using DrabeTia.Glue;
using DrabeTia.B2BApp.B2BCore;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Views;
using System.Reflection;
using Microsoft.AspNetCore.DataProtection;

namespace DrabeTia.B2BApp.B2BBase
{
    public class LoginWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds 0 when idle and 1 while a login runs. LoginCore swaps it with
        /// Interlocked.Exchange, so of two quick clicks only the first gets past the check.
        /// </summary>
        private int loginLocker = 0;
        /// <summary>
        /// Shared by all instances. The purpose strings must stay the same for Protect in
        /// SaveUserConfig and Unprotect in UpdateUserHistory, or passwords saved earlier no longer
        /// unprotect.
        /// </summary>
        private static readonly IDataProtector passwordProtector = DataProtectionProvider.Create("DrabeTia").CreateProtector("UserHistory");

        /// <summary>
        /// Both lists come from the two-argument constructor and stay null with the parameterless
        /// one, which is why UpdateUserHistory checks them for null.
        /// </summary>
        private readonly List<AccountItem> accountItemList;
        private readonly List<VerifyItem> verifyItemList;

        #region Propertys
        private Avalonia.Media.IImage _applicationImageSrouce;
        public Avalonia.Media.IImage ApplicationImageSource
        {
            get { return _applicationImageSrouce; }
            set { this.RaiseAndSetIfChanged(ref _applicationImageSrouce, value); }
        }

        private string _applicationName;
        public string ApplicationName
        {
            get { return _applicationName; }
            set { this.RaiseAndSetIfChanged(ref _applicationName, value); }
        }

        private Avalonia.Media.IImage _logoImageSource;
        public Avalonia.Media.IImage LogoImageSource
        {
            get { return _logoImageSource; }
            set { this.RaiseAndSetIfChanged(ref _logoImageSource, value); }
        }

        private string _settingButtonSource;
        public string SettingButtonSource
        {
            get { return _settingButtonSource; }
            set { this.RaiseAndSetIfChanged(ref _settingButtonSource, value); }
        }

        /// <summary>
        /// Stays at this default until UpdateUserHistory copies the type from a matching history
        /// record.
        /// </summary>
        private YWLBTypes _ywlbTypesSelectedValue = YWLBTypes.Putong;

        public YWLBTypes YWLBTypesSelectedValue
        {
            get { return _ywlbTypesSelectedValue; }
            set { this.RaiseAndSetIfChanged(ref _ywlbTypesSelectedValue, value); }
        }

        private AccountItem _accountComboxSelectedItem;

        public AccountItem AccountComboxSelectedItem
        {
            get { return _accountComboxSelectedItem; }
            set { this.RaiseAndSetIfChanged(ref _accountComboxSelectedItem, value); }
        }

        /// <summary>
        /// Copied into both the user record and its WeiTuo in CreateUserRecord.
        /// </summary>
        private LoginPtjy _autoLoginPtjy = LoginPtjy.None;

        public LoginPtjy AutoLoginPtjy
        {
            get { return _autoLoginPtjy; }
            set { this.RaiseAndSetIfChanged(ref _autoLoginPtjy, value); }
        }

        /// <summary>
        /// CreateUserRecord dereferences this without a check, so a branch must be selected before
        /// any login command runs.
        /// </summary>
        private BranchInfo _branchComboxSelectedItem;

        public BranchInfo BranchComboxSelectedItem
        {
            get { return _branchComboxSelectedItem; }
            set { this.RaiseAndSetIfChanged(ref _branchComboxSelectedItem, value); }
        }

        private string _accountText;

        public string AccountText
        {
            get { return _accountText; }
            set
            {
                // Looks up the history only when the text really changes. InitUserHistory writes
                // the field directly and calls UpdateUserHistory itself for that reason.
                if (this.RaiseAndSetIfChanged(ref _accountText, value))
                {
                    AccountTextSelectedChanged();
                }
            }
        }

        private List<string> _accountTextList;

        public List<string> AccountTextList
        {
            get { return _accountTextList; }
            set { this.RaiseAndSetIfChanged(ref _accountTextList, value); }
        }

        private string _passwordText;

        public string PasswordText
        {
            get { return _passwordText; }
            set { this.RaiseAndSetIfChanged(ref _passwordText, value); }
        }

        /// <summary>
        /// Starts empty and is replaced from a history record. CreateUserRecord copies it whether
        /// or not the second login is enabled, and SaveUserConfig blanks it when that login is
        /// disabled.
        /// </summary>
        private string _level2AccountText = string.Empty;

        public string Level2AccountText
        {
            get { return _level2AccountText; }
            set { this.RaiseAndSetIfChanged(ref _level2AccountText, value); }
        }

        private string _level2PasswordText = string.Empty;

        public string Level2PasswordText
        {
            get { return _level2PasswordText; }
            set { this.RaiseAndSetIfChanged(ref _level2PasswordText, value); }
        }

        private VerifyItem _verifyComboxSelectedItem;

        public VerifyItem VerifyComboxSelectedItem
        {
            get { return _verifyComboxSelectedItem; }
            set { this.RaiseAndSetIfChanged(ref _verifyComboxSelectedItem, value); }
        }

        /// <summary>
        /// Holds the code the user typed. CheckedInformation compares it with TargetVerifyTextValue
        /// after trimming, but CreateUserRecord sends the untrimmed text as comm_pwd.
        /// </summary>
        private string _verifyControlTextValue;

        public string VerifyControlTextValue
        {
            get { return _verifyControlTextValue; }
            set { this.RaiseAndSetIfChanged(ref _verifyControlTextValue, value); }
        }

        private string _targetVerifyTextValue;

        public string TargetVerifyTextValue
        {
            get { return _targetVerifyTextValue; }
            set { this.RaiseAndSetIfChanged(ref _targetVerifyTextValue, value); }
        }

        private bool _sslDefaultChecked;

        public bool SSLDefaultChecked
        {
            get { return _sslDefaultChecked; }
            set { this.RaiseAndSetIfChanged(ref _sslDefaultChecked, value); }
        }

        private bool _hiddenBoxChecked;

        public bool HiddenBoxChecked
        {
            get { return _hiddenBoxChecked; }
            set { this.RaiseAndSetIfChanged(ref _hiddenBoxChecked, value); }
        }

        private bool _rememberBoxChecked;

        public bool RememberBoxChecked
        {
            get { return _rememberBoxChecked; }
            set { this.RaiseAndSetIfChanged(ref _rememberBoxChecked, value); }
        }

        private bool _gshqBoxChecked;

        public bool GSHQBoxChecked
        {
            get { return _gshqBoxChecked; }
            set { this.RaiseAndSetIfChanged(ref _gshqBoxChecked, value); }
        }

        /// <summary>
        /// Goes 0, 10, 40, 70, 100 during a login. It is written only through UpdateProgressValue,
        /// so the change always happens on the UI thread.
        /// </summary>
        private double _progressValue;

        public double ProgressValue
        {
            get { return _progressValue; }
            set { this.RaiseAndSetIfChanged(ref _progressValue, value); }
        }

        /// <summary>
        /// Created in LoginQuotes. Its methods are installed as UserCenter delegates, so this
        /// instance has to outlive the login that created it.
        /// </summary>
        private WatchListDataCenter WatchListDataCenter { get; set; } = null;

        /// <summary>
        /// Create with a Task-returning lambda yields the task as the command's result. Each
        /// command therefore finishes as soon as the login method hands back its task, and the
        /// login goes on asynchronously.
        /// </summary>
        public ReactiveCommand<Unit, Task> LoginGuestCommand { get; private set; }
        public ReactiveCommand<Unit, Task> LoginHQAndWeituoCommand { get; private set; }
        public ReactiveCommand<Unit, Task> LoginOnlyWeituoCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> ClosedCommand { get; set; }
        #endregion

        /// <summary>
        /// Only wires the commands. The lists stay null and Initialize is not called here.
        /// </summary>
        public LoginWindowViewModel() : base()
        {
            LoginGuestCommand = ReactiveCommand.Create(() => LoginGuest());
            LoginHQAndWeituoCommand = ReactiveCommand.Create(() => LoginHQAndWeituo());
            LoginOnlyWeituoCommand = ReactiveCommand.Create(() => LoginOnlyWeituo());
            ClosedCommand = ReactiveCommand.Create(() => CloseHandle());
        }

        /// <summary>
        /// Chains to the parameterless constructor so the commands exist before the history is
        /// loaded and the images are set.
        /// </summary>
        public LoginWindowViewModel(List<AccountItem> accountItems, List<VerifyItem> verifyItems)
            : this()
        {
            accountItemList = accountItems;
            verifyItemList = verifyItems;
            Initialize();
        }

        /// <summary>
        /// Loads the history first so the account fields are filled in before the images are set.
        /// </summary>
        public void Initialize()
        {
            // 初始化账号历史
            InitUserHistory();

            // 加载图片
            _applicationImageSrouce = new Bitmap(Path.Combine(B2BProduct.Current.B2BResourcesPath, "Privotec.App.ico"));
            // Writes the fields directly without change notification, so these values take effect
            // only if they are set before the view binds, as they are when the constructor calls
            // this method.
            _applicationName = B2BProduct.Current.ProductName;
            _logoImageSource = new Bitmap(Path.Combine(B2BProduct.Current.B2BResourcesPath, "B2BLogin.png"));
        }

        /// <summary>
        /// Reads the saved history from disk and takes its active user as the account text and its
        /// entries as the drop-down list.
        /// </summary>
        public void InitUserHistory()
        {
            var userHistory = new UserRecordHistoryB2B();
            userHistory.Load(Privotec.Sdk.UserDataService.UserHistoryPath);

            _accountText = userHistory.ActiveUserName;
            _accountTextList = userHistory.Select(item => item.InputedUserName).ToList();

            // UpdateUserHistory and SaveUserConfig reach the history through this service
            // property, so it has to be assigned before the call below.
            Privotec.Sdk.UserDataService.UserRecordHistory = userHistory;
            UpdateUserHistory(_accountText);
        }

        /// <summary>
        /// Writes the backing fields directly, so no change notification and no history lookup
        /// fire. The guest values pass the empty-field check in CheckedInformation, which skips the
        /// code check for guests.
        /// </summary>
        private async Task LoginGuest()
        {
            _accountText = "guest";
            _passwordText = "guest";
            await LoginCore(LoginTypes.Guest);
        }

        private async Task LoginOnlyWeituo()
        {
            await LoginCore(LoginTypes.OnlyWeituo);
        }

        public async Task LoginHQAndWeituo()
        {
            await LoginCore(LoginTypes.HQAndWeituo);

        }

        private void AccountTextSelectedChanged()
        {
            UpdateUserHistory(_accountText);
        }

        /// <summary>
        /// Order is validate, reset progress, take the lock, authenticate on a worker task, then
        /// start quotes, trade and the session monitor. Validation failures return before the lock
        /// is taken, so they need no unlock.
        /// </summary>
        private async Task LoginCore(LoginTypes loginType)
        {
            if (!CheckedInformation(loginType)) return;
            ProgressReset();

            // Exchange returns the previous value: nonzero means another login still holds the
            // flag, so this call returns without touching it.
            if (Interlocked.Exchange(ref loginLocker, 1) != 0)
                return;

            UserRecordB2B userRecordB2B = null;
            try
            {
            // Moves record building and the network authentication off the UI thread. The record
            // is captured by the closure so that StartTrade can use it after the await.
            bool result = await Task.Run(async () =>
            {
                userRecordB2B = CreateUserRecord(false, string.Empty, loginType, false);
                if (userRecordB2B == null)
                {
                    return false;
                }

                SetProgressStep(10);

                if (!await LoginAuthenticate(userRecordB2B)) return false;

                SetProgressStep(40);

                if (!await LoginLevel2Authenticate(userRecordB2B)) return false;

                SetProgressStep(70);

                // Runs only after both authentications because it overwrites the password fields
                // of the record in place with protected or blank values.
                SaveUserConfig(userRecordB2B);

                return true;
            });

            // Each failing step has already shown its own message, so this only rewinds the
            // progress and frees the lock.
            if (!result)
            {
                ProgressReset();
                Interlocked.Exchange(ref loginLocker, 0);
                return;
            }

            ProgressComplate();

            if (!await LoginQuotes(loginType))
            {
                ProgressReset();
                Interlocked.Exchange(ref loginLocker, 0);
                return;
            }

            // Runs after LoginQuotes. For a trade-only login, that method has already closed the
            // login window without starting quotes.
            StartTrade(userRecordB2B);

            await LoginComplated();

            Interlocked.Exchange(ref loginLocker, 0);
            }
            catch
            {
                Interlocked.Exchange(ref loginLocker, 0);
                throw;
            }
        }

        /// <summary>
        /// Needs a selected verify item, because its Type is read without a null check. For the
        /// local code type, a control value of " ab12 " and a target of "ab12" both trim to "ab12"
        /// and pass; guests skip the code check.
        /// </summary>
        private bool CheckedInformation(LoginTypes loginType)
        {
            if (string.IsNullOrWhiteSpace(_accountText) || string.IsNullOrWhiteSpace(_passwordText))
            {
                Privotec.Core.Protocols.Logger.Error("请输入用户名和密码", true);
                ShowMessageWindow("请输入用户名和密码");
                return false;
            }

            string controlTextValue = _verifyControlTextValue?.Trim();
            string targetTextValue = _targetVerifyTextValue?.Trim();

            if (_verifyComboxSelectedItem.Type.Equals(VerifyType.LocalAuthCode))
            {
                if (!loginType.Equals(LoginTypes.Guest) && controlTextValue != targetTextValue)
                {
                    Privotec.Core.Protocols.Logger.Error("请正确输入验证码！", true);
                    ShowMessageWindow("请正确输入验证码！");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// LoginCore passes false and an empty timestamp. The record and its WeiTuo are filled from
        /// the same form fields, and the account, verify and branch selections must all be
        /// non-null.
        /// </summary>
        private UserRecordB2B CreateUserRecord(bool is_passwd_unchanged, string expire_timestamp, LoginTypes loginType, bool is_third_login = false)
        {

            UserRecordB2B userRecordB2B = new UserRecordB2B(_accountText, _passwordText, false, is_third_login, is_passwd_unchanged, expire_timestamp)
            {
                YWLBTypes = _ywlbTypesSelectedValue,
                VerifyTypes = _verifyComboxSelectedItem.Text,
                AccountTypes = _accountComboxSelectedItem.Text
            };

            // A null branch ID becomes an empty string for YYBID, while deptid in the WeiTuo keeps
            // the raw value.
            userRecordB2B.YYBID = _branchComboxSelectedItem.BranchId == null ? string.Empty : _branchComboxSelectedItem.BranchId;
            userRecordB2B.HiddenAccout = _hiddenBoxChecked;
            userRecordB2B.RememberAccout = _rememberBoxChecked;
            userRecordB2B.EnableLevel2 = _gshqBoxChecked;
            userRecordB2B.Level2Username = _level2AccountText;
            userRecordB2B.Level2Password = _level2PasswordText;
            userRecordB2B.SSLEncryptionDefault = _sslDefaultChecked;
            userRecordB2B.AutoLoginPtjy = _autoLoginPtjy;

            // The WeiTuo keeps its own copy of the plain trade password. That is what the auth
            // center and StartTrade receive, so the later protection of SavedPassword does not
            // affect them.
            var weiTuo = new WeiTuo()
            {
                account = _accountText,
                trade_pwd = _passwordText,
                account_type = _accountComboxSelectedItem.Type,
                login_type = loginType,
                comm_type = _verifyComboxSelectedItem.Type,
                comm_pwd = _verifyControlTextValue,
                default_pincode = _sslDefaultChecked,
                ywlb = _ywlbTypesSelectedValue,
                deptid = _branchComboxSelectedItem.BranchId,
                deptname = _branchComboxSelectedItem.BranchName,
                login_ptjy = _autoLoginPtjy
            };
            userRecordB2B.WeiTuo = weiTuo;

            return userRecordB2B;
        }

        /// <summary>
        /// Installs the auth delegate and WeiTuo on the auth manager, then gets a token either
        /// through the guest path or with the typed credentials. It rejects a null token or any bad
        /// token part, strips IPv6 servers and stores the token in DataCenter.
        /// </summary>
        private async Task<bool> LoginAuthenticate(UserRecordB2B userRecord)
        {
            AuthCenterB2BManager.AuthCenterB2B.WeiTuo = userRecord.WeiTuo;
            AuthCenter.AuthAsync = AuthCenterB2BManager.AuthCenterB2B.AuthAsync;
            // Reset on each call so that only the guest path below turns it on. A guest attempt
            // does not carry the setting into a later regular login.
            AuthPassport.NeedFixPassportValueString = false;
            NetworkManager.Current.CreateProxyProvider();

            UserToken authToken = null;
            // The guest path is used only when no second quote login is requested and the
            // data-center configuration allows guest logins through the other auth route.
            if (userRecord.WeiTuo.login_type.Equals(LoginTypes.Guest) && !userRecord.EnableLevel2 && DataCenterConfig.IsGuestLoginB2C())
            {
                try
                {
                    var guestUser = await UserDataService.UserRecordHistory.GetGuestUser();
                    
                    if (guestUser.IsBad())
                    {
                        ShowMessageWindow("注册游客账户失败!");
                        return false;
                    }

                    AuthPassport.NeedFixPassportValueString = true;
                    authToken = await AuthCenter.AuthB2CAsync(guestUser.InputedUserName, guestUser.SavedPassword);
                }
                catch 
                {
                    ShowMessageWindow("游客账号暂时登录失败,请尝试其他方式");
                    return false;
                }
            }
            else
            {
                authToken = await AuthCenter.AuthAsync(userRecord.InputedUserName, userRecord.SavedPassword);
            }

            if (authToken == null)
            {
                ShowMessageWindow("认证中心连接失败");
                return false;
            }

            // Reports the first bad part in the order PublicKey, Info, Passport. If only Info is
            // bad with code 5, the dialog shows 5 and Info's message.
            if (authToken.PublicKey.IsBad || authToken.Info.IsBad || authToken.Passport.IsBad)
            {
                int errorCode = -100;
                string errorMsg = "未知错误";
                if (authToken.PublicKey.IsBad)
                {
                    errorCode = authToken.PublicKey.ErrorCode;
                    errorMsg = authToken.PublicKey.ErrorMessage;
                }
                else if (authToken.Info.IsBad)
                {
                    errorCode = authToken.Info.ErrorCode;
                    errorMsg = authToken.Info.ErrorMessage;
                }
                else if (authToken.Passport.IsBad)
                {
                    errorCode = authToken.Passport.ErrorCode;
                    errorMsg = authToken.Passport.ErrorMessage;
                }

                string errText = $"错误代码: {errorCode}, 错误信息: {errorMsg}";
                ShowMessageWindow(errText);
                return false;
            }

            FixPassport(authToken);

            DataCenter.Current.UserToken = authToken;

            return true;
        }

        /// <summary>
        /// Does nothing when the second login is off. Otherwise it authenticates the second account
        /// through the other auth route and attaches that passport to the main token's passport,
        /// which must therefore be an AuthPassportB2B.
        /// </summary>
        private async Task<bool> LoginLevel2Authenticate(UserRecordB2B userRecordB2B)
        {
            if (userRecordB2B.EnableLevel2)
            {
                UserToken token2 = await AuthCenter.AuthB2CAsync(userRecordB2B.Level2Username, userRecordB2B.Level2Password);
                if (token2 == null)
                {
                    ShowMessageWindow("行情账号认证中心连接失败");
                    return false;
                }

                if (token2.PublicKey.IsBad || token2.Info.IsBad || token2.Passport.IsBad)
                {
                    int errorCode = -100;
                    string errorMsg = "未知错误";
                    if (token2.PublicKey.IsBad)
                    {
                        errorCode = token2.PublicKey.ErrorCode;
                        errorMsg = token2.PublicKey.ErrorMessage;
                    }
                    else if (token2.Info.IsBad)
                    {
                        errorCode = token2.Info.ErrorCode;
                        errorMsg = token2.Info.ErrorMessage;
                    }
                    else if (token2.Passport.IsBad)
                    {
                        errorCode = token2.Passport.ErrorCode;
                        errorMsg = token2.Passport.ErrorMessage;
                    }

                    string errText = $"错误代码: {errorCode}, 错误信息: {errorMsg}";
                    ShowMessageWindow(errText);
                    return false;
                }

                (DataCenter.Current.UserToken.Passport as AuthPassportB2B).B2CPassport = token2.Passport;
            }

            return true;
        }

        /// <summary>
        /// Guests are never saved. If Remember is unchecked, the user's entry, keyed by name and
        /// business type, is removed from the history. Otherwise the record becomes the active user
        /// with its passwords protected or blanked, and the history file is rewritten.
        /// </summary>
        private void SaveUserConfig(UserRecordB2B userRecordB2B)
        {
            if (userRecordB2B.WeiTuo.login_type.Equals(LoginTypes.Guest))
            {
                return;
            }

            if (!_rememberBoxChecked)
            {
                (UserDataService.UserRecordHistory as UserRecordHistoryB2B).DeleteUser(userRecordB2B.InputedUserName, userRecordB2B.YWLBTypes);
                return;
            }

            if (!userRecordB2B.EnableLevel2)
            {
                userRecordB2B.Level2Username = string.Empty;
                userRecordB2B.Level2Password = string.Empty;
            }
            else
            {
                // Protects the value in place. The second login has already used the plain value
                // by now, so nothing later needs it.
                userRecordB2B.Level2Password = passwordProtector.Protect(userRecordB2B.Level2Password);
            }

            // A password that is not marked as saved is blanked so that it never reaches the
            // history file.
            if (!userRecordB2B.IsPasswordSaved)
            {
                userRecordB2B.SavedPassword = string.Empty;
            }
            else
            {
                userRecordB2B.SavedPassword = passwordProtector.Protect(userRecordB2B.SavedPassword);
            }

            UserDataService.UserRecordHistory.SetActiveUser(userRecordB2B);
            if (!UserDataService.UserRecordHistory.Save(UserDataService.UserHistoryPath))
            {
                Privotec.Core.Protocols.Logger.Error("保存用户信息失败", true);
            }
        }

        /// <summary>
        /// A trade-only login just closes the current main window, which is the login window, and
        /// reports success. Otherwise it starts the data center, loads the user config and
        /// analytics settings, loads the watch list, swaps in the main window and wires the quote
        /// view settings.
        /// </summary>
        private async Task<bool> LoginQuotes(LoginTypes loginType)
        {
            if (loginType.Equals(LoginTypes.OnlyWeituo))
            {
                var appLifetime = Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
                if (appLifetime.MainWindow != null) appLifetime.MainWindow.Close();

                return true;
            }

            bool success = await DataCenter.Current.TryStartAsync();
            if (!success)
            {
                ShowMessageWindow("服务连接失败");
                return false;
            }

            // 加载个人配置
            B2BProduct.Current.SpecialConfig();
            // Loads the personal config after SpecialConfig, and before the quote view settings
            // and the timer registration near the end read from it.
            MainController.UserConfig.Load(System.Reflection.Assembly.GetExecutingAssembly(), false);

            // CBAS配置
            CbasData.IsCbasEnabled = false;
            CbasData.IsSendRightNow = false;
            CbasData.Mark = "privotec_linux";
            CbasData.QsId = "8012";
            CbasData.ThemeType = () => "DefaultDark";
            // Evaluated each time it is called. It gives whole seconds since the Unix epoch from
            // the server clock, so a server time of 1970-01-01 00:01:00 yields 60.
            CbasData.OpTime = () => (long)(DataCenter.Current.ServerTimeV2 - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds;
            CbasData.OsVersion = ApplicationHelpers.GetOSVersionName();
            CbasData.SoftwareVersion = ApplicationHelpers.GetExeVersion();
            CbasData.UserId = ApplicationHelpers.GetUserID();
            // Forwards each analytics push to DataCenter with the caller's async flag.
            CbasData.OnPushCbas += async (t, isAsync) => await DataCenter.Current.PushCbas(t, isAsync);
            // Each rule maps a status path to a fixed value that the handler returns whenever that
            // status is queried.
            CbasData.StatusFuncRules.AddRange(new List<GlobalStatus>
            {
                new GlobalStatus
                {
                    StatusNameList = new List<string>{"K线指标栏","MA"},
                    Func = () => "打开"
                },
                new GlobalStatus
                {
                    StatusNameList = new List<string>{"K线指标栏","MACD"},
                    Func = () => "关闭"
                },
            });

            // 加载自选股
            var info = DataCenter.Current.UserToken.Info;
            // Built from the logged-in account and the product's default stock list. Its two B2B
            // methods then replace the UserCenter watch-list delegates used below.
            WatchListDataCenter = new WatchListDataCenter(info.Account, B2BProduct.Current.DefaultSelfStock);
            UserCenter.QuerySelfStockStampAsync = WatchListDataCenter.QuerySelfStockStampAsyncB2B;
            UserCenter.UploadSelfStockAsync = WatchListDataCenter.UploadSelfStockAsyncB2B;
            // The returned stamp seeds the controller's watch-list version and securities before
            // the main window's views use them.
            var stamp = await UserCenter.QuerySelfStockStampAsync(info.Account, info.InputPassword, 0);
            MainController.Instance.SelfStockVersion = (long)stamp.VersionNumber;
            MainController.Instance.WatchSecurityList = stamp.Securities; 

            //启动主页
            var mainWindow = new MainWindow();
            mainWindow.Icon = App.WindowIcon;
            (Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime).MainWindow = mainWindow;
            mainWindow.Show();

            // Finds the login window by its view interface rather than through MainWindow, because
            // MainWindow now points to the new window.
            var loginWindow = (Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)
                                  .Windows.First(w => w is ILoginWindowView);
            if (loginWindow != null) loginWindow.Close();

            DataCenter.Current.MarketInitial += Privotec.Sdk.MarketInitialService.Instance.MarketInitialHandler;

            MainController.Instance.MainViewModel.QuoteViewModel.TradingKLineIndicators = MainController.IndicatorConfigs;
            MainController.Instance.MainViewModel.QuoteViewModel.QuoteDetailHandicapStatus = MainController.HandicapStatusConfig;
            MainController.Instance.MainViewModel.QuoteViewModel.KLineRightConfig = MainController.UserConfig.KLineRightConfig;

            GlobalTimers.Instance.Registry(MainController.UserConfig, 10);
            return true;
        }

        /// <summary>
        /// Guests get no trade module. For other users it starts the trade module through the
        /// locator-registered command, with a flag that says whether this is a trade-only login.
        /// </summary>
        private void StartTrade(UserRecordB2B userRecordB2B)
        {
            if (!userRecordB2B.WeiTuo.login_type.Equals(LoginTypes.Guest))
            {
                var w = userRecordB2B.WeiTuo;
                AvaloniaLocator.Current.GetService<ITradeB2BCommand>().CallLoginRegularXiadan(B2BProduct.Current.DefaultXiaDanModulePath, userRecordB2B.WeiTuo.login_type.Equals(LoginTypes.OnlyWeituo), w);
            }
        }

        /// <summary>
        /// A first login creates the ini file before the session monitor starts.
        /// </summary>
        private async Task LoginComplated()
        {
            if(B2BProduct.Current.IsFirstLoginIn)
            {
                await B2BProduct.Current.CreateIniFile();
            }

            await DataCenter.Current.StartSessionMonitor();
        }

        private void CloseHandle()
        {
        }

        /// <summary>
        /// Looks up the history record for the given name and does nothing if there is none. Values
        /// are set through the properties so the bound controls update.
        /// </summary>
        private void UpdateUserHistory(string userName)
        {
            var userHistory = UserDataService.UserRecordHistory as UserRecordHistoryB2B;
            var accountRecord = userHistory.FindUserHistoryRecord(userName) as UserRecordB2B;

            if (accountRecord == null) return;

            RememberBoxChecked = accountRecord.RememberAccout;
            Level2AccountText = accountRecord.Level2Username;
            // 未能解除保护的是旧版历史记录中只经Base64编码的密码
            try { Level2PasswordText = passwordProtector.Unprotect(accountRecord.Level2Password); }
            catch (System.Security.Cryptography.CryptographicException) { Level2PasswordText = Utility.DecryptFromBase64(accountRecord.Level2Password); }
            // The second-password fallback above means a record from the older format still fills
            // in the field instead of throwing.
            HiddenBoxChecked = accountRecord.HiddenAccout;
            GSHQBoxChecked = accountRecord.EnableLevel2;

            YWLBTypesSelectedValue = accountRecord.YWLBTypes;

            if (accountItemList != null)
            {
                // Matches by display text. If a saved text is no longer in the list,
                // FirstOrDefault leaves the selection null.
                AccountComboxSelectedItem = accountItemList.FirstOrDefault(item => item.Text == accountRecord.AccountTypes);
            }

            if (verifyItemList != null)
            {
                VerifyComboxSelectedItem = verifyItemList.FirstOrDefault(item => item.Text == accountRecord.VerifyTypes);
            }
        }

        /// <summary>
        /// Builds and shows the dialog on the UI thread, but only while the login window is
        /// MainWindow. Callers do not await it, so the login step returns false without waiting for
        /// the user.
        /// </summary>
        private async Task ShowMessageWindow(string message)
        {
            try
            {
                await Dispatcher.UIThread.InvokeAsync(() =>
                {
                    var appLifetime = Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;

                    if (appLifetime.MainWindow is ILoginWindowView)
                    {
                        var loginMessageWindow = new LoginMessageWindow(windowCloseIfUnexpected: false);

                        // Clears the typed code when the dialog hides, so the user has to enter a
                        // fresh code after an error.
                        loginMessageWindow.OnHideHandle += () =>
                        {
                            ResetVerityNumber();
                        };

                        loginMessageWindow.UpdateMessage(message);
                        loginMessageWindow.ShowDialog(appLifetime.MainWindow);
                    }
                }, DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                // Failures while building the dialog are logged instead of being passed to the
                // login flow.
                Privotec.Core.Protocols.Logger.Error($"显示提示框异常:{ex.Message}", true);
            }
        }

        private void ProgressComplate()
        {
            UpdateProgressValue(100);
        }

        private void ProgressReset()
        {
            UpdateProgressValue(0);
        }

        private void SetProgressStep(int percentage)
        {
            UpdateProgressValue(percentage);
        }

        /// <summary>
        /// Posts the change at Send priority and does not wait for it. Values above 100 clamp, so
        /// 120 becomes 100, while values under 0 pass through unchanged.
        /// </summary>
        private void UpdateProgressValue(double value)
        {
            Dispatcher.UIThread.InvokeAsync(() =>
            {
                var newValue = value > 100 ? 100 : value;

                ProgressValue = newValue;
            }, DispatcherPriority.Send);
        }

        /// <summary>
        /// Switches between null and empty so the value always changes and RaiseAndSetIfChanged
        /// notifies the view. An empty box becomes null, and a null one becomes empty.
        /// </summary>
        private void ResetVerityNumber()
        {
            Dispatcher.UIThread.InvokeAsync(() =>
            {
                if (VerifyControlTextValue != null)
                {
                    VerifyControlTextValue = null;
                }
                else
                {
                    VerifyControlTextValue = string.Empty;
                }
            }, DispatcherPriority.Normal);
        }

        /// <summary>
        /// Drops IPv6 servers from both server lists. A host that is not an IP literal makes Parse
        /// throw, and then the warning is logged, V3 is not filtered and login goes on.
        /// </summary>
        private static void FixPassport(UserToken token)
        {
            try
            {
                token.Passport.ServerGroupsV2.RemoveAll(item => IPAddress.Parse(item.HostOrIp).AddressFamily == AddressFamily.InterNetworkV6);
                token.Passport.ServerGroupsV3.RemoveAll(item => IPAddress.Parse(item.HostOrIp).AddressFamily == AddressFamily.InterNetworkV6);
            }
            catch(Exception ex) 
            {
                Privotec.Core.Protocols.Logger.Warning("Remove IPV6 Error: " + ex.Message, true);
            }
        }
    }
}
