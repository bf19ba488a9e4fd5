/*
 * Negates a boolean in both directions, so ConvertBack simply calls Convert. A null or non-bool
 * value throws on the cast.
 */
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace DrabeTia.Widgets.Chips
{
  internal class ReverseBooleanConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return !(bool)value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return Convert(value, targetType, parameter, culture);
    }
  }
}
