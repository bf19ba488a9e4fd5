/*
 * Starts the embedded Chromium runtime (CEF) before the XAML loads, shows a login window as the
 * main window and keeps CEF's message loop running. On macOS, or when run with
 * --external-message-pump, CEF uses an external pump. In that mode a 10 ms timer and CEF's own
 * scheduling callback both post DoMessageLoopWork to the UI thread; otherwise CEF runs its own
 * multithreaded loop. On exit the timer is disposed and CEF is shut down on the UI thread. The
 * cookie helpers copy a "name=value; ..." string into CEF's global cookie store for a fixed list
 * of hosts, and do nothing until CEF is initialized.
 */
using System;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using ReactiveUI;
using System.Threading;
using Avalonia.Threading;
using CefNet;
using Avalonia.Controls;
using System.Linq;
using DrabeTia.Page;
using CefNet.Avalonia.PrivotecCef;
using System.Reflection;
using Privotec.Sdk;
using System.Threading.Tasks;
using System.Text;
using Privotec.Core.Protocols;
using System.IO;
using DrabeTia.Util;
using DrabeTia.B2CApp.Views;
using DrabeTia.B2CApp.B2CCore.Linux;

namespace DrabeTia.B2CApp
{
    public class App : Application
    {
        private AutoSuspendHelper suspendHelper;

        private const string privotecIconStr = "avares://DrabeTia.B2CApp/PrivotecIcon.ico";

        // Log 路径
        const string PRIVOTEC_LOG_FOLDER = "privotecLog";

        private CefAppImpl cefApp;

        public static WindowIcon WindowIcon { get; private set; }

        /// <summary>
        /// Created only in external-pump mode; stays null otherwise, hence the null-conditional
        /// Dispose on exit.
        /// </summary>
        private Timer messagePump;

        /// <summary>
        /// Milliseconds, used as both the first delay and the repeat period of messagePump.
        /// </summary>
        private int messagePumpDelay = 10;

        public override void Initialize()
        {
            // 日志初始化
            Logger.Info("Initialize");

            WindowIcon = PushJobExtension.LoadWindowIconByAvaloniaUrl(privotecIconStr);
            // Must be set before InitCef, because the CEF settings build their LogFile path from
            // this folder.
            PrivotecLog.LocalFilePath = Path.Combine(AppPath.AppDataFileFolder, PRIVOTEC_LOG_FOLDER);
            Logger.DebugLogLevel = 3;

            // 主程序不需要捕获信号，确保 CEF 初始化不会触发任何信号处理
            X11SigsegHandler.SaveSigsegvHandler();

            // cef 初始化
            InitCef();

            // 恢复捕获信号
            X11SigsegHandler.RestoreSigsegvHandler();

            Logger.Info("InitCef");

            AvaloniaXamlLoader.Load(this);

            // The suspend helper is created before the suspension host is configured and before it
            // is told initialization is complete.
            suspendHelper = new AutoSuspendHelper(this.ApplicationLifetime);
            RxApp.SuspensionHost.SetupDefaultSuspendResume(new DummySuspensionDriver());

            suspendHelper.OnFrameworkInitializationCompleted();
            // Lets Encoding.GetEncoding return Windows code-page encodings, which .NET Core
            // doesn't provide by default.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        // 登录窗口
        private LoginWindow loginWindow = null;
        public LoginWindow LoginWindow { get { return loginWindow; } private set { loginWindow = value; } }

        public override void OnFrameworkInitializationCompleted()
        {
            Logger.Info("OnFrameworkInitializationCompleted");
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            {
                // Closing the login window alone does not end the app; something must call
                // Shutdown explicitly.
                desktop.ShutdownMode = ShutdownMode.OnExplicitShutdown;

                // 登录窗口
                LoginWindow = new LoginWindow();
                desktop.MainWindow = LoginWindow;
                LoginWindow.Icon = WindowIcon;

                desktop.Startup += DesktopStartup;
                desktop.Exit += DesktopExit;
            }

            base.OnFrameworkInitializationCompleted();
        }

        public override void RegisterServices()
        {
            // the fonts of FontManagerImpl reach Avalonia 11 as FontManagerOptions (Program.BuildAvaloniaApp)
            base.RegisterServices();
        }

        private void DesktopStartup(object sender, ControlledApplicationLifetimeStartupEventArgs e)
        {
            // Uses the same test as InitCef, so the timer runs only when CEF was set up with
            // ExternalMessagePump.
            if (PlatformInfo.IsMacOS || Environment.GetCommandLineArgs().Contains("--external-message-pump"))
            {
                // The timer fires on a pool thread, so each tick posts the CEF work to the UI
                // thread instead of running it there.
                messagePump = new Timer(_ => Dispatcher.UIThread.Post(CefApi.DoMessageLoopWork), null, messagePumpDelay, messagePumpDelay);
            }
        }

        private void DesktopExit(object sender, ControlledApplicationLifetimeExitEventArgs e)
        {
            // Exit may arrive off the UI thread; both branches do the same cleanup. InvokeAsync is
            // not awaited, so this handler can return before shutdown runs.
            if (Dispatcher.UIThread.CheckAccess())
            {
                messagePump?.Dispose();
                cefApp?.Shutdown();
            }
            else
            {
                Dispatcher.UIThread.InvokeAsync(() =>
                {
                    messagePump?.Dispose();
                    cefApp?.Shutdown();
                });
            }
        }

        internal void InitCef()
        {
            string projectPath;
            // macOS forces the external pump whatever the command line says.
            bool externalMessagePump = Environment.GetCommandLineArgs().Contains("--external-message-pump");
            if (PlatformInfo.IsMacOS)
            {
                externalMessagePump = true;
                // The framework is found inside the app bundle located by GetProjectPath; an
                // exception from that call leaves InitCef, since it sits before the try block.
                projectPath = System.IO.Path.Combine(GetProjectPath(), "Contents", "Frameworks", "Chromium Embedded Framework.framework");
            }
            else
            {
                projectPath = Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "cef");
            }
            Logger.Info(projectPath);

            // MultiThreadedMessageLoop and ExternalMessagePump are always opposite, so exactly one
            // loop mode is on.
            var cefSettings = new CefSettings
            {
                MultiThreadedMessageLoop = !externalMessagePump,
                ExternalMessagePump = externalMessagePump,
                NoSandbox = true,
                WindowlessRenderingEnabled = true,
                LocalesDirPath = Path.Combine(projectPath, "Resources", "locales"),
                ResourcesDirPath = Path.Combine(projectPath, "Resources"),
                LogSeverity = CefLogSeverity.Warning,
                LogFile = System.IO.Path.Combine(PrivotecLog.LocalFilePath, "cefLog.log"),
                IgnoreCertificateErrors = false,
                UncaughtExceptionStackSize = 8,
                Locale = "zh-CN"
            };

            try
            {
                cefApp = new CefAppImpl();
                // Set before Initialize so scheduling requests CEF makes during startup already
                // reach the handler.
                cefApp.ScheduleMessagePumpWorkCallback = OnScheduleMessagePumpWork;

                cefApp?.Initialize(Path.Combine(projectPath, "Release"), cefSettings);
                // Reached only if Initialize does not throw; on failure the messages are logged
                // and the flag keeps its earlier value.
                CefControl.IsInitCefSuccess = true;
            }
            catch (Exception ex)
            {
                Logger.Info(ex.Message);
                Logger.Info(ex.InnerException?.Message);
            }
        }

        /// <summary>
        /// Called by CEF with the delay before it next wants DoMessageLoopWork; for example, 0
        /// posts at once and 5 posts after about 5 ms. Being async void, it catches its own
        /// exceptions so none escape unobserved.
        /// </summary>
        private async void OnScheduleMessagePumpWork(long delayMs)
        {
            try
            {
                await Task.Delay((int)delayMs);
                Dispatcher.UIThread.Post(CefApi.DoMessageLoopWork);
            }
            catch (Exception ex)
            {
                Logger.Warning(ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Walks up from the entry assembly's folder until a folder has the expected name. For
        /// example, /Apps/iFinD.Mvvm.app/Contents/MacOS reaches /Apps/iFinD.Mvvm.app after two
        /// steps; reaching the path root first throws DirectoryNotFoundException.
        /// </summary>
        private static string GetProjectPath()
        {
            var projectDir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            var projectName = PlatformInfo.IsMacOS ? "iFinD.Mvvm.app" : "iFinD.Mvvm";
            var root = Path.GetPathRoot(projectDir);

            while (Path.GetFileName(projectDir) != projectName)
            {
                if (projectDir == root)
                {
                    throw new DirectoryNotFoundException("Could not find the project directory.");
                }

                projectDir = Path.GetDirectoryName(projectDir);
            }

            return projectDir;
        }

        internal void SetCookieData(string cookies)
        {
            if (string.IsNullOrEmpty(cookies))
            {
                return;
            }

            // Each entry is split at its first '=' only; the key is trimmed but the value is not,
            // and entries without '=' are skipped. For example, "a=1; b=x=y" yields a → 1 and b →
            // x=y.
            var cks = cookies.Split(";");
            foreach (var ck in cks)
            {
                if (string.IsNullOrEmpty(ck))
                    continue;
                string[] cookie = ck.Split('=', 2);
                if (cookie.Length < 2)
                    continue;
                string cookieKey = cookie[0].Trim();
                string cookieValue = cookie[1];

                // Every pair is set on each of the 11 hosts below. Each result overwrites
                // succeeded and none is checked, so a failure on one host does not stop the rest.
                bool succeeded = Cef_SetCookie("http://.portal.example", ".portal.example", cookieKey, cookieValue);
                succeeded = Cef_SetCookie("http://.partner.example", ".partner.example", cookieKey, cookieValue);
                succeeded = Cef_SetCookie("http://search.example", "search.example", cookieKey, cookieValue);
                succeeded = Cef_SetCookie("http://x.portal.example", "x.portal.example", cookieKey, cookieValue);
                succeeded = Cef_SetCookie("http://d.portal.example", "d.portal.example", cookieKey, cookieValue);
                succeeded = Cef_SetCookie("http://t.portal.example", "t.portal.example", cookieKey, cookieValue);
                succeeded = Cef_SetCookie("http://backtest.portal.example", "backtest.portal.example", cookieKey, cookieValue);

                succeeded = Cef_SetCookie("http://.static.example", ".static.example", cookieKey, cookieValue);

                succeeded = Cef_SetCookie("http://news.portal.example", "news.portal.example", cookieKey, cookieValue);
                succeeded = Cef_SetCookie("http://upass.portal.example", "upass.portal.example", cookieKey, cookieValue);

                succeeded = Cef_SetCookie("http://sp.portal.example", "sp.portal.example", cookieKey, cookieValue);
            }
        }

        /// <summary>
        /// Returns false without touching CEF if it isn't initialized, if no global cookie manager
        /// is returned, or if the URL is empty.
        /// </summary>
        internal static bool Cef_SetCookie(string strURL, string strDomain, string strName, string strValue
            , string strPath = null, bool bHttpsOnly = false, bool bHttpOnly = false)
        {
            if (!CefNetApplication.IsInitialized)
            {
                return false;
            }
            CefCookieManager refCookieManager = CefCookieManager.GetGlobalManager(null);
            if (refCookieManager == null)
                return false;
            if (string.IsNullOrEmpty(strURL)) return false;
            // Starts from the default struct; an empty name, value, domain or path leaves that
            // field unset.
            var cookie = default(CefCookie);
            if (!string.IsNullOrEmpty(strName)) cookie.Name = strName;
            if (!string.IsNullOrEmpty(strValue)) cookie.Value = strValue;
            if (!string.IsNullOrEmpty(strDomain)) cookie.Domain = strDomain;
            // With HasExpires false CEF treats this as a session cookie, so the 30-day Expires
            // below is not applied.
            cookie.HasExpires = false;
            cookie.HttpOnly = bHttpOnly;
            cookie.Secure = bHttpsOnly;
            if (!string.IsNullOrEmpty(strPath)) cookie.Path = strPath;
            cookie.Creation = CefTime.FromDateTime(DateTime.Now);
            cookie.Expires = CefTime.FromDateTime(DateTime.Now.AddDays(30));
            cookie.LastAccess = cookie.Creation;
            // Passes no completion callback and returns SetCookie's own result.
            return refCookieManager.SetCookie(strURL, cookie, null);
        }
    }
}
