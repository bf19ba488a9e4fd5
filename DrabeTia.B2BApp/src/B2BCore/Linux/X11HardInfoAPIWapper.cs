/*
 * Binds the Linux native library's get_hardware_info export, returning a CHardWareInfo by value
 * with cdecl.
 */
using System;
using System.Runtime.InteropServices;

namespace DrabeTia.B2BApp.B2BCore.Linux
{
	static class X11HardInfoApiWapper
	{
		/// <summary>
		/// The DllImport below repeats this literal rather than using the constant, so editing
		/// libPath alone does not change which file loads.
		/// </summary>
		const String libPath = @"lib/libblazer_native.so";
		[DllImport("lib/libblazer_native.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "get_hardware_info")]
		public static extern CHardWareInfo GetHardwareInfo();
	}
}
