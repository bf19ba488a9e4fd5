/*
 * Classifies the running Linux distribution by reading /proc/version through the bash helper. It
 * searches the text, ignoring case, for the enum names Uos and then Kylin.
 */
using System;

namespace DrabeTia.B2BApp.B2BCore.Linux
{
    /// <summary>
    /// Linuxæä½ç³»ç»Ÿå·¥å·ç±»
    /// </summary>
    public static class LinuxOperatingSystemUtility
    {
       public static LinuxPlatform GetCurrentPlatform()
        {
            try
            {
                var version =@"cat /proc/version".Bash();

                // Uos is tested first, so text that contains both names yields Uos. The match uses
                // the enum member's name, so renaming a member changes what gets detected.
                if (version.Contains(LinuxPlatform.Uos.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    return LinuxPlatform.Uos;
                }else if (version.Contains(LinuxPlatform.Kylin.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    return LinuxPlatform.Kylin;
                }
                // Output left empty by a failed command also ends here.
                return LinuxPlatform.LinuxOthers;
            }
            catch
            {
            }
            return LinuxPlatform.LinuxOthers;
        }
    }
}
