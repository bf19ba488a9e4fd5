using Privotec.Core.Extension;

namespace Privotec.Core.Protocols
{
    public static class DoubleExtension
    {
        public static double ValueAsDouble(this double value) => value;

        /// <summary>A pushed number that carries nothing new for the field: NaN or infinite.</summary>
        public static bool IsPushNoUpdate(this double value, Field field = null) => FieldValueExtension.IsBad(value);
    }
}
