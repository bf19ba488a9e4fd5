/*
 * String helpers: Base64 encoding and decoding with a caller-chosen Encoding, loading an Avalonia
 * asset bitmap from a URI string, and reading an XML file back as text.
 */
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using System.Text;

namespace DrabeTia.Util
{
    /// <summary>
    /// 字符串的扩展类
    /// </summary>
    public static class StringExtension
    {
        /// <summary>
        /// 字符串转换为base64字符串
        /// </summary>
        /// <param name="sourceStr">源字符串</param>
        /// <param name="encoding">字符串编码</param>
        /// <returns>base64字符串</returns>
        public static string ToBase64(this string sourceStr, Encoding encoding)
        {
            // Both sides must use the same encoding: ToBase64 with UTF-8 followed by
            // Base64ToString with UTF-8 gives back the input.
            var bytes = encoding.GetBytes(sourceStr);
            string result = Convert.ToBase64String(bytes);
            return result;
        }
        
        /// <summary>
        /// 将base64转换成字符串
        /// </summary>
        public static string Base64ToString(this string base64Str, Encoding encoding)
        {
            // Input that is not valid Base64 throws FormatException; nothing is caught here.
            var byteArr = Convert.FromBase64String(base64Str);
            var result = encoding.GetString(byteArr);
            return result;
        }
        
        /// <summary>
        /// 通过uri加载资源位图
        /// </summary>
        public static Bitmap LoadBitmapByURI(this string uri)
        {
            try
            {
                // Any failure, whether a bad URI, a missing asset or an image that cannot be
                // decoded, returns null.
                return new Bitmap(AssetLoader.Open(new Uri(uri), null));
            }
            catch
            {
                return null;
            }
        }
        
        /// <summary>
        /// 通过文件全路径加载资源
        /// </summary>
        public static string LoadResourceWithFullPath(this string fullPath)
        {
            // The XML is parsed and written out again, so the text is formatted by XElement,
            // whitespace can differ from the file, and no XML declaration is included.
            var xmlStr = System.Xml.Linq.XElement.Load(fullPath).ToString();
            return xmlStr;
        }
    }
}
