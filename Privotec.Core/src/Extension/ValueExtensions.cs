using System.Globalization;

namespace Privotec.Core.Extension
{
    public static class ObjectExtension
    {
        public static bool IsNull(this object value) => value is null;

        /// <summary>Nothing usable: null, or a NaN or infinite number.</summary>
        public static bool IsBad(this object value) => value is null || value is double number && FieldValueExtension.IsBad(number);
    }

    /// <summary>Bad fields and numbers: a missing or zero-id field, a NaN or infinite number.</summary>
    public static class FieldValueExtension
    {
        public static bool IsBad(Field field) => field is null || field.IsBad();
        public static bool IsBad(double value) => double.IsNaN(value) || double.IsInfinity(value);
    }

    /// <summary>Numbers read from the texts of replies: NaN (or 0 as an integer) when the text is none.</summary>
    public static class StringExtension
    {
        public static double ValueAsDouble(this string text)
            => double.TryParse(text?.Trim().TrimEnd('%'), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : double.NaN;

        public static int ValueAsInt32(this string text)
        {
            var value = text.ValueAsDouble();
            return double.IsNaN(value) || double.IsInfinity(value) ? 0 : (int)value;
        }

        /// <summary>A pushed text that carries nothing new: none, empty, or the "--" placeholder.</summary>
        public static bool IsPushNoUpdate(this string text) => string.IsNullOrWhiteSpace(text) || text == "--";
    }
}
