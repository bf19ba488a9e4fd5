/*
 * Gathers the resource key strings used to look up login colour brushes, so every lookup shares
 * one spelling of each key.
 */
namespace DrabeTia.B2BApp.B2BBase
{
    internal static class LoginBrushKey
    {
        /// <summary>
        /// Every key follows one pattern: Brush, a dot, a role and a number, with Line roles 1 and
        /// 2 and Background and Foreground roles 1 to 5.
        /// </summary>
        public  static readonly string BrushLine1 = "Brush.Line1";
        public static readonly string BrushLine2 = "Brush.Line2";
        public static readonly string BrushBackground1 = "Brush.Background1";
        public static readonly string BrushBackground2 = "Brush.Background2";
        public static readonly string BrushBackground3 = "Brush.Background3";
        public static readonly string BrushBackground4 = "Brush.Background4";
        public static readonly string BrushBackground5 = "Brush.Background5";
        public static readonly string BrushForeground1 = "Brush.Foreground1";
        public static readonly string BrushForeground2 = "Brush.Foreground2";
        public static readonly string BrushForeground3 = "Brush.Foreground3";
        public static readonly string BrushForeground4 = "Brush.Foreground4";
        public static readonly string BrushForeground5 = "Brush.Foreground5";
    }
}
