/*
 * Windows implementation of IHcrypt in which every method forwards unchanged to the matching
 * static entry in WinHcryptApiWrapper and returns its code untranslated. The handle PkcCreate
 * writes into ctx is the one PkcCtrl, PkcEncrypt and PkcDestroy expect.
 */
using System;

namespace DrabeTia.B2BApp.B2BCore.Win
{
    //平台 API。外部提供 Sdk 调用。
    //常见的平台封装：操作系统
    //API 调用，不用担心什么操作系统。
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

        /// <summary>
        /// The wrapper marshals inPara as an ANSI C string, while inl is passed separately and not
        /// computed from it.
        /// </summary>
        public int PkcEncrypt(IntPtr ctx, string inPara, int inl, IntPtr outPara, ref int outl, int mode)
        {
            return WinHcryptApiWrapper.pkcEncrypt(ctx, inPara, inl, outPara, ref outl, mode);
        }

        public void PkcDestroy(IntPtr ctx)
        {
            WinHcryptApiWrapper.pkcDestroy(ctx);
        }

        public int PkcCreate(int pkcalg, ref IntPtr ctx)
        {
            return WinHcryptApiWrapper.pkcCreate(pkcalg, ref ctx);
        }
    }
}
