/*
 * Declares entry points of lib\hcrypt.dll as static P/Invoke methods, all using the cdecl calling
 * convention and grouped by name prefix: hash, hmac, conv, pkc, rand and hcrypt. WinHcryptApi
 * forwards to hcryptInit and to pkcCreate, pkcCtrl, pkcEncrypt and pkcDestroy here. Native
 * contexts travel as IntPtr handles, byte buffers as ref byte, and lengths as int or ref int.
 */
using System;
using System.Runtime.InteropServices;

namespace DrabeTia.B2BApp.B2BCore.Win
{
//平台 API Manager。包装 API 细节
internal class WinHcryptApiWrapper { 

        /// <summary>
        /// A relative path, so the library is looked for in a lib folder relative to where the
        /// runtime searches, not on the bare DLL search path.
        /// </summary>
        const string libPath = "lib\\hcrypt.dll";

        /// <summary>
        /// hashCreate, hmacCreate and convCreate take ctx by value, so the native side cannot write
        /// a new handle back through that argument the way pkcCreate can.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int hashCreate(int hashalg, IntPtr ctx);
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void hashDestroy(IntPtr ctx);
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int hashCopy(IntPtr dst, IntPtr src);
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int hashInit(IntPtr ctx);
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int hashUpdate(IntPtr ctx, IntPtr data, int datal);
        /// <summary>
        /// A ref byte argument passes the address of one byte; passing ref array[0] hands the
        /// native code the start of that array, which must be large enough for whatever it writes.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int hashFinal(IntPtr ctx,ref byte md, ref int mdl);
        /// <summary>
        /// The ref int length arguments are passed as pointers, so the native code can both read
        /// the value the caller puts there and overwrite it.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int hashData(IntPtr ctx,IntPtr data, int datal,ref byte md, ref int mdl);
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int hashAlgData(int hashalg, IntPtr data, int datal,ref byte md,ref int mdl);
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int hashCtrl(IntPtr ctx, int type, int arg,IntPtr ptr,IntPtr ptr1,IntPtr ptr2);
        /// <summary>
        /// The Alg variants take an algorithm id instead of a context handle.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int hashAlgCtrl(int hashalg, int type,
        int arg,IntPtr ptr,IntPtr ptr1,IntPtr ptr2);
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int hmacCreate(int hashalg, IntPtr ctx);
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void hmacDestroy(IntPtr ctx);
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int hmacInit(IntPtr ctx,IntPtr key, int keyl);
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int hmacUpdate(IntPtr ctx,IntPtr data, int datal);
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int hmacFinal(IntPtr ctx,ref byte md, ref int mdl);
        /// <summary>
        /// Key and data arrive as raw IntPtr pointers with explicit lengths; the caller owns that
        /// memory and must keep it valid for the duration of the call.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int hmacData(IntPtr ctx,IntPtr key, int keyl,IntPtr data, int datal,ref byte md, ref int mdl);
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int hmacAlgData(int hashalg,IntPtr key, int keyl,IntPtr data, int datal,ref byte md, ref int mdl);
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int convCreate(int convalg, IntPtr ctx);
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void convDestroy(IntPtr ctx);
        /// <summary>
        /// key and iv are passed as pointers to the first byte only, with no length, so their sizes
        /// are fixed by the native side.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int convInit(IntPtr ctx,ref byte key, ref byte iv, int enc);
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int convUpdate(IntPtr ctx,ref byte inPara, int inl,ref byte outPara, ref int outl);
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int convFinal(IntPtr ctx,ref byte outPara, ref int outl);
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int convData(IntPtr ctx,ref byte key, ref byte iv, int enc, ref byte inPara, int inl,ref byte outPara, ref int outl);
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int convCtrl(IntPtr ctx, int type,int arg,IntPtr ptr,IntPtr ptr1,IntPtr ptr2);
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int convAlgCtrl(int convalg, int type,int arg,IntPtr ptr,IntPtr ptr1,IntPtr ptr2);
        /// <summary>
        /// Every buffer here is a ref byte with an explicit length except key, whose length is
        /// keyl.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int convBytesToKey(int hashalg, ref byte data, int datal, ref byte salt, int saltl, int count, ref byte key, int keyl);

        /// <summary>
        /// ctx is passed by ref so the native side can store the created handle in the caller's
        /// variable.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int pkcCreate(int pkcalg, ref IntPtr ctx);
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void pkcDestroy(IntPtr ctx);
        /// <summary>
        /// inPara is converted to a null-terminated ANSI string for the call; the native side gets
        /// inl separately and does not learn it from the string.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int pkcEncrypt(IntPtr ctx, [MarshalAs(UnmanagedType.LPStr)]string inPara, int inl, IntPtr outPara, ref int outl, int mode);
        /// <summary>
        /// pkcDecrypt takes its input as ref byte, unlike pkcEncrypt, which takes a string, and
        /// writes into a caller-owned output buffer.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int pkcDecrypt(IntPtr ctx, ref byte inPara, int inl, ref byte outPara, ref int outl, int mode);
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int pkcSign(IntPtr ctx,int hashalg, ref byte md, int mdl, ref byte sig, ref int sigl);
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int pkcVerify(IntPtr ctx,int hashalg, ref byte md, int mdl, ref byte sig, int sigl);
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int pkcCtrl(IntPtr ctx, int type, int arg, IntPtr ptr,IntPtr ptr1, IntPtr ptr2);
        
        /// <summary>
        /// randSeed takes its buffer as an IntPtr, randBytes as ref byte, so the two are filled and
        /// fed differently from managed code.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void randSeed(IntPtr buf,int bufl);
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int randBytes(ref byte buf, int num);

        /// <summary>
        /// Takes no arguments and returns an int code that WinHcryptApi passes back untouched.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int hcryptInit();
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void hcryptEnd();
        /// <summary>
        /// Takes a raw pointer with no size.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void hcryptFree(IntPtr p);
}
}
