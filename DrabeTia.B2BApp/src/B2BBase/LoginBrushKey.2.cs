/*
 * Holds the resource key strings for line, background and foreground brushes, grouped by use. A
 * lookup finds a brush only if the resource key is spelled exactly the same, including the dot and
 * the number.
 */
using Avalonia;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Styling;
using DrabeTia.B2BApp.B2BCore;

namespace DrabeTia.B2BApp.B2BBase
{
    /// <summary>
    /// 画刷key值
    /// </summary>
    internal static class LoginBrushKey
    {
        #region 线条、背景
        /// <summary>
        /// Because these are static readonly rather than const, they can't be used where a
        /// compile-time constant is required, such as an attribute argument; line keys run 1 to 2
        /// and background keys 1 to 5.
        /// </summary>
        public static readonly string BrushLine1 = "Brush.Line1";
        public static readonly string BrushLine2 = "Brush.Line2";
        public static readonly string BrushBackground1 = "Brush.Background1";
        public static readonly string BrushBackground2 = "Brush.Background2";
        public static readonly string BrushBackground3 = "Brush.Background3";
        public static readonly string BrushBackground4 = "Brush.Background4";
        public static readonly string BrushBackground5 = "Brush.Background5";
        #endregion


        #region 字体色
        /// <summary>
        /// Foreground keys follow the same prefix pattern, numbered 1 to 5.
        /// </summary>
        public static readonly string BrushForeground1 = "Brush.Foreground1";
        public static readonly string BrushForeground2 = "Brush.Foreground2";
        public static readonly string BrushForeground3 = "Brush.Foreground3";
        public static readonly string BrushForeground4 = "Brush.Foreground4";
        public static readonly string BrushForeground5 = "Brush.Foreground5";

        #endregion

    }
}
