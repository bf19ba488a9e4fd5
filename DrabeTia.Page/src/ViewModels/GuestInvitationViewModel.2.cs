/*
 * Backs the guest invitation view: two cards, one of which opens a feature page in a maximized
 * browser window, plus register and login commands. Registration opens an embedded browser page
 * whose login callback, OnCefLogin, stores the returned account as the active saved user and then
 * asks whether to restart. Login closes the given window and asks the same question. The static
 * CurWindow, set when the registration browser opens, is what the restart dialog closes on either
 * answer. Each user action also sends an action through PrivotecCbas.Current.SendAction.
 */
#region

using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Reactive;
using System.Reactive.Concurrency;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Threading;
using CefNet;
using CefNet.Avalonia.PrivotecCef;
using DrabeTia.Glue;
using DrabeTia.Page.BrowserAPI;
using DrabeTia.Page.Controller;
using DrabeTia.UI.Avalonia.Helpers;
using DrabeTia.Util;
using ReactiveUI;
using DataItemType = DrabeTia.Glue.DataItemType;
using Privotec.Api.Quotes;
using Privotec.Core;
using Privotec.Core.Base;
using Privotec.Core.DataModel.Page.Security;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using Privotec.Sdk.Diff;
using DrabeTia.Page.Helpers;
using Privotec.Cbas;
using DrabeTia.Resources;
using DrabeTia.Util.Extensions;
using DrabeTia.Widgets;
using MessageBox = DrabeTia.Widgets.MessageBox;
using ReactiveCommand = ReactiveUI.ReactiveCommand;
using UserControl = Avalonia.Controls.UserControl;
using Privotec.Core.Common;

#endregion


namespace DrabeTia.Page.ViewModels
{
    public class GuestInvitationViewModel : ViewModelBase
    {
        private const string RegisterUrl = "https://account.example/register";
        private const string Zhuan9Url = "https://community.example/nine-turn.shtml";

        public ObservableCollection<InvitationCardPage> Pages
        {
            get => pages;
            set => this.RaiseAndSetIfChanged(ref pages, value);
        }

         private ObservableCollection<InvitationCardPage> pages;


        public GuestInvitationViewModel()
        {
            // Only the first card reacts to a tap; the second has no TappedTipsAction.
            Pages = new ObservableCollection<InvitationCardPage>
            {
                new() { Name = "神奇九转", 
                    Image = FileHelpers.GetResBitmap("Images/9zhuan.png"),
                    Tips = "马上掌握核心战法！", 
                    TappedTipsAction = () =>
                    {
                        PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "游客","邀请函","功能介绍");
                        BrowserCommand.OpenUrlMaxWindow(Zhuan9Url);
                    }
                },
                new() { Name = "新用户福利", Image = FileHelpers.GetResBitmap("Images/recommend.png") }
            };
        }

        /// <summary>
        /// Stores the account as an OAuth login with the password saved and its expiry, makes it
        /// the active user and writes the history file. A failed write is only logged, and the
        /// restart question is shown either way.
        /// </summary>
        public static void OnCefLogin(string account,string passwd,string exprtime,HxCefBrowser hxBrowser)
        {
            try
            {
                var userRecord = new UserRecord
                {
                    InputedUserName = account,
                    IsPasswordSaved = true,
                    IsOAuthLogin = true,
                    ExpireTimestamp = exprtime,
                    SavedPassword = passwd
                };

                UserDataService.UserRecordHistory.SetActiveUser(userRecord);
                UserDataService.UserRecordHistory.Save(UserDataService.UserHistoryPath);
            }
            catch
            {
                Logger.Error("用户登录配置文件写入错误");
            }

            ShowDialog();
        }

        /// <summary>
        /// Shared across instances and set only by the register command; on the login path it may
        /// be null, and the ?. calls then do nothing.
        /// </summary>
        private static Window CurWindow;

        /// <summary>
        /// Yes closes CurWindow and starts a new process, closing the main controller in the
        /// callback; every other answer only closes CurWindow and reports the refusal.
        /// </summary>
        private static void ShowDialog()
        {
            MessageBox.ShowConfirmBox("是否立即重启客户端？", result =>
            {
                switch (result)
                {
                    case MessageResult.Yes:
                        PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "游客","邀请函","立即登录","是");
                        CurWindow?.Close();
                        ApplicationHelpers.StartNewProcess(() =>
                        {
                            MainController.Instance.Close();
                            MainController.Instance.Closed(true);
                        });
                        break;
                    case MessageResult.No:
                    default:
                        CurWindow?.Close();
                        PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "游客","邀请函","立即登录","否");
                        break;
                }
            });
        }
        
        /// <summary>
        /// The four placeholders are filled below; the account and user id stay empty when there is
        /// no token or token info.
        /// </summary>
        private readonly Lazy<ReactiveCommand<Window,Unit>> _registerCommand = new (() =>
        {
            return ReactiveCommand.Create<Window>(window =>
            {
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "游客", "邀请函", "一键注册");
                var url = "https://account.example/wechatlogin/wxscanyk?act=enter_client&guid=&qsid={0}&autoreg=0&version={1}&product=S01&ruserid=&source=&guname={2}&guserid={3}";
                var cb = "";
                var id = "";
                if (DataCenter.Current.UserToken != null && DataCenter.Current.UserToken.Info != null)
                {
                    cb = DataCenter.Current.UserToken.Info.Account;
                    id = DataCenter.Current.UserToken.Info.UserID;
                }
                var pageUrl = string.Format(url, "8012", ApplicationHelpers.GetExeVersion(), cb, id);
                var api = PageAPI.PageApiObject.GetObject();
                var hxBrowser = BrowserCommand.OpenUrlInCef(pageUrl, api, window: window);
                // The browser's login callback leads to OnCefLogin, and the browser's parent
                // window is kept so the restart dialog can close it.
                hxBrowser.cefLoginHandler += OnCefLogin;                
                CurWindow = Helper.GetParentWindow(hxBrowser);
            });
        });
        
        private readonly Lazy<ReactiveCommand<Window,Unit>> _loginCommand = new (() =>
        {
            return ReactiveCommand.Create<Window>(async window =>
            {
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "游客","邀请函","立即登录");
                // The given window is closed before the restart question, and a null window is
                // skipped.
                window?.Close();
                ShowDialog();
            });
        });
        
        public ReactiveCommand<Window,Unit> RegisterCommand => _registerCommand.Value;
        public ReactiveCommand<Window,Unit> LoginCommand => _loginCommand.Value;

    }
}
