/*
 * Declares P/Invoke bindings into the native library lib\hcrypt.dll, all using the Cdecl calling
 * convention, in hash, HMAC, conv, pkc and utility groups. Each group works on an opaque native
 * context pointer: a Create call makes it, Init/Update/Final or a one-shot Data call uses it, and
 * the matching Destroy releases it. pkcCreate alone takes the context by ref, so native code can
 * hand the new pointer back to the caller; hashCreate, hmacCreate and convCreate take it by value.
 * WinHcryptApi forwards the pkc and init calls one to one. A ref byte parameter marshals as a
 * pointer to that byte. Passing an array's first element therefore gives native code the array's
 * address, and the length argument beside it bounds how far native code may read or write.
 */
using System;
using System.Runtime.InteropServices;

namespace DrabeTia.B2BApp.B2BCore.Win
{
    class WinHcryptApiWrapper
    {

        
        /// <summary>
        /// The path is relative and is resolved only on the first call to an extern here. If the
        /// DLL cannot be found then, that call throws DllNotFoundException; loading the class does
        /// not fail.
        /// </summary>
        private const string libPath = "lib\\hcrypt.dll";


        /***********************hashÏà¹Ø½Ó¿Ú************************/
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int hashCreate(int hashalg, IntPtr ctx);
        
        /// <summary>
        /// Releases a context made by hashCreate and returns void, so no status comes back.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void hashDestroy(IntPtr ctx);
        
        /// <summary>
        /// The destination comes first, then the source; both are existing contexts.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int hashCopy(IntPtr dst, IntPtr src);
        
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int hashInit(IntPtr ctx);
        
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int hashUpdate(IntPtr ctx, IntPtr data, int datal);
        
        /// <summary>
        /// md is the start of the output buffer and mdl is an in/out length that native code can
        /// update with the number of bytes written.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int hashFinal(IntPtr ctx, ref byte md, ref int mdl);

        /// <summary>
        /// Takes a context plus a data pointer and length, and writes to the same md/mdl output
        /// pair that hashFinal uses.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int hashData(IntPtr ctx, IntPtr data, int datal, ref byte md, ref int mdl);
        /// <summary>
        /// Takes an algorithm id instead of a context, so the caller makes no create or destroy
        /// calls around it.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int hashAlgData(int hashalg, IntPtr data, int datal, ref byte md, ref int mdl);
        
        /// <summary>
        /// type and arg are integers whose meaning the native library defines; the three pointers
        /// carry any extra input or output.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int hashCtrl(IntPtr ctx, int type, int arg, IntPtr ptr, IntPtr ptr1, IntPtr ptr2);
        
        /// <summary>
        /// Same control call, addressed by algorithm id rather than by a live context.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int hashAlgCtrl(int hashalg, int type, int arg, IntPtr ptr, IntPtr ptr1, IntPtr ptr2);


        /***********************hmacÏà¹Ø½Ó¿Ú************************/
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int hmacCreate(int hashalg, IntPtr ctx);
        
        /// <summary>
        /// Releases a context made by hmacCreate and reports no status.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void hmacDestroy(IntPtr ctx);
        
        /// <summary>
        /// The key is passed as a pointer with an explicit length keyl.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int hmacInit(IntPtr ctx, IntPtr key, int keyl);
    
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int hmacUpdate(IntPtr ctx, IntPtr data, int datal);
        
        /// <summary>
        /// Output uses the same md/mdl in/out pair as hashFinal.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int hmacFinal(IntPtr ctx, ref byte md, ref int mdl);
        
        /// <summary>
        /// Takes the key and data together with an existing context, so no separate hmacInit or
        /// hmacUpdate call is made.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int hmacData(IntPtr ctx, IntPtr key, int keyl, IntPtr data, int datal, ref byte md, ref int mdl);
        
        /// <summary>
        /// Addressed by algorithm id, so it needs no context from hmacCreate.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int hmacAlgData(int hashalg, IntPtr key, int keyl, IntPtr data, int datal, ref byte md, ref int mdl);


        /***********************conv½Ó¿Ú************************/
        
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int convCreate(int convalg, IntPtr ctx);
        
        /// <summary>
        /// Releases a context made by convCreate and reports no status.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void convDestroy(IntPtr ctx);
        
        /// <summary>
        /// key and iv have no length arguments, so native code decides how many bytes it reads from
        /// each. enc is an int flag passed through unchanged.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int convInit(IntPtr ctx, ref byte key, ref byte iv, int enc);

        /// <summary>
        /// outl is in/out, so the byte count produced by this step comes back through it.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int convUpdate(IntPtr ctx, ref byte inPara, int inl, ref byte outPara, ref int outl);
        
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int convFinal(IntPtr ctx, ref byte outPara, ref int outl);

        /// <summary>
        /// Takes key, iv, enc, input and output in one call on an existing context.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int convData(IntPtr ctx, ref byte key, ref byte iv, int enc, ref byte inPara, int inl, ref byte outPara, ref int outl);
        
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int convCtrl(IntPtr ctx, int type, int arg, IntPtr ptr, IntPtr ptr1, IntPtr ptr2);
        
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int convAlgCtrl(int convalg, int type, int arg, IntPtr ptr, IntPtr ptr1, IntPtr ptr2);
        
        /// <summary>
        /// keyl sets how many bytes are written into key. data and salt carry their own lengths,
        /// and count is passed through unchanged.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int convBytesToKey(int hashalg, ref byte data, int datal, ref byte salt, int saltl, int count, ref byte key, int keyl);


        /***********************pkc½Ó¿Ú************************/
        
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int pkcCreate(int pkcalg, ref IntPtr ctx);
        
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void pkcDestroy(IntPtr ctx);
        
        /// <summary>
        /// The input is a string, which the default Ansi marshalling passes as a null-terminated
        /// byte string. inl is supplied separately, and output is written into the buffer that
        /// outPara points at.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int pkcEncrypt(IntPtr ctx, string inPara, int inl, IntPtr outPara, ref int outl, int mode);
        
        /// <summary>
        /// Unlike pkcEncrypt, the input here is a ref byte buffer with an explicit length.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int pkcDecrypt(IntPtr ctx, ref byte inPara, int inl, ref byte outPara, ref int outl, int mode);
        
        /// <summary>
        /// sigl is ref, so the signature length written by native code comes back to the caller.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int pkcSign(IntPtr ctx, int hashalg, ref byte md, int mdl, ref byte sig, ref int sigl);
        
        /// <summary>
        /// sigl is passed by value here, because the signature is an input to check.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int pkcVerify(IntPtr ctx, int hashalg, ref byte md, int mdl, ref byte sig, int sigl);
        
        /// <summary>
        /// Has the same control shape as hashCtrl and convCtrl, applied to a pkc context.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int pkcCtrl(IntPtr ctx, int type, int arg, IntPtr ptr, IntPtr ptr1, IntPtr ptr2);


        /***********************Íâ²¿½Ó¿Ú************************/

        /**
         * Ëæ»úÖÖ×Ó³õÊ¼»¯7.22ÖÁº¼°æµ÷ÓÃ£¬10.40ÒÔºó°æ±¾¿É²»µ÷ÓÃ
         */
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void randSeed(IntPtr buf, int bufl);
        /// <summary>
        /// Writes num bytes starting at buf.
        /// </summary>
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int randBytes(ref byte buf, int num);
        
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int hcryptInit();
        
        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void hcryptEnd();

        [DllImport(libPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void hcryptFree(IntPtr p);
    }
}
