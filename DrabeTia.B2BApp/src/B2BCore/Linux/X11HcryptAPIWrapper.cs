/*
 * Exposes the exports of the Linux hcrypt shared library through P/Invoke, every one using cdecl.
 * The calls form families: hash, HMAC, symmetric conv, public-key, random, and library-wide setup.
 * Most follow a create, init, update, final and destroy sequence on an opaque native context
 * passed as IntPtr. The Data forms (hashData, hmacData, convData) take the inputs of several of
 * those steps in one call. The Alg variants take an algorithm id in place of a context. Output
 * buffers are passed as ref Byte to an array's first element, which hands native code the address
 * of the whole array for the duration of the call.
 */
using System;
using System.Runtime.InteropServices;

namespace DrabeTia.B2BApp.B2BCore.Linux
{
	static class X11HcryptApiWrapper
	{
		/// <summary>
		/// Each DllImport repeats this path literally instead of referencing the constant, so
		/// changing libPath alone does not redirect any call.
		/// </summary>
		const String libPath = @"lib/libhcrypt_asm-2.4.so";
		/// <summary>
		/// ctx is passed by value, unlike pkcCreate's ref IntPtr, so native code cannot hand a new
		/// pointer back here; the caller supplies the context address.
		/// </summary>
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "hashCreate")]
		public static extern int hashCreate(int hashalg, IntPtr ctx);
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "hashDestroy")]
		public static extern void hashDestroy(IntPtr ctx);
		/// <summary>
		/// Destination comes first, then source.
		/// </summary>
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "hashCopy")]
		public static extern int hashCopy(IntPtr dst, IntPtr src);
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "hashInit")]
		public static extern int hashInit(IntPtr ctx);
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "hashUpdate")]
		public static extern int hashUpdate(IntPtr ctx, IntPtr data, int datal);
		/// <summary>
		/// mdl is passed by reference, so native code can read it and write a length back; md must
		/// point into an array large enough for the digest.
		/// </summary>
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "hashFinal")]
		public static extern int hashFinal(IntPtr ctx, ref Byte md, ref int mdl);
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "hashData")]
		public static extern int hashData(IntPtr ctx, IntPtr data, int datal, ref Byte md, ref int mdl);
		/// <summary>
		/// Needs no context, only an algorithm id, for a one-call digest.
		/// </summary>
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "hashAlgData")]
		public static extern int hashAlgData(int hashalg, IntPtr data, int datal, ref Byte md, ref int mdl);
		/// <summary>
		/// Generic control entry: the meaning of arg and the three pointers depends on type, which
		/// is passed through unchanged.
		/// </summary>
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "hashCtrl")]
		public static extern int hashCtrl(IntPtr ctx, int type, int arg, IntPtr ptr, IntPtr ptr1, IntPtr ptr2);
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "hashAlgCtrl")]
		public static extern int hashAlgCtrl(int hashalg, int type, int arg, IntPtr ptr, IntPtr ptr1, IntPtr ptr2);
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "hmacCreate")]
		public static extern int hmacCreate(int hashalg, IntPtr ctx);
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "hmacDestroy")]
		public static extern void hmacDestroy(IntPtr ctx);
		/// <summary>
		/// Key and data use IntPtr here, so they must live in unmanaged or pinned memory, with
		/// lengths given explicitly.
		/// </summary>
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "hmacInit")]
		public static extern int hmacInit(IntPtr ctx, IntPtr key, int keyl);
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "hmacUpdate")]
		public static extern int hmacUpdate(IntPtr ctx, IntPtr data, int datal);
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "hmacFinal")]
		public static extern int hmacFinal(IntPtr ctx, ref Byte md, ref int mdl);
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "hmacData")]
		public static extern int hmacData(IntPtr ctx, IntPtr key, int keyl, IntPtr data, int datal, ref Byte md, ref int mdl);
		/// <summary>
		/// Takes the hash algorithm, key and data together in one call, with no context.
		/// </summary>
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "hmacAlgData")]
		public static extern int hmacAlgData(int hashalg, IntPtr key, int keyl, IntPtr data, int datal, ref Byte md, ref int mdl);
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "convCreate")]
		public static extern int convCreate(int convalg, IntPtr ctx);
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "convDestroy")]
		public static extern void convDestroy(IntPtr ctx);
		/// <summary>
		/// No lengths accompany key and iv, so the arrays passed must be at least as long as native
		/// code reads from them.
		/// </summary>
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "convInit")]
		public static extern int convInit(IntPtr ctx, ref Byte key, ref Byte iv, int enc);
		/// <summary>
		/// outl is by reference so the produced byte count can be written back after each update.
		/// </summary>
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "convUpdate")]
		public static extern int convUpdate(IntPtr ctx, ref Byte inPara, int inl, ref Byte outPara, ref int outl);
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "convFinal")]
		public static extern int convFinal(IntPtr ctx, ref Byte outPara, ref int outl);
		/// <summary>
		/// Joins convInit's key, iv and enc arguments with convUpdate's input and output ones in
		/// one call.
		/// </summary>
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "convData")]
		public static extern int convData(IntPtr ctx, ref Byte key, ref Byte iv, int enc, ref Byte inPara, int inl, ref Byte outPara, ref int outl);
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "convCtrl")]
		public static extern int convCtrl(IntPtr ctx, int type, int arg, IntPtr ptr, IntPtr ptr1, IntPtr ptr2);
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "convAlgCtrl")]
		public static extern int convAlgCtrl(int convalg, int type, int arg, IntPtr ptr, IntPtr ptr1, IntPtr ptr2);
		/// <summary>
		/// keyl is by value, so the key array must already hold at least keyl bytes.
		/// </summary>
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "convBytesToKey")]
		public static extern int convBytesToKey(int hashalg, ref Byte data, int datal, ref Byte salt, int saltl, int count, ref Byte key, int keyl);
		/// <summary>
		/// ctx is by reference: native code writes the new context pointer into the caller's
		/// variable, which is later passed to pkcDestroy.
		/// </summary>
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "pkcCreate")]
		public static extern int pkcCreate(int pkcalg, ref IntPtr ctx);
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "pkcDestroy")]
		public static extern void pkcDestroy(IntPtr ctx);
		/// <summary>
		/// inPara is marshaled as a null-terminated UTF-8 copy on Unix while inl is passed
		/// separately, so for non-ASCII text the byte count differs from string.Length: "中" is 1
		/// char but 3 bytes. outPara is a raw pointer, so the output buffer must be unmanaged
		/// memory the caller allocates.
		/// </summary>
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "pkcEncrypt")]
		public static extern int pkcEncrypt(IntPtr ctx, string inPara, int inl, IntPtr outPara, ref int outl, int mode);
		/// <summary>
		/// Unlike pkcEncrypt, both input and output here are byte arrays passed via their first
		/// element.
		/// </summary>
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "pkcDecrypt")]
		public static extern int pkcDecrypt(IntPtr ctx, ref Byte inPara, int inl, ref Byte outPara, ref int outl, int mode);
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "pkcSign")]
		public static extern int pkcSign(IntPtr ctx, int hashalg, ref Byte md, int mdl, ref Byte sig, ref int sigl);
		/// <summary>
		/// sigl is by value here, whereas pkcSign takes it by reference to report the signature
		/// length.
		/// </summary>
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "pkcVerify")]
		public static extern int pkcVerify(IntPtr ctx, int hashalg, ref Byte md, int mdl, ref Byte sig, int sigl);
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "pkcCtrl")]
		public static extern int pkcCtrl(IntPtr ctx, int type, int arg, IntPtr ptr, IntPtr ptr1, IntPtr ptr2);
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "randSeed")]
		public static extern void randSeed(IntPtr buf, int bufl);
		/// <summary>
		/// num bytes are written starting at buf, so the array must be at least num long.
		/// </summary>
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "randBytes")]
		public static extern int randBytes(ref Byte buf, int num);
		/// <summary>
		/// Library-wide calls needing no context; IHcrypt exposes HcryptInit from this group.
		/// </summary>
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "hcryptInit")]
		public static extern int hcryptInit();
		/// <summary>
		/// Returns void, so no failure from it can reach managed code.
		/// </summary>
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "hcryptEnd")]
		public static extern void hcryptEnd();
		[DllImport(@"lib/libhcrypt_asm-2.4.so", CallingConvention = CallingConvention.Cdecl, EntryPoint = "hcryptFree")]
		public static extern void hcryptFree(IntPtr p);
	}
}
