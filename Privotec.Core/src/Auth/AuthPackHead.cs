using System.Runtime.InteropServices;

namespace Privotec.Core.Protocols
{
    /// <summary>
    /// 行情服务器认证包的包头：总长度、认证类型（6 = 通行证）和签名长度，其后是签名和通行证
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AuthPackHead
    {
        public short TotalSize;
        public byte AuthType;
        public short SignatureLength;
    }
}
