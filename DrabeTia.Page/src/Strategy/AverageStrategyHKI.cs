/*
 * Computes the Hong Kong average line from the cumulative transaction_amount field, weighting each
 * increase by the latest price. Push and request calls share preAmount and sumAmount, so mixing
 * them for one security keeps a single running total.
 */
using System;
using System.Collections.Generic;
using Privotec.Core;
using Privotec.Sdk;

namespace DrabeTia.Page.Strategy
{
    /// <summary>
    /// 香港市场
    /// </summary>
    public class AverageStrategyHKI : IAverageStrategy
    {
        private double preAmount = 0;
        private double sumAmount = 0;
        public double PreClose { get; set; } = Double.NaN;

        public double CalculatePushAverage(Dictionary<QuoteField, FieldValue> fieldValues)
        {
            fieldValues.TryGetValue(QuoteFields.transaction_amount, out var transactionAmount);
            var nTransactionAmount = transactionAmount.ValueAsDouble();
            fieldValues.TryGetValue(QuoteFields.latest, out var latestPrice);
            var nLatestPrice = latestPrice.ValueAsDouble();
            sumAmount += (nTransactionAmount - preAmount) * nLatestPrice;

            // Push has no PreClose fallback: until sumAmount turns positive it returns the latest
            // price itself.
            var result = sumAmount > 0 ? (sumAmount / nTransactionAmount) : nLatestPrice;
            preAmount = nTransactionAmount;

            return result;
        }

        public double CalculateRequestAverage(Dictionary<QuoteField, FieldValue> fieldValues)
        {
            var preClose = this.PreClose;
            double result = Double.NaN;
            fieldValues.TryGetValue(QuoteFields.transaction_amount, out var transactionAmount);
            var nTransactionAmount = transactionAmount.ValueAsDouble();
            fieldValues.TryGetValue(QuoteFields.latest, out var latestPrice);
            var nLatestPrice = latestPrice.ValueAsDouble();
            // A non-positive latest price is priced at PreClose instead.
            var nLatestPrice2 = nLatestPrice > 0 ? nLatestPrice : preClose;
            // Example: preAmount 0, transaction_amount 200 and price 5 add 1000, giving 1000 / 200
            // = 5.
            sumAmount += (nTransactionAmount - preAmount) * nLatestPrice2;

            if (!double.IsNaN(nTransactionAmount) && !double.IsNaN(sumAmount))
            {
                // A NaN amount or sum leaves the result NaN; a sum of zero or less returns
                // PreClose.
                result = sumAmount > 0 ? (sumAmount / nTransactionAmount) : preClose;
            }

            this.preAmount = nTransactionAmount;

            return result;
        }
    }
}
