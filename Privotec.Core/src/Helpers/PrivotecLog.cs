/*
 * Writes log lines to a daily file, privotec_yyyyMMdd.log, in the folder LocalFilePath names.
 * A failed write is dropped: logging never throws to its caller.
 */
namespace Privotec.Core.Protocols
{
    public static class PrivotecLog
    {
        private static readonly object _locker = new object();

        /// <summary>
        /// Folder of the log files; created on the first write.
        /// </summary>
        public static string LocalFilePath { get; set; } = Path.Combine(AppContext.BaseDirectory, "log");

        public static void Error(string msg) => Write(LogLevel.Error, msg);

        public static void Debug(string msg) => Write(LogLevel.Debug, msg);

        internal static void Write(LogLevel level, string msg)
        {
            var now = DateTime.Now;
            var line = $"{now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {msg}{Environment.NewLine}";
            lock (_locker)
            {
                try
                {
                    var folder = LocalFilePath;
                    Directory.CreateDirectory(folder);
                    File.AppendAllText(Path.Combine(folder, $"privotec_{now:yyyyMMdd}.log"), line);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
