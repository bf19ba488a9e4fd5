/*
 * Holds the resource key for the default font family as a static property of a class that cannot
 * be instantiated.
 */
namespace DrabeTia.UI
{
    /// <summary>
    /// 字体索引
    /// </summary>
    public sealed class FontKeys
    {
        private FontKeys() { }
        /// <summary>
        /// 默认的字体族模板
        /// </summary>
        public static string DefaultFamily { get; } = "FontFamily.Default";
    }
}
