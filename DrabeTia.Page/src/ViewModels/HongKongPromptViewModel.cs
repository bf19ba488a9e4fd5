/*
 * Lets a guest on the Hong Kong quote panel log in or register, then offers to restart the client.
 * Both commands first report the click through PrivotecCbas.SendAction with a guest path. Login
 * goes straight to the restart prompt. Register opens a sign-up page in an embedded CEF browser,
 * and that browser's login callback saves the credentials before showing the same prompt. The
 * browser's window is kept in a static field so the static prompt can close it.
 */
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using DrabeTia.Page.BrowserAPI.PageAPI;
using DrabeTia.Page.Controller;
using DrabeTia.UI.Avalonia.Helpers;
using DrabeTia.Util;
using DrabeTia.Widgets;
using CefNet.Avalonia.PrivotecCef;
using Avalonia.Controls;
using ReactiveUI;

namespace DrabeTia.Page.ViewModels
{
    public class HongKongPromptViewModel : ViewModelBase
    {
        public HongKongPromptViewModel()
        {
            LoginCommand = ReactiveCommand.Create(() =>
            {
                Login();
            });

            RegisterCommand = ReactiveCommand.Create(() =>
            {
                Register();
            });
        }
        private void Login()
        {
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "游客", "港股盘口", "登录" });
            ShowDialog();


        }

        /// <summary>
        /// Holds the window of the last browser opened by Register, and is static because
        /// OnCefLogin and ShowDialog are static. ShowDialog closes whatever window this holds, so
        /// reaching the prompt through Login also closes a browser window left from an earlier
        /// Register.
        /// </summary>
        private static Window CurWindow;
        private void Register()
        {
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "游客", "港股盘口", "注册"});
            string url = @"https://login.example/wechatlogin/wxscanyk";
            // Asks the DNS-check delegate which server to use; when the delegate is unset or
            // returns null, the original address is kept.
            string valUrl = CookieManager.GetServerByDNCheck?.Invoke(url) ?? url;
            url = valUrl + "?act=enter_client&guid=&qsid={0}&autoreg=0&version={1}&product=S01&ruserid=&source=&guname={2}&guserid={3}";
            string account = "";
            string userid = "";
            if (DataCenter.Current.UserToken != null && DataCenter.Current.UserToken.Info != null)
            {
                account = DataCenter.Current.UserToken.Info.Account;
                userid = DataCenter.Current.UserToken.Info.UserID;
            }
            // Fills {0} with 8012, {1} with the executable version, and {2} and {3} with the
            // current account and user id. The last two stay empty strings when no token or token
            // info is loaded, giving guname=&guserid=.
            url = string.Format(url, 8012, ApplicationHelpers.GetExeVersion(), account, userid);
            var apiObject = PageApiObject.GetObject();
            // Opens a 640 by 552 browser whose login callback, hooked next, saves the account and
            // shows the restart prompt.
            var hxCefBrowser = BrowserCommand.OpenUrlInCef(url, apiObject, 640, 552, true, false);
            hxCefBrowser.cefLoginHandler += OnCefLogin;
            CurWindow = TopLevel.GetTopLevel(hxCefBrowser) as Window;
        }
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> LoginCommand { get; private set; }
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> RegisterCommand { get; private set; }
        /// <summary>
        /// Called by the browser after a sign-in. The record is marked as an OAuth login with a
        /// saved password and expiry, made the active user and written to the history file. A write
        /// failure is only logged, and the restart prompt still appears.
        /// </summary>
        public static void OnCefLogin(string account, string passwd, string exprtime, HxCefBrowser hxBrowser) 
        {
            try
            {
                var userrecord = new UserRecord();
                userrecord.InputedUserName = account;
                userrecord.IsPasswordSaved = true;
                userrecord.IsOAuthLogin = true;
                userrecord.ExpireTimestamp = exprtime;
                userrecord.SavedPassword = passwd;
                UserDataService.UserRecordHistory.SetActiveUser(userrecord);
                UserDataService.UserRecordHistory.Save(UserDataService.UserHistoryPath);
            }
            catch
            {
                Logger.Error("用户登录配置文件写入错误", true);
            }
            ShowDialog();


        }
        /// <summary>
        /// On Yes, the browser window is closed and a new process is started with a callback that
        /// closes the main controller. On No or any other result, only the window is closed. Each
        /// branch reports the choice through SendAction, ending the path with the yes or no label.
        /// </summary>
        private static void ShowDialog()
        {
            MessageBox.ShowConfirmBox("是否立即重启客户端？", (result) =>
            {
                switch (result)
                {
                    case MessageResult.Yes:
                        PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "游客", "邀请函", "立即登录", "是" });
                        if (CurWindow != null)
                        {
                            CurWindow.Close();
                        }
                        ApplicationHelpers.StartNewProcess(() =>
                        {
                            MainController.Instance.Close();
                            MainController.Instance.Closed(true);
                        });

                        break;
                    //关闭弹窗
                    case MessageResult.No:
                    default:
                        if (CurWindow != null)
                        {
                            CurWindow.Close();
                        }
                        PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "游客", "邀请函", "立即登录", "否" });

                        break;
                }
            });
        }
    }

}
