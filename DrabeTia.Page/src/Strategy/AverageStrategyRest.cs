/*
 * Computes the average line for remaining markets as transaction amount divided by volume. It
 * rescales that value when its units look off against the latest price and truncates it to the
 * market's decimal digits. Without a usable ratio it returns the latest price, or PreClose when
 * the latest price is not positive.
 */
using System;
using System.Collections.Generic;
using Privotec.Core;
using Privotec.Sdk;

namespace DrabeTia.Page.Strategy
{
    /// <summary>
    /// 其他市场
    /// </summary>
    public class AverageStrategyRest: IAverageStrategy
    {
        public double PreClose { get; set; } = Double.NaN;

        /// <summary>
        /// Optional; when it, its Market or its Info is null, two decimal digits are used.
        /// </summary>
        public Privotec.Core.Security Security { get; set; }

        /// <summary>
        /// Lowest and highest non-NaN values returned so far; they start at the opposite extremes
        /// so the first value sets both.
        /// </summary>
        private double _trendMin = double.MaxValue;
        private double _trendMax = double.MinValue;
        public double CalculateRequestAverage(Dictionary<QuoteField, FieldValue> fieldValues)
        {
            fieldValues.TryGetValue(QuoteFields.transaction_amount, out var transactionAmount);
            fieldValues.TryGetValue(QuoteFields.transaction_volume, out var transactionVolume);
            var nTransactionAmount = transactionAmount.ValueAsDouble();
            var nTransactionVolume = transactionVolume.ValueAsDouble();
            var preClose = this.PreClose;
            fieldValues.TryGetValue(QuoteFields.latest, out var latestPrice);
            var nLatestPrice = latestPrice.ValueAsDouble();
            var nLatestPrice2 = nLatestPrice > 0 ? nLatestPrice : preClose;

            double ret = double.NaN;
            // Both totals must be real numbers, above the Double.MinValue sentinel and strictly
            // positive, otherwise no ratio is taken.
            if (!double.IsNaN(nTransactionAmount)
                && !double.IsNaN(nTransactionVolume)
                && nTransactionAmount > Double.MinValue
                && nTransactionVolume > Double.MinValue
                && nTransactionVolume > 0
                && nTransactionAmount > 0)
            {
                var temp = nTransactionAmount / nTransactionVolume;
                if (double.IsFinite(temp) && double.IsFinite(nLatestPrice) && (nLatestPrice != 0))
                {
                    var temp2 = temp / nLatestPrice;
                    // Example: amount 1,250,000 and volume 100 give 12500; against a latest price
                    // of 12.5 the ratio is 1000, log10 rounds to 3, so 12500 / 1000 = 12.5.
                    if (temp2 > 100) //均价/最新价>100倍认为是单位错了
                        temp = temp / Math.Pow(10, Math.Round(Math.Log10(temp2)));
                }

                ret = temp;
            }

            if (double.IsNaN(ret))
            {
                ret = nLatestPrice2;//返回最新价
            }

            if (double.IsFinite(ret))
            {
                int precision = (int)(Security?.Market?.Info?.DecimalDigits ?? 2);
                var precisionValue = Math.Pow(10, precision);
                // Truncation, not rounding: with 2 digits 12.3456 becomes 12.34, and -1.239
                // becomes -1.23.
                ret = Math.Truncate(ret * precisionValue) / precisionValue;
            }

            if (!double.IsNaN(ret))
            {
                if (ret > _trendMax)
                {
                    _trendMax = ret;
                }
                if (ret < _trendMin)
                {
                    _trendMin = ret;
                }
            }
            return ret;
        }

        public double CalculatePushAverage(Dictionary<QuoteField, FieldValue> fieldValues)
        {
            return CalculateRequestAverage(fieldValues);
        }
    }
}
