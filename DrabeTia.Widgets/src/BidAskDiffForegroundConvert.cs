/*
 * Maps a signed difference string to a text brush. A leading "+" gives the application's DataRise
 * brush and a leading "-" gives its DataFall brush; anything else gives null.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Avalonia.Styling;
using DrabeTia.UI;

namespace DrabeTia.Widgets
{
  public  class BidAskDiffForegroundConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            IBrush brush = null;
            // Non-string input skips every branch and returns null, as does a sign whose resource
            // lookup fails or does not yield an IBrush.
            if (value is string s)
            {
                if (s.StartsWith("+") && Application.Current.TryFindResource(BrushKeys.DataRise, out var r) && r is IBrush p)
                {
                    brush = p;
                }
                else if (s.StartsWith("-") && Application.Current.TryFindResource(BrushKeys.DataFall, out var g) && g is IBrush b)
                {
                    brush = b;
                }
                else
                {
                    brush = null;
                }
            }

            return brush;
        }

        /// <summary>
        /// One-way only; no value is ever converted back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
