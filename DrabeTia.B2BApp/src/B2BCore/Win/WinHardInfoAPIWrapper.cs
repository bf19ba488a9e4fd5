/*
 * Binds the Windows native library's get_hardware_info export, returning CHardWareInfo by value
 * with cdecl.
 */
using System.Runtime.InteropServices;

namespace DrabeTia.B2BApp.B2BCore.Win
{
	static class WinHardInfoApiWrapper
	{
		private const string libPath = @"lib\blazer_native.dll";

		[DllImport(libPath, CallingConvention = CallingConvention.Cdecl, EntryPoint = "get_hardware_info")]
		public static extern CHardWareInfo GetHardwarInfo();
	}
}
