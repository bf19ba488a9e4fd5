/*
 * Works out the application's file system locations: the running executable, the product entry
 * folder, and a per-product application-data tree with users, conf and per-account subfolders.
 * ExeEntryFolder is resolved once and kept in _exeEntryFolder. It prefers a path supplied through
 * a registered callback and falls back to a "privotec" folder under the product path. The
 * per-account folders are named after the logged-in account, or "UnKnow" when there is no token.
 * They pass through GetAndMakeSureFolderCreated, so reading them creates the folder. Helpers also
 * test whether a user folder exists and copy a folder tree recursively.
 */
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using Privotec.Core.Conf;
using Privotec.Core.Protocols;
using DrabeTia.Util.Platform;
using Privotec.Core;

namespace DrabeTia.Util
{
    /// <summary>
    /// 文件路径
    /// </summary>
    public static class AppPath
    {
        /// <summary>
        /// Backing value for ExeEntryFolder. While it is non-empty the callback lookup is skipped;
        /// setting it to null or empty makes the next read resolve the folder again.
        /// </summary>
        public static string _exeEntryFolder;

        /// <summary>
        /// 可执行程序的路径
        /// Program.exe
        /// </summary>
        public static string ExeFilePath
        {
            get
            {
                // When the app is launched through the dotnet host, the entry assembly location is
                // the .dll. On Linux the ".dll" text is removed, on macOS the main module path is
                // used, and elsewhere ".exe" is substituted. A path that does not end in ".dll" is
                // also replaced by the main module path.
                var ExeFilePath = Assembly.GetEntryAssembly()?.Location;
                if (ExeFilePath.EndsWith(".dll"))
                {
                    if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                        return ExeFilePath.Replace(".dll", "");
                    else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                        ExeFilePath = Process.GetCurrentProcess().MainModule.FileName;
                    else
                        return ExeFilePath.Replace(".dll", ".exe");
                }
                else
                    ExeFilePath = Process.GetCurrentProcess().MainModule.FileName;
                return ExeFilePath;
            }
        }

        /// <summary>
        /// product-main.xml/iFinD.xml
        /// </summary>
        public static string ProductFilePath { get => PrivotecHelper.GetProductFile(); }

        /// <summary>
        /// 程序入口文件夹路径
        /// </summary>
        public static string ExeEntryFolder
        {
            get
            {
                if (string.IsNullOrEmpty(_exeEntryFolder))
                {
                    // The null-conditional call gives null when no callback is registered, which
                    // leads to the fallback below.
                    var iFinDFolder = JGBMethodImpl.GetIFinDPathCallBack?.Invoke(EPathType.PathTypeRootPath);
                    if (string.IsNullOrEmpty(iFinDFolder))
                    {
                        // Fallback example: product path P gives P/privotec.
                        iFinDFolder = Path.Combine(PrivotecHelper.GetProductPath(), "privotec");
                    }
                    // Cached for the rest of the process, so later changes behind the callback are
                    // not seen.
                    _exeEntryFolder = iFinDFolder;
                }
                return _exeEntryFolder;
            }
        }

        /// <summary>
        /// 用户数据文件夹（日志、用户、配置），每个产品(ApplicationId)一个
        /// </summary>
        public static string AppDataFileFolder
        {
            // With no ApplicationId, Path.Combine skips the empty segment, so every product
            // without an id shares the bare privotec folder.
            get => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "privotec", ApplicationHelpers.ApplicationId ?? string.Empty);
        }

        /// <summary>
        /// user文件夹路径
        /// </summary>
        public static string UserFolder { get => Path.Combine(AppDataFileFolder, "users"); }
        /// <summary>
        /// 当前用户目录
        /// </summary>
        public static string UserUserFolder
        {
            get
            {
                // Used when there is no token or no token info, so every caller without a login
                // shares the "UnKnow" folder.
                var userName = "UnKnow";
                if (Privotec.Core.DataCenter.Current.UserToken != null && Privotec.Core.DataCenter.Current.UserToken.Info != null)
                {
                    userName = Privotec.Core.DataCenter.Current.UserToken.Info.Account;
                }
                var folder = Path.Combine(UserFolder, userName);

                // Reading this property creates the folder as a side effect.
                return GetAndMakeSureFolderCreated(folder);
            }
        }

        /// <summary>
        /// Cache 文件夹路径
        /// </summary>
        public static string CacheFolder { get => Path.Combine(ExeEntryFolder, "Cache"); }

        /// <summary>
        /// conf文件夹
        /// </summary>
        public static string ConfFolder { get => Path.Combine(AppDataFileFolder, "conf"); }

        /// <summary>
        /// conf/username文件夹
        /// </summary>
        public static string UserConfigFolder
        {
            get
            {
                var userName = "UnKnow";
                if (Privotec.Core.DataCenter.Current.UserToken != null && Privotec.Core.DataCenter.Current.UserToken.Info != null)
                {
                    userName = Privotec.Core.DataCenter.Current.UserToken.Info.Account;
                }
                var folder = Path.Combine(ConfFolder, userName);

                // Creates conf/<account> on read, the same way UserUserFolder does for
                // users/<account>.
                return GetAndMakeSureFolderCreated(folder);
            }
        }

        /// <summary>
        /// 创建文件夹
        /// </summary>
        public static string GetAndMakeSureFolderCreated(string folder)
        {
            // 如果不存在，创建文件夹
            if (!Directory.Exists(folder))
            {
                // A failure here is logged and the path is still returned, so callers can receive
                // a folder that does not exist.
                try
                {
                    Directory.CreateDirectory(folder);
                    // The access rule is applied only to folders created here; folders that
                    // already exist are left as they are.
                    MyAppBuilderDesktopExtensions.PlatfromFormulas?.AddAccess777Rule(folder);
                }
                catch (System.Exception ex)
                {
                    Logger.Error("创建文件夹失败：" + ex.Message);
                }
            }
            return folder;
        }
        /// <summary>
        /// 是否已经创建用户文件夹
        /// </summary>
        public static bool IsUserFolderExists(string userName)
        {
            // Only checks for the folder; unlike UserUserFolder, it never creates it.
            var folder = Path.Combine(UserFolder, userName);
            return Directory.Exists(folder);
        }

        /// <summary>
        /// 复制文件夹（含子文件夹），已存在的文件被覆盖
        /// </summary>
        public static void CopyFolder(string sourceFolder, string destFolder)
        {
            // CreateDirectory does nothing if the folder exists. Files are overwritten because the
            // overwrite flag is true, and each subfolder is copied recursively under the same
            // name.
            Directory.CreateDirectory(destFolder);
            foreach (var file in Directory.GetFiles(sourceFolder))
                File.Copy(file, Path.Combine(destFolder, Path.GetFileName(file)), true);
            foreach (var folder in Directory.GetDirectories(sourceFolder))
                CopyFolder(folder, Path.Combine(destFolder, Path.GetFileName(folder)));
        }
    }
}
