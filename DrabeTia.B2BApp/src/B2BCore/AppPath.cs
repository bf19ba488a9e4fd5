/*
 * Derives folder paths from the location of the entry assembly, and offers a helper that tries to
 * create a folder before returning its path.
 */
using System.IO;
using System.Reflection;

namespace DrabeTia.B2BApp.B2BCore
{
    public static class AppPath
    {
        public static string ExeFilePath => Assembly.GetEntryAssembly().Location;

        /// <summary>
        /// Folder that holds the executable; the other folders are built under it.
        /// </summary>
        public static string ExeEntryFolder => new FileInfo(ExeFilePath).DirectoryName;

        /// <summary>
        /// B2B全局数据目录
        /// </summary>
        public static string UserPublicFolder => Path.Combine(ExeEntryFolder, "users", "public");

        public static string TempCacheFolder => Path.Combine(ExeEntryFolder,"Cache");

        /// <summary>
        /// 返回文件夹，确保文件夹被创建
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        public static string GetAndMakeSureFolderCreated(string folder)
        {
            if (!Directory.Exists(folder))
            {
                // Creation errors are swallowed, so the path comes back even if the folder is
                // still missing.
                try
                {
                    Directory.CreateDirectory(folder);
                }
                catch
                {

                }
            }
            return folder;
        }
    }
}
