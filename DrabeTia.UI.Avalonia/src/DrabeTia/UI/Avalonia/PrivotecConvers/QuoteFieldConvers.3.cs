/*
 * Maps each quote field to a text format and a color category in two static tables, turns a color
 * category into a brush resource key string, and renders large doubles with a 亿 (hundred million)
 * or 万 (ten thousand) suffix. The two tables list the same 39 fields in the same order, so a field
 * added to one needs a matching entry in the other for both lookups to succeed. The tables are
 * built once, when the class is first used. The two methods keep no state of their own.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Privotec.Core;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    public class QuoteFieldConvers
    {
        /// <summary>
        /// Collection initializers call Add, so a duplicate key throws ArgumentException during
        /// static initialization and leaves the whole class unusable. Reading a field that is not
        /// listed through the indexer throws KeyNotFoundException; TryGetValue avoids that.
        /// </summary>
        public static readonly Dictionary<QuoteField, FieldValueFormat> TextMap = new
            Dictionary<QuoteField, FieldValueFormat>()
            {
                {QuoteFields.full_code, FieldValueFormat.Code},
                {QuoteFields.security_name, FieldValueFormat.Text},
                {QuoteFields.high, FieldValueFormat.MarketPrice},
                {QuoteFields.open, FieldValueFormat.MarketPrice},
                {QuoteFields.low, FieldValueFormat.MarketPrice},
                {QuoteFields.prev_close, FieldValueFormat.MarketPrice},
                {QuoteFields.transaction_volume, FieldValueFormat.MarketVolume},
                {QuoteFields.transaction_amount, FieldValueFormat.Number},
                {QuoteFields.lowerlim, FieldValueFormat.MarketPrice},
                {QuoteFields.upperlim, FieldValueFormat.MarketPrice},
                {QuoteFields.latest, FieldValueFormat.MarketPrice},
                {QuoteFields.rise_percentage, FieldValueFormat.Brand127Percentage},
                {QuoteFields.rise_amount, FieldValueFormat.MarketPrice},
                {QuoteFields.DDE_MONEY, FieldValueFormat.PlusNumber},
                {QuoteFields.DDE, FieldValueFormat.MarketPrice},
                {QuoteFields.volume_ratio, FieldValueFormat.MarketPrice},
                {QuoteFields.rise_per_five_minutes, FieldValueFormat.MarketPrice},
                {QuoteFields.market_capitalization, FieldValueFormat.Number},
                {QuoteFields.LTSZ, FieldValueFormat.Number},
                {QuoteFields.turnover_rate, FieldValueFormat.Percentage},
                {QuoteFields.amplitude, FieldValueFormat.Percentage},
                {QuoteFields.price_to_earning_ratio_new, FieldValueFormat.EarningRatio},
                {QuoteFields.out_volume, FieldValueFormat.MarketVolume},
                {QuoteFields.in_volume, FieldValueFormat.MarketVolume},
                {QuoteFields.ZHANGDIFU_5D, FieldValueFormat.PlusPercentage},
                {QuoteFields.ZHANGDIFU_10D, FieldValueFormat.PlusPercentage},
                {QuoteFields.ZHANGDIFU_20D, FieldValueFormat.PlusPercentage},
                {QuoteFields.ZGB, FieldValueFormat.Number},
                {QuoteFields.outstanding_shares, FieldValueFormat.Number},
                {QuoteFields.price_earnings_ttm, FieldValueFormat.EarningRatio},
                {QuoteFields.static_price_earnings, FieldValueFormat.EarningRatio},
                {QuoteFields.real_turnover_rate, FieldValueFormat.Percentage},
                {QuoteFields.average_price, FieldValueFormat.MarketPrice},
                {QuoteFields.date_time, FieldValueFormat.Text},
                {QuoteFields.close, FieldValueFormat.MarketPrice},
                {QuoteFields.transactionLatestVolume, FieldValueFormat.Number},
                {QuoteFields.data, FieldValueFormat.Text},
                {QuoteFields.amplitudeplus, FieldValueFormat.PlusPercentage},
                {QuoteFields.rise_amountplus, FieldValueFormat.PlusMarketPrice}
            };

        /// <summary>
        /// Holds a color category rather than a brush. GetBrushKey turns the category into a key
        /// string, and fields given RiseFallByPreClose or RiseFallByZero get no dedicated key from
        /// it.
        /// </summary>
        public static readonly Dictionary<QuoteField, FieldValueColor> ColorMap = new
            Dictionary<QuoteField, FieldValueColor>()
            {
                {QuoteFields.full_code, FieldValueColor.SelfStockName},
                {QuoteFields.security_name, FieldValueColor.SelfStockName},
                {QuoteFields.high, FieldValueColor.RiseFallByPreClose},
                {QuoteFields.open, FieldValueColor.RiseFallByPreClose},
                {QuoteFields.low, FieldValueColor.RiseFallByPreClose},
                {QuoteFields.prev_close,FieldValueColor.Unchanged},
                {QuoteFields.transaction_volume, FieldValueColor.Macro},
                {QuoteFields.transaction_amount, FieldValueColor.Macro},
                {QuoteFields.lowerlim, FieldValueColor.Fall},
                {QuoteFields.upperlim, FieldValueColor.Rise},
                {QuoteFields.latest, FieldValueColor.RiseFallByPreClose},
                {QuoteFields.rise_percentage, FieldValueColor.RiseFallByZero},
                {QuoteFields.rise_amount, FieldValueColor.RiseFallByZero},
                {QuoteFields.DDE_MONEY, FieldValueColor.RiseFallByZero},
                {QuoteFields.DDE, FieldValueColor.RiseFallByZero},
                {QuoteFields.volume_ratio, FieldValueColor.Macro},
                {QuoteFields.rise_per_five_minutes, FieldValueColor.RiseFallByZero},
                {QuoteFields.market_capitalization, FieldValueColor.Macro},
                {QuoteFields.LTSZ, FieldValueColor.Macro},
                {QuoteFields.turnover_rate, FieldValueColor.Macro},
                {QuoteFields.amplitude, FieldValueColor.Macro},
                {QuoteFields.price_to_earning_ratio_new, FieldValueColor.Macro},
                {QuoteFields.out_volume, FieldValueColor.Rise},
                {QuoteFields.in_volume, FieldValueColor.Fall},
                {QuoteFields.ZHANGDIFU_5D, FieldValueColor.RiseFallByZero},
                {QuoteFields.ZHANGDIFU_10D, FieldValueColor.RiseFallByZero},
                {QuoteFields.ZHANGDIFU_20D, FieldValueColor.RiseFallByZero},
                {QuoteFields.ZGB, FieldValueColor.Macro},
                {QuoteFields.outstanding_shares, FieldValueColor.Macro},
                {QuoteFields.price_earnings_ttm, FieldValueColor.Macro},
                {QuoteFields.static_price_earnings, FieldValueColor.Macro},
                {QuoteFields.real_turnover_rate, FieldValueColor.Macro},
                {QuoteFields.average_price, FieldValueColor.RiseFallByPreClose},
                {QuoteFields.date_time, FieldValueColor.Unchanged},
                {QuoteFields.close, FieldValueColor.RiseFallByPreClose},
                {QuoteFields.transactionLatestVolume, FieldValueColor.Macro},
                {QuoteFields.data, FieldValueColor.RiseFallByPreClose},
                {QuoteFields.amplitudeplus, FieldValueColor.Macro},
                {QuoteFields.rise_amountplus, FieldValueColor.RiseFallByZero}
            };

        /// <summary>
        /// Returns only a key name and does no resource lookup itself.
        /// </summary>
        public static string GetBrushKey(FieldValueColor colorforamt)
        {
            // The default covers every category without a case below, including RiseFallByPreClose
            // and RiseFallByZero, so both get this key.
            string resouceKey = "PalleteBrush.Foreground.C2";
            switch (colorforamt)
            {
                case FieldValueColor.Rise:
                    resouceKey = "PalleteBrush.Rise.1";

                    break;
                case FieldValueColor.Fall:
                    resouceKey = "PalleteBrush.Fall.1";
                    break;
                case FieldValueColor.Unchanged:
                    resouceKey = "PalleteBrush.Unchanged";
                    break;
                case FieldValueColor.Macro:
                    resouceKey = "PalleteBrush.DataFieldValue";
                    break;
                case FieldValueColor.SelfStockName:
                    resouceKey = "PalleteBrush.SelfStockName";
                    break;
            }

            return resouceKey;
        }

        /// <summary>
        /// Picks the largest unit whose scaled magnitude is strictly above 1 and formats it with
        /// decim fixed decimals; smaller values fall through unscaled and ignore decim.
        /// </summary>
        public static string GetDoubleValueText(double value, int decim)
        {
            // Every path below reassigns str before returning, so this initial value is never
            // returned.
            string str = "--";
            // Example: value 250000000 with decim 2 gives d = 2.5, which returns "2.50亿".
            double d = value / 100000000;
            // Math.Abs lets negative values scale the same way, so -250000000 gives "-2.50亿". The
            // test is strict, so exactly 100000000 gives d = 1, skips this unit and comes out as
            // "10000.00万" with decim 2. NaN fails both comparisons and falls through.
            if (Math.Abs(d)>1)
            {
                str = d.ToString($"F{decim}") + "亿";
                return  str;
            }

            // Example: value 50000 with decim 1 gives 0.0005 in the first step, then d = 5 here,
            // which returns "5.0万".
            d = value / 10000;
            if (Math.Abs(d)>1)
            {
                str = d.ToString($"F{decim}") + "万";
                return  str;
            }
            
            // Reached when the magnitude is at most 10000. For example, 10000 itself returns
            // "10000". The default ToString uses the current culture and no fixed decimal count.
            str = value.ToString(  );
            
            return str;
        }
    }
}
