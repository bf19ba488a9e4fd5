/*
 * Chooses a foreground brush for a quote value by turning a FieldValueColor rule into a resource
 * key. Convert unpacks the value; for most input types it takes the rule from the binding
 * parameter, but for SecurityWatchData it takes the field, and a field that is not bad gets its
 * rule and a first key from QuoteFieldConvers.ColorMap. If a number was extracted, the rule then
 * compares it with the previous close, with zero or with a set of class codes, or maps a fixed
 * colour straight to its key. The final key is resolved through Application.Current as a Brush.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Privotec.Core;
using Privotec.Core.Extension;
using DrabeTia.Glue;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    public class FieldValueColorConver:IValueConverter
    {
        public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Fallback key, kept when neither the field map nor the numeric rules below set
            // another.
            string resouceKey = "PalleteBrush.Foreground.C2";
            // Only the SecurityWatchData case replaces this field before the IsBad check below.
            var field = new QuoteField(0u, "", FieldDataType.String);
            // Stays Macro when value matches none of the cases; val is then NaN, so the numeric
            // switch is skipped.
            var colorforamt = FieldValueColor.Macro;
            double val = double.NaN;
            double preclose = double.NaN;
            switch (value)
            {
                case double d:
                    val = d;
                    // The parameter must be a boxed FieldValueColor here, because unboxing any
                    // other object throws.
                    colorforamt = (FieldValueColor)parameter;
                    break;
                case Price d:
                    val = d.PriceValue;
                    colorforamt = (FieldValueColor)parameter;
                    break;
                case WatchSecurity d:
                    val = d.Latest.PriceValue;
                    preclose = d.PrevClose;
                    colorforamt = (FieldValueColor)parameter;
                    break;
                case QuoteTradingHistoryData d:
                    val = d.TradingPrice.PriceValue;
                    preclose = d.PrevClose;
                    colorforamt = (FieldValueColor)parameter;
                    break;
                case QuoteAskBidData d:
                    val = d.Price.PriceValue;
                    preclose = d.PrevClose;
                    colorforamt = (FieldValueColor)parameter;
                    break;
                // No parameter is read for this type; the rule comes from ColorMap below.
                case SecurityWatchData d:
                    field = (QuoteField)d.FieldInfo;
                    val = d.FieldValue.ValueAsDouble();
                    preclose = d.PrevClose;
                    break;
            }

            if (!field.IsBad)
            {
                // The return value is ignored, so whatever the lookup writes to colorforamt is
                // used, and its key replaces the fallback.
                QuoteFieldConvers.ColorMap.TryGetValue(field, out colorforamt);
                resouceKey = QuoteFieldConvers.GetBrushKey(colorforamt);
            }

            // NaN means no number was extracted, so the key from the field map or the fallback
            // stands.
            if (!double.IsNaN(val))
            {
                switch (colorforamt)
                {
                    // Example: val 10.5 with preclose 10.2 gives the Rise key; with no previous
                    // close (NaN, as for a bare double or Price) none of the three branches holds
                    // and the earlier key stays.
                    case FieldValueColor.RiseFallByPreClose:
                        if (val > preclose)
                        {
                            resouceKey = QuoteFieldConvers.GetBrushKey((FieldValueColor.Rise));
                        }
                        else if (val < preclose)
                        {
                            resouceKey = QuoteFieldConvers.GetBrushKey((FieldValueColor.Fall));
                        }
                        else if (val == preclose)
                        {
                            resouceKey = QuoteFieldConvers.GetBrushKey((FieldValueColor.Unchanged));
                        }
                        
                        break;
                    case FieldValueColor.RiseFallByZero:
                        if (val > 0)
                        {
                            resouceKey = QuoteFieldConvers.GetBrushKey((FieldValueColor.Rise));
                        }
                        else if (val < 0)
                        {
                            resouceKey = QuoteFieldConvers.GetBrushKey((FieldValueColor.Fall));
                        }
                        else 
                        {
                            resouceKey = QuoteFieldConvers.GetBrushKey((FieldValueColor.Unchanged));
                        }
                        break;
                    // The class codes are matched exactly; any code that is not listed keeps the
                    // earlier key.
                    case FieldValueColor.RiseFallByVolclass:
                        if (val == 1 || val == 17)
                        {
                            resouceKey = QuoteFieldConvers.GetBrushKey((FieldValueColor.Fall));
                        }
                        else if (val == 5 || val == 16 || val==21)
                        {
                            resouceKey = QuoteFieldConvers.GetBrushKey((FieldValueColor.Rise));
                        }
                        else if (val == 0)
                        {
                            resouceKey = QuoteFieldConvers.GetBrushKey((FieldValueColor.Unchanged));
                        }
                        break;
                    // Fixed colours ignore the number and map the rule directly to its key.
                    case FieldValueColor.Unchanged:
                    case FieldValueColor.Macro:
                    case FieldValueColor.Rise:
                    case FieldValueColor.Fall:
                    case FieldValueColor.SelfStockName:
                        resouceKey = QuoteFieldConvers.GetBrushKey(colorforamt);
                        break;
                }
            }

            // The as cast yields null whenever the found resource is not a Brush.
            var img = Application.Current.FindResource(resouceKey) as global::Avalonia.Media.Brush;
            return img;
        }



        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

}
