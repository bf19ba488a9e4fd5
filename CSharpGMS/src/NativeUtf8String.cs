using System;
using System.Runtime.InteropServices;

namespace CSharpGMS
{
    internal partial struct NativeUtf8String
    {
        /// <summary>
        /// 释放非托管字符串
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            if (_handle != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(_handle);
                _handle = IntPtr.Zero;
            }
            _disposed = true;
        }
    }
}
