/*
 * Backs a login window that offers password login, SMS-code login and guest login. On construction
 * it reads a base64-encoded JSON settings file next to the entry assembly. From it the constructor
 * prefills the account and the remember flag, and also the password when the flags and expiry
 * allow, decrypting it through a data protector. Each login runs on a worker task: the SMS path
 * first verifies the code with the controller and takes the account, password and expiry from the
 * reply. Both login paths then authenticate and start the data center, and the controller's
 * LoginSuccess is called once the task returns. Login and GuestLogin share the
 * _isDataCenterInitialized flag, so after one successful start later attempts skip authentication.
 * Requesting an SMS code opens a slider window whose callbacks drive the countdown on the code
 * button.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Microsoft.AspNetCore.DataProtection;
using Privotec.Core;
using Privotec.Core.Protocols;
using DrabeTia.Mvvm.Controller;
using Newtonsoft.Json.Linq;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Reactive;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using static Privotec.Sdk.UserDataService;

namespace DrabeTia.Mvvm.ViewModels
{
    public class LoginViewModel : ViewModelBase
    {
        //手机验证码登录
        private string _verification = null;
        private string _phoneNumber = null;
        /// <summary>
        /// One field holds the mode for both IsLoginForPassword and the derived IsLoginForSMS, so
        /// the two can never disagree.
        /// </summary>
        private bool _isLoginForPassword = true;
        public bool IsLoginForPassword
        {
            get
            {
                return _isLoginForPassword;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _isLoginForPassword, value);
                // IsLoginForSMS has no setter and no field of its own, so its change must be
                // raised here or views bound to it would keep showing the old mode.
                RaisePropertyChanged(nameof(IsLoginForSMS));
            }
        }
        public bool IsLoginForSMS
        {
            get
            {
                return !_isLoginForPassword;
            }
        }


        //用户登录设置文件（记住密码）
        private string userPath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "user.dat");
        //记住的密码加密保存
        private static readonly IDataProtector passwordProtector = DataProtectionProvider.Create("DrabeTia").CreateProtector("user.dat");
        /// <summary>
        /// Remember-password and auto-login are linked so that auto-login always implies
        /// remember-password.
        /// </summary>
        private bool _isRememberPassword = false;
        public bool IsRememberPassword
        {
            get
            {
                return _isRememberPassword;
            }
            set
            {
                // Turning remembering off also turns auto-login off; the IsAutoLogin setter does
                // nothing extra for false, so the two setters do not call each other in a loop.
                if (!value)
                    IsAutoLogin = value;
                this.RaiseAndSetIfChanged(ref _isRememberPassword, value);
            }
        }
        private bool _isAutoLogin = false;
        public bool IsAutoLogin
        {
            get
            {
                return _isAutoLogin;
            }
            set
            {
                // Turning auto-login on forces remembering on; the IsRememberPassword setter does
                // nothing extra for true, so the recursion stops here.
                if (value)
                    IsRememberPassword = value;
                this.RaiseAndSetIfChanged(ref _isAutoLogin, value);
            }
        }
        private bool _verificationButtonIsEnabled = true;
        public bool VerificationButtonIsEnabled
        {
            get
            {
                return _verificationButtonIsEnabled;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _verificationButtonIsEnabled, value);
            }
        }

        /// <summary>
        /// This exact text also marks the idle state: VerificationClosed compares against it and
        /// StartVerificationTimer restores it, so all three strings must stay identical.
        /// </summary>
        private string _verificationButtonContent = "获取验证码";
        public string VerificationButtonContent
        {
            get
            {
                return _verificationButtonContent;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _verificationButtonContent, value);
            }
        }
        public string Verification
        {
            get
            {
                return _verification;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _verification, value);
            }
        }
        public string PhoneNumber
        {
            get
            {
                return _phoneNumber;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _phoneNumber, value);
            }
        }
        /// <summary>
        /// Unix seconds kept as text. It is read from the settings file or the SMS reply and
        /// written back by SaveUserConfig, and an empty value or "0" means the saved password does
        /// not expire.
        /// </summary>
        private string expireTime = string.Empty; //最近一次登录的过期时间
        /// <summary>
        /// On a successful SMS check, Login copies this flag into IsRememberPassword, which decides
        /// whether the password is stored.
        /// </summary>
        private bool _is30DayPasswordFreeLogin = true;
        public bool Is30DayPasswordFreeLogin
        {
            get
            {
                return _is30DayPasswordFreeLogin;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _is30DayPasswordFreeLogin, value);
            }
        }

        private string _account = null;
        //登录账号（UUID）
        public string Account
        {
            get
            {
                return _account;
            }
            set
            {
                // Editing the account drops the known expiry, so an expiry that belonged to other
                // credentials is not saved with the new ones.
                expireTime = string.Empty;
                this.RaiseAndSetIfChanged(ref _account, value);
            }
        }
        private string _password = null;
        //登录密码
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                // Same reason as for Account: a typed password gets no inherited expiry.
                expireTime = string.Empty;
                this.RaiseAndSetIfChanged(ref _password, value);
            }
        }

        private string _message = null;
        private bool _loginButtonIsEnable = true;
        /// <summary>
        /// Set only by a successful InitializeDataCenter; once it is true, neither Login nor
        /// GuestLogin authenticates again.
        /// </summary>
        private bool _isDataCenterInitialized = false;
        //登录提示信息
        public string LoginMessage
        {
            get
            {
                return _message;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _message, value);
            }
        }

        public bool LoginButtonIsEnable
        {
            get
            {
                return _loginButtonIsEnable;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _loginButtonIsEnable, value);
            }
        }

        public LoginViewModel()
        {
            // Runs before the commands exist, so loading saved values cannot trigger any command.
            InitUserConfig();

            LoginCommand = ReactiveCommand.Create(() => Login());
            LogoutCommand = ReactiveCommand.Create<CancelEventArgs>((args) => LogOut(args));
            GuestCommand = ReactiveCommand.Create<PointerPressedEventArgs>((args) => GuestLogin());
            RegisterCommand = ReactiveCommand.Create<RoutedEventArgs>((arg) => RegisterHandler(arg));
            ForgetPasswordCommand = ReactiveCommand.Create<RoutedEventArgs>((args) => ForgetPasswordHandler(args));
            FetchSMSCodeCommand = ReactiveCommand.Create(() => FetchSMSCode());
            CloseCommand = ReactiveCommand.Create(() => Close());
            MinimizeCommand = ReactiveCommand.Create(() => Minimize());
            NotSupportCommand = ReactiveCommand.Create(() => NotSupportEvent());
        }

        //不支持此登录方式
        private void NotSupportEvent()
        {
            LoginMessage = "暂不支持此登录方式";
        }

        private void Minimize()
        {
            // Window handling stays in the controller singleton; the view model only forwards the
            // request.
            MainController.Instance.MinimizeLoginWindow();
        }
        private void Close()
        {
            MainController.Instance.CloseLoginWindow();
        }

        /// <summary>
        /// Returns true only when the text parses as an int and the current local time is at or
        /// after that moment. Empty text, whitespace, "0" and text that does not parse (for example
        /// "abc", or a value beyond int range) all count as not expired. Example: "86400" is one
        /// day after the epoch, which is already past, so the result is true.
        /// </summary>
        private bool IsPasswordExpired(string timestamp)
        {
            int ts = 0;
            if (string.IsNullOrWhiteSpace(timestamp))
            {
                return false; //如果过期时间为空，则回答永不过期
            }
            if (timestamp == "0")
            {
                return false; //0默认永不过期
            }

            if (int.TryParse(timestamp, out ts))
            {
                DateTime exp_time = to_datetime(ts);
                if (DateTime.Compare(DateTime.Now, exp_time) < 0)
                {
                    return false; //若当前时间小于过期时间，为未过期，回答false
                }
                else
                {
                    return true;
                }
            }
            return false; //解析失败，回答false

        }


        private DateTime to_datetime(long timestamp)
        {
            // Converts the Unix epoch with ToLocalTime and then adds the seconds, so the result
            // can be compared directly with DateTime.Now.
            return TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)).AddSeconds(timestamp);
        }


        private void InitUserConfig()
        {
            // With no settings file, every field keeps its default and nothing is logged.
            if (System.IO.File.Exists(userPath))
            {
                string exp_timestamp = string.Empty;
                // Starts as expired, so a file without an expireTime key never reveals the
                // password through the expiry check.
                bool isPassExpired = true;
                try
                {
                    string s = System.IO.File.ReadAllText(userPath);
                    string base64 = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(s));
                    // The file holds base64 of UTF-8 JSON with the keys userName, isRemember,
                    // expireTime and in, the same shape SaveUserConfig writes.
                    JObject obj = (JObject)JToken.Parse(base64);
                    if (obj.ContainsKey("userName"))
                        Account = obj["userName"].ToString();
                    if (obj.ContainsKey("isRemember"))
                        IsRememberPassword = Convert.ToBoolean(obj["isRemember"]);
                    if (obj.ContainsKey("expireTime"))
                    {
                        try
                        {
                            exp_timestamp = obj["expireTime"].ToString();
                            isPassExpired = IsPasswordExpired(obj["expireTime"].ToString()); //判断过期时间戳，如过期，返回true
                        }
                        catch
                        {
                            isPassExpired = true;
                        }
                    }
                    //是否展示密码
                    //1.输入过账户名
                    //2.密码不为空
                    //3.记录密码状态为true
                    //4.在有效期范围内（过期时间为原始值）
                    bool isShowPass = IsRememberPassword;
                    // isShowPass starts from the remember flag, so the expiry only matters when
                    // the account is non-empty and an "in" entry exists; in every other case the
                    // remember flag alone decides.
                    if (!string.IsNullOrEmpty(Account) && obj.ContainsKey("in") && IsRememberPassword)
                    {
                        if (!isPassExpired) //当密码过期为false时，才显示密码，当过期为true时，略过
                            isShowPass = true;
                        else
                            isShowPass = false;
                    }
                    if (isShowPass)
                    {
                        Password = obj["in"].ToString();
                        // If Unprotect throws, the raw stored text stays as the password.
                        try { Password = passwordProtector.Unprotect(Password); } catch { } //旧文件中的密码未加密
                    }

                }
                catch
                {
                    // Any failure while reading, decoding or parsing is logged and swallowed,
                    // leaving whichever fields were already set.
                    Logger.Error("用户登录配置文件读取错误", true);
                }
                finally
                {
                    // Runs after the Account and Password setters, which both clear expireTime, so
                    // the value read from the file is restored last; after a failed read it is
                    // whatever had been read by then, possibly empty.
                    expireTime = exp_timestamp;
                }
            }

        }

        /// <summary>
        /// Rewrites the whole settings file in the format InitUserConfig reads. The password goes
        /// through the data protector only when remembering is on; otherwise "in" is stored as an
        /// empty string. Write errors are logged and ignored.
        /// </summary>
        private void SaveUserConfig()
        {
            try
            {
                Dictionary<string, object> data = new Dictionary<string, object>();
                data["userName"] = Account;
                data["isRemember"] = IsRememberPassword;
                data["expireTime"] = expireTime;
                if (IsRememberPassword)
                    data["in"] = passwordProtector.Protect(Password);
                else
                    data["in"] = "";
                string json = Newtonsoft.Json.JsonConvert.SerializeObject(data);
                json = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(json));
                // StreamWriter with only a path replaces any existing file contents.
                using (StreamWriter outputFile = new StreamWriter(userPath))
                {
                    outputFile.Write(json);
                }
            }
            catch {
                Logger.Error("用户登录配置文件写入错误", true);
            }
        }
        public ReactiveCommand<Unit, Unit> LoginCommand { get; private set; }

        public ReactiveCommand<CancelEventArgs, Unit> LogoutCommand { get; private set; }

        public ReactiveCommand<PointerPressedEventArgs, Unit> GuestCommand { get; private set; }

        public ReactiveCommand<RoutedEventArgs, Unit> RegisterCommand { get; private set; }

        public ReactiveCommand<RoutedEventArgs, Unit> ForgetPasswordCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> FetchSMSCodeCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> CloseCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> MinimizeCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> NotSupportCommand { get; private set; }

        public ReactiveCommand<PointerEventArgs, Unit> MouseEnterCommand { get; private set; }

        /// <summary>
        /// Reads the backing fields rather than the properties, because the SMS and guest paths
        /// write those fields directly. A non-zero error code from authentication returns false
        /// before the shared DataCenter is touched; on success the token is stored on it first and
        /// the result of TryStartAsync becomes the result.
        /// </summary>
        private async Task<bool> InitializeDataCenter()
        {
            // Registers the code-page provider so that encodings beyond the built-in ones can be
            // resolved from here on.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            NetworkManager.Current.CreateProxyProvider();
            var user_token = await AuthCenter.AuthB2CAsync(_account, _password);
            if (user_token.Info.ErrorCode != 0)
                return false;
            DataCenter.Current.UserToken = user_token;
            DataCenter dt = DataCenter.Current;
            bool result = await dt.TryStartAsync();
            return result;
        }

        public long to_timestamp(DateTime time)
        {
            // Inverse of to_datetime; the cast truncates any fractional seconds.
            return (long)(time - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1))).TotalSeconds;
        }

        //正常登录方法
        private async void Login()
        {
            // The whole flow runs on a worker task. Every return inside the lambda ends only the
            // lambda, and the check after the await then decides whether LoginSuccess runs.
            await Task.Run(async () =>
            {
                try
                {
                    LoginButtonIsEnable = false;
                    LoginMessage = "正在登录";

                    //短信登录-登录流程
                    if (IsLoginForSMS)
                    {
                        // Matches any character other than a digit, '.' or '-'; together with the
                        // length test, a valid number is exactly 11 such characters.
                        Regex re = new Regex("[^0-9.-]+");
                        if (string.IsNullOrEmpty(PhoneNumber) || re.IsMatch(PhoneNumber) || !(PhoneNumber.Length == 11))
                        {
                            LoginMessage = "请正确输入手机号";
                            return;
                        }
                        if (string.IsNullOrEmpty(Verification))
                        {
                            LoginMessage = "请正确输入验证码";
                            return;
                        }
                        // A null key means the slider check has not been passed, so the controller
                        // cannot verify the code yet.
                        if (MainController.Instance.AuthPublicKey == null)
                        {
                            LoginMessage = "请先完成获取验证码滑块验证";
                            return;
                        }
                        string rspCheckSMS = await MainController.Instance.CheckSMSVerifyCode(Verification, PhoneNumber);
                        JObject jObjCheckSMS = JObject.Parse(rspCheckSMS);
                        JToken errcodeCheckSMS = jObjCheckSMS["errorcode"];
                        JToken errmsgCheckSMS = jObjCheckSMS["errormsg"];
                        // The reply is JSON whose errorcode is compared as text, and "0" means
                        // success; any other code is shown together with errormsg.
                        if (errcodeCheckSMS.ToString() == "0")
                        {
                            // Writes the backing fields rather than the properties, so the Account
                            // and Password setters do not clear the expireTime taken from the same
                            // reply.
                            _password = jObjCheckSMS["passwd"]?.ToString();
                            _account = jObjCheckSMS["account"]?.ToString();
                            expireTime = jObjCheckSMS["expireTime"]?.ToString();
                            if (string.IsNullOrEmpty(_password) || string.IsNullOrEmpty(_account))
                            {
                                LoginMessage = "未查询到用户信息";
                                return;
                            }
                            // Setting remember to false here also clears auto-login through the
                            // IsRememberPassword setter.
                            if (Is30DayPasswordFreeLogin)
                            {
                                IsRememberPassword = true;
                            }
                            else
                            {
                                IsRememberPassword = false;
                            }
                        }
                        else
                        {
                            LoginMessage = errcodeCheckSMS.ToString() + ":" + errmsgCheckSMS.ToString();
                            return;
                        }

                    }
                    Logger.Info("STARTLogin", true);

                    // In password mode these fields hold whatever was bound through Account and
                    // Password.
                    if (string.IsNullOrEmpty(_account) || string.IsNullOrEmpty(_password))
                    {
                        LoginMessage = "请输入用户名与密码";
                        return;
                    }


                    //数据中心初始化
                    if (!_isDataCenterInitialized)
                    {
                        // Authentication and start happen at most once per view model; a failed
                        // attempt leaves the flag false so the next click tries again.
                        _isDataCenterInitialized = await InitializeDataCenter();
                    }
                    if (!_isDataCenterInitialized)
                    {
                        // Any failure in authentication or in starting the data center is reported
                        // as wrong credentials.
                        LoginMessage = "用户名或密码错误";
                        return;
                    }

                    // The settings are saved only after a successful start, so failed attempts
                    // never overwrite the saved values.
                    SaveUserConfig();
                }
                catch (Exception e)
                {
                    Logger.Error("登录错误信息:" + e.Message, true);
                    LoginMessage = "登录失败";
                    return;
                }
                finally
                {
                    // Runs on every exit from the lambda, including the early returns after
                    // validation, so the button is always re-enabled.
                    LoginButtonIsEnable = true;
                }
            });
            // Runs after the worker task completes, so LoginSuccess is called from the context
            // that started Login, not from inside Task.Run.
            if (_isDataCenterInitialized)
            {
                Logger.Info("Login OK", true);
                MainController.Instance.LoginSuccess();
                Logger.Info("ENDLogin", true);
            }
        }

        private void LogOut(CancelEventArgs args)
        {
            Logger.Info("STARTLogOut", true);
            // Closing is handed to the controller; the cancel arguments are not inspected.
            MainController.Instance.Close();
            Logger.Info("ENDLogOut", true);
        }

        /// <summary>
        /// Sends a statistics GET with the current Unix time in the query string and does not await
        /// the response. GuestLogin calls it when saving the user history fails.
        /// </summary>
        private void LoginErrorBuryingPoint()
        {
            //线上登录失败埋点
            string base_url = "http://stat.example/q?ts=" + to_timestamp(DateTime.Now).ToString();
            string extra_url = "&ld=client&id=pc_hevolinuxloginbox&platform=hevolinux";
            string stat_url = base_url + extra_url;
            using (HttpClient client = new HttpClient())
            {
                client.GetStringAsync(stat_url);
            }
        }

        //游客登录
        public async void GuestLogin()
        {
            // Loads the user history from UserHistoryPath, gets or creates a guest user and copies
            // its credentials into the backing fields, then uses the same one-time data center
            // start as Login. The guest is made the active user and the history is saved whether
            // or not the start succeeded; only the flag decides whether LoginSuccess follows.
            await Task.Run(async () =>
            {
                LoginMessage = "正在登录";

                Logger.Info("STARTGuestLogin", true);

                Privotec.Sdk.UserDataService.UserRecordHistory.Load(UserHistoryPath);
                var guestUser = await Privotec.Sdk.UserDataService.UserRecordHistory.GetGuestUser();
                if (guestUser.IsBad())
                {
                    // Clearing the flag makes the check after the await skip LoginSuccess.
                    _isDataCenterInitialized = false;
                    LoginMessage = "注册游客账户失败！";
                    return;
                }
                //赋值账号密码给当前ViewModel
                _account = guestUser.InputedUserName;
                _password = guestUser.SavedPassword;

                //数据中心初始化
                if (!_isDataCenterInitialized)
                {
                    _isDataCenterInitialized = await InitializeDataCenter();
                }

                Privotec.Sdk.UserDataService.UserRecordHistory.SetActiveUser(guestUser);

                // Any result other than true, including null, counts as a failed save and triggers
                // the statistics ping.
                if (Privotec.Sdk.UserDataService.UserRecordHistory.Save(UserHistoryPath) != true)
                {
                    LoginErrorBuryingPoint();
                }
            });
            if (_isDataCenterInitialized)
            {
                Logger.Info("Guest Login OK", true);

                MainController.Instance.LoginSuccess();

                Logger.Info("ENDGuestLogin", true);
            }
        }

        //忘记密码
        private void ForgetPasswordHandler(RoutedEventArgs args)
        {
            string proc = string.Empty, parameter = string.Empty;
            string url = "http://upass.example/lostpass/index/";
            // Opens the page in the default browser: on Windows through rundll32 with the URL
            // protocol handler, on Linux through sensible-browser.
            if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows))
            {
                proc += "rundll32";
                parameter = "url.dll,FileProtocolHandler " + url;
            }
            else if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux))
            {
                proc += "sensible-browser";
                parameter = url;
            }
            System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo(proc, parameter);
            info.CreateNoWindow = true;
            info.UseShellExecute = true;
            var rt = System.Diagnostics.Process.Start(info);
        }
        //注册
        private void RegisterHandler(RoutedEventArgs args)
        {
            // Launches the registration page exactly as ForgetPasswordHandler launches its page,
            // and logs the start and end of the launch.
            Logger.Info("STARTRegisterHandler", true);
            string proc = string.Empty, parameter = string.Empty;
            string url = "http://upass.example/register";
            if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows))
            {
                proc += "rundll32";
                parameter = "url.dll,FileProtocolHandler " + url;
            }
            else if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux))
            {
                proc += "sensible-browser";
                parameter = url;
            }
            System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo(proc, parameter);
            info.CreateNoWindow = true;
            info.UseShellExecute = true;
            var rt = System.Diagnostics.Process.Start(info);
            Logger.Info("ENDRegisterHandler", true);
        }

        //获取验证码计时器回调函数
        private void StartVerificationTimer(double duration, double current)
        {
            // Called by the slider's countdown with the seconds remaining. For example, 59 shows
            // "59s" and keeps the button disabled, while 0 or below restores the idle text and
            // enables the button.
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
        //验证码获取错误回调函数
        private void VerificationErrorMessage(string msg)
        {
            // Lets the controller show a code-request error in the same message line that the
            // login uses.
            LoginMessage = msg;
        }

        //验证码滑块窗口关闭回调（用户主动关闭时,获取验证码按钮使能）
        private void VerificationClosed()
        {
            // the slider closes after a sent code started the countdown, which re-enables the button itself
            _verificationButtonIsEnabled = VerificationButtonContent == "获取验证码";
        }

        private void FetchSMSCode()
        {
            // Reads and writes the backing field directly, so a second click does nothing while a
            // slider is open or a countdown is running.
            if (!_verificationButtonIsEnabled) return;
            _verificationButtonIsEnabled = false;
            LoginMessage = "";
            Regex re = new Regex("[^0-9.-]+");
            // Uses the same phone check as the SMS login: exactly 11 characters, each a digit, '.'
            // or '-'.
            if (string.IsNullOrEmpty(PhoneNumber) || re.IsMatch(PhoneNumber) || !(PhoneNumber.Length == 11))
            {
                // Re-enables the button on invalid input, since no slider or countdown will
                // re-enable it.
                _verificationButtonIsEnabled = true;
                LoginMessage = "请正确输入手机号";
            }
            else
                MainController.Instance.ShowVerifycationSlider(PhoneNumber, StartVerificationTimer, VerificationErrorMessage, VerificationClosed);

        }
    }
}
