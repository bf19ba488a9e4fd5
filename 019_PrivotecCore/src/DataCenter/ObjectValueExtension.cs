using System.Globalization;

namespace Privotec.Core
{
    /// <summary>Reads the values of realtime rows (a double, a text, or a FieldValue) as numbers and texts.</summary>
    public static class ObjectValueExtension
    {
        public static double ValueAsDouble(this object value) => value switch
        {
            double d => d,
            FieldValue f => f.ValueAsDouble(),
            string s => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : double.NaN,
            IConvertible c => c.ToDouble(CultureInfo.InvariantCulture),
            _ => double.NaN,
        };

        public static int ValueAsInt32(this object value)
        {
            var d = value.ValueAsDouble();
            return double.IsNaN(d) || double.IsInfinity(d) ? 0 : (int)d;
        }

        public static long ValueAsInt64(this object value)
        {
            var d = value.ValueAsDouble();
            return double.IsNaN(d) || double.IsInfinity(d) ? 0 : (long)d;
        }

        public static string ValueAsString(this object value) => value switch
        {
            null => string.Empty,
            double d => double.IsNaN(d) ? string.Empty : d.ToString(CultureInfo.InvariantCulture),
            _ => value.ToString(),
        };
    }
}
