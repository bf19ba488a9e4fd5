/*
 * A one-way binding converter that shows a double as a percentage with one decimal. Null, NaN and
 * infinity all display as "--%".
 */
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace DrabeTia.Widgets.Chips
{
  internal class PercentConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      double x = (double)(value ?? double.NaN);
      if (double.IsNaN(x) || double.IsInfinity(x))
      {
        return "--%";
      }
      // For example, 0.1234 becomes about "12.3%". The current thread culture decides the format,
      // not the culture argument.
      return x.ToString("P1");
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
