namespace Privotec.Sdk
{
    /// <summary>Wheel scrolling of the quote lists, counted in rows.</summary>
    public static class ScrollHelper
    {
        /// <summary>Rows moved by one wheel notch when the setting does not scroll a whole page.</summary>
        public const int NormalScrollValue = 3;

        /// <summary>A wheel delta as whole notches (at least one), keeping its sign; 0 stays 0.</summary>
        public static double CorrectDeltaY(double deltaY)
            => deltaY == 0 || double.IsNaN(deltaY) ? 0 : System.Math.Sign(deltaY) * System.Math.Max(1, System.Math.Round(System.Math.Abs(deltaY)));

        /// <summary>Adds delta to value, kept within 0..maximum; tells whether the value changed.</summary>
        public static bool AddScrollValue(ref double value, double maximum, double delta)
        {
            var result = System.Math.Clamp(value + delta, 0, System.Math.Max(0, maximum));
            if (result == value)
            {
                return false;
            }
            value = result;
            return true;
        }
    }
}
