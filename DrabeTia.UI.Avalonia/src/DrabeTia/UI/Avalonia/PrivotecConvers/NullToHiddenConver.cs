/*
 * Maps any non-null value to true and null to false, so an element can be shown only when its
 * source exists; converting back yields null.
 */
using Avalonia.Data.Converters;
using System;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    public class NullToHiddenConver : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
