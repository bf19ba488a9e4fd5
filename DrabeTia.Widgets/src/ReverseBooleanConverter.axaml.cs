/*
 * Value converter that negates a bool, for one-way bindings only.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace DrabeTia.Widgets
{
    /// <summary>
    /// Boolean转换器
    /// </summary>
    public class ReverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing throws if value is null or not a bool.
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any binding that writes back through this converter fails here.
            throw new NotSupportedException();
        }
    }
}
