/*
 * Picks a trend arrow image from application resources. The converter parameter decides how the
 * bound value is read: as a Price or as a numeric code. It converts one way only.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Avalonia.Metadata;
using DrabeTia.Glue;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    public class ArrowMarkConver : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Stays empty for an unknown parameter and for values that match no branch; the lookup
            // below then uses the empty key.
            string arrowMarkKey = string.Empty;
            switch (parameter as string)
            {
                case "Rise":
                    {
                        var price = (Price)value;
                        // Rounding to the price's own decimal digits means a value such as 0.004
                        // with two digits becomes 0 and gets no arrow.
                        var priceValue = Math.Round(price.PriceValue, price.DecimalDigit);
                        if (priceValue < 0)
                        {
                            arrowMarkKey = "DrawingGroup.VolumeMarkFall";
                        }
                        else if (priceValue > 0)
                        {
                            arrowMarkKey = "DrawingGroup.VolumeMarkRise";
                        }
                    }
                    break;
                case "Volclass":
                    {
                        double vol = (double)value;
                        // Uses the same codes as FieldValueColorConver: 1 and 17 give the falling
                        // arrow, 5, 16 and 21 the rising one, and 0 the unchanged mark.
                        if (vol == 1 || vol == 17)
                        {
                            arrowMarkKey = "DrawingGroup.VolumeMarkFall";
                        }
                        else if (vol == 5 || vol == 16 || vol == 21)
                        {
                            arrowMarkKey = "DrawingGroup.VolumeMarkRise";
                        }
                        else if (vol == 0)
                        {
                            arrowMarkKey = "DrawingGroup.VolumeMarkUnchanged";
                        }
                    }
                    break;
            }
            // The as cast returns null when the found resource is not a DrawingImage.
            return Application.Current.FindResource(arrowMarkKey) as DrawingImage;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
