/*
 * Builds the state for the guest invitation dialog: a list of feature cards, a command that opens
 * one-click registration in an embedded browser, and a command that goes straight to the restart
 * prompt. Registration sends the current account and user ID in the query string. When the browser
 * reports a login through its login handler, the static OnCefLogin stores those credentials as the
 * active saved user and then asks whether to restart. The static CurWindow ties these steps
 * together: the register command records the browser's parent window, and either answer to the
 * restart prompt closes it. Every user action first reports a click with a label path to
 * PrivotecCbas.
 */
using System;
using System.Reactive;
using Avalonia.Controls;
using CefNet;
using CefNet.Avalonia.PrivotecCef;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using DrabeTia.Glue;
using PageAPI = DrabeTia.Page.BrowserAPI.PageAPI;
using DrabeTia.Page.Controller;
using DrabeTia.UI.Avalonia.Helpers;
using DrabeTia.Util;
using DrabeTia.Util.Inherit;
using DrabeTia.Widgets;
using ReactiveUI;
using Window = Avalonia.Controls.Window;

namespace DrabeTia.Page.ViewModels
{
    public class GuestInvitationViewModel : ViewModelBase
    {
        
        /// <summary>
        /// 注册
        /// </summary>
        private const string RegisterUrl = "https://upass.account.example/register";

        /// <summary>
        /// 九转功能介绍链接
        /// </summary>
        private const string Zhuan9Url = "https://t.community.example/pid_206480673.shtml";
        
        private PrivotecObservableCollection<InvitationCardPage> pages;
        public PrivotecObservableCollection<InvitationCardPage> Pages
        {
            get => pages;
            set => this.RaiseAndSetIfChanged(ref pages, value);
        }
        
        /// <summary>
        /// Each command is built only when its property is first read, through Lazy, so
        /// constructing the view model creates no command.
        /// </summary>
        private readonly Lazy<ReactiveCommand<Window, Unit>> _registerCommand = new Lazy<ReactiveCommand<Window, Unit>>(() => ReactiveCommand.Create((Window window) =>
        {
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown,
                new[] {"游客", "邀请函", "一键注册"});
            var url = "https://upass.account.example/wechatlogin/wxscanyk";
            // If GetServerByDNCheck is unset or returns null, the original address is kept.
            url = CookieManager.GetServerByDNCheck?.Invoke(url) ?? url;
            // The placeholders are filled below in order: {0} is qsid, {1} the exe version, {2}
            // guname and {3} guserid; the other parameters are fixed or left empty.
            url += "?act=enter_client&guid=&qsid={0}&autoreg=0&version={1}&product=S01&ruserid=&source=&guname={2}&guserid={3}";
            var userEmail = "";
            var userId = "";
            // Without a token or its Info, guname and guserid are sent empty, giving for example
            // "...&guname=&guserid=".
            if (DataCenter.Current.UserToken != null && DataCenter.Current.UserToken.Info != null)
            {
                userEmail = DataCenter.Current.UserToken.Info.Account;
                userId = DataCenter.Current.UserToken.Info.UserID;
            }

            url = string.Format(url, 8012, ApplicationHelpers.GetExeVersion(), userEmail, userId);
            
            var obj = PageAPI.PageApiObject.GetObject();
            var openUrlInCef = BrowserCommand.OpenUrlInCef(url, obj, 640, 552, true, false, false, true, window);
            // The handler is static, so it can still save the login after this lambda has
            // returned.
            openUrlInCef.cefLoginHandler += OnCefLogin;
            // Stored so that ShowDialog can close the browser's window whatever the user answers.
            CurWindow = TopLevel.GetTopLevel(openUrlInCef) as Window;
        }));
        
        public ReactiveCommand<Window, Unit> RegisterCommand => _registerCommand.Value;
        
        private readonly Lazy<ReactiveCommand<Window, Unit>> _loginCommand = new Lazy<ReactiveCommand<Window, Unit>>(() => ReactiveCommand.CreateFromTask(async (Window window) =>
        {
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown,
                new[] {"游客", "邀请函", "立即登录"});
            // The invitation window is closed, if one was passed, before the restart prompt
            // appears.
            window?.Close();
            ShowDialog();
        }));

        private static Window CurWindow;
        /// <summary>
        /// Receives the credentials the browser reports and saves them as an OAuth-login record
        /// with the password kept and its expiry timestamp. The record becomes the active user, and
        /// the history is written to UserHistoryPath.
        /// </summary>
        public static void OnCefLogin(string account, string passwd, string exprtime, HxCefBrowser hxBrowser)
        {
            try
            {
                var record = new UserRecord
                {
                    InputedUserName = account,
                    IsPasswordSaved = true,
                    IsOAuthLogin = true,
                    ExpireTimestamp = exprtime,
                    SavedPassword = passwd
                };
                UserDataService.UserRecordHistory.SetActiveUser(record);
                UserDataService.UserRecordHistory.Save(UserDataService.UserHistoryPath);
            }
            catch
            {
                // Any failure while building, activating or saving the record is only logged; the
                // restart prompt is still shown.
                Logger.Error("用户登录配置文件写入错误", true);
            }
            
            ShowDialog();
        }
        
        public ReactiveCommand<Window, Unit> LoginCommand => _loginCommand.Value;

        /// <summary>
        /// Both answers close CurWindow if it is set and report the choice, so the browser window
        /// never outlives the prompt.
        /// </summary>
        private static void ShowDialog()
        {
            MessageBox.ShowConfirmBox("是否立即重启客户端？", result =>
            {
                switch (result)
                {
                    case MessageResult.Yes:
                        PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown,
                            new[] {"游客", "邀请函", "立即登录", "是"});
                        CurWindow?.Close();
                        
                        // On Yes, a new process is started and given a callback that closes the
                        // main controller, passing true to Closed.
                        ApplicationHelpers.StartNewProcess(
                            () =>
                            {
                                MainController.Instance.Close();
                                MainController.Instance.Closed(true);
                            });
                        break;
                    default:
                        CurWindow?.Close();
                        PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown,
                            new[] {"游客", "邀请函", "立即登录", "否"});
                        break;
                }
            });
        }
        
        public GuestInvitationViewModel()
        {
            var list = new PrivotecObservableCollection<InvitationCardPage>();

            // Only this card sets TappedTipsAction; tapping its tips reports the tap and opens the
            // feature introduction page in a maximized browser window.
            list.Add(new InvitationCardPage()
            {
                Name = "神奇九转",
                Image = FileHelpers.GetResBitmap("Images/9zhuan.png"),
                Tips = "马上掌握核心战法！",
                TappedTipsAction = () =>
                {
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new[]{"游客", "邀请函", "功能介绍"});
                    BrowserCommand.OpenUrlMaxWindow(Zhuan9Url);
                }
            });
            
            // This card has a name and image but no tips or tap action.
            list.Add(new InvitationCardPage()
            {
                Name = "新用户福利",
                Image = FileHelpers.GetResBitmap("Images/recommend.png")
            });
            
            // The complete list is assigned once through the setter, so a single change
            // notification carries all cards.
            Pages = list;
        }
    }
}
