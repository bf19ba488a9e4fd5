/*
 * Converts a number or a watched security into one of the rise, fall or unchanged arrow drawings
 * held in the application resources. Convert first reads a current value, plus the previous close
 * when given a WatchSecurity, and the string parameter then picks the rule: compare against the
 * previous close, or treat the value as a volume class code. The chosen key is looked up through
 * Application.Current, and the result is returned only if it is a DrawingImage. ConvertBack always
 * returns null, so bindings using this converter are one-way.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Media;
using DrabeTia.Glue;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    public class ArrowMarkConver:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string resouceKey = string.Empty;

            // NaN marks a value that was not supplied; a bare double leaves preclose as NaN, so
            // under PrevClose neither comparison holds and no key is chosen.
            double val = double.NaN;
            double preclose = double.NaN;
            switch (value)
            {
                case double d:
                    val = d;
                    break;
                case WatchSecurity d:
                    val = d.Latest.PriceValue;
                    preclose = d.PrevClose;
                    break;
            }
            switch (parameter as string)
            {
                case "PrevClose":
                    // Equal prices match neither branch, so this rule never selects the unchanged
                    // drawing.
                    if (val > preclose)
                    {
                        resouceKey = "DrawingGroup.VolumeMarkRise";

                    }
                    else if ((val < preclose))
                    {
                        resouceKey = "DrawingGroup.VolumeMarkFall";
                    }
                    break;
                case "Volclass":
                    // Casts the bound value itself rather than val, so this rule expects the
                    // binding to pass a boxed double.
                    double volclass = (double)value;

                   
                    if (volclass == 1 || volclass == 17 )
                    {
                        resouceKey = "DrawingGroup.VolumeMarkFall";
                    }
                    else if (volclass == 5 || volclass == 16 || volclass == 21)
                    {
                        resouceKey = "DrawingGroup.VolumeMarkRise";
                    }
                    else if (volclass == 0)
                    {
                        resouceKey = "DrawingGroup.VolumeMarkUnchanged";
                    }
                    break;
            }

            // The as cast yields null whenever the found resource is not a DrawingImage.
            var img = Application.Current.FindResource(resouceKey) as DrawingImage;
            return img;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
