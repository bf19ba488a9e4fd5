/*
 * Supplies fixed opacity numbers, not resource keys, for direct use wherever a double opacity is
 * needed.
 */
namespace DrabeTia.UI
{
    public sealed class OpacityKeys
    {
        private OpacityKeys()
        {
        }
        
        /// <summary>
        /// OpacityN equals N tenths; for example, Opacity3 is 0.3, and fully opaque 1.0 has no
        /// entry.
        /// </summary>
        public static double Opacity0  { get; } = 0;
        public static double Opacity1 { get; } = 0.1;
        public static double Opacity2 { get; } = 0.2;
        public static double Opacity3 { get; } = .3;
        public static double Opacity4  { get; } = .4;
        public static double Opacity5  { get; } = .5;
        public static double Opacity6  { get; } = .6;
        public static double Opacity7  { get; } = .7;
        public static double Opacity8  { get; } = .8;
        public static double Opacity9  { get; } = .9;
    }
}
