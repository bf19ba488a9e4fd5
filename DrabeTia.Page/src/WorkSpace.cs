/*
 * Holds string keys for first-, second- and third-level pages, plus a process-wide manager for a
 * single historical intraday chart window. On first use the manager loads its saved state from an
 * XML file. It creates the window and widget on the first show and then reuses them, hiding the
 * window instead of closing it. Static Do* entry points move calls onto the Avalonia UI thread.
 * Window events write size, state, speed, indicators and right-panel visibility back into State,
 * which is saved to the same file whenever the window becomes hidden.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using Privotec.Core.Protocols;
using Privotec.Core;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Widgets;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Controls.Primitives;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Layout;
using Avalonia.Media.Immutable;
using Avalonia;
using ReactiveUI;
using System.Collections.Concurrent;
using DrabeTia.Page.Controller;

namespace DrabeTia.Page
{
    public partial class NewHistoryTrendManager
    {
        /// <summary>
        /// Guards only the one-time creation of the singleton in Instance.
        /// </summary>
        static object _sync { get; } = new();
        /// <summary>
        /// Volatile so the unlocked first check in Instance sees a fully assigned instance.
        /// </summary>
        private static volatile NewHistoryTrendManager? _instance;
        /// <summary>
        /// Assigned only in the constructor and never null afterwards. Its fields change as the
        /// window is used and are written back by SerializeWithXML.
        /// </summary>
        public TrendDetailsState State { get; }
        /// <summary>
        /// Built under the user config folder, then every separator is turned into the platform's
        /// own: '/' becomes '\' on Windows, and '\' becomes '/' elsewhere. For example, a
        /// configured folder "C:/cfg" on Windows yields
        /// C:\cfg\TrendPlayback\HistoryTrendConfig.xml.
        /// </summary>
        private static string LocalFilePath
        {
            get
            {
                string path = Path.Combine(DrabeTia.Util.AppPath.UserConfigFolder, "TrendPlayback", "HistoryTrendConfig.xml");
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    path = path.Replace('/', Path.DirectorySeparatorChar);
                }
                else
                {
                    path = path.Replace('\\', Path.DirectorySeparatorChar);
                }
                return path;
            }
        }



        #region 可选指标列表
        /// <summary>
        /// Serializes ShowHistoryTrendWindow so that two calls can't both create a window.
        /// </summary>
        private object lockHistoryTrend = new object();
        // <指标代号， 指标名>      
        public Dictionary<string, string> AllIndicatorKeys { get; } = new Dictionary<string, string>()
        {
            {"Volume","成交量"},
            {"MACDFS", "MACD" },
            {"KDJFS", "KDJ" },
            {"BOLLFS", "BOLL" },
            {"Zhuan9Fs", "分时九转" }
        };
        #endregion
        /// <summary>
        /// Reads the saved state only if the file exists. Any read or parse error is logged and
        /// falls through to the defaults, so a missing or damaged file does not stop the manager
        /// from being created.
        /// </summary>
        public NewHistoryTrendManager()
        {
            try
            {
                if (File.Exists(LocalFilePath))
                {
                    var serializer = new System.Xml.Serialization.XmlSerializer(typeof(TrendDetailsState));
                    using var sr = new StreamReader(LocalFilePath, Encoding.UTF8);
                    State = serializer.Deserialize(sr) as TrendDetailsState;
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"历史分时配置[{LocalFilePath}]读取失败：[{ex.Message}] [{ex.StackTrace}]", true);
            }

            // Defaults are a 1100 by 600 normal window, speed level 120, IsShowAution off, Volume
            // and MACDFS selected, and the right grid not shown.
            if (State == null)
            {
                State = new TrendDetailsState();
                State.WindowSize = new WindowSizeCfg { Width = 1100, Height = 600 };
                State.WindowState = "Normal";
                State.SpeedLevel = 120;
                State.IsShowAution = false;
                State.SelectedIndicators = new List<string>() { "Volume", "MACDFS" }; //默认指标
                State.RightGridVisibility = "Collapsed";
            }
            else
            {
                // Distinct keeps the first occurrence of each code in its original order. For
                // example, Volume, MACDFS, Volume becomes Volume, MACDFS.
                State.SelectedIndicators = State.SelectedIndicators.Distinct().ToList();
            }
        }
        /// <summary>
        /// Double-checked lock: once the instance exists, reads skip the lock. The constructor,
        /// with its file read, runs once on whichever thread asks first.
        /// </summary>
        public static NewHistoryTrendManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_sync)
                    {
                        if (_instance == null)
                        {
                            _instance = new NewHistoryTrendManager();
                        }

                    }
                }
                return _instance;
            }
        }
        /// <summary>
        /// From a background thread the call is posted, so it returns before the window is shown.
        /// </summary>
        public static void DoShowHistoryTrendWindow(Privotec.Core.Security security, DateTime playDate, List<DateTime> dateList)
        {//这个方法是跨线程的，这样子处理是怕全局_Sync被锁死，导致UI线程堵塞 
            if (Avalonia.Threading.Dispatcher.UIThread.CheckAccess())
            {
                Instance?.ShowHistoryTrendWindow(security, playDate, dateList);
            }
            else
            {
                Avalonia.Threading.Dispatcher.UIThread.Post(() =>
                {
                    Instance?.ShowHistoryTrendWindow(security, playDate, dateList);
                });
            }
        }

        public static void DoHideHistoryTrendWindow()
        {
            if (Avalonia.Threading.Dispatcher.UIThread.CheckAccess())
            {
                Instance?.HideHistoryWindow();
            }
            else
            {
                Avalonia.Threading.Dispatcher.UIThread.Post(() =>
                {
                    Instance?.HideHistoryWindow();
                });
            }
        }

        /// <summary>
        /// Unlike show and hide, this waits. From a background thread, Invoke blocks the caller
        /// until the UI thread has read the visibility.
        /// </summary>
        public static bool GetHistoryTrendWindowVisible()
        {
            if (Avalonia.Threading.Dispatcher.UIThread.CheckAccess())
            {
                return Instance?.IsHistoryWindowVisible() ?? false;
            }
            else
            {
                return Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
                {
                    return Instance?.IsHistoryWindowVisible() ?? false;
                });
            }
        }

        #region Field And Properity

        /// <summary>
        /// Both stay null until the first show and are then kept for the manager's lifetime. The
        /// reuse path runs only when both are set.
        /// </summary>
        private PrivotecControl NewHistoryTrendWidget { get; set; }
        private PrivotecWindow NewHistoryTrendWindow { get; set; }
        #endregion

        #region public
        /// <summary>
        /// If a window exists, it is reused: its security, title bar, play date and date list are
        /// updated, and it is repositioned only if hidden. Otherwise the window is built once, in
        /// an order the later steps rely on.
        /// </summary>
        public void ShowHistoryTrendWindow(Security security, DateTime playDate, List<DateTime> dateList)
        {
            lock (lockHistoryTrend)
            {
                #region 不为空
                if (NewHistoryTrendWidget != null && NewHistoryTrendWindow != null)
                {//更新数据
                    NewHistoryTrendWidget.Security = security;
                    (NewHistoryTrendWidget as NewHistoryTrendWidget)?.RefreshTitleBar(IsSupportPlayback(security), IsSupportSuperTrade(security));
                    (NewHistoryTrendWidget.DataContext as NewHistoryTrendViewModel).PlayDate = playDate;
                    (NewHistoryTrendWidget.DataContext as NewHistoryTrendViewModel).AllDates = dateList;
                    RefreshTitleContent();
                    // A window that is already visible keeps the position the user gave it.
                    if (!NewHistoryTrendWindow.IsVisible)
                    {
                        ResetWindowToRightBottom(NewHistoryTrendWindow);
                        NewHistoryTrendWindow.Show();
                    }
                    return;
                }
                #endregion

                #region 为空

                NewHistoryTrendWindow = new PrivotecWindow();

                // PageUp steps the play date through ChangeDate(true) and PageDown through
                // ChangeDate(false).
                NewHistoryTrendWindow.KeyBindings.Add(
                    new KeyBinding {
                        Command = ReactiveCommand.Create(delegate { ChangeDate(true); }),
                        Gesture = KeyGesture.Parse("PageUp")
                    });
                NewHistoryTrendWindow.KeyBindings.Add(
                    new KeyBinding {
                        Command = ReactiveCommand.Create(delegate { ChangeDate(false); }),
                        Gesture = KeyGesture.Parse("PageDown")
                    });
                NewHistoryTrendWindow.Focusable = true;
                NewHistoryTrendWindow.Title = "历史分时";
                NewHistoryTrendWidget = new NewHistoryTrendWidget();
                // The view model is attached before LoadWidget and InitIndexPanel run. The
                // indicator panel receives the saved selection as a set, so duplicate codes can't
                // reach it.
                var dataContext = new NewHistoryTrendViewModel();
                NewHistoryTrendWidget.DataContext = dataContext;
                // Only the exact text "Visible" shows the right grid; the default "Collapsed" and
                // a saved "Hidden" both give false.
                dataContext.RightGridVisibility = (string.Compare("Visible", State.RightGridVisibility) == 0);
                dataContext.BoardAmountSetInd = 1;
                (NewHistoryTrendWidget as NewHistoryTrendWidget)?.LoadWidget();
                (NewHistoryTrendWidget as NewHistoryTrendWidget)?.InitIndexPanel(AllIndicatorKeys, SelectedIndicators.ToHashSet());
                (NewHistoryTrendWidget as NewHistoryTrendWidget)?.RefreshTitleBar(IsSupportPlayback(security), IsSupportSuperTrade(security));
                NewHistoryTrendWidget.Security = security;
                // The saved playback speed is carried into the new view model.
                dataContext.SpeedLevel = State.SpeedLevel;
                dataContext.PlayDate = playDate;
                dataContext.AllDates = dateList;
                RefreshTitleContent();
                NewHistoryTrendWindow.SetContent(NewHistoryTrendWidget);

                // Minimise and restore are turned off. The window starts at the saved normal size
                // and can be resized down to 600 by 400.
                NewHistoryTrendWindow.CanMin = false;
                NewHistoryTrendWindow.CanRestore = false;
                NewHistoryTrendWindow.CanResize = true;
                NewHistoryTrendWindow.Width = State.WindowSize.Width;
                NewHistoryTrendWindow.Height = State.WindowSize.Height;
                NewHistoryTrendWindow.MinWidth = 600;
                NewHistoryTrendWindow.MinHeight = 400;
                // The main window becomes the owner. It must be set before
                // ResetWindowToRightBottom, which positions the window against Owner.
                var owner = (Avalonia.Application.Current.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime).MainWindow;
                NewHistoryTrendWindow.SetOwner(owner);
                ResetWindowToRightBottom(NewHistoryTrendWindow);

                //注册事件

                NewHistoryTrendWindow.Loaded += NewHistoryTrendWindow_Loaded;
                NewHistoryTrendWindow.SizeChanged += NewHistoryTrendWindow_SizeChanged;
                // GetObservable delivers the current value on subscribe, so the handler first runs
                // with false here, before the window has been shown. After that it runs on every
                // show and hide.
                NewHistoryTrendWindow.GetObservable(Window.IsVisibleProperty).Subscribe(NewHistoryTrendWindow_IsVisibleChanged);
                NewHistoryTrendWindow.Closing += NewHistoryTrendWindow_Closing;
                NewHistoryTrendWindow.GotFocus += NewHistoryTrendWindow_GotFocus;
                NewHistoryTrendWindow.LostFocus += NewHistoryTrendWindow_LostFocus;
                // The handlers are attached before this call so the first Loaded and SizeChanged
                // events reach them.
                NewHistoryTrendWindow.Show(owner);
                #endregion
            }
        }

        /// <summary>
        /// Focus changes in either direction refresh the title.
        /// </summary>
        private void NewHistoryTrendWindow_LostFocus(object sender, RoutedEventArgs e)
        {
            RefreshTitleContent();
        }

        private void NewHistoryTrendWindow_GotFocus(object sender, GotFocusEventArgs e)
        {
            RefreshTitleContent();
        }

        /// <summary>
        /// The close is cancelled and turned into a hide. The same window and widget are reused on
        /// the next show, and the visibility handler saves the state.
        /// </summary>
        private void NewHistoryTrendWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            HideHistoryWindow();
            e.Cancel = true;
        }

        /// <summary>
        /// Runs on every visibility change but saves only when the window is hidden. It copies
        /// speed, checked indicators and right-grid visibility into State, then writes the whole
        /// State to the XML file, including the size and window state kept by the size handler.
        /// </summary>
        private void NewHistoryTrendWindow_IsVisibleChanged(bool bVisible)
        {

            if (!bVisible && State != null && NewHistoryTrendWidget as NewHistoryTrendWidget is { } trendWidget &&
                (NewHistoryTrendWidget as NewHistoryTrendWidget)?.DataContext as NewHistoryTrendViewModel is { } model)
            {
                State.SpeedLevel = model.SpeedLevel;
                State.SelectedIndicators = trendWidget.GetCheckIndex()?.ToList();
                // Saved as "Visible" or "Hidden", which the show path tells apart by exact
                // comparison with "Visible".
                State.RightGridVisibility = model.RightGridVisibility ? "Visible" : "Hidden";

                TrendDetailsState.SerializeWithXML(State, LocalFilePath);
            }
        }

        /// <summary>
        /// Detaches itself so the saved window state is applied only once, on the first load. An
        /// unrecognised string leaves the window in its current state.
        /// </summary>
        private void NewHistoryTrendWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var window = sender as PrivotecWindow;
            window.Loaded -= NewHistoryTrendWindow_Loaded;
            switch (State.WindowState)
            {
                case "Normal":
                    window.WindowState = WindowState.Normal;
                    break;
                case "FullScreen":
                    window.WindowState = WindowState.FullScreen;
                    break;
                case "Minimized":
                    window.WindowState = WindowState.Minimized;
                    break;
                case "Maximized":
                    window.WindowState = WindowState.Maximized;
                    break;
            }
        }
        /// <summary>
        /// Keeps State in step with the window, but only after it has loaded, so layout during
        /// creation can't overwrite the saved size.
        /// </summary>
        private void NewHistoryTrendWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var window = sender as PrivotecWindow;
            if (!window.IsLoaded)
                return;
            // Only sizes in the normal state are kept. For example, maximising on a 1920 by 1080
            // screen leaves WindowSize at its last normal value, such as 1100 by 600, while
            // WindowState becomes "Maximized".
            if (window.WindowState == WindowState.Normal)
            {
                State.WindowSize = new WindowSizeCfg { Width = e.NewSize.Width, Height = e.NewSize.Height };
            }
            switch (window.WindowState)
            {
                case WindowState.Normal:
                    State.WindowState = "Normal";
                    break;
                case WindowState.FullScreen:
                    State.WindowState = "FullScreen";
                    break;
                case WindowState.Minimized:
                    State.WindowState = "Minimized";
                    break;
                case WindowState.Maximized:
                    State.WindowState = "Maximized";
                    break;
            }
        }

        public void RaiseOverlapEvent(EventArgs e)
        {
            if (NewHistoryTrendWidget != null)
            {
            }
        }

        /// <summary>
        /// False until the window has been created.
        /// </summary>
        public bool IsHistoryWindowVisible()
        {
            return NewHistoryTrendWindow?.IsVisible ?? false;
        }

        /// <summary>
        /// Does nothing if the window was never created or is already hidden. Hiding fires the
        /// visibility handler, which saves State.
        /// </summary>
        public void HideHistoryWindow()
        {
            if (NewHistoryTrendWindow != null && NewHistoryTrendWindow.IsVisible)
            {
                NewHistoryTrendWindow.Hide();
            }
        }
        #endregion


        #region private
        /// <summary>
        /// 调整指定新窗口的位置为对应旧窗口的右下方
        /// </summary>
        /// <param name="window"></param>
        private static void ResetWindowToRightBottom(PrivotecWindow window)
        {
            if (window == null)
                return;

            // Aligns the window's left edge with the owner's left edge and its bottom with the
            // owner's bottom: Y = ownerY + ownerHeight - windowHeight. For example, an owner at
            // (100, 50) that is 900 high and a window 600 high gives (100, 350). Without an owner
            // window the position is left unchanged.
            if (window.Owner != null)
            {
                var window1 = window.Owner as Window;
                if (window1 != null)
                {
                    var posY = window1.Position.Y;
                    var posX = window1.Position.X;
                    // For a maximised owner, the main window's position moved 8 pixels right and 8
                    // pixels up is used as the base instead.
                    if (window1.WindowState == WindowState.Maximized)
                    {//windows系统下的最大化窗口
                        var mainWindow = (Avalonia.Application.Current.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime).MainWindow;
                        if (mainWindow != null)
                        {
                            posY = mainWindow.Position.Y - 8;
                            posX = mainWindow.Position.X + 8;
                        }
                    }

                    window.Position = new PixelPoint(posX, posY + (int)(window1.Bounds.Height - window.Height));
                }
            }
        }

        #region 暂时用不到
        /// <summary>
        /// True when the element focused in the visual's top level is the visual itself or lies
        /// under it. A null visual or no focused control gives false.
        /// </summary>
        public bool IsFocusedInsideWindow(Visual visual)
        {
            if (visual == null)
            {
                return false;
            }
            var focusedControl = TopLevel.GetTopLevel(visual)?.FocusManager?.GetFocusedElement() as Control;
            return IsVisualChild(focusedControl, visual);
        }

        // Check if the element or any of its parents is the given parent
        public bool IsVisualChild(StyledElement? element, Visual parent)
        {
            if (element == null || parent == null)
            {
                return false;
            }
            if (element == parent)
            {
                return true;
            }
            // Recurses through logical Parent links, not visual ones, until it reaches the target
            // or runs out of parents.
            return IsVisualChild(element.Parent, parent);
        }
        #endregion

        #endregion

        /// <summary>
        /// Returns State's current list itself, not a copy. Hiding the window replaces that list,
        /// so read the property again rather than holding the old list.
        /// </summary>
        public List<string> SelectedIndicators => State.SelectedIndicators;

        #region Helper

        /// <summary>
        /// Both feed RefreshTitleBar. Playback needs a Shanghai or Shenzhen A-share market, while
        /// the second flag accepts the listed set of markets.
        /// </summary>
        public static bool IsSupportPlayback(Security security) => security.Market.IsOneOfShanghaiShenzhenStockA();

        public static bool IsSupportSuperTrade(Security security) => security.Market.IsOneOf(
            Markets.ShanghaiStockA,
            Markets.ShanghaiStockB,
            Markets.ShenzhenStockA,
            Markets.ShenzhenStockB,
            Markets.ShanghaiRisk,
            Markets.StockOff,
            Markets.ShanghaiCDR
            );

        /// <summary>
        /// Maps an indicator code to its display name. Null, empty or unknown codes give an empty
        /// string.
        /// </summary>
        public static string GetIndicatorName(string inputIndicator)
        {
            string indicator = string.Empty;
            if (!string.IsNullOrEmpty(inputIndicator))
            {
                switch (inputIndicator)
                {
                    case "Volume":
                        indicator = "成交量";
                        break;
                    case "MACD":
                    case "MACDFS":
                        indicator = "MACD";
                        break;
                    case "KDJ":
                    case "KDJFS":
                        indicator = "KDJ";
                        break;
                    case "BOLL":
                    case "BOLLFS":
                        indicator = "BOLL";
                        break;
                    case "Zhuan9":
                    case "Zhuan9Fs":
                        indicator = "分时九转";
                        break;
                    default:
                        break;
                }
            }
            return indicator;
        }

        #endregion
    }
}
