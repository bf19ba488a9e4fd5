/*
 * Implements IHcrypt by passing every call unchanged to the static X11HcryptApiWrapper functions
 * and returning their integer codes untranslated. The handle PkcCreate writes through its ref
 * argument is the one PkcCtrl, PkcEncrypt and PkcDestroy then take.
 */
using System;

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
            return X11HcryptApiWrapper.pkcEncrypt(ctx, inPara, inl, outPara, ref outl, mode);
        }
    }
}
