/*
 * Drives the desktop client's window flow and session data through one shared controller instance.
 * After sign-in, LoginSuccess makes a new main window the application's main window, closes the
 * login window, loads the saved watchlist into WatchSecurityList and then starts the session
 * monitor. On exit, Close uploads that same list. The SMS flow has a required order:
 * ShowVerifycationSlider stores the key, phrase, ticket and signature from a successful slider
 * check and starts a 60-second countdown, and only then does CheckSMSVerifyCode send those stored
 * values with the code. The window helpers find a window by its type in the desktop lifetime and
 * do nothing when no such window is open.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using DrabeTia.Glue;
using DrabeTia.Mvvm.ViewModels;
using DrabeTia.Mvvm.Views;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Privotec.Core.Auth.V1;
using DrabeTia.Mvvm.Helpers;
using DrabeTia.UI.Avalonia.Controls;
using System.Timers;
using Timer = System.Timers.Timer;

namespace DrabeTia.Mvvm.Controller
{
    public class MainController
    {
        /// <summary>
        /// Shared instance; the public constructor still allows other instances, each with its own
        /// view model and its own stored verification values.
        /// </summary>
        public static MainController Instance { get; } = new MainController();
        public AuthPublicKeyV1 AuthPublicKey;
        /// <summary>
        /// Together with phrase and signature, set only by a successful slider check and read only
        /// by CheckSMSVerifyCode.
        /// </summary>
        private string ticket = string.Empty;
        private string phrase = string.Empty;
        private string signature = string.Empty;
        public MainController()
        {
            this.MainViewModel = new MainViewModel();
        }

        public MainViewModel MainViewModel { get; set; }

        internal void Close()
        {
            // Without a signed-in token there is no account to save under, so nothing is uploaded.
            if (DataCenter.Current.UserToken != null)
            {
                var uid = DataCenter.Current.UserToken.Info.Account;
                var inputPassword = DataCenter.Current.UserToken.Info.InputPassword;
                var list = WatchSecurityList;
                try
                {
                    Task.Run(() => UserCenter.UploadSelfStockAsyncB2C(uid, inputPassword, list)).GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                    PrivotecLog.Error(ex.ToString());
                }
            }
        }

        internal void MinimizeLoginWindow()
        {
            var classicAppLifetime = Avalonia.Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
            var loginWindow = classicAppLifetime.Windows.FirstOrDefault(w => w is LoginWindow);
            if (loginWindow is not null)
            {
                loginWindow.WindowState = WindowState.Minimized;
            }
        }

        internal void CloseLoginWindow()
        {
            var classicAppLifetime = Avalonia.Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
            var loginWindow = classicAppLifetime.Windows.FirstOrDefault(w => w is LoginWindow);
            if (loginWindow is not null)
            {
                loginWindow.Close();
            }

        }

        internal void ChangeMainWindowState(WindowState state)
        {
            var classicAppLifetime = Avalonia.Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
            var mainWindow = classicAppLifetime.Windows.FirstOrDefault(w => w is MainWindow);
            if (mainWindow is not null)
            {
                mainWindow.WindowState = state;
            }
        }

        internal void CloseMainWindow()
        {
            var classicAppLifetime = Avalonia.Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
            var mainWindow = classicAppLifetime.Windows.FirstOrDefault(w => w is MainWindow);
            if (mainWindow is not null)
            {
                mainWindow.Close();
            }
        }

        internal async Task SwitchSecurity(SecurityBase security)
        {
            if (security == null)
            {
                Logger.Info("SwitchSecurity security is NullOrEmpty", true);
                return;
            }
            // Fetches watch data for just this one security.
            var watch = await FetchHelper.FetchWatchListData(new List<Privotec.Core.Security>() { security.Security } );
            WatchSecurity result = null;
            // Matches the fetched entry by display string; a bad security skips the lookup, so the
            // quote view is given null.
            if (security.Security.IsBad() == false)
            {
                result = watch.First(t => t.Security.DisplayString == security.Security.DisplayString);
            }
            MainViewModel.QuoteViewModel.WatchSecurity = result;
        }

        /// <summary>
        /// Sets the selected tab index; LoginSuccess passes 0 to show the first tab.
        /// </summary>
        internal void NavigateTo(int v)
        {
            MainViewModel.SelectedTabIndex = v;
        }
        internal void NavigateTo(RequestListEventArgs args)
        {
            MainViewModel.ChangePage(args);
        }

        public List<Privotec.Core.Security> WatchSecurityList { get; set; }

        internal async Task LoginSuccess()
        {
            var classicAppLifetime = Avalonia.Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
            var mainWindow = new MainWindow();
            // Showing the main window before the login window closes keeps one window open
            // throughout, so closing the login window does not trigger a shutdown on last window
            // close.
            classicAppLifetime.MainWindow = mainWindow;
            mainWindow.Show();
            var loginWindow = classicAppLifetime.Windows.FirstOrDefault(w => w is LoginWindow);
            loginWindow?.Close();
            DataCenter.Current.MarketInitial += MarketInitialService.Instance.MarketInitialHandler;

            var uid = DataCenter.Current.UserToken.Info.Account;
            var inputPassword = DataCenter.Current.UserToken.Info.InputPassword;
            // Runs only after the window switch, so the main window is already visible while the
            // watchlist loads.
            var stamp = await UserCenter.QuerySelfStockStampAsyncB2C(uid, inputPassword, 0);
            WatchSecurityList = stamp.Securities;
            NavigateTo(0);
            Privotec.Core.Protocols.Logger.Info("StartSessionMonitor", true);
            // Awaited last, so the returned task completes only when StartSessionMonitor does.
            await DataCenter.Current.StartSessionMonitor();
        }

        /// <summary>
        /// Counts down from duration by step seconds. With duration 60 and step 1, action first
        /// gets (60, 60) immediately, then (60, 59) and so on each second, and the timer stops
        /// after (60, 0); later calls come from the timer's thread, not the caller's.
        /// </summary>
        internal void StartTimer(double duration, double step, Action<double, double> action)
        {
            var t = new Timer(step * 1000);
            var current = duration;
            action.Invoke(duration, current);
            t.Elapsed += (s, args) =>
            {
                current -= step;
                action.Invoke(duration, current);
                // Stops on less-or-equal, so a step that does not divide the duration still ends:
                // 10 with step 3 reports 7, 4, 1 and -2, then stops.
                if (current <= 0)
                    t.Enabled = false;
            };
            t.Enabled = true;
        }

        internal void ShowVerifycationSlider(string phonenumber, Action<double, double> timerAction,
            Action<string> errorAction, Action closeAction)
        {
            var classicAppLifetime = Avalonia.Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
            var verificationSlider = new VerificationSlider();
            // Captured so that Closed can report the last slider error; a success clears it, so
            // closing after a success reports nothing.
            var errorMessage = string.Empty;
            verificationSlider.OnSuccess = (authPublicKey, phrase, ticket, signature) =>
            {
                AuthPublicKey = authPublicKey;
                this.phrase = phrase;
                this.ticket = ticket;
                this.signature = signature;
                // An empty string clears any error the caller is showing.
                errorAction.Invoke("");
                errorMessage = string.Empty;
                StartTimer(60, 1, timerAction);
            };
            verificationSlider.OnError = msg =>
            {
                errorMessage = msg;
                PrivotecLog.Error(msg);
            };
            verificationSlider.Closed += (s, e) =>
            {
                if (!string.IsNullOrEmpty(errorMessage))
                    errorAction.Invoke(errorMessage);
                closeAction.Invoke();
            };
            verificationSlider.PhoneNumber = phonenumber;
            var loginWindow = classicAppLifetime.Windows.FirstOrDefault(w => w is LoginWindow);
            if (loginWindow is not null)
            {
                verificationSlider.Topmost = true;
                // The slider opens as a dialog owned by the login window; when no login window is
                // open, it is never shown and none of the callbacks run.
                verificationSlider.ShowDialog(loginWindow);
            }

        }

        internal async Task<string> CheckSMSVerifyCode(string verifyCode, string phoneNumber)
        {
            // Sends the values saved by the latest slider success; until one succeeds, the fields
            // keep their initial values.
            var respSend = await AuthCenter.CheckVerifyCode(verifyCode, phoneNumber, AuthPublicKey, this.phrase, this.ticket, this.signature, "86");
            return respSend;
        }
    }
}
