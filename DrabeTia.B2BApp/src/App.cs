/*
 * Sets up the shared desktop application before any window opens: it merges theme styles and resource dictionaries, binds the product a subclass supplies, points
 * logging and product configuration at their folders, and starts the embedded Chromium runtime.
 * Initialize fixes the order. The product must be registered before its XML path and resource
 * folder are read, and the log folder must be set before InitCef builds the browser log path from
 * it. With an external message pump, CEF asks for work through a callback that becomes a delayed
 * post on the UI dispatcher. Helpers detect a second running copy and write cookies to many hosts
 * through the global CEF cookie manager.
 */
using Avalonia;
using Avalonia.ReactiveUI;
using Avalonia.Win32;
using Avalonia.X11;
using ReactiveUI;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Avalonia.Markup.Xaml.MarkupExtensions;
using CefNet;
using Avalonia.Threading;
using Avalonia.Media;
using Avalonia.Platform;
using DrabeTia.Page;
using DrabeTia.Util;
using DrabeTia.UI.Avalonia;
using DrabeTia.Util.Platform;
using DrabeTia.B2BApp.B2BCore;
using Privotec.Core.Protocols;
using DrabeTia.B2BApp.B2BCore.Linux;
using Avalonia.Media.Imaging;
using Avalonia.Styling;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Controls;
using CefNet.Avalonia.PrivotecCef;
using AppPath = DrabeTia.Util.AppPath;


namespace DrabeTia.B2BApp
{
    internal abstract class App : Application
    {


        private const string PRIVOTEC_LOG_FOLDER = "privotecLog";

        /// <summary>
        /// Holds the CEF application object after InitCef returns; it stays null if construction
        /// throws.
        /// </summary>
        private CefAppImpl _cefApp;

        /// <summary>
        /// Called on every Initialize, but only the first product handed to
        /// B2BProduct.InitializedProduct is kept.
        /// </summary>
        protected abstract B2BProduct GetSpecialProduct();

        public bool IsPreRelease { get; set; }

        public virtual string ProductTypeName { get; protected set; }

        public static WindowIcon WindowIcon { get; private set; }

        public override void Initialize()
        {
            // ProductTypeName is null unless a subclass sets or overrides it.
            Name = ProductTypeName;
            SetStyles();
            SetResources();

            // Must run before the lines below, which read B2BProduct.Current for the XML path,
            // resource folder and product name; with Current still null they would throw.
            B2BProduct.InitializedProduct(GetSpecialProduct());
            PrivotecLog.LocalFilePath = Path.Combine(AppPath.AppDataFileFolder, PRIVOTEC_LOG_FOLDER);
            Logger.DebugLogLevel = 3;
            ProductConfigB2B.Current.Init(B2BProduct.Current.ProductXmlPath);
            DrabeTia.B2B.Modules.DayLive.DayLiveRecord.ServerUri = new Uri(ProductConfigB2B.Current.GetProductXmlValue("DayLiveUrl"));
            WindowIcon = (Path.Combine(B2BProduct.Current.B2BResourcesPath, "Privotec.App.ico")).LoadWindowIconByUrl();
            ApplicationHelpers.ApplicationName = B2BProduct.Current.ProductName;

            // The helper is created from the lifetime, then the suspension host is configured, and
            // only then is the helper told that framework initialization completed.
            var Helper = new AutoSuspendHelper(ApplicationLifetime);
            RxApp.SuspensionHost.SetupDefaultSuspendResume(new DummySuspensionDriver());
            Helper.OnFrameworkInitializationCompleted();

            // .NET 5 ships only a few encodings by default; registering this provider makes legacy
            // code pages available to Encoding.GetEncoding elsewhere.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // The SIGSEGV handler is saved before CEF starts and restored right after, so a
            // handler installed during CEF initialization does not stay in place; InitCef must
            // stay between these two calls.
            X11SigsegHandler.SaveSigsegvHandler();

            InitCef();

            X11SigsegHandler.RestoreSigsegvHandler();
        }

        protected bool CheckedIsRunning()
        {
            var currentProcess = Process.GetCurrentProcess();
            // On Linux the check lists open files of processes named after the executable and
            // counts lines containing this process's full path. The current process contributes
            // one line, so two or more means another copy. Each quote in the name becomes '\'' so
            // the shell reads it literally, e.g. a'b becomes 'a'\''b'.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                var fullName = currentProcess.MainModule.FileName;
                var filename = Path.GetFileName(fullName);
                var count = MyAppBuilderDesktopExtensions.PlatfromFormulas.ExecuteCommand("lsof -c '" + filename.Replace("'", "'\\''") + "' | grep txt").Where(item => item.Contains(fullName)).Count();

                if (count > 1)
                {
                    return true;
                }

                return false;
            }
            else
            {
                // Elsewhere the current process is excluded by Id, and the result is true when
                // any other process shares the name.
                if (Process.GetProcessesByName(currentProcess.ProcessName).Where(item => item.Id != currentProcess.Id).Count() > 0)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Colour schemes are added first, then base control styles, then extended styles, and last
        /// one icon set.
        /// </summary>
        private void SetStyles()
        {
            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/ColorSchemes/Default.xaml")
            });
            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/ColorSchemes/ColorsDark.xaml")
            });


            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Styles/DataGrid.xaml")
            });

            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Styles/FocusAdorner.xaml")
            });
            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Styles/TextBlock.xaml")
            });
            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Styles/ItemsControl.xaml")
            });
            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Styles/ListBox.xaml")
            });
            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Styles/ListBoxItem.xaml")
            });
            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Styles/Button.xaml")
            });

            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Styles/Window.xaml")
            });

            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Styles/TabItem.xaml")
            });
            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Styles/TabControl.xaml")
            });

            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Styles/TextBox.xaml")
            });
            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Styles/ContextMenu.xaml")
            });
            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Styles/MenuItem.xaml")
            });

            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Styles/ScrollBar.xaml")
            });
            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Styles/ScrollViewer.xaml")
            });

            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Styles/ToolTip.xaml")
            });

            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/StylesEx/HeaderButton.xaml")
            });
            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/StylesEx/PrivotecTabControl.xaml")
            });
            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/StylesEx/PrivotecRadioButton.xaml")
            });
            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/StylesEx/PrivotecCheckBox.xaml")
            });
            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/StylesEx/PrivotecComboBox.xaml")
            });
            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/StylesEx/TextCheckBox.xaml")
            });
            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/StylesEx/IconRadioButton.xaml")
            });
            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/StylesEx/BlockRadio.xaml")
            });


            // FlashMode.IsLongMode picks IconsNew.xaml, otherwise Icons.xaml.
            Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri($"avares://DrabeTia.UI.Avalonia/Theme/Styles/Icons/Icons{(FlashMode.IsLongMode ? "New" : "")}.xaml")
            });
        }

        private void SetResources()
        {
            // This wrapper holding the dark colour table is built first but merged only after the
            // mode-dependent colour table, so it sits later in MergedDictionaries.
            var resource = new ResourceDictionary();
            resource.MergedDictionaries.Add(new ResourceInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/ColorSchemes/NewColorsDark.xaml")
            });

            Resources.MergedDictionaries.Add(new ResourceInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Svgs/DrawingGroup.xaml")
            });
            Resources.MergedDictionaries.Add(new ResourceInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Svgs/DrawingImage.xaml")
            });
            Resources.MergedDictionaries.Add(new ResourceInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Svgs/GeometryGroup.xaml")

            });

            Resources.MergedDictionaries.Add(new ResourceInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/PrivotecConvers/PrivotecConversRes.axaml")
            });

            Resources.MergedDictionaries.Add(new ResourceInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/Fonts.xaml")
            });

            Resources.MergedDictionaries.Add(new ResourceInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.Page/Resource.xaml")
            });

            Resources.MergedDictionaries.Add(new ResourceInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri("avares://DrabeTia.B2BApp/B2BBase/Converter/PrivotecB2BConversRes.axaml")
            });

            Resources.MergedDictionaries.Add(new ResourceInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
            {
                Source = new Uri($"avares://DrabeTia.UI.Avalonia/Theme/ColorSchemes/NewColors{(FlashMode.IsLightMode ? "Light" : "Dark")}.xaml")
            });

            Resources.MergedDictionaries.Add(resource);

            // Long mode appends the light base and colour dictionaries after every other merged
            // dictionary.
            if (FlashMode.IsLongMode)
            {
                Resources.MergedDictionaries.Add(new ResourceInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
                {
                    Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/NewStyles/Light/Base.axaml")
                });
                Resources.MergedDictionaries.Add(new ResourceInclude(new Uri("avares://DrabeTia.B2BApp/Styles"))
                {
                    Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/NewStyles/Light/Colors.axaml")
                });
            }
        }





        /// <summary>
        /// Success sets CefControl.IsInitCefSuccess. A failure inside the try is only logged,
        /// leaving that flag unchanged and making Cef_SetCookie return false.
        /// </summary>
        public void InitCef()
        {
            // The --external-message-pump argument turns on external pumping, and macOS always
            // forces it. The UI thread then drives CEF through OnScheduleMessagePumpWork instead
            // of a CEF message-loop thread, so MultiThreadedMessageLoop gets the opposite value.
            bool externalMessagePump = Environment.GetCommandLineArgs().Contains("--external-message-pump");

            string packageCefPath;
            if (PlatformInfo.IsMacOS)
            {
                externalMessagePump = true;
                // GetProjectPath runs before the try block, so its exception escapes InitCef and
                // Initialize.
                packageCefPath = Path.Combine(GetProjectPath(), "Contents", "Frameworks", "Chromium Embedded Framework.framework");
            }
            else
            {
                packageCefPath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "cef");
            }

            Logger.Info(packageCefPath, true);
            // Browser subprocesses run a separate executable in the exe entry folder; only Windows
            // adds the .exe suffix.
            string cefPath = Path.Combine(AppPath.ExeEntryFolder, PlatformInfo.IsWindows ? "Privotec.Web.exe" : "Privotec.Web");

            // The CEF log file lies under PrivotecLog.LocalFilePath, so Initialize must set that
            // path before calling this method.
            CefSettings cefSettings = new()
            {
                MultiThreadedMessageLoop = !externalMessagePump,
                ExternalMessagePump = externalMessagePump,
                NoSandbox = true,
                WindowlessRenderingEnabled = true,
                LocalesDirPath = Path.Combine(packageCefPath, "Resources", "locales"),
                ResourcesDirPath = Path.Combine(packageCefPath, "Resources"),
                LogSeverity = CefLogSeverity.Warning,
                LogFile = Path.Combine(PrivotecLog.LocalFilePath, "cefLog.log"),
                IgnoreCertificateErrors = false,
                UncaughtExceptionStackSize = 8,
                Locale = "zh-CN",
                BrowserSubprocessPath = cefPath,
            };

            try
            {
                _cefApp = new CefAppImpl
                {
                    ScheduleMessagePumpWorkCallback = OnScheduleMessagePumpWork,
                };

                // Binaries load from the Release subfolder of the package path.
                _cefApp?.Initialize(Path.Combine(packageCefPath, "Release"), cefSettings);
                Privotec.Sdk.CefControl.IsInitCefSuccess = true;
            }
            catch (Exception ex)
            {
                // The inner message may be null. Nothing is rethrown, so startup continues without
                // a browser.
                Logger.Info(ex.Message, true);
                Logger.Info(ex.InnerException?.Message, true);
            }
        }
        /// <summary>
        /// CEF passes a delay in milliseconds. This waits that long and then posts one
        /// DoMessageLoopWork to the UI dispatcher, so CEF work runs on the UI thread; a delay of 0
        /// posts at once. Being async void, it returns to CEF before the wait ends.
        /// </summary>
        private async void OnScheduleMessagePumpWork(long delayMs)
        {
            await Task.Delay((int)delayMs);
            Dispatcher.UIThread.Post(CefApi.DoMessageLoopWork, DispatcherPriority.Normal);
        }

        /// <summary>
        /// Walks up from the entry assembly folder to the first folder with the bundle name; the
        /// start folder itself counts. /Applications/norreRio.Mvvm.app/Contents/MacOS yields
        /// /Applications/norreRio.Mvvm.app after two steps. Reaching the path root throws
        /// DirectoryNotFoundException.
        /// </summary>
        private static string GetProjectPath()
        {
            var directoryName = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            var projectDirectoryName = PlatformInfo.IsMacOS ? "norreRio.Mvvm.app" : "norreRio.Mvvm";

            var path = Path.GetPathRoot(directoryName);
            while (Path.GetFileName(directoryName) != projectDirectoryName)
            {
                directoryName = Path.GetDirectoryName(directoryName);
                if (directoryName == path)
                {
                    throw new DirectoryNotFoundException("Could not find the project directory.");
                }
            }
            return directoryName;
        }



        #region =========修改cookie===========

        /// <summary>
        /// Splits on ';' and then on the first '=', trimming only the name: "a=1; b=x=y" gives
        /// a="1" and b="x=y". Null or empty input does nothing, and pieces that are empty or lack
        /// '=' are skipped. The results of Cef_SetCookie are ignored.
        /// </summary>
        private void SetCookieData(string cookies)
        {
            if (string.IsNullOrEmpty(cookies))
            {
                return;
            }

            var cookieArray = cookies.Split(";");
            foreach (var item in cookieArray)
            {
                if (string.IsNullOrEmpty(item))
                {
                    continue;
                }

                var kv = item.Split('=', 2);
                if (kv.Length < 2)
                {
                    continue;
                }
                var cookieName = kv[0].Trim();
                var cookieValue = kv[1];

                // Every pair is written to each host below. URL and domain usually name the same
                // host, where a leading dot widens the domain to subdomains; one URL is paired
                // with a different domain.
                Cef_SetCookie("http://.quotes-portal.example", ".quotes-portal.example", cookieName, cookieValue);
                Cef_SetCookie("http://.partner-site.example", ".partner-site.example", cookieName, cookieValue);
                Cef_SetCookie("http://search-portal.example", "search-portal.example", cookieName, cookieValue);
                Cef_SetCookie("http://x.quotes-portal.example", "x.quotes-portal.example", cookieName, cookieValue);

                Cef_SetCookie("http://d.quotes-portal.example", "d.quotes-portal.example", cookieName, cookieValue);
                Cef_SetCookie("http://t.quotes-portal.example", "t.quotes-portal.example", cookieName, cookieValue);
                Cef_SetCookie("http://backtest.quotes-portal.example", "backtest.quotes-portal.example", cookieName, cookieValue);
                Cef_SetCookie("http://.static-assets.example", ".partner-site.example", cookieName, cookieValue);
                Cef_SetCookie("http://news.quotes-portal.example", "news.quotes-portal.example", cookieName, cookieValue);
            }
        }

        /// <summary>
        /// Returns false without touching CEF when the runtime isn't initialized, no global manager
        /// is returned or the URL is empty. Otherwise it returns SetCookie's result, called with no
        /// completion callback. Name, value, domain and path are set only when non-empty.
        /// </summary>
        private static bool Cef_SetCookie(string strURL, string strDomain, string strName, string strValue, string strPath = null, bool bHttpsOnly = false, bool bHttpOnly = false)
        {
            if (!CefNetApplication.IsInitialized)
            {
                return false;
            }
            CefCookieManager m = CefCookieManager.GetGlobalManager(null);
            if (m == null || String.IsNullOrEmpty(strURL))
            {
                return false;
            }
            CefCookie cookie = new CefCookie();
            if (!String.IsNullOrEmpty(strName))
            {
                cookie.Name = strName;
            }
            if (!String.IsNullOrEmpty(strValue))
            {
                cookie.Value = strValue;
            }
            if (!String.IsNullOrEmpty(strDomain))
            {
                cookie.Domain = strDomain;
            }
            //是否设置过期天数，如果不设置，则关闭窗口就会失效
            cookie.HasExpires = false;

            cookie.HttpOnly = bHttpOnly;
            cookie.Secure = bHttpsOnly;
            if (!String.IsNullOrEmpty(strPath))
            {
                cookie.Path = strPath;
            }
            // Creation and last access use local time now; Expires is filled with a point 30 days
            // ahead.
            cookie.Creation = CefTime.FromDateTime(DateTime.Now);
            cookie.Expires = CefTime.FromDateTime(DateTime.Now.AddDays(30));
            cookie.LastAccess = cookie.Creation;

            return m.SetCookie(strURL, cookie, null);
        }
        #endregion

    }
}
