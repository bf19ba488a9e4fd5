/*
 * Fixed opacity values from 0 to 0.9 in steps of 0.1, exposed as static properties; unlike the
 * brush and font keys, these are the values themselves rather than resource keys.
 */
namespace DrabeTia.UI
{
    /// <summary>
    /// 不透明度索引
    /// </summary>
    public sealed class OpacityKeys
    {
        private OpacityKeys() { }
        public static double Opacity0 { get; } = 0;
        public static double Opacity1 { get; } = 0.1;
        public static double Opacity2 { get; } = 0.2;
        public static double Opacity3 { get; } = 0.3;
        public static double Opacity4 { get; } = 0.4;
        public static double Opacity5 { get; } = 0.5;
        public static double Opacity6 { get; } = 0.6;
        public static double Opacity7 { get; } = 0.7;
        public static double Opacity8 { get; } = 0.8;
        public static double Opacity9 { get; } = 0.9;
    }
}
