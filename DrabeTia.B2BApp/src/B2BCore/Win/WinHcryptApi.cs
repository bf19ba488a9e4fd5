/*
 * Implements IHcrypt on Windows by forwarding each call unchanged to WinHcryptApiWrapper;
 * WinPlatformManager registers it as the IHcrypt singleton.
 */
using System;

namespace DrabeTia.B2BApp.B2BCore.Win
{
    class WinHcryptApi : IHcrypt
    {
        public int HcryptInit()
        {
            return WinHcryptApiWrapper.hcryptInit();
        }

        public int PkcCtrl(IntPtr ctx, int type, int arg, IntPtr ptr, IntPtr ptr1, IntPtr ptr2)
        {
            return WinHcryptApiWrapper.pkcCtrl(ctx, type, arg, ptr, ptr1, ptr2);
        }

        public int PkcEncrypt(IntPtr ctx, string inPara, int inl, IntPtr outPara, ref int outl, int mode)
        {
            // outl is passed by ref, so the length written by native code reaches the caller.
            return WinHcryptApiWrapper.pkcEncrypt(ctx, inPara, inl, outPara, ref outl, mode); 
        }

        public void PkcDestroy(IntPtr ctx)
        {
            WinHcryptApiWrapper.pkcDestroy(ctx);
        }

        public int PkcCreate(int pkcalg, ref IntPtr ctx)
        {
            // ctx is forwarded by ref, so the context pointer filled in by native code lands in
            // the caller's variable.
            return WinHcryptApiWrapper.pkcCreate(pkcalg, ref ctx); 
        }
    }
}
