/*
 * Colours an arrow text with the rise brush when it is exactly ↑, and with the fall brush for
 * anything else.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia;
using Avalonia.Animation;
using static DrabeTia.UI.BrushKeys;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    public class ArrowColorConver : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string brushKey = DataFall;
            // A null value throws on Equals; ↓ or any other text gives the fall brush.
            if (value.Equals(@"↑"))
            {
                brushKey = DataRise;
            }
            return PrivotecTheme.Brushes[brushKey];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
