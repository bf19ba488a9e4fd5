/*
 * A multi-binding converter that yields plot margins of 58 left and right and zero top, with a
 * bottom margin of 15 only when the first two bound values have matching text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    public class PlotMarginsConver : IMultiValueConverter
    {
        public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
        {
            var thickness = new Thickness(58d, 0d, 58d, 15);
            // A null list or fewer than two values keeps the bottom of 15. Values "a" and "b" drop
            // it to 0, while "5" and "5" keep 15.
            if (values != null && values.Count >= 2 && !values[0].ToString().Equals(values[1].ToString()))
            {
                thickness = new Thickness(58d, 0d, 58d, 0);
            }
            return thickness;
        }
    }
}
