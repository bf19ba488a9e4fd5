/*
 * Works out the average line for these futures by dividing the accumulated amount inherited from
 * the base strategy by the cumulative transaction volume. Whenever that division gives no usable
 * number, it returns the base strategy's own result instead.
 */
using System;
using System.Collections.Generic;
using Privotec.Core;
using Privotec.Sdk;

namespace DrabeTia.Page.Strategy
{
    /// <summary>
    /// 大连商品期货交易所 / 郑州商品期货交易所
    /// </summary>
    public class AverageStrategyDalianZhengzhouFutures : AverageStrategyChinaFutures
    {
        private double zzdlPrice = 0;
        public AverageStrategyDalianZhengzhouFutures()
        {
        }

        public override double CalculateRequestAverage(Dictionary<QuoteField, FieldValue> fieldValues)
        {
            double value = Double.NaN;
            // The base result is computed first on every call, so a current fallback is always
            // ready.
            zzdlPrice = base.CalculateRequestAverage(fieldValues);
            if (!double.IsNaN(this.sumAmount))
            {
                fieldValues.TryGetValue(QuoteFields.transaction_volume, out var transactionVolume);
                var nTransactionVolume = transactionVolume.ValueAsDouble();
                value = this.sumAmount / nTransactionVolume;                
            }

            // A volume of 0 turns e.g. 50000 / 0 into infinity and 0 / 0 into NaN; either way the
            // base value is returned.
            if(double.IsNaN(value) || double.IsInfinity(value))
            {
                value = zzdlPrice;
            }
            else
            {
                zzdlPrice = value; 
            }
            return value;
        }
    }
}
