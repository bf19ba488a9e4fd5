/*
 * Computes an intraday average for foreign securities, preferring the average supplied in the
 * quote and otherwise deriving a volume-weighted price from successive cumulative volumes.
 * sumAmount, preAmount and lastAverage carry state between calls, so ticks for one security must
 * arrive in time order.
 */
using System;
using System.Collections.Generic;
using Privotec.Core;
using Privotec.Sdk;

namespace DrabeTia.Page.Strategy
{
    public class AverageStrategyForeign : IAverageStrategy
    {
        public List<QuoteField> Fields => new List<QuoteField>()
        {
            QuoteFields.date_time,
            QuoteFields.latest,
            QuoteFields.transaction_volume,
            QuoteFields.transaction_amount,
            QuoteFields.index_futures_average,
        };


        protected double sumAmount = 0d;
        protected double preAmount = 0d;
        private double lastAverage = 0d;
        public double PreClose { get; set; } = Double.NaN;
        public double CalculatePushAverage(Dictionary<QuoteField, FieldValue> fieldValues)
        {
            return CalculateRequestAverage(fieldValues);
        }

        public double CalculateRequestAverage(Dictionary<QuoteField, FieldValue> fieldValues)
        {
            var result = Double.NaN;

            fieldValues.TryGetValue(QuoteFields.transaction_volume, out var transactionVolume);
            var nTransactionVolume = transactionVolume.ValueAsDouble();
            // A missing volume counts as 0, and the first tick's delta is measured from a
            // preAmount of 0.
            nTransactionVolume = double.IsNaN(nTransactionVolume) ? 0d : nTransactionVolume;

            var preClose = this.PreClose;

            fieldValues.TryGetValue(QuoteFields.latest, out var latestPrice);
            // A non-positive latest price is replaced by PreClose; if PreClose is still NaN,
            // sumAmount becomes NaN and stays NaN, so the computed branch then returns NaN.
            var nLatestPrice = latestPrice.ValueAsDouble() > 0 ? latestPrice.ValueAsDouble() : preClose;

            // Each call adds only the new volume times the current price: preAmount 100, volume
            // 150 and price 10 add 500.
            sumAmount += (nTransactionVolume - preAmount) * nLatestPrice;
            fieldValues.TryGetValue(QuoteFields.index_futures_average, out var index_futures_average);
            if (!double.IsNaN(index_futures_average.ValueAsDouble()) && index_futures_average.ValueAsDouble() != Double.MinValue)
            {
                result = index_futures_average.ValueAsDouble();
            }
            else if (index_futures_average.ValueAsDouble() == Double.MinValue)
            {
                result = lastAverage;
            }
            else
            {
                if (!double.IsNaN(sumAmount))
                {
                    result = sumAmount / nTransactionVolume;
                }
            }

            this.preAmount = nTransactionVolume;
            this.lastAverage = result;
            return result;
        }
    }
}
