/*
 * Wraps two native calls in lib/libsharphandlerfix.so, a save and a restore of the SIGSEGV handler
 * around the browser's start-up, each run only when the OS reports Linux.
 */
using System.Runtime.InteropServices;

namespace DrabeTia.B2CApp.B2CCore.Linux
{
    class X11SigsegHandler
    {
        [DllImport("lib/libsharphandlerfix.so", EntryPoint = "save_c_sharp_default_handler")]
        private static extern void save_c_sharp_default_handler();

        [DllImport("lib/libsharphandlerfix.so", EntryPoint = "restore_c_sharp_default_handler")]
        private static extern void restore_c_sharp_default_handler();

        public static void SaveSigsegvHandler()
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                save_c_sharp_default_handler();
            }
        }

        public static void RestoreSigsegvHandler()
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                restore_c_sharp_default_handler();
            }
        }
    }
}
