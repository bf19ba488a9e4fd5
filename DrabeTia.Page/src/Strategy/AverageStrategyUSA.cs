/*
 * Computes the US average line, taking the average carried in the quote when it is valid.
 * Otherwise it divides transaction amount by volume and by the market's shares per unit. It keeps
 * no running totals, so push and request give the same result for the same fields.
 */
using System;
using System.Collections.Generic;
using Privotec.Core;
using Privotec.Sdk;

namespace DrabeTia.Page.Strategy
{
    public class AverageStrategyUSA: IAverageStrategy
    {
        public List<QuoteField> Fields => new List<QuoteField>()
        {
            QuoteFields.date_time,
            QuoteFields.latest,
            QuoteFields.transaction_volume,
            QuoteFields.transaction_amount,
            QuoteFields.index_futures_average,
        };

        private readonly Security _security;
        public double PreClose { get; set; } = Double.NaN;

        /// <summary>
        /// The security must have a non-null Market, since GetVolumeUnit reads its Info on every
        /// fallback calculation.
        /// </summary>
        public AverageStrategyUSA(Security security)
        {
            _security = security;
        }
        public double CalculateRequestAverage(Dictionary<QuoteField, FieldValue> fieldValues)
        {
            var result = Double.NaN;
            fieldValues.TryGetValue(QuoteFields.index_futures_average, out var averageTmp);
            fieldValues.TryGetValue(QuoteFields.transaction_volume, out var transactionVolume);
            var nTransactionVolume = transactionVolume.ValueAsDouble();
            fieldValues.TryGetValue(QuoteFields.transaction_amount, out var transactionAmount);
            var nTransactionAmount = transactionAmount.ValueAsDouble();

            double index_futures_average;
            // The quoted average is rejected when it is flagged bad or parses to zero, a negative
            // value or the Double.MinValue sentinel. If it does not parse at all and is not
            // flagged bad, the else branch returns its ValueAsDouble.
            if (averageTmp.IsBad() || (averageTmp.TryValueAsDouble(out index_futures_average)
                && (index_futures_average <= 0 || index_futures_average == Double.MinValue)))
            {                
                if (!double.IsNaN(nTransactionAmount)
                    && !double.IsNaN(nTransactionVolume)
                    && nTransactionAmount > Double.MinValue
                    && nTransactionVolume > Double.MinValue)
                {
                    // Example: amount 1,000,000, volume 1000 and a unit of 100 give 10.
                    result = nTransactionAmount / nTransactionVolume / GetVolumeUnit();
                }
            }
            else
            {
                result = averageTmp.ValueAsDouble();
            }

            return result;
        }

        public double CalculatePushAverage(Dictionary<QuoteField, FieldValue> fieldValues)
        {
            return CalculateRequestAverage(fieldValues);
        }

        private uint GetVolumeUnit()
        {
            // Defaults to 100 shares per unit when the market has no Info.
            uint volumeUnit = 100;
            if(_security.Market.Info != null)
            {
                volumeUnit = _security.Market.Info.ShareCountPerUnit;
            }

            return volumeUnit;
        }
    }
}
