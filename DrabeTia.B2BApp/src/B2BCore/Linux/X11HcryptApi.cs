/*
 * Implements IHcrypt on Linux by forwarding each call unchanged to X11HcryptApiWrapper. It mirrors
 * WinHcryptApi, so code that resolves IHcrypt needs no platform check.
 */
using System;
using DrabeTia.Page;

namespace DrabeTia.B2BApp.B2BCore.Linux
{
    class X11HcryptApi : IHcrypt
    {
        public int HcryptInit()
        {
            return X11HcryptApiWrapper.hcryptInit();
        }

        public int PkcCreate(int pkcalg, ref IntPtr ctx)
        {
            // ctx is forwarded by ref, so the context pointer set by native code reaches the
            // caller.
            return X11HcryptApiWrapper.pkcCreate(pkcalg, ref ctx);
        }

        public int PkcCtrl(IntPtr ctx, int type, int arg, IntPtr ptr, IntPtr ptr1, IntPtr ptr2)
        {
            return X11HcryptApiWrapper.pkcCtrl(ctx, type, arg, ptr, ptr1, ptr2);
        }

        public void PkcDestroy(IntPtr ctx)
        {
            X11HcryptApiWrapper.pkcDestroy(ctx);
        }

        public int PkcEncrypt(IntPtr ctx, string inPara, int inl, IntPtr outPara, ref int outl, int mode)
        {
            // outl is passed by ref, so the length written by native code is returned through it.
            return X11HcryptApiWrapper.pkcEncrypt(ctx, inPara, inl, outPara, ref outl, mode);
        }
    }
}
