/*
 * The SDK's log. Every message goes to the LogOutput event; it is written to the log file (see
 * PrivotecLog) when its level is within DebugLogLevel, or always when the caller passes
 * logPrint = true.
 */
namespace Privotec.Core.Protocols
{
    public enum LogLevel
    {
        Error = 1,
        Warning = 2,
        Info = 3,
        Debug = 4,
    }

    public delegate void LogOutputEventHandler(string content, LogLevel log_level);

    public static class Logger
    {
        /// <summary>
        /// Highest level written without logPrint: 1 errors, 2 warnings, 3 information, 4 debug.
        /// </summary>
        public static int DebugLogLevel { get; set; } = 2;

        public static event LogOutputEventHandler LogOutput;

        public static void Error(string msg, bool logPrint = false) => Log(LogLevel.Error, msg, logPrint);

        public static void Warning(string msg, bool logPrint = false) => Log(LogLevel.Warning, msg, logPrint);

        public static void Info(string msg, bool logPrint = false) => Log(LogLevel.Info, msg, logPrint);

        public static void Debug(string msg, bool logPrint = false) => Log(LogLevel.Debug, msg, logPrint);

        private static void Log(LogLevel level, string msg, bool logPrint)
        {
            LogOutput?.Invoke(msg, level);
            if (logPrint || (int)level <= DebugLogLevel)
            {
                PrivotecLog.Write(level, msg);
            }
        }
    }
}
