// Stand-in for the embedded Chromium (CefNet runtime): no engine is loaded. Initialize only records
// that the browser stand-in is up, so the programs' browser pages and cookie calls can run.
using System;

namespace CefNet
{
    public enum CefLogSeverity
    {
        Default,
        Warning
    }

    public class CefSettings
    {
        public bool MultiThreadedMessageLoop { get; set; }
        public bool ExternalMessagePump { get; set; }
        public bool NoSandbox { get; set; }
        public bool WindowlessRenderingEnabled { get; set; }
        public string LocalesDirPath { get; set; }
        public string ResourcesDirPath { get; set; }
        public CefLogSeverity LogSeverity { get; set; }
        public string LogFile { get; set; }
        public bool IgnoreCertificateErrors { get; set; }
        public int UncaughtExceptionStackSize { get; set; }
        public string Locale { get; set; }
        public string BrowserSubprocessPath { get; set; }
    }

    public class CefNetApplication
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Set by the programs for an external message pump; the stand-in has no engine work to
        /// schedule, so it never calls it.
        /// </summary>
        public Action<long> ScheduleMessagePumpWorkCallback { get; set; }

        /// <summary>
        /// No Chromium binaries are needed under <paramref name="path"/>; the stand-in is ready at once.
        /// </summary>
        public void Initialize(string path, CefSettings settings)
        {
            IsInitialized = true;
        }

        public void Shutdown()
        {
            IsInitialized = false;
        }
    }

    public static class CefApi
    {
        /// <summary>
        /// One turn of the engine's message loop; the stand-in has no pending engine work.
        /// </summary>
        public static void DoMessageLoopWork()
        {
        }
    }
}
