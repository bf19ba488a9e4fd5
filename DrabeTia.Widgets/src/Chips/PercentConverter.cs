/*
 * Formats a double as a one-decimal percentage, showing a placeholder for missing or non-finite
 * values; one-way only.
 */
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml.MarkupExtensions;
using System;

namespace DrabeTia.Widgets.Chips
{
    class PercentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null becomes NaN and so shows the placeholder.
            var v = (double)(value ?? double.NaN);
            if(double.IsNaN(v) || double.IsInfinity(v))
            {
                return "--%";
            }
            else
            {
                // 0.125 gives 12.5 with a percent sign, formatted in the thread's current culture
                // rather than the culture argument.
                return v.ToString("P1");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
