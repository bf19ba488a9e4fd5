/*
 * Backs the login window: it holds the bound login fields, refills them from saved user history,
 * and runs a staged login when one of the three login commands fires. LoginCore checks the input
 * and builds a UserRecordB2B. It then authenticates on a pool thread, with an optional second B2C
 * account, and registers the trade site and logs into trade or hands the account to
 * FlutterTradeService. After that it starts quotes and swaps in the main window, and finally saves
 * history and fires post-login requests. DataCenter.Current.UserToken, written by authentication,
 * is the shared state that later steps read. The trade steps rely on the result that
 * BlazerTradeInitialize stores during Initialize, so Initialize must run before any login.
 */
using Avalonia.Media;
using DrabeTia.B2B.Common;
using DrabeTia.B2BApp.B2BCore;
using DrabeTia.Page.Controller;
using DrabeTia.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reflection;
using ReactiveUI;
using Avalonia.Media.Imaging;
using Base;

using ZenveFen.NET.SDK;
using Avalonia;
using Privotec.Core;
using Privotec.Core.Auth;
using Privotec.Core.Auth.V1;
using Privotec.Sdk;
using Avalonia.Controls.ApplicationLifetimes;
using DNSResolve;
using Google.Protobuf;
using Privotec.SelfStock.Domain;
using DrabeTia.Glue;
using Privotec.Core.Protocols;
using Privotec.Core.Common;
using Avalonia.Threading;
using DrabeTia.Page.ViewModels;
using System.Threading.Tasks;
using System.Threading;
using System.Text.RegularExpressions;
using System.IO;
using Privotec.Cbas;
using Privotec.SelfStock;
using DrabeTia.Page.Views;
using AppPath = DrabeTia.Util.AppPath;
using Microsoft.AspNetCore.DataProtection;

namespace DrabeTia.B2BApp.B2BBase
{
    /// <summary>
    /// Besides the bindings, the view model keeps two pieces of private state across a login:
    /// loginLocker (0 when idle, 1 while a login runs) and the stored trade-initialization result.
    /// Saved trade and second-level passwords pass through a data protector whose purpose chain is
    /// "DrabeTia"/"UserHistory".
    /// </summary>
    public class LoginWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Shown when authentication returns no token at all. It is a settable property, so a
        /// caller can replace the text.
        /// </summary>
        public string AuthCenterConnectedFaild { get; set; } = "认证中心连接失败";
        /// <summary> 登陆 Locker </summary>
        private int loginLocker = 0;
        /// <summary> 历史记录中交易密码和二级密码的保护 </summary>
        private static readonly IDataProtector passwordProtector = DataProtectionProvider.Create("DrabeTia").CreateProtector("UserHistory");

        /// <summary>
        /// Defaults to Putong, which StartBlazerTrade maps to ServerGeneral.
        /// </summary>
        private YWLBTypes _ywlbTypesSelectedValue = YWLBTypes.Putong;

        /// <summary>
        /// 账号Item集
        /// </summary>
        private readonly IEnumerable<AccountItem> accountItemList;

        /// <summary>
        /// 验证集
        /// </summary>
        private readonly IEnumerable<VerifyItem> verifyItemList;
        /// <summary>
        /// 交易是否初始化成功
        /// </summary>
        private bool _isBlazerTradeInitializeSuccess = false;

        /// <summary>
        /// 交易初始化错误信息
        /// </summary>
        private string _blazerTradeInitializeError;


        /// <summary>
        /// Only wires the commands. History, images and trade initialization run only through the
        /// two-argument constructor, which chains here first.
        /// </summary>
        public LoginWindowViewModel()
        {
            // ReactiveCommand.Create wraps a synchronous delegate, so the command finishes as soon
            // as the Task is returned. Overlapping logins are held off by loginLocker, not by the
            // command.
            this.LoginGuestCommand = ReactiveCommand.Create(() => this.LoginGuest());
            this.LoginHQAndWeituoCommand = ReactiveCommand.Create(() => this.LoginHQAndWeituo());
            // Bound to LoginTypes.ChostCzd. That type skips authentication, quotes and history
            // saving further down.
            this.LoginOnlyWeituoCommand = ReactiveCommand.Create(() => this.LoginOnlyWeituo());
            this.ClosedCommand = ReactiveCommand.Create(CloseHandle);
            // Hands off to the browser service held by BlazerService.Instance.
            this.OpenSLLManagerCommand = ReactiveCommand.Create(OpenSLLManagerHandle);
        }

        public LoginWindowViewModel(IEnumerable<AccountItem> accountItems, IEnumerable<VerifyItem> verifyItems) : this()
        {
            // The item lists are assigned before Initialize because InitUserHistory calls
            // UpdateUserHistory, which uses them to reselect the saved account and verify types.
            this.accountItemList = accountItems;
            this.verifyItemList = verifyItems;

            // 设置初始化参数
            this.Initialize();
        }


        #region UI绑定区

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
        /// 业务类型选中的Item
        /// </summary>
        public YWLBTypes YWLBTypesSelectedValue
        {
            get { return _ywlbTypesSelectedValue; }
            // The refresh below runs on every set, even when the value is unchanged, so
            // reassigning the same type still rebuilds the account drop-down.
            set
            {
                this.RaiseAndSetIfChanged(ref _ywlbTypesSelectedValue, value);
                if (Privotec.Sdk.UserDataService.UserRecordHistory is UserRecordHistoryB2B historyB2B)
                {
                    // Only UserRecordB2B entries of the selected business type survive the filter.
                    // For example, with records a(Putong), b(Xinyong), c(Putong), selecting Putong
                    // yields ["a", "c"].
                    AccountTextList = historyB2B.Where(item => (item as UserRecordB2B)?.YWLBTypes == YWLBTypesSelectedValue).Select(item => item.InputedUserName).ToList();
                }
            }
        }

        /// <summary>
        /// 账号类型选中的选项
        /// </summary>
        private AccountItem _accountComboxSelectedItem;
        public AccountItem AccountComboxSelectedItem
        {
            get { return _accountComboxSelectedItem; }
            set
            {
                this.RaiseAndSetIfChanged(ref _accountComboxSelectedItem, value);
            }
        }

        private LoginPtjy _autoLoginPtjy = LoginPtjy.None;
        /// <summary>
        /// 普通券商，自动登录添加e6+
        /// </summary>
        public LoginPtjy AutoLoginPtjy
        {
            get { return _autoLoginPtjy; }
            set { this.RaiseAndSetIfChanged(ref _autoLoginPtjy, value); }
        }

        /// <summary>
        /// 营业部Combox选中的选项
        /// </summary>
        private BranchInfo _branchComboxSelectedItem;
        public BranchInfo BranchComboxSelectedItem
        {
            get { return _branchComboxSelectedItem; }
            set
            {
                this.RaiseAndSetIfChanged(ref _branchComboxSelectedItem, value);
            }
        }


        /// <summary>
        /// 用户账号框文本值
        /// </summary>
        private string _accountText;
        public string AccountText
        {
            get { return _accountText; }
            set
            {
                // The history lookup fires only when the text really changes, so typing a known
                // user name restores that user's saved options.
                if (this.RaiseAndSetIfChanged(ref _accountText, value))
                {
                    this.AccountTextSelectedChanged();
                }
            }
        }

        private List<string> _accountTextList;
        public List<string> AccountTextList
        {
            get { return _accountTextList; }
            set { this.RaiseAndSetIfChanged(ref _accountTextList, value); }
        }

        /// <summary>
        /// 用户账号密码值
        /// </summary>
        private string _passwordText;
        public string PasswordText
        {
            get { return _passwordText; }
            set { this.RaiseAndSetIfChanged(ref _passwordText, value); }
        }

        /// <summary>
        /// 二级账号
        /// </summary>
        private string _level2AccountText = string.Empty;
        public string Level2AccountText
        {
            get { return _level2AccountText; }
            set { this.RaiseAndSetIfChanged(ref _level2AccountText, value); }
        }

        /// <summary>
        /// 二级账号密码值
        /// </summary>
        private string _level2PasswordText = string.Empty;
        public string Level2PasswordText
        {
            get { return _level2PasswordText; }
            set { this.RaiseAndSetIfChanged(ref _level2PasswordText, value); }
        }

        /// <summary>
        /// 验证方式选中的选项
        /// </summary>
        private VerifyItem _verifyComboxSelectedItem;
        public VerifyItem VerifyComboxSelectedItem
        {
            get { return _verifyComboxSelectedItem; }
            set { this.RaiseAndSetIfChanged(ref _verifyComboxSelectedItem, value); }
        }

        /// <summary>
        /// 验证框文本值
        /// </summary>
        private string _verifyControlTextValue;
        /// <summary>
        /// Holds the local verification code or the certificate password, depending on the selected
        /// verify type. CreateUserRecord also copies it into WeiTuo.comm_pwd.
        /// </summary>
        public string VerifyControlTextValue
        {
            get { return _verifyControlTextValue; }
            set { this.RaiseAndSetIfChanged(ref _verifyControlTextValue, value); }
        }

        /// <summary>
        /// 验证码Control的文本参数（不含空格）
        /// </summary>
        private string _targetVerifyTextValue;
        /// <summary>
        /// The expected local code. CheckedInformation compares it with the typed text after both
        /// are trimmed.
        /// </summary>
        public string TargetVerifyTextValue
        {
            get { return _targetVerifyTextValue; }
            set { this.RaiseAndSetIfChanged(ref _targetVerifyTextValue, value); }
        }

        /// <summary>
        /// While true, the certificate-password format checks are skipped and StartBlazerTrade
        /// sends an empty pin code.
        /// </summary>
        private bool _sslDefaultChecked = true;
        /// <summary> 是否默认密码框 </summary>
        public bool SSLDefaultChecked
        {
            get { return _sslDefaultChecked; }
            set { this.RaiseAndSetIfChanged(ref _sslDefaultChecked, value); }
        }
        /// <summary>
        /// 隐藏账号Checkbox选中状态
        /// </summary>
        private bool _hiddenBoxChecked = false;
        /// <summary>
        /// Copied into the record as HiddenAccout and restored from it.
        /// </summary>
        public bool HiddenBoxChecked
        {
            get { return _hiddenBoxChecked; }
            set { this.RaiseAndSetIfChanged(ref _hiddenBoxChecked, value); }
        }

        /// <summary>
        /// 隐藏账号Checkbox选中状态
        /// </summary>
        private bool _rememberBoxChecked = false;
        /// <summary>
        /// Decides in SaveUserConfig whether the user's record is stored with protected passwords
        /// or deleted from history.
        /// </summary>
        public bool RememberBoxChecked
        {
            get { return _rememberBoxChecked; }
            set { this.RaiseAndSetIfChanged(ref _rememberBoxChecked, value); }
        }

        /// <summary>
        /// 港交所Checkbox选中状态
        /// </summary>
        private bool _gshqBoxChecked = false;
        /// <summary>
        /// Copied to EnableLevel2, which turns on the second B2C authentication and the saving of
        /// the second-level password.
        /// </summary>
        public bool GSHQBoxChecked
        {
            get { return _gshqBoxChecked; }
            set { this.RaiseAndSetIfChanged(ref _gshqBoxChecked, value); }
        }

        /// <summary>
        /// 登陆进度Value
        /// </summary>
        private double _progressValue = 0;
        /// <summary>
        /// Driven only through UpdateProgressValue. LoginCore uses steps 0, 10, 40 and 70, and
        /// LoginQuotes sets 100.
        /// </summary>
        public double ProgressValue
        {
            get { return _progressValue; }
            set { this.RaiseAndSetIfChanged(ref _progressValue, value); }
        }

        private WatchListDataCenter WatchListDataCenter { get; set; }
        #endregion

        #region 命令绑定区

        /// <summary> 游客登陆 </summary>
        public ReactiveCommand<Unit, Task> LoginGuestCommand { get; private set; }

        /// <summary> 港交所登陆 </summary>
        public ReactiveCommand<Unit, Task> LoginHQAndWeituoCommand { get; private set; }

        /// <summary> 普通登陆 </summary>
        public ReactiveCommand<Unit, Task> LoginOnlyWeituoCommand { get; private set; }

        /// <summary>
        /// Bound to CloseHandle, which has an empty body.
        /// </summary>
        public ReactiveCommand<Unit, Unit> ClosedCommand { get; set; }

        public ReactiveCommand<Unit, Unit> OpenSLLManagerCommand { get; set; }

        #endregion

        #region 变量和初始化操作

        /// <summary>
        /// History is read first so the saved account and options are in place before the images
        /// load.
        /// </summary>
        public void Initialize()
        {
            // 读取用户历史数据
            this.InitUserHistory();
            // The images and the name are written to their backing fields, so no change
            // notification is raised. When this runs from the two-argument constructor, no view is
            // bound yet.
            this._applicationImageSrouce = new Bitmap(System.IO.Path.Combine(B2BProduct.Current.B2BResourcesPath, "Privotec.App.ico"));
            this._applicationName = B2BProduct.Current.ProductName;
            this._logoImageSource = new Bitmap(System.IO.Path.Combine(B2BProduct.Current.B2BResourcesPath, "B2BLogin.png"));
            //初始化顺初始化交易，否则会报错。
            this.BlazerTradeInitialize();

        }

        /// <summary>
        /// The loaded history becomes the process-wide UserDataService.UserRecordHistory. Other
        /// steps read it from there: the guest login, SaveUserConfig and the account list.
        /// </summary>
        public void InitUserHistory()
        {
            var userRecordHistory = new UserRecordHistoryB2B();
            userRecordHistory.Load(Privotec.Sdk.UserDataService.UserHistoryPath);
            Privotec.Sdk.UserDataService.UserRecordHistory = userRecordHistory;

            //初始化当前用户信息
            if (userRecordHistory.LastOrDefault() is UserRecordB2B userRecordB2B)
            {
                // The last record counts as the current user. Writing the field skips the
                // AccountText setter, so the history update below runs exactly once. It uses the
                // record's own business type, which also fills AccountTextList for that type.
                this._accountText = userRecordB2B.InputedUserName;
                this.UpdateUserHistory(this._accountText, userRecordB2B.YWLBTypes);
            }
        }
        #endregion

        #region 核心方法区

        /// <summary>
        /// 游客登陆
        /// </summary>
        private async Task LoginGuest()
        {
            // Both fields are set without their setters, so no history lookup runs and the bound
            // text boxes are not notified.
            this._accountText = "guest";
            this._passwordText = "guest";
            // The account and verify combo selections still have to be set, because
            // CheckedInformation reads their Type before any guest-specific handling.
            await this.LoginCore(LoginTypes.GuestUser);
        }

        /// <summary>
        /// 港交所登陆
        /// </summary>
        private async Task LoginOnlyWeituo()
        {
            // ChostCzd skips authentication in AuthCore. In LoginQuotes it only closes the current
            // main window, and in LoginCore it skips SaveUserConfig and LoginComplated.
            await this.LoginCore(LoginTypes.ChostCzd);
        }

        /// <summary>
        /// 港交所登陆
        /// </summary>
        public async Task LoginHQAndWeituo()
        {
            await this.LoginCore(LoginTypes.UserCzd);
        }

        /// <summary>
        /// Called only from the AccountText setter. It looks the typed name up under the currently
        /// selected business type.
        /// </summary>
        private void AccountTextSelectedChanged()
        {
            this.UpdateUserHistory(this._accountText, this.YWLBTypesSelectedValue);
        }
        #endregion

        #region 命令处理器

        /// <summary> 关闭当前界面 </summary>
        private void CloseHandle()
        {
        }

        private void OpenSLLManagerHandle()
        {
            // The call goes to BlazerService.Instance.BrowserService.
            BlazerService.Instance.BrowserService.OpenSSLManager();
        }

        /// <summary>
        /// The steps run in a fixed order: check input, build the record, authenticate, handle
        /// trade, start quotes, then save and finish. Each failing step resets the progress bar,
        /// frees loginLocker and returns.
        /// </summary>
        private async Task LoginCore(LoginTypes loginType)
        {
            #region 界面输入信息校验
            // Invalid input returns before the lock is touched, so nothing has to be released
            // here.
            if (!CheckedInformation(loginType)) { return; }
            #endregion
            //重置
            this.ProgressReset();
            // Exchange returns the previous value, so any caller that finds 1 returns at once.
            // Every exit path below sets the value back to 0, including the rethrow in the catch.
            if (Interlocked.Exchange(ref loginLocker, 1) != 0) { return; }

            UserRecordB2B userRecordB2B;
            try
            {
            userRecordB2B = CreateUserRecord(false, string.Empty, loginType);
            if (userRecordB2B == null)
            {
                Interlocked.Exchange(ref loginLocker, 0);
                return;
            }

            this.SetProgressStep(10);
            // AuthCore stores the token in DataCenter.Current.UserToken. The trade and quote steps
            // that follow read that token.
            if (!await AuthCore(loginType, userRecordB2B))
            {
                this.ProgressReset();
                Interlocked.Exchange(ref loginLocker, 0);
                return;
            }

            //W档暂时不需要进行交易初始化
            if (B2BProduct.Current.SwitchConfigMap[Functions.Enable_BlazerTrade])
            {
                // When the trade switch is on, this decides whether the login may go on to quotes.
                bool bre = false;
                //游客登录不需要通行证
                if (loginType == LoginTypes.GuestUser)
                {
                    // 游客不登录交易：交易初始化或站点失败只提示
                    bre = this.SetBlazerTradeInfo() || DataCenter.Current.UserToken.AuthPassport is AuthPassportB2B;
                }
                else
                {
                    // For a non-guest login, a failed site registration or a failed trade login
                    // stops the whole login.
                    bre = await this.StartBlazerTrade();
                }
                if (!bre)
                {
                    this.ProgressReset();
                    Interlocked.Exchange(ref loginLocker, 0);
                    return;
                }
            }

            if (!await this.LoginQuotes(loginType))
            {
                // 登录行情失败
                this.ProgressReset();
                Interlocked.Exchange(ref loginLocker, 0);
                return;
            }

            // WD微创暂时不需要端内下单
            if (!B2BProduct.Current.SwitchConfigMap[Functions.Enable_BlazerTrade])
            {
                // Used only when the in-app trade is off: the account is handed to
                // FlutterTradeService instead, and guests are skipped inside StartTrade.
                this.StartTrade(userRecordB2B);
            }



            // 释放锁
            Interlocked.Exchange(ref loginLocker, 0);
            }
            catch
            {
                // The lock is freed before rethrowing, so a failed attempt does not block later
                // logins.
                Interlocked.Exchange(ref loginLocker, 0);
                throw;
            }

            //港交所登陆不保存密码
            if (loginType != LoginTypes.ChostCzd)
            {
                // Runs after the lock is released, so the history save and the post-login requests
                // do not hold loginLocker.
                this.SaveUserConfig(userRecordB2B);
                await this.LoginComplated();
            }
        }


        /// <summary> 登陆授权 </summary>
        private async Task<bool> AuthCore(LoginTypes loginType, UserRecordB2B userRecordB2B)
        {
            // The authentication calls run on a pool thread. SetProgressStep marshals to the UI
            // thread, so calling it from here is fine.
            return await Task.Run(async () =>
            {
                // ChostCzd logins return true without contacting the authentication center.
                if (loginType != LoginTypes.ChostCzd)
                {
                    if (!await this.LoginAuthenticate(userRecordB2B)) { return false; }

                    this.SetProgressStep(40);
                    // Runs only after the primary passport succeeded, because the second-level
                    // step attaches its passport to that token.
                    if (!await this.LoginLevel2Authenticate(userRecordB2B)) { return false; }
                    this.SetProgressStep(70);
                }
                return true;
            });

        }

        /// <summary>
        /// The checks run in a fixed order and stop at the first failure: account and password,
        /// account type, verify type, local code, then certificate-password format. Each failure
        /// shows one message and returns false.
        /// </summary>
        private bool CheckedInformation(LoginTypes loginType)
        {
            // 校验账号、密码
            if (string.IsNullOrWhiteSpace(this._accountText) || string.IsNullOrWhiteSpace(this._passwordText))
            {
                Privotec.Core.Protocols.Logger.Error("请输入用户名和密码");
                this.ShowMessageWindow("请输入用户名和密码");
                return false;
            }

            // Unknow stands for no choice made in the combo box.
            if (this._accountComboxSelectedItem.Type == AccountType.Unknow)
            {
                this.ShowMessageWindow("请选择账号类型！");
                return false;

            }

            if (this._verifyComboxSelectedItem.Type == VerifyType.Unknow)
            {
                this.ShowMessageWindow("请选择验证方式！");
                return false;
            }

            var verifyControlTextValue = this._verifyControlTextValue?.Trim();
            var targetVerifyTextValue = this._targetVerifyTextValue?.Trim();

            // Only a local verification code is compared, and guests skip it. Both sides are
            // trimmed first, so " ab12 " matches "ab12".
            if (this._verifyComboxSelectedItem.Type.Equals(VerifyType.LocalAuthCode) &&
                !loginType.Equals(LoginTypes.GuestUser) &&
                verifyControlTextValue != targetVerifyTextValue)
            {
                Privotec.Core.Protocols.Logger.Error("请正确输入验证码！");
                this.ShowMessageWindow("请正确输入验证码！");
                return false;
            }


            // Format rules apply only to a user-entered certificate password, that is, SSL
            // verification, default unchecked and not a guest.
            if (!this._sslDefaultChecked)
            {
                if (this._verifyComboxSelectedItem.Type.Equals(VerifyType.SSLEncryption) && !loginType.Equals(LoginTypes.GuestUser))
                {
                    // The length must be 6 to 10 characters: "abc12" (5) fails here, and "abc123"
                    // passes.
                    if (verifyControlTextValue == null || verifyControlTextValue.Length < 6 || verifyControlTextValue.Length > 10)
                    {
                        this.ShowMessageWindow("请输入6至10位证书密码，只允许输入0-9，a-z，A-Z!");
                        return false;
                    }
                    // Only ASCII letters and digits are allowed, so "abc_123" fails here even
                    // though its length is valid.
                    if (!Regex.IsMatch(verifyControlTextValue, "^[0-9a-zA-Z]+$"))
                    {
                        this.ShowMessageWindow("请输入6至10位证书密码，只允许输入0-9，a-z，A-Z!");
                        return false;
                    }
                }

			}
			return true;
        }

        /// 新建用户记录
        private UserRecordB2B CreateUserRecord(bool is_passwd_unchanged, string expire_timestamp, LoginTypes loginType, bool is_third_login = false)
        {
            // The record always starts with is_passwd_unchanged false and an empty expiry
            // timestamp. The constructor receives the plain typed password.
            var userRecord = new UserRecordB2B(this._accountText, this._passwordText, false, is_third_login, is_passwd_unchanged, expire_timestamp)
            {
                YWLBTypes = this._ywlbTypesSelectedValue,
                VerifyTypes = this._verifyComboxSelectedItem.Type,
                AccountTypes = this._accountComboxSelectedItem.Type,
                YYBID = this._branchComboxSelectedItem.BranchId == null ? string.Empty : this._branchComboxSelectedItem.BranchId,
                HiddenAccout = this._hiddenBoxChecked,
                RememberAccout = this._rememberBoxChecked,
                EnableLevel2 = this._gshqBoxChecked,
                Level2Username = this._level2AccountText,
                Level2Password = this._level2PasswordText,

            };

            // SSLEncryptionDefault is stored only for SSL verification. Other types keep the
            // record's own default.
            if (this._verifyComboxSelectedItem.Type == VerifyType.SSLEncryption)
            {
                userRecord.SSLEncryptionDefault = this._sslDefaultChecked;
            }
            userRecord.AutoLoginPtjy = this._autoLoginPtjy;
            // WeiTuo carries the raw login inputs: trade password, verify text and branch. It is
            // passed to authentication, to the external trade module and to the daily-activity
            // report. Unlike YYBID, deptid takes BranchId as it is, even when it is null.
            var weiTuo = new WeiTuo()
            {
                account = this._accountText,
                trade_pwd = this._passwordText,
                account_type = this._accountComboxSelectedItem.Type,
                login_type = loginType,
                comm_type = this._verifyComboxSelectedItem.Type,
                comm_pwd = this._verifyControlTextValue,
                default_pincode = this._sslDefaultChecked,
                ywlb = this._ywlbTypesSelectedValue,
                deptid = this._branchComboxSelectedItem.BranchId,
                deptname = this._branchComboxSelectedItem.BranchName,
                login_ptjy = this._autoLoginPtjy,
            };

            //建立用户记录当前登录对象
            userRecord.WeiTuo = weiTuo;
            return userRecord;

        }


        /// <summary> 登陆身份认证 </summary>
        private async Task<bool> LoginAuthenticate(UserRecordB2B userRecord)
        {
            //设置数量推送对接信息
            AuthCenterB2BManager.AuthCenterB2B.WeiTuo = userRecord.WeiTuo;
            // Routes AuthCenter.AuthAsync to the B2B center, which has just received this login's
            // WeiTuo.
            AuthCenter.AuthAsync = AuthCenterB2BManager.AuthCenterB2B.AuthAsync;
            // Reset to false on every attempt. Only the guest B2C path below switches it to true,
            // so a previous guest login does not carry the flag over.
            AuthPassportV1.NeedFixPassportValueString = false;
            NetworkManager.Current.CreateProxyProvider();
            //判断是否游客，并根据游客userRecord中存的账户信息(userinfo)查找对应券商相关登录信息
            AuthTokenV1 authToken = null;
            // Guests authenticate against B2C with a history-provided guest account only when
            // level 2 is off and DataCenterConfig.IsGuestLoginB2C() allows it. Otherwise they take
            // the normal path with "guest"/"guest".
            if (userRecord.WeiTuo.login_type.Equals(LoginTypes.GuestUser) && !userRecord.EnableLevel2 && DataCenterConfig.IsGuestLoginB2C())
            {
                try
                {
                    var guestUserData = await Privotec.Sdk.UserDataService.UserRecordHistory.GetGuestUser();
                    // A bad guest record, or any exception in this branch, ends the login with a
                    // message instead of falling back to the normal path.
                    if (guestUserData.IsBad())
                    {
                        this.ShowMessageWindow("注册游客账户失败!");
                        return false;
                    }
                    AuthPassportV1.NeedFixPassportValueString = true;
                    authToken = await AuthCenter.AuthB2CAsync(new AuthLoginTokenV1
                    {
                        Account = guestUserData.InputedUserName,
                        AccountToken = guestUserData.SavedPassword
                    });
                }
                catch
                {
                    this.ShowMessageWindow("游客账号暂时登录失败,请尝试其他方式");
                    return false;
                }
            }
            else
            {
                // Uses SavedPassword of the freshly built record, which has not been protected yet
                // at this point.
                AuthLoginTokenV1 login = new AuthLoginTokenV1
                {
                    Account = userRecord.InputedUserName,
                    AccountToken = userRecord.SavedPassword
                };
                //通行证返回基础信息
                authToken = await AuthCenter.AuthAsync.Invoke(login);
            }

            if (authToken == null)
            {
                this.ShowMessageWindow(AuthCenterConnectedFaild);
                return false;
            }

            // The first bad part is reported, checked in the order public key, info, passport. For
            // example, if Info is bad with code 7 and message "x", the text is "错误代码: 7, 错误信息: x".
            if (authToken.AuthPublicKey.IsBad || authToken.Info.IsBad || authToken.AuthPassport.IsBad)
            {
                var code = -100;
                var message = "未知错误";
                if (authToken.AuthPublicKey.IsBad)
                {
                    code = authToken.AuthPublicKey.ErrorCode;
                    message = authToken.AuthPublicKey.ErrorMessage;
                }
                else if (authToken.Info.IsBad)
                {
                    code = authToken.Info.ErrorCode;
                    message = authToken.Info.ErrorMessage;
                }
                else if (authToken.AuthPassport.IsBad)
                {
                    code = authToken.AuthPassport.ErrorCode;
                    message = authToken.AuthPassport.ErrorMessage;
                }

                //暂时返回这种格式消息内容
                string msg = "错误代码: " + code.ToString() + ", 错误信息: " + message;
                this.ShowMessageWindow(msg);
                return false;
            }
            //全局设置AuthToken，鉴权核心
            DataCenter.Current.UserToken = authToken;
            // Only a fully good token is published. From here on, the trade, quote and level-2
            // steps read DataCenter.Current.UserToken.
            return true;
        }

        /// <summary>
        /// 登陆二级认证
        /// </summary>
        /// <param name="userRecordB2B"></param>
        private async Task<bool> LoginLevel2Authenticate(UserRecordB2B userRecordB2B)
        {
            //二次认证，获取B2C通行证
            if (userRecordB2B.EnableLevel2)
            {
                //在通行证中获取B2C通行证
                var level2AuthToken = await AuthCenter.AuthB2CAsync(new AuthLoginTokenV1
                {
                    Account = userRecordB2B.Level2Username,
                    AccountToken = userRecordB2B.Level2Password
                });

                // A null token means the second center could not be reached. Content errors are
                // handled by the branch below.
                if (level2AuthToken == null)
                {
                    this.ShowMessageWindow("云帆账号认证中心连接失败");
                    return false;
                }
                //判断登录失败
                if (level2AuthToken.AuthPublicKey.IsBad || level2AuthToken.Info.IsBad || level2AuthToken.AuthPassport.IsBad)
                {
                    int errorCode = -100;
                    var message = "未知错误";
                    if (level2AuthToken.AuthPublicKey.IsBad)
                    {
                        errorCode = level2AuthToken.AuthPublicKey.ErrorCode;
                        message = level2AuthToken.AuthPublicKey.ErrorMessage;
                    }
                    else if (level2AuthToken.Info.IsBad)
                    {
                        errorCode = level2AuthToken.Info.ErrorCode;
                        message = level2AuthToken.Info.ErrorMessage;
                    }
                    else if (level2AuthToken.AuthPassport.IsBad)
                    {
                        errorCode = level2AuthToken.AuthPassport.ErrorCode;
                        message = level2AuthToken.AuthPassport.ErrorMessage;
                    }


                    string msg = "错误代码: " + errorCode.ToString() + ", 错误信息: " + message;
                    this.ShowMessageWindow(msg);
                    return false;
                }
                //设置B2C通行证
                var authPassport = DataCenter.Current.UserToken.AuthPassport as AuthPassportB2B;
                // The B2C passport is stored on the primary B2B passport, so the primary login
                // must already be in UserToken.
                authPassport.B2CPassport = level2AuthToken.AuthPassport;
            }
            return true;
        }


        /// <summary>  保存用户配置 </summary>
        private void SaveUserConfig(UserRecordB2B userRecordB2B)
        {
            //游客不需要保存
            if (DataCenter.Current.UserToken.IsGuest)
            {
                // Guests leave the history file untouched, with no delete and no save.
                return;
            }
            // Unchecking "remember" removes any stored record for this name and business type.
            if (!this._rememberBoxChecked)
            {
                (Privotec.Sdk.UserDataService.UserRecordHistory as UserRecordHistoryB2B).DeleteUser(userRecordB2B.InputedUserName, userRecordB2B.YWLBTypes);
            }
            else
            {
                //处理二级密码的加密
                if (userRecordB2B.EnableLevel2 == false)
                {
                    userRecordB2B.Level2Username = string.Empty;
                    userRecordB2B.Level2Password = string.Empty;
                }
                else
                {
                    // The protected value can be read back only through the same
                    // "DrabeTia"/"UserHistory" purpose chain. UpdateUserHistory falls back to a
                    // Base64 decode when Unprotect fails. The record is changed in place, so after
                    // this it holds protected strings while WeiTuo keeps the plain ones.
                    userRecordB2B.Level2Password = passwordProtector.Protect(userRecordB2B.Level2Password);
                }

                //处理用户密码加密
                if (userRecordB2B.IsPasswordSaved == false)
                {
                    // When the record says the password is not saved, it is blanked before it
                    // reaches history.
                    userRecordB2B.SavedPassword = string.Empty;
                }
                else
                {
                    userRecordB2B.SavedPassword = passwordProtector.Protect(userRecordB2B.SavedPassword);
                }
                //将登录用户添加到账户历史里面
                Privotec.Sdk.UserDataService.UserRecordHistory.SetActiveUser(userRecordB2B);
            }

           // Saved after both the delete and the store branches, so the file always matches the
           // in-memory history.
           Privotec.Sdk.UserDataService.UserRecordHistory.Save(Privotec.Sdk.UserDataService.UserHistoryPath);

        }
        /// <summary>
		/// 登录行情的核心方法
		/// </summary>
		private async Task<bool> LoginQuotes(LoginTypes loginType)
        {
            //行情响应成功逻辑
            var lifeTime = (Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime);

            //港交所登录无行情
            if (loginType == LoginTypes.ChostCzd)
            {
                if (lifeTime.MainWindow != null)
                {
                    // ChostCzd ends the quote step by closing whatever window is the lifetime's
                    // MainWindow. No quote service or main view is started.
                    lifeTime.MainWindow.Close();
                }
                return true;
            }

            // The DNS configuration is set up again on every non-ChostCzd login, before the quote
            // service connects.
            InitDnsResolve();

                // 执行方法
                var loginState = await DataCenter.Current.TryStartAsync();
                if (!loginState)
                {
                // ShowMessageWindow is not awaited here. The message is queued on the UI thread
                // while the login unwinds.
                this.ShowMessageWindow("服务连接失败");
                    return false;
                }
                #region 后续登录操作

                // 数据初始化，视图切换
                await this.ProgressComplate();

                // 登录数据初始化
                DrabeTia.Page.Controller.MainController.UserConfig.Load(Assembly.GetExecutingAssembly());

            //临时关闭cbas
            Privotec.Cbas.CbasData.IsCbasEnabled = false;
            Privotec.Cbas.CbasData.IsSendRightNow = false;
            Privotec.Cbas.CbasData.Mark = "privotec_linux";
            Privotec.Cbas.CbasData.QsId = "8012";
            Privotec.Cbas.CbasData.ThemeType = () => { return "DefaultDark"; };
            // Seconds since the Unix epoch, taken from server time. A server time of 1970-01-02
            // 00:00 gives 86400.
            Privotec.Cbas.CbasData.OpTime = () => { return (long)(DataCenter.Current.ServerTimeV2 - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds; };
            Privotec.Cbas.CbasData.OsVersion = ApplicationHelpers.GetOSVersionName();
            Privotec.Cbas.CbasData.SoftwareVersion = ApplicationHelpers.GetExeVersion();
            Privotec.Cbas.CbasData.UserId = DrabeTia.Util.ApplicationHelpers.GetUserID();

            // Each push from CbasData is forwarded to DataCenter.Current.PushCbas.
            Privotec.Cbas.CbasData.OnPushCbas += async (string arg1, bool arg2) =>
                {
                    await DataCenter.Current.PushCbas(arg1, arg2);
                };

            // These two status rules always report fixed values: "打开" for the MA indicator bar and
            // "关闭" for MACD.
            Privotec.Cbas.CbasData.StatusFuncRules.AddRange(new List<GlobalStatus>()
                {
                    new GlobalStatus()
                    {
                        StatusNameList = new List<string>()
                        {
                            "K线指标栏",
                            "MA"
                        },
                        Func = () => { return "打开"; }
                    },
                    new GlobalStatus()
                    {
                        StatusNameList = new List<string>()
                        {
                            "K线指标栏",
                            "MACD"
                        },
                        Func = () => { return "关闭"; }
                    }
                });



            // The watch-list service logs in with the account and the input password returned in
            // the authentication token, not with the typed text boxes.
            var account = DataCenter.Current.UserToken.Info.Account;
                var password = DataCenter.Current.UserToken.Info.InputPassword;

                //初始化自选股服务（通用行情登录以后）
                var watchListService = new WatchListDataCenter(account, B2BProduct.Current.DefaultSelfStock);
                //启动自选股
                Privotec.SelfStock.SelfStockService selfStockService = new Privotec.SelfStock.SelfStockService(new Privotec.SelfStock.Domain.SelfStockAuthDto
                {
                    UserName = account,
                    PassWord = password,
                    SelfStockMaxCount = 3000
                }, watchListService);
                // The factory applies B2BShield just before creating MainViewModelB2B, so the
                // shielded fields are set before that view model exists.
                MainController.Instance.Initialize(selfStockService, () =>
                {
                    this.B2BShield();
                    return new MainViewModelB2B();
                });
                // The watch list is queried before the main window is created.
                await MainController.Instance.SelfStock.QueryAsync();

                var mainWindow = new MainWindow();
                // MainWindow is swapped to the new window before the login window closes. The
                // closing window is therefore no longer the lifetime's main window, and
                // ShowMessageWindow stops showing messages from here on.
                lifeTime.MainWindow = mainWindow;
                mainWindow.Icon = App.WindowIcon;
                lifeTime.MainWindow.Show();

                // 关闭当前登录窗口
                var lastLoginWindow = lifeTime.Windows.First(w => w is ILoginWindowView);
                if (lastLoginWindow != null)
                {
                    lastLoginWindow.Close();
                }
                #endregion
                DataCenter.Current.MarketInitial += Privotec.Sdk.MarketInitialService.Instance.MarketInitialHandler;
                // These lines copy the indicator, menu and handicap settings loaded by
                // UserConfig.Load into the main quote view models.
                MainController.Instance.MainViewModel.QuoteViewModel.Indicators = MainController.IndicatorConfigs;
                MainController.Instance.MainViewModel.QuoteViewModel.ChartAndCrossLineMaskViewModel.KLineRightConfig = MainController.UserConfig.KLineRightConfig;
                MainController.Instance.MainViewModel.QuoteViewModel.ChartAndCrossLineMaskViewModel.TrendMenuConfig = MainController.UserConfig.TrendMenuConfig;
                MainController.Instance.MainViewModel.QuoteViewModel.ChartAndCrossLineMaskViewModel.KLineMenuConfig = MainController.UserConfig.KLineMenuConfig;
                MainController.Instance.MainViewModel.QuoteViewModel.HandicapViewModel.MenuConfig = MainController.UserConfig.BidAskMenu;
                MainController.Instance.MainViewModel.QuoteViewModel.HandicapStateConfig = MainController.UserConfig.HandicapStateConfig;
                MainController.Instance.MainViewModel.QuoteViewModel.HandicapViewModel.QuoteDetailHandicapStatus = MainController.HandicapStatusConfig;
                MainController.Instance.MainViewModel.QuoteViewModel.InfomationViewModel.HandicapStateConfig = MainController.UserConfig.HandicapStateConfig;

                GlobalTimers.Instance.Registry(MainController.UserConfig, 10);

                try
                {
                    if (DayLive.DayLiveRecord != null)
                    {
                        // The login type is converted to the Common enum by numeric value. A
                        // failed or missing daily-activity report is only logged and does not fail
                        // the login.
                        await DayLive.DayLiveRecord.UpdateDayLiveAsync((DrabeTia.B2B.Common.LoginTypes)loginType, DataCenter.Current.UserToken.Info.Account);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("日活统计异常" + ex.ToString());
                }
                return true;
        }

        /// <summary>
        /// Runs only when the in-app trade switch is off. The second argument tells the module
        /// whether this is a ChostCzd login.
        /// </summary>
        private void StartTrade(UserRecordB2B userRecordB2B)
		{
			//游客不用启动交易
			if (userRecordB2B.WeiTuo.login_type.Equals(LoginTypes.GuestUser))
			{
				return;
			}
			var weiTuo = userRecordB2B.WeiTuo;
			FlutterTradeService.Current.CallLoginRegularTrade(B2BProduct.Current.DefaultXiaDanModulePath, weiTuo.login_type.Equals(LoginTypes.ChostCzd), weiTuo);
		}

        /// <summary>
        /// 启动交易
        /// </summary>
        private async Task<bool> StartBlazerTrade()
		{
			// Site registration must succeed first. It also brings up any stored initialization
			// error.
			if (!this.SetBlazerTradeInfo())
			{
				return false;
			}
			var serverPermisson = Base.ServerPermission.ServerGeneral;
			var accountType = Base.AccountType.AtClientId;
			var authType = Base.AuthType.NoAuth;
			var pinCode = string.Empty;
			// The mappings default to ServerGeneral, AtClientId, NoAuth and an empty pin, and
			// unlisted values keep those defaults. For example, Xinyong with FundAccount and SSL,
			// default unchecked and text "abc123", gives ServerCredit, AtFundAccount, Auth128 and
			// pin "abc123".
			switch (this.AccountComboxSelectedItem.Type)
			{
				case AccountType.FundAccount:
					accountType = Base.AccountType.AtFundAccount;
					break;
				case AccountType.ClientID:
					accountType = Base.AccountType.AtClientId;
					break;
			}
			switch (this._verifyComboxSelectedItem.Type)
			{
				case VerifyType.LocalAuthCode:
					authType = Base.AuthType.NoAuth;
					break;
				case VerifyType.SSLEncryption:
					authType = Base.AuthType.Auth128;
					if (this._sslDefaultChecked)
					{
						pinCode = string.Empty;
					}
					else
					{
						pinCode = this._verifyControlTextValue;
					}
					break;
			}
			switch (this._ywlbTypesSelectedValue)
			{
				case YWLBTypes.Putong:
					serverPermisson = Base.ServerPermission.ServerGeneral;
					break;
				case YWLBTypes.Xinyong:
					serverPermisson = Base.ServerPermission.ServerCredit;
					break;
			}
			// Uses the bound AccountText and PasswordText. A null result means failure, and the
			// reason is read from BlazerService.Instance.ErrorDetail.
			var loginResult = await BlazerService.Instance.Login(this.AccountText, this.PasswordText, serverPermisson, accountType, authType, pinCode);
			if (loginResult == null)
			{
				var msg = TradeShowMessageFilter(BlazerService.Instance.ErrorDetail.ErrorCode, BlazerService.Instance.ErrorDetail.ErrorMessage, BlazerService.Instance.ErrorDetail.ErrorDetail_);
				this.ShowMessageWindow("交易登录失败：" + msg);
				return false;
			}
			return true;
		}

        

        /// <summary>
        /// 交易初始化
        /// </summary>
		private void BlazerTradeInitialize()
		{
			try
			{
				// The result and the error text are stored, not shown. They are reported at login
				// time through CheckBlazerTradeInitialize.
				this._isBlazerTradeInitializeSuccess = BlazerService.Instance.Initialize(new WebBrowserService());
				// BlazerService uses FilterBlocks to test securities against block ids.
				BlazerService.Instance.FilterBlocks = this.FilterBlocks;
				if (!this._isBlazerTradeInitializeSuccess)
				{
					var msg = TradeShowMessageFilter(BlazerService.Instance.ErrorDetail.ErrorCode, BlazerService.Instance.ErrorDetail.ErrorMessage, BlazerService.Instance.ErrorDetail.ErrorDetail_);
					this._blazerTradeInitializeError = "交易初始化失败：" + msg;
				}
			}
			catch (Exception ex)
			{
				Privotec.Core.Protocols.Logger.Error("交易Initialize异常：" + ex.ToString());
				// An exception is logged in full, but the user only sees this short text when
				// logging in.
				this._blazerTradeInitializeError = "交易初始化异常";
			}

		}
		/// <summary>
        /// 检测交易初始化是否成功
        /// </summary>
        /// <returns></returns>
		private bool CheckBlazerTradeInitialize()
		{
			// Shows the stored initialization error each time a trade step finds the
			// initialization failed.
			if (!this._isBlazerTradeInitializeSuccess)
			{
				this.ShowMessageWindow(this._blazerTradeInitializeError);
			}
			return this._isBlazerTradeInitializeSuccess;
		}
		/// <summary>
		/// Checks the stored initialization result, then registers the trade site string carried in
		/// the B2B passport. It shows a message and returns false on any failure. The guest path in
		/// LoginCore calls it for the message only.
		/// </summary>
		private bool SetBlazerTradeInfo()
		{
			if (!this.CheckBlazerTradeInitialize())
			{
				return false;
			}
			// Reads the token published by LoginAuthenticate, so it must run after authentication.
			var authPassportB2B = DataCenter.Current.UserToken.AuthPassport as AuthPassportB2B;
			// 注册交易站点
			if (authPassportB2B != null)
			{
				if (string.IsNullOrEmpty(authPassportB2B.BlazerTradeInfoStr))
				{
					this.ShowMessageWindow("交易站点解析失败：通行证中解析交易站点信息失败！");
					return false;
				}
				var br = BlazerService.Instance.RegisteTradeInfo(authPassportB2B.BlazerTradeInfoStr);
				if (!br)
				{
					var msg = TradeShowMessageFilter(BlazerService.Instance.ErrorDetail.ErrorCode, BlazerService.Instance.ErrorDetail.ErrorMessage, BlazerService.Instance.ErrorDetail.ErrorDetail_);
					this.ShowMessageWindow("交易站点解析失败：" + msg);
					return false;
				}
			}
			else
			{
				Privotec.Core.Protocols.Logger.Error("AuthPassport 非 AuthPassportB2B 类型");
				this.ShowMessageWindow("交易通行证解析错误");
				return false;
			}
			return true;
		}

		/// 初始化dns解析
		private void InitDnsResolve()
		{
			var cfg = new PrivotecDnsConfig();
			cfg.DnsClientSign = "privotec";
			// The DNS cache is kept in workspace/DNSCache.json under the executable's folder.
			cfg.DnsCacheFilePath = System.IO.Path.Combine(AppPath.ExeEntryFolder, @"workspace", "DNSCache.json");
			cfg.DNSLog = new Privotec.Core.DNSLog();
			PrivotecDnsParseProvider.Instance.DnsInit(cfg);
		}
		/// <summary> 登陆完成后的处理 </summary>
		protected virtual async Task LoginComplated()
		{
			// All errors here are only logged. The login has already succeeded, so a failed
			// follow-up request does not undo it.
			try
			{
				if (B2BProduct.Current.IsFirstLoginIn)
				{
					// The ini file is created before the requests below are started.
					await B2BProduct.Current.CreateIniFile();
				}
				// These four requests start together and are awaited as a group.
				var taskList = new List<Task>
			{
				// 请求市场信息
				InitMarketIni.Instance.Initialize(),

				// 开启心跳
				DataCenter.Current.StartSessionMonitor(),

				// 请求商品联动
				StockLinkClass.Instance.GetStockLink(),

				//请求板块树
				BlockTreeClass.Instance.GetBlockTree()
			};
				// The new-stock link request waits until all four requests above are done.
				await Task.WhenAll(taskList);
				//请求新股中心的商品联动，否则商品不能识别
				await NewStockLinkClass.Instance.RequestNewStockLink();
			}
			catch (Exception ex)
			{
				#region 日志-记录异常
				Logger.Error("LoginComplated 异常:" + ex.ToString());
				#endregion
			}
		}

		/// <summary>
		/// 更新用户登陆历史记录
		/// </summary>
		/// <param name="userName"></param>
		/// <param name="yWLBType"></param>
		private void UpdateUserHistory(string userName, YWLBTypes yWLBType)
		{
			// Empty names and unknown name and business-type pairs leave every field as it is.
			if (string.IsNullOrEmpty(userName))
			{
				return;
			}

			var userRecordHistory = Privotec.Sdk.UserDataService.UserRecordHistory as UserRecordHistoryB2B;

			//依据业务类型查找显示的历史账户
			UserRecordB2B accountRecord = userRecordHistory.FindUserhistoryRecord(userName, yWLBType) as UserRecordB2B;

			if (accountRecord == null)
			{
				return;
			}

			this.RememberBoxChecked = accountRecord.RememberAccout;
			this.Level2AccountText = accountRecord.Level2Username;
			// 未能解除保护的是旧版历史记录中只经Base64编码的密码
			try { this.Level2PasswordText = passwordProtector.Unprotect(accountRecord.Level2Password); }
			catch (System.Security.Cryptography.CryptographicException) { this.Level2PasswordText = Utility.DecryptFromBase64(accountRecord.Level2Password); }
			// Setting YWLBTypesSelectedValue below also rebuilds AccountTextList for the record's
			// business type.
			this.HiddenBoxChecked = accountRecord.HiddenAccout;
			this.GSHQBoxChecked = accountRecord.EnableLevel2;
			this.YWLBTypesSelectedValue = accountRecord.YWLBTypes;

			if (this.accountItemList != null)
			{
				// The saved type is mapped back to a combo item, and the item is selected only
				// when the match has non-empty Text.
				var accountItem = this.accountItemList.FirstOrDefault(item => item.Type == accountRecord.AccountTypes);
				if (!string.IsNullOrEmpty(accountItem.Text))
				{
					this.AccountComboxSelectedItem = accountItem;
				}
			}

			if (this.verifyItemList != null)
			{
				var verifyItem = this.verifyItemList.FirstOrDefault(item => item.Type == accountRecord.VerifyTypes);
				if (!string.IsNullOrEmpty(verifyItem.Text))
				{
					this.VerifyComboxSelectedItem = verifyItem;
				}
			}
		}

		/// <summary>
		/// Runs on the UI thread and shows a modal only while the lifetime's MainWindow is the
		/// login window. Otherwise the message is dropped. Errors are logged with their message
		/// only.
		/// </summary>
		private async Task ShowMessageWindow(string message)
		{
			try
			{
				await Dispatcher.UIThread.InvokeAsync(() =>
				{
					var lifeTime = Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
					if (!(lifeTime.MainWindow is ILoginWindowView))
					{
						return;
					}
					LoginMessageWindow messageWindow = new LoginMessageWindow(false);
					// Closing the dialog clears the verification input for the next attempt.
					messageWindow.OnHideHandle += () => this.ResetVerityNumber();
					messageWindow.UpdateMessage(message);
					messageWindow.ShowDialog(lifeTime.MainWindow);

				}, DispatcherPriority.Normal);
			}
			catch (Exception ex)
			{
				Logger.Error("显示提示框异常:" + ex.Message);
			}
		}

		private async Task ProgressComplate()
		{
			await this.UpdateProgressValue(100);
		}

		private void ProgressReset()
		{
			// ProgressReset and SetProgressStep do not await the dispatcher, so the bar may update
			// after the next step has started.
			this.UpdateProgressValue(0);
		}

		private void SetProgressStep(int percentage)
		{
			this.UpdateProgressValue(percentage);
		}

		private async Task UpdateProgressValue(double value)
		{
			// Send is the highest dispatcher priority, so progress updates run ahead of normal UI
			// work.
			await Dispatcher.UIThread.InvokeAsync(() =>
			{
				// Values above 100 are capped, so 120 becomes 100. Values below 0 pass through
				// unchanged.
				double target = (value > 100 ? 100 : value);
				this.ProgressValue = target;
			}, DispatcherPriority.Send);
		}

		private void ResetVerityNumber()
		{
			Dispatcher.UIThread.InvokeAsync(() =>
			{
				// Non-null text is cleared to null, except for SSL with the default certificate
				// password, where the text is kept. Text that is already null becomes an empty
				// string.
				if (this.VerifyControlTextValue != null)
				{
					if (this.VerifyComboxSelectedItem.Type == VerifyType.SSLEncryption && this._sslDefaultChecked == true) { return; }
					this.VerifyControlTextValue = null;
				}
				else
				{
					this.VerifyControlTextValue = string.Empty;
				}

			}, DispatcherPriority.Normal);
		}
		private void B2BShield()
		{
			// Both rise-limit fields are added to the shared ShieldFields of
			// SecurityGridViewModel.
			SecurityGridViewModel.ShieldFields.Add(QuoteFields.RiseLimitState);
			// 屏蔽涨跌停信号
			SecurityGridViewModel.ShieldFields.Add(QuoteFields.RiseLimitType);
		}

		/// <summary>
		/// Returns true only when the security belongs to every given block, and an empty block
		/// list gives true. For example, for blocks [1, 2] and a security only in block 1, the
		/// result is false at id 2.
		/// </summary>
		private bool FilterBlocks(Privotec.Core.Security security, IEnumerable<int> blocks)
		{
			foreach (int id in blocks)
			{
				Block b = new Block(id, "");
				// The out value is required by IsSecurity but not used here.
				Dictionary<Market, List<Privotec.Sdk.RegexInfo>> x = null;
				if (!SecurityToBlock.Instance.IsSecurity(security, b, out x))
				{
					return false;
				}
			}
			return true;
		} 

		private string TradeShowMessageFilter(int errorCode, string errorMessage, string errorDetail)
        {
            // For code 5001 only the message is shown. Any other code gives the full text, for
            // example "ErrCode:12，ErrMsg:m，ErrDetail:d".
            if (errorCode == 5001)
            {
                return errorMessage;
            }
            else
            {
                return $"ErrCode:{errorCode}，" + "ErrMsg:" + errorMessage + "，ErrDetail:" + errorDetail;
            }
        }
    }
}
#endregion
