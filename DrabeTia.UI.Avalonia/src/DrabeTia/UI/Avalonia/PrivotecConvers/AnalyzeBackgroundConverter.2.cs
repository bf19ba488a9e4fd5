/*
 * Gives a bound text a highlight brush from the theme when the text is exactly 涨停板, and a
 * transparent background otherwise; it converts one way only.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Avalonia;
using Avalonia.Animation;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    public class AnalyzeBackgroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // value must be a non-null string; a null value throws on the Equals call.
            if (((string)value).Equals("涨停板"))
            {
                return Theme.Brushes[BrushKeys.F2];
            }
            return Brushes.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
