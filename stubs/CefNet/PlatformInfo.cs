// Stand-in for the embedded Chromium's platform check: which system the program runs on.
using System.Runtime.InteropServices;

namespace CefNet
{
    public static class PlatformInfo
    {
        public static bool IsWindows => RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
        public static bool IsMacOS => RuntimeInformation.IsOSPlatform(OSPlatform.OSX);
    }
}
