/*
 * Negates a bool in both directions, so a two-way binding round-trips; non-bool input yields
 * Default on Convert and its negation on ConvertBack.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    /// <summary>
    /// Boolean值取反的标准转换器
    /// </summary>
    public class InverseBooleanValueConverter : IValueConverter
    {

        /// <summary>
        /// Example: with Default false, a null value converts to false and converts back to true.
        /// </summary>
        public bool Default { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value is bool)
                ? !((bool)value)
                : Default;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value is bool)
                ? !((bool)value)
                : !Default;
        }
    }
}
