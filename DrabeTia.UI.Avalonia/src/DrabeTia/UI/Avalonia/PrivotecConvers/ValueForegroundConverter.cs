/*
 * Chooses a text brush for a styled item from its ValueColor. Fixed settings map straight to theme
 * keys. Rise and IsOverStandard compare the item's Value with its StandardValue, and
 * IsPositiveOrNegative compares Value with zero; each gives the rise, fall or unchanged brush. A
 * value that isn't a BaseStyleItemData, or a ValueColor not listed, keeps the C1 key, and the chosen
 * key is looked up in PrivotecTheme.Brushes.
 */
using Avalonia;
using Avalonia.Data.Converters;
using Avalonia.Media;
using DrabeTia.Glue;
using System;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    public class ValueForegroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string key = BrushKeys.C1;
            if (value is BaseStyleItemData itemProp)
            {
                switch (itemProp.ValueColor)
                {
                    case ValueColor.Red:
                        key = BrushKeys.DataRise;
                        break;
                    case ValueColor.Fall:
                        key = BrushKeys.DataFall;
                        break;
                    case ValueColor.Original:
                        key = BrushKeys.C2;
                        break;
                    case ValueColor.Field:
                        key = BrushKeys.DataFieldValue;
                        break;
                    case ValueColor.CurSecurity:
                        key = BrushKeys.SelfSecurityName;
                        break;
                    case ValueColor.Rise:
                    case ValueColor.IsOverStandard:
                        // Both Value and StandardValue must be boxed doubles, otherwise the key
                        // stays C1. Example: a Value of 12.0 against a StandardValue of 10.0 gives
                        // the rise brush.
                        if (itemProp.Value is double itemValue)
                        {
                            if (itemProp.StandardValue is double)
                            {
                                if (itemValue == (double)itemProp.StandardValue)
                                {
                                    key = BrushKeys.DataUnchanged;
                                }
                                else if (itemValue > (double)itemProp.StandardValue)
                                {
                                    key = BrushKeys.DataRise;
                                }
                                else
                                {
                                    key = BrushKeys.DataFall;
                                }
                            }
                        }

                        break;

                    case ValueColor.IsPositiveOrNegative:
                    case ValueColor.SolidRise:
                        // A Value that isn't a boxed double keeps the C1 key; zero gives the
                        // unchanged brush.
                        if (itemProp.Value is not double itemValue1)
                        {
                            break;
                        }
                        if (itemValue1 == 0)
                        {
                            key = BrushKeys.DataUnchanged;
                        }
                        else if (itemValue1 > 0)
                        {
                            key = BrushKeys.DataRise;
                        }
                        else
                        {
                            key = BrushKeys.DataFall;
                        }
                        break;
                }
            }
            return PrivotecTheme.Brushes[key];
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }       
    }
}
