using System.Globalization;

namespace Privotec.Core
{
    /// <summary>One value of a field in a reply: a number or a text. A missing value is bad_value,
    /// whose number is NaN and whose text is empty.</summary>
    public sealed class FieldValue : IEquatable<FieldValue>
    {
        private readonly double number = double.NaN;
        private readonly string text;

        public FieldValue(double value) => number = value;
        public FieldValue(long value) => number = value;
        public FieldValue(string value)
        {
            text = value;
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var parsed))
                number = parsed;
        }

        public static readonly FieldValue bad_value = new FieldValue(double.NaN);

        /// <summary>The text, else the number.</summary>
        public object value => text ?? (object)number;

        public bool IsBad() => text is null && double.IsNaN(number);

        public bool IsNull => IsBad();

        public double ValueAsDouble() => number;

        public bool TryValueAsDouble(out double value)
        {
            value = number;
            return !double.IsNaN(number) && !double.IsInfinity(number);
        }

        public int ValueAsInt32() => double.IsNaN(number) ? 0 : (int)number;

        public long ValueAsInt64() => double.IsNaN(number) ? 0 : (long)number;

        /// <summary>The text as received; a number in its invariant form; empty when bad.</summary>
        public string ValueAsString() => text ?? (double.IsNaN(number) ? string.Empty : number.ToString(CultureInfo.InvariantCulture));

        public override string ToString() => ValueAsString();
        public bool Equals(FieldValue other)
            => other is not null && other.text == text && (number.Equals(other.number));
        public override bool Equals(object obj) => obj is FieldValue v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(text, number);
    }
}
