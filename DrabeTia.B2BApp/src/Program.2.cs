/*
 * Entry point that reads the product type name and pre-release flag from Properties/Resources.xml
 * before building the Avalonia app. It uses that name to create the matching App subclass by
 * reflection and to name the X11 window class. It then runs the classic desktop lifetime and logs
 * unhandled and startup exceptions.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.ReactiveUI;
using DrabeTia.B2BApp.B2BCore;
using Privotec.Cbas;
using Privotec.Core.Configuration;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using Avalonia.Controls.ApplicationLifetimes;

using System.Xml.Linq;
using System.IO;

namespace DrabeTia.B2BApp
{
    class Program
    {
        static readonly List<string> ApplicationFullTypeNameList = new List<string>() { "DrabeTia.B2BApp.MelleTor.ApplicationSpecial", "DrabeTia.B2BApp.NormeVik.ApplicationSpecial", "DrabeTia.B2BApp.FenviVio.ApplicationSpecial" };
        static bool IsPreRelease = false;
        /// <summary>
        /// Default used when Resources.xml is missing or cannot be parsed.
        /// </summary>
        static string ApplicationTypeName = "MelleTor";

        /// <summary>
        /// For "MelleTor" this yields "DrabeTia.B2BApp.MelleTor.ApplicationSpecial".
        /// </summary>
        static string ApplicationFullTypeName { get { return "DrabeTia.B2BApp." + ApplicationTypeName + ".ApplicationSpecial"; } }
        // Initialization code. Don't use any Avalonia, third-party APIs or any
        // SynchronizationContext-reliant code before AppMain is called: things aren't initialized
        // yet and stuff might break.
        [STAThread]
        public static void Main(string[] args)
        {
            // Must run first because BuildAvaloniaApp reads ApplicationTypeName and IsPreRelease.
            GetResource();
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;//处理未捕获的线程异常
            try
            {
                // An exception escaping the app run is logged, and Main then returns.
                BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
            }
            catch (Exception ex)
            {
                Logger.Error($"发生未知错误：{ex.Message}{ex.StackTrace}", true);
            }
           
        }
        // Avalonia configuration, don't remove; also used by visual designer.
        public static AppBuilder BuildAvaloniaApp()
                => AppBuilder.Configure(() =>
                    {
                        // Looks the type up in the DrabeTia.B2BApp assembly; the as-cast yields
                        // null when the type is not an App, which the next line turns into an
                        // exception.
                        App app = Activator.CreateInstance("DrabeTia.B2BApp", ApplicationFullTypeName).Unwrap() as App;
                        if (app == null) throw new NullReferenceException("App is null");
                        app.IsPreRelease = IsPreRelease;
                        return app;
                    })
                    .UsePlatformDetect()
                    .UseReactiveUI()
                    .B2BPlatformDetect()//Privotec 初始化
                    .With(new Avalonia.X11PlatformOptions()
                    {
                        EnableMultiTouch = true,
                        WmClass = "DrabeTia." + ApplicationTypeName + ".B2BApp"
                        ,
                        UseGpu = false
                    })
                    .With(new Avalonia.Win32PlatformOptions
                    {
                        EnableMultitouch = true
                    });

        /// <summary>
        /// ExceptionObject.ToString() includes the stack trace when the object is an Exception.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Logger.Error($"发生未知错误：{e.ExceptionObject.ToString()}",true);
        }
        private static void GetResource()
        {
            try
            {
                var resourcePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Properties", "Resources.xml");
                XElement root = XElement.Load(resourcePath);
                // A missing element makes .Value throw, which is caught below; if only
                // IsPreRelease is missing, the type name is already updated while the flag stays
                // false.
                ApplicationTypeName = root.Element("ProductTypeName").Value;
                // Case-sensitive ordinal comparison, so "True" yields false.
                IsPreRelease= root.Element("IsPreRelease").Value.Equals("true");
            }
            catch (Exception ex)
            {
               
                Logger.Error($"解析Resource.rex报错：{ex.Message}",true);
            }

        }
    }
}
