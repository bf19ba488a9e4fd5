/*
 * Provides IAverageStrategy implementations that compute the value of the average-price line, or
 * of a lead line, for each trend point, with one class per market type. CalculateRequestAverage
 * handles points from requested history and CalculatePushAverage handles pushed updates, and
 * several classes send pushes through the request path. Several classes keep running state between
 * calls. sumAmount adds up each volume increment times its price, and preAmount holds the last
 * cumulative volume. That state belongs to one series, so such an instance needs points in time
 * order and a fresh instance to start over. Where the feed supplies index_futures_average or
 * average_price, that value is usually preferred over the computed one.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using Privotec.Core;

namespace DrabeTia.Page.Strategy
{
    /// <summary>
    /// 股票、债券算法
    /// </summary>
    public class AverageStrategyBond : AverageStrategyChinaFutures
    {
        /// <summary>
        /// Adds nothing, so it inherits all AverageStrategyChinaFutures behaviour.
        /// </summary>
        public AverageStrategyBond()
        {

        }
    }

    /// <summary>
    /// 大商所或上期所算法
    /// </summary>
    public class AverageStrategyChinaFutures : IAverageStrategy
    {
        /// <summary>
        /// sumAmount adds up (cumulative volume − previous cumulative volume) × price for each
        /// point. preAmount holds the cumulative volume from the previous call. Both are shared by
        /// the push and request methods.
        /// </summary>
        protected double sumAmount;
        protected double preAmount;

        /// <summary>
        /// Builds a new list on each access.
        /// </summary>
        public List<QuoteField> Fields => new List<QuoteField>()
        {
            QuoteFields.date_time,
            QuoteFields.latest,
            QuoteFields.transaction_volume,
            QuoteFields.transaction_amount,
            QuoteFields.index_futures_average
        };
        /// <summary>
        /// 计算推送均价
        /// </summary>
        /// <param name="fieldValues"></param>
        /// <returns></returns>
        public double CalculatePushAverage(Dictionary<QuoteField, FieldValue> fieldValues)
        {
            // For example, cumulative volumes 100 then 300 at prices 10 and 11 give sumAmount
            // 100×10 + 200×11 = 3200 and an average of 3200 / 300 ≈ 10.67. The sum only moves when
            // both volume and latest are present.
            double average;
            double indexAverage = fieldValues.ContainsKey(QuoteFields.index_futures_average) ?
                        fieldValues[QuoteFields.index_futures_average].ValueAsDouble() : Double.NaN;
            fieldValues.TryGetValue(QuoteFields.latest, out FieldValue fvLatst);
            double latest = fvLatst.ValueAsDouble();
            double tempV = fieldValues.TryGetValue(QuoteFields.transaction_volume, out FieldValue preFv) ? preFv.ValueAsDouble() : double.NaN;
            if (!double.IsNaN(tempV) && !double.IsNaN(latest))
            {
                sumAmount += (tempV - preAmount) * latest;
                preAmount = tempV;
            }
            // A provided index average is used unless it is NaN or Double.MinValue, which is
            // treated as meaning absent.
            if (!double.IsNaN(indexAverage) && indexAverage != Double.MinValue)
            {
                average = indexAverage;
            }
            else
            {
                // When volume is missing, tempV is NaN, so the computed average is NaN.
                average = sumAmount / tempV;
            }
            return average;
        }

        public double PreClose { get; set; } = Double.NaN;
        /// <summary>
        /// Unlike the push path, a missing volume counts as 0, and a non-positive latest falls back
        /// to PreClose. This lets points with no trade still add to the sum. preAmount is updated
        /// only after the average is computed.
        /// </summary>
        public virtual double CalculateRequestAverage(Dictionary<QuoteField, FieldValue> fieldValues)
        {
            double average = double.NaN;

            fieldValues.TryGetValue(QuoteFields.transaction_volume, out FieldValue fvAmount);
            double amount = fvAmount.ValueAsDouble();

            amount = double.IsNaN(amount) ? 0 : amount;
            double preClose = PreClose;
            fieldValues.TryGetValue(QuoteFields.latest, out FieldValue fvLatst);
            // If PreClose is still NaN and latest is not positive, sumAmount becomes NaN and stays
            // NaN. Later points can then only return a provided index average.
            double latest = fvLatst.ValueAsDouble() > 0 ? fvLatst.ValueAsDouble() : preClose;
            sumAmount += (amount - preAmount) * latest;

            fieldValues.TryGetValue(QuoteFields.index_futures_average, out FieldValue indexAverage);
            if (!double.IsNaN(indexAverage.ValueAsDouble()) && indexAverage.ValueAsDouble() != Double.MinValue)
            {
                average = indexAverage.ValueAsDouble();
            }
            else if (!double.IsNaN(sumAmount))
            {
                // A cumulative volume of 0 gives 0/0, which is NaN.
                average = sumAmount / amount;
            }
            preAmount = amount;
            return average;
        }
    }

    /// <summary>
    /// Uses the same volume-times-price accumulation as AverageStrategyChinaFutures but never reads
    /// a provided index average. Pushes take the same path as requests.
    /// </summary>
    public class AverageStrategyCommodityIndex : IAverageStrategy
    {
        protected double sumAmount;
        protected double preAmount;

        public double PreClose { get; set; } = Double.NaN;

        public double CalculatePushAverage(Dictionary<QuoteField, FieldValue> fieldValues)
        {
            return CalculateRequestAverage(fieldValues);
        }

        public double CalculateRequestAverage(Dictionary<QuoteField, FieldValue> fieldValues)
        {
            double average = double.NaN;

            fieldValues.TryGetValue(QuoteFields.transaction_volume, out FieldValue fvAmount);
            double amount = fvAmount.ValueAsDouble();

            amount = double.IsNaN(amount) ? 0 : amount;
            double preClose = PreClose;
            fieldValues.TryGetValue(QuoteFields.latest, out FieldValue fvLatst);
            double latest = fvLatst.ValueAsDouble() > 0 ? fvLatst.ValueAsDouble() : preClose;
            sumAmount += (amount - preAmount) * latest;

            if (!double.IsNaN(sumAmount))
            {
                average = sumAmount / amount;
            }
            preAmount = amount;
            return average;
        }
    }

    /// <summary>
    /// 期权、大商所、郑州所、中金所算法
    /// </summary>
    public class AverageStrategyDalianZhengzhouFutures : AverageStrategyChinaFutures
    {
        /// <summary>
        /// Receives the base-class result on each call and is returned whenever the recomputed
        /// average is not finite.
        /// </summary>
        private double zzdlPrice;
        public AverageStrategyDalianZhengzhouFutures()
        {

        }

        public override double CalculateRequestAverage(Dictionary<QuoteField, FieldValue> fieldValues)
        {
            double average = double.NaN;

            // The base call updates sumAmount and preAmount first. The sum is then divided by the
            // raw volume, which is not replaced by 0 here. A finite result therefore replaces even
            // a provided index average that the base returned. A NaN or infinite result falls back
            // to the base value.
            zzdlPrice = base.CalculateRequestAverage(fieldValues);
            if (!double.IsNaN(sumAmount))
            {
                fieldValues.TryGetValue(QuoteFields.transaction_volume, out FieldValue fvAmount);
                double amount = fvAmount.ValueAsDouble();
                average = sumAmount / amount;
            }
            if (double.IsNaN(average) || double.IsInfinity(average))
            {
                average = zzdlPrice;
            }
            else
            {
                zzdlPrice = average;
            }
            return average;
        }
    }

    /// <summary>
    /// 外汇合约算法
    /// </summary>
    public class AverageStrategyForeign : IAverageStrategy
    {
        /// <summary>
        /// Keeps the same running sum and previous volume as AverageStrategyChinaFutures, for this
        /// class's own series.
        /// </summary>
        protected double sumAmount;
        protected double preAmount;

        public List<QuoteField> Fields => new List<QuoteField>()
        {
            QuoteFields.date_time,
            QuoteFields.latest,
            QuoteFields.transaction_volume,
            QuoteFields.transaction_amount,
            QuoteFields.index_futures_average
        };

        public double PreClose { get; set; } = Double.NaN;

        public double CalculatePushAverage(Dictionary<QuoteField, FieldValue> fieldValues)
        {
            return CalculateRequestAverage(fieldValues);
        }

        /// <summary>
        /// The average returned by the previous call, starting at 0. It is reused when the index
        /// average arrives as Double.MinValue.
        /// </summary>
        private double lastAverage;
        public double CalculateRequestAverage(Dictionary<QuoteField, FieldValue> fieldValues)
        {
            double average = double.NaN;

            fieldValues.TryGetValue(QuoteFields.transaction_volume, out FieldValue fvAmount);
            double amount = fvAmount.ValueAsDouble();

            amount = double.IsNaN(amount) ? 0 : amount;
            double preClose = PreClose;
            fieldValues.TryGetValue(QuoteFields.latest, out FieldValue fvLatst);
            double latest = fvLatst.ValueAsDouble() > 0 ? fvLatst.ValueAsDouble() : preClose;
            sumAmount += (amount - preAmount) * latest;

            fieldValues.TryGetValue(QuoteFields.index_futures_average, out FieldValue indexAverage);
            if (!double.IsNaN(indexAverage.ValueAsDouble()) && indexAverage.ValueAsDouble() != Double.MinValue)
            {
                average = indexAverage.ValueAsDouble();
            }
            else if (indexAverage.ValueAsDouble() == Double.MinValue)
            {
                average = lastAverage;
            }
            else if (!double.IsNaN(sumAmount))
            {
                average = sumAmount / amount;
            }
            preAmount = amount;
            lastAverage = average;
            return average;
        }
    }

    /// <summary>
    /// Accumulates using transaction_amount as the cumulative quantity, not transaction_volume.
    /// </summary>
    public class AverageStrategyHKI : IAverageStrategy
    {
        private double preAmount;
        private double sumAmount;

        public double PreClose { get; set; } = Double.NaN;

        public double CalculatePushAverage(Dictionary<QuoteField, FieldValue> fieldValues)
        {
            fieldValues.TryGetValue(QuoteFields.transaction_amount, out FieldValue amount);
            double v1 = amount.ValueAsDouble();
            fieldValues.TryGetValue(QuoteFields.latest, out FieldValue temp);
            double latest = temp.ValueAsDouble();
            sumAmount += (v1 - preAmount) * latest;
            // When the sum is not positive, for example before any increment, the latest price is
            // returned.
            double average = sumAmount > 0 ? sumAmount / v1 : latest;
            preAmount = v1;
            return average;
        }

        public double CalculateRequestAverage(Dictionary<QuoteField, FieldValue> fieldValues)
        {
            double preClose = PreClose;
            double average = double.NaN;
            fieldValues.TryGetValue(QuoteFields.transaction_amount, out FieldValue amount);
            double v1 = amount.ValueAsDouble();
            fieldValues.TryGetValue(QuoteFields.latest, out FieldValue temp);
            double latest = temp.ValueAsDouble();
            // A non-positive latest falls back to PreClose. The result is NaN if the amount or the
            // sum is NaN, and PreClose if the sum is not positive.
            double v2 = latest > 0 ? latest : preClose;
            sumAmount += (v1 - preAmount) * v2;
            if (!double.IsNaN(v1) && !double.IsNaN(sumAmount))
            {
                average = sumAmount > 0 ? sumAmount / v1 : preClose;
            }
            preAmount = v1;
            return average;
        }
    }
    /// <summary>
    /// 上海期权算法
    /// </summary>
    public class AverageStrategyOption : AverageStrategyDalianZhengzhouFutures
    {
        /// <summary>
        /// Adds nothing, so it inherits the AverageStrategyDalianZhengzhouFutures behaviour.
        /// </summary>
        public AverageStrategyOption()
        {

        }
    }

    public class AverageStrategyRest : IAverageStrategy
    {
        /// <summary>
        /// Track the range of returned averages. They start at opposite extremes so that the first
        /// non-NaN average sets both.
        /// </summary>
        private double _trendMin = double.MaxValue;
        private double _trendMax = double.MinValue;

        public double PreClose { get; set; } = Double.NaN;

        public double CalculateRequestAverage(Dictionary<QuoteField, FieldValue> fieldValues)
        {
            double average = double.NaN;

            _ = fieldValues.TryGetValue(QuoteFields.average_price, out FieldValue avgPrice);
            _ = fieldValues.TryGetValue(QuoteFields.transaction_volume, out FieldValue amount);
            double amount1 = amount.ValueAsDouble();
            _ = fieldValues.TryGetValue(QuoteFields.transaction_amount, out FieldValue trendamount);
            double amount2 = trendamount.ValueAsDouble();

            // Uses average_price when it is valid, and otherwise transaction_amount /
            // transaction_volume. Double.MinValue inputs are excluded from the division. No state
            // affects the result.
            if (avgPrice.IsBad)
            {
                if (!double.IsNaN(amount2) && !double.IsNaN(amount1) && Double.MinValue < amount2 && Double.MinValue < amount1)
                    average = amount2 / amount1;


            }
            else
            {
                average = avgPrice.ValueAsDouble();
            }
            if (!double.IsNaN(average))
            {
                if (average > _trendMax)
                    _trendMax = average;
                if (average < _trendMin)
                    _trendMin = average;
            }
            return average;
        }
        public double CalculatePushAverage(Dictionary<QuoteField, FieldValue> fieldValues)
        {
            return CalculateRequestAverage(fieldValues);
        }
    }

    public class AverageStrategyUSA : IAverageStrategy
    {
        private readonly Security _security;

        public List<QuoteField> Fields => new List<QuoteField>()
        {
            QuoteFields.date_time,
            QuoteFields.latest,
            QuoteFields.transaction_volume,
            QuoteFields.transaction_amount,
            QuoteFields.index_futures_average
        };
        public double PreClose { get; set; } = Double.NaN;

        public AverageStrategyUSA(Security security)
        {
            _security = security;
        }

        public double CalculateRequestAverage(Dictionary<QuoteField, FieldValue> fieldValues)
        {
            double average = double.NaN;
            fieldValues.TryGetValue(QuoteFields.index_futures_average, out FieldValue indexAverage);
            fieldValues.TryGetValue(QuoteFields.transaction_volume, out FieldValue amount);
            double amount1 = amount.ValueAsDouble();
            fieldValues.TryGetValue(QuoteFields.transaction_amount, out FieldValue totalValue);
            double amount2 = totalValue.ValueAsDouble();
            // The index average is treated as absent when it is bad, not positive, or
            // Double.MinValue. In that case the average is amount / volume / unit. For example,
            // 150000 / 1000 / 100 = 1.5.
            if (indexAverage.IsBad || (indexAverage.TryValueAsDouble(out double avg) && (avg <= 0 || avg == Double.MinValue)))
            {
                if (!double.IsNaN(amount2) && !double.IsNaN(amount1) && Double.MinValue < amount2 && Double.MinValue < amount1)
                    average = amount2 / amount1 / GetVolumeUnit();
            }
            else
            {
                average = indexAverage.ValueAsDouble();
            }
            return average;
        }
        public double CalculatePushAverage(Dictionary<QuoteField, FieldValue> fieldValues)
        {
            return CalculateRequestAverage(fieldValues);
        }


        /// <summary>
        /// Uses the market's ShareCountPerUnit, or 100 when the market info is null.
        /// </summary>
        private UInt32 GetVolumeUnit()
        {
            UInt32 unit = 100;
            if (_security.Market.Info != null)
            {
                unit = _security.Market.Info.ShareCountPerUnit;
            }
            return unit;
        }
    }

    /// <summary>
    /// 领先指标线算法
    /// </summary>
    public class LeadStrategy : IAverageStrategy
    {
        public List<QuoteField> Fields => new List<QuoteField>()
        {
            QuoteFields.date_time,
            QuoteFields.latest,
            QuoteFields.transaction_volume,
            QuoteFields.transaction_amount,
            QuoteFields.lead_index,
            QuoteFields.rise_trend
        };

        public LineType LineType => LineType.Lead;
        private double _oldPushLead = double.NaN;

        public double PreClose { get; set; } = Double.NaN;

        public double CalculatePushAverage(Dictionary<QuoteField, FieldValue> fieldValues)
        {
            double lead = double.NaN;
            if (fieldValues.TryGetValue(QuoteFields.lead_index, out FieldValue fv_lead)
                && !double.IsNaN(fv_lead.ValueAsDouble()) && Double.MinValue != fv_lead.ValueAsDouble())
            {
                // lead_index is scaled against PreClose. For example, 250 with PreClose 20 gives
                // (0.025 + 1) × 20 = 20.5. The result is remembered so that later pushes without a
                // valid lead repeat it.
                lead = (fv_lead.ValueAsDouble() / 10000 + 1) * PreClose;
                _oldPushLead = lead;
            }
            else if (double.IsNaN(_oldPushLead))
            {
                lead = double.NaN;
            }
            else
            {
                lead = _oldPushLead;
            }
            return lead;
        }

        public double CalculateRequestAverage(Dictionary<QuoteField, FieldValue> fieldValues)
        {
            // Unlike the push path, a missing or sentinel lead gives NaN here rather than the last
            // value.
            double lead = double.NaN;
            if (fieldValues.TryGetValue(QuoteFields.lead_index, out FieldValue fv_lead)
                && !double.IsNaN(fv_lead.ValueAsDouble()) && Double.MinValue != fv_lead.ValueAsDouble())
            {
                lead = (fv_lead.ValueAsDouble() / 10000 + 1) * PreClose;
            }
            return lead;
        }
    }

    /// <summary>
    /// Used when no line is drawn: both methods always return NaN, whatever the input.
    /// </summary>
    public class NoneAverageStrategy : IAverageStrategy
    {
        public List<QuoteField> Fields => new List<QuoteField>()
        {
            QuoteFields.date_time,
            QuoteFields.latest,
            QuoteFields.transaction_volume,
            QuoteFields.transaction_amount
        };

        public LineType LineType => LineType.None;

        public double CalculatePushAverage(Dictionary<QuoteField, FieldValue> fieldValues)
        {
            return Double.NaN;
        }

        public double CalculateRequestAverage(Dictionary<QuoteField, FieldValue> fieldValues)
        {
            return Double.NaN;
        }

        public double PreClose { get; set; } = Double.NaN;
    }
}
