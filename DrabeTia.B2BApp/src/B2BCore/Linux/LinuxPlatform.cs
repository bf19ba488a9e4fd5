/*
 * The Linux distributions LinuxOperatingSystemUtility tells apart; the names are searched for in
 * /proc/version.
 */
namespace DrabeTia.B2BApp.B2BCore.Linux
{
    public enum LinuxPlatform
    {
        Uos,
        Kylin,
        LinuxOthers
    }
}
