using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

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

        public static bool TryValueAsDouble(this object value, out double result)
        {
            result = value.ValueAsDouble();
            return !double.IsNaN(result) && !double.IsInfinity(result);
        }

        /// <summary>A realtime row as FieldValues (numbers and texts).</summary>
        public static Dictionary<Field, FieldValue> ConvertToFieldValueDic(this Dictionary<Field, object> row)
            => row?.ToDictionary(kv => kv.Key, kv => kv.Value switch
            {
                FieldValue f => f,
                double d => new FieldValue(d),
                null => FieldValue.bad_value,
                IConvertible c when c is not string => new FieldValue(c.ToDouble(CultureInfo.InvariantCulture)),
                _ => new FieldValue(kv.Value.ToString()),
            });

        /// <summary>A row of FieldValues as a realtime row: numbers as doubles, texts as strings.</summary>
        public static Dictionary<Field, object> ConvertToObjectDic(this Dictionary<Field, FieldValue> row)
            => row?.ToDictionary(kv => kv.Key, kv => kv.Value.value);

        public static string ValueAsString(this object value) => value switch
        {
            null => string.Empty,
            double d => double.IsNaN(d) ? string.Empty : d.ToString(CultureInfo.InvariantCulture),
            _ => value.ToString(),
        };
    }
}
