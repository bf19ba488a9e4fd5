/*
 * Holds one display text in four languages, read from an XML element's attributes. Equality is by
 * value across all four, so equal texts compare and hash alike.
 */
using System;
using System.Xml.Linq;

namespace DrabeTia.UI
{
    /// <summary>
    /// 多语言字符串
    /// </summary>
    public class MuiString2
    {
        public string En_Us { get; set; } = string.Empty;
        public string Zh_Cn { get; set; } = string.Empty;
        public string Zh_Tw { get; set; } = string.Empty;
        public string Ja_Jp { get; set; } = string.Empty;
        public static string invalidate = "无效字段";
        public static string UnKnoW = "N/A";
        public static string CH_UnKnoW = "未知";
        /// <summary>
        /// All four attributes must exist, because Attribute returns null for a missing one and
        /// reading Value then throws NullReferenceException.
        /// </summary>
        public static MuiString2 FromXElement(XElement xe)
        {
            return new MuiString2 
            {
                En_Us = GetReferenceString(xe.Attribute("en-us").Value),
                Zh_Cn = GetReferenceString(xe.Attribute("zh-cn").Value),
                Zh_Tw = GetReferenceString(xe.Attribute("zh-tw").Value),
                Ja_Jp = GetReferenceString(xe.Attribute("ja-jp").Value),
            };
        }
        public static string GetReferenceString(string source)
        {
            // Null or empty input becomes string.Empty. Every other input, the three marker
            // strings included, comes back with the same content; for example, N/A returns UnKnoW.
            if (string.IsNullOrEmpty(source))
            {
                return string.Empty;
            }

            if (source == invalidate)
            {
                return invalidate;
            }
            if (source == UnKnoW)
            {
                return UnKnoW;
            }

            if (source == CH_UnKnoW)
            {
                return CH_UnKnoW;
            }

            return source;
        }
        /// <summary>
        /// XORs the four string hashes so that objects equal under Equals hash the same. Because
        /// every property has a setter, a stored object's hash changes if one of them is edited.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Zh_Cn.GetHashCode() ^ this.Zh_Tw.GetHashCode() ^ this.En_Us.GetHashCode()
               ^ this.Ja_Jp.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var other = obj as MuiString2;
            if (other == null)
            {
                return false;
            }

            return this.En_Us == other.En_Us &&
                   this.Zh_Cn == other.Zh_Cn &&
                   this.Zh_Tw == other.Zh_Tw &&
                   this.Ja_Jp == other.Ja_Jp;
        }
    }
}
