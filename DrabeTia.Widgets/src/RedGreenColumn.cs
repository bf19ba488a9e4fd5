/*
 * Turns a numeric weight into a star-sized grid length. A double of 0.3 becomes 0.3*; any other
 * input, including null or a boxed int, falls back to 1*.
 */
using System;
using System.Globalization;
using Avalonia.Controls;
using Avalonia.Data.Converters;

namespace DrabeTia.Widgets
{
  public  class RedGreenColumn : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double)
            {
                return new GridLength((double)value, GridUnitType.Star);
            }
            else
            {
                return new GridLength(1, GridUnitType.Star);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
