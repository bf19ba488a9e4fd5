/*
 * Negates a bound bool in both directions. For a value that isn't a bool, Convert returns Default
 * and ConvertBack returns its negation, so a null source still yields a definite bool.
 */
using Avalonia.Data.Converters;
using System;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    public class InverseBooleanValueConverter : IValueConverter
    {
        public bool Default { get; set; } = false;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is bool b ? !b : Default;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is bool b ? !b : !Default;
        }
    }
}
