/*
 * Holds three one-way text converters for quote views, each starting from "--" and returning null
 * from ConvertBack. FieldValueTextConver does the main work: it unpacks a watch row, a number or a
 * Price into a numeric value, a raw field value and a security. A mapped field gets its format
 * from QuoteFieldConvers.TextMap, and text and code formats build the string there. The numeric
 * value is then split into a sign flag and a magnitude, the magnitude is formatted according to
 * the chosen format, and the sign, plus sign or percent is added back. The other two classes label
 * timestamps and information types.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Privotec.Core;
using Privotec.Core.Extension;
using DrabeTia.Glue;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    /// <summary>
    /// Shows a timestamp as HH:mm when it falls on today's local date, otherwise as MM-dd; any
    /// input that is not a DateTime gives "--".
    /// </summary>
    public class DateTimeTextConver : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string str = "--";
            switch (value)
            {
                case DateTime t:
                    DateTime dt = t;
                    // Only the date parts are compared with DateTime.Now, so a time from earlier
                    // today shows hours and minutes, while one from yesterday shows month and day.
                    DateTime dtdate = dt.Date;
                    if (dtdate.CompareTo(DateTime.Now.Date) == 0)
                    {
                        str = dt.ToString("HH:mm");
                    }
                    else
                    {
                        str = dt.ToString("MM-dd");
                    }
                    break;

                default:
                    break;
            }

            return str;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Formats a quote value as display text, using the field's TextMap format for watch rows, or
    /// the parameter or the Price type for plain numbers.
    /// </summary>
    public class FieldValueTextConver : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            string str = "--";
            // Sign flag: it is cleared when val is negative, after which val holds the magnitude
            // and each format adds the sign back itself.
            var rpplus = true;


            // Only the SecurityWatchData case replaces this field before the IsBad check below.
            var Field = new QuoteField(0u, "", FieldDataType.String);
            double val = double.NaN;
            object pval = FieldValue.bad_value;
            // Text is the format when value matches no case; val is then NaN and the result stays
            // "--".
            FieldValueFormat forma = FieldValueFormat.Text;
            // Default security for input that is not SecurityWatchData; the MarketVolume and
            // MarketPrice branches still read its market and decimal count.
            Security security = Security.BadSecurity;
            double d;
            switch (value)
            {
                case SecurityWatchData data:
                    Field = (QuoteField)data.FieldInfo;
                    val = data.FieldValue.ValueAsDouble();
                    pval = data.FieldValue;
                    security = data.Security;
                    break;
                case double da:
                    d = da;
                    val = d;
                    // The parameter must be a boxed FieldValueFormat here, because unboxing any
                    // other object throws.
                    forma = (FieldValueFormat)parameter;
                    break;
                case Price da:
                    val = da.PriceValue;
                    // A Price is always formatted as MarketPrice with its own DecimalDigit,
                    // whatever the parameter.
                    forma = FieldValueFormat.MarketPrice;
                    break;
                default:
                    break;
            }

            if (!Field.IsBad)
            {
                // Text and Code have no case in the numeric switch below, so the string built here
                // is the one returned.
                if (QuoteFieldConvers.TextMap.TryGetValue(Field, out forma))
                {
                    if (forma.Equals(FieldValueFormat.Text))
                    {
                        str = pval?.ToString();
                    }

                    if (forma.Equals(FieldValueFormat.Code))
                    {
                        // Code fields carry a Security as their value, so pval is unboxed to one.
                        Security s = (Security)pval;
                        str = s.Code.ToString();
                    }
                }
            }

            if (!double.IsNaN(val))
            {
                // Example: -3.456 becomes 3.456 with rpplus false, so Percentage later gives
                // "-3.46%".
                if (val < 0)
                {
                    val = Math.Abs(val);
                    rpplus = false;
                }

                switch (forma)
                {
                    case FieldValueFormat.MarketVolume:
                        var marvjl = val;
                        // Hong Kong volumes are shown as they are, while others are divided by 100
                        // and rounded to a whole number; for example 12345 becomes 123.
                        double result = Math.Round(marvjl / (security.Market.IsOneOfHongkong ? 1 : 100), 0);
                        str = QuoteFieldConvers.GetDoubleValueText(result, 2);
                        break;
                    case FieldValueFormat.Number:
                        str = QuoteFieldConvers.GetDoubleValueText(val, 2);
                        if (!rpplus)
                        {
                            str = "-" + str;
                        }

                        break;
                    case FieldValueFormat.PlusNumber:
                        str = QuoteFieldConvers.GetDoubleValueText(val, 2);
                        if (rpplus)
                        {
                            str = "+" + str;
                        }
                        else
                        {
                            str = "-" + str;
                        }

                        break;
                    case FieldValueFormat.MarketPrice:
                        // A Price carries its own decimal count; otherwise the count comes from
                        // the security, which is the default security when a bare double was
                        // passed.
                        if (value is Price)
                        {
                            var p = (Price)value;
                            str = val.ToString($"F{p.DecimalDigit}");
                        }
                        else
                        {
                            str = val.ToString($"F{security.GetCodeDecimal()}") ?? "";
                        }

                        if (!rpplus)
                        {
                            str = "-" + str;
                        }

                        break;
                    case FieldValueFormat.PlusMarketPrice:
                        str = val.ToString($"F2") ?? "";
                        if (rpplus)
                        {
                            str = "+" + str;
                        }
                        else
                        {
                            str = "-" + str;
                        }

                        break;
                    case FieldValueFormat.Brand127Price:
                        str = val.ToString($"F2") ?? "";
                        break;
                    // Positive values get no plus sign: 3.456 gives "3.46%", while PlusPercentage
                    // would give "+3.46%".
                    case FieldValueFormat.Percentage:
                        str = val.ToString($"F2") ?? "";
                        if (rpplus)
                        {
                            str = str + "%";
                        }
                        else
                        {
                            str = "-" + str + "%";
                        }

                        break;
                    case FieldValueFormat.PlusPercentage:
                        str = val.ToString($"F2") ?? "";
                        if (rpplus)
                        {
                            str = "+" + str + "%";
                        }
                        else
                        {
                            str = "-" + str + "%";
                        }

                        break;
                    case FieldValueFormat.Brand127Percentage:
                        str = val.ToString($"F2") ?? "";
                        if (rpplus)
                        {
                            str = "+" + str + "%";
                        }
                        else
                        {
                            str = "-" + str + "%";
                        }

                        break;
                    // A negative ratio is replaced by a label, one for price_to_book_ratio and
                    // another for every other field; a zero ratio shows "--".
                    case FieldValueFormat.EarningRatio:
                        if (!rpplus)
                        {
                            if (Field.Equals(QuoteFields.price_to_book_ratio))
                            {
                                str = "负资产";
                            }
                            else
                            {
                                str = "亏损";
                            }
                        }
                        else if (val == 0)
                        {
                            str = "--";
                        }
                        else str = val.ToString($"F2") ?? "";
                        break;

                    default:
                        break;
                }
            }
            else
            {
                // A NaN ratio gets the same two labels, so a missing ratio reads the same as a
                // negative one.
                if (forma.Equals(FieldValueFormat.EarningRatio))
                {
                    str = Field.Equals(QuoteFields.price_to_book_ratio) ? "负资产" : "亏损";
                }
            }


            return str;
        }



        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Maps two InfoType values to fixed bracketed labels; any other type, or input that is not an
    /// InfoType, gives "--".
    /// </summary>
    public class InfoTypeTextConver : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string str = "--";
            switch (value)
            {
                case InfoType d:
                    var c = d;
                    switch (c)
                    {
                        case InfoType.HY_ZXSJ_XW:
                            str = "[资讯]";
                            break;
                        case InfoType.HY_ZXSJ_GG:
                            str = "[公告]";
                            break;

                        default:
                            break;
                    }
                    break;

                default:
                    break;
            }

            return str;
        }



        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
