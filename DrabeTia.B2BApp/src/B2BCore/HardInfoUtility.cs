/*
 * The machine details the B2B login sends to the auth centre, read once, on first use, from the
 * IHardInfo the platform manager sets (on Linux, without one, straight from libblazer_native).
 */
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using DrabeTia.B2BApp.B2BCore.Linux;

namespace DrabeTia.B2BApp.B2BCore
{
    static class HardInfoUtility
    {
        static CHardWareInfo? _info;

        public static IHardInfo HardInfo { get; set; }

        static CHardWareInfo Info => _info ??= HardInfo?.GetHardwareInfo() ?? (OperatingSystem.IsLinux() ? X11HardInfoApiWapper.GetHardwareInfo() : default);

        public static string CpuProcessorID => Info.CPUProcessorID ?? "";
        public static string MacAddress => Info.MACAddress ?? "";
        public static string AllMacAddress => Info.AllMACAddress ?? "";
        public static string HddSerialNumber => Info.HDDSerialNumber ?? "";
        public static string VolSerialNumber => Info.VolSerialNumber ?? "";
        public static string VolName => Info.VolName ?? "";

        public static string GetHostName() => string.IsNullOrEmpty(Info.ComputerName) ? Dns.GetHostName() : Info.ComputerName;

        /// <summary>The first interface's hardware address, its bytes joined by separator.</summary>
        public static string GetMacAddress(string separator) => MacAddress.Replace("-", separator);

        /// <summary>This machine's IPv4 addresses (loopback left out), joined by separator.</summary>
        public static string GetIpAddress(string separator)
        {
            return string.Join(separator, NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork)
                .Select(a => a.Address.ToString()));
        }

        /// <summary>Every detail as "name=value" entries joined by '|'.</summary>
        public static string GetHardwareInfoStr()
        {
            var info = Info;
            return $"cpuid={info.CPUProcessorID}|cpubrand={info.CPUBrand}|mac={info.MACAddress}|hdd={info.HDDSerialNumber}|bios={info.BiosSerialNumber}"
                + $"|biosdate={info.BiosDate}|computer={GetHostName()}|os={info.OSName}|sysdrive={info.SystemDrivceInfo}|volume={info.VolSerialNumber}";
        }
    }
}
