/*
 * Chooses chart plot margins from two bound values compared by ToString text. Left and right are
 * always 58. The bottom is 15 when the texts match and 0 when they differ, and fewer than two
 * values keeps 15.
 */
using Avalonia;
using Avalonia.Data.Converters;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    public class PlotMarginsConver : IMultiValueConverter
    {
        public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
        {
            var thickness = new Thickness(58, 0, 58, 15);
            if (values != null && values.Count >= 2)
            {
                var isselect = values[0].ToString();
                var period = values[1].ToString();


                if (!isselect.Equals(period))
                {
                    thickness = new Thickness(58, 0, 58, 0);
                }
            }
            return thickness;
        }
    }
}
