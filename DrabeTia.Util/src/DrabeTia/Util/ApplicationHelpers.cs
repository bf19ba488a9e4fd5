/*
 * Holds process-wide application facts (display name, QSID, product id) as settable static
 * properties. It also reads runtime facts: the logged-in user id, the product version and product
 * name from the version resource of AppPath.ProductFilePath, and the OS description. GetOSType
 * tests the product name before the running platform, so a name containing "uos", "kylin" or
 * "thstrader" wins over the detected OS. StartNewProcess launches AppPath.ExeFilePath again and
 * then runs the caller's shutdown action.
 */
using System.Diagnostics;
using Privotec.Core.Protocols;

namespace DrabeTia.Util
{
    /// <summary>
    /// 当前运行程序的一些信息
    /// </summary>
    public static class ApplicationHelpers
    {
        /// <summary>
        /// 应用名称
        /// </summary>
        public static string ApplicationName { get; set; } = "示例金融终端";

        public static string QSID { get; set; } = "26";

        /// <summary>
        /// 产品编号，区分各产品的用户数据文件夹
        /// </summary>
        public static string ApplicationId { get; set; }

        /// <summary>
        /// 获取当前登录的用户id
        /// </summary>
        public static string GetUserID()
        {
            // Assumes a user is logged in: with no token or no token info this dereference throws.
            return Privotec.Core.DataCenter.Current.UserToken.Info.UserID;
        }

        /// <summary>
        /// 当前客户端的版本
        /// </summary>
        public static string GetExeVersion()
        {
            var executeFileInfo = FileVersionInfo.GetVersionInfo(AppPath.ProductFilePath);
            var version = executeFileInfo.ProductVersion;

            if (!string.IsNullOrEmpty(version))
            {
                // Drops build metadata after "+", so "1.2.3+abc" becomes "1.2.3".
                int index = version.IndexOf("+");
                if (index > -1)
                {
                    version = version.Substring(0, index);
                }
            }

            // Null or empty when the file has no product version; such values are returned
            // unchanged.
            return version;
        }

        /// <summary>
        /// 获取操作系统版本
        /// </summary>
        public static string GetOSVersionName()
        {
            return System.Runtime.InteropServices.RuntimeInformation.OSDescription;
        }

        /// <summary>
        /// 获取操作系统类型:UOS、Kylin
        /// </summary>
        public static OSType GetOSType()
        {
            var type = OSType.Unknown;
            var executeFileInfo = FileVersionInfo.GetVersionInfo(AppPath.ProductFilePath);
            // Lowercased so that the substring tests match any letter case.
            var productName = executeFileInfo.ProductName.ToLower();

            //uos操作系统识别
            if (productName.Contains("uos"))
            {
                type = OSType.UOS;
            }
            //麒麟操作系统识别
            else if (productName.Contains("kylin"))
            {
                type = OSType.Kylin;
            }
            else if (productName.Contains("thstrader"))
            {
                type = OSType.Thstrader;
            }
            else if (OperatingSystem.IsWindows())
            {
                type = OSType.Windows;
            }
            else if (OperatingSystem.IsMacOS())
            {
                type = OSType.MacOS;
            }
            else if (OperatingSystem.IsLinux())
            {
                type = OSType.Linux;
            }
            // Unknown only when the product name matches nothing and the platform is not Windows,
            // macOS or Linux.
            return type;
        }

        /// <summary>
        /// 启动一个新的进程
        /// </summary>
        /// <param name="endAction">本程序主动关闭</param>
        public static void StartNewProcess(Action endAction)
        {
            Process process = new Process();
            process.StartInfo.FileName = AppPath.ExeFilePath;
            // Starts the executable directly instead of through the OS shell.
            process.StartInfo.UseShellExecute = false;
            Logger.Info("重启客户端：" + process.StartInfo.FileName);
            process.Start();
            // With a null endAction the current process keeps running next to the new one.
            if (endAction is null)
                return;
            endAction();
        }
    }
}
