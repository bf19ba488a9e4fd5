/*
 * Declares the native crypto calls the app needs: library init, and creating, controlling,
 * encrypting with and destroying a public-key context.
 */
using System;

namespace DrabeTia.B2BApp.B2BCore
{
    interface IHcrypt
    {
        int HcryptInit();
        int PkcCtrl(IntPtr ctx, int type, int arg, IntPtr ptr, IntPtr ptr1, IntPtr ptr2);
        int PkcEncrypt(IntPtr ctx, string inPara, int inl, IntPtr outPara, ref int outl, int mode);
        void PkcDestroy(IntPtr ctx);
        int PkcCreate(int pkcalg, ref IntPtr ctx);
    }
}
