/*
 * Picks the plot margin: 58 left and right, with a bottom of 15 when the first two bound values
 * share the same text form or fewer than two values arrive. When the two texts differ, the bottom
 * is 0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    public class PlotMarginsConver : IMultiValueConverter
    {
        public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
        {
            var margin = new global::Avalonia.Thickness(58, 0, 58, 15);
            if (values != null && values.Count >= 2)
            {
                if (!values[0].ToString().Equals(values[1].ToString()))
                    margin = new global::Avalonia.Thickness(58, 0, 58, 0);
            }
            return margin;
        }
    }
}
