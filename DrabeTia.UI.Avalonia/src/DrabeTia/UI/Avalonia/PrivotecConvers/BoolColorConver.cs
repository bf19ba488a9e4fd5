/*
 * Colours a highlight (true) with the rise brush and a risk (false) with the fall brush, as the
 * finance panel's core interpretation rows ask (BoolColor_C).
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    public class BoolColorConver : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => PrivotecTheme.Brushes[value is true ? BrushKeys.DataRise : BrushKeys.DataFall];

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
