/*
 * Formats the amount of a bid or ask entry as short text. Hong Kong markets use thousand and
 * million units, other markets use 万 and 亿, and -- is shown when the amount cannot be displayed.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using DrabeTia.Glue;
using Privotec.Core;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    public class BidAskAmountConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string str = "--";
            if (value != null)
            {
                double amount = ((QuoteAskBidData)value).Amount;
                Security security = ((QuoteAskBidData)value).Security;
                double num = System.Convert.ToDouble(amount);
                // NaN, negative amounts and a missing security all show --.
                if (!double.IsNaN(num) && num >= 0.0 && !(security == null))
                {
                    if (security.Market.IsOneOfHongkong())
                    {
                        if (num == 0.0)
                        {
                            str = "0";
                        }
                        else if (num < 1000000.0)
                        {
                            // Below one million the amount is shown in thousands, e.g. 12,345
                            // becomes 12.3K; from one million it is shown in millions, e.g.
                            // 2,500,000 becomes 2.5M.
                            str = (Math.Round(num / 1000.0, 1)).ToString("F1") + "K";
                        }
                        else
                        {
                            str = (Math.Round(num / 1000000.0, 1)).ToString("F1") + "M";
                        }
                    }
                    else if (num == 0.0)
                    {
                        str = "0";
                    }
                    else if (num < 1E+08)
                    {
                        // Other markets switch units at one hundred million: 123,456 becomes 12.3万
                        // and 250,000,000 becomes 2.5亿.
                        str = (Math.Round(num / 10000.0, 1)).ToString("F1") + "万";
                    }
                    else
                    {
                        str = (Math.Round(num / 1E+08, 1)).ToString("F1") + "亿";
                    }
                }
                else
                {
                    str = "--";
                }
            }
            return str;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
