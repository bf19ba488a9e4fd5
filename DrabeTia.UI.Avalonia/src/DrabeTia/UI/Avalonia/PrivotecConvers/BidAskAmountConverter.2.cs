/*
 * Formats the amount of a bid or ask level for display, scaling Hong Kong markets by thousands and
 * millions (K, M) and other markets by ten-thousands and hundred-millions (万, 亿), with one
 * decimal. A null value, a NaN or negative amount, or a missing security shows "--"; ConvertBack
 * returns null, so the binding is one-way.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using Privotec.Core;
using DrabeTia.Glue;
using System;
using System.Globalization;
namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    public class BidAskAmountConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            //处理买五卖五数据显示
            string amountStr = "--";
            if (value != null)
            {
                // Any non-null value must be a QuoteAskBidData, or the cast throws
                // InvalidCastException.
                var Amount = ((QuoteAskBidData)value).Amount;
                var Security = ((QuoteAskBidData)value).Security;
                
                var amount = System.Convert.ToDouble(Amount);
                if (!Double.IsNaN(amount) && amount >= 0 && Security != null)
                {
                    if (Security.Market.IsOneOfHongkong())
                    {
                        if (amount == 0)
                        {
                            amountStr = "0";
                        }
                        else if (amount < 1000000.0)
                        {
                            // Example: 2500 gives 2.5K and 1234567 gives 1.2M; Math.Round uses
                            // banker's rounding, F1 formats with the current culture rather than
                            // the culture argument, and 999990 rounds to 1000.0K instead of
                            // switching to M.
                            amountStr = (Math.Round(amount / 1000, 1)).ToString("F1") + "K";
                        }
                        else
                        {
                            amountStr = (Math.Round(amount / 1000000, 1)).ToString("F1") + "M";
                        }
                    }
                    else
                    {
                        if (amount == 0)
                        {
                            amountStr = "0";
                        }
                        else if (amount < 100000000)
                        {
                            // Example: 56789 gives 5.7万 and 250000000 gives 2.5亿, while a small
                            // amount such as 300 shows 0.0万.
                            amountStr = (Math.Round(amount / 10000, 1)).ToString("F1") + "万";
                        }
                        else
                        {
                            amountStr = (Math.Round(amount / 100000000, 1)).ToString("F1") + "亿";
                        }
                    }
                }
                else
                {
                    amountStr = "--";
                }
            }
           
            return amountStr;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
            
        }

    }

}
