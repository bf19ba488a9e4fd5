/*
 * Backs a prompt with two commands. Login reports a UI action and then asks whether to restart the
 * client. Register reports a different action, opens a 640 by 552 browser window on a URL built
 * from the current user token, and hooks that browser's login callback. When the browser reports a
 * login, OnCefLogin stores the credentials as the active user record and asks the same restart
 * question. The static CurWindow carries the browser's parent window from Register to the static
 * ShowDialog, so the answer can close that window.
 */
using Avalonia.Controls;
using CefNet.Avalonia.PrivotecCef;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Common;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using DrabeTia.Page.Controller;
using DrabeTia.UI.Avalonia.Helpers;
using DrabeTia.Util;
using DrabeTia.Widgets;
using ReactiveUI;
using System.Reactive;

namespace DrabeTia.Page.ViewModels
{
    public class HongKongPromptViewModel : ViewModelBase
    {
        /// <summary>
        /// Static so the static OnCefLogin and ShowDialog can reach it; it stays null until
        /// Register runs, and then the dialog has nothing to close.
        /// </summary>
        private static Window CurWindow;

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
            // No browser is opened on this path, so CurWindow keeps whatever window an earlier
            // Register call stored.
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "游客", "港股盘口", "登录" });
            ShowDialog();
        }

        private void Register()
        {
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "游客", "港股盘口", "注册" });
            // The four placeholders are filled below: qsid with 8012, version with the executable
            // version, guname and guserid with the account and user ID.
            string url = "https://upass.example/wechatlogin/wxscanyk?act=enter_client&guid=&qsid={0}&autoreg=0&version={1}&product=S01&ruserid=&source=&guname={2}&guserid={3}";
            // Both stay empty when there is no token or no token info, and the URL is still built,
            // with empty guname and guserid.
            string account = "", userid = "";
            if(DataCenter.Current.UserToken != null && DataCenter.Current.UserToken.Info != null)
            {
                account = DataCenter.Current.UserToken.Info.Account;
                userid = DataCenter.Current.UserToken.Info.UserID;
            }
            url = string.Format(url,8012, ApplicationHelpers.GetExeVersion(), account, userid);
            object cbapi = BrowserAPI.PageAPI.PageApiObject.GetObject();
            HxCefBrowser hxCef = BrowserCommand.OpenUrlInCef(url, cbapi, 640,552, true, false, false, true);
            // The handler is static, so every browser opened here feeds the same save-and-prompt
            // path.
            hxCef.cefLoginHandler += OnCefLogin;
            // Overwritten on each call, so only the most recent browser's window is closed by the
            // dialog.
            CurWindow = Helper.GetParentWindow(hxCef);
        }

        public ReactiveCommand<Unit, Unit> LoginCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> RegisterCommand { get; private set; }

        public static void OnCefLogin(string account, string passwd, string exprtime, HxCefBrowser hxBrowser)
        {
            try
            {
                // The expiry string and the password are stored exactly as the browser passed
                // them, and the record is marked as an OAuth login.
                UserRecord userRecord = new UserRecord();
                userRecord.InputedUserName = account;
                userRecord.IsPasswordSaved = true;
                userRecord.IsOAuthLogin = true;
                userRecord.ExpireTimestamp = exprtime;
                userRecord.SavedPassword = passwd;
                UserDataService.UserRecordHistory.SetActiveUser(userRecord);
                Privotec.Sdk.UserDataService.UserRecordHistory.Save(Privotec.Sdk.UserDataService.UserHistoryPath);
            }
            catch
            {
                // Any exception while setting or saving the record is logged and swallowed, so the
                // restart prompt below still appears.
                Logger.Error("用户登录配置文件写入错误", true);
            }
            ShowDialog();
        }

        private static void ShowDialog()
        {
            MessageBox.ShowConfirmBox("是否立即重启客户端？", (result) =>
            {
                if (result == MessageResult.Yes)
                {
                    // Yes reports its action before closing the window, while No closes the window
                    // first; the two branches report different final labels.
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "游客", "邀请函", "立即登录", "是" });
                    if (CurWindow != null)
                    {
                        CurWindow.Close();
                    }
                    // The callback passed to StartNewProcess shuts down the main controller.
                    ApplicationHelpers.StartNewProcess(() =>
                    {
                        MainController.Instance.Close();
                        MainController.Instance.Closed(true);
                    });
                }
                else
                {
                    if (CurWindow != null)
                    {
                        CurWindow.Close();
                    }
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "游客", "邀请函", "立即登录", "否" });
                }
            });
        }
    }
}
