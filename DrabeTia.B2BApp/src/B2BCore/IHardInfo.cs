/*
 * Defines the hardware record that native libraries fill, and an interface that returns it.
 * CHardWareInfo is thirteen strings, each marshaled as an inline 255-character buffer rather than
 * a pointer. This lets the platform wrappers return it by value straight from a native
 * get_hardware_info export.
 */
using System;

namespace DrabeTia.B2BApp.B2BCore
{
	/// <summary>
	/// Field order and SizeConst fix the native layout: with the default ANSI character set that is
	/// 13 × 255 = 3315 bytes, and reordering, adding or resizing a field shifts every later field
	/// away from what native code writes.
	/// </summary>
	struct CHardWareInfo
	{
		/// <summary>
		/// ByValTStr keeps the text inside the struct itself, so nothing separate has to be freed
		/// once the struct is returned.
		/// </summary>
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 255)]
		public String MACAddress;
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 255)]
		public String AllMACAddress;
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 255)]
		public String IPAddress;
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 255)]
		public String HDDSerialNumber;
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 255)]
		public String CPUProcessorID;
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 255)]
		public String CPUBrand;
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 255)]
		public String BiosSerialNumber;
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 255)]
		public String BiosDate;
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 255)]
		public String ComputerName;
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 255)]
		public String OSName;
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 255)]
		public String SystemDrivceInfo;
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 255)]
		public String VolSerialNumber;
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 255)]
		public String VolName;
	}
	interface IHardInfo
	{
		/// <summary>
		/// The record comes back by value, so the caller holds its own copy.
		/// </summary>
		CHardWareInfo GetHardwareInfo();
	}
}
