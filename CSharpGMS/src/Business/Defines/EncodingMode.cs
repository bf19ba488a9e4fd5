using System.Text;

namespace CSharpGMS.Business.Defines
{
    /// <summary>
    /// 编码相关
    /// </summary>
    static class EncodingMode
    {
        /// <summary>
        /// GBK-2312编码 -用于GMS Login 传入的格式
        /// </summary>
        internal static Encoding Gbk2312 { get; set; } = Encoding.GetEncoding("gb2312");//UTF8编码 FBK2312编码（默认情况）
    }
}
