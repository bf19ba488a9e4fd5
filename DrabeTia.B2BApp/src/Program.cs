/*
 * Chooses and starts one broker edition of the terminal. Main loads Properties/Resources.xml into
 * ResourcesConfig.Current first. This order matters because ApplicationTypeName reads the
 * configured product type from that config. BuildAvaloniaApp then uses the name twice: for the X11
 * window class, and to pick which edition's ApplicationSpecial the Avalonia factory creates.
 * Global handlers log anything that escapes, and a failed config load is only logged, so startup
 * continues with whatever the config then holds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.ReactiveUI;
using Privotec.Core.Protocols;
using DrabeTia.B2BApp.B2BCore;
using DrabeTia.B2BApp.B2BCore.Config;
using DrabeTia.UI.Platform;
using DrabeTia.Util.Platform;
using Avalonia.X11;


namespace DrabeTia.B2BApp
{
    class Program
    {
               /// <summary>
               /// Edition key from the loaded config, falling back to MelleTor when the config
               /// yields null. It must match a case label in BuildAvaloniaApp exactly, including
               /// letter case.
               /// </summary>
               private static string ApplicationTypeName
        {
            get
            {
                return ResourcesConfig.Current.ProductTypeName??"MelleTor";
            }
        }
        /// <summary>
        /// Fully qualified edition class name, e.g. "NormeVik" gives
        /// "DrabeTia.B2BApp.NormeVik.ApplicationSpecial".
        /// </summary>
        private static string ApplicationFullTypeName
        {
            get
            {
                return "DrabeTia.B2BApp."+ApplicationTypeName+".ApplicationSpecial";
            }
        }
        /// <summary>
        /// Fully qualified ApplicationSpecial class names of editions, in the same form
        /// ApplicationFullTypeName builds.
        /// </summary>
        private static readonly List<string> ApplicationFullTypeNameList = new List<string>()
        {
            "DrabeTia.B2BApp.MelleTor.ApplicationSpecial",
            "DrabeTia.B2BApp.NormeVik.ApplicationSpecial",
            "DrabeTia.B2BApp.FenviVio.ApplicationSpecial",
            "DrabeTia.B2BApp.CalroVia.ApplicationSpecial",
            "DrabeTia.B2BApp.SolvoTra.ApplicationSpecial",
            "DrabeTia.B2BApp.TorneRia.ApplicationSpecial",
            "DrabeTia.B2BApp.LorriLin.ApplicationSpecial",
            "DrabeTia.B2BApp.EvreRix.ApplicationSpecial",
            "DrabeTia.B2BApp.GaldaTia.ApplicationSpecial",
            "DrabeTia.B2BApp.JalviRen.ApplicationSpecial",
            "DrabeTia.B2BApp.NorviLix.ApplicationSpecial",
            "DrabeTia.B2BApp.DordaRix.ApplicationSpecial",
            "DrabeTia.B2BApp.TalnoZo.ApplicationSpecial",

        };
        // Initialization code. Don't use any Avalonia, third-party APIs or any
        // SynchronizationContext-reliant code before AppMain is called: things aren't initialized
        // yet and stuff might break.
        [STAThread]
        public static void Main(string[] args)
        {
            // Both handlers are attached before any other work, so failures while reading the
            // config or starting Avalonia are still logged.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            try
            {
                // Must run before BuildAvaloniaApp, which reads ApplicationTypeName and so depends
                // on ResourcesConfig.Current already being filled.
                GetResource();
                // Blocks until the application shuts down, which under each edition's
                // OnLastWindowClose mode is when the last window closes.
                BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
               
            }
            catch (Exception e)
            {
                // Startup failures, including the null-app exception from the factory, are logged
                // here with message and stack trace, and Main then returns.
                Logger.Error("发生未知错误："+e.Message+e.StackTrace, true);
            }
         
     
        }

        public static AppBuilder BuildAvaloniaApp()
        {
           // Both WM_CLASS parts use the lower-cased edition key, e.g. "MelleTor" gives
           // "DrabeTia.melletor.B2BApp".
           string mProgramEntryName = "DrabeTia." + ApplicationTypeName.ToLower() + ".B2BApp";
            string mClassName = "DrabeTia." + ApplicationTypeName.ToLower() + ".B2BApp";
            // X11 WM_CLASS holds two NUL-terminated strings, instance name then class name, so
            // each part is followed by '\0'.
            string wmclass = mProgramEntryName + '\0' + mClassName + '\0';
            // The factory runs when Avalonia sets up the application, not when this method
            // returns.
            return AppBuilder.Configure(() =>
                {
                    App specialApp = null;
                    // A key with no case label leaves specialApp null.
                    switch (ApplicationTypeName)
                    {
                        case "Jalsavan":
                            specialApp = new DrabeTia.B2BApp.Jalsavan.ApplicationSpecial();
                            break;
                        case "MelleTor":
                            specialApp =  new DrabeTia.B2BApp.MelleTor.ApplicationSpecial();
                            break;
                        case "NormeVik":
                            specialApp =  new DrabeTia.B2BApp.NormeVik.ApplicationSpecial();
                            break;
                        case "FenviVio":
                            specialApp =  new DrabeTia.B2BApp.FenviVio.ApplicationSpecial();
                            break;
                        case "CalroVia":
                            specialApp =  new DrabeTia.B2BApp.CalroVia.ApplicationSpecial();
                            break;
                        case "SolvoTra":
                            specialApp =  new DrabeTia.B2BApp.SolvoTra.ApplicationSpecial();
                            break;
                        case "TorneRia":
                            specialApp = new DrabeTia.B2BApp.TorneRia.ApplicationSpecial();
                            break;
                        case "LorriLin":
                            specialApp = new DrabeTia.B2BApp.LorriLin.ApplicationSpecial();
                            break;
                        case "EvreRix":
                            specialApp = new DrabeTia.B2BApp.EvreRix.ApplicationSpecial();
                            break;
                        case "GaldaTia":
                            specialApp = new DrabeTia.B2BApp.GaldaTia.ApplicationSpecial();
                            break;
                        case "JalviRen":
                            specialApp = new DrabeTia.B2BApp.JalviRen.ApplicationSpecial();
                            break;
                        case "TorlaRio":
                            specialApp = new DrabeTia.B2BApp.TorlaRio.ApplicationSpecial();
                            break;
                        case "NorviLix":
                            specialApp = new DrabeTia.B2BApp.NorviLix.ApplicationSpecial();
                            break;
                        case "DordaRix":
                            specialApp = new DrabeTia.B2BApp.DordaRix.ApplicationSpecial();
                            break;
                        case "TalnoZo":
                            specialApp = new DrabeTia.B2BApp.TalnoZo.ApplicationSpecial();
                            break;
                    }

                    // Fails at once for an unknown edition instead of starting without an
                    // Application object.
                    if (specialApp == null)
                    {
                        throw new NullReferenceException("App is null");
                    }
                    // Only the exact string "true" marks a pre-release build; "True" or "1" leave
                    // it false. Editions read IsPreRelease to decide whether to show the
                    // test-build warning.
                    specialApp.IsPreRelease = ResourcesConfig.Current.IsPreRelease.Equals("true");
                    return specialApp;
                })
                .UsePlatformDetect().With(new DrabeTia.Page.FontManagerImpl().Options).UseReactiveUI().B2BPlatformDetect().With(new X11PlatformOptions
                {
                    EnableMultiTouch = true,
                    EnableIme = false,
                    WmClass = wmclass,
                    RenderingMode = new[] { X11RenderingMode.Software },
                })
                .With(new Avalonia.Win32PlatformOptions
                    {
                    })
                .UseMyPlatformDetect().UIInteraceRegister();


        }

         /// <summary>
         /// ExceptionObject.ToString() includes type, message and stack trace when the object is an
         /// Exception.
         /// </summary>
         private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
         {
             Logger.Error("发生未知错误："+e.ExceptionObject.ToString(), true);
         }
         /// <summary>
         /// Logs message and stack trace of the AggregateException carried by the event.
         /// </summary>
         private static void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
         {
             Logger.Error("Task发生未知异常："+e.Exception.Message+e.Exception.StackTrace, true);
         }

        /// <summary>
        /// Loads the resources file beside the executable into ResourcesConfig.Current. Any failure
        /// is logged and swallowed, so startup goes on with whatever state the config then has.
        /// </summary>
        private static void GetResource()
        {
            try
            {
              // Resolved from the application base directory, not the working directory, so
              // launching from another folder still finds the file.
              string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Properties", "Resources.xml");
                ResourcesConfig.Current.Init(filePath);
            }
            catch (Exception e)
            {
                Logger.Error("解析Resource.rex报错：" + e.Message, true);
         
            }
        }
    }
}
